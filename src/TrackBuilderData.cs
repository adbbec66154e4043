/*
 * Holds a track set and four layer-matrix asset paths for the track builder. Its validation throws
 * on the first set entry that has no track prefab path.
 */
using ResourceMan;
using UnityEngine;

public class TrackBuilderData : MonoBehaviour, ValidationUtility.IValidatable
{
    public TrackSet trackSet;

    [ResManAsset(null, ".layermatrix.prefab")]
    public string laneitemMatrixPath;

    [ResManAsset(null, ".layermatrix.prefab")]
    public string boostLayerMatrixPath;

    [ResManAsset(null, ".layermatrix.prefab")]
    public string baseMeshMatrixPath;

    [ResManAsset(null, ".layermatrix.prefab")]
    public string decorationMatrixPath;

    public void RunValidation()
    {
        // Check the track prefabs are set
        for (int i = 0; i < trackSet.entries.Count; i++)
        {
            // Validation stops at the first empty path. The exception names the entry index and
            // points at the track set's GameObject.
            if (string.IsNullOrEmpty(trackSet.entries[i].trackPrefabPath))
            { throw new ValidationException("Empty Track Prefab in set:" + trackSet.name + " entry:" + i, trackSet.gameObject); }
        }
    }
}
