using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Activation;
using QuaraTro.Connection;
using QuaraTro.Connection.Data;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using Stubs.Central;
using TELVENIA.Data;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using TELVENIA.GUI.States.Manager;
using Xunit;
using static Tests.GuiMainTests;
using ConnectionSettings = QuaraTro.Connection.Properties.Settings;
using Settings = TELVENIA.GUI.Properties.Settings;
using Program = TELVENIA.GUI.Program;

namespace Tests
{
    /// <summary>
    /// The main window's jobs with the central: connect, save, disconnect, system time, reset
    /// central, alive check, a central that does not answer.
    /// </summary>
    public class GuiConnectTests : GuiCentralTestBase
    {
        [Fact]
        public void ConnectAsksThePinSetsTheClockReadsTheVersionsAndTheEventLogAndShowsTheState()
        {
            StartCentral(s => s.ClockOffsetTicks = TimeSpan.FromHours(3).Ticks);
            var form = Start();
            string path = Path.Combine(_dir, "site." + Global.Get().FileExtension);

            // A wrong PIN is asked again; the factory PIN 0 is then replaced; the clock, three
            // hours off, is set; the central has no project yet; its events are imported and kept
            // in the project, saved under a name, before the central's log is cleared.
            var said = WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick,
                Pin("1234"), Pin("0000"), NewPin("4711"), NewPin("4711"), Answer("Yes"), Answer("Cancel"), Events(true), FileName(path));

            Assert.Equal(TELVENIA.GUI.Strings.WarningSystemTimeWrong, said[4]);
            var connected = OperationalStatusValue.Connected | OperationalStatusValue.Ready;
            Assert.Equal(connected.GetStatusText(), StatusText(form));
            Tool(form, "sysStatToolStripButton").PerformClick();
            Assert.Contains(connected.GetStatusText(), Field<ContextMenuStrip>(form, "toolstripInfoPopup").Items.Cast<ToolStripItem>().Select(i => i.Text));
            Field<ContextMenuStrip>(form, "toolstripInfoPopup").Close();
            var device = Program.DataManager.Device;
            Assert.Equal("1.7.0 (10 / 10)", device.CentralParent.SoftwareVersion);
            Assert.Equal(10000001u, device.CentralComponent.PhysicalId);
            Assert.Contains(device.EventLogStoreV3.List.OfType<EventLogEntryFrame>(), e => e.Data[0] == 0x02);
            Assert.True(File.Exists(path));
            var state = State();
            Assert.Equal(4711u, BitConverter.ToUInt32(state.Parameters[15], 0));
            Assert.InRange(TimeSpan.FromTicks(state.ClockOffsetTicks).TotalSeconds, -60, 60);
            Assert.Empty(CentralFile(state, "EVENTS.LOG"));

            Disconnect(form);
        }

        [Fact]
        public void SaveWhileConnectedWritesTheProjectThatTheNextConnectReads()
        {
            StartCentral(Pin4711);
            var form = Start();
            var toggle = Tool(form, "connectToolStripButton");
            WithDialogs(toggle.PerformClick, Pin("4711"), Answer("Cancel"), Events(false));
            Program.DataManager.Device.CentralComponent.Name = "Cellar";

            // A new project is saved under a name first; the central gets its data and the file.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            Assert.Equal("Cellar", CentralProjectName());
            WithDialogs(toggle.PerformClick, Answer("No"));
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
            form.Close();

            // The next start has a new project, which takes the one the central holds.
            form = Start();
            WithDialogs(Tool(form, "connectToolStripButton").PerformClick, Pin("4711"), Events(false));
            Assert.Equal("Cellar", Program.DataManager.Device.CentralComponent.Name);
            Assert.False(Program.DataManager.FileNameSet);
            Disconnect(form);
        }

        [Fact]
        public void DisconnectSendsTheUnsavedProjectAndClearsTheState()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            Program.DataManager.Device.CentralComponent.Name = "Attic";

            Disconnect(form);

            Assert.Equal("Attic", CentralProjectName());
            Assert.Null(form.ConnStream);
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
            Assert.True(Item(form, "connectToolStripMenuItem").Enabled);
        }

        [Fact]
        public void SystemTimeReadsAndSetsTheCentralClock()
        {
            StartCentral(s => { Pin4711(s); s.ClockOffsetTicks = TimeSpan.FromHours(3).Ticks; });
            var form = Start();
            // The clock warning at connect is declined, so the central keeps its time.
            Connect(form, Answer("No"), Answer("Cancel"), Events(false));
            DateTime shown = DateTime.MinValue;
            var set = new DateTime(2030, 1, 2, 10, 20, 30);

            WithDialogs(Item(form, "systemTimeToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is SystemTimeForm))
                    return false;
                shown = Field<DateTimePicker>(f, "timePicker").Value;
                Field<MonthCalendar>(f, "datePicker").SetDate(set.Date);
                Field<DateTimePicker>(f, "timePicker").Value = set;
                Field<Button>(f, "btnSet").PerformClick();
                f.Close();
                return true;
            });

            Assert.InRange((shown - DateTime.Now.AddHours(3)).TotalMinutes, -1, 1);
            Assert.InRange((DateTime.Now.AddTicks(State().ClockOffsetTicks) - set).TotalSeconds, -5, 5);
            Disconnect(form);
        }

        [Fact]
        public void ResetCentralFromTheToolBarAndTheCentralMenuRefreshesTheStatusLater()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            var repeater = AddRepeater(Program.DataManager.Device, "R1");
            repeater.ComponentStatus.Flags = ComponentStatus.ComponentStatusFlags.FaultRadioConnection;

            Tool(form, "resetCentralToolStripButton").PerformClick();
            Field<ToolStripMenuItem>(form, "contextCentralResetToolStripMenuItem").PerformClick();

            // 30 s later the component status is read again: the central reports no flags.
            var until = DateTime.Now.AddSeconds(40);
            WithDialogs(() =>
            {
                while (repeater.ComponentStatus.Flags != 0 && DateTime.Now < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            });
            Assert.Equal((ComponentStatus.ComponentStatusFlags)0, repeater.ComponentStatus.Flags);
            // The central logs each reset it gets (record: length, direction, time, command).
            var log = CentralFile(State(), "EVENTS.LOG");
            int resets = 0;
            for (int i = 0; i < log.Length; i += log[i])
                resets += log[i + 8] == 0x21 ? 1 : 0;
            Assert.Equal(2, resets);
            Disconnect(form);
        }

        [Fact]
        public void AliveCheckAsksTheCentralForItsStateEveryMinute()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            var manager = Field<StateManagerCentral>(form, "_stateManager");
            var timer = Field<System.Timers.Timer>(manager, "mAliveTimer");
            Assert.True(timer.Enabled);
            Assert.Equal(60000, timer.Interval);
            Func<int> requests = () => _log.ToString().Split('\n').Count(l => l.StartsWith("<- 03"));
            int before = requests();

            // What the timer does when the minute is up.
            manager.GetType().GetMethod("AliveAliveTimerElapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { null, null });

            Assert.Equal(before + 1, requests());
            Assert.True(timer.Enabled);
            Assert.True(manager.IsConnected);
            Disconnect(form);
        }

        [Fact]
        public void ACentralThatDoesNotAnswerEndsInTheFailedConnectMessage()
        {
            // Takes the connection and the PC's bytes, and answers nothing.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var silent = new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                        while (client.GetStream().Read(new byte[256], 0, 256) > 0) { }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            silent.Start();
            StoreConnection(((IPEndPoint)listener.LocalEndpoint).Port);
            var form = Start();

            var said = WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, Answer("Cancel"), Answer("OK"), Answer("OK"));

            listener.Stop();
            // The question to try again is declined; the error, then the code's message follow.
            Assert.Equal(TELVENIA.GUI.Strings.StatusFailedToConnect, said[2]);
            Assert.Null(form.ConnStream);
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
        }
    }
}
