#region Using Directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.Device.Components;
using TELVENIA.Data;
using TELVENIA.GUI.States.Manager;
using TELVENIA.GUI.Controls;

#endregion

namespace TELVENIA.GUI.Forms
{
	/// <summary>
	/// Dialog to setup and trigger IO Module relays
	/// </summary>
   public partial class CallIOModuleForm : Form
   {
	  private readonly Manager mDataManager;
	  private readonly StateManagerCentral mStateManager;
	  private readonly IOModule mCurrentModule;
	  private readonly bool mAllowComms;
	  private int mPendingCalls;

	  private int workingCursorCount;
	  private int busyCursorCount;

	  /// <summary>
	  /// Initializes a new instance of the CallIOModuleForm class.
	  /// </summary>
	  /// <param name="component">IOModule to call</param>
	  /// <param name="dataManager">Instance of current data manager</param>
	  /// <param name="stateManager">Instance of current state manager.</param>
	  public CallIOModuleForm(Component component, Manager dataManager, StateManagerCentral stateManager)
	  {
		 // One retry handler instance is shared by every scan, relay and reset call of this
		 // dialog.
		 mRetryHandlerLimited = new RetryHandlerLimited(2, 2000);

		 if (!(component is IOModule))
			throw new ArgumentException("invalid component", "component");

		 if (dataManager == null)
			throw new ArgumentNullException("dataManager");

		 mCurrentModule = component as IOModule;
		 mDataManager = dataManager;
		 mStateManager = stateManager;
		 this.Icon = QuaraTro.Product.Global.Get().Icon;

		 this.InitializeComponent();

		 moduleIconPictureBox.Image = new Icon(DisplayComponent.GetIcon(component), moduleIconPictureBox.Size).ToBitmap();
		 moduleNameLabel.Text = component.FullName;

		 module1rc.RelayOnOff += this.modulerc_RelayOnOff;
		 module2rc.RelayOnOff += this.modulerc_RelayOnOff;
		 module3rc.RelayOnOff += this.modulerc_RelayOnOff;

		 // dont allow comms if disconnected because operations need connection
		 // or if stop on failure
		 bool isConnected = mStateManager.IsConnected;
		 // Any set bit of either power failure mask blocks comms. This is decided once here, so
		 // scan, reset and relay switching stay disabled for the dialog's lifetime.
		 OperationalStatusValue stopOnFailure = OperationalStatusValue.UniFailureMaskPower12
				| OperationalStatusValue.UniFailureMaskPower24;
		 bool isStopOnFailure = ((mStateManager.State & stopOnFailure) > 0);

		 this.mAllowComms = (isConnected && !isStopOnFailure);
		 if (!mAllowComms)
		 {
			this.scanButton.Enabled = false;
			this.resetButton.Enabled = false;
			this.module1rc.AllowModifying = false;
			this.module2rc.AllowModifying = false;
			this.module3rc.AllowModifying = false;
		 }
	  }

	  /// <summary>
	  /// Limits retries to IOM calls because sample does not sent a response in most cases!!!
	  /// </summary>
	  private readonly RetryHandlerLimited mRetryHandlerLimited;

	  /// <summary>
	  /// Start IOM scan command
	  /// </summary>
	  /// <param name="m">IOModule</param>
	  /// <param name="dataManager">data manager</param>
	  /// <returns>Scan response</returns>
	  private IOMScanResponse GetInfo(IOModule m, Manager dataManager)
	  {
		 try
		 {
			CommunicationManager communication = dataManager.Device.CommunicationManager;
			SensorCall call = SensorCall.IOMScanRequest((LogId)m.Id);

			Frame f = communication.SendAndReceiveEval(call, IOMCallAckEvaluator, 0, 15000, mRetryHandlerLimited);
			if (f == null)
			   return null;

			return communication.Receive<IOMScanResponse>(15000);
		 }
		 catch (Exception)
		 {
		 }
		 return null;
	  }

	  /// <summary>
	  /// Evaluates whether an IOM radio scan was accepted. Will not accept another command
	  /// until sample has finished the first scan.
	  /// </summary>
	  /// <param name="manager"><see cref="CommunicationManager"/></param>
	  /// <param name="frame">Last received Frame</param>
	  /// <returns>whether Frame is an IOM Ack</returns>
	  private FrameEvaluatorResult IOMCallAckEvaluator(CommunicationManager manager, Frame frame)
	  {
		 if (frame == null)
			return FrameEvaluatorResult.Error;

		 IOMCallAck ack = frame as IOMCallAck;
		 if (ack == null)
			return FrameEvaluatorResult.Ignore;

		 // An ack whose FieldStatus is false is purged rather than accepted. A frame of any other
		 // type is left unconsumed as NotForMe.
		 if (!ack.FieldStatus)
			return FrameEvaluatorResult.Error;

		 return FrameEvaluatorResult.OK;
	  }

	  /// <summary>
	  /// Switches a relay of the IO module on or off.
	  /// </summary>
	  /// <param name="enable">Enable iom relay</param>
	  /// <param name="m">IOModule to enable relay for</param>
	  /// <param name="dataManager">Manager to get comms from</param>
	  /// <param name="relayAddress">Address</param>
	  /// <returns>True if request was acknowledged by sample</returns>
	  private bool EnableRelay(bool enable, IOModule m, Manager dataManager, int relayAddress)
	  {
		 CommunicationManager communication = dataManager.Device.CommunicationManager;
		 // The relay address is narrowed to a byte. The reset path passes 0xFF here to switch all
		 // relays off.
		 SensorCall call = enable ? SensorCall.IOMEnableRelay((LogId)m.Id, (byte)relayAddress) : SensorCall.IOMDisableRelay((LogId)m.Id, (byte)relayAddress);

		 try
		 {
			// Success means that no timeout or ack-code exception was raised and a frame was
			// returned.
			Frame f = communication.SendAndReceiveEval(call, IOMCallAckEvaluator, 0, 15000, mRetryHandlerLimited);
			if (f == null)
			   return false;
		 }
		 catch (Exception)
		 {
			// A timeout, an ack-code error or any other error of the call is a false result.
			return false;
		 }

		 // success
		 return true;
	  }

	  /// <summary>
	  /// Only the first three module infos are shown, one per relay control. Further infos are
	  /// skipped and unused controls are hidden.
	  /// </summary>
	  private void UpdateModuleDisplay()
	  {
		 int heightBefore = moduleFlowPanel.Height;

		 int moduleCount = 0;
		 foreach (IOMModuleInfo module in mCurrentModule.AllModuleInfos)
		 {
			moduleCount++;
			if (moduleCount > 3)
			   break;

			switch (moduleCount)
			{
			   case 1:
				  this.module1rc.Init(mCurrentModule, module);
				  break;
			   case 2:
				  this.module2rc.Init(mCurrentModule, module);
				  break;
			   case 3:
				  this.module3rc.Init(mCurrentModule, module);
				  break;
			   default:
				  break;
			}
		 }

		 module1rc.Visible = moduleCount >= 1;
		 module2rc.Visible = moduleCount >= 2;
		 module3rc.Visible = moduleCount >= 3;

		 // The form grows or shrinks by exactly the flow panel's change. For example, a panel
		 // going from 120 to 200 adds 80 to the form height.
		 this.Height += moduleFlowPanel.Height - heightBefore;
	  }

	  private void ButtonScanClick(object sender, EventArgs e)
	  {
		 this.SetWorkingCursor(true, true);

		 // don't allow closing while in this call
		 this.mPendingCalls++;

		 // disable relay controls while we scan
		 this.module1rc.Enabled = module2rc.Enabled = module3rc.Enabled = false;
		 this.resetButton.Enabled = this.scanButton.Enabled = false;
		 // The scan runs on a background thread, and all control updates are posted back with
		 // BeginInvoke. IsBackground keeps the thread from holding the process open.
		 Thread scanThread = new Thread(
		   () =>
		   {
			  string resultMessage;
			  bool success;
			  try
			  {
				 success = IOMScan(out resultMessage);
			  }
			  catch (Exception)
			  {
				 resultMessage = Strings.Error;
				 success = false;
			  }
			  this.BeginInvoke(
				(MethodInvoker)
				 delegate
				 {
					// The module display is rebuilt only after a successful scan.
					if (success)
					   this.UpdateModuleDisplay();

					// report success/fail in separate messagebox so that the WorkingState
					// is resolved before because its no problem to display multiple messageboxes 
					MessageBox.Show(this, resultMessage, Strings.IOMScanResultCaption,
					   MessageBoxButtons.OK, success ? MessageBoxIcon.Information : MessageBoxIcon.Error);

					// enable relay controls
					module1rc.Enabled = module2rc.Enabled = module3rc.Enabled = true;
					this.resetButton.Enabled = this.scanButton.Enabled = true;

					this.SetWorkingCursor(false, true);
					this.mPendingCalls--;
				 });
		   })
		 {
			Name = "iom scan thread",
			IsBackground = true
		 };
		 scanThread.Start();
	  }

	  private bool IOMScan(out string message)
	  {
		 CommunicationManager communication = mDataManager.Device.CommunicationManager;
		 SensorCall call = SensorCall.IOMScanRequest((LogId)mCurrentModule.Id);

		 // 1) Send - Receive IOMScanResponseAck
		 IOMCallAck ack = null;
		 try
		 {
			ack = communication.SendAndReceive<IOMCallAck>(call, 7000, mRetryHandlerLimited);
		 }
		 catch (Exception ex)
		 {
			if (!(ex is TimeoutException)
			   && !(ex is AckCodeException))
			   throw;

			message = Strings.ErrorTimeout;
			return false;
		 }

		 // 2) Receive - Receive IOMScanResponse
		 if (ack != null)
		 {
			IOMScanResponse result = null;
			try
			{
			   // When the ack's FieldStatus is false, the scan response is awaited once, without
			   // retries.
			   result = communication.Receive<IOMScanResponse>(15000, ack.FieldStatus ? (IRetryHandler)mRetryHandlerLimited : new RetryHandlerNever());
			}
			catch (Exception ex)
			{
			   if (!(ex is TimeoutException)
				  && !(ex is AckCodeException))
				  throw;

			   message = Strings.ErrorTimeout;
			   return false;
			}

			if (result != null)
			{
			   // Report
			   List<IOMData> oldModuleSettings = new List<IOMData>(mCurrentModule.AllModuleConfigs);

			   mCurrentModule.ResetIomData();

			   List<string> text = new List<string>();
			   text.Add(Strings.IOMScanResultIntro);

			   foreach (IOMModuleInfo module in result.FieldModuleInfo)
			   {
				  mCurrentModule.AddModuleData(module);

				  // Each module carries two relays: module address n gives relay numbers 2n-1 and
				  // 2n. For example, module 3 gives relays 5 and 6.
				  var r1 = module.FieldModuleAddress * 2;
				  var r0 = r1 - 1;
				  text.Add(string.Format(Strings.IOMScanResultFormat, module.FieldModuleAddress, module.FieldModuleDisabled ? Strings.Disabled : Strings.Enabled,
					 IOMRelayControl.GetRelayDescription(mCurrentModule, r0), IOMRelayControl.GetRelayDescription(mCurrentModule, r1)));
			   }

			   // re-apply oldModuleSettings if existent
			   foreach (IOMData config in oldModuleSettings)
			   {
				  // compare relay address
				  IOMData current = mCurrentModule.AllModuleConfigs.FirstOrDefault(d => d.RelayNumber == config.RelayNumber);
				  if (current != null)
				  {
					 current.RawData = config.RawData;
				  }
			   }
			   
			   message = string.Join("\n", text.ToArray());
			   return true;
			}
		 }

		 // This is reached when no ack or no scan response frame was returned.
		 message = Strings.Error;
		 return false;
	  }

	  private void ConfigureIOModuleForm_Load(object sender, EventArgs e)
	  {
		 UpdateModuleDisplay();
	  }

	  private void resetButton_Click(object sender, EventArgs e)
	  {
		 this.SetWorkingCursor(true, true);

		 // don't allow closing while in this call
		 this.mPendingCalls++;

		 // disable all relay controls while we reset
		 this.module1rc.Enabled = module2rc.Enabled = module3rc.Enabled = false;
		 this.resetButton.Enabled = this.scanButton.Enabled = false;

		 Thread resetThread = new Thread(
		   () =>
		   {
			  bool success = EnableRelay(false, mCurrentModule, mDataManager, 0xFF);
			  this.BeginInvoke(
				(MethodInvoker)
				 delegate
				 {
					// if request was not acknowledged show timeout dialog
					// after this finishes.
					if (success)
					{
					   // The LEDs are cleared only when the reset-all request was acknowledged.
					   this.module1rc.LED1On = this.module1rc.LED2On = false;
					   this.module2rc.LED1On = this.module2rc.LED2On = false;
					   this.module3rc.LED1On = this.module3rc.LED2On = false;
					}

					// enable relay controls
					module1rc.Enabled = module2rc.Enabled = module3rc.Enabled = true;
					this.resetButton.Enabled = this.scanButton.Enabled = true;

					this.SetWorkingCursor(false, true);
					this.mPendingCalls--;
				 });
		   })
		 {
			Name = "iom reset all thread",
			IsBackground = true
		 };
		 resetThread.Start();
	  }

	  private void modulerc_RelayOnOff(object sender, int moduleAddress, int relayNumber, int relayAddress, bool on)
	  {
		 IOMRelayControl senderModule = sender as IOMRelayControl;

		 if (senderModule == null)
			return;

		 // A single relay switch uses the light cursor and disables only the clicked relay's
		 // controls. Other relays can be switched while this call is pending.
		 this.SetWorkingCursor(true, false);
		 this.mPendingCalls++;

		 if (relayNumber == 1)
			senderModule.Controls1Enabled = false;
		 else if (relayNumber == 2)
			senderModule.Controls2Enabled = false;

		 Thread callThread = new Thread(
		   () =>
		   {
			  bool success = EnableRelay(on, mCurrentModule, mDataManager, relayAddress);
			  this.BeginInvoke(
				(MethodInvoker)
				 delegate
				 {
					// if request was not acknowledged show timeout dialog
					// after this finishes.
					if (success)
					{
					   // A relayNumber other than 1 or 2 leaves the LEDs and controls untouched.
					   if (relayNumber == 1)
						  senderModule.LED1On = on;
					   else if (relayNumber == 2)
						  senderModule.LED2On = on;
					}
					else
					{
					   MessageBox.Show(this, Strings.ErrorTimeout, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}

					if (relayNumber == 1)
					   senderModule.Controls1Enabled = true;
					else if (relayNumber == 2)
					   senderModule.Controls2Enabled = true;

					this.SetWorkingCursor(false, false);
					this.mPendingCalls--;
				 });
		   })
		 {
			Name = "iom call thread",
			IsBackground = true
		 };
		 callThread.Start();
	  }

	  /// <summary>
	  /// Two counters track overlapping operations. Full ones show the wait cursor, and it outranks
	  /// AppStarting from light ones. Default returns only when both counters are zero, and both
	  /// are clamped at zero. For example, a scan plus one relay call shows WaitCursor; when the
	  /// scan ends it shows AppStarting; when the relay call ends it shows Default.
	  /// </summary>
	  private void SetWorkingCursor(bool isWorking, bool full)
	  {
		 // do invocation in UI thread if not there
		 MethodInvoker enableInvoker = null;
		 // From a worker thread the call re-posts itself to the UI thread, so the counters and
		 // Cursor only change there.
		 if (this.InvokeRequired)
		 {
			if (enableInvoker == null)
			{
			   enableInvoker = delegate
				{
				   this.SetWorkingCursor(isWorking, full);
				};
			}
			this.BeginInvoke(enableInvoker);
			return;
		 }

		 // track nested calls
		 if (full)
		 {
			if (isWorking)
			{
			   busyCursorCount++;
			   this.Cursor = Cursors.WaitCursor;
			}
			else
			{
			   this.busyCursorCount--;
			   if (busyCursorCount <= 0)
			   {
				  this.busyCursorCount = 0;
				  this.Cursor = workingCursorCount <= 0 ? Cursors.Default : Cursors.AppStarting;
			   }
			}
		 }
		 else
		 {
			if (isWorking)
			{
			   this.workingCursorCount++;

			   if (busyCursorCount <= 0)
			   {
				  this.Cursor = Cursors.AppStarting;
			   }
			}
			else
			{
			   this.workingCursorCount--;
			   if (workingCursorCount <= 0)
			   {
				  workingCursorCount = 0;
				  if (busyCursorCount <= 0)
				  {
					 this.Cursor = Cursors.Default;
				  }
			   }
			}
		 }
	  }

	  private void CallIOModuleForm_FormClosing(object sender, FormClosingEventArgs e)
	  {
		 // Closing is refused while a scan, reset or relay call is pending.
		 if (this.mPendingCalls > 0)
		 {
			e.Cancel = true;
		 }
	  }
   }
}
