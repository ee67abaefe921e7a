/*
 * Lets the user run maintenance actions on the device, print reports and show status popups, all
 * as menu and toolbar handlers of the main form. Value queries broadcast one command through a
 * CommandWaitForm. A frame evaluator then removes each component that answers from an expected
 * list until none is left or the timeout ends. Handlers for selected components work through the
 * shared _selectedComponents list and clear it in a finally block. The noise measurement writes
 * readings into a new SignalStore item, and the repeater measurement can switch monitoring off
 * while its windows are open and offer to turn it back on when they close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Threading;

using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using FrameEvaluatorResult = TELVENIA.Device.Connection.FrameEvaluatorResult;
using Component = TELVENIA.Device.Component;
using Commands = TELVENIA.Device.Connection.Commands;
using LineStatus = TELVENIA.Device.Types.LineStatus;
using QuaraTro.Activation;
using TELVENIA.GUI.States.Manager;
using QuaraTro.ProductUpdate;

namespace TELVENIA.GUI.Forms
{
	/// <summary>
	/// Main program form.
	/// </summary>
	public partial class MainForm : Form, IInvokeHandler
	{
		#region Context menu

		private void getSignalStrengthToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Only reachable components that are not shut down are expected to answer, so
			// unreachable ones cannot keep the wait open until it times out.
			List<Component> expected = new List<Component>(
				from c in Device.Components.Ordinary where c.Reachable && !c.Shutdown select c
			);
			foreach (Component c in expected)
			{
				// Old signal/noise values are cleared first, so any component that does not reply
				// this time shows no value instead of an earlier reading.
				c.ClearValues(Component.ClearValueFlags.SignalNoise);
			}

			// The broadcast query waits up to 300000 ms (5 minutes) and is resent every 12000 ms
			// while answers are still missing.
			CommandWaitForm wf = new CommandWaitForm(_commManager,
				Commands.SensorCall.QueryParticipantValues(
					LogId.Broadcast,
					Commands.SensorCall.ParticipantValueQueryWhich.SignalStrength
				),
				delegate(CommunicationManager cm, Frame frame)
				{
					if (frame is SetComponentValueV2)
					{
						SetComponentValueV2 scvframe = frame as SetComponentValueV2;
						// A component counts as answered once a SetComponentValueV2 frame arrives
						// whose source id matches its id; duplicate replies remove nothing more.
						expected.RemoveAll(c => (LogId)c.Id == scvframe.FieldSourceId);
						// OK ends the wait when the last expected component has answered; every
						// other frame returns Ignore, so the wait goes on.
						if (expected.Count == 0)
							return FrameEvaluatorResult.OK;
					}
					return FrameEvaluatorResult.Ignore;
				},
				300000
			)
			{
				What = Strings.MainFormWaitForSignalStrength,
				ResendAfterDelay = true,
				ResendAfterDelayMilliseconds = 12000,
				ShowErrorOnFailure = false
			};
			wf.Start(this);

			if (expected.Count > 0)
			{
				string.Format(
					Strings.MainFormWaitForValuesMissing + Environment.NewLine,
					wf.What,
					expected.Count,
					string.Join(", ", expected.Select(c => c.FullName))
				);
			}
		}

		private void maintenanceJournalToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The menu item works as a toggle: if logging is off it asks for a file, and if
			// logging is on it stops logging and unchecks the item.
			if (!_maintenanceDiskLogger.LogEnabled)
				ChooseMaintenanceLogFile();
			else
			{
				maintenanceJournalToolStripMenuItem.Checked = false;
				_maintenanceDiskLogger.LogEnabled = false;
			}
		}

		private bool ChooseMaintenanceLogFile()
		{
			try
			{
				// If CheckForNoEvents returns false, the method stops before any dialog opens, and
				// the finally block still syncs the check mark.
				if (!CheckForNoEvents())
					return false;

				SaveFileDialog sfd = new SaveFileDialog();
				sfd.Filter = Strings.SaveProtocolFilter;
				sfd.Title = Strings.SaveProtocolToFile;
				// Picking an existing file brings up no overwrite prompt.
				sfd.OverwritePrompt = false;

				sfd.ShowDialog(this);
				// If the dialog is cancelled, FileName stays empty, so nothing changes and false
				// is returned.
				if (sfd.FileName == "")
					return false;

				_maintenanceDiskLogger.LogFileName = sfd.FileName;
				_maintenanceDiskLogger.LogEnabled = true;
				// Returns the enabled state as the logger reports it after the assignment, and not
				// simply true.
				return _maintenanceDiskLogger.LogEnabled;
			}
			finally
			{
				// Runs on every exit path, so the menu check mark always shows the logger's real
				// state.
				maintenanceJournalToolStripMenuItem.Checked = _maintenanceDiskLogger.LogEnabled;
			}
		}
		private void DisableMaintenanceLog()
		{
			// Guarded because the logger may not exist yet; the menu item is unchecked in either
			// case.
			if (_maintenanceDiskLogger != null)
			{
				_maintenanceDiskLogger.LogEnabled = false;
				_maintenanceDiskLogger.LogFileName = null;
			}
			maintenanceJournalToolStripMenuItem.Checked = false;
		}

		private void optischToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Each selected component gets its own CommunicationCheck call and its own wait
				// window with a 25000 ms timeout.
				foreach (Component c in _selectedComponents)
				{
					CommandWaitForm wf = new CommandWaitForm(_commManager,
						Commands.SensorCall.CommunicationCheck(
							(LogId)c.Id, (TELVENIA.Device.Types.Zone)85, (AGroups)0x5555, false, false, false, true, 0
						),
						delegate(CommunicationManager cm, Frame frame)
						{
							// The wait ends on the sensor-call acknowledge from this component's
							// id, which SensorCallAckFrameEvaluator checks.
							return CommandWaitForm.SensorCallAckFrameEvaluator(frame, (LogId)c.Id);
						},
						25000
					)
					{
						What = string.Format(
							Strings.MainFormWaitForCallFormat,
							c.FullName
						)
					};
					wf.Start(this);
				}
			}
			finally { _selectedComponents.Clear(); }
		}

		private void accusticToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Same flow as the optical handler, except that the CommunicationCheck call takes
				// a different argument list.
				foreach (Component c in _selectedComponents)
				{
					CommandWaitForm wf = new CommandWaitForm(_commManager,
						Commands.SensorCall.CommunicationCheck(
							(LogId)c.Id, (TELVENIA.Device.Types.Zone)85, (AGroups)0x5555, true, false, 0
						),
						delegate(CommunicationManager cm, Frame frame)
						{
							return CommandWaitForm.SensorCallAckFrameEvaluator(frame, (LogId)c.Id);
						},
						25000
					)
					{
						What = string.Format(
							Strings.MainFormWaitForCallFormat,
							c.FullName
						)
					};
					wf.Start(this);
				}
			}
			finally { _selectedComponents.Clear(); }
		}

		private void overviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_printer.Print(Printer.PrintPages.ComponentList);
		}

		private void completeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_printer.Print(Printer.PrintPages.Complete);
		}

		private void printToolStripButton_Click(object sender, EventArgs e)
		{
            // The toolbar button prints the complete report only when the product features contain
            // "print.complete"; otherwise it prints just the component list.
            if (Program.GetFeatures().Contains("print.complete"))
                _printer.Print(Printer.PrintPages.Complete);
            else
				_printer.Print(Printer.PrintPages.ComponentList);
		}

		private void topologyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_printer.Print(Printer.PrintPages.Topology);
		}

		private void configurationToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			_printer.Print(Printer.PrintPages.Configuration);
		}

		private void projectDataToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			_printer.Print(Printer.PrintPages.ProjectData);
		}
		#endregion
		#region radio network

		private void getRepeaterSNToolStripMenuItem_Click(object sender, EventArgs e)
		{
			RetryHandlerNever retryHandler = new RetryHandlerNever();

			// The central component and every reachable repeater are measured as parents;
			// repeaters that cannot be reached are skipped.
			IEnumerable<TELVENIA.Device.Components.Repeater> reachableRepeaters = from p in _device.Components.Repeaters
																 where p.Reachable
																 select p;
			var parents = new List<IParent>();
			parents.Add(_device.CentralComponent);
			parents.AddRange(from r in reachableRepeaters select r as IParent);
			var channels = _device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>()
				.Channels.Take(Math.Min((int)_device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelMeasureCount>().CastedValue, 2)).ToList();
			byte scanDuration = (byte)_device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.SignalStrengthSampleCount>().CastedValue;
			const int maxMeasurementsPerChannel = 5;

			// The new store item starts as a copy of the current values, so parents that get no
			// reading keep their earlier noise values.
			SignalStoreItem previous = _device.SignalStore.Current;
			var signals = _device.SignalStore.AddItem(Strings.ManualNoiseMeasurement, _device);
			signals.CopyValuesFrom(previous);

			var progressForm = new ProgressForm(pr =>
				{
					// The progress range is parents × channels × 5; for example, the central
					// component plus two repeaters on two channels gives 3 × 2 × 5 = 30 steps.
					pr.ProgressInit(0, parents.Count * channels.Count * maxMeasurementsPerChannel);

					foreach (IParent p in parents)
					{
						MeasureNoise(p, channels, scanDuration,
							maxMeasurementsPerChannel, signals, pr);
					}

					pr.ProgressFinished(true);
				})
			{
				Icon = Global.Get().Icon
			};

			// ShowDialog blocks until the measurement delegate has finished or the dialog is
			// closed.
			progressForm.ShowDialog(this);
			
			// OK -> set device correctly, too
			_device.SignalStore.RefreshCurrent(signals);
		}

		/// <summary>
		/// Measures noise on each given channel for one parent, stores accepted readings in
		/// signals, then recomputes the worst-channel signal/noise pair of the parent's child
		/// components.
		/// </summary>
		private void MeasureNoise(IParent parent, List<Channel> channels, byte scanDuration,
			int maxMeasurementsPerChannel, SignalStoreItem signals, IProgressReceiver pr)
		{
			pr.ProgressMessageLogged(
				string.Format(
					Strings.NoiseMeasurementMessageFormat,
					parent.FullName)
				);
			var retryHandler = new RetryHandlerNever();
			
			foreach (var ch in channels)
			{
				var cmdNoise = new Commands.NoiseLevel((LogId)parent.Id,
					ch, scanDuration);

				// Progress is counted relative to the start of this channel, so each channel moves
				// the bar by exactly maxMeasurementsPerChannel steps in the end.
				int oldProgress = pr.CurrentProgress;
				// The counter is incremented inside the condition, so the body runs with i = 1 to
				// 5 when maxMeasurementsPerChannel is 5.
				for(int i=0; i++ < maxMeasurementsPerChannel;)
				{
					Commands.NoiseLevel ownNoise;
					try
					{
						// A timeout or an acknowledge error counts as one failed attempt; the loop
						// goes straight on to the next try without the 500 ms pause.
						ownNoise = _commManager.SendAndReceive<Commands.NoiseLevel>
							(cmdNoise, 20000, retryHandler);
					} 
					catch (TimeoutException) { pr.ProgressChanged(oldProgress + i + 1); continue; }
					catch (AckCodeException) { pr.ProgressChanged(oldProgress + i + 1); continue; }
					
					// A reply counts only if it reports a valid noise value and comes from this
					// parent; the first such reply is stored and ends the retries for this
					// channel.
					if (ownNoise.NoiseValueOK && ownNoise.FieldId == (LogId)parent.Id)
					{
						signals.SetNoise(parent, ch, ownNoise.FieldNoiseValue);
						break;
					}

					pr.ProgressChanged(oldProgress + i + 1);
					// Waits half a second between tries after a reply that was not accepted.
					Thread.Sleep(500);
				}
				// Moves progress to the end of this channel's range, whether the channel needed
				// one attempt or all of them.
				pr.ProgressChanged(oldProgress + maxMeasurementsPerChannel);
			}
			
			// now update the SNPairs of all child components, but only if we have
			// some noise values.
			foreach(Component c in from c in _device.Components
									where c.UpperParent == parent
									select c)
			{
				try
				{
					// The worst channel is looked up for each child whose UpperParent is this
					// parent; a null value leaves the child's current pair unchanged.
					var pair = signals.GetWorstChannel(c, parent);
					if(pair.Value != null)
					{
						c.CurrentSignalNoisePair = pair.Value;
					}
				}
				catch (Exception) {
					// If the lookup throws for any reason, the child is marked NoSignal.
					c.CurrentSignalNoisePair = SignalNoisePair.NoSignal;
				}
			}
		}

		private void radioNetworkToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
		{
			// In the light edition the visibility of the radio-traffic and starting-operation
			// items is not changed here; only their enabled states below are set.
			if (Program.ActivationInfo.Edition != Program.ActivationInfo.Product.LightEdition)
			{
				bool controlsAvailable = _availability.IsControlAvailable(stopRadioTrafficToolStripMenuItem);
				stopRadioTrafficToolStripMenuItem.Visible = controlsAvailable;
				resumeRadioTrafficToolStripMenuItem.Visible = controlsAvailable;
				toolStripSeparator30.Visible = controlsAvailable;
				repeaterStartingOperationToolStripMenuItem.Visible = _availability.IsControlAvailable(repeaterStartingOperationToolStripMenuItem);
				startExistingToolStripMenuItem.Visible = _availability.IsControlAvailable(startExistingToolStripMenuItem);
				startRepeatersBuildComponentsToolStripMenuItem.Visible = _availability.IsControlAvailable(startRepeatersBuildComponentsToolStripMenuItem);
			}
			// Stop monitoring is allowed when monitoring (running) is on or no starting operation is
			// in progress, and only while no registration or starting operation is active.
			stopMonitoringToolStripMenuItem.Enabled = ((_stateManager.State&OperationalStatusValue.Running) > 0
				|| (_stateManager.State&OperationalStatusValue.StartingOp) == 0)
				&& (_stateManager.State&(OperationalStatusValue.Registering|OperationalStatusValue.StartingOp)) == 0;
			// Start monitoring is allowed only when monitoring is off and nothing is active.
			startMonitoringToolStripMenuItem.Enabled = (_stateManager.State&OperationalStatusValue.Running) == 0
				&& (_stateManager.State&(OperationalStatusValue.Registering|OperationalStatusValue.StartingOp)) == 0;
			// Radio traffic may be stopped only while neither registration nor a starting
			// operation is running.
			stopRadioTrafficToolStripMenuItem.Enabled =
				(_stateManager.State&(OperationalStatusValue.Registering|OperationalStatusValue.StartingOp)) == 0;
		}

		#endregion
		#region participant add-on functions

		private void serviceToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
		{
			if (Program.ActivationInfo.Edition != Program.ActivationInfo.Product.LightEdition)
			{
				serviceMaintenanceModeEnabledToolStripMenuItem.Visible = _availability.IsControlAvailable(serviceMaintenanceModeEnabledToolStripMenuItem);
				maintenanceModeEnabledToolStripButton.Visible = _availability.IsControlAvailable(maintenanceModeEnabledToolStripButton);
				channelGroupScanToolStripMenuItem.Visible = _availability.IsControlAvailable(channelGroupScanToolStripMenuItem);
				signalHistoryToolStripMenuItem.Visible = _availability.IsControlAvailable(signalHistoryToolStripMenuItem);
				
			}
			serviceBroadcastCheckToolStripMenuItem.Visible = _availability.IsControlAvailable(serviceBroadcastCheckToolStripMenuItem);
			// The separator shows only when at least one of the items next to it is visible.
			toolStripSeparator20.Visible = serviceMaintenanceModeEnabledToolStripMenuItem.Visible || serviceBroadcastCheckToolStripMenuItem.Visible;

			// The check mark is synced each time the menu opens, so it matches the logger even if
			// logging was changed elsewhere.
			maintenanceJournalToolStripMenuItem.Checked = _maintenanceDiskLogger.LogEnabled;
		}

		private void enableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			setBuzzerConfiguration(_selectedComponents, true);
			_selectedComponents.Clear();
		}

		private void disableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			setBuzzerConfiguration(_selectedComponents, false);
			_selectedComponents.Clear();
		}

		private void setBuzzerConfiguration(List<Component> components, bool buzzerOn)
		{
			// not implemented on Device
		}
		#endregion
		#region show menus

		/// <summary>
		/// Requests all participant values and shows them as text, or shows an error box when no
		/// component replied at all.
		/// </summary>
		private void getValuesTLNToolStripMenuItem_Click(object sender, EventArgs e)
		{
			List<Component> expected = new List<Component>(
				from c in Device.Components.Ordinary where c.Reachable && !c.Shutdown select c
			);
			foreach (Component c in expected)
			{
				c.ClearValues(Component.ClearValueFlags.SignalNoise | Component.ClearValueFlags.Version | Component.ClearValueFlags.Measurement);
			}
			// One collector gathers every frame, so the values of a component can build up over
			// several frames.
			ComponentValueCollector cvc = new ComponentValueCollector(_device);

			CommandWaitForm wf = new CommandWaitForm(_commManager,
				Commands.SensorCall.QueryParticipantValues(
					LogId.Broadcast,
					Commands.SensorCall.ParticipantValueQueryWhich.All
				),
				delegate(CommunicationManager cm, Frame frame)
				{
					if (frame is SetComponentValueV2)
					{
						SetComponentValueV2 scvframe = frame as SetComponentValueV2;
						ComponentValueCollector.ComponentValueSet cvs = cvc.ProcessFrame(scvframe);
						// A component counts as answered only once its collected set includes
						// version data, not merely on its first frame.
						if (cvs != null && cvs.HasVersion)
						{
							expected.RemoveAll(c => (LogId)c.Id == scvframe.FieldSourceId);
							if (expected.Count == 0)
								return FrameEvaluatorResult.OK;
						}
					}
					return FrameEvaluatorResult.Ignore;
				},
				300000
			)
			{
				What = Strings.MainFormWaitForAllValues,
				ResendAfterDelay = true,
				ResendAfterDelayMilliseconds = 12000,
				ShowErrorOnFailure = false
			};
			wf.Start(this);

			if (expected.Count > 0)
			{
				string.Format(
					Strings.MainFormWaitForValuesMissing + Environment.NewLine,
					wf.What,
					expected.Count,
					string.Join(", ", expected.Select(c => c.FullName))
				);
			}

			// Count is taken from the collector, so the text window opens even when some expected
			// components stayed silent.
			if (cvc.Count > 0)
			{
				// Invoke runs the display on the form's UI thread.
				Invoke(new MethodInvoker(
						delegate()
						{
							TextDisplayForm.ShowTextDisplay(this,
								Strings.ComponentStatusTitle, cvc.GetValuesString(),
								Global.Get().Icon);
						})
				   );
			}
			else
			{
				Invoke(new MethodInvoker(
						delegate()
						{
							MessageBox.Show(this, Strings.StatusNoDataReceived,
								Strings.ComponentStatusTitle,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
						})
				   );
			}
		}

		private void zoneStatusToolStripButton_Click(object sender, EventArgs e)
		{
			// The shared popup is emptied first, because the zone and system status buttons both
			// fill it.
			toolstripInfoPopup.Items.Clear();
			var physZones = Program.DataManager.Device.PhysicalZones;
			var soundLine = Program.DataManager.Device.SounderLineStatus;

			for (int i = 0; i < physZones.Count; ++i)
			{
				toolstripInfoPopup.Items.Add(new ToolStripLabel(string.Format("{0}: {1}", physZones[i].FullName,
					LineStatus.GetLineStatusFlagNames(physZones[i].LineStatus))));
			}

			for (int i = 0; i < soundLine.Count; ++i)
			{
				string name = Strings.SounderLineUnknown;
				switch (soundLine[i].Line)
				{
					case LineStatus.LineEnum.SounderLine1:
						name = Strings.SounderLine1;
						break;
					case LineStatus.LineEnum.SounderLine2:
						name = Strings.SounderLine2;
						break;
				}
				toolstripInfoPopup.Items.Add(new ToolStripLabel(string.Format("{0}: {1}", name, LineStatus.GetLineStatusFlagNames(soundLine[i].Status))));
			}
			
			// The popup opens at the top-right corner of the button, converted from tool strip
			// coordinates to screen coordinates.
			toolstripInfoPopup.Show(mainToolStrip.PointToScreen(
				new System.Drawing.Point(zoneStatusToolStripButton.Bounds.Right,
					zoneStatusToolStripButton.Bounds.Top)));
		}

		private void sysStatToolStripButton_Click(object sender, EventArgs e)
		{
			toolstripInfoPopup.Items.Clear();
			toolstripInfoPopup.Items.Add(new ToolStripLabel(
				string.Format("{0}:", Strings.OperationalStatus)));
			toolstripInfoPopup.Items.Add(new ToolStripLabel(
				_stateManager.State.GetStatusText()));
			toolstripInfoPopup.Show(this.mainToolStrip.PointToScreen(
				new System.Drawing.Point(sysStatToolStripButton.Bounds.Right,
					sysStatToolStripButton.Bounds.Top)));
		}

		#endregion

		private void contextRepeaterSignalMeasurementToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The flag is reset on each use, so a later close only offers to switch back if this
			// run switched monitoring off.
			this.mAnalyzerSwitchedToReady = false;
			if ((_stateManager.State&OperationalStatusValue.Running) > 0)
			{
				// Math.Ceiling rounds the wait time up to 20 whole minutes, which the message
				// shows as seconds.
				UInt32 waitTimeMinutes = (UInt32)Math.Ceiling(19.6875);
				DialogResult result = ShowMessageBox(string.Format(Strings.AnalyzerStartSwitchModeFormat,
					Small.FormatTime(5 * 60),
					Small.FormatTime(waitTimeMinutes * 60),
					Strings.AnalyzerStartSwitchModeForRepeaterMeasurement),
					Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				// If the user declines, no measurement window opens and the selection is kept.
				if (result != DialogResult.Yes)
					return;
				this.mAnalyzerSwitchedToReady = true;
				SwitchToReadyModeAndWaitFiveMinutes();
			}
			try
			{
				// Only repeaters in the selection open a measurement window; other selected
				// components are ignored.
				IEnumerable<Component> components = _selectedComponents.Where(c => c is TELVENIA.Device.Components.Repeater);
				// Counted before the windows open, so rmf_FormClosed acts after the last one closes.
				this.mAnalyzerOpenedCount += components.Count();
				foreach (var c in components)
				{
					RepeaterMeasureForm rmf = new RepeaterMeasureForm((TELVENIA.Device.Components.Repeater)c, _device);
					rmf.FormClosed += rmf_FormClosed;
					// Each window is modal, so the windows open one after another.
					rmf.ShowDialog(this);
				}
			}
			finally { _selectedComponents.Clear(); }
		}

		private void rmf_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.mAnalyzerOpenedCount--;
			// The count is clamped at zero, so extra close events cannot push it below zero.
			if (mAnalyzerOpenedCount <= 0)
			{
				this.mAnalyzerOpenedCount = 0;
				UInt32 waitTimeMinutes = (UInt32)Math.Ceiling(19.6875);
				if (this.mAnalyzerSwitchedToReady)
				{
					DialogResult result = ShowMessageBox(string.Format(Strings.AnalyzerStartSwitchModeToRunningFormat,
					Small.FormatTime(waitTimeMinutes * 60)), Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.Yes)
					{
						// The flag is cleared only after a Yes; after a No it stays set.
						SwitchToRunningModeAndWaitFor100Percent();
						this.mAnalyzerSwitchedToReady = false;
					}
				}
			}
		}

		private void contextParticipantEnabledToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Both Checked and Indeterminate enable the components; only Unchecked disables
				// them.
				bool enable = contextParticipantEnabledToolStripMenuItem.CheckState != CheckState.Unchecked;

				foreach (Component c in _selectedComponents)
				{
					c.Enabled = enable;
				}
			}
			finally { _selectedComponents.Clear(); }
		}

		private void getSRDValuesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			List<Component> expected = new List<Component>(
				from c in Device.Components.Ordinary where c.Reachable && !c.Shutdown select c
			);
			Dictionary<LogId, ComponentValueCollector.ComponentValueSet> results
				= new Dictionary<LogId, ComponentValueCollector.ComponentValueSet>();

			CommandWaitForm wf = new CommandWaitForm(_commManager,
				Commands.SensorCall.QueryParticipantValues(
					LogId.Broadcast, Commands.SensorCall.ParticipantValueQueryWhich.SRDSensorData
				),
				delegate(CommunicationManager cm, Frame frame)
				{
					if (frame is SetComponentValueV2)
					{
						SetComponentValueV2 scvframe = frame as SetComponentValueV2;
						// Unlike the full value query, each frame gets a new collector, so each
						// result holds only that frame's data.
						ComponentValueCollector cvc = new ComponentValueCollector(Device);
						ComponentValueCollector.ComponentValueSet cvs = cvc.ProcessFrame(scvframe);
						if (cvs != null)
						{
							// A later frame from the same component replaces its earlier entry.
							results[(LogId)cvs.Component.Id] = cvs;
							expected.RemoveAll(c => (LogId)c.Id == scvframe.FieldSourceId);
							if (expected.Count == 0)
								return FrameEvaluatorResult.OK;
						}
					}
					return FrameEvaluatorResult.Ignore;
				},
				180000
			)
			{
				What = Strings.MainFormWaitForSRDValues,
				ResendAfterDelay = true,
				ResendAfterDelayMilliseconds = 12000,
				ShowErrorOnFailure = false
			};
			wf.Start(this);

			List<string> list = new List<string>();

			if (expected.Count > 0)
			{
				list.Add(string.Format(
					Strings.MainFormWaitForValuesMissing + Environment.NewLine,
					wf.What,
					expected.Count,
					string.Join(", ", expected.Select(c => c.FullName))
				));
			}
			List<LogId> ids = new List<LogId>(results.Keys);

			// Ids are sorted, so the report lists components in id order whatever order the
			// replies came in.
			ids.Sort();
			foreach (LogId k in ids)
			{
				var cvs = results[k];
				list.Add(string.Format(Strings.ComponentStatusTitleFormat, cvs.Component.FullName));
				QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components t = cvs.Component.TypeCode;
				// SRD_OT components get both the smoke/pollution lines and the temperature line.
				if (t == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_O || t == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_OT)
				{
					UInt32 v = cvs.SmokePercent;
					// Values below 10 are shown as 0 and values above 100 as 100; for example, 7 →
					// 0, 55 → 55 and 120 → 100.
					if (v < 10) v = 0;
					if (v > 100) v = 100;
					list.Add(string.Format(Strings.StatusSmoke, v));
					v = cvs.Pollution;
					if (v < 10) v = 0;
					if (v > 100) v = 100;
					list.Add(string.Format(Strings.StatusPollution, v));
				}
				if (t == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_T || t == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_OT)
				{
					list.Add(string.Format(Strings.StatusTemperature, cvs.Temperature));
				}
				// An empty line separates each component's block in the report.
				list.Add("");
			}

			TextDisplayForm.ShowTextDisplay(this, Strings.ComponentStatusTitle,
				string.Join("\n", list.ToArray()), Global.Get().Icon);
		}
	}
}
