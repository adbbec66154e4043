using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One end of a track layout: the control point where its alignment spline meets the next track
/// and the control points of its lanes there, left to right.
/// </summary>
[System.Serializable]
public class TrackRefConnectionPoint
{
	public CurvySplineSegment alignmentSplineCP;
	public List<CurvySplineSegment> laneCPs = new List<CurvySplineSegment>();

	public int laneCount
	{
		get { return laneCPs.Count; }
	}

	/// <summary>
	/// The sideways offset of the alignment control point in its layout, so that two ends can be
	/// compared for symmetry.
	/// </summary>
	public float GetAlignment()
	{
		return GetSideOffset(alignmentSplineCP);
	}

	/// <summary>
	/// The sideways offset of lane pLane's control point in its layout.
	/// </summary>
	public float GetLane(int pLane)
	{
		return GetSideOffset(laneCPs[pLane]);
	}

	private static float GetSideOffset(CurvySplineSegment pControlPoint)
	{
		TrackRefBase lLayout = pControlPoint.GetComponentInParent<TrackRefBase>();
		return lLayout.transform.InverseTransformPoint(pControlPoint.Position).x;
	}
}
