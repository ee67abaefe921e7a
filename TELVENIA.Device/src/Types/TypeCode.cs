/*
 * Holds a two-byte component type code. Byte 0 holds the flags and byte 1 the component code, and
 * the array is marked as protobuf member 1 for serialization. Read as a little-endian UInt16, the
 * code is the high byte. Example: 0x0A05 gives flags 0x05 and code 0x0A. ToString shows the
 * localized short name of the code.
 */
using System;
using ProtoBuf;
using MiscUtil.Conversion;
using QuaraTro.SystemDefs.TELVENIA;

namespace TELVENIA.Device.Types {
    [Serializable]
    [ProtoContract]
    public class TypeCode {
        [ProtoMember( 1 )]
        private readonly byte[] _tc;

        /// <summary>
        /// Zero code and zero flags.
        /// </summary>
        public TypeCode() {
            _tc = new byte[2];
        }

        public TypeCode(TypeCodes.Components code, TypeCodes.ComponentFlags flags) {
            _tc = new byte[2];
            this.Code = code;
            this.Flags = flags;
        }

        public TypeCode(UInt16 tc)
          : this(EndianBitConverter.Little.GetBytes(tc)) {
        }

        public TypeCode(Byte[] tc) {
            // The array is kept by reference, so the Code and Flags setters write into the
            // caller's array; any length other than 2 throws.
            _tc = tc;
            if (_tc.Length != 2)
                throw new ArgumentOutOfRangeException(Strings.ErrorTypeCodeLength);
        }

        public static implicit operator Byte[] (TypeCode tc) {
            return tc._tc;
        }

        public static implicit operator UInt16(TypeCode tc) {
            return EndianBitConverter.Little.ToUInt16(tc._tc, 0);
        }

        public static implicit operator TypeCode(UInt16 tc) {
            return new TypeCode(tc);
        }

        public static implicit operator TypeCode(Byte[] tc) {
            return new TypeCode(tc);
        }

        public TypeCodes.Components Code {
            get { return (TypeCodes.Components)_tc[1]; }
            set { _tc[1] = (byte)value; }
        }

        public TypeCodes.ComponentFlags Flags {
            get { return (TypeCodes.ComponentFlags)_tc[0]; }
            set { _tc[0] = (byte)value; }
        }

        public override String ToString() {
            return TypeCodes.GetLocalizedShortName(this.Code);
        }

    }
}
