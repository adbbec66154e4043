// Stand-in for Curvy's CurvyConnection: a link from one control point (Owner) to another (Other),
// usually on another spline. Heading says whether a path continues through it (0: it does not).
using System;

[Serializable]
public class CurvyConnection
{
	public CurvySplineSegment Owner;
	public CurvySplineSegment Other;
	public int Heading;

	/// <summary>
	/// The control point at the other end from pControlPoint.
	/// </summary>
	public CurvySplineSegment GetCounterpart(CurvySplineSegment pControlPoint)
	{
		return pControlPoint == Owner ? Other : Owner;
	}
}
