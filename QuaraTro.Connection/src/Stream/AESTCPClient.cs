/*
 * Wraps a TCP connection to HostName:Port in AES with a 128-bit block in CFB mode, using a key
 * derived from the configured MAC address. The constructor connects with a two-second limit,
 * starts the background read loop and then sends the freshly generated IV unencrypted.
 * GetNextChunk and AsyncReadStream form a self-rearming loop: each received chunk is decrypted in
 * place, appended to _rxQueue, and DataReceived is raised. Read drains that queue by polling, and
 * Write encrypts a frame and sends it directly. Each direction keeps its own CFB state (feedback
 * block, partial-block buffer, offset), so a byte stream may be split anywhere across reads and
 * writes.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using QuaraTro.Connection.Data;
using QuaraTro.Utilities;
using System.Security.Cryptography;
using QuaraTro.XPort;
using System.Windows.Forms;

namespace QuaraTro.Connection.Stream
{
    /// <summary>
    /// encrypt and decrypt with aes-cipher in cfb mode
    /// decrypt read stream and write to rxqueue
    /// encrypt tx-data and write it to the tcp stream
    /// </summary>
    public sealed class AESTCPClient: Connection
    {
        // AES-encryptet client connection
        // every host, network and tcpnetworkclients stream is optional with an aes cipher encapsulated.

        private readonly QuaraTro.Connection.Data.AESTCPClient _data;
        private TcpClient _client;
        private NetworkStream _stream;

        /// <summary>
        /// Serves as a factory for per-segment transforms and holds Key and the initial IV; the
        /// running CFB state lives in the arrays below.
        /// </summary>
        RijndaelManaged _crypto;
        /// <summary>
        /// Current CFB feedback value for each direction: the IV at start, then the last complete
        /// 16-byte ciphertext block.
        /// </summary>
        byte[] _inCryptoBlock;
        byte[] _outCryptoBlock;
        /// <summary>
        /// _inCryptoBuffer collects the received ciphertext of the current block. _outCryptoBuffer
        /// receives the encryptor output, so once a block is full it holds the complete ciphertext
        /// to feed back.
        /// </summary>
        byte[] _inCryptoBuffer;
        byte[] _outCryptoBuffer;
        /// <summary>
        /// Scratch blocks: decrypted output on the receive side, and on the send side the plaintext
        /// of the current block at its offsets.
        /// </summary>
        byte[] _helpInCryptoBuffer;
        byte[] _helpOutCryptoBuffer;

        /// <summary>
        /// Bytes already consumed in the current 16-byte block, 0..15 between calls.
        /// </summary>
        byte _inCryptoOffset;
        byte _outCryptoOffset;

        /// <summary>
        /// Decrypted bytes waiting for Read; filled from the socket callback thread.
        /// </summary>
        private QueueStream _rxQueue = new QueueStream();
        /// <summary>
        /// Set by ClosePort so the read loop issues no further BeginRead.
        /// </summary>
        private bool _endRead;
        private byte[] _readBuffer;        

        public AESTCPClient(ConnectionData data)
            : base(data)
        {
            _data = data as QuaraTro.Connection.Data.AESTCPClient;
            _client = new TcpClient();
            _client.NoDelay = true;
            
            // Connects asynchronously so the attempt can be bounded to 2000 ms; on timeout the
            // client is closed and a TimeoutException names host and port.
            var result = _client.BeginConnect(_data.HostName, _data.Port, null, null);

            try
            {
                if (!result.AsyncWaitHandle.WaitOne(2000, false))
                {
                    _client.Close();
                    var message = String.Format(Strings.ErrorTCPClientTimedOut, _data.HostName, _data.Port);
                    throw new TimeoutException(message);
                }
                _client.EndConnect(result);
            }
            finally
            {
                // Releases the wait handle whether the connect succeeded, timed out or EndConnect
                // threw.
                result.AsyncWaitHandle.Close();
            }
            

            _stream = _client.GetStream();

            // setup aes cipher
            _crypto = new RijndaelManaged();
            _crypto.BlockSize = 128;
            _crypto.KeySize = XPortAESKey.DefaultKeySize;
            // Key length comes from XPortAESKey.DefaultKeySize and the key from GenerateAESKey
            // over the device MAC address, so the peer needs the same key for that address.
            _crypto.Key = XPortAESKey.GenerateAESKey(_crypto.KeySize, _data.MACAddress);
            // A new random IV per connection; both directions start from it.
            _crypto.GenerateIV();
            // FeedbackSize equal to BlockSize means each segment's keystream is the encryption of
            // the whole feedback block, which the partial-block handling below relies on. Zero
            // padding never applies, because TransformBlock is always given exactly 16 bytes.
            _crypto.Mode = CipherMode.CFB;
            _crypto.FeedbackSize = 128;
            _crypto.Padding = PaddingMode.Zeros;

            _inCryptoBlock = new byte[_crypto.BlockSize/8];
            // Copied into separate arrays because the feedback blocks change as blocks complete,
            // while _crypto.IV keeps the initial value.
            _crypto.IV.CopyTo(_inCryptoBlock, 0);
            _outCryptoBlock = new byte[_crypto.BlockSize / 8];
            _crypto.IV.CopyTo(_outCryptoBlock, 0);
            _inCryptoBuffer = new byte[_crypto.BlockSize / 8];
            _outCryptoBuffer = new byte[_crypto.BlockSize / 8];
            _helpInCryptoBuffer = new byte[_crypto.BlockSize / 8];
            _helpOutCryptoBuffer = new byte[_crypto.BlockSize / 8];

            _inCryptoOffset = _outCryptoOffset = 0;

            _endRead = false;
            _readBuffer = new byte[2048];            
            // Reading starts before the IV goes out; the IV is written in clear and is the first
            // data the peer receives on this connection.
            GetNextChunk();
            _stream.Write(_crypto.IV, 0, _crypto.IV.Length);

            if (!(_stream.CanRead && _stream.CanWrite))
            {
                throw new System.IO.IOException("AES stream broked.");
            }
        }

        /// <summary>
        /// Disposes only the cipher object; the socket is not closed here.
        /// </summary>
        ~AESTCPClient()
        {
            if (_crypto != null)
                _crypto.Dispose();
        }

        /// <summary>
        /// send data to tcp client and wait for receive complete
        /// </summary>
        private void GetNextChunk()
        {
            // Issues one asynchronous read of up to 2048 bytes; AsyncReadStream calls this again
            // after handling each chunk, so at most one read is pending at a time.
            if (_endRead) return;
            _stream.BeginRead(_readBuffer, 0, _readBuffer.Length, new AsyncCallback(AsyncReadStream), null);
        }     

        private void AsyncReadStream(IAsyncResult ar)
        {
            // After ClosePort the callback returns without EndRead or re-arming, which ends the
            // loop.
            if (_endRead) return;

            try
            {
                var len = _stream.EndRead(ar);
                
                // remote is closed				
                if (len == 0)
                {
                    // Zero bytes means the peer closed; ClosePort also stops further reads.
                    ClosePort();
                    return;
                }

                if (len > 0)
                {
                    for (int in_ptr = 0; in_ptr < len; )
                    {
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_inCryptoBuffer, ref lockTaken); // make sure transform doesn't get lost due to concurrent reads and writes and their async responses

                                // Takes at most what is left of the chunk and of the current
                                // block. Example: at offset 10 with 20 bytes left, count = min(20,
                                // 6) = 6 and finishes the block; the next pass takes min(14, 16) =
                                // 14 at offset 0.
                                int next = Math.Min(len - in_ptr, (int)(16 - _inCryptoOffset));
                                int count = next >= 16 ? 16 : next;

                                if (count + _inCryptoOffset > 16)
                                    Console.WriteLine("ERROR AES IN OVERFLOW");

                                // copy count bytes from buffer to cryptobuffer at offset (adds up to a block)
                                Array.Copy(_readBuffer, in_ptr, _inCryptoBuffer, _inCryptoOffset, count);

                                // decrypt in cfb mode                            
                                var transform = _crypto.CreateDecryptor(_crypto.Key, _inCryptoBlock);
                                // A CFB-128 decryptor created with the feedback block as IV
                                // outputs E(feedback) XOR ciphertext byte by byte. The bytes at
                                // _inCryptoOffset..+count are therefore correct even though the
                                // rest of the buffer holds earlier data. A fresh transform per
                                // segment keeps the running state in this class rather than in the
                                // transform.
                                transform.TransformBlock(_inCryptoBuffer, 0, 16, _helpInCryptoBuffer, 0);

                                // copy decrypted 
                                Array.Copy(_helpInCryptoBuffer, _inCryptoOffset, _readBuffer, in_ptr, count);

                                in_ptr += count;
                                _inCryptoOffset += (byte)count;
                                if (_inCryptoOffset >= 16)
                                {
                                    // A full ciphertext block becomes the feedback for the next
                                    // block, as CFB requires.
                                    _inCryptoBuffer.CopyTo(_inCryptoBlock, 0);
                                    _inCryptoOffset = 0;
                                }

                        }
                        finally
                        {
                            if (lockTaken) Monitor.Exit(_inCryptoBuffer);
                        }

                    }
                    

                    // _readBuffer now contains the decrypted incoming bytes

                    // write to rx queue
                    _rxQueue.Write(_readBuffer, 0, len);

                    // Also sets ReadEvent, which wakes a ReadByte waiting in the base class.
                    RaiseDataReceived();
                }
            }
            catch (System.IO.IOException ex)
            {
                // Socket failures go to ConnectionError subscribers; the loop still tries to
                // re-arm below.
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
            // The flag is set first, so the callback that completes from the closed socket neither
            // decrypts nor re-arms.
            _endRead = true;
            _client.Close();
        }

        public override void ClearInQueue()
        {
            _rxQueue.ClearQueue();
        }

        /// <summary>
        /// Writes go straight to the socket, so there is no outgoing queue to clear.
        /// </summary>
        public override void ClearOutQueue()
        {}

        public override int InQueueLength
        {
            get { return (int)_rxQueue.Length; }
        }

        /// <summary>
        /// Polls _rxQueue until count bytes have arrived, sleeping 25 ms whenever a pass yields
        /// nothing. Any progress resets the retry counter, so it gives up only after 101
        /// consecutive empty passes (about 2.5 s without new data). It then returns the partial
        /// count, which may be 0.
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
        /// Encrypts with the send-side CFB state and writes each segment as soon as it is produced,
        /// so no bytes wait for a block to fill. Example: a 20-byte frame at offset 0 sends 16
        /// bytes that become the feedback, then 4 bytes leaving offset 4; a following 5-byte frame
        /// uses offsets 4..8.
        /// </summary>
        public override void Write(byte[] frame)
        {
            // write into tcpstream
            try
            {
                if (_stream != null)
                {
                    // block based encryption; the whole frame is written under the lock, so the
                    // bytes of another thread's write (e.g. an ACK) cannot land inside it
                    int out_ptr = 0;
                    lock (_outCryptoBuffer)
                    while (out_ptr < frame.Length)
                    {
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_outCryptoBuffer, ref lockTaken);

                                int next = Math.Min(frame.Length - out_ptr, (int)(16 - _outCryptoOffset));
                                int count = next >= 16 ? 16 : next;

                                if (count + _outCryptoOffset > 16)
                                    Console.WriteLine("ERROR AES OUT OVERFLOW");

                                // copy out buffer bytes count bytes at offset to cyrptobuffer
                                Array.Copy(frame, out_ptr, _helpOutCryptoBuffer, _outCryptoOffset, count);

                                // encryption in cfb mode
                                var transform = _crypto.CreateEncryptor(_crypto.Key, _outCryptoBlock);
                                // _helpOutCryptoBuffer still holds the earlier plaintext bytes of
                                // this block, so re-encrypting the whole buffer reproduces their
                                // ciphertext and leaves the full ciphertext block in
                                // _outCryptoBuffer when the offset reaches 16.
                                transform.TransformBlock(_helpOutCryptoBuffer, 0, 16, _outCryptoBuffer, 0);

                                // write to tcp stream
                                _stream.Write(_outCryptoBuffer, _outCryptoOffset, count);                   
                                out_ptr += count;
                                _outCryptoOffset += (byte)count;
                                // put out crypto state offset to zero and propagate the next iv bytes
                                if (_outCryptoOffset >= 16)
                                {
                                    _outCryptoBuffer.CopyTo(_outCryptoBlock, 0);
                                    _outCryptoOffset = 0;
                                }
                        }
                        finally
                        {
                            if (lockTaken) Monitor.Exit(_outCryptoBuffer);
                        }  
                    }
                }
            }
            catch (ObjectDisposedException ex)
            {
                // Writing after the socket is disposed is reported through ConnectionError instead
                // of being thrown.
                RaiseConnectionError(ex);
            }
        }
    }
}
