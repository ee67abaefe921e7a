/*
 * Holds one 16-bit component configuration word and exposes it as single-bit flags plus two 4-bit
 * fields: operation mode in bits 12–15 and parent id or level in bits 4–7. Implicit conversions
 * move the word to and from little-endian bytes, the Flags enum and a raw ushort. Every public
 * setter compares the value first, then edits only its own bits of the shared word and raises
 * PropertyChanged. Equality and hashing depend only on the stored word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiscUtil.Conversion;
using QuaraTro.Properties;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;
using ProtoBuf;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class ComponentConfig : INotifyPropertyChanged
    {
        public static implicit operator ComponentConfig(byte[] data)
        {
            // Reads only the first two bytes, low byte first, so {0x01, 0x08} gives 0x0801, which
            // is BuzzerOn and Central; any later bytes are ignored.
            return new ComponentConfig() { Config = EndianBitConverter.Little.ToUInt16(data, 0) };
        }

        public static implicit operator ComponentConfig(Flags flags)
        {
            return new ComponentConfig() { Config = (ushort)flags };
        }

        public static implicit operator ComponentConfig(ushort flags)
        {
            return new ComponentConfig() { Config = flags };
        }

        public static implicit operator byte[](ComponentConfig data)
        {
            // Writes two bytes, low byte first, mirroring the byte-array conversion above, so a
            // round trip keeps the word unchanged.
            return EndianBitConverter.Little.GetBytes(data.Config);
        }

        [Flags]
        public enum Flags : ushort
        {
            /// <summary>
            /// Bits 8–11 and 0–3 are single flags; bits 4–7 and 12–15 have no members here and are
            /// reached only through the two masks below.
            /// </summary>
            BuzzerOn = 0x800,
            Shutdown = 0x400,
            OverRepeater = 0x200,
            Registered = 0x100,
            SlotSlave = 8,
            ActiveSlave = 4,
            Repeater = 2,
            Central = 1
        }

        /// <summary>
        /// 0xF is the largest value the 4-bit ParentIdOrLevel field can hold.
        /// </summary>
        public static readonly byte ParentUnassigned = 0xF;
        /// <summary>
        /// First byte of a simulated SB0 frame (SimulateSB0Frame): an output status, a network event.
        /// </summary>
        public static readonly byte Output = 0xF0;
        public static readonly byte NetworkEvent = 0xF8;
        /// <summary>
        /// Cast to Flags so the mask can be combined with Data directly, even though 0xF000 matches
        /// no named member.
        /// </summary>
        public static readonly ComponentConfig.Flags OperationModeMask = (ComponentConfig.Flags)0xF000;
        public static readonly ComponentConfig.Flags ParentIdOrLevelMask = (ComponentConfig.Flags)0xF0;

        public ushort Config
        {
            get { return (ushort)Data; }
            set
            {
                // Returning early when nothing changed means assigning the current value raises no
                // event.
                if (Config == value) return;
                Data = (Flags)value;
                this.RaisePropertyChanged("Config");
            }
        }

        public byte OperationMode
        {
            // Example: a word of 0x3A05 masked with 0xF000 gives 0x3000, and shifting right by 12
            // gives mode 3.
            get { return (byte)((((ushort)Data) & ((ushort)OperationModeMask)) >> 12); }
            set
            {
                if (OperationMode == value) return;
                // The field is cleared first so that OR-ing the new value cannot leave old mode
                // bits set.
                Data &= ~(Flags)OperationModeMask;
                // Masking after the shift keeps only the low 4 bits of value, so 0x13 becomes
                // 0x13000 & 0xF000 = 0x3000 and reads back as 3.
                Data |= (Flags)((value << 12) & (ushort)OperationModeMask);
                this.RaisePropertyChanged("OperationMode");
            }
        }
        public bool BuzzerOn
        {
            get { return (((ushort)Data) & (ushort)Flags.BuzzerOn) > 0; }
            set
            {
                if (BuzzerOn == value) return;
                // Sets or clears just this bit and leaves the other flags and the 4-bit fields as
                // they were.
                if (value) Data |= Flags.BuzzerOn;
                else Data &= ~Flags.BuzzerOn;
                this.RaisePropertyChanged("BuzzerOn");
            }
        }
        public bool Shutdown
        {
            get { return (((ushort)Data) & (ushort)Flags.Shutdown) > 0; }
            set
            {
                if (Shutdown == value) return;
                if (value) Data |= Flags.Shutdown;
                else Data &= ~Flags.Shutdown;
                this.RaisePropertyChanged("Shutdown");
            }
        }
        public bool OverRepeater
        {
            get { return (((ushort)Data) & (ushort)Flags.OverRepeater) > 0; }
            set
            {
                if (OverRepeater == value) return;
                if (value) Data |= Flags.OverRepeater;
                else Data &= ~Flags.OverRepeater;
                this.RaisePropertyChanged("OverRepeater");
            }
        }
        public bool Registered
        {
            get { return (((ushort)Data) & (ushort)Flags.Registered) > 0; }
            set
            {
                if (Registered == value) return;
                if (value) Data |= Flags.Registered;
                else Data &= ~Flags.Registered;
                this.RaisePropertyChanged("Registered");
            }
        }
        public byte ParentIdOrLevel
        {
            get { return (byte)((((ushort)Data) & ((ushort)ParentIdOrLevelMask)) >> 4); }
            set
            {
                // The same clear-then-OR pattern as OperationMode, here on bits 4–7; for example,
                // 0xF becomes 0xF0 in the word.
                if (ParentIdOrLevel == value) return;
                Data &= ~(Flags)ParentIdOrLevelMask;
                Data |= (Flags)((value << 4) & (ushort)ParentIdOrLevelMask);
                this.RaisePropertyChanged("ParentIdOrLevel");
            }
        }
        public bool SlotSlave
        {
            get { return (((ushort)Data) & (ushort)Flags.SlotSlave) > 0; }
            set
            {
                if (SlotSlave == value) return;
                if (value) Data |= Flags.SlotSlave;
                else Data &= ~Flags.SlotSlave;
                this.RaisePropertyChanged("SlotSlave");
            }
        }
        public bool ActiveSlave
        {
            get { return (((ushort)Data) & (ushort)Flags.ActiveSlave) > 0; }
            set
            {
                if (ActiveSlave == value) return;
                if (value) Data |= Flags.ActiveSlave;
                else Data &= ~Flags.ActiveSlave;
                this.RaisePropertyChanged("ActiveSlave");
            }
        }
        public bool Repeater
        {
            get { return (((ushort)Data) & (ushort)Flags.Repeater) > 0; }
            set
            {
                if (Repeater == value) return;
                if (value) Data |= Flags.Repeater;
                else Data &= ~Flags.Repeater;
                this.RaisePropertyChanged("Repeater");
            }
        }
        public bool Central
        {
            get { return (((ushort)Data) & (ushort)Flags.Central) > 0; }
            set
            {
                if (Central == value) return;
                if (value) Data |= Flags.Central;
                else Data &= ~Flags.Central;
                this.RaisePropertyChanged("Central");
            }
        }

        private Flags _data;
        /// <summary>
        /// The private setter raises no event, so only the public setters notify listeners, and
        /// only after their own change check.
        /// </summary>
        private Flags Data
        {
            get { return _data; }
            set
            {
                _data = value;
            }
        }

        public override string ToString()
        {
            List<string> items = new List<string>();
            if (BuzzerOn) items.Add(Strings.ComponentConfigBuzzerOn);
            if (Shutdown) items.Add(Strings.ComponentConfigShutdown);
            if (OverRepeater) items.Add(Strings.ComponentConfigOverRepeater);
            if (Registered) items.Add(Strings.ComponentConfigRegistered);
            if (SlotSlave) items.Add(Strings.ComponentConfigSlotSlave);
            if (ActiveSlave) items.Add(Strings.ComponentConfigActiveSlave);
            if (Repeater) items.Add(Strings.ComponentConfigRepeater);
            if (Central) items.Add(Strings.ComponentConfigCentral);
            // Flags are listed in a fixed order from the high bit to the low bit, while mode and
            // parent id or level are always appended, even when they are zero.
            items.Add(string.Format(Strings.ComponentConfigOperationModeFormat, OperationMode));
            items.Add(string.Format(Strings.ComponentConfigParentIdOrLevelFormat, ParentIdOrLevel));
            return string.Join(", ", items.ToArray());
        }

        public bool Equals(ComponentConfig other)
        {
            // With no == operator defined here, this is a reference null check; otherwise two
            // instances are equal when their words match.
            if (other == null) return false;
            return other._data == this._data;
        }

        public override bool Equals(object other)
        {
            if (other is ComponentConfig)
                return Equals((ComponentConfig)other);
            // Falls back to object reference equality, which is false for null and for any object
            // that is not a ComponentConfig.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // The hash is built from the same word that Equals compares, so equal instances hash
            // alike.
            return ((ushort)_data).GetHashCode();
        }
        /// <summary>
        /// Marking the backing field NonSerialized keeps subscribers out of the binary-serialized
        /// state.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string info)
        {
            // The null check skips raising when nobody is subscribed; handlers run synchronously
            // inside the setter that changed the value.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
