/*
 * Defines the debug-only device parameter with id 43 that limits the number of devices in a system
 * to 1 through 126. It is sent to the device as a little-endian 16-bit value. Its default depends
 * on the HomeEditionFeatures parameter, looked up in the shared AllParameters collection: 64 with
 * home edition on, 100 otherwise. When HomeEditionFeatures changes, OnPropertyChanged moves the
 * value to the other default only while it still sits at the previous one, so a value the user
 * picked is kept.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using TELVENIA.Device.Parameter.Attributes;

using QuaraTro.Connection;
using MiscUtil.Conversion;
using System.Xml.Serialization;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Maximal number of devices in a system
    /// </summary>
    [Serializable]
    [ParameterId(43)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Dependencies(typeof(HomeEditionFeatures))]
    public class MaxComponents : DeviceParameter {

        public MaxComponents() {
        }

        public override string Name {
            get {
                return Strings.ParameterMaxComponentsName;
            }
        }

        public override string Description {
            get {
                return Strings.ParameterMaxComponentsDescription;
            }
        }

        public override string Category {
            get {
                return Strings.ParameterCategorySystem;
            }
        }

        protected override void CheckValue(object value) {
            uint val = (uint)value;
            // The upper bound of 126 also keeps the value inside the 16-bit field that DeviceValue
            // sends.
            if (val < 1 || val > 126) {
                throw new ArgumentOutOfRangeException(Name);
            }
        }

        public override object DefaultValue {
            get {
                if (HomeEdition.CastedValue) {
                    return sDefaultValueHome;
                }
                return sDefaultValue;
            }
        }

        public override void OnPropertyChanged(QuaraTro.Properties.PropertySpec prop) {
            if (prop is HomeEditionFeatures) {
                bool homeEdition = HomeEdition.CastedValue;
                // Example: if home edition is switched on while the value is still 100, it resets
                // to 64, while a value of 80 is left as it is.
                if ((homeEdition && CastedValue == sDefaultValue) || (!homeEdition && CastedValue == sDefaultValueHome))
                    ResetToDefault();
            }
        }

        public override byte[] DeviceValue {
            get {
                return EndianBitConverter.Little.GetBytes((ushort)CastedValue);
            }
            set {
                // The device field is exactly two bytes, and any other length is rejected before
                // decoding.
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);
                Value = (uint)EndianBitConverter.Little.ToUInt16(value, 0);
            }
        }

        public uint CastedValue {
            get {
                return (uint)Value;
            }
        }

        /* * Max number of devices on a home edition network * */
        public static uint DefaultValueForHomeEdition {
            get {
                return sDefaultValueHome;
            }
        }

        public HomeEditionFeatures HomeEdition {
            get {
                // Without an AllParameters collection, a freshly constructed HomeEditionFeatures
                // is returned, so its initial state decides the edition.
                return (AllParameters != null) ? AllParameters.GetParameter<HomeEditionFeatures>() : new HomeEditionFeatures();
            }
        }

        /* * Max number of devices on a network without home edition * */
        private static readonly uint sDefaultValue = 100;
        /* * Max number of devices on a home edition network * */
        private static readonly uint sDefaultValueHome = 64;

    }
}
