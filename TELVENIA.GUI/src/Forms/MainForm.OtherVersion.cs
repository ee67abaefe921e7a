// MainForm members of another program version (a listening/logging mode of the central's
// transceivers, and others): no control or caller of this version reaches them, and they use types
// this version does not have. Moved here from the MainForm pieces; this file stays out of the build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.GUI.Forms
{
	public partial class MainForm
	{
		// From MainForm.LoadAndMenus.cs: the listening (logging) mode button and its slot menu.
		private void listeningModeButton_Click(object sender, EventArgs e)
		{
			// Does nothing unless the Connected flag is set in the state manager's State.
			if ((_stateManager.State & OperationalStatusValue.Connected) == 0)
				return;

			// Either Ready or Listening must be set. A device that is already listening passes
			// this check, so it can be switched back.
			if ((_stateManager.State & (OperationalStatusValue.Ready | OperationalStatusValue.Listening)) == 0)
			{
				ShowMessageBox("The device needs to be in ready mode to be able to switch into logging mode.", QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			// A set Listening flag means this click leaves logging mode. Otherwise it enters
			// logging mode, and the question below names the target mode accordingly.
			bool exit = ((_stateManager.State & OperationalStatusValue.Listening) > 0);

			var message = string.Format("Do you want to switch to {0} mode?", exit ? "ready" : "logging");

			var res = ShowMessageBox(message, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

			// Only Yes continues. No and Cancel both end the handler.
			if (res != DialogResult.Yes)
				return;

			if(exit)
			{
				// Leaving logging mode runs the change of the transceivers to Ready inside a wait
				// form with a limit of 30000. Its text is the Listening status text prefixed with
				// an exclamation mark.
				var fwf = new QuaraTro.Controls.FunctionWaitForm(30000, "!" + OperationalStatusValue.Listening.GetStatusText(),
					() =>
					{
                        return _stateManager.StateChangeTransceiverTo(OperationalStatusValue.Ready);
					});
				fwf.Start(this);
				return;
			}
			else
			{
				// The new state starts from CleanState, with Ready cleared and Listening set. This
				// same value is put in the request and is the state StateChangeWaitForm waits for.
				var newState = _stateManager.CleanState;
				newState &= ~OperationalStatusValue.Ready;
				newState |= OperationalStatusValue.Listening;

				// The request is built before the arguments dialog so that its own payload bytes
				// come first. The channel arguments are appended to them below.
				var enterLoggingRequest = new TELVENIA.Device.Connection.Commands.OperationalStatus(newState);

				LoggingModeArgumentsForm argForm = new LoggingModeArgumentsForm();
				DialogResult argRes = argForm.ShowDialog(this);

				if (argRes != DialogResult.OK)
					return;

				List<byte> payload = new List<byte>(enterLoggingRequest.Payload);

				var group = argForm.GetChannelGroup();
				// Without a channel group a fixed eight-byte block is appended in place of the
				// group and system key bytes.
				if (group == null)
				{
					payload.Add(23);
					payload.Add(50);
					payload.Add(50);
					payload.Add(50);
					payload.Add(156);
					payload.Add(152);
					payload.Add(204);
					payload.Add(0);
				}
				else
				{
					// Only the first four bytes of the group's device value are used, followed by
					// all bytes of the system key's device value.
					payload.AddRange(argForm.GetChannelGroup().DeviceValue.Take(4));
					payload.AddRange(argForm.GetSystemKey().DeviceValue);
				}
				enterLoggingRequest.Payload = payload.ToArray();

				// The wait form is given the request and newState, and starts with this form as
				// its owner.
				StateChangeWaitForm sw = new StateChangeWaitForm(_stateManager, enterLoggingRequest, newState);
				sw.Start(this);

				// From here on the debug log's file names include the date. fwf_DoWork sets this
				// back to false.
				_debugDiskLogger.IncludeDateInFilename = true;
			}
		}

		private void listeningModeButton_MouseDown(object sender, MouseEventArgs e)
		{
			// The slot menu opens only for a right click while Listening is set, and only when the
			// sender is a ToolStripButton.
			if (e.Button != MouseButtons.Right)
				return;

			if ((_stateManager.State & OperationalStatusValue.Listening) == 0)
				return;

			var toolStripSender = sender as ToolStripButton;
			if (toolStripSender == null)
				return;

			// The popup is cleared and rebuilt on each open, so it holds exactly four items in
			// slot order. registerChannel_Click relies on that order to turn an item's position
			// into a slot.
			toolstripInfoPopup.Items.Clear();

			for (int i = 1; i <= 4; i++)
			{
				var item = new ToolStripButton(string.Format("Register channel on slot {0}", i));
				item.Click += listeningModeButton_registerChannel_Click;
				toolstripInfoPopup.Items.Add(item);
			}

			// Places the popup at the button's top right corner, converted to screen coordinates
			// through mainToolStrip.
			toolstripInfoPopup.Show(mainToolStrip.PointToScreen(new Point(toolStripSender.Bounds.Right, toolStripSender.Bounds.Top)));
		}

		private void listeningModeButton_registerChannel_Click(object sender, EventArgs e)
		{
			var s = sender as ToolStripItem;
			if (s == null)
				return;

			// The slot comes from the item's position in the popup: index 0 to 3 maps to slot 1 to
			// 4. Index -1 (an item not in the popup) and any higher index end the handler.
			var index = toolstripInfoPopup.Items.IndexOf(s);
			if (index < 0 || index >= 4)
				return;

			byte slot = (byte)(index + 1);
			var exitCmd = TELVENIA.Device.Connection.Commands.TransceiverMode.ExitLoggingMode(slot);
			var enterCmd = TELVENIA.Device.Connection.Commands.TransceiverMode.EnterLoggingModeRegisterChannel(slot);

			var tmpHandler = new TELVENIA.Device.Connection.RetryHandlerNever();
			// Each attempt sends the exit command and then the enter command for the same slot,
			// each with a timeout of 20000 and a 5000 ms pause between them. Any exception makes
			// the attempt return false. Retry is given a count of 3, and its bool result picks the
			// message below.
			var success = QuaraTro.Utilities.Small.Retry(3,
				() =>
				{
					try
					{
						_commManager.SendAndReceive(exitCmd, 20000, tmpHandler);
						System.Threading.Thread.Sleep(5000);
						_commManager.SendAndReceive(enterCmd, 20000, tmpHandler);
					}
					catch (Exception) { return false; }
					return true;
				});

			if (success)
				MessageBox.Show(this, string.Format("Transceiver in slot {0} set to listen on the register channel.", slot), "Logging Mode Register Channel", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show(this, string.Format("Unable to switch transceiver in slot {0} to listen on the register channel.", slot), "Logging Mode Register Channel", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		// From MainForm.CommunicationFunc.cs: the SRD/version DoWork code and its sort and filter helpers.
        /// <summary>
        /// Sends a transceiver-mode frame to destinations 1 to 4, then waits and switches the
        /// operational status to radio mode 0.
        /// </summary>
        private void fwf_DoWork(object sender, FunctionWaitForm.FunctionWaitEventArgs e)
        {
            // sender is the wait form running this work. It is kept for the Invoke at the end.
            QuaraTro.Controls.FunctionWaitForm fwf = (QuaraTro.Controls.FunctionWaitForm)sender;
            try
            {
                // Each of destinations 1 to 4 gets its own TransceiverMode frame with the same
                // three-byte payload. Each send has a timeout of 10000 and a
                // RetryHandlerLimited(3, 2000).
                for (byte i = 1; i <= 4; i++)
                {

                    TransceiverMode frame = new TransceiverMode { DestinationId = i };

                    TransceiverMode tm = frame;
                    tm.Payload = new byte[] { 102, 2, 0x00 };
                    _commManager.Send(frame, 10000, new RetryHandlerLimited(3, 2000));
                }
            }
            catch (Exception ex)
            {
                // A timeout or ack-code error shows a message and then falls through to the pause
                // and the state change. Any other exception is rethrown and ends the work before
                // the state change.
                if (ex is System.TimeoutException || ex is TELVENIA.Device.Connection.AckCodeException)
                {
                    this.ShowMessageBox("Oopsie - a timeout occurred while switching out of logging mode.",
                                        Global.Get().FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Hand);
                }
                else
                {
                    throw;
                }
            }

            // Blocks for 20000 ms before the status change.
            Thread.Sleep(20000);

            // Undoes the date-in-filename setting made when logging mode was entered.
            _debugDiskLogger.IncludeDateInFilename = false;
            OperationalStatusValue state = _stateManager.CleanState;

            // Starting from CleanState, RadioMode1 is cleared and RadioMode0 set. This same value
            // is sent and awaited.
            state &= ~OperationalStatusValue.RadioMode1;
            state |= OperationalStatusValue.RadioMode0;
            var osCommand = new OperationalStatus(state);

            // The state-change wait form is created and started through fwf.Invoke, with fwf as
            // its owner.
            fwf.Invoke((MethodInvoker)delegate
            {
                StateChangeWaitForm swWaitForm = new StateChangeWaitForm(_stateManager, osCommand, state);
                swWaitForm.Start(fwf);
            });
        }

        /// <summary>
        /// Accepts a component only if it is reachable, not shut down and an SRD4000.
        /// </summary>
        private static bool IsValidSRD(Component c)
        {
            return c.Reachable && c is TELVENIA.Device.Components.SRD4000 && !c.Shutdown;
        }

        private static string OrderByComponentName(Component c)
        {
            return c.FullName;
        }

        /// <summary>
        /// Comparison for LogId built on its == and &lt; operators: 0 when equal, -1 when a comes
        /// first, otherwise 1. SortById below orders the same way.
        /// </summary>
        private static int SortByRow(LogId a, LogId b)
        {
            return a == b ? 0 : a < b ? -1 : 1;
        }

        /// <summary>
        /// Same test as IsValidSRD, but without the SRD4000 type check.
        /// </summary>
        private static bool IsReachableComponent(Component c)
        {
            return c.Reachable && !c.Shutdown;
        }

        private static string OrderByFullName(Component c)
        {
            return c.FullName;
        }

        private static int SortById(LogId a, LogId b)
        {
            return a == b ? 0 : a < b ? -1 : 1;
        }

        private void fwfComponentValues_DoWork(object sender, FunctionWaitForm.FunctionWaitEventArgs e)
        {
            // e.Argument is expected to be a SearchForComponentsEventArgs. expected starts as its
            // reachable, running SRD4000s ordered by full name, and it shrinks as answers arrive.
            var findComponents = e.Argument as SearchForComponentsEventArgs;
            var expected       = findComponents.Components.Where(IsValidSRD).OrderBy(OrderByComponentName).ToList();
            var results        = new Dictionary<LogId, ComponentValueCollector.ComponentValueSet>();

            // While registered, the evaluator accepts only SetComponentValueV2 sensor-data frames
            // with at least 5 payload bytes. It stores smoke, temperature and pollution in one
            // value set per source id.
            var evaluator = new FrameEvaluator((cm, frame) =>
            {
                if (frame is SetComponentValueV2)
                {
                    var scvframe = frame as SetComponentValueV2;
                    
                    // Sensor data
                    if (scvframe.FieldComponentValueType == SetComponentValueV2.ComponentValueType.SensorData && (scvframe).Payload.Length >= 5)
                    {
                        var compId = scvframe.FieldSourceId;
                        ComponentValueCollector.ComponentValueSet cv;
                        // A second frame from the same source overwrites the values in the set
                        // that is already in results.
                        if (results.ContainsKey(compId))
                        {
                            cv = results[compId];
                        }
                        else
                        {
                            if (!_device.Components.Contains(compId)) { return FrameEvaluatorResult.NotHandled; } // Skip if not in device list
                            Component c = _device.Components[compId];
                            cv = new ComponentValueCollector.ComponentValueSet(c);
                            results.Add(cv.Component.Id, cv);
                        }
                        cv.SmokePercent       = scvframe.FieldSensorDataSRDSmokePercent;
                        cv.Temperature        = scvframe.FieldSensorDataSRDTemperatureCelsius;
                        cv.Pollution          = scvframe.FieldSensorDataSRDPollutionPercent;
                        cv.HasSRDValues       = true;
                        // Removing the source marks it as answered. Once expected is empty the
                        // frame is reported as Handled, and every other frame as NotHandled.
                        expected.RemoveAll(c => c.Id == scvframe.FieldSourceId);
                        
                        if (expected.Count == 0)
                        {
                            return FrameEvaluatorResult.Handled;
                        }
                    }
                }

                return FrameEvaluatorResult.NotHandled;
            });

            // The evaluator is registered before any request goes out and is removed in finally on
            // every exit path, including a rethrow.
            _commManager.AddReceiveFrameEvaluator(evaluator);
            try
            {
                // Requests go out in batches of up to 8 reachable components, each with a timeout
                // of 10000. For example, 19 reachable components give batches of 8, 8 and 3. The
                // batches take every reachable component of the device, not only those in
                // expected.
                List<Component> broadcastList = new List<Component>();
                foreach (Component component in _device.Components)
                {
                    if (component.Reachable)
                    {
                        broadcastList.Add(component);
                        if (broadcastList.Count == 8)
                        {
                            _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                            broadcastList.Clear();
                        }
                    }
                }

                // Sends the last, partial batch.
                if (broadcastList.Count > 0)
                {
                    _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                    broadcastList.Clear();
                }
            }
            catch (Exception ex)
            {
                // Only timeouts and ack-code errors are handled here. Any other exception
                // propagates after finally has removed the evaluator.
                if (!(ex is TimeoutException || ex is AckCodeException))
                {
                    throw;
                }
                // When expected is empty or nothing was collected, the error is logged, a
                // no-events message is shown, Results is set to null and the activity-log task
                // ends. Otherwise execution continues and the partial results collected so far are
                // returned.
                if (!expected.Any() || !results.Any())
                {
                    _debugDiskLogger.WriteLine(ex.Message);
                    Trace.WriteLine(ex.Message);
                    this.ShowMessageBox(Strings.Txt_Dlg_NoEvents_Message, Global.Get().FullName, MessageBoxIcon.Stop);
                    e.Results = null;
                    _activityLog.EndTask();
                    return;
                }
            }
            finally
            {
                _commManager.RemoveReceiveFrameEvaluator(evaluator);
            }

            // Results maps each answering component's id to its value set. Components that did not
            // answer have no entry.
            e.Results = results;
        }

        private void fwfComponentVersion_DoWork(object sender, FunctionWaitForm.FunctionWaitEventArgs e)
        {
            // Same flow as fwfComponentValues_DoWork, but the evaluator accepts Version frames
            // with no payload-length check, and it stores software version, features and alarm
            // groups.
            var findComponents          = e.Argument as SearchForComponentsEventArgs;
            var _findComponents         = findComponents.Components.Where(IsValidSRD).OrderBy(OrderByComponentName).ToList();
            // expected refers to the same list as _findComponents, so the removals in the
            // evaluator shrink both.
            var expected                = _findComponents;
            var results                 = new Dictionary<LogId, ComponentValueCollector.ComponentValueSet>();

            var evaluator = new FrameEvaluator((cm, frame) =>
            {
                if (frame is SetComponentValueV2)
                {
                    var scvframe = frame as SetComponentValueV2;
                    // Version
                    if (scvframe.FieldComponentValueType == SetComponentValueV2.ComponentValueType.Version)
                    {
                        var compId = scvframe.FieldSourceId;

                        ComponentValueCollector.ComponentValueSet cv;
                        if (results.ContainsKey(compId))
                        {
                            cv = results[compId];
                        }
                        else
                        {
                            if (!_device.Components.Contains(compId)) { return FrameEvaluatorResult.NotHandled; } // Skip if not in device list
                            Component c = _device.Components[compId];
                            cv = new ComponentValueCollector.ComponentValueSet(c);
                            results.Add(cv.Component.Id, cv);
                        }
                        cv.SoftwareVersion = scvframe.FieldVersion;
                        cv.Features = scvframe.FieldFeatures;
                        cv.AlarmGroups = scvframe.FieldAGroups;
                        cv.HasVersion = true;
                        expected.RemoveAll(c => c.Id == scvframe.FieldSourceId);
                        
                        if (expected.Count == 0)
                        {
                            return FrameEvaluatorResult.Handled;
                        }
                    }
                }

                return FrameEvaluatorResult.NotHandled;
            });

            _commManager.AddReceiveFrameEvaluator(evaluator);
            try
            {
                // Batches of up to 8 reachable components, as in fwfComponentValues_DoWork.
                List<Component> broadcastList = new List<Component>();
                foreach (Component component in _device.Components)
                {
                    if (component.Reachable)
                    {
                        broadcastList.Add(component);
                        if (broadcastList.Count == 8)
                        {
                            _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                            broadcastList.Clear();
                        }
                    }
                }

                if (broadcastList.Count > 0)
                {
                    _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                    broadcastList.Clear();
                }
            }
            catch (Exception ex)
            {
                if (!(ex is TimeoutException || ex is AckCodeException))
                {
                    throw;
                }
                // An empty expected list or empty results ends with null Results. Otherwise the
                // partial results are returned.
                if (!expected.Any() || !results.Any())
                {
                    _debugDiskLogger.WriteLine(ex.Message);
                    Trace.WriteLine(ex.Message);
                    this.ShowMessageBox(Strings.Txt_Dlg_NoEvents_Message, Global.Get().FullName, MessageBoxIcon.Stop);
                    e.Results = null;
                    _activityLog.EndTask();
                    return;
                }
            }
            finally
            {
                _commManager.RemoveReceiveFrameEvaluator(evaluator);
            }

            e.Results = results;
        }

		// From MainForm.StartingOperation.cs: test handlers wired to no control.
        private void pingPongToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens one modal form per selected component, one after another. The selection is
            // cleared afterwards even if a form throws.
            try
            {
                foreach (var c in _selectedComponents)
                {
                    var ppf = new PingPongForm(c, _stateManager, Program.DataManager);
                    ppf.ShowDialog(this);
                }
            }
            finally
            {
                _selectedComponents.Clear();
            }
        }

        private void testBtn_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the roots and all their descendants. Each level's nodes are added before the
        /// recursion goes into them, so roots A and B with children A1 and B1 (and no
        /// grandchildren) give A, B, A1, B1.
        /// </summary>
        private IEnumerable<TELVENIA.Device.TreeNode> flattenTree(IEnumerable<TELVENIA.Device.TreeNode> roots)
        {
            var ret = new List<TELVENIA.Device.TreeNode>();
            flattenTree(roots, ret);
            return ret;
        }

        private void flattenTree(IEnumerable<TELVENIA.Device.TreeNode> roots, List<TELVENIA.Device.TreeNode> ret)
        {
            // roots is enumerated twice, by AddRange and by foreach. The recursion passes a ToList
            // copy of each child collection.
            ret.AddRange(roots);

            foreach (var node in roots)
                flattenTree(node.Children.ToList(), ret);
        }

        private void interactiveStartingOperationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Starts a full starting operation with interactive set to true.
            StartStartingOperation(StartingOperation.TypeEnum.Full, true);
        }

        private void contextCallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (Component c in _selectedComponents)
                {
                    // Sends each selected component a communication-check call with zone 0x55 and
                    // alarm groups 0x5555, passed as cast.
                    var frame = TELVENIA.Device.Connection.Commands.SensorCall.CommunicationCheck(c.Id, (TELVENIA.Device.Types.Zone)(byte)0x55, (TELVENIA.Device.Types.AGroups)(ushort)0x5555, true, false, 0);
                    var cwf = new CommandWaitForm(
                            _commManager,
                            frame,
                            (cm, fr) => CommandWaitForm.SensorCallAckFrameEvaluator(fr, c.Id),
                            25000)
                        {
                            What = String.Format(Strings.MainFormWaitForCallFormat, c.FullName)
                        };
                    cwf.Start(this);
                }
            }
            finally
            {
                // The selection is cleared even if building or starting a wait form throws.
                _selectedComponents.Clear();
            }
        }

        // StartStartingOperation(type, interactive) chose the form here; interactive == true came only
        // from interactiveStartingOperationToolStripMenuItem_Click above:
        //            Form sof;
        //            if (interactive)
        //            {
        //                sof = new InteractiveStartingOperationForm(Program.DataManager);
        //            }
        //            else
        //            {
        //                sof = new StartingOperationForm(_commManager, Program.DataManager, type, _stateManager);
        //            }

		// From MainForm.FileMenuAndUpdate.cs: a second _stateManager field, built by a constructor this version lacks.
        StateManagerCentral _stateManager = new StateManagerCentral();
	}
}
