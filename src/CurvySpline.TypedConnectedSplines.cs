using UnityEngine;
using System.Collections.Generic;

public static class CurvySpline_FindAllConnected {
    /// <summary>
    /// Includes this spline itself if it is a TSpline. Order follows the depth-first visit.
    /// </summary>
    public static List<TSpline> FindAllConnectedSplinesOfType<TSpline>(this CurvySpline spline) where TSpline:CurvySpline {
        List<TSpline> uniqueSet = new List<TSpline>();
        FindAllConnectedSplinesOfType(spline, ref uniqueSet);
        return uniqueSet;
    }

    public static void FindAllConnectedSplinesOfType<TSpline>(this CurvySpline spline, ref List<TSpline> uniqueSet) where TSpline:CurvySpline {
        // Splines of another type are still walked, so TSplines reached only through them are
        // found too; only TSplines are recorded.
        if (spline is TSpline) {
            if (uniqueSet.Contains((TSpline)spline)) {
                return;
            }
            uniqueSet.Add((TSpline)spline);
        }
        // sad check
        if (!spline.IsInitialized) {
            // Connection data may not exist until the spline is refreshed.
            spline.RefreshImmediately();
        }
        // recursive
        foreach(CurvySplineSegment cp in spline.ControlPoints) {
            CurvySplineSegment counterpart = null;
            if (cp.Connection!=null) {
                counterpart = (cp.Connection.GetCounterpart(cp));
            }

            // Starts at -1 so the pre-increment below reads index 0 first.
            int connectedBy = -1;
            // Visits the point's own connection counterpart first, then every segment in
            // ConnectedBy.
            do {
                if (counterpart!=null && counterpart.Spline is TSpline) {
                    TSpline connectedSpline = (TSpline)counterpart.Spline;
                    // Skipping splines already listed stops endless recursion around loops of
                    // connected splines.
                    if (!uniqueSet.Contains(connectedSpline)) {
                        FindAllConnectedSplinesOfType<TSpline>(connectedSpline, ref uniqueSet);
                    }
                }
                if (++connectedBy < cp.ConnectedBy.Count) {
                    counterpart = cp.ConnectedBy[connectedBy];
                } else {
                    break;
                }
            } while(true);
        }
    }

    
    /// <summary>
    /// May be used to find only subset of connected splines.
    /// Adds all connected splines of type TSpline until an endpoint is found.
    /// </summary>
    /// <param name="spline">the first spline to search connections on.</param>
    /// <param name="uniqueSet">list to which connected splines are added. Each spline will be added only once.</param>
    /// <param name="endPoints">array of control points of splines which define the endpoints of the subset</param>
    public static void FindAllConnectedSplinesOfType<TSpline>(this CurvySpline spline, ref List<TSpline> uniqueSet, CurvySplineSegment[] endPoints) where TSpline:CurvySpline {
        if (spline is TSpline) {
            if (uniqueSet.Contains((TSpline)spline)) {
                return;
            }
            uniqueSet.Add((TSpline)spline);
        }
        // sad hack
        if (!spline.IsInitialized) {
            spline.RefreshImmediately();                    
        }
        // recursive
        foreach(CurvySplineSegment cp in spline.ControlPoints) {
            // Reaching an end point stops the whole scan of this spline, including the points
            // after it, not just this point.
            foreach (CurvySplineSegment t in endPoints) {
                if (t==cp) {
                    return;
                }
            }
            CurvySplineSegment counterpart = null;
            if (cp.Connection!=null) {
                counterpart = (cp.Connection.GetCounterpart(cp));
            }

            int connectedBy = -1;
            do {
                if (counterpart!=null && counterpart.Spline is TSpline) {
                    TSpline connectedSpline = (TSpline)counterpart.Spline;
                    // There is no Contains check here; recursion is cut short by the check at the
                    // top for TSplines only. Loops through non-TSpline splines are not cut short.
                    FindAllConnectedSplinesOfType<TSpline>(connectedSpline, ref uniqueSet, endPoints);
                }
                if (++connectedBy < cp.ConnectedBy.Count) {
                    counterpart = cp.ConnectedBy[connectedBy];
                } else {
                    break;
                }
            } while(true);
        }
    }
}
