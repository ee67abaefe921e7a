/*
 * Represents a numbered zone that exists in the network, holds a list of virtual zones and takes
 * part in broadcast tests and line-status reporting. Its name comes from the zone id and cannot be
 * set. TestBroadcast builds the sensor call for a test, GetBroadcastMembers picks the components
 * the test covers, and LineStatus notifies listeners when it changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device {
    /// <summary>
    /// Zone that physically exists in the network and can hold virtual zones
    /// </summary>
    [Serializable]
    public class PhysicalZone : Zone, IBroadcastTestable, ILine {

        public BindingList<VirtualZone> VirtualZones;

        private TELVENIA.Device.Types.LineStatus.LineStatusFlags _lineStatus;

        public PhysicalZone(int id)
            : base(id) {
            ConstructorCommon();
        }

        public PhysicalZone(int id, int maxPoints)
            : base(id, maxPoints) {
            ConstructorCommon();
        }

        private void ConstructorCommon() {
            // Both constructors run this, so VirtualZones is never null after construction.
            VirtualZones = new BindingList<VirtualZone>();
        }

        public override string Name {
            get {
                return String.Format(Strings.ZoneFmt, Id);
            }
            set {
                throw new InvalidOperationException(Strings.PhysicalZoneNameError);
            }
        }

        public override string ShortName {
            get {
                return String.Format(Strings.ZoneShortFmt, Id);
            }
        }

        public SensorCall TestBroadcast(bool acoustic, bool testAlarm, bool testConfiguration, byte delay) {
            SensorCall call;
            if (testConfiguration) {
                // testConfiguration takes precedence, and then acoustic and testAlarm are not
                // passed on. Either way, log id 255, group mask 0 and the zone id cast to a byte
                // are sent.
                call = SensorCall.TestConfigurationCheck((Types.LogId)(byte)255, (Types.Zone)(byte)Id, (Types.AGroups)(ushort)0, true, delay);
            } else {
                call = SensorCall.CommunicationCheck((Types.LogId)(byte)255, (Types.Zone)(byte)Id, (Types.AGroups)(ushort)0, acoustic, testAlarm, delay);
            }
            return call;
        }

        public string BroadcastName {
            get {
                return Name;
            }
        }

        public List<Component> GetBroadcastMembers(IEnumerable<Component> source, bool testAlarm) {
            // Members are the components assigned to this very zone instance, compared by
            // reference, plus every parent component. Unreachable ones are dropped, and parents
            // are dropped as well when testAlarm is set.
            IEnumerable<Component> members = source.Where(c => (c.Zone != null && ReferenceEquals(c.Zone, this)) || c.IsParent);
            members = members.Where(c => c.Reachable);
            if (testAlarm) {
                members = members.Where(c => !c.IsParent);
            }
            return members.ToList();
        }

        public TELVENIA.Device.Types.LineStatus.LineStatusFlags LineStatus {
            get {
                return _lineStatus;
            }
            set {
                // PropertyChanged fires only when the status actually changes.
                if (value == _lineStatus)
                    return;
                _lineStatus = value;
                RaisePropertyChanged("LineStatus");
            }
        }
    }
}
