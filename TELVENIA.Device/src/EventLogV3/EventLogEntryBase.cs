using System;
using ProtoBuf;

namespace TELVENIA.Device.EventLogV3
{
    /// <summary>
    /// An entry of the event log. The store packs its entries with protobuf; the index is given
    /// again on loading and adding, so it is not stored.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(EventLogEntryFrame))]
    [ProtoInclude(11, typeof(EventLogEntryACK))]
    [ProtoInclude(12, typeof(EventLogEntryText))]
    public abstract class EventLogEntryBase
    {
        /// <summary>
        /// The direction byte of the central's log records: 0 received, 1 sent.
        /// </summary>
        public enum DirectionEnum : byte
        {
            Received = 0,
            Sent = 1,
            Unknown = 2,
            Status = 3,
        }

        [ProtoMember(1)]
        public DateTime Time { get; set; }

        [ProtoMember(2)]
        public DirectionEnum Direction { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Returns the description of the event as a string.
        /// </summary>
        public abstract string Text { get; }

        /// <summary>
        /// Returns the raw data of the event as a string.
        /// </summary>
        public abstract string RawText { get; }

        /// <summary>
        /// Gets a normalized string representing the entry.
        /// </summary>
        public abstract string CSVData { get; }
    }
}
