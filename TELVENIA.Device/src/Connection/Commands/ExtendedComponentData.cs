/*
 * Creates and reads extended component data frames. Create prefixes the item and id to optional
 * data. Read requests send those two bytes alone, while writes add one signed dBm byte. The answer
 * is read as a string or a signal value from byte 2 on.
 */
using System.Collections.Generic;
using System.Linq;
using QuaraTro.Utilities;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Component data the central keeps beside the component record. Payload: [item][id][data];
    /// the Write bit in the item byte marks a write, a read request carries no data and the answer
    /// repeats the item and id before the data (a SimpleString name or a signed dBm value).
    /// </summary>
    [CommandCode(0x18)]
    public sealed class ExtendedComponentData : Frame
    {
        public enum Item : byte
        {
            ComponentName = 0x01,
            NoiseLevel = 0x02,
            SignalStrength = 0x03,
            /// <summary>
            /// OR-ed onto an item to turn a read into a write: Write|NoiseLevel is 0x82.
            /// </summary>
            Write = 0x80
        }

        public ExtendedComponentData()
        {
        }

        private static ExtendedComponentData Create(Item item, LogId id, params byte[] data)
        {
            // With no data the payload is just [item][id], which is how every read request is
            // built.
            var payload = new List<byte> { (byte)item, (byte)id };
            payload.AddRange(data);
            return new ExtendedComponentData { Payload = payload.ToArray() };
        }

        public static ExtendedComponentData WriteNoiseLevel(LogId id, SignalStrength noise)
        {
            // The dBm value is stored as a signed byte: -80 is sent as 0xB0.
            return Create(Item.Write | Item.NoiseLevel, id, (byte)(sbyte)noise);
        }

        public static ExtendedComponentData WriteSignalStrength(LogId id, SignalStrength signal)
        {
            return Create(Item.Write | Item.SignalStrength, id, (byte)(sbyte)signal);
        }

        public static ExtendedComponentData ReadComponentName(LogId id)
        {
            return Create(Item.ComponentName, id);
        }

        public static ExtendedComponentData ReadNoiseLevel(LogId id)
        {
            return Create(Item.NoiseLevel, id);
        }

        public static ExtendedComponentData ReadSignalStrength(LogId id)
        {
            return Create(Item.SignalStrength, id);
        }

        public Item FieldItem
        {
            get { return (Item)Payload[0]; }
        }

        public LogId TargetId
        {
            get { return (LogId)Payload[1]; }
        }

        public SimpleString DataString
        {
            // Everything after the item and id is taken as the name text.
            get { return new SimpleString(Payload.Skip(2).ToArray()); }
        }

        public SignalStrength DataSignalStrength
        {
            get { return (SignalStrength)(sbyte)Payload[2]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameExtendedComponentData; }
        }

        public override string Decode(Base device)
        {
            // The data bytes are shown as hex. An item with Write set prints as its number, for
            // example 130, since that combination is not a named value.
            return string.Format("{0} - {1} {2}: {3}", Name, FieldItem, FormatId(TargetId),
                Converter.Bytes2HexStr(Payload.Skip(2).ToArray(), true));
        }
    }
}
