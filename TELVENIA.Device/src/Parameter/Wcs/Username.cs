/*
 * Holds the WCS user name as a string stored on the device as UTF-8 bytes. It is fully visible,
 * marked NoReset and PrintExclude, and given a None sync policy.
 */
using System;
using System.Text;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Wcs
{
    [Visibility(VisibilityAttribute.VisibilityEnum.Full)]
    [Serializable]
    [NoReset]
    [PrintExclude]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)]
    public class Username : DeviceParameter
    {
        public Username()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterWcsUsernameName; }
        }
        public override string Description
        {
            get { return Strings.ParameterWcsUsernameDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategoryWcs; }
        }
        protected override void CheckValue(object value)
        {
            // A null value and any value that is not a string, such as a number, throw
            // ArgumentException.
            if (!(value is String))
                throw new ArgumentException("value");
        }
        public override Object DefaultValue
        {
            // The default is the same localized string that Name returns.
            get { return Strings.ParameterWcsUsernameName; }
        }
        public override byte[] DeviceValue
        {
            get { return Encoding.UTF8.GetBytes(CastedValue); }
            // Decoding assumes UTF-8, and an empty array gives an empty string.
            set { CastedValue = Encoding.UTF8.GetString(value); }
        }

        public String CastedValue
        {
            get { return (String)Value; }
            set { Value = value; }
        }
    }
}
