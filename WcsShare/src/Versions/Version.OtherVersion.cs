using System;
using System.Diagnostics.CodeAnalysis;

namespace WcsShare.Versions
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are related")]
    public class Version : IComparable<Version>
    {
        #region Constructors

        /// <summary>
        /// Both numbers are fixed after construction; the setters are private.
        /// </summary>
        public Version(uint major, uint minor)
        {
            Major = major;
            Minor = minor;
        }

        #endregion

        ///<summary>
        /// Major protocol version number.
        ///</summary>
        public uint Major { get; private set; }

        ///<summary>
        /// Minor protocol version number.
        ///</summary>
        public uint Minor { get; private set; }

        #region Public members - comparison

        /// <summary>
        /// Compare two version objects, implementing IComparable.Compare.
        /// </summary>
        /// <param name="other">Other version object.</param>
        /// <returns>A 32-bit signed integer that indicates the lexical relationship between the two comparands.</returns>
        public virtual int CompareTo(Version other)
        {
            var ret = Major.CompareTo(other.Major);
            if (ret != 0) return ret;

            return Minor.CompareTo(other.Minor);
        }
        #endregion
    }
}
