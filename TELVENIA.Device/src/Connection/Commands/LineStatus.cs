/*
 * Converts between a per-line status dictionary and a frame payload, and renders it as text. The
 * constructor serializes each entry through the explicit byte[] conversion of Types.LineStatus.
 * FieldStatus reverses this, reading one payload byte per line, and Decode summarizes the parsed
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x12)]
    public class LineStatus : Frame
    {
        public LineStatus()
        { }

        public LineStatus(Dictionary<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags> status)
        {
            List<byte> l_list = new List<byte>();
            // Entries are appended in the dictionary's enumeration order.
            foreach (KeyValuePair<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags> l_kv in status)
            {
                l_list.AddRange((byte[])new Types.LineStatus(l_kv.Key, l_kv.Value));
            }
            Payload = l_list.ToArray();
        }


        public Dictionary<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags> FieldStatus
        {
            get
            {
                Dictionary<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags> l_result = new Dictionary<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags>();
                // Each byte decodes to one line and its flags. If two bytes name the same line,
                // the later one overwrites the earlier.
                foreach (byte l_b in Payload)
                {
                    Types.LineStatus l_field = new Types.LineStatus(l_b);
                    l_result[l_field.Line] = l_field.Status;
                }
                return l_result;
            }
        }


        public override string Name
        {
            get { return Strings.CommandNameLineStatus; }
        }

        public override string Decode(Device.Base device)
        {
            Dictionary<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags> l_status = FieldStatus;
            // An empty payload prints only the name. An all-idle payload prints the name plus the
            // idle label once, not one entry per line.
            if (l_status.Count == 0)
                return Name;
            else if (l_status.Values.All(a => a == Types.LineStatus.LineStatusFlags.Idle))
                return string.Format("{0} {1}", Name, Types.LineStatus.GetLineStatusFlagNames(Types.LineStatus.LineStatusFlags.Idle));
            else
            {
                StringBuilder l_sb = new StringBuilder();
                l_sb.Append(Name).Append(" ");
                // Idle lines are left out, and each listed line is written as "line: flags " with
                // a trailing space.
                foreach (KeyValuePair<Types.LineStatus.LineEnum, Types.LineStatus.LineStatusFlags> l_kv in l_status.Where(pair => pair.Value != Types.LineStatus.LineStatusFlags.Idle))
                    l_sb.AppendFormat("{0}: {1} ", Types.LineStatus.GetLineEnumName(l_kv.Key), Types.LineStatus.GetLineStatusFlagNames(l_kv.Value));
                return l_sb.ToString();
            }
        }
    }
}
