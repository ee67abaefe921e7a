/*
 * Describes a device reached over TCP by host name and port, along with the MAC address that a
 * discovery pass reported. The property setters raise change notifications. GetStream opens the
 * stream for this entry, and TryGetStream turns connect failures into GetStreamException. Two
 * entries count as the same device when their host name and port match, and discovery relies on
 * this to tell known devices from new ones.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// A device reached over plain TCP, e.g. an XPort tunnel (port 10001).
    /// </summary>
    [Serializable]
    [LocalizableDisplayName("TCPClientConnectionName")]
    public class TCPClient : ConnectionData, IEquatable<TCPClient>
    {
        private string _hostName;
        private int _port;
        private byte[] _macAddress;

        /// <summary>
        /// Defaults give a new entry a placeholder host and the XPort tunnel port, so the editor
        /// shows something to overwrite.
        /// </summary>
        public TCPClient()
        {
            HostName = "hostname";
            Port = 10001;
        }

        public override string ToString()
        {
            return String.Format("{0}{1} ({2}:{3})", PrefixString(), Name, HostName, Port);
        }

        public override bool CanBeRemoved
        {
            get { return true; }
        }

        [LocalizableCategory("TCPClientCategory")]
        [LocalizableDisplayName("TCPClientHostNameDisplayName")]
        public string HostName
        {
            get { return _hostName; }
            set
            {
                // Assigning an equal value returns before RaisePropertyChanged, so listeners hear
                // only of real changes.
                if (_hostName == value)
                    return;
                _hostName = value;
                RaisePropertyChanged("HostName");
            }
        }

        [LocalizableCategory("TCPClientCategory")]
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
        /// Get or set the MAC address the XPort discovery reported.
        /// </summary>
        [LocalizableCategory("TCPClientCategory")]
        [LocalizableDisplayName("TCPClientMACDisplayName")]
        public byte[] MACAddress
        {
            get { return _macAddress; }
            set
            {
                // This setter has no equality test, so every assignment raises the change, even
                // when it is the same array.
                _macAddress = value;
                RaisePropertyChanged("MACAddress");
            }
        }

        public override Stream.Connection GetStream()
        {
            return new Stream.TCPClient(this);
        }

        /// <summary>
        /// A connect that times out or is refused becomes GetStreamException.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (Exception exc)
            {
                if (exc is TimeoutException || exc is SocketException || exc is IOException)
                {
                    // The wrapped exception's own message is passed on, whereas Serial and FTDI
                    // use fixed texts.
                    throw new GetStreamException(exc.Message, Strings.TCPClientConnectionName, exc);
                }
                throw;
            }
        }

        public bool Equals(TCPClient other)
        {
            // MACAddress is not compared, and host names are compared as exact strings. For
            // example, "Host" and "host" on port 10001 are different devices.
            return other != null && other.HostName == HostName && other.Port == Port;
        }

        public override bool Equals(ConnectionData other)
        {
            // The exact type test means an instance of a derived type never equals a TCPClient
            // here.
            return other != null && other.GetType() == typeof(TCPClient) && Equals((TCPClient)other);
        }
    }
}
