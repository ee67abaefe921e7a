/*
 * Tests of the Service menu and tool bar jobs against a central started by StartCentral. Each test
 * opens the main window, usually connects, drives menu items or tool buttons, and answers the
 * dialogs with WithDialogs steps. It then checks the central's state through State(), the
 * project's device model, and the command lines written to _log. StartAdmin and
 * ConnectWithComponents prepare the window and a repeater with a detector beneath it, and Text
 * reads a result window. CentralWithComponentsOnly restarts the central without its project file,
 * so connecting has to compare or rebuild the project. Most tests end with Disconnect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
    public class GuiServiceMenuTests : GuiCentralTests
    {
        /// <summary>The main window of a user who passed the admin check (--admin).</summary>
        MainForm StartAdmin()
        {
            // The flag is set before Start, and the assert below confirms that the window built by
            // Start offers the admin service item.
            Program.IsAdmin = true;
            var form = Start();
            Assert.True(Item(form, "tsmiAdminService").Available);
            return form;
        }

        /// <summary>
        /// Connects and adds a repeater and an optical smoke detector below it; the save while
        /// connected gives both to the central.
        /// </summary>
        Component[] ConnectWithComponents(MainForm form)
        {
            // Connecting comes first so that the save at the end writes both components to the
            // central and not only to the file.
            Connect(form);
            var device = Program.DataManager.Device;
            var repeater = AddRepeater(device, "R1");
            // The detector goes into zone 1 and takes the repeater as its parent, so it sits one
            // level below it in the radio tree.
            var detector = AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 1, (TELVENIA.Device.IParent)repeater);
            // The project is new, so the save first asks for a file name and then shows a message
            // closed with OK.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            // Callers depend on this order: index 0 is the repeater and index 1 is the detector.
            return new[] { repeater, detector };
        }

        /// <summary>The text a TextDisplayForm shows, which the step then closes.</summary>
        static Func<Form, bool> Text(Action<string> text)
        {
            // The step handles only a TextDisplayForm and returns false for any other form. The
            // text is handed to the callback before the window is closed.
            return f =>
            {
                if (!(f is QuaraTro.Controls.TextDisplayForm))
                    return false;
                // Single throws unless the result window holds exactly one TextBox.
                text(f.Controls.OfType<TextBox>().Single().Text);
                f.Close();
                return true;
            };
        }

        OperationalStatusValue CentralStatus()
        {
            // The raw status word is cast to the flag enum, so callers test single bits with a
            // mask.
            return (OperationalStatusValue)State().Status;
        }

        [Fact]
        public void MaintenanceModeStartsTheMaintenanceLogAndEndsFromTheToolBar()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            string log = Path.Combine(_dir, "maintenance.log");

            // Switching maintenance mode on asks for the log file, and the path is given here.
            WithDialogs(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").PerformClick, FileName(log));

            Assert.NotEqual((OperationalStatusValue)0, CentralStatus() & OperationalStatusValue.Maintenance);
            Assert.True(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").Checked);
            Assert.True(Item(form, "maintenanceJournalToolStripMenuItem").Checked);
            // The broadcast check becomes available once maintenance mode is on.
            Assert.True(Item(form, "serviceBroadcastCheckToolStripMenuItem").Enabled);

            // The tool bar button ends maintenance mode with no dialog, so no steps are passed.
            WithDialogs(Tool(form, "maintenanceModeEnabledToolStripButton").PerformClick);

            Assert.Equal((OperationalStatusValue)0, CentralStatus() & OperationalStatusValue.Maintenance);
            Assert.False(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").Checked);
            // Formatting with an empty argument and trimming leaves only the fixed part of the
            // message. The check therefore does not depend on the value the log inserts.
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

            // Turning the journal on asks for its file, and the second click turns it off with no
            // dialog.
            WithDialogs(journal.PerformClick, FileName(log));
            Assert.True(journal.Checked);
            // The firmware query makes the components talk to the central, which is what the
            // journal records. Text(t => { }) only closes the result window.
            WithDialogs(Item(form, "getFirmwareVersionsToolStripMenuItem").PerformClick, Text(t => { }));
            WithDialogs(journal.PerformClick);

            Assert.False(journal.Checked);
            string text = File.ReadAllText(log);
            Assert.Contains(new SensorCall().Name, text);
            Assert.Contains(new SetComponentValueV2().Name, text);
            // A second query after the journal is off must leave the file length unchanged, which
            // shows the logging stopped.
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

            // PerformClick does not wait for a modal dialog here: the interval dialog is found
            // afterwards among the open forms and driven directly.
            Item(form, "maintenancePeriodToolStripMenuItem").PerformClick();
            var dialog = Application.OpenForms.OfType<MaintenanceIntervalForm>().Single();
            dialog.Controls.OfType<Button>().Single(b => b.Text == Strings.MaintenanceIntervalReset).PerformClick();
            dialog.Controls.OfType<Button>().Single(b => b.Text == Strings.OK).PerformClick();

            // OK closes and disposes the dialog, so it is gone before the central is checked.
            Assert.True(dialog.IsDisposed);
            var written = new Next();
            // The central's raw value under the parameter's id is decoded through a fresh Next.
            // The predicate compares that date with the project's value, and the assert below
            // checks the match.
            State(s => { written.DeviceValue = s.Parameters[next.Id]; return written.CastedValue == next.CastedValue; });
            Assert.Equal(next.CastedValue, written.CastedValue);
            // After the reset, the next maintenance date lies after today.
            Assert.True(written.CastedValue > DateTime.Today);
            Disconnect(form);
        }

        [Fact]
        public void CapacityOfEnergySourcesShowsEachComponentsBattery()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = ConnectWithComponents(form)[1];

            // The query runs with no dialog to answer, and it fills the detector's battery value
            // from the central's answers.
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
            // A noise value of -100 is stored for the repeater on the first channel of the channel
            // group before the query runs.
            device.SignalStore.Current.SetNoise((TELVENIA.Device.IParent)components[0], device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels[0], -100);

            WithDialogs(Item(form, "getSignalStrengthToolStripMenuItem").PerformClick);

            // The query leaves -60 as the detector's current signal.
            Assert.Equal(-60, (int)detector.CurrentSignalNoisePair.Signal);
            Disconnect(form);
        }

        [Fact]
        public void SrdValuesAndFirmwareVersionsAreListed()
        {
            StartCentral(Pin4711);
            // Two detectors and a sounder in reach of the central, registered as a user registers them.
            _central.PutInReach(7001, TypeCodes.Components.SRD_O);
            _central.PutInReach(7002, TypeCodes.Components.SRD_T);
            _central.PutInReach(7003, TypeCodes.Components.Sounder);
            var form = Start();
            Connect(form);
            Register(form, 3);
            // The components are sorted by id because the listing is expected in id order, and the
            // assertions below compare block by block.
            var units = Program.DataManager.Device.Components.Ordinary.OrderBy(c => c.Id).ToList();
            string srd = null, versions = null;

            WithDialogs(Item(form, "getSRDValuesToolStripMenuItem").PerformClick, Text(t => srd = t));
            WithDialogs(Item(form, "getFirmwareVersionsToolStripMenuItem").PerformClick, Text(t => versions = t));

            // Each listed with its own values, in the order of their ids; every one answered.
            var blocks = srd.Split(new[] { "\n\n" }, StringSplitOptions.None);
            Assert.Equal(units.Select(u => string.Format(Strings.ComponentStatusTitleFormat, u.FullName)), blocks.Select(b => b.Split('\n')[0]));
            // The booleans are compared per unit, so the pollution line must appear in optical
            // blocks and be absent from the others. For an optical detector, a thermal detector
            // and a sounder in that id order, the expected list is true, false, false.
            Assert.Equal(units.Select(u => u.TypeCode == TypeCodes.Components.SRD_O), blocks.Select(b => b.Contains(string.Format(Strings.StatusPollution, 0))));
            Assert.Equal(units.Select(u => u.TypeCode == TypeCodes.Components.SRD_T), blocks.Select(b => b.Contains(string.Format(Strings.StatusTemperature, 21))));
            // Every unit must also store the version it reported, not only the text showing it.
            Assert.Contains(string.Format(Strings.StatusSoftwareVersion, 150), versions);
            Assert.All(units, u => Assert.Equal("150", u.SoftwareVersion));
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
            // Before any battery job has run, the detector has no energy value.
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
            // The number of signal tables is taken first, so exactly one added table can be
            // detected.
            int tables = store.ItemList.Count;

            WithDialogs(Item(form, "getRepeaterSNToolStripMenuItem").PerformClick);

            Assert.Equal(tables + 1, store.ItemList.Count);
            // The added table is the last in the list and carries the manual measurement name.
            Assert.Equal(Strings.ManualNoiseMeasurement, store.ItemList.Last().Name);
            // The average noise of both the repeater and the central is read through the store's
            // current table.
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

            // Lines starting "<- 1F" that carry action 99 are the sounder calls, and two of them
            // are expected. Four "-> 1E" lines are also counted.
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
            // The central must hold files before formatting, so the empty check afterwards means
            // something.
            Assert.NotEmpty(State().Files);

            // The export of the events to WCS, asked after the disconnect, is declined.
            var said = WithDialogs(Item(form, "tsmiFormatSDCard").PerformClick, Answer("Yes"), Answer("OK"), Answer("No"));

            Assert.Equal(Strings.SDCardFormatting_PleaseWait, said[1]);
            // The job ends the connection itself, so this test calls no Disconnect.
            Assert.Empty(State().Files);
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
            Assert.Null(form.ConnStream);
        }

        [Fact]
        public void SystemStabilityShowsTheCentralsStatisticsAndResetsThem()
        {
            StartCentral(Pin4711);
            var form = Start();
            ConnectWithComponents(form);
            // The helper reads the text in column 1 of a given row of the statistics table.
            Func<SystemStatsForm, int, string> value = (f, row) => Field<TableLayoutPanel>(f, "statsTable").GetControlFromPosition(1, row).Text;

            Item(form, "systemStabilityToolStripMenuItem").PerformClick();

            var stats = Application.OpenForms.OfType<SystemStatsForm>().Single();
            // The rows are checked by position: row 3 reads 2, row 2 counts more than 20, row 1
            // reads 0, and row 4 reads 100 percent.
            Assert.Equal("2", value(stats, 3));
            int packets = int.Parse(value(stats, 2));
            Assert.True(packets > 20);
            Assert.Equal("0", value(stats, 1));
            // string.Format uses the current culture, so the expected text has the same decimal
            // separator the form shows.
            Assert.Equal(string.Format("{0:0.00000}%", 100m), value(stats, 4));
            Field<Button>(stats, "resetBtn").PerformClick();
            // After the reset, row 2 must fall back below 3, leaving room for the few frames of
            // the reset itself.
            Assert.True(int.Parse(value(stats, 2)) < 3);
            stats.Close();
            Disconnect(form);
        }

        [Fact]
        public void ChannelGroupScanMeasuresTheNoiseOfTheChosenGroupsChannels()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            bool started = false;
            string worst = null;

            // WithDialogs calls this step repeatedly. The first call sets up and starts the scan,
            // then returns false so the step runs again. Later calls return false until the scan
            // has finished.
            WithDialogs(Item(form, "channelGroupScanToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is ChannelGroupScanForm))
                    return false;
                if (!started)
                {
                    // One measurement per channel instead of ten (half a second each) keeps the
                    // test short.
                    f.GetType().GetField("mMeasurementsPerChannel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, 1);
                    // The fourth entry of the group selector is the group scanned.
                    Field<ComboBox>(f, "channelGroupSelector").SelectedIndex = 3;
                    Field<Button>(f, "scanButton").PerformClick();
                    started = true;
                    return false;
                }
                // The scan counts as finished only when the button is enabled again and the worst
                // noise label shows text.
                if (!Field<Button>(f, "scanButton").Enabled || Field<Label>(f, "noiseLevelValue").Text == "")
                    return false;
                worst = Field<Label>(f, "noiseLevelValue").Text;
                f.Close();
                return true;
            });

            // The four 1C lines are the noise measurements made for that group at one measurement
            // per channel.
            Assert.Equal("-105 dBm", worst);
            var noise = _log.ToString().Split('\n').Where(l => l.StartsWith("<- 1C")).ToList();
            Assert.Equal(4, noise.Count);
            Disconnect(form);
        }

        [Fact]
        public void EventLogSignalTableAndOperationJournalOpenOnTheProject()
        {
            StartCentral(Pin4711);
            var form = Start();
            // The central's events are imported at the connect and kept in the saved project.
            Connect(form, Answer("Cancel"), Events(true), FileName(Path.Combine(_dir, "site.telvenia")));
            var device = Program.DataManager.Device;

            Item(form, "eventLogToolStripMenuItem").PerformClick();
            var events = Application.OpenForms.OfType<EventLogForm>().Single();
            // The grid shows one row per event in the project, and the next line checks that there
            // are events.
            Assert.Equal(device.EventLogStoreV3.List.Count, Field<DataGridView>(events, "mGrid").RowCount);
            Assert.True(device.EventLogStoreV3.List.Count > 0);
            events.Close();

            Item(form, "signalStrengthTableToolStripMenuItem").PerformClick();
            var signals = Application.OpenForms.OfType<SignalTable>().Single();
            // The first entry offered by the selector is the store's current table itself, not a
            // copy.
            Assert.Same(device.SignalStore.Current, Field<ComboBox>(signals, "signalStoreSelector").Items[0]);
            signals.Close();

            var journal = Item(form, "operationJournalToolStripMenuItem");
            journal.PerformClick();
            // A second click while the journal is open must not open another one.
            journal.PerformClick();
            Assert.Single(Application.OpenForms.OfType<OperationJournalForm>());
            Application.OpenForms.OfType<OperationJournalForm>().Single().Close();
            // DoEvents lets the close finish, so the next click opens a fresh journal.
            Application.DoEvents();
            journal.PerformClick();
            Assert.Single(Application.OpenForms.OfType<OperationJournalForm>());
            Application.OpenForms.OfType<OperationJournalForm>().Single().Close();
            Disconnect(form);
        }

        /// <summary>
        /// Runs a communication check from its menu item: the target shown as the text given is
        /// picked and the check started. Gives the targets offered, the components the check
        /// expects and the result it shows.
        /// </summary>
        string CommunicationCheck(MainForm form, string target, out List<string> offered, out List<Component> expected)
        {
            List<string> targets = null;
            List<Component> members = null;
            // The steps are the check form and then OK for the result message.
            var said = WithDialogs(Item(form, "serviceBroadcastCheckToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is CommunicationCheckForm))
                    return false;
                // The communication check mode is chosen before the target, since the target list
                // is read in that mode.
                Field<RadioButton>(f, "communicationCheckRadioButton").Checked = true;
                var selector = Field<ComboBox>(f, "targetSelector");
                // Targets are compared by the text the combo box shows for each item.
                targets = selector.Items.Cast<object>().Select(selector.GetItemText).ToList();
                // A target that is not offered gives index -1, which leaves no target selected.
                selector.SelectedIndex = targets.IndexOf(target);
                // The participants are copied when the check starts, which is what the caller
                // compares.
                members = Field<ListBox>(f, "participantsLb").Items.Cast<Component>().ToList();
                Field<Button>(f, "startBtn").PerformClick();
                // The check runs two radio cycles (326 s); a second later the answers are in, and
                // the seconds are counted on at once: the frame is sent again after 12 of them and
                // the result shown after the last.
                var later = new Timer { Interval = 1000 };
                later.Tick += delegate
                {
                    later.Dispose();
                    // The private tick handler is found by reflection and called 326 times, each
                    // call counting one second.
                    var tick = f.GetType().GetMethod("secondTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
                    for (int second = 0; second < 326; second++)
                        tick.Invoke(f, new object[] { null, EventArgs.Empty });
                    f.Close();
                };
                later.Start();
                // The step has handled the form. The timer closes it later, and the result message
                // is left to the OK step.
                return true;
            }, Answer("OK"));
            offered = targets;
            expected = members;
            // The result is the second text in the list WithDialogs returns, the one the OK step
            // closed.
            return said[1];
        }

        [Fact]
        public void BroadcastCheckInMaintenanceModeFindsTheComponentsOfEachTarget()
        {
            StartCentral(Pin4711);
            var form = Start();
            var components = ConnectWithComponents(form);
            WithDialogs(Item(form, "serviceMaintenanceModeEnabledToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "maintenance.log")));
            var device = Program.DataManager.Device;
            // The second physical zone and the first alarm group are used as targets, each by its
            // broadcast name.
            string zone = device.PhysicalZones[1].BroadcastName, group = device.AlarmGroups[0].BroadcastName;
            List<string> offered;
            List<Component> expected;

            // All components; the second zone, which holds no component (the repeater joins every
            // target); the first alarm group. Only the members answer.
            Assert.Equal(Strings.CommunicationCheckFormTestSuccess, CommunicationCheck(form, new TELVENIA.Device.AllComponents().BroadcastName, out offered, out expected));
            Assert.Equal(components, expected);
            Assert.Contains(zone, offered);
            Assert.Contains(group, offered);
            Assert.Equal(Strings.CommunicationCheckFormTestSuccess, CommunicationCheck(form, zone, out offered, out expected));
            Assert.Equal(new[] { components[0] }, expected);
            Assert.Equal(Strings.CommunicationCheckFormTestSuccess, CommunicationCheck(form, group, out offered, out expected));
            Assert.Equal(components, expected);
            // Each of the three checks sends two calls with action 99, so 3 times 2 gives 6 lines.
            Assert.Equal(6, _log.ToString().Split('\n').Count(l => l.StartsWith("<- 1F") && l.Contains("Action: 99")));
            // Maintenance mode is switched off before disconnecting.
            WithDialogs(Tool(form, "maintenanceModeEnabledToolStripButton").PerformClick);
            Disconnect(form);
        }

        [Fact]
        public void DebugWindowSendsARawFrameAndLogsTheAnswer()
        {
            StartCentral(Pin4711);
            var form = StartAdmin();
            Connect(form);

            // The hidden item of the Help menu (Ctrl+Shift+F11) opens it on its own thread.
            Item(form, "helpToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>()
                .Single(i => i.ShortcutKeys == (Keys.Control | Keys.Shift | Keys.F11)).PerformClick();
            // The debug window opens on another thread, so it is polled until it appears.
            var debug = Wait(() => Application.OpenForms.OfType<DebugForm>().SingleOrDefault());
            // The send controls show once the passcode is typed into the log; then system
            // statistics (0x25) are sent to the central, from the PC.
            debug.Invoke(new MethodInvoker(() =>
            {
                var box = Field<QuaraTro.Controls.SuperRichTextBox>(debug, "logBox");
                box.Focus();
                foreach (char c in "~DEBUGCONTROLS")
                    typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(debug, new object[] { new KeyPressEventArgs(c) });
                Assert.True(Field<Button>(debug, "sendButton").Visible);
                // The text entered is the raw frame to send.
                Field<QuaraTro.Controls.HintTextBox>(debug, "dataTextBox").Text = "0x25 0 0";
                Field<Button>(debug, "sendButton").PerformClick();
            }));
            // The log is read through Invoke and polled until it holds an RX line, which is the
            // answer.
            string log = Wait(() =>
            {
                string text = (string)debug.Invoke(new Func<string>(() => Field<QuaraTro.Controls.SuperRichTextBox>(debug, "logBox").Text));
                return text.Contains("RX") ? text : null;
            });

            Assert.Contains("TX", log);
            Assert.Contains(new SystemStats().Name, log);
            debug.Invoke(new MethodInvoker(debug.Close));
            // The string returned is any non-null value and only ends the wait once no debug
            // window is open.
            Wait(() => Application.OpenForms.OfType<DebugForm>().Any() ? null : "closed");
            // The admin's tool bar button opens it too.
            ((ToolStrip)form.Controls.Find("mainToolStrip", true).Single()).Items.OfType<ToolStripButton>()
                .Single(b => b.Text == Strings.debugConsoleToolstripButtonText).PerformClick();
            // The second opening also happens on another thread, so it is waited for the same way.
            debug = Wait(() => Application.OpenForms.OfType<DebugForm>().SingleOrDefault());
            debug.Invoke(new MethodInvoker(debug.Close));
            Disconnect(form);
        }

        /// <summary>Waits up to 10 s, keeping the window alive, for a value other than null.</summary>
        static T Wait<T>(Func<T> value) where T : class
        {
            // The loop polls 200 times with 50 ms pauses, so it waits about 10 seconds in all
            // before throwing.
            for (int i = 0; i < 200; i++)
            {
                T result = value();
                if (result != null)
                    return result;
                // DoEvents keeps the window's messages processed, so dialogs and closes can finish
                // while the loop waits.
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// A central that holds the components of a project, saved to it while connected, but no
        /// project file, as after a new SD card.
        /// </summary>
        void CentralWithComponentsOnly()
        {
            // The first run saves the repeater and detector to the central while connected.
            StartCentral(Pin4711);
            var form = Start();
            ConnectWithComponents(form);
            Disconnect(form);
            // The window is closed and the central stopped before the second start, so the next
            // test opens a new window.
            form.Close();
            _central.Stop();
            // The second start removes only the project file from the central's files.
            StartCentral(s => s.Files.Remove("PROJECT.DAT"));
        }

        [Fact]
        public void ProjectComparisonAtConnectTakesTheProjectReadBackFromTheCentral()
        {
            CentralWithComponentsOnly();
            var form = Start();
            string path = Path.Combine(_dir, "central.telvenia");

            // The new project's configuration differs from the central's: the two are compared,
            // after the central's has been read back, and the central's is taken and saved.
            var said = WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, Pin("4711"), Answer("Cancel"), Answer("Yes"), f =>
            {
                if (!(f is ProjectComparisonForm))
                    return false;
                // The right-hand project, the one read back from the central, is taken.
                Field<Button>(f, "useRightProjectButton").PerformClick();
                return true;
            }, FileName(path), Events(false));

            // The mismatch warning is the third text answered.
            Assert.Equal(Strings.WarningConfigMismatch, said[2]);
            var device = Program.DataManager.Device;
            Assert.Equal("R1", device.Components.OfType<TELVENIA.Device.Components.Repeater>().Single().Name);
            Assert.Equal("Hall", device.Components[(LogId)1].Name);
            // The taken project is saved under the path given and becomes the open file.
            Assert.Equal(path, Program.DataManager.FileName);
            Disconnect(form);
        }

        [Fact]
        public void ProjectReconstructionRebuildsTheProjectOfACentralWithoutProjectFile()
        {
            CentralWithComponentsOnly();
            var form = Start();
            // The open project belongs to another central.
            Program.DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.SerialNumber>().CastedValue = 10000002;
            string path = Path.Combine(_dir, "rebuilt.telvenia");

            // The central's project is taken instead; it has no project file, so the project is
            // rebuilt from the central's memory and parameters, shown, confirmed and saved.
            var said = WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, Pin("4711"), Answer("No"), Answer("Cancel"), Answer("OK"), f =>
            {
                // The step waits until the confirm button is enabled, which means the rebuild has
                // finished.
                if (!(f is ProjectReconstructionForm) || !Field<Button>(f, "confirmButton").Enabled)
                    return false;
                Field<Button>(f, "confirmButton").PerformClick();
                return true;
            }, FileName(path), Events(false));

            // The fourth text answered reports that the project could not be read and offers
            // recovery.
            Assert.Equal(Strings.ErrorFailedToReadProjectFromDeviceRecover, said[3]);
            var device = Program.DataManager.Device;
            Assert.Equal("R1", device.Components.OfType<TELVENIA.Device.Components.Repeater>().Single().Name);
            Assert.Equal("Hall", device.Components[(LogId)1].Name);
            // The rebuilt project carries 10000001, the central's serial number, not the value set
            // before connecting.
            Assert.Equal(10000001u, device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.SerialNumber>().CastedValue);
            Assert.Equal(path, Program.DataManager.FileName);
            Disconnect(form);
        }
    }
}
