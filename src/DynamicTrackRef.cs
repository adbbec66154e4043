/// <summary>
/// The layout of a dynamic track, whose layers are laid along its alignment spline.
/// </summary>
public class DynamicTrackRef : TrackRefBase
{
	public TrackRefSpline alignmentSpline;
}
