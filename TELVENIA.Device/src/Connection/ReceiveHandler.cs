/*
 * Holds receive handlers that each react to a single incoming frame. The base handler stores the
 * latest frame and signals a waiter. The filtered handler does this only for one command code, and
 * the alive retrigger handler only invokes a callback.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace TELVENIA.Device.Connection {
    public class ReceiveHandler {
        public ReceiveHandler() {
            // An AutoResetEvent releases one waiter per Set and then resets. A frame that arrives
            // before anyone waits therefore stays signaled until it is consumed, and a second
            // frame in between overwrites Frame.
            ReceivedEvent = new AutoResetEvent(false);
        }

        public EventWaitHandle ReceivedEvent { get; private set; }
        public Frame Frame { get; set; }

        public virtual void FrameReceived(Frame frame) {
            try {
                Frame = frame;
                ReceivedEvent.Set();

            } catch (Exception) {
                // ignore			
            }
        }
    }

    public class FrameEventHandlerAliveRetrigger : 
        ReceiveHandler {
        private byte CommandCode { get; set; }
        private AliveRetriggerPointer aliveRetrigger;

        public delegate void AliveRetriggerPointer();

        public FrameEventHandlerAliveRetrigger(AliveRetriggerPointer fp) {
            CommandCode = 0;
            aliveRetrigger = fp;
        }
        /// <summary>
        /// This constructor leaves aliveRetrigger null, so a matching frame triggers no callback.
        /// </summary>
        public FrameEventHandlerAliveRetrigger(byte commandCode) {
            CommandCode = commandCode;
        }

        public override void FrameReceived(Frame frame) {
            // A code of zero, as set by the callback constructor, matches every frame. This
            // override never calls the base, so Frame and ReceivedEvent are left untouched.
            if (CommandCode == 0 || frame.CommandCode == CommandCode) {
                if (aliveRetrigger != null) {
                    aliveRetrigger();
                }
            }
        }
    }

    public class FilteredReceiveHandler : ReceiveHandler {
        public byte CommandCode { get; set; }

        public FilteredReceiveHandler(byte commandCode) {
            CommandCode = commandCode;
        }

        public override void FrameReceived(Frame frame) {
            if (frame.CommandCode == CommandCode) {
                base.FrameReceived(frame);
            }
        }
    }
}
