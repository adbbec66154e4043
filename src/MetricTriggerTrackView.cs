/*
 * Marks a point on the track that sends gameplay metrics. Placement is left to the trigger base
 * class. The static SendMetrics lets any code holding a GameObject forward to the attached view's
 * data.
 */
using UnityEngine;

/// <summary>
/// Track object for sending gameplay metrics at certain points in the track
/// </summary>
public class MetricTriggerTrackView : TriggerObjectTrackView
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

	public MetricTriggerData data
	{
		get
		{
			// The cast gives null when the base data is null, and SendMetrics checks for that
			// case.
			return (MetricTriggerData)base.data;
		}
	}

	public static void SendMetrics(GameObject lGameObject)
	{
		if (lGameObject != null)
		{
			// A null object, a missing component or null data each end the call silently, with
			// nothing sent.
			var lTrigger = lGameObject.GetComponent < MetricTriggerTrackView>();
			if ((lTrigger != null) && (lTrigger.data != null))
			{
				lTrigger.data.SendMetrics();
			}
		}
	}
}
