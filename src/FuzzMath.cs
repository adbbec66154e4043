/*
 * Two float helpers: WrapAngle180 brings an angle into [-180, 180] by whole turns, and LerpTime
 * eases from lMin to lMax over real time.
 */
using UnityEngine;
public static class FuzzMath
{
    public static float WrapAngle180(float lAngleIn)
    {
        while (lAngleIn < -180f)
        {
            lAngleIn += 360f;
        }

        while (lAngleIn > 180f)
        {
            lAngleIn -= 360f;
        }

        return lAngleIn;
    }

    public static float LerpTime(float lMin, float lMax, float lStartTime, float lScale)
    {
        // Progress is real elapsed seconds times lScale, e.g. scale 2 after 0.25 s gives 0.5,
        // halfway.
        if ((Time.realtimeSinceStartup - lStartTime) * lScale < 1f)
        {
            if (lMin > lMax)
            {
                return Mathf.Lerp(lMax, lMin, 1f - ((Time.realtimeSinceStartup - lStartTime) * lScale));
            }

            return Mathf.Lerp(lMin, lMax, (Time.realtimeSinceStartup - lStartTime) * lScale);
        }

        return lMax;
    } 
}
