/*
 * Reads the single measured value the central reports for a component. A value id says which
 * quantity it is, and the byte is logged unsigned.
 */
namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central with one measured value of a component: [id][value id][value].
    /// </summary>
    [CommandCode(0x20)]
    public sealed class SetComponentValue : Frame
    {
        public enum ComponentValueId : byte
        {
            SignalStrength = 0x00,
            Battery1Percent = 0x01,
            Battery2Percent = 0x02
        }

        public SetComponentValue()
        {
        }

        public Types.LogId FieldLogId
        {
            get { return (Types.LogId)Payload[0]; }
        }

        public ComponentValueId FieldValueId
        {
            get { return (ComponentValueId)Payload[1]; }
        }

        public byte FieldValue
        {
            get { return Payload[2]; }
        }

        /// <summary>
        /// Reads the same byte as FieldValue, but as two's complement: 0xC4 gives 196 there and -60
        /// here.
        /// </summary>
        public sbyte FieldValueSigned
        {
            get { return (sbyte)Payload[2]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameSetComponentValue; }
        }

        public override string Decode(Base device)
        {
            // A frame without its value byte is logged with a notice instead of reading past the
            // end.
            if (Payload.Length < 3)
                return string.Format("{0} - {1}", Name, Strings.FrameSetComponentValueMissingData);
            // A value id with no enum member prints as a plain number.
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameSetComponentValueFormat, FormatId(FieldLogId), FieldValueId, FieldValue));
        }
    }
}
