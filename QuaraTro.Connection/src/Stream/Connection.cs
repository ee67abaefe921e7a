/*
 * Common base for the device and network connections. Subclasses supply reading, writing, closing
 * and queue clearing, and call RaiseDataReceived when input arrives. That call both sets ReadEvent
 * and notifies DataReceived subscribers, and ReadByte uses ReadEvent to wait for a single byte.
 */
using System;
using System.Diagnostics;
using System.Threading;
using QuaraTro.Utilities;
using QuaraTro.Connection.Data;

namespace QuaraTro.Connection.Stream
{
    public abstract class Connection
    {
        public delegate void DataReceivedEventHandler(Connection sender);
        public event DataReceivedEventHandler DataReceived;

        public delegate void ConnectionErrorEventHandler(Connection sender, Exception ex);
        public event ConnectionErrorEventHandler ConnectionError;

        public abstract void ClosePort();
        public abstract void ClearInQueue();
        public abstract void ClearOutQueue();
        public abstract int InQueueLength { get; }

        /// <summary>
        /// Clears each side with a separate call; a subclass may override this with a combined
        /// clear.
        /// </summary>
        public virtual void ClearQueues()
        {
            ClearInQueue();
            ClearOutQueue();
        }

        public abstract int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// If the first Read yields no byte, waits up to 1000 ms for RaiseDataReceived and tries
        /// once more; returns -1 if there is still nothing.
        /// </summary>
        public virtual int ReadByte()
        {
            byte[] bytes = new byte[1];
            if (Read(bytes, 0, 1) < 1)
            {
                if (!ReadEvent.WaitOne(1000) || Read(bytes, 0, 1) < 1) return -1;
            }

            return bytes[0];
        }

        public abstract void Write(byte[] frame);

        public EventWaitHandle ReadEvent { get; set; }
        
        public ConnectionData Data { get; set; }

        protected Connection(ConnectionData data) 
        {
            Data = data;
            // Auto-reset, so each RaiseDataReceived releases at most one waiting ReadByte.
            ReadEvent = new AutoResetEvent(false);
        }

        public void RaiseDataReceived()
        {
            ReadEvent.Set();
            if (DataReceived != null)
                DataReceived(this);
        }


        public void RaiseConnectionError(Exception ex)
        {
            if (ConnectionError != null)
                ConnectionError(this, ex);
        }
    }
}
