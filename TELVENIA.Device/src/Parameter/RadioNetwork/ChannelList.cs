/*
 * Retired radio-network parameter whose Obsolete error flag blocks every use at compile time. Its
 * default is a new 14-byte array of zeros, and its Name getter throws.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [Obsolete("Not used anymore, remove and use ChannelGroup",true)]
    public class ChannelList : DeviceParameter
    {
        public ChannelList()
        {
        }

        public override string Name
        {
            get { throw new NotImplementedException(); }
        }

        public override object DefaultValue
        {
            get { return new byte[14]; }
        }
    }
}
