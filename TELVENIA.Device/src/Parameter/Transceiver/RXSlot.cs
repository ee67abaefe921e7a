/*
 * An unsigned transceiver setting limited to 8 through 25, registered as transceiver parameter
 * 0x0D of the heartbeat type; its default of 8 equals its minimum. It travels as a single unsigned
 * byte and, like LZOffset, is also exposed as an int whose bounds match CheckValue.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Transceiver
{
    [Serializable]
    [TransceiverParameter(0x0D, TransceiverParameterAttribute.TransceiverParameterType.HeartbeatParameter)]
    public sealed class RXSlot : TransceiverParameter
    {
        public static byte MIN_VALUE = 8;
        public static byte MAX_VALUE = 25;
        public static byte DEF_VALUE = 8;

        public RXSlot()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterTransceiverRXSlotName; }
        }
        public override string Description
        {
            get { return Strings.ParameterTransceiverRXSlotDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategoryTransceiver; }
        }
        protected override void CheckValue(object value)
        {
            // The value must be a boxed byte; any other boxed type throws InvalidCastException,
            // and values such as 7 or 26 fail the range test.
            var casted = (byte)value;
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
            get { return new[] { (byte)Value }; }
            set
            {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);
                // The raw byte is stored as is, with no sign conversion, so 0x19 is 25, the
                // maximum.
                Value = value[0];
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
            // Narrowing to byte means the int should already lie between 8 and 25.
            CastedValue = (byte)aValue;
        }

        public byte CastedValue
        {
            get { return (byte)Value; }
            set { Value = value; }
        }
    }
}
