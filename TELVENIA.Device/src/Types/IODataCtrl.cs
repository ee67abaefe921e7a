/*
 * Wraps a single control byte as a BitArray and exposes bits 0 to 4 and bit 7 as named read-write
 * flags. Bit 0 is the least significant bit. RawValue packs the bits back into one byte. Bits 5
 * and 6 have no property, but they are kept and come back in RawValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TELVENIA.Device.Types
{
    public class IODataCtrl
    {
        private BitArray Value { get; set; }

        public byte RawValue
        {
            get
            {
                // CopyTo packs index 0 into the low bit, so RawValue returns the constructor value
                // plus any flag changes. Example: 0x8A sets Disabled, Delay and Set, and RawValue
                // gives 0x8A again.
                var retVal = new byte[1];
                Value.CopyTo(retVal, 0);
                return retVal[0];
            }
        }

        public IODataCtrl(byte value)
        {
            this.Value = new BitArray(new byte[] { value });
        }

        public bool FieldDisabled
        {
            get { return this.Value.Get(7); }
            set { this.Value.Set(7, value); }
        }

        public bool FieldFreq
        {
            get { return this.Value.Get(4); }
            set { this.Value.Set(4, value); }
        }

        public bool FieldDelay
        {
            get { return this.Value.Get(3); }
            set { this.Value.Set(3, value); }
        }

        public bool FieldImpulse
        {
            get { return this.Value.Get(2); }
            set { this.Value.Set(2, value); }
        }

        public bool FieldSet
        {
            get { return this.Value.Get(1); }
            set { this.Value.Set(1, value); }
        }

        public bool FieldActiv
        {
            get { return this.Value.Get(0); }
            set { this.Value.Set(0, value); }
        }

        /// <summary>
        /// Names are listed from bit 0 upward, so 0x8A prints "(Set, Delay, Disabled)". A byte with
        /// none of these bits set prints "()".
        /// </summary>
        public override string ToString()
        {
            var values = new List<string>();
            if (this.FieldActiv == true)
                values.Add("Active");
            if (this.FieldSet == true)
                values.Add("Set");
            if (this.FieldImpulse == true)
                values.Add("Impulse");
            if (this.FieldDelay == true)
                values.Add("Delay");
            if (this.FieldFreq == true)
                values.Add("Frequency");
            if (this.FieldDisabled == true)
                values.Add("Disabled");

            return string.Format("({0})", string.Join(", ", values.ToArray()));
        }
    }
}
