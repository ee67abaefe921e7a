using System;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using ServiceStack.ServiceHost;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// This service returns a decoded representation of CentralDeviceStatus
    /// </summary>
    [Serializable]
    [Api(Description = "This service returns a decoded representation of CentralDeviceStatus")]
    [Route(@"/centraldevicestatus/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Route(@"/centraldevicestatus/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    public sealed class GetDecodedCentralDeviceStatus : CulturedTimedRequest<DecodedCentralDeviceStatusDto[]>
    {
    }
}
