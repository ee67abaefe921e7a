/*
 * Queues frames from the communication manager only after a supplied evaluator has judged them,
 * dropping the ones it marks Ignore and keeping both OK and Error results.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
namespace TELVENIA.Device.Connection {
    public class EvalReceiveQueueHandler : ReceiveQueueHandler {
        private FrameEvaluatorDelegate _evaluator;

        public EvalReceiveQueueHandler(CommunicationManager communicationManager,
            FrameEvaluatorDelegate evaluator)
            : this(communicationManager, null, evaluator) { }

        public EvalReceiveQueueHandler(CommunicationManager communicationManager,
            List<Type> types, FrameEvaluatorDelegate evaluator)
            : base(communicationManager, types) {

            _evaluator = evaluator;
        }

        protected override void FrameReceived(Frame frame) {
            // abort, if rejected
            FrameEvaluatorResult res = _evaluator(CommunicationManager, frame);
            // Error is not Ignore, so failed responses are queued too. The base handler then
            // applies its own type filter; with null types, as in the first constructor, it keeps
            // every type.
            if (res != FrameEvaluatorResult.Ignore) {
                base.FrameReceived(frame);
            }
        }
    }
}
