using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// Keeps settings in an XML file in a location shared by all users rather than in the
    /// per-user application configuration. A subclass names the folder and the file.
    /// </summary>
    public abstract class PortableSettingsProvider : SettingsProvider
    {
        /// <summary>
        /// Returns the name of the folder, under the shared location, that holds the file.
        /// </summary>
        protected abstract string GetDirectoryName();

        /// <summary>
        /// Returns the name of the settings file without extension.
        /// </summary>
        protected abstract string GetSettingsName();

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name ?? GetType().Name, config);
        }

        /// <summary>
        /// The shared location: the public folder on Windows (All Users\Application Data before
        /// Vista), elsewhere the user's application data folder, since the shared folders there are
        /// not writable.
        /// </summary>
        private string GetSettingsPath()
        {
            string root;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                root = Environment.GetEnvironmentVariable("PUBLIC") ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            else
            {
                root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            return Path.Combine(Path.Combine(root, GetDirectoryName()), GetSettingsName() + ".settings");
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            string path = GetSettingsPath();
            XElement stored = File.Exists(path) ? XElement.Load(path) : new XElement("settings");
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                XElement setting = stored.Elements("setting").FirstOrDefault(e => (string)e.Attribute("name") == property.Name);
                values.Add(new SettingsPropertyValue(property)
                {
                    IsDirty = false,
                    SerializedValue = setting != null ? setting.Value : property.DefaultValue,
                });
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            string path = GetSettingsPath();
            var stored = new XElement("settings");
            foreach (SettingsPropertyValue value in collection)
            {
                stored.Add(new XElement("setting", new XAttribute("name", value.Name), value.SerializedValue));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            stored.Save(path);
        }
    }
}
