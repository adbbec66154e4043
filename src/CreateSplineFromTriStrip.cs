using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class will take a mesh and use its vertex positions to create control points
/// in a curvy spline.
/// </summary>
public class CreateSplineFromTriStrip {

    /// <summary>
    /// Clears spl and rebuilds it from the mesh's triangle vertices in order, skipping one corner
    /// per triangle and adding each position once.
    /// </summary>
    public static void Create(CurvySpline spl, Mesh mesh, Transform localTransform = null, int startVert = 0, int skipVert = 0, bool clockwise = false, bool flippedDirection = false){
        spl.Clear();
        int numFaces = mesh.triangles.Length/3;
        List<Vector3> verts = new List<Vector3>();

		for( int i = 0; i < numFaces; ++i )
		{
            // Tri strip
            int dir = clockwise ? 1 : -1;
            // Walks the triangle's corners from startVert, one step each way by winding and
            // wrapping within 0 to 2; the corner equal to skipVert is left out.
            for (int j = 0, vertIdx = startVert; j < 3; ++j, vertIdx = (int)Mathf.Repeat(vertIdx + dir, 3))
            {
                if (vertIdx == skipVert)
                    continue;

                int idx = mesh.triangles[i*3 + vertIdx];
                Vector3 p = mesh.vertices[idx];
                if (localTransform != null)
                     p = localTransform.TransformPoint(p);
                 // Exact duplicate positions are dropped, so vertices shared between neighbouring
                 // triangles give a single point; this check grows slower as the list grows.
                 if (!verts.Contains(p))
                     verts.Add(p);
            }
		}

        if (flippedDirection)
            verts.Reverse();

        CurvySplineSegment prev = null;
        for (int i = 0; i < verts.Count; ++i)
        {
            CurvySplineSegment cp = spl.Add(prev);
            cp.Position = verts[i];
            // Each point faces the next one, and the last faces away from the one before; a single
            // point faces forward.
            Vector3 dir = Vector3.forward;
            if (i < verts.Count - 1)
                dir = verts[i + 1] - verts[i];
            else if (verts.Count > 1)
                dir = verts[i] - verts[i - 1];

            cp.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);

            prev = cp;
        }

        // Granularity is set before Refresh so the rebuilt cache uses it.
        spl.Granularity = 4;
        spl.Refresh();
    }

    /// <summary>
    /// Orientation of control points can actually affect the location of points along the spline. This is because they are essentially bezier handles. 
    /// If the curve controls are oriented with the curve, then the curvature will be more natural.
    /// </summary>
    /// <param name="spl"></param>
    public static void OrientSplineCPsInDirection(CurvySpline spl) {
        // Same rule as Create: face the next point, the last faces away from the previous, and a
        // single point faces forward.
        for (int i = 0; i < spl.ControlPoints.Count; ++i) {
            CurvySplineSegment cp = spl.ControlPoints[i];
            Vector3 dir = Vector3.forward;
            if (i < spl.ControlPointCount - 1)
                dir = spl.ControlPoints[i + 1].Position - cp.Position;
            else if (spl.ControlPointCount > 1)
                dir = cp.Position - spl.ControlPoints[i - 1].Position;

            cp.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
