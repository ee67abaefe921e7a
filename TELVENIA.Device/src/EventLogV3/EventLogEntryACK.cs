using System;

using QuaraTro.Utilities;
using ProtoBuf;

using TELVENIA.Device.Connection;

namespace TELVENIA.Device.EventLogV3
{
    /// <summary>
    /// A class representing an event log entry containing an ACK.
    /// </summary>
    [ProtoContract]
    public class EventLogEntryACK :
        EventLogEntryBase
    {
        /// <summary>
        /// Constructs a new EventLogEntryACK instance.
        /// </summary>
        public EventLogEntryACK()
        {
        }

        /// <summary>
        /// Constructs a new EventLogEntryACK instance.
        /// </summary>
        public EventLogEntryACK(DateTime time, AckCode ack, DirectionEnum direction)
        {
            // An undefined direction value is stored as Unknown rather than rejected, so entries
            // built from unexpected raw values still construct.
            if (!Enum.IsDefined(typeof(DirectionEnum), direction))
            {
                direction = DirectionEnum.Unknown;
            }

            this.Time = time;
            this.ACK = ack;
            this.Direction = direction;
        }

        /// <summary>
        /// Gets or sets the ACK code.
        /// Serialized as a byte value.
        /// </summary>
        [ProtoMember(1)]
        public byte ACKByte
        {
            // Only this byte form is serialized; ACK itself carries no ProtoMember, so the enum
            // round-trips through this cast.
            get
            {
                return (byte)this.ACK;
            }
            set
            {
                this.ACK = (AckCode)value;
            }
        }

        /// <summary>
        /// Gets or sets the ACK code.
        /// </summary>
        public AckCode ACK { get; set; }

        /// <summary>
        /// Returns the description of the event as a string.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.RawText;
            }
        }

        /// <summary>
        /// Returns the raw data of the event as a string.
        /// </summary>
        public override string RawText
        {
            // Text returns this same value, so both show the ACK code name.
            get { return AckCodeException.GetAckCodeName(this.ACK); }
        }

        /// <summary>
        /// Gets a normalized string representing the packet.
        /// </summary>
        public override string CSVData
        {
            get
            {
                // One byte rendered as hex, so the CSV column holds the raw ACK code rather than
                // its name.
                return Converter.Bytes2HexStr(new byte[] { (byte)this.ACK }, false);
            }
        }
    }
}
