/*
 * Outcomes a state transition can report: success, failure, or retry.
 */
namespace TELVENIA.GUI.States
{
    public enum StateTransitionResult
    {
        Success,
        Failed,
        Retry
    }
}
