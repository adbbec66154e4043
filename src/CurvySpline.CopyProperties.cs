/*
 * Copies one Curvy spline's shape and orientation settings, and optionally its auto-refresh
 * settings, onto another. It refreshes the target only if any of those settings differed. Each
 * property is compared before it is assigned, so the returned flag reflects real differences. The
 * ShowApproximation, ShowGizmos, ShowOrientation and ShowTangents flags are copied too but never
 * count as a change, so display-only differences cause no Refresh.
 */
using UnityEngine;

public static class CurvySpline_CopyProperties
{
    /// <summary>
    /// Copies all spline properties from a other spline: Interpolation, Closed, AutoEndTangents, Granularity, Orientation, UpVector, Swirl, SwirlTurns, UserValueSize, and optionally the update properties AutoRefresh, AutoRefreshLength and AutoRefreshOrientation.
    /// </summary>
    /// <param name="spline"></param>
    /// <param name="from"></param>
    /// <param name="includeUpdateProps"></param>
    /// <returns>true if any property has changed</returns>
    public static bool CopyPropertiesFrom(this CurvySpline spline, CurvySpline from, bool includeUpdateProps)
    {
        bool changed = false;
        // The comparisons must come before the matching assignments, or changed would stay false.
        changed |= spline.Interpolation != from.Interpolation;
        changed |= spline.Closed != from.Closed;
        changed |= spline.AutoEndTangents != from.AutoEndTangents;
        changed |= spline.Granularity != from.Granularity;
        spline.Interpolation = from.Interpolation;
        spline.Closed = from.Closed;
        spline.AutoEndTangents = from.AutoEndTangents;
        spline.Granularity = from.Granularity;
        changed |= spline.Orientation != from.Orientation;
        changed |= spline.SetControlPointRotation != from.SetControlPointRotation;
        changed |= spline.InitialUpVector != from.InitialUpVector;
        changed |= spline.Swirl != from.Swirl;
        changed |= spline.SwirlTurns != from.SwirlTurns;
        changed |= spline.UserValueSize != from.UserValueSize;
        spline.Orientation = from.Orientation;
        spline.SetControlPointRotation = from.SetControlPointRotation;
        spline.InitialUpVector = from.InitialUpVector;
        spline.Swirl = from.Swirl;
        spline.SwirlTurns = from.SwirlTurns;
        spline.UserValueSize = from.UserValueSize;

        // With includeUpdateProps false, the target keeps its own AutoRefresh, AutoRefreshLength
        // and AutoRefreshOrientation.
        if (includeUpdateProps)
        {
            changed |= (spline.AutoRefresh != from.AutoRefresh);
            changed |= (spline.AutoRefreshLength != from.AutoRefreshLength);
            changed |= (spline.AutoRefreshOrientation != from.AutoRefreshOrientation);
            spline.AutoRefresh = from.AutoRefresh;
            spline.AutoRefreshLength = from.AutoRefreshLength;
            spline.AutoRefreshOrientation = from.AutoRefreshOrientation;
        }
        spline.ShowApproximation = from.ShowApproximation;
        spline.ShowGizmos = from.ShowGizmos;
        spline.ShowOrientation = from.ShowOrientation;
        spline.ShowTangents = from.ShowTangents;

        // Refresh runs once after all properties are set, not once per property.
        if (changed) {
            spline.Refresh();
        }

        return changed;
    }
}
