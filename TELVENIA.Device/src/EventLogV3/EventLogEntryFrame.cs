using System;
using System.Linq;
using ProtoBuf;
using QuaraTro.Utilities;
using TELVENIA.Device.Connection;

namespace TELVENIA.Device.EventLogV3
{
    /// <summary>
    /// A frame sent or received. Data holds either the wire bytes (LEN first, CSUM last, as the
    /// communication manager logs them) or, from the central's log, CMD, DST, SRC and the
    /// payload; the frame is decoded from them when first asked for.
    /// </summary>
    [ProtoContract]
    public class EventLogEntryFrame : EventLogEntryBase
    {
        private Frame _frame;
        private Base _device;

        public EventLogEntryFrame()
        {
        }

        public EventLogEntryFrame(Base device, DateTime time, byte[] data, DirectionEnum direction)
            : this(device, time, data, direction, null)
        {
        }

        public EventLogEntryFrame(Base device, DateTime time, byte[] data, DirectionEnum direction, object context)
        {
            _device = device;
            Time = time;
            Data = data;
            Direction = direction;
            Context = context;
        }

        [ProtoMember(1)]
        public byte[] Data { get; set; }

        [ProtoMember(2)]
        public bool OperationalStatusUnchanged { get; set; }

        /// <summary>
        /// The decoder context the frame had when it was logged.
        /// </summary>
        public object Context { get; private set; }

        public Frame Frame
        {
            get
            {
                if (_frame == null)
                    getFrameInfo();
                return _frame;
            }
        }

        /// <summary>
        /// Decodes the frame from Data again.
        /// </summary>
        public void getFrameInfo()
        {
            byte[] data = Data;
            // Wire bytes start with their own length.
            if (data.Length >= Frame.MinLength && data[0] == data.Length)
                data = data.Skip(1).Take(data.Length - 2).ToArray();
            _frame = Frame.Create(data);
        }

        public override string Text
        {
            get { return Frame.Decode(_device); }
        }

        public override string RawText
        {
            get { return Converter.Bytes2HexStr(Data, true); }
        }

        public override string CSVData
        {
            get { return Converter.Bytes2HexStr(Data, false); }
        }
    }
}
