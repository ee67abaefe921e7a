/*
 * Holds the radio encryption key as a four-byte array. It provides the display texts, a length
 * check, and the conversion to and from the bytes sent to the device.
 */
using System;
using System.Linq;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    /// <summary>
    /// The four-byte key of the radio (media transfer) encryption. A general reset keeps it.
    /// </summary>
    [Serializable]
    [ParameterId(4)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude)]
    public class Key : DeviceParameter
    {
        public const int Length = 4;

        public Key() : base() { }

        public override string Name
        {
            get { return Strings.ParameterKeyName; }
        }

        public override string Description
        {
            get { return Strings.ParameterKeyDescription; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryRadioNetwork; }
        }

        /// <summary>
        /// Any length other than Length is rejected with ArgumentOutOfRangeException, for example a
        /// three- or five-byte array. A value that is not a byte array fails the cast with
        /// InvalidCastException.
        /// </summary>
        protected override void CheckValue(object value)
        {
            if (((byte[])value).Length != Length)
                throw new ArgumentOutOfRangeException(Name);
        }

        /// <summary>
        /// The key the central uses when none was set.
        /// </summary>
        public override object DefaultValue
        {
            // Builds a new array on each call, so a caller that changes the returned default does
            // not alter later defaults.
            get { return new byte[] { 156, 152, 204, 0 }; }
        }

        public byte[] CastedValue
        {
            get { return (byte[])Value; }
        }

        /// <summary>
        /// Both directions copy with ToArray, so the array handed to or taken from the device stays
        /// apart from the stored value.
        /// </summary>
        public override byte[] DeviceValue
        {
            get { return CastedValue.ToArray(); }
            set { Value = value.ToArray(); }
        }
    }
}
