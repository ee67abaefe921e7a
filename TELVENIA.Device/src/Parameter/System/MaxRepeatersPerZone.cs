/*
 * Reuses MaxPointsPerZone's value handling and replaces only the name and description texts. The
 * range, default and device encoding are therefore those of the base class.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Maximum number of repeaters per physical zone; -1 is unlimited. Values as MaxPointsPerZone.
    /// </summary>
    [Serializable]
    [ParameterId(14)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    public class MaxRepeatersPerZone : MaxPointsPerZone {

        public MaxRepeatersPerZone() {
        }

        /// <summary>
        /// Only these two texts differ from MaxPointsPerZone, so changing the value rules there
        /// changes them here too.
        /// </summary>
        public override string Name {
            get { return Strings.ParameterMaxRepeatersPerZoneName; }
        }

        public override string Description {
            get { return Strings.ParameterMaxRepeatersPerZoneDescription; }
        }
    }
}
