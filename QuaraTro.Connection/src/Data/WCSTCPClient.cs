/*
 * Turns a device serial into a live stream in three steps. It gets WCS credentials from
 * LoginStore, asks the server at Server:Port for the device's connection descriptor, then builds a
 * TCPClient or AESTCPClient from the returned IP, port and MAC and opens its stream. Credentials
 * are cleared from the store when the server rejects them and saved once the request succeeds.
 * LastIP records the last address the server gave. _encryptionFixed is not serialized and lets the
 * caller lock UseEncryption. Equality is by server, port and device serial.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using QuaraTro.Login;
using QuaraTro.Utilities;
using WcsClientApi;
using WcsService.Model.DTO;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// A device whose address the WCS client server knows: the server is asked for the device's
    /// IP, port and MAC address by its serial, then the device is reached over TCP, or over AES
    /// TCP when encryption is used.
    /// </summary>
    [Serializable]
    [LocalizableDisplayName("WCSTCPClientConnectionName")]
    public class WCSTCPClient : ConnectionData, IEquatable<WCSTCPClient>
    {
        private string _server;
        private int _port;
        private string _username;
        private uint _deviceSerial;
        private string _lastIP;
        private bool _useEncryption;
        /// <summary>
        /// Because it is not serialized, a deserialized entry starts unlocked until
        /// SetAllowConfiguringEncryption(false) is called again.
        /// </summary>
        [NonSerialized]
        private bool _encryptionFixed;

        public WCSTCPClient()
        {
            // Username and DeviceSerial start as null and 0.
            Server = "localhost";
            Port = 10778;
        }

        public override string ToString()
        {
            return String.Format("{0}{1} ({2} @ {3})", PrefixString(), Name, DeviceSerial, Server);
        }

        public override bool CanBeRemoved
        {
            get { return true; }
        }

        [LocalizableCategory("WCSTCPClientCategory")]
        [LocalizableDisplayName("WCSTCPClientServerDisplayName")]
        public string Server
        {
            get { return _server; }
            set
            {
                if (_server == value)
                    return;
                _server = value;
                RaisePropertyChanged("Server");
            }
        }

        [LocalizableCategory("WCSTCPClientCategory")]
        [LocalizableDisplayName("WCSTCPClientPortDisplayName")]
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

        [LocalizableCategory("WCSTCPClientCategory")]
        [LocalizableDisplayName("WCSTCPClientUsernameDisplayName")]
        public string Username
        {
            get { return _username; }
            set
            {
                if (_username == value)
                    return;
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

        [LocalizableCategory("WCSTCPClientCategory")]
        [LocalizableDisplayName("WCSTCPClientDeviceSerialDisplayName")]
        public uint DeviceSerial
        {
            get { return _deviceSerial; }
            set
            {
                if (_deviceSerial == value)
                    return;
                _deviceSerial = value;
                RaisePropertyChanged("DeviceSerial");
            }
        }

        /// <summary>
        /// Get the IP address the server gave for the device last time.
        /// </summary>
        [ReadOnly(true)]
        [LocalizableCategory("WCSTCPClientCategory")]
        [LocalizableDisplayName("WCSTCPClientLastIPDisplayName")]
        public string LastIP
        {
            // Holds null until the first successful lookup; while null, the localized unknown text
            // is shown instead.
            get { return _lastIP ?? Strings.WCSTCPClientIPUnknown; }
            private set
            {
                _lastIP = value;
                RaisePropertyChanged("LastIP");
            }
        }

        /// <summary>
        /// Get or set whether the device is reached over AES TCP. A change is ignored while
        /// SetAllowConfiguringEncryption(false) holds the value fixed.
        /// </summary>
        [LocalizableCategory("WCSTCPClientCategory")]
        [LocalizableDisplayName("WCSTCPClientUseEncryptionDisplayName")]
        [TypeConverter(typeof(QuaraTro.Properties.YesNoConverter))]
        public bool UseEncryption
        {
            get { return _useEncryption; }
            set
            {
                if (_encryptionFixed || _useEncryption == value)
                    return;
                _useEncryption = value;
                RaisePropertyChanged("UseEncryption");
            }
        }

        public void SetAllowConfiguringEncryption(bool allow)
        {
            // Passing false locks UseEncryption at its current value; passing true releases it.
            _encryptionFixed = !allow;
        }

        /// <summary>
        /// Asks for the WCS login (a stored one is used without asking), asks the server for the
        /// device's address and opens the stream to it.
        /// </summary>
        public override Stream.Connection GetStream()
        {
            // The subject is chosen first so that every error below names the connection kind the
            // user picked.
            string subject = UseEncryption ? Strings.WCSAESTCPClientConnectionName : Strings.WCSTCPClientConnectionName;
            string username = Username;
            string password = string.Empty;
            // Username and password are passed by ref and may come back filled from the store. A
            // false result aborts without an inner exception.
            if (!LoginStore.GetLogin(null, Strings.ServerLoginTitle, null, "WCS", ref username, ref password, true))
            {
                throw new GetStreamException(Strings.WCSTCPClientErrorCouldNotConnect, subject);
            }
            // Keeps the name that was used, so it is filled in next time; a notification is raised
            // only if it changed.
            Username = username;

            SendRequestDeviceConnectionDescriptorDto device;
            try
            {
                var connection = new WcsClientApi.Connection(String.Format("http://{0}:{1}/", Server, Port), username, password, true);
                device = new CommandService(connection).SendRequestDeviceConnectionString(
                    new SendRequestDeviceConnectionDescriptor { DeviceSerial = DeviceSerial });
            }
            catch (NotAuthorizedException exc)
            {
                // Rejected credentials are dropped from the store, so the next call asks for them
                // again.
                LoginStore.ClearUserLogin("WCS", username);
                throw new GetStreamException(Strings.WCSTCPClientErrorCouldNotConnect, subject, exc);
            }
            catch (Exception exc)
            {
                throw new GetStreamException(Strings.WCSTCPClientErrorCouldNotConnect, subject, exc);
            }
            // The password is stored only after the server has accepted the request.
            LoginStore.SetPasswordForUser("WCS", username, password);

            // A null or empty IP aborts before LastIP is set, so LastIP keeps its previous value.
            if (device == null || String.IsNullOrEmpty(device.Ip))
            {
                throw new GetStreamException(Strings.WCSTCPClientErrorCouldNotRetrieveIP, subject);
            }
            LastIP = device.Ip;
            // Port 10001 is used when the server gives no port.
            int port = device.Port ?? 10001;

            if (UseEncryption)
            {
                if (String.IsNullOrEmpty(device.Mac))
                {
                    throw new GetStreamException(Strings.ErrorWCSAESRequiresMACAddress, subject);
                }
                // Colons and dashes are removed first: "aa-bb-cc-dd-ee-ff" becomes "aabbccddeeff"
                // before it is passed to Converter.HexStr2Bytes.
                var mac = Converter.HexStr2Bytes(device.Mac.Replace(":", "").Replace("-", ""));
                // The data objects built here take over this entry's Name and exist only to open
                // the stream; they are not kept.
                return new Stream.AESTCPClient(new AESTCPClient(device.Ip, port, mac) { Name = Name });
            }
            return new Stream.TCPClient(new TCPClient { Name = Name, HostName = device.Ip, Port = port });
        }

        /// <summary>
        /// A device connect that times out, is refused or breaks becomes GetStreamException too.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (Exception exc)
            {
                // Server failures are already wrapped inside GetStream, so these exceptions come
                // from opening the stream to the device itself.
                if (exc is TimeoutException || exc is SocketException || exc is IOException)
                {
                    throw new GetStreamException(exc.Message, UseEncryption ? Strings.WCSAESTCPClientConnectionName : Strings.WCSTCPClientConnectionName, exc);
                }
                throw;
            }
        }

        public bool Equals(WCSTCPClient other)
        {
            // Username, UseEncryption and LastIP are left out of the comparison. Server names are
            // compared case-sensitively.
            return other != null && other.Server == Server && other.Port == Port && other.DeviceSerial == DeviceSerial;
        }

        public override bool Equals(ConnectionData other)
        {
            return other != null && other.GetType() == typeof(WCSTCPClient) && Equals((WCSTCPClient)other);
        }
    }
}
