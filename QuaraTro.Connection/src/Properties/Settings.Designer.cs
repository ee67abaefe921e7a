namespace QuaraTro.Connection.Properties {
    using System.Configuration;

    /// <summary>
    /// The stored connection list, kept by ConnectionSettingsProvider in a file shared by every
    /// program that uses this part.
    /// </summary>
    [SettingsProvider(typeof(ConnectionSettingsProvider))]
    internal sealed partial class Settings : ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string ConnSetup {
            get {
                return ((string)(this["ConnSetup"]));
            }
            set {
                this["ConnSetup"] = value;
            }
        }
    }
}
