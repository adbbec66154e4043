using UnityEngine;

/// <summary>
/// Track object for respawning in the track
/// </summary>
public class RespawnTriggerTrackView : TriggerObjectTrackView
{
	/* ITrackListener */
	public override void OnAppliedToTrack(TrackBase pParentTrack, 
										  TrackServiceProvider pServiceProvider, 
										  TrackLayerCache pLayerCache,
										  ResourceMan.Context pThemeContext,
										  ITrackObjectData pData, 
										  float pTrackLayerDistanceOffset, 
										  float pTrackLayerDistanceMax,
										  float pTrackLayerScale)
	{
		base.OnAppliedToTrack(pParentTrack, pServiceProvider, pLayerCache, pThemeContext, pData, pTrackLayerDistanceOffset, pTrackLayerDistanceMax, pTrackLayerScale);
	}

	public RespawnTriggerData data
	{
		get
		{
			return (RespawnTriggerData)base.data;
		}
	}

	/// <summary>
	/// The point comes from where the trigger is placed on the track, not from an offset in data.
	/// </summary>
	public Vector3 GetRespawnPoint()
	{
		// This lets us place the respawn point instead of using a static offset in data
		return this._transform.position;
	}
}
