/*
 * Describes a listening TCP endpoint as connection data with one editable port. GetStream passes
 * it to Stream.TCPServer, and equality depends only on the port.
 */
using System;
using System.Net.Sockets;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// This program listens on a port and the device connects to it.
    /// </summary>
    [Serializable]
    [LocalizableDisplayName("TCPServerConnectionName")]
    public class TCPServer : ConnectionData, IEquatable<TCPServer>
    {
        private int _port;

        public TCPServer()
        {
            // Set through the property, so a change notification is raised.
            Port = 10001;
        }

        public override string ToString()
        {
            // Example: port 10001 gives the prefix and Name followed by " (:10001)".
            return String.Format("{0}{1} (:{2})", PrefixString(), Name, Port);
        }

        public override bool CanBeRemoved
        {
            get { return true; }
        }

        [LocalizableCategory("TCPServerCategory")]
        [LocalizableDisplayName("TCPServerPortDisplayName")]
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

        public override Stream.Connection GetStream()
        {
            return new Stream.TCPServer(this);
        }

        /// <summary>
        /// A port that cannot be listened on becomes GetStreamException.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (SocketException exc)
            {
                // Only SocketException is converted; any other exception propagates as it is.
                throw new GetStreamException(exc.Message, Strings.TCPServerConnectionName, exc);
            }
        }

        public bool Equals(TCPServer other)
        {
            // Equality is by port alone, so two entries on the same port count as one.
            return other != null && other.Port == Port;
        }

        public override bool Equals(ConnectionData other)
        {
            return other != null && other.GetType() == typeof(TCPServer) && Equals((TCPServer)other);
        }
    }
}
