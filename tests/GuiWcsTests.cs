/*
 * Runs the application's WCS and online-update jobs end to end through its real forms, against a
 * local WcsServer Server and a Central, each started on a free port. The constructor gives every
 * test a fresh temp folder, a cleared stored login and a new data manager for the activated
 * product. Each Server, Central and main window a test starts adds a clean-up action, and Dispose
 * runs these newest first. Answering and Pump keep the UI thread's message loop running while a
 * job waits on modal dialogs, which a timer answers step by step. Start and Connected build the
 * main window from a stored connection setup; Connected first saves a project and writes its PIN
 * and ConfigCRC to the central.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Activation;
using QuaraTro.Connection;
using QuaraTro.Connection.Data;
using QuaraTro.Controls;
using QuaraTro.Login;
using QuaraTro.Product;
using QuaraTro.ProductUpdate;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using Central = Stubs.Central.Central;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Parameter.Wcs;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Controls;
using TELVENIA.GUI.Forms;
using WcsServer;
using Xunit;
using ConnSettings = QuaraTro.Connection.Properties.Settings;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>
    /// The jobs that reach the WCS web service and the update server, as a user runs them, against
    /// the stand-ins (stubs/WcsServer, stubs/Central) started on free ports. Each test begins where
    /// Program.Main goes after the licence check: the product set and a Full demo as the activation.
    /// </summary>
    public class GuiWcsTests : IDisposable
    {
        /// <summary>
        /// The central's serial number, used four ways: as the project's SerialNumber, as the
        /// component's PhysicalId, as the key of the server's --device option and as
        /// CentralDeviceSerialNumber in the events file.
        /// </summary>
        private const uint Serial = 10000001;
        private const string Mac = "00-20-4A-12-34-56";
        /// <summary>
        /// The Central and every AESTCPClient are built with these same bytes, so both ends of the
        /// AES link agree; the string form goes only into the server's --device option.
        /// </summary>
        private static readonly byte[] MacBytes = { 0x00, 0x20, 0x4A, 0x12, 0x34, 0x56 };

        /// <summary>
        /// A unique folder per test instance, so runs never share state files; Dispose deletes it
        /// recursively.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "guiwcs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Clean-up actions in the order they were added; Dispose runs them reversed.
        /// </summary>
        private readonly List<Action> mCleanUp = new List<Action>();

        /// <summary>The product with its update location at the update stand-in's port.</summary>
        private sealed class LocalUpdates : AssTELVENIA, IProduct
        {
            /// <summary>
            /// Hides the base's UpdateURL with a settable property, so a test can point it at a
            /// server whose port is only known at run time; the class lists IProduct again for
            /// calls through that interface.
            /// </summary>
            public new string UpdateURL { get; set; }
        }

        public GuiWcsTests()
        {
            Directory.CreateDirectory(mDir);
            // Clears any login stored for installer at WCS, so each job asks in the login dialog
            // and the Login steps meet it.
            LoginStore.ClearUserLogin("WCS", "installer");
            LoginStore.SetDefaultFormProperties(null, null);
            // Every test starts from the default product; OnlineUpdate... activates its own
            // product on top of this.
            Activate(new AssTELVENIA());
        }

        public void Dispose()
        {
            // Reversing puts the main window's clean-up before the Central's and the Server's, so
            // a disconnect at clean-up still reaches both; the list is not used again afterwards.
            mCleanUp.Reverse();
            mCleanUp.ForEach(a => a());
            // Start stores a connection setup in the saved settings, so it is emptied here and the
            // next test's window does not find it.
            ConnSettings.Default.ConnSetup = "";
            ConnSettings.Default.Save();
            Directory.Delete(mDir, true);
        }

        /// <summary>
        /// Sets the global product, a Full-edition activation and a new data manager; New(true)
        /// must succeed, or the test fails at once.
        /// </summary>
        private static void Activate(IProduct product)
        {
            Global.Set(product);
            Program.ActivationInfo = new Information(product, product.FullEdition, Program.ActivationVersionCurrent, false);
            Program.DataManager = new Manager(TypeCodes.Central.QuaraTro, product.FullName, product.FileExtension);
            Assert.True(Program.DataManager.New(true));
        }

        /// <summary>
        /// Binds a listener to port 0 only to learn a free port, then releases it for the Server;
        /// the user installer:secret is what Login("secret") must type. For example,
        /// Wcs("--events", file) passes port, "--user", "installer:secret", "--events", file.
        /// </summary>
        private Server Wcs(params string[] options)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new Server(new[] { port.ToString(), "--user", "installer:secret" }.Concat(options).ToArray());
            mCleanUp.Add(server.Dispose);
            return server;
        }

        /// <summary>A central stand-in with an XPort's AES link; gives its port.</summary>
        private int StartCentral()
        {
            // The Central keeps its state in a file in the test folder, so that file goes when
            // Dispose deletes the folder.
            var central = new Central(Path.Combine(mDir, "central.state"), MacBytes);
            mCleanUp.Add(central.Stop);
            // Start(0) lets the system choose the port and returns it; Connected and the --device
            // options need that number.
            return central.Start(0);
        }

        /// <summary>Writes the parameters to the central, as writing a project leaves them.</summary>
        private static void Write(int port, params DeviceParameter[] parameters)
        {
            // Opens its own AES link with MacBytes; the manager waits 1000 per command and uses
            // RetryHandlerNever, and each parameter is sent as one ParameterWrite.
            var thread = new CommunicationThread { Stream = new AESTCPClient("127.0.0.1", port, MacBytes).GetStream() };
            var manager = new CommunicationManager(thread, 1000, new RetryHandlerNever());
            foreach (DeviceParameter parameter in parameters)
                manager.Send(new ParameterWrite(parameter));
            // The stream is detached from the thread before its port is closed.
            var stream = thread.Stream;
            thread.Stream = null;
            stream.ClosePort();
        }

        /// <summary>
        /// The stand-in's --events file: frames the central received at the given times.
        /// </summary>
        private string Events(params Tuple<DateTime, Frame>[] frames)
        {
            string file = Path.Combine(mDir, "events.json");
            // Braces are doubled for string.Format; each time is converted to UTC and written with
            // seven fraction digits and a Z, and Data is the frame's OriginalData in Base64. Two
            // frames give "[{...},{...}]".
            File.WriteAllText(file, "[" + string.Join(",", frames.Select(f => string.Format(
                "{{\"CentralDeviceSerialNumber\":{0},\"Time\":\"{1:yyyy-MM-ddTHH:mm:ss.fffffff}Z\",\"Direction\":\"Received\",\"Data\":\"{2}\"}}",
                Serial, f.Item1.ToUniversalTime(), Convert.ToBase64String(f.Item2.OriginalData)))) + "]");
            return file;
        }

        /// <summary>A periodic RSSI report of target 1 to the central: signal and noise in -dBm.</summary>
        private static Frame Rssi(byte signal, byte noise)
        {
            // Only the last two bytes vary: signal and noise as positive numbers, so Rssi(60, 100)
            // is later read back as SignalStrength -60.
            return Frame.Create(new byte[] { 0x94, 0, 1, (byte)HfDataPackage.CommandType.PeriodicRSSI, 0, 0, 1, signal, noise });
        }

        /// <summary>
        /// Runs the action, and waits until its dialogs are answered: a timer answers them in
        /// turn, on their own thread; each step acts on the dialog and returns true when it did.
        /// Wait and progress dialogs close by themselves; any other dialog no step expects is
        /// closed and fails the test, and after 30 s every dialog is closed, so a broken job fails
        /// instead of hanging.
        /// </summary>
        private static void Answering(Action action, params Func<Form, bool>[] steps)
        {
            // Steps are taken strictly in order; a step that returns false leaves the dialog for
            // the next tick.
            var queue = new Queue<Func<Form, bool>>(steps);
            // Holds answered dialogs, so one still closing is not handed the next step.
            var handled = new HashSet<Form>();
            var unexpected = new List<string>();
            // Counts only ticks that find a dialog while steps remain: 600 such ticks at 50 ms is
            // the 30 s limit.
            int ticks = 0;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes the last matching open form; Wait, Progress and Debug forms are skipped,
                // and they need no step.
                Form dialog = Application.OpenForms.Cast<Form>().ToList().LastOrDefault(f => f.Visible && f.Modal && !handled.Contains(f) && !(f is WaitForm) && !(f is ProgressForm) && !(f is DebugForm));
                // With no steps left any dialog is unexpected; because || short-circuits, ticks
                // grows only while steps remain.
                if (dialog != null && (queue.Count == 0 || ++ticks >= 600))
                {
                    unexpected.Add(Text(dialog));
                    // Dialogs may belong to another thread, so Close and the step both run through
                    // Invoke on the dialog's own thread.
                    dialog.Invoke((Action)dialog.Close);
                }
                else if (dialog != null && (bool)dialog.Invoke(queue.Peek(), dialog))
                {
                    handled.Add(dialog);
                    queue.Dequeue();
                }
            };
            timer.Start();
            try
            {
                action();
                // Keeps pumping messages after the action returns, until every step has been used
                // or 30 s pass.
                Pump(() => queue.Count == 0);
            }
            finally
            {
                // Disposed in finally, so a failing action leaves no timer ticking into later
                // tests.
                timer.Dispose();
            }
            // Checked before the queue, so the failure names the dialog's text rather than only a
            // leftover step.
            Assert.Empty(unexpected);
            Assert.Empty(queue);
        }

        /// <summary>Pumps the window messages until done, for at most 30 s; gives done.</summary>
        private static bool Pump(Func<bool> done)
        {
            // At most 1500 rounds of DoEvents and a 20 ms sleep, about 30 s; the final done() is
            // returned, so callers can assert on it.
            for (int i = 0; i < 1500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>The WCS login dialog: user installer with the password, OK.</summary>
        private static Func<Form, bool> Login(string password)
        {
            return f =>
            {
                var login = f as LoginForm;
                // Any other dialog gives false, so the step waits for the login dialog to appear.
                if (login == null)
                    return false;
                login.Username = "installer";
                login.Password = password;
                ((Button)login.AcceptButton).PerformClick();
                return true;
            };
        }

        /// <summary>A message box's message, as Mono keeps it, or the dialog's title.</summary>
        private static string Text(Form dialog)
        {
            // Reads Mono's private msgbox_text field by reflection; where the field is missing or
            // null, the title is used.
            return (string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) ?? dialog.Text;
        }

        /// <summary>A message box with the text: the button clicked.</summary>
        private static Func<Form, bool> Says(string text, string button)
        {
            return f =>
            {
                var b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Text == button);
                // The text must match exactly and a button with exactly that label must exist;
                // otherwise the step waits.
                if (Text(f) != text || b == null)
                    return false;
                b.PerformClick();
                return true;
            };
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all nested controls; Single throws unless exactly one control has the name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Always true, so it can end an &amp;&amp; in a step lambda.
        /// </summary>
        private static bool Click(Form dialog, string button)
        {
            Find<Button>(dialog, button).PerformClick();
            return true;
        }

        /// <summary>The main window's menu item (in a menu of the menu bar) that matches.</summary>
        private static ToolStripMenuItem Item(MainForm form, Func<ToolStripMenuItem, bool> match)
        {
            // Looks only one level down, at the items of each top-level menu; Single throws on no
            // match or several.
            return form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Single(match);
        }

        private static ToolStripMenuItem Item(MainForm form, string name)
        {
            return Item(form, i => i.Name == name);
        }

        /// <summary>
        /// The main window as Program.Main shows it, with the connections of the setup stored
        /// before: with none, the connection chooser opens and is closed, as a user closes it.
        /// </summary>
        private MainForm Start(params ConnectionData[] connections)
        {
            // The setup is serialized and saved before the window is built, as a stored setup from
            // an earlier run would be.
            ConnSettings.Default.ConnSetup = Serialization.SerializeToString(connections.ToList());
            ConnSettings.Default.Save();
            var form = new MainForm();
            mCleanUp.Add(() =>
            {
                // A connection still open is ended first, without the export it offers then.
                if (Item(form, "disconnectToolStripMenuItem").Enabled)
                    Answering(Item(form, "disconnectToolStripMenuItem").PerformClick, Says(TELVENIA.GUI.Strings.WriteEventsLogConfirmation, "No"));
                // Marks the project clean before the window closes.
                Program.DataManager.SetDirty(false);
                form.Close();
                form.Dispose();
            });
            // With connections stored no dialog is expected, so any dialog that opens fails the
            // test.
            Answering(form.Show, connections.Length == 0 ? new Func<Form, bool>[] { f => f is SetupForm && Click(f, "cancelButton") } : new Func<Form, bool>[0]);
            return form;
        }

        /// <summary>
        /// The main window connected to the central stand-in, as a user connects it (Connection >
        /// Connect) over the stored link (its AES link when none is given), with a saved project
        /// that was written to that central and logs in to WCS as installer at the stand-in; the
        /// steps answer the connect's dialogs.
        /// </summary>
        private MainForm Connected(int port, Server wcs, ConnectionData connection, params Func<Form, bool>[] steps)
        {
            connection.Auto = true;
            MainForm form = Start(connection);
            Base device = Program.DataManager.Device;
            // The project gets the Central's serial, a PIN, the WCS user and the server's URL,
            // then is saved under the test folder.
            device.Parameters.GetParameter<SerialNumber>().CastedValue = Serial;
            device.Parameters.GetParameter<PIN>().CastedValue = 4711;
            device.Parameters.GetParameter<Username>().CastedValue = "installer";
            device.Parameters.GetParameter<ServerAddress>().CastedValue = wcs.Url;
            Assert.True(Program.DataManager.SaveAs(Path.Combine(mDir, "site.telvenia"), Base.SyncDataFlags.None));
            // Only the PIN and ConfigCRC are written, so the Central matches the saved project.
            Write(port, device.Parameters.GetParameter<PIN>(), device.Parameters.GetParameter<ConfigCRC>());
            Answering(Item(form, "connectToolStripMenuItem").PerformClick, steps);
            // The connect succeeded only if Disconnect is now enabled.
            Assert.True(Item(form, "disconnectToolStripMenuItem").Enabled);
            return form;
        }

        private MainForm Connected(Server wcs, params Func<Form, bool>[] steps)
        {
            int port = StartCentral();
            // Without a given link, the Central's AES link at its port with MacBytes is used.
            return Connected(port, wcs, new AESTCPClient("127.0.0.1", port, MacBytes), steps);
        }

        private static bool NoImport(Form dialog)
        {
            // Declines the event-log import offered at connect.
            return dialog is EventLogImportQueryDialog && Click(dialog, "noImportBtn");
        }

        [Fact]
        public void SignalHistoryIsImportedFromWcsAfterAWrongPasswordIsRefusedAndDrawn()
        {
            // Two days back, so the RSSI frames at 06:00 and 12:00 are past frames held by the
            // server.
            DateTime day = DateTime.Now.Date.AddDays(-2);
            Server wcs = Wcs("--events", Events(Tuple.Create(day.AddHours(6), Rssi(60, 100)), Tuple.Create(day.AddHours(12), Rssi(62, 100))));
            Base device = Program.DataManager.Device;
            device.CentralComponent.PhysicalId = Serial;
            device.Parameters.GetParameter<Username>().CastedValue = "installer";
            device.Parameters.GetParameter<ServerAddress>().CastedValue = wcs.Url;

            using (var form = new WCSSignalHistoryForm())
            {
                form.Show();
                // The wrong password is refused and the login dialog shows again; the right one
                // imports, and the success message must report 2 frames.
                Answering(Find<Button>(form, "btnImport").PerformClick,
                    Login("wrong"), Login("secret"), Says(string.Format(TELVENIA.GUI.Strings.WCSSignalHistoryImportSuccess, 2), "OK"));
                Assert.Equal(2, device.EventLogStoreV3.List.OfType<EventLogEntryFrame>().Count(e => e.Frame is HfDataPackage));

                // A click on the cell of the central and target 1 draws that link's history.
                var table = Find<SignalTableControl>(form, "stcSignalTable");
                // Scans every pixel of the table row by row for the first one whose component has
                // Id 1 and that has a parent in its row.
                Point cell = Enumerable.Range(0, table.Width * table.Height).Select(i => new Point(i % table.Width, i / table.Width))
                    .First(p => table.GetComponentAtPoint(p)?.Id == 1 && table.GetParentAt(p.Y) != null);
                // The protected handlers are invoked directly: first a move to the cell, then the
                // click, as a user's pointer does.
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { new MouseEventArgs(MouseButtons.None, 0, cell.X, cell.Y, 0) });
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { EventArgs.Empty });
                var chart = Find<LineChart>(form, "lcSignalHistory");
                // The value nearest x 0 is the first frame, 60 read back as -60.
                LineChart.ValueItem first = chart.GetNearestValue(0).Value;
                Assert.Equal((SignalStrength)(-60), ((SignalHistoryValue)first.Data).Signal);
                // Maps the value's 0..1 position into the area inside the padding, with Y flipped
                // because pixel rows run downwards; for example, X 0 gives x = PaddingLeft.
                int x = chart.PaddingLeft + (int)Math.Round(first.X * (chart.Width - chart.PaddingLeft - chart.PaddingRight));
                int y = chart.PaddingTop + (int)Math.Round((1 - first.Y) * (chart.Height - chart.PaddingTop - chart.PaddingBottom));
                // The point must be drawn in black at that pixel of the chart image.
                Assert.Equal(Color.Black.ToArgb(), ((Bitmap)chart.Image).GetPixel(x, y).ToArgb());
            }
        }

        [Fact]
        public void EventLogIsImportedFromWcsAtConnect()
        {
            // A frame from one day back; the import must bring it into the device's log.
            DateTime time = DateTime.Now.AddDays(-1);
            Server wcs = Wcs("--events", Events(Tuple.Create(time, (Frame)new OperationalStatus(OperationalStatusValue.Connected | OperationalStatusValue.Running))));

            Connected(wcs, f =>
            {
                if (!(f is EventLogImportQueryDialog))
                    return false;
                // Device events are unchecked before import; the login follows the import dialog.
                Find<CheckBox>(f, "deviceEventsCb").Checked = false;
                Find<Button>(f, "importBtn").PerformClick();
                return true;
            }, Login("secret"));

            Base device = Program.DataManager.Device;
            // Within 1 ms, as the time went through UTC text with seven fraction digits.
            Assert.Contains(device.EventLogStoreV3.List.OfType<EventLogEntryFrame>(), e => e.Frame is OperationalStatus && Math.Abs((e.Time - time).TotalMilliseconds) < 1);
            // A successful import also sets the server synchronisation date.
            Assert.NotEqual(DateTime.MinValue, device.ServerSynchronisationDate);
        }

        [Fact]
        public void EventLogIsExportedToWcsAfterADisconnect()
        {
            Server wcs = Wcs();
            MainForm form = Connected(wcs, NoImport);
            Base device = Program.DataManager.Device;
            // The time of the last OperationalStatus entry, which the connect added to the log.
            DateTime connected = device.EventLogStoreV3.List.OfType<EventLogEntryFrame>().Last(e => e.Frame is OperationalStatus).Time;

            // Answering Yes to the export offer leads to the login, and the export runs with it.
            Answering(Item(form, "disconnectToolStripMenuItem").PerformClick, Says(TELVENIA.GUI.Strings.WriteEventsLogConfirmation, "Yes"), Login("secret"));

            var exported = new EventLogStoreV3();
            DateTime oldest;
            int count;
            EventLogStoreV3.ServerImportScope completed;
            // Reads everything back from the server into a new store, over the whole time range,
            // to show the connect's entry arrived.
            Assert.Equal(EventLogStoreV3.ServerSyncResult.OK, exported.ImportFromServer(device, wcs.Url, "installer", "secret",
                EventLogStoreV3.ServerImportScope.OperationalStatusFull, DateTime.MinValue, DateTime.MaxValue, out oldest, out count, out completed, null));
            Assert.Contains(exported.List, e => Math.Abs((e.Time - connected).TotalMilliseconds) < 1);
        }

        [Fact]
        public void DebugWindowSendsAFrameViaWcs()
        {
            Server wcs = Wcs("--device", Serial + "=127.0.0.1:10001");
            MainForm form = Start();
            Base device = Program.DataManager.Device;
            device.CentralComponent.PhysicalId = Serial;
            device.Parameters.GetParameter<Username>().CastedValue = "installer";
            device.Parameters.GetParameter<ServerAddress>().CastedValue = wcs.Url;

            // The hidden Help item (Ctrl+Shift+F11) opens the debug window on its own thread.
            Item(form, i => i.ShortcutKeys == (Keys.Control | Keys.Shift | Keys.F11)).PerformClick();
            // The debug window runs on its own thread, so the test pumps until it is visible.
            Assert.True(Pump(() => Application.OpenForms.OfType<DebugForm>().Any(f => f.Visible)));
            DebugForm debug = Application.OpenForms.OfType<DebugForm>().Single();
            var log = Find<SuperRichTextBox>(debug, "logBox");
            Answering(() =>
            {
                // Queued on the debug window's thread, since its controls belong to that thread.
                debug.BeginInvoke((Action)(() =>
                {
                    // The passcode typed into the log shows the debug controls.
                    log.Focus();
                    foreach (char c in "~DEBUGCONTROLS")
                        typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(debug, new object[] { new KeyPressEventArgs(c) });
                    Find<HintTextBox>(debug, "dataTextBox").Text = "0x03 0x00 0x01";
                    Find<Button>(debug, "bSendViaWCS").PerformClick();
                }));
                // Waits inside the action, so the timer can answer the login meanwhile; the log
                // text is read on the window's thread.
                Assert.True(Pump(() => (string)debug.Invoke((Func<string>)(() => log.Text)) != ""));
            }, Login("secret"));
            // The send reports the frame as it came back via WCS.
            Assert.Contains("Via WCS: Frame (1 -> 0)", (string)debug.Invoke((Func<string>)(() => log.Text)));
        }

        [Theory]
        [InlineData("installer")]
        [InlineData(null)]
        public void WcsTcpConnectionReachesTheCentralAtTheAddressWcsGives(string username)
        {
            int port = StartCentral();
            // The --device option maps the serial to the Central's address, port and Mac.
            Server wcs = Wcs("--device", Serial + "=127.0.0.1:" + port + "," + Mac);
            // As the connection setup's Add menu makes it for a user who must use AES; with no
            // username yet, the login dialog asks for one.
            var connection = new WCSTCPClient { Port = new Uri(wcs.Url).Port, DeviceSerial = Serial, Username = username, UseEncryption = true };

            // The login comes before the import offer, because the link is set up through WCS.
            Connected(port, wcs, connection, Login("secret"), NoImport);

            // The connect gave the device the Central's serial as its physical id.
            Assert.Equal(Serial, (uint)Program.DataManager.Device.CentralComponent.PhysicalId);
        }

        [Fact]
        public void OnlineUpdateReportsNoUpdateThenOffersTheNewerVersion()
        {
            var product = new LocalUpdates();
            Activate(product);
            string folder = Path.Combine(mDir, "update");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "setup.exe"), new byte[] { 1, 2, 3 });
            // Writes the update info file naming the given version and the setup file in the
            // folder.
            Action<Version> publish = version => File.WriteAllText(Path.Combine(folder, product.UpdateInfoFilename),
                new UpdateInformation(product.UpdateInfoProductName, version, Path.Combine(folder, "setup.exe"), DateTime.Now).ToUpdateInfoString());
            product.UpdateURL = Wcs("--update", folder).Url + "update/";
            FileVersionInfo file = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            var current = new Version(file.FileMajorPart, file.FileMinorPart, file.FileBuildPart, file.FilePrivatePart);
            var next = new Version(current.Major, current.Minor, current.Build + 1, 0);
            MainForm form = Start();
            ToolStripMenuItem update = Item(form, "onlineUpdateToolStripMenuItem");

            publish(current);
            // With the same version published, the check reports that there is no newer one.
            Answering(update.PerformClick, Says(TELVENIA.GUI.Strings.ProductUpdateNoNewVersion, "OK"));
            publish(next);
            // With a newer one it offers the download, and the test declines.
            Answering(update.PerformClick, Says(string.Format(TELVENIA.GUI.Strings.ProductUpdateNewVersionConfirmDownloadFormat, next, current, product.FullName), "No"));
        }

        [Fact]
        public void AnUpdateFoundIsDownloadedFromTheUpdateServer()
        {
            IProduct product = new AssTELVENIA();
            // The current version is read from UpdateManager's assembly, and the published one is
            // a build above it.
            Version current = typeof(UpdateManager).Assembly.GetName().Version;
            string folder = Path.Combine(mDir, "update");
            Directory.CreateDirectory(folder);
            string setup = Path.Combine(folder, "setup.exe");
            File.WriteAllBytes(setup, new byte[] { 1, 2, 3 });
            var next = new Version(current.Major, current.Minor, current.Build + 1, 0);
            File.WriteAllText(Path.Combine(folder, product.UpdateInfoFilename),
                new UpdateInformation(product.UpdateInfoProductName, next, setup, new DateTime(2026, 1, 2)).ToUpdateInfoString());
            string url = Wcs("--update", folder).Url + "update/";
            var manager = new UpdateManager(product.UpdateInfoProductName);
            var progress = new ControlProgressReceiver(new Label(), new ProgressBar(), false);
            Version found;
            Assert.Equal(UpdateManager.UpdateCheckResult.NewVersionAvailable, manager.CheckForUpdate(url, product.UpdateInfoFilename, current, out found, progress));

            string downloaded;
            // The target is a folder under the test folder; the trailing separator marks it as a
            // folder path.
            Assert.Equal(UpdateManager.UpdateDownloadResult.UpdateSuccessfullyDownloaded, manager.DownloadUpdate(url, Path.Combine(mDir, "download") + Path.DirectorySeparatorChar, out downloaded, progress));
            // The file downloaded must hold exactly the bytes of the published setup.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(downloaded));
        }
    }
}
