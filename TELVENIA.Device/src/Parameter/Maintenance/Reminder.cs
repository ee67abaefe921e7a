/*
 * Maintenance reminder switch with id 0x000C and full visibility. It holds a Boolean that defaults
 * to true, is displayed through EnabledDisabledConverter, and travels to the device as a single
 * byte: 1 for true, 0 for false.
 */
using TELVENIA.Device.Parameter.Attributes;
using QuaraTro.Properties;
using System;

namespace TELVENIA.Device.Parameter.Maintenance
{
    [Serializable]
    [ParameterId(0x000C)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Full)]
    public class Reminder : DeviceParameter
    {
        public Reminder()
        {
            Initialize();
        }

        public override String Name
        {
            get { return Strings.ParameterMaintenanceReminderName; }
        }

        public override String Description
        {
            get { return Strings.ParameterMaintenanceReminderDescription; }
        }

        public override String Category
        {
            get { return Strings.ParameterCategoryMaintenanceInterval; }
        }

        public override Type Converter
        {
            get { return typeof (EnabledDisabledConverter); }
        }

        public override Object DefaultValue
        {
            get { return true; }
        }

        public override Byte[] DeviceValue
        {
            get { return new Byte[] {((Boolean) Value) ? (Byte) 1 : (Byte) 0}; }
            // Any nonzero first byte reads as true, so 0x02 gives true. Bytes after the first are
            // ignored, and an empty array throws IndexOutOfRangeException.
            set { Value = ((value[0] > 0) ? 1 : 0) != 0; }
        }
    }
}
