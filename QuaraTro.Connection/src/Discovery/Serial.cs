namespace QuaraTro.Connection.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Linq;
    using System.Management;
    using System.Text.RegularExpressions;
    using QuaraTro.Connection.Data;
    using QuaraTro.Utilities;

    /// <summary>
    /// Searches for Serial connections on the device, for example if a serial device has been unplugged.
    /// </summary>
    public class Serial : IDiscovery
    {
        private readonly PortMonitor _portMon;

        /// <summary>
        /// Initializes a new instance of the Serial class.
        /// </summary>
        /// <param name="handle">Required to hook the OnPortsChanged event to notify the framework of serial ports have been changed.</param>
        public Serial(IntPtr handle)
        {
            // Monitor the addition and removal of serial ports, so we automatically have a list to pass into the SerialDataGenerator.
            _portMon = new PortMonitor(handle);
            // When ports are added or removed, the monitor raises DiscoveryDataChanged, so a
            // listener knows a new Discover pass is needed.
            _portMon.PortChanged += PortMonPortChanged;
        }

        /// <summary>
        /// Occurs when anything significant happens on the network, requiring a UI update.
        /// </summary>
        public event DiscoveryDataChangedHandler DiscoveryDataChanged = delegate { };

        /// <summary>
        /// Occurs when a new device is found and the device name has been successfully acquired.
        /// </summary>
        public event DiscoveredDataHandler DiscoveredData = delegate { };

        public void Discover(BindingList<ConnectionData> existing)
        {
            var ports = GetPorts();

            var discoverData = new List<QuaraTro.Connection.Data.Serial>();

            // Go through each one, and update the connection strings
            foreach (var port in ports)
            {
                // Yes, we do get invalid port numbers
                try
                {
                    var data = new QuaraTro.Connection.Data.Serial()
                    {
                        Number = port.Key,
                        DeviceName = port.Value,
                        Present = true,
                    };

                    discoverData.Add(data);
                    // Whether a port is already known is decided by the Equals of the Serial data
                    // type. A port that is already known stays as it is in the list and is only
                    // counted as present.
                    if (!existing.OfType<QuaraTro.Connection.Data.Serial>().Contains(data))
                    {
                        // So we have a new device we haven't discovered before and we were able to acquire all of its details. So tell the world!
                        DiscoveredData(data);
                        existing.Add(data);
                    }
                }
                catch (FormatException)
                {
                }
            }

            // Signal existing ones that are not there anymore
            foreach (QuaraTro.Connection.Data.Serial data in existing.OfType<QuaraTro.Connection.Data.Serial>())
            {
                data.Present = discoverData.Contains(data);
            }
        }

        private static Dictionary<int, string> GetPorts()
        {
            // The Name field that we retrieve string this will be "COMxx: Device Name", where xx is the port number, and Device Name is what the driver thinks we'd be interested in
            // First gather up the current serial devices from WMI
            var comPortInfo = new Dictionary<int, string>();
            // These are the two PnP class GUIDs used to select serial port devices. The Name of
            // each one usually carries the port number in brackets.
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE ClassGuid='{4D36E978-E325-11CE-BFC1-08002BE10318}' OR ClassGuid='{df799e12-3c56-421b-b298-b6d3642bc878}'");
            // Mono has no WMI (NotImplementedException); the port names below are then all there is.
            System.Collections.IEnumerable results;
            try
            {
                results = searcher.Get();
            }
            catch (NotImplementedException)
            {
                results = new ManagementObject[0];
            }
            foreach (ManagementObject queryObj in results)
            {
                try
                {
                     // Original regex used to retrieve the port number was just to retrieve everything until the first colon encountered, but 
                     // some devices list for example "COM16 (BT COM14)".
                    var name = queryObj["Name"] as string;

                    if (name == null)
                    {
                      continue;
                    }
                    
                    // Only the last number inside "(COMn)" is used. For example, "USB Serial Port
                    // (COM7)" maps to 7, and a name with no bracketed COM in it is skipped.
                    var exp = new Regex(@".*\(COM(\d+)\).*");
                    var match = exp.Match(name);

                    if (match.Success)
                    {
                        // If two WMI entries share a port number, the later one replaces the
                        // earlier one.
                        comPortInfo[int.Parse(match.Groups[1].Value)] = name;
                    }
                }
                catch (ArgumentNullException)
                {
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            }

            // Now add any extra ports gleaned via GetPortNames, which is useful for things like the FX2 which don't support USB serial port naming
            var ports = SerialPort.GetPortNames();
            foreach (var port in ports)
            {
                var exp = new Regex(@"COM(\d+)");
                var match = exp.Match(port);

                if (match.Success)
                {
                    // The \d+ match can hold more digits than fit in an int. int.Parse then throws
                    // an OverflowException here, and nothing in this loop catches it.
                    var portnum = int.Parse(match.Groups[1].Value);

                    // A WMI name takes priority. The bare "COMn" name is used only for ports that
                    // WMI did not report.
                    if (!comPortInfo.ContainsKey(portnum))
                    {
                        comPortInfo[portnum] = port;
                    }
                }
            }

            return comPortInfo;
        }

        private void PortMonPortChanged(PortMonitor pmon)
        {
            DiscoveryDataChanged();
        }
    }
}
