/*
 * Builds and decodes the payloads of direct radio (HF) commands and transceiver parameter writes.
 * Static helpers produce byte blocks: an 8-byte command header, a 4-byte component-loop header and
 * a 6-byte loop sub-command. Most builder methods concatenate the blocks they need into Payload
 * and record the command type and sub-type in two fields. Name reads those fields, and Decode
 * refreshes them from Payload bytes 0 and 1 through the Type and SubType getters before
 * interpreting the frame.
 */
using System.Collections.Generic;
using System.Linq;
using MiscUtil.Conversion;
using QuaraTro.Connection;
using QuaraTro.Properties;
using QuaraTro.Utilities;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x3C)]
    public sealed class DirectCommand : Frame
    {
        #region enums

        /// <summary>
        /// Sub-command byte, written at index 1 of the command header or as the first byte of a
        /// loop sub-command. Name and Decode switch on it.
        /// </summary>
        public enum CommandSubType : byte
        {
            SwitchMode = 0x10,
            ZyklusDefs = 0x11,
            LzDefs = 0x12,
            HfDefs = 0x13,
            SyncWords = 0x14,
            ClearAllParticipantData = 0x15,
            /// <summary>
            /// SabuGetDatum
            /// </summary>
            Datum = 0x16,
            /// <summary>
            /// SabuGetClock
            /// </summary>
            Clock = 0x17,
            /// <summary>
            /// SabuSndComp - Send Component Data FSC
            /// </summary>
            SetComponentData = 0x1B,
            NoiseValue = 0x1C,
            ComponentLoop = 0x1E,
            RefreshData = 0x1F,
            SignalStrength = 0x20,
            RegisterComponent = 0x22,
            GetComponentValues = 0x23,
            ZyklusCounter = 0x28,
            ParticipantCounter = 0x29,
            RepeaterCounter = 0x2A,
            SopCounterValues = 0x2B,
            HbActivation = 0x2C,
        }

        /// <summary>
        /// HF Command
        /// </summary>
        public enum HfCommandWakeupOptions : byte
        {
            /// <summary>
            /// Flag bits written to header index 5. In a loop sub-command they are ORed with the
            /// retry count into one byte, so retry counts up to 15 stay clear of the lowest flag,
            /// 0x10.
            /// </summary>
            FSC0 = 0x80,
            FSC1 = 0x40,
            Forward = 0x20,
            OtherChannel = 0x10,
            /// <summary>
            /// Has the same value, 0x20, as Forward, so a payload cannot tell the two apart.
            /// HfWakeUp combines it with FSC1, giving 0x60.
            /// </summary>
            AssumeDecommissioned = 0x20,
            None = 0
        }

        public enum HfCommandComponentLoopOptions : byte
        {
            /// <summary>
            /// Top three bits of the loop options byte; the command count is packed into bits 2 to
            /// 4 beside them.
            /// </summary>
            FilterRegistered = 0x80,
            FilterMine = 0x40,
            SingleCommand = 0x20,
            None = 0
        }

        public enum CommandType : byte
        {
            /// <summary>
            /// First payload byte. Decode interprets only HfCommand frames.
            /// </summary>
            HfCommand = 0x35,
            ParameterWrite = 0x8C
        }
        #endregion

        
        /// <summary>
        /// Cached type and sub-type used by Name and Decode. Builder methods set them, and reading
        /// Type or SubType overwrites them from Payload.
        /// </summary>
        private byte CmdType;
        private byte CmdSubType;


        /// <summary>
        /// The instance overloads fill in defaults step by step: target 0, retries 3, no wakeup
        /// flags, channel 0 and action 0. The chain ends in the static seven-argument builder.
        /// </summary>
        public IEnumerable<byte> HfCommand(CommandSubType cmd, LogId master)
        {
            return HfCommand(cmd, master, 0);
        }

        public IEnumerable<byte> HfCommand(CommandSubType cmd, LogId master, LogId target)
        {
            return HfCommand(cmd, master, target, 3);
        }

        public IEnumerable<byte> HfCommand(CommandSubType cmd, LogId master, LogId target, byte retries)
        {
            return HfCommand(cmd, master, target, HfCommandWakeupOptions.None, 0, retries);
        }

        public IEnumerable<byte> HfCommand(CommandSubType cmd, LogId master, LogId target, HfCommandWakeupOptions wakeup, byte channel, byte retries)
        {
            return HfCommand(cmd, master, target, 0, wakeup, channel, retries);
        }

        public static IEnumerable<byte> HfCommand(CommandSubType cmd, LogId master, LogId target, byte action, HfCommandWakeupOptions wakeup, byte channel)
        {
            return HfCommand(cmd, master, target, action, wakeup, channel, 3);
        }

        /// <summary>
        /// Produces the 8-byte header [0x35, cmd, master, target, action, wakeup, channel,
        /// retries]. Master, Id and Mode read indices 2 to 4 of this layout, and Decode reads the
        /// channel from index 6.
        /// </summary>
        public static IEnumerable<byte> HfCommand(CommandSubType cmd, LogId master, LogId target, byte action, HfCommandWakeupOptions wakeup, byte channel, byte retries)
        {
            return new List<byte>
            {
                (byte)CommandType.HfCommand, (byte)cmd, (byte)master, (byte)target, action, (byte)wakeup, channel, retries
            };
        }

        public static IEnumerable<byte> HfCommandComponentLoop(LogId target, HfCommandComponentLoopOptions options)
        {
            return HfCommandComponentLoop(target, target, options);
        }

        public static IEnumerable<byte> HfCommandComponentLoop(LogId first, LogId last, HfCommandComponentLoopOptions options)
        {
            return HfCommandComponentLoop(first, last, options, 0);
        }

        /// <summary>
        /// Builds the 4-byte loop header [0, first, last, options]. cmdCount is masked to 3 bits
        /// and shifted into bits 2 to 4. For example, FilterRegistered (0x80) with count 1 gives
        /// 0x84, and a count of 9 wraps to 1.
        /// </summary>
        public static IEnumerable<byte> HfCommandComponentLoop(LogId first, LogId last, HfCommandComponentLoopOptions options, byte cmdCount)
        {
            return new List<byte>
            {
                0, (byte)first, (byte)last, (byte)((byte)options | ((cmdCount & 0x07) << 2))
            };
        }

        /// <summary>
        /// These overloads default the target to 0, retries to 3 and wakeup to None, which makes
        /// the fourth byte 0x03.
        /// </summary>
        public static IEnumerable<byte> HfCommandComponentLoopSubCommand(CommandSubType cmd)
        {
            return HfCommandComponentLoopSubCommand(cmd, 0);
        }

        public static IEnumerable<byte> HfCommandComponentLoopSubCommand(CommandSubType cmd, LogId target)
        {
            return HfCommandComponentLoopSubCommand(cmd, target, 3);
        }

        public static IEnumerable<byte> HfCommandComponentLoopSubCommand(CommandSubType cmd, LogId target, byte retries)
        {
            return HfCommandComponentLoopSubCommand(cmd, target, HfCommandWakeupOptions.None, retries);
        }

        public static IEnumerable<byte> HfCommandComponentLoopSubCommand(CommandSubType cmd, LogId target, HfCommandWakeupOptions wakeup, byte retries)
        {
            return HfCommandComponentLoopSubCommand(cmd, target, 0, wakeup, 0, retries);
        }

        /// <summary>
        /// Builds the 6-byte sub-command [cmd, target, action, wakeup | retries, channel, 0].
        /// Unlike the header, wakeup and retries share one byte here, so a retry count of 0x10 or
        /// more sets flag bits.
        /// </summary>
        public static IEnumerable<byte> HfCommandComponentLoopSubCommand(CommandSubType cmd, LogId target, byte action, HfCommandWakeupOptions wakeup, byte channel, byte retries)
        {
            return new List<byte>
            {
                (byte)cmd, (byte)target, action, (byte) ((byte)wakeup | retries), channel, 0
            };
        }


        public DirectCommand()
        {
        }

        /// <summary>
        /// Assembles 18 bytes. The header has master 0 and target ubMaster, the loop header runs
        /// from..to with options 0x84, and a SwitchMode sub-command follows with target 0. Because
        /// CmdSubType is ComponentLoop, Name reports a component loop.
        /// </summary>
        public void HfSwitchModeRange(byte ubMaster, byte from, byte to)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, ubMaster));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.FilterRegistered, 1));
            buffer.AddRange(HfCommandComponentLoopSubCommand(CommandSubType.SwitchMode));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// A single 8-byte header with Mode in the action slot, so the Mode property reads it back
        /// from index 4. Retries default to 3.
        /// </summary>
        public void HfSwitchMode(byte ubMaster, byte ubId, byte Mode)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = 0x10;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.SwitchMode, ubMaster, ubId, Mode, HfCommandWakeupOptions.None, 0));
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// The shorter overloads default the target id to 0xFF and leave the decommissioned flag
        /// off.
        /// </summary>
        public void HfWakeUp(byte ubMaster, byte Mode)
        {
            HfWakeUp(ubMaster, Mode, false);
        }

        public void HfWakeUp(byte ubMaster, byte Mode, bool assumeDecommissioned)
        {
            HfWakeUp(ubMaster, 0xFF, Mode, assumeDecommissioned);
        }

        /// <summary>
        /// Sends SwitchMode with the FSC1 wakeup flag (0x40), or 0x60 when assumeDecommissioned is
        /// set, on channel 0 with a retry count of 1.
        /// </summary>
        public void HfWakeUp(byte ubMaster, byte ubId, byte Mode, bool assumeDecommissioned)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = 0x10;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.SwitchMode, ubMaster, ubId, Mode, assumeDecommissioned ? (HfCommandWakeupOptions.FSC1 | HfCommandWakeupOptions.AssumeDecommissioned) : HfCommandWakeupOptions.FSC1, 0, 1));
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// WakeupTyp is cast directly to the wakeup flags byte, so any value, including undefined
        /// bit combinations, is written as given. Retries default to 3.
        /// </summary>
        public void HfSwitchMode(byte ubMaster, byte ubId, byte Mode, byte WakeupTyp)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.SwitchMode;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.SwitchMode, ubMaster, ubId, Mode, (HfCommandWakeupOptions)WakeupTyp, 0));
            Payload = buffer.ToArray();
        }

        public void HfSwitchMode(byte ubMaster, byte ubId, byte Mode, byte WakeupTyp, byte tries)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.SwitchMode;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.SwitchMode, ubMaster, ubId, Mode, (HfCommandWakeupOptions)WakeupTyp, 0, tries));
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Accessors for the 8-byte header layout: master at index 2, target id at 3, action or
        /// mode at 4.
        /// </summary>
        public byte Master { get { return Payload[2]; } }
        public byte Id { get { return Payload[3]; } }
        public byte Mode { get { return Payload[4]; } }

        /// <summary>
        /// Reads the last payload byte, whatever the frame length.
        /// </summary>
        public bool Status { get { return Payload[Payload.Length - 1] != 0; } }
        /// <summary>
        /// Reading Type or SubType also stores the byte in the cached field, which changes what
        /// Name returns afterwards.
        /// </summary>
        public byte Type
        {
            get
            {
                CmdType = Payload[0];
                return CmdType;
            }
        }
        public byte SubType
        {
            get
            {
                CmdSubType = Payload[1];
                return CmdSubType;
            }
        }

        public override string Name
        {
            get
            {

                // Keyed on the cached sub-type field rather than on Payload. Sub-types not listed
                // here, such as RegisterComponent and GetComponentValues, yield an empty string.
                switch (CmdSubType)
                {
                    case (byte)CommandSubType.SwitchMode:
                        return Strings.CommandDCSwitchMode;
                    case (byte)CommandSubType.SetComponentData: // 27
                        return Strings.CommandNameSetComponentData;
                    case (byte)CommandSubType.SignalStrength:
                        return Strings.CommandNameSignalStrengthMeassure;
                    case (byte)CommandSubType.NoiseValue:
                        return Strings.CommandNameNoiseLevel;
                    case (byte)CommandSubType.ComponentLoop:
                        return Strings.CommandNameComponentLoop;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// The first condition always reads Type, which refreshes CmdType from Payload[0]. SubType
        /// is read only when the type is 0x35, so for every HfCommand frame CmdSubType matches
        /// Payload[1] by the time the switch below runs.
        /// </summary>
        public override string Decode(Device.Base device)
        {
            byte[] tmp = Payload;
            // A 32-byte component-data frame (type 0, or 0x35 with sub-type 0x1B) keeps the 24
            // bytes after the 8-byte header, indices 8 to 31, as the component record.
            if (((Type == 0) || ((Type == (byte)CommandType.HfCommand) && (SubType == (byte)CommandSubType.SetComponentData))) && (Payload.Length == 32))
            {
                CmdType = tmp[0];
                CmdSubType = tmp[1];
                tmp = new ArrayView<byte>(tmp, 8, Payload.Length - 8).ToNewArray();
            }
            else if (((Type == 0) || ((Type == (byte)CommandType.HfCommand) && (SubType == (byte)CommandSubType.SetComponentData))) && (Payload.Length == 33))
            {
                // For a 33-byte frame the view starts at index 7 with length 33 - 9 = 24, covering
                // indices 7 to 30.
                CmdType = tmp[0];
                CmdSubType = tmp[1];
                // Cut byte 7 from frame to decode as FSC Type
                tmp = new ArrayView<byte>(tmp, 7, Payload.Length - 9).ToNewArray();
            }

            
            // Only type 0x35 is interpreted; every other type returns a fixed marker text.
            switch (CmdType)
            {
                case (byte) CommandType.HfCommand:
                    switch (CmdSubType)
                    {
                        // Reads target and mode through Id and Mode from the untrimmed Payload,
                        // not from tmp.
                        case (byte) CommandSubType.SwitchMode:
                            return string.Format(Strings.FrameHfSwitchMode, Name, FormatId((LogId) Id),
                                                 TransceiverMode.GetModeName((TransceiverMode.Mode) Mode));
                        case (byte) CommandSubType.SetComponentData:
                            return string.Format(Strings.FrameSetComponentDataFormat, Name, (ComponentData) tmp);
                        // Signal strength and noise frames use the header layout: master at index
                        // 2, target at 3 and channel at 6.
                        case (byte) CommandSubType.SignalStrength: // 32
                            return string.Format(Strings.FrameHfSignalStrength, Name, FormatId((LogId) tmp[2]),
                                                 FormatId((LogId) tmp[3]), tmp[6]);
                        case (byte) CommandSubType.NoiseValue: // 28
                            return string.Format(Strings.FrameHfNoiseValue, Name, FormatId((LogId) tmp[2]), tmp[6]);
                        // In an 18-byte loop frame, tmp[3] is the header target, meaning the
                        // master running the loop. tmp[9] and tmp[10] are the first and last ids
                        // from the loop header, which starts at index 8.
                        case (byte) CommandSubType.ComponentLoop: // 30
                            return string.Format(Strings.FrameHfComponentLoop, Name, FormatId((LogId) tmp[3]), FormatId((LogId) tmp[9]), FormatId((LogId) tmp[10]));
                        case (byte) CommandSubType.RegisterComponent: // 0x22
                            return "RegisterComponent";
                        default:
                            return "dumdelidum";
                    }
                default:
                    return "dumdidum";
            }
        }

        /// <summary>
        /// Payload is [0x35, 0x1B] followed by the component record bytes, with no header ids, so
        /// it is two bytes longer than the record.
        /// </summary>
        public void SetComponentDataFSC(ComponentData compData)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.SetComponentData; // 27;
            byte[] compBytes = (byte[])compData;
            
            Payload = new byte[compBytes.Length + 2];
            Payload[0] = CmdType;
            Payload[1] = CmdSubType;

            for(int i=0; i< compBytes.Length; i++)
            {
                Payload[i + 2] = compBytes[i];
            }
        }

        /// <summary>
        /// Lays out an 8-byte header and then the record. Index 2 is Path[Level - 1], or 0 at level
        /// 0. Index 3 is thisId, indices 4 to 6 are zero, and index 7 is 3 retries. A 24-byte
        /// record gives the 32-byte form that Decode recognises.
        /// </summary>
        public void SetComponentDataHF(LogId thisId, ComponentData compData)
        {
            CmdType = (byte)CommandType.HfCommand; // 0x35
            CmdSubType = (byte)CommandSubType.SetComponentData; // 27;
            byte[] compBytes = (byte[])compData;

            Payload = new byte[compBytes.Length + 8];
            Payload[0] = CmdType;
            Payload[1] = CmdSubType;
            if (compData.Level != 0)
            {
                Payload[2] = (byte)compData.Path[compData.Level - 1];
            }
            else
            {
                Payload[2] = 0;
            }
            Payload[3] = (byte)thisId;
            Payload[4] = 0;
            Payload[5] = 0;
            Payload[6] = 0;
            
            Payload[7] = (byte)3;

            for (int i = 0; i < compBytes.Length; i++)
            {
                Payload[i + 8] = compBytes[i];
            }

        }

        /// <summary>
        /// Copies 26 bytes starting at Payload index 7, so it needs at least 33 payload bytes and
        /// throws IndexOutOfRangeException on shorter frames. The byte array converts implicitly to
        /// ComponentData.
        /// </summary>
        public ComponentData FieldComponentData
        {
            get
            {
                byte[] componentDataContent = new byte[26];
                for (int i = 0; i < 26; i++)
                {
                    componentDataContent[i] = Payload[i + 7];
                }
        
                return componentDataContent;
            }
        }




        /// <summary>
        /// The loop is sent from the component's parent, runs over the single id comp.Id with
        /// options 0x84, and executes ClearAllParticipantData aimed at comp.Id.
        /// </summary>
        public void ClearAllParticipantDataHF(Component comp)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, comp.Parent.Id));
            buffer.AddRange(HfCommandComponentLoop(comp.Id, comp.Id, HfCommandComponentLoopOptions.FilterRegistered, 1));
            buffer.AddRange(HfCommandComponentLoopSubCommand(CommandSubType.ClearAllParticipantData, comp.Id));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// A single header from the parent to the target with RegisterComponent, action 0 and 3
        /// retries.
        /// </summary>
        public void BookAllComponentDataHF(Component target)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.RegisterComponent; // 34;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.RegisterComponent, target.Parent.Id, target.Id));
            
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Options SingleCommand | FilterRegistered give 0xA0 with count 0. The SetComponentData
        /// sub-command is addressed to target.Id.
        /// </summary>
        public void SendAllComponentDataHF(Component target, LogId from, LogId to)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, target.Parent.Id));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.SingleCommand | HfCommandComponentLoopOptions.FilterRegistered));
            buffer.AddRange(HfCommandComponentLoopSubCommand(CommandSubType.SetComponentData, target.Id));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Builds the same RegisterComponent header from the two ids, but leaves CmdType and
        /// CmdSubType unchanged.
        /// </summary>
        public void SendAllComponentBitsHF(IParent master, IParent target)
        {

            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.RegisterComponent, master.Id, target.Id));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// All three filter flags combine to 0xE0 with count 0, and the sub-command target is 0.
        /// </summary>
        public void SendAllComponentDataToComponentHF(Component master, LogId from, LogId to)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, master.Id));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.SingleCommand | HfCommandComponentLoopOptions.FilterRegistered | HfCommandComponentLoopOptions.FilterMine));
            buffer.AddRange(HfCommandComponentLoopSubCommand(CommandSubType.SetComponentData));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Options 0xC0 plus count 1 give 0xC4. The HbActivation sub-command targets the master
        /// itself.
        /// </summary>
        public void SendAllComponentHBActivation(Component master, LogId from, LogId to)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, master.Id));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.FilterRegistered | HfCommandComponentLoopOptions.FilterMine, 1));
            buffer.AddRange(HfCommandComponentLoopSubCommand(CommandSubType.HbActivation, master.Id));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Same layout as the range version, but looped from the given parent over one target id.
        /// </summary>
        public void SendSingleComponentLZActivation(LogId parent, LogId target)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, parent));
            buffer.AddRange(HfCommandComponentLoop(target, target, HfCommandComponentLoopOptions.FilterRegistered | HfCommandComponentLoopOptions.FilterMine, 1));
            buffer.AddRange(HfCommandComponentLoopSubCommand(CommandSubType.HbActivation, parent));

            Payload = buffer.ToArray();
        }

        /// <summary>
        /// The header carries the channel at index 6 and the measurement count in the retries slot
        /// at index 7.
        /// </summary>
        public void MeasureSignalStrengthHF(IParent parent, Component target, byte channel, byte count)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.SignalStrength;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.SignalStrength, parent.Id, target.Id, HfCommandWakeupOptions.None, channel, count));
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// The last six bytes are written by hand: channel and count take the target and action
        /// positions of a normal sub-command, followed by three zeros. The options byte is 0xA0.
        /// </summary>
        public void MeasureSignalStrengthHFRange(Component target, LogId from, LogId to, byte channel, byte count)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop; // 30
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, target.Id));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.FilterRegistered | HfCommandComponentLoopOptions.SingleCommand));
            buffer.AddRange(new byte[] {(byte)CommandSubType.SignalStrength, channel, count, 0, 0 ,0});
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Options are 0x60. In the sub-command block, values sits in the channel slot at offset 4
        /// and delay in the final byte.
        /// </summary>
        public void GetComponentValuesRange(IParent master, LogId from, LogId to, byte values, byte delay)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop; // 30
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, master.Id));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.FilterMine | HfCommandComponentLoopOptions.SingleCommand));
            buffer.AddRange(new byte[] { (byte)CommandSubType.GetComponentValues /* 35 */, 0, 0, 0, values, delay });
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// The parent is both master and target, and duration goes in the retries slot.
        /// </summary>
        public void MeasureNoiseHF(IParent parent, byte channel, byte duration)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.NoiseValue; // 0x1C
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.NoiseValue, parent.Id, parent.Id, HfCommandWakeupOptions.None, channel, duration));
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Any byte value is accepted as the sub-command. It runs with target 0 and 3 retries over
        /// the range, with options 0xC4.
        /// </summary>
        public void HfSendTransceiverParameters(byte ubMaster, byte from, byte to, byte hfCommand)
        {
            CmdType = (byte)CommandType.HfCommand;
            CmdSubType = (byte)CommandSubType.ComponentLoop;
            List<byte> buffer = new List<byte>();
            buffer.AddRange(HfCommand(CommandSubType.ComponentLoop, 0, ubMaster));
            buffer.AddRange(HfCommandComponentLoop(from, to, HfCommandComponentLoopOptions.FilterRegistered | HfCommandComponentLoopOptions.FilterMine, 1));
            buffer.AddRange(HfCommandComponentLoopSubCommand((CommandSubType)hfCommand, 0, 3));
            Payload = buffer.ToArray();
        }

        /// <summary>
        /// Payload is [0x8C, parameterID, low byte, high byte], so only the low 16 bits are sent.
        /// For example, 0x1234 gives 0x34, 0x12, and 70000 (0x11170) gives 0x70, 0x11. CmdSubType 0
        /// makes Name return an empty string.
        /// </summary>
        public void TransceiverParameterWrite(byte parameterID, int parameterValue)
        {
            CmdType = (byte)CommandType.ParameterWrite;
            CmdSubType = 0;
            List<byte> buffer = new List<byte>();
            buffer.Add(CmdType);
            buffer.Add(parameterID);
            // Little Endian
            buffer.Add((byte)(parameterValue & 0xFF));
            buffer.Add((byte)((parameterValue >> 8) & 0xFF));
            
            Payload = buffer.ToArray();
        }

    }
}
