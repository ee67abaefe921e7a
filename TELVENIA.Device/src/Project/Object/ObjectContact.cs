/*
 * Project property that only supplies the localized name and category for the object's contact;
 * everything else is inherited from ProjectProperty.
 */
using System;
using System.ComponentModel;
using QuaraTro.Properties;
using QuaraTro.Utilities;

namespace TELVENIA.Device.Project.Object
{
    [Serializable]
    public class ObjectContact : ProjectProperty
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ProjectObjectContact; }
        }

        /// <summary>
        /// All five object fields return this same category string.
        /// </summary>
        public override string Category
        {
            get { return Strings.ProjectCategoryObject; }
        }
        #endregion

        #region Constructor

        public ObjectContact()
            : base()
        {
        }

        #endregion
    }
}
