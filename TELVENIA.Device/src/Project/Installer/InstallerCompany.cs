/*
 * Project property that only supplies the localized name and category for the installer's company;
 * everything else is inherited from ProjectProperty.
 */
using System;
using System.ComponentModel;
using QuaraTro.Properties;
using QuaraTro.Utilities;

namespace TELVENIA.Device.Project.Installer
{
    [Serializable]
    public class InstallerCompany : ProjectProperty
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ProjectInstallerCompany; }
        }

        /// <summary>
        /// All six installer fields return this same category string.
        /// </summary>
        public override string Category
        {
            get { return Strings.ProjectCategoryInstaller; }
        }
        #endregion

        #region Constructor

        public InstallerCompany()
            : base()
        {
        }


        #endregion
    }
}
