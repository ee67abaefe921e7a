using System;
using ProtoBuf;

namespace TELVENIA.Device.EventLogV3
{
    /// <summary>
    /// A line of text the program writes into the event log (starting operation, analyzer).
    /// </summary>
    [ProtoContract]
    public class EventLogEntryText : EventLogEntryBase
    {
        public EventLogEntryText()
        {
        }

        public EventLogEntryText(string text)
        {
            Time = DateTime.Now;
            Direction = DirectionEnum.Status;
            Message = text;
        }

        [ProtoMember(1)]
        public string Message { get; set; }

        public override string Text
        {
            get { return Message; }
        }

        public override string RawText
        {
            get { return Message; }
        }

        public override string CSVData
        {
            get { return Message; }
        }
    }
}
