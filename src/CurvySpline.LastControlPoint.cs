/*
 * Returns a spline's first or last control point, or null when it has none.
 */
using UnityEngine;

public static class CurvySpline_GetLastControlPoint {
    public static CurvySplineSegment GetLastControlPoint(this CurvySpline spline) {
        return spline.ControlPointCount>0 ? spline.ControlPoints[spline.ControlPointCount-1] : null;
    }
    public static CurvySplineSegment GetFirstControlPoint(this CurvySpline spline) {
        return spline.ControlPointCount>0 ? spline.ControlPoints[0] : null;
    }
}
