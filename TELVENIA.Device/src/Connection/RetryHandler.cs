/*
 * Declares the contract for retry bookkeeping on failed receives and transmits, plus the three
 * outcomes a transmit check can return when ignoring the failure is also allowed.
 */
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device.Connection {
	public interface IRetryHandler {
		void ResetRetry();
		bool CheckReceiveRetry(string issue);
		bool CheckTransmitRetry(Frame frame, string issue);
		RetryResult CheckTransmitRetryIgnore(Frame frame, string issue);

		bool Canceled { get; }
	}

	public enum RetryResult {
		Retry,
		Cancel,
		Ignore
	}
}
