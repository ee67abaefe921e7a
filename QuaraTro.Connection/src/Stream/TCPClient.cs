/*
 * Plain TCP connection to HostName:Port with no encryption. The constructor connects with a
 * two-second limit and starts a read loop. Each completed asynchronous read appends the received
 * bytes to _rxQueue, raises DataReceived and issues the next read, until the peer closes or
 * ClosePort sets _endRead. Read drains the queue by polling, and Write sends frames directly on
 * the socket's stream.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using QuaraTro.Connection.Data;
using QuaraTro.Utilities;

namespace QuaraTro.Connection.Stream
{
    public sealed class TCPClient: Connection
    {
        // common tcp client

        private readonly QuaraTro.Connection.Data.TCPClient _data;
        private TcpClient _client;
        private NetworkStream _stream;

        private bool _endRead;
        private byte[] _readBuffer;
        private QueueStream _rxQueue = new QueueStream();
        
        public TCPClient(ConnectionData data) : base(data)
        {
            _data = data as QuaraTro.Connection.Data.TCPClient;
            _client = new TcpClient();
            _client.NoDelay = true;

            // Connecting is bounded to 2000 ms; on timeout the client is closed and a
            // TimeoutException names host and port.
            var result = _client.BeginConnect(_data.HostName, _data.Port, null, null);

            try
            {
                if (!result.AsyncWaitHandle.WaitOne(2000, false))
                {
                    _client.Close();
                    var message = System.String.Format(Strings.ErrorTCPClientTimedOut, _data.HostName, _data.Port);
                    throw new TimeoutException(message);
                }
                _client.EndConnect(result);
            }
            finally
            {
                result.AsyncWaitHandle.Close();
            }


            _stream = _client.GetStream();

            _endRead = false;
            _readBuffer = new byte[2048];
            GetNextChunk();
        }

        /// <summary>
        /// send data to tcp client and wait for receive complete
        /// </summary>
        private void GetNextChunk()
        {
            if (_endRead) return;
            // Only one read is pending at a time. The next one is issued from AsyncReadStream
            // after the previous chunk has been queued, so _readBuffer is not overwritten while it
            // is being copied.
            _stream.BeginRead(_readBuffer, 0, _readBuffer.Length, new AsyncCallback(AsyncReadStream), null);
        }
        
        private void AsyncReadStream(IAsyncResult ar)
        {
            // Returns without EndRead or re-arming once ClosePort has run.
            if (_endRead) return;

            try
            {
                var len = _stream.EndRead(ar);

                // remote is closed				
                if (len == 0)
                {
                    // Zero bytes means the peer closed; ClosePort stops the loop.
                    ClosePort();
                    return;
                }

                if (len > 0)
                {
                    _rxQueue.Write(_readBuffer, 0, len);

                    // Also sets ReadEvent for a ReadByte waiting in the base class.
                    RaiseDataReceived();
                }
            }
            catch (System.IO.IOException ex)
            {
                // Socket errors reach ConnectionError subscribers; the loop still tries to re-arm
                // below.
                RaiseConnectionError(ex);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

            // recursive call to GetNextChunk, repeats until connection closed
            try
            {
                GetNextChunk();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        public override void ClosePort()
        {
            _endRead = true;
            _client.Close();
        }

        public override void ClearInQueue()
        {
            _rxQueue.ClearQueue();
        }

        public override void ClearOutQueue()
        {}

        public override int InQueueLength
        {
            get { return (int)_rxQueue.Length; }
        }

        /// <summary>
        /// Polls the queue, sleeping 25 ms after each pass with no new bytes. Any progress resets
        /// the counter, so it gives up after 101 empty passes in a row (about 2.5 s of silence). It
        /// then returns the partial count, which may be 0.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var oldLen = 0;
            var newLen = 0;
            var retry = 0;
            while (newLen < count)
            {
                oldLen = newLen;
                newLen += _rxQueue.Read(buffer, offset + newLen, count - newLen);
                if (newLen == oldLen)
                {
                    retry++;
                    if (retry > 100)
                        return newLen; // to many retries, return the count of chars read.
                    Thread.Sleep(25);
                }
                else
                    retry = 0; // reset retry counter
            }
            return newLen;
        }

        /// <summary>
        /// Sends the whole frame synchronously; if the stream is already disposed, the write has no
        /// effect and nothing is reported.
        /// </summary>
        public override void Write(byte[] frame)
        {
            // write into tcpstream
            try
            {
                if (_stream != null)
                {
                    _stream.Write(frame, 0, frame.Length);
                }
            }
            catch (ObjectDisposedException)
            {
                //constantly serial stream error
            }
        }
    }
}
