/*
 * Configures a side popper that slides along direction past the track as distanceFromHugo grows,
 * and computes its offset from the spline for a given distance. GetSidePopperSplineOffset(float)
 * turns the signed distance, negative before and positive after, into an animation parameter
 * through the in and out easing curves, maps it onto a path running from startDistance behind
 * direction to overrunDistance ahead of it, and hands the result to the Vector3 overload, which
 * adds the stored spline offsets and faces along direction. Optional shake curves add random
 * jitter on top. Mirroring flips direction.x and the carriage asset paths, and validation rejects
 * a near-zero direction.
 */
using UnityEngine;


public class SidePopperTargetData : BallSwitchData
{
    // Local Data
    [ModelCollisionPathsAttrib(true, "Prefabs/Obstacles/", ".model.prefab", ".collision.prefab", null, null)]
    public ModelCollisionPaths[] carriages;
    public AnimationCurve animEasingIn;
    public AnimationCurve animEasingOut;
    public AnimationCurve shakeIn;
    public AnimationCurve shakeOut;

    [Header("Kick Reward")]
    public PickupSpawner.PickupSpawnerData p_RewardData;

    public SidePopperTargetData()
    {
    }

    public Vector3 direction = new Vector3(-1.0f, 0.0f, 0.0f); // left
    public float startDistance = 20.0f; // when do the popper start moving?
    public float overrunDistance = 10.0f; // when do they have to hurl the spy away?
    [Range(0, 2)]
    public float speedFactor = 1.0f;
    public float shakePositionAmplituteMax = 0.2f;
    public Vector3 shakeRotationAmplituteMax = new Vector3(5.0f, 0.0f, 5.0f);

    public float speedDirection
    {
        // Returns +1 for a positive speedFactor and -1 for zero or a negative one.
        get { return speedFactor > 0 ? 1 : (-1); }
    }
    public Vector3 startOffset
    {
        // With the default direction (-1,0,0) and startDistance 20 this gives (20,0,0).
        get { return startDistance * (-direction); }
    }
    public Vector3 endOffset
    {
        get { return (direction) * overrunDistance; }
    }

    public override bool visibleDuringBoost
    {
        get { return false; }
    }

    public override bool destroyOnBoostEnd
    {
        get { return true; }
    }

    // Eased offset
    public virtual void GetSidePopperSplineOffset(float distanceFromHugo, out Vector3 posOffset, out Quaternion rotOffset)
    {
        // anim is only the fallback used when the relevant easing curve is null or has no keys.
        float anim = GetAnimParam(distanceFromHugo);
        float animParam;
        float shakeParam;
        if (distanceFromHugo < 0.0f)
        {
            // Moving to hugo
            float to = 1.0f - -distanceFromHugo / startDistance;
            if (animEasingIn != null && animEasingIn.length > 0)
            {
                // The in curve is scaled by the in-ratio, so with defaults 20 and 10 the parameter
                // spans 0 to 0.667 while approaching.
                animParam = GetAnimInRatio() * animEasingIn.Evaluate(to);
            }
            else
            {
                animParam = anim;
            }
            if (shakeIn != null && shakeIn.length > 0)
            {
                shakeParam = shakeIn.Evaluate(to);
            }
            else
            {
                shakeParam = 0.0f;
            }
        }
        else
        {
            // Moving away from hugo
            float to = distanceFromHugo / overrunDistance;
            if (animEasingOut != null && animEasingOut.length > 0)
            {
                // The out phase continues from the in-ratio to 1, for example 0.667 + 0.333 times
                // the curve value with the defaults.
                animParam = GetAnimInRatio() + GetAnimOutRatio() * animEasingOut.Evaluate(to);
            }
            else
            {
                animParam = anim;
            }
            if (shakeOut != null && shakeOut.length > 0)
            {
                shakeParam = shakeOut.Evaluate(to);
            }
            else
            {
                shakeParam = 0.0f;
            }
        }

        // The path starts at -direction times startDistance; with direction (-1,0,0) and the
        // defaults, parameter 0 gives x 20, 0.667 gives x 0 and 1 gives x -10.
        Vector3 offset = direction * -startDistance;
        GetSidePopperSplineOffset(offset + (animParam * direction * (startDistance + overrunDistance)), out posOffset, out rotOffset);

        if (shakeParam > 0.0f)
        {
            // Jitter uses Random.insideUnitSphere on every call, so the result differs between
            // calls even for the same distance.
            posOffset += (Random.insideUnitSphere) * shakeParam * shakePositionAmplituteMax;
            // Rotation jitter scales each Euler axis separately by shakeRotationAmplituteMax and
            // is applied before the base rotation.
            rotOffset = Quaternion.Euler(Vector3.Scale(Random.insideUnitSphere, shakeRotationAmplituteMax * shakeParam)) * rotOffset;
        }
    }

    public virtual void GetSidePopperSplineOffset(Vector3 offset, out Vector3 posOffset, out Quaternion rotOffset)
    {
        // A zero direction falls back to identity because LookRotation cannot build a rotation
        // from a zero vector.
        Quaternion lookRot = direction.sqrMagnitude == 0.0f ? Quaternion.identity : Quaternion.LookRotation(direction);

        // The Vector2 offset is widened to a Vector3 with z 0 before the path offset is added.
        posOffset = (Vector3)splineOffsetPos + offset;
        rotOffset = lookRot * Quaternion.Euler(splineOffsetRot);
    }

    public float GetAnimParam(float pDistViewToHugo)
    {
        // Guards the division below when both distances are zero.
        if ((startDistance + overrunDistance) == 0.0f)
        {
            return 0.0f;
        }
        // With defaults and speedFactor 1: distance -20 gives 0, 0 gives 0.667 and 10 gives 1;
        // values outside that range are not clamped, so -30 gives -0.333.
        return 1.0f - ((overrunDistance - (pDistViewToHugo * speedFactor)) / (startDistance + overrunDistance));
    }

    public float GetAnimInRatio()
    {
        // This is startDistance's share of the whole path, 20/30 = 0.667 with the defaults;
        // GetAnimOutRatio returns the remaining share, and the two add up to 1.
        return startDistance / (startDistance + overrunDistance);
    }

    public float GetAnimOutRatio()
    {
        return overrunDistance / (startDistance + overrunDistance);
    }

    public float GetActivatorDistance()
    {
        // The distance is divided by speed, so speedFactor 0.5 with startDistance 20 gives 40.
        return startDistance / speedFactor;
    }

    public float GetOverrunHugoDistance()
    {
        return overrunDistance / speedFactor;
    }

    public override void MirrorAboutSpline()
    {
        base.MirrorAboutSpline();

        // Mirroring across the spline flips only the sideways component of the slide direction.
        direction.x *= -1.0f;
        for (int i = 0; i < carriages.Length; i++)
        {
            TrackSystemHelper.TryMirrorAssetPath(carriages[i].model, out carriages[i].model);
            TrackSystemHelper.TryMirrorAssetPath(carriages[i].collision, out carriages[i].collision);
        }
    }

    /// <summary>
    /// Does not call the base method, so only the carriage model and collision paths are requested,
    /// not modelPrefabPath or collisionPrefabPath.
    /// </summary>
    public override void AddAssetPoolRequirements(IAssetRequirementBuilder pAssetCounts, float pMaxViewableDistance)
    {
        for (int i = 0; i < carriages.Length; i++)
        {
            pAssetCounts.Add(carriages[i].model);
            pAssetCounts.Add(carriages[i].collision);
        }
    }

    public override void RunValidation()
    {
        base.RunValidation();

        // Any direction shorter than 0.01 is rejected, since it would leave the popper with no
        // usable facing or path.
        if (direction.magnitude < 0.01f)
        {
            throw new ValidationException("SidePopperData.Direction is not set! It must be non zero", this.gameObject);
        }
    }
}
