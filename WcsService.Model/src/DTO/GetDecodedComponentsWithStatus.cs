using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns a decoded representation of the components of the system together with the status
    /// of these components. You may specify whether you want to get data for all components, or limit them
    /// to a subset (LogicalIds property).
    /// </summary>
    [Serializable]
    [Route(@"/componentwithstatus/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Api(Description = @"This service returns a decoded representation of Components together with their ComponentStatus as specified by the request")]    
    [Route(@"/componentwithstatus/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    public sealed class GetDecodedComponentsWithStatus : CulturedComponentRequest<DecodedComponentWithStatusDto[]>
    {
    }
}
