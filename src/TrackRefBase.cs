using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spline layout of a track: its alignment and lane splines and the connection points at its
/// ends. A track prefab names one as its reference and builds a copy of it as its instance.
/// </summary>
public class TrackRefBase : MonoBehaviour
{
	public List<TrackRefConnectionPoint> inputs = new List<TrackRefConnectionPoint>();
	public List<TrackRefConnectionPoint> outputs = new List<TrackRefConnectionPoint>();

	/// <summary>
	/// The track this layout is built on; null for a reference layout.
	/// </summary>
	public TrackBase owner
	{
		get { return GetComponentInParent<TrackBase>(); }
	}

	public IList<TrackRefConnectionPoint> GetConnections(TrackConnectionDirection pDirection)
	{
		return pDirection == TrackConnectionDirection.Input ? inputs : outputs;
	}

	/// <summary>
	/// Adds, once each, the alignment and lane splines met at the input (or output) connection
	/// points and every spline connected to them.
	/// </summary>
	public void FindAllConnectedSplines(ref List<TrackRefSpline> pSplines, bool pFromIn)
	{
		FindSplines(ref pSplines, pFromIn, true);
	}

	/// <summary>
	/// As FindAllConnectedSplines, starting from the lanes only.
	/// </summary>
	public void FindConnectedLaneSplines(ref List<TrackRefSpline> pSplines, bool pFromIn)
	{
		FindSplines(ref pSplines, pFromIn, false);
	}

	private void FindSplines(ref List<TrackRefSpline> pSplines, bool pFromIn, bool pIncludeAlignment)
	{
		IList<TrackRefConnectionPoint> lPoints = GetConnections(pFromIn ? TrackConnectionDirection.Input : TrackConnectionDirection.Output);
		for (int i = 0; i < lPoints.Count; i++)
		{
			if (pIncludeAlignment)
			{
				lPoints[i].alignmentSplineCP.Spline.FindAllConnectedSplinesOfType<TrackRefSpline>(ref pSplines);
			}
			for (int l = 0; l < lPoints[i].laneCount; l++)
			{
				lPoints[i].laneCPs[l].Spline.FindAllConnectedSplinesOfType<TrackRefSpline>(ref pSplines);
			}
		}
	}

	/// <summary>
	/// A layout can serve as a reference when it has an input and an output and every connection
	/// point has its alignment and lane control points set.
	/// </summary>
	public bool ValidateSetupForReference(bool pLogErrors)
	{
		bool lValid = inputs.Count > 0 && outputs.Count > 0;
		for (int d = 0; d < 2 && lValid; d++)
		{
			List<TrackRefConnectionPoint> lPoints = d == 0 ? inputs : outputs;
			for (int i = 0; i < lPoints.Count && lValid; i++)
			{
				lValid = lPoints[i] != null && lPoints[i].alignmentSplineCP != null && !lPoints[i].laneCPs.Contains(null);
			}
		}
		if (!lValid && pLogErrors)
		{
			Debug.LogError("Track layout " + name + " needs inputs and outputs with alignment and lane control points set", gameObject);
		}
		return lValid;
	}
}
