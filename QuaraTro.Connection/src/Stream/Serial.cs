/*
 * Wraps a SerialPort as a Connection on the configured COM number and baud rate, with 8 data bits,
 * no parity, one stop bit and no handshake. The constructor opens the port, discards what arrived
 * in the first 200 ms, and only then passes incoming characters on as DataReceived. Every port
 * call runs through ErrorHandler, so a failure first raises the connection error and is then
 * rethrown to the caller.
 */
using System;
using System.IO.Ports;
using System.Threading;
using QuaraTro.Connection.Data;

namespace QuaraTro.Connection.Stream
{
    public sealed class Serial : Connection
    {
        private readonly SerialPort mPort;

        public Serial(ConnectionData data) : base(data)
        {
            // data must be a Data.Serial; for any other type the as-cast gives null and reading
            // Number throws.
            QuaraTro.Connection.Data.Serial serialData = data as QuaraTro.Connection.Data.Serial;
            // Timeouts of -1 let reads and writes wait without limit, and a threshold of 1 raises
            // DataReceived as soon as one byte is waiting.
            mPort = new SerialPort
                        {
                            PortName = String.Format("COM{0}", serialData.Number),
                            BaudRate = serialData.BaudRate,
                            DataBits = 8,
                            Parity = Parity.None,
                            StopBits = StopBits.One,
                            Handshake = Handshake.None,
                            ReadTimeout = -1,
                            WriteTimeout = -1,
                            ReceivedBytesThreshold = 1
                        };

            mPort.Open();
            Thread.Sleep(200); // wait 200 ms before the buffer is cleared
            // Bytes that came in before or during the pause are discarded, so the first read
            // starts with new data.
            ClearInQueue();

            // The handler is attached after the clear, so the discarded bytes raise no
            // DataReceived.
            mPort.DataReceived += PortDataReceived;
        }

        public override void ClosePort()
        {
            VoidErrorHandler(mPort.Close);
        }

        public override void ClearInQueue()
        {
            VoidErrorHandler(mPort.DiscardInBuffer);
        }


        public override void ClearOutQueue()
        {
            VoidErrorHandler(mPort.DiscardOutBuffer);
        }

        public override int InQueueLength
        {
            get { return ErrorHandler(() => mPort.BytesToRead); }
            
        }

        public override int ReadByte()
        {
            return ErrorHandler(mPort.ReadByte);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Reads only what BytesToRead reports, so the infinite ReadTimeout never blocks here.
            // Each pass without new bytes sleeps 25 ms, and any progress resets the count.
            // Example: count 10 with 4 bytes arriving and then silence returns 4 after 100 sleeps,
            // about 2.5 s.
            return ErrorHandler(() =>
                                    {
                                        int oldLen = 0;
                                        int newLen = 0;
                                        int retry = 0;
                                        while (newLen < count)
                                        {
                                            oldLen = newLen;
                                            if (mPort.BytesToRead > 0)
                                                newLen += mPort.Read(buffer, offset + newLen, count - newLen);
                                            if (newLen == oldLen)
                                            {
                                                retry++;
                                                if (retry > 100)
                                                    return newLen;
                                                Thread.Sleep(25);
                                            }
                                            else
                                                retry = 0;                                           
                                        }
                                        return newLen;
                                    });
        }

        public override void Write(byte[] frame)
        {
            VoidErrorHandler(() => mPort.Write(frame, 0, frame.Length));
        }


        private void PortDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Only character arrivals are passed on; the end-of-file event type is ignored.
            if (e.EventType == SerialData.Chars)
            {
                RaiseDataReceived();
            }
        }

        private void VoidErrorHandler(Action call)
        {
            ErrorHandler<object>(() =>
                                     {
                                         call();
                                         return null;
                                     });
        }

        private T ErrorHandler<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                RaiseConnectionError(ex);
                // Rethrown with its stack trace, so callers still see the failure after listeners
                // were told.
                throw;
            }
        }
    }
}
