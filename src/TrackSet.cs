/*
 * Lists track prefab entries with their instance counts; FindIndexOfTrack returns the first entry
 * with an exactly matching path, or -1.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrackSet : MonoBehaviour, ValidationUtility.IValidatable
{
    public List<TrackPrefabInfo> entries;

    public int FindIndexOfTrack(string pTrackPath)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].trackPrefabPath == pTrackPath)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Passes once any entry has more than zero instances; a null list, an empty list or all-zero
    /// counts throw ValidationException.
    /// </summary>
    public void RunValidation()
    {
        if (entries != null)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].instances > 0)
                {
                    return;
                }
            }
        }

        throw new ValidationException("Expected Track Set:" + name + " to have tracks with some instances > 0 ", this);
    }
}
