/*
 * Detail view of the central device itself: its decoded component and status, plus its current
 * line, operational and version data.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ViewComponentDetailsCentralDto : IDynamicViewComponentDetailsDto
    {
        public DecodedComponentWithStatusDto DecodedComponentWithStatus { get; set; }
        public DecodedLineStatusDto CurrentLineStatus { get; set; }
        public DecodedOperationalStatusDto CurrentOperationalStatus { get; set; }
        public CentralDeviceVersionDto CurrentCentralDeviceVersion { get; set; }
    }
}
