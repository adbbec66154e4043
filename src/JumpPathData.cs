/*
 * Lays out a line of pickups along a jump arc. The player controller supplies sampled jump
 * positions for a forward speed and jump type. CalcLocalJumpPositions spaces an odd number of
 * items evenly along that arc, placed relative to origin, and CalcSplineJumpPositions maps those
 * local points onto a baked spline. AddAssetPoolRequirements sizes pools from the same item count
 * taken at MaxVelocity. Boost jumps draw their prefabs from the coin jump upgrades, so validation
 * only asks the other two types for a model path.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System;
using System.Collections.Generic;

public class JumpPathData : TrackObjectData
{
	public const float kMaxEndTf 				= 0.95f;
	public const float kMaxAngleDegrees 		= 80f;

	public const int 	kPlaceholderEndReserve 	= 2;
	public const int 	kPlaceholderEndPos 		= 0;	// 0 at end, 1 before last

	public enum eJumpType{
		Standard,
		BoostJump,
		SkyJump
	}


	public const float 	kBoostJumpColliderLength 		= 0f;
	public const float	kMaxBoostJumpLength 			= 250f;
	public const float	kMaxStandardJumpLength 			= 50f;
	public const float	kMaxSkyJumpLength 				= 100f;

	/// <summary>
	/// Indexed by (int)eJumpType, so its order must follow the enum: Standard, BoostJump, SkyJump.
	/// </summary>
	static public float[]	kMaxJumpLengths = 
	{
		kMaxStandardJumpLength,
		kMaxBoostJumpLength,
		kMaxSkyJumpLength
	};

	public AnimationCurve offsetCurveX;

	public bool		orientatePickups = false;	

	[SerializeField]
	private eJumpType _jumpType = eJumpType.Standard;
	public eJumpType jumpType
	{
		get
		{
			return _jumpType;
		}
	}


	/// <summary>
	/// Fraction of the jump length that lies before the object's own position; 0.5 centres the arc
	/// on it, and it shifts both the local z values and the pooling range.
	/// </summary>
	[Range(0f, 1f)]
	public float origin = 0.5f;

	public float itemSpacing = 2f;

	/// <summary>
	/// startTf and endTf clip the arc, as fractions of its length, to the part that receives
	/// pickups.
	/// </summary>
	[Range(0f, 1f)]
	public float startTf = 0f;
	[Range(0f, 1f)]
	public float endTf = 1f;

	[ResourceMan.ResManAssetAttribute("Prefabs/Pickups/", ".prefab")]
	public List<string> placeholderPickups = new List<string>();
	[ResourceMan.ResManAssetAttribute("Prefabs/Pickups/", ".prefab")]
	public string fallbackPlaceholderPickup = null;

	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline ();

		offsetCurveX = offsetCurveX.MirrorY ();
	}

	public override eTrackObjectSkyMode skyMode
	{
		get
		{
			return _jumpType == eJumpType.SkyJump ? eTrackObjectSkyMode.SKY : eTrackObjectSkyMode.GROUND;
		}
	}

	/// <summary>
	/// With origin 0.5 a standard jump pools from -25 to 25, half of 50 each way; sky jumps use
	/// rocketBoostBaseVelocity times m_SkyCoinsJumpDuration instead of a fixed length.
	/// </summary>
	public override float poolingRangeMin
	{
		get
		{
			if (jumpType == eJumpType.SkyJump)
			{
				return -origin * StaticTrackServiceProvider.Get().playerController.rocketBoostBaseVelocity * StaticTrackServiceProvider.Get().playerController.m_SkyCoinsJumpDuration;
			}
			else
			{
				return -origin * kMaxJumpLengths[(int)_jumpType];
			}
		}
	}

	public override float poolingRangeMax
	{
		get
		{
			if (jumpType == eJumpType.SkyJump)
			{
				return (1f - origin) * StaticTrackServiceProvider.Get().playerController.rocketBoostBaseVelocity * StaticTrackServiceProvider.Get().playerController.m_SkyCoinsJumpDuration;
			}
			else
			{
				return (1f - origin) * kMaxJumpLengths[(int)_jumpType];
			}
		}
	}

	public override bool visibleDuringBoost
	{
		get
		{
			return jumpType == eJumpType.SkyJump;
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
	/// Forces an odd count so one item lands at the apex: a 40 unit jump with spacing 2 gives 20,
	/// bumped to 21. Zero length still yields 1 and tournament mode 0, and CalcLocalJumpPositions
	/// places nothing for either.
	/// </summary>
	public int CalcItemCount(float pJumpLength)
	{
		if (GameController.Instance.tournamentMode)
		{
			return 0;
		}

		int lItemCount = Mathf.RoundToInt(pJumpLength / itemSpacing);
		// force item counts to be odd, which means there will be a collectible at jump apex
		if ((lItemCount & 1) != 1)
		{
			lItemCount += 1;
		}

		return lItemCount;
	}


	public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
	{
		PlayerController PC = StaticTrackServiceProvider.Get().playerController;

		float lLocalJumpLength;
		float lJumpDuration;

		// Samples at MaxVelocity, so the pool covers the longest arc; the last sample's z is the
		// jump length.
		List<Vector3> lJumpLocalPositions = PC.CalculateApproxLocalJumpPositions(StaticTrackServiceProvider.Get().playerController.m_JumpCurveSampleTimestep, PC.MaxVelocity, jumpType, true, out lJumpDuration);
		lLocalJumpLength = lJumpLocalPositions[lJumpLocalPositions.Count - 1].z;

		int lesIcount = CalcItemCount(lLocalJumpLength);

		// Paths repeated across upgrades are skipped, so each distinct path is reserved once with
		// the full item count.
		if (jumpType == eJumpType.BoostJump)
		{

			BrivaRo.PickupManager.FFPickupData lPickupCoinJump = StaticTrackServiceProvider.Get().pickupManager.GetPickup(typeof(CoinJumpPickup));
			CoinJumpPickup lCoinJump = lPickupCoinJump.DataReference as CoinJumpPickup;

			List<string> paths = new List<string>();
			for (int i = 0; i < lCoinJump.m_CoinJumpUpgrades.Length; ++i)
			{
				CoinJumpPickup.CoinJumpUpgrade lCJU = lCoinJump.m_CoinJumpUpgrades[i];

				for (int c = 0; c < lCJU.m_Pickups.Length; ++c)
				{
					if (paths.Contains(lCJU.m_Pickups[c].m_PickupPath))
					{
						continue;
					}

					paths.Add(lCJU.m_Pickups[c].m_PickupPath);
				}
			}
			for (int i = 0; i < paths.Count; ++i)
			{
				pAssetCounts.Add(paths[i], lesIcount);
			}

		}
		else
		{
			pAssetCounts.Add(modelPrefabPath, lesIcount);
		}

		if (placeholderPickups != null)
		{
			for (int i = 0; i < placeholderPickups.Count; ++i)
				pAssetCounts.Add(placeholderPickups[i]);
		}
		if (!string.IsNullOrEmpty(fallbackPlaceholderPickup))
		{
			pAssetCounts.Add(fallbackPlaceholderPickup);
		}
					  
	}

	/// <summary>
	/// z plus layerSplineDist, scaled and offset, becomes a distance along the spline, and x and y
	/// become a lateral offset in the spline's orientation there. Points outside [0,
	/// pSplineMaxDist) stay in local space.
	/// </summary>
	public void CalcSplineJumpPositions(ref List<Vector3> pOutPositions, ref List<Quaternion> pOutRotations,
	                                    float pForwardsVelocity, ICurvyBaked pSpline, float pSplineOffsetDist, float pSplineMaxDist, float pSplineScale)
	{
		CalcLocalJumpPositions(ref pOutPositions, ref pOutRotations, pForwardsVelocity);

		for (int i = 0; i < pOutPositions.Count; ++i)
		{
			float jumpSplineScale = pSplineScale;
			float splineDist = pSplineOffsetDist + jumpSplineScale * (layerSplineDist + pOutPositions[i].z);
			if (splineDist >= 0f && splineDist < pSplineMaxDist)
			{
				float tf = pSpline.DistanceToTF(splineDist);
				Quaternion splineRot = pSpline.GetOrientationFast(tf);
				Vector3 splinePos = pSpline.InterpolateFast(tf);

				pOutPositions[i] = splinePos + splineRot * new Vector3(
					splineOffsetPos.x + pOutPositions[i].x,
					splineOffsetPos.y + pOutPositions[i].y,
					0f
					);
				pOutRotations[i] =  splineRot * Quaternion.Euler(splineOffsetRot)  * pOutRotations[i];
			}
		}
	}

	/// <summary>
	/// Both lists are cleared and refilled with one matching entry per item; they stay empty when
	/// fewer than 2 items are computed.
	/// </summary>
	public void CalcLocalJumpPositions(
	        ref List<Vector3> pOutPositions, ref List<Quaternion> pOutOrientations, float pForwardsVelocity)
	{
		pOutPositions.Clear();
		pOutOrientations.Clear();


		PlayerController PC = StaticTrackServiceProvider.Get().playerController;
		float yOffset;

		if (jumpType == eJumpType.SkyJump)
		{
			yOffset = PC.m_SkyCoins_Height;
		}
		else
		{
			yOffset = StaticTrackServiceProvider.Get().pickupManager.m_PickupYOffset;
		}

		float lLocalJumpLength;
		float lJumpDuration;


		List<Vector3> lJumpLocalPositions = PC.CalculateApproxLocalJumpPositions(StaticTrackServiceProvider.Get().playerController.m_JumpCurveSampleTimestep, pForwardsVelocity, jumpType, true, out lJumpDuration);
		lLocalJumpLength = lJumpLocalPositions[lJumpLocalPositions.Count - 1].z;


		// Shifts the arc so the origin fraction sits at z 0: a 40 unit jump with origin 0.5 spans
		// -20 to 20.
		float zOffset = -lLocalJumpLength * origin;

		float localJumpLength = 0f;
		// Holds the z gap between consecutive samples; their sum, localJumpLength, is what item
		// spacing is measured against.
		List<float> minStepLengths = new List<float>(lJumpLocalPositions.Count - 1);
		for (int i = 0; i < lJumpLocalPositions.Count; ++i)
		{
			lJumpLocalPositions [i] = new Vector3(0f, lJumpLocalPositions [i].y + yOffset, lJumpLocalPositions [i].z + zOffset);

			if (i < lJumpLocalPositions.Count - 1)
			{
				minStepLengths.Add(lJumpLocalPositions [i + 1].z - lJumpLocalPositions [i].z);
				localJumpLength += minStepLengths [i];
			}
		}
			
		int itemCount = CalcItemCount(lLocalJumpLength);

		if (itemCount < 2)
		{
			return;
		}

		pOutPositions.Capacity = Mathf.Max(itemCount, pOutPositions.Capacity);
		pOutOrientations.Capacity = Mathf.Max(itemCount, pOutOrientations.Capacity);

		// Puts the first item at the start and the last at the end: 40 units over 21 items gives
		// 2.
		float  fixedStepLength = localJumpLength / (itemCount - 1);
		float currentStepLength = 0f;
		float lastStepLength = 0f;


		// The default endTf of 1 clamps to 0.95, so in the 40 unit example the item at 40 is
		// dropped and 20 remain.
		float canonicalEndTf = endTf > kMaxEndTf ? kMaxEndTf : endTf;

		for (int i = 0; i < minStepLengths.Count; ++i)
		{
			// Emits an item at each multiple of fixedStepLength inside segment i; the 0.001
			// tolerance lets an item on the segment's end still count for it.
			while (currentStepLength - lastStepLength < minStepLengths [i] + 0.001f)
			{
				float stepTf = (currentStepLength - lastStepLength) / minStepLengths [i];

				bool inRange = currentStepLength >= localJumpLength * startTf && currentStepLength <= localJumpLength * canonicalEndTf + 0.001f;

				if (inRange)
				{
					Vector3 diff = lJumpLocalPositions [i + 1] - lJumpLocalPositions [i];
					Vector3 pos = lJumpLocalPositions [i] + diff * stepTf;
					if (offsetCurveX != null)
						pos.x += offsetCurveX.Evaluate((float)i / (minStepLengths.Count - 1));

					if (orientatePickups)
					{
						// A point a tenth of a segment further on gives the facing direction;
						// near-zero differences fall back to identity.
						Vector3 posAhead = lJumpLocalPositions [i] + diff * (stepTf + 0.1f);
						if (offsetCurveX != null)
							posAhead.x += offsetCurveX.Evaluate((i + 0.1f) / (minStepLengths.Count - 1));
						diff = posAhead - pos;
						if (diff.sqrMagnitude < 0.001f)
						{
							pOutOrientations.Add(Quaternion.identity);
						}
						else
						{
							Quaternion diffRot = Quaternion.LookRotation(diff);

							if (pOutPositions.Count > 0)
							{
								// w is the cosine of half the relative rotation, so |w| below 1 -
								// 40/180 (about 0.78) means a turn of more than about 78 degrees
								// from the previous item, which keeps the previous orientation
								// instead.
								Quaternion rot = Quaternion.Inverse(pOutOrientations [pOutOrientations.Count - 1]) * diffRot;
								const float kMaxAngle = 40f;
								float maxWVal = 1f - kMaxAngle / 180f;
								if (rot.w > -maxWVal && rot.w < maxWVal)
								{
									diffRot = pOutOrientations [pOutOrientations.Count - 1];
								}

							}
							pOutOrientations.Add(diffRot);
						}
					}
					else
					{
						pOutOrientations.Add(Quaternion.identity);
					}

					pOutPositions.Add(pos);
				}

				currentStepLength += fixedStepLength;
			}
			lastStepLength += minStepLengths [i];
		}
	}


	public override void RunValidation()
	{
		base.RunValidation();

		// Boost jumps are exempt because their models come from the coin jump upgrades.
		if ((jumpType == eJumpType.Standard || jumpType == eJumpType.SkyJump) && string.IsNullOrEmpty(modelPrefabPath))
		{
			throw new ValidationException("Jump Path model prefab path has not been set!", this.gameObject);
		}
	}
}
