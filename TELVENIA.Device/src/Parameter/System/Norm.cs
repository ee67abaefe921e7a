/*
 * Defines the parameter that selects the norm a network follows from NormCode. It is hidden in
 * home edition and excluded from printing. The allowed norms depend on the context. With home
 * edition, read from HomeEditionFeatures, only None is allowed. With the installer feature, or
 * with no feature list at all, None, EN54, BS5839 and DIN14675 are offered. Otherwise only EN54
 * and BS5839 are offered, which CheckValueForFeatures also enforces. The value follows
 * LanguageNormMetaParam whenever that parameter changes, and it is sent as the low four bits of
 * one byte.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TELVENIA.Device.Parameter.Attributes;

using TELVENIA.Device.Types;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Norm used for a network.
    /// </summary>
    [Serializable]
    [Dependencies(typeof(LanguageNormMetaParam), typeof(HomeEditionFeatures))]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation)]
    [Visibility(VisibilityAttribute.VisibilityEnum.HomeHidden)]
    [PrintExclude]
    public class Norm : DeviceParameter {

        /// <summary>
        /// DeviceValue writes the numeric values 0 through 4, so reordering or inserting members
        /// changes the device encoding.
        /// </summary>
        public enum NormCode {
            None,
            EN54,
            BS5839,
            DIN14675,
            UNI9795,
        };

        public Norm() {
        }

        public override string Name {
            get {
                return Strings.ParameterNormName;
            }
        }

        public override string Description {
            get {
                return Strings.ParameterNormDescription;
            }
        }

        public override string Category {
            get {
                return Strings.ParameterCategorySystem;
            }
        }

        public override global::QuaraTro.Properties.PropertyChoice[] Choices {
            get {
                if (HomeEdition.CastedValue) {
                    return new QuaraTro.Properties.PropertyChoice[] {
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.None), NormCode.None)
                    };
                }
                else if (this.AvailableFeatures == null || this.AvailableFeatures.Contains("installer")) {
                    // This branch is reached when AvailableFeatures is null or contains installer.
                    // UNI9795 is missing here and from every other list, though GetNormCodeName
                    // still names it.
                    return new QuaraTro.Properties.PropertyChoice[] {
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.None), NormCode.None),
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.EN54), NormCode.EN54),
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.BS5839), NormCode.BS5839),
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.DIN14675), NormCode.DIN14675)
                    };
                } else {
                    // Without installer rights, None is not offered, which matches the check in
                    // CheckValueForFeatures.
                    return new QuaraTro.Properties.PropertyChoice[] {
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.EN54), NormCode.EN54),
                        new QuaraTro.Properties.PropertyChoice(GetNormCodeName(NormCode.BS5839), NormCode.BS5839)
                    };
                }
        }
        }

        public override Type Converter {
            get {
                return typeof(NormCodeConverter);
            }
        }
        /* * Default norm value * */
        public override object DefaultValue {
            get {
                // The default is worked out on each read: None for home edition, EN54 otherwise.
                if (HomeEdition.CastedValue) {
                    return NormCode.None;
                }
                return NormCode.EN54;
            }
        }

        public override void OnPropertyChanged(QuaraTro.Properties.PropertySpec prop) {
            // A change to LanguageNormMetaParam overwrites any norm chosen here with the one it
            // carries.
            if (prop is LanguageNormMetaParam)
                Value = LanguageNormMeta.Norm;
            else if (prop is HomeEditionFeatures) {
                // Only switching home edition on forces a reset, to None; switching it off keeps
                // the current norm.
                if (HomeEdition.CastedValue) {
                    ResetToDefault();
                }
            }
        }

        public NormCode CodeValue {
            get {
                return (NormCode)Value;
            }
            set {
                Value = value;
            }
        }

        public string CodeName {
            get {
                return GetNormCodeName(CodeValue);
            }
        }

        public static string GetNormCodeName(NormCode code) {
            switch (code) {
                case NormCode.None:
                    return Strings.NormNameNone;
                case NormCode.EN54:
                    return Strings.NormNameEN54;
                case NormCode.BS5839:
                    return Strings.NormNameBS5839;
                case NormCode.DIN14675:
                    return Strings.NormNameDIN14675;
                case NormCode.UNI9795:
                    return "UNI 9795";
            }
            // Values outside the enum, such as a masked device byte of 5 to 15, fall through to
            // the Unknown text.
            return Strings.Unknown;
        }

        /* * Table of norms, the indexes are the values sent to the device * */
        public override byte[] DeviceValue {
            get {
                // The code sits in the low four bits, and the upper four are always sent as zero.
                return new byte[] { (byte)((byte)CodeValue & 0xF) };
            }
            set {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);

                // Example: a device byte of 0x12 masks to 2, which decodes as BS5839, and the
                // upper bits are discarded.
                CodeValue = (NormCode)(value[0] & 0xF);
            }
        }

        public override void CheckValueForFeatures(object value, List<string> features) {
            // Without the installer feature, only EN54 and BS5839 pass. The features list is used
            // directly, so a null list throws.
            if (!features.Contains("installer")) {
                NormCode code = (NormCode)value;
                if (!((code == NormCode.EN54) || (code == NormCode.BS5839))) {
                    throw new ArgumentException(Strings.ErrorBasicOnlyEN54BS, Name);
                }
            }
        }

        public HomeEditionFeatures HomeEdition {
            get {
                // Both lookup properties fall back to freshly constructed parameters when no
                // AllParameters collection is attached.
                return (AllParameters != null) ? AllParameters.GetParameter<HomeEditionFeatures>() : new HomeEditionFeatures();
            }
        }

        public LanguageNormMetaParam LanguageNormMeta {
            get {
                return (AllParameters != null) ? AllParameters.GetParameter<LanguageNormMetaParam>() : new LanguageNormMetaParam();
            }
        }
    }
}
