/// <summary>
/// The runtime view of one track object: taken from the object pools by TrackNodeLayerMgr,
/// placed on the track's splines, and fed the player's distance every frame while in range.
/// </summary>
public interface ITrackObjectTrackView : ITrackView
{
	ITrackObjectData iData { get; }
	TrackBase parentTrack { get; }

	void OnAppliedToTrack(TrackBase pParentTrack, TrackServiceProvider pServiceProvider, TrackLayerCache pLayerCache, ResourceMan.Context pThemeContext, ITrackObjectData pData, float pTrackLayerDistanceOffset, float pTrackLayerDistanceMax, float pTrackLayerScale);
	void OnRemovalFromTrack();
	void UpdateAssetsInRange(float pDistViewToHugo, float pAssetRangeAhead, float pAssetRangeBehind);
	bool HasAssetsInRange(float pDistToHugo, float pRangeAhead, float pRangeBehind, TrackLayer.RangeType pRangeType);
}
