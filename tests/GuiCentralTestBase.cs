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
    /// The main window with the central stand-in (stubs/Central) on 127.0.0.1 over AES TCP, for
    /// the tests of the jobs with the central: the connection is stored as Connection > Setup
    /// stores it and chosen in the chooser at start; menus and tool bar are clicked and dialogs
    /// answered as a user does.
    /// </summary>
    public abstract class GuiCentralTestBase : IDisposable
    {
        static readonly byte[] Mac = { 0x00, 0x20, 0x4A, 0x12, 0x34, 0x56 };
        protected readonly string _dir = Path.Combine(Path.GetTempPath(), "guicentral-" + Guid.NewGuid().ToString("N"));
        protected readonly List<MainForm> _forms = new List<MainForm>();
        protected readonly StringWriter _log = new StringWriter();
        protected Central _central;

        protected GuiCentralTestBase()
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
}
