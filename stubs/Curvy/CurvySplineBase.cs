// Stand-in for Curvy's CurvySplineBase, the base of the spline component (see CurvySpline.cs).
using UnityEngine;

public abstract class CurvySplineBase : MonoBehaviour
{
	/// <summary>
	/// World position at pTF (0..1 over the whole spline), read from the cached approximation.
	/// </summary>
	public abstract Vector3 InterpolateFast(float pTF);
}
