/*
 * Sends a component's id and name to the central, and reads both back from the payload for the log
 * line.
 */
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Payload: [id][name as SimpleString, at most 16 bytes with its 0].
    /// </summary>
    [CommandCode(0x15)]
    public sealed class SetComponentName : Frame
    {
        public SetComponentName()
        {
        }

        public SetComponentName(Component component)
        {
            // The id byte stays first, so FieldName can skip exactly one byte to reach the name.
            var data = new List<byte> { (byte)component.Id };
            data.AddRange((byte[])new SimpleString(component.Name));
            Payload = data.ToArray();
        }

        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
        }

        public string FieldName
        {
            // Everything after the id byte goes to SimpleString to rebuild the text.
            get { return new SimpleString(Payload.Skip(1).ToArray()).ToString(); }
        }

        public override string Name
        {
            get { return Strings.CommandNameSetComponentName; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}: {2}", Name, FormatId(FieldLogId), FieldName);
        }
    }
}
