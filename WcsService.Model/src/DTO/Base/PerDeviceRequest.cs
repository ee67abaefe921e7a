/*
 * Gives each per-device request a DeviceSerial read from the route path. The log text is the
 * runtime type name plus the serial, for example "GetComponents DeviceSerial=42".
 */
using System;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO.Base
{
    [Serializable]
    public class PerDeviceRequest<T> : Request<T>, IPerDeviceRequest
    {
        [ApiMember(Name = "DeviceSerial", ParameterType = "path", DataType = "uint", IsRequired = true,
            Description = "Serial of the device from which component status should be retrieved")]
        public uint DeviceSerial
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0} DeviceSerial={1}", GetType().Name, DeviceSerial);
        }
    }
}
