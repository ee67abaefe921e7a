/*
 * Stores the latest state and signals a wait handle on each change.
 */
using System.Threading;

namespace TELVENIA.GUI.States
{
    public class StateChangeEvent<T>
    {
        public T State
        {
            get; 
            set;
        }

        public virtual void StateChanged(T state)
        {
            State = state;
            // Set after assigning State, so a woken waiter reads the new value.
            StateChangedEvent.Set();
        }

        public EventWaitHandle StateChangedEvent = new AutoResetEvent(false);
    }
}
