using System;
using System.Threading;
using QuaraTro.Connection.Data;
using QuaraTro.Utilities;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace QuaraTro.Connection.Stream
{
    public sealed class SSH : Connection
    {
        #region Fields

        private readonly QuaraTro.Connection.Data.SSH _data;
        private SshClient _client;
        private Shell _shell;
        private QueueStream _outputStream;
        private QueueStream _inputStream;
        private QueueStream _exceptionStream;
        private QueueStream _fifo;
        private AutoResetEvent _rxThreadExitEvent;

        private Thread _rxThread;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Connection data.</param>
        public SSH(ConnectionData data) : base(data)
        {
            _data = data as QuaraTro.Connection.Data.SSH;
            // Authentication is by private key file only, and this throws before anything else is
            // created if the file cannot be read.
            _client = new SshClient(_data.HostName, _data.Port, _data.UserName, new[]
                                        {
                                            new PrivateKeyFile(_data.PrivateKeyFile)
                                        });
            // Connect blocks and must succeed before CreateShell; a failure leaves no shell or
            // thread to clean up.
            _client.Connect();

            _outputStream = new QueueStream();
            _inputStream = new QueueStream();
            _exceptionStream = new QueueStream();
            _fifo = new QueueStream();

            // Shell input is read from _outputStream and shell output arrives in _inputStream, so
            // the names follow this object's point of view.
            _shell = _client.CreateShell(_outputStream, _inputStream, _exceptionStream);
            _shell.StartCommand(_data.Command);

            _rxThreadExitEvent = new AutoResetEvent(false);
            // The thread is started last so DataReceived cannot fire before all fields are set.
            _rxThread = new Thread(rxThread) {Name = _data.ToString() + " thread"};
            _rxThread.Start();
        }

        #region Private Methods
        /// <summary>
        /// Wait for input data and raise DataReceived after data has arrived.
        /// </summary>
        private void rxThread()
        {
            // Index 0 must stay the exit event because WaitAny returns the lowest signalled index,
            // and the loop treats 0 as stop.
            var waitHandles = new WaitHandle[] {_rxThreadExitEvent, _inputStream.DataAvailableEvent};

            while (true)
            {
                int res = WaitHandle.WaitAny(waitHandles);

                if (res == 0) // exit event
                    return;

                RaiseDataReceived();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Close the connection.
        /// </summary>
        public override void ClosePort()
        {
            // The receive thread is stopped and joined before the shell is disposed, so no
            // DataReceived is raised against a disposed shell.
            _rxThreadExitEvent.Set();
            _rxThread.Join();

            _shell.Stop();
            _shell.Dispose();

            _client.Disconnect();
            _client.Dispose();
        }

        /// <summary>
        /// Clear all input data.
        /// </summary>
        public override void ClearInQueue()
        {
            _inputStream.ClearQueue();
        }

        /// <summary>
        /// Clear all output data.
        /// </summary>
        public override void ClearOutQueue()
        {
            _outputStream.ClearQueue();
        }

        /// <summary>
        /// Get number of bytes in input queue.
        /// </summary>
        public override int InQueueLength
        {
            get { return (int) _inputStream.Length; }
        }

        /// <summary>
        /// Read from input queue.
        /// </summary>
        /// <param name="buffer">Buffer to receive data.</param>
        /// <param name="offset">Offset to <paramref name="buffer"/> to receive data.</param>
        /// <param name="count">Number of bytes.</param>
        /// <returns>Number of bytes actually read.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int len = 0;
            int numIter = 0;
            int prevLen;

            // Keeps reading until count bytes arrive. Each empty read sleeps 25 ms, and after 101
            // empty reads in a row (about 2.5 s with no data) it returns the partial length. Any
            // progress resets the counter, so a slow but steady trickle can block longer.
            while (len < count)
            {
                prevLen = len;
                len += _inputStream.Read(buffer, offset+len, count - len);
                
                if (len == prevLen)
                {
                    if (++numIter > 100)
                        return len;

                    System.Threading.Thread.Sleep(25);
                }
                else
                    numIter = 0;
            }

            return len;
        }

        /// <summary>
        /// Write array of byte to the shell.
        /// </summary>
        /// <param name="frame">Data to write.</param>
        public override void Write(byte[] frame)
        {
            // Bytes are queued for the shell to consume rather than sent directly; a null frame
            // throws here.
            _outputStream.Write(frame, 0, frame.Length);
        }
        #endregion

    }
}
