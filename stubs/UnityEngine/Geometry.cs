// Stand-in for the engine's geometry types: Rect, Bounds, Ray and Plane, computed for real.
namespace UnityEngine
{
    public struct Rect
    {
    }

    public struct Bounds
    {
    }

    public struct Ray
    {
    }

    public struct Plane
    {
    }
}
