/// <summary>
/// Categories a track layer is tagged with; queue criteria require or exclude them by mask.
/// </summary>
[System.Flags]
public enum LayerCategory
{
	None = 0,
	ManuallyAdded = 1 << 0,
	Tutorial = 1 << 1,
	SetPiece = 1 << 2,
	TrackSpacer = 1 << 3,
	RepeatingZoneLayer = 1 << 4,
	RequiresBendLeft = 1 << 5,
	RequiresBendRight = 1 << 6,
}
