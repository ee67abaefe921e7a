/*
 * Asks for the central's radio statistics and reads the answer. The four counters sit at the fixed
 * offsets 0, 4, 8 and 12.
 */
using MiscUtil.Conversion;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// An empty payload asks for the radio statistics; the answer is [cycles u32][packets u32]
    /// [errors u32][components u16], little-endian.
    /// </summary>
    [CommandCode(0x25)]
    public sealed class SystemStats : Frame
    {
        public SystemStats()
        {
        }

        public uint CycleCount
        {
            get { return EndianBitConverter.Little.ToUInt32(Payload, 0); }
        }

        public uint PacketCount
        {
            get { return EndianBitConverter.Little.ToUInt32(Payload, 4); }
        }

        public uint ErrorCount
        {
            get { return EndianBitConverter.Little.ToUInt32(Payload, 8); }
        }

        public ushort ComponentCount
        {
            get { return EndianBitConverter.Little.ToUInt16(Payload, 12); }
        }

        public override string Name
        {
            get { return Strings.CommandNameSystemStats; }
        }

        public override string Decode(Base device)
        {
            // The request has no payload, and an answer under 14 bytes lacks complete counters, so
            // either case prints only the name.
            if (Payload.Length < 14)
                return Name;
            // Printed as cycles/packets/errors/components; for example 1200, 5400, 3 and 12 give
            // "1200/5400/3/12" after the name.
            return string.Format("{0} - {1}/{2}/{3}/{4}", Name, CycleCount, PacketCount, ErrorCount, ComponentCount);
        }
    }
}
