/*
 * A debug-visible radio network count, kept as a uint and exchanged with the device as a single
 * byte.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    [ParameterId(29)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Serializable]
    public class ChannelMeasureCount : DeviceParameter
    {
        public ChannelMeasureCount()
            : base()
        {
            // NOOP
        }

        public override string Name
        {
            get
            {
                return Strings.ParameterChannelMeasureCountName;
            }
        }

        public override string Description
        {
            get
            {
                return Strings.ParameterChannelMeasureCountDescription;
            }
        }

        public override string Category
        {
            get
            {
                return Strings.ParameterCategoryRadioNetwork;
            }
        }

        public override object DefaultValue
        {
            get
            {
                // The u suffix makes the default a boxed uint, which matches the (uint)Value cast
                // in CastedValue.
                return 1u;
            }
        }

        public override byte[] DeviceValue
        {
            get
            {
                // Only the low 8 bits are sent; in an unchecked context 257 goes out as 1.
                return new byte[] { (byte)CastedValue };
            }

            set
            {
                // Only the first byte is read, and any further bytes are ignored.
                Value = (uint)(value[0]);
            }
        }

        public uint CastedValue
        {
            get
            {
                return (uint)Value;
            }
        }
    }
}
