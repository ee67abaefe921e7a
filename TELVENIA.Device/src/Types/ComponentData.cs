/*
 * Describes one component as a fixed binary record and converts between that record, a Component
 * from the project and a byte array. Building it from a Component walks the parent chain to fill
 * the path, picks the slot offset and the parent/level byte, and fills in defaults for missing
 * alarm groups and zone. The byte-array conversions then read and write the same field order. The
 * setters on Path, ProtocolVersion and TransceiverCount keep the sizes the record gives those
 * fields, and the static helpers turn feature bytes and paths into display text.
 */
using MiscUtil.Conversion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class ComponentData
    {
        /// <summary>
        /// The component feature byte. Unknown (no bit) and RadioAvailableOutputActive (above the
        /// byte, kept in the project only) are the names the feature-bit parameters use.
        /// </summary>
        [Flags]
        public enum FeatureBits : ushort
        {
            None = 0x00,
            Unknown = 0x00,
            AlarmBackupBuzzer = 0x01,
            AlarmBackupLed = 0x02,
            AlarmBlink = 0x04,
            HbToFSC1 = 0x08,
            LocalAlarmBuzzer = 0x10,
            HfPowerSave = 0x20,
            HfPower10dBm = 0x40,
            HfFilter = 0x80,
            /// <summary>
            /// 0x06 combines AlarmBackupLed and AlarmBlink.
            /// </summary>
            MaskBackupAlarmLEDBlink = 0x06,
            RadioAvailableOutputActive = 0x100
        }

        /// <summary>
        /// The central's feature byte. Unknown (no bit), PsuIsNormallyClosed and
        /// RadioAvailableOutputActive (above the byte, kept in the project only) are the names the
        /// feature-bit parameters use.
        /// </summary>
        [Flags]
        public enum FeatureBitsFSC : ushort
        {
            None = 0x00,
            Unknown = 0x00,
            HbCheckReadyMode = 0x01,
            MaintenanceOverFSC1 = 0x02,
            BS_Standard = 0x04,
            HbToFSC1 = 0x08,
            Shutdown = 0x10,
            HfPowerSave = 0x20,
            HfPower10dBm = 0x40,
            HfFilter = 0x80,
            PsuIsNormallyClosed = 0x100,
            RadioAvailableOutputActive = 0x200
        }

        /// <summary>
        /// None and Unknown both equal zero and return the none text. Otherwise each set bit of the
        /// low byte adds its name in ascending bit order, joined by ", ", so 0x11 gives the
        /// AlarmBackupBuzzer and LocalAlarmBuzzer names. Bits above the byte are not named, so
        /// RadioAvailableOutputActive alone yields an empty string.
        /// </summary>
        public static string GetFeatureBitNames(FeatureBits bits)
        {
            if (bits == FeatureBits.None)
            {
                return Strings.FeatureBitsNone;
            }

            var bitNames = new List<string>();
            if ((bits & FeatureBits.AlarmBackupBuzzer) > 0)
            {
                bitNames.Add(Strings.FeatureBitsAlarmBackupBuzzer);
            }
            if ((bits & FeatureBits.AlarmBackupLed) > 0)
            {
                bitNames.Add(Strings.FeatureBitsAlarmBackupLed);
            }
            if ((bits & FeatureBits.AlarmBlink) > 0)
            {
                bitNames.Add(Strings.FeatureBitsAlarmBlink);
            }
            if ((bits & FeatureBits.HbToFSC1) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHbToFSC1);
            }
            if ((bits & FeatureBits.LocalAlarmBuzzer) > 0)
            {
                bitNames.Add(Strings.FeatureBitsLocalAlarmBuzzer);
            }
            if ((bits & FeatureBits.HfPowerSave) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHfPowerSave);
            }
            if ((bits & FeatureBits.HfPower10dBm) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHfPower10dBm);
            }
            if ((bits & FeatureBits.HfFilter) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHfFilter);
            }
            return string.Join(", ", bitNames.ToArray());
        }

        /// <summary>
        /// Works the same way as GetFeatureBitNames, for the central's byte. PsuIsNormallyClosed
        /// and RadioAvailableOutputActive get no name, so a value holding only those returns an
        /// empty string.
        /// </summary>
        public static string GetFeatureBitFSCNames(FeatureBitsFSC bits)
        {
            if (bits == FeatureBitsFSC.None)
            {
                return Strings.FeatureBitsNone;
            }

            var bitNames = new List<string>();
            if ((bits & FeatureBitsFSC.HbCheckReadyMode) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHbCheckReadyMode);
            }
            if ((bits & FeatureBitsFSC.MaintenanceOverFSC1) > 0)
            {
                bitNames.Add(Strings.FeatureBitsMaintenanceOverFSC1);
            }
            if ((bits & FeatureBitsFSC.BS_Standard) > 0)
            {
                bitNames.Add(Strings.FeatureBitsBS_Standard);
            }
            if ((bits & FeatureBitsFSC.HbToFSC1) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHbToFSC1);
            }
            if ((bits & FeatureBitsFSC.Shutdown) > 0)
            {
                bitNames.Add(Strings.FeatureBitsShutdown);
            }
            if ((bits & FeatureBitsFSC.HfPowerSave) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHfPowerSave);
            }
            if ((bits & FeatureBitsFSC.HfPower10dBm) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHfPower10dBm);
            }
            if ((bits & FeatureBitsFSC.HfFilter) > 0)
            {
                bitNames.Add(Strings.FeatureBitsHfFilter);
            }
            return string.Join(", ", bitNames.ToArray());
        }

        public ComponentConfig Config { get; set; }

        public AGroups AlarmGroups { get; set; }
        public AGroups AlarmGroupsCentral { get; set; }

        public LogId Id { get; set; }
        public PrioInfo Priority { get; set; }
        /// <summary>
        /// The reader takes every field before AlarmGroupsCentral from bytes 0 to 23, which is 24
        /// bytes.
        /// </summary>
        public static readonly int TypeLength = 24;
        public TypeCode TypeCode { get; set; }
        public PhysId PhysicalId { get; set; }
        public Zone Zone { get; set; }
        public uint Level { get; set; }
        public uint SlotOffset { get; set; }

        private LogId[] _path;
        public LogId[] Path
        {
            get
            {
                return _path;
            }
            set
            {
                // The record has exactly five path bytes. A longer path throws, and a shorter one
                // is padded with zero ids, so [4, 9] is stored as [4, 9, 0, 0, 0].
                if (value.Length > 5)
                {
                    throw new ArgumentException("Path must not be longer than 5", "Path");
                }
                var r = new List<LogId>(value);
                while (r.Count < 5)
                {
                    r.Add(0);
                }
                _path = r.ToArray();
            }
        }

        private UInt32 _protocolVersion;
        public UInt32 ProtocolVersion
        {
            get
            {
                return _protocolVersion;
            }
            set
            {
                // Shares one byte with TransceiverCount, four bits each, so only 0 to 15 pass; 16
                // sets a bit outside 0x0F and throws.
                if ((value & ~0x0Fu) > 0)
                {
                    throw new ArgumentException("Protocol version is only 4 bits", "ProtocolVersion");
                }
                _protocolVersion = value;
            }
        }

        private UInt32 _transceiverCount;
        public UInt32 TransceiverCount
        {
            get
            {
                return _transceiverCount;
            }
            set
            {
                // Holds the low nibble of the same byte, with the same 0 to 15 range.
                if ((value & ~0x0Fu) > 0)
                {
                    throw new ArgumentException("Transceiver count is only 4 bits", "TransceiverCount");
                }
                _transceiverCount = value;
            }
        }

        public byte Features { get; set; }

        public static ComponentData FromIParent(IParent parent)
        {
            // The cast through object throws InvalidCastException unless the parent is actually a
            // Component.
            Component component = (Component)(object)parent;
            return component; // Component to ComponentData calls the implicit conversion from Component to ComponentData
        }

        public static implicit operator ComponentData(Component comp)
        {
            // Path
            LogId[] path;
            var p = new List<LogId>();

            if (comp.Parent != null)
            {
                // A component that is itself a parent also puts its own id in the path, ahead of
                // its ancestors.
                if (typeof(IParent).IsAssignableFrom(comp.GetType()))
                {
                    p.Add((LogId)comp.Id);
                }

                // Climbs until there is no parent or a parent has id 0; that parent ends the chain
                // and is not added.
                for (IParent parent = comp.Parent; parent != null && parent.Id != 0x0; parent = parent.Parent)
                {
                    p.Add((LogId)parent.Id);
                }
                // The ids are collected from the component upward, so reversing puts the outermost
                // parent first. A parent-type component 9 under 4 under an id-0 root gives [9, 4],
                // then [4, 9].
                p.Reverse();
                path = p.ToArray();
            }
            else {
                // Without a parent the path is empty, and the Path setter fills all five slots
                // with zero.
                path = new LogId[] { };
            }

            var config = new ComponentConfig();
            if (comp.Config != null)
            {
                config.Config = comp.Config.Config;
            }
            UInt32 slotOffset;
            bool compIsParentType = typeof(IParent).IsAssignableFrom(comp.GetType());
            if (comp.Parent != null)
            {
                // For a parent-type component, the slot offset is its own ParentId and the shared
                // byte holds its level. For any other component, both come from the parent's
                // ParentId.
                if (compIsParentType)
                {
                    IParent parent = (IParent)(object)comp;
                    slotOffset = parent.ParentId;
                    config.ParentIdOrLevel = (byte)comp.Level;
                }
                else
                {
                    slotOffset = comp.Parent.ParentId;
                    config.ParentIdOrLevel = comp.Parent.ParentId;
                }
            }
            else
            {
                // With no parent, the slot offset is 0xFF and the config is marked unassigned.
                slotOffset = 0xFF;
                config.ParentIdOrLevel = ComponentConfig.ParentUnassigned;
            }

            byte Features = comp.Features;

            // Missing alarm groups default to None, missing central alarm groups to All, and a
            // missing zone to 0. Path goes through its setter, so more than five levels throws
            // here.
            return new ComponentData
            {
                Config = config,
                AlarmGroups = comp.AlarmGroups != null ? (AGroups)comp.AlarmGroups : AGroups.None,
                Id = (LogId)comp.Id,
                Priority = (PrioInfo)comp.PrioInfo,
                TypeCode = new TypeCode(comp.TypeCode, comp.TypeFlags),
                PhysicalId = (PhysId)comp.PhysicalId,
                Zone = (Zone)(comp.Zone != null ? (byte)comp.Zone.Id : (byte)0),
                Level = (UInt32)comp.Level,
                SlotOffset = slotOffset,
                Path = path,
                ProtocolVersion = comp.ProtocolVersion,
                TransceiverCount = comp.TransceiverCount,
                Features = Features,
                AlarmGroupsCentral = comp.AlarmGroupsCentral != null ? (AGroups)comp.AlarmGroupsCentral : AGroups.All
            };
        }

        public static implicit operator ComponentData(byte[] data)
        {
            // Reads the layout the writer below produces: bytes 0-1 config, 2-3 alarm groups, 4
            // id, 5 skipped, 6-7 priority, 8-9 type code, 10-13 physical id, 14 zone, 15 level, 16
            // slot offset, 17-21 path, 22 version and transceiver count, 23 features. Central
            // alarm groups are read from bytes 24-25 only when more than 25 bytes are present;
            // otherwise they default to All.
            return
                new ComponentData
                {
                    Config = (ComponentConfig)EndianBitConverter.Little.ToUInt16(data, 0),
                    AlarmGroups = (AGroups)EndianBitConverter.Little.ToUInt16(data, 2),
                    Id = (LogId)data[4],
                    Priority = (PrioInfo)new Byte[] { data[6], data[7] },
                    TypeCode = (TypeCode)(new Byte[] { data[8], data[9] }),
                    PhysicalId = (PhysId)(new Byte[] { data[10], data[11], data[12], data[13] }),
                    Zone = (Zone)data[14],
                    Level = data[15],
                    SlotOffset = data[16],
                    Path = new LogId[]
                           {
                               (LogId)data[17],
                               (LogId)data[18],
                               (LogId)data[19],
                               (LogId)data[20],
                               (LogId)data[21]
                           },
                    ProtocolVersion = ((uint)(data[22] & 0xF0)) >> 4,
                    TransceiverCount = data[22] & 0x0Fu,
                    Features = data[23],
                    AlarmGroupsCentral = data.Length > 25 ? (AGroups)EndianBitConverter.Little.ToUInt16(data, 24) : AGroups.All
                };
        }

        /// <summary>
        /// The byte order must stay in step with the reader above; each field's width comes from
        /// its type's byte[] conversion.
        /// </summary>
        public static implicit operator byte[](ComponentData data)
        {
            var l = new List<byte>();

            l.AddRange((byte[])data.Config);
            l.AddRange((byte[])data.AlarmGroups);
            l.Add((byte)data.Id);
            // Padding byte at offset 5, which the reader skips.
            l.Add((byte)0x00);
            l.AddRange((byte[])data.Priority);
            l.AddRange((byte[])data.TypeCode);
            l.AddRange((byte[])data.PhysicalId);
            l.Add((byte)data.Zone);
            l.Add((byte)data.Level);
            l.Add((byte)data.SlotOffset);
            l.Add((byte)data.Path[0]);
            l.Add((byte)data.Path[1]);
            l.Add((byte)data.Path[2]);
            l.Add((byte)data.Path[3]);
            l.Add((byte)data.Path[4]);
            // Version goes in the high nibble and count in the low, so version 3 with 2
            // transceivers gives 0x32.
            byte v = (byte)((data.ProtocolVersion & 0x0F) << 4);
            v |= (byte)(data.TransceiverCount & 0x0F);
            l.Add(v);
            l.Add(data.Features);
            // Two trailing bytes, which the reader picks up only when the array is longer than 25.
            l.AddRange((byte[])data.AlarmGroupsCentral);

            return l.ToArray();
        }

        public static string FormatPath(LogId[] path, LogId self)
        {
            // Starts with 0 for the root, drops the zero padding, and appends self only when the
            // path doesn't already include it. Path [4, 9, 0, 0, 0] with self 12 gives
            // "0<-4<-9<-12".
            List<LogId> pathToFormat = new List<LogId>();
            pathToFormat.Add(0);
            pathToFormat.AddRange(path.Where(p => p != 0));
            if (!pathToFormat.Contains(self))
            {
                pathToFormat.Add(self);
            }
            return string.Join("<-", (from p in pathToFormat select string.Format("{0}", p)).ToArray());
        }

        public override string ToString()
        {
            return string.Format(Strings.ComponentDataFormat, Id, TypeCode, PhysicalId, Zone);
        }
    }
}
