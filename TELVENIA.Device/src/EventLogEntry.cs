using System;
using ProtoBuf;
using TELVENIA.Device.Connection;

namespace TELVENIA.Device
{
    /// <summary>
    /// An entry of the version 2 event log (EventLogStore). Old project files hold these; on
    /// loading they become EventLogV3.EventLogEntryFrame entries.
    /// </summary>
    [ProtoContract]
    public class EventLogEntry
    {
        /// <summary>
        /// The same values as EventLogV3.EventLogEntryBase.DirectionEnum.
        /// </summary>
        public enum DirectionEnum : byte
        {
            Received = 0,
            Sent = 1,
            Unknown = 2,
            Status = 3,
        }

        private Frame _frame;

        public EventLogEntry()
        {
        }

        public EventLogEntry(Base device, DateTime time, byte[] data, DirectionEnum direction, object context = null)
        {
            Time = time;
            Data = data;
            Direction = direction;
            Context = context;
        }

        [ProtoMember(1)]
        public DateTime Time { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }

        [ProtoMember(3)]
        public DirectionEnum Direction { get; set; }

        public int Index { get; set; }

        public object Context { get; private set; }

        /// <summary>
        /// The frame, decoded from Data like EventLogV3.EventLogEntryFrame does.
        /// </summary>
        public Frame Frame
        {
            get
            {
                if (_frame == null)
                    _frame = new EventLogV3.EventLogEntryFrame(null, Time, Data, EventLogV3.EventLogEntryBase.DirectionEnum.Unknown).Frame;
                return _frame;
            }
        }
    }
}
