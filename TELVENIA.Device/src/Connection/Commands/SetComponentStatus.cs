/*
 * Reads the status change the central reports for one component. Two 4-byte masks, one of added
 * flags and one of removed flags, are each converted to ComponentStatus for the log line.
 */
using System.Collections.Generic;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central when a component's status changes: [id][flags added u32][flags removed
    /// u32], both little-endian.
    /// </summary>
    [CommandCode(0x1A)]
    public sealed class SetComponentStatus : Frame
    {
        public SetComponentStatus()
        {
        }

        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
        }

        public ComponentStatus FieldStatusAdd
        {
            // Copies bytes 1 to 4 into a new array for the conversion.
            get { return (ComponentStatus)new List<byte>(Payload).GetRange(1, 4).ToArray(); }
        }

        public ComponentStatus FieldStatusRemove
        {
            // Copies bytes 5 to 8; a payload shorter than 9 bytes makes GetRange throw.
            get { return (ComponentStatus)new List<byte>(Payload).GetRange(5, 4).ToArray(); }
        }

        public override string Name
        {
            get { return Strings.CommandNameSetComponentStatus; }
        }

        public override string Decode(Base device)
        {
            // Both masks are shown as raw numbers through their Flags values.
            return string.Format("{0} - {1}: {2}", Name, FormatId(FieldLogId),
                string.Format(Strings.FrameSetComponentStatusFormat, (uint)FieldStatusAdd.Flags, (uint)FieldStatusRemove.Flags));
        }
    }
}
