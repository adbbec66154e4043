/// <summary>
/// The nearest point found on a track's splines: the spline, the TF along it and the squared
/// distance to it. A default value holds no result.
/// </summary>
public struct ClosestSplineResult
{
	public TrackRefSpline spline;
	public float tf;
	public float distanceSqToSpline;

	public bool HasResult()
	{
		return spline != null;
	}
}
