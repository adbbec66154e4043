using UnityEngine;

public static class Matrix44_GetRotation
{
	/// <summary>
	/// The rotation of a transform matrix, read from where it sends the forward and up axes.
	/// </summary>
	public static Quaternion GetRotation(this Matrix4x4 pMatrix)
	{
		Vector3 lForward = pMatrix.MultiplyVector(Vector3.forward);
		Vector3 lUp = pMatrix.MultiplyVector(Vector3.up);
		return Quaternion.LookRotation(lForward, lUp);
	}
}
