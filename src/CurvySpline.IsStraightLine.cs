/*
 * Tests whether a Curvy spline, or a plain list of positions and rotations, lies on one straight
 * line with unchanging rotation, within an angle tolerance in degrees. Consecutive direction
 * vectors are compared with Vector3.Angle and consecutive rotations with Quaternion.Angle. The
 * first angle above the tolerance returns false.
 */
using UnityEngine;

using FuzzNet;

public static class CurvySpline_IsStraightLine
{
    public static bool IsStraightLine(this CurvySpline spl, float angleTolerance=0.01f) {
        if (spl.ControlPointCount<2) {
            return false;
        }
        CurvyConnection cFirst = spl.GetFirstControlPoint().ConnectionAny;
        CurvyConnection cLast = spl.GetLastControlPoint().ConnectionAny;
        Vector3 a, b, c;
        // At an end whose connection has a nonzero Heading, the direction to the neighbouring
        // position beyond that end must also continue straight into the first or last segment.
        if (cFirst != null && cFirst.Heading != 0) {
             a = spl.ControlPoints[0].GetPrevPosition();
             b = spl.ControlPoints[0].Position;
            c = spl.ControlPoints[1].Position;
            float angle = Vector3.Angle(b-a, c-b);
             if (angle > angleTolerance) {
                return false;
            }
        }
        if (cLast != null && cLast.Heading != 0) {
             a = spl.ControlPoints[spl.ControlPointCount-2].Position;
             b = spl.ControlPoints[spl.ControlPointCount-1].Position;
             c = spl.ControlPoints[spl.ControlPointCount-1].GetNextPosition();
            float angle = Vector3.Angle(b-a, c-b);
             if (angle > angleTolerance) {
                return false;
            }
        }

        // Control points are compared through their transforms' local positions. Example: (0,0,0),
        // (1,0,0), (2,0.001,0) bend by about 0.057 degrees and fail the default tolerance of 0.01.
        a = spl.ControlPoints[0].Transform.localPosition;
        b = spl.ControlPoints[1].Transform.localPosition;
        for(int i = 2; i<spl.ControlPointCount; i++) {
            c = spl.ControlPoints[i].Transform.localPosition;
            float angle = Vector3.Angle(b-a, c-b);
            if (angle > angleTolerance) {
                return false;
            }
            a = b;
            b = c; 
        }
        
        Quaternion q = spl.ControlPoints[0].Transform.localRotation;
        for(int i = 1; i<spl.ControlPointCount; i++) {
            Quaternion q2 = spl.ControlPoints[i].Transform.localRotation;
            float angle = Quaternion.Angle(q, q2);
            if (angle > angleTolerance) {
                return false;
            }
            q = q2;
        }
        
        return true;
    }

    public static bool IsStraightLine(Vector3[] pos, Quaternion[] rot=null, float angleTolerance=0.01f) {
        if (pos.Length<2) {
            return false;
        } else if (pos.Length==2 && rot==null) {
             return true;
        }
        Vector3 a = pos[0];
        Vector3 b = pos[1];
        Vector3 c;
        for(int i = 2; i<pos.Length; i++) {
            c = pos[i];
            float angle = Vector3.Angle(b-a, c-b);
            if (angle > angleTolerance) {
                return false;
            }
            a = b;
            b = c;
        }
        
        if (rot!=null) {
            Quaternion q = rot[0];
            for(int i = 1; i<rot.Length; i++) {
                Quaternion q2 = rot[i];
                float angle = Quaternion.Angle(q, q2);
                if (angle > angleTolerance) {
                    return false;
                }
                q = q2;
            }
        }
        
        return true;
    }
}
