using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaraTro.Utilities;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection
{
    /// <summary>
    /// Base of every frame exchanged with the central unit. On the wire a frame is
    /// [LEN][CMD][DST][SRC][payload][CSUM]: LEN counts every byte of the frame, CMD is the
    /// [CommandCode] of the class, and CSUM is IxdalinCRC over all bytes before it.
    /// </summary>
    public abstract class Frame
    {
        /// <summary>
        /// LEN, CMD, DST, SRC and CSUM with an empty payload.
        /// </summary>
        public const int MinLength = 5;
        /// <summary>
        /// Stays below the first acknowledge code (0x40), which a receiver must tell apart from a
        /// length byte.
        /// </summary>
        public const int MaxLength = 56;
        public const int MaxPayload = MaxLength - MinLength;

        private static Dictionary<byte, Type> sFrameTypes;

        private byte[] _payload = new byte[0];
        private byte[] _originalData;

        protected Frame()
        {
            var attr = GetCommandCodeAttribute(GetType());
            if (attr != null)
                CommandCode = attr.Code;
        }

        public byte CommandCode { get; protected set; }
        public byte DestinationId { get; set; }
        public byte SourceId { get; set; }

        public byte[] Payload
        {
            get { return _payload; }
            set { _payload = value ?? new byte[0]; }
        }

        /// <summary>
        /// The frame's bytes as they were received or last sent. While none are set (or after they
        /// were set to null), the bytes are built from the fields.
        /// </summary>
        public byte[] OriginalData
        {
            get { return _originalData ?? Serialize(); }
            set { _originalData = value; }
        }

        public object DecoderContext { get; protected set; }

        public virtual void InitDecoderContext(Base device)
        {
        }

        public abstract string Name { get; }

        public abstract string Decode(Base device);

        public string Decode()
        {
            return Decode(null);
        }

        private byte[] Serialize()
        {
            var data = new byte[Payload.Length + MinLength];
            data[0] = (byte)data.Length;
            data[1] = CommandCode;
            data[2] = DestinationId;
            data[3] = SourceId;
            Array.Copy(Payload, 0, data, 4, Payload.Length);
            data[data.Length - 1] = IxdalinCRC.Get(new ArraySegment<byte>(data, 0, data.Length - 1));
            return data;
        }

        public static string FormatId(LogId id)
        {
            return string.Format("{0} ({1})", id, (byte)id);
        }

        private static CommandCodeAttribute GetCommandCodeAttribute(Type t)
        {
            return (CommandCodeAttribute)Attribute.GetCustomAttribute(t, typeof(CommandCodeAttribute), false);
        }

        public static byte GetCommandCode(Type t)
        {
            var attr = GetCommandCodeAttribute(t);
            if (attr == null)
                throw new ArgumentException(t.FullName + " has no command code", "t");
            return attr.Code;
        }

        /// <summary>
        /// Creates an empty frame of the class that has this command code; throws
        /// KeyNotFoundException for an unknown code.
        /// </summary>
        public static Frame Create(byte commandCode)
        {
            if (sFrameTypes == null)
            {
                sFrameTypes = typeof(Frame).Assembly.GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(Frame)) && !t.IsAbstract && GetCommandCodeAttribute(t) != null)
                    .ToDictionary(t => GetCommandCodeAttribute(t).Code);
            }
            return (Frame)Activator.CreateInstance(sFrameTypes[commandCode]);
        }

        /// <summary>
        /// Creates a frame from CMD, DST, SRC and the payload (no LEN and CSUM); a code with no
        /// class gives an UnknownFrame.
        /// </summary>
        public static Frame Create(byte[] data)
        {
            Frame frame;
            try
            {
                frame = Create(data[0]);
            }
            catch (KeyNotFoundException)
            {
                return new UnknownFrame(data);
            }
            frame.DestinationId = data[1];
            frame.SourceId = data[2];
            frame.Payload = new ArrayView<byte>(data, 3, data.Length - 3).ToNewArray();
            return frame;
        }
    }
}
