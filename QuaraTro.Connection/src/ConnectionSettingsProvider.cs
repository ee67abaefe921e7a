namespace QuaraTro.Connection
{
    using QuaraTro.Utilities;

    /// <summary>
    /// Writes settings for a project to an XML settings file in a common location.
    /// </summary>
    public class ConnectionSettingsProvider : PortableSettingsProvider
    {
        /// <summary>
        /// Returns the directory to read and write settings to. The resulting directory path is:
        /// <para>Windows XP: "C:\Documents and Settings\All users\Application Data\ProductName"</para>
        /// <para>Windows Vista/7: "C:\Users\Public\ProductName"</para>
        /// </summary>
        /// <returns>Directory name.</returns>
        protected override string GetDirectoryName()
        {
            // This name is used as the folder under the shared settings location.
            return "QuaraTro.Connection";
        }

        /// <summary>
        /// Gets the name to use when saving and loading settings. The Version property
        /// and GetSettingsSubFolder() are used to separate app versions.
        /// </summary>
        /// <returns>Name of the settings file without extension.</returns>
        protected override string GetSettingsName()
        {
            // Every project using this provider reads and writes the same file name, "connection".
            return "connection";
        }
    }
}
