/*
 * Declares the GET and POST routes for the central device parameters of one serial. All filtering
 * comes from the inherited Count, Before and After fields.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    [Serializable]
    [Api(Description = "This service returns all CentralDeviceParams for a device defined by it's serial")]
    [Route(@"/centraldeviceparams/{DeviceSerial}", "POST")]
    [Route(@"/centraldeviceparams/{DeviceSerial}", "GET")]
    public sealed class GetCentralDeviceParams : TimedRequest<CentralDeviceParamsDto[]>
    {
    }
}
