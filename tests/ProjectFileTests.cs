/*
 * Checks that a project built in memory comes back unchanged after Data.Manager saves and reopens
 * it, and that Open refuses input that is not a project. xUnit makes a new instance for each test,
 * so each test gets its own temporary directory, created in the constructor and deleted with its
 * contents in Dispose. The first test builds a device, saves it, opens the file in a second
 * manager and compares the two. The second test offers a text file, a file with a version header
 * that is not recognised, a serialized object of another type and a missing path.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Centrals;
using TELVENIA.Device.Components;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Project.Customer;
using TELVENIA.Device.Types;
using Xunit;
using Component = TELVENIA.Device.Component;

namespace Tests
{
    public class ProjectFileTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "projtest-" + Guid.NewGuid().ToString("N"));

        public ProjectFileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Both managers of a test are made here, so the save and the open share the same central
        /// type, name and file extension.
        /// </summary>
        static Manager NewManager()
        {
            return new Manager(TypeCodes.Central.QuaraTro, "TELVENIA", "tel");
        }

        [Fact]
        public void NewProjectSavedAndOpenedKeepsComponentsZonesParametersAndProjectData()
        {
            var manager = NewManager();
            // A new project is a BCS with 4 physical zones, 16 virtual zones, 16 alarm groups and
            // the central as its only component.
            Assert.True(manager.New(true));
            Base device = manager.Device;
            Assert.IsType<BCS>(device);
            Assert.Equal(4, device.PhysicalZones.Count);
            Assert.Equal(16, device.VirtualZones.Count);
            Assert.Equal(16, device.AlarmGroups.Count);
            Assert.Equal("VZ1", device.VirtualZones[0].Name);
            Assert.Same(device.CentralComponent, Assert.Single(device.Components));

            // The repeater hangs directly under CentralParent, so after reloading, its Parent must
            // be the central component.
            var repeater = new Repeater { Id = 129, Name = "R1", PhysicalId = 5001, Zone = device.PhysicalZones[0] };
            device.Components.Add(repeater);
            repeater.Parent = device.CentralParent;
            // AlarmGroups 0x0005 sets bits 0 and 2; Zone takes the id of virtual zone 2, which is
            // activated below so that ActiveZones must still hold it after the reload.
            var data = new ComponentData
            {
                Config = (ushort)0,
                AlarmGroups = (ushort)0x0005,
                AlarmGroupsCentral = AGroups.All,
                TypeCode = new TELVENIA.Device.Types.TypeCode(TypeCodes.Components.SRD_T, 0),
                PhysicalId = 5002u,
                Zone = (byte)device.VirtualZones[2].Id,
                Priority = (ushort)0,
            };
            // Create picks the class from the type code: SRD_T is expected to give an SRD4000.
            var srd = Assert.IsType<SRD4000>(Component.Create(device, data, 7, "Hall", "", "", repeater));
            device.Components.Add(srd);
            device.VirtualZones[2].Active = true;
            device.Parameters.GetParameter<MaxChildren>().Value = 20u;
            device.Project.GetParameter<CustomerName>().Value = "ACME";
            device.EventLogStoreV3.Add(new EventLogEntryText("started"), false);
            // Noise is set to -90 and the signal to -60 at the repeater, so the reloaded SNR is
            // expected to be 30, which is -60 minus -90.
            device.SignalStore.Current.SetNoise(repeater, 50, -90);
            device.SignalStore.Current.SetSignal(repeater, srd, 50, -60);
            // The checksum is taken before saving, so that the reloaded device can be compared
            // against it.
            ushort crc = device.GetCRC();
            Assert.True(manager.IsDirty);

            string path = Path.Combine(_dir, "site.tel");
            // A successful SaveAs clears the dirty flag and makes the path the manager's FileName.
            Assert.True(manager.SaveAs(path, Base.SyncDataFlags.None));
            Assert.False(manager.IsDirty);
            Assert.Equal(path, manager.FileName);

            var reopened = NewManager();
            Assert.True(reopened.Open(path));
            Base loaded = reopened.Device;
            Assert.Equal(3, loaded.Components.Count);
            // Components are indexed by LogId, which is built here from the byte id.
            var loadedRepeater = Assert.IsType<Repeater>(loaded.Components[(LogId)(byte)129]);
            var loadedSrd = Assert.IsType<SRD4000>(loaded.Components[(LogId)(byte)7]);
            Assert.Equal("Hall", loadedSrd.Name);
            Assert.Equal(5002u, loadedSrd.PhysicalId);
            Assert.Same(loadedRepeater, loadedSrd.Parent);
            Assert.Same(loaded.CentralComponent, loadedRepeater.Parent);
            Assert.Same(loaded.VirtualZones[2], loadedSrd.Zone);
            Assert.Equal((ushort)0x0005, (ushort)loadedSrd.AlarmGroups);
            Assert.Equal(TypeCodes.Components.SRD_T, loadedSrd.TypeCode);
            Assert.True(loadedSrd.Reachable);
            Assert.Equal(2, loadedSrd.Level);
            Assert.Contains(loaded.VirtualZones[2], loaded.ActiveZones);
            Assert.Equal(20u, loaded.Parameters.GetParameter<MaxChildren>().CastedValue);
            Assert.Equal("ACME", loaded.Project.GetParameter<CustomerName>().Value);
            // Equal counts show that no parameter was lost or added in the file.
            Assert.Equal(device.Parameters.Parameters.Count(), loaded.Parameters.Parameters.Count());
            Assert.Equal("started", Assert.Single(loaded.EventLogStoreV3.List).Text);
            Assert.Equal(30, (int)Assert.Single(loaded.SignalStore.Current.GetComponentData(loadedSrd, loadedRepeater)).Value.SNR);
            Assert.Equal(crc, loaded.GetCRC());

            // The loaded device reports changes again, so the project gets dirty.
            loadedSrd.Name = "Kitchen";
            Assert.True(reopened.IsDirty);
        }

        [Fact]
        public void FileThatIsNoProjectIsRefused()
        {
            var manager = NewManager();
            manager.New(true);
            Base device = manager.Device;

            string text = Path.Combine(_dir, "notes.tel");
            File.WriteAllText(text, "This is not a project.");
            // Plain text only has to fail; the exception type is not pinned down.
            Assert.ThrowsAny<Exception>(() => manager.Open(text));

            string future = Path.Combine(_dir, "future.tel");
            // For this header, the exception type and message fix the exact error that Open
            // raises.
            File.WriteAllBytes(future, new byte[] { 108, 201, 179, 118, 2, 0, 0, 0, 0 });
            var ex = Assert.Throws<ArgumentException>(() => manager.Open(future));
            Assert.Equal("Unknown file format version found", ex.Message);

            // A file holding an object of another program is refused before that object is made.
            string foreign = Path.Combine(_dir, "foreign.tel");
            // The file holds a whole BinaryFormatter stream of a type that is not part of the
            // project model.
            using (var file = File.Create(foreign))
                new BinaryFormatter().Serialize(file, new ForeignObject());
            Assert.Throws<SerializationException>(() => manager.Open(foreign));
            // Made staying false shows that the reader rejected the stream before the object's
            // OnDeserialized callback could run.
            Assert.False(ForeignObject.Made);

            // After every failed open, the manager still holds the original device; a missing file
            // returns false instead of throwing.
            Assert.Same(device, manager.Device);
            Assert.False(manager.Open(Path.Combine(_dir, "missing.tel")));
        }

        [Serializable]
        class ForeignObject
        {
            /// <summary>
            /// The flag is static because a refused object never reaches the test, so only a shared
            /// field can report that it was built.
            /// </summary>
            public static bool Made;

            [OnDeserialized]
            void OnDeserialized(StreamingContext context)
            {
                Made = true;
            }
        }
    }
}
