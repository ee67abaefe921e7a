/*
 * Builds each project-only dialog against a fresh project, drives its controls as a user would,
 * and then checks what the dialog left in the project. The constructor installs the product, a
 * Full activation, a new Manager as Program.DataManager and a state manager with no central;
 * Dispose undoes the static flags that tests set and removes the temporary folder. Answering lets
 * a test go on past message boxes by clicking one of their buttons from a timer. The nested
 * Machine drives the base state manager with scripted transition results, to check retry, failure,
 * veto and reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Activation;
using QuaraTro.Product;
using QuaraTro.Properties;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.Maintenance;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using TELVENIA.GUI.States;
using TELVENIA.GUI.States.Manager;
using Xunit;
using Component = TELVENIA.Device.Component;
using Zone = TELVENIA.Device.Zone;

namespace Tests
{
    /// <summary>
    /// The dialogs that work on the project alone, built as MainForm builds them, with a Full
    /// demo as the activation and no central connected; and the state manager's transitions.
    /// </summary>
    public class GuiFormsTests : IDisposable
    {
        /// <summary>
        /// The product feeds the global setup, the activation info, and the file extension used for
        /// every Manager and saved path below.
        /// </summary>
        private readonly IProduct mProduct = new AssTELVENIA();
        private readonly Manager mManager;
        private readonly StateManagerCentral mStateManager;
        /// <summary>
        /// Each test instance gets its own folder, so project files saved by one test never meet
        /// those of another.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "guiforms-" + Guid.NewGuid().ToString("N"));

        public GuiFormsTests()
        {
            // xUnit builds a new instance for each test, so these statics are set again before
            // every test.
            Global.Set(mProduct);
            Program.ActivationInfo = new Information(mProduct, mProduct.FullEdition, Program.ActivationVersionCurrent, false);
            mManager = new Manager(TypeCodes.Central.QuaraTro, mProduct.FullName, mProduct.FileExtension);
            // The test cannot go on if the new project fails, since every dialog reads
            // mManager.Device.
            Assert.True(mManager.New(true));
            Program.DataManager = mManager;
            // The two nulls leave the state manager with no central-side helpers, which is the
            // case the read-only and admin parameter tests depend on.
            mStateManager = new StateManagerCentral(NewCommunicationManager(), null, null);
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            // Some tests turn these static flags on; resetting them here keeps them from leaking
            // into the next test.
            Program.IsAdmin = false;
            Program.DeviceIsHome = false;
            mStateManager.Dispose();
            // The recursive delete also removes the project file saved by the parameter test.
            Directory.Delete(mDir, true);
        }

        private static CommunicationManager NewCommunicationManager()
        {
            return new CommunicationManager(new CommunicationThread(), 1000, new RetryHandlerNever());
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Controls.Find with true searches all nested controls, and Single throws on zero or
            // several matches, so a renamed or duplicated control fails the test at once.
            return (T)parent.Controls.Find(name, true).Single();
        }

        private Component AddComponent(uint id, TypeCodes.Components type, IParent parent, Zone zone)
        {
            // PhysicalId is 7000 plus the id, so id 3 gives 7003 and each helper-made component
            // stays distinct.
            var data = new ComponentData
            {
                Config = (ushort)0,
                AlarmGroups = AGroups.All,
                AlarmGroupsCentral = AGroups.All,
                TypeCode = new TELVENIA.Device.Types.TypeCode(type, 0),
                PhysicalId = 7000 + id,
                Zone = (byte)zone.Id,
                Priority = (ushort)0,
            };
            // The name is "C" plus the id, for example "C3". The component is added to the device
            // list so that the forms built afterwards can see it.
            Component c = Component.Create(mManager.Device, data, id, "C" + id, "", "", parent);
            mManager.Device.Components.Add(c);
            return c;
        }

        /// <summary>
        /// Runs the action while a timer clicks the given button of each message box it opens.
        /// </summary>
        private static void Answering(string button, Action action)
        {
            // A Windows Forms timer ticks through the message loop, and that loop still runs while
            // a modal box is open, so the tick can reach the box every 50 ms.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The last visible modal form is taken as the box in front; with none open, the
                // tick does nothing.
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                // The button text must match exactly; when no button matches, nothing is clicked
                // and the next tick tries again.
                box?.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button)?.PerformClick();
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                // The timer is disposed even when the action throws, so it can never click boxes
                // opened by later tests.
                timer.Dispose();
            }
        }

        [Fact]
        public void OperationJournalEntriesTypedIntoTheNewRowAreNumberedInTurnAndKept()
        {
            using (var form = new OperationJournalForm())
            {
                form.Show();
                var grid = Find<DataGridView>(form, "dgvJournal");
                // A user clicks a cell of the new row, types and presses Enter; the second entry
                // starts in another column of the new row.
                foreach (var typed in new[] { new[] { "colComment", "Detector 3 cleaned" }, new[] { "colComponent", "R1" } })
                {
                    // The new row is the grid's empty last row, so each pass starts a fresh entry
                    // in the named column.
                    grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[typed[0]];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = typed[1];
                    // Marking the cell dirty makes the grid treat the typed text as a pending edit
                    // before Enter commits it.
                    grid.NotifyCurrentCellDirty(true);
                    var enter = Message.Create(grid.EditingControl.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)Keys.Enter, IntPtr.Zero);
                    // The Enter key is sent through the editing control's preprocessing, as a real
                    // key press would arrive, so that the grid ends the edit itself.
                    grid.EditingControl.PreProcessMessage(ref enter);
                }
                Find<Button>(form, "bOK").PerformClick();
            }
            var journal = mManager.Device.OperationJournal;
            // The entries are numbered 1 and 2 in the order they were typed, and the column left
            // untyped in each stays an empty string.
            Assert.Equal(new uint[] { 1, 2 }, journal.Select(e => e.Number).ToArray());
            Assert.Equal(new[] { "Detector 3 cleaned", "" }, journal.Select(e => e.Comment).ToArray());
            Assert.Equal(new[] { "", "R1" }, journal.Select(e => e.Component).ToArray());
            // Each entry is stamped with the time it was made, which must fall within the last
            // minute.
            Assert.All(journal, e => Assert.True((DateTime.Now - e.Timestamp).TotalMinutes < 1));
            // The project is marked changed, so that Save and Exit keep the entries.
            Assert.True(mManager.IsDirty);
        }

        [Fact]
        public void VirtualZoneRenamedAndDeactivatedHandsItsComponentsToThePhysicalZone()
        {
            Base device = mManager.Device;
            VirtualZone zone = device.VirtualZones[0];
            // The zone starts active, so that clearing the Active cell is a real change.
            zone.Active = true;
            Component detector = AddComponent(1, TypeCodes.Components.SRD_O, device.CentralParent, zone);
            // The target is any physical zone other than the current parent, so that the move
            // shows up in Parent and in the detector's zone.
            PhysicalZone other = device.PhysicalZones.First(z => z != zone.Parent);
            using (var form = new VirtualZoneForm(device))
            {
                form.Show();
                var grid = Find<DataGridView>(form, "dataGridView");
                grid.Rows[0].Cells["NameCol"].Value = "Kitchen";
                grid.Rows[0].Cells["ActiveCol"].Value = false;
                grid.Rows[0].Cells["PhysicalZoneCol"].Value = other;
                // Grid edits stay in the form until OK; the zone still has its old name here.
                Assert.Equal(zone.Name, device.VirtualZones[0].Name);
                Find<Button>(form, "okBtn").PerformClick();
            }
            Assert.Equal("Kitchen", zone.Name);
            Assert.False(zone.Active);
            Assert.Same(other, zone.Parent);
            // The detector follows its virtual zone to the new physical zone.
            Assert.Same(other, detector.Zone);
        }

        [Fact]
        public void SignalTableShowsTheChosenMeasurementAndRemovesIt()
        {
            Base device = mManager.Device;
            // The repeater is added by hand with its own id and zone, then given the central as
            // parent, so the detector below can hang under it.
            var repeater = new Repeater { Id = 129, Name = "R1", PhysicalId = 5001, Zone = device.PhysicalZones[0] };
            device.Components.Add(repeater);
            repeater.Parent = device.CentralParent;
            Component detector = AddComponent(2, TypeCodes.Components.SRD_T, repeater, device.PhysicalZones[0]);
            // The current store item gets one measurement between the repeater and the detector.
            device.SignalStore.Current.SetSignal(repeater, detector, 50, -60);
            // A second stored item, "older", gives the selector something other than the current
            // item to choose.
            SignalStoreItem older = device.SignalStore.AddItem("older", device);
            using (var form = new SignalTable(mManager))
            {
                form.Show();
                var selector = Find<ComboBox>(form, "signalStoreSelector");
                var table = Find<TELVENIA.GUI.Controls.SignalTableControl>(form, "signalTableControl");
                // The current item is listed first in the selector.
                Assert.Same(device.SignalStore.Current, selector.Items[0]);
                selector.SelectedItem = older;
                // Choosing an item in the combo box hands it on to the table control.
                Assert.Same(older, table.SelectedSignalStoreItem);
                Find<Button>(form, "removeButton").PerformClick();
            }
            // Remove takes away only the chosen item; the current one stays in the list.
            Assert.DoesNotContain(older, device.SignalStore.ItemList);
            Assert.Contains(device.SignalStore.Current, device.SignalStore.ItemList);
        }

        [Fact]
        public void ParameterEditedByAnAdminWithoutCentralIsAppliedAndSaved()
        {
            Program.IsAdmin = true;
            string path = Path.Combine(mDir, "p." + mProduct.FileExtension);
            // Saving first gives the project a path, so that OK can save to it and the file can be
            // reopened at the end.
            Assert.True(mManager.SaveAs(path, Base.SyncDataFlags.None));
            var low = mManager.Device.Parameters.GetParameter<RequiredSignalNoiseDifferenceLow>();
            // Adding 3 makes sure the new value differs from the stored one.
            int value = low.CastedValue + 3;
            using (var form = new ParameterForm(mManager, mStateManager))
            {
                form.Show();
                var shown = (PropertyCustomCollection)Find<PropertyGrid>(form, "parameterGrid").SelectedObject;
                shown.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue = value;
                // The home alarm feature makes the opened device a home one once applied.
                shown.GetParameter<AssistantFeatures>().Value = new HashSet<AssistantFeatureFlag> { AssistantFeatureFlag.Hausalarm };
                Assert.True(Find<Button>(form, "applyBtn").Enabled);
                // Apply is on, but the device's own parameter is unchanged until the form
                // confirms.
                Assert.NotEqual(value, low.CastedValue);
                // Without a central the admin is asked whether to go on.
                Answering("Yes", () => Find<Button>(form, "okBtn").PerformClick());
            }
            // After the admin answers Yes, the value reaches the device's parameter.
            Assert.Equal(value, low.CastedValue);
            Assert.True(Program.DeviceIsHome);
            // Not dirty means OK also saved the project, which the reopened copy below confirms.
            Assert.False(mManager.IsDirty);
            var reopened = new Manager(TypeCodes.Central.QuaraTro, mProduct.FullName, mProduct.FileExtension);
            Assert.True(reopened.Open(path));
            Assert.Equal(value, reopened.Device.Parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue);
        }

        [Fact]
        public void ParameterFormWithoutCentralIsReadOnlyForAUser()
        {
            var reminder = mManager.Device.Parameters.GetParameter<Reminder>();
            object before = reminder.Value;
            using (var form = new ParameterForm(mManager, mStateManager))
            {
                form.Show();
                var shown = (PropertyCustomCollection)Find<PropertyGrid>(form, "parameterGrid").SelectedObject;
                // A plain user is not shown this parameter at all.
                Assert.Null(shown.Parameters.OfType<RequiredSignalNoiseDifferenceLow>().FirstOrDefault());
                Assert.True(Find<Label>(form, "notEditableLabel").Visible);
                var shownReminder = shown.GetParameter<Reminder>();
                // The flipped value is written to the shown copy, as a user edit would be.
                shownReminder.Value = !(bool)before;
                // The edit is taken back at once: it could not reach the central.
                Assert.Equal(before, shownReminder.Value);
                Assert.False(Find<Button>(form, "applyBtn").Enabled);
            }
            // The device's own parameter is also untouched after the form closes.
            Assert.Equal(before, reminder.Value);
        }

        [Fact]
        public void DetectorTypeTickedInTheSrdGridIsAppliedToTheDetector()
        {
            Program.IsAdmin = true;
            Component detector = AddComponent(3, TypeCodes.Components.SRD_T, mManager.Device.CentralParent, mManager.Device.PhysicalZones[0]);
            using (var form = new SRDConfigForm(mStateManager, mManager))
            {
                // The form is shown inside Answering, since showing it may open a message box that
                // must be dismissed with OK; if none opens, the timer does nothing.
                Answering("OK", form.Show);
                var grid = Find<DataGridView>(form, "srdConfigGv");
                DataGridViewRow row = Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                // A thermal-only detector shows only the thermal box ticked.
                Assert.Equal(false, row.Cells["opticalCol"].Value);
                Assert.Equal(true, row.Cells["thermicCol"].Value);
                row.Cells["opticalCol"].Value = true;
                // Ticking a box does not change the detector before OK.
                Assert.Equal(TypeCodes.Components.SRD_T, detector.TypeCode);
                Find<Button>(form, "okBtn").PerformClick();
            }
            // Optical and thermal ticked together turn SRD_T into SRD_OT.
            Assert.Equal(TypeCodes.Components.SRD_OT, detector.TypeCode);
        }

        [Fact]
        public void ProjectComparisonMarksWhatDiffersAndReturnsTheChosenSide()
        {
            Base pc = mManager.Device;
            var other = new Manager(TypeCodes.Central.QuaraTro, mProduct.FullName, mProduct.FileExtension);
            Assert.True(other.New(true));
            Base device = other.Device;
            // This detector exists only in the second project, so it is the one difference the
            // comparison should mark.
            Component onlyOnDevice = Component.Create(device, new ComponentData
            {
                Config = (ushort)0, AlarmGroups = AGroups.All, AlarmGroupsCentral = AGroups.All,
                TypeCode = new TELVENIA.Device.Types.TypeCode(TypeCodes.Components.SRD_O, 0),
                PhysicalId = 9001u, Zone = (byte)0, Priority = (ushort)0,
            }, 4, "D4", "", "", device.CentralParent);
            device.Components.Add(onlyOnDevice);
            // The PC project is dated a day before the device project.
            pc.FileDate = DateTime.Now.AddDays(-1);
            device.FileDate = DateTime.Now;
            using (var form = new ProjectComparisonForm(pc, ProjectComparisonForm.ProjectSource.PC, device, ProjectComparisonForm.ProjectSource.EEPROM))
            {
                form.Show();
                var deviceTree = Find<QuaraTro.Controls.DataTreeView>(form, "deviceComponentsTree");
                // The tree's rows are read by reflection through their Comment and Component
                // properties; exactly one row may carry a non-empty comment.
                var marked = ((IEnumerable<object>)((BindingSource)deviceTree.DataSource).List.Cast<object>())
                    .Single(a => (string)a.GetType().GetProperty("Comment").GetValue(a, null) != null
                                 && ((string)a.GetType().GetProperty("Comment").GetValue(a, null)).Length > 0);
                Assert.Same(onlyOnDevice, marked.GetType().GetProperty("Component").GetValue(marked, null));
                // No side is chosen until a use button is pressed.
                Assert.Equal(ProjectComparisonForm.SelectedProject.None, form.GetSelectedProject());
                // The right-hand project is the device, the second one passed to the form.
                Find<Button>(form, "useRightProjectButton").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(ProjectComparisonForm.SelectedProject.Device, form.GetSelectedProject());
            }
        }

        [Fact]
        public void EventLogImportChoiceGivesSourcesAndServerDate()
        {
            DateTime since = DateTime.Today.AddDays(-7);
            using (var dialog = new EventLogImportQueryDialog(mManager.Device, since))
            {
                dialog.Show();
                Find<CheckBox>(dialog, "deviceEventsCb").Checked = false;
                // Unticking device events leaves only the server import chosen.
                Assert.False(dialog.ImportFromDevice);
                Assert.True(dialog.ImportFromServer);
                // With the newer-only box still ticked, the server date is the one passed in.
                Assert.Equal(since, dialog.ImportFromServerMinDate);
                Find<CheckBox>(dialog, "serverEventsNewerCb").Checked = false;
                // Unticking newer-only gives DateTime.MinValue as the date.
                Assert.Equal(DateTime.MinValue, dialog.ImportFromServerMinDate);
                Find<Button>(dialog, "importBtn").PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }
        }

        /// <summary>A state machine over ints whose transitions answer from a queue.</summary>
        private sealed class Machine : StateManagerBase<int>
        {
            /// <summary>
            /// Scripted answers for TryTransition are taken in order; once the queue is empty,
            /// every try succeeds.
            /// </summary>
            public readonly Queue<StateTransitionResult> Results = new Queue<StateTransitionResult>();
            /// <summary>
            /// Every destination handed to TryTransition is recorded, retries included, so the
            /// tests can count tries.
            /// </summary>
            public readonly List<int> Tried = new List<int>();

            /// <summary>
            /// The last argument is the starting state, which Reset returns to.
            /// </summary>
            public Machine() : base(NewCommunicationManager(), null, null, 0)
            {
            }

            protected override StateTransitionResult TryTransition(int currentState, int newState)
            {
                Tried.Add(newState);
                return Results.Count > 0 ? Results.Dequeue() : StateTransitionResult.Success;
            }

            /// <summary>
            /// Frames are not used by these tests, so they are ignored.
            /// </summary>
            protected override void CommManagerFrameReceived(Frame frame)
            {
            }
        }

        [Fact]
        public void TransitionIsRetriedTillItSucceedsAndFailureOrVetoKeepsTheState()
        {
            var machine = new Machine();
            try
            {
                var seen = new List<int>();
                machine.StateChanged += s => seen.Add(s);
                machine.Results.Enqueue(StateTransitionResult.Retry);
                // Retry followed by the default Success gives two tries at 3 and a single
                // StateChanged.
                Assert.True(machine.Transition(3, 5000));
                Assert.Equal(3, machine.State);
                Assert.Equal(new[] { 3, 3 }, machine.Tried);
                Assert.Equal(new[] { 3 }, seen);

                machine.Results.Enqueue(StateTransitionResult.Failed);
                // Failed keeps state 3, yet StateChanged is still raised, carrying the unchanged
                // state.
                Assert.False(machine.Transition(5, 5000));
                Assert.Equal(3, machine.State);
                Assert.Equal(new[] { 3, 3 }, seen);

                machine.StateTransitionStarted += (current, dest) => dest != 7;
                // The handler vetoes destination 7 before any try, so Tried gains nothing after
                // the 5.
                Assert.False(machine.Transition(7, 5000));
                Assert.Equal(new[] { 3, 3, 5 }, machine.Tried);

                machine.Reset();
                // Reset goes back to the starting state 0 without a transition.
                Assert.Equal(0, machine.State);
            }
            finally
            {
                // The machine is disposed even if an assertion fails, as its communication manager
                // is its own.
                machine.Dispose();
            }
        }
    }
}
