/*
 * Base for transceiver settings. Subclasses supply the bounds, default and current value as ints,
 * so callers can handle sbyte and byte settings alike. The id and type come from the
 * TransceiverParameterAttribute on the concrete class.
 */
using System;
using System.Linq;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Transceiver
{
    [Serializable]
    public abstract class TransceiverParameter : DeviceParameter
    {
        public abstract int GetMinimumValue();
        public abstract int GetMaximumValue();
        public abstract int GetDefaultValue();
        public abstract int GetCurrentValue();
        public abstract void SetCurrentValue(int value);
        public byte ParameterID
        {
            get
            {
                var attrib =  this.TransceiverParameterAttribute;
                // A class without the attribute reports id 0 here and type None in ParameterType.
                if (attrib == null)
                    return 0;
                return attrib.ParameterID;
            }
        }
        public TransceiverParameterAttribute.TransceiverParameterType ParameterType
        {
            get
            {
                var attrib = this.TransceiverParameterAttribute;
                if (attrib == null)
                    return TransceiverParameterAttribute.TransceiverParameterType.None;
                return attrib.ParameterType;
            }
        }
        public TransceiverParameterAttribute TransceiverParameterAttribute
        {
            get
            {
                // Reflection runs on every read, and inherited attributes count. The first match
                // is used, so LZOffset yields 0x0B and HeartbeatParameter.
                return GetType().GetCustomAttributes(typeof(TransceiverParameterAttribute), true).OfType<TransceiverParameterAttribute>().FirstOrDefault();
            }
        }
    }
}
