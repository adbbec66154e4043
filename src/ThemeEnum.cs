/// <summary>
/// The themes a ThemeData maps to theme contexts.
/// </summary>
public enum ThemeEnum
{
	Day = 0,
	None,
}
