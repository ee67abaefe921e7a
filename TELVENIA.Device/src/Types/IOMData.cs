/*
 * Holds one IO-module event entry: the stack index, the event flags that trigger it, and the relay
 * with its ctrl byte, pulse length and pulse delay. RawData packs and unpacks these values as an
 * eight-byte record. SensorCallData gives only the relay-timing tail of that record. The name
 * helpers turn event flags into text: the list builder tests each single bit and looks up its name
 * in the single-flag switch.
 */
using MiscUtil.Conversion;
using System;
using System.Collections.Generic;

namespace TELVENIA.Device.Types
{
    public class IOMData
    {
        /// <summary>
        /// Each member is one bit within 16 bits, so any set fits the ushort that RawData writes;
        /// for example, SammelAlarm|Zone2Alarm is 0x0201 and is written as bytes 0x01, 0x02.
        /// </summary>
        [Flags]
        public enum ConfigDataEvent
        {
            None                   = 0x0000,
            SammelAlarm            = 0x0001,
            SammelStoerung         = 0x0002,
            SammelAbschaltung      = 0x0004,
            SammelPruefzustand     = 0x0008,
            Reset                  = 0x0010,
            SignalgeberAbschaltung = 0x0020,
            SignalgeberAus         = 0x0040,
            SignalgeberEin         = 0x0080,
            Zone1Alarm             = 0x0100,
            Zone2Alarm             = 0x0200,
            Zone3Alarm             = 0x0400,
            Zone4Alarm             = 0x0800,
            Zone1Abschaltung       = 0x1000,
            Zone2Abschaltung       = 0x2000,
            Zone3Abschaltung       = 0x4000,
            Zone4Abschaltung       = 0x8000
        }

        public static string GetConfigDataEventName(ConfigDataEvent evt)
        {
            // Only single flags have names; a combined value falls to Unknown, so use
            // GetConfigDataEventNameList for sets.
            switch (evt)
            {
                case ConfigDataEvent.SammelAlarm: return Strings.ConfigDataEventCollectiveAlarm;
                case ConfigDataEvent.SammelStoerung: return Strings.ConfigDataEventCollectiveFault;
                case ConfigDataEvent.SammelAbschaltung: return Strings.ConfigDataEventCollectiveShutdown;
                case ConfigDataEvent.SammelPruefzustand: return Strings.ConfigDataEventCollectiveMaintenance;
                case ConfigDataEvent.Reset: return Strings.ConfigDataEventReset;
                case ConfigDataEvent.SignalgeberAbschaltung: return Strings.ConfigDataEventShutdownSignalling;
                case ConfigDataEvent.SignalgeberAus: return Strings.ConfigDataEventSignallingOff;
                case ConfigDataEvent.SignalgeberEin: return Strings.ConfigDataEventSignallingOn;
                case ConfigDataEvent.Zone1Alarm: return Strings.ConfigDataEventZone1Alarm;
                case ConfigDataEvent.Zone2Alarm: return Strings.ConfigDataEventZone2Alarm;
                case ConfigDataEvent.Zone3Alarm: return Strings.ConfigDataEventZone3Alarm;
                case ConfigDataEvent.Zone4Alarm: return Strings.ConfigDataEventZone4Alarm;
                case ConfigDataEvent.Zone1Abschaltung: return Strings.ConfigDataEventZone1Shutdown;
                case ConfigDataEvent.Zone2Abschaltung: return Strings.ConfigDataEventZone2Shutdown;
                case ConfigDataEvent.Zone3Abschaltung: return Strings.ConfigDataEventZone3Shutdown;
                case ConfigDataEvent.Zone4Abschaltung: return Strings.ConfigDataEventZone4Shutdown;
                // Reached for None and for any combined value, such as 0x0003.
                default: return Strings.Unknown;
            }
        }

        public static string GetConfigDataEventNameList(ConfigDataEvent evt)
        {
            // Names are collected from the lowest bit up, so 0x0101 gives the collective-alarm
            // name followed by the zone 1 alarm name.
            var l = new List<string>();
            // Visits all 16 single bits; the ushort shift overflows to 0 after 0x8000 and ends the
            // loop.
            for (ushort i = 0x0001; i > 0; i <<= 1)
            {
                ConfigDataEvent evtTest = (ConfigDataEvent)i;
                // HasFlag(None) would always be true, but the loop never passes 0.
                if (evt.HasFlag(evtTest))
                {
                    l.Add(GetConfigDataEventName(evtTest));
                }
            }
            // An empty set returns the None text rather than an empty string.
            if (l.Count == 0) return Strings.None;
            return string.Join(", ", l);
        }

        public byte RelayNumber { get; set; }
        public byte PulseLength { get; set; }
        /// <summary>
        /// Stored little-endian at bytes 6-7, so 1000 is written as 0xE8, 0x03.
        /// </summary>
        public UInt16 PulseDelay { get; set; }
        public IODataCtrl Ctrl { get; set; }

        /// <summary>
        /// Layout: 0 stack index, 1-2 event (little-endian), 3 relay, 4 ctrl, 5 pulse length, 6-7
        /// pulse delay; eight bytes in total.
        /// </summary>
        public byte[] RawData
        {
            get
            {
                // The append order fixes the wire offsets, so reordering these lines changes the
                // record layout for every reader.
                var raw = new List<byte>();
                raw.Add(StackIndex);
                // The enum is int-based, and the UInt16 cast keeps only its low 16 bits, which
                // hold all of the defined flags.
                raw.AddRange(EndianBitConverter.Little.GetBytes((UInt16)Event));
                raw.Add(RelayNumber);
                raw.Add(Ctrl.RawValue);
                raw.Add(PulseLength);
                raw.AddRange(EndianBitConverter.Little.GetBytes(PulseDelay));
                return raw.ToArray();
            }

            set
            {
                // The array needs at least eight bytes, or indexing and the converter throw; any
                // bytes after the eighth are ignored.
                StackIndex = value[0];
                // The bytes are read as an unsigned value; bit 15 maps
                // to Zone4Abschaltung.
                Event = (ConfigDataEvent)EndianBitConverter.Little.ToUInt16(value, 1);
                RelayNumber = value[3];
                // The raw byte is wrapped unchanged, and the getter writes it back through
                // RawValue at byte 4, so it round-trips.
                Ctrl = new IODataCtrl(value[4]);
                PulseLength = value[5];
                // The value is read as signed and cast back; the 16 bits are kept, so bytes 0xE8,
                // 0x03 give 1000 again.
                PulseDelay = (UInt16)EndianBitConverter.Little.ToInt16(value, 6);
            }
        }

        /// <summary>
        /// Just the trailing four bytes of RawData: ctrl, pulse length and pulse delay.
        /// </summary>
        public byte[] SensorCallData
        {
            get
            {
                var raw = new List<byte>();
                // Same order as RawData bytes 4-7, so for the same object this equals the last
                // four bytes of RawData.
                raw.Add(Ctrl.RawValue);
                raw.Add(PulseLength);
                raw.AddRange(EndianBitConverter.Little.GetBytes(PulseDelay));
                return raw.ToArray();
            }
        }

        public IOMData()
        {
            // Ctrl is set so that RawData and SensorCallData do not hit a null reference.
            Ctrl = new IODataCtrl(0);
        }

        /// <summary>
        /// Written as byte 0 of RawData.
        /// </summary>
        public byte StackIndex { get; set; }

        public ConfigDataEvent Event { get; set; }
    }
}
