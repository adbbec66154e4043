using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks distances along track splines, crossing onto the matching spline of the connected track
/// at either end.
/// </summary>
public static class TrackSplineWalker
{
	/// <summary>
	/// Walks dist (forwards when positive) from distStart along spline. Returns 0 with the spline
	/// and distance reached; where the connected splines run out it stops at that end and returns
	/// the distance still to go (negative when walking backwards).
	/// </summary>
	public static float WalkSpline(TrackRefSpline spline, float distStart, float dist, out TrackRefSpline splineAtDist, out float outSplineDistBeyondStart)
	{
		TrackRefSpline lSpline = spline;
		float lDistance = distStart + dist;
		while (true)
		{
			float lLength = lSpline.Length;
			if (lDistance > lLength)
			{
				TrackRefSpline lNext = FindConnectedSpline(lSpline, TrackConnectionDirection.Output);
				if (lNext == null)
				{
					splineAtDist = lSpline;
					outSplineDistBeyondStart = lLength;
					return lDistance - lLength;
				}
				lDistance -= lLength;
				lSpline = lNext;
			}
			else if (lDistance < 0f)
			{
				TrackRefSpline lPrevious = FindConnectedSpline(lSpline, TrackConnectionDirection.Input);
				if (lPrevious == null)
				{
					splineAtDist = lSpline;
					outSplineDistBeyondStart = 0f;
					return lDistance;
				}
				lDistance += lPrevious.Length;
				lSpline = lPrevious;
			}
			else
			{
				splineAtDist = lSpline;
				outSplineDistBeyondStart = lDistance;
				return 0f;
			}
		}
	}

	/// <summary>
	/// The spline that carries on from pSpline through the track connected at pDirection's end:
	/// the alignment for an alignment, the same lane for a lane; null when nothing is connected.
	/// </summary>
	private static TrackRefSpline FindConnectedSpline(TrackRefSpline pSpline, TrackConnectionDirection pDirection)
	{
		TrackRefBase lLayout = pSpline.owner;
		TrackBase lTrack = lLayout == null ? null : lLayout.owner;
		if (lTrack == null)
		{
			return null;
		}

		IList<TrackRefConnectionPoint> lEnds = lLayout.GetConnections(pDirection);
		List<TrackConnectionPoint> lPoints = pDirection == TrackConnectionDirection.Input ? lTrack.inputConnections : lTrack.outputConnections;
		for (int i = 0; i < lEnds.Count; i++)
		{
			TrackConnectionPoint lOther = lPoints[i].other;
			if (lOther == null)
			{
				continue;
			}
			if (lEnds[i].alignmentSplineCP.Spline == pSpline)
			{
				return lOther.GetAlignSplineSpline();
			}
			for (int l = 0; l < lEnds[i].laneCount && l < lOther.laneCount; l++)
			{
				if (lEnds[i].laneCPs[l].Spline == pSpline)
				{
					return lOther.GetLaneSpline(l);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The sideways (x) and upwards (y) offset the curves give at pDist, and the turn that follows
	/// their slope in the direction of travel (seen from a walker facing that way), measured over a
	/// hundredth of pMaxDist.
	/// </summary>
	public static void GetCurvePosRot(AnimationCurve pCurveX, AnimationCurve pCurveY, float pDist, float pMaxDist, bool pForward, out Vector2 pPos, out Quaternion pRot)
	{
		pPos = new Vector2(pCurveX.Evaluate(pDist), pCurveY.Evaluate(pDist));

		float lDirection = pForward ? 1f : -1f;
		float lStep = Mathf.Max(0.01f, Mathf.Abs(pMaxDist) * 0.01f);
		Vector2 lAhead = new Vector2(pCurveX.Evaluate(pDist + lStep * lDirection), pCurveY.Evaluate(pDist + lStep * lDirection));
		Vector3 lHeading = new Vector3((lAhead.x - pPos.x) * lDirection, lAhead.y - pPos.y, lStep);
		pRot = Quaternion.LookRotation(lHeading, Vector3.up);
	}
}
