/*
 * Checks the property-spec collection behind device parameters and PropertyGrid editing. Three
 * nested specs model a choice, a number whose check and reset depend on that choice, and a
 * read-only value with a named editor. Make builds a fresh linked collection per test. The tests
 * follow an edit through dirty tracking against an applied baseline, change notices passed between
 * specs, lookup by type, cloning and copying back, grid descriptors and converters, and binary
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using QuaraTro.Properties;
using Xunit;

namespace Tests
{
    public class PropertiesTests
    {
        public enum Mode { Off, Low, High }

        // Like the device parameters: a choice parameter, and one whose check and reset depend on it.
        [Serializable]
        public class ModeSpec : PropertySpec
        {
            public override string Name => "Mode";
            public override string Category => "Radio";
            public override string InfoText => "Off needs level 0";
            public override object DefaultValue => Mode.Low;
            /// <summary>
            /// Each PropertyChoice pairs the text shown in the grid with the stored enum value; the
            /// grid test expects these values in this order.
            /// </summary>
            public override PropertyChoice[] Choices => new[] { new PropertyChoice("Off", Mode.Off), new PropertyChoice("Low", Mode.Low), new PropertyChoice("High", Mode.High) };
        }

        [Serializable]
        public class LevelSpec : PropertySpec
        {
            /// <summary>
            /// NonSerialized, so after binary loading this is null and CheckValue lets any level
            /// through.
            /// </summary>
            [NonSerialized] public PropertyCustomCollection All;
            public override string Name => "Level";
            public override string Category => "Radio";
            public override object DefaultValue => 3;

            /// <summary>
            /// Rejects a nonzero level only while the Mode spec in the same collection is Off; with
            /// All unset every value passes.
            /// </summary>
            protected override void CheckValue(object value)
            {
                if (All != null && (Mode)All.GetParameter<ModeSpec>().Value == Mode.Off && (int)value != 0)
                    throw new ArgumentOutOfRangeException(Name);
            }

            /// <summary>
            /// Receives the spec that changed; the collection is expected to pass each change to
            /// the other specs, so switching Mode to Off drops Level to 0.
            /// </summary>
            public override void OnPropertyChanged(PropertySpec changed)
            {
                if (changed is ModeSpec && (Mode)changed.Value == Mode.Off)
                    ForceSetValue(0);
            }
        }

        /// <summary>
        /// ReadOnly(true) on the class is expected to make the grid descriptor report IsReadOnly.
        /// </summary>
        [Serializable, ReadOnly(true)]
        public class SerialSpec : PropertySpec
        {
            public override string Name => "Serial";
            public override string Category => "About";
            public override object DefaultValue => 1234u;
            /// <summary>
            /// The editor is named by assembly-qualified type name; GetEditor is expected to create
            /// an instance of that type.
            /// </summary>
            public override string Editor => "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        }

        private static PropertyCustomCollection Make()
        {
            var collection = new PropertyCustomCollection();
            var level = new LevelSpec();
            foreach (PropertySpec spec in new PropertySpec[] { new ModeSpec(), level, new SerialSpec() })
            {
                collection.AddProperty(spec);
                spec.Initialize();
            }
            // All is assigned after every spec is added and initialized, so CheckValue's Mode
            // lookup never runs while the collection is half built.
            level.All = collection;
            return collection;
        }

        [Fact]
        public void EditsAreDirtyUntilAppliedAndResetGoesBack()
        {
            var collection = Make();
            var level = collection.GetParameter<LevelSpec>();
            var changes = new List<string>();
            collection.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            Assert.False(collection.IsDirty());

            level.Value = 5;
            // Setting an equal value again raises no second notice: changes holds one entry.
            level.Value = 5;
            Assert.True(level.IsDirty());
            Assert.True(collection.IsDirty());
            // PropertyName is the spec type's full name, not its display Name.
            Assert.Equal(new[] { typeof(LevelSpec).FullName }, changes);

            collection.Apply();
            Assert.False(collection.IsDirty());

            level.Value = 7;
            // Reset returns to the last applied value, 5, not the default.
            collection.Reset();
            Assert.Equal(5, level.Value);
            Assert.False(collection.IsDirty());

            // ResetToDefault goes to DefaultValue 3, which differs from the applied 5, so the spec
            // is dirty again.
            level.ResetToDefault();
            Assert.Equal(3, level.Value);
            Assert.True(level.IsDirty());
            // Four notices: set to 5, set to 7, Reset back to 5, and the default 3; the repeated 5
            // and Apply add none.
            Assert.Equal(4, changes.Count);
        }

        [Fact]
        public void AChangeReachesTheOtherPropertiesAndChecksGuardValues()
        {
            var collection = Make();
            var level = collection.GetParameter<LevelSpec>();

            collection.GetParameter<ModeSpec>().Value = Mode.Off;
            Assert.Equal(0, level.Value);

            // Level stays 0 after the rejected set, so the check runs before the value is stored.
            Assert.Throws<ArgumentOutOfRangeException>(() => level.Value = 4);
            Assert.Equal(0, level.Value);

            // ForceSetValue skips CheckValue and stores 4 even while Mode is Off.
            level.ForceSetValue(4);
            Assert.Equal(4, level.Value);
        }

        [Fact]
        public void PropertiesAreFoundByTheirType()
        {
            var collection = Make();
            var level = collection.GetParameter<LevelSpec>();
            Assert.Same(level, collection[typeof(LevelSpec)]);
            // The indexer finds a spec by its Type or by that type's full name.
            Assert.Same(level, collection[typeof(LevelSpec).FullName]);
            Assert.True(collection.TryGetParameter(out ModeSpec mode));
            Assert.True(collection.HasParameter<SerialSpec>());

            collection.RemoveProperty(collection.GetParameter<SerialSpec>());
            Assert.False(collection.HasParameter<SerialSpec>());
            Assert.False(collection.TryGetParameter(out SerialSpec serial));
            Assert.Null(serial);
            // After removal GetParameter throws, while TryGetParameter returns false with null.
            Assert.Throws<KeyNotFoundException>(() => collection.GetParameter<SerialSpec>());
            // Parameters keeps the order in which the remaining specs were added.
            Assert.Equal(new[] { "Mode", "Level" }, collection.Parameters.Select(p => p.Name));
        }

        [Fact]
        public void EditedCloneIsCopiedBackIntoTheOriginal()
        {
            var original = Make();
            var clone = original.Clone();
            var changes = new List<string>();
            original.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            clone.GetParameter<LevelSpec>().Value = 9;
            // The clone holds separate specs: editing it changes neither the original's values nor
            // raises its events.
            Assert.Equal(3, original.GetParameter<LevelSpec>().Value);
            Assert.Empty(changes);

            clone.RemoveProperty(clone.GetParameter<ModeSpec>());
            // Copying from a clone that lacks Mode does not throw; only Level changes, becomes
            // dirty and raises a notice.
            original.CopyValuesFrom(clone);
            Assert.Equal(9, original.GetParameter<LevelSpec>().Value);
            Assert.True(original.GetParameter<LevelSpec>().IsDirty());
            Assert.Equal(new[] { typeof(LevelSpec).FullName }, changes);
        }

        [Fact]
        public void GridShowsEachPropertyWithItsTextsChoicesAndEditor()
        {
            var collection = Make();
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(collection);
            // Grid descriptors are keyed by the spec type's full name, and Item returns the spec
            // itself.
            var mode = (PropertyCustomCollection.PropertySpecDescriptor)properties[typeof(ModeSpec).FullName];
            Assert.Same(collection.GetParameter<ModeSpec>(), mode.Item);
            Assert.Equal("Mode", mode.DisplayName);
            Assert.Equal("Radio", mode.Category);
            Assert.Equal("Off needs level 0", mode.InfoText);

            TypeConverter converter = mode.Converter;
            // Exclusive standard values limit the grid to the listed choices; the converter maps
            // between choice text and enum value.
            Assert.True(converter.GetStandardValuesExclusive());
            Assert.Equal(new object[] { Mode.Off, Mode.Low, Mode.High }, converter.GetStandardValues().Cast<object>());
            Assert.Equal("High", converter.ConvertToString(Mode.High));
            // Setting through the descriptor goes through the spec, so the collection becomes
            // dirty as with a direct edit.
            mode.SetValue(collection, converter.ConvertFromString("Off"));
            Assert.Equal(Mode.Off, collection.GetParameter<ModeSpec>().Value);
            Assert.Equal("Off", collection.GetParameter<ModeSpec>().ConvertedValueString);
            Assert.True(collection.IsDirty());

            var serial = (PropertyCustomCollection.PropertySpecDescriptor)properties[typeof(SerialSpec).FullName];
            Assert.True(serial.IsReadOnly);
            Assert.IsType<UITypeEditor>(serial.GetEditor(typeof(UITypeEditor)));

            var sorted = collection.Parameters;
            // Sorted by category, then name: "About" precedes "Radio", and within it "Level"
            // precedes "Mode".
            sorted.Sort(PropertySpec.AlphabeticalComparisonByCategoryAndName);
            Assert.Equal(new[] { "Serial", "Level", "Mode" }, sorted.Select(p => p.Name));

            using (var form = new Form())
            {
                // A grid on a shown form is needed for SelectedGridItem; it is expected to use the
                // collection's own descriptors.
                var grid = new PropertyGrid { SelectedObject = collection, Parent = form };
                form.Show();
                Assert.IsType<PropertyCustomCollection.PropertySpecDescriptor>(grid.SelectedGridItem.PropertyDescriptor);
            }
        }

        [Fact]
        public void SavedCollectionKeepsItsValuesAndReportsChangesAfterLoading()
        {
            var collection = Make();
            collection.GetParameter<LevelSpec>().Value = 6;
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, collection);
            stream.Position = 0;

            var loaded = (PropertyCustomCollection)formatter.Deserialize(stream);
            var changes = new List<string>();
            loaded.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            Assert.Equal(6, loaded.GetParameter<LevelSpec>().Value);
            // The unapplied level 6 survives loading, so the collection still reports dirty.
            Assert.True(loaded.IsDirty());

            // Event wiring works again after loading: Mode Off still forces Level to 0.
            loaded.GetParameter<ModeSpec>().Value = Mode.Off;
            Assert.Equal(0, loaded.GetParameter<LevelSpec>().Value);
            // Level's notice comes before Mode's, so the other specs are updated before the
            // changed spec's own event is raised.
            Assert.Equal(new[] { typeof(LevelSpec).FullName, typeof(ModeSpec).FullName }, changes);
        }
    }
}
