/*
 * Places a run of pickups over zoneLength, one at distance zero and then one every spacing units,
 * each offset from the spline by GetPickupSplineOffset. Sky pickups rise to the sky coin height
 * and stay visible during boost; others sit at the pickup manager's Y offset.
 */
using UnityEngine;

public class PickupPathData : TrackObjectData
{
	public bool skyPickup = false;
	public const float MinSpacing = 0.1f;

	[HideInInspector]
	public AnimationCurve splineOffsetCurveX = new AnimationCurve ();
	[HideInInspector]
	public AnimationCurve splineOffsetCurveY = new AnimationCurve ();

	public float zoneLength = 10f;
	public float spacing = 4f;

	/// <summary>
	/// Zone 10 with spacing 4 gives 1 + 2 = 3; tournament mode places none.
	/// </summary>
	public int GetPickupCount(float pZoneLength)
	{
		if (GameController.Instance.tournamentMode)
			return 0;
		else
			return 1 + (int)((pZoneLength / spacing));
	}

	public override float poolingRangeMin
	{
		get
		{
			return 0f;
		}
	}

	public override float poolingRangeMax
	{
		get
		{
			return zoneLength;
		}
	}

	public override bool visibleDuringBoost
	{
		get
		{
			return skyPickup;
		}
	}

	public override bool destroyOnBoostEnd
	{
		get
		{
			return false;
		}
	}
		
	public override eTrackObjectSkyMode skyMode
	{
		get
		{
			return skyPickup ? eTrackObjectSkyMode.BOTH : eTrackObjectSkyMode.GROUND;
		}
	}

	public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
	{
		// Pool size counts the pickup at distance zero too, so 10 / 4 reserves 3 models, matching
		// GetPickupCount.
		pAssetCounts.Add (modelPrefabPath, 1 + (int)(zoneLength / spacing));
	}



	/// <summary>
	/// Curves are read at the distance into the zone; the Vector2 keeps only x and y of
	/// splineOffsetPos, so posOffset z is always 0.
	/// </summary>
	public virtual void GetPickupSplineOffset(float zoneDistance, out Vector3 posOffset, out Quaternion rotOffset)
	{
		Vector2 offset = splineOffsetPos;
		if (splineOffsetCurveX != null)
			offset.x += splineOffsetCurveX.Evaluate (zoneDistance);
		if (splineOffsetCurveY != null)
			offset.y += splineOffsetCurveY.Evaluate (zoneDistance);

		if (skyPickup)
			offset.y += StaticTrackServiceProvider.Get ().playerController.m_SkyCoins_Height;
		else
			offset.y += StaticTrackServiceProvider.Get ().pickupManager.m_PickupYOffset;

		posOffset = offset;
		rotOffset = Quaternion.Euler (splineOffsetRot);
	}

	/// <summary>
	/// The object as a whole gets no offset; splineOffsetPos, the curves and splineOffsetRot are
	/// read only by GetPickupSplineOffset.
	/// </summary>
	public override void GetTotalSplineOffset(out Vector3 posOffset, out Quaternion rotOffset)
	{
		posOffset = Vector3.zero;
		rotOffset = Quaternion.identity;
	}


	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline ();
		splineOffsetCurveX = splineOffsetCurveX.MirrorY ();
	}
}
