/*
 * Detail view of one component: the decoded component and status, its current values, and the two
 * nullable required signal-noise differences.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ViewComponentDetailsComponentDto : IDynamicViewComponentDetailsDto
    {
        public DecodedComponentWithStatusDto DecodedComponentWithStatus { get; set; }
        public ComponentValuesDto CurrentComponentValues { get; set; }
        public int? RequiredSignalNoiseDifferenceLow { get; set; }
        public int? RequiredSignalNoiseDifferenceMid { get; set; }
    }
}
