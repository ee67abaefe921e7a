using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Obtains the signal strength, battery data, and srd data for components
    /// </summary>
    [Serializable]
    [Api(Description = "This service returns the combined data of components: Battery, Signalstrength and -- if applicable -- SRD data. ")]
    [Route(@"/componentvalues/{DeviceSerial}", "POST")]
    [Route(@"/componentvalues/{DeviceSerial}", "GET")]
    public sealed class GetComponentValues : ComponentRequest<ComponentValuesDto[]>
    {
    }
}
