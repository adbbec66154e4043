/*
 * Moves an object along direction, from startDistance behind its placement to overrunDistance past
 * it, driven by distanceFromMiderel. The float overload turns that distance into a travel fraction
 * from 0 to 1, optionally eased and shaken. The Vector3 overload turns the resulting offset into a
 * position and rotation. Validation requires a non-zero direction.
 */
using UnityEngine;
using System;

public class SidePopperData : TrackObjectData
{
	[ModelCollisionPathsAttrib(true)]
	public ModelCollisionPaths[] carriages;

	public Vector3 direction = new Vector3(-1f, 0f, 0f);
	public float startDistance = 20f;
	public float overrunDistance = 10f;
	[Range(0f, 2f)]
	public float speedFactor = 1f;
	public AnimationCurve animEasingIn;
	public AnimationCurve animEasingOut;
	public AnimationCurve shakeIn;
	public AnimationCurve shakeOut;
	public float shakePositionAmplituteMax = 0.2f;
	public Vector3 shakeRotationAmplituteMax = new Vector3(5f, 0f, 5f);

	public float speedDirection
	{
		get
		{
			return speedFactor > 0 ? 1 : -1;
		}
	}

	public Vector3 startOffset
	{
		get
		{
			return startDistance * -direction;
		}
	}

	public Vector3 endOffset
	{
		get
		{
			return direction * overrunDistance;
		}
	}

	public override bool visibleDuringBoost
	{
		get
		{
			return false;
		}
	}

	public override bool destroyOnBoostEnd
	{
		get
		{
			return true;
		}
	}


	public virtual void GetSidePopperSplineOffset(
        float distanceFromMiderel,
        out Vector3 posOffset, out Quaternion rotOffset)
	{
		// With default distances the in phase covers animValue 0 to 2/3 and the out phase 2/3 to
		// 1, so the offset moves from -20 along direction, through 0, to +10.
		float animParam = GetAnimParam(distanceFromMiderel);

		float animValue;
		float shakeValue;

		if (distanceFromMiderel < 0f)
		{
			// Maps -startDistance..0 to 0..1; -20 with startDistance 20 gives 0.
			float normalTime = 1f - (-distanceFromMiderel / startDistance);
			if (animEasingIn != null && animEasingIn.length > 0)
			{
				animValue = GetAnimInRatio() * animEasingIn.Evaluate(normalTime);
			}
			else
			{
				animValue = animParam;
			}
			if (shakeIn != null && shakeIn.length > 0)
			{
				shakeValue = shakeIn.Evaluate(normalTime);
			}
			else
			{
				shakeValue = 0f;
			}
		}
		else
		{
			float normalTime = distanceFromMiderel / overrunDistance;
			if (animEasingOut != null && animEasingOut.length > 0)
			{
				animValue = GetAnimInRatio() + GetAnimOutRatio() * animEasingOut.Evaluate(normalTime);
			}
			else
			{
				animValue = animParam;
			}
			if (shakeOut != null && shakeOut.length > 0)
			{
				shakeValue = shakeOut.Evaluate(normalTime);
			}
			else
			{
				shakeValue = 0f;
			}
		}

		Vector3 animOffset = direction * -startDistance;

		GetSidePopperSplineOffset(animOffset + animValue * direction * (startDistance + overrunDistance), out posOffset, out rotOffset);

		// Shake is random on each call, scaled by the curve value.
		if (shakeValue > 0f)
		{
			posOffset += UnityEngine.Random.insideUnitSphere * shakeValue * shakePositionAmplituteMax;
			rotOffset = Quaternion.Euler(Vector3.Scale(UnityEngine.Random.insideUnitSphere, shakeRotationAmplituteMax * shakeValue)) * rotOffset;
		}

	}

	public virtual void GetSidePopperSplineOffset(
        Vector3 offset,
        out Vector3 posOffset, out Quaternion rotOffset)
	{
		// Faces along direction, falling back to identity for a zero vector.
		Quaternion orientationQuat = direction.sqrMagnitude == 0f ? Quaternion.identity : Quaternion.LookRotation(direction);
		posOffset = (Vector3)splineOffsetPos + offset;
		rotOffset = orientationQuat * Quaternion.Euler(splineOffsetRot);
	}

	/// <summary>
	/// With defaults, distance 0 gives 1 - 10/30 = 2/3, the in ratio, and -20 gives 0.
	/// </summary>
	public float GetAnimParam(float pDistViewToMiderel)
	{
		if (startDistance + overrunDistance == 0f)
		{
			return 0f;
		}
		return 1f - ((-pDistViewToMiderel * speedFactor) + overrunDistance) / (startDistance + overrunDistance);
	}

	public float GetAnimInRatio()
	{
		return startDistance / (startDistance + overrunDistance);
	}

	public float GetAnimOutRatio()
	{
		return overrunDistance / (startDistance + overrunDistance);
	}

	/// <summary>
	/// Scales by 1/speedFactor: startDistance 20 at factor 0.5 gives 40.
	/// </summary>
	public float GetActivatorDistance()
	{
		return startDistance / speedFactor;
	}

	public float GetOverrunMiderelDistance()
	{
		return overrunDistance / speedFactor;
	}

	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline();
		// Only the lateral component flips.
		direction.x *= -1;
	}

	public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
	{
		for (int i = 0; i < carriages.Length; ++i)
		{
			pAssetCounts.Add(carriages[i].model);
			pAssetCounts.Add(carriages[i].collision);
		}
	}

	public override void RunValidation()
	{
		base.RunValidation();

		// Every offset is measured along direction, so a near-zero vector is rejected.
		if (direction.magnitude < 0.01f)
		{
			throw new ValidationException ("SidePopperData.Direction is not set! It must be non zero", this.gameObject);
		}
	}
}
