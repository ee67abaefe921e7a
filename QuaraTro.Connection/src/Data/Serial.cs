using System;
using System.IO;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// A serial (COM) port, found by the serial discovery.
    /// </summary>
    [Serializable]
    public class Serial : ConnectionData, IEquatable<Serial>
    {
        private int _number;
        private string _deviceName;
        private int _baudRate;

        /// <summary>
        /// Get or set the baud rate that new serial connections start with.
        /// </summary>
        public static int DefaultBaudRate { get; set; } = 9600;

        public Serial()
        {
            BaudRate = DefaultBaudRate;
        }

        public override string ToString()
        {
            return String.Format("{0}{1} ({2})", PrefixString(), Name, DeviceName);
        }

        /// <summary>
        /// Get or set the number n of the port COMn.
        /// </summary>
        [LocalizableCategory("SerialPortCategory")]
        [LocalizableDisplayName("SerialPortNumberDisplayName")]
        [LocalizableDescription("SerialPortNumberDescription")]
        public int Number
        {
            get { return _number; }
            set
            {
                if (_number == value)
                    return;
                _number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Get or set the device name the system gives the port.
        /// </summary>
        [LocalizableCategory("SerialPortCategory")]
        [LocalizableDisplayName("SerialPortDeviceNameDisplayName")]
        [LocalizableDescription("SerialPortDeviceNameDescription")]
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                if (_deviceName == value)
                    return;
                _deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        [LocalizableCategory("SerialPortCategory")]
        [LocalizableDisplayName("SerialPortBaudRateDisplayName")]
        [LocalizableDescription("SerialPortBaudRateDescription")]
        public int BaudRate
        {
            get { return _baudRate; }
            set
            {
                if (_baudRate == value)
                    return;
                _baudRate = value;
                RaisePropertyChanged("BaudRate");
            }
        }

        public override Stream.Connection GetStream()
        {
            return new Stream.Serial(this);
        }

        /// <summary>
        /// A port that cannot be opened (missing, in use, or not supported by the platform) becomes
        /// GetStreamException.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (Exception exc)
            {
                if (exc is IOException || exc is UnauthorizedAccessException ||
                    exc is ArgumentException || exc is NotImplementedException)
                {
                    throw new GetStreamException(Strings.ErrorCouldNotOpenSerialPort, Strings.SerialPortCategory, exc);
                }
                throw;
            }
        }

        /// <summary>
        /// Ports are the same when their numbers are.
        /// </summary>
        public bool Equals(Serial other)
        {
            return other != null && other.Number == Number;
        }

        public override bool Equals(ConnectionData other)
        {
            return other != null && other.GetType() == typeof(Serial) && Equals((Serial)other);
        }
    }
}
