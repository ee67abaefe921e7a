/*
 * Address of one central device: serial number, IP, MAC and an optional port kept nullable.
 */
using System;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class SendRequestDeviceConnectionDescriptorDto
    {
        public uint CentralDeviceSerialNumber { get; set; }
        public string Ip { get; set; }
        public ushort? Port { get; set; }
        public string Mac { get; set; }
    }
}
