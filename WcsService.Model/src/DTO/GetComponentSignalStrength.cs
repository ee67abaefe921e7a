using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Get ComponentSignalStrength of a defined device
    /// </summary>
    [Serializable]
    [Route(@"/componentsignalstrength/{DeviceSerial}", "POST")]
    [Route(@"/componentsignalstrength/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns all ComponentSignalStrentgh for a device defined by it's serial")]
    public sealed class GetComponentSignalStrength : ComponentRequest<ComponentSignalStrengthDto[]>
    {
    }
}
