using System;
using System.ComponentModel;
using QuaraTro.Properties;
using QuaraTro.Connection.Stream;
using System.Net.Sockets;

namespace QuaraTro.Connection.Data {
    /// <summary>
    /// Base class for all data that can be used to establish a particular connection.
    /// </summary>
    [Serializable]
    public abstract class ConnectionData : INotifyPropertyChanged, IEquatable<ConnectionData> {
        /// <summary>
        /// An exception indicating that an attempt to establish a connection
        /// failed.
        /// </summary>
        public class GetStreamException : Exception {
            /// <summary>
            /// Set only by the constructors and readable by handlers alongside the message.
            /// </summary>
            public string Subject {
                get;
                private set;
            }
            public GetStreamException(string message, string subject)
                : base(message) {
                Subject = subject;
            }
            public GetStreamException(string message, string subject, Exception innerException)
                : base(message, innerException) {
                Subject = subject;
            }
        }

        /// <summary>
        /// Takes no arguments; subscribers must query the instance for the new state.
        /// </summary>
        public delegate void DiscoveryDataChangedHandler();

        /// <summary>
        /// Establishes a connection synchronously. Throws GetStreamException
        /// if a connection cannot be established.
        /// </summary>
        /// <returns></returns>
        public abstract Connection.Stream.Connection GetStream();

        /// <summary>
        /// Establishes a connection synchronously. A failure to connect that the connection
        /// kind knows becomes GetStreamException, which its callers catch.
        /// </summary>
        /// <returns></returns>
        public abstract Connection.Stream.Connection TryGetStream();

        public abstract bool Equals(ConnectionData other);

        public override string ToString() {
            // Returns Name as it stands, so it is null if Name was set to null.
            return Name;
        }

        /// <summary>
        /// The (user-configurable) name of this ConnectionData instance.
        /// </summary>
        [LocalizableDisplayName("NameDisplayName")]
        [LocalizableCategory("GeneralProperties")]
        [LocalizableDescription("NameDescription")]
        public string Name {
            get {
                return _name;
            }
            set {
                // Assigning the current value returns early, so listeners are notified only on a
                // real change. This string comparison is by value.
                if (_name == value) {
                    return;
                }
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// The prefix for the name of this ConnectionData instance, made of
        /// special characters to highlight its status.
        /// </summary>
        /// <returns></returns>
        public string PrefixString() {
            // Absence is checked first, so an entry that is both unavailable and auto-connect
            // shows "(X) ", not "(*) ". Each prefix ends in a space so it can be placed directly
            // before the name.
            if (!Present) {
                return "(X) ";
            }
            if (Auto) {
                return "(*) ";
            }
            return "";
        }

        /// <summary>
        /// This value indicates if the ConnectionData instance has been
        /// discovered, and thus can be used to establish a connection.
        /// </summary>
        [ReadOnly(true)]
        [LocalizableCategory("GeneralProperties")]
        [LocalizableDescription("PresentDescription")]
        [LocalizableDisplayName("PresentDisplayName")]
        [TypeConverter(typeof(QuaraTro.Properties.YesNoConverter))]
        public bool Present {
            get {
                return _present;
            }
            set {
                // Same early return as Name: raises PropertyChanged only when availability
                // actually flips.
                if (_present == value) {
                    return;
                }

                _present = value;
                RaisePropertyChanged("Present");
            }
        }

        /// <summary>
        /// This value indicates if the ConnectionData can be removed by the
        /// user from a #ConnectionDataList.
        /// </summary>
        [Browsable(false)]
        public virtual bool CanBeRemoved {
            // The base type always reports false; derived types override this to allow removal.
            get {
                return false;
            }
        }

        /// <summary>
        /// If true, the ConnectionData instance should be used for
        /// automatically establishing a connection.
        /// </summary>
        [LocalizableCategory("GeneralProperties")]
        [LocalizableDisplayName("AutoDisplayName")]
        [LocalizableDescription("AutoDescription")]
        [TypeConverter(typeof(QuaraTro.Properties.EnabledDisabledConverter))]
        public bool Auto {
            get {
                return _auto;
            }
            set {
                // Same early return as Name: raises PropertyChanged only when the flag actually
                // changes.
                if (_auto == value) {
                    return;
                }

                _auto = value;
                RaisePropertyChanged("Auto");
            }
        }

        /// <summary>
        /// An event that other objects of the application can subscribe to in
        /// order to be notified when property values in the ConnectionData
        /// object have changed.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (param0, param1) => { };

        /// <summary>
        /// Call this method from a descendant class whenever property values
        /// have changed in order to notify subscribers of PropertyChanged.
        /// </summary>
        /// <param name="info"></param>
        protected void RaisePropertyChanged(string info) {
            // Relies on the no-op handler assigned at the declaration, so no null check is made
            // before the event is raised.
            PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// An event that other objects of the application can subscribe to in
        /// order to be notified when discovery data necessary to establish the
        /// connection denoted by this ConnectionData object have changed.
        /// </summary>
        public event DiscoveryDataChangedHandler DiscoveryDataChanged = () => { };

        /// <summary>
        /// Call this method from a descendant class whenever discovery
        /// data has changed.
        /// </summary>
        protected void RaiseDiscoveryDataChanged() {
            // Relies on the no-op handler assigned at the declaration. Listeners learn only that
            // something changed, not what.
            DiscoveryDataChanged();
        }

        // Private fields.

        private bool _present = true;
        /// <summary>
        /// New instances start with the localized placeholder name, present, and with auto-connect
        /// off.
        /// </summary>
        private string _name = Strings.NoName;
        private bool _auto;
    }
}
