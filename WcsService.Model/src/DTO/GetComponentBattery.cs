using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Get ComponentBatteryStatus of a specified device
    /// </summary>
    [Serializable]
    [Api(Description = "This service returns all ComponentBattery-Data for a device defined by it's serial")]
    [Route(@"/componentbattery/{DeviceSerial}", "POST")]
    [Route(@"/componentbattery/{DeviceSerial}", "GET")]
    public sealed class GetComponentBattery : ComponentRequest<ComponentBatteryDto[]>
    {
    }
}
