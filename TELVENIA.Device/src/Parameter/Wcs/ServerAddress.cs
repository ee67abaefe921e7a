/*
 * Holds the WCS server address as a string. It is shown read-only, marked PrintExclude and given a
 * None sync policy. On the device it is the UTF-8 bytes of the string, and CheckValue accepts only
 * strings.
 */
using System;
using System.Text;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Wcs
{
    [Visibility(VisibilityAttribute.VisibilityEnum.NormalReadOnly)]
    [Serializable]
    [PrintExclude]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)]
    public class ServerAddress : DeviceParameter
    {
        public ServerAddress()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterWcsServerAddressName; }
        }
        public override string Description
        {
            get { return Strings.ParameterWcsServerAddressDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategoryWcs; }
        }

        protected override void CheckValue(object value)
        {
            // A null value also fails the is test, so it is rejected like any other value that is
            // not a string.
            if (!(value is String))
                throw new ArgumentException("value");
        }
        /// <summary>
        /// The vendor's WCS server is unknown: the WCS stand-in on this machine (see README).
        /// </summary>
        public override Object DefaultValue
        {
            get { return "http://127.0.0.1:10778/"; }
        }
        public override byte[] DeviceValue
        {
            // UTF-8 gives one byte per ASCII character; an empty string yields an empty array, and
            // an empty array decodes back to an empty string.
            get { return Encoding.UTF8.GetBytes(CastedValue); }
            set { CastedValue = Encoding.UTF8.GetString(value); }
        }

        public String CastedValue
        {
            get { return (String)Value; }
            set { Value = value; }
        }
    }
}
