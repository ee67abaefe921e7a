/*
 * Builds sensor call frames for components and repeaters and formats them for display. Most
 * factories go through the Custom overloads, which call GetPayload to lay out seven bytes: target
 * id, zone, the two little-endian bytes of the alarm groups, an option byte, the Action code and a
 * delay. Shorter overloads fill the option and delay with 0x00. The repeater, IOM and participant
 * queries write their byte arrays by hand instead, some nine bytes long or with IOM data appended.
 * Every factory and each constructor that takes an id sets DestinationId to 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    using Zone = TELVENIA.Device.Types.Zone;

    [CommandCode(0x1F)]
    public sealed class SensorCall : Frame
    {
        /// <summary>
        /// Codes written into payload index 5. Several hand-built payloads put the same values at
        /// that index, such as 0x95 in IOMScanRequest, 0x2C in SetRepeaterCyclicMeasurement and
        /// 0x56 in the participant queries.
        /// </summary>
        public enum Action : byte
        {
            Reset = 0x00,
            BackupAlarm = 0x01,
            SetState = 0x18,
            Decommissioning = 0x19,
            Wakeup = 0x1A,
            OrdinaryDecommissioning = 0x20,
            SetHeartbearSensitivity = 0x23,
            RepeaterTransmissionPowerCustom = 0x27,
            StaticFunction = 0x29,
            PeriodicRSSI = 0x2C,
            ParticipantDataRequest = 0x55,
            GetParticipantValues = 0x56,
            IOMScanRequest = 0x95,
            IOMEnableRelay = 0x96,
            IOMDisableRelay = 0x97,
            CommunicationCheck = 0x63,
            ResetBatteryCounter = 0x65,
            PermanentReception = 0xC8,

            Invalid = 0xFF
        }

        /// <summary>
        /// Sent as the option byte. Primary and Secondary are separate bits, so Both is 0x11.
        /// </summary>
        [Flags]
        public enum ResetBatteryFlags : byte
        {
            Primary = 0x01,
            Secondary = 0x10,
            Both = Primary | Secondary
        }


        /// <summary>
        /// Combined bitwise by CommunicationCheck into the option byte. All is 0xF0, and None sends
        /// 0x00.
        /// </summary>
        [Flags]
        public enum CommunicationCheckType : byte
        {
            None = 0x00,
            Optic = 0x10,
            Acoustic = 0x20,
            TestAlarm = 0x40,
            ShowSounder = 0x80,
            All = Optic | Acoustic | TestAlarm | ShowSounder
        }

        /// <summary>
        /// Written as-is into index 4 by QueryParticipantValues. These are plain selectors, not
        /// flags, and All is its own value 0x0F.
        /// </summary>
        public enum ParticipantValueQueryWhich : byte
        {
            SignalStrength = 0x01,
            Energy = 0x27,
            SRDSensorData = 0xCE,
            FirmwareVersion = 0xFF,
            All = 0x0F
        }

        public SensorCall()
        {
        }

        /// <summary>
        /// The byte is cast to Action without a check, so values with no Action member are still
        /// sent.
        /// </summary>
        public SensorCall(Types.LogId id, byte mode, byte option)
            : this(id, (Action) mode, option)
        {
        }

        /// <summary>
        /// Uses zone 0x55 and alarm groups 0x5555. mode goes into the Action slot at index 5,
        /// option into index 4, and the delay is 0x00.
        /// </summary>
        public SensorCall(Types.LogId id, Action mode, byte option)
        {
            Payload = GetPayload(id, (Zone) (byte) 0x55,
                                 (AGroups) (ushort) 0x5555, mode, option);
            DestinationId = 2;
        }

        public override string Name
        {
            get { return Device.Strings.CommandNameSensorCall; }
        }

        /// <summary>
        /// A payload of seven or more bytes is read in GetPayload order: index 0 as the id, index 4
        /// as a transceiver mode, and index 5 printed raw. A five-byte payload is decoded again as
        /// a copy prefixed with DestinationId and SourceId, which gives that copy seven bytes.
        /// Every other length returns the invalid-data text.
        /// </summary>
        public override string Decode(Base device)
        {
            return Payload.Length >= 7
                       ? string.Format(Device.Strings.FrameSensorCallFormat, Name, Frame.FormatId((LogId)Payload[0]),
                                       TransceiverMode.GetModeName((TransceiverMode.Mode)Payload[4]), Payload[5])
                       : Payload.Length == 5
                             ? new SensorCall
                                   {
                                       Payload = new List<byte>
                                                    {
                                                        DestinationId, SourceId
                                                    }
                                                    .Concat(Payload).ToArray()
                                   }.Decode()
                             : Device.Strings.ErrorInvalidFrameData;
        }

        /// <summary>
        /// Accesses the delay byte at index 6. Every payload built here has at least seven bytes,
        /// but a shorter received payload throws IndexOutOfRangeException.
        /// </summary>
        public byte FieldDelay
        {
            get { return Payload[6]; }
            set { Payload[6] = value; }
        }

        public static SensorCall ResetBattery(Types.LogId id)
        {
            return ResetBattery(id, ResetBatteryFlags.Primary | ResetBatteryFlags.Secondary);
        }

        /// <summary>
        /// flags goes into the option byte. The one-argument overload sends 0x11, which resets both
        /// counters.
        /// </summary>
        public static SensorCall ResetBattery(Types.LogId id, ResetBatteryFlags flags)
        {
            return Custom(id, (Zone) (byte) 0x55, (AGroups) (ushort) 0x5555,
                          Action.ResetBatteryCounter, (byte) flags);
        }

        /// <summary>
        /// Call to set the communication mode or TX power of either logically or physically addressed repeater
        /// or component.
        /// </summary>
        public static SensorCall SetState(Types.LogId id, TransceiverMode.Mode mode)
        {
            return Custom(id, (Zone) (byte) 0x55, (AGroups) (ushort) 0x5555, Action.SetState,
                          (byte) mode);
        }

        /// <summary>
        /// Call to set the communication mode or TX power of logically addressed components.
        /// </summary>
        public static SensorCall SetComponentState(Types.LogId id, byte state)
        {
            // Differs from SetState only by zone 255 in place of 0x55. state is sent unchecked.
            return Custom(id, (Zone) 255, (AGroups) (ushort) 0x5555, Action.SetState, state);
        }

        /// <summary>
        /// Triggers a general reset for components. Calling this function with a logical ID of a
        /// repeater works and is the recommended way!
        /// 
        /// There are two different protocol calls for repeaters and their components. This
        /// function distinguishes between both of them based on the <code>id</code> parameter.
        /// </summary>
        public static SensorCall ComponentGeneralReset(Types.LogId id)
        {
            // For a repeater id, both alarm group bytes repeat the id. For example, 0x81 gives
            // 0x8181, which is written as 81 81. Other ids use 0x5555. Both cases send SetState
            // with option 0xE4.
            return id.IsRepeater
                       ? Custom(id, (Zone) 255, (AGroups) (ushort) (((int) id << 8) | (int) id), Action.SetState, 0xE4)
                       : Custom(id, (Zone) 255, (AGroups) (ushort) 0x5555, Action.SetState, 0xE4);
        }

        public static SensorCall RepeaterDecommissioning(Types.LogId id, bool decomissioned)
        {
            // Zone 0x7F with the id in both alarm group bytes. The option byte is 1 to
            // decommission and 0 to undo it, and the delay is 0x00.
            return Custom(id, (Zone) (byte) 0x7F, (AGroups) (ushort) (((int) id << 8) | (int) id), Action.Decommissioning,
                          (byte) (decomissioned ? 1 : 0), 0x00);
        }

        public static SensorCall OrdinaryDecommissioning(Types.LogId id, bool decomissioned)
        {
            // Same option encoding as RepeaterDecommissioning, but with zone 0xFF and alarm groups
            // 0x5555.
            return Custom(id, (Zone) (byte) 0xFF, (AGroups) (ushort) 0x5555,
                          Action.OrdinaryDecommissioning, (byte) (decomissioned ? 1 : 0), 0x00);
        }

        public static SensorCall CommunicationCheck(Types.LogId id, Zone zone, AGroups agroups, bool acoustic,
                                                    bool testAlarm, byte delay)
        {
            // Passes optic and sound as false. The next overload passes only sound as false.
            return CommunicationCheck(id, zone, agroups, acoustic, false, testAlarm, false, delay);
        }

        public static SensorCall CommunicationCheck(Types.LogId id, Zone zone, AGroups agroups, bool acoustic,
                                                    bool optic, bool testAlarm, byte delay)
        {
            return CommunicationCheck(id, zone, agroups, acoustic, optic, testAlarm, false, delay);
        }

        public static SensorCall CommunicationCheck(Types.LogId id, Zone zone, AGroups agroups, bool acoustic,
                                                    bool optic, bool testAlarm, bool sound, byte delay)
        {
            // Builds the option byte from the flags. With acoustic and testAlarm set, it is 0x10 |
            // 0x20 | 0x40 = 0x70, and delay goes to index 6.
            CommunicationCheckType type = CommunicationCheckType.None;

            if(optic) type |= CommunicationCheckType.Optic;
            // acoustic also sets the Optic bit, so passing optic=false does not clear 0x10 when
            // acoustic is true.
            if(acoustic) type |= CommunicationCheckType.Optic | CommunicationCheckType.Acoustic;
            if(testAlarm) type |= CommunicationCheckType.TestAlarm;
            if(sound) type |= CommunicationCheckType.ShowSounder;

            return Custom(id, zone, agroups, Action.CommunicationCheck, (byte) type, delay);
        }

        public static SensorCall TestConfigurationCheck(Types.LogId id, Zone zone, AGroups agroups, bool action,
                                                        byte delay)
        {
            // true sends BackupAlarm (0x01) and false sends Reset (0x00). The option byte is
            // always 0x00.
            return Custom(id, zone, agroups, action ? Action.BackupAlarm : Action.Reset, 0x00, delay);
        }

        static SensorCall IOMSwitchRelay(Types.LogId target, byte relayAddress, Action action)
        {
            // Accepts relay addresses 1 to 14, plus 255. Both 0 and 15 to 254 throw.
            if(((relayAddress <= 0) || (relayAddress >= 15)) && (relayAddress != 255))
                throw new ArgumentOutOfRangeException("relayAddress");
            if((action != Action.IOMEnableRelay) && (action != Action.IOMDisableRelay))
                throw new ArgumentOutOfRangeException("action");

            // Follows the GetPayload layout, with 0x55 in the zone and both alarm group bytes and
            // relayAddress in the option slot.
            List<byte> buffer = new List<byte>
                                    {
                                        (byte) target,
                                        0x55, 0x55, 0x55,
                                        relayAddress,
                                        (byte) action,
                                        0x00
                                    };
            // The IOMData bytes, built with an IODataCtrl of 3, follow the seven header bytes.
            var data = new Types.IOMData {Ctrl = new IODataCtrl(3)};
            buffer.AddRange(data.SensorCallData);

            return new SensorCall
                       {
                           Payload = buffer.ToArray(),
                           DestinationId = 2
                       };
        }

        public static SensorCall GetBsdCrc(LogId target, LogId from, LogId to)
        {
            // Only targets 0x81 to 0x8A inclusive are accepted.
            if(((int)target < 0x81) || ((int) target > 0x8A))
                throw new ArgumentOutOfRangeException("target");
            // Nine bytes: zone byte 0x7F, alarm groups 0x55 and the target, 0xA0, then 0xEE in the
            // action slot, the id range from..to, and a trailing 0x05.
            List<byte> what = new List<byte>
                                  {
                                      (byte)target,
                                      0x7F,
                                      0x55, (byte)target,
                                      0xA0,
                                      (byte)0xEE,
                                      (byte)from, (byte)to,
                                      0x05
                                  };

            return new SensorCall
            {
                Payload = what.ToArray(),
                DestinationId = 2
            };
        }

        public static SensorCall IOMEnableRelay(Types.LogId target, byte relayAddress)
        {
            return IOMSwitchRelay(target, relayAddress, Action.IOMEnableRelay);
        }

        public static SensorCall IOMDisableRelay(Types.LogId target, byte relayAddress)
        {
            return IOMSwitchRelay(target, relayAddress, Action.IOMDisableRelay);
        }

        public static SensorCall IOMScanRequest(Types.LogId target)
        {
            const byte zero = (byte)85;

            // Seven bytes in GetPayload order: 0x55 in zone and alarm groups, option 0x10, and
            // 0x95, the IOMScanRequest code, in the action slot.
            List<byte> buffer = new List<byte>
                                    {
                                        (byte) target,
                                        (byte) 85, zero, zero,
                                        (byte) 0x10,
                                        (byte) 0x95,
                                        (byte) 0x00
                                    };

            return new SensorCall
                       {
                           Payload = buffer.ToArray(),
                           DestinationId = 2
                       };
        }

        public static SensorCall PermanentReception(Types.LogId id, bool on)
        {
            // The option is 0x01 to switch reception on and 0x00 to switch it off.
            return Custom(id, (Zone) (byte) 0x55, (AGroups) (ushort) 0x5555, Action.PermanentReception,
                          (byte) (on ? 0x01 : 0x00));
        }

        public static SensorCall Restart(Types.LogId id)
        {
            // Sends the PermanentReception action with option 0x20, which is neither of the values
            // PermanentReception uses.
            return Custom(id, (Zone) (byte) 0x55, (AGroups) (ushort) 0x5555,
                          Action.PermanentReception, 0x20);
        }

        public static SensorCall SetStaticFunction(bool on)
        {
            // Uses id 0, zone 255 and alarm groups 0, so index 0 and both alarm group bytes are
            // 0x00. The option is 1 or 0, and the delay is 0x02.
            return Custom((LogId) 0u, new Zone((byte) 255), new AGroups((ushort) 0), Action.StaticFunction,
                          (byte) (on ? 0x01 : 0x00), 0x02);
        }

        #region Repeater and participant functions

        /// <summary>
        /// Nine bytes: id, 0x7F, 0x55, id, 0xA0, action byte 0x24, the component range from..to,
        /// and 0x02.
        /// </summary>
        public static SensorCall QueryRepeaterComponents(Types.LogId id, LogId from, LogId to)
        {
            const byte zero = (byte)0x55;

            return new SensorCall
                       {
                           Payload = new byte[] { (byte)id, 0x7F, zero, (byte)id, 0xA0, 0x24, (byte)from, (byte)to, 0x02 },
                           DestinationId = 2
                       };
        }

        /// <summary>
        /// The four QueryRepeater...Ordinary and ...Repeater variants differ only in index 4 and in
        /// the range at 6..7. Index 4 is 0xA0 for Own and 0xC0 for All. The range is 0x01..0x7F for
        /// Ordinary and 0x81..0x8B for Repeater.
        /// </summary>
        public static SensorCall QueryRepeaterOwnComponentsOrdinary(Types.LogId id)
        {
            return new SensorCall
                       {
                           Payload =
                               new byte[] {(byte) id, 0x7F, (byte) id, (byte) id, 0xA0, 0x24, 0x01, 0x7F, 0x08},
                           DestinationId = 2
                       };
        }

        public static SensorCall QueryRepeaterAllComponentsOrdinary(Types.LogId id)
        {
            return new SensorCall
                       {
                           Payload =
                               new byte[] {(byte) id, 0x7F, (byte) id, (byte) id, 0xC0, 0x24, 0x01, 0x7F, 0x08},
                           DestinationId = 2
                       };
        }

        public static SensorCall QueryRepeaterOwnComponentsRepeater(Types.LogId id)
        {
            return new SensorCall
                       {
                           Payload =
                               new byte[] {(byte) id, 0x7F, (byte) id, (byte) id, 0xA0, 0x24, 0x81, 0x8B, 0x08},
                           DestinationId = 2
                       };
        }

        public static SensorCall QueryRepeaterAllComponentsRepeater(Types.LogId id)
        {
            return new SensorCall
                       {
                           Payload =
                               new byte[] {(byte) id, 0x7F, (byte) id, (byte) id, 0xC0, 0x24, 0x81, 0x8B, 0x08},
                           DestinationId = 2
                       };
        }

        public static SensorCall QueryRepeaterSpecificComponent(Types.LogId parent, Types.LogId component, int fsc,
                                                                bool child)
        {
            // fsc 0 puts parent at index 2 and 0x55 at 3, fsc 1 the reverse, and fsc 2 or more
            // puts parent in both. A negative fsc leaves both at 0x55. child picks 0xA0, otherwise
            // 0xC0. The range end is component plus one, so component 0xFF wraps to 0x00.
            return new SensorCall
                       {
                           Payload = new byte[]
                                         {
                                             (byte) parent,
                                             0x7F,
                                             (byte) ((fsc == 0x00) || (fsc >= 0x02) ? (int) parent : 0x55),
                                             (byte) ((fsc == 0x01) || (fsc >= 0x02) ? (int) parent : 0x55),
                                             child ? (byte) 0xA0 : (byte) 0xC0,
                                             0x24,
                                             (byte) component,
                                             (byte) ((int) component + 1),
                                             8
                                         },
                           DestinationId = 2
                       };
        }

        public static SensorCall SetRepeaterCyclicMeasurement(Types.LogId id, bool enabled)
        {
            // Index 1 is 0x80 and the id fills both alarm group bytes. The enable flag goes to
            // index 4, and 0x2C, PeriodicRSSI, goes to index 5.
            return new SensorCall
                       {
                           Payload = new byte[] { (byte)id, 0x80, (byte)id, (byte)id, (byte)(enabled ? 1 : 0), 0x2C, 0x60 },
                           DestinationId = 2
                       };
        }

        public static SensorCall SetRepeaterCyclicMeasurement(bool enabled)
        {
            // Same layout sent to id byte 0xFF, with 0x8F at index 1 and 0x80 in both alarm group
            // bytes.
            return new SensorCall
            {
                Payload = new byte[] { 0xFF, 0x8F, 0x80, 0x80, (byte)(enabled ? 1 : 0), 0x2C, 0x60 },
                DestinationId = 2
            };
        }

        public static SensorCall QueryRepeaterValuesBC(byte which)
        {
            // which goes to index 4 and the GetParticipantValues code 0x56 to index 5, in front of
            // the 0xFF, 0x8F, 0x55, 0x80 header.
            return new SensorCall
            {
                Payload = new byte[] { 0xFF, 0x8F, 0x55, 0x80, (byte)which, 0x56, 0x00 },
                DestinationId = 2
            };
        }

        public static SensorCall QueryRepeaterEnergyValuesBC()
        {
            // 0x27 equals ParticipantValueQueryWhich.Energy.
            return QueryRepeaterValuesBC(0x27);
        }

        public static SensorCall QueryParticipantValues(Types.LogId a_target, ParticipantValueQueryWhich a_which)
        {
            // Defaults to fsc0 false and fsc1 true, which for a repeater gives index 2 = 0x55 and
            // index 3 = the target.
            return QueryParticipantValues(a_target, a_which, false, true);
        }

        public static SensorCall QueryParticipantValues(Types.LogId a_target, ParticipantValueQueryWhich a_which, bool a_fsc0, bool a_fsc1)
        {
            const byte zero = (byte)0x55;
            const byte data = 0x56;

            // For a broadcast id, indexes 1 to 3 are 0xFF and the fsc flags are ignored.
            if(a_target.IsBroadcast)
                return new SensorCall
                {
                    Payload = new byte[] { (byte)a_target, 0xFF, 0xFF, 0xFF, (byte)a_which, data, 0x00 },
                    DestinationId = 2
                };

            // Repeaters get 0x80 at index 1 and the target at index 2 or 3 when the matching fsc
            // flag is set. Other ids get 0x55 in all three, whatever the flags.
            return new SensorCall
            {
                Payload = new byte[]
                    {
                        (byte)a_target,
                        a_target.IsRepeater ? (byte) 0x80 : zero,
                        a_target.IsRepeater ? (a_fsc0 ? (byte) a_target : zero) : zero,
                        a_target.IsRepeater ? (a_fsc1 ? (byte) a_target : zero) : zero,
                        (byte) a_which,
                        data,
                        0x00
                    }, 
                    DestinationId = 2
            };
        }

        public static SensorCall SetHeartbeatSensitivity(Types.LogId id, byte sensitivity, bool fsc0 = true, bool fsc1 = true)
        {
            // Checks the sensitivity range 1 to 7 before the repeater check, so a bad value with a
            // non-repeater id reports the sensitivity.
            if((sensitivity < 1) || (sensitivity > 7))
                throw new ArgumentException("Argument 'sensitivity' must be in [1, 7].");

            if(!id.IsRepeater)
                throw new ArgumentException("Argument 'id' must be a repeater's logical ID.");

            // Index 1 is 0xFF. The fsc flags pick the id or 0x55 for indexes 2 and 3, as in
            // SetRepeaterTransmissionPower.
            return new SensorCall
            {
                Payload = new byte[]
                {
                    (byte)id,
                    (byte)0xFF,
                    fsc0 ? (byte)id : (byte) 0x55,
                    fsc1 ?(byte)id : (byte) 0x55,
                    sensitivity,
                    (byte) Action.SetHeartbearSensitivity,
                    0x00
                },
                DestinationId = 2
            };
        }

        public static SensorCall SetRepeaterTransmissionPower(Types.LogId id, bool fsc0, bool fsc1, byte power)
        {
            // Index 1 is 0x7F. power is sent unchecked, with action code 0x27 at index 5.
            return new SensorCall
            {
                Payload = new byte[] 
                {
                    (byte)id,
                    0x7F,
                    fsc0 ? (byte)id : (byte) 0x55,
                    fsc1 ? (byte)id : (byte) 0x55,
                    power,
                    (byte)Action.RepeaterTransmissionPowerCustom,
                    0x00
                },
                DestinationId = 2
            };
        }

        #endregion

        /// <summary>
        /// All three Custom overloads wrap GetPayload and set DestinationId to 2. Omitted type and
        /// delay become 0x00.
        /// </summary>
        static SensorCall Custom(Types.LogId id, Zone zone, Device.Types.AGroups agroups, Action action)
        {
            return new SensorCall
                       {
                           Payload = GetPayload(id, zone, agroups, action),
                           DestinationId = 2
                       };
        }

        static SensorCall Custom(Types.LogId id, Zone zone, Device.Types.AGroups agroups, Action action, byte type)
        {
            return new SensorCall
                       {
                           Payload = GetPayload(id, zone, agroups, action, type),
                           DestinationId = 2
                       };
        }

        static SensorCall Custom(Types.LogId id, Zone zone, Device.Types.AGroups agroups, Action action, byte type,
                                 byte delay)
        {
            return new SensorCall
                       {
                           Payload = GetPayload(id, zone, agroups, action, type, delay),
                           DestinationId = 2
                       };
        }

        static byte[] GetPayload(Types.LogId id, Zone zone, Device.Types.AGroups agroups, Action action)
        {
            return GetPayload(id, zone, agroups, action, 0x00);
        }

        static byte[] GetPayload(Types.LogId id, Zone zone, Device.Types.AGroups agroups, Action action, byte type)
        {
            return GetPayload(id, zone, agroups, action, type, 0x00);
        }

        /// <summary>
        /// Builds the seven-byte layout. With id 0x12, zone 0x55, alarm groups 0x1234, type 0x01,
        /// action 0x63 and delay 0x05, the result is 12 55 34 12 01 63 05.
        /// </summary>
        static byte[] GetPayload(Types.LogId id, Zone zone, Device.Types.AGroups agroups, Action action, byte type, byte delay)
        {
            List<byte> buffer = new List<byte>();

            buffer.Add((byte)id);
            buffer.Add((byte)zone);
            // The alarm groups are written low byte first, which is why 0x1234 appears as 34 12.
            buffer.AddRange(EndianBitConverter.Little.GetBytes((UInt16)agroups));
            buffer.Add(type);
            buffer.Add((byte)action);
            buffer.Add(delay);

            return buffer.ToArray();
        }
    }
}
