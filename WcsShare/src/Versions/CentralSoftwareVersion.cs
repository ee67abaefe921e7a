/*
 * Orders versions by the base comparison first, then by revision parsed as an unsigned number, but
 * only when both sides are central versions.
 */
using System.Diagnostics.CodeAnalysis;

namespace WcsShare.Versions
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Class is related to another in the same file")]
    public class CentralSoftwareVersion : SoftwareVersion
    {
        /// <summary>
        /// The revision is kept as a decimal string, which CompareTo parses back with ulong.Parse.
        /// </summary>
        public CentralSoftwareVersion(uint major, uint minor, uint build, uint revision) : base(major, minor, build, revision.ToString())
        {
        }

        public override int CompareTo(Version other)
        {
            var result = base.CompareTo(other);
            if (result != 0)
            {
                return result;
            }

            var osv = other as CentralSoftwareVersion;
            if (osv == null)
            {
                return result;
            }

            // Comparison is numeric: revision 9 sorts before 10, whereas ordinal string order
            // would put "10" first.
            return ulong.Parse(Revision).CompareTo(ulong.Parse(osv.Revision));
        }
    }
}
