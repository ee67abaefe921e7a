using System;
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

namespace TELVENIA.Device
{
    /// <summary>
    /// The configuration checksum of a device, stored in the ConfigCRC parameter and compared with
    /// the central's value. The central's own algorithm is not known; this is the program's own:
    /// every record (each CRC-included parameter as its id and device value, each enabled
    /// component as its component data) gets a CRC-CCITT (polynomial 0x1021, start 0), the
    /// record CRCs are added up and the sum is folded to 16 bits.
    /// </summary>
    public class CRCData
    {
        private readonly Base _device;

        public CRCData(Base device)
        {
            _device = device;
        }

        public ushort GetCRC()
        {
            uint sum = 0;
            foreach (byte[] record in GetRecords())
                sum += Ccitt(record);
            sum = (sum & 0xFFFF) + (sum >> 16);
            return (ushort)((sum & 0xFFFF) + (sum >> 16));
        }

        private IEnumerable<byte[]> GetRecords()
        {
            IEnumerable<DeviceParameter> pars = _device.Parameters.Parameters.OfType<DeviceParameter>()
                .Where(p => (p.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.CRCInclude) != 0)
                .OrderBy(p => p.Id);
            foreach (DeviceParameter par in pars)
                yield return BitConverter.GetBytes(par.Id).Concat(par.DeviceValue).ToArray();

            foreach (Component comp in _device.Components.Where(c => c.Enabled).OrderBy(c => c.Id))
                yield return (byte[])(ComponentData)comp;
        }

        private static ushort Ccitt(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }
    }
}
