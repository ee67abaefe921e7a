using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.Maintenance;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Forms;
using Xunit;
using static Tests.GuiMainTests;
using Component = TELVENIA.Device.Component;
using Program = TELVENIA.GUI.Program;
using Strings = TELVENIA.GUI.Strings;

namespace Tests
{
    /// <summary>
    /// The jobs of the Service menu and the tool bar, against the central stand-in: each from the
    /// main window of a Full demo (admin jobs with the admin check passed), connected where the
    /// job needs the central.
    /// </summary>
    public class GuiJobs10Tests : GuiCentralTests, IDisposable
    {
        void IDisposable.Dispose()
        {
            Dispose();
            Program.IsAdmin = false;
        }

        /// <summary>The main window of a user who passed the admin check (--admin).</summary>
        MainForm StartAdmin()
        {
            Program.IsAdmin = true;
            var form = Start();
            Assert.True(Item(form, "tsmiAdminService").Available);
            return form;
        }

        /// <summary>
        /// Connects and adds a repeater and an optical smoke detector below it, with the signals
        /// a starting operation measured; the save while connected gives both to the central.
        /// </summary>
        Component[] ConnectWithComponents(MainForm form)
        {
            Connect(form);
            var device = Program.DataManager.Device;
            var repeater = AddRepeater(device, "R1");
            var detector = AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 1, (TELVENIA.Device.IParent)repeater);
            foreach (var c in new[] { repeater, detector })
                c.CurrentSignalNoisePair = c.ReferenceSignalNoisePair = new SignalNoisePair(-60, -105);
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            return new[] { repeater, detector };
        }

        /// <summary>The text a TextDisplayForm shows, which the step then closes.</summary>
        static Func<Form, bool> Text(Action<string> text)
        {
            return f =>
            {
                if (!(f is TextDisplayForm))
                    return false;
                text(f.Controls.OfType<TextBox>().Single().Text);
                f.Close();
                return true;
            };
        }

        OperationalStatusValue CentralStatus()
        {
            return (OperationalStatusValue)State().Status;
        }

        [Fact]
        public void MaintenanceModeStartsTheMaintenanceLogAndEndsFromTheToolBar()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            string log = Path.Combine(_dir, "maintenance.log");

            WithDialogs(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").PerformClick, FileName(log));

            Assert.NotEqual((OperationalStatusValue)0, CentralStatus() & OperationalStatusValue.Maintenance);
            Assert.True(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").Checked);
            Assert.True(Item(form, "maintenanceJournalToolStripMenuItem").Checked);
            Assert.True(Item(form, "serviceBroadcastCheckToolStripMenuItem").Enabled);

            WithDialogs(Tool(form, "maintenanceModeEnabledToolStripButton").PerformClick);

            Assert.Equal((OperationalStatusValue)0, CentralStatus() & OperationalStatusValue.Maintenance);
            Assert.False(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").Checked);
            Assert.Contains(string.Format(Strings.MaintenanceStartedFormat, "").Trim(), File.ReadAllText(log));
            Disconnect(form);
        }

        [Fact]
        public void MaintenanceJournalLogsTheComponentValuesUntilSwitchedOff()
        {
            StartCentral(Pin4711);
            var form = Start();
            ConnectWithComponents(form);
            string log = Path.Combine(_dir, "journal.log");
            var journal = Item(form, "maintenanceJournalToolStripMenuItem");

            WithDialogs(journal.PerformClick, FileName(log));
            Assert.True(journal.Checked);
            WithDialogs(Item(form, "getFirmwareVersionsToolStripMenuItem").PerformClick, Text(t => { }));
            WithDialogs(journal.PerformClick);

            Assert.False(journal.Checked);
            string text = File.ReadAllText(log);
            Assert.Contains(new SensorCall().Name, text);
            Assert.Contains(new SetComponentValueV2().Name, text);
            long length = new FileInfo(log).Length;
            WithDialogs(Item(form, "getFirmwareVersionsToolStripMenuItem").PerformClick, Text(t => { }));
            Assert.Equal(length, new FileInfo(log).Length);
            Disconnect(form);
        }

        [Fact]
        public void MaintenancePeriodStartsANewIntervalOnTheCentral()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            var next = Program.DataManager.Device.Parameters.GetParameter<Next>();

            Item(form, "maintenancePeriodToolStripMenuItem").PerformClick();
            var dialog = Application.OpenForms.OfType<MaintenanceIntervalForm>().Single();
            dialog.Controls.OfType<Button>().Single(b => b.Text == Strings.MaintenanceIntervalReset).PerformClick();
            dialog.Controls.OfType<Button>().Single(b => b.Text == Strings.OK).PerformClick();

            Assert.True(dialog.IsDisposed);
            var written = new Next();
            written.DeviceValue = State().Parameters[next.Id];
            Assert.Equal(next.CastedValue, written.CastedValue);
            Assert.True(written.CastedValue > DateTime.Today);
            Disconnect(form);
        }

        [Fact]
        public void CapacityOfEnergySourcesShowsEachComponentsBattery()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = ConnectWithComponents(form)[1];

            WithDialogs(Item(form, "getCapacityEnergySourceToolStripMenuItem").PerformClick);

            Assert.Equal(100u, detector.MainEnergyPercent);
            Disconnect(form);
        }

        [Fact]
        public void SignalStrengthQueryGivesEachComponentItsSignal()
        {
            StartCentral(Pin4711);
            var form = Start();
            var components = ConnectWithComponents(form);
            var detector = components[1];
            // The noise at the repeater, as a measurement left it.
            var device = Program.DataManager.Device;
            device.SignalStore.Current.SetNoise((TELVENIA.Device.IParent)components[0], device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels[0], -100);

            WithDialogs(Item(form, "getSignalStrengthToolStripMenuItem").PerformClick);

            Assert.Equal(-60, (int)detector.CurrentSignalNoisePair.Signal);
            Disconnect(form);
        }

        [Fact]
        public void SrdValuesAndFirmwareVersionsAreListed()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = ConnectWithComponents(form)[1];
            string srd = null, versions = null;

            WithDialogs(Item(form, "getSRDValuesToolStripMenuItem").PerformClick, Text(t => srd = t));
            WithDialogs(Item(form, "getFirmwareVersionsToolStripMenuItem").PerformClick, Text(t => versions = t));

            Assert.Contains(string.Format(Strings.ComponentStatusTitleFormat, detector.FullName), srd);
            Assert.Contains(string.Format(Strings.StatusPollution, 0), srd);
            Assert.Contains(string.Format(Strings.StatusSoftwareVersion, 150), versions);
            Assert.Equal("150", detector.SoftwareVersion);
            Disconnect(form);
        }

        [Fact]
        public void AdminValuesTlnListVersionSerialNumberAndSignal()
        {
            StartCentral(Pin4711);
            var form = StartAdmin();
            var detector = ConnectWithComponents(form)[1];
            string text = null;

            WithDialogs(Item(form, "getValuesTLNToolStripMenuItem").PerformClick, Text(t => text = t));

            Assert.Contains(string.Format(Strings.ComponentStatusTitleFormat, detector.FullName), text);
            Assert.Contains(string.Format(Strings.StatusSoftwareVersion, 150), text);
            Assert.Contains(string.Format(Strings.StatusPhysIdFormat, detector.PhysicalId), text);
            Disconnect(form);
        }

        [Fact]
        public void AdminResetBatteriesEndsWithTheNewBatteryValues()
        {
            StartCentral(Pin4711);
            var form = StartAdmin();
            var detector = ConnectWithComponents(form)[1];
            Assert.Equal(0u, detector.MainEnergyPercent);

            // No timeout message: the components answered with their values.
            WithDialogs(Item(form, "resetBatteriesToolStripMenuItem").PerformClick);

            Assert.Equal(100u, detector.MainEnergyPercent);
            Disconnect(form);
        }

        [Fact]
        public void AdminRepeaterNoiseMeasuresTheCentralAndTheRepeatersIntoANewSignalTable()
        {
            StartCentral(Pin4711);
            var form = StartAdmin();
            var repeater = ConnectWithComponents(form)[0];
            var store = Program.DataManager.Device.SignalStore;
            int tables = store.ItemList.Count;

            WithDialogs(Item(form, "getRepeaterSNToolStripMenuItem").PerformClick);

            Assert.Equal(tables + 1, store.ItemList.Count);
            Assert.Equal(Strings.ManualNoiseMeasurement, store.ItemList.Last().Name);
            Assert.Equal(-105, (int)store.Current.GetAverageNoise((TELVENIA.Device.IParent)repeater));
            Assert.Equal(-105, (int)store.Current.GetAverageNoise(Program.DataManager.Device.CentralParent));
            Disconnect(form);
        }

        [Fact]
        public void AdminSounderBroadcastAcousticCallsAllComponentsTwice()
        {
            StartCentral(Pin4711);
            var form = StartAdmin();
            ConnectWithComponents(form);

            WithDialogs(Item(form, "sounderBCAcousticToolStripMenuItem").PerformClick);

            var lines = _log.ToString().Split('\n');
            Assert.Equal(2, lines.Count(l => l.StartsWith("<- 1F") && l.Contains("Action: 99")));
            Assert.Equal(4, lines.Count(l => l.StartsWith("-> 1E")));
            Disconnect(form);
        }

        [Fact]
        public void AdminFormatSdCardClearsTheCentralsFilesAndDisconnects()
        {
            StartCentral(Pin4711);
            var form = StartAdmin();
            Connect(form);
            Assert.NotEmpty(State().Files);

            // The export of the events to WCS, asked after the disconnect, is declined.
            var said = WithDialogs(Item(form, "tsmiFormatSDCard").PerformClick, Answer("Yes"), Answer("OK"), Answer("No"));

            Assert.Equal(Strings.SDCardFormatting_PleaseWait, said[1]);
            Assert.Empty(State().Files);
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
        }
    }
}
