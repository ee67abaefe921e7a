/*
 * A dialog that replaces the hardware behind an existing component. It resets the old unit,
 * registers the new one with the old component's type, logical ID and zone, and writes the new
 * serial number into the model. For non-repeaters it then syncs analyzer data on a background
 * thread. Finally it saves the project and sends it to the device. The Step property switches the
 * buttons and progress bar for each stage. Callbacks from the registering and sync code may arrive
 * off the UI thread, so each one re-posts itself with Invoke or BeginInvoke before touching
 * controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.SystemDefs;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using QuaraTro.Product;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Types;
using Component = TELVENIA.Device.Component;

namespace TELVENIA.GUI.Forms
{
	public partial class ComponentReplacementForm : Form, IProgressReceiver, IInvokeHandler
	{
		/// <summary>
		/// Stages of one replacement run; only Stopped lets the Start button begin a new run.
		/// </summary>
		private enum ReplacementStep
		{
			Stopped,
			ConfirmReset,
			RegisterNewComponent,
			SyncNewComponent,
			SaveProject
		}


		private ReplacementStep mStep;
		/// <summary>
		/// Setting Stopped clears all per-run state and decides whether Start is offered: central
		/// components and unreachable components cannot be replaced. Any other value shows a
		/// marquee bar and locks Start.
		/// </summary>
		private ReplacementStep Step
		{
			get { return mStep; }
			set
			{
				mStep = value;
				switch (mStep)
				{
					case ReplacementStep.Stopped:
						pbProgress.Enabled = false;
						pbProgress.Visible = false;
						bAbort.Enabled = true;
						mNewSerialNumber = 0;
						mHasReplacement = false;
						mExitOnRegisterStop = false;
						mRegisterEndTime = DateTime.MinValue;
						mAbortSync = false;
						if (mComponent is CentralComponent)
						{
							bStart.Enabled = false;
							lProgressMessage.Text = Strings.ComponentReplacement_CannotReplacePanel;
						}
						else if (!mComponent.Reachable)
						{
							bStart.Enabled = false;
							lProgressMessage.Text = Strings.ComponentReplacement_CannotReplaceUnreachable;
						}
						else
						{
							bStart.Enabled = true;
							lProgressMessage.Text = Strings.ComponentReplacement_Introduction;
						}
						break;

					case ReplacementStep.ConfirmReset:
					case ReplacementStep.RegisterNewComponent:
					case ReplacementStep.SyncNewComponent:
					case ReplacementStep.SaveProject:
						pbProgress.Enabled = true;
						bStart.Enabled = false;
						pbProgress.Visible = true;
						pbProgress.Style = ProgressBarStyle.Marquee;
						// Once an abort has been requested (mExitOnRegisterStop or mAbortSync
						// set), Abort stays disabled in the running steps, so a second click
						// cannot issue a second stop.
						bAbort.Enabled = !mExitOnRegisterStop && !mAbortSync;
						break;
				}
			}
		}

		private Component mComponent;
		private uint mOriginalSerialNumber;
		private uint mNewSerialNumber;
		private bool mHasReplacement;
		private ComponentRegistering mRegistering;
		/// <summary>
		/// Set when registration succeeds for a non-repeater; the sync thread waits until ten
		/// seconds after this time before it starts.
		/// </summary>
		private DateTime mRegisterEndTime = DateTime.MinValue;
		private bool mExitOnRegisterStop;
		/// <summary>
		/// Formatted duration of an "existing" starting operation; it is only computed for
		/// repeaters and is shown in their warning and completion messages.
		/// </summary>
		private string mEstimatedSOpDuration = string.Empty;
		private Thread mSyncThread;
		private bool mAbortSync;

		// Creates a design-time instance.
		public ComponentReplacementForm()
		{
			InitializeComponent();

			if (!DesignMode)
			{
				throw new InvalidOperationException("This constructor is only to be used in design mode.");
			}
		}

		// Starts a component replacement form for a component.
		public ComponentReplacementForm(Component a_component)
		{
			InitializeComponent();

			Icon = Global.Get().Icon;

			mComponent = a_component;
			lComponentName.Text = mComponent.FullName;
			lComponentInfo.Text = String.Join(", ",
				DisplayComponent.GetTypeName(mComponent),
				mComponent.Zone.ShortName,
				mComponent.Parent != null ? mComponent.Parent.FullName : Strings.NoParent);
			iComponentIcon.Image = new Icon(DisplayComponent.GetIcon(mComponent), iComponentIcon.Size).ToBitmap();

			// The duration is rounded up to whole minutes before formatting, e.g. 90 s gives
			// ceil(1.5) = 2, so 120 s is formatted.
			if (mComponent is Repeater)
			{
				StartingOperation lSOp = new StartingOperation(null, mComponent.Device, null, null);
				ThreadedBindingList<WorkItem> lWorkItems = lSOp.GetWorkItems(StartingOperation.TypeEnum.Existing);
				int lEstimatedDuration = lSOp.CalculateEstimatedDuration(lWorkItems, StartingOperation.TypeEnum.Existing);
				mEstimatedSOpDuration = Small.FormatTime((uint)Math.Ceiling(lEstimatedDuration / 60d) * 60);
			}

			Step = ReplacementStep.Stopped;
		}

		~ComponentReplacementForm()
		{
			StopProcesses();
		}

		/// <summary>
		/// Does nothing if a previous sync thread is still running; a finished one is joined before
		/// a new thread replaces it.
		/// </summary>
		private void StartAnalyzerAssignment()
		{
			Step = ReplacementStep.SyncNewComponent;
			mAbortSync = false;
			bAbort.Enabled = true;

			if (mSyncThread != null)
			{
				if (mSyncThread.IsAlive) return;
				mSyncThread.Join();
			}

			mAbortSync = false;

			lProgressMessage.Text = Strings.ComponentReplacement_SyncData;
			mSyncThread = new Thread(() =>
			{
				// Example: if registration ended 3.2 s ago, the thread sleeps 6800 ms. On a retry
				// long after registration, or with mRegisterEndTime still at MinValue, the
				// difference exceeds ten seconds and there is no wait.
				TimeSpan lTimeSinceRegister = DateTime.Now - mRegisterEndTime;
				if (lTimeSinceRegister.TotalMilliseconds < 10000)
				{
					Thread.Sleep(10000 - (int)lTimeSinceRegister.TotalMilliseconds);
				}
				// The form is passed as the progress receiver, so the sync reports through the
				// IProgressReceiver members below and reads AbortOperation to learn of an abort.
				AnalyzerAssignment.SyncComponent(mComponent, this);
			});
			mSyncThread.Name = "Component Replacement Sync";
			mSyncThread.IsBackground = true;
			mSyncThread.Start();
		}

		/// <summary>
		/// Each loop retries while the user answers Yes to the failure message; No gives up that
		/// part and goes on to the success messages.
		/// </summary>
		private void SaveProjectFile()
		{
			DialogResult lAnswer;

			// Save project data.
			bool lChanged = Program.DataManager.IsDirty;
			lAnswer = DialogResult.Yes;
			while (lAnswer == DialogResult.Yes)
			{
				if (Program.DataManager.Save(this))
				{
					lAnswer = DialogResult.Cancel;
				}
				else
				{
					lAnswer = MessageBox.Show(this, Device.Strings.RegisterFailedToSaveProjectDataDisk, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
				}
			}

			// send Project File to device
			lAnswer = DialogResult.Yes;
			while (lAnswer == DialogResult.Yes)
			{
				// Sending to the control panel is skipped when the project data had not changed before the save.
				if (!lChanged || Program.DataManager.SendFileToDevice(this, Text))
				{
					lAnswer = DialogResult.Cancel;
				}
				else
				{
					lAnswer = MessageBox.Show(this, Device.Strings.RegisterFailedToSaveProjectDataDevice, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
				}
			}

			MessageBox.Show(this,

				String.Format(TELVENIA.GUI.Strings.ComponentReplacement_SuccessFormat,
					mComponent.FullName,
					DisplayComponent.GetTypeName(mComponent),
					mOriginalSerialNumber,
					mNewSerialNumber),
				Text,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information
			);

			if (mComponent is Repeater)
			{
				MessageBox.Show(this,
					String.Format(TELVENIA.GUI.Strings.ComponentReplacement_SOpRequiredFormat,
						Device.Strings.StartingOperationTypeExisting,
						mEstimatedSOpDuration),
					Text,
					MessageBoxButtons.OK,
					MessageBoxIcon.Information
				);
			}

			// Step must be Stopped before Close, otherwise FormClosing would treat the close as an
			// abort request and cancel it.
			Step = ReplacementStep.Stopped;
			Close();
		}

		#region ProcessesStop
		/// <summary>
		/// Disposes the registering session and blocks until any sync thread has ended; also called
		/// from the finalizer and after the form closes.
		/// </summary>
		private void StopProcesses()
		{
			if (mRegistering != null)
			{
				mRegistering.Dispose();
				mRegistering = null;
			}

			if (mSyncThread != null)
			{
				mSyncThread.Join();
			}
		}
		#endregion

		#region ComponentRegistering events
		/// <summary>
		/// Runs on the UI thread via BeginInvoke. A Successful state does nothing unless the user
		/// asked to exit or a matching replacement was recorded by ComponentRegistered.
		/// </summary>
		private void mRegistering_StateChanged(ComponentRegisterState a_state)
		{
			if (this.InvokeRequired)
			{
				MethodInvoker lMethodInvoker = delegate { mRegistering_StateChanged(a_state); };
				BeginInvoke(lMethodInvoker);
				return;
			}

			// Display status.
			lProgressMessage.Text = a_state.ToFormattedString();

			// On success, exit if the user wishes it, otherwise continue the replacement.
			if (a_state == ComponentRegisterState.Successful)
			{
				if (mExitOnRegisterStop)
				{
					mRegistering.Dispose();
					Step = ReplacementStep.Stopped;
					Close();
				}
				else if (mHasReplacement)
				{
					mRegistering.Dispose();
					// Repeaters skip the analyzer sync and save at once; other components ask the
					// user to position the unit and then start the delayed sync.
					if (mComponent is Repeater)
					{
						SaveProjectFile();
					}
					else
					{
						mRegisterEndTime = DateTime.Now;
						MessageBox.Show(this, TELVENIA.GUI.Strings.ComponentReplacement_PositionComponentBeforeAnalyzer, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
						StartAnalyzerAssignment();
					}
				}
			}
		}

		/// <summary>
		/// A registered unit is accepted only if it has the same logical ID and the same type code,
		/// or if both type codes are SRD types. Otherwise an error is shown and mHasReplacement
		/// stays false, so a later success does not continue the replacement.
		/// </summary>
		private void mRegistering_ComponentRegistered(Component a_component, bool a_overwritten)
		{
			if (this.InvokeRequired)
			{
				MethodInvoker lMethodInvoker = delegate { mRegistering_ComponentRegistered(a_component, a_overwritten); };
				BeginInvoke(lMethodInvoker);
				return;
			}

			if (a_component.Id != mComponent.Id
				|| a_component.TypeCode != mComponent.TypeCode && !(TypeCodes.IsSRD(a_component.TypeCode) && TypeCodes.IsSRD(mComponent.TypeCode)))
			{
				mRegistering_ErrorMessage(String.Format(
					TELVENIA.GUI.Strings.ComponentReplacement_CannotReplaceFormat,
					a_component.PhysicalId,
					DisplayComponent.GetTypeName(a_component),
					mComponent.DisplayId,
					mComponent.PhysicalId,
					DisplayComponent.GetTypeName(mComponent)
				));
			}
			else
			{
				// The new serial number is written into the model component; the original was
				// captured in Load, so both appear in the label and the final message.
				mNewSerialNumber = a_component.PhysicalId;
				mComponent.PhysicalId = mNewSerialNumber;
				lSerialNumber.Text = string.Format(TELVENIA.GUI.Strings.ComponentReplacement_SerialNumberReplacedFormat, mOriginalSerialNumber, mNewSerialNumber);
				mHasReplacement = true;
			}
		}

		/// <summary>
		/// An overwrite is allowed only when the unit already has this component's serial number.
		/// Off the UI thread, the method posts itself to show the error later and refuses the
		/// overwrite at once by returning false.
		/// </summary>
		private bool mRegistering_ConfirmOverwrite(Component a_component)
		{
			if (mComponent.PhysicalId == a_component.PhysicalId)
			{
				return true;
			}

			if (this.InvokeRequired)
			{
				MethodInvoker lMethodInvoker = delegate { mRegistering_ConfirmOverwrite(a_component); };
				BeginInvoke(lMethodInvoker);
				return false;
			}

			mRegistering_ErrorMessage(String.Format(
				TELVENIA.GUI.Strings.ComponentReplacement_CannotOverwriteFormat,
				a_component.FullName,
				DisplayComponent.GetTypeName(a_component),
				a_component.PhysicalId
			));
			return false;
		}

		/// <summary>
		/// Unlike the other handlers this uses the synchronous Invoke, so the calling thread waits
		/// until the message box is dismissed.
		/// </summary>
		private void mRegistering_ErrorMessage(string a_message)
		{
			if (this.InvokeRequired)
			{
				MethodInvoker lMethodInvoker = delegate { mRegistering_ErrorMessage(a_message); };
				Invoke(lMethodInvoker);
				return;
			}

			MessageBox.Show(this, a_message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		#endregion

		#region IProgressReceiver Members
		/// <summary>
		/// Switches the bar from marquee to a determinate range starting at min.
		/// </summary>
		public void ProgressInit(int min, int max)
		{
			if (this.InvokeRequired)
			{
				Action lAction = delegate { ProgressInit(min, max); };
				BeginInvoke(lAction);
				return;
			}

			pbProgress.Minimum = min;
			pbProgress.Maximum = max;
			pbProgress.Value = min;
			pbProgress.Style = ProgressBarStyle.Continuous;
		}

		/// <summary>
		/// On failure, Retry joins the finished sync thread and starts a new one, while Cancel
		/// returns to Stopped without closing the form. Success moves on to saving the project.
		/// </summary>
		public void ProgressFinished(bool success)
		{
			if (this.InvokeRequired)
			{
				Action lAction = delegate { ProgressFinished(success); };
				BeginInvoke(lAction);
				return;
			}

			if (!success)
			{
				DialogResult lAnswer = MessageBox.Show(this, TELVENIA.GUI.Strings.ComponentReplacement_SyncFailed, Text, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
				if (lAnswer == DialogResult.Retry)
				{
					mSyncThread.Join();
					StartAnalyzerAssignment();
				}
				else
				{
					Step = ReplacementStep.Stopped;
				}
			}
			else
			{
				SaveProjectFile();
			}
		}

		/// <summary>
		/// The error text is shown before the shared success or failure handling.
		/// </summary>
		public void ProgressFinished(bool success, Exception ex)
		{
			if (this.InvokeRequired)
			{
				Action lAction = delegate { ProgressFinished(success, ex); };
				BeginInvoke(lAction);
				return;
			}

			// Do not show "user canceled" errors.
			if (!(ex is TELVENIA.Device.Analyzer.UserCanceledException))
			{
				ShowError(String.Format(TELVENIA.GUI.Strings.ComponentReplacement_SyncExceptionFormat, ex.Message));
			}

			ProgressFinished(success);
		}

		public void ProgressChanged(int value)
		{
			if (this.InvokeRequired)
			{
				Action lAction = delegate { ProgressChanged(value); };
				BeginInvoke(lAction);
				return;
			}

			pbProgress.Value = value;
		}

		public void ProgressMessageLogged(string message)
		{
			if (this.InvokeRequired)
			{
				Action lAction = delegate { ProgressMessageLogged(message); };
				BeginInvoke(lAction);
				return;
			}

			lProgressMessage.Text = message;
		}

		public void ShowError(string message)
		{
			if (this.InvokeRequired)
			{
				Action lAction = delegate { ShowError(message); };
				BeginInvoke(lAction);
				return;
			}

			MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public int CurrentProgress
		{
			get { return pbProgress.Value; }
		}

		/// <summary>
		/// Lets the sync code poll for the abort requested by the Abort button.
		/// </summary>
		public bool AbortOperation
		{
			get { return mAbortSync; }
		}

		public bool CanAbort { get; set; }
		#endregion

		#region IInvokeHandler Members
		/// <summary>
		/// Forwards to the form's own Control.Invoke and BeginInvoke so other code can marshal onto
		/// this form's UI thread.
		/// </summary>
		object IInvokeHandler.Invoke(Delegate a)
		{
			return Invoke(a);
		}

		IAsyncResult IInvokeHandler.BeginInvoke(Delegate a)
		{
			return BeginInvoke(a);
		}
		#endregion

		#region GUI event handlers
		private void bStart_Click(object sender, EventArgs e)
		{
			DialogResult lAnswer;

			// Ignores clicks while a run is already in progress.
			if (Step != ReplacementStep.Stopped) return;

			if (mComponent is Repeater)
			{
				lAnswer = MessageBox.Show(this,
					String.Format(TELVENIA.GUI.Strings.ComponentReplacement_WarnSOpRequiredFormat,
						Device.Strings.StartingOperationTypeExisting,
						mEstimatedSOpDuration),
					Text,
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Information);
				if (lAnswer != DialogResult.OK)
				{
					Step = ReplacementStep.Stopped;
					return;
				}
			}

			bAbort.Enabled = true;
			mExitOnRegisterStop = false;
			mAbortSync = false;

			Step = ReplacementStep.ConfirmReset;
			lAnswer = MessageBox.Show(this, String.Format(TELVENIA.GUI.Strings.ComponentReplacement_ConfirmResettingOldComponent, mComponent.FullName), Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
			if (lAnswer != DialogResult.OK)
			{
				Step = ReplacementStep.Stopped;
				return;
			}

			Step = ReplacementStep.RegisterNewComponent;

			// Start registering
			mNewSerialNumber = 0;
			mHasReplacement = false;
			mExitOnRegisterStop = false;
			// Handlers are attached before StartRegistering, and the current state is displayed
			// once directly. The session is forced to the old component's type, logical ID and
			// zone, and stops after the first success.
			mRegistering = new ComponentRegistering(mComponent.Device.CommunicationManager, mComponent.Device, this);
			mRegistering.StateChanged += mRegistering_StateChanged;
			mRegistering.ComponentRegistered += mRegistering_ComponentRegistered;
			mRegistering.ConfirmOverwrite += mRegistering_ConfirmOverwrite;
			mRegistering.ErrorMessage += mRegistering_ErrorMessage;
			mRegistering_StateChanged(mRegistering.State);
			mRegistering.ForcedType = mComponent.TypeCode;
			mRegistering.NewLogicalID = (LogId)mComponent.Id;
			mRegistering.ForceLogicalID = true;
			mRegistering.NewZone = mComponent.Zone;
			mRegistering.StopAfterSuccess = true;
			mRegistering.StartRegistering();
		}

		/// <summary>
		/// During registration, an abort before success only requests a stop and returns, leaving
		/// the form open. During sync, it sets the flag polled through AbortOperation and returns
		/// while the thread is still alive. In other steps, or once those have finished, the form
		/// resets to Stopped and closes.
		/// </summary>
		private void bAbort_Click(object sender, EventArgs e)
		{
			switch (Step)
			{
				case ReplacementStep.RegisterNewComponent:
					bAbort.Enabled = false;
					mExitOnRegisterStop = true;
					if (mRegistering != null && mRegistering.State != ComponentRegisterState.Successful)
					{
						mRegistering.StopRegistering();
						return;
					}
					break;

				case ReplacementStep.SyncNewComponent:
					bAbort.Enabled = false;
					mAbortSync = true;
					if (mSyncThread != null)
					{
						if (mSyncThread.IsAlive) return;
						mSyncThread.Join();
					}
					break;

				default:
					break;
			}

			Step = ReplacementStep.Stopped;
			Close();
		}

		/// <summary>
		/// Closing during a run is cancelled and turned into an abort request instead.
		/// </summary>
		private void ComponentReplacementForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (Step != ReplacementStep.Stopped)
			{
				bAbort_Click(sender, e);
				e.Cancel = true;
			}
		}

		private void ComponentReplacementForm_Load(object sender, EventArgs e)
		{
			// Captured before registration can change PhysicalId, so the original serial number is
			// kept for the messages.
			mOriginalSerialNumber = mComponent.PhysicalId;
			mHasReplacement = false;
			lSerialNumber.Text = string.Format(TELVENIA.GUI.Strings.ComponentReplacement_SerialNumberFormat, mOriginalSerialNumber);
			Step = ReplacementStep.Stopped;
		}

		/// <summary>
		/// Releases the registering session and waits for any sync thread after the window is gone.
		/// </summary>
		private void ComponentReplacementForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			StopProcesses();
		}
		#endregion
	}
}
