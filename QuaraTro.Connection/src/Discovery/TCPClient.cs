namespace QuaraTro.Connection.Discovery
{
    using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using MiscUtil.Conversion;
	using QuaraTro.Connection.Data;
	using QuaraTro.Utilities;

    /// <summary>
    /// Searches for TCP clients on the current network.
    /// </summary>
    public class TcpClient : IDiscovery
    {
        /// <summary>
        /// From Microsoft - see links below:
        /// http://msdn.microsoft.com/en-us/library/system.net.sockets.iocontrolcode.aspx
        /// http://msdn.microsoft.com/en-us/library/windows/desktop/ee470551(v=vs.85).aspx
        /// http://msdn.microsoft.com/en-gb/library/windows/desktop/ms740621(v=vs.85).aspx
        /// </summary>
        private const IOControlCode IOC_IN = (IOControlCode)0x80000000;

        /// <summary>
        /// Vendor specific flag of a Windows Sockets control code.
        /// </summary>
        private const IOControlCode IOC_VENDOR = (IOControlCode)0x18000000;

        /// <summary>
        /// Required for Windows Sockets: http://msdn.microsoft.com/en-gb/library/windows/desktop/ms738574(v=vs.85).aspx
        /// When re-finding broadcast messages (like from the XPORT Direct TCP client), one error raised is to do with Connected UDP (an optimisation process that can be ignored.
        /// Various online sources from MSDN and other sites discuss the resolution of this problem: http://ms-iot.github.io/content/en-US/win10/networking/TcpAndUdp.htm
        /// </summary>
        private const IOControlCode SIO_UDP_CONNECT = (IOControlCode)((long)IOC_IN | (long)IOC_VENDOR | 12);

        /// <summary>
        /// Searches for TCP clients (currently only XPort Direct) on the current network.
        /// Each XPort will be fired back a message telling it to reply with its own details.
        /// </summary>
        /// <param name="existing">Already known ConnectionData is used to set the 'present' flag of each discovery type.</param>
        public void Discover(BindingList<ConnectionData> existing)
        {
            var discoverData = new List<QuaraTro.Connection.Data.TCPClient>();
            var sources = new Dictionary<IPAddress, IPAddress>();
            var addresses = Small.GetAllIPInterfaces();

            if (addresses.Count == 0)
            {
                return;
            }

            foreach (var address in addresses)
            {
                var ipAddress = EndianBitConverter.Little.ToUInt32(address.Key.GetAddressBytes(), 0);
                var mask = EndianBitConverter.Little.ToUInt32(address.Value.GetAddressBytes(), 0);
                // Keeps the network bits of the address and sets every host bit to one, which is
                // the subnet broadcast address.
                var broadcast = (ipAddress & mask) | ~mask;
                sources[address.Key] = new IPAddress(broadcast);
            }

            if (sources.Count == 0)
            {
                return;
            }

            var users = new Dictionary<IAsyncResult, UdpClient>();
            // The target address is replaced for each interface before sending, while port 30718
            // stays fixed. srcEP is overwritten by every EndReceive call with the sender of that
            // reply.
            IPEndPoint destEP = new IPEndPoint(IPAddress.Broadcast, 30718);
            IPEndPoint srcEP = new IPEndPoint(IPAddress.Any, 30718);
            try
            {
                // Fire a broadcast message, telling all the XPorts to shout back who they are
                foreach (var source in sources)
                {
                    var localAddress = source.Key;
                    var broadcastAddress = source.Value;

                    UdpClient client = null;
                    try
                    {
                        // Binding to port 0 on each local address lets the system choose a free
                        // port, and makes each broadcast leave through its own interface.
                        client = new UdpClient(new IPEndPoint(localAddress, 0));

                        // This is required to stop an exception.
                        // For a description of the problem, search in gooogle for "A Windows Sockets 1.1 call has been made on a non-connected socket."
                        client.Client.IOControl(SIO_UDP_CONNECT, new byte[] { Convert.ToByte(false) }, null);

                        // The receive is started before the query is sent, so that a fast reply
                        // cannot arrive before anyone is listening.
                        users[client.BeginReceive(null, null)] = client;
                        destEP.Address = broadcastAddress;

                        // Sends a broadcast saying "XPort Direct <number vendor> device info request". From direct_tcp_xport_developer_guide.pdf 3.3.3
                        client.Send(new byte[] { 0, 0, 0, 0xf6 }, 4, destEP);
                    }
                    catch (SocketException)
                    {
                    }
                }

                // If no interface could send, the finally block still closes any clients that were
                // opened, and the presence update further down is skipped.
                if (users.Count == 0)
                {
                    // We had errors sending the query to the list of interfaces
                    return;
                }

                while (true)
                {
                    var asyncResults = users.Keys.ToArray();
                    var waitHandles = asyncResults.Select(a => a.AsyncWaitHandle).ToArray();
                    if (waitHandles.Length == 0)
                    {
                        return;
                    }

                    // The loop ends after one second with no reply on any socket. Every reply that
                    // arrives restarts this one-second window.
                    var index = WaitHandle.WaitAny(waitHandles, 1000);
                    if (index == WaitHandle.WaitTimeout)
                    {
                        break;
                    }

                    var asyncResult = asyncResults[index];
                    var client = users[asyncResult];
                    byte[] response = null;
                    try
                    {
                        // Fetch the downstream response from the XPort broadcast. Normally this will happen instantly, the timeout is just to catch devices that are on a different subnet from the request maker
                        response = client.EndReceive(asyncResult, ref srcEP);
                    }
                    catch (SocketException)
                    {
                    }

                    if (response != null && response.Length >= 30)
                    {
                        // Data: http://www.lantronix.com/device-networking/direct-tcp/saas-studio/help/chapters/using-saas-studio/creating-an-application-using-saas-studio/message-internal-layout.html

                        var name = string.Format("XPort @ {0:X02}:{1:X02}:{2:X02}:{3:X02}:{4:X02}:{5:X02}", response[24], response[25], response[26], response[27], response[28], response[29]);
                        var macAddress = new byte[6];
                        Array.Copy(response, 24, macAddress, 0, 6);

                        QuaraTro.Connection.Data.TCPClient data = new QuaraTro.Connection.Data.TCPClient()
                        {
                            Name = name,
                            HostName = srcEP.Address.ToString(), 
                            Port = 10001, 
                            MACAddress = macAddress,
                            Present = true,
                        };

                        discoverData.Add(data);
                        if (!existing.OfType<QuaraTro.Connection.Data.TCPClient>().Contains(data))
                        {
                            // So we have a new device we haven't discovered before and we were able to acquire all of its details. So tell the world!
                            DiscoveredData(data);
                            existing.Add(data);
                        }
                    }

                    // The finished receive is removed, and a new one is started on the same client
                    // so that further replies on that interface are still heard. If restarting
                    // fails, that client drops out of the wait set.
                    users.Remove(asyncResult);
                    try
                    {
                        users[client.BeginReceive(null, null)] = client;
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
            finally 
            {
                // Only clients that still have a pending receive are in the list, so these are the
                // only ones closed here.
                foreach (var user in users.Values)
                {
                    user.Close();
                }
            }

            // Signal existing ones that are not there anymore
            foreach (QuaraTro.Connection.Data.TCPClient data in existing.OfType<QuaraTro.Connection.Data.TCPClient>())
            {
                data.Present = discoverData.Contains(data);
            }
        }

        /// <summary>
        /// Occurs when anything significant happens on the network, requiring a UI update.
        /// </summary>
        public event DiscoveryDataChangedHandler DiscoveryDataChanged = delegate { };

        /// <summary>
        /// Occurs when a new device is found and the device name has been successfully acquired.
        /// </summary>
        public event DiscoveredDataHandler DiscoveredData = delegate { };
    }
}
