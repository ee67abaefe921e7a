/*
 * Builds the frames that change one item of a component's record. Each constructor covers one item
 * and puts the item code right after the id. On the read side, only the id and the item are
 * decoded.
 */
using System.Collections.Generic;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Writes one item of a component's record: [id][item][value]; the type code is one byte, the
    /// central alarm groups are 16 bits little-endian.
    /// </summary>
    [CommandCode(0x17)]
    public sealed class SetComponentDataSpecific : Frame
    {
        public enum Item : byte
        {
            TypeCode = 0x01,
            AlarmGroupsCentral = 0x02
        }

        public SetComponentDataSpecific()
        {
        }

        public SetComponentDataSpecific(LogId id, TypeCodes.Components typeCode)
        {
            // Three bytes: the id, item 0x01, and the type code cut to one byte.
            Payload = new byte[] { (byte)id, (byte)Item.TypeCode, (byte)typeCode };
        }

        public SetComponentDataSpecific(LogId id, AGroups alarmGroupsCentral)
        {
            var data = new List<byte> { (byte)id, (byte)Item.AlarmGroupsCentral };
            // The explicit conversion of AGroups supplies the value bytes, which follow the id and
            // the item.
            data.AddRange((byte[])alarmGroupsCentral);
            Payload = data.ToArray();
        }

        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
        }

        public Item FieldItem
        {
            get { return (Item)Payload[1]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameSetComponentDataSpecific; }
        }

        public override string Decode(Base device)
        {
            // Only which item changes is shown; the value itself is not decoded.
            return string.Format("{0} - {1}: {2}", Name, FormatId(FieldLogId), FieldItem);
        }
    }
}
