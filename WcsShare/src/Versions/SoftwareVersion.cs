using System;
using WcsStrings;

namespace WcsShare.Versions
{
	/// <summary>
	/// Ordering uses Major, Minor and Build only. Revision and IsDeveloperBuild never affect
	/// CompareTo.
	/// </summary>
	public class SoftwareVersion : Version
	{
		public SoftwareVersion(uint major, uint minor, uint build, string revision) : base(major, minor)
		{
			Build = build;
			Revision = revision;
			IsDeveloperBuild = false;
		}

		/// <summary>
		/// The software build of this software version.
		/// </summary>
		public uint Build { get; private set; }

		/// <summary>
		/// The SVN version of this software build.
		/// </summary>
		public string Revision { get; private set; }

		/// <summary>
		/// True if this is a developer build, false if this is a release build.
		/// </summary>
		public bool IsDeveloperBuild { get; private set; }

		public static explicit operator SoftwareVersion(string s)
		{
			string[] individualParts = s.Split(new[] { '.' });
			if (individualParts.Length <= 3)
			{
				throw new InvalidCastException(string.Format(Strings.SoftwareVersionInvalidCast, s));
			}

			var output = new SoftwareVersion(uint.Parse(individualParts[0]), uint.Parse(individualParts[1]), uint.Parse(individualParts[2]), individualParts[3]);
			if (individualParts.Length > 4)
			{
				output.IsDeveloperBuild = individualParts[4].Equals("M");
			}

			return output;
		}

		/// <summary>
		/// Converts this software version to its string representation.
		/// </summary>
		/// <returns>The string representation of the major, minor, build and revision components of this version.</returns>
		public override string ToString()
		{
			return string.Format(Strings.SoftwareVersionToString, Major, Minor, Build, IsDeveloperBuild ? Revision + " (DEVELOPER)" : Revision);
		}

		public override int CompareTo(Version other)
		{
			int degree = base.CompareTo(other);
			if (degree != 0)
			{
				return degree;
			}

			var otherCasted = other as SoftwareVersion;
			if(otherCasted == null)
			{
				// Against a plain Version, equal Major and Minor compare as equal whatever Build
				// is.
				return degree;
			}

			return Build.CompareTo(otherCasted.Build);
		}

		/// <summary>
		/// Both operators call CompareTo on the left operand, so it must not be null.
		/// </summary>
		public static bool operator < (SoftwareVersion emp1, SoftwareVersion emp2)
		{
			return emp1.CompareTo(emp2) < 0;
		}
	
		public static bool operator > (SoftwareVersion emp1, SoftwareVersion emp2)
		{
			return emp1.CompareTo(emp2) > 0;
		}
	}
}
