/*
 * View request bundling statistics for one device. It derives from PerDeviceRequest rather than
 * TimedRequest, so it declares its own Count and has no Before or After window.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    [Serializable]
    [Api(Description = "This service returns a specialized DTO containing all relevant information for WcsApp's \"Statistic\" View, i.e. SystemStatisticsDto, the latest MovingAverageRSSIDto's, and the latest values for both tresholds for RSSI values from the CentralDeviceParamsDto")]
    [Route(@"/view/statistics/{DeviceSerial}", "GET")]
    [Route(@"/view/statistics", "POST")]
    public sealed class GetViewStatistics : PerDeviceRequest<ViewStatisticsDto>
    {
        public GetViewStatistics()
        {
            // -1 is the "all statistics" setting and also the value that ToString hides.
            Count = -1;
        }

        [ApiMember(Name = "Count", ParameterType = "query", DataType = "int", IsRequired = false,
            Description = "Count states that you receive the n most recent values of the SystemStatisticsDto. " +
                          "If you do not specify it or specifiy -1, all SystemStatisticsDto for the current central are returned.")]
        public int Count
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Example: Count=5 gives "GetViewStatistics DeviceSerial=42 Count=5"; the default -1
            // leaves only the type name and serial.
            if (Count == -1)
            {
                return base.ToString();
            }

            return string.Format("{0} Count={1}", base.ToString(), Count);
        }
    }
}
