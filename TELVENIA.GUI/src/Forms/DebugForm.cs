/*
 * Gives a debug window for watching and driving the device connection. The communication manager's
 * log events arrive on any thread, are marshalled to the UI thread, formatted as text and added to
 * mLogQueue by LogText; dumpLogTimer later drains that queue as one coloured RTF chunk into
 * logBox. The user can also parse a byte template into a Frame and send it either straight through
 * the communication manager or through a WCS server connection, force or request operational
 * states, and manage a list of reusable templates. The debug-only controls are toggled by typing a
 * passcode into the focused log box. Option values are loaded from user settings when the form
 * loads and saved when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MiscUtil.Conversion;
using QuaraTro.Controls;
using QuaraTro.Login;
using QuaraTro.Utilities;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.Wcs;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Properties;
using TELVENIA.GUI.States.Manager;
using WcsClientApi;
using WcsShare.ResponseHandling.Exceptions;
using Connection = WcsClientApi.Connection;
using Converter = QuaraTro.Utilities.Converter;
using MessageBox = System.Windows.Forms.MessageBox;
using Serialization = QuaraTro.Utilities.Serialization;
using SettingsW54GUI = TELVENIA.GUI.Properties.Settings;

namespace TELVENIA.GUI.Forms
{
    public partial class DebugForm : Form
    {
        /// <summary>
        /// Snapshot of the form's option checkboxes and numeric fields, stored as one serialized
        /// string in the user settings. Create reads the controls and Apply writes them back, so a
        /// new option must be added to both methods and as a property here, or it will not
        /// round-trip.
        /// </summary>
        [Serializable]
        public class DebugFormSettings
        {
            public bool HexDump { get; set; }
            public bool SendHex { get; set; }
            public bool TimeStamp { get; set; }
            public bool Millisec { get; set; }
            public bool AutoScroll { get; set; }
            public bool LimitLines { get; set; }
            public bool LogAcks { get; set; }
            public bool LogBlocks { get; set; }
            public bool ZeroXPrefix { get; set; }
            public bool LogExceptions { get; set; }
            public bool LogStack { get; set; }
            public bool WordWrap { get; set; }
            public decimal Retry { get; set; }
            public decimal Timeout { get; set; }
            public decimal PreSendWait { get; set; }

            /// <summary>
            /// Assigns the controls in field order. Setting preSendWaitUpDown.Value raises its
            /// ValueChanged handler when the value changes, which writes the value on to the
            /// device's communication manager. A NumericUpDown throws when given a value outside
            /// its Minimum..Maximum, which stops Apply partway and leaves the earlier controls
            /// already set.
            /// </summary>
            public void Apply(DebugForm form)
            {
                form.hexDumpCheckBox.Checked = HexDump;
                form.sendHexCheckbox.Checked = SendHex;
                form.timeStampCheckBox.Checked = TimeStamp;
                form.millisecCheckBox.Checked = Millisec;
                form.autoScrollCheckBox.Checked = AutoScroll;
                form.limitLineCountCheckBox.Checked = LimitLines;
                form.logAcksCheckBox.Checked = LogAcks;
                form.logBlocksCheckBox.Checked = LogBlocks;
                form.zeroXPrefixCheckBox.Checked = ZeroXPrefix;
                form.logExceptionsCheckBox.Checked = LogExceptions;
                form.logStackCheckBox.Checked = LogStack;
                form.wordWrapCheckBox.Checked = WordWrap;
                form.retryUpDown.Value = Retry;
                form.timeoutUpDown.Value = Timeout;
                form.preSendWaitUpDown.Value = PreSendWait;
            }

            /// <summary>
            /// Reads the current state of every persisted control into a new instance; SaveSettings
            /// calls this when the form closes.
            /// </summary>
            public static DebugFormSettings Create(DebugForm form)
            {
                return new DebugFormSettings
                {
                    HexDump = form.hexDumpCheckBox.Checked,
                    SendHex = form.sendHexCheckbox.Checked,
                    TimeStamp = form.timeStampCheckBox.Checked,
                    Millisec = form.millisecCheckBox.Checked,
                    AutoScroll = form.autoScrollCheckBox.Checked,
                    LimitLines = form.limitLineCountCheckBox.Checked,
                    LogAcks = form.logAcksCheckBox.Checked,
                    LogBlocks = form.logBlocksCheckBox.Checked,
                    ZeroXPrefix = form.zeroXPrefixCheckBox.Checked,
                    LogExceptions = form.logExceptionsCheckBox.Checked,
                    LogStack = form.logStackCheckBox.Checked,
                    WordWrap = form.wordWrapCheckBox.Checked,
                    Retry = form.retryUpDown.Value,
                    Timeout = form.timeoutUpDown.Value,
                    PreSendWait = form.preSendWaitUpDown.Value
                };
            }
        }

        /// <summary>
        /// Selects the prefix and colour of a log line in dumpLogTimer_Tick: Receive is written as
        /// "RX" in colour 2 (red), Transmit as "TX" in colour 3 (blue), and any other value as "ST"
        /// in colour 1 (grey).
        /// </summary>
        public enum LogDirection
        {
            /// <summary>
            /// Used for status text, exceptions and frames sent through WCS, which all carry no
            /// wire direction.
            /// </summary>
            None = 0,
            Receive,
            Transmit
        }

        /// <summary>
        /// Sequence of key characters that must be typed in order into the focused logBox;
        /// DebugForm_KeyPress toggles the debug controls once the last character matches.
        /// </summary>
        private static readonly char[] sDebugControlsPasscode = "~DEBUGCONTROLS".ToCharArray();

        /// <summary>
        /// These RGB values are the same as entries 2 and 3 of the RTF colour table built in
        /// dumpLogTimer_Tick.
        /// </summary>
        private readonly Color _logTextRXColor = Color.FromArgb(255, 0, 0);
        private readonly Color _logTextTXColor = Color.FromArgb(0, 0, 255);
        /// <summary>
        /// Pending log lines with their direction. LogText appends and dumpLogTimer_Tick drains the
        /// list. Every shown caller reaches LogText on the UI thread, and the Windows Forms timer
        /// ticks on that thread too, so the list is never touched by two threads at once.
        /// </summary>
        private List<Tuple<LogDirection, string>> mLogQueue = new List<Tuple<LogDirection, string>>();

        private readonly MainForm _mainForm;
        private readonly StateManagerCentral _stateManager;
        private readonly Manager _dataManager;

        /// <summary>
        /// Current toggle state of the debug controls. It starts false, so the first completed
        /// passcode calls SetDebugControlsEnabled(true).
        /// </summary>
        private bool mDebugControlsEnabled;
        /// <summary>
        /// Window title as the designer set it, kept so updateFileName can append the file name
        /// each time without stacking earlier suffixes.
        /// </summary>
        private String mOriginalText;

        /// <summary>
        /// WCS user name, cached across sends. It is seeded from the device's Username parameter on
        /// first use and may be changed by LoginStore.GetLogin through its ref argument.
        /// </summary>
        private String mWCSLoginUser;

        /// <summary>
        /// Index of the next passcode character expected; it is reset to 0 on any mismatch, after a
        /// full match and when the form closes.
        /// </summary>
        private int mDebugControlsPasscodePos;

        #region Initialization

        /// <summary>
        /// Builds the controls and stores the collaborators. It also subscribes to the main form's
        /// FormClosed event so that this window closes together with it.
        /// </summary>
        public DebugForm(MainForm mainForm, StateManagerCentral stateManager, Manager dataManager)
        {
            InitializeComponent();
            Icon = QuaraTro.Product.Global.Get().Icon;

            _mainForm = mainForm;
            _stateManager = stateManager;
            _dataManager = dataManager;
            // Replaces the Limit that the designer gave the countdown bar.
            countdownBar.Limit = 147656;

            // Must run after InitializeComponent, because the designer assigns Text from
            // resources.
            mOriginalText = Text;
            updateFileName();

            _mainForm.FormClosed += mainForm_FormClosed;

            // Hides the button that fills the log with test lines.
            bFill.Visible = false;
        }

        /// <summary>
        /// Removes the same handler that DebugFormFormClosing already removes; removing a handler
        /// that is no longer subscribed has no effect.
        /// </summary>
        ~DebugForm()
        {
            _mainForm.FormClosed -= mainForm_FormClosed;
        }

        /// <summary>
        /// The main form can close from another thread, so the call is re-run synchronously on this
        /// form's UI thread before Close is called.
        /// </summary>
        private void mainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => mainForm_FormClosed(sender, e)));
                return;
            }

            Close();
        }

        /// <summary>
        /// Bails out by closing the form when there is no communication manager, before any event
        /// is subscribed. This is so FormClosing has nothing to detach apart from the handlers
        /// attached in the constructor.
        /// </summary>
        private void DebugFormLoad(object sender, EventArgs e)
        {
            if (_stateManager == null || _stateManager.CommunicationManager == null)
            {
                Close();
                return;
            }
            // Settings are applied before the log events are hooked up, so the hex dump, ack and
            // block filters are already in effect for the first events.
            LoadSettings();

            // This set of ten subscriptions is mirrored exactly by the removals in
            // DebugFormFormClosing; add or remove a handler in both places.
            _stateManager.CommunicationManager.LogText += CommunicationManager_LogText;
            _stateManager.CommunicationManager.LogFrameReceived += CommunicationManagerLogFrameReceived;
            _stateManager.CommunicationManager.LogFrameSent += CommunicationManagerLogFrameSent;
            _stateManager.CommunicationManager.LogAckCodeReceived += CommunicationManagerLogAckCodeReceived;
            _stateManager.CommunicationManager.LogAckCodeSent += CommunicationManagerLogAckCodeSent;
            _stateManager.CommunicationManager.LogCorruptDataReceived += CommunicationManagerLogCorruptDataReceived;
            _stateManager.CommunicationManager.LogExceptionCaught += CommunicationManagerLogExceptionCaught;
            _stateManager.CommunicationManager.LogBlockReceived += CommunicationManager_LogBlockReceived;
            _stateManager.CommunicationManager.LogBlockSent += CommunicationManager_LogBlockSent;
            _stateManager.CommunicationManager.FrameReceived += CommunicationManager_FrameReceived;

            _dataManager.PropertyChanged += _dataManager_PropertyChanged;

            _stateManager.StateChanged += StateManagerStateChanged;
            // Called once by hand so the state checkboxes show the current state without waiting
            // for the next change.
            StateManagerStateChanged(_stateManager.State);
            // Runs after LoadSettings, so if the saved PreSendWait already reached the device
            // through the ValueChanged handler, this reads that same value back. Otherwise it
            // shows the device's current value.
            preSendWaitUpDown.Value = _dataManager.Device.CommunicationManager.PreSendTimeoutMilliseconds;

            DoubleBuffered = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Invoke is synchronous here, so the raising thread waits until the title has been updated
        /// on the UI thread.
        /// </summary>
        void _dataManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => _dataManager_PropertyChanged(sender, e)));
                return;
            }

            // Only these three property names refresh the title; all other property changes are
            // ignored.
            if (e.PropertyName == "FileName" || e.PropertyName == "FileNameSet" || e.PropertyName == "IsDirty")
            {
                updateFileName();
            }
        }

        /// <summary>
        /// The result is mOriginalText followed by the data manager's file name in parentheses: for
        /// example, a title of "X" and a file name of "a.dat" give "X (a.dat)".
        /// </summary>
        private void updateFileName()
        {
            Text = String.Format("{0} ({1})", mOriginalText, _dataManager.FileName);
        }

        /// <summary>
        /// Undoes the subscriptions made in DebugFormLoad and the constructor, then persists the
        /// option controls.
        /// </summary>
        private void DebugFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Ensures a half-typed passcode does not carry over to a later session of the form.
            mDebugControlsPasscodePos = 0;

            if (_stateManager != null)
            {
                _stateManager.StateChanged -= StateManagerStateChanged;
                if (_stateManager.CommunicationManager != null)
                {
                    _stateManager.CommunicationManager.LogText -= CommunicationManager_LogText;
                    _stateManager.CommunicationManager.LogFrameReceived -= CommunicationManagerLogFrameReceived;
                    _stateManager.CommunicationManager.LogFrameSent -= CommunicationManagerLogFrameSent;
                    _stateManager.CommunicationManager.LogAckCodeReceived -= CommunicationManagerLogAckCodeReceived;
                    _stateManager.CommunicationManager.LogAckCodeSent -= CommunicationManagerLogAckCodeSent;
                    _stateManager.CommunicationManager.LogCorruptDataReceived -= CommunicationManagerLogCorruptDataReceived;
                    _stateManager.CommunicationManager.LogExceptionCaught -= CommunicationManagerLogExceptionCaught;
                    _stateManager.CommunicationManager.LogBlockReceived -= CommunicationManager_LogBlockReceived;
                    _stateManager.CommunicationManager.LogBlockSent -= CommunicationManager_LogBlockSent;
                    _stateManager.CommunicationManager.FrameReceived -= CommunicationManager_FrameReceived;
                }
            }

            _dataManager.PropertyChanged -= _dataManager_PropertyChanged;
            // A closed window no longer follows the main form (its handle is gone then).
            _mainForm.FormClosed -= mainForm_FormClosed;

            // Called last, while the controls still hold the user's choices.
            SaveSettings();
        }

        /// <summary>
        /// Copies the chosen template into the data box and focuses it, so Enter sends it right
        /// away.
        /// </summary>
        private void TemplateComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            dataTextBox.Text = (string)templateComboBox.SelectedItem;
            dataTextBox.Focus();
        }

        private void SendButtonClick(object sender, EventArgs e)
        {
            Send(false);
        }

        /// <summary>
        /// Same parsing and checks as the Send button, but the frame goes out through the WCS
        /// server instead of the local communication manager.
        /// </summary>
        private void bSendViaWCS_Click(object sender, EventArgs e)
        {
            Send(true);
        }

        /// <summary>
        /// Enter in the data box always sends directly, never through WCS.
        /// </summary>
        private void DataTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Send(false);
            }
        }

        /// <summary>
        /// ConnStream being null is treated as "closed"; a message is shown only after CloseStream
        /// has been called.
        /// </summary>
        private void CloseStreamButtonClick(object sender, EventArgs e)
        {
            if (_mainForm.ConnStream == null)
            {
                MessageBox.Show("Already closed!");
                return;
            }

            _mainForm.CloseStream();

            MessageBox.Show("Stream closed.");
        }

        /// <summary>
        /// A message is shown only when OpenStream reports success; a failed open shows nothing
        /// here.
        /// </summary>
        private void OpenStreamButtonClick(object sender, EventArgs e)
        {
            if (_mainForm.ConnStream != null)
            {
                MessageBox.Show("Already opened!");
                return;
            }

            bool ok = _mainForm.OpenStream();
            if (ok)
            {
                MessageBox.Show("Stream opened!");
            }
        }

        private void LogBoxVScroll(object sender, EventArgs e)
        {
        }

        private void ClearButtonClick(object sender, EventArgs e)
        {
            logBox.Clear();
        }

        /// <summary>
        /// Event from the communication side, possibly on a worker thread. BeginInvoke queues the
        /// same call on the UI thread without making the sender wait.
        /// </summary>
        private void CommunicationManager_LogText(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManager_LogText(text)));
                return;
            }

            LogText(LogDirection.None, text + Environment.NewLine);
        }

        /// <summary>
        /// Any exception, whether from BeginInvoke or from logging the frame, is swallowed here so
        /// it cannot reach the raising thread.
        /// </summary>
        private void CommunicationManagerLogFrameReceived(Frame frame)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => CommunicationManagerLogFrameReceived(frame)));
                    return;
                }

                LogFrame(LogDirection.Receive, frame);
            }
            catch (Exception) { }
        }

        private void CommunicationManagerLogFrameSent(Frame frame)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManagerLogFrameSent(frame)));
                return;
            }

            LogFrame(LogDirection.Transmit, frame);
        }

        /// <summary>
        /// The logBlocksCheckBox filter is checked after marshalling, on the UI thread, and before
        /// any formatting is done.
        /// </summary>
        private void CommunicationManager_LogBlockReceived(byte[] block, byte sum)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManager_LogBlockReceived(block, sum)));
                return;
            }

            if (!logBlocksCheckBox.Checked)
            {
                return;
            }

            LogBlock(LogDirection.Receive, block, sum);
        }

        private void CommunicationManager_LogBlockSent(byte[] block, byte sum)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManager_LogBlockSent(block, sum)));
                return;
            }

            if (!logBlocksCheckBox.Checked)
            {
                return;
            }

            LogBlock(LogDirection.Transmit, block, sum);
        }

        private void CommunicationManagerLogAckCodeReceived(AckCode code)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManagerLogAckCodeReceived(code)));
                return;
            }

            LogAckCode(LogDirection.Receive, code);
        }

        private void CommunicationManagerLogAckCodeSent(AckCode code)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManagerLogAckCodeSent(code)));
                return;
            }

            LogAckCode(LogDirection.Transmit, code);
        }

        /// <summary>
        /// Same marshalling pattern as the ack handlers above, for block-transfer ack codes, which
        /// are routed to LogBlockAckCode.
        /// </summary>
        private void CommunicationManager_LogBlockAckCodeReceived(TELVENIA.Device.Connection.Commands.BlockTransfer.AckCode code)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManager_LogBlockAckCodeReceived(code)));
                return;
            }

            LogBlockAckCode(LogDirection.Receive, code);
        }

        private void CommunicationManager_LogBlockAckCodeSent(TELVENIA.Device.Connection.Commands.BlockTransfer.AckCode code)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManager_LogBlockAckCodeSent(code)));
                return;
            }

            LogBlockAckCode(LogDirection.Transmit, code);
        }

        private void CommunicationManagerLogCorruptDataReceived(TELVENIA.Device.Connection.CommunicationThread.CorruptDataInfo info, byte[] data)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManagerLogCorruptDataReceived(info, data)));
                return;
            }

            LogCorruptData(LogDirection.Receive, info, data);
        }

        private void CommunicationManagerLogExceptionCaught(Exception ex)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => CommunicationManagerLogExceptionCaught(ex)));
                return;
            }

            LogException(ex);
        }

        /// <summary>
        /// Watches every received frame, not only the logged ones, to drive the countdown bar.
        /// </summary>
        private void CommunicationManager_FrameReceived(Frame frame)
        {
            long remain;
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => CommunicationManager_FrameReceived(frame)));
                    return;
                }

                // For this command code, the bar's Remaining value is logged as an RX line and the
                // bar is then restarted: for example, Remaining 1200 gives "Remaining cycle time
                // is 1200 ms".
                if (frame.CommandCode == 38)
                {
                    remain = countdownBar.Remaining;
                    LogText(LogDirection.Receive, String.Format("Remaining cycle time is {0} ms", remain) + Environment.NewLine);
                    countdownBar.Reset();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reflects a flag-combined operational state in the eight checkboxes. SetBtnClick does the
        /// reverse mapping.
        /// </summary>
        private void StateManagerStateChanged(OperationalStatusValue state)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => StateManagerStateChanged(state)));
                return;
            }

            // Each checkbox is checked only when its flag's bit is set in the 16-bit state. For
            // example, Connected|Ready checks conCheck and rdyCheck and clears the other six.
            conCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Connected) > 0;
            rdyCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Ready) > 0;
            regCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Registering) > 0;
            sopCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.StartingOp) > 0;
            runCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Running) > 0;
            sdnCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Shutdown) > 0;
            mntCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Maintenance) > 0;
            dcmCheck.Checked = ((ushort)state & (ushort)OperationalStatusValue.Decommissoned) > 0;
        }

        #endregion

        /// <summary>
        /// Parses dataTextBox into bytes, builds a Frame, asks for confirmation for one specific
        /// payload pattern, records the template and then sends. Any parse, size or send exception
        /// is shown in a message box and nothing is sent.
        /// </summary>
        private void Send(bool viaWCS)
        {
            string template = dataTextBox.Text;
            // Tokens are separated by spaces or commas; for example, "0x12, 0x3456 7" gives the
            // three tokens "0x12", "0x3456" and "7".
            string[] parts = template.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<byte> data = new List<byte>();
            try
            {
                foreach (var part in parts)
                {
                    // An empty hexValue means the token is parsed as decimal further down. A "0x"
                    // prefix forces hex even when sendHexCheckbox is off, while a bare "0x" of
                    // length 2 is not treated as prefixed.
                    string hexValue = "";
                    if (part.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase) && part.Length >= 3)
                    {
                        hexValue = part.Substring(2);
                    }
                    else if (sendHexCheckbox.Checked)
                    {
                        hexValue = part;
                    }
                    if (hexValue.Length > 0)
                    {
                        // The number of hex digits sets how many bytes the token yields: 1–2
                        // digits give 1 byte, 3–4 give 2 bytes and 5–8 give 4 bytes.
                        switch (hexValue.Length)
                        {
                            case 1:
                            case 2:
                                data.Add(Byte.Parse(hexValue, NumberStyles.HexNumber));
                                break;
                            // Written little-endian: "0x1234" adds 0x34 then 0x12, and "0x123"
                            // adds 0x23 then 0x01.
                            case 3:
                            case 4:
                                data.AddRange(EndianBitConverter.Little.GetBytes(UInt16.Parse(hexValue, NumberStyles.HexNumber)));
                                break;
                            // Padded to four little-endian bytes: "0x12345" adds 0x45, 0x23, 0x01,
                            // 0x00.
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                                data.AddRange(EndianBitConverter.Little.GetBytes(UInt32.Parse(hexValue, NumberStyles.HexNumber)));
                                break;
                            // Anything longer than 8 hex digits is rejected; the message is shown
                            // by the catch below.
                            default:
                                throw new FormatException("Token is longer than 8 hex digits: " + part);
                        }
                    }
                    else
                    {
                        // This parse only picks the sign; the byte itself comes from one of the
                        // parses below, so values outside -128..255 throw an OverflowException
                        // there.
                        int decSigned = Int32.Parse(part); // Int32 == int
                        if (decSigned < 0)
                        {
                            // Negative numbers are stored as two's complement: "-1" gives 0xFF and
                            // "-128" gives 0x80.
                            data.Add((byte)SByte.Parse(part));
                        }
                        else
                        {
                            data.Add(Byte.Parse(part));
                        }
                    }
                }
                // The entered bytes must be between Frame.MinLength - 2 and Frame.MaxLength - 2
                // long, checked before Frame.Create is called.
                if (data.Count > Frame.MaxLength - 2)
                {
                    throw new ArgumentException("Too long to be a frame");
                }

                if (data.Count < Frame.MinLength - 2)
                {
                    throw new ArgumentException("Too short to be a frame");
                }

                TELVENIA.Device.Connection.Frame frame = TELVENIA.Device.Connection.Frame.Create(data.ToArray());

                // Only a SensorCall or AnalyzerCall whose payload has 0xE4 at index 4 and 24 at
                // index 5 needs confirmation; every other frame is sent without asking.
                bool warnBeforeSend = false;
                if (frame is SensorCall &&
                    frame.Payload[5] == 24 &&
                    frame.Payload[4] == 0xE4)
                {
                    warnBeforeSend = true;
                }
                else if (frame is AnalyzerCall &&
                         frame.Payload[5] == 24 &&
                         frame.Payload[4] == 0xE4)
                {
                    warnBeforeSend = true;
                }

                // The dialog names the LogId built from the first payload byte.
                if (warnBeforeSend)
                {
                    LogId logId = new LogId(frame.Payload[0]);

                    DialogResult res =
                        MessageBox.Show(this, string.Format("Möchten Sie wirklich einen Generalreset für {0} durchführen?", logId), "Generalreset",
                                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    // Both No and Cancel abort the send, and the template is not added.
                    if (res != DialogResult.Yes)
                    {
                        return;
                    }
                }
                // The template is stored once it has parsed and been confirmed, before the send
                // runs, so it is kept even if the send itself fails.
                AddTemplate(template);
                if (viaWCS)
                {
                    // A WCS send is logged here by hand, and only on success, with direction None
                    // and the "Via WCS" prefix.
                    if (SendFrameViaWCS(data.ToArray()))
                    {
                        LogFrame(LogDirection.None, frame, true);
                    }
                }
                else
                {
                    IRetryHandler retryHandler;
                    // A retry count of zero selects RetryHandlerNever. Any positive count is
                    // passed to the interactive handler together with this form.
                    if (retryUpDown.Value > 0)
                    {
                        retryHandler = new RetryHandlerLimitedInteractive((int)retryUpDown.Value, this);
                    }
                    else
                    {
                        retryHandler = new RetryHandlerNever();
                    }
                    // The timeout is the timeoutUpDown value, which the designer limits to at most
                    // 20000 and starts at 15000.
                    _stateManager.CommunicationManager.Send(frame, (int) timeoutUpDown.Value, retryHandler);
                }
            }
            catch (Exception ex)
            {
                // Parse and size errors all end up here, with only the exception message shown.
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Exact, case-sensitive string match; a duplicate leaves the list unchanged. Loading
        /// templates from a file does not go through this check.
        /// </summary>
        private void AddTemplate(String template)
        {
            if (templateComboBox.Items.Cast<String>().Any(tmp => tmp == template))
            {
                return;
            }

            templateComboBox.Items.Add(template);
        }

        /// <summary>
        /// Returns true only when the frame was accepted by the server. The login prompt, an
        /// authorization failure and every other failure return false, and each of the last two
        /// shows its own message box.
        /// </summary>
        private bool SendFrameViaWCS(byte[] data)
        {
            // Seeded only once; later calls keep whatever user name the login prompt last
            // returned.
            if (mWCSLoginUser == null)
            {
                mWCSLoginUser = _dataManager.Device.Parameters.GetParameter<Username>().CastedValue;
            }

            var serverAddress = _dataManager.Device.Parameters.GetParameter<ServerAddress>().CastedValue;

            // The password is not cached in this form; each call starts empty and lets LoginStore
            // supply or ask for it.
            string password = string.Empty;
            String title = Strings.ServerLoginTitle;
            bool mandatory = LoginStore.GetLogin(this, title, QuaraTro.Product.Global.Get().Icon, "WCS", ref mWCSLoginUser, ref password, true);
            // A false result from the prompt ends the send without a message box.
            if (!mandatory)
            {
                return false;
            }

            bool success = false;
            bool notAuthorized = false;
            try
            {
                // Opens a new connection and command service for every send. The frame is
                // addressed by the physical id of the device's central component.
                var connection = new Connection(serverAddress, mWCSLoginUser, password, true);
                var cmdService = new CommandService(connection);
                try
                {
                    success = cmdService.SendFrame(_dataManager.Device.CentralComponent.PhysicalId, data);
                }
                catch (OperationCanceledException)
                {
                    // A cancelled send counts as a plain failure and gets the generic error
                    // message below.
                    success = false;
                }
            }
            catch (NotAuthorizedException)
            {
                // An authorization failure is handled after the try block, so that the stored
                // login can be cleared before the message is shown.
                notAuthorized = true;
            }
            catch (Exception ex)
            {
                // Shown in the log only when logExceptionsCheckBox is on; the user still gets the
                // generic failure message.
                LogException(ex);
                success = false;
            }
            // Clearing the stored login for this user forces a fresh prompt on the next attempt.
            if (notAuthorized)
            {
                LoginStore.ClearUserLogin("WCS", mWCSLoginUser);
                MessageBox.Show(this, "Inkorrekter WCS-Login.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Reached on success and also on non-authorization failures, so the entered password
            // is stored in both cases.
            LoginStore.SetPasswordForUser("WCS", mWCSLoginUser, password);

            if (!success)
            {
                MessageBox.Show(this, "Das Paket konnte nicht via WCS gesendet werden.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the optional timestamp and then queues the line; the actual write to logBox happens
        /// later in dumpLogTimer_Tick.
        /// </summary>
        private void LogText(LogDirection dir, String text)
        {
            if (timeStampCheckBox.Checked)
            {
                // With milliseconds on, seven fractional digits are written, as in "2000-01-02
                // 03:04:05.1234567"; otherwise the time stops at whole seconds.
                String logDateTime = DateTime.Now.ToString(
                    millisecCheckBox.Checked ? "yyyy-MM-dd HH:mm:ss.fffffff" : "yyyy-MM-dd HH:mm:ss");
                text = String.Format("{0}; {1}", logDateTime, text);
            }

            // The caller must already have appended the line ending.
            mLogQueue.Add(new Tuple<LogDirection, string>(dir, text));
            // An idle timer is restarted with a 1 ms interval so the first line appears quickly.
            // While the timer runs, its tick sets the slower 100 ms interval.
            if (!dumpLogTimer.Enabled)
            {
                dumpLogTimer.Interval = 1;
                dumpLogTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Builds one line per frame with its source, destination and decoded text, and optionally
        /// a hex dump of the raw bytes in front.
        /// </summary>
        private void LogFrame(LogDirection dir, Frame frame, bool viaWCS = false)
        {
            // Frames of type UnknownFrame are never logged.
            if (frame is UnknownFrame)
            {
                return;
            }

            string log;

            try
            {
                log = String.Format("Frame ({0} -> {1}): {2}", frame.SourceId, frame.DestinationId, frame.Decode(_dataManager.Device));
                
                // With hex dump on, the line reads "<hex>; Frame (src -> dst): <decoded>", with a
                // "0x" prefix applied by zeroXPrefixCheckBox.
                if (hexDumpCheckBox.Checked)
                {
                    log = String.Format("{0}; {1}", Converter.Bytes2HexStr(frame.OriginalData, zeroXPrefixCheckBox.Checked), log);
                }
            }
            catch (Exception ex)
            {
                Small.PreserveStackTrace(ex);
                // If decoding fails, the raw bytes are still logged, followed by "[Exception]",
                // and the exception goes to LogException.
                log = String.Format("{0}; [Exception]", Converter.Bytes2HexStr(frame.OriginalData, zeroXPrefixCheckBox.Checked));
                LogException(ex);
            }

            // The prefix goes in front of any hex dump, giving "Via WCS: <hex>; Frame ...".
            if (viaWCS)
            {
                log = "Via WCS: " + log;
            }
            LogText(dir, log + Environment.NewLine);
        }

        /// <summary>
        /// Logs the block length and sum through the localized format string, with the same hex
        /// dump and fallback rules as LogFrame.
        /// </summary>
        private void LogBlock(LogDirection dir, byte[] block, byte sum)
        {
            string log;
            try
            {
                log = String.Format(Strings.DebugFormBlockData, block.Length, sum);

                if (hexDumpCheckBox.Checked)
                {
                    log = String.Format("{0}; {1}", Converter.Bytes2HexStr(block, zeroXPrefixCheckBox.Checked), log);
                }
            }
            catch (Exception ex)
            {
                Small.PreserveStackTrace(ex);
                log = String.Format("{0}; [Exception]", Converter.Bytes2HexStr(block, zeroXPrefixCheckBox.Checked));
                LogException(ex);
            }
            LogText(dir, log + Environment.NewLine);
        }

        /// <summary>
        /// Ack codes are dropped unless logAcksCheckBox is on. With hex dump on, the code is shown
        /// as its single byte value.
        /// </summary>
        private void LogAckCode(LogDirection dir, AckCode code)
        {
            if (!logAcksCheckBox.Checked)
            {
                return;
            }

            string log = String.Format("ACK: {0}", AckCodeException.GetAckCodeName(code));

            if (hexDumpCheckBox.Checked)
            {
                log = String.Format("{0}; {1}", Converter.Bytes2HexStr(new[] { (byte)code }, zeroXPrefixCheckBox.Checked), log);
            }
            LogText(dir, log + Environment.NewLine);
        }

        /// <summary>
        /// Block-transfer counterpart of LogAckCode, with a "B_ACK" label, the same logAcksCheckBox
        /// filter and the same hex dump rule.
        /// </summary>
        private void LogBlockAckCode(LogDirection dir,
                                     TELVENIA.Device.Connection.Commands.BlockTransfer.AckCode code)
        {
            if (!logAcksCheckBox.Checked)
            {
                return;
            }

            string log = String.Format("B_ACK: {0}", TELVENIA.Device.Connection.Commands.BlockTransfer.GetAckCodeName(code));

            if (hexDumpCheckBox.Checked)
            {
                log = String.Format("{0}; {1}", Converter.Bytes2HexStr(new[] { (byte)code }, zeroXPrefixCheckBox.Checked), log);
            }
            LogText(dir, log + Environment.NewLine);
        }

        /// <summary>
        /// Logs only the localized damage text and the type name from info; the raw bytes are not
        /// written.
        /// </summary>
        private void LogCorruptData(LogDirection dir, TELVENIA.Device.Connection.CommunicationThread.CorruptDataInfo info, IEnumerable<byte> data)
        {
            LogText(dir, String.Format("{0} ({1}){2}", TELVENIA.Device.Strings.FrameDamaged, TELVENIA.Device.Connection.CommunicationThread.GetCorruptDataTypeName(info.Type), Environment.NewLine));
        }

        /// <summary>
        /// Exceptions are logged only when logExceptionsCheckBox is on, as ST lines.
        /// </summary>
        private void LogException(Exception ex)
        {
            if (!logExceptionsCheckBox.Checked)
            {
                return;
            }

            String message = ex.Message;
            // The stack trace follows the message after a blank line.
            if (logStackCheckBox.Checked)
            {
                message = message + "\n\n" + ex.StackTrace;
            }
            LogText(LogDirection.None, String.Format("Exception: {0}{1}", message, Environment.NewLine));
        }

        /// <summary>
        /// Shows or hides the debug control panel and the six debug-only log options as a group. A
        /// hidden checkbox keeps its Checked value, so a hidden hex dump or ack option still
        /// affects logging.
        /// </summary>
        private void SetDebugControlsEnabled(bool enabled)
        {
            debugControlsPanel.Visible = enabled;
            debugControlsPanel.Enabled = enabled;
            hexDumpCheckBox.Visible = enabled;
            hexDumpCheckBox.Enabled = enabled;
            logAcksCheckBox.Visible = enabled;
            logAcksCheckBox.Enabled = enabled;
            logBlocksCheckBox.Visible = enabled;
            logBlocksCheckBox.Enabled = enabled;
            zeroXPrefixCheckBox.Visible = enabled;
            zeroXPrefixCheckBox.Enabled = enabled;
            logExceptionsCheckBox.Visible = enabled;
            logExceptionsCheckBox.Enabled = enabled;
            logStackCheckBox.Visible = enabled;
            logStackCheckBox.Enabled = enabled;
            mDebugControlsEnabled = enabled;
        }

        private void BrowseBtnClick(object sender, EventArgs e)
        {
        }

        private void LogCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (logFileTextBox.Text == String.Empty)
            {
                return;
            }
        }

        /// <summary>
        /// Builds an OperationalStatusValue from the eight checkboxes. Checking for example
        /// conCheck and runCheck gives Connected|Running.
        /// </summary>
        private void SetBtnClick(object sender, EventArgs e)
        {
            ushort state = 0x0000;
            state |= (conCheck.Checked) ? (ushort)OperationalStatusValue.Connected : (ushort)0x0000;
            state |= (rdyCheck.Checked) ? (ushort)OperationalStatusValue.Ready : (ushort)0x0000;
            state |= (regCheck.Checked) ? (ushort)OperationalStatusValue.Registering : (ushort)0x0000;
            state |= (sopCheck.Checked) ? (ushort)OperationalStatusValue.StartingOp : (ushort)0x0000;
            state |= (runCheck.Checked) ? (ushort)OperationalStatusValue.Running : (ushort)0x0000;
            state |= (sdnCheck.Checked) ? (ushort)OperationalStatusValue.Shutdown : (ushort)0x0000;
            state |= (mntCheck.Checked) ? (ushort)OperationalStatusValue.Maintenance : (ushort)0x0000;
            state |= (dcmCheck.Checked) ? (ushort)OperationalStatusValue.Decommissoned : (ushort)0x0000;

            OperationalStatusValue opStatus = (OperationalStatusValue)state;

            // Force mode sets the state directly, calling ForceSetConnected first when the
            // Connected bit is present. Otherwise the state manager is asked to make a transition
            // to the chosen state.
            if (opStateForceCheckBox.Checked)
            {
                if (((ushort)opStatus & (ushort)OperationalStatusValue.Connected) > 0)
                {
                    _stateManager.ForceSetConnected();
                }
                _stateManager.State = opStatus;
            }
            else
            {
                _stateManager.Transition(opStatus);
            }
        }

        /// <summary>
        /// Applied straight away; the saved WordWrap value takes effect through this handler when
        /// Apply changes the checkbox.
        /// </summary>
        private void WordWrapCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            logBox.WordWrap = wordWrapCheckBox.Checked;
        }

        /// <summary>
        /// Only clears the drop-down list; the text in dataTextBox is kept.
        /// </summary>
        private void TmpClearBtnClick(object sender, EventArgs e)
        {
            templateComboBox.Items.Clear();
        }

        /// <summary>
        /// Writes each template as one line of a text file, which TmpLoadBtnClick can read back.
        /// </summary>
        private void TmpSaveBtnClick(object sender, EventArgs e)
        {
            var sfd = new SaveFileDialog
                {
                    Filter = "Text files|*.txt|All files|*.*"
                };

            // The dialog is shown through the main form's Invoke, so it runs on that form's
            // thread, and its result is returned here.
            var dialogResult = (DialogResult)_mainForm.Invoke(new Func<DialogResult>(sfd.ShowDialog));

            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                // An existing file is overwritten; I/O errors are shown as a message box.
                using (StreamWriter sw = new StreamWriter(sfd.FileName))
                {
                    foreach (object item in templateComboBox.Items)
                    {
                        sw.WriteLine(item);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Appends each line of the chosen file as a template, without removing duplicates and
        /// including empty lines.
        /// </summary>
        private void TmpLoadBtnClick(object sender, EventArgs e)
        {
            var ofd = new OpenFileDialog
                {
                    Filter = "Text files|*.txt|All files|*.*"
                };

            var dialogResult = (DialogResult)_mainForm.Invoke(new Func<DialogResult>(ofd.ShowDialog));

            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            try
            {
                using (StreamReader sr = new StreamReader(ofd.FileName))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        templateComboBox.Items.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Every change is pushed to the device's communication manager at once, including changes
        /// made by Apply and by DebugFormLoad. The designer limits the control to 0..20000.
        /// </summary>
        private void preSendWaitUpDown_ValueChanged(object sender, EventArgs e)
        {
            _dataManager.Device.CommunicationManager.PreSendTimeoutMilliseconds = (int) preSendWaitUpDown.Value;
        }

        /// <summary>
        /// Stores the serialized snapshot in the user settings and saves them to disk straight
        /// away.
        /// </summary>
        private void SaveSettings()
        {
            DebugFormSettings settings = DebugFormSettings.Create(this);

            SettingsW54GUI.Default.DebugFormSettings = Serialization.SerializeToString(settings);
            SettingsW54GUI.Default.Save();
        }

        /// <summary>
        /// Tries the utility deserializer first, then a plain XmlSerializer on the same string. If
        /// both fail, the designer defaults stay, except for any controls an interrupted Apply had
        /// already set.
        /// </summary>
        private void LoadSettings()
        {
            DebugFormSettings settings;

            try
            {
                settings = Serialization.Deserialize<DebugFormSettings>(SettingsW54GUI.Default.DebugFormSettings);
                settings.Apply(this);
            }
            catch (Exception)
            {
                // An empty setting string skips the second attempt.
                if (SettingsW54GUI.Default.DebugFormSettings.Length > 0)
                {
                    try
                    {
                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(DebugFormSettings));
                        var reader = new StringReader(SettingsW54GUI.Default.DebugFormSettings);
                        settings = (DebugFormSettings)serializer.Deserialize(reader);
                        settings.Apply(this);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Recognises the passcode while logBox has focus. The form's KeyPreview is on, so the form
        /// sees each key before the log box does.
        /// </summary>
        private void DebugForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (logBox.Focused)
            {
                char c = e.KeyChar;
                // A matching key is marked as handled, so it is not passed on to the log box.
                if (c == sDebugControlsPasscode[mDebugControlsPasscodePos])
                {
                    e.Handled = true;
                    if (mDebugControlsPasscodePos < sDebugControlsPasscode.Length)
                    {
                        mDebugControlsPasscodePos++;
                    }

                    // While the passcode is still incomplete, the position is kept and the method
                    // returns early, skipping the reset below.
                    if (mDebugControlsPasscodePos < sDebugControlsPasscode.Length)
                    {
                        return;
                    }

                    // Reached only after the last character matched; each complete entry flips the
                    // current state.
                    SetDebugControlsEnabled(!mDebugControlsEnabled);
                }
            }

            // Reached on a mismatch, when the log box is not focused, and after a completed
            // toggle. A mismatched key is not checked again as a new first character, so
            // "~~DEBUG..." must be started over.
            mDebugControlsPasscodePos = 0;
        }

        private void bFill_Click(object sender, EventArgs e)
        {
            using (var super = new SuperRichTextBoxSuspender(logBox, autoScrollCheckBox.Checked, limitLineCountCheckBox.Checked))
            {
                for (int i = 0; i < 5000; ++i)
                {
                    logBox.AppendText(String.Format("{0:D6} {0:D6} {0:D6} {0:D6} {0:D6} {0:D6} {0:D6} {0:D6} {0:D6} {0:D6}\r\n", i));
                }
            }
        }

        /// <summary>
        /// Drains mLogQueue into logBox as one RTF insertion, then runs again every 100 ms. An
        /// empty queue leaves the timer off until LogText restarts it.
        /// </summary>
        private void dumpLogTimer_Tick(object sender, EventArgs e)
        {
            // The timer is disabled first, so a long insertion cannot cause a second tick to run
            // over this one.
            dumpLogTimer.Enabled = false;
            if (mLogQueue.Count == 0)
            {
                return;
            }

            using (var super = new SuperRichTextBoxSuspender(logBox, autoScrollCheckBox.Checked, limitLineCountCheckBox.Checked))
            {
                var sb = new StringBuilder();
                sb.Append("{\\rtf1\\ansi\\ansicpg1252");
                // Colour table: index 1 is grey (187,187,187), which matches the designer's
                // ForeColor, index 2 is red and index 3 is blue.
                sb.Append(@"{\colortbl ;\red187\green187\blue187;\red255\green0\blue0;\red0\green0\blue255;}");

                foreach (Tuple<LogDirection, string> logEntry in mLogQueue)
                {
                    var dir = logEntry.Item1;
                    var text = logEntry.Item2;
                    var textCount = logBox.Text.Length;
                    string dirText;
                    byte selColor = 1;

                    // Picks the prefix and colour index for each line. Every entry other than
                    // Receive and Transmit gets "ST" in grey.
                    switch (dir)
                    {
                        case LogDirection.Receive:
                            dirText = "RX";
                            selColor = 2;
                            break;
                        case LogDirection.Transmit:
                            dirText = "TX";
                            selColor = 3;
                            break;
                        default:
                            dirText = "ST";
                            break;
                    }

                    // Only the prefix is coloured, and the text reverts to colour 1 after it.
                    // Backslashes are doubled so that text such as a path is not read as an RTF
                    // control word.
                    sb.Append(String.Format(@"\cf{0} {1}\cf1 : {2}\par", selColor, dirText, text.Replace(@"\", @"\\")));
                }

                // Safe to clear here because producers and this tick share the UI thread.
                mLogQueue.Clear();

                sb.Append("}");
                // Moves an empty selection to the end so that the RTF is appended after the
                // existing log rather than replacing anything.
                logBox.Select(logBox.TextLength, 0);
                logBox.SelectedRtf = sb.ToString();
            }
            dumpLogTimer.Interval = 100;
            dumpLogTimer.Enabled = true;
        }

        /// <summary>
        /// Sends a ResetStartup frame to destination 23 from source 0, with a 1000 ms timeout and
        /// no retries; any exception is ignored.
        /// </summary>
        private void forceDisconnectBtn_Click(object sender, EventArgs e)
        {
            ResetStartup resetStartup = new ResetStartup
                {
                    DestinationId = 23,
                    SourceId = 0
                };

            try
            {
                _stateManager.CommunicationManager.Send(resetStartup, 1000, new RetryHandlerNever());
            }
            catch { }
        }
    }
}
