/*
 * Tests of the device model of a BCS central, each building its own fresh device so no state is
 * shared between them. Add puts components into the device, and Signals with Link fills a signal
 * store that TreeBuilder and TreeChecker read. The tests then check parent choice and tree rules,
 * the broadcast members of zones and alarm groups, zone naming and activation, and the priority
 * slots handed to the children of each parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device;
using TELVENIA.Device.Centrals;
using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using Xunit;
using Component = TELVENIA.Device.Component;
using Zone = TELVENIA.Device.Zone;

namespace Tests
{
    public class DeviceModelTests
    {
        /// <summary>
        /// Zone may be null. The name is the type name followed by the id, so an SRD4000 with id 1
        /// is named "SRD40001". The component is returned so the test can set its parent or alarm
        /// groups afterwards.
        /// </summary>
        static T Add<T>(Base device, uint id, Zone zone) where T : Component, new()
        {
            var comp = new T { Id = id, Name = typeof(T).Name + id, Zone = zone };
            device.Components.Add(comp);
            return comp;
        }

        /// <summary>
        /// Noise -90 at every parent; a signal of -50 is a good link, -85 a weak one.
        /// </summary>
        static SignalStoreItem Signals(Base device, params Tuple<IParent, Component, int>[] links)
        {
            // All links go onto the first channel only. Noise is set for every parent of the
            // device, including parents with no link, before any signal is added.
            var ssi = new SignalStoreItem("test", device);
            Channel channel = ssi.Channels[0];
            foreach (IParent parent in device.Components.Parents)
                ssi.SetNoise(parent, channel, -90);
            foreach (var link in links)
                ssi.SetSignal(link.Item1, link.Item2, channel, link.Item3);
            return ssi;
        }

        /// <summary>
        /// Packs one link so that a call to Signals reads as a list of parent, component and
        /// signal.
        /// </summary>
        static Tuple<IParent, Component, int> Link(IParent parent, Component comp, int signal)
        {
            return Tuple.Create(parent, comp, signal);
        }

        [Fact]
        public void ChannelListGivesBackItsChannelNumbers()
        {
            // A List<Channel> built from plain ints needs an implicit conversion from int to
            // Channel, and the assignment converts the ChannelList to byte[]. The numbers are
            // expected to come back in list order.
            byte[] numbers = new ChannelList(new List<Channel> { 3, 12 });
            Assert.Equal(new byte[] { 3, 12 }, numbers);
        }

        [Fact]
        public void TreeBuilderBuildsTheRadioTreeAndTreeCheckerAcceptsIt()
        {
            var device = new BCS();
            Zone zone = device.PhysicalZones[0];
            IParent central = device.CentralParent;
            var repeater = Add<Repeater>(device, 129, zone);
            var near = Add<SRD4000>(device, 1, zone);
            var far = Add<SRD4000>(device, 2, zone);
            var noZone = Add<SRD4000>(device, 3, null);
            // The far detector hears the central at only -85 but the repeater at -50, so it is
            // expected under the repeater. The detector with no zone still gets the central as its
            // parent.
            var ssi = Signals(device, Link(central, repeater, -50), Link(central, near, -50), Link(repeater, far, -50), Link(central, far, -85),
                              Link(central, noZone, -50));

            var builder = new TreeBuilder(device, ssi);
            builder.Apply(builder.BuildTree(true, true));

            Assert.Same(central, repeater.Parent);
            Assert.Same(central, near.Parent);
            Assert.Same(repeater, far.Parent);
            Assert.Same(central, noZone.Parent);
            Assert.Same(repeater, ssi.GetParent(far));
            Assert.Equal(-50, (int)far.ReferenceSignalNoisePair.Signal);
            Assert.True(far.Reachable);

            var checker = new TreeChecker(device, ssi);
            // The structure just applied is expected to pass without an exception.
            checker.CheckStructure(device.Components.ToDictionary(c => c, c => c.Parent));

            // The near detector has no signal to the repeater.
            var structure = device.Components.ToDictionary(c => c, c => c.Parent);
            structure[near] = repeater;
            // The expected message is the resource text with the detector's full name first and
            // the parent's second.
            var ex = Assert.Throws<StructureException>(() => checker.CheckStructure(structure));
            Assert.Equal(string.Format(Strings.StructureExceptionSignalStrength, near.FullName, repeater.FullName), ex.Message);
        }

        [Fact]
        public void TreeRulesLimitChildrenCascadesAndDinZones()
        {
            var device = new BCS();
            Zone zone = device.PhysicalZones[0];
            IParent central = device.CentralParent;
            var r1 = Add<Repeater>(device, 129, zone);
            var r2 = Add<Repeater>(device, 130, zone);
            var a = Add<SRD4000>(device, 1, zone);
            var b = Add<SRD4000>(device, 2, zone);
            var manual = Add<HFM>(device, 3, zone);
            var ssi = Signals(device, Link(central, r1, -50), Link(central, r2, -50), Link(r1, a, -50), Link(r1, b, -50),
                              Link(r1, manual, -50), Link(r2, manual, -50));
            // r1 must hang under the central before r2 can be put under r1.
            r1.Parent = central;

            // A repeater cannot take its own child as parent.
            r2.Parent = r1;
            // r2 is now r1's child, so this assignment would make a loop and is expected to throw.
            // The next line moves r2 back to the central.
            Assert.Throws<InvalidOperationException>(() => r1.Parent = r2);
            r2.Parent = central;

            // With a limit of 1, the structure below puts both a and b under r1. The check is
            // expected to fail and name r1.
            device.Parameters.GetParameter<MaxChildren>().Value = 1u;
            var checker = new TreeChecker(device, ssi);
            var structure = device.Components.ToDictionary(c => c, c => c.Parent);
            structure[a] = r1;
            structure[b] = r1;
            structure[manual] = r2;
            var ex = Assert.Throws<StructureException>(() => checker.CheckStructure(structure));
            Assert.Equal(string.Format(Strings.StructureExceptionMaxChildren, r1.FullName), ex.Message);

            var builder = new TreeBuilder(device, ssi);
            // r1 has no child yet, so a is accepted. Once a is assigned, r1 is full and b is
            // refused.
            Assert.True(builder.CheckAssignment(a, r1));
            a.Parent = r1;
            Assert.False(builder.CheckAssignment(b, r1));

            // DIN 14675: no manual point in a zone that holds automatic points.
            device.Parameters.GetParameter<MaxChildren>().Value = 31u;
            device.Parameters.GetParameter<Norm>().CodeValue = Norm.NormCode.DIN14675;
            builder = new TreeBuilder(device, ssi);
            // All five components share one zone, and a and b are automatic points. Under DIN
            // 14675 the manual point is therefore expected to get no parent, even though it has
            // good links to both repeaters.
            builder.Apply(builder.BuildTree(true, false));
            Assert.Same(r1, a.Parent);
            Assert.Same(r1, b.Parent);
            Assert.Null(manual.Parent);
        }

        [Fact]
        public void ZonesAndAlarmGroupsSelectTheirBroadcastMembers()
        {
            var device = new BCS();
            IParent central = device.CentralParent;
            var repeater = Add<Repeater>(device, 129, device.PhysicalZones[0]);
            repeater.Parent = central;
            var inZone = Add<SRD4000>(device, 1, device.PhysicalZones[1]);
            inZone.Parent = repeater;
            var otherZone = Add<SRD4000>(device, 2, device.PhysicalZones[2]);
            otherZone.Parent = central;
            var unreachable = Add<SRD4000>(device, 3, device.PhysicalZones[1]);
            // Each mask is matched against the groups by index: bit 0x0001 is AlarmGroups[0] and
            // bit 0x0002 is AlarmGroups[1], as the asserts below expect.
            inZone.AlarmGroups = (ushort)0x0002;
            otherZone.AlarmGroups = (ushort)0x0001;

            // With false, the zone's list also holds the central component and the repeater on
            // inZone's path. With true, only inZone remains. The unreachable detector has no
            // parent and appears in neither list.
            List<Component> zoneMembers = device.PhysicalZones[1].GetBroadcastMembers(device.Components, false);
            Assert.Equal(new Component[] { device.CentralComponent, repeater, inZone }, zoneMembers);
            Assert.Equal(new Component[] { inZone }, device.PhysicalZones[1].GetBroadcastMembers(device.Components, true));
            Assert.Equal(new Component[] { otherZone }, device.AlarmGroups[0].GetBroadcastMembers(device.Components, true));
            Assert.Equal(new Component[] { inZone }, device.AlarmGroups[1].GetBroadcastMembers(device.Components, true));
            Assert.Equal(new Component[] { inZone, otherZone }, new AllComponents().GetBroadcastMembers(device.Components, true));
            Assert.DoesNotContain(unreachable, new AllComponents().GetBroadcastMembers(device.Components, false));

            // The second physical zone is named "Zone 2", and its name cannot be changed.
            Assert.Equal("Zone 2", device.PhysicalZones[1].Name);
            Assert.Throws<InvalidOperationException>(() => device.PhysicalZones[1].Name = "x");
            // This virtual zone belongs to the second physical zone. It only counts among the
            // active zones once Active is set.
            VirtualZone vz = device.VirtualZones[5];
            Assert.Same(device.PhysicalZones[1], vz.Parent);
            Assert.Contains(vz, device.PhysicalZones[1].VirtualZones);
            Assert.DoesNotContain(vz, device.ActiveZones);
            vz.Active = true;
            Assert.Contains(vz, device.ActiveZones);

            // The home edition puts the points into the home alarm groups.
            device.Parameters.GetParameter<HomeEditionFeatures>().Value = true;
            // Switching on the home edition replaces the mask 0x0002 set earlier with the home
            // groups.
            Assert.Equal(AGroups.HomeReact, inZone.AlarmGroups);
            Assert.Equal(AGroups.HomeReportAutomatic, inZone.AlarmGroupsCentral);
        }

        [Fact]
        public void PriorityInfoGivesTheChildrenOfAParentDistinctSlots()
        {
            var device = new BCS();
            IParent central = device.CentralParent;
            var repeater = Add<Repeater>(device, 129, null);
            repeater.Parent = central;
            // Five detectors with ids 1 to 5 and no zone. The first three go under the central and
            // the last two under the repeater.
            var children = Enumerable.Range(1, 5).Select(i => Add<SRD4000>(device, (uint)i, null)).ToList();
            children.Take(3).ToList().ForEach(c => c.Parent = central);
            children.Skip(3).ToList().ForEach(c => c.Parent = repeater);

            // Slots are numbered per parent: the central's three children are expected to get 0, 1
            // and 2, and the repeater's two get 0 and 1. The values are sorted first because the
            // asserts do not fix which child gets which slot.
            device.GeneratePriorityInfo();

            Assert.Equal(new ushort[] { 0, 1, 2 }, children.Take(3).Select(c => (ushort)c.PrioInfo).OrderBy(p => p));
            Assert.Equal(new ushort[] { 0, 1 }, children.Skip(3).Select(c => (ushort)c.PrioInfo).OrderBy(p => p));
            Assert.Equal(128, (int)(ushort)repeater.PrioInfo);
        }
    }
}
