/// <summary>
/// Categories a track prefab is tagged with; queue criteria require or exclude them by mask.
/// </summary>
[System.Flags]
public enum TrackCategory
{
	ManuallyAdded = 1 << 0,
	Start = 1 << 1,
	Random = 1 << 2,
}
