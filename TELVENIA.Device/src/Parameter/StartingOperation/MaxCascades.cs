/*
 * Defines the debug-only device parameter with id 35 that holds how many cascades a device
 * remembers. It is an unsigned value from 0 up to MAX_VALUE, with a default of 3. Its sync policy
 * writes it even at its default, includes it in the CRC and requires starting operation. The value
 * goes to and from the device as a single byte.
 */
using System;
using System.Diagnostics;
using TELVENIA.Device.Parameter.Attributes;
using QuaraTro.Connection;

namespace TELVENIA.Device.Parameter.StartingOperation {
    /// <summary>
    /// Maximal number of cascades devices should remember.
    /// </summary>
    [Serializable]
    [ParameterId(35)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    public class MaxCascades : DeviceParameter {

        public MaxCascades() {
        }

        public override string Name {
            get {
                return Strings.ParameterMaxCascadesName;
            }
        }

        public override string Description {
            get {
                return Strings.ParameterMaxCascadesDescription;
            }
        }

        public override string Category {
            get {
                return Strings.ParameterCategoryStartingOperation;
            }
        }

        protected override void CheckValue(object value) {
            uint val = (uint)value;
            if (val > MAX_VALUE) {
                throw new ArgumentOutOfRangeException(Name);
            }
        }

        public override object DefaultValue {
            get {
                return sDefaultValue;
            }
        }

        public override byte[] DeviceValue {
            get {
                // CheckValue caps the value at MAX_VALUE, 5, so the byte cast keeps the full
                // value.
                return new byte[] { (byte)CastedValue };
            }
            set {
                // Only the first byte is read, and any further bytes are ignored.
                Value = (uint)value[0];
            }
        }

        public uint CastedValue {
            get {
                return (uint)Value;
            }
        }

        private static readonly uint sDefaultValue = 3;
        public static uint MAX_VALUE = 5;
    }
}
