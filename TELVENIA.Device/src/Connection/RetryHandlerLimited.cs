using System.Threading;

namespace TELVENIA.Device.Connection {
    /// <summary>
    /// Retries a limited number of times, waiting the given time before each retry. Ignore is never
    /// chosen: once the retries are used up, the send is cancelled.
    /// </summary>
    public class RetryHandlerLimited : IRetryHandler {
        private readonly int _retries;
        private readonly int _delay;
        private int _count;

        public RetryHandlerLimited(int retries)
            : this(retries, 0) {
        }

        public RetryHandlerLimited(int retries, int millisecondDelay) {
            _retries = retries;
            _delay = millisecondDelay;
        }

        public void ResetRetry() {
            _count = 0;
        }

        public bool CheckReceiveRetry(string issue) {
            return Next();
        }

        public bool CheckTransmitRetry(Frame frame, string issue) {
            return Next();
        }

        public RetryResult CheckTransmitRetryIgnore(Frame frame, string issue) {
            return Next() ? RetryResult.Retry : RetryResult.Cancel;
        }

        public bool Canceled {
            get { return false; }
        }

        private bool Next() {
            if (++_count > _retries)
                return false;
            if (_delay > 0)
                Thread.Sleep(_delay);
            return true;
        }
    }
}
