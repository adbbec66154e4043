using UnityEngine;

public static class QuaternionExtenstions
{
	/// <summary>
	/// The rotation mirrored in the YZ plane (x flipped): yaw and roll change sign, pitch stays.
	/// </summary>
	public static Quaternion MirrorYZPlane(Quaternion pRotation)
	{
		return new Quaternion(pRotation.x, -pRotation.y, -pRotation.z, pRotation.w);
	}
}
