/*
 * Estimates the TF position on a Curvy spline nearest to a point, using several search strategies
 * that trade speed for accuracy. GetNearestPointTFFastWalk narrows a window around a starting TF
 * by recursion. The other three methods sample the spline into short chords, project the point
 * onto each chord and keep the chord with the smallest squared distance. They then convert that
 * position on the chord back to TF. The methods share no state.
 */
using UnityEngine;
using System;
using FuzzNet;

public static class CurvySplineBase_GetNearestPointTFExt
{
    /// <summary>
    /// Experimental fast-only method. Assumes that the spline represents a 2D shape and does not check the Y axis.
    /// Does not use approximations.
    /// Use for Spline-Types with fast Evaluation speed (Linear, Bezier). 
    /// Otherwise, use GetNearestPointTF with higher FastStepCount instead.
    /// </summary>
    /// <param name="p">input point</param>
    /// <param name="pos">0&lt;=pos&lt;=1 , start position</param>
    /// <param name="range">0&lt;=range&lt;=1 , applies to Y dimension. start range (will be halfed on first iteration) (distance d^2 from r)</param>
    /// <param name="iterations">number of iterations</param>
    /// <returns></returns>
    public static float GetNearestPointTFFastWalk(this CurvySplineBase spline, Vector3 p, float pos, float range, int iterations=8) {
        // Each call halves the window, samples one point on each side of pos, and recurses toward
        // the closer one. Example: pos 0.5 with range 0.5 samples TF 0.25 and 0.75, and the next
        // call searches around the winner with half-width 0.125.
        float newrange = range *0.5f;

        if (pos<0)
            pos = 0;
        if (pos>1)
            pos = 1;
        float pos1 = pos-newrange;
        float pos2 = pos+newrange;
        // The sample positions are clamped to [0,1] so InterpolateFast is never asked for a TF
        // outside the spline.
        if (pos1<0) pos1 = 0;
        if (pos2>1) pos2 = 1;
        Vector3 p1 = spline.InterpolateFast(pos1+0);
        Vector3 p2 = spline.InterpolateFast(pos2);
        float df = (p1-p).sqrMagnitude;
        float dt = (p2-p).sqrMagnitude;

        if (iterations>0) {
            if (df<dt) {
                return spline.GetNearestPointTFFastWalk(p, pos1, newrange, iterations-1);
            } else {
                return spline.GetNearestPointTFFastWalk(p, pos2, newrange, iterations-1);
            }
        } else {
            // When iterations reach 0, the closer sample is returned; on a tie pos2 wins.
            return df<dt ? pos1 : pos2;
        }
    }

    /// <summary>
    /// Uses Catmull-Rom Curve Approximation.
    /// Avoid for Catmull-Rom Splines
    /// </summary>
    public static float GetNearestPointTFCatmulRom(this CurvySpline spline, Vector3 p) {
        // The nearest control point decides which segments are searched: the one ending at it and
        // the one starting at it, clamped to the spline's segment range.
        int i0 = -1;
        float dist = float.MaxValue;
        for(int i = 0; i<spline.ControlPointCount; i++) {
            float d = Vector3.SqrMagnitude(p - spline.ControlPoints[i].Position);
            if (d < dist) {
                i0 = i;
                dist = d;
            }
        }

        int i1 = Math.Max(0, i0-1);
        int i2 = Math.Min(i0, spline.Count-1);
        float result = float.MaxValue;
        float resultTF = 0;
        for(int j = i1; j<=i2; j++) {
            CurvySplineSegment seg = spline[j];
            for(int i = 0; i<seg.Approximation.Length-1; i++) {
                Vector3 pos = seg.Approximation[i];
                Vector3 pos2 = seg.Approximation[i+1];
                
                // project p onto line [pos, pos2]
                Vector3 v1 = p - pos;
                Vector3 v2 = pos2 - pos;
                
                float v2Magnitude = v2.x*v2.x+v2.y*v2.y+v2.z*v2.z;
                float v1Dotv2 = v1.x*v2.x+v1.y*v2.y+v1.z*v2.z;
                // factor is the fraction along the chord where the perpendicular from p lands;
                // clamping keeps the closest point on the chord itself.
                float factor = v1Dotv2/v2Magnitude;
                
                // clamp to [0,1]
                if (factor<0) {
                    factor=0;
                } else if (factor>1) {
                    factor = 1;
                }

                Vector3 closestToP = pos+v2*factor;

                float distanceToP = Vector3.SqrMagnitude(closestToP-p);
                if (distanceToP < result) {
                    result = distanceToP;
                    // Approximation point i sits at local F i/Granularity, so the hit lies at
                    // (i+factor)/Granularity. Example: Granularity 10, i 3 and factor 0.5 give
                    // local F 0.35.
                    float localF = (i+factor)/spline.Granularity;
                    resultTF = seg.LocalFToTF(localF);
                }
            }
        }
        return resultTF;
    }

    /// <summary>
    /// Samples each segment with the given granularity.
    /// </summary>
    public static float GetNearestPointTFWithGranularity(this CurvySpline spline, Vector3 p, int granularity) {
        float dist = float.MaxValue;
        float resultT = 0;

        // currentWorld carries the last sample across segment boundaries, so each segment's first
        // chord starts where the previous segment ended.
        Vector3 currentWorld = spline.Interpolate(0);
        for(int j = 0; j < spline.Segments.Count; j++) {
            float previousf = 0;
            
            for (int i = 1; i < granularity+1; i++) {
                float f = (float)i/(float)granularity;
                Vector3 pos = currentWorld;
                Vector3 pos2 = spline[j].Interpolate(f);
                
                // project p onto line [pos, pos2]
                Vector3 v1 = p - pos;
                Vector3 v2 = pos2 - pos;
                
                // Only x and y enter the projection, while the distance below uses all three axes.
                float v2Magnitude = v2.x*v2.x+v2.y*v2.y;
                float v1Dotv2 = v1.x*v2.x+v1.y*v2.y;
                float factor = v1Dotv2/v2Magnitude;
                
                // clamp to [1,0]
                if (factor<0) {
                    factor=0;
                } else if (factor>1) {
                    factor = 1;
                }

                Vector3 closestToP = pos+(v2*factor);
                float distanceToP = Vector3.SqrMagnitude(closestToP-p);
                if (distanceToP<dist) {
                    dist = distanceToP;
                    // The local F of the hit is the previous sample's F plus factor times one
                    // step. Example: granularity 4, i 2 (previousf 0.25) and factor 0.4 give 0.35.
                    resultT = spline[j].LocalFToTF((previousf+factor/granularity));
                }
                currentWorld = pos2;
                previousf = f;
            }
        }
        return resultT;

    }
    
    /// <summary>
    /// Similar to GetNearestPointTFWithGranularity()
    /// </summary>
    public static float GetNearestPointTFWithGlobalSamples(this CurvySpline spline, Vector3 p, int samples) {
        float dist = float.MaxValue;
        float resultT = 0;

        Vector3 currentWorld = spline.InterpolateFast(0);
        float previousf = 0;
        // Samples are spread over the whole spline's TF, so no segment conversion is needed.
        // Example: samples 10, i 3 and factor 0.5 give TF 0.2 + 0.05 = 0.25.
        for (int i = 1; i < samples+1; i++) {
            float f = (float)i/(float)samples;
            
            Vector3 pos = currentWorld;
            Vector3 pos2 = spline.InterpolateFast(f);
            
            // project p onto line [pos, pos2]
            Vector3 v1 = p - pos;
            Vector3 v2 = pos2 - pos;
            
            float v2Magnitude = v2.x*v2.x+v2.y*v2.y;
            float v1Dotv2 = v1.x*v2.x+v1.y*v2.y;
            float factor = v1Dotv2/v2Magnitude;
            
            // clamp to [1,0]
            if (factor<0) {
                factor=0;
            } else if (factor>1) {
                factor = 1;
            }
            
            Vector3 closestToP = pos+(v2*factor);
            
            float distanceToP = Vector3.SqrMagnitude(closestToP-p);
            if (distanceToP<dist) {
                dist = distanceToP;
                resultT = previousf+factor/samples;
            }
            
            currentWorld = pos2;
            previousf = f;
        }

        return resultT;
    }
    
    
    /// <summary>
    /// Projects p onto the line through a and b using x and y only; with segmentClamp false, the
    /// point may lie beyond a or b on the infinite line.
    /// </summary>
    static Vector3 GetClosetPoint(Vector3 a, Vector3 b, Vector3 p, bool segmentClamp) {
        // project p onto line [a, b]
        Vector3 v1 = p - a;
        Vector3 v2 = b - a;
        
        float v2Magnitude = v2.x*v2.x+v2.y*v2.y;
        float v1Dotv2 = v1.x*v2.x+v1.y*v2.y;
        float factor = v1Dotv2/v2Magnitude;
        
        if (segmentClamp) {
            // clamp to [0,1]
            if (factor<0) {
                factor=0;
            } else if (factor>1) {
                factor = 1;
            }
        }

        Vector3 closestToP = a+(v2*factor);
        return closestToP;
    }
}
