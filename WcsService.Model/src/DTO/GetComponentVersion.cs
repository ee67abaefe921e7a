using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// This service returns the current version, features, and alarm groups of the specified component.
    /// </summary>
    [Serializable]
    [Api(Description = "This service returns a components version, features, and if available, alarm groups")]
    [Route(@"/componentversion/{DeviceSerial}", "POST")]
    [Route(@"/componentversion/{DeviceSerial}", "GET")]
    public sealed class GetComponentVersion : ComponentRequest<ComponentVersionDto[]>
    {
    }
}
