/*
 * Decodes an I/O module's scan answer: the first payload byte names the source, every later byte
 * becomes one module info, and Decode lists their texts after the name.
 */
using System.Collections.Generic;
using System.Linq;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// The modules an I/O module found on its bus: [source id][one module info byte per module].
    /// </summary>
    [CommandCode(0x29)]
    public sealed class IOMScanResponse : Frame
    {
        public IOMScanResponse()
        {
        }

        public Types.LogId FieldSource
        {
            get { return (Types.LogId)Payload[0]; }
        }

        public IEnumerable<Types.IOMModuleInfo> FieldModuleInfo
        {
            // A new list is built on every read; a payload holding only the source byte gives an
            // empty list.
            get { return Payload.Skip(1).Select(b => new Types.IOMModuleInfo(b)).ToList(); }
        }

        public override string Name
        {
            get { return Strings.FrameIOMConfigDataName; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}: {2}", Name, FormatId(FieldSource), string.Join("; ", FieldModuleInfo.Select(m => m.ToString()).ToArray()));
        }
    }
}
