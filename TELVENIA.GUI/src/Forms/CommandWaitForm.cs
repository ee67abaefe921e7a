/*
 * Shows a modal wait dialog that sends one frame and waits for a reply. Each received frame is
 * passed to a caller-supplied evaluator until one gives a decisive result or the timeout passes.
 * Start shows the dialog; Shown subscribes to FrameReceived and sends, and FormClosing
 * unsubscribes. Tick, driven by the base WaitForm, moves the progress bar from a stopwatch, can
 * resend once after a delay, and reports a timeout. Failures show a Retry/Cancel box; Retry sends
 * the frame again and restarts the timing.
 */
namespace TELVENIA.GUI.Forms {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    using QuaraTro.Controls;
    using QuaraTro.Product;
    using QuaraTro.Utilities;

    using TELVENIA.Device.Connection;
    using TELVENIA.Device.Connection.Commands;
    using TELVENIA.Device.Types;
    using Strings = TELVENIA.GUI.Strings;

    #endregion

    public class CommandWaitForm : WaitForm {
        #region Constructors

        /// <summary>
        /// Defaults to a 10000 ms timeout.
        /// </summary>
        public CommandWaitForm(CommunicationManager commManager, Frame frame, FrameEvaluatorDelegate eval) : this(commManager, frame, eval, 10000) {}

        public CommandWaitForm(CommunicationManager commManager, Frame frame, FrameEvaluatorDelegate eval, int timeout) : base() {
            _commManager = commManager;
            _frame = frame;
            _eval = eval;
            _timeout = timeout;

            FormClosing += CommandWaitForm_FormClosing;
            Shown += CommandWaitForm_Shown;

            StatusLabel.Text = String.Empty;

            ProgressBar.Minimum = 0;
            // The bar counts milliseconds: Tick sets its value to the stopwatch's elapsed time,
            // and the timeout is the full bar.
            ProgressBar.Maximum = _timeout;
            ProgressBar.Style = ProgressBarStyle.Continuous;

            What = Strings.CommandWaitFormCommand;
            // ResendAfterDelayMilliseconds stays 0 unless set, so enabling the resend without a
            // delay resends on the first Tick.
            ResendAfterDelay = false;

            Icon = Global.Get().Icon;

            _showErrorOnFailure = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigning the current value does nothing. A change rewrites Status through the
        /// waiting-for format string.
        /// </summary>
        public String What {
            get {
                return _what;
            }

            set {
                if (_what == value) {
                    return;
                }

                _what = value;
                Status = string.Format(Strings.CommandWaitFormWaitingForFormat, value);
            }
        }

        public bool Success {
            get {
                return _success;
            }
        }

        public bool ShowErrorOnFailure {
            get {
                return _showErrorOnFailure;
            }

            set {
                _showErrorOnFailure = value;
            }
        }

        public bool ResendAfterDelay { get; set; }

        public int ResendAfterDelayMilliseconds { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the previous result, blocks in ShowDialog until the form closes, and returns
        /// whether an OK reply arrived.
        /// </summary>
        public bool Start(IWin32Window owner) {
            _success = false;
            ShowDialog(owner);
            return _success;
        }

        /// <summary>
        /// The handler is attached before the first send, so a reply raised during or right after
        /// Send is not missed.
        /// </summary>
        private void CommandWaitForm_Shown(object sender, EventArgs e) {
            _commManager.FrameReceived += _commManager_FrameReceived;
            SendFrame();
        }

        private void CommandWaitForm_FormClosing(object sender, FormClosingEventArgs e) {
            _commManager.FrameReceived -= _commManager_FrameReceived;
        }

        /// <summary>
        /// Frames arriving after the wait has finished, or rated Ignore, leave the state unchanged.
        /// Finished and the failure prompt are marshalled onto the form's thread with Invoke and
        /// BeginInvoke. Exceptions are discarded.
        /// </summary>
        private void _commManager_FrameReceived(Frame frame) {
            try {
                if (IsFinished) {
                    return;
                }

                FrameEvaluatorResult result = _eval(_commManager, frame);
                if (result == FrameEvaluatorResult.Ignore) {
                    return;
                }

                _success = (result == FrameEvaluatorResult.OK);

                Invoke(new MethodInvoker(() => Finished(_success)));

                // We don't want Cancel as an only option, so we shall keep referring to Retry
                if (!_success) {
                    // BeginInvoke queues the prompt, so this handler returns without waiting for
                    // the message box. The form closes only when Failed reports that the wait is
                    // over.
                    BeginInvoke(new MethodInvoker(() => {
                        if (Failed(String.Format(Strings.CommandWaitFormFailedFormat, What), Strings.Error)) {
                            Close();
                        }
                    }));
                }
            } catch (Exception) {
            }
        }

        protected override void Tick() {
            // Until the first send creates the stopwatch, ticks do nothing.
            if (_stopWatch == null) {
                return;
            }

            long elapsed = _stopWatch.ElapsedMilliseconds;

            // The resend happens at most once per send: SendFrame(false) keeps the stopwatch
            // running, and _resent is cleared only when timing restarts. For example, with a 3000
            // ms delay and a 10000 ms timeout, the frame is resent once at about 3 s, and the
            // timeout is still measured from the original send.
            if (ResendAfterDelay && !_resent && elapsed >= ResendAfterDelayMilliseconds) {
                SendFrame(false);
                _resent = true;
            }

            // Check if done
            if (elapsed > _timeout) {
                // Disabling the base timer stops further ticks while the timeout prompt is shown.
                Timer.Enabled = false;
                ProgressBar.Value = _timeout;
                Failed(string.Format(Strings.CommandWaitFormTimeoutFormat, What), Strings.CommandWaitFormTimeoutTitle);
                return;
            }

            ProgressBar.Value = (int) elapsed;
            ProgressBar.Invalidate();
        }

        /// <summary>
        /// Returns true when the wait is over and false after Retry has resent the frame. With
        /// ShowErrorOnFailure false, the wait finishes without asking.
        /// </summary>
        private bool Failed(String message, String title) {
            if (!_showErrorOnFailure) {
                Finished();
                return true;
            }

            DialogResult result = MessageBox.Show(this, message, title, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
            switch (result) {
            case DialogResult.Retry:
                SendFrame();
                return false;
            case DialogResult.Cancel:
                Finished();
                return true;
            }

            return true;
        }

        private void SendFrame() {
            SendFrame(true);
        }

        /// <summary>
        /// If Send throws, the exception is passed to Small.FilterExceptions with the three
        /// communication exception types, then shown, and the form closes without restarting the
        /// timing.
        /// </summary>
        private void SendFrame(bool startTimer) {
            try {
                _commManager.Send(_frame);
            } catch (Exception exception) {
                Small.FilterExceptions(exception, new List<Type> { typeof(CommunicationException), typeof(TimeoutException), typeof(AckCodeException) });
                Small.ShowException(exception, this, Text);
                Close();
                return;
            }

            // Restart timer
            if (startTimer) {
                // A fresh stopwatch restarts elapsed time at 0 and allows one more resend. The
                // base Reset is called as well.
                _stopWatch = Stopwatch.StartNew();
                _resent = false;
                Reset();
            }
        }

        /* Standard frame evaluators */
        public static FrameEvaluatorResult SensorCallAckFrameEvaluator(Frame frame, LogId target) {
            // Accepts SensorCallAck, HfDataPackage of type HfCompCallPushAck, and IOMCallAck
            // frames whose source equals target. A true status gives OK and a false status gives
            // Error. Every other frame, including acks from other sources, gives Ignore, so the
            // wait continues.
            if (frame is SensorCallAck) {
                var callAck = frame as SensorCallAck;
                if (callAck.FieldSource == target) {
                    if (callAck.FieldStatus) {
                        return FrameEvaluatorResult.OK;
                    } else {
                        return FrameEvaluatorResult.Error;
                    }
                }
            } else if (frame is HfDataPackage) {
                var hfDataPackage = frame as HfDataPackage;
                if (hfDataPackage.FieldCommandType == HfDataPackage.CommandType.HfCompCallPushAck && hfDataPackage.FieldSource == target) {
                    if (hfDataPackage.FieldStatus) {
                        return FrameEvaluatorResult.OK;
                    } else {
                        return FrameEvaluatorResult.Error;
                    }
                }
            }  else if (frame is IOMCallAck) {
                var callAck = frame as IOMCallAck;
                if (callAck.FieldSource == target) {
                    if (callAck.FieldStatus) {
                        return FrameEvaluatorResult.OK;
                    } else {
                        return FrameEvaluatorResult.Error;
                    }
                }
            }

            return FrameEvaluatorResult.Ignore;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Used as the subject in the status, failure and timeout messages.
        /// </summary>
        String _what;

        CommunicationManager _commManager;
        Frame _frame;
        FrameEvaluatorDelegate _eval;
        int _timeout;
        bool _success;
        bool _resent;
        bool _showErrorOnFailure;

        /// <summary>
        /// Stays null until the first successful send, which is what keeps Tick idle before then.
        /// </summary>
        Stopwatch _stopWatch;

        #endregion
    }
}
