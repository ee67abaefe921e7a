/*
 * Builds the command frame that asks a component for values and turns it back into display text.
 * The payload is two bytes: the target LogId and a selector byte. Each named factory builds the
 * frame for an id and then overwrites the selector. Its parameterless twin passes id byte 0xFF.
 * Decode prints both bytes back.
 */
namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x16)]
    public sealed class GetComponentValue : Frame
    {
        /// <summary>
        /// Assigns no payload, so Decode works only after a payload of at least two bytes has been
        /// set elsewhere.
        /// </summary>
        public GetComponentValue()
        {
        }

        public GetComponentValue(Types.LogId id)
        {
            // Index 0 holds the target id and index 1 the selector. 0x0F is the default and the
            // same value GetAll writes, so every factory only has to replace index 1.
            Payload = new byte[]
                          {
                              (byte) id,
                              0x0F
                          };
        }

        public static GetComponentValue GetAll()
        {
            return GetAll((Types.LogId) (byte) 0xFF);
        }

        public static GetComponentValue GetAll(Types.LogId id)
        {
            var value = new GetComponentValue(id);
            value.Payload[1] = 0x0F;
            return value;
        }

        public static GetComponentValue GetSoftwareVersion()
        {
            return GetSoftwareVersion((Types.LogId) (byte) 0xFF);
        }

        public static GetComponentValue GetSoftwareVersion(Types.LogId id)
        {
            var value = new GetComponentValue(id);
            value.Payload[1] = 0xFF;
            return value;
        }

        public static GetComponentValue GetSignalStrength()
        {
            return GetSignalStrength((Types.LogId) (byte) 0xFF);
        }

        public static GetComponentValue GetSignalStrength(Types.LogId id)
        {
            var value = new GetComponentValue(id);
            value.Payload[1] = 0x00;
            return value;
        }

        public static GetComponentValue GetEnergy()
        {
            return GetEnergy((Types.LogId) (byte) 0xFF);
        }

        public static GetComponentValue GetEnergy(Types.LogId id)
        {
            var value = new GetComponentValue(id);
            value.Payload[1] = 0x27;
            return value;
        }

        public static GetComponentValue GetSRDValues()
        {
            return GetSRDValues((Types.LogId) (byte) 0xFF);
        }

        public static GetComponentValue GetSRDValues(Types.LogId id)
        {
            var value = new GetComponentValue(id);
            value.Payload[1] = 0xCE;
            return value;
        }

        public override string Name
        {
            get
            {
                return Device.Strings.CommandNameGetComponentData;
            }
        }

        public override string Decode(Base device)
        {
            // Index 0 is shown as a LogId and index 1 as the raw selector byte, so a selector with
            // no factory still formats.
            return string.Format(Device.Strings.FrameGetComponentData, Name, (Types.LogId) Payload[0], Payload[1]);
        }
    }
}
