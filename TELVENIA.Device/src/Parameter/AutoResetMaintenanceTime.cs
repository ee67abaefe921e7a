/*
 * Retired parameter kept only as a marker. The Obsolete attribute with error set to true turns any
 * reference into a compile error, and the class is hidden from editors with visibility Never. Its
 * Name getter throws, and its default is the byte 12.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter
{
    [Serializable]
    [Obsolete("Not used anymore, remove", true)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public class AutoResetMaintenanceTime : DeviceParameter
    {
        public AutoResetMaintenanceTime()
        {
        }

        public override string Name
        {
            get { throw new NotImplementedException("AutoResetMaintenanceTime Name"); }
        }

        public override object DefaultValue
        {
            get { return (byte)12; }
        }
    }
}
