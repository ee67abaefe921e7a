/*
 * Describes a TCP connection with AES as serializable, editable connection data: host, port and
 * MAC address, with each setter raising a property-change notification. GetStream hands this
 * object to Stream.AESTCPClient, which opens the connection. TryGetStream turns network failures
 * into GetStreamException. Equality compares only host and port.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// An XPort reached over TCP with AES; the key comes from the XPort's MAC address.
    /// </summary>
    [Serializable]
    [LocalizableDisplayName("TCPAESClientConnectionName")]
    public class AESTCPClient : ConnectionData, IEquatable<AESTCPClient>
    {
        private string _hostName;
        private int _port;
        private byte[] _macAddress;

        /// <summary>
        /// The default MAC is a six-byte array, the length of a MAC address.
        /// </summary>
        public AESTCPClient()
            : this("hostname", 10001, new byte[6])
        {
        }

        /// <summary>
        /// The values are stored as given, without any checks.
        /// </summary>
        public AESTCPClient(string hostName, int port, byte[] macAddress)
        {
            HostName = hostName;
            Port = port;
            MACAddress = macAddress;
        }

        public override string ToString()
        {
            // Example: with Name "Box", host "hostname" and port 10001, this gives the prefix
            // followed by "Box (hostname:10001)".
            return String.Format("{0}{1} ({2}:{3})", PrefixString(), Name, HostName, Port);
        }

        public override bool CanBeRemoved
        {
            get { return true; }
        }

        [LocalizableCategory("TCPAESClientCategory")]
        [LocalizableDisplayName("TCPClientHostNameDisplayName")]
        public string HostName
        {
            get { return _hostName; }
            set
            {
                if (_hostName == value)
                    return;
                _hostName = value;
                RaisePropertyChanged("HostName");
            }
        }

        [LocalizableCategory("TCPAESClientCategory")]
        [LocalizableDisplayName("TCPClientPortDisplayName")]
        public int Port
        {
            get { return _port; }
            set
            {
                if (_port == value)
                    return;
                _port = value;
                RaisePropertyChanged("Port");
            }
        }

        /// <summary>
        /// Get or set the XPort's MAC address, from which the AES key is made.
        /// </summary>
        [LocalizableCategory("TCPAESClientCategory")]
        [LocalizableDisplayName("TCPClientMACDisplayName")]
        public byte[] MACAddress
        {
            get { return _macAddress; }
            set
            {
                // Unlike the other setters, this one does not compare values first, so it raises a
                // notification on every set, even when the same array is set again.
                _macAddress = value;
                RaisePropertyChanged("MACAddress");
            }
        }

        public override Stream.Connection GetStream()
        {
            return new Stream.AESTCPClient(this);
        }

        /// <summary>
        /// A connect that times out, is refused or breaks becomes GetStreamException.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (Exception exc)
            {
                // Any other exception is rethrown unchanged by the bare throw, which keeps its
                // stack trace.
                if (exc is TimeoutException || exc is SocketException || exc is IOException)
                {
                    throw new GetStreamException(exc.Message, Strings.TCPAESClientConnectionName, exc);
                }
                throw;
            }
        }

        public bool Equals(AESTCPClient other)
        {
            // Name and MAC address are not compared, so two entries with the same host and port
            // but different MACs count as equal. Host names are compared case-sensitively.
            return other != null && other.HostName == HostName && other.Port == Port;
        }

        public override bool Equals(ConnectionData other)
        {
            // The exact type check keeps a subclass instance from being equal to this type.
            return other != null && other.GetType() == typeof(AESTCPClient) && Equals((AESTCPClient)other);
        }
    }
}
