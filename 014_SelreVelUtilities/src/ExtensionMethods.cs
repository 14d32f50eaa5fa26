/*
 * Extension methods that convert DateTime to and from milliseconds since the Unix epoch in UTC,
 * with DateTime.MaxValue and MAX_TIMESTAMP mapped to each other both ways. They also wrap
 * ColorConverter's theme color conversions.
 */
using SelreVel.Windows.Media;
using System;

namespace SelreVel.Utilities
{
	public static class ExtensionMethods
	{
		private static DateTime EpochTime = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);

		public const double MAX_TIMESTAMP = 8.64e15;
		public const double MIN_TIMESTAMP = -8.64e15;

		public const int CHART_BARSBACK_RESET = 800;
		public const int SPECIAL_CHART_BARSBACK = 3000;
		public const int SPECIAL_CHART_BARSFWD = 200;

		public static double ToTimestamp(this DateTime dt)
		{
			if (dt == DateTime.MaxValue)
			{
				return MAX_TIMESTAMP;
			}

			// Local times are converted to UTC first, and the result can be fractional because
			// ticks are 100 ns.
			var ts = new TimeSpan(dt.ToUniversalTime().Ticks - EpochTime.Ticks);
			return ts.TotalMilliseconds;
		}

		public static DateTime ToDateTime(this double timestamp)
		{
			if (timestamp == MAX_TIMESTAMP)
			{
				return DateTime.MaxValue;
			}

			// The result has Kind Utc, taken from EpochTime.
			return EpochTime.AddMilliseconds(timestamp);
		}

		public static string ToHexColor(this ThemeColor color)
		{
			return ColorConverter.ToHexColor(color);
		}

		public static ThemeColor ToThemeColor(this string hex)
		{
			return ColorConverter.HexToThemeColor(hex);
		}
	}
}
