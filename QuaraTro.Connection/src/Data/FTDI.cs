using System;
using System.IO;

namespace QuaraTro.Connection.Data
{
    /// <summary>
    /// An FTDI USB device, found by the FTDI discovery and opened by its serial number.
    /// </summary>
    [Serializable]
    public class FTDI : ConnectionData, IEquatable<FTDI>
    {
        private string _serialNumber;
        private string _deviceName;
        private int _baudRate;

        /// <summary>
        /// Get or set the baud rate that new FTDI connections start with.
        /// </summary>
        public static int DefaultBaudRate { get; set; } = 9600;

        public FTDI()
        {
            BaudRate = DefaultBaudRate;
        }

        public override string ToString()
        {
            return String.Format("{0}{1} ({2} {3})", PrefixString(), Name, DeviceName, SerialNumber);
        }

        [LocalizableCategory("FTDIPortCategory")]
        [LocalizableDisplayName("FTDIPortSerialNumberDisplayName")]
        [LocalizableDescription("FTDIPortSerialNumberDescription")]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber == value)
                    return;
                _serialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }

        [LocalizableCategory("FTDIPortCategory")]
        [LocalizableDisplayName("FTDIPortDeviceNameDisplayName")]
        [LocalizableDescription("FTDIPortDeviceNameDescription")]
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

        [LocalizableCategory("FTDIPortCategory")]
        [LocalizableDisplayName("FTDIPortBaudRateDisplayName")]
        [LocalizableDescription("FTDIPortBaudRateDescription")]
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
            return new Stream.FTDI(this);
        }

        /// <summary>
        /// The stream throws IOException when the device cannot be opened and
        /// InvalidOperationException when a setting fails; both become GetStreamException.
        /// </summary>
        public override Stream.Connection TryGetStream()
        {
            try
            {
                return GetStream();
            }
            catch (Exception exc)
            {
                if (exc is IOException || exc is InvalidOperationException)
                {
                    throw new GetStreamException(Strings.ErrorCouldNotOpenFTDIPort, Strings.FTDIPortCategory, exc);
                }
                throw;
            }
        }

        /// <summary>
        /// Devices are the same when their serial numbers are.
        /// </summary>
        public bool Equals(FTDI other)
        {
            return other != null && other.SerialNumber == SerialNumber;
        }

        public override bool Equals(ConnectionData other)
        {
            return other != null && other.GetType() == typeof(FTDI) && Equals((FTDI)other);
        }
    }
}
