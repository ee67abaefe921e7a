/*
 * Reads a component value frame whose payload is a source id byte, a value type byte and then the
 * values. Value maps each value index to the payload byte two places further on and gives 0 past
 * the end, so the typed fields of every layout read the same bytes and never throw on a short
 * frame. The Has properties tell from the payload length which optional VersionAndFeatures fields
 * were sent. Decode shows only the id, the type and the raw value bytes in hex.
 */
using System.Linq;
using MiscUtil.Conversion;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Values of a component, sent by the central unasked or as the answer to a value query:
    /// [source id][value type][values]. The value types and their layouts, from payload byte 2:
    /// VersionAndFeatures [version][features][alarm groups u16][BAS01 version][type code]
    /// [SRD version][serial number u32], where a short frame leaves out the fields from the BAS01
    /// version on; BatteryValues [primary %][primary 0.1 V][primary 0.1 Ohm][secondary %]
    /// [secondary 0.1 V][secondary 0.1 Ohm][tertiary 0.1 V]; SensorData [smoke %][pollution %]
    /// [temperature, signed °C]; SignalStrengthAndAmplifier [signal, signed dBm][amplifier].
    /// </summary>
    [CommandCode(0x60)]
    public sealed class SetComponentValueV2 : Frame
    {
        /// <summary>
        /// The same selectors as GetComponentValue's.
        /// </summary>
        public enum ComponentValueType : byte
        {
            SignalStrengthAndAmplifier = 0x00,
            BatteryValues = 0x27,
            SensorData = 0xCE,
            VersionAndFeatures = 0xFF
        }

        public SetComponentValueV2()
        {
        }

        /// <summary>
        /// Unlike the value fields, this and FieldComponentValueType index the payload directly and
        /// throw on a payload too short to hold them.
        /// </summary>
        public LogId FieldSourceId
        {
            get { return (LogId)Payload[0]; }
        }

        public ComponentValueType FieldComponentValueType
        {
            get { return (ComponentValueType)Payload[1]; }
        }

        /// <summary>
        /// Value index i is payload byte i + 2; for example, with a 4-byte payload Value(2) reads
        /// index 4, which is missing, so it gives 0.
        /// </summary>
        private byte Value(int index)
        {
            return Payload.Length > index + 2 ? Payload[index + 2] : (byte)0;
        }

        #region VersionAndFeatures

        /// <summary>
        /// None of the fields in these regions check the value type, so callers must check
        /// FieldComponentValueType first; otherwise they read another layout's bytes.
        /// </summary>
        public byte FieldVersion { get { return Value(0); } }
        public byte FieldFeatures { get { return Value(1); } }
        /// <summary>
        /// Little-endian: value bytes 0x01 and 0x02 give 0x0201.
        /// </summary>
        public AGroups FieldAGroups { get { return new AGroups((ushort)(Value(2) | (Value(3) << 8))); } }
        /// <summary>
        /// A short frame of 6 bytes ends after the alarm groups, so this and every later Has
        /// property are false.
        /// </summary>
        public bool HasFieldBAS01Version { get { return Payload.Length > 6; } }
        public byte FieldBAS01Version { get { return Value(4); } }
        public bool HasFieldTypeCode { get { return Payload.Length > 7; } }
        public TypeCodes.Components FieldTypeCode { get { return (TypeCodes.Components)Value(5); } }
        public bool HasFieldSRDVersion { get { return Payload.Length > 8; } }
        public byte FieldSRDVersion { get { return Value(6); } }
        public bool HasFieldSerialNumber { get { return Payload.Length > 12; } }
        /// <summary>
        /// Payload bytes 9 to 12, little-endian; 0 unless all four were sent.
        /// </summary>
        public uint FieldSerialNumber { get { return HasFieldSerialNumber ? EndianBitConverter.Little.ToUInt32(Payload, 9) : 0; } }

        #endregion

        #region BatteryValues

        public byte FieldPrimaryBatteryPercent { get { return Value(0); } }
        /// <summary>
        /// In 0.1 V units: a raw value of 36 gives 3.6.
        /// </summary>
        public float FieldPrimaryBatteryVoltage { get { return Value(1) / 10f; } }
        public float FieldPrimaryBatteryInternalResistance { get { return Value(2) / 10f; } }
        public byte FieldSecondaryBatteryPercent { get { return Value(3); } }
        public float FieldSecondaryBatteryVoltage { get { return Value(4) / 10f; } }
        public float FieldSecondaryBatteryInternalResistance { get { return Value(5) / 10f; } }
        public float FieldTertiaryBatteryVoltage { get { return Value(6) / 10f; } }

        #endregion

        #region SensorData

        public byte FieldSensorDataSRDSmokePercent { get { return Value(0); } }
        public byte FieldSensorDataSRDPollutionPercent { get { return Value(1); } }
        /// <summary>
        /// The byte is signed: 0xFB gives -5 °C.
        /// </summary>
        public sbyte FieldSensorDataSRDTemperatureCelsius { get { return (sbyte)Value(2); } }

        #endregion

        #region SignalStrengthAndAmplifier

        /// <summary>
        /// Read as signed dBm before the cast: 0xB5 gives -75.
        /// </summary>
        public SignalStrength FieldSignalStrength { get { return (SignalStrength)(sbyte)Value(0); } }
        public byte FieldAmplifier { get { return Value(1); } }

        #endregion

        public override string Name
        {
            get { return Strings.CommandNameSetComponentValue; }
        }

        public override string Decode(Base device)
        {
            // Without the id and type bytes, this returns a missing-data text instead of letting
            // the field getters throw.
            if (Payload.Length < 2)
                return string.Format("{0} - {1}", Name, Strings.FrameSetComponentValueMissingData);
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameSetComponentValueV2Format, FormatId(FieldSourceId), SourceId,
                FieldComponentValueType, Converter.Bytes2HexStr(Payload.Skip(2).ToArray(), true)));
        }
    }
}
