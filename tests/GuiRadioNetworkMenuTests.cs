using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Product;
using QuaraTro.Properties;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.StartingOperation;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Forms;
using TELVENIA.GUI.States.Manager;
using Xunit;
using static Tests.GuiMainTests;
using Component = TELVENIA.Device.Component;
using Program = TELVENIA.GUI.Program;
using Strings = TELVENIA.GUI.Strings;

namespace Tests
{
    /// <summary>
    /// The jobs of the Configuration and Radio network menus, against the central stand-in, from
    /// the main window of a Full demo connected to it.
    /// </summary>
    public class GuiRadioNetworkMenuTests : GuiCentralTests
    {
        /// <summary>The central's EEPROM record of a component (32 bytes per id).</summary>
        ComponentData Record(Component component)
        {
            return State().Eeprom.Skip((byte)component.Id * 32).Take(32).ToArray();
        }

        /// <summary>
        /// Runs a starting operation from its menu item: the warning asked first (when asked
        /// is true) is accepted, the operation started in its dialog, the project written to
        /// the central when asked, and the dialog closed after the final message. Gives the
        /// dialog and the texts answered.
        /// </summary>
        StartingOperationForm StartingOperation(MainForm form, string item, bool asked, out List<string> said)
        {
            StartingOperationForm shown = null;
            var steps = new List<Func<Form, bool>>();
            if (asked)
                steps.Add(Answer("Yes"));
            steps.Add(f =>
            {
                if (!(f is StartingOperationForm))
                    return false;
                shown = (StartingOperationForm)f;
                Field<Button>(f, "mStartButton").PerformClick();
                return true;
            });
            steps.Add(Answer("OK"));
            steps.Add(f =>
            {
                Answer("OK")(f);
                shown.BeginInvoke(new Action(shown.Close));
                return true;
            });
            said = WithDialogs(120, Item(form, item).PerformClick, steps.ToArray());
            return shown;
        }

        /// <summary>Each step of the starting operation is shown done, and the bar full.</summary>
        static void AllStepsDone(StartingOperationForm shown)
        {
            var steps = Field<IEnumerable<WorkItem>>(shown, "mWorkItems").Where(w => w.Enabled).ToList();
            Assert.NotEmpty(steps);
            Assert.All(steps, w => Assert.Equal(WorkItem.WorkItemState.Succeeded, w.State));
            Assert.Equal(100, Field<ProgressBar>(shown, "mProgressBar").Value);
        }

        int Received(string command)
        {
            return _log.ToString().Split('\n').Count(l => l.StartsWith("<- " + command));
        }

        [Fact]
        public void RegisterMeasuresTheNoiseFirstAndAddsTheUnitsThatAskWhichTheNextSaveKeeps()
        {
            StartCentral(Pin4711);
            _central.PutInReach(12345678, TypeCodes.Components.SRD_O);
            _central.PutInReach(22222222, TypeCodes.Components.Sounder);
            var form = Start();
            Connect(form);
            var device = Program.DataManager.Device;
            Assert.Null(device.SignalStore.Current.GetNoise(device.CentralComponent));

            Register(form, 2);

            // The central's noise is measured first; the units get the first free ids, in the
            // first zone, are shown in the grid, and the central has them and the new checksum.
            Assert.NotNull(device.SignalStore.Current.GetNoise(device.CentralComponent));
            var units = new[] { 12345678u, 22222222u }.Select(serial => device.Components.Single(c => c.PhysicalId == serial)).ToList();
            Assert.Equal(new[] { 1, 2 }, units.Select(u => (int)u.Id).OrderBy(i => i));
            Assert.All(units, u => Assert.Same(device.ActiveZones.First(), u.Zone));
            Assert.Equal(3, ((DataGridView)form.Controls.Find("componentDataGridView", true).Single()).RowCount);
            Assert.Equal(new[] { 12345678u, 22222222u }, units.Select(u => (uint)Record(u).PhysicalId));
            Assert.NotEqual((ushort)0, device.Parameters.GetParameter<ConfigCRC>().CastedValue);
            Assert.Equal(device.Parameters.GetParameter<ConfigCRC>().DeviceValue, State().Parameters[0]);

            // A save while connected writes every participant to the central again; no starting
            // operation has measured their signals yet.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, Answer("OK"));
            Assert.Equal(new[] { 12345678u, 22222222u }, units.Select(u => (uint)Record(u).PhysicalId));
            Disconnect(form);
        }

        [Fact]
        public void GeneralResetResetsTheCentralToFactorySettingsAndDisconnects()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);

            // As at any disconnect, the export of the events to WCS is offered, and declined.
            var said = WithDialogs(Item(form, "generalResetToolStripMenuItem").PerformClick, Answer("OK"), Answer("No"));

            Assert.Equal(Strings.ConfirmGeneralReset, said[0]);
            Assert.Equal(0u, BitConverter.ToUInt32(State().Parameters[15], 0));
            Assert.Null(form.ConnStream);
            Assert.Equal(OperationalStatusValue.Disconnected.GetStatusText(), StatusText(form));
        }

        [Fact]
        public void FullStartingOperationBuildsTheRadioTreeAndSendsIt()
        {
            StartCentral(Pin4711);
            _central.PutInReach(5001, TypeCodes.Components.Repeater);
            _central.PutInReach(7001, TypeCodes.Components.SRD_O);
            var form = Start();
            Connect(form);
            Register(form, 2);
            var device = Program.DataManager.Device;

            // The components have no energy values yet: that warning is accepted; the project is
            // written to the central before it switches to running mode.
            List<string> said;
            var shown = StartingOperation(form, "fullStartingOperationToolStripMenuItem", true, out said);

            Assert.Equal(Strings.ConfirmStartingOpDeviceHasLowEnergy, said[0]);
            Assert.Equal(TELVENIA.Data.Strings.AskWriteProject, said[2]);
            Assert.StartsWith(Strings.StartingOperationSuccessful, said[3]);
            AllStepsDone(shown);
            var detector = device.Components.Single(c => c.PhysicalId == 7001);
            Assert.NotNull(detector.Parent);
            Assert.Equal(detector.Parent.ParentId, Record(detector).Config.ParentIdOrLevel);
            Assert.False(device.NeedsStartingOperation);
            Assert.Equal((OperationalStatusValue.Connected | OperationalStatusValue.Running).GetStatusText(), StatusText(form));
            Disconnect(form);
        }

        [Fact]
        public void AdvancedStartingOperationsStartTheRepeatersThenBuildOrKeepTheComponents()
        {
            StartCentral(Pin4711);
            _central.PutInReach(5001, TypeCodes.Components.Repeater);
            _central.PutInReach(7001, TypeCodes.Components.SRD_O);
            _central.PutInReach(7002, TypeCodes.Components.MCP);
            var form = Start();
            Connect(form);
            Register(form, 3);
            var device = Program.DataManager.Device;
            device.Parameters.GetParameter<Norm>().CodeValue = Norm.NormCode.DIN14675;
            List<string> said;
            Action stopMonitoring = () =>
            {
                Open(Item(form, "radioNetworkToolStripMenuItem"));
                WithDialogs(Item(form, "stopMonitoringToolStripMenuItem").PerformClick, Answer("Yes"));
            };

            // The repeaters alone: no energy or norm question.
            AllStepsDone(StartingOperation(form, "repeaterStartingOperationToolStripMenuItem", false, out said));
            var repeater = device.Components.Single(c => c.PhysicalId == 5001);
            Assert.NotNull(repeater.Parent);
            stopMonitoring();

            // The components reported their batteries then. Under DIN 14675 a zone holding
            // detectors and manual call points is warned of.
            AllStepsDone(StartingOperation(form, "startRepeatersBuildComponentsToolStripMenuItem", true, out said));
            Assert.Equal(string.Format(Strings.SOPNormWarningDINZoneMixedFormat, Norm.GetNormCodeName(Norm.NormCode.DIN14675), 1, 1, 1)
                + Environment.NewLine + Strings.SOPNormWarningConfirmProceed, said[0]);
            var detector = device.Components.Single(c => c.PhysicalId == 7001);
            Assert.NotNull(detector.Parent);
            stopMonitoring();

            // The existing tree is sent again as it is.
            var parent = detector.Parent;
            AllStepsDone(StartingOperation(form, "startExistingToolStripMenuItem", true, out said));
            Assert.Equal(Strings.ConfirmStartingOpDeviceHasLowEnergy, said[0]);
            Assert.Same(parent, detector.Parent);
            Assert.Equal(parent.ParentId, Record(detector).Config.ParentIdOrLevel);
            Assert.Equal(OperationalStatusValue.Running, (OperationalStatusValue)State().Status & OperationalStatusValue.Running);
            Disconnect(form);
        }

        [Fact]
        public void StopAndStartMonitoringSwitchTheCentralBetweenReadyAndRunning()
        {
            // The central runs a project whose starting operation is done (its checksum with it).
            StartCentral(s =>
            {
                Pin4711(s);
                s.Status = (ushort)(OperationalStatusValue.Connected | OperationalStatusValue.Running);
                var product = new AssTELVENIA();
                Global.Set(product);
                var started = new TELVENIA.Data.Manager(TypeCodes.Central.QuaraTro, product.FullName, product.FileExtension);
                started.New(true);
                started.Device.ClearNeedsStartingOperation();
                s.Files["PROJECT.DAT"] = started.Device.Serialize(false);
                s.Parameters[0] = started.Device.Parameters.GetParameter<ConfigCRC>().DeviceValue;
            });
            var form = Start();
            WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, Pin("4711"), Events(false));
            var running = OperationalStatusValue.Connected | OperationalStatusValue.Running;
            var ready = OperationalStatusValue.Connected | OperationalStatusValue.Ready;
            Assert.Equal(running.GetStatusText(), StatusText(form));

            // A parameter that needs a starting operation is not applied while the user keeps
            // monitoring; the edit stays pending, so OK asks again.
            using (var parameters = new ParameterForm(Program.DataManager, Field<StateManagerCentral>(form, "_stateManager")))
            {
                parameters.Show();
                var shown = (PropertyCustomCollection)((PropertyGrid)parameters.Controls.Find("parameterGrid", true).Single()).SelectedObject;
                var unassigned = TypeDescriptor.GetProperties(shown).Cast<PropertyDescriptor>().Single(d => ((PropertyCustomCollection.PropertySpecDescriptor)d).Item is AllowUnassignedComponents);
                unassigned.SetValue(shown, !(bool)unassigned.GetValue(shown));
                var ok = (Button)parameters.Controls.Find("okBtn", true).Single();
                WithDialogs(ok.PerformClick, Answer("No"));
                Assert.Equal(Strings.ConfirmNeedsToStopMonitoring, WithDialogs(ok.PerformClick, Answer("No")).Single());
                Assert.True(parameters.Visible);
                ((Button)parameters.Controls.Find("abortBtn", true).Single()).PerformClick();
            }

            Open(Item(form, "radioNetworkToolStripMenuItem"));
            var said = WithDialogs(Item(form, "stopMonitoringToolStripMenuItem").PerformClick, Answer("Yes"));

            Assert.Equal(Strings.ConfirmStopMonitoring, said.Single());
            Assert.Equal(ready, (OperationalStatusValue)State().Status);
            Assert.Equal(ready.GetStatusText(), StatusText(form));

            Open(Item(form, "radioNetworkToolStripMenuItem"));
            said = WithDialogs(Item(form, "startMonitoringToolStripMenuItem").PerformClick, Answer("Yes"));

            // Running is set on the state the central had (ready mode stays set).
            Assert.Equal(Strings.ConfirmStartMonitoring, said.Single());
            Assert.Equal(ready | OperationalStatusValue.Running, (OperationalStatusValue)State().Status);
            Assert.Equal((ready | OperationalStatusValue.Running).GetStatusText(), StatusText(form));
            Disconnect(form);
        }

        [Fact]
        public void StartMonitoringIsRefusedWhileTheProjectNeedsAStartingOperation()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);

            Open(Item(form, "radioNetworkToolStripMenuItem"));
            var said = WithDialogs(Item(form, "startMonitoringToolStripMenuItem").PerformClick, Answer("OK"));

            Assert.Equal(Strings.ErrorUnableSwitchToRunningDeviceChanged, said.Single());
            Assert.Equal(OperationalStatusValue.Connected | OperationalStatusValue.Ready, (OperationalStatusValue)State().Status);
            Disconnect(form);
        }

        [Fact]
        public void StopRadioTrafficDecommissionsTheNetworkAndResumeCallsItBack()
        {
            StartCentral(Pin4711);
            Program.IsAdmin = true;
            var form = Start();
            Connect(form);

            int calls = Received("1F"), analyzerCalls = Received("40");

            WithDialogs(60, Item(form, "stopRadioTrafficToolStripMenuItem").PerformClick);

            // All participants are called to the decommissioned state (twice by broadcast, then
            // from the central), the central's transceivers are decommissioned, and it is told to
            // go back to ready mode.
            Assert.Equal(calls + 3, Received("1F"));
            Assert.Equal(analyzerCalls + 1, Received("40"));
            Assert.Equal(OperationalStatusValue.Ready, (OperationalStatusValue)State().Status);

            WithDialogs(60, Item(form, "resumeRadioTrafficToolStripMenuItem").PerformClick);

            // The central's transceivers come back, the participants are called to ready from it
            // twice, and it is left in running mode.
            Assert.Equal(calls + 4, Received("1F"));
            Assert.Equal(analyzerCalls + 3, Received("40"));
            Assert.Equal(OperationalStatusValue.Running, (OperationalStatusValue)State().Status);
            Disconnect(form);
        }

        [Fact]
        public void ResumeRadioTrafficCallsBackARepeaterAtTheDeepestCascade()
        {
            StartCentral(Pin4711);
            _central.PutInReach(5001, TypeCodes.Components.Repeater);
            Program.IsAdmin = true;
            var form = Start();
            Connect(form);
            Register(form, 1);
            List<string> said;
            AllStepsDone(StartingOperation(form, "repeaterStartingOperationToolStripMenuItem", false, out said));
            // The repeater under the central is at the deepest level that two cascades allow.
            Program.DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.MaxCascades>().Value = 2u;

            WithDialogs(60, Item(form, "stopRadioTrafficToolStripMenuItem").PerformClick);
            int calls = Received("1F");
            WithDialogs(60, Item(form, "resumeRadioTrafficToolStripMenuItem").PerformClick);

            // The central's transceivers come back, then the repeater's: its first acknowledge
            // asks for a second call.
            Assert.Equal(calls + 3, Received("1F"));
            Disconnect(form);
        }
    }
}
