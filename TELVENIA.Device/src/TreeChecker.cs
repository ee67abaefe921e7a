/*
 * Validates a proposed radio tree against the device's structure limits and recorded signal data.
 * The tree is given as a map from each component to its parent, with null meaning unassigned. The
 * constructor reads the limits and signal thresholds from the device parameters once, so later
 * parameter changes need a new instance. CheckStructure first checks each distinct parent for
 * assignment, self-parenting, loops, cascade depth and child count. It then checks each
 * non-central component for assignment, the zone of every ancestor and the signal quality of its
 * link, throwing StructureException at the first violation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types;


namespace TELVENIA.Device
{
    public class TreeChecker
    {
        public Base Device { get; set; }
        public SignalStoreItem SignalStoreItem { get; set; }

        private bool _crossZoneRepeaters;
        private uint _maxChildren;
        private uint _maxCascades;
        private bool _allowUnassignedComponents;
        private bool _allowUnassignedRepeaters;

        /// <summary>
        /// These thresholds are passed to GetSignalClass when classing the worst channel of a link.
        /// </summary>
        private int _dbcLow;
        private int _dbcMid;



        public TreeChecker(Base device, SignalStoreItem ssi)
        {
            Device = device;
            SignalStoreItem = ssi;

            _crossZoneRepeaters = Device.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.CrossZoneRepeaters>().CastedValue;
            _maxChildren = Device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.MaxChildren>().CastedValue;
            _maxCascades = Device.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.MaxCascades>().CastedValue;
            _allowUnassignedComponents = Device.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.AllowUnassignedComponents>().CastedValue;
            _allowUnassignedRepeaters = Device.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.AllowUnassignedRepeaters>().CastedValue;
            _dbcLow = device.Parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
            _dbcMid = device.Parameters.GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;
        }

        /// <summary>
        /// checks if a given structure is valid
        /// </summary>
        public void CheckStructure(Dictionary<Component, IParent> structure)
        {
            // Check Parents
            foreach (IParent par in structure.Values.Distinct().ToArray())
            {
                // Every parent must itself be a key of the map, since the dictionary indexer
                // throws KeyNotFoundException otherwise. A non-central parent with no parent of
                // its own is rejected unless unassigned repeaters are allowed.
                if (par != null)
                {
                    if (!(par is CentralComponent))
                    {
                        if (structure[(Component)par] == null && !_allowUnassignedRepeaters)
                            throw new StructureException(string.Format(Strings.StructureExceptionRepeaterUnassigned, par.FullName));

                    }

                    if (structure[(Component)par] == par)
                        throw new StructureException(string.Format(Strings.StructureExceptionAssignSelf, par.FullName));

                    // The loop check must come before getLevel, which follows parent links without
                    // a visited set and would never end on a cycle.
                    if (isLooping(structure, par))
                        throw new StructureException(Strings.StructureExceptionLoop);

                    // The level counts hops above the parent. For R2 under R1 under the central
                    // component, getLevel(R2) is 2, which passes only if MaxCascades is at least
                    // 2.
                    if (getLevel(structure, (Component)par) > _maxCascades)
                        throw new StructureException(string.Format(Strings.StructureExceptionMaxCascades, par.FullName));

                    // Only children that are not themselves parents count against MaxChildren;
                    // repeaters under the same parent are not counted.
                    if (structure.Where(kvp => kvp.Value == par && !kvp.Key.IsParent).Count() > _maxChildren)
                        throw new StructureException(string.Format(Strings.StructureExceptionMaxChildren, par.FullName));
                }
            }

            // Check Children
            foreach (Component comp in structure.Keys)
            {
                if (!(comp is CentralComponent))
                {
                    IParent par = structure[comp];

                    if (!comp.IsParent && par == null && !_allowUnassignedComponents)
                        throw new StructureException(string.Format(Strings.StructureExceptionComponentUnassigned, comp.FullName));

                    // If par is null, isPathSameZone returns true at once, so par.FullName in the
                    // message is reached only when the component has a parent.
                    if (!_crossZoneRepeaters)
                        if (!isPathSameZone(structure, comp))
                            throw new StructureException(string.Format(Strings.StructureExceptionCrossZoneRepeaters, comp.FullName, par.FullName));

                    // A link must have recorded signal data, and its worst channel must be at
                    // least Low when classed with the low and mid thresholds.
                    if (par == null)
                        continue;

                    Dictionary<Channel, SignalNoisePair> signalData = SignalStoreItem.GetComponentData(comp, par);

                    if (signalData == null)
                        throw new StructureException(string.Format(Strings.StructureExceptionSignalStrength, comp.FullName, par.FullName));

                    if (SignalStoreItem.GetWorstChannel(signalData).Value.GetSignalClass(_dbcLow, _dbcMid) < SignalNoisePair.SignalClass.Low)
                        throw new StructureException(string.Format(Strings.StructureExceptionSignalStrength, comp.FullName, par.FullName));
                }
            }

        }

        private uint getLevel(Dictionary<Component, IParent> structure, Component comp)
        {
            Component c = (Component)structure[comp];
            uint lvl = 0;
            while (c != null)
            {
                lvl++;
                c = (Component)structure[c];
            }
            return lvl;
        }

        private bool isLooping(Dictionary<Component, IParent> structure, IParent parent)
        {
            // The walk starts at the parent's own parent. Returning to the start counts as
            // looping, and so does revisiting any node on a cycle that does not include the start.
            // For example, with A under B and B under A, starting from A gives c = B, then A,
            // which equals the start.
            IParent c = structure[(Component)parent];
            HashSet<IParent> visited = new HashSet<IParent>();

            while (c != null)
            {
                if (c == parent || !visited.Add(c))
                    return true;

                c = structure[(Component)c];
            }

            return false;
        }

        private bool isPathSameZone(Dictionary<Component, IParent> structure, Component comp)
        {
            IParent c = structure[comp];
            while (c != null)
            {
                // Central components are skipped, so a path may leave the zone only at the central
                // component; every other ancestor must share the component's zone.
                if (!(c is CentralComponent) && c.Zone != comp.Zone)
                    return false;

                c = structure[(Component)c];
            }
            return true;
        }
    }
}
