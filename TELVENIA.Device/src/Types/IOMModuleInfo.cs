/*
 * Decodes a module status byte: bits 0 and 1 are the input states, bits 2 and 3 are the output
 * states, bits 4 to 6 hold the module address and bit 7 marks the module disabled. The flags are
 * read from a BitArray built once in the constructor, while the address is read from RawValue. A
 * static helper decides from the relay address and the panel version whether outputs may be
 * configured.
 */
using System;
using System.Collections;

namespace TELVENIA.Device.Types {
    /// <summary>
    /// Module info
    /// </summary>
    public sealed class IOMModuleInfo {
        private BitArray Value { get; set; }

        public byte RawValue { get; set; }

        /// <summary>
        /// Constructor for the general module data flags
        /// </summary>
        /// <param name="value">Raw data from the module</param>
        public IOMModuleInfo(byte value) {
            Value = new BitArray(new byte[] { value });
            RawValue = value;
        }

        public bool FieldModuleDisabled { get { return Value.Get( 7 ); } }
        public bool FieldStateOutput2 { get { return Value.Get( 3 ); } }
        public bool FieldStateOutput1 { get { return Value.Get( 2 ); } }
        public bool FieldStateInput2 { get { return Value.Get( 1 ); } }
        public bool FieldStateInput1 { get { return Value.Get( 0 ); } }
        /// <summary>
        /// Masks bits 4 to 6 and shifts them down, giving 0 to 7. Example: 0x35 gives address 3,
        /// Input1 true, Input2 false, Output1 true, Output2 false.
        /// </summary>
        public UInt16 FieldModuleAddress { get { return ( UInt16 )( ( RawValue & ( 0x07 << 4 ) ) >> 4 ); } }

        public override string ToString() {
            // The placeholders are reordered so that inputs print before outputs: 0x35 gives
            // "Module 3 (On)  In=True,False Out=True,False".
            return string.Format( "Module {0} ({1})  In={4},{5} Out={2},{3}", FieldModuleAddress, FieldModuleDisabled ? "Off" : "On", FieldStateOutput1, FieldStateOutput2, FieldStateInput1, FieldStateInput2 );
        }

        /// <summary>
        /// Address 1 depends on the panel version; 2 to 4 are never configurable, 5 to 12 always
        /// are, and any other address, including 0x0E, is not.
        /// </summary>
        public static bool OutputsAreConfigurable( UInt16 relayAddress, Version panelVersion ) {
            switch ( relayAddress ) {
                case 0x01:
                    return panelVersion >= new Version( 1, 6, 7 );

                case 0x02:
                case 0x03:
                case 0x04:
                    // 2-4 haben fest programmierte Flags, die nicht änderbar sind
                    return false;

                case 0x05:
                case 0x06:
                case 0x07:
                case 0x08:
                case 0x09:
                case 0x0A:
                case 0x0B:
                case 0x0C:
                    // 5-12 haben konfigurierbare Flags
                    return true;

                case 0x0E:
                default:
                    return false;
            }
        }
    }
}
