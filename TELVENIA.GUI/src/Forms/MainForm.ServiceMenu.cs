/*
 * Holds the main window's service-menu handlers. Most build a command for the connected central
 * and pass it, with a frame-checking callback and a timeout, to a wait form; the wait ends when
 * the callback returns OK or time runs out. Callbacks store what they see in local variables,
 * which the handler reads after the wait to show results. Handlers that act on selected components
 * loop over _selectedComponents and clear it in a finally block, so one action uses up the
 * selection even if a wait throws. Other handlers export the topology image or the grid as CSV,
 * open child windows over this form, show or hide menu items, and prepare an SD card format by
 * resetting and disconnecting the central.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using QuaraTro.Controls;

using TELVENIA.GUI;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using QuaraTro.Product;
using QuaraTro.Connection;
using TELVENIA.Data;
using System.Collections.Generic;
using System.Threading;
using QuaraTro.Activation;
using System.Xml.Linq;
using QuaraTro.Utilities.Shared;
using WcsShare;
using QuaraTro.Login;

namespace TELVENIA.GUI.Forms
{
	public partial class MainForm : System.Windows.Forms.Form, IInvokeHandler
	{
		/// <summary>
		/// Broadcasts a firmware version query and waits for one version reply from each ordinary
		/// component, except the one with Id 0x8001. It then lists the versions in component order
		/// and names any component that did not answer.
		/// </summary>
		private void getFirmwareVersionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// expected is the pending list. The evaluator removes each component when its reply
			// arrives, so after the wait the entries left are the components that did not answer.
			var expected = Device.Components.Ordinary.Where(c => c.Id != 0x8001).ToList();

			// Clearing the stored versions first means the values shown later come from this
			// query, not an earlier one.
			foreach (TELVENIA.Device.Component device in expected)
				device.ClearValues(TELVENIA.Device.Component.ClearValueFlags.ClearSoftwareVersion);

			var results = new Dictionary<TELVENIA.Device.Types.LogId, ComponentValueCollector.ComponentValueSet>();
			var collector = new ComponentValueCollector(_device);

			var evaluator = new TELVENIA.Device.Connection.FrameEvaluatorDelegate((cm, frame) =>
				{
					var valueFrame = frame as SetComponentValueV2;
					if (valueFrame == null
						|| valueFrame.FieldComponentValueType != SetComponentValueV2.ComponentValueType.VersionAndFeatures)
						return TELVENIA.Device.Connection.FrameEvaluatorResult.Ignore;

					// Remove returns false for a source that is not pending, such as the excluded
					// component or one that already answered, so that frame is ignored.
					if (!expected.Remove(Device.Components[valueFrame.FieldSourceId]))
						return TELVENIA.Device.Connection.FrameEvaluatorResult.Ignore;

					if (results.ContainsKey(valueFrame.FieldSourceId))
						return TELVENIA.Device.Connection.FrameEvaluatorResult.Ignore; /* already received */

					// ProcessFrame builds the value set, and its Component.Id is the key in
					// results.
					var result = collector.ProcessFrame(valueFrame);
					results[result.Component.Id] = result;

					// Only the frame that empties the pending list ends the wait and goes into the
					// result. Every earlier version frame is stored in results but reported as
					// Ignore.
					return (expected.Count > 0 ? TELVENIA.Device.Connection.FrameEvaluatorResult.Ignore : TELVENIA.Device.Connection.FrameEvaluatorResult.OK); //wenn alle Versionsnummern erhalten wurden kann abgebrochen werden
				});

			// Waits up to 180000 ms and resends the query every 12000 ms. No error box is shown on
			// failure, because the components still missing are listed in the output instead.
			var waitForm = new CommandWaitForm(_commManager,
				TELVENIA.Device.Connection.Commands.SensorCall.QueryParticipantValues(TELVENIA.Device.Types.LogId.Broadcast, TELVENIA.Device.Connection.Commands.SensorCall.ParticipantValueQueryWhich.FirmwareVersion, true, true),
				evaluator, 180000)
			{
				ShowErrorOnFailure = false,
				ResendAfterDelay = true,
				ResendAfterDelayMilliseconds = 12000,
				What = Strings.MainFormWaitForFirmwareVersions,
			};

			waitForm.Start(this);

			var output = new List<string>();
			// For example, with 10 components expected and 8 replies received, the first output
			// line reports the count 2 and the full names of both missing components.
			if (expected.Count > 0)
			{
				output.Add(string.Format(TELVENIA.GUI.Strings.MainFormWaitForValuesMissing
					+ Environment.NewLine, waitForm.What, expected.Count, string.Join(", ", expected.Select(d => d.FullName))));
			}

			var ids = new List<TELVENIA.Device.Types.LogId>(results.Keys);
			// Sorts by the position in the component list, so the listing follows component order
			// rather than arrival order.
			ids.Sort((a, b) => Device.Components.IndexOf(Device.Components[a]) - Device.Components.IndexOf(Device.Components[b]));

			foreach (var id in ids)
			{
				var result = results[id];

				output.Add(string.Format(Strings.ComponentStatusTitleFormat, result.Component.FullName));
				output.Add(string.Format(Strings.StatusSoftwareVersion, result.SoftwareVersion));
				output.Add("");
			}

			// The lines are joined with "\n". Each component's block ends with an empty line.
			QuaraTro.Controls.TextDisplayForm.ShowTextDisplay(this, Strings.ComponentStatusTitle, string.Join("\n", output), QuaraTro.Product.Global.Get().Icon);
		}

		/// <summary>
		/// Asks for a file name, then draws the topology of all components and the legend into one
		/// white 24-bit bitmap, with the legend 5 pixels below the topology, and saves it.
		/// </summary>
		private void exportTopologyAsImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var sfd = new SaveFileDialog()
			{
				Title = TELVENIA.GUI.Strings.MainFormTopologyExportCaption,
				Filter = TELVENIA.GUI.Strings.SaveImageFilter,
				DefaultExt = TELVENIA.GUI.Strings.SaveImageDefaultExt
			};

			var result = sfd.ShowDialog();

			if (result != DialogResult.OK) return;

			var tprinter = new TopologyPrinter();

			// Only the first returned image is used. If none is returned, nothing is saved and no
			// message appears.
			var images = tprinter.printTopology(_device.Components, -1, -1, true);

			if (images.Count > 0)
			{
				var legend = tprinter.printLegend(true);

				var topology = images[0];

				// For example, an 800x600 topology and a 120-pixel-high legend give an 800x725
				// bitmap. The width comes from the topology alone, so a wider legend is cut off.
				using (var img = new Bitmap(topology.Width, topology.Height + 5 + legend.Height, PixelFormat.Format24bppRgb))
				using (var g = Graphics.FromImage(img))
				{
					g.Clear(Color.White);
					g.DrawImage(topology, Point.Empty);
					g.DrawImage(legend, new Point(0, topology.Height + 5));

					try
					{
						// A save failure is reported with the chosen file name instead of being
						// thrown.
						img.Save(sfd.FileName);
					}
					catch
					{
						ShowMessageBox(String.Format(TELVENIA.GUI.Strings.MainFormErrorSavingFailedFormat, sfd.FileName), QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}
		/// <summary>
		/// For each selected component in turn, sends it a communication check and waits up to
		/// 25000 ms for its acknowledgement. A success box appears for each component that
		/// answered; this handler shows nothing of its own for a failure.
		/// </summary>
		private void testAlarmToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				foreach (var dev in _selectedComponents)
				{
					// The evaluator captures dev, and foreach gives each pass its own variable, so
					// each wait matches only the acknowledgement from its own component.
					var wf = new CommandWaitForm(_commManager, TELVENIA.Device.Connection.Commands.SensorCall.CommunicationCheck(dev.Id, TELVENIA.Device.Types.Zone.AllAll, TELVENIA.Device.Types.AGroups.All, false, true, 0), (cm, frame) => CommandWaitForm.SensorCallAckFrameEvaluator(frame, dev.Id), 25000)
					{
						What = String.Format(TELVENIA.GUI.Strings.MainFormWaitForCallFormat, dev.FullName)
					};

					wf.Start(this);
					if (wf.Success)
					{
						ShowMessageBox(String.Format(TELVENIA.GUI.Strings.TestAlarmSuccessfulFormat, dev.FullName), QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			}
			finally
			{
				_selectedComponents.Clear();
			}
		}

		private void einToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetSelectedParticipantsDecommissioned(true);
		}

		private void ausToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SetSelectedParticipantsDecommissioned(false);
		}

		private void SetSelectedParticipantsDecommissioned(bool decommissioned)
		{
		}


		/// <summary>
		/// centers the child form in this form, and assure that it does not move out
		/// of the scree
		/// </summary>
		private void CenterChildForm(Form child)
		{
			// Manual start position is needed so that Show keeps the computed location instead of
			// choosing its own.
			child.StartPosition = FormStartPosition.Manual;
			// For example, with this form at X=100 and 1000 wide, and a child 400 wide, x = 100 +
			// 300 = 400.
			int x = this.Location.X + (this.Width - child.Width) / 2;
			int y = this.Location.Y + (this.Height - child.Height) / 2;
			// Only the left and top edges of the working area of this form's screen are enforced.
			// A child larger than this form therefore keeps its top-left corner on that screen.
			Screen current = Screen.FromControl(this);
			if (x < current.WorkingArea.Left)
				x = current.WorkingArea.Left;
			if (y < current.WorkingArea.Top)
				y = current.WorkingArea.Top;

			child.Location = new Point(x, y);
		}

		private void listOfParticipantsWithStatusToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this._printer.Print(Printer.PrintPages.ComponentListWithStatus);
		}

		/// <summary>
		/// Broadcasts a battery reset and waits up to 120000 ms, resending every 12000 ms, until
		/// any component reports battery values.
		/// </summary>
		private void resetBatteriesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Set inside the evaluator and read after the wait returns.
			bool hasStatusRemoveStartup = false;
			var waitform = new CommandWaitForm(_commManager,
				TELVENIA.Device.Connection.Commands.SensorCall.ResetBattery(TELVENIA.Device.Types.LogId.Broadcast),
				(cm, frame) =>
				{
					if (frame is SetComponentValueV2)
					{
						var valueFrame = (SetComponentValueV2)frame;
						if (valueFrame.FieldComponentValueType == SetComponentValueV2.ComponentValueType.BatteryValues)
							return TELVENIA.Device.Connection.FrameEvaluatorResult.OK;
					}
					else if (!hasStatusRemoveStartup && frame is SetComponentStatus)
					{
						// The flag is tested before this cast, so once a Startup removal has been
						// seen, later status frames are no longer checked.
						var statusFrame = (SetComponentStatus)frame;
						if (statusFrame.FieldStatusRemove.Has(ComponentStatus.ComponentStatusFlags.Startup))
							hasStatusRemoveStartup = true;
					}

					return FrameEvaluatorResult.Ignore;
				}, 120000)
			{
				ShowErrorOnFailure = false,
				ResendAfterDelay = true,
				ResendAfterDelayMilliseconds = 12000,
				What = String.Format(TELVENIA.GUI.Strings.MainFormWaitForResetBatteryFormat, TELVENIA.GUI.Strings.AllFinalParticipants_dative)
			};

			waitform.Start(this);

			// A status frame removing Startup is enough to suppress the timeout error, though it
			// does not end the wait. Only a battery value frame counts as success.
			if (!waitform.Success && !hasStatusRemoveStartup)
				ShowMessageBox(String.Format(TELVENIA.GUI.Strings.CommandWaitFormTimeoutFormat, waitform.What), TELVENIA.GUI.Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Runs inside a function wait form limited to 16500 ms. It sends a broadcast communication
		/// check for centrally controlled groups, waits 15000 ms, sends the same frame again and
		/// waits 1000 ms, which takes 16 s of the form's time.
		/// </summary>
		private void sounderBCAcousticToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new FunctionWaitForm(16500, "Sounder BC Acoustic", delegate
			{
				var frame = TELVENIA.Device.Connection.Commands.SensorCall.CommunicationCheck(TELVENIA.Device.Types.LogId.Broadcast,
					TELVENIA.Device.Types.Zone.AllAll,
					TELVENIA.Device.Types.AGroups.CentralControlledOnly, true, false, 0);
				_commManager.Send(frame);
				Thread.Sleep(15000);
				_commManager.Send(frame);
				Thread.Sleep(1000);

			})
			{
				Icon = QuaraTro.Product.Global.Get().Icon
			}.Start(this);
		}


		/// <summary>
		/// For each selected component, sends a restart and waits up to 90000 ms for a status frame
		/// from that component that adds Startup. Components that already have Startup status are
		/// skipped.
		/// </summary>
		private void restartToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				foreach (var dev in _selectedComponents)
				{
					if (dev.ComponentStatus.Has(ComponentStatus.ComponentStatusFlags.Startup))
						continue;
					// The admin check sits inside the loop. A user who is not an admin therefore
					// sends nothing, but the selection is still cleared.
					if (!Program.IsAdmin)
						continue;

					var wf = new CommandWaitForm(_commManager, TELVENIA.Device.Connection.Commands.SensorCall.Restart(dev.Id),
						(cm, frame) =>
						{
							var statusFrame = frame as TELVENIA.Device.Connection.Commands.SetComponentStatus;
							if (statusFrame != null
								&& statusFrame.FieldLogId == dev.Id
								&& statusFrame.FieldStatusAdd.Has(ComponentStatus.ComponentStatusFlags.Startup))
								return TELVENIA.Device.Connection.FrameEvaluatorResult.OK;
							return FrameEvaluatorResult.Ignore;
						}, 90000)
					{
						What = String.Format(TELVENIA.GUI.Strings.MainFormWaitForComponentRestartFormat, dev.FullName)
					};


					wf.Start(this);
				}
			}
			finally
			{
				_selectedComponents.Clear();
			}
		}

		/// <summary>
		/// Keeps at most one operation journal window. A second click brings the open one to the
		/// front, and the FormClosed handler resets the field so that the next click creates a new
		/// window.
		/// </summary>
		private void operationJournalToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.mOperationJournalForm != null)
			{
				this.mOperationJournalForm.Activate();
				return;
			}
			this.mOperationJournalForm = new OperationJournalForm();
			this.CenterChildForm(this.mOperationJournalForm);
			this.mOperationJournalForm.FormClosed += mOperationJournalForm_FormClosed;
			this.mOperationJournalForm.Show(this);
		}

		void mOperationJournalForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.mOperationJournalForm = null;	
		}

		private void inputModuleScanToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Do not try to resend for certain status codes which indicate that the
				// I/O module scan failed (e.g. due to config request being disabled).
				var haltOnReceiveError_rh = new RetryHandlerLimited(2, 2000);
				var resendRequestOnReceiveError_rh = new RetryHandlerNever();

				// Only selected components that implement IModule are scanned; others are skipped,
				// and the selection is still cleared.
				var iomModules = _selectedComponents.OfType<TELVENIA.Device.Components.IModule>();
				foreach (var iomModule in iomModules)
				{
					// Both locals are written by the delegate and read after ShowDialog returns,
					// so the message box shows the delegate's outcome.
					var scanResultMessage = string.Empty;
					var scanSuccess = false;

					// The delegate sends the request with a 7000 ms acknowledgement timeout. It
					// then waits 15000 ms for the scan response, all inside the form's 45000 ms.
					var waitform = new FunctionWaitForm(45000, inputModuleScanToolStripMenuItem.Text, () =>
					{
						var scanRequest = SensorCall.IOMScanRequest(iomModule.Id);
						IOMCallAck scanAck = null;
						try
						{
							scanAck = _commManager.SendAndReceive<IOMCallAck>(scanRequest, 7000, haltOnReceiveError_rh);
						}
						catch (Exception ex)
						{
							// A timeout or an ack code failure becomes the timeout message. Any
							// other exception is rethrown out of the delegate.
							if (ex is TimeoutException || ex is AckCodeException)
							{
								scanResultMessage = Strings.ErrorTimeout;
								return;
							}
							else
								throw;
						}

						if (scanAck == null)
						{
							scanResultMessage = Strings.Error;
							return;
						}

						IOMScanResponse scanResponse = null;
						try
						{
							// The retry handler for this wait depends on the acknowledgement's
							// status. True uses the limited handler; false uses the handler that
							// never resends.
							scanResponse = _commManager.Receive<IOMScanResponse>(15000, ((scanAck.FieldStatus) ? haltOnReceiveError_rh : resendRequestOnReceiveError_rh));
						}
						catch (Exception ex)
						{
							if (ex is TimeoutException || ex is AckCodeException)
							{
								scanResultMessage = Strings.ErrorTimeout;
								return;
							}
							else
								throw;
						}

						if (scanResponse == null)
						{
							scanResultMessage = Strings.Error;
							return;
						}
						var scanResultMessageList = new List<string>();
						scanResultMessageList.Add(Strings.IOMScanResultIntro);						
						foreach (var moduleInfo in scanResponse.FieldModuleInfo)
						{
							var logicalAddressSwitch1 = TELVENIA.Device.Types.IOMData.ConfigDataEvent.None;
							var logicalAddressSwitch2 = TELVENIA.Device.Types.IOMData.ConfigDataEvent.None;
							// Address 1 maps the switches to the zone 1/2 alarms, address 2
							// to the zone 3/4 alarms. Any other address reports none for both.
							switch (moduleInfo.FieldModuleAddress)
							{
								case 1:
									logicalAddressSwitch1 = TELVENIA.Device.Types.IOMData.ConfigDataEvent.Zone1Alarm;
									logicalAddressSwitch2 = TELVENIA.Device.Types.IOMData.ConfigDataEvent.Zone2Alarm;
									break;
								case 2:
									logicalAddressSwitch1 = TELVENIA.Device.Types.IOMData.ConfigDataEvent.Zone3Alarm;
									logicalAddressSwitch2 = TELVENIA.Device.Types.IOMData.ConfigDataEvent.Zone4Alarm;
									break;
							}
							// For example, an enabled module at address 2 gives a line with the
							// Zone3Alarm and Zone4Alarm event names.
							scanResultMessageList.Add(String.Format(Strings.IOMScanResultFormat, moduleInfo.FieldModuleAddress, 
							moduleInfo.FieldModuleDisabled ? Strings.Disabled : Strings.Enabled,
							TELVENIA.Device.Types.IOMData.GetConfigDataEventName(logicalAddressSwitch1),
							TELVENIA.Device.Types.IOMData.GetConfigDataEventName(logicalAddressSwitch2)));
						}

						scanResultMessage = String.Join("\n", scanResultMessageList.ToArray());
						// Only this path sets success, so the box shows the Information icon only
						// after a full response was formatted.
						scanSuccess = true;

					});

					waitform.ShowDialog(this);
					// If the delegate never set a message, the box shows empty text with an error
					// icon.
					ShowMessageBox(scanResultMessage, inputModuleScanToolStripMenuItem.Text, MessageBoxButtons.OK, (scanSuccess ? MessageBoxIcon.Information : MessageBoxIcon.Error));
				}
			}
			finally
			{
				_selectedComponents.Clear();
			}
		}

		/// <summary>
		/// Writes one line per grid row, in row index order: the number cell, a semicolon, then the
		/// name cell.
		/// </summary>
		private void exportAscsvToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var sfd = new SaveFileDialog()
			{
				Filter = TELVENIA.GUI.Strings.SaveCSVFilter
			};
			sfd.ShowDialog(this);
			// An empty FileName, as left by a cancelled dialog, skips the export.
			if (sfd.FileName != "")
			{
				try
				{
					var rows = componentDataGridView.Rows.OfType<DataGridViewRow>().OrderBy(r => r.Index).ToList();
					// StreamWriter overwrites an existing file and writes UTF-8 by default.
					using (var writer = new StreamWriter(sfd.FileName))
					{
						foreach (var row in rows)
						{
							writer.WriteLine("{0};{1}", row.Cells[NumCol.Index].Value, row.Cells[NameCol.Index].Value);
						}
					}
				}
				catch (Exception)
				{
					MessageBox.Show(String.Format(TELVENIA.GUI.Strings.ErrorExportCSVFailedFormat, sfd.FileName), _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void contextReplaceToolStripMenuItem_Click(object sender, EventArgs e)
		{

			// If the Ready bit is missing from Device.State, the user is asked to switch.
			// Declining stops the handler before any replacement dialog opens.
			if ((Device.State & TELVENIA.Device.Connection.Commands.OperationalStatusValue.Ready) == 0)
			{
				var mb = ShowMessageBox(Strings.ComponentReplacement_SwitchModeReady, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (mb != DialogResult.Yes)
					return;

				SwitchToReadyModeAndWaitFiveMinutes();
			}
			try
			{
				foreach (var device in _selectedComponents)
				{
					// Each dialog is modal, so selected components are replaced one after another.
					var form = new ComponentReplacementForm(device);
					form.ShowDialog(this);
					// As after registering: the central's CRC is recomputed, as the unit's serial changed.
					_device.UpdateCRC();
				}
			}
			finally
			{
				_selectedComponents.Clear();
			}
		}

		private void configurationToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
		{
			// For the light edition the handler returns at once and the items keep their current
			// visibility. Otherwise each of the three items is shown only when the availability
			// check allows it.
			if (Program.ActivationInfo.Edition == Program.ActivationInfo.Product.LightEdition)
				return;

			alarmGroupsToolStripMenuItem.Visible = _availability.IsControlAvailable(alarmGroupsToolStripMenuItem);
			generalResetToolStripMenuItem.Visible = _availability.IsControlAvailable(generalResetToolStripMenuItem);
			sRDConfigurationToolStripMenuItem.Visible = _availability.IsControlAvailable(sRDConfigurationToolStripMenuItem);
		}

		private void helpToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
		{
			if (Program.ActivationInfo.Edition == Program.ActivationInfo.Product.LightEdition)
				return;

			// Same rule as the configuration menu, applied to the single online update item.
			onlineUpdateToolStripMenuItem.Visible = _availability.IsControlAvailable(onlineUpdateToolStripMenuItem);
		}




		/// <summary>
		/// Each click opens a new signal history window. Unlike the operation journal, no single
		/// instance is kept.
		/// </summary>
		private void signalHistoryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var form = new WCSSignalHistoryForm();
			CenterChildForm(form);
			form.Show(this);
		}

		private void contextSendParticipantDataToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		private void uSBDriverSetupToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Starts the driver setup program in the application folder through the shell, which
			// the runas verb needs.
			var pi = new ProcessStartInfo("ftdi_windows_7_8_10.exe");
			pi.WorkingDirectory = Application.StartupPath;
			pi.UseShellExecute = true;
			// Asks for elevation.
			pi.Verb = "runas";

			try
			{
				Process.Start(pi);
			}
			catch
			{
				// The user may refuse the elevation.
			}
		}

		/// <summary>
		/// Only for extended admins and a central at version 1.6.7 or newer. In running mode the
		/// user must first agree to switch to ready mode. After a final confirmation, the handler
		/// sends a reset, blocks state changes and disconnects.
		/// </summary>
		private void formatSDCardToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!Program.IsAdminExt)
				return;

			// Version compares each part in order, so 1.6.10 passes and 1.6.6 is refused with a
			// message showing three version parts.
			if (_commManager.DiscoveryInformation.CentralSoftwareVersion < new Version(1, 6, 7))
			{
				MessageBox.Show(this, string.Format(Strings.SDCardFormatting_VersionMismatchFormat, _commManager.DiscoveryInformation.CentralSoftwareVersion.ToString(3)), Strings.SDCardFormatting_ConfirmTitle);
				return;
			}

			// In running mode, the user must first agree to a switch to ready mode.
			if ((_stateManager.State & TELVENIA.Device.Connection.Commands.OperationalStatusValue.Running) != 0)
			{
				// Worked through: 84 * 240 / 1024 = 19.6875, rounded up to 20, then multiplied by
				// 60 gives 1200. This is shown formatted next to the fixed 300.
				var delay = (uint)Math.Ceiling(84.0f * 240.0f / 1024);
				delay *= 60;

				var mb = ShowMessageBox(String.Format(TELVENIA.GUI.Strings.AnalyzerStartSwitchModeFormat,
					QuaraTro.Utilities.Small.FormatTime(300),
					QuaraTro.Utilities.Small.FormatTime(delay), TELVENIA.GUI.Strings.AnalyzerStartSwitchModeForSDFormatting),
					QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (mb != DialogResult.Yes)
					return;

				SwitchToReadyModeAndWaitFiveMinutes();
			}
			var result = MessageBox.Show(this, Strings.SDCardFormatting_Confirm, Strings.SDCardFormatting_ConfirmTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result != DialogResult.Yes)
				return;

			// Send a reset but do not wait for response.
			var resetFrame = new TELVENIA.Device.Connection.Commands.ResetStartup() { DestinationId = 19 };
			try
			{
				// Send errors are swallowed, so the state change and disconnect happen even if the
				// reset was not delivered.
				_commManager.Send(resetFrame, new RetryHandlerLimited(2));
			}
			catch
			{
			}

			// Prevent any State changes from Central Station
			_stateManager.State = TELVENIA.Device.Connection.Commands.OperationalStatusValue.Blocking;

			// Disconnect - otherwise there will be an error with the State.
			_stateManager.Disconnect();

			// This box only informs the user. The handler returns once it is closed.
			MessageBox.Show(this, Strings.SDCardFormatting_PleaseWait, Strings.SDCardFormatting_ConfirmTitle);
		}

		/// <summary>
		/// When called from Dispose, frees the designer's component container first, then lets the
		/// base form dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
