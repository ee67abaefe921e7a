/*
 * Collects the overview data of one central device: decoded parameters, version, statistics,
 * connection, status, component count, name, and line and operational status.
 */
using System;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ViewOverviewDto
    {
        public DecodedCentralDeviceParamsDto DecodedCentralDeviceParams { get; set; }
        public CentralDeviceVersionDto CentralDeviceVersion { get; set; }
        public SystemStatisticsDto SystemStatistics { get; set; }
        public ConnectionDto Connection { get; set; }
        public DecodedCentralDeviceStatusDto DecodedCentralDeviceStatus { get; set; }
        public int NumberOfComponents { get; set; }
        public string CentralDeviceName { get; set; }
        public DecodedLineStatusDto DecodedLineStatus { get; set; }
        public DecodedOperationalStatusDto DecodedOperationalStatusDto { get; set; }
    }
}
