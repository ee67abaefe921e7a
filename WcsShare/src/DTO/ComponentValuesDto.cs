/*
 * Bundles the values of one component, battery, signal strength, SRD data and version entries,
 * into a single command result.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ComponentValuesDto : IDynamicCommandResultDto
    {
        public ComponentValuesDto()
        {
            // IsPartial starts false, and the nested parts stay null until they are assigned.
            IsPartial = false;
        }

        public uint LogicalId { get; set; }
        public ComponentBatteryDto Battery { get; set; }
        public ComponentSignalStrengthDto SignalStrength { get; set; }
        public ComponentSrdDataDto SrdData { get; set; }
        public ComponentVersionDto[] VersionData { get; set; }
        public bool IsPartial { get; set; }
    }
}
