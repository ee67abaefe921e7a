/*
 * Builds the command that starts starting operation. Its payload is a 16-bit timeout mode in
 * little-endian byte order, and the parameterless constructor uses 0xFFFF.
 */
namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x23)]
    public sealed class StartingOperationStart : Frame
    {
        /// <summary>
        /// The OperationalStatusValue bits the central reports once starting operation has begun:
        /// hardware connected, participants in starting operation, radio stack running.
        /// </summary>
        public const ushort BitStartHW = (ushort)OperationalStatusValue.Connected;
        public const ushort BitStartParticipants = (ushort)OperationalStatusValue.StartingOp;
        public const ushort BitStartReservedPart2 = (ushort)OperationalStatusValue.Running;

        public StartingOperationStart()
            : this(0xFFFF)
        {
        }

        public StartingOperationStart(ushort timeoutMode)
            : base()
        {
            // For example, 0x012C becomes [0x2C, 0x01].
            Payload = MiscUtil.Conversion.EndianBitConverter.Little.GetBytes(timeoutMode);
        }

        /// <summary>
        /// Returns only the low byte, so Decode shows 0x2C for 0x012C and 0xFF for the default.
        /// </summary>
        public byte FieldTimeoutMode
        {
            get { return Payload[0]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameStartingOperation; }
        }

        public override string Decode(Device.Base device)
        {
            return string.Format(Strings.FrameStartingOperation, Name, FieldTimeoutMode);
        }
    }
}
