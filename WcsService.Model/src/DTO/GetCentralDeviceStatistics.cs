/*
 * Declares the GET and POST routes for the statistics of one serial, returned as
 * SystemStatisticsDto[]. Filtering comes only from the inherited Count, Before and After fields.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    [Serializable]
    [Api(Description = "This service returns all CentralDeviceStatistics for a device defined by it's serial")]
    [Route(@"/centraldevicestatistics/{DeviceSerial}", "GET")]
    [Route(@"/centraldevicestatistics/{DeviceSerial}", "POST")]

    public sealed class GetCentralDeviceStatistics : TimedRequest<SystemStatisticsDto[]>
    {
    }
}
