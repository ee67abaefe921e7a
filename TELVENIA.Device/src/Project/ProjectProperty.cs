using System;
using QuaraTro.Properties;

namespace TELVENIA.Device.Project
{
    /// <summary>
    /// base class for the properties of a project
    /// default value is an empty string
    /// </summary>
    [Serializable]
    public abstract class ProjectProperty : PropertySpec
    {
        public ProjectProperty()
        {
            // Initialize is called here so that every project property starts from its default, an
            // empty string.
            base.Initialize();
        }

        public override object DefaultValue
        {
            get { return string.Empty; }
        }
    }
}
