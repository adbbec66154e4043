/// <summary>
/// Where a track object lives: on the ground (always shown), in the sky for the whole of its
/// range (shown only when the boost window covers it), or partly in the sky (shown when the
/// boost window overlaps it).
/// </summary>
public enum eTrackObjectSkyMode
{
	Landscape = 0,
	Floor = Landscape,
	GROUND = Landscape,
	SKY = 1,
	SkyPartial = 2,
	BOTH = SkyPartial,
}
