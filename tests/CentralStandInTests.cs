using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaraTro.Connection.Data;
using Stubs.Central;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The central stand-in (stubs/Central) as the program talks to it: the program's
    /// CommunicationManager over a QuaraTro TCP or AES TCP connection to 127.0.0.1.
    /// </summary>
    public class CentralStandInTests : IDisposable
    {
        private static readonly byte[] Mac = { 0x00, 0x20, 0x4A, 0x12, 0x34, 0x56 };
        private readonly string mStateFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".central");

        private sealed class Pc : IDisposable
        {
            private readonly CommunicationThread mThread = new CommunicationThread();
            public readonly CommunicationManager Manager;

            public Pc(ConnectionData connection)
            {
                Manager = new CommunicationManager(mThread, 1000, new RetryHandlerNever());
                mThread.Stream = connection.GetStream();
            }

            public void Dispose()
            {
                var stream = mThread.Stream;
                mThread.Stream = null;
                stream.ClosePort();
            }
        }

        public void Dispose()
        {
            File.Delete(mStateFile);
        }

        [Fact]
        public void ParametersAndFilesWrittenOverTcpAreReadBackAfterARestart()
        {
            var pin = new PIN { CastedValue = 4711 };
            byte[] project = Enumerable.Range(0, 1300).Select(i => (byte)(i * 13)).ToArray();

            var central = new Central(mStateFile, null);
            using (var pc = new Pc(new TCPClient { HostName = "127.0.0.1", Port = central.Start(0) }))
            {
                var status = pc.Manager.SendAndReceive<OperationalStatus>(new OperationalStatus());
                Assert.Equal(OperationalStatusValue.Connected | OperationalStatusValue.Ready, status.FieldStatus);

                pc.Manager.Send(new ParameterWrite(pin));
                Assert.Equal(pin.DeviceValue, pc.Manager.SendAndReceive<ParameterRead>(new ParameterRead(pin)).FieldData);
                Assert.True(new FileTransferForm(pc.Manager, null).Send("PROJECT.DAT", new MemoryStream(project)));
            }
            central.Stop();

            central = new Central(mStateFile, null);
            using (var pc = new Pc(new TCPClient { HostName = "127.0.0.1", Port = central.Start(0) }))
            {
                var read = pc.Manager.SendAndReceive<ParameterRead>(new ParameterRead(pin));
                Assert.Equal(pin.Id, read.FieldId);
                Assert.Equal(pin.DeviceValue, read.FieldData);
                var back = new MemoryStream();
                Assert.True(new FileTransferForm(pc.Manager, null).Receive("PROJECT.DAT", back));
                Assert.Equal(project, back.ToArray());

                Assert.Equal(FileSystemError.ErrorEnum.NoError, pc.Manager.SendAndReceive<FileOperations>(FileOperations.Delete("PROJECT.DAT")).FieldStatus);
                var transfer = new FileTransferForm(pc.Manager, null);
                Assert.False(transfer.Receive("PROJECT.DAT", new MemoryStream()));
                Assert.Equal(FileSystemError.GetErrorName(FileSystemError.ErrorEnum.FileNotFound), transfer.GetErrorMessage());
            }
            central.Stop();
        }

        [Fact]
        public void AnAesLinkChecksThePinAndFollowsTheStateAndClockThePcSets()
        {
            var central = new Central(mStateFile, Mac);
            using (var pc = new Pc(new AESTCPClient("127.0.0.1", central.Start(0), Mac)))
            {
                var discovery = pc.Manager.SendAndReceive<Discovery>(new Discovery());
                Assert.True(discovery.CentralSoftwareVersion >= new Version(1, 6, 7));
                Assert.Equal(0, discovery.FieldProtocolVersionMinor);

                // A new central has PIN 0.
                Assert.False(pc.Manager.SendAndReceive<Connect>(new Connect(1234, false)).FieldPinok);
                var status = new ReceiveQueueHandler(pc.Manager, new List<Type> { typeof(OperationalStatus) });
                Assert.True(pc.Manager.SendAndReceive<Connect>(new Connect(0, false)).FieldPinok);
                // An accepted connect is followed by the central's status.
                Assert.True(status.ReceivedEvent.WaitOne(2000));

                // Running mode: the change is echoed, then reported with the counter at 0.
                var running = OperationalStatusValue.Connected | OperationalStatusValue.Ready | OperationalStatusValue.Running;
                pc.Manager.WaitForStateChange(running, 5000);
                pc.Manager.WaitForRunningMode();
                Assert.Equal(running, pc.Manager.SendAndReceive<OperationalStatus>(new OperationalStatus()).FieldStatus);

                DateTime later = DateTime.Now.AddHours(3);
                pc.Manager.Send(new SystemTimeSet((TimeStamp)later));
                DateTime clock = pc.Manager.SendAndReceive<SystemTimeGet>(new SystemTimeGet()).FieldTime;
                Assert.InRange((clock - later).TotalSeconds, -2, 5);
            }
            central.Stop();
        }
    }
}
