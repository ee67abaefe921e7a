/*
 * Defines the debug-only device parameter with id 44 that limits how many repeaters connect to a
 * device. It accepts 0 to 10 and is sent as one byte. Its default follows HomeEditionFeatures,
 * read from AllParameters: 5 for home edition, 10 otherwise. When HomeEditionFeatures changes,
 * OnPropertyChanged switches the value to the new default only if it still equals the old default.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using TELVENIA.Device.Parameter.Attributes;

using QuaraTro.Connection;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Maximum number of repeaters connect to a device
    /// </summary>
    [Serializable]
    [ParameterId(44)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Dependencies(typeof(HomeEditionFeatures))]
    public class MaxRepeaters : DeviceParameter {

        public MaxRepeaters() {
        }

        public override string Name {
            get {
                return Strings.ParameterMaxRepeatersName;
            }
        }

        public override string Description {
            get {
                return Strings.ParameterMaxRepeatersDescription;
            }
        }

        public override string Category {
            get {
                return Strings.ParameterCategorySystem;
            }
        }

        protected override void CheckValue(object value) {
            uint val = (uint)value;
            if (val > 10) {
                // The exception carries the rejected value and a localized message built with the
                // limit 10.
                throw new ArgumentOutOfRangeException(Strings.ParameterMaxRepeatersName, val, String.Format(Strings.ParameterMustBeSmallerThan, 10));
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
                // Example: if home edition is turned off while the value is 5, it resets to 10,
                // while a value of 7 stays.
                if ((homeEdition && CastedValue == sDefaultValue) || (!homeEdition && CastedValue == sDefaultValueHome))
                    ResetToDefault();
            }
        }

        public override byte[] DeviceValue {
            get {
                // The range check limits values to 10, so one byte holds them, and the setter
                // reads only the first byte.
                return new byte[] { (byte)CastedValue };
            }
            set {
                Value = (uint)value[0];
            }
        }

        public uint CastedValue {
            get {
                return (uint)Value;
            }
        }

        public HomeEditionFeatures HomeEdition {
            get {
                // Without AllParameters, a freshly constructed HomeEditionFeatures decides the
                // edition.
                return (AllParameters != null) ? AllParameters.GetParameter<HomeEditionFeatures>() : new HomeEditionFeatures();
            }
        }

        private static readonly uint sDefaultValue = 10;
        private static readonly uint sDefaultValueHome = 5;
    }
}
