/*
 * Drives the jobs of the Configuration menu against a running central and checks both the project
 * model and the central's saved state. Each test starts the central with PIN 4711 through
 * StartCentral and opens the main window with Start. It clicks menu items while WithDialogs
 * answers the dialogs in order; each handler returns false for forms it does not handle.
 * ConnectWithDetector and CentralRecord give a detector the central already holds and read its
 * record back, and DropDown with Edit replays what the property grid does when a parameter's
 * drop-down editor runs. Every test that connects ends with Disconnect.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using QuaraTro.Properties;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Forms;
using TELVENIA.GUI.States.Manager;
using Xunit;
using static Tests.GuiMainTests;
using Component = TELVENIA.Device.Component;
using Program = TELVENIA.GUI.Program;
using Strings = TELVENIA.GUI.Strings;

namespace Tests
{
    /// <summary>
    /// The jobs of the Configuration menu that edit the alarm groups, the detectors and the
    /// parameters, against the central stand-in: each from the main window of a Full demo,
    /// connected (admin rules with the admin check passed).
    /// </summary>
    public class GuiConfigurationMenuTests : GuiCentralTests
    {
        /// <summary>
        /// Connects and adds an optical smoke detector below the central; the save while
        /// connected gives it to the central.
        /// </summary>
        Component ConnectWithDetector(MainForm form)
        {
            // Connect answers the PIN prompt with 4711, so the central must have been started with
            // Pin4711 before this is called.
            Connect(form);
            var device = Program.DataManager.Device;
            // The detector gets address 1 below the central parent; at this point only the project
            // knows it, and the save below sends it.
            var detector = AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 1, device.CentralParent);
            // A new project has no file name yet, so the save first asks for one in the test's
            // temporary directory; the OK then answers the message that follows.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            return detector;
        }

        /// <summary>The detector's record as the central keeps it.</summary>
        ComponentData CentralRecord(uint id)
        {
            // The central's Eeprom holds one 32-byte record per component id, so id 1 is bytes 32
            // to 63; the byte array is returned as ComponentData through its conversion.
            return State().Eeprom.Skip((int)id * 32).Take(32).ToArray();
        }

        /// <summary>
        /// What the property grid hands a parameter's editor: the item, and a drop-down that
        /// toggles the entries named, presses OK, and closes.
        /// </summary>
        sealed class DropDown : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            /// <summary>
            /// Exact texts of the drop-down entries whose check boxes are flipped; entries not
            /// named keep their state, and names with no entry are ignored.
            /// </summary>
            readonly string[] _toggle;

            public DropDown(PropertyDescriptor descriptor, object instance, string[] toggle)
            {
                PropertyDescriptor = descriptor;
                Instance = instance;
                _toggle = toggle;
            }

            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public object Instance { get; private set; }
            public IContainer Container { get { return null; } }
            /// <summary>
            /// An editor looks up IWindowsFormsEditorService through the context, so returning this
            /// object routes its drop-down to DropDownControl below; any other service is null.
            /// </summary>
            public object GetService(Type type) { return type == typeof(IWindowsFormsEditorService) ? this : null; }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public void CloseDropDown() { }
            /// <summary>
            /// An editor that opened a modal dialog instead of a drop-down would get Cancel here.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }

            public void DropDownControl(Control control)
            {
                // Single fails the test unless exactly one flpCheckList exists; each matching box
                // is flipped, then OK is pressed as a user would to close the drop-down.
                foreach (var box in control.Controls.Find("flpCheckList", true).Single().Controls.OfType<CheckBox>().Where(b => _toggle.Contains(b.Text)))
                    box.Checked = !box.Checked;
                ((Button)control.Controls.Find("btnOK", true).Single()).PerformClick();
            }
        }

        /// <summary>
        /// Edits the shown parameter of the type given as the grid does: its editor, named by
        /// the parameter, edits the value, which is then set through the grid's descriptor.
        /// </summary>
        static void Edit<T>(Form parameterForm, params string[] toggle)
        {
            // The grid's selected object is the collection whose property descriptors are the
            // device's parameters.
            var shown = ((PropertyGrid)parameterForm.Controls.Find("parameterGrid", true).Single()).SelectedObject;
            // Single makes the test fail if no parameter, or more than one, is of type T.
            var descriptor = TypeDescriptor.GetProperties(shown).Cast<PropertyDescriptor>()
                .Single(d => ((PropertyCustomCollection.PropertySpecDescriptor)d).Item is T);
            var editor = (UITypeEditor)descriptor.GetEditor(typeof(UITypeEditor));
            var context = new DropDown(descriptor, shown, toggle);
            // The drop-down style is asserted so the edit goes through DropDownControl rather than
            // ShowDialog.
            Assert.Equal(UITypeEditorEditStyle.DropDown, editor.GetEditStyle(context));
            // The same object serves as descriptor context and service provider; the edited value
            // is set through the descriptor, so the parameter's own setter checks run as they do
            // in the grid.
            descriptor.SetValue(shown, editor.EditValue(context, context, descriptor.GetValue(shown)));
        }

        [Fact]
        public void AlarmGroupsUntickedReachTheCentral()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = ConnectWithDetector(form);
            // A newly added detector reports to all sixteen alarm groups, so every bit is set.
            Assert.Equal(ushort.MaxValue, (ushort)CentralRecord(detector.Id).AlarmGroupsCentral);

            // The detector reports to alarm group 2 only.
            WithDialogs(Item(form, "alarmGroupsToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is AlarmGroupForm))
                    return false;
                // The second tab holds the grid of the central's groups; row 0 is the detector
                // added above.
                var central = (DataGridView)f.Controls.OfType<TabControl>().Single().TabPages[1].Controls[0];
                // Column 0 is skipped; only column 2 ends up ticked. The asserts below show column
                // c standing for bit c-1: column 2 gives 1 << 1 = 0x0002.
                for (int col = 1; col < central.ColumnCount; col++)
                    central.Rows[0].Cells[col].Value = col == 2;
                f.Controls.OfType<Button>().Single(b => b.Text == Strings.OK).PerformClick();
                return true;
            });

            Assert.Equal((ushort)0x0002, (ushort)detector.AlarmGroupsCentral);
            // The central has the new groups without a further save, so the dialog's OK sends them
            // itself.
            Assert.Equal((ushort)0x0002, (ushort)CentralRecord(detector.Id).AlarmGroupsCentral);
            // The OK also leaves the project saved, so nothing is left to save.
            Assert.False(Program.DataManager.IsDirty);
            Disconnect(form);
        }

        [Fact]
        public void SrdConfigurationChangesTheSelectedDetectorsTypeOnTheCentral()
        {
            StartCentral(Pin4711);
            var form = Start();
            var hall = ConnectWithDetector(form);
            var device = Program.DataManager.Device;
            // Attic, at address 2, is added after the save, so the central learns of it only at
            // the save further down.
            var attic = AddComponent(device, "Attic", TypeCodes.Components.SRD_O, 2, device.CentralParent);

            object[] names = null, thermic = null;
            // Under the EN54 norm the buzzers are locked, which the dialog says as it opens. The
            // grid is sorted by name, so Attic comes first; it alone is selected and made optical
            // and thermal.
            var said = WithDialogs(Item(form, "sRDConfigurationToolStripMenuItem").PerformClick, Answer("OK"), f =>
            {
                if (!(f is SRDConfigForm))
                    return false;
                var grid = (DataGridView)f.Controls.Find("srdConfigGv", true).Single();
                // Sorting by name makes row 0 Attic whatever the order in which the detectors were
                // added.
                grid.Sort(grid.Columns["nameCol"], ListSortDirection.Ascending);
                names = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["nameCol"].Value).ToArray();
                grid.ClearSelection();
                // Only Attic's name cell is selected, so the type change that follows applies to
                // Attic alone.
                grid.Rows[0].Cells["nameCol"].Selected = true;
                ((Button)f.Controls.Find("selectionBtn", true).Single()).PerformClick();
                // The oT entry of the allCms menu turns the selected rows optical and thermal; the
                // thermic column then reads true for Attic and false for Hall.
                Field<ContextMenuStrip>(f, "allCms").Items["oTToolStripMenuItem"].PerformClick();
                thermic = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["thermicCol"].Value).ToArray();
                ((Button)f.Controls.Find("okBtn", true).Single()).PerformClick();
                return true;
            });
            Assert.Equal(new object[] { "Attic", "Hall" }, names);
            Assert.Equal(new object[] { true, false }, thermic);
            // The first message said is the buzzer lock, formatted with the code name of the
            // project's Norm parameter.
            Assert.Equal(string.Format(Strings.ErrorNoDetectorBuzzersNorm, device.Parameters.GetParameter<Norm>().CodeName), said[0]);
            Assert.Equal(TypeCodes.Components.SRD_OT, attic.TypeCode);
            Assert.Equal(TypeCodes.Components.SRD_O, hall.TypeCode);

            // Saving while connected gives the detectors to the central.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, Answer("OK"));

            // After the save, the type codes in the central's records match the project.
            Assert.Equal(TypeCodes.Components.SRD_OT, CentralRecord(attic.Id).TypeCode.Code);
            Assert.Equal(TypeCodes.Components.SRD_O, CentralRecord(hall.Id).TypeCode.Code);
            Disconnect(form);
        }

        [Fact]
        public void DetectorSoundersUntickedAreSwitchedOffInTheProject()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = (SRD4000)ConnectWithDetector(form);
            // The sounder is switched on first so that its switching off can be seen.
            detector.AlarmIndicationEnabled = true;

            // The menu item is always hidden, so its handler is called as the item calls it.
            var item = Item(form, "detectorSoundersToolStripMenuItem");
            Assert.False(item.Available);
            object[] listed = null;
            // The handler is private, so reflection calls it with the item as sender and empty
            // event arguments.
            WithDialogs(() => typeof(MainForm).GetMethod("SigDevToolStripMenuItemClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { item, EventArgs.Empty }), f =>
            {
                if (!(f is SensorBuzzerConfigForm))
                    return false;
                // The ticked entries are the detectors whose sounder is on; noneBtn then unticks
                // them all before OK.
                listed = ((CheckedListBox)f.Controls.Find("sensorList", true).Single()).CheckedItems.Cast<object>().ToArray();
                ((Button)f.Controls.Find("noneBtn", true).Single()).PerformClick();
                ((Button)f.Controls.Find("okBtn", true).Single()).PerformClick();
                return true;
            });

            // The list holds the component objects themselves, so the same detector instance is
            // found.
            Assert.Equal(new object[] { detector }, listed);
            Assert.False(detector.AlarmIndicationEnabled);
            Disconnect(form);
        }

        [Fact]
        public void DetectorSoundersAreNotChangedWithoutTheCentral()
        {
            StartCentral(Pin4711);
            var form = Start();
            var device = Program.DataManager.Device;
            var detector = (SRD4000)AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 1, device.CentralParent);
            detector.AlarmIndicationEnabled = true;
            // The form is built directly with the main window's state manager, and nothing has
            // connected, so its OK meets the refusal.
            using (var sounders = new SensorBuzzerConfigForm(Field<StateManagerCentral>(form, "_stateManager"), Program.DataManager))
            {
                sounders.Show();
                ((Button)sounders.Controls.Find("noneBtn", true).Single()).PerformClick();

                var said = WithDialogs(((Button)sounders.Controls.Find("okBtn", true).Single()).PerformClick, Answer("OK"));

                Assert.Equal(Strings.ErrorOnlyApplyWhenConnected, said.Single());
                // After the refusal the form stays open and the detector keeps its sounder.
                Assert.True(sounders.Visible);
                Assert.True(detector.AlarmIndicationEnabled);
            }
        }

        [Fact]
        public void ParametersEditedInTheGridAreWrittenToTheCentralAndReadBack()
        {
            StartCentral(Pin4711);
            var form = Start();
            Connect(form);
            var shutdown = ComponentStatus.ComponentStatusFlags.Shutdown;
            var filter = Program.DataManager.Device.Parameters.GetParameter<OpticalSignalFilter>();
            // The Shutdown bit starts clear, so the edit below is what sets it.
            Assert.Equal(ComponentStatus.ComponentStatusFlags.None, filter.CastedValue & shutdown);

            // Shutdown is added to the optical signal filter in its drop-down; OK writes the
            // changed parameters to the central, saves the project and sends it.
            WithDialogs(Item(form, "parametersToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is ParameterForm))
                    return false;
                Edit<OpticalSignalFilter>(f, ComponentStatus.GetStatusFlagsNames(shutdown, false, true, null));
                var ok = (Button)f.Controls.Find("okBtn", true).Single();
                // The OK click is queued rather than made at once, so it runs after this handler
                // has returned; the file name and OK dialogs it brings are answered by the
                // handlers that follow.
                f.BeginInvoke((Action)ok.PerformClick);
                return true;
            }, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));

            // OK closes the parameter form.
            Assert.Empty(Application.OpenForms.OfType<ParameterForm>());
            Assert.Equal(shutdown, filter.CastedValue & shutdown);
            // The central's parameter slot for this id holds the same value as the project.
            Assert.Equal(filter.DeviceValue, State().Parameters[filter.Id]);
            Assert.False(Program.DataManager.IsDirty);
            Disconnect(form);
            form.Close();

            // The next start's new project reads it back from the central.
            form = Start();
            // No project question is answered this time: the central holds the saved project, and
            // the new project takes its parameters from it.
            WithDialogs(Item(form, "connectToolStripMenuItem").PerformClick, Pin("4711"), Events(false));
            Assert.Equal(shutdown, Program.DataManager.Device.Parameters.GetParameter<OpticalSignalFilter>().CastedValue & shutdown);
            Disconnect(form);
        }

        [Fact]
        public void ParametersRefuseAnOverlongPinAndANewPinNotEnteredAgain()
        {
            StartCentral(Pin4711);
            // Dispose sets this back to false for the next test.
            Program.IsAdmin = true;
            var form = Start();
            Connect(form);
            using (var parameters = new ParameterForm(Program.DataManager, Field<StateManagerCentral>(form, "_stateManager")))
            {
                parameters.Show();
                var shown = (PropertyCustomCollection)((PropertyGrid)parameters.Controls.Find("parameterGrid", true).Single()).SelectedObject;
                var pin = TypeDescriptor.GetProperties(shown).Cast<PropertyDescriptor>().Single(d => ((PropertyCustomCollection.PropertySpecDescriptor)d).Item is PIN);

                // Nine digits are one too many: the grid gets the refusal to show.
                var refused = Assert.Throws<ArgumentOutOfRangeException>(() => pin.SetValue(shown, 123456789u));
                // 123456789 has nine digits; the refusal message begins with the allowed length
                // range formatted from PIN.MinimumLength and PIN.MaximumLength.
                Assert.StartsWith(string.Format(TELVENIA.Device.Strings.ErrorPINLengthFormat, PIN.MinimumLength, PIN.MaximumLength), refused.Message);
                // After the refusal the grid still shows the old PIN.
                Assert.Equal(4711u, pin.GetValue(shown));

                // A new PIN entered again wrongly, and not retried, is not applied.
                pin.SetValue(shown, 1234u);
                // 1234 is entered, then 1243 as the repeat; the mismatch is reported and No
                // declines another try.
                var said = WithDialogs(((Button)parameters.Controls.Find("okBtn", true).Single()).PerformClick, NewPin("1243"), Answer("No"));

                Assert.Equal(Strings.ConfirmPINChangedErrorWrongPIN, said[1]);
                Assert.True(parameters.Visible);
                Assert.Equal(4711u, Program.DataManager.Device.Parameters.GetParameter<PIN>().CastedValue);
                // Slot 15, where Pin4711 stored the PIN, still holds 4711 on the central.
                Assert.Equal(BitConverter.GetBytes(4711u), State().Parameters[15]);
                ((Button)parameters.Controls.Find("abortBtn", true).Single()).PerformClick();
            }
            Disconnect(form);
        }
    }
}
