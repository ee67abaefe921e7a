/*
 * Retry policy that refuses every retry: each check answers false or Cancel, and ResetRetry has no
 * state to clear.
 */
using TELVENIA.Device.Connection;

namespace TELVENIA.Device.Connection {
    public class RetryHandlerNever : IRetryHandler {
        public void ResetRetry() {
        }

        public bool CheckReceiveRetry(string issue) {
            // never retry
            return false;
        }

        public bool CheckTransmitRetry(Frame frame, string issue) {
            // never retry
            return false;
        }

        public RetryResult CheckTransmitRetryIgnore(Frame frame, string issue) {
            // never retry
            return RetryResult.Cancel;
        }

        /// <summary>
        /// Never reports a cancellation, even though CheckTransmitRetryIgnore answers Cancel.
        /// </summary>
        public bool Canceled {
            get { return false; }
        }
    }
}
