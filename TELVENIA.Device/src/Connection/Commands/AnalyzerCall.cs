/*
 * Builds and reads analyzer-mode call frames addressed to the central's sensor module. The
 * constructor packs seven payload bytes, SetWakeup is a shortcut that passes a wake-up mode as the
 * value byte, and the Field properties read the same offsets back for Decode.
 */
using System;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// A call of a component through a parent in analyzer mode:
    /// [target][source][flags u16][value][call type][channel]. As with SensorCall, byte 4 holds
    /// the option (here the value or wake-up mode) and byte 5 the kind of call. The central
    /// answers with a SensorCallAck.
    /// </summary>
    [CommandCode(0x40)]
    public sealed class AnalyzerCall : Frame
    {
        [Flags]
        public enum Flags : ushort
        {
            Measure = 0x0001,
            SelectNext = 0x0002,
            NotInComponent = 0x0004,
            DestinationTypeBroadcast = 0x0008,
            DestinationTypeStation = 0x0010,
            DestinationSourceGpi = 0x0020,
            AnalyseRfData = 0x0040,
            AckRequested = 0x0080,
            OpenWindow = 0x0100,
            Wakeup = 0x0200,
            OtherChannel = 0x0400,
            Discover = 0x0800,
            SetTargetTransmissionPowerLevel = 0x1000
        }

        [Flags]
        public enum CallType : byte
        {
            SetWakeup = 0x00,
            NFCAruf = 0x01,
            SourceSensor = 0x02,
            RdfSensor = 0x04,
            MinimumPower = 0x08,
            MaximumPower = 0x10
        }

        public AnalyzerCall()
        {
        }

        /// <summary>
        /// A null channel is sent as 0xFF (the current channel).
        /// </summary>
        public AnalyzerCall(LogId source, LogId target, Flags flags, Channel channel, byte value, CallType callType)
        {
            // Flags go out low byte first: Wakeup|AckRequested = 0x0280 becomes bytes 0x80, 0x02
            // at offsets 2 and 3.
            var flagBytes = EndianBitConverter.Little.GetBytes((ushort)flags);
            // The target comes first in the payload even though source is the first parameter.
            Payload = new byte[] { (byte)target, (byte)source, flagBytes[0], flagBytes[1], value, (byte)callType,
                channel == null ? (byte)0xFF : (byte)channel };
            // DestinationId 2 routes the frame to the sensor module rather than to either radio
            // transceiver.
            DestinationId = (byte)DeviceId.Sensor;
        }

        /// <summary>
        /// The parent becomes the source byte and the mode becomes the value byte, with call type
        /// 0x00.
        /// </summary>
        public static AnalyzerCall SetWakeup(LogId parent, LogId target, byte mode, Flags flags, Channel channel)
        {
            return new AnalyzerCall(parent, target, flags, channel, mode, CallType.SetWakeup);
        }

        public LogId FieldTarget
        {
            get { return (LogId)Payload[0]; }
        }

        public LogId FieldSource
        {
            get { return (LogId)Payload[1]; }
        }

        public Flags FieldFlags
        {
            // Reads offsets 2 and 3 little-endian, mirroring how the constructor wrote them.
            get { return (Flags)EndianBitConverter.Little.ToUInt16(Payload, 2); }
        }

        public CallType FieldCallType
        {
            get { return (CallType)Payload[5]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameAnalyzerCall; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1} -> {2}, {3}", Name, FormatId(FieldSource), FormatId(FieldTarget),
                string.Format(Strings.FrameAnalyzerCallFormat, FieldCallType, FieldFlags));
        }
    }
}
