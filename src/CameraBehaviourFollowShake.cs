/*
 * Runs the follow camera, then while in use adds a random offset per axis within plus or minus
 * shakeIntensity. The offset stays at full strength for the first shakeFullIntensityFraction of
 * shakeDuration, then fades linearly to zero. When the shake ends, the camera hands back to
 * returnBehaviour.
 */
using UnityEngine;

// adds camera shake to simple follow camera
public class CameraBehaviourFollowShake : CameraBehaviourFollow
{
    public Vector3 shakeIntensity;
    public float shakeDuration;

    [Range(0.0f, 0.9f)]
    public float shakeFullIntensityFraction;

    private float time;


    public override void InternalUpdate()
    {
        base.InternalUpdate();

        if (inUse)
        {
            if (time < shakeDuration)
            {
                // While time is paused, the camera neither shakes nor advances the timer.
                if (Time.timeScale > 0f)
                {
                    float lIntensityEndTime = shakeDuration * shakeFullIntensityFraction;

                    // With duration 1 and fraction 0.5 the fade starts at 0.5; at time 0.75 the
                    // multiplier is 1 - 0.25 / 0.5 = 0.5.
                    float lShakeIntensityMulitplier = time < lIntensityEndTime ? 1f :
                                1f - (time - lIntensityEndTime) / (shakeDuration - lIntensityEndTime);

                    Vector3 iRand = new Vector3(Random.Range(-shakeIntensity.x, shakeIntensity.x),
                                                Random.Range(-shakeIntensity.y, shakeIntensity.y),
                                                Random.Range(-shakeIntensity.z, shakeIntensity.z));

                    position += iRand * lShakeIntensityMulitplier;

                    time += Time.deltaTime;
                }

            }
            else
            {
                // if shake is over and camera wants to return to another behaviour, transition back

                if (returnBehaviour != null && !controller.InTransition)
                    ApplyReturnBehaviour();
            }
        }
    }

    public override void BeginUse()
    {
        base.BeginUse();
        time = 0f;
    }
}
