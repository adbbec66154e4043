/// <summary>
/// A track piece laid along its alignment spline, whose layers are repeated or scaled along that
/// path (see DeformToSpline).
/// </summary>
public class DynamicTrack : TrackBase
{
	/// <summary>
	/// The first alignment spline, baked.
	/// </summary>
	public ICurvyBaked dynamicPath
	{
		get { return GetCachedSpline(alignmentSplines[0]); }
	}
}
