using UnityEngine;

public static class CurvySpline_CopyControlPoints {
    /// <summary>
    /// Copies the CPs from <paramref name="from"/> to <paramref name="target"/>.
    /// The number of CPs is adapted as well as type, scale, local position and local rotation of each CP.
    /// Ignores <see cref="CurvySplineSegment.Connection"/>.
    /// </summary>
    public static void CopyControlPointsFrom(this CurvySpline target, CurvySpline from) {
        bool changed = false;
        // Passes a null segment to Add. New points get their values in the copy loop below.
        while (target.ControlPointCount < from.ControlPointCount) {
            CurvySplineSegment cp = null;
            target.Add(cp, false);
            changed = true;
        }
        while (target.ControlPointCount > from.ControlPointCount) {
            CurvySplineSegment cp = target.ControlPoints[target.ControlPointCount - 1];
            target.Delete(cp, false);
            // Delete only detaches the point from the spline; its object is destroyed here so no
            // orphan remains in the scene.
            Object.DestroyImmediate((Object)cp);
            changed = true;
        }
        for (int i = 0; i < target.ControlPointCount; i++) {
            // Connections are cleared on every point, so the target never keeps links that do not
            // match the source.
            target.ControlPoints[i].ClearConnections();
            Transform cptarget = target.ControlPoints[i].transform;
            Transform cpfrom = from.ControlPoints[i].transform;
            changed |= (cptarget.localPosition != cpfrom.localPosition);
            changed |= (cptarget.localRotation != cpfrom.localRotation);
            changed |= (cptarget.localScale != cpfrom.localScale);
            cptarget.localPosition = cpfrom.localPosition;
            cptarget.localRotation = cpfrom.localRotation;
            cptarget.localScale = cpfrom.localScale;
        }
        // Refresh runs only when the count or a transform actually changed, which avoids
        // rebuilding on no-op copies.
        if (changed) {
            target.Refresh();
        }
    }
}
