using System;

namespace MyClasses
{
	/// <summary>
	/// Unix time (seconds since 1970-01-01 UTC) to and from DateTime.
	/// </summary>
	public static class MyTime
	{
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The UTC time of a Unix time.
		/// </summary>
		public static DateTime GetTimeSinceUnixEpoch(long unixTime)
		{
			return UNIX_EPOCH.AddSeconds(unixTime);
		}

		/// <summary>
		/// dateTime is taken as UTC whatever its Kind.
		/// </summary>
		public static long ConvertDateTimeToUnixTime(DateTime dateTime)
		{
			return (long)(dateTime - UNIX_EPOCH).TotalSeconds;
		}

		/// <summary>
		/// A local (or unspecified) dateTime is converted to UTC first; a UTC one is kept.
		/// </summary>
		public static long ConvertDateLocalTimeToUnixTime(DateTime dateTime)
		{
			return ConvertDateTimeToUnixTime(dateTime.ToUniversalTime());
		}
	}
}
