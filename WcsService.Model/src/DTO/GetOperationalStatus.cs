using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns OperationalStatus of the specified device
    /// </summary>
    [Serializable]
    [Route(@"/operationalstatus/{DeviceSerial}", "POST")]
    [Route(@"/operationalstatus/{DeviceSerial}", "GET")]
    [Api(Description = "This service returns all OperationalStatus for a device defined by it's serial")]
    public sealed class GetOperationalStatus : TimedRequest<OperationalStatusDto[]>
    {
    }
}
