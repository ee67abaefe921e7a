/*
 * Project property that only supplies the localized name and category for the customer's
 * telephone; everything else is inherited from ProjectProperty.
 */
using System;
using System.ComponentModel;
using QuaraTro.Properties;
using QuaraTro.Utilities;

namespace TELVENIA.Device.Project.Customer
{
    [Serializable]
    public class CustomerTelephone : ProjectProperty
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ProjectCustomerTelephone; }
        }

        /// <summary>
        /// All five customer fields return this same category string.
        /// </summary>
        public override string Category
        {
            get { return Strings.ProjectCategoryCustomer; }
        }
        #endregion

        #region Constructor

        public CustomerTelephone()
            : base()
        {
        }

        #endregion
    }
}
