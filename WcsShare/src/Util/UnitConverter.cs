using System;
using SystemMath = System.Math;

namespace WcsShare.Util
{
	/// <summary>
	/// Container for methods that convert units to the appropriate suffix describing them.
	/// </summary>
	public static class UnitConverter
	{
		private static readonly string[] sSizeSuffixes = {"bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB"};

		/// <summary>
		/// Takes a value in bytes and converts it to a human readable string.
		/// </summary>
		/// <param name="value">The value in bytes to be displayed in a human readable form</param>
		/// <returns>A string containing the value (e.g. 183.3) and the units used (e.g. KB)</returns>
		public static string ConvertBytesToSize(Int64 value)
		{
			// mag is the power of 1024 truncated toward zero. For example, 1536 gives log ≈ 1.06,
			// so mag = 1 and the result is "1.5 KB".
			var mag = (int)SystemMath.Log(value, 1024.0);

			// cut off at max of yotta
			decimal adjustedSize = (decimal)value / (1L << (mag * 10));
			if (mag < 0 || mag > sSizeSuffixes.Length) return string.Format("{0:n1} {1}", value, sSizeSuffixes[0]);

			return string.Format("{0:n1} {1}", adjustedSize, sSizeSuffixes[mag]);
		}

		/// <summary>
		/// Takes a number in milliseconds and converts it to the largest unit possible
		/// </summary>
		/// <param name="ms">Number of milliseconds</param>
		public static string ConvertMillisToTime(long ms)
		{
			return ConvertMillisToTime((double) ms);
		}

		public static string ConvertMillisToTime(double ms)
		{
			// Below one second the value shows two decimals, e.g. 12.5 becomes "12.50 ms". The n
			// formats use the current culture's separators.
			if(ms < 1000)
			{
				return string.Format("{0:n2} ms", ms);
			}

			double s = SystemMath.Floor(ms / 1000);
			// Example: 90061001 ms gives "1d 1h 1min 1s 1ms". Days are the largest unit.
			double msRemain = ms % 1000;

			if(s < 60)
			{
				return string.Format("{0:n0}s {1:n0}ms", s, msRemain);
			}

			double min = SystemMath.Floor(s / 60.0);
			double sRemain = s % 60;

			if(min < 60)
			{
				return string.Format("{0:n0}min {1:n0}s {2:n0}ms", min, sRemain, msRemain);
			}

			double hs = SystemMath.Floor(min / 60.0);
			double minRemain = min % 60;

			if(hs < 24)
			{
				return string.Format("{0:n0}h {1:n0}min {2:n0}s {3:n0}ms", hs, minRemain, sRemain, msRemain);
			}

			double d = SystemMath.Floor(hs / 24.0);
			double hRemain = hs % 24;

			return string.Format("{0:n0}d {1:n0}h {2:n0}min {3:n0}s {4:n0}ms", d, hRemain, minRemain, sRemain, msRemain);
		}

        public static DateTime NormalizeForDb(this DateTime time)
        {
            // The literal trailing 0 keeps microseconds and zeroes the last tick digit, e.g.
            // .1234567 becomes .1234560. K together with RoundtripKind keeps the Kind.
            return DateTime.Parse(time.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'ffffff0K"), null, System.Globalization.DateTimeStyles.RoundtripKind);
        }

        public static DateTime ToDateTimeFromNormalizedIso8601String(this string time)
        {
            var t = DateTime.Parse(time, null, System.Globalization.DateTimeStyles.RoundtripKind);
            // Relabels the Kind as Utc without converting. This matches strings from
            // ToNormalizedIso8601String, which are already UTC.
            return DateTime.SpecifyKind(t, DateTimeKind.Utc);
        }

        /// <summary>
        /// Since ISO 8601 doesn't allow to specify trailing zeros, we simply extend the string with zeros if they should exist and then strip them off later.
        /// </summary>
        /// <param name="time"></param>
	    public static string ToNormalizedIso8601String(this DateTime time)
	    {
	        // ToUniversalTime treats an Unspecified Kind as local time.
	        time = time.ToUniversalTime();
            return time.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'ffffff0K");
	    }

        public static string ToMySqlDateTimeString(this DateTime time)
        {
            return time.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.ffffffK");
        }

        public static string ToIso8601LogString(this DateTime time)
        {
            // K prints nothing for Unspecified, so the Kind is appended to make it visible.
            return string.Format("{0} {1}", time.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'ffffff0K"), time.Kind);
        }
	}
}
