/*
 * Routes a decoded, culture-specific view of central device parameters. The serial and culture
 * name come from the path, and the count and date window come from the query through
 * CulturedTimedRequest.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    [Serializable]
    [Api(@"This service returns decoded parameters of the central device based on the criteria you specify. Use for example https://service-host.example/centraldeviceparams/decoded/1607/de?Count=4 to query it.")]
    [Route(@"/centraldeviceparams/decoded/{DeviceSerial}/{CultureInfo}", "POST")]
    [Route(@"/centraldeviceparams/decoded/{DeviceSerial}/{CultureInfo}", "GET")]
    public sealed class GetDecodedCentralDeviceParams : CulturedTimedRequest<DecodedCentralDeviceParamsDto[]>
    {
    }
}
