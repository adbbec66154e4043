using UnityEngine;

/// <summary>
/// Places a trigger box on the track: the view's own object gets a trigger collider of the data's
/// size, layer, tag and name, which the player's trigger handling switches on.
/// </summary>
public class TriggerObjectTrackView : TrackObjectTrackView
{
	private BoxCollider m_Trigger;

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

		TriggerObjectData lData = (TriggerObjectData)data;
		if (m_Trigger == null)
		{
			m_Trigger = _gameObject.AddComponent<BoxCollider>();
			m_Trigger.isTrigger = true;
		}
		m_Trigger.size = lData.size;
		_gameObject.layer = lData.layer;
		// Views are pooled by type, so a trigger without a tag must not keep the last one's.
		_gameObject.tag = string.IsNullOrEmpty(lData.tag) ? "Untagged" : lData.tag;
		_gameObject.name = lData.triggerName;
	}
}
