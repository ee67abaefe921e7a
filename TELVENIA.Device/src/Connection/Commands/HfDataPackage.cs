/*
 * Interprets an HF data frame whose first payload byte selects a command type, and exposes fixed
 * byte positions as typed fields. Name maps the type to a label. Decode adds detail for the
 * multi-transfer end, error and booked cases and otherwise falls back to Name. For periodic RSSI
 * frames, FieldPeriodicRSSIData wraps the same payload and reads bytes 2 to 5 differently. Getters
 * parse the payload on every access and cache nothing.
 */
using System;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x94)]
    public class HfDataPackage : Frame
    {
        /// <summary>
        /// These are the values of payload byte 0. A byte outside this list still casts to the
        /// enum, and only the default branches of Name and Decode handle it.
        /// </summary>
        public enum CommandType : byte
        {
            HfInvalid = 0,
            HfUnknown1E = 0x1E,
            HfCompMove = 0x45,
            HfRSSI = 0x4D,
            HfPushUp = 0x90,
            HfPushDown = 0x91,
            HfBridgeUp = 0x92,
            HfBridgeDown = 0x93,
            HfPushAck = 0x94,
            HfBridgeAck = 0x95,
            HfCompError = 0x96,
            HfCompEnd = 0x97,
            HfCompLoopEnd = 0x98,
            HfCompNotBooked = 0x99,
            HfCompCallPushAck = 0x9A,
            HfAnalyserEnd = 0x9B,
            HfCompBooked = 0x9C,
            HfBsdError = 0x9D,
            HfTransceiverAck = 0x9E,
            HfGeneralHfFrame = 0x9F,
            PeriodicRSSI = 0xD6,
            HfBsdComponentsCRC = 0xED
        };

        public bool FieldStatus
        {
            get
            {
                // Reads the last payload byte at any payload length, so the payload needs at least
                // one byte. With a one-byte payload this is the same byte as the command type.
                return Payload[Payload.Length - 1] != 0;
            }
        }

        public CommandType FieldCommandType
        {
            get
            {
                // An empty payload reports HfInvalid instead of throwing, so Name and Decode still
                // work on it.
                if (Payload.Length <= (0))
                    return CommandType.HfInvalid;
                else
                    return (CommandType)Payload[0];
            }
        }
        public SensorCall.Action FieldAction
        {
            get
            {
                if (Payload.Length <= (1))
                    return SensorCall.Action.Invalid;
                else
                    return (SensorCall.Action)Payload[1];
            }
        }

        public byte FieldSubType
        {
            get
            {
                // Reading byte 4 needs a payload of at least five bytes; shorter payloads report
                // 0.
                if (Payload.Length <= (4))
                    return 0;
                else
                    return Payload[4];
            }
        }

        /// <summary>
        /// The target, source, from and to ids read bytes 2, 3, 5 and 6 without a length check, so
        /// the payload must reach the byte being read.
        /// </summary>
        public Types.LogId FieldTarget
        {
            get { return (Types.LogId)Payload[2]; }
        }
        public Types.LogId FieldSource
        {
            get { return (Types.LogId)Payload[3]; }
        }
        public Types.LogId FieldFromId
        {
            get { return (Types.LogId)Payload[5]; }
        }
        public Types.LogId FieldToId
        {
            get { return (Types.LogId)Payload[6]; }
        }

        

        public PeriodicRSSIData FieldPeriodicRSSIData
        {
            get
            {
                // Only PeriodicRSSI frames yield data; every other type returns null, so callers
                // must check before use.
                if (FieldCommandType == CommandType.PeriodicRSSI)
                    return new PeriodicRSSIData(this);
                else
                    return null;
            }
        }


        public override string Name
        {
            get
            {
                // Three types use localized strings and the rest use fixed English labels. Any
                // unlisted byte value, such as 0x50, gets the bare "HF".
                switch (FieldCommandType)
                {
                    case CommandType.HfCompError: return Strings.CommandMultiTransferFail;
                    case CommandType.HfCompEnd: return "HF Component End";
                    case CommandType.HfCompLoopEnd: return Strings.CommandMultiTransferEnd;
                    case CommandType.HfCompBooked: return Strings.CommandMultiTransferOK;
                    case CommandType.HfInvalid: return "HF Invalid";
                    case CommandType.HfUnknown1E: return "HF Signal Measure";
                    case CommandType.HfCompMove: return "HF Component Move";
                    case CommandType.HfRSSI: return "HF RSSI";
                    case CommandType.HfPushUp: return "HF Push Up";
                    case CommandType.HfPushDown: return "HF Push Down";
                    case CommandType.HfBridgeUp: return "HF Bridge Up";
                    case CommandType.HfBridgeDown: return "HF Bridge Down";
                    case CommandType.HfPushAck: return "HF Push Ack";
                    case CommandType.HfBridgeAck: return "HF Bridge Ack";
                    case CommandType.HfCompNotBooked: return "HF Component Not Booked";
                    case CommandType.HfCompCallPushAck: return "HF Component Call Push Ack";
                    case CommandType.HfAnalyserEnd: return "HF Analyser End";
                    case CommandType.HfBsdError: return "HF BSD Error";
                    case CommandType.HfTransceiverAck: return "HF Transceiver Ack";
                    case CommandType.HfGeneralHfFrame: return "HF Frame";
                    case CommandType.PeriodicRSSI: return "HF Periodic RSSI";
                    case CommandType.HfBsdComponentsCRC: return  "HF BSD Components CRC";
                    default: return "HF";
                }
            }
        }

        public override string Decode(Device.Base device)
        {
            string l_result = String.Empty;
            switch (FieldCommandType)
            {
                case CommandType.HfCompLoopEnd:
                    l_result = string.Format(Strings.FrameMultiTransferEnd, Name);
                    break;
                case CommandType.HfCompError:
                    // This is the same byte FieldSource reads, but here it is passed through
                    // FormatId rather than formatted directly.
                    l_result = string.Format(Strings.FrameMultiTransferError, Name, FormatId((Types.LogId)Payload[3]));
                    break;
                case CommandType.HfCompBooked:
                    l_result = string.Format(Strings.FrameMultiTransferOK, Strings.CommandMultiTransferOK,
                        FieldSource);
                    break;
                default: l_result = Name;
                    break;
            }
            return l_result;

        }

        

        /// <summary>
        /// Holds a periodic RSSI reading. It reuses bytes 4 and 5, which other types read as
        /// FieldSubType and FieldFromId.
        /// </summary>
        public class PeriodicRSSIData
        {
            public Types.LogId FieldMaster;
            public Types.LogId FieldTarget;
            public Types.SignalStrength FieldSignalStrength;
            public Types.SignalStrength FieldNoise;

            public PeriodicRSSIData(HfDataPackage a_frame)
            {
                // The frame's target byte becomes the master, and its source byte becomes the
                // target.
                FieldMaster = a_frame.FieldTarget;
                FieldTarget = a_frame.FieldSource;
                // Each byte is an unsigned magnitude that is negated before the cast, so a byte of
                // 70 gives a signal strength of -70; byte 5 gives the noise the same way.
                FieldSignalStrength = (Types.SignalStrength)(-a_frame.Payload[4]);
                FieldNoise = (Types.SignalStrength)(-a_frame.Payload[5]);
            }
        }
    }
}
