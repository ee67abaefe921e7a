namespace QuaraTro.Activation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net.NetworkInformation;

    using QuaraTro.Utilities;

    /// <summary>
    /// Version of the activation algorithm.
    /// </summary>
    public enum ActivationVersion : uint
    {
        /// <summary>
        /// Original version of activation keys.
        /// </summary>
        Original = 0,

        /// <summary>
        /// Updated version, fixes/features:
        ///     - Added MAC address recognition (needs to be a REAL NIC type)
        ///     - Added disk ID recognition
        /// </summary>
        AssistantOne = 1,

        /// <summary>
        /// The Original version under the name its users give it: the keys of W5.3 and older.
        /// </summary>
        W5_3_or_older = Original,

        /// <summary>
        /// The AssistantOne version under the name its users give it.
        /// </summary>
        V1 = AssistantOne,

        /// <summary>
        /// The version of W5.4 and later (the current one): CPU, volume, MAC address and disk ID,
        /// with MAC address and disk ID stored beside the activation.
        /// </summary>
        Win7 = 2
    }

    /// <summary>
    /// Retrieves system information from the PC. This is used as the ComputerKey.
    /// </summary>
    public class SystemInformation : IEnumerable<byte>
    {
        #region static fields 

        /// <summary>
        /// Only these NIC types are acceptable when retrieving MAC addresses.
        /// </summary>
        private static readonly List<NetworkInterfaceType> sValidMACInterfaceTypes =
            new List<NetworkInterfaceType>()
            {
                NetworkInterfaceType.AsymmetricDsl,
                NetworkInterfaceType.BasicIsdn,
                NetworkInterfaceType.Ethernet,
                NetworkInterfaceType.Ethernet3Megabit,
                NetworkInterfaceType.FastEthernetFx,
                NetworkInterfaceType.FastEthernetT,
                NetworkInterfaceType.Fddi,
                NetworkInterfaceType.GenericModem,
                NetworkInterfaceType.GigabitEthernet,
                NetworkInterfaceType.Isdn,
                NetworkInterfaceType.MultiRateSymmetricDsl,
                NetworkInterfaceType.PrimaryIsdn,
                NetworkInterfaceType.RateAdaptDsl,
                NetworkInterfaceType.SymmetricDsl,
                NetworkInterfaceType.VeryHighSpeedDsl,
                NetworkInterfaceType.Wireless80211
            };

        #endregion

        #region fields

        /// <summary>
        /// System information will be cached to this object.
        /// </summary>
        private readonly byte[] _info;

        /// <summary>
        /// The activation version to retrieve.
        /// </summary>
        private readonly ActivationVersion _version;

        #endregion

        #region constructors and destructors 

        /// <summary>
        /// Creates a new instance of the <c>SystemInformation</c> class.
        /// </summary>
        /// <param name="version">The activation version to retrieve.</param>
        public SystemInformation(ActivationVersion version)
            : this(version, null, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the <c>SystemInformation</c> class.
        /// </summary>        
        /// <param name="version">The activation version to retrieve.</param>
        /// <param name="diskId">A specific disk ID if not all system information should be collected.</param>
        /// <param name="macAddress">A specific MAC address if not all system information should be collected.</param>
        public SystemInformation(ActivationVersion version, byte[] diskId, byte[] macAddress)
        {
            _version = version;

            // The Original version ignores any supplied disk ID or MAC address, so its fingerprint
            // stays CPU and volume only.
            if (_version != ActivationVersion.Original)
            {
                DiskId = diskId;
                MACAddress = macAddress;
            }

            // The fingerprint is built once here and reused for every enumeration.
            _info = Collect();
        }

        #endregion

        #region properties 

        /// <summary>
        /// Gets the disk ID.
        /// </summary>
        public byte[] DiskId { get; private set; }

        /// <summary>
        /// Gets the MAC address.
        /// </summary>
        public byte[] MACAddress { get; private set; }

        #endregion

        #region IEnumerable<byte> implementation 

        /// <summary>
        /// Gets a strongly typed enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<byte> GetEnumerator()
        {
            return ((IEnumerable<byte>)_info).GetEnumerator();
        }

        #endregion

        #region IEnumerable implementation 

        /// <summary>
        /// Gets an enumerator.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Gets the CPU ID as an array of bytes.
        /// </summary>
        /// <returns>The CPU ID as an array of bytes.</returns>
        private static IEnumerable<byte> GetCPUId()
        {
            try
            {
                var value = string.Empty;
                var mc = new ManagementObjectSearcher("select processorID from win32_processor");
                var moc = mc.Get();

                try
                {
                    foreach (ManagementObject mo in moc)
                    {
                        // Only the first processor is read; later processors never affect the
                        // fingerprint.
                        value = mo.Properties["processorID"].Value.ToString();
                        break;
                    }
                }
                catch (Exception)
                {
                    // A failure while reading yields no bytes, so the fingerprint simply omits the
                    // CPU part rather than failing.
                    return new byte[0];
                }
                finally
                {
                    moc.Dispose();
                    mc.Dispose();
                }

                return Converter.HexStr2Bytes(value);
            }
            catch (Exception)
            {
                Console.WriteLine("Unable to get CPU ID.");
            }

            return new byte[0];
        }

        /// <summary>
        /// Gets the volume ID as an array of bytes.
        /// </summary>        
        /// <returns>The ID as an array of bytes.</returns>
        private static IEnumerable<byte> GetVolumeId()
        {
            try
            {
                // Only the first ready fixed drive in enumeration order is used; removable and
                // not-ready drives are skipped.
                foreach (var driveLetter in DriveInfo.GetDrives()
                    .Where(dinfo => dinfo.DriveType == DriveType.Fixed && dinfo.IsReady)
                    .Select(dinfo => dinfo.RootDirectory.ToString().Substring(0, 1))
                    .Select(drive => new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"")))
                {
                    driveLetter.Get();
                    // The serial number is read as hex text, so its digits become bytes two at a
                    // time.
                    return Converter.HexStr2Bytes(driveLetter["VolumeSerialNumber"].ToString());
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Unable to get volume ID.");
            }

            return new byte[0];
        }

        /// <summary>
        /// Gets the MAC address as an array of byte.
        /// </summary>        
        /// <returns>The MAC address as an array of bytes.</returns>
        private static byte[] GetMACAddress()
        {
            try
            {
                // Only adapters of the listed physical types count; the first match in enumeration
                // order is used.
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces().Where(k => sValidMACInterfaceTypes.Contains(k.NetworkInterfaceType)))
                {
                    var v = new List<byte>();
                    v.AddRange(nic.GetPhysicalAddress().GetAddressBytes());
                    // The adapter type is appended after the address, so the same address on a
                    // different type gives a different fingerprint.
                    v.Add((byte)nic.NetworkInterfaceType);
                    return v.ToArray();
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Unable to get MAC address.");
            }

            return new byte[0];
        }

        /// <summary>
        /// Gets the disk ID as an array of byte.
        /// </summary>        
        /// <returns>The disk ID as an array of bytes.</returns>
        private static byte[] GetDiskId()
        {
            try
            {
                var value = string.Empty;

                var mc = new ManagementObjectSearcher("select SerialNumber from Win32_PhysicalMedia");
                var moc = mc.Get();

                try
                {
                    foreach (ManagementObject mo in moc)
                    {
                        // Only the first physical medium is read.
                        value = mo.Properties["SerialNumber"].Value.ToString();
                        break;
                    }
                }
                catch (Exception)
                {
                    return new byte[0];
                }
                finally
                {
                    moc.Dispose();
                    mc.Dispose();
                }

                // Each character is cast to one byte, so the serial text is kept as characters
                // rather than parsed as hex.
                return value.Select(c => (byte)c).ToArray();
            }
            catch (Exception)
            {
                Console.WriteLine("Unable to get disk ID.");
            }

            return new byte[0];
        }

        /// <summary>
        /// Collects all of the system information.
        /// </summary>
        /// <returns>
        /// The bytes which make up the system information.
        /// </returns>
        private byte[] Collect()
        {
            // During construction _info is still null here, so collection always runs once.
            if (_info != null)
            {
                return _info;
            }

            // Order matters: CPU, volume, MAC, then disk; any reordering changes the fingerprint
            // and invalidates issued keys.
            var vr = new List<byte>();
            vr.AddRange(GetCPUId());
            vr.AddRange(GetVolumeId());

            if (_version != ActivationVersion.Original)
            {
                // A supplied MAC address or disk ID replaces the lookup, letting a fingerprint be
                // rebuilt for known hardware values.
                if (MACAddress == null)
                {
                    MACAddress = GetMACAddress();
                }

                // A failed lookup adds nothing, so a missing part shortens the fingerprint instead
                // of stopping collection.
                vr.AddRange(MACAddress);

                if (DiskId == null)
                {
                    DiskId = GetDiskId();
                }

                vr.AddRange(DiskId);
            }

            return vr.ToArray();
        }
    }
}
