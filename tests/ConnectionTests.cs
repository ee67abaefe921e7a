/*
 * Checks that stored connection lists survive a restart and the setup dialog's removal, and that
 * the program's streams carry bytes over loopback TCP. Store writes a serialized list into the
 * settings and saves it, and ReadBackAfterRestart reads it through a new Settings object. Connect
 * opens a listener on a free port, lets the connection made for that port open the program's
 * stream and returns the accepted peer socket. The AES test's peer encrypts and decrypts with its
 * own CFB routine using the key derived from Mac. Other tests cover read timeouts, a server taking
 * one peer after another and connects that fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Connection;
using QuaraTro.Connection.Data;
using QuaraTro.Utilities;
using QuaraTro.XPort;
using Xunit;
using Settings = QuaraTro.Connection.Properties.Settings;

namespace Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// AESTCPClient and Cfb both derive the AES key from these six bytes, so the test peer and
        /// the program share a key.
        /// </summary>
        private static readonly byte[] Mac = { 0x00, 0x20, 0x4A, 0x12, 0x34, 0x56 };

        /// <summary>
        /// Replaces the whole stored list and saves it, so each test starts from exactly the
        /// connections it passes.
        /// </summary>
        internal static void Store(params ConnectionData[] connections)
        {
            Settings.Default.ConnSetup = Serialization.SerializeToString(connections.ToList());
            Settings.Default.Save();
        }

        /// <summary>
        /// What a program started anew reads: a fresh settings object loads from the file.
        /// </summary>
        internal static List<ConnectionData> ReadBackAfterRestart()
        {
            return Serialization.Deserialize<List<ConnectionData>>(new Settings().ConnSetup);
        }

        [Fact]
        public void ConnectionListSurvivesARestart()
        {
            Store(new TCPClient { Name = "plain", HostName = "127.0.0.1", Port = 4001, Auto = true },
                  new AESTCPClient("127.0.0.1", 4002, Mac),
                  new WCSTCPClient { DeviceSerial = 77, UseEncryption = true },
                  new TCPServer { Port = 4003 });

            var back = ReadBackAfterRestart();
            // Each entry comes back as its own subclass, with that subclass's fields, not as plain
            // ConnectionData.
            Assert.Equal(new[] { typeof(TCPClient), typeof(AESTCPClient), typeof(WCSTCPClient), typeof(TCPServer) }, back.Select(c => c.GetType()));
            var tcp = (TCPClient)back[0];
            Assert.Equal("plain", tcp.Name);
            Assert.Equal(4001, tcp.Port);
            Assert.True(tcp.Auto);
            Assert.Equal(Mac, ((AESTCPClient)back[1]).MACAddress);
            Assert.True(((WCSTCPClient)back[2]).UseEncryption);
            Assert.Equal(4003, ((TCPServer)back[3]).Port);
        }

        [Fact]
        public void SetupDialogKeepsItsListWithoutTheRemovedEntry()
        {
            Store(new TCPClient { Name = "first" }, new AESTCPClient { Name = "second" }, new WCSTCPClient { Name = "third" });

            using (var form = new SetupForm(true, false, true))
            {
                form.Show();
                Application.DoEvents();
                var list = (ListBox)form.Controls.Find("connectionList", true)[0];
                // Only as many leading items as were stored are compared, leaving aside anything
                // the dialog lists after them.
                Assert.Equal(new[] { "first", "second", "third" }, list.Items.Cast<ConnectionData>().Take(3).Select(c => c.Name));

                list.SelectedIndex = 0;
                Click(form, "removeButton");
                Click(form, "okButton");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // This second dialog is never shown; its list comes from the settings OK saved.
            using (var form = new SetupForm(true, false, true))
            {
                var list = (ListBox)form.Controls.Find("connectionList", true)[0];
                Assert.Equal(new[] { "second", "third" }, list.Items.Cast<ConnectionData>().Take(2).Select(c => c.Name));
            }
            Assert.Equal(new[] { "second", "third" }, ReadBackAfterRestart().Take(2).Select(c => c.Name));
        }

        private static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
            // Lets the work queued by the click run before the next step looks at the form.
            Application.DoEvents();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port; the listener is stopped at once, so
            // nothing answers there until someone opens it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Opens the program's stream of the connection made for a port to a peer on 127.0.0.1,
        /// and returns the peer's end.
        /// </summary>
        private static TcpClient Connect(Func<int, ConnectionData> connection, out QuaraTro.Connection.Stream.Connection stream)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Listening starts before the program connects, so its connect has a socket to reach
            // and AcceptTcpClient then returns it.
            listener.Start();
            stream = connection(((IPEndPoint)listener.LocalEndpoint).Port).TryGetStream();
            var peer = listener.AcceptTcpClient();
            listener.Stop();
            return peer;
        }

        /// <summary>
        /// NetworkStream.Read may return fewer bytes than asked, so it loops; a return of 0 means
        /// the peer closed and fails the test.
        /// </summary>
        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                Assert.True(n > 0, "peer closed");
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Waits until the program's stream holds count bytes and reads them.
        /// </summary>
        private static byte[] Receive(QuaraTro.Connection.Stream.Connection stream, int count)
        {
            var buffer = new byte[count];
            // The program's Read returns a shorter count when the bytes do not arrive in time, so
            // an equal count shows all of them came.
            Assert.Equal(count, stream.Read(buffer, 0, count));
            return buffer;
        }

        [Fact]
        public void TcpClientExchangesBytesWithAPeer()
        {
            QuaraTro.Connection.Stream.Connection stream;
            using (var peer = Connect(port => new TCPClient { HostName = "127.0.0.1", Port = port }, out stream))
            {
                var received = new ManualResetEvent(false);
                stream.DataReceived += s => received.Set();
                stream.Write(new byte[] { 5, 1, 2, 3, 4 });
                Assert.Equal(new byte[] { 5, 1, 2, 3, 4 }, ReadExactly(peer.GetStream(), 5));

                peer.GetStream().Write(new byte[] { 0x40, 9 }, 0, 2);
                Assert.True(received.WaitOne(2000));
                Assert.Equal(0x40, stream.ReadByte());
                Assert.Equal(new byte[] { 9 }, Receive(stream, 1));
                stream.ClosePort();
            }
        }

        /// <summary>
        /// AES-128 in CFB mode with 128-bit feedback over a whole message from its start, as an
        /// XPort does it.
        /// </summary>
        private static byte[] Cfb(byte[] iv, byte[] data, bool encrypt)
        {
            // An ECB encryptor without padding serves as the bare block cipher. The keystream is
            // E(feedback), made anew every 16 bytes, and the feedback takes the ciphertext byte:
            // the result when encrypting, the input when decrypting. Byte 16 thus uses E of the
            // first 16 ciphertext bytes. The state runs from the message's start, so pieces must
            // be read as one message.
            using (var aes = new RijndaelManaged { Mode = CipherMode.ECB, Padding = PaddingMode.None })
            using (var block = aes.CreateEncryptor(XPortAESKey.GenerateAESKey(XPortAESKey.DefaultKeySize, Mac), null))
            {
                var feedback = (byte[])iv.Clone();
                var keystream = new byte[16];
                var result = new byte[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    if (i % 16 == 0)
                        block.TransformBlock(feedback, 0, 16, keystream, 0);
                    result[i] = (byte)(data[i] ^ keystream[i % 16]);
                    feedback[i % 16] = encrypt ? result[i] : data[i];
                }
                return result;
            }
        }

        [Fact]
        public void AesTcpClientExchangesBytesWithAPeerThatHasTheXPortKey()
        {
            QuaraTro.Connection.Stream.Connection stream;
            using (var peer = Connect(port => new AESTCPClient("127.0.0.1", port, Mac), out stream))
            {
                var wire = peer.GetStream();
                // The program first sends its 16-byte IV, which the peer reads before any data.
                var iv = ReadExactly(wire, 16);
                var frame = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
                stream.Write(frame.Take(7).ToArray());
                // Written as 7 and 13 bytes yet decrypted as one 20-byte message, so the client
                // keeps its cipher state across writes.
                stream.Write(frame.Skip(7).ToArray());
                Assert.Equal(frame, Cfb(iv, ReadExactly(wire, 20), false));

                var answer = Enumerable.Range(100, 18).Select(i => (byte)i).ToArray();
                var encrypted = Cfb(iv, answer, true);
                wire.Write(encrypted, 0, 10);
                Assert.Equal(answer.Take(10), Receive(stream, 10));
                // The second piece, bytes 10 to 17, crosses the block edge at 16, so decrypting it
                // needs the feedback kept from the first piece.
                wire.Write(encrypted, 10, 8);
                Assert.Equal(answer.Skip(10), Receive(stream, 8));
                stream.ClosePort();
            }
        }

        [Fact]
        public void ReadsTimeOutWithAShortCountAndReadByteWithMinusOne()
        {
            QuaraTro.Connection.Stream.Connection stream;
            using (var peer = Connect(port => new TCPClient { HostName = "127.0.0.1", Port = port }, out stream))
            {
                var received = new ManualResetEvent(false);
                stream.DataReceived += s => received.Set();
                peer.GetStream().Write(new byte[] { 1, 2 }, 0, 2);
                Assert.True(received.WaitOne(2000));
                // Gives both bytes time to land in the program's buffer after the event fires on
                // the first.
                Thread.Sleep(100);

                // Asks for 4 with 2 available: the read waits out its timeout and returns 2.
                Assert.Equal(2, stream.Read(new byte[4], 0, 4));
                // The read event has fired, but no byte is left: that is no byte 0 ("OK").
                Assert.Equal(-1, stream.ReadByte());
                stream.ClosePort();
            }
        }

        [Fact]
        public void TcpServerAcceptsAPeerAndTheNextOneAfterItLeaves()
        {
            int port = FreePort();
            var stream = new TCPServer { Port = port }.TryGetStream();
            foreach (byte b in new byte[] { 7, 8 })
            {
                using (var peer = new TcpClient())
                {
                    peer.Connect(IPAddress.Loopback, port);
                    peer.GetStream().Write(new[] { b }, 0, 1);
                    Assert.Equal(new[] { b }, Receive(stream, 1));
                    stream.Write(new byte[] { 0 });
                    Assert.Equal(new byte[] { 0 }, ReadExactly(peer.GetStream(), 1));
                }
                // Gives the server time to see the peer leave and accept the next one.
                Thread.Sleep(200);
            }
            stream.ClosePort();
        }

        [Fact]
        public void FailedConnectsBecomeGetStreamException()
        {
            // Nothing listens on the freed port, so the refused connect must come back as
            // GetStreamException and no socket error.
            Assert.Throws<ConnectionData.GetStreamException>(() => new TCPClient { HostName = "127.0.0.1", Port = FreePort() }.TryGetStream());
            // No FTDI device is attached; Mono cannot open serial ports.
            Assert.Throws<ConnectionData.GetStreamException>(() => new FTDI { SerialNumber = "A1" }.TryGetStream());
            Assert.Throws<ConnectionData.GetStreamException>(() => new Serial { Number = 1 }.TryGetStream());
        }
    }
}
