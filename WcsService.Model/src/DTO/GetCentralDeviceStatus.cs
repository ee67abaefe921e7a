/*
 * Declares the GET and POST routes for the central device status of one serial. All filtering
 * comes from the inherited Count, Before and After fields.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    [Serializable]
    [Api(Description = "This service returns all CentralDeviceStatus for a device defined by it's serial")]
    [Route(@"/centraldevicestatus/{DeviceSerial}", "POST")]
    [Route(@"/centraldevicestatus/{DeviceSerial}", "GET")]
    public sealed class GetCentralDeviceStatus : TimedRequest<CentralDeviceStatusDto[]>
    {
    }
}
