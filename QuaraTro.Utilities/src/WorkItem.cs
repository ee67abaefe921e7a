using System;
using System.ComponentModel;
using System.Threading;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// Defines a work item status.
    /// </summary>
    public class WorkItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Work item states.
        /// </summary>
        public enum WorkItemState
        {
            /// <summary>
            /// Work item is waiting for running (process hasn't been started yet).
            /// </summary>
            Idle,

            /// <summary>
            /// Process is running.
            /// </summary>
            Active,

            /// <summary>
            /// Process is successfully completed.
            /// </summary>
            Succeeded,

            /// <summary>
            /// Process failed.
            /// </summary>
            Failed
        };

        /// <summary>
        /// Delegate for a work item function.
        /// </summary>
        public delegate void WorkItemFunc();

        [NonSerialized]
        private PropertyChangedEventHandler PropertyChangedHandler;
        private int _number;
        private string _name;
        private WorkItemState _state;
        private bool _enabled;

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="number">Work item number.</param>
        /// <param name="name">Work item name.</param>
        public WorkItem(int number, string name) : this(number, name, true)
        {
        }


        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="number">Work item number.</param>
        /// <param name="name">Work item name.</param>
        /// <param name="enabled">Enabled flag.</param>
        public WorkItem(int number, string name, bool enabled)
        {
            // The setters apply their change checks here. The State field already defaults to
            // Idle, so assigning Idle raises no State event. No subscriber can be attached yet, so
            // any events raised here reach nobody.
            this.Number = number;
            this.Name = name;
            State = WorkItemState.Idle;
            Enabled = enabled;
        }

        /// <summary>
        /// Runs work item function.
        /// </summary>
        /// <param name="func">Function to run</param>
        public void Run(WorkItemFunc func)
        {
            // A disabled item returns without calling func and keeps its current state, so an item
            // that is never enabled stays Idle.
            if(!Enabled)
            {
                return;
            }

            // Subscribers see Active before func starts.
            State = WorkItemState.Active;

            try
            { 
                func();
            }
            catch(Exception e)
            {
                // A null func ends up here too, because the call throws. The item is marked Failed
                // before the rethrow, so observers see the failure while the caller still gets the
                // exception. A bare throw rethrows the same exception object.
                State = WorkItemState.Failed;
                Small.PreserveStackTrace(e);
                throw;
            }

            // Reached only when func returns without throwing.
            State = WorkItemState.Succeeded;
        }

        /// <summary>
        /// Gets or sets the work item number.
        /// </summary>
        public int Number 
        {
            get 
            {
                return _number;
            }
            set
            {
                // Skipping equal values keeps PropertyChanged from firing for assignments that
                // change nothing. Every setter below follows the same rule.
                if(_number == value)
                {
                    return;
                }

                _number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Gets or sets the work item name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // String equality compares contents, so assigning an equal but distinct string
                // raises no event.
                if(_name == value)
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the work item state.
        /// </summary>
        public WorkItemState State
        {
            get
            {
                return _state;
            }

            set
            {
                if(_state == value)
                {
                    return;
                }

                _state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Gets or sets the enabled flag.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if(_enabled == value)
                {
                    return;
                }

                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Handles a property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged 
        {
            add
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = PropertyChangedHandler;
                
                // This is a lock-free update. If another thread replaced the handler between the
                // read and the exchange, CompareExchange returns that newer handler and the loop
                // retries with it, so a concurrent subscription is not lost.
                do
                {
                    oldHandler = currentHandler;
                    var newHandler = (PropertyChangedEventHandler) Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref PropertyChangedHandler, newHandler, oldHandler);
                } 
                while(currentHandler != oldHandler);
            }
            remove
            {
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = PropertyChangedHandler;
                
                do
                {
                    oldHandler = currentHandler;
                    // Removing a handler that was never added leaves the delegate unchanged.
                    // Removing the last one leaves null.
                    var newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref PropertyChangedHandler, newHandler, oldHandler);
                } 
                while(currentHandler != oldHandler);
            }
        }

        /// <summary>
        /// Raises a property changed handler.
        /// </summary>
        /// <param name="info">Name of the changed property.</param>
        protected void RaisePropertyChanged(string info)
        {
            // A null handler means there are no subscribers.
            if (PropertyChangedHandler != null)
            {
                PropertyChangedHandler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
