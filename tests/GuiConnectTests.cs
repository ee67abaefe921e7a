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
    /// The main window with the central stand-in (stubs/Central) on 127.0.0.1 over AES TCP: the
    /// connection is stored as Connection > Setup stores it and chosen in the chooser at start;
    /// menus and tool bar are clicked and dialogs answered as a user does.
    /// </summary>
    public abstract class GuiCentralTests : IDisposable
    {
        static readonly byte[] Mac = { 0x00, 0x20, 0x4A, 0x12, 0x34, 0x56 };
        protected readonly string _dir = Path.Combine(Path.GetTempPath(), "guiconnect-" + Guid.NewGuid().ToString("N"));
        readonly List<MainForm> _forms = new List<MainForm>();
        protected readonly StringWriter _log = new StringWriter();
        protected Central _central;

        protected GuiCentralTests()
        {
            Directory.CreateDirectory(_dir);
            Settings.Default.MRU = "";
            Settings.Default.AutoOpenLastUsedFile = false;
            Settings.Default.Save();
        }

        public void Dispose()
        {
            foreach (var form in _forms.Where(f => !f.IsDisposed))
            {
                // A window closed while connected would ask about the event export after it is gone.
                if (Field<StateManagerCentral>(form, "_stateManager").IsConnected)
                    Disconnect(form);
                Program.DataManager.SetDirty(false);
                form.Close();
                form.Dispose();
            }
            _central?.Stop();
            Directory.Delete(_dir, true);
            Program.IsAdmin = false;
        }

        string StateFile { get { return Path.Combine(_dir, "central.state"); } }

        /// <summary>The central's state as it last saved it (read again while it writes).</summary>
        protected CentralState State()
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var file = File.OpenRead(StateFile))
                        return (CentralState)new BinaryFormatter().Deserialize(file);
                }
                catch (Exception) when (i < 20)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// The central's state once it holds what <paramref name="done"/> looks for (at most 5 s):
        /// the stand-in acknowledges a frame before it handles and saves it.
        /// </summary>
        protected CentralState State(Func<CentralState, bool> done)
        {
            var state = State();
            for (int i = 0; i < 100 && !done(state); i++)
            {
                Thread.Sleep(50);
                state = State();
            }
            return state;
        }

        /// <summary>
        /// Starts the stand-in with factory settings, changed first where asked, and stores the
        /// AES connection to it.
        /// </summary>
        protected void StartCentral(Action<CentralState> change = null)
        {
            if (change != null)
            {
                new Central(StateFile, Mac);
                var state = State();
                change(state);
                using (var file = File.Create(StateFile))
                    new BinaryFormatter().Serialize(file, state);
            }
            _central = new Central(StateFile, Mac) { Log = TextWriter.Synchronized(_log) };
            StoreConnection(_central.Start(0));
        }

        protected static void Pin4711(CentralState state)
        {
            state.Parameters[15] = BitConverter.GetBytes(4711u);
        }

        protected static void StoreConnection(int port)
        {
            var connections = new List<ConnectionData> { new AESTCPClient("127.0.0.1", port, Mac) { Name = "stand-in" } };
            ConnectionSettings.Default.ConnSetup = Serialization.SerializeToString(connections);
            ConnectionSettings.Default.Save();
        }

        /// <summary>
        /// Shows the main window as Program.Main does after the licence check (a Full demo), and
        /// picks the stored connection in the connection chooser it opens.
        /// </summary>
        protected MainForm Start()
        {
            var product = new AssTELVENIA();
            Global.Set(product);
            Program.ActivationInfo = new Information(product, product.FullEdition, Program.ActivationVersionCurrent, false);
            Program.DataManager = new Manager(TypeCodes.Central.QuaraTro, product.FullName, product.FileExtension);
            var form = new MainForm();
            _forms.Add(form);
            WithDialogs(form.Show, f =>
            {
                if (!(f is SetupForm))
                    return false;
                var list = (ListBox)f.Controls.Find("connectionList", true).Single();
                list.SelectedItem = list.Items.OfType<AESTCPClient>().Single();
                ((Button)f.Controls.Find("okButton", true).Single()).PerformClick();
                return true;
            });
            return form;
        }

        protected static Func<Form, bool> Pin(string pin)
        {
            return f =>
            {
                if (!(f is PINEntry))
                    return false;
                f.Controls.Find("pinBox", true).Single().Text = pin;
                ((Button)f.Controls.Find("okButton", true).Single()).PerformClick();
                return true;
            };
        }

        /// <summary>The new PIN asked for when the central still has the factory PIN.</summary>
        protected static Func<Form, bool> NewPin(string pin)
        {
            return f =>
            {
                if (!(f is NumberInputForm))
                    return false;
                f.Controls.OfType<TextBox>().Single().Text = pin;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
        }

        /// <summary>The event-log question at connect: the central's events, or none.</summary>
        protected static Func<Form, bool> Events(bool fromCentral)
        {
            return f =>
            {
                if (!(f is EventLogImportQueryDialog))
                    return false;
                ((CheckBox)f.Controls.Find("serverEventsCb", true).Single()).Checked = false;
                ((Button)f.Controls.Find(fromCentral ? "importBtn" : "noImportBtn", true).Single()).PerformClick();
                return true;
            };
        }

        protected static ToolStripItem Tool(MainForm form, string name)
        {
            return ((ToolStrip)form.Controls.Find("mainToolStrip", true).Single()).Items[name];
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        protected static string StatusText(MainForm form)
        {
            return Field<ToolStripStatusLabel>(form, "toolStripStatus").Text;
        }

        /// <summary>Connects a new project to a central with PIN 4711 and no project file.</summary>
        protected static void Connect(MainForm form, params Func<Form, bool>[] more)
        {
            var steps = new List<Func<Form, bool>> { Pin("4711") };
            steps.AddRange(more.Length > 0 ? more : new[] { Answer("Cancel"), Events(false) });
            WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, steps.ToArray());
            Assert.Equal((OperationalStatusValue.Connected | OperationalStatusValue.Ready).GetStatusText(), StatusText(form));
        }

        /// <summary>Disconnects through the menu; the export of the events to WCS is declined.</summary>
        protected static void Disconnect(MainForm form)
        {
            WithDialogs(Item(form, "disconnectToolStripMenuItem").PerformClick, Answer("No"));
        }

        /// <summary>
        /// Registers the units in reach through Register participant: the dialog is closed once
        /// it lists them all, the new project is then saved under a name and sent to the central.
        /// </summary>
        protected void Register(MainForm form, int units)
        {
            WithDialogs(Item(form, "registerParticipantToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is RegisterForm) || Field<ListBox>(f, "mRegistered").Items.Count < units)
                    return false;
                f.Close();
                return true;
            }, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
        }

        protected static byte[] CentralFile(CentralState state, string name)
        {
            byte[] data;
            return state.Files.TryGetValue(name, out data) ? data : null;
        }

        protected string CentralProjectName()
        {
            return TELVENIA.Device.Base.Deserialize(CentralFile(State(), "PROJECT.DAT")).CentralComponent.Name;
        }
    }

    /// <summary>The connection jobs of the main window.</summary>
    public class GuiConnectTests : GuiCentralTests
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

            Func<int> statusRequests = () => _log.ToString().Split('\n').Count(l => l.StartsWith("<- 13"));
            int before = statusRequests();
            Tool(form, "resetCentralToolStripButton").PerformClick();
            Field<ToolStripMenuItem>(form, "contextCentralResetToolStripMenuItem").PerformClick();

            // 30 s after each reset the component status is read again: the central reports no flags.
            var until = DateTime.Now.AddSeconds(45);
            WithDialogs(() =>
            {
                while ((statusRequests() < before + 2 || Application.OpenForms.OfType<ProgressForm>().Any()) && DateTime.Now < until)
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
        public void AReconnectLeavesTheParticipantsTheirOwnSoftwareVersions()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            var device = Program.DataManager.Device;
            var participants = new[]
            {
                AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 1, device.CentralParent),
                AddComponent(device, "Kitchen", TypeCodes.Components.SRD_O, 2, device.CentralParent),
            };
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            WithDialogs(Item(form, "getFirmwareVersionsToolStripMenuItem").PerformClick, Close);
            Assert.Equal(new[] { "150", "150" }, participants.Select(c => c.SoftwareVersion));
            Disconnect(form);

            // The project knows the central, so no PIN is asked.
            WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, Events(false));

            // The versions of the central's modules (10) are the central's alone.
            Assert.Equal("1.7.0 (10 / 10)", device.CentralParent.SoftwareVersion);
            Assert.Equal(new[] { "150", "150" }, participants.Select(c => c.SoftwareVersion));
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

        [Fact]
        public void ACentralThatStopsWhileConnectedIsReportedByTheAliveCheckAndDisconnected()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            _central.Stop();

            // The alive check comes at once instead of after its minute. Its send finds the link
            // closed: the central is reported unplugged, the events are not exported, and the
            // check's question to try again is declined.
            Field<System.Timers.Timer>(Field<StateManagerCentral>(form, "_stateManager"), "mAliveTimer").Interval = 100;
            var said = WithDialogs(() => { }, Answer("OK"), Answer("No"), Answer("No"));

            Assert.Equal(TELVENIA.GUI.Strings.ErrorDeviceUnplugged, said[0]);
            Assert.Equal(TELVENIA.GUI.Strings.ErrorPingPongTimeout, said[2]);
            Assert.Null(form.ConnStream);
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
        }
    }
}
