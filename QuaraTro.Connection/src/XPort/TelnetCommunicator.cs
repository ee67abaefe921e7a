using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace QuaraTro.XPort
{
    /// <summary>
    /// Talks to the command line of an XPort over telnet (port 23): sends lines and waits for
    /// the prompt that ends the text received since the last send.
    /// </summary>
    public class TelnetCommunicator
    {
        private const int TelnetPort = 23;
        private const byte IAC = 255;

        private readonly IPAddress _address;
        private readonly StringBuilder _received = new StringBuilder();
        private TcpClient _client;
        private NetworkStream _stream;

        public TelnetCommunicator(IPAddress address)
        {
            _address = address;
        }

        public bool Connect()
        {
            try
            {
                _client = new TcpClient();
                _client.Connect(_address, TelnetPort);
                _stream = _client.GetStream();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls up to pollCount times, pollMilliseconds apart, until the text received since the
        /// last send ends with expected. Telnet option negotiations are skipped.
        /// </summary>
        public bool WaitForLineEnd(string expected, int pollMilliseconds, int pollCount)
        {
            for (int poll = 0; poll < pollCount; poll++)
            {
                while (_stream.DataAvailable)
                {
                    int b = _stream.ReadByte();
                    if (b == IAC)
                    {
                        _stream.ReadByte();
                        _stream.ReadByte();
                    }
                    else if (b >= 0)
                    {
                        _received.Append((char)b);
                    }
                }
                if (_received.ToString().EndsWith(expected))
                {
                    return true;
                }
                Thread.Sleep(pollMilliseconds);
            }
            return false;
        }

        public void Send(string text)
        {
            _received.Length = 0;
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            _stream.Write(bytes, 0, bytes.Length);
        }

        public void Disconnect()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }
    }
}
