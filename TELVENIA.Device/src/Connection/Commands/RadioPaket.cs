/*
 * Turns a radio packet frame into readable text. The payload byte at index 2 selects the packet
 * kind. Type reads that byte, and Name maps it through a switch onto strings from Device.Strings.
 * Decode combines that name with the source and destination ids, the alarm group and the signal
 * strength from the other header bytes. Name therefore needs at least three payload bytes, and
 * Decode needs at least five.
 */
namespace TELVENIA.Device.Connection.Commands
{
    using TELVENIA.Device;
    using TELVENIA.Device.Types;

    [CommandCode(0x9F)]
    public sealed class RadioPaket : Frame
    {
        /// <summary>
        /// Packet kinds keyed by the byte at payload index 2. Name compares that byte with these
        /// values cast to int. Only the groups from 0x30 to 0x8F have their own cases. Lower codes
        /// such as PhysAddr or Cycle, and upper ones from PushUp to Generic, all resolve to the
        /// generic packet name.
        /// </summary>
        public enum CommandType : int
        {
            PhysAddr = 0x01, LastTeachingData = 0x02, BattCount = 0x03, TeachingDataReq = 0x07, TeachingAccept = 0x08, TeachingStop = 0x0A, 
            LogicalNbr = 0x0B, SyncWords = 0x0C, Cycle = 0x0D, Component = 0x0E, TeachingDataStop = 0x0F, StartingOperationStarting = 0x10, 
            StartingOperationStart = 0x11, HBDefinition = 0x12, HFDefinition = 0x13, SyncWordsDef = 0x14, ComponentDataForRepeater = 0x15, 
            Date = 0x16, Time = 0x17, WakeUp = 0x18, RepeaterPath = 0x19, AlarmGroup = 0x1A, ComponentData = 0x1B, SetRepeaterParam = 0x1C, 
            SetComponentParam = 0x1D, Recalc = 0x1E, RSSIMeassure = 0x20, RSSIResult = 0x21, CycleCounter = 0x28, ParticipantCounter = 0x29, 
            RepeaterCounter = 0x2A, CounterVal = 0x2B, CycleStart = 0x2C, TimePosition = 0x2D, SendData = 0x2E, StartingOperationStop = 0x2F, 
            LZFirst = 0x30, LZSecond = 0x31, LZThird = 0x32, RepLZFirst = 0x33, RepLZSecond = 0x34, RepLZThird = 0x35, AckLZFirst = 0x40, 
            AckLZSecond = 0x41, AckLZThird = 0x42, AckRepLZFirst = 0x43, AckRepLZSecond = 0x44, AckRepLZThird = 0x45, SetHFMAlarm = 0x50, SetMCPAlarm = 0x51, 
            SetSmokeAlarm = 0x54, SetTemperatureAlarm = 0x55, SetSabotageFault = 0x58, SetBatt1Fault = 0x59, SetBatt2Fault = 0x5A, SetRadioFault = 0x5B, SetStartupMsg = 0x5C, 
            SetSwitch1 = 0x5D, SetSwitch2 = 0x5E, SetSwitch3 = 0x5F, AckSetHFMAlarm = 0x60, AckSetMCPAlarm = 0x61, AckSetSmokeAlarm = 0x64, AckSetTemperatureAlarm = 0x65, 
            AckSetSabotageFault = 0x68, AckSetBatt1Fault = 0x69, AckSetBatt2Fault = 0x6A, AckSetRadioFault = 0x6B, AckSetStartupMsg = 0x6C, AckSetSwitch1 = 0x6D, 
            AckSetSwitch2 = 0x6E, AckSetSwitch3 = 0x6F, ResetHFMAlarm = 0x70, ResetMCPAlarm = 0x71, ResetSmokeAlarm = 0x74, ResetTemperatureAlarm = 0x75, 
            ResetSabotageFault = 0x78, ResetBatt1Fault = 0x79, ResetBatt2Fault = 0x7A, ResetRadioFault = 0x7B, ResetStartupMsg = 0x7C, ResetSwitch1 = 0x7D, 
            ResetSwitch2 = 0x7E, ResetSwitch3 = 0x7F, AckResetHFMAlarm = 0x80, AckResetMCPAlarm = 0x81, AckResetSmokeAlarm = 0x84, AckResetTemperatureAlarm = 0x85, 
            AckResetSabotageFault = 0x88, AckResetBatt1Fault = 0x89, AckResetBatt2Fault = 0x8A, AckResetRadioFault = 0x8B, AckResetStartupMsg = 0x8C, AckResetSwitch1 = 0x8D, 
            AckResetSwitch2 = 0x8E, AckResetSwitch3 = 0x8F, PushUp = 0x90, PushDown = 0x91, BridgeUp = 0x92, BridgeDown = 0x93, PushAck = 0x94, BridgeAck = 0x95, 
            ComponentFault = 0x96, ComponentEnd = 0x97, ComponentLoopEnd = 0x98, ComponentUnknown = 0x99, ComponentCallWithPushAck = 0x9A, Generic = 0x9F
        };

        /// <summary>
        /// Assigns no payload. Type, Name and Decode all index into Payload, so a payload must be
        /// set before any of them is used.
        /// </summary>
        public RadioPaket()
        {
        }

        /// <summary>
        /// Holds the value last read by Type. It is rewritten on every read and read nowhere else,
        /// so after a call to Type it always equals Payload[2].
        /// </summary>
        private byte CmdType;

        /// <summary>
        /// Reads the kind straight from Payload[2] on each access, so a payload change shows up at
        /// once. A payload shorter than three bytes throws IndexOutOfRangeException.
        /// </summary>
        public byte Type
        {
            get
            {
                CmdType = Payload[2];
                return CmdType;
               }
        }

        public override string Name
        {
            get
            {
                // The byte from Type is promoted to int before it is compared with the int-cast
                // enum values. A byte that matches no case, whether or not it is a CommandType
                // member, falls through to the default name.
                switch (Type)
                {
                    // Codes 0x30 to 0x32 and their repeater forms 0x33 to 0x35 each have their own
                    // string. The Ack forms at 0x40 to 0x45 sit 0x10 above the codes they match.
                    case (int)CommandType.LZFirst:
                        return Device.Strings.FrameRadioPaketFstLZ;
                    case (int)CommandType.LZSecond:
                        return Device.Strings.FrameRadioPaketSndLZ;
                    case (int)CommandType.LZThird:
                        return Device.Strings.FrameRadioPaketThrdLZ;
                    case (int)CommandType.RepLZFirst:
                        return Device.Strings.FrameRadioPaketFstRepLZ;
                    case (int)CommandType.RepLZSecond:
                        return Device.Strings.FrameRadioPaketSndRepLZ;
                    case (int)CommandType.RepLZThird:
                        return Device.Strings.FrameRadioPaketThrdRepLZ;
                    case (int)CommandType.AckLZFirst:
                        return Device.Strings.FrameRadioPaketFstLZAck;
                    case (int)CommandType.AckLZSecond:
                        return Device.Strings.FrameRadioPaketSndLZAck;
                    case (int)CommandType.AckLZThird:
                        return Device.Strings.FrameRadioPaketThrdLZAck;
                    case (int)CommandType.AckRepLZFirst:
                        return Device.Strings.FrameRadioPaketFstRepLZAck;
                    case (int)CommandType.AckRepLZSecond:
                        return Device.Strings.FrameRadioPaketSndRepLZAck;
                    case (int)CommandType.AckRepLZThird:
                        return Device.Strings.FrameRadioPaketThrdRepLZAck;
                    // Set codes lie in 0x50 to 0x5F. 0x52, 0x53, 0x56 and 0x57 have no member and
                    // reach the default. Each AckSet, Reset and AckReset code is the Set code plus
                    // 0x10, 0x20 and 0x30. For example, SetSmokeAlarm is 0x54, AckSetSmokeAlarm
                    // 0x64, ResetSmokeAlarm 0x74 and AckResetSmokeAlarm 0x84.
                    case (int)CommandType.SetHFMAlarm:
                        return Device.Strings.FrameRadioPaketHFMAlarm;
                    case (int)CommandType.SetMCPAlarm:
                        return Device.Strings.FrameRadioPaketMCPAlarm;
                    case (int)CommandType.SetSmokeAlarm:
                        return Device.Strings.FrameRadioPaketSmokeAlarm;
                    case (int)CommandType.SetTemperatureAlarm:
                        return Device.Strings.FrameRadioPaketTempAlarm;
                    case (int)CommandType.SetSabotageFault:
                        return Device.Strings.FrameRadioPaketSaboFault;
                    case (int)CommandType.SetBatt1Fault:
                        return Device.Strings.FrameRadioPaketBat1Fault;
                    case (int)CommandType.SetBatt2Fault:
                        return Device.Strings.FrameRadioPaketBat2Fault;
                    case (int)CommandType.SetRadioFault:
                        return Device.Strings.FrameRadioPaketRadioFault;
                    case (int)CommandType.SetStartupMsg:
                        return Device.Strings.FrameRadioPaketStartFault;
                    case (int)CommandType.SetSwitch1:
                        return Device.Strings.FrameRadioPaketSwitch1;
                    case (int)CommandType.SetSwitch2:
                        return Device.Strings.FrameRadioPaketSwitch2;
                    case (int)CommandType.SetSwitch3:
                        return Device.Strings.FrameRadioPaketSwitch3;
                    // Codes 0x60 to 0x6F map to the Set string names with an Ack suffix, in the
                    // same order as the Set cases above.
                    case (int)CommandType.AckSetHFMAlarm:
                        return Device.Strings.FrameRadioPaketHFMAlarmAck;
                    case (int)CommandType.AckSetMCPAlarm:
                        return Device.Strings.FrameRadioPaketMCPAlarmAck;
                    case (int)CommandType.AckSetSmokeAlarm:
                        return Device.Strings.FrameRadioPaketSmokeAlarmAck;
                    case (int)CommandType.AckSetTemperatureAlarm:
                        return Device.Strings.FrameRadioPaketTempAlarmAck;
                    case (int)CommandType.AckSetSabotageFault:
                        return Device.Strings.FrameRadioPaketSaboFaultAck;
                    case (int)CommandType.AckSetBatt1Fault:
                        return Device.Strings.FrameRadioPaketBat1FaultAck;
                    case (int)CommandType.AckSetBatt2Fault:
                        return Device.Strings.FrameRadioPaketBat2FaultAck;
                    case (int)CommandType.AckSetRadioFault:
                        return Device.Strings.FrameRadioPaketRadioFaultAck;
                    case (int)CommandType.AckSetStartupMsg:
                        return Device.Strings.FrameRadioPaketStartFaultAck;
                    case (int)CommandType.AckSetSwitch1:
                        return Device.Strings.FrameRadioPaketSwitch1Ack;
                    case (int)CommandType.AckSetSwitch2:
                        return Device.Strings.FrameRadioPaketSwitch2Ack;
                    case (int)CommandType.AckSetSwitch3:
                        return Device.Strings.FrameRadioPaketSwitch3Ack;
                    // Reset codes 0x70 to 0x7F reuse the Set string names with a trailing 1.
                    // AckReset codes from 0x80 do the same with the Ack names, so each alarm or
                    // fault kind appears in four strings.
                    case (int)CommandType.ResetHFMAlarm:
                        return Device.Strings.FrameRadioPaketHFMAlarm1;
                    case (int)CommandType.ResetMCPAlarm:
                        return Device.Strings.FrameRadioPaketMCPAlarm1;
                    case (int)CommandType.ResetSmokeAlarm:
                        return Device.Strings.FrameRadioPaketSmokeAlarm1;
                    case (int)CommandType.ResetTemperatureAlarm:
                        return Device.Strings.FrameRadioPaketTempAlarm1;
                    case (int)CommandType.ResetSabotageFault:
                        return Device.Strings.FrameRadioPaketSaboFault1;
                    case (int)CommandType.ResetBatt1Fault:
                        return Device.Strings.FrameRadioPaketBat1Fault1;
                    case (int)CommandType.ResetBatt2Fault:
                        return Device.Strings.FrameRadioPaketBat2Fault1;
                    case (int)CommandType.ResetRadioFault:
                        return Device.Strings.FrameRadioPaketRadioFault1;
                    case (int)CommandType.ResetStartupMsg:
                        return Device.Strings.FrameRadioPaketStartFault1;
                    case (int)CommandType.ResetSwitch1:
                        return Device.Strings.FrameRadioPaketSwitch11;
                    case (int)CommandType.ResetSwitch2:
                        return Device.Strings.FrameRadioPaketSwitch21;
                    case (int)CommandType.ResetSwitch3:
                        return Device.Strings.FrameRadioPaketSwitch31;
                    case (int)CommandType.AckResetHFMAlarm:
                        return Device.Strings.FrameRadioPaketHFMAlarmAck1;
                    case (int)CommandType.AckResetMCPAlarm:
                        return Device.Strings.FrameRadioPaketMCPAlarmAck1;
                    case (int)CommandType.AckResetSmokeAlarm:
                        return Device.Strings.FrameRadioPaketSmokeAlarmAck1;
                    case (int)CommandType.AckResetTemperatureAlarm:
                        return Device.Strings.FrameRadioPaketTempAlarmAck1;
                    case (int)CommandType.AckResetSabotageFault:
                        return Device.Strings.FrameRadioPaketSaboFaultAck1;
                    case (int)CommandType.AckResetBatt1Fault:
                        return Device.Strings.FrameRadioPaketBat1FaultAck1;
                    case (int)CommandType.AckResetBatt2Fault:
                        return Device.Strings.FrameRadioPaketBat2FaultAck1;
                    case (int)CommandType.AckResetRadioFault:
                        return Device.Strings.FrameRadioPaketRadioFaultAck1;
                    case (int)CommandType.AckResetStartupMsg:
                        return Device.Strings.FrameRadioPaketStartFaultAck1;
                    case (int)CommandType.AckResetSwitch1:
                        return Device.Strings.FrameRadioPaketSwitch1Ack1;
                    case (int)CommandType.AckResetSwitch2:
                        return Device.Strings.FrameRadioPaketSwitch2Ack1;
                    case (int)CommandType.AckResetSwitch3:
                        return Device.Strings.FrameRadioPaketSwitch3Ack1;
                    // Catches every other byte, including the members below 0x30 and from 0x90
                    // upward, so Name itself never fails once Payload[2] can be read.
                    default:
                        return Device.Strings.FrameRadioPaketName;
                }
            }
        }

        /// <summary>
        /// Reads a fixed header: alarm group at index 0, signal strength at 1, source id at 3 and
        /// destination id at 4. Index 2 is used only through Name. For payload 05 40 54 12 01, the
        /// text shows the smoke alarm name, source LogId 0x12, destination 0x01, group 5 and 0x40
        /// as a SignalStrength value.
        /// </summary>
        public override string Decode(Base device)
        {
            byte alarmGroup = Payload[0];
            // The enum cast does no range check, so every byte value reaches the format unchanged.
            var siggnalStrength = (SignalStrength)Payload[1];
            var src = (LogId)Payload[3];
            var dst = (LogId)Payload[4];

            // The arguments go in the order name, source, destination, alarm group, signal
            // strength, and the placeholders in FrameRadioPaket must follow that order.
            return
                string.Format(Device.Strings.FrameRadioPaket,
                              Name,
                              src, dst, 
                              alarmGroup, siggnalStrength);
        }
    }
}
