/*
 * A signed transceiver setting limited to -11 through 11 with a default of -5, registered as
 * transceiver parameter 0x0B of the heartbeat type. It travels as one byte in two's complement. It
 * is also exposed as an int through the TransceiverParameter accessors, which report the same
 * bounds that CheckValue enforces.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Transceiver
{
    [Serializable]
    [TransceiverParameter(0x0B, TransceiverParameterAttribute.TransceiverParameterType.HeartbeatParameter)]
    public sealed class LZOffset : TransceiverParameter
    {
        public static sbyte MIN_VALUE = -11;
        public static sbyte MAX_VALUE = 11;
        public static sbyte DEF_VALUE = -5;

        public LZOffset()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterTransceiverLZOffsetName; }
        }
        public override string Description
        {
            get { return Strings.ParameterTransceiverLZOffsetDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategoryTransceiver; }
        }
        protected override void CheckValue(object value)
        {
            // The value must be a boxed sbyte; unboxing any other type, even an int, throws
            // InvalidCastException before the range test runs.
            var casted = (sbyte)value;
            if (casted < MIN_VALUE || casted > MAX_VALUE)
                throw new ArgumentOutOfRangeException("value", value, Name);
        }
        public override Object DefaultValue
        {
            get { return DEF_VALUE; }
        }
        public override string[] NeededFeatures
        {
            get
            {
                return new[] { "admin" };
            }
        }
        public override byte[] DeviceValue
        {
            // The cast keeps the bit pattern, so -5 is sent as 0xFB and -11 as 0xF5; the setter
            // reverses this, turning 0xFB back into -5.
            get { return new[] {(byte) CastedValue}; }
            set
            {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);
                Value =(sbyte) value[0];
            }
        }

        public override int GetMinimumValue()
        {
            return MIN_VALUE;
        }
        public override int GetMaximumValue()
        {
            return MAX_VALUE;
        }
        public override int GetDefaultValue()
        {
            return DEF_VALUE;
        }
        public override int GetCurrentValue()
        {
            return CastedValue;
        }
        public override void SetCurrentValue(int aValue)
        {
            // The int is narrowed with a cast, so it should already lie between GetMinimumValue
            // and GetMaximumValue.
            CastedValue = (sbyte)aValue;
        }

        public sbyte CastedValue
        {
            get { return (sbyte) Value; }
            set { Value = value; }
        }
    }
}
