using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace TELVENIA.Device.Connection {

    /// <summary>
    /// Collects frames raised by the communication manager into a thread-safe queue and sets an
    /// auto-reset event per accepted frame. A null type set means every frame is accepted.
    /// </summary>
    public class ReceiveQueueHandler {
        private HashSet<Type> Types { get; set; }
        protected CommunicationManager CommunicationManager { get; private set; }
        public EventWaitHandle ReceivedEvent { get; private set; }

        /// <summary>
        /// Replaced wholesale by DequeueAll, Clear and ChangeTypes. DequeueAll and ChangeTypes hold
        /// mQueueLock, as FrameReceived does while enqueuing, so only Clear can drop a frame
        /// enqueued into the old instance during the swap.
        /// </summary>
        ConcurrentQueue<Frame> mQueue = new ConcurrentQueue<Frame>();
        readonly object mQueueLock = new object();

        /// <summary>
        /// initializes the object and registers it with the communication manager's FrameReceived event.
        /// </summary>
        /// <param name="communicationManager">communication manager in which the event is raised</param>
        /// <param name="types">enumerable or null, if the queue should pick up all frame</param>
        public ReceiveQueueHandler(CommunicationManager communicationManager,
            IEnumerable<Type> types) {

            CommunicationManager = communicationManager;
            if (types != null) {
                this.Types = new HashSet<Type>(types);
            }

            // Auto-reset, so one waiter is released per Set and several frames arriving together
            // may signal only once.
            ReceivedEvent = new AutoResetEvent(false);

            CommunicationManager.FrameReceived += FrameReceived;
        }

        /// <summary>
        /// The manager's event keeps this object reachable, so this finalizer only runs once the
        /// manager itself is unreachable.
        /// </summary>
        ~ReceiveQueueHandler() {
            CommunicationManager.FrameReceived -= FrameReceived;
        }

        public List<Frame> DequeueAll() {
            var list = new List<Frame>();
            lock (mQueueLock) {
                while (!mQueue.IsEmpty) {
                    Frame frame;
                    if (mQueue.TryDequeue(out frame)) {
                        list.Add(frame);
                    }
                }
                // The lock keeps frames from being enqueued between the drain and the swap.
                mQueue = new ConcurrentQueue<Frame>();
            }
            return list;
        }

        public void Clear() {
            // Resetting first keeps a stale signal from waking a waiter for an empty queue.
            ReceivedEvent.Reset();
            mQueue = new ConcurrentQueue<Frame>();
        }

        public void ChangeTypes(IEnumerable<Type> types) {
            // Null lifts the filter; the queued frames are then refiltered by exact runtime type,
            // so subclasses of a listed type are dropped.
            this.Types = (types != null) ? new HashSet<Type>(types) : null;

            // remove frames that arnt on the new types list
            var new_list = new List<Frame>();
            lock (mQueueLock) {
                while (!mQueue.IsEmpty) {
                    Frame frame;
                    if (mQueue.TryDequeue(out frame)) {
                        if (this.Types == null || this.Types.Contains(frame.GetType())) {
                            new_list.Add(frame);
                        }
                    }
                }
                mQueue = new ConcurrentQueue<Frame>(new_list);
            }
        }

        protected virtual void FrameReceived(Frame frame) {
            try {
                // Exact type match, same rule as ChangeTypes.
                if (Types != null && !Types.Contains(frame.GetType())) {
                    return;
                }

                lock (mQueueLock) {
                    mQueue.Enqueue(frame);
                }
                ReceivedEvent.Set();

            } catch (Exception) {
                // ignore			
            }
        }
    }
}
