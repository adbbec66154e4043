/*
 * Holds the asset provider and object pools that track code uses, and creates new TrackNode and
 * TrackNodeLayerMgr GameObjects through virtual methods that subclasses can override.
 */
using UnityEngine;

public class TrackServiceProvider
{
    #region Properties
	public IThemedAssetProvider themedAssetProvider { get; set; }
	public ObjectPoolGroup objectPools { get; set; }
	#endregion

	#region Methods
	public virtual TrackNodeLayerMgr CreateTrackNodeLayerMgr()
	{
		var layerMgr = new GameObject("TrackNodeLayerMgr").AddComponent<TrackNodeLayerMgr>();
		return layerMgr;
	}

	public virtual TrackNode CreateTrackNode()
	{
		var trackNode = new GameObject("TrackNode").AddComponent<TrackNode>();
		return trackNode;
	}
	#endregion
}
