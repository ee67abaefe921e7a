// Stand-in for the FTDI D2XX driver wrapper FTD2XX_NET (not served; the real one loads the
// Windows driver DLL). A device, so a plain stand-in: the driver answers, but no device is
// attached, so nothing can be opened. Only the members the program calls.
using System.Threading;

namespace FTD2XX_NET
{
    /// <summary>
    /// One FTDI device handle, as the driver wrapper offers it.
    /// </summary>
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_232R = 5,
        }

        public static class FT_EVENTS
        {
            public const uint FT_EVENT_RXCHAR = 1;
        }

        public static class FT_PURGE
        {
            public const uint FT_PURGE_RX = 1;
            public const uint FT_PURGE_TX = 2;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
            public string SerialNumber;
            public string Description;
        }

        /// <summary>
        /// No device is attached.
        /// </summary>
        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 0;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        // Nothing is ever open, so every call on the handle fails.
        public FT_STATUS SetBaudRate(uint baudRate) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetDataCharacteristics(byte dataBits, byte stopBits, byte parity) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetFlowControl(ushort flowControl, byte xon, byte xoff) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetBreak(bool enable) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetCharacters(byte eventChar, bool eventCharEnable, byte errorChar, bool errorCharEnable) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetLatency(byte latency) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS SetEventNotification(uint eventMask, EventWaitHandle eventHandle) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS Purge(uint purgeMask) { return FT_STATUS.FT_DEVICE_NOT_OPENED; }
        public FT_STATUS Close() { return FT_STATUS.FT_DEVICE_NOT_OPENED; }

        public FT_STATUS GetRxBytesAvailable(ref uint rxQueue)
        {
            rxQueue = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }
    }
}
