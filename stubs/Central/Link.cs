// Stand-in for the central device (see README, stubs/Central): one PC link, plain TCP or the AES
// TCP of an XPort module.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using QuaraTro.XPort;
using TELVENIA.Device.Connection;

namespace Stubs.Central
{
    /// <summary>
    /// A connected PC. With a MAC address the PC first sends its 16-byte IV; from then on both
    /// directions are AES in CFB mode with 128-bit feedback, each starting from that IV, under the
    /// program's XPort key of that address (as 003's Stream/AESTCPClient does it).
    /// </summary>
    internal sealed class Link : IDisposable
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly BufferedStream _input;
        private readonly Cfb _rx, _tx;

        public Link(TcpClient client, byte[] mac)
        {
            _client = client;
            _client.NoDelay = true;
            _stream = client.GetStream();
            _input = new BufferedStream(_stream);
            if (mac != null)
            {
                var iv = Enumerable.Range(0, 16).Select(i => RawByte()).ToArray();
                byte[] key = XPortAESKey.GenerateAESKey(XPortAESKey.DefaultKeySize, mac);
                _rx = new Cfb(key, iv, false);
                _tx = new Cfb(key, iv, true);
            }
        }

        /// <summary>
        /// Set while a file goes in block mode: nothing unsolicited may be sent then.
        /// </summary>
        public bool InBlockMode { get; set; }

        /// <summary>
        /// Read timeout in ms (Timeout.Infinite while waiting for the next frame).
        /// </summary>
        public int ReadTimeout
        {
            set { _stream.ReadTimeout = value; }
        }

        private byte RawByte()
        {
            int b = _input.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            return (byte)b;
        }

        public byte ReadByte()
        {
            byte b = RawByte();
            return _rx == null ? b : _rx.Apply(b);
        }

        public byte[] Read(int count)
        {
            var data = new byte[count];
            for (int i = 0; i < count; i++)
                data[i] = ReadByte();
            return data;
        }

        public void Write(params byte[] data)
        {
            lock (this)
            {
                if (_tx != null)
                    data = data.Select(_tx.Apply).ToArray();
                _stream.Write(data, 0, data.Length);
            }
        }

        public void Send(Frame frame)
        {
            Write(frame.OriginalData);
        }

        public void Dispose()
        {
            _client.Close();
        }

        /// <summary>
        /// One direction of the cipher: each byte is XORed with the key stream, the encryption of
        /// the last 16 cipher bytes.
        /// </summary>
        private sealed class Cfb
        {
            private readonly ICryptoTransform _aes;
            private readonly byte[] _feedback;
            private readonly byte[] _keyStream = new byte[16];
            private readonly bool _encrypt;
            private int _offset;

            public Cfb(byte[] key, byte[] iv, bool encrypt)
            {
                _aes = new RijndaelManaged { Mode = CipherMode.ECB, Padding = PaddingMode.None }.CreateEncryptor(key, null);
                _feedback = (byte[])iv.Clone();
                _encrypt = encrypt;
            }

            public byte Apply(byte b)
            {
                if (_offset == 0)
                    _aes.TransformBlock(_feedback, 0, 16, _keyStream, 0);
                byte result = (byte)(b ^ _keyStream[_offset]);
                _feedback[_offset] = _encrypt ? result : b;
                _offset = (_offset + 1) % 16;
                return result;
            }
        }
    }
}
