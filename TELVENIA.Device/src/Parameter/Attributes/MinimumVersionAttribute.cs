/*
 * Attribute holding a minimum version, built from the major, minor and release numbers into a
 * System.Version.
 */
namespace TELVENIA.Device.Parameter.Attributes
{
    using global::System;

    public class MinimumVersionAttribute : Attribute
    {
        public Version Version { get; private set; }

        public MinimumVersionAttribute(int major, int minor, int release)
        {
            Version = new Version(major, minor, release);
        }
    }
}
