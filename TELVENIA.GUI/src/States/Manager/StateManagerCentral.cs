/*
 * Connects to a central unit over a CommunicationManager, tracks its operational state, polls it
 * to keep the connection alive, checks the demo licence, and moves event logs between the central,
 * the project and a server. Connect runs off the GUI thread and sends every dialog to the owner
 * form through Owner.Invoke, Invoker or mShowMessageBox. It sets the flags mIsConnecting,
 * mPostConnect and mDidSuccessfullyConnect, which CommManagerFrameReceived and
 * Central_StateChanged read to decide whether status frames and state changes are accepted. Once
 * connected, a one-minute alive timer polls OperationalStatus, and a failed poll drops the state
 * to Disconnected. Falling from a successful connection to disconnected schedules an event export
 * to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device.Connection;
using TELVENIA.GUI.Forms;
using System.IO;
using System.Windows.Forms;
using System.Timers;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device.Types;
using QuaraTro.Utilities;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Parameter.Wcs;
using TELVENIA.Data;
using TELVENIA.GUI;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Parameter.RadioNetwork;
using Strings = TELVENIA.GUI.Strings;
using System.Threading;
using TELVENIA.Device.EventLogV3;
using System.Xml.XPath;
using QuaraTro.Controls;
using QuaraTro.Product;
using ServerSyncResult = TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerSyncResult;

namespace TELVENIA.GUI.States.Manager
{
    /// <summary>
    /// State manager over OperationalStatusValue. The base is handed Disconnected as its starting
    /// value, and this class overrides its TryTransition and CommManagerFrameReceived hooks.
    /// </summary>
    public sealed class StateManagerCentral : StateManagerBase<OperationalStatusValue>
    {
        #region constants
        /// <summary>
        /// The timer interval is in milliseconds, so 60000 means one keepalive OperationalStatus
        /// poll per minute.
        /// </summary>
        private const int ALIVE_TIME = 60000;
        /// <summary>
        /// 300000 ms gives five minutes between demo licence checks while connected.
        /// </summary>
        private const int DEMO_CHECK_TIME = 300000;
        #endregion

        #region fields
        /// <summary>
        /// Set by AliveTimerRetrigger while the alive timer is stopped, for example during the
        /// elapsed handler's poll. If it is set when that poll fails, the failure does not
        /// disconnect and the timer is restarted instead.
        /// </summary>
        private bool mAliveRetriggerWhileProcessingElapsed = false;
        private FrameEventHandlerAliveRetrigger fhRetrigger = null;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so AliveAliveTimerElapsed
        /// runs off the GUI thread.
        /// </summary>
        private readonly System.Timers.Timer mAliveTimer = new System.Timers.Timer();
        private readonly System.Timers.Timer mDemoCheckTimer = new System.Timers.Timer();
        /// <summary>
        /// True from the end of a successful Connect, or from ForceSetConnected, until a state
        /// without bit 0x01 arrives. It gates both frame acceptance and the alive timer.
        /// </summary>
        private bool mDidSuccessfullyConnect = false;
        /// <summary>
        /// True only while Connect's main sequence runs. It is cleared by FailConnect, Disconnect,
        /// or before the post-connect phase starts.
        /// </summary>
        private bool mIsConnecting = false;
        private bool mPostConnect = false;    // true, when we sent M00 PING and wait for component to wake up
        /// <summary>
        /// Set by AbortConnect, or by Disconnect while a connect is running. Connect checks it
        /// between steps and then leaves through FailConnect.
        /// </summary>
        private bool mAbortConnecting = false;
        /// <summary>
        /// Physical id of the central, stored at the end of a successful Connect.
        /// </summary>
        private uint mLastCentralSerial = 0;
        /// <summary>
        /// True from the moment an export is scheduled until SendEventsToServer returns on the GUI
        /// thread. A second AsyncSendEventsToServer call in that window returns at once.
        /// </summary>
        private bool mAsyncSendingEventsToWCS = false;
        private DateTime mConnectingTimestamp;
        private DateTime mConnectingSuccessfulTimestamp;
        /// <summary>
        /// Set when the server import during connect ends with OK. SendEventsToServer then also
        /// moves ServerSynchronisationDate forward after a successful export.
        /// </summary>
        private bool mSynchronizedServerEventsOnConnect = false;
        /// <summary>
        /// Shown modally on the GUI thread while the export thread runs. The export thread closes
        /// it and sets it back to null through CloseExportWaitForm.
        /// </summary>
        private QuaraTro.Controls.PassiveWaitForm mExportWaitForm = null;
        /// <summary>
        /// Assistant features read during connect. They are written back into any project opened
        /// from the central or rebuilt from its EEPROM, because those replace the device
        /// parameters.
        /// </summary>
        private HashSet<AssistantFeatureFlag> mAssistantFeaturesValue = new HashSet<AssistantFeatureFlag>();
        /// <summary>
        /// Lower date bound for events exported to the server. It starts at MinValue, so the first
        /// export has no lower limit. After each successful export it moves to the time that export
        /// began.
        /// </summary>
        private DateTime mSendEventsToWCSMinDate = DateTime.MinValue;
        /// <summary>
        /// Starts at 0xff, the same value the constructor assigns, so that first assignment raises
        /// no counter event.
        /// </summary>
        private byte _counter = 0xff;
        /// <summary>
        /// Keeps a second ping-pong error dialog from opening. It also makes the pending export
        /// thread wait until the dialog is answered.
        /// </summary>
        private bool mIsErrorPingPongDialogOpen = false;
        #endregion

        #region events
        public delegate void CounterChangeHandler(byte counter);
        public delegate void CounterZeroHandler();
        public delegate void ReconnectEventHandler();

        /// <summary>
        /// Initialised with empty delegates, so the Counter setter can raise them without a null
        /// check even when nobody subscribed.
        /// </summary>
        private event CounterChangeHandler CounterChangedEvent = delegate { };
        private event CounterZeroHandler CounterReachedZeroEvent = delegate { };

        /// <summary>
        /// Explicit add and remove accessors expose the private events, which keep their empty
        /// default handler.
        /// </summary>
        public event CounterChangeHandler CounterChanged { add { CounterChangedEvent += value; } remove { CounterChangedEvent -= value; } }
        public event CounterZeroHandler CounterReachedZero { add { CounterReachedZeroEvent += value; } remove { CounterReachedZeroEvent -= value; } }
        public event ReconnectEventHandler Reconnect;

        /// <summary>
        /// Called after the user answers Yes to the ping-pong timeout dialog; with no subscriber
        /// nothing happens.
        /// </summary>
        private void RaiseReconnect()
        {
            if (Reconnect != null)
                Reconnect();
        }
        #endregion

        /// <summary>
        /// Both timers are created disabled. Connect starts the demo timer, and
        /// Central_StateChanged starts and stops the alive timer through the StateChanged
        /// subscription at the end.
        /// </summary>
        public StateManagerCentral(CommunicationManager commManager, IInvokeHandler invoker, Form owner)
            : base(commManager, invoker, owner, OperationalStatusValue.Disconnected)
        {
            // install alive timer
            mAliveTimer.Interval = ALIVE_TIME;
            mAliveTimer.Enabled = false;
            mAliveTimer.Elapsed += AliveAliveTimerElapsed;

            // install demo timer
            mDemoCheckTimer.Interval = DEMO_CHECK_TIME;
            mDemoCheckTimer.Enabled = false;
            mDemoCheckTimer.Elapsed += mDemoCheckTimer_Elapsed;

            // Assigning 0xff equals the initial _counter, so the setter returns early and raises
            // no event here.
            Counter = 0xff;

            // monitor state
            StateChanged += Central_StateChanged;
        }

        #region Properties
        public bool IsConnecting { get { return mIsConnecting; } }
        /// <summary>
        /// Masking with 0xfbff clears bit 0x0400 and every bit above the low 16. For example, a
        /// state of 0x0411 gives 0x0011.
        /// </summary>
        public OperationalStatusValue CleanState { get { return (OperationalStatusValue)((uint)State & 0xfbff); } }
        #endregion

        #region Send state transition
        /// <summary>
        /// Sends an OperationalStatus request carrying the wanted state. The transition counts as
        /// done only if the central's reply echoes the same FieldStatus. Timeouts and other
        /// exceptions become Failed and do not propagate.
        /// </summary>
        protected override StateTransitionResult TryTransition(OperationalStatusValue currentState, OperationalStatusValue newState)
        {
            var os = new OperationalStatus(newState);
            try
            {
                // The as cast yields null when the reply is another frame type, and that null is
                // treated as a refused transition.
                var os2 = CommunicationManager.SendAndReceive(os) as OperationalStatus;
                if (os2 == null || os2.FieldStatus != os.FieldStatus)
                    return StateTransitionResult.Failed;
            }
            catch (Exception)
            {
                return StateTransitionResult.Failed;
            }
            return StateTransitionResult.Success;
        }
        /// <summary>
        /// Handles frames arriving on their own. Anything but OperationalStatus is ignored, as is
        /// every frame while no connection is established, connecting or in post-connect. Only a
        /// status with bit 0x01 set updates State and Counter, so a status lacking that bit never
        /// lowers State here.
        /// </summary>
        protected override void CommManagerFrameReceived(Frame frame)
        {
            try
            {
                if (!(frame is OperationalStatus))
                    return;
                if (!mDidSuccessfullyConnect && !mIsConnecting && !mPostConnect)
                    return;

                var om = frame as OperationalStatus;
                if (((uint)om.FieldStatus & 0x01) > 0)
                {
                    State = om.FieldStatus;
                    Counter = om.FieldCounter;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region static private methods
        /// <summary>
        /// Shared failure exit of Connect. It reports the failure, clears mIsConnecting, drops
        /// State to Disconnected and returns false, so callers can write return FailConnect().
        /// </summary>
        private bool FailConnect()
        {
            RaiseStatusTextChanged(Strings.StatusFailedToConnect);
            mIsConnecting = false;
            State = OperationalStatusValue.Disconnected;
            return false;
        }
        /// <summary>
        /// Used from CheckHomeEditionDowngrade while mIsConnecting is still true. Disconnect
        /// therefore also sets mAbortConnecting.
        /// </summary>
        private void DisconnectDuringConnect()
        {
            Disconnect();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Only raises a flag. Connect notices it at its next check, so a dialog or transfer
        /// already in progress finishes first. The method does nothing when no connect runs or an
        /// abort is already pending, so the status text appears once.
        /// </summary>
        public void AbortConnect()
        {
            if (!IsConnecting || mAbortConnecting)
                return;
            RaiseStatusTextChanged(Strings.StatusAbortConnecting);
            mAbortConnecting = true;
        }

        /// <summary>
        /// The connect sequence; it blocks, so it runs off the GUI thread (dialogs go through
        /// Owner.Invoke and mShowMessageBox). The central is discovered, the PIN given (the
        /// project's when the project belongs to this central, else asked through GetPIN until the
        /// central accepts one), its state read, then the clock, versions, assistant features,
        /// serial number, settings and configuration checked against the project, and the event
        /// log may be imported. False when the user aborts or a step refuses the central; a
        /// communication error is thrown on.
        /// </summary>
        public bool Connect()
        {
            mIsConnecting = true;
            mAbortConnecting = false;
            mSynchronizedServerEventsOnConnect = false;
            mConnectingTimestamp = DateTime.Now;
            try
            {
                RaiseStatusTextChanged(Strings.StatusDiscovering);
                // The discovery reply is kept on CommunicationManager because later steps read
                // DiscoveryInformation.CentralSoftwareVersion from it.
                Discovery disc = CommunicationManager.SendAndReceive<Discovery>(new Discovery());
                CommunicationManager.DiscoveryInformation = disc;
                uint serial = disc.FieldPhysId;
                RaiseStatusTextChanged(Strings.StatusDiscoveryFound);

                Base dev = Program.DataManager.Device;
                PIN pinPar = dev.Parameters.GetParameter<PIN>();
                // The project's stored PIN is tried first. The user is asked through GetPIN only
                // when the project's serial number differs from the discovered one, for example a
                // new project whose serial is 0.
                uint pin = pinPar.CastedValue;
                if (dev.Parameters.GetParameter<SerialNumber>().CastedValue != serial && !GetPIN(serial, out pin))
                    return FailConnect();
                // Each PIN the central rejects leads to a new GetPIN prompt. A cancelled prompt or
                // an abort request ends the connect.
                while (true)
                {
                    if (mAbortConnecting)
                        return FailConnect();
                    RaiseStatusTextChanged(Strings.StatusTryingToConnect);
                    if (CommunicationManager.SendAndReceive<Connect>(new Connect(pin, true)).FieldPinok)
                        break;
                    RaiseStatusTextChanged(Strings.ErrorWrongPIN);
                    if (!GetPIN(serial, out pin))
                        return FailConnect();
                }
                // The accepted PIN goes into the project, so the next connect to the same serial
                // needs no prompt.
                pinPar.CastedValue = pin;
                pinPar.Apply();

                OperationalStatus os = CommunicationManager.SendAndReceive<OperationalStatus>(new OperationalStatus());
                // A reply without the Connected flag means the central did not accept the session.
                if ((os.FieldStatus & OperationalStatusValue.Connected) == 0)
                    return FailConnect();
                State = os.FieldStatus;
                Counter = os.FieldCounter;

                // The factory PIN is replaced before anything else is done.
                if (pin == (uint)pinPar.DefaultValue)
                {
                    // The dialog stores a new PIN in pinPar only when it is entered twice
                    // identically. If the user gives up, CastedValue still equals pin and nothing
                    // is written to the central.
                    AskUserToChangePIN();
                    if (pinPar.CastedValue != pin)
                        CommunicationManager.Send(new ParameterWrite(pinPar, ParameterWrite.ParameterWriteFlags.FactorySettings | ParameterWrite.ParameterWriteFlags.EndWrite));
                }

                // Clock, versions and assistant features are handled before any project is loaded.
                // openFromMemory and the reconstruction copy mAssistantFeaturesValue, so the
                // features must already be read.
                checkSystemTime();
                if (!updateSoftwareVersion(disc))
                    return FailConnect();
                // A CommunicationException from here reaches the catch below, which runs
                // FailConnect and rethrows.
                ReadAssistantFeaturesFromDevice();
                if (mAbortConnecting)
                    return FailConnect();

                // A new, untouched project takes the one stored on the central.
                bool fileFromDevice = false;
                if (!Program.DataManager.FileNameSet && !Program.DataManager.IsDirty)
                    fileFromDevice = LoadProjectFromDevice();
                // Edited by the user, not by the serial number and settings taken from the central.
                bool isDirty = Program.DataManager.IsDirty;
                // CheckSerialNumber may replace the project or write it to the central.
                // UpdateSettings then reads the ReadFromDevice parameters before the CRC
                // comparison uses isDirty.
                if (!CheckSerialNumber(serial, fileFromDevice))
                    return FailConnect();
                UpdateSettings();
                if (!CheckConfigCrc(fileFromDevice, isDirty))
                    return FailConnect();
                if (mAbortConnecting)
                    return FailConnect();

                // Event log import happens while mIsConnecting is still true, so its dialogs come
                // before the post-connect phase.
                LoadEventsFromDeviceAndServerAskUser();

                // post-connect: wake the components and refresh what the project shows
                mIsConnecting = false;
                // While mPostConnect is true, status frames are accepted and Central_StateChanged
                // does not force Disconnected, even though mDidSuccessfullyConnect is still false.
                mPostConnect = true;
                EnableStaticFunction();
                if (Program.DataManager.Device.Parameters.GetParameter<CyclicRSSIMeasurement>().CastedValue)
                    DisableCyclicRSSIMeasurements();
                UpdateComponentStatus();
                mPostConnect = false;

                mLastCentralSerial = serial;
                mConnectingSuccessfulTimestamp = DateTime.Now;
                mDidSuccessfullyConnect = true;
                // State was assigned before mDidSuccessfullyConnect became true. Calling the
                // handler directly lets it start or stop the alive timer for the current state.
                Central_StateChanged(State);
                mDemoCheckTimer.Start();
                RaiseStatusTextChanged(Strings.StatusConnected);
                return true;
            }
            catch
            {
                // Any exception, including one from a dialog, resets the connect flags through
                // FailConnect and is then rethrown to the caller.
                mPostConnect = false;
                FailConnect();
                throw;
            }
        }

        /// <summary>
        /// Ends a connection (or a connect in progress) on this side: the timers stop and the
        /// state falls to Disconnected, which after a successful connect starts the event export
        /// to WCS. The caller closes the stream.
        /// </summary>
        public void Disconnect()
        {
            RaiseStatusTextChanged(Strings.StatusDisconnecting);
            // A Disconnect during Connect makes Connect's next abort check fail. Outside a
            // connect, the abort flag is reset to false.
            mAbortConnecting = mIsConnecting;
            mIsConnecting = false;
            mPostConnect = false;
            mDemoCheckTimer.Stop();
            AliveTimerStop();
            State = OperationalStatusValue.Disconnected;
            RaiseStatusTextChanged(Strings.StatusDisconnected);
        }

        /// <summary>
        /// Runs itself again on the GUI thread when called from another thread. The user enters the
        /// new PIN and then confirms it. A matching pair is stored only in the project's PIN
        /// parameter, and Connect sends it. Cancelling the first entry leads to the abort question,
        /// where Yes keeps the old PIN. After a mismatch, Yes asks again and No leads to the abort
        /// question. Cancelling only the confirmation starts over without asking.
        /// </summary>
        private void AskUserToChangePIN()
        {
            if (_owner.InvokeRequired)
            {
                // make sure this is done on gui thread, otherwise dll might crash on very first opening file dialog
                _owner.Invoke((MethodInvoker)AskUserToChangePIN);
                return;
            }
            while (true)
            {
                bool retry = false;
                NumberInputForm nf = new NumberInputForm(Strings.ConnectChangePIN, Strings.ConnectChangePINMessage, true, PIN.MinimumLength, PIN.MaximumLength);
                uint n;
                if (nf.GetNumber(_owner, out n))
                {
                    NumberInputForm nfconf = new NumberInputForm(Strings.ConnectChangePIN, Strings.ConnectChangePINConfirmMessage, true, PIN.MinimumLength, PIN.MaximumLength);
                    uint n2;
                    if (nfconf.GetNumber(_owner, out n2))
                    {
                        if (n == n2)
                        {
                            var pin = Program.DataManager.Device.Parameters.GetParameter<PIN>();
                            pin.CastedValue = n;
                            pin.Apply();
                            return;
                        }
                        else
                        {
                            DialogResult dr = mShowMessageBox(Strings.ConfirmPINChangedErrorWrongPIN, Strings.ConnectChangePIN, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr != DialogResult.Yes)
                                retry = true;
                        }
                    }
                }
                else
                    retry = true;

                if (retry)
                {
                    DialogResult dr = mShowMessageBox(Strings.ConnectChangePINAbort, Strings.ConnectChangePIN, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                        break;
                }
            }
        }

        /// <summary>
        /// The central's clock is read outside the try, so communication errors reach Connect. If
        /// it differs from the PC clock by more than 10 minutes in either direction, the user may
        /// send the PC time. For example, central 12:00 and PC 12:15 gives 15 minutes, which
        /// triggers the question.
        /// </summary>
        private void checkSystemTime()
        {
            var st = _commManager.SendAndReceive<SystemTimeGet>(new SystemTimeGet());
            try
            {
                TimeStamp ts = st.FieldTime;
                if (Math.Abs(((DateTime)ts - DateTime.Now).TotalMinutes) > 10)
                {
                    DialogResult dr = mShowMessageBox(Strings.WarningSystemTimeWrong, Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dr == DialogResult.Yes)
                        _commManager.Send(new SystemTimeSet((TimeStamp)DateTime.Now));
                }
            }
            catch (Exception)
            {
                // Failing to convert or compare the central's time sends the PC time without
                // asking.
                _commManager.Send(new SystemTimeSet((TimeStamp)DateTime.Now));
            }
        }

        /***
         * @return true: connect; false: abort
         */
        private bool updateSoftwareVersion(Discovery disc)
        {
            try
            {
                var rh = new RetryHandlerLimited(2);
                // Both components are asked for their software version with a 2000 ms timeout and
                // the same retry handler.
                byte fscVersion = _commManager.SendAndReceive<SetComponentValueV2>(new SoftwareVersionRequest { DestinationId = (byte)DeviceId.Sensor }, 2000, rh).FieldVersion;
                byte rlugwVersion = _commManager.SendAndReceive<SetComponentValueV2>(new SoftwareVersionRequest { DestinationId = (byte)DeviceId.Satellite1 }, 2000, rh).FieldVersion;
                if (fscVersion != rlugwVersion)
                {
                    // Differing component versions only warn. Cancel refuses the central, and OK
                    // continues.
                    DialogResult dr = mShowMessageBox(String.Format(Strings.WarningSoftwareVersionFSCMismatch, fscVersion, rlugwVersion), Global.Get().FullName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (dr == DialogResult.Cancel)
                        return false;
                }

                // Builds text such as "3.1.7 (12 / 12)" from the central's major, minor and build
                // numbers plus the two component versions.
                string swVer = String.Format("{0}.{1}.{2} ({3} / {4})",
                    disc.FieldCentralSoftwareVersionMajor,
                    disc.FieldCentralSoftwareVersionMinor,
                    disc.FieldCentralSoftwareVersionBuild,
                    fscVersion,
                    rlugwVersion);
                Program.DataManager.Device.CentralParent.SoftwareVersion = swVer;
            }
            catch (Exception ex)
            {
                // Only a timeout or an AckCodeException is turned into a warning and the connect
                // continues. Other exceptions end Connect.
                if (!(ex is TimeoutException) && !(ex is AckCodeException))
                    throw;

                mShowMessageBox(Strings.WarningFailedToQuerySoftwareVersion, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return true;
        }

        /// <summary>
        /// When the central's software is older than the parameter requires, the defaults are used
        /// and nothing is read. Otherwise the parameter is read through Small.Retry, and a reply
        /// with the wrong Id or an exception counts as a failed attempt. When no attempt succeeds,
        /// a CommunicationException ends the connect.
        /// </summary>
        private void ReadAssistantFeaturesFromDevice()
        {
            var assFeatPar = Program.DataManager.Device.Parameters.GetParameter<AssistantFeatures>();
            if (!assFeatPar.CheckMinimumVersion(CommunicationManager.DiscoveryInformation.CentralSoftwareVersion))
            {
                assFeatPar.ResetToDefault();
                assFeatPar.Apply();
                mAssistantFeaturesValue = new HashSet<AssistantFeatureFlag>(assFeatPar.CastedValue);
                Program.UpdateDeviceIsHome(false);
                return;
            }
            bool success = Small.Retry(3, 1000, () =>
            {
                try
                {
                    var pr = CommunicationManager.SendAndReceive<ParameterRead>(new ParameterRead(assFeatPar));
                    if (pr == null)
                        return false;
                    if (pr.FieldId != assFeatPar.Id)
                        return false;
                    assFeatPar.DeviceValue = pr.FieldData;
                    assFeatPar.Apply();
                    mAssistantFeaturesValue = new HashSet<AssistantFeatureFlag>(assFeatPar.CastedValue);
                }
                catch
                {
                    return false;
                }
                return true;
            });
            if (!success)
                throw new CommunicationException("Failed to read assistant freatures parameter from device.");
            Program.UpdateDeviceIsHome(false);
        }

        /// <summary>
        /// Runs the overload through Invoker and unboxes its bool result. The overload itself
        /// starts the transfer through Owner.Invoke.
        /// </summary>
        private bool LoadProjectFromDevice()
        {
            return (bool)Invoker.Invoke(new Func<bool>(() => LoadProjectFromDevice(Data.Strings.DeviceProjectFileName)));
        }
        /// <summary>
        /// Each attempt uses a fresh FileTransferForm and stream. A received file goes to
        /// openFromMemory, whose result is returned. On failure, Retry/Cancel is offered, using a
        /// generic message when the transfer gave none, and Cancel returns false.
        /// </summary>
        private bool LoadProjectFromDevice(string filename)
        {
            bool success;
            string errorMessage;
            FileTransferForm ftf;
            MemoryStream data;
            do
            {
                success = false;
                errorMessage = string.Empty;
                ftf = new FileTransferForm(CommunicationManager, Owner);
                data = new MemoryStream();
                Owner.Invoke(new MethodInvoker(() =>
                {
                    try
                    {
                        success = ftf.Receive(filename, data);
                        if (!success)
                            errorMessage = ftf.GetErrorMessage();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        errorMessage = ex.Message;
                    }
                }));

                if (success)
                    return openFromMemory(data.ToArray());

                DialogResult dr = mShowMessageBox(string.IsNullOrEmpty(errorMessage) ? Data.Strings.FileTransferErrorRetry : errorMessage, Strings.Error, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                if (dr != DialogResult.Retry)
                    break;

            } while (true);
            return false;
        }
        /// <summary>
        /// When bit 0x10, the bit IsRunning tests, is set, the user must agree to switch to Ready
        /// first; No or Cancel returns false. Parameters and components are then synchronised in a
        /// progress dialog. The project file is sent only if that synchronisation succeeded.
        /// </summary>
        private bool WriteProjectToDevice()
        {
            if (((uint)State & 0x10) > 0)
            {
                DialogResult dr = mShowMessageBox(Strings.QuestionOverwriteSwitchToReadyMode, Global.Get().FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    var p = new StateChangeWaitForm(this, OperationalStatusValue.Ready) { Icon = Global.Get().Icon };
                    Owner.Invoke(new MethodInvoker(() => { p.Start(Owner); }));
                }
                else
                    return false;
            }
            var dev = Program.DataManager.Device;
            ProgressForm pf = new ProgressForm(pr => dev.SyncData(pr, TELVENIA.Device.Base.SyncDataFlags.Parameters | TELVENIA.Device.Base.SyncDataFlags.Components)) { Icon = Global.Get().Icon };
            Owner.Invoke(new MethodInvoker(() => { pf.ShowDialog(Owner); }));
            if (!pf.Success)
                return false;
            return (bool)Owner.Invoke(new Func<bool>(() => Program.DataManager.SendFileToDevice(Owner, Strings.StateManagerCentralWriteFile, false)));
        }
        /// <summary>
        /// Runs on the GUI thread. It rebuilds the project from the central's EEPROM, copies the
        /// assistant features back into it and runs SaveAs whatever ApplyReconstruction returned.
        /// It returns ApplyReconstruction's result, or false when nothing could be reconstructed.
        /// </summary>
        private bool ReconstructProjectFromDeviceEEPROM()
        {
            if (Owner.InvokeRequired)
                return (bool)Owner.Invoke(new Func<bool>(()=>ReconstructProjectFromDeviceEEPROM()));
            var pr = new ProjectReconstructionForm(CommunicationManager, Owner, true);
            if (pr.ReconstructProject())
            {
                bool success = pr.ApplyReconstruction();
                Program.DataManager.Device.Parameters.GetParameter<AssistantFeatures>().CastedValue = mAssistantFeaturesValue;
                Program.UpdateDeviceIsHome(true);
                Program.DataManager.SaveAs();
                return success;
            }
            return false;
        }

        /// <summary>
        /// An empty transfer returns false without opening anything. The project is opened under
        /// the default unsaved name, and FileNameSet is cleared so it has no file name yet. Open
        /// errors are shown and return false.
        /// </summary>
        private bool openFromMemory(byte[] data)
        {
            if (data.Length == 0)
                return false;
            try
            {
                string defName = String.Format(Data.Strings.FileNameUnsavedFormat, Global.Get().FileExtension);
                Program.DataManager.Open(data, defName, true);
                Program.DataManager.FileNameSet = false;
                Program.DataManager.Device.Parameters.GetParameter<AssistantFeatures>().CastedValue = mAssistantFeaturesValue;
                Program.UpdateDeviceIsHome(true);
            }
            catch (Exception ex)
            {
                Small.ShowException(ex, Owner, Global.Get().FullName);
                return false;
            }
            return true;
        }

        private void LoadEventsFromDeviceAskUser()
        {
            var dr = MessageBox.Show(null, Strings.ReadEventLogConfirmation, Strings.ReadEventLogCaption, MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
                LoadEventsFromDevice();
        }

        /// <summary>
        /// Retries the transfer of the event log file in the same way as the project transfer.
        /// After a successful receive, the log is imported and sorted on the GUI thread and the
        /// project is saved. The central's log is cleared with a Reset only when that save
        /// succeeds.
        /// </summary>
        private void LoadEventsFromDevice()
        {
            RaiseStatusTextChanged(Strings.StatusEventsFromDevice);
            Base dev = Program.DataManager.Device;

            bool success;
            string errorMessage;
            FileTransferForm ftf;
            do
            {
                success = false;
                errorMessage = string.Empty;
                ftf = new FileTransferForm(CommunicationManager, Owner);
                MemoryStream elstr = new MemoryStream();
                Owner.Invoke(new MethodInvoker(() =>
                {
                    try
                    {
                        success = ftf.Receive(Strings.EventLogFileName, elstr);
                        if (!success)
                            errorMessage = ftf.GetErrorMessage();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        errorMessage = ex.Message;
                    }
                }));
                if (success)
                {
                    byte[] filebuffer = elstr.ToArray();
                    List<int> errorBytes = new List<int>();
                    List<int> errorPackets = new List<int>();

                    MethodInvoker methodInvoker = () =>
                    {
                        dev.EventLogStoreV3.ImportBinary(dev, filebuffer, errorBytes, errorPackets, true);
                        printImportWarnings(errorBytes, errorPackets);
                        dev.EventLogStoreV3.SortByDate();
                    };

                    Reset reset = new Reset(TELVENIA.Device.Connection.Commands.Reset.ResetFlags.ClearEventLog);
                    try
                    {
                        Owner.Invoke(methodInvoker);
                        bool saveSuccess = false;
                        Owner.Invoke(new MethodInvoker(() => { saveSuccess = Program.DataManager.Save(_owner); }));
                        if (saveSuccess)
                            CommunicationManager.Send(reset, 30000, new RetryHandlerLimited(2));
                    }
                    catch (Exception ex)
                    {
                        // The file was read completely, so the user may still clear the central's
                        // log even though import or save failed.
                        DialogResult dr2 = mShowMessageBox(String.Format(Strings.EventLogImportError, ex.Message), Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                        // the current read process was complete, so read request from device can be finished with a Reset
                        if (dr2 == DialogResult.Yes)
                            CommunicationManager.Send(reset, 30000);
                    }
                    // A received file ends the loop whether import succeeded or not. Only failed
                    // transfers offer Retry.
                    break;
                }
                DialogResult dr = mShowMessageBox(string.IsNullOrEmpty(errorMessage) ? Data.Strings.FileTransferErrorRetry : errorMessage, Strings.Error, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                if (dr != DialogResult.Retry)
                    break;
            } while (true);
            RaiseStatusTextChanged(Strings.StatusConnecting);
        }

        /// <summary>
        /// Without a server username, only the plain question about the device log is asked.
        /// Otherwise one dialog chooses device import, server import, or both, together with the
        /// start date for the server.
        /// </summary>
        private void LoadEventsFromDeviceAndServerAskUser()
        {
            Base dev = Program.DataManager.Device;
            string username = dev.Parameters.GetParameter<Username>().CastedValue;
            if (string.IsNullOrEmpty(username))
                LoadEventsFromDeviceAskUser();
            else
            {
                EventLogImportQueryDialog importOptionsDlg = new EventLogImportQueryDialog(dev, dev.ServerSynchronisationDate);
                DialogResult res = DialogResult.None;
                Owner.Invoke(new MethodInvoker(() => { res = importOptionsDlg.ShowDialog(Owner); }));
                if (res == DialogResult.OK)
                {
                    if (importOptionsDlg.ImportFromDevice)
                        LoadEventsFromDevice();
                    if (importOptionsDlg.ImportFromServer)
                        LoadEventsFromServer(importOptionsDlg.ImportFromServerMinDate);
                }
            }
        }


        /// <summary>
        /// Imports events from the server. A MinValue start date is capped to 366 days before now.
        /// Each round logs in, imports in a progress dialog and then decides by the result. OK
        /// stores the password and ends. LoginFailed clears the stored login and asks again.
        /// Cancelled reports and ends. Any other result offers Retry.
        /// </summary>
        private void LoadEventsFromServer(DateTime minDate)
        {
            Base dev = Program.DataManager.Device;
            string username = dev.Parameters.GetParameter<Username>().CastedValue;
            if (string.IsNullOrEmpty(username))
                return;
            var storedUsername = username;
            RaiseStatusTextChanged(Strings.StatusEventsFromServer);
            var cappedMinDate = minDate.Equals(DateTime.MinValue) ? DateTime.Now.Subtract(TimeSpan.FromDays(366)) : minDate;
            var requestTime = DateTime.Now;
            DateTime adjustedMaxDate = requestTime;
            var importScope = TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerImportScope.Basic | TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerImportScope.OperationalStatusFull;
            var serverAddress = dev.Parameters.GetParameter<ServerAddress>().CastedValue;
            var password = string.Empty;

            while (true)
            {
                if(!QuaraTro.Login.LoginStore.GetLogin(Owner, Strings.ServerLoginTitle, Global.Get().Icon, "WCS", ref username, ref password, true))
                    return;

                // A username changed in the login dialog is written back to the project parameter.
                if (username != storedUsername)
                    dev.Parameters.GetParameter<Username>().CastedValue = username;

                int importCount = 0;
                var success = ServerSyncResult.Unknown;
                var progressForm = new ProgressForm(pr =>
                {
                    pr.ProgressMessageLogged(string.Format(Strings.EventLogImportMessageFormat, cappedMinDate.ToShortDateString(), DateTime.Now.ToShortDateString()));
                    try
                    {
                        int countImported;
                        DateTime lastImportedTimestamp;
                        TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerImportScope scopeImported;
                        success = dev.EventLogStoreV3.ImportFromServer(dev, serverAddress, username, password, importScope, cappedMinDate, adjustedMaxDate, out lastImportedTimestamp, out countImported, out scopeImported, pr);
                        // When events arrived, the upper date moves down to the last imported
                        // timestamp and the imported scopes are removed from importScope.
                        // importCount adds up across rounds, so a Retry requests only the narrowed
                        // range and scopes.
                        if (countImported > 0)
                        {
                            importCount += countImported;
                            adjustedMaxDate = lastImportedTimestamp;
                            importScope = importScope & ~scopeImported;
                        }
                    }
                    catch
                    {
                        // Any exception from the import is handled like a failed receive, which
                        // offers Retry below.
                        success = ServerSyncResult.ReceivingFailed;
                    }
                    finally
                    {
                        pr.ProgressFinished(true);
                    }
                }) { Icon = Global.Get().Icon, Text = Strings.EventLogImportCaption };

                Owner.Invoke(new MethodInvoker(() => { progressForm.ShowDialog(Owner); }));
                
                dev.EventLogStoreV3.SortByDate();
                if (success == ServerSyncResult.OK)
                {
                    QuaraTro.Login.LoginStore.SetPasswordForUser("WCS", username, password);
                    // The synchronisation date moves to the time of the first request, and only
                    // when at least one event was imported.
                    if (importCount > 0)
                        dev.ServerSynchronisationDate = requestTime;
                    mSynchronizedServerEventsOnConnect = true;
                    break;
                }
                else if (success == ServerSyncResult.LoginFailed)
                {
                    QuaraTro.Login.LoginStore.ClearUserLogin("WCS", username);
                    continue;
                }
                else 
                {
                    if (success == ServerSyncResult.Cancelled)
                    {
                        mShowMessageBox(TELVENIA.Device.Strings.ErrorUserCanceled, Strings.ReadEventLogCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }

                    DialogResult dr = mShowMessageBox(string.Format(Strings.ErrorReadEventsFromServerFormat, serverAddress), Strings.ReadEventLogCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                    if (dr != DialogResult.Retry)
                        break;
                }
            }

            RaiseStatusTextChanged(Strings.StatusConnecting);
        }

        /// <summary>
        /// Runs on the GUI thread. The null check makes a second call do nothing, which happens
        /// when both the export thread and a cancelled login close the form.
        /// </summary>
        private void CloseExportWaitForm()
        {
            Owner.Invoke(new MethodInvoker(() =>
            {
                if (mExportWaitForm != null && !mExportWaitForm.IsDisposed)
                {
                    mExportWaitForm.Finished();
                    mExportWaitForm = null;
                }
            }));
        }

        /// <summary>
        /// Runs on the GUI thread through AsyncSendEventsToServer. After the user confirms, each
        /// round logs in and runs the export on a background thread while a modal wait form is
        /// shown. The export starts at mSendEventsToWCSMinDate and has no upper limit. OK stores
        /// the password, LoginFailed asks for the login again, and other results offer Retry.
        /// </summary>
        private void SendEventsToServer()
        {
            var dev = Program.DataManager.Device;
            var username = dev.Parameters.GetParameter<Username>().CastedValue;
            if (string.IsNullOrEmpty(username))
                return;
            var serverAddress = dev.Parameters.GetParameter<ServerAddress>().CastedValue;
            var dr = MessageBox.Show(null, Strings.WriteEventsLogConfirmation, Strings.WriteEventLogCaption, MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
            {
                while (true)
                {
                    var loginUsername = username;
                    var password = string.Empty;
                    if (!QuaraTro.Login.LoginStore.GetLogin(Owner, Strings.ServerLoginTitle, Global.Get().Icon, "WCS", ref loginUsername, ref password, true))
                    {
                        CloseExportWaitForm();
                        return;
                    }

                    if (loginUsername != username)
                        dev.Parameters.GetParameter<Username>().CastedValue = loginUsername;

                    var maxDate = DateTime.Now;
                    ServerSyncResult exportSuccess = ServerSyncResult.Unknown;
                    bool threadFinished = false;
                    Thread thrExportToServer = new Thread(() =>
                    {
                        try
                        {
                            try
                            {
                                exportSuccess = dev.EventLogStoreV3.ExportToServer(dev, serverAddress, loginUsername, password, mSendEventsToWCSMinDate, DateTime.MaxValue);
                            }
                            catch
                            {
                                exportSuccess = ServerSyncResult.SendingFailed;
                            }
                        }
                        finally
                        {
                            CloseExportWaitForm();
                            threadFinished = true;
                        }
                    }) { IsBackground = true, Name = "event export wcs" };
                    thrExportToServer.Start();
                    mExportWaitForm = new PassiveWaitForm(Strings.EventLogExportMessage, Strings.EventLogExportCaption);
                    // The wait form opens only if, inside the GUI-thread call, the export thread
                    // has neither ended nor closed the form. ShowDialog then returns after the
                    // thread's CloseExportWaitForm.
                    bool threadAlive = thrExportToServer.IsAlive;
                    Owner.Invoke(new MethodInvoker(
                        () =>
                        {
                            if (threadAlive && !threadFinished && mExportWaitForm != null)
                                mExportWaitForm.ShowDialog(Owner);
                        }));

                    if (exportSuccess == ServerSyncResult.OK)
                    {
                        // The next export starts at the time captured before this one, so events
                        // added during the export are sent again next time.
                        mSendEventsToWCSMinDate = maxDate;
                        QuaraTro.Login.LoginStore.SetPasswordForUser("WCS", loginUsername, password);
                        if (!mSynchronizedServerEventsOnConnect)
                            break;

                        dev.ServerSynchronisationDate = maxDate;
                        return;
                    }
                    else if (exportSuccess == ServerSyncResult.LoginFailed)
                    {
                        QuaraTro.Login.LoginStore.ClearUserLogin("WCS", loginUsername);
                        continue;
                    }
                    else
                    {
                        DialogResult dr2 = mShowMessageBox(string.Format(Strings.ErrorWriteEventsToServerFailedFormat, serverAddress), Strings.WriteEventLogCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                        if (dr2 != DialogResult.Retry)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The flag set here is cleared only after SendEventsToServer returns on the GUI thread.
        /// </summary>
        private void AsyncSendEventsToServer()
        {
            // already pending event export to WCS? => return
            if (mAsyncSendingEventsToWCS)
                return;

            // we are still connected, but right after changing into Setup. this either means
            // that we only changed to Setup to configure something and changed back to Ready afterwards.
            // that's why we wait a bit before starting to export the events to wcs.
            // however if we then disconnected during this time, it will cause an error and we get
            // disconnected anyways, so it doesn't matter.
            // this delay also gives room for firing possible assitant history events.
            mAsyncSendingEventsToWCS = true;

            ThreadStart thrStart = new ThreadStart(() =>
            {
                Thread.Sleep(500);
                // Polls in 50 ms steps while the ping-pong error dialog is open, so the export
                // question comes only after that dialog is answered.
                while (mIsErrorPingPongDialogOpen == true)
                    Thread.Sleep(50);
                if (mAsyncSendingEventsToWCS == false)
                    return; // user disconnected during sleep => abort
                Invoker.BeginInvoke((MethodInvoker)(() =>
                {
                    SendEventsToServer();
                    mAsyncSendingEventsToWCS = false;
                }));
            });
            Thread thr = new Thread(thrStart) { IsBackground = true, Name = "Async Event Log To WCS" };
            thr.Start();
        }

        /// <summary>
        /// Transfers a named event log file and imports only events from minDate on. It returns the
        /// received length in bytes, or -1 when the user cancels the transfer or the import fails.
        /// On an import error the user may delete the file on the central with a single 30 s
        /// attempt, and a nonzero file system status is shown by name.
        /// </summary>
        private int LoadEventsFromDeviceFile(string filename, DateTime minDate)
        {
            bool success;
            string errorMessage;
            FileTransferForm ftf;
            Base dev = Program.DataManager.Device;
            do
            {
                success = false;
                errorMessage = string.Empty;
                ftf = new FileTransferForm(CommunicationManager, Owner);
                MemoryStream elstr = new MemoryStream();
                Owner.Invoke(new MethodInvoker(() =>
                {
                    try
                    {
                        success = ftf.Receive(filename, elstr);
                        if (!success)
                            errorMessage = ftf.GetErrorMessage();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        errorMessage = ex.Message;
                    }
                }));
                if (success)
                {
                    byte[] filebuffer = elstr.ToArray();
                    List<int> errorBytes = new List<int>();
                    List<int> errorPackets = new List<int>();
                    bool mresult = (bool)Owner.Invoke(new Func<bool>(() =>
                    {
                        try
                        {
                            dev.EventLogStoreV3.ImportBinary(dev, filebuffer, errorBytes, errorPackets, true, minDate);
                            printImportWarnings(errorBytes, errorPackets);
                        }
                        catch (Exception ex)
                        {
                            DialogResult dr2 = mShowMessageBox(String.Format(Strings.EventLogImportError, ex.Message), Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                            if (dr2 == DialogResult.Yes)
                            {
                                var noret = new RetryHandlerNever();
                                var fileop = _commManager.SendAndReceive<FileOperations>(FileOperations.Delete((FileName)filename), 30000, noret);
                                if (fileop.FieldStatus != 0)
                                    mShowMessageBox(FileSystemError.GetErrorName(fileop.FieldStatus), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return false;
                        }
                        return true;
                    }));
                    if (!mresult)
                        return -1;

                    return (int)elstr.Length;
                }
                DialogResult dr = mShowMessageBox(string.IsNullOrEmpty(errorMessage) ? Data.Strings.FileTransferErrorRetry : errorMessage, Strings.Error, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
                if (dr != DialogResult.Retry)
                    break;
            } while (true);
            return -1;
        }


        /// <summary>
        /// Joins offsets with a comma and space; for example, [3, 17] gives "3, 17".
        /// </summary>
        private string formatOffsetList(List<int> list)
        {
            return string.Join(", ", from si in list select si.ToString());
        }

        private void printImportWarnings(List<int> errorBytes, List<int> errorPackets)
        {
            // do nothing as there is nobody interessted in this information
        }

        /// <summary>
        /// Compares the central's ConfigCRC with the project. A project loaded from the central, or
        /// one the user did not edit, is compared through its stored CRC parameter. An edited
        /// project is compared through a CRC computed from its current data. On a mismatch, Yes
        /// compares the projects, No writes the PC project after a second confirmation, and Cancel
        /// refuses the central.
        /// </summary>
        private bool CheckConfigCrc(bool isLoadedFromDeviceSD, bool isDirty)
        {
            var dev = Program.DataManager.Device;
            var crcPar = dev.Parameters.GetParameter<ConfigCRC>();
            ushort crcPC = crcPar.CastedValue;
            ParameterRead prd = CommunicationManager.SendAndReceive<ParameterRead>(new ParameterRead(crcPar));
            ConfigCRC crcDevPar = new ConfigCRC();
            crcDevPar.DeviceValue = prd.FieldData;
            ushort crcDev = crcDevPar.CastedValue;
            ushort crcCalculated = dev.GetCRC();
            System.Console.WriteLine("CRC: PC {0} ({2}), Device {1}", crcPC, crcCalculated, crcDev);
            if ((isLoadedFromDeviceSD || !isDirty) ? crcDev != crcPC : crcDev != crcCalculated)
            {
                DialogResult dr = mShowMessageBox(Strings.WarningConfigMismatch, Global.Get().FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                switch (dr)
                {
                    case DialogResult.No:
                        dr = mShowMessageBox(Strings.WarningConfirmUsePCData, Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dr != DialogResult.Yes)
                            return false;
                        return WriteProjectToDevice();
                    case DialogResult.Yes:
                        if (!ChooseProjectToUse(isLoadedFromDeviceSD))
                            return false;
                        break;
                    case DialogResult.Cancel:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the GUI thread. It reconstructs the central's project from EEPROM and shows it
        /// beside the current one, labelled SD card when the current one came from the central.
        /// Choosing PC writes the current project. Choosing Device makes the reconstructed project
        /// current under the default name with spaces removed, then runs SaveAs. Any other choice
        /// or a closed dialog returns false.
        /// </summary>
        private bool ChooseProjectToUse(bool isLoadedFromDeviceSD)
        {
            if (Owner.InvokeRequired)
                return (bool)Owner.Invoke(new Func<bool>(() => ChooseProjectToUse(isLoadedFromDeviceSD)));
            Base dev = null;
            var pr = new ProjectReconstructionForm(CommunicationManager, Owner, false);
            if (pr.ReconstructProject())
                dev = pr.GetReconstructedDevice();
            if (dev == null)
            {
                mShowMessageBox(Strings.ErrorFailedToReadProjectFromDevice, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            ProjectComparisonForm projCompForm = new ProjectComparisonForm(Program.DataManager.Device, (isLoadedFromDeviceSD ? ProjectComparisonForm.ProjectSource.SDCard : ProjectComparisonForm.ProjectSource.PC), dev, ProjectComparisonForm.ProjectSource.EEPROM);
            var pcResult = projCompForm.ShowDialog();
            if (pcResult != DialogResult.OK)
                return false;
            switch (projCompForm.GetSelectedProject())
            {
                case ProjectComparisonForm.SelectedProject.PC:
                    if (!WriteProjectToDevice())
                        return false;
                    break;
                case ProjectComparisonForm.SelectedProject.Device:
                    Program.DataManager.Device = dev;
                    Program.DataManager.FileName = string.Format(Data.Strings.FileNameUnsavedFormat, Global.Get().FileExtension).Replace(" ", String.Empty);
                    Program.DataManager.FileNameSet = false;
                    Program.UpdateDeviceIsHome(true);
                    Program.DataManager.SaveAs();
                    break;
                default: // none is valid!
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A project serial of 0 is accepted without asking. On a mismatch, for example project
        /// 1234 and central 5678, Yes writes the project to the central under the central's serial
        /// and offers to clear its event log. No takes the project from the central, loading it
        /// unless that already happened, falling back to EEPROM reconstruction, and then checks the
        /// home edition. The central's physical id is stored in the project on every successful
        /// path.
        /// </summary>
        private bool CheckSerialNumber(uint serialNumber, bool fileFromDevice)
        {
            Base dev = Program.DataManager.Device;
            var snp = dev.Parameters.GetParameter<SerialNumber>();
            if (snp.CastedValue != 0 && snp.CastedValue != serialNumber)
            {
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                {
                    string message = string.Format(Strings.WarningSerialMismatch, serialNumber, snp.CastedValue);
                    DialogResult dr = mShowMessageBox(message, Global.Get().FullName, buttons, MessageBoxIcon.Question);
                    switch (dr)
                    {
                        case DialogResult.Cancel:
                            break;
                        case DialogResult.No:
                            bool success = false;
                            if (!fileFromDevice)
                            {
                                success = LoadProjectFromDevice();
                                fileFromDevice = success;
                            }
                            if (!success)
                            {
                                if (mShowMessageBox(Strings.ErrorFailedToReadProjectFromDeviceRecover, Global.Get().FullName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error) != DialogResult.OK)
                                    return false;
                                if (!ReconstructProjectFromDeviceEEPROM())
                                {
                                    mShowMessageBox(Strings.UnableToReconstructProject, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }
                            }

                            if (!CheckHomeEditionDowngrade())
                                return false;

                            break;
                        case DialogResult.Yes:
                            {
                                uint serial = snp.CastedValue;
                                snp.CastedValue = serialNumber;
                                if (!WriteProjectToDevice())
                                {
                                    // A failed write restores the project's previous serial before
                                    // refusing the central.
                                    snp.CastedValue = serial;
                                    return false;
                                }
                                dr = mShowMessageBox(Strings.ConfirmEventLogReset, Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                                if (dr == DialogResult.Yes)
                                    CommunicationManager.Send(new Reset(TELVENIA.Device.Connection.Commands.Reset.ResetFlags.ClearEventLog), 20000, new RetryHandlerLimited(2));
                            }
                            break;
                    }
                }
            }
            dev.CentralComponent.PhysicalId = serialNumber;
            return true;
        }

        /// <summary>
        /// In the home product, a project whose HomeEditionFeatures parameter is false ends the
        /// connection and refuses the central.
        /// </summary>
        private bool CheckHomeEditionDowngrade()
        {
            if (Program.ProductIsHome)
            {
                if (!Program.DataManager.Device.Parameters.GetParameter<HomeEditionFeatures>().CastedValue)
                {
                    DisconnectDuringConnect();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the central's FactorySettingsVersion. When it is 0xFFFF or older than the default,
        /// and the central's software is new enough, legacy EEPROM areas are flushed. Then every
        /// WriteDefaults default the central supports is written, the version is written to factory
        /// and current settings, and the per-version steps run. Afterwards every supported
        /// ReadFromDevice parameter is read into the project.
        /// </summary>
        private void UpdateSettings()
        {
            var dev = Program.DataManager.Device;

            // first call old methods, which are essential for backwards compatibility
            var fsvDefPar = dev.DefaultParameters.GetParameter<FactorySettingsVersion>();
            var fsvPar = dev.Parameters.GetParameter<FactorySettingsVersion>();
            ParameterRead prd = (CommunicationManager.SendAndReceive(new ParameterRead(fsvPar)) as ParameterRead);
            fsvPar.DeviceValue = prd.FieldData;
            if ((fsvPar.CastedValue == 0xFFFF) || (fsvPar.CastedValue < fsvDefPar.CastedValue))
            {
                if (dev.CommunicationManager.DiscoveryInformation.CentralSoftwareVersion >= dev.DefaultParametersMinVersion)
                {
                    var noret = new RetryHandlerNever();
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f00, 0x10, 0xFF, noret);    // old Revision Strings
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f10, 0x0C, 0xFF, noret);    // old Serial Numbers
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f20, 0x06, 0xFF, noret);    // old M11 F014 Delays
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f26, 0x01, 0x5A, noret);    // old M1B F008 Threshold Sabo
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f27, 0x01, 0xA5, noret);    // old M1B F008 Threshold unauthorized access
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f28, 0x08, 0xFF, noret);    // old M0F F004 Delays
                    Utilities.FlushEEPROM(CommunicationManager, 0x1f34, 0x0c, 0xFF, noret);    // old Leuchtdauer Teil 1 + 2

                    var pars = from dp in dev.DefaultParameters.Properties.Values.Cast<DeviceParameter>()
                               where (dp.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults) > 0
                               select dp;
                    foreach (var pdef in pars)
                    {
                        if (pdef.CheckMinimumVersion(CommunicationManager.DiscoveryInformation.CentralSoftwareVersion))
                            CommunicationManager.Send(new ParameterWrite(pdef, ParameterWrite.ParameterWriteFlags.FactorySettings));
                    }
                    CommunicationManager.Send(new ParameterWrite(fsvDefPar, TELVENIA.Device.Connection.Commands.ParameterWrite.ParameterWriteFlags.FactorySettings | ParameterWrite.ParameterWriteFlags.EndWrite));
                    CommunicationManager.Send(new ParameterWrite(fsvDefPar, TELVENIA.Device.Connection.Commands.ParameterWrite.ParameterWriteFlags.CurrentSettings | ParameterWrite.ParameterWriteFlags.EndWrite));

                    // 0xFFFF is treated as version 0, so every step from 0 up to the default
                    // version runs.
                    if (fsvPar.CastedValue == 0xFFFF)
                        fsvPar.CastedValue = 0;

                    // Runs once per version from the central's up to the default. For example,
                    // from 2 to a default of 6 it runs steps 2, 3, 4 and 5, and only step 4 writes
                    // FeatureBits and CentralFeatureBits.
                    for (ushort u = fsvPar.CastedValue; u < fsvDefPar.CastedValue; u++)
                    {
                        switch (u)
                        {
                            case 4:
                                CommunicationManager.Send(new ParameterWrite(dev.DefaultParameters.GetParameter<FeatureBits>()));
                                CommunicationManager.Send(new ParameterWrite(dev.DefaultParameters.GetParameter<CentralFeatureBits>()));
                                break;

                            default: // versions without changes
                                break;
                        }
                    }
                }
            }
            var noretl = new RetryHandlerLimited(2, 1000); // other components are slower
            var pars2 = from dp in dev.Parameters.Properties.Values.Cast<DeviceParameter>()
                        where (dp.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice) > 0
                        select dp;
            var keepStarting = dev.DeviceNeedsStartingOperation;
            foreach (var p in pars2)
            {
                if (p.CheckMinimumVersion(CommunicationManager.DiscoveryInformation.CentralSoftwareVersion))
                {
                    ParameterRead pr = null;
                    // Up to three attempts, each with a 1000 ms timeout. A reply with a foreign Id
                    // pauses one second before the next attempt, timeouts and AckCodeExceptions
                    // simply retry, and any other exception ends Connect.
                    for (byte u = 0; (u < 3) && (pr == null); u++)
                    {
                        try
                        {
                            pr = CommunicationManager.SendAndReceive<ParameterRead>(new ParameterRead(p), 1000, noretl);
                            if (pr != null && pr.FieldId != p.Id)
                            {
                                pr = null;
                                Thread.Sleep(1000); // #72134; retries did not help... wait a bit, so that communication might finish seperate frames. Else our device might send an unrequested error for the read command. A second read might close to the first might cause the problem seen in the bug.
                            }
                        }
                        catch (Exception ex)
                        {
                            if (!(ex is TimeoutException) && !(ex is AckCodeException))
                                throw;
                            pr = null;
                        }
                    }
                    try
                    {
                        // A parameter that could not be read keeps its project value. An Apply
                        // error is only shown, and the loop continues with the next parameter.
                        if (pr != null)
                        {
                            p.DeviceValue = pr.FieldData;
                            p.Apply();
                        }
                    }
                    catch (Exception e)
                    {
                        mShowMessageBox(e.Message, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            // Restores the flag to its value from before the reads, so applying device values does
            // not change it.
            dev.DeviceNeedsStartingOperation = keepStarting;

            {
                // always reset OptimizedTimingFlag to true ...
                OtherFlags p = dev.Parameters.GetParameter<OtherFlags>();
                // The central's current settings are written only when the OptimizedTimingPeriod
                // bit is missing; otherwise no frame is sent.
                if (!p.CastedValue.HasFlag(OtherFlags.ValueFlags.OptimizedTimingPeriod))
                {
                    p.CastedValue = (OtherFlags.ValueFlags)((byte)p.CastedValue | (byte)OtherFlags.ValueFlags.OptimizedTimingPeriod);
                    CommunicationManager.Send(new ParameterWrite(p, ParameterWrite.ParameterWriteFlags.CurrentSettings | ParameterWrite.ParameterWriteFlags.EndWrite));
                }
            }
        }

        #region update component status
        /// <summary>
        /// Unreachable participants get their status flags cleared on the GUI thread. Each
        /// reachable participant is then queried with a 2000 ms timeout and up to three retries.
        /// The reply is filtered by OpticalSignalFilter plus ReadOrWriteError before it is stored.
        /// Timeouts and acknowledge errors only advance the progress, and any other exception ends
        /// the dialog as failed. The dialog runs modally on the GUI thread, so this call blocks
        /// until it finishes.
        /// </summary>
        public void UpdateComponentStatus()
        {
            var rhl = new RetryHandlerLimited(3, 500);
            ProgressForm pf = new ProgressForm(progress =>
            {
                try
                {
                    var unreachable = Program.DataManager.Device.Components.Participants.Where(g => !g.Reachable).ToList();
                    progress.BeginInvoke(new MethodInvoker(() =>
                    {
                        foreach (var g in unreachable)
                            g.ComponentStatus.Flags = 0;
                    }));
                    var components = Program.DataManager.Device.Components.Participants.Where(m => m.Reachable).ToList();
                    progress.ProgressInit(0, components.Count());
                    progress.ProgressChanged(0);                    
                    foreach (var c in components)
                    {
                        var cs = new GetComponentStatus((LogId)c.Id);
                        try
                        {
                            var csr = CommunicationManager.SendAndReceive<GetComponentStatus>(cs, 2000, rhl);
                            var st = csr.FieldStatus;
                            st.Filter(Program.DataManager.Device.Parameters.GetParameter<OpticalSignalFilter>().CastedValue | ComponentStatus.ComponentStatusFlags.ReadOrWriteError);
                            progress.BeginInvoke(new MethodInvoker(() => { c.ComponentStatus.Flags = st.Flags; }));
                            progress.ProgressChanged(progress.CurrentProgress + 1);
                        }
                        catch (Exception ex)
                        {
                            if (!(ex is TimeoutException) && !(ex is AckCodeException))
                                throw;
                            progress.ProgressChanged(progress.CurrentProgress + 1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Small.PreserveStackTrace(ex);
                    progress.ProgressFinished(false, ex);
                    return;
                }
                progress.ProgressFinished(true);
            }) { Icon = Global.Get().Icon };
            Owner.Invoke(new MethodInvoker(() => { pf.ShowDialog(Owner); }));
        }

        #endregion


        /********************************************
         * Addidtional methods to improve start time
         ********************************************/ 
        private void EnableStaticFunction()
        {
            CommunicationManager.Send(SensorCall.SetStaticFunction(true));
            // do not wait for answer, because if we got here, everythin will be fine!
        }

        /// <summary>
        /// Called from Connect only when the project's CyclicRSSIMeasurement parameter is true. It
        /// waits three seconds first, then tries the disable action through Small.Retry and reports
        /// its messages as status text.
        /// </summary>
        private void DisableCyclicRSSIMeasurements()
        {
            Thread.Sleep(3000);

            QuaraTro.Utilities.Small.Retry(
                3,//retries
                () => CyclicRSSIEnablementAction.DisableCyclicRSSIMeasurements(
                    msg => RaiseStatusTextChanged(msg)
                )
            );            
        }      
        #endregion

        /// <summary>
        /// The flag is set before State so that, when the state handler runs, it treats the
        /// connection as established instead of forcing Disconnected.
        /// </summary>
        public void ForceSetConnected()
        {
            mDidSuccessfullyConnect = true;
            State = OperationalStatusValue.Connected;
        }

        #region properties
        /// <summary>
        /// Bit 0x01 is also the bit CommManagerFrameReceived and Central_StateChanged test. Bit
        /// 0x10 is the one WriteProjectToDevice checks before writing.
        /// </summary>
        public bool IsConnected { get { return (((uint)State & 0x01) > 0); } }
        public bool IsRunning { get { return (((uint)State & 0x10) > 0); } }
        public byte Counter
        {
            get { return _counter; }
            // Events fire only on a real change. For example, 3 to 0 raises CounterChanged and
            // then CounterReachedZero, and 0 to 0 raises nothing.
            private set
            {
                if (value == _counter)
                    return;
                _counter = value;
                CounterChangedEvent(_counter);
                if (_counter == 0)
                    CounterReachedZeroEvent();
            }
        }
        #endregion

        #region alive timer
        public void AliveTimerStart()
        {
            if (mAliveTimer.Enabled)
                return;
            mAliveTimer.Start();
        }
        public void AliveTimerStop()
        {
            mAliveTimer.Stop();
        }
        /// <summary>
        /// A running timer is stopped and started again, which postpones the next poll by a full
        /// minute. While stopped, for example during the elapsed handler's poll, only the retrigger
        /// flag is set.
        /// </summary>
        public void AliveTimerRetrigger()
        {
            if (mAliveTimer.Enabled)
            {
                AliveTimerStop();
                AliveTimerStart();
                return;
            }
            mAliveRetriggerWhileProcessingElapsed = true;
        }

        /// <summary>
        /// While the communication thread is not in Normal mode the timer keeps running, and the
        /// next tick tries again. During a general reset the handler returns with the timer
        /// stopped. A failed poll with no retrigger and no open dialog drops the state and shows
        /// the dialog, without restarting the timer. Otherwise the timer restarts.
        /// </summary>
        private void AliveAliveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!IsConnected)
                return;

            // only send alive teleframe, if thread is in standard mode
            if (CommunicationManager.Thread.Mode == CommunicationThread.TransferMode.Normal)
            {
                AliveTimerStop(); // avoid nested handling of elapsed
                if (Program.DataManager.Device.GeneralResetInProgress)
                    return;
                mAliveRetriggerWhileProcessingElapsed = false;
                try
                {
                    // Up to five retries of 5000 ms each before the poll counts as failed.
                    CommunicationManager.SendAndReceive(new OperationalStatus(), new RetryHandlerLimited(5, 5000));
                }
                catch (Exception)
                {
                    if (!mAliveRetriggerWhileProcessingElapsed)
                        if (!mIsErrorPingPongDialogOpen)
                        {
                            State = OperationalStatusValue.Disconnected;
                            AsyncShowErrorPingPongDialog();
                            return;
                        }
                }
                AliveTimerStart();
            }
        }

        /// <summary>
        /// The flag is set synchronously so a second failure cannot queue another dialog. A
        /// background thread waits 500 ms and then posts the dialog to the GUI thread. The flag
        /// clears once the user answers, and Yes raises Reconnect.
        /// </summary>
        private void AsyncShowErrorPingPongDialog()
        {
            if (mIsErrorPingPongDialogOpen == true)
                return;
            mIsErrorPingPongDialogOpen = true;
            ThreadStart thrStart = new ThreadStart(() =>
            {
                Thread.Sleep(500);
                Invoker.BeginInvoke((MethodInvoker)(() =>
                {
                    DialogResult dr = mShowMessageBox(Strings.ErrorPingPongTimeout, Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    mIsErrorPingPongDialogOpen = false;
                    if (dr == DialogResult.Yes)
                        RaiseReconnect();
                }));
            });
            Thread thr = new Thread(thrStart) { IsBackground = true, Name = "Error Ping Pong Dialog" };
            thr.Start();
        }
        #endregion

        #region demo
        private bool CheckDemoStatus()
        {
            // Without demo activation information the check counts as passed.
            if (Program.ActivationInfo.Demo == null)
                return true;
            return Program.ActivationInfo.Demo.CheckDemoStatus();
        }
        /// <summary>
        /// Checks in order: connected, demo expired, communication thread in Normal mode, then the
        /// state mask. For example, state 0x01 masked with 0x12 gives 0, so the check waits. Only
        /// when all checks pass is the expiry shown and the connection ended.
        /// </summary>
        private void mDemoCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!IsConnected)
                return;
            if (CheckDemoStatus())
                return;
            if (CommunicationManager.Thread.Mode != CommunicationThread.TransferMode.Normal)
                return; // skip, it will be done later
            if (((uint)State & 0x12) == 0)
                return; // wait till ready or sim
            mShowMessageBox(Strings.ErrorDemoExpired, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Disconnect();
        }
        #endregion

        /// <summary>
        /// With bit 0x01 set after a successful connect, bit 0x40 stops the alive timer and its
        /// absence starts it. A connected state with no connect in progress, post-connect or
        /// completed connect is forced back to Disconnected. Leaving the connected bit stops the
        /// timer, clears mDidSuccessfullyConnect and, if it had been set, schedules the event
        /// export.
        /// </summary>
        private void Central_StateChanged(OperationalStatusValue state)
        {
            if (((uint)state & 0x01) > 0)
            {
                if (mDidSuccessfullyConnect)
                {
                    if (((uint)state & 0x40) > 0)
                        AliveTimerStop();
                    else
                        AliveTimerStart();
                }
                else
                {
                    // Setting Disconnected here runs this handler again through the disconnected
                    // branch. mDidSuccessfullyConnect is false there, so no export is scheduled.
                    if (!mIsConnecting && !mPostConnect)
                        State = OperationalStatusValue.Disconnected;
                }
            }
            else
            {
                AliveTimerStop();
                bool wasConnected = mDidSuccessfullyConnect;
                mDidSuccessfullyConnect = false;
                if (wasConnected)
                { 
                    AsyncSendEventsToServer();
                }
            }
        }
    }
}
