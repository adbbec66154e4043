/*
 * Unity attribute that keeps a calendar date as three ints. Time rebuilds it as UTC midnight, and
 * GetEpoch turns that into whole Unix seconds.
 */
using UnityEngine;

[System.Serializable]
public class DateTimeProperty : PropertyAttribute
{
	public int Year;
	public int Month;
	public int Day;

	/// <summary>
	/// Only the date survives; the time of day in d is dropped.
	/// </summary>
	public DateTimeProperty(System.DateTime d)
	{
		Year = d.Year;
		Month = d.Month;
		Day = d.Day;
	}

	public System.DateTime Time
	{
		get
		{
			return new System.DateTime(Year, Month, Day, 0, 0, 0, System.DateTimeKind.Utc);
		}
	}

	/// <summary>
	/// Time must be represented in UTC-0 time zone (https://en.wikipedia.org/wiki/List_of_UTC_time_offsets).
	/// </summary>
	public long GetEpoch()
	{
		return (long)(this.Time - new System.DateTime(1970, 1, 1)).TotalSeconds;
	}
}
