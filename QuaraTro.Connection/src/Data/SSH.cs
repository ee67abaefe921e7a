/*
 * Holds the host, port, user, key file and start command of an SSH connection entry and turns them
 * into a live shell stream. Each setter with a backing field raises a change notification only
 * when the value really changes. Equality compares host, port, user and key file only.
 * TryGetStream wraps authentication, socket and missing-file failures from GetStream in a
 * GetStreamException.
 */
using System;
using QuaraTro.Connection.Stream;

namespace QuaraTro.Connection.Data
{
    [Serializable]
    [LocalizableDisplayName("SecureShellConnectionName")]
    public class SSH : ConnectionData, IEquatable<SSH>
    {
        #region Fields
        private string _hostName;
        private int _port;
        private string _userName;
        #endregion

        #region Construction and Disposal

        /// <summary>
        /// Placeholder values go through the properties, so each raises a change notification;
        /// PrivateKeyFile and Command stay null until set.
        /// </summary>
        public SSH()
        {
            HostName = "hostname";
            UserName = "username";
            Port = 22;
        }

        #endregion

        #region Overridden ConnectionData

        /// <summary>
        /// Get a display text with name, user, host and port.
        /// </summary>
        /// <returns>Display text.</returns>
        public override string ToString()
        {
            // Example: Name "box", user "me", host "h", port 22 gives the prefix text followed by
            // "box (me@h:22)".
            return String.Format("{0}{1} ({2}@{3}:{4})", PrefixString(), Name, UserName, HostName, Port);
        }

        /// <summary>
        /// Get whether the SSH connection can be removed.
        /// </summary>
        public override bool CanBeRemoved
        {
            // SSH entries can always be removed.
            get { return true; }
        } 
        #endregion

        #region Public Proprties

        /// <summary>
        /// Get or set host name.
        /// </summary>
        [LocalizableDisplayName("SecureShellHostNameDisplayName")]
        [LocalizableCategory("SecureShellCategory")]
        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                // String equality here is by value, so assigning the same text raises no
                // notification.
                if (_hostName == value)
                {
                    return;
                }

                _hostName = value;
                RaisePropertyChanged("HostName");
            }
        }

        /// <summary>
        /// Get or set port.
        /// </summary>
        [LocalizableDisplayName("SecureShellPortDisplayName")]
        [LocalizableCategory("SecureShellCategory")]
        public int Port
        {
            get
            {
                return _port;
            }
            set
            {
                // Setting the current port again is ignored, so listeners see only real changes.
                if (_port == value)
                {
                    return;
                }
                _port = value;
                RaisePropertyChanged("Port");
            }
        }

        /// <summary>
        /// Get or set user name.
        /// </summary>
        [LocalizableCategory("SecureShellCategory")]
        [LocalizableDisplayName("SecureShellUserNameDisplayName")]
        public string UserName
        {
            get 
            {
                return _userName;
            }
            set 
            {
                if (_userName == value)
                {
                    return;
                }

                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Get or setpath to private key file.
        /// </summary>
        [LocalizableCategory("SecureShellCategory")]
        [LocalizableDisplayName("SecureShellPrivateKeyFileDisplayName")]
        public string PrivateKeyFile { get; set; }

        /// <summary>
        /// Get or set command started in the shell.
        /// </summary>
        [LocalizableDisplayName("SecureShellCommandDisplayName")]
        [LocalizableCategory("SecureShellCategory")]
        public string Command { get; set; }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Get SSH data stream connection.
        /// </summary>
        /// <returns>The data stream instance</returns>
        public override Stream.Connection GetStream()
        {
            return new Stream.SSH(this);
        }

        /// <summary>
        /// Name and Command are not compared, so two entries differing only in those count as
        /// equal; a null argument gives false.
        /// </summary>
        public bool Equals(SSH other)
        {
            return other != null &&
                other.HostName == HostName &&
                other.Port == Port &&
                other.UserName == UserName &&
                other.PrivateKeyFile == PrivateKeyFile;
        }

        public override bool Equals(ConnectionData other)
        {
            if (other == null)
                return false;

            // The exact type check keeps a subclass instance from comparing equal to a plain SSH
            // entry.
            return other.GetType() == typeof(SSH) && Equals((SSH) other);
        }
        /// <summary>
        /// GetStream connects and starts the shell right away, so connection failures surface here.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (Exception exc)
            {
                // Only these three exception types are wrapped; any other exception is rethrown
                // unchanged by the bare throw, which keeps its stack trace.
                if (exc is Renci.SshNet.Common.SshAuthenticationException ||
                    exc is System.Net.Sockets.SocketException ||
                    exc is System.IO.FileNotFoundException)
                {
                    // The original exception becomes the inner exception, and the localized
                    // connection type name tells the caller which kind of connection failed.
                    throw new GetStreamException(exc.Message, Strings.SecureShellConnectionName, exc);
                }
                throw;
            }
        }
        #endregion
    }
}
