/*
 * Serves a Connection over TCP: it listens on every local address at the configured port and
 * handles one accepted client at a time. Accept and read run as chained asynchronous callbacks.
 * Received chunks go into a queue that Read polls, and DataReceived is raised after each chunk.
 * When the client closes or its stream fails, the stream is closed and the next client is awaited.
 * The flags _endWaitForClient and _endRead, shared by these callbacks and ClosePort, stop the
 * accept and read chains.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QuaraTro.Connection.Data;
using QuaraTro.Utilities;

namespace QuaraTro.Connection.Stream
{
    public sealed class TCPServer : Connection
    {
        // common tpc server

        private readonly QuaraTro.Connection.Data.TCPServer _data;
        private TcpListener _listener;
        private TcpClient _client;
        private NetworkStream _stream;

        /// <summary>
        /// Set only by ClosePort; once true no further accept is begun.
        /// </summary>
        private bool _endWaitForClient;
        /// <summary>
        /// Ends the read chain of the current client; cleared again for each accepted client.
        /// </summary>
        private bool _endRead;
        private byte[] _readBuffer;
        /// <summary>
        /// Holds bytes from the read callbacks until Read or ClearInQueue takes them.
        /// </summary>
        private QueueStream _rxQueue = new QueueStream();

        public TCPServer(ConnectionData data) : base(data)
        {
            _data = data as QuaraTro.Connection.Data.TCPServer;
            _listener = new TcpListener(IPAddress.Any, _data.Port);
            _listener.Start();
            
            _endWaitForClient = false;
            _readBuffer = new byte[2048];
            // Returns at once; AsyncAcceptClient runs when a client connects.
            GetNextClient();
        }

        /// <summary>
        /// wait for tcpclient to connect
        /// </summary>
        private void GetNextClient()
        {
            if (_endWaitForClient) return;
            _listener.BeginAcceptTcpClient(new AsyncCallback(AsyncAcceptClient), null);
        }

        private void AsyncAcceptClient(IAsyncResult ar)
        {
            // async result if a tcp client accepted
            if (_endWaitForClient) return;

            try
            {
                _client = _listener.EndAcceptTcpClient(ar);
                // get the NetworkStream of the accepted client
                _client.NoDelay = true;
                _stream = _client.GetStream();

                // CloseClientStream left this true for the previous client, so it must be cleared
                // before the first read.
                _endRead = false;
                GetNextChunk();
            }
            catch (System.IO.IOException ex)
            {
                RaiseConnectionError(ex);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// send data to tcp client and wait for receive complete
        /// </summary>
        private void GetNextChunk()
        {
            if (_endRead)
            {
                CloseClientStream();
                return;
            }
            // Only one read is pending at a time, because each callback begins the next.
            _stream.BeginRead(_readBuffer, 0, _readBuffer.Length, new AsyncCallback(AsyncReadStream), null);
        }

        private void AsyncReadStream(IAsyncResult ar)
        {
            if (_endRead)
            {
                CloseClientStream();
                return;
            }
            
            try
            {
                int len = _stream.EndRead(ar);
                
                // remote is closed			
                if(len == 0)
                {
                    // A length of 0 means the client closed its side; closing here also begins
                    // waiting for the next client.
                    CloseClientStream();
                    return;
                }

                if (len > 0)
                {
                    // Queued before the event, so handlers already see the bytes in InQueueLength.
                    _rxQueue.Write(_readBuffer, 0, len);

                    RaiseDataReceived();
                }
            }
            catch (System.IO.IOException ex)
            {
                // The broken client is dropped like one that closed, and the next one is awaited.
                RaiseConnectionError(ex);
                CloseClientStream();
                return;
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

        /// <summary>
        /// Shared end of a client: setting _endRead makes a pending read callback stop, then the
        /// next client is awaited unless ClosePort has set _endWaitForClient.
        /// </summary>
        private void CloseClientStream()
        {
            _endRead = true;
            if (_stream != null)
            {
                _stream.Close();                
                _stream = null;
            }

            if (_client != null)
            {
                _client.Close();
                _client = null;
                
            }

            GetNextClient();
        }

        public override void ClosePort()
        {
            // The flags are set before closing, so callbacks that complete as the stream and
            // listener close return instead of starting a new read or accept.
            _endWaitForClient = true;
            _endRead = true;
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }

            if (_client != null)
            {
                _client.Close();
                _client = null;
            }

            if (_listener != null)
            {
                _listener.Stop();
                _listener = null; 
            }
        }

        public override void ClearInQueue()
        {
            _rxQueue.ClearQueue();
        }

        public override void ClearOutQueue()
        { }

        public override int InQueueLength
        {
            get { return (int)_rxQueue.Length; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var oldLen = 0;
            var newLen = 0;
            var retry = 0;
            while (newLen < count)
            {
                oldLen = newLen;
                // Same polling as the serial Read: a pass with no queued bytes sleeps 25 ms, and
                // after 100 empty passes in a row (about 2.5 s) the bytes read so far are
                // returned.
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
        
        public override void Write(byte[] frame)
        {
            // write into tcpstream
            try
            {
                // Without a connected client the frame is dropped.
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
