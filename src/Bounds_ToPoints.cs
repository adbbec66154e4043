/*
 * Lists a box's eight corners and scales a box about a pivot.
 */
using UnityEngine;

public static class Bounds_ToPoints
{
    public static Vector3[] ToPoints(this Bounds b)
    {
        Vector3[] points = new Vector3[8];

        // Bottom
        points[0] = new Vector3(b.min.x, b.min.y, b.min.z);
        // The corner index bits choose max over min: bit 0 for x, bit 1 for y and bit 2 for z, so
        // index 5 is (max.x, min.y, max.z).
        points[1] = new Vector3(b.max.x, b.min.y, b.min.z);
        points[2] = new Vector3(b.min.x, b.max.y, b.min.z);
        points[3] = new Vector3(b.max.x, b.max.y, b.min.z);

        // Top
        points[4] = new Vector3(b.min.x, b.min.y, b.max.z);
        points[5] = new Vector3(b.max.x, b.min.y, b.max.z);
        points[6] = new Vector3(b.min.x, b.max.y, b.max.z);
        points[7] = new Vector3(b.max.x, b.max.y, b.max.z);

        return points;
    }

    public static Bounds Scale(this Bounds b, Vector3 scale, Vector3 pivot)
    {
        // The center moves by scale relative to pivot and the extents scale with it. Because b is
        // a struct copy, the caller's value is unchanged.
        b.center = Vector3.Scale(b.center - pivot, scale) + pivot;
        b.extents = Vector3.Scale(b.extents, scale);
        return b;
    }
}
