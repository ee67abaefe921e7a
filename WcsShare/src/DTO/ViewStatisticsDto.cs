/*
 * Command result with system statistics and moving-average RSSI series, plus the two nullable
 * required signal-noise differences.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ViewStatisticsDto : IDynamicCommandResultDto
    {
        public SystemStatisticsDto[] SystemStatistics { get; set; }
        public MovingAverageRSSIDto[] MovingAverageRSSI { get; set; }

        public int? RequiredSignalNoiseDifferenceLow { get; set; }
        public int? RequiredSignalNoiseDifferenceMid { get; set; }
    }
}
