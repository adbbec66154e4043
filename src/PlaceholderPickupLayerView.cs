/*
 * Shows a placeholder pickup in the editor. It names the object after its model files.
 * BuildVisualisation stacks the fallback and valid models into the base visualiser. The static
 * builder here is also used by JumpPathLayerView for its boost-jump placeholders.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceholderPickupLayerView : TrackObjectLayerView
{
    public PlaceholderPickupData data { get { return (PlaceholderPickupData)base.data; } }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }

    protected override string GetTrackObjectTypeName()
    {
        return "Placeholder";
    }

    public override System.Type GetExpectedModelType()
    {
        return null;
    }

    public override System.Type GetExpectedCollisionType()
    {
        return null;
    }

    /// <summary>
    /// Builds the name from the layer prefix plus each path's file name without folder or
    /// extension, each followed by a space. For example, "Pickups/Coins/Coin.prefab" becomes
    /// "Coin". Empty entries add only a space.
    /// </summary>
    public override void RefreshName()
    {
        if(data != null)
        {
            string layerPrefix = GetLayerPrefixName() + " ";
            for(int i = 0; i < data.validPickupModels.Count; i++)
            {
                string path = data.validPickupModels[i];
                if(!string.IsNullOrEmpty(path))
                {
                    if(path.LastIndexOf('/') != -1)
                    {
                        path = path.Substring(path.LastIndexOf('/') + 1);
                    }
                    if(path.LastIndexOf('.') != -1)
                    {
                        path = path.Substring(0, path.LastIndexOf('.'));
                    }
                }
                layerPrefix += path + " ";
            }
            name = layerPrefix;
        }
    }

#region Visualisation

    public override void BuildVisualisation()
    {
        // Nothing is built unless there is a parent and at least one valid model.
        if(parent != null && data.validPickupModels != null && data.validPickupModels.Count > 0)
        {
            List<string> visPaths = new List<string>();
            // The fallback is added even when empty, so it always holds index 0 and the valid
            // models start at height 1.
            visPaths.Add(data.fallbackPickupModel);
            visPaths.AddRange(data.validPickupModels);
            BuildPlaceholderPickupMeshVisualiser(visualiser, parent, visPaths);
        }
    }

    /// <summary>
    /// Each non-empty path is loaded through the parent layer's themed loader. Only prefabs with at
    /// least one MeshFilter, inactive children included, are added. Each one is raised by its list
    /// index, so a skipped entry leaves a gap in the stack.
    /// </summary>
    public static void BuildPlaceholderPickupMeshVisualiser(MeshVisualiser visualiser, TrackLayer parentLayer, List<string> visPaths)
    {
        if(visualiser == null)
        {
            return;
        }

  
      
        for(int i = 0;i < visPaths.Count;i++)
        {
            if(!string.IsNullOrEmpty(visPaths[i]))
            {
                GameObject obj = parentLayer.LoadThemedPrefab<GameObject>(visPaths[i]);
                if(obj != null && obj.GetComponentsInChildren<MeshFilter>(true).Length > 0)
                {
                    visualiser.BuildGameObject(obj, Matrix4x4.TRS(new Vector3(0f, i, 0f), Quaternion.identity, Vector3.one) * obj.transform.worldToLocalMatrix);
                }
            }
        }
    }

#endregion


}
