/*
 * Declares the callback signature used to evaluate a received frame and the three outcomes such a
 * callback can report.
 */
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device.Connection {
	public delegate FrameEvaluatorResult FrameEvaluatorDelegate(CommunicationManager communicationManager, Frame frame);

	public enum FrameEvaluatorResult {
		Ignore,
		OK,
		Error
	}
}
