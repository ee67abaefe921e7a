using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns a decoded representation of OperationalStatus of the specified device
    /// </summary>
    [Serializable]
    [Route(@"/operationalstatus/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Route(@"/operationalstatus/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    [Api(Description="This service returns a decoded representation of OperationalStatus for a device defined by it's serial")]
    public sealed class GetDecodedOperationalStatus : CulturedTimedRequest<DecodedOperationalStatusDto[]>
    {
    }
}
