/// <summary>
/// A spline of a track layout (TrackRefBase): an alignment or a lane.
/// </summary>
public class TrackRefSpline : CatmullRomSpline
{
	/// <summary>
	/// The layout this spline belongs to.
	/// </summary>
	public TrackRefBase owner
	{
		get { return GetComponentInParent<TrackRefBase>(); }
	}

	/// <summary>
	/// This spline baked in world space by the track that owns its layout; null when the layout is
	/// not built on a track.
	/// </summary>
	public ICurvyBaked GetCachedFromTrack()
	{
		TrackRefBase lOwner = owner;
		if (lOwner == null || lOwner.owner == null)
		{
			return null;
		}
		return lOwner.owner.GetCachedSpline(this);
	}
}
