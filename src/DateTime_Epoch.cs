/// <summary>
/// Converts a DateTime to whole Unix seconds, first making it UTC so local and UTC times of one
/// instant agree.
/// </summary>
public static class DateTime_Epoch
{
	private static readonly System.DateTime kEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static long ToUnixTime(System.DateTime pTime)
	{
		return (long)(pTime.ToUniversalTime() - kEpoch).TotalSeconds;
	}
}
