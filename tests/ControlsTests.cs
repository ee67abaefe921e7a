/*
 * Checks the program's dialogs, pickers and list controls by opening them as real modal windows on
 * the test thread and driving them from a Windows Forms timer. Modal opens a dialog, and its step
 * callback polls the open form until the expected control is ready. Find walks the control tree
 * depth-first, so buttons, text boxes and pickers are reached by type and text rather than through
 * fields. Most tests close their dialog themselves. The timer's 10 s cutoff in Modal turns a
 * dialog that never closes into a failed assertion rather than a hung run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using Xunit;

namespace Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Shows a modal dialog while the step runs on the UI thread every 50 ms until it returns
        /// true; after 10 s every open form is closed, so a broken dialog fails the test instead of
        /// hanging it.
        /// </summary>
        private static T Modal<T>(Func<T> show, Func<bool> step = null)
        {
            // A Windows Forms timer ticks on the UI thread, so its handler runs inside the modal
            // message loop that show() starts and can touch the dialog's controls directly.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                // Once the step reports success it is dropped, so it runs at most once after that
                // point even though the timer keeps ticking. Only the 200-tick cutoff is still
                // counted.
                if (step != null && step())
                    step = null;
                // 200 ticks of 50 ms give the 10 s limit. The form list is copied first because
                // closing a form changes Application.OpenForms while it is being walked.
                if (++ticks == 200)
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        form.Close();
            };
            timer.Start();
            try
            {
                return show();
            }
            finally
            {
                // Disposing the timer in finally stops it from firing into the next test once this
                // dialog has returned or thrown.
                timer.Dispose();
            }
        }

        /// <summary>
        /// Searches depth-first, checking each child before its own children, and returns the first
        /// control of type T that passes match. It returns null when nothing matches, so callers
        /// that poll treat null as "not shown yet".
        /// </summary>
        private static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T found && match(found))
                    return found;
                T inner = Find(child, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>
        /// Matches the button's Text exactly, so a different caption or an added mnemonic ampersand
        /// makes it return null.
        /// </summary>
        private static Button ButtonOf(Control root, string text)
        {
            return Find<Button>(root, b => b.Text == text);
        }

        [Fact]
        public void ProgressFormRunsTheWorkOnAWorkerThreadAndClosesOnSuccess()
        {
            // workThread starts equal to uiThread, so the final NotEqual also fails when the work
            // delegate never ran.
            int uiThread = Thread.CurrentThread.ManagedThreadId, workThread = uiThread;
            var form = new ProgressForm(pr =>
            {
                workThread = Thread.CurrentThread.ManagedThreadId;
                // Setting the range to 0..2 and then advancing by one from CurrentProgress moves
                // the bar to 1 before the work reports success.
                pr.ProgressInit(0, 2);
                pr.ProgressMessageLogged("step");
                pr.ProgressChanged(pr.CurrentProgress + 1);
                pr.ProgressFinished(true);
            });
            // Nothing clicks a button here, so the test expects the form to close itself with OK
            // once ProgressFinished(true) is called.
            Assert.Equal(DialogResult.OK, Modal(form.ShowDialog));
            Assert.True(form.Success);
            Assert.NotEqual(uiThread, workThread);
        }

        [Fact]
        public void ProgressFormKeepsTheErrorOpenWhenTheWorkThrows()
        {
            var form = new ProgressForm(pr =>
            {
                pr.ProgressMessageLogged("reading");
                throw new TimeoutException("no answer");
            });
            string[] log = null;
            Modal(form.ShowDialog, () =>
            {
                // An enabled Close button marks the point where the work has ended with an error.
                // Until it appears, the step returns false and is tried again on the next tick.
                Button close = ButtonOf(form, "Close");
                if (close == null || !close.Enabled)
                    return false;
                // The log is read before Close is clicked, while the form and its list box are
                // still open. The expected result is the logged message followed by the
                // exception's message.
                log = Find<ListBox>(form, l => true).Items.Cast<string>().ToArray();
                close.PerformClick();
                return true;
            });

            Assert.False(form.Success);
            Assert.Equal(new[] { "reading", "no answer" }, log);
        }

        [Fact]
        public void ClosingProgressFormWhileTheWorkRunsAsksItToAbort()
        {
            var form = new ProgressForm(pr =>
            {
                // The work only loops on AbortOperation after it has set CanAbort, so the test
                // waits for an enabled Abort button rather than clicking it straight away.
                pr.CanAbort = true;
                while (!pr.AbortOperation)
                    Thread.Sleep(10);
                pr.ProgressFinished(false);
            });
            bool closeRequested = false;
            Modal(form.ShowDialog, () =>
            {
                Button abort = ButtonOf(form, "Abort");
                // The step works in two phases across ticks. It first clicks Abort once and
                // reports false, so it keeps running until the Close button that follows the
                // aborted work can be clicked.
                if (!closeRequested)
                {
                    if (abort == null || !abort.Enabled)
                        return false;
                    abort.PerformClick();
                    closeRequested = true;
                    return false;
                }
                Button close = ButtonOf(form, "Close");
                if (close == null || !close.Enabled)
                    return false;
                close.PerformClick();
                return true;
            });

            Assert.False(form.Success);
        }

        [Fact]
        public void FunctionWaitFormReturnsWhenTheFunctionEndsOrTheTimeIsUp()
        {
            int calls = 0;
            // A time of 0 is used here, and the function ends after about 100 ms. The test expects
            // Start to return true once the function has run exactly once.
            Assert.True(Modal(() => new FunctionWaitForm(0, "Working", () => { Thread.Sleep(100); calls++; }).Start(null)));
            Assert.Equal(1, calls);

            var slow = new ManualResetEvent(false);
            var started = DateTime.Now;
            // The function blocks on an unset event, so only the 300 ms limit can end the wait.
            // Start must then return false after at least 250 ms, which leaves 50 ms of slack for
            // timer granularity.
            Assert.False(Modal(() => new FunctionWaitForm(300, "Working", () => slow.WaitOne()).Start(null)));
            Assert.InRange((DateTime.Now - started).TotalMilliseconds, 250, 5000);
            // Setting the event releases the still-blocked function so its thread can end after
            // the test.
            slow.Set();
        }

        [Fact]
        public void FunctionWaitFormShowsTheFunctionsException()
        {
            // The 5000 ms limit is far longer than the test runs, so the result comes only from
            // the thrown exception and the manual Close.
            var form = new FunctionWaitForm(5000, "Resetting", () => throw new InvalidOperationException("device busy"));
            string shown = null;
            Assert.False(Modal(() => form.Start(null), () =>
            {
                // Polls until the form reports that it has finished. It then reads the status
                // line, which should hold the exception's message, and closes the form, which the
                // test expects to make Start return false.
                if (!form.IsFinished)
                    return false;
                shown = form.Status;
                form.Close();
                return true;
            }));
            Assert.Equal("device busy", shown);
        }

        /// <summary>
        /// A WaitForm whose ticks are counted. Each attempt needs three ticks, and the first
        /// attempt ends with Finished(false), so the test can see whether the form stays open and
        /// keeps ticking after Reset.
        /// </summary>
        private class RetryWaitForm : WaitForm
        {
            public int Ticks;
            public int Attempts;
            public bool StayedOpen;

            public RetryWaitForm()
            {
                // Reset is called when the form is shown, so ticking starts only once the window
                // is on screen.
                Shown += (s, e) => Reset();
            }

            protected override void Tick()
            {
                // Like CommandWaitForm: a failed first attempt keeps the form for a retry.
                if (++Ticks < 3)
                    return;
                Attempts++;
                if (Attempts == 1)
                {
                    Finished(false);
                    // The form is recorded while its first attempt is finished, to show that
                    // Finished(false) leaves it visible rather than closing it.
                    StayedOpen = IsFinished && Visible;
                    Ticks = 0;
                    // Ticks goes back to 0 and Reset is called, so the second attempt needs
                    // another three ticks, six in all. Its plain Finished() is expected to close
                    // the dialog.
                    Reset();
                }
                else
                    Finished();
            }
        }

        [Fact]
        public void WaitFormTicksUntilFinishedAndCanBeResetForARetry()
        {
            var form = new RetryWaitForm();
            Modal(form.ShowDialog);
            Assert.True(form.StayedOpen);
            Assert.Equal(2, form.Attempts);
            Assert.True(form.IsFinished);
        }

        [Fact]
        public void PassiveWaitFormIsClosedByTheThreadThatDidTheWork()
        {
            var form = new PassiveWaitForm("Connecting", "Connect");
            var worker = new Thread(() =>
            {
                Thread.Sleep(200);
                // The worker starts only after Shown, so the form's handle exists when Invoke
                // marshals SetMessage and Finished onto the UI thread. After the 200 ms pause, the
                // dialog is open when Finished arrives.
                form.Invoke(new MethodInvoker(() => form.SetMessage("Reading data")));
                form.Invoke(new MethodInvoker(() => form.Finished(true)));
            });
            form.Shown += (s, e) => worker.Start();

            Modal(form.ShowDialog);
            Assert.Equal("Reading data", form.Status);
            Assert.True(form.IsFinished);
        }

        [Fact]
        public void TimedWaitFormClosesAfterItsTime()
        {
            var started = DateTime.Now;
            // Start returns nothing here, so the lambda returns 0 only to fit Modal's generic
            // result. The range again allows 50 ms below the 300 ms time.
            Modal(() => { new TimedWaitForm(300).Start(null); return 0; });
            Assert.InRange((DateTime.Now - started).TotalMilliseconds, 250, 5000);
        }

        [Fact]
        public void NumberInputFormAcceptsOnlyDigitsOfTheAllowedCount()
        {
            var form = new NumberInputForm("PIN", "Enter the PIN", true, 4, 6);
            var enabled = new System.Collections.Generic.List<bool>();
            form.Shown += (s, e) =>
            {
                TextBox input = Find<TextBox>(form, t => true);
                Button ok = ButtonOf(form, "OK");
                // The test expects the arguments 4 and 6 to bound the digit count. "123" is too
                // short and "12a4" has a letter, so OK stays disabled for both. "0042" has four
                // digits, enables OK, and parses to 42, so leading zeros count toward the length.
                foreach (string text in new[] { "123", "12a4", "0042" })
                {
                    input.Text = text;
                    enabled.Add(ok.Enabled);
                }
                ok.PerformClick();
            };

            uint pin = 0;
            // Clicking OK inside Shown ends the dialog before Modal's timer matters. GetNumber
            // should then return true with the parsed value.
            Assert.True(Modal(() => form.GetNumber(null, out pin)));
            Assert.Equal(42u, pin);
            Assert.Equal(new[] { false, false, true }, enabled);
        }

        [Fact]
        public void TextDisplayFormReturnsTheButtonChosen()
        {
            string[] lines = null;
            DialogResult result = Modal(() => TextDisplayForm.ShowTextDisplay(null, "Delete", "first line\nsecond line", MessageBoxButtons.YesNo, null), () =>
            {
                // The static ShowTextDisplay returns no form reference, so the open dialog is
                // found through Application.OpenForms. Visible must also be true, so the step
                // waits until the window is actually shown.
                Form shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is TextDisplayForm && f.Visible);
                if (shown == null)
                    return false;
                // The text given with "\n" is expected to appear as two separate lines in the text
                // box.
                lines = Find<TextBox>(shown, t => true).Lines;
                ButtonOf(shown, "No").PerformClick();
                return true;
            });

            Assert.Equal(DialogResult.No, result);
            Assert.Equal(new[] { "first line", "second line" }, lines);
        }

        [Fact]
        public void TimeSelectionDialogGivesThePickedTime()
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9);
            var dialog = new TimeSelectionDialog("Entry 3", time);
            dialog.Shown += (s, e) =>
            {
                // The dialog's Value should follow the picker, so it is moved one hour from the
                // starting time before OK is clicked.
                Find<DateTimePicker>(dialog, p => true).Value = time.AddHours(1);
                ButtonOf(dialog, "OK").PerformClick();
            };

            Assert.Equal(DialogResult.OK, Modal(dialog.ShowDialog));
            Assert.Equal(time.AddHours(1), dialog.Value);
        }

        [Fact]
        public void CheckListInADropDownIsConfirmedWithOk()
        {
            var list = new CheckListEditorControl();
            list.CheckedListBox.Items.AddRange(new object[] { "SRD 1", "SRD 2", "Sounder 3" });
            // Item 1 starts checked, so a count of 0 after None shows that None also clears items
            // checked before the dropdown opened.
            list.CheckedListBox.SetItemChecked(1, true);
            int checkedAfterNone = -1;
            var dropdown = new DropDownForm(list);
            bool okClicked = false;
            // Closing the dropdown from the OK handler ends DoDropDown. Without it, Modal would
            // only return after its 10 s cutoff.
            list.OnOKClicked += s => { okClicked = true; dropdown.Close(); };
            // The OK button is made visible so that PerformClick on it can raise Click.
            list.OKButtonVisible = true;
            dropdown.Shown += (s, e) =>
            {
                ButtonOf(list, "None").PerformClick();
                checkedAfterNone = list.CheckedListBox.CheckedItems.Count;
                ButtonOf(list, "All").PerformClick();
                list.CheckedListBox.SetItemChecked(1, false);
                ButtonOf(list, "OK").PerformClick();
            };

            // DoDropDown is expected to place the dropdown at the given point, which the final
            // assertion checks through Location.
            Modal(() => { dropdown.DoDropDown(null, new Point(100, 100)); return 0; });
            Assert.True(okClicked);
            Assert.Equal(0, checkedAfterNone);
            Assert.Equal(new[] { "SRD 1", "Sounder 3" }, list.CheckedListBox.CheckedItems.Cast<string>());
            Assert.Equal(new Point(100, 100), dropdown.Location);
        }

        [Fact]
        public void AdvancedCheckListKeepsHeadingsAndForcedItemsOutOfAllAndNone()
        {
            var editor = new AdvancedCheckListEditorControl();
            // Items are told apart through their Data values. The heading built without data must
            // never show up among the checked items.
            var forced = new AdvancedCheckListEditorItem("relay", true, true, true, "Relay");
            editor.SetItems(new[]
            {
                new AdvancedCheckListEditorItem(false, false, "Alarms"),
                new AdvancedCheckListEditorItem("fire", true, false, "Fire"),
                new AdvancedCheckListEditorItem("fault", true, true, "Fault"),
                forced,
            });
            bool confirmed = false;
            editor.OnEditConfirmed += s => confirmed = true;

            ButtonOf(editor, "None").PerformClick();
            // After None, only "relay" is still checked, so the test expects that item to ignore
            // None.
            Assert.Equal(new object[] { "relay" }, editor.GetCheckedItems().Select(i => i.Data));
            ButtonOf(editor, "All").PerformClick();
            // All checks every data item but not the heading. GetCheckedItems keeps list order, so
            // "relay" comes last.
            Assert.Equal(new object[] { "fire", "fault", "relay" }, editor.GetCheckedItems().Select(i => i.Data));
            Find<CheckBox>(editor, c => c.Text == "Fire").Checked = false;
            Assert.Equal(new object[] { "fault", "relay" }, editor.GetCheckedItems().Select(i => i.Data));
            // The preferred height for four rows should lie between the control's minimum height
            // and 400.
            Assert.InRange(editor.GetPreferredHeight(), editor.MinimumSize.Height, 400);

            ButtonOf(editor, "OK").PerformClick();
            Assert.True(confirmed);
        }

        /// <summary>
        /// A tree node source whose PropertyChanged is raised only for Parent, so the tree can move
        /// a node when it is re-parented. A change to Name raises nothing.
        /// </summary>
        public class TreeItem : INotifyPropertyChanged
        {
            private TreeItem mParent;
            public string Name { get; set; }
            /// <summary>
            /// Every item gives the same system icon, which is enough to use IconMember.
            /// </summary>
            public Icon Icon => SystemIcons.Information;

            public TreeItem Parent
            {
                get { return mParent; }
                set { mParent = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Parent")); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        [Fact]
        public void DataTreeViewNestsItemsUnderTheirParentsAndFollowsChanges()
        {
            var central = new TreeItem { Name = "Central" };
            var repeater = new TreeItem { Name = "Repeater", Parent = central };
            var detector = new TreeItem { Name = "Detector", Parent = repeater };
            // The list holds children before their parents, so the tree must link nodes by Parent
            // rather than by order. It is still expected to end up as Central, then Repeater, then
            // Detector.
            var list = new BindingList<TreeItem> { detector, repeater, central };
            using (var form = new Form())
            {
                var tree = new DataTreeView { DisplayMember = "Name", ParentMember = "Parent", IconMember = "Icon", Parent = form };
                tree.DataSource = list;
                // The form is shown so the tree gets a window handle before its nodes and scroll
                // position are read.
                form.Show();

                Assert.Equal("Central", tree.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal("Detector", tree.Nodes[0].Nodes[0].Nodes[0].Text);
                Assert.Same(detector, tree.NodeToObject[tree.Nodes[0].Nodes[0].Nodes[0]]);

                detector.Parent = central;
                // After re-parenting, Detector and Repeater are siblings under Central. They are
                // sorted before comparing, so the order of the nodes does not matter.
                Assert.Equal(new[] { "Detector", "Repeater" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));

                list.Remove(repeater);
                // Removing Repeater from the bound list should drop its node, which leaves
                // Detector as Central's only child.
                Assert.Single(tree.Nodes[0].Nodes);

                // Only checks that reading and setting the scroll position by one does not throw.
                tree.SetScrollPosition(tree.GetScrollPosition() + 1);
            }
        }

        [Fact]
        public void WorkItemViewShowsEachItemsStateAsItChanges()
        {
            var fill = new WorkItem(100, "Fill");
            var items = new BindingList<WorkItem> { fill, new WorkItem(200, "Test components") };
            var view = new WorkItemView { Items = items };
            // The columns are expected in the order Number, Name, State and Enabled, which puts
            // State at sub-item index 2 below.
            Assert.Equal(new[] { "Number", "Name", "State", "Enabled" }, view.Columns.Cast<ColumnHeader>().Select(c => c.Text));
            Assert.Equal(2, ((ListView)view).Items.Count);

            fill.Run(() => { });
            Assert.Equal("Succeeded", ((ListView)view).Items[0].SubItems[2].Text);
            // Run is expected to pass the action's exception on to the caller and still mark the
            // item Failed in the view.
            Assert.Throws<InvalidOperationException>(() => fill.Run(() => throw new InvalidOperationException()));
            Assert.Equal("Failed", ((ListView)view).Items[0].SubItems[2].Text);
        }

        [Fact]
        public void CountdownBarCountsDownFromItsLimitAfterEachReset()
        {
            var bar = new CountdownBar { Limit = 150000 };
            Thread.Sleep(50);
            long remaining = bar.Remaining;
            // The upper bound of 149960 means the count must already have dropped by at least 40
            // from the limit after the 50 ms sleep.
            Assert.InRange(remaining, 100000, 149960);
            bar.Reset();
            Assert.True(bar.Remaining > remaining);
            bar.Limit = 1;
            Thread.Sleep(5);
            // With a limit of 1, Remaining is expected to stop at 0 rather than go negative once
            // the time is up.
            Assert.Equal(0, bar.Remaining);
        }

        [Fact]
        public void LogBoxSuspenderDropsTheOldestLinesAndFollowsTheEnd()
        {
            using (var form = new Form())
            {
                var box = new SuperRichTextBox { Parent = form, ReadOnly = true };
                form.Show();
                // The suspender's two true arguments are expected to trim the text to MaxLines and
                // move the caret to the end when it is disposed, which happens at the end of the
                // using block.
                using (new SuperRichTextBoxSuspender(box, true, true))
                {
                    for (int i = 0; i < SuperRichTextBoxSuspender.MaxLines + 50; i++)
                        box.AppendText(i + "\n");
                }
                Assert.StartsWith("51\n", box.Text);
                Assert.Equal(box.TextLength, box.SelectionStart);
                Assert.True(box.ReadOnly);
                // Assigning ScrollPos to itself only checks that reading and writing the property
                // does not throw.
                box.ScrollPos = box.ScrollPos;
            }
        }
    }
}
