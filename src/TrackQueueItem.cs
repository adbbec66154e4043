using UnityEngine;

[System.Serializable]
public class TrackQueueItem
{
    /// <summary>
    /// Must match the number of eLayerId values.
    /// </summary>
    public const int kLayerIdMax = 4;
    public enum eLayerId
    {
        BaseMesh,
        Decoration,
        LaneItem,
        BoostLayer,
    }
    // Editor
    #region Name & Theme
    [Header("Name & Theme")]
    [ResourceMan.ResManAsset("Prefabs/Track Prefabs/", ".prefab")]
    public string trackPrefabPath;

    public ResourceMan.Context themeContext;
    #endregion

    #region Speed
    /// <summary>
    /// -1 means speed is unset.
    /// </summary>
    public const float kSpeedNotSet = -1f;
    public float speed = kSpeedNotSet;
    #endregion

    /// <summary>
    /// How Big this Item is
    ///  Loosly used when we set a total track length
    ///  Also used when determining whether two adjacent tracks are similar - quick and dirty way of asserting this
    /// </summary>
    public float approxLength;

    /// <summary>
    /// The Physical Offset At which to spawn this node along the track
    /// </summary>
    public Vector3 trackOffset;

    #region Layers
    [Header("Layers")]
    [ResourceMan.ResManAsset("Prefabs/Track Layers/Base Meshes", ".prefab")]
    public string baseMesh;

    [ResourceMan.ResManAsset("Prefabs/Track Layers/Decorations", ".prefab")]
    public string decoration;

    [ResourceMan.ResManAsset("Prefabs/Track Layers/BoostLayers", ".prefab")]
    public string boostLayer;

    [ResourceMan.ResManAsset("Prefabs/Track Layers/LaneItems", ".prefab")]
    public string laneitem;

    #endregion

    #region User Data
    public object userData;
    #endregion

    public string ToStringShort()
    {
        return "[trackPrefabPath:{0}, laneitem:{1} baseMesh:{2}]".Fmt(trackPrefabPath, laneitem, baseMesh);
    }

    /// <summary>
    /// approxLength is reset to -1 here, while a new item starts at 0.
    /// </summary>
    public void Clear()
    {
        baseMesh = 
        decoration =  
        boostLayer = 
        laneitem = null;
        themeContext = null;
        speed = kSpeedNotSet;
        approxLength = -1f;
        trackPrefabPath = null;
        trackOffset = Vector3.zero;
        userData = null;
    }


    public void CopyFrom(TrackQueueItem pItem)
    {
        themeContext = pItem.themeContext;
        speed = pItem.speed;
        approxLength = pItem.approxLength;
        trackPrefabPath = pItem.trackPrefabPath;

        baseMesh = pItem.baseMesh;
        decoration = pItem.decoration;
        boostLayer = pItem.boostLayer;
        laneitem = pItem.laneitem;

        trackOffset = pItem.trackOffset;
        userData = pItem.userData;
    }
}
