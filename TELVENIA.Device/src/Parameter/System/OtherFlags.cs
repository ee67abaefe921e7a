/*
 * Holds a byte of independent device flags as ValueFlags, stored on the device as one byte,
 * defaulting to FBFEnable (0x04) alone and restricted to the admin feature. The byte is read and
 * written whole. ParticipantDisabled gives a boolean view of bit 0 that changes only that bit.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System
{
    [ParameterId(46)]
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [MinimumVersion(1, 6, 0)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.CRCExclude|SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice)]
    public class OtherFlags : DeviceParameter
    {
        /// <summary>
        /// A bit field with one flag per bit; bits 6 and 7 are reserved but are still kept when a
        /// byte is read.
        /// </summary>
        [Flags]
        public enum ValueFlags : byte
        {
            None             = 0x00,
            ParticipantDisabled = 0x01,
            ServiceLEDBlink    = 0x02,
            FBFEnable       = 0x04,
            DisplayShortTexts  = 0x08,
            DisplayOnDuringAlarm      = 0x10,

            Reserved5     = 0x20,
            /// <summary>
            /// Bit 5: the shorter timing period, which the program switches on at every connect.
            /// </summary>
            OptimizedTimingPeriod = 0x20,
            Reserved6     = 0x40,
            Reserved7     = 0x80,
        }

        public OtherFlags()
        {
        }

        public override string Name
        {
            get { return Strings.ParameterSystemOtherFlagsName; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }

        public override string Editor
        {
            // Names the editor type and its assembly as a "Type, Assembly" string rather than as a
            // type reference.
            get { return "TELVENIA.GUI.OtherFlagsEditor, TELVENIA.GUI"; }
        }

        public override Object DefaultValue
        {
            get { return ValueFlags.FBFEnable; }
        }
        public override byte[] DeviceValue
        {
            get { return new[] { (byte)Value }; }
            set
            {
                // Only a one-byte array is accepted, and the exception names this parameter
                // through Name.
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);
                Value = (ValueFlags)value[0];
            }
        }
        public override string[] NeededFeatures
        {
            get
            {
                return new[] { "admin" };
            }
        }

        public ValueFlags CastedValue
        {
            get { return (ValueFlags)Value; }
            set
            {
                // An equal value returns early, so setting the same flags again assigns nothing to
                // Value.
                if (CastedValue == value)
                    return;
                Value = value;
            }
        }

        public bool ParticipantDisabled
        {
            get { return ((byte)CastedValue & 0x01) > 0; }
            set
            {
                // Setting ORs in 0x01 and clearing ANDs with its complement, so the other bits
                // stay as they are: 0x05 cleared becomes 0x04, and 0x04 set becomes 0x05.
                if (value)
                    CastedValue = (ValueFlags)((byte)CastedValue | 0x01);
                else
                    CastedValue = (ValueFlags)((byte)CastedValue&~(byte)0x01);
            }
        }
    }
}
