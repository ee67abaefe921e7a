/*
 * Counts silent retries of frame receive and transmit failures and, once the configured count is
 * used up, asks the user in a message box whether to retry, ignore or cancel. Each Check method
 * tests the shared counter first: below the limit it increments the counter and allows a retry,
 * and at or above the limit the dialog decides. Any answer other than Retry or Ignore sets
 * Canceled. The counter stays at the limit afterwards, so every later failure asks again until
 * ResetRetry clears both the counter and Canceled.
 */
using System;

using System.Windows.Forms;

using TELVENIA.Device.Connection;

namespace TELVENIA.GUI
{
    /// <summary>
    /// Retry-handler that after a given number of retries no more retries will be performed, instead the
    /// user will get notified about a communication error. The user has the choice to retry the communication
    /// or to abort the operation. Further more the owner of this handler will need to respect the value of
    /// "Canceled" for cancellation of the overall operation.
    /// </summary>
    public class RetryHandlerLimitedInteractive : IRetryHandler
    {
        /// <summary>
        /// Number of failures retried without asking; zero or a negative value makes the first
        /// failure show the dialog.
        /// </summary>
        private readonly int _askUserRetries;
        private int _currentRetries;
        private readonly Form _owner;

        public RetryHandlerLimitedInteractive(int retryCountAskUser, Form owner)
        {
            _askUserRetries = retryCountAskUser;
            _currentRetries = 0;
            _owner = owner;
        }

        /// <summary>
        /// Call this before a new operation, because the counter never drops on its own and a
        /// Canceled flag from an earlier answer would otherwise stay set.
        /// </summary>
        public void ResetRetry()
        {
            _currentRetries = 0;
            Canceled = false;
        }

        private DialogResult AskUser(string text, string title)
        {
            return AskUser(text, title, MessageBoxButtons.RetryCancel);
        }

        private DialogResult AskUser(string text, string title, MessageBoxButtons buttons)
        {
            // Invoke runs this same overload on the owner's UI thread and hands its DialogResult
            // back, so worker threads can call the Check methods.
            if (_owner.InvokeRequired)
                return (DialogResult)_owner.Invoke(new Func<DialogResult>(() => AskUser(text, title, buttons)));

            return MessageBox.Show(_owner, text, title, buttons, MessageBoxIcon.Exclamation);
        }

        public bool CheckReceiveRetry(string issue)
        {
            // Example with a limit of 3: the first three calls raise the counter to 1, 2 and 3 and
            // return true silently; the fourth call finds 3 >= 3 and asks.
            if (_currentRetries >= _askUserRetries)
            {
                string retryText = String.Format(Strings.RetryHandlerFailedToReceiveFrame, issue);
                DialogResult result = AskUser(retryText, Strings.RetryHandlerFailedToReceiveFrameTitle);
                switch (result)
                {
                    case DialogResult.Retry:
                        return true;
                    // Cancel, or closing the dialog, ends up here.
                    default:
                        Canceled = true;
                        return false;
                }
            }

            return ++_currentRetries <= _askUserRetries;
        }

        public bool CheckTransmitRetry(Frame frame, string issue)
        {
            if (_currentRetries >= _askUserRetries)
            {
                string retryText = String.Format(Strings.RetryHandlerFailedToTransmitFrame, frame.Name, issue);
                DialogResult result = AskUser(retryText, Strings.RetryHandlerFailedToTransmitFrameTitle);
                switch (result)
                {
                    case DialogResult.Retry:
                        return true;
                    default:
                        Canceled = true;
                        return false;
                }
            }

            return ++_currentRetries <= _askUserRetries;
        }

        public RetryResult CheckTransmitRetryIgnore(Frame frame, string issue)
        {
            if (_currentRetries >= _askUserRetries)
            {
                string retryText = String.Format(Strings.RetryHandlerFailedToTransmitFrame, frame.Name, issue);
                DialogResult result = AskUser(retryText, Strings.RetryHandlerFailedToTransmitFrameTitle, MessageBoxButtons.AbortRetryIgnore);
                switch (result)
                {
                    case DialogResult.Retry:
                        return RetryResult.Retry;
                    // Ignore returns without setting Canceled, so the caller can skip this frame
                    // and go on.
                    case DialogResult.Ignore:
                        return RetryResult.Ignore;
                    default:
                        Canceled = true;
                        return RetryResult.Cancel;
                }
            }

            if (++_currentRetries > _askUserRetries)
                return RetryResult.Cancel;
            return RetryResult.Retry;
        }

        public bool Canceled { get; private set; }
    }
}
