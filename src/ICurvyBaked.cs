using UnityEngine;

/// <summary>
/// A spline sampled into a polyline, queried by TF (0 at the start, 1 at the end, in proportion to
/// distance along it).
/// </summary>
public interface ICurvyBaked
{
	float Length { get; }

	Vector3 Interpolate(float pTf);
	Vector3 InterpolateFast(float pTf);
	Quaternion GetOrientationFast(float pTf);
	Vector3 GetTangentFast(float pTf);

	float DistanceToTF(float pDistance);
	float TFToDistance(float pTf);

	Vector3 GetNearestPointOnApproximation(Vector3 pPoint, out float pTf);
	float GetNearestPointTFCatmulRom(Vector3 pPoint);

	bool ShowControlPoints { set; }
	bool ShowApproximation { set; }
	bool ShowOrientation { set; }
	bool ShowTangents { set; }

	void DrawGizmos(bool pSelected, Color pColor, int pSelectedIdx);
}
