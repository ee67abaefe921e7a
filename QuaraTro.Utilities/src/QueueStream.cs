/*
 * Passes bytes from writers to readers in order through an in-memory queue, and every queue access
 * holds a lock on that queue, so writers and readers can run on different threads. It is a
 * forward-only stream: Length is the number of bytes waiting, and position, seeking and length
 * changes throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// A thread-safe byte FIFO: Write enqueues, Read dequeues what is there (without waiting).
    /// </summary>
    public class QueueStream : Stream
    {
        private readonly Queue<byte> _queue = new Queue<byte>();

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }

        public override long Length
        {
            get { lock (_queue) { return _queue.Count; } }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Takes at most count bytes and returns how many it took; on an empty queue it returns 0
        /// at once instead of waiting for data.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            lock (_queue)
            {
                int n = Math.Min(count, _queue.Count);
                for (int i = 0; i < n; i++)
                {
                    buffer[offset + i] = _queue.Dequeue();
                }
                return n;
            }
        }

        /// <summary>
        /// All bytes of one call are enqueued under a single lock, so they never interleave with
        /// bytes of another Write.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            lock (_queue)
            {
                for (int i = 0; i < count; i++)
                {
                    _queue.Enqueue(buffer[offset + i]);
                }
            }
        }

        /// <summary>
        /// Drops everything queued.
        /// </summary>
        public void ClearQueue()
        {
            lock (_queue)
            {
                _queue.Clear();
            }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }
    }
}
