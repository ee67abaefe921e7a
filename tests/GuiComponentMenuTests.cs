using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TextDisplayForm = QuaraTro.Controls.TextDisplayForm;
using QuaraTro.SystemDefs.TELVENIA;
using Stubs.Central;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using Xunit;
using static Tests.GuiMainTests;
using Component = TELVENIA.Device.Component;
using Program = TELVENIA.GUI.Program;

namespace Tests
{
    /// <summary>
    /// The jobs of the component context menu and the grid against the central stand-in: the
    /// central holds a project with its radio tree (a repeater R1 under the central, the
    /// detector Kitchen under R1, the I/O module Relays and the input module Inputs under the
    /// central); a row is right-clicked and an item clicked as a user does.
    /// </summary>
    public class GuiComponentMenuTests : GuiCentralTests
    {
        readonly List<Frame> _sent = new List<Frame>();
        MainForm _form;
        Component _repeater, _detector, _relays, _inputs;

        /// <summary>
        /// Connects to a central with PIN 4711 (its state changed first where asked), adds the
        /// components and saves the project, which writes them to the central. The frames the
        /// program sends from then on are kept.
        /// </summary>
        void Installed(Action<CentralState> change = null)
        {
            StartCentral(s => { Pin4711(s); change?.Invoke(s); });
            _form = Start();
            WithDialogs(Item(_form, "connectToolStripMenuItem").PerformClick, Pin("4711"), Answer("Cancel"), Events(false));
            var device = Program.DataManager.Device;
            _repeater = AddComponent(device, "R1", TypeCodes.Components.Repeater, 129, device.CentralParent);
            _detector = AddComponent(device, "Kitchen", TypeCodes.Components.SRD_O, 1, (IParent)_repeater);
            _relays = AddComponent(device, "Relays", TypeCodes.Components.IOModule, 2, device.CentralParent);
            _inputs = AddComponent(device, "Inputs", TypeCodes.Components.IModule, 3, device.CentralParent);
            var channel = device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().AnalyzerChannel;
            foreach (var parent in new[] { device.CentralParent, (IParent)_repeater })
                device.SignalStore.Current.SetNoise(parent, channel, new SignalStrength(-105));
            WithDialogs(Item(_form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            device.CommunicationManager.LogFrameSent += f => { lock (_sent) _sent.Add(f); };
        }

        List<T> Sent<T>() where T : Frame
        {
            lock (_sent)
                return _sent.OfType<T>().ToList();
        }

        DataGridView Grid
        {
            get { return (DataGridView)_form.Controls.Find("componentDataGridView", true).Single(); }
        }

        /// <summary>
        /// Right-clicks the rows of the components (the first one under the mouse, the others
        /// selected before) and gives the context menu item, brought up to date; the menu is
        /// closed again.
        /// </summary>
        ToolStripMenuItem RightClick(string item, params Component[] components)
        {
            var rows = Grid.Rows.Cast<DataGridViewRow>().Where(r => components.Contains(((DisplayComponent)r.DataBoundItem).OriginalComponent)).ToList();
            Grid.ClearSelection();
            rows.ForEach(r => r.Selected = true);
            var cell = Grid.GetCellDisplayRectangle(0, rows[0].Index, false);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid,
                new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 2, cell.Y + 2, 0) });
            Application.DoEvents();
            var menu = Field<ContextMenuStrip>(_form, "componentContextMenuStrip");
            Func<ToolStripItemCollection, IEnumerable<ToolStripMenuItem>> all = null;
            all = items => items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(all(i.DropDownItems)));
            var menuItem = all(menu.Items).Single(i => i.Name == item);
            menu.Close();
            return menuItem;
        }

        /// <summary>Clicks the item of the component's context menu and answers the dialogs.</summary>
        List<string> Click(string item, Component component, params Func<Form, bool>[] steps)
        {
            var menuItem = RightClick(item, component);
            Assert.True(menuItem.Available && menuItem.Enabled, item);
            return WithDialogs(menuItem.PerformClick, steps);
        }

        /// <summary>A button of a text display dialog, e.g. "Yes".</summary>
        static Func<Form, bool> TextAnswer(string button)
        {
            return f =>
            {
                var b = f is TextDisplayForm ? f.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).FirstOrDefault(x => x.Text == button) : null;
                b?.PerformClick();
                return b != null;
            };
        }

        /// <summary>Waits until the condition holds (what the central sends is handled later).</summary>
        static void Until(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        /// <summary>The text shown in a text display dialog, which is then closed.</summary>
        static Func<Form, bool> Text(Action<string> read)
        {
            return f =>
            {
                if (!(f is TextDisplayForm))
                    return false;
                read(f.Controls.OfType<TextBox>().Single().Text);
                f.Close();
                return true;
            };
        }

        /// <summary>Types the text into the focused box key by key, as the keyboard sends it (WM_CHAR).</summary>
        static void Type(TextBox box, string text)
        {
            foreach (char c in text)
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { Message.Create(box.Handle, 0x102, (IntPtr)c, IntPtr.Zero) });
        }

        /// <summary>Runs the action as an admin (behind the admin check).</summary>
        static void AsAdmin(Action action)
        {
            Program.IsAdmin = true;
            try
            {
                action();
            }
            finally
            {
                Program.IsAdmin = false;
            }
        }

        [Fact]
        public void ResetStatusResetsTheComponentAndReadsItsStatusAgain()
        {
            Installed();
            _detector.ComponentStatus.Flags = ComponentStatus.ComponentStatusFlags.FaultRadioConnection;

            Click("contextResetToolStripMenuItem", _detector);

            Assert.Equal((ComponentStatus.ComponentStatusFlags)0, _detector.ComponentStatus.Flags);
            var reset = Sent<ResetStartup>().Single();
            Assert.Equal(new byte[] { 1, 1 }, reset.Payload);
            Assert.Equal(_detector.Id, (uint)Sent<GetComponentStatus>().Single().Payload[0]);
            Disconnect(_form);
        }

        [Fact]
        public void CapacityOfEnergySourceAndSignalStrengthAreQueriedAndShown()
        {
            Installed();
            _detector.MainEnergyPercent = _detector.BackupEnergyPercent = 40;
            _detector.CurrentSignalNoisePair = new SignalNoisePair { Signal = new SignalStrength(-90), Noise = new SignalStrength(-100) };

            Click("contextCapacityEnergySourceToolStripMenuItem", _detector);
            Click("contextSignalStrengthToolStripMenuItem", _detector);

            // The central's values: full batteries, and the signal it measures.
            Until(() => _detector.MainEnergyPercent == 100 && _detector.BackupEnergyPercent == 100);
            Until(() => _detector.CurrentSignalNoisePair != null && (sbyte)_detector.CurrentSignalNoisePair.Signal == -60);
            Assert.Equal(new[] { SensorCall.ParticipantValueQueryWhich.Energy, SensorCall.ParticipantValueQueryWhich.SignalStrength },
                Sent<SensorCall>().Select(s => (SensorCall.ParticipantValueQueryWhich)s.Payload[4]).ToArray());
            Disconnect(_form);
        }

        [Fact]
        public void ValuesShowWhatTheComponentReportsAndValuesFsc0AskTheRepeatersFirstTransceiver()
        {
            Installed();
            string values = null, fsc0 = null;

            Click("contextValuesToolStripMenuItem", _detector, Text(t => values = t));
            AsAdmin(() => Click("contextValuesFSC0ToolStripMenuItem", _repeater, Text(t => fsc0 = t)));

            // The central's answers: its record's serial number, full batteries, the sensor data.
            Assert.Contains("4873", values);
            Assert.Contains("100%", values);
            Assert.Contains(_repeater.FullName, fsc0);
            Assert.Contains("5001", fsc0);
            var queries = Sent<SensorCall>();
            Assert.Equal(new byte[] { 1, 0x55, 0x55, 0x55, 0x0F, 0x56, 0 }, queries[0].Payload);
            Assert.Equal(new byte[] { 129, 0x80, 129, 0x55, 0x0F, 0x56, 0 }, queries[1].Payload);
            Disconnect(_form);
        }

        [Fact]
        public void CallsAskTheComponentToShowItselfAndTheTestAlarmIsConfirmed()
        {
            Installed();
            // The test alarm needs the central in maintenance mode, with a maintenance journal.
            WithDialogs(Item(_form, "serviceMaintenanceModeEnabledToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "maintenance.log")));

            Click("optischToolStripMenuItem", _detector);
            Click("acusticToolStripMenuItem", _detector);
            var said = Click("testAlarmToolStripMenuItem", _detector, Answer("OK"));

            Assert.Equal(string.Format(TELVENIA.GUI.Strings.TestAlarmSuccessfulFormat, _detector.FullName), said.Single());
            var calls = Sent<SensorCall>();
            Assert.All(calls, c => Assert.Equal(new byte[] { 1, (byte)SensorCall.Action.CommunicationCheck }, new[] { c.Payload[0], c.Payload[5] }));
            Assert.Equal(new[] { SensorCall.CommunicationCheckType.ShowSounder, SensorCall.CommunicationCheckType.Optic | SensorCall.CommunicationCheckType.Acoustic, SensorCall.CommunicationCheckType.TestAlarm },
                calls.Select(c => (SensorCall.CommunicationCheckType)c.Payload[4]).ToArray());
            Disconnect(_form);
        }

        [Fact]
        public void ResetBatteryAndRestartAreConfirmedByTheComponent()
        {
            Installed();
            // A user resets the battery of a component that warns of it; a restart is for admins.
            _detector.ComponentStatus.Flags = ComponentStatus.ComponentStatusFlags.WarningBatteryBS;
            Assert.False(RightClick("restartToolStripMenuItem", _detector).Available);
            Click("contextResetBatteryToolStripMenuItem", _detector);
            _detector.ComponentStatus.Flags = ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN;

            AsAdmin(() => Click("restartToolStripMenuItem", _detector));

            // The restarted component reports its startup.
            Assert.True(_detector.ComponentStatus.Has(ComponentStatus.ComponentStatusFlags.Startup));
            var calls = Sent<SensorCall>();
            Assert.Equal(new[] { SensorCall.Action.ResetBatteryCounter, SensorCall.Action.PermanentReception }, calls.Select(c => (SensorCall.Action)c.Payload[5]).ToArray());
            Assert.Equal(0x20, calls[1].Payload[4]);
            Disconnect(_form);
        }

        [Fact]
        public void ADisabledParticipantIsNoLongerWrittenToTheCentral()
        {
            Installed();
            var enabled = RightClick("contextParticipantEnabledToolStripMenuItem", _detector);
            Assert.Equal(CheckState.Checked, enabled.CheckState);

            Click("contextParticipantEnabledToolStripMenuItem", _detector);
            WithDialogs(Item(_form, "saveToolStripMenuItem").PerformClick, Answer("OK"));

            Assert.False(_detector.Enabled);
            Assert.Equal(CheckState.Unchecked, RightClick("contextParticipantEnabledToolStripMenuItem", _detector).CheckState);
            var eeprom = State().Eeprom;
            Assert.Equal(0xFF, eeprom[32 * 1 + 4]);
            Assert.Equal(129, eeprom[32 * 129 + 4]);
            Disconnect(_form);
        }

        [Fact]
        public void RemoveUnassignsTheDetectorInItsParentDeletesBothComponentsAndUpdatesTheChecksum()
        {
            Installed();

            // Two components: the detector under the repeater and the input module under the central.
            var remove = RightClick("contextRemoveToolStripMenuItem", _detector, _inputs);
            var said = WithDialogs(remove.PerformClick, TextAnswer("Yes"), Answer("Yes"), Answer("OK"));

            // Both were deleted, so the last box is the note shown after every removal, which claims no failure.
            Assert.Equal(TELVENIA.GUI.Strings.DeleteWarning, said.Last());
            Assert.DoesNotContain("not", said.Last());
            Assert.DoesNotContain(_detector, Program.DataManager.Device.Components);
            Assert.DoesNotContain(_inputs, Program.DataManager.Device.Components);
            // The parent was told first, then the central deleted the components.
            Assert.Equal((byte)_repeater.Id, Sent<AnalyzerMove>().Single().Payload[1]);
            Assert.Equal(new[] { 1, 3 }, Sent<DeleteComponent>().Select(d => (int)d.Payload.Single()).OrderBy(id => id).ToArray());
            var state = State();
            Assert.Equal(0xFF, state.Eeprom[32 * 1 + 4]);
            Assert.Equal(0xFF, state.Eeprom[32 * 3 + 4]);
            Assert.Equal(BitConverter.GetBytes(Program.DataManager.Device.GetCRC()), state.Parameters[0].Take(2).ToArray());
            Disconnect(_form);
        }

        static T Find<T>(Control owner, string name) where T : Control
        {
            return (T)owner.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ConfigureIOModuleScansItsBusSwitchesAndConfiguresARelayAndWritesTheConfiguration()
        {
            Installed();
            string scan = null;
            int stage = 0;
            Form iom = null;

            // One step plays the user at the I/O module dialog: scan (the result is shown), switch
            // relay 1 on, configure it as a pulse output of 5 (typed), close.
            Click("contextConfigIOMMenuItem", _relays, f =>
            {
                var relays = iom == null ? null : Find<TELVENIA.GUI.Controls.IOMRelayControl>(iom, "module1rc");
                if (stage == 0 && f is CallIOModuleForm)
                {
                    iom = f;
                    stage = 1;
                    Find<Button>(f, "scanButton").PerformClick();
                }
                else if (stage == 1 && f != iom)
                {
                    scan = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    stage = 2;
                    f.Controls.OfType<Button>().Single().PerformClick();
                }
                else if (stage == 2 && f == iom && Find<Button>(f, "scanButton").Enabled)
                {
                    stage = 3;
                    Find<Button>(relays, "relay1SetButton").PerformClick();
                }
                else if (stage == 3 && f == iom && relays.LED1On)
                {
                    stage = 4;
                    // The dialog it opens is answered by the next ticks, so it opens after this one.
                    f.BeginInvoke((Action)Find<Button>(relays, "relay1ConfigureButton").PerformClick);
                }
                else if (stage == 4 && f is ConfigureIORelayForm)
                {
                    stage = 5;
                    Find<ComboBox>(f, "typeCombo").SelectedIndex = (int)ConfigureIORelayForm.OutputType.Impulse;
                    // The pulse length is typed over the box's 0, then Tab and OK.
                    var box = Find<NumericUpDown>(f, "pulseFreqUpDown").Controls.OfType<TextBox>().Single();
                    box.Focus();
                    box.SelectAll();
                    Type(box, "5");
                    f.SelectNextControl(box, true, true, true, true);
                    Find<Button>(f, "applyButton").PerformClick();
                }
                else if (stage == 5 && f == iom)
                {
                    f.Close();
                    return true;
                }
                return false;
            });

            // The central's I/O module has modules at addresses 1 and 2; relay 1 is module 1's
            // first output, now on; its configuration is in the central's EEPROM.
            Assert.Equal(string.Join("\n", new[] { TELVENIA.GUI.Strings.IOMScanResultIntro }
                .Concat(new[] { 1, 2 }.Select(m => string.Format(TELVENIA.GUI.Strings.IOMScanResultFormat, m, TELVENIA.GUI.Strings.Enabled,
                    TELVENIA.GUI.Strings.OutputRelayTypeNotDefined, TELVENIA.GUI.Strings.OutputRelayTypeNotDefined)))), scan);
            var iomodule = (IOModule)_relays;
            Assert.Equal(2, iomodule.AllModuleInfos.Count);
            var state = State();
            Assert.Equal(new byte[] { 0x14, 0x20 }, state.Buses[2]);
            var relay1 = iomodule.AllModuleConfigs.Single(c => c.RelayNumber == 1);
            Assert.True(relay1.Ctrl.FieldImpulse);
            Assert.Equal(5, relay1.PulseLength);
            Assert.Equal(relay1.RawData.Skip(1).Take(2).Concat(new byte[] { 2 }).Concat(relay1.RawData.Skip(3)).ToArray(), state.Eeprom.Skip(7168 + 8 * relay1.StackIndex).Take(8).ToArray());
            Disconnect(_form);
        }

        [Fact]
        public void InputModuleScanShowsTheModulesOnItsBus()
        {
            Installed();

            var said = Click("inputModuleScanToolStripMenuItem", _inputs, Answer("OK"));

            Assert.Equal(string.Join("\n", TELVENIA.GUI.Strings.IOMScanResultIntro,
                string.Format(TELVENIA.GUI.Strings.IOMScanResultFormat, 1, TELVENIA.GUI.Strings.Enabled,
                    IOMData.GetConfigDataEventName(IOMData.ConfigDataEvent.Zone1Alarm), IOMData.GetConfigDataEventName(IOMData.ConfigDataEvent.Zone2Alarm)),
                string.Format(TELVENIA.GUI.Strings.IOMScanResultFormat, 2, TELVENIA.GUI.Strings.Enabled,
                    IOMData.GetConfigDataEventName(IOMData.ConfigDataEvent.Zone3Alarm), IOMData.GetConfigDataEventName(IOMData.ConfigDataEvent.Zone4Alarm))), said.Single());
            Disconnect(_form);
        }

        [Fact]
        public void AnalyzerMovesTheComponentToTheChosenParentThenResetsTheCentralAndSendsTheProject()
        {
            Installed();
            var central = Program.DataManager.Device.CentralParent;
            int stage = 0;
            Form analyzer = null;
            Func<Control> centralControl = () => Find<FlowLayoutPanel>(analyzer, "flowLayoutPanel").Controls
                .OfType<TELVENIA.GUI.Controls.AnalyzerParentControl>().Single(c => c.IParent == central);

            // The user measures at the central as well, starts, and chooses the central once its
            // signal is good enough; the move is confirmed (the analyzer waits some 15 s in all).
            var menuItem = RightClick("contextAnalyzerToolStripMenuItem", _detector);
            Assert.True(menuItem.Available && menuItem.Enabled);
            var said = WithDialogs(60, menuItem.PerformClick, f =>
            {
                if (stage == 0 && f is AnalyzerForm)
                {
                    analyzer = f;
                    stage = 1;
                    Find<CheckBox>(centralControl(), "enabledCheckBox").Checked = true;
                    Find<Button>(f, "startStopButton").PerformClick();
                }
                else if (stage == 1 && f == analyzer && Find<Button>(centralControl(), "chooseButton").Enabled)
                {
                    stage = 2;
                    Find<Button>(centralControl(), "chooseButton").PerformClick();
                }
                return stage == 2 && f != analyzer && Answer("OK")(f);
            }, Answer("OK"));

            Assert.Equal(new[] { TELVENIA.GUI.Strings.AnalyzerMoveSuccess, TELVENIA.Data.Strings.AskWriteProject }, said);
            Assert.Same(central, _detector.Parent);
            // The central and the repeater were told of the move; then the central was reset and
            // has the project with the detector under the central.
            Assert.Equal(new[] { 0, (int)_repeater.Id }, Sent<AnalyzerMove>().Select(m => (int)m.Payload[1]).ToArray());
            Until(() => Sent<ResetStartup>().Any(r => r.DestinationId == 14));
            ComponentData record = State().Eeprom.Skip(32 * 1).Take(32).ToArray();
            Assert.Equal(central.ParentId, (uint)record.Config.ParentIdOrLevel);
            Disconnect(_form);
        }

        [Fact]
        public void AnalyzerUnassignBeyondTheChildLimitIsRefusedWithAMessage()
        {
            Installed();
            var device = Program.DataManager.Device;
            // A detector registered but not yet assigned fills an unassigned group of one.
            AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 4, null);
            device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.MaxChildren>().Value = 1u;
            AnalyzerForm analyzer = null;

            // The user unassigns, confirms the messages and closes the analyzer once it stopped.
            var said = WithDialogs(60, RightClick("contextAnalyzerToolStripMenuItem", _detector).PerformClick, f =>
            {
                if (analyzer == null && f is AnalyzerForm)
                {
                    analyzer = (AnalyzerForm)f;
                    Find<CheckBox>(f, "setUnassignedCheck").Checked = true;
                    Find<Button>(f, "startStopButton").PerformClick();
                }
                return f != analyzer && Answer("OK")(f);
            }, Answer("OK"), f => f == analyzer && !analyzer.Running && analyzer.BeginInvoke(new Action(analyzer.Close)) != null, Answer("OK"));

            Assert.Equal(new[] { string.Format(TELVENIA.Device.Strings.AnalyzerErrorCannotMoveTo, TELVENIA.Device.Strings.Unassigned),
                TELVENIA.GUI.Strings.AnalyzerUnassignFailure, analyzer.Text, TELVENIA.Data.Strings.AskWriteProject }, said);
            Assert.Same(_repeater, _detector.Parent);
            Disconnect(_form);
        }

        [Fact]
        public void RepeaterSignalMeasurementMeasuresFromTheParentUntilStoppedIntoASignalTableOfItsOwn()
        {
            Installed();
            var device = Program.DataManager.Device;
            var central = device.CentralParent;
            // The repeater's two transceivers (FSC1, FSC0) listen on the group's second and third channel.
            var channels = device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels;
            string name = string.Format(TELVENIA.GUI.Strings.RepeaterMeasureSignalTableNameFormat, _repeater.FullName);
            Func<Dictionary<Channel, SignalNoisePair>> measured = () =>
                device.SignalStore.ItemList.SingleOrDefault(i => i.Name == name)?.GetComponentData(_repeater, central);
            int stage = 0;

            // The repeater's parent is measured from the start: the user starts, stops once both
            // transceivers were measured, and closes.
            Click("contextRepeaterSignalMeasurementToolStripMenuItem", _repeater, f =>
            {
                var button = (f as RepeaterMeasureForm)?.Controls.OfType<Button>().Single();
                if (stage == 0 && button != null)
                {
                    stage = 1;
                    button.PerformClick();
                }
                else if (stage == 1 && button != null && measured() != null && measured().Count == 2)
                {
                    stage = 2;
                    button.PerformClick();
                }
                else if (stage == 2 && button != null && !((RepeaterMeasureForm)f).IsRunning)
                {
                    f.Close();
                    return true;
                }
                return false;
            });

            Assert.Equal(new[] { -60, -60 }, new[] { channels[1], channels[2] }.Select(c => (int)(sbyte)measured()[c].Signal).ToArray());
            var measurements = Sent<DirectCommand>();
            Assert.Equal(new byte[] { 0, 1 }, measurements.Take(2).Select(m => m.DestinationId).ToArray());
            Assert.All(measurements, m => Assert.Equal(new[] { (byte)central.Id, (byte)_repeater.Id }, m.Payload.Skip(2).Take(2).ToArray()));
            Disconnect(_form);
        }

        [Fact]
        public void ReplaceRegistersTheNewUnitUnderTheOldIdentityAndSyncsItToTheCentralAndItsRepeater()
        {
            Installed();
            // The new unit, of the detector's type, is in reach of the central.
            _central.PutInReach(8001, TypeCodes.Components.SRD_O);
            int stage = 0;

            // The central is in ready mode already. The user starts, agrees to reset the old
            // unit, places the new one, and confirms the replacement.
            var menuItem = RightClick("contextReplaceToolStripMenuItem", _detector);
            Assert.True(menuItem.Available && menuItem.Enabled);
            var said = WithDialogs(60, menuItem.PerformClick, f =>
            {
                if (stage == 0 && f is ComponentReplacementForm)
                {
                    stage = 1;
                    // The confirmation it asks is answered by the next ticks, so it opens after this one.
                    f.BeginInvoke((Action)Find<Button>(f, "bStart").PerformClick);
                    return true;
                }
                return false;
            }, Answer("OK"), Answer("OK"), Answer("OK"), Answer("OK"));

            Assert.Equal(new[]
            {
                string.Format(TELVENIA.GUI.Strings.ComponentReplacement_ConfirmResettingOldComponent, _detector.FullName),
                TELVENIA.GUI.Strings.ComponentReplacement_PositionComponentBeforeAnalyzer,
                TELVENIA.Data.Strings.AskWriteProject,
                string.Format(TELVENIA.GUI.Strings.ComponentReplacement_SuccessFormat, _detector.FullName, DisplayComponent.GetTypeName(_detector), 4873, 8001),
            }, said.Skip(1));
            Assert.Equal(8001u, _detector.PhysicalId);
            Assert.Same(_repeater, _detector.Parent);
            // The central keeps the new unit under the old id, with the repeater as its parent;
            // the move went through the central to the repeater.
            ComponentData record = State().Eeprom.Skip(32 * 1).Take(32).ToArray();
            Assert.Equal(8001u, (uint)record.PhysicalId);
            Assert.Equal((uint)((IParent)_repeater).ParentId, (uint)record.Config.ParentIdOrLevel);
            Assert.Equal(new[] { 0, (int)_repeater.Id }, Sent<AnalyzerMove>().Select(m => (int)m.Payload[1]).ToArray());
            // The central's project file holds the new unit too, and the central's CRC is the
            // file's, so that the next connect finds no difference.
            var project = TELVENIA.Device.Base.Deserialize(CentralFile(State(), "PROJECT.DAT"));
            Assert.Equal(8001u, project.Components.Single(c => c.Id == _detector.Id).PhysicalId);
            Assert.Equal(project.Parameters.GetParameter<TELVENIA.Device.Parameter.System.ConfigCRC>().DeviceValue, State().Parameters[0]);
            Disconnect(_form);
        }
    

        [Fact]
        public void ReplaceRefusesAUnitOfAnotherType()
        {
            StartCentral(Pin4711);
            _central.PutInReach(11111111, TypeCodes.Components.SRD_O);
            _form = Start();
            Connect(_form);
            Register(_form, 1);
            var detector = Program.DataManager.Device.Components.Single(c => c.PhysicalId == 11111111);
            // An input module is in reach instead of a detector.
            _central.PutInReach(55555555, TypeCodes.Components.IModule);
            ComponentReplacementForm shown = null;

            var said = WithDialogs(60, RightClick("contextReplaceToolStripMenuItem", detector).PerformClick, f =>
            {
                if (shown != null || !(f is ComponentReplacementForm))
                    return false;
                shown = (ComponentReplacementForm)f;
                f.BeginInvoke((Action)Find<Button>(f, "bStart").PerformClick);
                return true;
            }, Answer("OK"), f =>
            {
                Answer("OK")(f);
                shown.BeginInvoke(new Action(shown.Close));
                return true;
            });

            Assert.Equal(string.Format(TELVENIA.GUI.Strings.ComponentReplacement_CannotReplaceFormat, 55555555, TypeCodes.GetLocalizedShortName(TypeCodes.Components.IModule),
                detector.DisplayId, 11111111, DisplayComponent.GetTypeName(detector)), said.Last());
            Assert.Equal(11111111u, detector.PhysicalId);
            Assert.Same(detector, Program.DataManager.Device.Components.Single(c => c.Id == 1));
            Disconnect(_form);
        }
    }
}
