using System;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// An empty payload asks the central who it is. The answer is the software version (major,
    /// minor, build), the field protocol version (major, minor) and the central's physical id
    /// (32 bits, little-endian).
    /// </summary>
    [CommandCode(0x01)]
    public sealed class Discovery : Frame
    {
        public Discovery()
        {
        }

        public byte FieldCentralSoftwareVersionMajor
        {
            get { return Payload.Length < 3 ? (byte)0 : Payload[0]; }
        }

        public byte FieldCentralSoftwareVersionMinor
        {
            get { return Payload.Length < 3 ? (byte)0 : Payload[1]; }
        }

        public byte FieldCentralSoftwareVersionBuild
        {
            get { return Payload.Length < 3 ? (byte)0 : Payload[2]; }
        }

        public byte FieldProtocolVersionMajor
        {
            get { return Payload.Length < 5 ? (byte)0 : Payload[3]; }
        }

        /// <summary>
        /// From 1 on, the central confirms each SetComponentData with a response frame.
        /// </summary>
        public byte FieldProtocolVersionMinor
        {
            get { return Payload.Length < 5 ? (byte)0 : Payload[4]; }
        }

        public PhysId FieldPhysId
        {
            get { return Payload.Length < 9 ? (PhysId)0u : (PhysId)EndianBitConverter.Little.ToUInt32(Payload, 5); }
        }

        /// <summary>
        /// Null for the request, which carries no version.
        /// </summary>
        public Version CentralSoftwareVersion
        {
            get
            {
                if (Payload.Length < 3)
                    return null;
                return new Version(FieldCentralSoftwareVersionMajor, FieldCentralSoftwareVersionMinor, FieldCentralSoftwareVersionBuild);
            }
        }

        public override string Name
        {
            get { return Strings.CommandNameDiscovery; }
        }

        public override string Decode(Base device)
        {
            if (Payload.Length < 3)
                return Name;
            return string.Format("{0} - {1}, {2} {3}.{4}", Name,
                string.Format(Strings.FrameDiscoveryFormatCentral, SourceId, FieldPhysId),
                CentralSoftwareVersion.ToString(3), FieldProtocolVersionMajor, FieldProtocolVersionMinor);
        }
    }
}
