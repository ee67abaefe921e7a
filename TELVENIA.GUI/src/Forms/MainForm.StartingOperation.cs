/*
 * Runs the main form's menu actions around starting operations, monitoring, per-component queries,
 * radio traffic and saving. The context-menu handlers work on _selectedComponents: they send one
 * command per selected component, each through a CommandWaitForm or a ProgressForm, and clear the
 * selection in a finally block so the next action starts empty. StartStartingOperation checks
 * faults, energy, operating mode and norm limits, asks once for confirmation, switches to Ready
 * mode and waits if needed, and then opens StartingOperationForm modally. DisplayComponentStatus
 * queries components one by one with retries and collects the answers, then shows them and
 * compares serial numbers. Mode changes are built by masking bits of _stateManager.CleanState and
 * waiting in StateChangeWaitForm.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.GUI.States.Manager;
using QuaraTro.Utilities.Shared;

namespace TELVENIA.GUI.Forms
{
    public partial class MainForm : Form, IInvokeHandler
    {
        /// <summary>
        /// Sends a reset to the central, then refreshes component status after a delay on a
        /// background thread, so the UI is never blocked during the wait.
        /// </summary>
        private void contextCentralResetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A false result from CatchCommunicationExceptions ends the handler, so no status
            // refresh is scheduled after a failed send.
            if (!CatchCommunicationExceptions(delegate { _commManager.Send(new ResetCentral()); }))
                return;
            // IsBackground keeps this waiting thread from holding the process open if the
            // application exits during the delay.
            var th = new System.Threading.Thread(() =>
            {
                // Waits 30000 ms on the worker thread before asking for a fresh status.
                System.Threading.Thread.Sleep(30000);
                // BeginInvoke posts the refresh to the form's UI thread and returns at once,
                // because the worker thread does not own the form.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    Console.WriteLine("UpdateComponentStatus");
                    _stateManager.UpdateComponentStatus();
                }));
            }) { IsBackground = true, Name = "central reset" };
            th.Start();
        }

        /// <summary>
        /// Opens the signal strength table modelessly, owned by this form and centered on it.
        /// </summary>
        private void signalStrengthTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var stf = new SignalTable(Program.DataManager);
            CenterChildForm(stf);
            stf.Show(this);
        }

        /// <summary>
        /// For each selected component, drops its cached master energy values and asks it for fresh
        /// energy values, showing a wait form per component.
        /// </summary>
        private void contextCapacityEnergySourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (Component c in _selectedComponents)
                {
                    // clear the cached values
                    c.ClearValues(Component.ClearValueFlags.MasterEnergy);

                    // The query names the component by Id, and the evaluator below accepts only a
                    // SensorCall acknowledgement for that same Id.
                    var frame = TELVENIA.Device.Connection.Commands.SensorCall.QueryParticipantValues(
                        c.Id,
                        TELVENIA.Device.Connection.Commands.SensorCall.ParticipantValueQueryWhich.Energy);

                    // The lambda captures c. A C# foreach variable is new on each pass, so each
                    // wait form checks the acknowledgement against its own component.
                    var cwf = new CommandWaitForm(
                            _commManager,
                            frame,
                            (cm, fr) => CommandWaitForm.SensorCallAckFrameEvaluator(fr, c.Id),
                            25000)
                    {
                        What = string.Format(Strings.MainFormWaitForCapacityEnergySourceFormat, c.FullName)
                    };

                    // Components are handled in the order of _selectedComponents, with one wait
                    // form started per component.
                    cwf.Start(this);
                }
            }
            finally
            {
                // Clearing in finally empties the selection even when building or starting a wait
                // form throws.
                _selectedComponents.Clear();
            }
        }

        /// <summary>
        /// Same flow as the energy query, but it clears and re-queries only the signal strength
        /// values of each selected component.
        /// </summary>
        private void contextSignalStrengthToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (Component c in _selectedComponents)
                {
                    // clear the cached values
                    c.ClearValues(Component.ClearValueFlags.SignalStrength);

                    var frame = TELVENIA.Device.Connection.Commands.SensorCall.QueryParticipantValues(
                        c.Id,
                        TELVENIA.Device.Connection.Commands.SensorCall.ParticipantValueQueryWhich.SignalStrength);
                    var cwf = new CommandWaitForm(
                            _commManager,
                            frame,
                            (cm, fr) => CommandWaitForm.SensorCallAckFrameEvaluator(fr, c.Id),
                            25000)
                    {
                        What = string.Format(Strings.MainFormWaitForSignalStrengthFormat, c.FullName)
                    };
                    cwf.Start(this);
                }
            }
            finally
            {
                _selectedComponents.Clear();
            }
        }

        /// <summary>
        /// Delegates with interactive set to false.
        /// </summary>
        private void StartStartingOperation(StartingOperation.TypeEnum type)
        {
            StartStartingOperation(type, false);
        }

        /// <summary>
        /// The checks run in a fixed order. Faults block outright. Low energy, a wrong mode and
        /// norm warnings are gathered into a single Yes/No question. Only after the user agrees is
        /// the device switched to Ready, and only then is the starting operation dialog shown.
        /// </summary>
        private void StartStartingOperation(StartingOperation.TypeEnum type, bool interactive)
        {
            // The state is read once here and used for the mode test below.
            var stateValue = Program.DataManager.Device.State;

            // Passing true limits the check to the fault masks relevant for a starting operation,
            // so unrelated faults do not block it.
            if (DeviceHasAnyFaults(true))
            {
                ShowMessageBox(Strings.ErrorStartingOpDeviceHasFaults,
                    QuaraTro.Product.Global.Get().FullName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                return;
            }

            // The energy check is skipped for FullRepeaters. For every other type it counts as a
            // warning, not a blocker.
            var deviceLowEnergy = type != StartingOperation.TypeEnum.FullRepeaters && DeviceEnergyLow();
            // The mode is wrong whenever the Ready bit is clear, whatever the other bits are. In
            // that case the user is warned, and the device is switched to Ready after
            // confirmation.
            var wrongMode = !((stateValue & OperationalStatusValue.Ready) == OperationalStatusValue.Ready);

            // All warnings go into one list so the user answers a single question. With no
            // warnings, no question is asked.
            var messages = new List<string>();
            if (deviceLowEnergy)
                messages.Add(Strings.ConfirmStartingOpDeviceHasLowEnergy);
            if (wrongMode)
                messages.Add(String.Format(Strings.ErrorStartingOpWrongMode, StartingOperation.GetStartingOperationString(type)));

            var normWarnings = StartingOperationNormWarnings(type);
            if (!string.IsNullOrWhiteSpace(normWarnings))
                messages.Add(normWarnings);

            if (messages.Count > 0)
            {
                // Warnings are separated by a blank line. Any answer but Yes cancels without
                // changing the device state.
                var result = ShowMessageBox(String.Join(Environment.NewLine + Environment.NewLine, messages),
                    QuaraTro.Product.Global.Get().FullName,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                    return;
            }

            // Runs only after the user agreed, so declining never switches the mode.
            if (wrongMode)
            {
                SwitchToReadyModeAndWaitFiveMinutes();
            }

            // ShowDialog keeps the user in the starting operation dialog until it closes.
            Form sof = new StartingOperationForm(_commManager, Program.DataManager, type, _stateManager);
            CenterChildForm(sof);
            sof.ShowDialog(this);
        }

        /// <summary>
        /// Performs the normative checks for the starting operation parameters.
        /// </summary>
        /// <param name="type">Starting Operation type.</param>
        /// <returns>List of warnings, empty if there are no warnings.</returns>
        private string StartingOperationNormWarnings(StartingOperation.TypeEnum type)
        {
            // Warning lines collect here. Only the DIN14675 norm with type
            // ExistingSearchComponents or FullAll adds any, so every other case returns an empty
            // string.
            var list = new List<string>();

            var normCode = _device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.Norm>().CodeValue;
            var normName = TELVENIA.Device.Parameter.System.Norm.GetNormCodeName(normCode);

            if (normCode == TELVENIA.Device.Parameter.System.Norm.NormCode.DIN14675)
            {
                if (type == StartingOperation.TypeEnum.ExistingSearchComponents ||
                    type == StartingOperation.TypeEnum.FullAll)
                {

                    var zones = new List<Zone>();
                    var zoneComponentCount = new Dictionary<Zone, int>();
                    var zoneRadioBridgeCount = new Dictionary<Zone, int>();
                    // Only enabled ordinary components count. A component with no zone is skipped
                    // below.
                    var allComponents = _device.Components.Ordinary.Where(o => o.Enabled).ToList();

                    foreach (var c in allComponents)
                    {
                        var zone = c.Zone;
                        if (zone == null)
                            continue;
                        // The zones list keeps each zone once, in first-seen order, and is sorted
                        // later. The two dictionaries hold the per-zone counts.
                        if (!zones.Contains(zone))
                            zones.Add(zone);

                        // A zone not yet counted starts at 0.
                        int componentCount;
                        if (!zoneComponentCount.TryGetValue(zone, out componentCount))
                            componentCount = 0;

                        int radioBridgeCount;
                        if (!zoneRadioBridgeCount.TryGetValue(zone, out radioBridgeCount))
                            radioBridgeCount = 0;

                        // HFM and MCP components go into the radio bridge count, and every other
                        // component goes into the component count. Example: a zone with 33 other
                        // components and 2 HFM gives 33 and 2.
                        if (c is TELVENIA.Device.Components.HFM || c is TELVENIA.Device.Components.MCP)
                            zoneRadioBridgeCount[zone] = radioBridgeCount + 1;
                        else
                            zoneComponentCount[zone] = componentCount + 1;
                    }

                    // Sorting by the zone's own CompareTo gives warnings in a stable zone order
                    // rather than the order of the component list.
                    zones.Sort((z1, z2) => z1.CompareTo(z2));
                    foreach (var z in zones)
                    {
                        // A zone may have entries in only one dictionary, so a missing count is
                        // read as 0.
                        int componentCount, radioBridgeCount;
                        if (!zoneComponentCount.TryGetValue(z, out componentCount))
                            componentCount = 0;
                        if (!zoneRadioBridgeCount.TryGetValue(z, out radioBridgeCount))
                            radioBridgeCount = 0;

                        // A zone holding both kinds gets a mixed warning. In the example, 33 and 2
                        // produce this warning.
                        if (componentCount > 0 && radioBridgeCount > 0)
                        {
                            list.Add(String.Format(Strings.SOPNormWarningDINZoneMixedFormat, normName, z.Id, componentCount, radioBridgeCount));
                        }

                        // The limits are strict: 32 components and 10 radio bridges pass, while 33
                        // and 11 warn. The example zone with 33 also gets this warning.
                        if (componentCount > 32)
                        {
                            list.Add(String.Format(Strings.SOPNormWarningDINZoneAutomaticExceededFormat, normName, z.Id, componentCount));
                        }
                        if (radioBridgeCount > 10)
                        {
                            list.Add(String.Format(Strings.SOPNormWarningDINZoneManualExceededFormat, normName, z.Id, radioBridgeCount));
                        }
                    }
                }
            }

            // The closing confirmation line is added only when there is a warning. An empty list
            // therefore joins to an empty string, which the caller skips.
            if (list.Count > 0)
                list.Add(Strings.SOPNormWarningConfirmProceed);

            return String.Join(Environment.NewLine, list);
        }

        /// <summary>
        /// Asks the device for Ready mode and waits in a StateChangeWaitForm until that state is
        /// reached.
        /// </summary>
        private void SwitchToReadyMode()
        {
            var mask = OperationalStatusValue.ModeMask | OperationalStatusValue.Ready;
            var what = OperationalStatusValue.Ready;

            // Clears the mode bits and the Ready bit from the clean state, then sets Ready,
            // keeping every other bit. This way no old mode bit survives alongside Ready.
            var target = (_stateManager.CleanState & ~mask) | what;

            var stateChangeForm = new StateChangeWaitForm(_stateManager, target)
            {
                Icon = QuaraTro.Product.Global.Get().Icon,
            };
            stateChangeForm.Start(this);
        }

        /// <summary>
        /// After requesting Ready, it waits a fixed time in a TimedWaitForm before returning. 5 *
        /// 60 * 1000 = 300000, the five minutes of the method name counted in milliseconds.
        /// </summary>
        private void SwitchToReadyModeAndWaitFiveMinutes()
        {
            SwitchToReadyMode();

            var waitform5mins = new QuaraTro.Controls.TimedWaitForm(5 * 60 * 1000) {Icon = QuaraTro.Product.Global.Get().Icon};
            waitform5mins.Start(this);
        }

        /// <summary>
        /// Requests the StartingOp and Running bits and waits for them with a time limit derived
        /// from the starting operation timing.
        /// </summary>
        private void SwitchToRunningModeAndWaitFor100Percent()
        {
            var mask = OperationalStatusValue.ModeMask | OperationalStatusValue.Ready;
            var bschk = OperationalStatusValue.StartingOp | OperationalStatusValue.Running;

            // The same masking as in SwitchToReadyMode, but it sets StartingOp and Running in
            // place of Ready.
            var target = (_stateManager.CleanState & ~mask) | bschk;

            const int extraTime = 3 * 60 * 1000;
            const int durationPerPercent = 5000;
            // The StartingOperationForm is created here only to read its timing through
            // GetTimings. It is never shown.
            var sof = new StartingOperationForm(_commManager, Program.DataManager, StartingOperation.TypeEnum.Existing,
                _stateManager);
            double duration;
            sof.GetTimings(null, out duration);

            // Allows 5000 per percent for 100 percent, scaled by duration, plus 180000. Example: a
            // duration of 1.5 gives ceil(100 * 5000 * 1.5) + 180000 = 930000.
            var totalDuration = (int)Math.Ceiling(100 * durationPerPercent * duration) + extraTime;

            var stateChangeForm = new StateChangeWaitForm(_stateManager, target, true, totalDuration)
            {
                Icon = QuaraTro.Product.Global.Get().Icon
            };
            stateChangeForm.Start(this);
        }

        /// <summary>
        /// Returns true at the first component with a matching fault and false if none has one,
        /// including when there are no components. Components with a null ComponentStatus are
        /// skipped.
        /// </summary>
        private bool DeviceHasAnyFaults(bool onlyRelevantForSOP)
        {
            foreach (var comp in Program.DataManager.Device.Components)
            {
                if (onlyRelevantForSOP)
                {
                    // Central components, repeaters, IOModules and IModules are tested against the
                    // mask that includes power supply faults. All other components use the mask
                    // without them.
                    if (comp is TELVENIA.Device.Components.CentralComponent ||
                        comp is TELVENIA.Device.Components.Repeater ||
                        comp is TELVENIA.Device.Components.IOModule ||
                        comp is TELVENIA.Device.Components.IModule)
                    {
                        // Any bit shared between the flags and the mask counts as a fault.
                        if (comp.ComponentStatus != null &&
                            (comp.ComponentStatus.Flags &
                             TELVENIA.Device.Types.ComponentStatus.FaultsForSOPWithPowerSupplyMask) > 0)
                            return true;
                    }
                    else
                    {
                        if (comp.ComponentStatus != null &&
                            (comp.ComponentStatus.Flags &
                             TELVENIA.Device.Types.ComponentStatus.FaultsForSOPWithoutPowerSupplyMask) > 0)
                            return true;
                    }
                }
                else
                {
                    // In the full check, any component fault counts, and central components are
                    // also checked on their own central status.
                    if (comp.ComponentStatus != null && comp.ComponentStatus.HasFault)
                        return true;

                    if (comp is TELVENIA.Device.Components.CentralComponent)
                    {
                        var central = (TELVENIA.Device.Components.CentralComponent)comp;
                        if (central.CentralStatus != null && central.CentralStatus.HasFault)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// See, whether the energy levels of the reachable ordinary components are
        /// below the 50% limit.
        /// </summary>
        private bool DeviceEnergyLow()
        {
            // Only reachable ordinary components are checked, and the first low one ends the
            // search. Example: an EnergyPercent of 49 counts as low, 50 does not, and the value
            // 1000 is also treated as low.
            foreach (var c in Program.DataManager.Device.Components.Ordinary.Where(c => c.Reachable))
            {
                if (c.EnergyPercent < 50 || c.EnergyPercent == 1000)
                    return true;
            }
            return false;
        }

        private void fullStartingOperationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartStartingOperation(StartingOperation.TypeEnum.FullAll);
        }

        /// <summary>
        /// FullRepeaters is the one type for which StartStartingOperation skips the energy check.
        /// </summary>
        private void repeaterStartingOperationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartStartingOperation(StartingOperation.TypeEnum.FullRepeaters);
        }

        private void startExistingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartStartingOperation(StartingOperation.TypeEnum.Existing);
        }

        /// <summary>
        /// ExistingSearchComponents is one of the two types that get the DIN zone checks.
        /// </summary>
        private void startRepeatersBuildComponentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartStartingOperation(StartingOperation.TypeEnum.ExistingSearchComponents);
        }

        private void stopMonitoringToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Utilities.StopMonitoring(this, Strings.ConfirmStopMonitoring, Text, _stateManager, Device);
        }

        /// <summary>
        /// Refuses to start monitoring while the device still needs a starting operation, and
        /// explains why in an error box. Otherwise it hands over to Utilities.StartMonitoring.
        /// </summary>
        private void startMonitoringToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Program.DataManager.Device.NeedsStartingOperation)
            {
                var s = string.Empty;

                // A device-level change takes priority over the per-component explanation.
                if (Program.DataManager.Device.DeviceNeedsStartingOperation)
                {
                    s = Strings.ErrorUnableSwitchToRunningDeviceChanged;
                }
                else
                {
                    var componentsNeedData = Program.DataManager.Device.ComponentsNeedData;
                    if (componentsNeedData.Count > 0)
                    {
                        // Ids are listed by their byte value, so ids 12 and 3 read "3, 12".
                        s = String.Format(Strings.ErrorUnableSwitchToRunningComponentsNeedDataFormat,
                            String.Join(", ",
                                componentsNeedData.OrderBy(id => (byte) id).Select(id => id.ToString())));

                        // Adds a note when any component that still needs data is disabled.
                        if ((_device.Components.Where((c) => !c.Enabled && componentsNeedData.Contains(c.Id))).Any())
                            s += Environment.NewLine +
                                 String.Format(Strings.ErrorUnableSwitchToRunningInactiveComponents,
                                     TELVENIA.Device.Strings.ComponentStatusNotEnabled);
                    }
                    else
                    {
                        // A fallback for when a starting operation is needed but no component is
                        // listed as needing data.
                        s = "Unknown error, device can not be switched to running mode.";
                    }
                }

                ShowMessageBox(s,
                    Strings.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);

                // Returning here means monitoring is never started while the device needs a
                // starting operation.
                return;
            }
            
            Utilities.StartMonitoring(this, Strings.ConfirmStartMonitoring, Text, _stateManager, Device);
        }

        /// <summary>
        /// Sends a battery reset only to selected components that show the WarningBatteryBS flag.
        /// When Program.IsAdmin is set, it sends to every selected component.
        /// </summary>
        private void contextResetBatteryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (Component c in _selectedComponents)
                {
                    if (c.ComponentStatus.Has(TELVENIA.Device.Types.ComponentStatus.ComponentStatusFlags.WarningBatteryBS) ||
                        (Program.IsAdmin))
                    {
                        var frame = TELVENIA.Device.Connection.Commands.SensorCall.ResetBattery(c.Id);
                        var cwf = new CommandWaitForm(
                            _commManager,
                            frame,
                            (cm, fr) => CommandWaitForm.SensorCallAckFrameEvaluator(fr, c.Id),
                            25000)
                        {
                            What = string.Format(Strings.MainFormWaitForResetBatteryFormat, c.FullName)
                        };
                        cwf.Start(this);
                    }
                }
            }
            finally
            {
                _selectedComponents.Clear();
            }
        }
        
        /// <summary>
        /// The FSC0 menu entry and the normal status entry share this handler. The sender decides
        /// the queryRepeaterFSC0 flag.
        /// </summary>
        private void contextStatusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The Where query is lazy and reads _selectedComponents whenever
                // DisplayComponentStatus enumerates it. Central components and unreachable ones
                // are left out at that time.
                var pf = new QuaraTro.Controls.ProgressForm(pr => DisplayComponentStatus(
                    pr,
                    _selectedComponents.Where(c => !(c is TELVENIA.Device.Components.CentralComponent) && c.Reachable),
                    sender == contextValuesFSC0ToolStripMenuItem))
                {
                    Icon = QuaraTro.Product.Global.Get().Icon
                };
                pf.ShowDialog(this);
            }
            finally
            {
                // The selection is cleared only after ShowDialog returns, once the progress work
                // has ended.
                _selectedComponents.Clear();
            }
        }

        /// <summary>
        /// Queries each component in turn for all its values and collects the replies. It then
        /// shows them as text and, for normal queries, compares the reported serial numbers with
        /// the stored PhysicalId.
        /// </summary>
        private void DisplayComponentStatus(IProgressReceiver pr,
            IEnumerable<Component> components,
            bool queryRepeaterFSC0)
        {
            var collector = new ComponentValueCollector(_device);
            // Each component has a progress slot of four steps, so three components give a range
            // of 0 to 12. Count() enumerates the lazy sequence once, and the foreach below
            // enumerates it again.
            pr.ProgressInit(0, components.Count() * 4);
            pr.ProgressChanged(0);

            var count = 0;
            foreach (Component c in components)
            {
                if (pr.AbortOperation)
                    break;

                count++;
                pr.ProgressMessageLogged(String.Format(Strings.ComponentStatusRetrieveFormat, c.FullName));

                // Losing the connection stops the whole run. The values collected so far are still
                // shown below.
                if (!_stateManager.IsConnected)
                    break;

                // Each component gets at most two sends, because retry is set only while
                // retryCount is below 2.
                var retryCount = 0;
                var startProgress = 0;
                var failed = false;
                bool retry;
                do
                {
                    retryCount++;
                    retry = false;
                    var complete = false;

                    // The two flags are opposites, so an FSC0 query and a normal query ask for
                    // different value sets.
                    var frame = TELVENIA.Device.Connection.Commands.SensorCall.QueryParticipantValues(
                        c.Id,
                        TELVENIA.Device.Connection.Commands.SensorCall.ParticipantValueQueryWhich.All,
                        queryRepeaterFSC0,
                        !queryRepeaterFSC0);

                    // Records the progress before this attempt so the step after the loop can move
                    // four past it.
                    startProgress = pr.CurrentProgress;

                    try
                    {
                        // Set up before Send. Only the three listed frame types are handled below.
                        var crq = new ReceiveQueueHandler(_commManager,
                            new List<Type>
                            {
                                typeof(SetComponentValueV2),
                                typeof(SensorCallAck),
                                typeof(IOMCallAck)
                            }); // watched frame types
                        _commManager.Send(frame);
                        // Runs until this component's values are complete or a retry is needed.
                        // Each wait that times out ends the attempt without completing it.
                        while (!complete && !retry)
                        {
                            // wait 15s for incoming answers or abort
                            if (pr.AbortOperation || !crq.ReceivedEvent.WaitOne(15000))
                                break;

                            var l = crq.DequeueAll();
                            foreach (Frame f in l)
                            {
                                if (pr.AbortOperation)
                                    break;

                                if (f is SetComponentValueV2)
                                {
                                    var scv2 = f as SetComponentValueV2;
                                    // A null result means the frame gave no value set yet, so it
                                    // neither moves the progress nor completes the component.
                                    var cvs = collector.ProcessFrame(scv2);
                                    if (cvs == null)
                                        continue;

                                    // Progress moves for every value set received, even for other
                                    // components, because answers for several components may
                                    // arrive through the same queue.
                                    pr.ProgressChanged(pr.CurrentProgress + 1);
                                    if (cvs.Component != c)
                                        continue; // something different
                                    // A value set without a version does not count as complete
                                    // yet, so waiting goes on.
                                    if (!cvs.HasVersion)
                                        continue; // we're waiting for the version
                                    complete = true;
                                    break;
                                }
                                else if (f is SensorCallAck)
                                {
                                    SensorCallAck sca = (SensorCallAck)f;
                                    // An acknowledgement with FieldStatus set is ignored. A
                                    // cleared one triggers a single retry with a new send.
                                    if (sca.FieldStatus)
                                        continue;
                                    // On the second attempt this break leaves only the foreach.
                                    // The while keeps waiting until completion, abort or the 15000
                                    // ms timeout.
                                    if (retryCount >= 2)
                                        break;
                                    retry = true;
                                    break;
                                }
                                else if (f is IOMCallAck)
                                {
                                    IOMCallAck iomc = (IOMCallAck) f;
                                    if (iomc.FieldStatus)
                                        continue;
                                    if (retryCount >= 2)
                                        break;
                                    retry = true;
                                    break;
                                }
                                
                            } // foreach
                        } // while
                    }
                    catch (Exception ex)
                    {
                        // A timeout or an AckCodeException marks this component as failed and
                        // moves to the next one. Any other exception propagates.
                        if (ex is TimeoutException || ex is AckCodeException)
                        {
                            failed = true;
                            break;
                        }

                        throw;
                    }
                } while (retry);

                // A failed component skips the progress steps below.
                if (failed)
                    continue;

                // First moves four steps past this attempt's start, then sets the progress to the
                // end of this component's slot. Example: after the second component it reads 8.
                pr.ProgressChanged(startProgress + 4);
                pr.ProgressChanged(count * 4);
            }
            
            // Progress is marked finished even after an abort or a lost connection.
            pr.ProgressFinished(true);

            if (collector.Count > 0)
            {
                // Invoke runs the text display on the form's thread. The flags passed to
                // GetValuesString depend on the query kind.
                Invoke(new MethodInvoker(() => QuaraTro.Controls.TextDisplayForm.ShowTextDisplay(this, Strings.ComponentStatusTitle, 
                    collector.GetValuesString(true, true, !queryRepeaterFSC0, true, !queryRepeaterFSC0, true), QuaraTro.Product.Global.Get().Icon)));

                // Serial numbers are compared only after a normal query, not after an FSC0 query.
                if (!queryRepeaterFSC0)
                {
                    foreach (var v in collector.ValueSets)
                    {
                        // A mismatch exists only when a serial number was received and differs
                        // from PhysicalId.
                        if (v.HasSerialNumber && v.SerialNumber != v.Component.PhysicalId)
                        {
                            // An administrator may choose to overwrite the stored PhysicalId with
                            // the received serial number. Everyone else only sees the mismatch.
                            if (Program.IsAdmin)
                            {
                                var result =
                                    ShowMessageBox(
                                        String.Format(Strings.ErrorSerialNumberMismatchFormat, v.Component.FullName,
                                            v.Component.PhysicalId, v.SerialNumber) + Environment.NewLine +
                                        Strings.ErrorSerialNumberMismatchConfirmOverwrite,
                                        Strings.ErrorSerialNumberMismatchCaption, MessageBoxButtons.YesNoCancel,
                                        MessageBoxIcon.Hand);

                                // Only Yes overwrites. No and Cancel leave PhysicalId unchanged.
                                if (result == DialogResult.Yes)
                                {
                                    v.Component.PhysicalId = v.SerialNumber;
                                }
                            }
                            else
                            {
                                ShowMessageBox(
                                    String.Format(Strings.ErrorSerialNumberMismatchFormat, v.Component.FullName,
                                        v.Component.PhysicalId, v.SerialNumber),
                                    Strings.ErrorSerialNumberMismatchCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }
                    }
                }
            }
            else
            {
                // Shown when no component returned any values, for example when every query timed
                // out.
                Invoke(new MethodInvoker(() =>
                    MessageBox.Show(
                        this,
                        Strings.StatusNoDataReceived,
                        Strings.ComponentStatusTitle, 
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand)));
            }
        }
        
        /// <summary>
        /// Stops radio traffic across the network. Stopping requires Ready mode, so the user is
        /// offered a switch to Ready first.
        /// </summary>
        private void stopRadioTrafficToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With the Shutdown bit already set, the user is only told that traffic is already
            // stopped.
            if ((Device.State & OperationalStatusValue.Shutdown) > 0)
            {
                ShowMessageBox(Strings.RadioTrafficStopAlreadyStopped, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // When the Ready bit is clear, the user must agree to the switch to Ready and the
            // five-minute wait. Any other answer cancels.
            if ((Device.State & OperationalStatusValue.Ready) == 0)
            {
                if (ShowMessageBox(Strings.RadioTrafficStopOnlyInReadyMode, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                SwitchToReadyModeAndWaitFiveMinutes();
            }

            var action = new ChangeStateAction();
            // The shutdown runs in a modal progress form, using the first channel of the
            // ChannelGroup parameter.
            var ursprogres = new QuaraTro.Controls.ProgressForm(
                pr =>
                    action.ShutdownCompleteNetwork(pr, Device,
                        Program.DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels[0], true))
            {
                Icon = QuaraTro.Product.Global.Get().Icon
            };
            ursprogres.ShowDialog();
        }

        /// <summary>
        /// Resumes radio traffic across the network on the analyzer channel of the ChannelGroup
        /// parameter, inside a modal progress form.
        /// </summary>
        private void resumeRadioTrafficToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var action = new ChangeStateAction();
            var usrprogress = new QuaraTro.Controls.ProgressForm(
                pr =>
                    action.ResumeCompleteNetwork(pr, Device,
                        Program.DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().AnalyzerChannel))
            {
                Icon = QuaraTro.Product.Global.Get().Icon
            };
            usrprogress.ShowDialog();
        }

        /// <summary>
        /// Passes true to saveToDisk, the only handler here that does.
        /// </summary>
        private void SaveAsToolStripMenuItemClick(object sender, EventArgs e)
        {
            saveToDisk(true);
        }

        private void saveLocalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveToDisk(false);
        }

        /// <summary>
        /// Saves locally first and stops if that fails. The project goes to the device only while
        /// connected, so an offline save never tries to send.
        /// </summary>
        private void saveDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!saveToDisk(false))
            {
                return;
            }

            if (_stateManager.IsConnected)
            {
                Program.DataManager.SendFileToDevice(this, Strings.SaveProjectToDevice, false);
            }
        }

        /// <summary>
        /// Sends to the device without saving to disk first, and does nothing while disconnected.
        /// It passes true where saveDeviceToolStripMenuItem_Click passes false.
        /// </summary>
        private void toTheDeviceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_stateManager.IsConnected)
            {
                Program.DataManager.SendFileToDevice(this, Strings.SaveProjectToDevice, true);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveToDisk(false);
        }
    }
}
