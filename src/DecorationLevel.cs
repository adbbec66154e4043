/// <summary>
/// Quality level the track is built for; a track object lists the levels it shows at as
/// DecorationLevelFlags, one bit per level (1 &lt;&lt; level).
/// </summary>
public enum DecorationLevel
{
	Fantastic = 0,
}

[System.Flags]
public enum DecorationLevelFlags
{
	Fantastic = 1 << (int)DecorationLevel.Fantastic,
}
