// Stand-in for the game server client library's clock: the server's time (the in-process server's
// clock, which a test may move) and conversions to and from epoch milliseconds.
using System;

namespace FuzzNetClient
{
	public static class FuzzNetTime
	{
		private static readonly DateTime m_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The server's current time (UTC).
		/// </summary>
		public static DateTime UtcNow
		{
			get { return DateTime.UtcNow + FuzzServer.Server.Current.ClockOffset; }
		}

		/// <summary>
		/// Milliseconds since 1970-01-01 of the given time, read as it stands (its kind is not
		/// converted). pServerTime is kept for the callers: the server's clock offset is already in
		/// UtcNow, so both forms give the same number.
		/// </summary>
		public static long DateTimeToEpoch(DateTime pTime, bool pServerTime = false)
		{
			return (long)(pTime - m_Epoch).TotalMilliseconds;
		}

		public static DateTime EpochToDateTime(long pEpochMilliseconds, bool pServerTime = false)
		{
			return new DateTime(m_Epoch.Ticks + pEpochMilliseconds * TimeSpan.TicksPerMillisecond);
		}

		/// <summary>
		/// Seconds since 1970-01-01, or milliseconds when pMilliseconds is set.
		/// </summary>
		public static long ConvertToEpoch(DateTime pTime, bool pMilliseconds)
		{
			TimeSpan lSince = pTime - m_Epoch;
			return (long)(pMilliseconds ? lSince.TotalMilliseconds : lSince.TotalSeconds);
		}

		/// <summary>
		/// Epoch milliseconds of the end of the given time's day (the next midnight).
		/// </summary>
		public static long GetEndOfDay(DateTime pTime)
		{
			return DateTimeToEpoch(pTime.Date.AddDays(1));
		}
	}
}
