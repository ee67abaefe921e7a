using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.ProductUpdate;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using WcsServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The event-log export and import and the update check through the program's own code,
    /// against the WCS stand-in (stubs/WcsServer) started on a free port.
    /// </summary>
    public class WcsServerStandInTests
    {
        internal static Server Start(params string[] options)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new Server(new[] { port.ToString() }.Concat(options).ToArray());
        }

        private static Base NewDevice()
        {
            var manager = new Manager(TypeCodes.Central.QuaraTro, "TELVENIA", "tel");
            Assert.True(manager.New(true));
            manager.Device.CentralComponent.PhysicalId = 1607;
            return manager.Device;
        }

        /// <summary>A periodic RSSI report (what the signal history shows), CMD DST SRC payload.</summary>
        private static byte[] Rssi(int value)
        {
            return new byte[] { 0x94, 0, 1, (byte)HfDataPackage.CommandType.PeriodicRSSI, (byte)value };
        }

        /// <summary>EventLogStoreV3's process-wide switch to the legacy import call.</summary>
        private static bool UseLegacyCall
        {
            get { return (bool)LegacyFlag.GetValue(null); }
            set { LegacyFlag.SetValue(null, value); }
        }

        private static readonly FieldInfo LegacyFlag = typeof(EventLogStoreV3).GetField("sUseLegacyWCSAPI", BindingFlags.NonPublic | BindingFlags.Static);

        [Fact]
        public void ExportedEventsAreImportedBackByScopeOverTwoPagesAndAWrongPasswordIsRefused()
        {
            UseLegacyCall = false;
            Base device = NewDevice();
            var start = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local);
            // 5001 entries: two blocks for the export and two pages for the import (5000 each).
            for (int i = 0; i <= 5000; i++)
            {
                device.EventLogStoreV3.Add(new EventLogEntryFrame(device, start.AddSeconds(i), Rssi(i), EventLogEntryBase.DirectionEnum.Received), false);
            }
            device.EventLogStoreV3.Add(new EventLogEntryFrame(device, start.AddSeconds(-1), new OperationalStatus(OperationalStatusValue.Running).OriginalData, EventLogEntryBase.DirectionEnum.Sent), false);

            using (Server server = Start("--user", "installer:secret"))
            {
                Assert.Equal(EventLogStoreV3.ServerSyncResult.OK, device.EventLogStoreV3.ExportToServer(device, server.Url, "installer", "secret", DateTime.MinValue, DateTime.MaxValue));

                var imported = new EventLogStoreV3();
                DateTime oldest;
                int count;
                EventLogStoreV3.ServerImportScope completed;
                Assert.Equal(EventLogStoreV3.ServerSyncResult.OK, imported.ImportFromServer(device, server.Url, "installer", "secret",
                    EventLogStoreV3.ServerImportScope.CyclicRSSI, DateTime.MinValue, DateTime.MaxValue, out oldest, out count, out completed, null));

                Assert.Equal(5001, count);
                Assert.Equal(EventLogStoreV3.ServerImportScope.CyclicRSSI, completed);
                Assert.Equal(start, oldest);
                imported.SortByDate();
                Assert.Equal(Enumerable.Range(0, 5001).Select(i => start.AddSeconds(i)), imported.List.Select(e => e.Time));
                Assert.Equal(Rssi(5000).Skip(3).ToArray(), ((EventLogEntryFrame)imported.List.Last()).Frame.Payload);
                Assert.False(UseLegacyCall);

                Assert.Equal(EventLogStoreV3.ServerSyncResult.LoginFailed, new EventLogStoreV3().ImportFromServer(device, server.Url, "installer", "wrong",
                    EventLogStoreV3.ServerImportScope.CyclicRSSI, DateTime.MinValue, DateTime.MaxValue, out oldest, out count, out completed, null));
            }
        }

        [Fact]
        public void AServerWithoutTheSimpleCallIsReadThroughTheLegacyCall()
        {
            Base device = NewDevice();
            string file = Path.GetTempFileName();
            string entry = "{{\"CentralDeviceSerialNumber\":1607,\"Time\":\"2024-01-02T03:04:0{0}.0000000Z\",\"Direction\":\"Received\",\"Data\":\"{1}\",\"Type\":\"HfDataPackage\"}}";
            File.WriteAllText(file, "[" + string.Join(",", Enumerable.Range(5, 2).Select(s => string.Format(entry, s, Convert.ToBase64String(Frame.Create(Rssi(s)).OriginalData)))) + "]");
            UseLegacyCall = false;
            try
            {
                using (Server server = Start("--user", "installer:secret", "--events", file, "--no-simple"))
                {
                    // The import's paging retries any failure after 30 and 60 s; the query of the
                    // newest entry meets the NotImplemented answer at once and sets the same switch.
                    DateTime newest;
                    Assert.Equal(EventLogStoreV3.ServerSyncResult.OK, device.EventLogStoreV3.GetLastServerEntryTime(device, server.Url, "installer", "secret", out newest));
                    Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 6, DateTimeKind.Utc).ToLocalTime(), newest);
                    Assert.True(UseLegacyCall);

                    DateTime oldest;
                    int count;
                    EventLogStoreV3.ServerImportScope completed;
                    Assert.Equal(EventLogStoreV3.ServerSyncResult.OK, device.EventLogStoreV3.ImportFromServer(device, server.Url, "installer", "secret",
                        EventLogStoreV3.ServerImportScope.CyclicRSSI, DateTime.MinValue, DateTime.MaxValue, out oldest, out count, out completed, null));
                    Assert.Equal(2, count);
                }
            }
            finally
            {
                UseLegacyCall = false;
                File.Delete(file);
            }
        }

        [Fact]
        public void UpdateCheckReportsNoUpdateThenAnUpdateThatDownloads()
        {
            IProduct product = new AssTELVENIA();
            Version current = typeof(UpdateManager).Assembly.GetName().Version;
            string folder = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.exe");
            File.WriteAllBytes(setup, new byte[] { 1, 2, 3 });
            Action<Version> publish = version => File.WriteAllText(Path.Combine(folder, product.UpdateInfoFilename),
                new UpdateInformation(product.UpdateInfoProductName, version, setup, new DateTime(2026, 1, 2)).ToUpdateInfoString());
            var manager = new UpdateManager(product.UpdateInfoProductName);
            var progress = new ControlProgressReceiver(new Label(), new ProgressBar(), false);
            try
            {
                using (Server server = Start("--update", folder))
                {
                    string url = server.Url + "update/";
                    Version found;
                    publish(current);
                    Assert.Equal(UpdateManager.UpdateCheckResult.NoNewVersion, manager.CheckForUpdate(url, product.UpdateInfoFilename, current, out found, progress));

                    var next = new Version(current.Major, current.Minor, current.Build + 1, 0);
                    publish(next);
                    Assert.Equal(UpdateManager.UpdateCheckResult.NewVersionAvailable, manager.CheckForUpdate(url, product.UpdateInfoFilename, current, out found, progress));
                    Assert.Equal(next, found);

                    string downloaded;
                    Assert.Equal(UpdateManager.UpdateDownloadResult.UpdateSuccessfullyDownloaded, manager.DownloadUpdate(url, Path.Combine(folder, "download") + Path.DirectorySeparatorChar, out downloaded, progress));
                    Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(downloaded));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
