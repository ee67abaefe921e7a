/*
 * Builds and runs evaluators that pick out the response to a SetComponentData request for one log
 * id. Its status flag becomes OK or Error, and every other frame becomes Ignore.
 */
using TELVENIA.Device.Types;
using System.Collections.Concurrent;

namespace TELVENIA.Device.Connection {
    public class FrameEvaluators {
        public static FrameEvaluatorDelegate MakeSetComponentDataSuccessEvaluator(LogId id) {
            // The lambda captures id, so the three-argument check fits the two-argument evaluator
            // delegate.
            return (communicationManager, frame) => {
                return SetComponentDataSuccessEvaluator(communicationManager, frame, id);
            };
        }

        // Eval on SetComponentData
        public static FrameEvaluatorResult SetComponentDataSuccessEvaluator(CommunicationManager communicationManager, 
            Frame frame, LogId id) {
                if (frame is Commands.SetComponentData) {
                Commands.SetComponentData sc = frame as Commands.SetComponentData;
                // Requests, and responses for other log ids, fall through to Ignore.
                if (sc.IsResponse && sc.FieldLogId == id) {
                    if (sc.FieldStatus) {
                        return FrameEvaluatorResult.OK;
                    }
                    return FrameEvaluatorResult.Error;
                }
            }
            return FrameEvaluatorResult.Ignore;
        }
    }
}
