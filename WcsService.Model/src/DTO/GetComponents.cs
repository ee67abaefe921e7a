using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Obtains all components of the system, for a device defined by it's serial number.
    /// </summary>
    [Serializable]
    [Api(Description = "This service returns all Components for a device defined by it's serial")]
    [Route(@"/component/{DeviceSerial}", "POST")]
    [Route(@"/component/{DeviceSerial}", "GET")]
    public sealed class GetComponents : PerDeviceRequest<ComponentDto[]>
    {
    }
}
