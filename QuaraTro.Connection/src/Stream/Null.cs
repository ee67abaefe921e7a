/*
 * Placeholder connection that does nothing: writes are dropped, the input queue is always empty,
 * and every Read throws TimeoutException, which the base ReadByte passes on to its caller.
 */
using System;
using QuaraTro.Connection.Data;

namespace QuaraTro.Connection.Stream
{
    public class Null : Connection
    {
        public Null(ConnectionData data) : base(data)
        { }

        public override void ClosePort()
        { }

        public override void ClearInQueue()
        { }


        public override void ClearOutQueue()
        { }

        public override int InQueueLength
        {
            get { return 0; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new TimeoutException();
        }

        public override void Write(byte[] frame)
        { }
    }
}
