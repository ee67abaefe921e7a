using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns SRD data of the system. You may specify whether you want to get data about all srds in the system, or limit them
    /// to a subset (LogicalIds property).
    /// </summary>
    [Serializable]
    [Api(Description = @"This service returns the data of SRDs (temperature, pollution, smoke) as specified by the request")]
    [Route(@"/componentsrddata/{DeviceSerial}", "GET")]
    [Route(@"/componentsrddata/{DeviceSerial}", "POST")]
    public sealed class GetComponentSrdData : ComponentRequest<ComponentSrdDataDto[]>
    {
    }
}
