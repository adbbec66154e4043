/*
 * Static helpers that build or reshape Unity AnimationCurves by shifting keys, smoothing tangents,
 * integrating numerically, turning keys into step bars and flipping values. Offset, CreateBarChart
 * and MirrorY build new curves and leave the input keys unchanged. SmoothAllTangents edits the
 * curve in place. The methods share no state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static class AnimationCurveExtensions
{
    public static AnimationCurve Offset(AnimationCurve pCurve, float pXOffset, float pYOffset)
    {
        Keyframe[] keys = pCurve.keys;
        Keyframe[] newKeys = new Keyframe[keys.Length];

        for (int i = 0; i < keys.Length; i++)
        {
            Keyframe key = keys[i];
            // Time and value are shifted, but tangents are copied unchanged because a pure
            // translation keeps every slope.
            newKeys[i] = new Keyframe(key.time + pXOffset, key.value + pYOffset, key.inTangent, key.outTangent);
        }

        return new AnimationCurve(newKeys);
    }

    /// <summary>
    /// Smooth the tangents for all the keys in the curve
    /// </summary>
    /// <param name="pCurve"></param>
    public static void SmoothAllTangents(this AnimationCurve pCurve)
    {
        for (int i = 0; i < pCurve.length; i++)
        {
            // Each key is smoothed with weight 0; an empty curve makes no calls.
            pCurve.SmoothTangents(i, 0f);
        }
    }

    /// <summary>
    /// Return the area under the curve starting at a point for a given distance
    /// </summary>
    /// <param name="pCurve"></param>
    /// <param name="pXStart"></param>
    /// <param name="pXLength"></param>
    /// <param name="pSamples">Number of divisions</param>
    /// <returns></returns>
    public static float AreaUnderCurve(AnimationCurve pCurve, float pXStart, float pXLength, int pSamples)
    {
        float currentResult = 0f;

        // Applies the trapezoidal rule over pSamples equal strips of width pXLength/pSamples.
        // Example: for y = x, start 0, length 1 and 2 samples, the result is (0+0.5)/2*0.5 +
        // (0.5+1)/2*0.5 = 0.5. With pSamples 0 the loop is skipped and 0 is returned, and a
        // negative length yields a negative area.
        for (int i = 1; i <= pSamples; i++)
        {
            float pointA = pXStart + (i - 1) * (pXLength / (float)pSamples);	// Starting point
            float pointB = pXStart + i * (pXLength / (float)pSamples);	// Ending point

            float evaluatePointA = pCurve.Evaluate(pointA);
            float evaluatePointB = pCurve.Evaluate(pointB);

            float step = ((evaluatePointB + evaluatePointA) / 2f) * (pXLength / (float)pSamples);

            currentResult += step;
        }

        return currentResult;
    }

    public static AnimationCurve CreateBarChart(this AnimationCurve curve, float barWidth=0.05f)
    {
        var distinctValues = new List<Keyframe>(curve.keys.Length* 2);

        for (int j = 0; j < curve.keys.Length; j++)
        {
            var key = curve.keys[j];

            // Each key becomes a bar's left edge, half a bar before its time, holding its value;
            // the infinite in-tangent and zero out-tangent make the curve step to this value and
            // stay flat.
            distinctValues.Add(new Keyframe(key.time - barWidth/2, key.value, Mathf.Infinity, 0));

            // do we draw a small bar next to this key?
            // Only do this if we are not drawing a barWidth
            if (j < (curve.keys.Length - 1))
            {
                var nextKey = curve.keys[j + 1];
                var keyDelta = nextKey.time - key.time;

                // The drop to zero is added only when the next key lies more than one bar width
                // away. Example: keys at 0 (value 3) and 1 (value 5) with width 0.05 give edges at
                // -0.025, 0.025, 0.975 and 1.025.
                if (keyDelta > barWidth )
                {
                    distinctValues.Add(new Keyframe(key.time + barWidth/2, 0, Mathf.Infinity, 0));
                }
            }
            else
            {
                distinctValues.Add(new Keyframe(key.time + barWidth/2, 0, Mathf.Infinity, 0));
            }
        }

        if (distinctValues.Count > 0)
        {
            // A zero key just before the first edge makes the chart rise from zero.
            distinctValues.Add(new Keyframe(distinctValues[0].time - 0.01f, 0, Mathf.Infinity, 0));
        }

        return new AnimationCurve(distinctValues.ToArray());
    }

    public static AnimationCurve MirrorY(this AnimationCurve pCurve)
    {
        Keyframe[] keys = new Keyframe[pCurve.length];

        for (int i = 0; i < pCurve.length; i++)
        {
            keys[i].value = -pCurve.keys[i].value;
            keys[i].time = pCurve.keys[i].time;

            // Infinite tangents keep their sign, while the other tangents are negated to match the
            // negated values.
            if (float.IsInfinity(pCurve.keys[i].inTangent))
            {
                keys[i].inTangent = pCurve.keys[i].inTangent;
            }
            else
            {
                keys[i].inTangent = -pCurve.keys[i].inTangent;
            }

            if (float.IsInfinity(pCurve.keys[i].outTangent))
            {
                keys[i].outTangent = pCurve.keys[i].outTangent;
            }
            else
            {
                keys[i].outTangent = -pCurve.keys[i].outTangent;
            }
        }

        AnimationCurve result = new AnimationCurve(keys);
        result.postWrapMode = pCurve.postWrapMode;
        result.preWrapMode = pCurve.preWrapMode;

        return result;
    }
}
