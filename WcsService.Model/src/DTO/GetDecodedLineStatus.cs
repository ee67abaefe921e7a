using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Get DecodedLineStatus of a specified device
    /// </summary>
    [Serializable]
    [Route(@"/linestatus/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Route(@"/linestatus/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    [Api(Description = "This service returns the decoded LineStatus of a device")]
    public sealed class GetDecodedLineStatus : CulturedTimedRequest<DecodedLineStatusDto[]>
    {
    }
}
