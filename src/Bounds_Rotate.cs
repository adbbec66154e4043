/*
 * Produces axis-aligned Bounds that enclose a box after a rotation about a pivot, or after a full
 * matrix transform. Both methods map the eight corners of the input box, in the same corner order
 * as ToPoints. They then rebuild an axis-aligned box around the mapped corners.
 */
using UnityEngine;

public static class Bounds_Rotate
{
    public static Bounds Rotate(this Bounds b, Quaternion rot, Vector3 pivot)
    {
        Vector3 tMin = b.min;
        Vector3 tMax = b.max;

        Vector3[] vertices = new Vector3[8];
        vertices[0] = rot * (new Vector3(tMin.x, tMin.y, tMin.z) - pivot) + pivot;
        vertices[1] = rot * (new Vector3(tMax.x, tMin.y, tMin.z) - pivot) + pivot;
        vertices[2] = rot * (new Vector3(tMin.x, tMax.y, tMin.z) - pivot) + pivot;
        vertices[3] = rot * (new Vector3(tMax.x, tMax.y, tMin.z) - pivot) + pivot;
        vertices[4] = rot * (new Vector3(tMin.x, tMin.y, tMax.z) - pivot) + pivot;
        vertices[5] = rot * (new Vector3(tMax.x, tMin.y, tMax.z) - pivot) + pivot;
        vertices[6] = rot * (new Vector3(tMin.x, tMax.y, tMax.z) - pivot) + pivot;
        vertices[7] = rot * (new Vector3(tMax.x, tMax.y, tMax.z) - pivot) + pivot;

        // A new Bounds sits at the origin with zero size, so it is first centred on the corner
        // average. Encapsulating from there keeps the origin from being pulled into the result.
        Bounds Result = new Bounds();
        for (int i = 0; i < 8; i++)
        {
            Result.center += vertices[i];
        }
        Result.center = Result.center / 8f;

        for (int i = 0; i < 8; i++)
        {
            Result.Encapsulate(vertices[i]);
        }

        return Result;
    }

    public static Bounds Tranform(this Bounds b, Matrix4x4 trans)
    {
        Vector3 tMin = b.min;
        Vector3 tMax = b.max;

        Vector3[] vertices = new Vector3[8];
        // MultiplyPoint applies the whole matrix, including translation and the projective divide,
        // to each corner.
        vertices[0] = trans.MultiplyPoint(new Vector3(tMin.x, tMin.y, tMin.z));
        vertices[1] = trans.MultiplyPoint(new Vector3(tMax.x, tMin.y, tMin.z));
        vertices[2] = trans.MultiplyPoint(new Vector3(tMin.x, tMax.y, tMin.z));
        vertices[3] = trans.MultiplyPoint(new Vector3(tMax.x, tMax.y, tMin.z));
        vertices[4] = trans.MultiplyPoint(new Vector3(tMin.x, tMin.y, tMax.z));
        vertices[5] = trans.MultiplyPoint(new Vector3(tMax.x, tMin.y, tMax.z));
        vertices[6] = trans.MultiplyPoint(new Vector3(tMin.x, tMax.y, tMax.z));
        vertices[7] = trans.MultiplyPoint(new Vector3(tMax.x, tMax.y, tMax.z));

        Bounds Result = new Bounds();
        for (int i = 0; i < 8; i++)
        {
            Result.center += vertices[i];
        }
        Result.center = Result.center / 8f;

        for (int i = 0; i < 8; i++)
        {
            Result.Encapsulate(vertices[i]);
        }

        return Result;
    }
}
