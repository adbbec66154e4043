/*
 * Describes an object that travels along the spline at speedFactor, starting startDistance away.
 * With a negative factor it starts startDistance ahead and its path runs backward. The activator
 * offset, maxDistance and pooling range all derive from speedFactor, startDistance and overrun.
 * The hidden X and Y curves add offset along the distance travelled, which
 * GetLaneWalkerTotalSplineOffset evaluates for both placement and gizmo drawing.
 */
using UnityEngine;
using System;

public class LaneWalkerData : TrackObjectData
{
	public float speedFactor = -0.8f;
	public float startDistance = 50f;

	public float overrun = 0f;

	[HideInInspector]
	public AnimationCurve splineOffsetCurveX = new AnimationCurve();
	[HideInInspector]
	public AnimationCurve splineOffsetCurveY = new AnimationCurve();

	public static Vector3 kDefaultActivatorSize = TriggerObjectData.kDefaultTriggerSize;


	public const int kLaneWalkerAssetMultiplier = 2;

	public bool hideWhenFinished = true;
	public bool hideBeforeStart = true;

	public float speedDirection
	{
		get
		{
			return speedFactor < 0 ? -1 : 1;
		}
	}

	public float startOffset
	{
		get
		{
			return startDistance * speedDirection * -1;
		}
	}

	/// <summary>
	/// With the defaults (-0.8, 50, 0) the activator offset is -112.5, giving 112.5 + 50 = 162.5.
	/// </summary>
	public float maxDistance
	{
		get
		{
			// this value is subtracte by activatorDistance for short calculations. Activator distance is negative in this case
			if (speedFactor < 0f)
			{
				return -CalculateActivatorOffsetFromStart() + startDistance + overrun;
			}
			return startDistance + overrun;
		}
	}

	/// <summary>
	/// For speedFactor -0.8 this is 1 / 1.8, about 0.56.
	/// </summary>
	public float CalculateScaleZRelativeToMiderel()
	{
		return 1f / (1f - speedFactor);
	}

	/// <summary>
	/// Defaults give -112.5 to 50. For factors from 0 to below 1 the range runs from the activator
	/// offset to overrun, and from 1 up it runs from -startDistance to overrun.
	/// </summary>
	public override float poolingRangeMin
	{
		get
		{
			if (speedFactor < 0f)
			{
				return CalculateActivatorOffsetFromStart() - overrun;
			}
			else if (speedFactor < 1f)
			{
				return CalculateActivatorOffsetFromStart();
			}

			return -startDistance;
		}
	}

	public override float poolingRangeMax
	{
		get
		{
			if (speedFactor < 0f)
			{
				return startDistance;
			}
			else
			{
				return overrun;
			}
		}
	}

	public override bool visibleDuringBoost
	{
		get
		{
			return true;
		}
	}

	public override bool destroyOnBoostEnd
	{
		get
		{
			return false;
		}
	}



	/// <summary>
	/// Curves are read at distanceTravelled - startDistance; the static offset is added, and its
	/// rotation is applied before the curve rotation.
	/// </summary>
	public void GetLaneWalkerTotalSplineOffset(float distanceTravelled, out Vector3 posOffset, out Quaternion rotOffset)
	{
		Vector2 curvePosOffset;
		Quaternion curveRotOffset;
		TrackSplineWalker.GetCurvePosRot(
			splineOffsetCurveX, splineOffsetCurveY,
			distanceTravelled - startDistance, maxDistance, speedFactor > 0f,
			out curvePosOffset, out curveRotOffset );
		posOffset = splineOffsetPos + curvePosOffset;
		rotOffset = Quaternion.Euler(splineOffsetRot) * curveRotOffset;
	}


	/// <summary>
	/// Zero distance travelled, so the curves are read at -startDistance.
	/// </summary>
	public override void GetTotalSplineOffset(out Vector3 posOffset, out Quaternion rotOffset)
	{
		GetLaneWalkerTotalSplineOffset(0f, out posOffset, out rotOffset);
	}


	public float CalculateActivatorOffsetFromStart()
	{
		return CalculateActivatorOffsetFromStart(speedFactor, startDistance);
	}

	/// <summary>
	/// Works out to (s - 1) * d / s, with d signed like s. For s -0.8 and distance 50, d is -50,
	/// giving 90 / -0.8 = -112.5; for s 0.5 it gives -50.
	/// </summary>
	static public float CalculateActivatorOffsetFromStart(float pSpeedFactor, float pStartDistance)
	{
		float dist = pSpeedFactor < 0f ? -pStartDistance : pStartDistance;

		return 1f / (1f / ((pSpeedFactor - 1) * dist) + 1f / dist);
	}

	/// <summary>
	/// Equals a * s / (s - 1); with activator offset -112.5 and s -0.8 this is 62.5 - 112.5 = -50.
	/// </summary>
	static public float CalculateIntersectionOffsetFromStart(float pActivatorDistFromStart, float pSpeedFactor)
	{
		// we don't really need the travel distance component of the position, hence this simple calc to get our
		// activator - Miderel intersection offset 
		float f = pActivatorDistFromStart / (pSpeedFactor - 1f);

		return f + pActivatorDistFromStart;
	}

	public void DrawGizmoSplineOffsetCurve(
	        ICurvyBaked spline, Matrix4x4 transform)
	{
		// we need to draw a line between two forward Tf's of the spline, for each Tf, we can get it's current split position, and build from there
		int maxSteps = (int)((maxDistance) / 0.3f);
		if (splineOffsetCurveX.keys.Length == 0 && splineOffsetCurveY.keys.Length == 0)
		{
			maxSteps = 1;
		}
		for (int i = 1; i <= maxSteps; ++i)
		{
			float prevAlpha = maxDistance * ((float)(i - 1) / (float)maxSteps);
			float nextAlpha = maxDistance * ((float)i / (float)maxSteps);

			// Positive factors draw forward from startOffset, others backward.
			float directionSwitch = speedFactor > 0f ? 1 : -1;
			// move these points forwards first away from the player
			float prevSplinePosDist = layerSplineDist + directionSwitch * prevAlpha + startOffset;
			float nextSplinePosDist = layerSplineDist + directionSwitch * nextAlpha + startOffset;
			float prevSplinePosTf = spline.DistanceToTF(prevSplinePosDist);
			float nextSplinePosTf = spline.DistanceToTF(nextSplinePosDist);

			Vector3 prevOffset;
			Vector3 nextOffset;
			Quaternion rotOffset;
			GetLaneWalkerTotalSplineOffset(prevAlpha, out prevOffset, out rotOffset);
			GetLaneWalkerTotalSplineOffset(nextAlpha, out nextOffset, out rotOffset);

			Quaternion prevSplineRot = spline.GetOrientationFast(prevSplinePosTf);
			Quaternion nextSplineRot = spline.GetOrientationFast(nextSplinePosTf);

			Vector3 prevPos = spline.InterpolateFast(prevSplinePosTf) + prevSplineRot * prevOffset;
			Vector3 nextPos = spline.InterpolateFast(nextSplinePosTf) + nextSplineRot * nextOffset;
			Gizmos.DrawLine(transform.MultiplyPoint(prevPos), transform.MultiplyPoint(nextPos));
		}
	}




	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline();
		splineOffsetCurveX = splineOffsetCurveX.MirrorY();
	}

	public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
	{
		// Reserves two of each of the model and collision prefabs per walker.
		pAssetCounts.Add(modelPrefabPath, kLaneWalkerAssetMultiplier);
		pAssetCounts.Add(collisionPrefabPath, kLaneWalkerAssetMultiplier);
	}

}
