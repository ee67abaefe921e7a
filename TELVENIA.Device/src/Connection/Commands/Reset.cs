/*
 * Builds and describes the reset frame with command code 0x0D, whose payload is a single byte of
 * reset flags. The flags constructor writes that byte through FieldFlags, and Decode reads it back
 * and turns it into a comma-separated list of flag texts through GetResetFlagsText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x0D)]
    public sealed class Reset : Frame
    {

        /// <summary>
        /// Each named flag holds one distinct bit, so any byte value is a valid combination, and
        /// All is simply every bit set.
        /// </summary>
        [Flags]
        public enum ResetFlags : byte
        {
            FactorySettings = 0x01,
            ClearComponents = 0x02,
            ClearEventLog = 0x04,
            VirtualZones = 0x08,
            SystemStats = 0x10,
            FSCForwarding = 0x20,
            RecomputeTLNs = 0x40,
            ResetToStartingOperation = 0x80,

            All = 0xFF
        }

        public static string GetResetFlagsText(ResetFlags flags)
        {
            // All is checked first because 0xFF would also match every single flag below.
            if (flags == ResetFlags.All)
                return Strings.FrameResetFlagsAll;

            List<string> ret = new List<string>();

            // Each check masks out one bit, so 0x05 yields the FactorySettings and ClearEventLog
            // texts, joined as two entries separated by a comma.
            if ((flags & ResetFlags.FactorySettings) > 0)
                ret.Add(Strings.FrameResetFlagsFactorySettings);

            if ((flags & ResetFlags.ClearComponents) > 0)
                ret.Add(Strings.FrameResetFlagsClearComponents);

            if ((flags & ResetFlags.ClearEventLog) > 0)
                ret.Add(Strings.FrameResetFlagsClearEventLog);

            if ((flags & ResetFlags.VirtualZones) > 0)
                ret.Add(Strings.FrameResetFlagsVirtualZones);

            if ((flags & ResetFlags.SystemStats) > 0)
                ret.Add(Strings.FrameResetFlagsSystemStats);

            // The order of text differs from the bit order: RecomputeTLNs is listed before
            // FSCForwarding. A value of 0 gives an empty string.
            if ((flags & ResetFlags.RecomputeTLNs) > 0)
                ret.Add(Strings.FrameResetFlagsRecomputeTLNs);

            if ((flags & ResetFlags.FSCForwarding) > 0)
                ret.Add(Strings.FrameResetFlagsFSCForwarding);

            return string.Join(", ", ret.ToArray());
        }

        public Reset()
        {
        }

        public Reset(ResetFlags flags)
        {
            FieldFlags = flags;
        }

        public ResetFlags FieldFlags
        {
            // Only the first payload byte is read, and any further bytes are ignored.
            get { return (ResetFlags)Payload[0]; }
            // Setting the flags replaces the whole payload with that single byte.
            set { Payload = new byte[] { (byte)value }; }
        }

        public override string Name
        {
            get { return Strings.CommandNameReset; }
        }

        public override string Decode(Device.Base device)
        {
            // The device argument is not used, so the text depends only on the flags byte.
            return string.Format(Strings.FrameResetFormat, Name, GetResetFlagsText(FieldFlags));
        }
    }
}
