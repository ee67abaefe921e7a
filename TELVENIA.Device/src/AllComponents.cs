/*
 * Builds one sensor call aimed at the broadcast address and all groups, choosing a configuration
 * check or a communication check, and picks which components take part in the broadcast.
 */
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.Device
{
	public class AllComponents : IBroadcastTestable
	{
        public SensorCall TestBroadcast(bool acoustic, bool testAlarm, bool testConfiguration, byte delay)
        {
            // When testConfiguration is set, acoustic and testAlarm are ignored, and the call is
            // always made with its flag set to true.
            if (testConfiguration)
            {
				return SensorCall.TestConfigurationCheck( LogId.Broadcast, (Types.Zone)LogId.Broadcast, AGroups.All, true, delay );
            }
            else
            {
                return SensorCall.CommunicationCheck(LogId.Broadcast, (Types.Zone)LogId.Broadcast, AGroups.All, acoustic, testAlarm, delay);
            }
        }

        public string BroadcastName
        {
            get { return Strings.AllComponents; }
        }

        public List<Component> GetBroadcastMembers(IEnumerable<Component> source, bool testAlarm)
        {
            IEnumerable<Component> result = source.Where(c => c.Reachable);
            // During an alarm test, parent components are dropped as well as unreachable ones.
            if (testAlarm) result = result.Where(c => !c.IsParent);
            return result.ToList(); 
        }
	}
}
