/*
 * Wraps debug text frames. Payload byte 0 carries display flags, and the remaining bytes are
 * decoded as a string through SimpleString. Decode shows only the text, not the flags.
 */
using System;
using System.Linq;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0xF0)]
    public sealed class DebugString : Frame
    {
        /// <summary>
        /// Bit flags read from payload byte 0; several can be set at once, for example 5 means
        /// DisplayCentral plus PopUpPC.
        /// </summary>
        [Flags]
        public enum FlagsEnum
        {
            DisplayCentral = 1,
            ProtocolPC = 2,
            PopUpPC = 4
        }

        public DebugString()
            : base()
        {
        }

        public FlagsEnum FieldFlags
        {
            get { return (FlagsEnum)Payload[0]; }
        }

        public string FieldDebugString
        {
            get { return new SimpleString(Payload.Skip(1).ToArray()).ToString(); }
        }

        public override string Name
        {
            get { return Strings.CommandNameDebugString; }
        }

        public override string Decode(Device.Base device)
        {
            return string.Format(Strings.FrameDebugStringFormat, Name, FieldDebugString);
        }
    }
}
