/*
 * Drives the main window's file, help and setup jobs end to end, by clicking menu items while a
 * WinForms timer answers the modal dialogs each job opens. Start sets the static Program state
 * (product, activation and data manager) before it builds MainForm. Every test therefore depends
 * on that order and on the shared user settings that the constructor resets. WithDialogs pumps
 * messages around the action, then checks that each queued step took one dialog and that no other
 * dialog appeared; Answer and FileName build those steps. ProjectFile and RepeaterName write and
 * read files through separate Manager instances, so the assertions check what reached disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.Activation;
using QuaraTro.Connection;
using QuaraTro.Connection.Data;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device.Components;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using Xunit;
using Component = TELVENIA.Device.Component;
using Settings = TELVENIA.GUI.Properties.Settings;

namespace Tests
{
    /// <summary>
    /// The main window's file jobs, through the menu items as a user clicks them. Each test starts
    /// where Program.Main goes after the licence check: the product set, a demo of the Full
    /// edition as the activation, a Data.Manager for the edition's central.
    /// </summary>
    public class GuiMainTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temporary directory, made unique by a GUID, so files
        /// from repeated runs do not collide; Dispose deletes it with its contents.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "guimain-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds every main window a test opens, including the second one in the last-used-file
        /// test, so Dispose can close those still open.
        /// </summary>
        readonly List<MainForm> _forms = new List<MainForm>();

        public GuiMainTests()
        {
            Directory.CreateDirectory(_dir);
            // The recent-files list and the auto-open flag persist between runs; clearing and
            // saving them here means Start opens an empty project and the recent menu starts
            // disabled, whatever an earlier test left.
            Settings.Default.MRU = "";
            Settings.Default.AutoOpenLastUsedFile = false;
            Settings.Default.Save();
        }

        public void Dispose()
        {
            // Windows already disposed, such as one closed through Exit, are skipped.
            foreach (var form in _forms.Where(f => !f.IsDisposed))
            {
                // Clearing the dirty flag before Close keeps the window from asking about unsaved
                // changes, since no timer is running here to answer that box.
                Program.DataManager.SetDirty(false);
                form.Close();
                form.Dispose();
            }
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Shows the main window as Program.Main does after the licence check; the connection
        /// chooser that opens on a machine without a saved connection is closed, as a user
        /// closes it.
        /// </summary>
        MainForm Start(Func<IProduct, IEdition> edition = null)
        {
            var product = new AssTELVENIA();
            Global.Set(product);
            // With no selector the Full edition is used; FeaturesOutsideTheEditionOnlyTellSo
            // passes p => p.HomeEdition to get a restricted one.
            IEdition demo = edition == null ? product.FullEdition : edition(product);
            Program.ActivationInfo = new Information(product, demo, Program.ActivationVersionCurrent, false);
            // The new project's central type comes from the edition's default_device_type
            // attribute, cast to TypeCodes.Central.
            Program.DataManager = new Manager((TypeCodes.Central)demo.CustomAttributes["default_device_type"], product.FullName, product.FileExtension);
            var form = new MainForm();
            _forms.Add(form);
            // The only step takes a SetupForm and closes it. Because WithDialogs fails when a step
            // is left unused, Start expects that dialog to appear.
            WithDialogs(form.Show, f => f is SetupForm && Close(f));
            return form;
        }

        /// <summary>
        /// Runs the action while a timer answers, in turn, the dialogs it opens: each step acts on
        /// the open dialog and returns true when it did. Wait and progress dialogs, which close by
        /// themselves, are left alone. A dialog no step expects is closed and fails the test, as
        /// does a step left unused; after 20 s the remaining dialogs are closed, so a broken job
        /// fails instead of hanging. Gives the texts of the dialogs answered (a message box's
        /// message, as Mono keeps it, or the dialog's title).
        /// </summary>
        internal static List<string> WithDialogs(Action action, params Func<Form, bool>[] steps)
        {
            // Twenty seconds of idle ticks by default.
            return WithDialogs(20, action, steps);
        }

        /// <summary>As above, for a job that takes longer: the dialogs are closed after the given seconds.</summary>
        internal static List<string> WithDialogs(int seconds, Action action, params Func<Form, bool>[] steps)
        {
            // Steps are consumed strictly in order: only the head of the queue is offered a
            // dialog.
            var queue = new Queue<Func<Form, bool>>(steps);
            // Dialogs a step has accepted are excluded from later searches, so a dialog that is
            // still closing is not offered to the next step.
            var handled = new List<Form>();
            var unexpected = new List<string>();
            // Each dialog's text is captured while it is open, so the result and the timeout
            // report can still use it after the dialog closes.
            var texts = new Dictionary<Form, string>();
            // A WinForms timer ticks on the UI thread, so it runs only while messages are pumped:
            // inside a modal dialog's own loop, or in the DoEvents loop below.
            var timer = new Timer { Interval = 50 };
            // Counts only the ticks on which no step acted. At 50 ms per tick, seconds * 20 ticks
            // is the timeout, for example 400 ticks for 20 s.
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                // The last opened form that is visible, modal and not yet handled is taken as the
                // topmost dialog; wait, progress and file-transfer forms are skipped because they
                // close on their own.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !handled.Contains(f)
                    && !(f is QuaraTro.Controls.WaitForm || f is QuaraTro.Controls.ProgressForm || f is TELVENIA.Device.Connection.FileTransferForm));
                // Reflection finds the private msgbox_text field on a message box; for other
                // dialogs GetField gives null, and the title is used instead.
                var message = dialog?.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (dialog != null)
                    texts[dialog] = (string)message?.GetValue(dialog) ?? dialog.Text;
                // A dialog that arrives after all steps are used is recorded and closed, so the
                // test fails instead of waiting for input.
                if (dialog != null && queue.Count == 0)
                {
                    unexpected.Add(dialog.Text);
                    dialog.Close();
                }
                else if (dialog != null && queue.Peek()(dialog))
                {
                    // Once the step has acted it is dequeued and its dialog remembered. A step
                    // that returns false stays at the head and is offered the dialog again on the
                    // next tick.
                    handled.Add(dialog);
                    queue.Dequeue();
                }
                else if (++ticks >= seconds * 20)
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // At the timeout every open modal form is closed and reported, using its
                        // captured text where known. The tick count keeps rising, so each later
                        // idle tick repeats this.
                        unexpected.Add(texts.ContainsKey(f) ? texts[f] : f.Text);
                        f.Close();
                    }
            };
            timer.Start();
            try
            {
                action();
                // Dialogs that a job opens later, from another thread, are waited for.
                for (int i = 0; i < 4 || (queue.Count > 0 && ticks < seconds * 20); i++)
                {
                    // Each pass lets the timer tick and lets the job's queued work run; with 60 ms
                    // sleeps, the minimum of four passes takes about 240 ms after the action
                    // returns.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(60);
                }
            }
            finally
            {
                // Disposing the timer stops it, so these steps do not answer dialogs from later
                // code.
                timer.Dispose();
            }
            // The unexpected list holds dialogs that no step took and those closed at the timeout;
            // any steps left in the queue never saw their dialog.
            Assert.Empty(unexpected);
            Assert.Empty(queue);
            // Texts come back in the order the steps handled their dialogs.
            return handled.Select(f => texts[f]).ToList();
        }

        /// <summary>
        /// Returns true after closing, so a step can be written as a condition, for example f is
        /// SetupForm &amp;&amp; Close(f), which closes the dialog only when the type matches.
        /// </summary>
        internal static bool Close(Form dialog)
        {
            dialog.Close();
            return true;
        }

        /// <summary>A message box button, e.g. "No".</summary>
        internal static Func<Form, bool> Answer(string button)
        {
            return f =>
            {
                // The button text must match exactly; when the dialog has no such button the step
                // returns false and stays queued for a later dialog.
                var b = f.Controls.OfType<Button>().FirstOrDefault(x => x.Text == button);
                b?.PerformClick();
                return b != null;
            };
        }

        /// <summary>The file dialog: types the file name and accepts it.</summary>
        internal static Func<Form, bool> FileName(string path)
        {
            return f =>
            {
                // The editable file-name box is found by its exact ComboBox type and DropDown
                // style, which excludes derived combo boxes. A dialog without it, or without an
                // accept button, is not taken.
                var name = f.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null || !(f.AcceptButton is Button))
                    return false;
                // Typing the full path and clicking accept answers an open or a save dialog alike.
                name.Text = path;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
        }

        internal static ToolStripMenuItem Item(MainForm form, string name)
        {
            // Searches the whole menu tree by control name; Single throws if the name is missing
            // or used twice.
            return Items(form.MainMenuStrip.Items).Single(i => i.Name == name);
        }

        static IEnumerable<ToolStripMenuItem> Items(ToolStripItemCollection items)
        {
            // Depth first, each item is yielded before the items of its drop-down; separators and
            // other items that are not menu items are skipped.
            foreach (var item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (var inner in Items(item.DropDownItems))
                    yield return inner;
            }
        }

        /// <summary>Opens a menu as a user does, so its entries are brought up to date, and closes it.</summary>
        internal static ToolStripMenuItem Open(ToolStripMenuItem menu)
        {
            // Pumping messages after showing and again after hiding lets the handlers raised by
            // each step run before the caller reads the entries.
            menu.ShowDropDown();
            Application.DoEvents();
            menu.HideDropDown();
            Application.DoEvents();
            return menu;
        }

        /// <summary>A project with one repeater, written as the program writes it.</summary>
        string ProjectFile(string name, string repeaterName)
        {
            var product = Global.Get();
            // A separate Manager writes the file, so the window's own project is untouched; the
            // central here is QuaraTro, not the edition's default.
            var manager = new Manager(TypeCodes.Central.QuaraTro, product.FullName, product.FileExtension);
            manager.New(true);
            AddRepeater(manager.Device, repeaterName);
            string path = Path.Combine(_dir, name + "." + product.FileExtension);
            // The save must report success before the path is handed on.
            Assert.True(manager.SaveAs(path, TELVENIA.Device.Base.SyncDataFlags.None));
            return path;
        }

        /// <summary>A repeater as registering one makes it, from the data the central reports.</summary>
        internal static Component AddRepeater(TELVENIA.Device.Base device, string name)
        {
            // Id 129 under the central's parent puts the repeater directly below the central;
            // RepeaterName expects exactly one repeater per file.
            return AddComponent(device, name, TypeCodes.Components.Repeater, 129, device.CentralParent);
        }

        /// <summary>A component of the type, id and parent given, as registering one makes it.</summary>
        internal static Component AddComponent(TELVENIA.Device.Base device, string name, TypeCodes.Components type, uint id, TELVENIA.Device.IParent parent)
        {
            // The physical id is 4872 plus the component id, for example 5001 for the repeater's
            // 129; config, alarm groups and priority are zero, and all central alarm groups are
            // set.
            var data = new ComponentData
            {
                Config = (ushort)0,
                AlarmGroups = (ushort)0,
                AlarmGroupsCentral = AGroups.All,
                TypeCode = new TELVENIA.Device.Types.TypeCode(type, 0),
                PhysicalId = 4872u + id,
                Zone = (byte)device.PhysicalZones[0].Id,
                Priority = (ushort)0,
            };
            var component = Component.Create(device, data, id, name, "", "", parent);
            // Create only builds the component; adding it to the device's list is what the tests
            // rely on to mark the project dirty.
            device.Components.Add(component);
            // Lets the window react to the new component, for example by refreshing its grid and
            // title, before the caller asserts.
            Application.DoEvents();
            return component;
        }

        static string RepeaterName(string path)
        {
            var product = Global.Get();
            var manager = new Manager(TypeCodes.Central.QuaraTro, product.FullName, product.FileExtension);
            // Opens the file with a fresh Manager, so the check sees what was saved rather than
            // the window's state; Single fails unless the file holds exactly one repeater.
            Assert.True(manager.Open(path));
            return manager.Device.Components.OfType<Repeater>().Single().Name;
        }

        [Fact]
        public void StartsToTheMainWindowWithAnEmptyProject()
        {
            var form = Start();

            Assert.True(form.Visible);
            // The splash screen must be gone once the main window shows.
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is SplashScreen);
            // The title starts with the default file name; a dirty project would put an asterisk
            // in front of it.
            Assert.StartsWith("NewProject." + Global.Get().FileExtension, form.Text);
            Assert.False(Program.DataManager.IsDirty);
            var grid = (DataGridView)form.Controls.Find("componentDataGridView", true).Single();
            // One grid row and one component: the new project holds only the central.
            Assert.Equal(1, grid.RowCount);
            Assert.Same(Program.DataManager.Device.CentralComponent, Program.DataManager.Device.Components.Single());
        }

        [Fact]
        public void FeaturesOutsideTheEditionOnlyTellSo()
        {
            // The Home demo lacks the alarm groups: the item stays, but a click only shows the
            // "not available" message instead of running the job.
            var form = Start(p => p.HomeEdition);

            // The single text returned is the message box's message, which must be the unavailable
            // message formatted with the edition's name.
            var said = WithDialogs(Item(form, "alarmGroupsToolStripMenuItem").PerformClick, Answer("OK"));

            Assert.Equal(string.Format(TELVENIA.GUI.Strings.UnavailableMessage, "Home"), said.Single());
        }

        [Fact]
        public void ProductActivationInTheHelpMenuOpensTheActivationDialog()
        {
            var form = Start();

            // Only the activation form is expected; after it is merely closed, the activation must
            // still be the Full demo.
            var said = WithDialogs(Item(form, "productActivationToolStripMenuItem").PerformClick, f => f is QuaraTro.Activation.ActivationForm && Close(f));

            Assert.Single(said);
            Assert.Same(Global.Get().FullEdition, Program.ActivationInfo.Edition);
        }

        [Fact]
        public void NewAsksAboutTheChangesAndStartsAnEmptyProject()
        {
            var form = Start();
            // Adding a component makes the project dirty, which gives New changes to ask about.
            AddRepeater(Program.DataManager.Device, "R1");
            Assert.True(Program.DataManager.IsDirty);
            Assert.StartsWith("*", form.Text);

            // No discards the changes without a save dialog; any further dialog would fail
            // WithDialogs.
            WithDialogs(Item(form, "newToolStripMenuItem").PerformClick, Answer("No"));

            Assert.Single(Program.DataManager.Device.Components);
            Assert.False(Program.DataManager.IsDirty);
            Assert.Equal(1, ((DataGridView)form.Controls.Find("componentDataGridView", true).Single()).RowCount);
        }

        [Fact]
        public void OpenReadsTheProjectChosenInTheFileDialog()
        {
            string path = ProjectFile("site", "Hall");
            var form = Start();

            WithDialogs(Item(form, "openToolStripMenuItem").PerformClick, FileName(path));

            // Opening sets the manager's file name, and the title then starts with the full path.
            Assert.Equal(path, Program.DataManager.FileName);
            Assert.Equal("Hall", Program.DataManager.Device.Components.OfType<Repeater>().Single().Name);
            Assert.StartsWith(path, form.Text);
        }

        [Fact]
        public void SaveAsWritesTheProjectUnderTheChosenName()
        {
            var form = Start();
            AddRepeater(Program.DataManager.Device, "Stairs");
            string path = Path.Combine(_dir, "new." + Global.Get().FileExtension);

            WithDialogs(Item(form, "saveAsToolStripMenuItem").PerformClick, FileName(path));

            // RepeaterName reads the file back, so this checks the saved content.
            Assert.Equal("Stairs", RepeaterName(path));
            Assert.False(Program.DataManager.IsDirty);
            Assert.StartsWith(path, form.Text);
        }

        [Fact]
        public void SaveWritesAnOpenedProjectBackToItsFile()
        {
            string path = ProjectFile("site", "Hall");
            var form = Start();
            WithDialogs(Item(form, "openToolStripMenuItem").PerformClick, FileName(path));
            // Renaming the repeater gives the save something new to write.
            Program.DataManager.Device.Components.OfType<Repeater>().Single().Name = "Cellar";

            // No file dialog: the project goes back to the file it came from.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick);

            // The original file now holds the new name, and the window's project is no longer
            // dirty.
            Assert.Equal("Cellar", RepeaterName(path));
            Assert.False(Program.DataManager.IsDirty);
        }

        [Fact]
        public void RecentFilesListOpensItsEntriesAndClears()
        {
            string first = ProjectFile("first", "One");
            string second = ProjectFile("second", "Two");
            var form = Start();
            var recent = Item(form, "lastOpenedToolStripMenuItem");
            Open(Item(form, "fileToolStripMenuItem"));
            // With the recent-files setting cleared by the constructor, the list starts empty and
            // its menu disabled.
            Assert.False(recent.Enabled);
            WithDialogs(Item(form, "openToolStripMenuItem").PerformClick, FileName(first));
            WithDialogs(Item(form, "openToolStripMenuItem").PerformClick, FileName(second));

            Open(Item(form, "fileToolStripMenuItem"));
            Assert.True(recent.Enabled);
            Open(recent);
            var entries = recent.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList();
            // Entries are numbered from 1, most recently opened first: second, then first.
            Assert.Equal(new[] { "1 " + second, "2 " + first }, entries.Take(2));

            // Index 1 is the older file, so clicking it opens first, whose repeater is One.
            recent.DropDownItems[1].PerformClick();
            Assert.Equal("One", Program.DataManager.Device.Components.OfType<Repeater>().Single().Name);

            // The last entry clears the list; afterwards the menu is disabled, and a new Settings
            // instance no longer names first.
            Open(recent).DropDownItems.Cast<ToolStripItem>().Last().PerformClick();
            Open(Item(form, "fileToolStripMenuItem"));
            Assert.False(recent.Enabled);
            Assert.DoesNotContain("first", new Settings().MRU);
        }

        [Fact]
        public void LastUsedFileOpensAtTheNextStartWhenChosen()
        {
            string path = ProjectFile("site", "Hall");
            var form = Start();
            WithDialogs(Item(form, "openToolStripMenuItem").PerformClick, FileName(path));
            // The constructor turned this option off, so the click turns it on.
            Item(form, "automaticallyOpenLastUsedFileToolStripMenuItem").PerformClick();
            // The first window is closed before the second Start, as at a real restart; Dispose
            // then skips it because it is already disposed.
            form.Close();

            // The second Start replaces Program's activation and manager; the file must be opened
            // by the new window on its own.
            var next = Start();

            Assert.True(Item(next, "automaticallyOpenLastUsedFileToolStripMenuItem").Checked);
            Assert.Equal(path, Program.DataManager.FileName);
            Assert.Equal("Hall", Program.DataManager.Device.Components.OfType<Repeater>().Single().Name);
        }

        [Fact]
        public void SetupMovesAConnectionDownAndUpOnScreenAndInTheSavedList()
        {
            // Three stored connections, told apart by name and port.
            ConnectionTests.Store(new AESTCPClient("127.0.0.1", 10001, new byte[6]) { Name = "first" },
                new AESTCPClient("127.0.0.1", 10002, new byte[6]) { Name = "second" }, new AESTCPClient("127.0.0.1", 10003, new byte[6]) { Name = "third" });
            var form = Start();
            var shown = new List<string>();

            // "first" is moved down twice, then up once; after each move the list's order, its
            // selection and the property grid's object are noted.
            WithDialogs(Item(form, "setupToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is SetupForm))
                    return false;
                var list = (ListBox)f.Controls.Find("connectionList", true).Single();
                var grid = (PropertyGrid)f.Controls.Find("connectionProperties", true).Single();
                // first is selected before the three button presses.
                list.SelectedIndex = 0;
                foreach (var move in new[] { "connectionMoveDownButton", "connectionMoveDownButton", "connectionMoveUpButton" })
                {
                    ((Button)f.Controls.Find(move, true).Single()).PerformClick();
                    Application.DoEvents();
                    shown.Add(string.Join(" ", list.Items.Cast<ConnectionData>().Take(3).Select(c => c.Name)) + ", selected " + list.SelectedIndex
                        + " " + ((ConnectionData)list.SelectedItem).Name + ", grid " + ((ConnectionData)grid.SelectedObject).Name);
                }
                ((Button)f.Controls.Find("okButton", true).Single()).PerformClick();
                return true;
            });

            // After down, down, up, first is back at index 1, and after each move it is both the
            // selection and the grid's object.
            Assert.Equal(new[]
            {
                "second first third, selected 1 first, grid first",
                "second third first, selected 2 first, grid first",
                "second first third, selected 1 first, grid first",
            }, shown);
            // The order is read back as after a restart, so pressing OK must have saved it.
            Assert.Equal(new[] { "second", "first", "third" }, ConnectionTests.ReadBackAfterRestart().Take(3).Select(c => c.Name));
        }

        [Fact]
        public void ExitAsksAboutTheChangesAndKeepsACopyInTheAppData()
        {
            var form = Start();
            AddRepeater(Program.DataManager.Device, "Attic");
            // The copy is deleted first, so the check below can only pass with a copy written by
            // this exit.
            string copy = Path.Combine(Application.UserAppDataPath, "SN0." + Global.Get().FileExtension);
            File.Delete(copy);

            // Cancel keeps the window open with its changes.
            WithDialogs(Item(form, "exitToolStripMenuItem").PerformClick, Answer("Cancel"));
            Assert.False(form.IsDisposed);
            Assert.True(form.Visible);
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is SplashScreen);

            // No closes the window without saving, yet the copy in the application data folder
            // holds the project with Attic.
            WithDialogs(Item(form, "exitToolStripMenuItem").PerformClick, Answer("No"));
            Assert.True(form.IsDisposed);
            Assert.Equal("Attic", RepeaterName(copy));
        }
    }
}
