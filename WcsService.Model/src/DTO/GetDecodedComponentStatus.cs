using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Get ComponentStatus of a specified device
    /// </summary>
    [Serializable]
    [Api(Description = @"This service returns a decoded representation of the ComponentStatus as specified by the request")]
    [Route(@"/componentstatus/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Route(@"/componentstatus/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    public sealed class GetDecodedComponentStatus : CulturedComponentRequest<DecodedComponentStatusDto[]>
    {
    }
}
