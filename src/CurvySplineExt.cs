using UnityEngine;

public static class CurvySplineExt {
    /// <summary>
    /// Same as CurvySpline.DistanceToTF() but returns 1 if distance is equal to spline length.
    /// </summary>
    public static float DistanceToTFSafe(this CurvySpline spline, float distance) {
        // Near full length, 1 is returned directly instead of going through DistanceToTF.
        if (Mathf.Approximately(spline.Length, distance)) {
            return 1;
        }
        return spline.DistanceToTF(distance);
    }

    /// <summary>
    /// determines if cp is attached to a spline that still doesn't know about it
    /// example: a CP was added to a spline and later the spline was deleted: this gets rid of the DLL errors, but why are we trying to talk to a non-existant scene object again?
    /// </summary>
    public static bool IsControlPointOrphaned(this CurvySplineSegment segment) {
        // An orphan is a point whose spline is initialized but does not list it; an uninitialized
        // spline always gives false.
        return segment.Spline.IsInitialized && segment.ControlPointIndex == -1;
    }
}
