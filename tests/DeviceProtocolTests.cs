/*
 * Tests the device link's framing, acknowledgement, retry and block file transfer by connecting
 * the program's communication classes to a local TCP socket whose far end the test plays byte by
 * byte. Each test builds a Peer that owns the listener, both sockets and the manager, and disposes
 * it at the end. Where the PC side blocks inside Send, Receive or Send of a file, a background
 * Task plays the central, reading frames and writing acknowledgements in the strict order the
 * protocol expects. The Block helper builds the data blocks of a transfer in the layout the
 * central reads back in the write test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MiscUtil.Conversion;
using QuaraTro.Utilities;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using Xunit;

namespace Tests
{
    public class DeviceProtocolTests
    {
        /// <summary>
        /// The central's end of a link on 127.0.0.1: the program's CommunicationThread and
        /// CommunicationManager run on a QuaraTro TCP client connection, the test reads and writes
        /// the raw bytes of the other end.
        /// </summary>
        private sealed class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system pick a free port, which is read back from
            /// LocalEndpoint for the client.
            /// </summary>
            private readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
            private readonly TcpClient mClient;
            private readonly NetworkStream mStream;
            private readonly QuaraTro.Connection.Stream.Connection mConnection;
            public readonly CommunicationThread Thread = new CommunicationThread();
            public readonly CommunicationManager Manager;

            public Peer()
            {
                mListener.Start();
                // The accept is started before the client connects. Result then waits until that
                // connection has arrived.
                var accept = mListener.AcceptTcpClientAsync();
                var data = new QuaraTro.Connection.Data.TCPClient { HostName = "127.0.0.1", Port = ((IPEndPoint)mListener.LocalEndpoint).Port };
                mConnection = data.GetStream();
                mClient = accept.Result;
                mStream = mClient.GetStream();
                // A 5 s read timeout makes a missing reply from the program fail the test rather
                // than block it.
                mStream.ReadTimeout = 5000;
                Manager = new CommunicationManager(Thread, 1000, new RetryHandlerNever());
                Thread.Stream = mConnection;
            }

            public byte ReadByte()
            {
                int b = mStream.ReadByte();
                Assert.True(b >= 0, "link closed");
                return (byte)b;
            }

            /// <summary>
            /// Reads one frame, checks its length and checksum and decodes it.
            /// </summary>
            public Frame ReadFrame()
            {
                var data = new byte[ReadByte()];
                data[0] = (byte)data.Length;
                for (int i = 1; i < data.Length; i++)
                    data[i] = ReadByte();
                // The first byte counts the whole frame, including itself and the checksum. For
                // the 7-byte ParameterRead frame, six more bytes are read, and the checksum is
                // compared against the first six. Frame.Create gets only the bytes between the
                // length and the checksum.
                Assert.Equal(IxdalinCRC.Get(new ArraySegment<byte>(data, 0, data.Length - 1)), data[data.Length - 1]);
                return Frame.Create(data.Skip(1).Take(data.Length - 2).ToArray());
            }

            public void Write(params byte[] data)
            {
                mStream.Write(data, 0, data.Length);
            }

            public void Dispose()
            {
                // The stream is detached from the communication thread before the connection
                // underneath it is closed.
                Thread.Stream = null;
                mConnection.ClosePort();
                mClient.Close();
                mListener.Stop();
            }
        }

        /// <summary>
        /// Builds a block as an OK code, the data length as a little-endian ushort, the data, and a
        /// checksum over the data alone. For 512 bytes, the length bytes are 0x00 and 0x02.
        /// </summary>
        private static byte[] Block(byte[] data)
        {
            var block = new List<byte> { (byte)BlockTransfer.AckCode.OK };
            block.AddRange(EndianBitConverter.Little.GetBytes((ushort)data.Length));
            block.AddRange(data);
            block.Add(IxdalinCRC.Get(new ArraySegment<byte>(data)));
            return block.ToArray();
        }

        [Fact]
        public void AFrameIsEncodedWithLengthAndChecksumAndDecodedByItsCommandCode()
        {
            var frame = new ParameterRead(0x0123) { DestinationId = 1 };

            // [LEN][CMD][DST][SRC][payload][CSUM], the checksum the byte sum of all before it
            Assert.Equal(new byte[] { 7, 0x0B, 1, 0, 0x23, 0x01, 0x37 }, frame.OriginalData);

            var back = Assert.IsType<ParameterRead>(Frame.Create(new byte[] { 0x0B, 1, 0, 0x23, 0x01 }));
            Assert.Equal(0x0123, back.FieldId);
            Assert.Equal(frame.OriginalData, back.OriginalData);
            Assert.Equal(0xEE, Assert.IsType<UnknownFrame>(Frame.Create(new byte[] { 0xEE, 0, 0 })).CommandCode);
        }

        [Fact]
        public void ReceivedFramesAreAcknowledgedAndABadChecksumIsAnsweredWithItsAckCode()
        {
            using (var peer = new Peer())
            {
                var received = new BlockingCollection<Frame>();
                peer.Manager.FrameReceived += received.Add;

                byte[] status = new OperationalStatus { Payload = new byte[] { 0x03, 0x00, 5 } }.OriginalData;
                byte[] damaged = (byte[])status.Clone();
                // XOR with 0xFF always changes the checksum byte. The frame is answered with
                // CSumError alone and must not reach FrameReceived, which is why only two frames
                // are expected.
                damaged[damaged.Length - 1] ^= 0xFF;
                peer.Write(damaged);
                Assert.Equal((byte)AckCode.CSumError, peer.ReadByte());
                peer.Write(status);
                Assert.Equal((byte)AckCode.Ok, peer.ReadByte());
                peer.Write(new UnknownFrame(new byte[] { 0xEE, 1, 2, 9 }).OriginalData);
                Assert.Equal((byte)AckCode.Ok, peer.ReadByte());

                Frame first, second;
                Assert.True(received.TryTake(out first, 5000));
                Assert.True(received.TryTake(out second, 5000));
                var os = Assert.IsType<OperationalStatus>(first);
                // The payload starts with the status as the little-endian value 0x0003, followed
                // by the counter 5.
                Assert.Equal(OperationalStatusValue.Connected | OperationalStatusValue.Ready, os.FieldStatus);
                Assert.Equal(5, os.FieldCounter);
                // a frame of no known class keeps its own command code, not its length byte
                Assert.Equal(0xEE, second.CommandCode);
                Assert.Equal(new byte[] { 9 }, second.Payload);
            }
        }

        [Fact]
        public void ASendWithoutAckIsRepeatedWhileTheRetryHandlerAllows()
        {
            using (var peer = new Peer())
            {
                var reset = new Reset(Reset.ResetFlags.ClearEventLog);
                // With a 300 ms wait and RetryHandlerLimited(2), the frame should go out twice
                // before the Ok is written. Send runs on a Task because it blocks until that
                // acknowledgement.
                var send = Task.Run(() => peer.Manager.Send(reset, 300, new RetryHandlerLimited(2)));
                var first = Assert.IsType<Reset>(peer.ReadFrame());
                var second = Assert.IsType<Reset>(peer.ReadFrame());
                Assert.Equal(Reset.ResetFlags.ClearEventLog, second.FieldFlags);
                peer.Write((byte)AckCode.Ok);
                Assert.True(send.Wait(5000));

                // With RetryHandlerNever, the frame is sent once and never acknowledged, so Send
                // throws. The frame that was sent is then read off the link so nothing stays
                // unread.
                Assert.Throws<TimeoutException>(() => peer.Manager.Send(reset, 300, new RetryHandlerNever()));
                Assert.IsType<Reset>(peer.ReadFrame());
            }
        }

        [Fact]
        public void AFileIsReadAndWrittenInBlockModeByTheTransferDialog()
        {
            byte[] file = Enumerable.Range(0, 700).Select(i => (byte)(i * 7)).ToArray();
            using (var peer = new Peer())
            {
                // A missing file is refused with its file system error.
                var central = Task.Run(() =>
                {
                    Assert.IsType<BlockTransfer>(peer.ReadFrame());
                    peer.Write((byte)AckCode.Ok);
                    // The response carries the ReadResponse type, the FileNotFound code and zeros.
                    // Each frame the central sends is in turn acknowledged by the PC with one Ok
                    // byte.
                    peer.Write(new BlockTransfer { Payload = new byte[] { (byte)BlockTransfer.BlockTransferType.ReadResponse, (byte)FileSystemError.ErrorEnum.FileNotFound, 0, 0, 0, 0, 0 } }.OriginalData);
                    Assert.Equal((byte)AckCode.Ok, peer.ReadByte());
                });
                var transfer = new FileTransferForm(peer.Manager, null);
                Assert.False(transfer.Receive("MISSING.DAT", new MemoryStream()));
                Assert.Equal(FileSystemError.GetErrorName(FileSystemError.ErrorEnum.FileNotFound), transfer.GetErrorMessage());
                central.Wait();

                // Read: the central announces 700 bytes and sends them in two blocks; the first
                // arrives damaged and is sent again after the PC's CRCError.
                central = Task.Run(() =>
                {
                    var request = Assert.IsType<BlockTransfer>(peer.ReadFrame());
                    Assert.Equal(BlockTransfer.BlockTransferType.ReadRequest, request.Type);
                    // The file name is expected to be sent in quotes.
                    Assert.Equal("\"PROJECT.DAT\"", request.FieldFileName.ToString());
                    peer.Write((byte)AckCode.Ok);
                    var response = new List<byte> { (byte)BlockTransfer.BlockTransferType.ReadResponse, 0, 1 };
                    // The 700-byte length is sent as a little-endian uint, so the PC expects
                    // blocks until 700 bytes have arrived, here 512 and then 188.
                    response.AddRange(EndianBitConverter.Little.GetBytes((uint)file.Length));
                    peer.Write(new BlockTransfer { Payload = response.ToArray() }.OriginalData);
                    Assert.Equal((byte)AckCode.Ok, peer.ReadByte());

                    byte[] damaged = Block(file.Take(512).ToArray());
                    damaged[damaged.Length - 1] ^= 0xFF;
                    peer.Write(damaged);
                    Assert.Equal((byte)BlockTransfer.AckCode.CRCError, peer.ReadByte());
                    peer.Write(Block(file.Take(512).ToArray()));
                    Assert.Equal((byte)BlockTransfer.AckCode.OK, peer.ReadByte());
                    peer.Write(Block(file.Skip(512).ToArray()));
                    Assert.Equal((byte)BlockTransfer.AckCode.OK, peer.ReadByte());
                });
                var read = new MemoryStream();
                Assert.True(new FileTransferForm(peer.Manager, null).Receive("PROJECT.DAT", read));
                central.Wait();
                Assert.Equal(file, read.ToArray());

                // Write: the central takes blocks of at most 512 bytes.
                var stored = new List<byte>();
                central = Task.Run(() =>
                {
                    var request = Assert.IsType<BlockTransfer>(peer.ReadFrame());
                    Assert.Equal(BlockTransfer.BlockTransferType.WriteRequest, request.Type);
                    peer.Write((byte)AckCode.Ok);
                    var response = new List<byte> { (byte)BlockTransfer.BlockTransferType.WriteResponse, 0, 1 };
                    // The central gives 512 as its block size in the write response, so the PC
                    // must split the 700 bytes into 512 and 188.
                    response.AddRange(EndianBitConverter.Little.GetBytes((ushort)512));
                    peer.Write(new BlockTransfer { Payload = response.ToArray() }.OriginalData);
                    Assert.Equal((byte)AckCode.Ok, peer.ReadByte());

                    while (stored.Count < file.Length)
                    {
                        Assert.Equal((byte)BlockTransfer.AckCode.OK, peer.ReadByte());
                        // Each block is read back as the OK code, a little-endian length built
                        // from two bytes, the data and its checksum. The loop acknowledges each
                        // block until all 700 bytes are stored.
                        int length = peer.ReadByte() | (peer.ReadByte() << 8);
                        Assert.True(length <= 512);
                        var data = Enumerable.Range(0, length).Select(i => peer.ReadByte()).ToArray();
                        Assert.Equal(IxdalinCRC.Get(new ArraySegment<byte>(data)), peer.ReadByte());
                        stored.AddRange(data);
                        peer.Write((byte)BlockTransfer.AckCode.OK);
                    }
                });
                Assert.True(new FileTransferForm(peer.Manager, null).Send("PROJECT.DAT", new MemoryStream(file)));
                central.Wait();
                Assert.Equal(file, stored);
            }
        }
    }
}
