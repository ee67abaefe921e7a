/*
 * A two-part version made of major and minor numbers, parsed from "major.minor" text and ordered
 * numerically.
 */
using System;

namespace WcsShare.Versions
{
	public class Version : IComparable<Version>
	{
		public Version(uint major, uint minor)
		{
			Major = major;
			Minor = minor;
		}

		public uint Major { get; private set; }
		public uint Minor { get; private set; }

		/// <summary>
		/// Needs exactly two dot-separated parts; uint.Parse throws on parts that are not numbers
		/// or are negative.
		/// </summary>
		public static explicit operator Version(string s)
		{
			string[] individualParts = s.Split(new[] { '.' });
			if (individualParts.Length != 2)
			{
				throw new InvalidCastException(string.Format("Tried to cast string to version - Expected string that contains at least three values separated by points, but received \"{0}\"", s));
			}

			return new Version(uint.Parse(individualParts[0]), uint.Parse(individualParts[1]));
		}

		/// <summary>
		/// Compares major first, then minor, as numbers, so 3.10 sorts after 3.9. It is virtual so
		/// subclasses can compare further parts.
		/// </summary>
		public virtual int CompareTo(Version other)
		{
			var majorDegree = Major.CompareTo(other.Major);
			if (majorDegree != 0)
			{
				return majorDegree;
			}

			return Minor.CompareTo(other.Minor);
		}

	}
}
