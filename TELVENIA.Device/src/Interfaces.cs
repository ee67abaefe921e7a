/*
 * Declares small capability interfaces that device types implement: toggles for alarm indication,
 * broadcast testing and member selection, child removal, line status, and the view of a parent in
 * the device tree with its ids, names, level, zone, version and reachability.
 */
using System;
using System.Collections.Generic;

namespace TELVENIA.Device {
    public interface IAlarmIndicator {
        bool AlarmIndicationToggleEnabled { get; }
        bool AlarmIndicationEnabled { get; set; }
    }

    public interface IBroadcastTestable {
        TELVENIA.Device.Connection.Commands.SensorCall TestBroadcast(bool acoustic, bool testAlarm, bool testConfiguration, Byte delay);
        string BroadcastName { get; }
        List<Component> GetBroadcastMembers(IEnumerable<Component> source, bool testAlarm);
    }

    public interface IChildRemover {
        bool RemoveChildren(IParent parent, Base device);
    }

    public interface ILine {
        TELVENIA.Device.Types.LineStatus.LineStatusFlags LineStatus { get; set; }
    }

    public interface ILocalAlarmIndicator {
        bool LocalAlarmIndicationToggleEnabled { get; }
        bool LocalAlarmIndicationEnabled { get; set; }
    }

    /// <summary>
    /// Because IParent extends IComparable, every implementer must also supply an ordering, so
    /// parents can be sorted.
    /// </summary>
    public interface IParent : IComparable {
        UInt32 Id { get; set; }
        string DisplayId { get; }
        string Name { get; }
        string FullName { get; }
        Byte ParentId { get; set; }
        IParent Parent { get; }
        int Level { get; }
        Zone Zone { get; }
        string SoftwareVersion { get; set; }
        bool Reachable { get; }
    }
}
