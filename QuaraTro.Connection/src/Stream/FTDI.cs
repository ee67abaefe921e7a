/*
 * Drives an FTDI USB serial device, opened by serial number, through the FTD2XX_NET wrapper. The
 * constructor configures the line and starts a thread that waits on the driver's receive-character
 * event and raises DataReceived for each signal. Reads and writes go straight to the driver, with
 * no queue in this class. ClosePort stops that thread before closing the device, and a non-OK
 * status during setup or writing becomes an exception.
 */
using System;
using System.IO.Ports;
using System.Threading;
using FTD2XX_NET;
using QuaraTro.Connection.Data;

namespace QuaraTro.Connection.Stream
{
    public sealed class FTDI : Connection
    {
        private readonly QuaraTro.Connection.Data.FTDI _data;
        private FTD2XX_NET.FTDI _ftdi;
        private uint _rxTimeout;
        private uint _txTimeout;

        private AutoResetEvent _rxCharEvent;
        private AutoResetEvent _exitThreadEvent;
        private Thread _rxCharThread;

        public FTDI(ConnectionData data) : base(data)
        {
            // data
            _data = data as QuaraTro.Connection.Data.FTDI;
            
            // device control
            _ftdi = new FTD2XX_NET.FTDI();
            var status = _ftdi.OpenBySerialNumber(_data.SerialNumber);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new System.IO.IOException();

            // Waits 200 ms after opening, then purges receive data, so reads start from an empty
            // input buffer.
            Thread.Sleep(200);

            ClearInQueue();

            // device settings
            status = _ftdi.SetBaudRate((uint) _data.BaudRate);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();

            // 8 data bits; stop bits and parity are passed as 0.
            status = _ftdi.SetDataCharacteristics((byte) 8, (byte) 0, (byte) 0);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();

            // no flow control, xonxoff
            status = _ftdi.SetFlowControl(0, 0x11, 0x13);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();

            status = _ftdi.SetBreak(false);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();

            // Event and error characters are disabled.
            status = _ftdi.SetCharacters((byte)0, false, 0, false);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();

            // Latency timer of 1 ms, the interval after which the device passes on a partly filled
            // buffer.
            status = _ftdi.SetLatency(1);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();
            
            // rx thread waiting for incoming traffic
            setTimeout(0, 0);
            _rxCharEvent = new AutoResetEvent(false);
            _exitThreadEvent = new AutoResetEvent(false);
            // The driver sets _rxCharEvent when characters arrive; the thread below turns each
            // signal into DataReceived.
            status = _ftdi.SetEventNotification(FTD2XX_NET.FTDI.FT_EVENTS.FT_EVENT_RXCHAR, _rxCharEvent);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();

            _rxCharThread = new Thread(rxCharThread);
            _rxCharThread.Name = "Rx char thread";
            _rxCharThread.Start();
        }

        private void rxCharThread()
        {
            // The exit event comes first because WaitAny reports the lowest signalled index, so a
            // close request wins even when data is also pending.
            WaitHandle[] waitHandles = new WaitHandle[] { _exitThreadEvent, _rxCharEvent };
            while (true)
            {
                int res = WaitHandle.WaitAny(waitHandles);
                if (res == 0)
                    return; 
                RaiseDataReceived();
            }
        }

        /// <summary>
        /// The thread is stopped and joined before the device closes, so no DataReceived is raised
        /// for a closed handle.
        /// </summary>
        public override void ClosePort()
        {
            _exitThreadEvent.Set();
            _rxCharThread.Join();
            
            _ftdi.Close();
        }

        /// <summary>
        /// Purges both directions with one driver call instead of the base class's two.
        /// </summary>
        public override void ClearQueues()
        {
            _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
        }


        public override void ClearInQueue()
        {
            _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX);
        }

        public override void ClearOutQueue()
        {
            _ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
        }

        public override int InQueueLength
        {
            get
            {
                uint rxBytes = 0;
                _ftdi.GetRxBytesAvailable(ref rxBytes);
                return (int)rxBytes;
            }
        }

        /// <summary>
        /// Does not wait on ReadEvent as the base does. A read returning no byte throws
        /// TimeoutException, which is checked before the status; a non-OK status with one byte read
        /// gives -1.
        /// </summary>
        public override int ReadByte()
        {
            byte[] byteBuffer = new byte[1];
            uint bytesRead = 0;
            
            // Seems Read() never get a Timeout. So we catch if bytesRead < byteBuffer.Lenght
            FTD2XX_NET.FTDI.FT_STATUS status = _ftdi.Read(byteBuffer, (UInt32)1, ref bytesRead);
            
            if(bytesRead != 1)
                throw new TimeoutException();

            if(status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                return -1;
            
            return byteBuffer[0];
        }

        // read data from device
        public override int Read(byte[] buffer, int offset, int count)
        {
            uint bytesRead = 0;
            var byteBuffer = new byte[count];

            // Reads into a temporary array and throws TimeoutException unless exactly count bytes
            // came back, so a normal return always equals count.
            FTD2XX_NET.FTDI.FT_STATUS status = _ftdi.Read(byteBuffer, (UInt32)count, ref bytesRead);

            if(bytesRead != count)
                throw new TimeoutException();

            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();
            
            byteBuffer.CopyTo(buffer, offset);

            return (int)bytesRead;
        }

        // write data to device
        public override void Write(byte[] frame)
        {
            uint bytesWritten = 0;           
            FTD2XX_NET.FTDI.FT_STATUS status = _ftdi.Write(frame, frame.Length, ref bytesWritten);
            // A short write counts as failure just like a non-OK status.
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK || bytesWritten != frame.Length)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// setTimeoutRx and setTimeoutTx change one timeout and pass the remembered other value
        /// through setTimeout.
        /// </summary>
        private void setTimeoutRx(uint timeout)
        {
            setTimeout(timeout, _txTimeout);
        }

        private void setTimeoutTx(uint timeout)
        {
            setTimeout(_rxTimeout, timeout);
        }

        // set rx/tx buffer based timeouts
        // rx/tx timeout = 0 --> no timeout
        private void setTimeout(uint rxTimeout, uint txTimeout)
        {
            FTD2XX_NET.FTDI.FT_STATUS status = _ftdi.SetTimeouts(rxTimeout, txTimeout);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                throw new InvalidOperationException();
            // Stored only after the driver has accepted them.
            _rxTimeout = rxTimeout;
            _txTimeout = txTimeout;
        }
    }
}
