/*
 * Checks which participants each reachable repeater reports, and shows the results in a grid and a
 * text report. Load builds one row per reachable parent and one column per enabled participant.
 * StartStop resets the per-run state and starts a background thread. That thread walks the active
 * parents and, through CheckRepeaterData and CheckRepeaterDataWithCommand, sends queries and
 * collects HfDataPackage replies from two answering sources. Results go into shared dictionaries
 * and are marshalled back to the grid with BeginInvoke. MarkRowErrors and the results button then
 * compare received ids against the expected ones.
 */
using QuaraTro.Product;
using QuaraTro.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI.Forms
{
    public class RepeaterDataCheckForm : Form
    {
        /// <summary>
        /// Background for cells whose participant is assigned directly to the row's parent.
        /// </summary>
        private readonly Color mChildColor = Color.FromArgb(210, 230, 255);
        /// <summary>
        /// Set by MarkRowErrors on cells whose bar pattern differs from the expected one.
        /// </summary>
        private readonly Color mErrorColor = Color.FromArgb(255, 100, 120);
        /// <summary>
        /// Grey for cells that are not part of the current run, including every cell of an inactive
        /// row.
        /// </summary>
        private readonly Color mUnexpectedColor = Color.FromArgb(220, 220, 220);

        private Base mDevice;
        private CommunicationManager mCommMan;

        /// <summary>
        /// Materialised with ToList in Load, so that index pi here always matches grid row pi.
        /// </summary>
        private IEnumerable<IParent> mParents;
        /// <summary>
        /// Parents whose active checkbox was set when the run started; the worker thread iterates
        /// only these.
        /// </summary>
        private IEnumerable<IParent> mActiveParents;
        /// <summary>
        /// Same order as mChildIds, so child ci sits in grid column 3 + ci.
        /// </summary>
        private IEnumerable<Component> mChildren;
        private IEnumerable<uint> mChildIds;

        /// <summary>
        /// Ids queried in the current run: ordinary ids, then repeater ids, or only the single
        /// participant.
        /// </summary>
        private readonly List<uint> mExpectedChildIds;
        /// <summary>
        /// Per active parent, the expected ids whose participant is assigned directly to that
        /// parent.
        /// </summary>
        private readonly Dictionary<IParent, List<uint>> mExpectedChildren;
        /// <summary>
        /// Per parent, index [0] holds the all-ids query kind and [1] the own-ids kind. Each holds
        /// two lists, one per answering source. Ordinary and repeater queries of the same kind fill
        /// the same lists.
        /// </summary>
        private readonly Dictionary<IParent, List<uint>[][]> mReceivedChildren;
        /// <summary>
        /// Keyed by the inner array instance, which arrays compare by reference, so each received
        /// pair gets its own pair of source ids.
        /// </summary>
        private readonly Dictionary<List<uint>[], int[]> mReceivedSources;
        /// <summary>
        /// Set by a right click on a child column and cleared by the start button. While set, the
        /// run queries only this participant.
        /// </summary>
        private Component mSingleQueryParticipant;

        private readonly Dictionary<IParent, DataGridViewRow> mRowMap;
        /// <summary>
        /// Child id to grid column; the offset is 3 because idCol, repeaterCol and activeCol come
        /// first.
        /// </summary>
        private readonly Dictionary<uint, int> mChildColumnIdMap;
        private readonly Dictionary<int, uint> mColumnChildIdMap;

        /// <summary>
        /// Snapshots of the option checkboxes, taken in StartStop and read by the worker thread.
        /// </summary>
        private bool mAssignedOnly;
        private bool mQueryOrdinary;
        private bool mQueryRepeaters;
        private bool mRunning;
        /// <summary>
        /// Set on the UI thread. CheckAbort on the worker polls it and unwinds the run.
        /// </summary>
        private bool mAbort;
        /// <summary>
        /// Set when the form was asked to close during a run, so the worker's completion step
        /// closes it.
        /// </summary>
        private bool mCloseWhenDone;

        private System.ComponentModel.IContainer components;
        private Panel optionsPnl;
        private ProgressBar progressBar;
        private Button startBtn;
        private QuaraTro.Controls.DataGridView resultsDgv;
        private Label progressMessageLbl;
        private Button resultsBtn;
        private CheckBox assignedOnlyCb;
        private CheckBox pauseCb;
        private CheckBox autoShowResultsCb;
        private CheckBox repeaterCb;
        private CheckBox ordinaryCb;
        private ContextMenuStrip gridCm;
        private ToolStripMenuItem singleParticipantToolStripMenuItem;
        private DataGridViewTextBoxColumn idCol;
        private DataGridViewTextBoxColumn repeaterCol;
        private DataGridViewCheckBoxColumn activeCol;
        private GroupBox gbComponentType;

        public RepeaterDataCheckForm()
        {
            InitializeComponent();

            Running = false;
            Icon = Global.Get().Icon;

            mExpectedChildIds = new List<uint>();
            mExpectedChildren = new Dictionary<IParent, List<uint>>();
            mReceivedChildren = new Dictionary<IParent, List<uint>[][]>();
            mReceivedSources = new Dictionary<List<uint>[], int[]>();

            mRowMap = new Dictionary<IParent, DataGridViewRow>();
            mChildColumnIdMap = new Dictionary<uint, int>();
            mColumnChildIdMap = new Dictionary<int, uint>();
        }

        private bool Running
        {
            get { return mRunning; }
            set
            {
                // Returning early keeps a repeated assignment from touching the controls.
                if (value == mRunning) return;

                mRunning = value;

                // The start button stays enabled while running and becomes the abort button.
                startBtn.Text = mRunning ? "Abbrechen" : "Start";
                progressBar.Visible = mRunning;
                progressMessageLbl.Visible = mRunning;

                // The active checkboxes and options are locked while running, because the worker
                // reads the snapshots taken at start.
                activeCol.ReadOnly = mRunning;
                assignedOnlyCb.Enabled = !mRunning;
                ordinaryCb.Enabled = !mRunning;
                repeaterCb.Enabled = !mRunning;
            }
        }

        private void StartStop()
        {
            // While running, a click only requests the abort. The worker's completion step resets
            // Running and the buttons.
            if (Running)
            {
                mAbort = true;
                return;
            }

            mAbort = false;
            Running = true;

            // The row index i is the parent's index in mParents. This works because Load added
            // exactly one row per parent, in the same order.
            mActiveParents = mParents.Where((p, i) => (bool)resultsDgv.Rows[i].Cells[activeCol.Index].Value).ToList();
            mAssignedOnly = assignedOnlyCb.Checked;
            mQueryOrdinary = ordinaryCb.Checked;
            mQueryRepeaters = repeaterCb.Checked;

            var progressMax = 0;
            mExpectedChildIds.Clear();
            if (mSingleQueryParticipant == null)
            {
                if (mQueryOrdinary)
                {
                    mExpectedChildIds.AddRange(mChildIds.Where(id => ((LogId)id).IsOrdinary));
                }
                if (mQueryRepeaters)
                {
                    mExpectedChildIds.AddRange(mChildIds.Where(id => ((LogId)id).IsRepeater));
                }
            }
            else
            {
                mExpectedChildIds.Add(mSingleQueryParticipant.Id);
            }

            mExpectedChildren.Clear();
            mReceivedChildren.Clear();
            mReceivedSources.Clear();
            // Resets every row: active rows get fresh expected and received lists and recoloured
            // cells, and inactive rows are greyed.
            for (var pi = 0; pi < mParents.Count(); pi++)
            {
                var row = resultsDgv.Rows[pi];
                if ((bool)row.Cells[activeCol.Index].Value)
                {
                    var parent = mParents.ElementAt(pi);

                    var expectedChildren = new List<uint>();
                    mExpectedChildren.Add(parent, expectedChildren);

                    // Four empty lists: two query kinds, each with two sources.
                    mReceivedChildren.Add(parent, new[] {
                        new[] { new List<uint>(), new List<uint>() },
                        new[] { new List<uint>(), new List<uint>() }
                    });

                    for (var ci = 0; ci < mChildren.Count(); ci++)
                    {
                        var child = mChildren.ElementAt(ci);
                        var cell = row.Cells[3 + ci];
                        cell.Value = string.Empty;
                        // Each expected child adds 2 progress steps for the all-ids query (one per
                        // source), unless assigned-only. It adds 2 more when it is assigned to
                        // this parent. Example: 3 expected ids, one of them assigned, not
                        // assigned-only gives 3*2 + 2 = 8.
                        if (mExpectedChildIds.Any(c => c == child.Id))
                        {
                            if (!mAssignedOnly)
                            {
                                progressMax += 2;
                            }
                            if (child.Parent == parent)
                            {
                                progressMax += 2;
                                expectedChildren.Add(child.Id);
                                cell.Style.BackColor = mChildColor;
                            }
                            else
                            {
                                cell.Style.BackColor = Color.White;
                            }
                        }
                        else
                        {
                            cell.Style.BackColor = mUnexpectedColor;
                        }
                    }
                }
                else
                {
                    for (var ci = 0; ci < mChildren.Count(); ci++)
                    {
                        var cell = row.Cells[3 + ci];
                        cell.Value = string.Empty;
                        cell.Style.BackColor = mUnexpectedColor;
                    }
                }
            }

            progressBar.Value = 0;
            // The extra step per active parent is the IncreaseProgress call after MarkRowErrors in
            // the worker loop.
            progressBar.Maximum = progressMax + mActiveParents.Count();
            resultsBtn.Enabled = false;

            // A background thread does not keep the process alive if the form goes away.
            var thread = new Thread(RepeaterCheckThread)
            {
                Name = "Repeater Data Check",
                IsBackground = true
            };
            thread.Start();
        }

        private void RepeaterDataCheckForm_Load(object sender, EventArgs e)
        {
            // Only reachable parents get rows, and only enabled participants get columns.
            mDevice = Program.DataManager.Device;
            mCommMan = mDevice.CommunicationManager;

            mParents = mDevice.Components.Parents.Where(p => p.Reachable).ToList();
            mChildren = Program.DataManager.Device.Components.Participants.Where(c => c.Enabled).ToList();
            mChildIds = mChildren.Select(c => c.Id).ToList();

            resultsDgv.Rows.Clear();
            // Rows are added before the child columns, and the cells for the new columns are
            // created as the columns are added.
            resultsDgv.Rows.Add(mParents.Count());
            foreach (var child in mChildren)
            {
                var childColumn = new DataGridViewTextBoxColumn
                {
                    HeaderText = child.DisplayId,
                    MinimumWidth = 35,
                    Width = 35,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    ReadOnly = true
                };
                resultsDgv.Columns.Add(childColumn);
            }

            mChildColumnIdMap.Clear();
            mColumnChildIdMap.Clear();
            for (var ci = 0; ci < mChildIds.Count(); ci++)
            {
                var child = mChildIds.ElementAt(ci);
                // The column index is the child's position plus the three fixed columns.
                var ri = ci + 3;
                mChildColumnIdMap.Add(child, ri);
                mColumnChildIdMap.Add(ri, child);
            }

            mRowMap.Clear();
            for (var pi = 0; pi < mParents.Count(); pi++)
            {
                var parent = mParents.ElementAt(pi);
                var row = resultsDgv.Rows[pi];

                mRowMap.Add(parent, row);

                row.Cells[idCol.Index].Value = ((Component)parent).SortableDisplayId;
                row.Cells[repeaterCol.Index].Value = parent.Name;
                // Every row starts active; StartStop reads this checkbox value by row index.
                row.Cells[activeCol.Index].Value = true;

                foreach (var child in mChildren)
                {
                    var cell = row.Cells[mChildColumnIdMap[child.Id]];
                    // Bold font keeps the bar marks from MarkRowCell readable in the narrow
                    // columns.
                    cell.Style.Font = new Font(resultsDgv.DefaultCellStyle.Font, FontStyle.Bold);
                    if (child.Parent == parent)
                    {
                        cell.ToolTipText = string.Format("{0} zugewiesen", parent.DisplayId);
                        cell.Style.BackColor = mChildColor;
                    }
                    else
                    {
                        cell.Style.BackColor = Color.White;
                    }
                }
            }
        }

        private void startBtn_Click(object sender, EventArgs e)
        {
            // Clearing this makes a run started here a full query, not a single-participant one.
            mSingleQueryParticipant = null;
            StartStop();
        }

        private void RepeaterCheckThread()
        {
            try
            {
                // Per parent the order is: all-ids ordinary, all-ids repeater (both skipped when
                // assigned-only), then own-ids ordinary and own-ids repeater. After that the row
                // is coloured and one progress step is added.
                foreach (var parent in mActiveParents)
                {
                    CheckAbort();

                    if (!mAssignedOnly)
                    {
                        if (mQueryOrdinary)
                        {
                            CheckRepeaterData(parent, true, false);
                            CheckAbort();
                        }
                        if (mQueryRepeaters)
                        {
                            CheckRepeaterData(parent, true, true);
                            CheckAbort();
                        }
                    }
                    if (mQueryOrdinary)
                    {
                        CheckRepeaterData(parent, false, false);
                        CheckAbort();
                    }
                    if (mQueryRepeaters)
                    {
                        CheckRepeaterData(parent, false, true);
                        CheckAbort();
                    }

                    MarkRowErrors(parent);

                    IncreaseProgress();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                // Invoke blocks the worker until the user dismisses the error box.
                Invoke(new MethodInvoker(() =>
                {
                    MessageBox.Show(this, string.Format("{0}:\n{1}", ex.GetType(), ex.Message), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            }
            // Runs on the UI thread after the run ends for any reason. Running becomes false
            // first, so the Close below is no longer cancelled by FormClosing.
            BeginInvoke(new MethodInvoker(() =>
            {
                Running = false;
                resultsBtn.Enabled = true;
            
                if (mCloseWhenDone)
                {
                    Close();
                }
                else if (autoShowResultsCb.Checked)
                {
                    resultsBtn.PerformClick();
                }
            }));
        }

        private void CheckAbort()
        {
            // Throwing unwinds the worker from any depth, out to the catch in RepeaterCheckThread.
            if (mAbort)
            {
                throw new OperationCanceledException();
            }
            // With Pause checked, every check point slows the run by half a second.
            if (pauseCb.Checked)
            {
                Thread.Sleep(500);
            }
        }
        
        private void CheckRepeaterData(IParent parent, bool all, bool repeaters)
        {
            var tries = 0;
            var maxtries = 2;
            // Source ids seen so far, with -1 meaning not yet seen. The array is kept per
            // repeater and query kind, so the order of the sources stays fixed across calls.
            int[] source;

            // all picks the all-ids expectation and the received slot [0]; otherwise it picks the
            // parent's assigned ids and slot [1].
            var expected = all ? mExpectedChildIds : mExpectedChildren[parent];
            var received = mReceivedChildren[parent][all ? 0 : 1];
            // The source pair is created on the first query of this kind, so later calls reuse the
            // order already fixed for it.
            if (!mReceivedSources.TryGetValue(received, out source))
            {
                source = new[] { -1, -1 };
                mReceivedSources.Add(received, source);
            }

            // The lambda returns true only when both sources finished. tries counts the attempts
            // shown as "tries / maxtries" in the progress text.
            Small.Retry(maxtries, () =>
            {
                CheckAbort();

                tries++;

                var progress = string.Format("Überprüfe {3} ({4}) in {0} ({1} / {2})", parent.FullName, tries, maxtries,
                    all ? "alle IDs" : "IDs direkter zugewiesener Teilnehmer",
                    repeaters ? "Repeater" : "Normal");
                SetProgressMessage(progress);

                SensorCall cmd;
                if (mSingleQueryParticipant == null)
                {
                    if (repeaters)
                    {
                        cmd = all ?
                            SensorCall.QueryRepeaterAllComponentsRepeater((LogId)parent.Id) :
                            SensorCall.QueryRepeaterOwnComponentsRepeater((LogId)parent.Id);
                    }
                    else
                    {
                        cmd = all ?
                            SensorCall.QueryRepeaterAllComponentsOrdinary((LogId)parent.Id) :
                            SensorCall.QueryRepeaterOwnComponentsOrdinary((LogId)parent.Id);
                    }
                }
                else
                {
                    // In single-participant mode, one specific-component query replaces the bulk
                    // query; it passes 2 and !all.
                    cmd = SensorCall.QueryRepeaterSpecificComponent((LogId)parent.Id, (LogId)mSingleQueryParticipant.Id, 2, !all);
                }
                return CheckRepeaterDataWithCommand(cmd, parent, source, received, progress);
            });

            // The ids each source still lacks after the bulk query, with one list per source
            // index.
            var missing = new List<uint>[]
            {
                expected.Except(received[0]).ToList(),
                expected.Except(received[1]).ToList()
            };
            for (var i = 0; i < 2; i++)
            {
                foreach (var child in missing[i])
                {
                    tries = 0;
                    var fsc = i;
                    // A child missing from both sources is queried once with 2 and removed from
                    // the second list. Example: expected {5,7}, received[0]={5}, received[1]={}
                    // gives missing[0]={7} and missing[1]={5,7}. Id 7 is queried with 2, then 5
                    // with 1.
                    if (fsc == 0 && missing[1].Contains(child))
                    {
                        fsc = 2;

                        missing[1].Remove(child);
                    }
                    Small.Retry(maxtries, () =>
                    {
                        CheckAbort();

                        tries++;

                        var progress = string.Format("Wiederholung {3} ({4}) für {5} in {0} ({1} / {2})", parent.FullName, tries, maxtries,
                            all ? "alle IDs" : "IDs direkter zugewiesener Teilnehmer",
                            repeaters ? "Repeater" : "Normal",
                            (LogId)child);
                        SetProgressMessage(progress);

                        var cmd = SensorCall.QueryRepeaterSpecificComponent((LogId)parent.Id, (LogId)child, fsc, !all);
                        return CheckRepeaterDataWithCommand(cmd, parent, source, received, progress);
                    });
                }
            }

            // Each call ends with a two-second pause on the worker thread before the next query
            // starts.
            Thread.Sleep(2000);
        }

        private bool CheckRepeaterDataWithCommand(SensorCall cmd, IParent parent, int[] source, List<uint>[] received, string progressMsg)
        {
            // The queue accepts only HfDataPackage frames and is created before the command is
            // sent.
            var queue = new ReceiveQueueHandler(mCommMan, new List<Type>()
            {
                typeof(HfDataPackage)
            });
            mCommMan.Send(cmd);

            var success = new bool[] { false, false };
            // Loops until both sources sent HfCompLoopEnd. Any wait longer than 15 s without
            // frames returns false.
            while (!success[0] || !success[1]) // Both sources need to answer
            {
                CheckAbort();

                if (!queue.ReceivedEvent.WaitOne(15000))
                {
                    return false; // Timeout of 15s
                }

                var frames = queue.DequeueAll();
                foreach (var frame in frames)
                {
                    CheckAbort();

                    var pkg = (HfDataPackage)frame;
                    var cmdt = pkg.FieldCommandType;
                    // The sender's id is read from DestinationId and decides which source slot the
                    // frame belongs to.
                    var src = pkg.DestinationId;

                    // Frames about other repeaters are skipped.
                    if (pkg.FieldTarget != (LogId)parent.Id)
                    {
                        continue;
                    }

                    // The first unseen sender takes slot 0 and the second takes slot 1. A third,
                    // different sender keeps i at -1 and is ignored.
                    var i = -1;
                    if (source[0] < 0)
                    {
                        source[0] = src;
                        i = 0;
                    }
                    else if (source[0] == src)
                    {
                        i = 0;
                    }
                    else if (source[1] < 0)
                    {
                        source[1] = src;
                        // Keeps the lower sender id in slot 0. Example: first 12 gives {12,-1};
                        // then 7 gives {12,7}, which is reversed to {7,12}. The received lists are
                        // swapped with it, and the frame goes to slot 0.
                        if (source[0] > source[1]) // Order data, first is FSC1, second is FSC2
                        {
                            Array.Reverse(source);
                            // received is the array stored in mReceivedChildren, so the swap
                            // persists for later calls and the report.
                            Array.Reverse(received);
                            i = 0;
                        }
                        else
                        {
                            i = 1;
                        }
                    }
                    else if (source[1] == src)
                    {
                        i = 1;
                    }
                    if (!(0 <= i && i <= 1))
                    {
                        continue;
                    }

                    if (cmdt == HfDataPackage.CommandType.HfCompLoopEnd)
                    {
                        success[i] = true;
                    }
                    else if (cmdt == HfDataPackage.CommandType.HfCompBooked)
                    {
                        var id = pkg.FieldSource;
                        // The id is cut to its low byte before comparison and storage. A repeated
                        // id adds no progress and no bar.
                        if (!received[i].Contains((byte)id))
                        {
                            received[i].Add((byte)id);

                            IncreaseProgress();
                            MarkRowCell(parent, (byte)id);
                        }
                        // The progress text is updated even for ids already received.
                        SetProgressMessage(string.Format("{0} - {1} erhalten", progressMsg, id));
                    }
                }
            }
            return true;
        }

        private void SetProgressMessage(string message)
        {
            MethodInvoker mi = null;
            // Calls from the worker are re-posted to the UI thread without blocking it. The label
            // is set when the posted call runs there.
            if (InvokeRequired)
            {
                if (mi == null)
                {
                    mi = delegate()
                    {
                        SetProgressMessage(message);
                    };
                }
                BeginInvoke(mi);
                return;
            }
            progressMessageLbl.Text = message;
        }

        private void IncreaseProgress()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { IncreaseProgress(); }));
                return;
            }

            // Unexpected ids also call this, so the value is capped at Maximum.
            if (progressBar.Value < progressBar.Maximum)
            {
                progressBar.Value = progressBar.Value + 1;
            }
        }

        private void MarkRowCell(IParent parent, uint childId)
        {
            MethodInvoker mi = null;
            if (InvokeRequired)
            {
                if (mi == null)
                {
                    mi = delegate()
                    {
                        MarkRowCell(parent, childId);
                    };
                }
                BeginInvoke(mi);
                return;
            }

            // Ids without a column, such as participants that are not enabled, get no mark.
            if (!mChildColumnIdMap.ContainsKey(childId)) return;

            var row = mRowMap[parent];
            var cell = row.Cells[mChildColumnIdMap[childId]];

            // Each new receipt adds one bar separated by a thin space, up to four bars. Four is 2
            // query kinds times 2 sources; further receipts leave the cell as it is.
            var before = (string)cell.Value;
            if (string.IsNullOrEmpty(before))
            {
                cell.Value = "|";
            }
            else if (before.Equals("|"))
            {
                cell.Value = "|\u2009|";
            }
            else if (before.Equals("|\u2009|"))
            {
                cell.Value = "|\u2009|\u2009|";
            }
            else if (before.Equals("|\u2009|\u2009|"))
            {
                cell.Value = "|\u2009|\u2009|\u2009|";
            }
        }

        private void MarkRowErrors(IParent parent)
        {
            MethodInvoker mi = null;
            if (InvokeRequired)
            {
                if (mi == null)
                {
                    mi = delegate ()
                    {
                        MarkRowErrors(parent);
                    };
                }
                BeginInvoke(mi);
                return;
            }

            var row = mRowMap[parent];
            // An assigned child expects two bars per queried kind: 2 when assigned-only, else 4.
            // An unassigned expected child expects 2 bars from the all-ids query, or none when
            // assigned-only.
            var expectedHits = mAssignedOnly ? "|\u2009|" : "|\u2009|\u2009|\u2009|";
            var expectedUnassignedHits = mAssignedOnly ? string.Empty : "|\u2009|";
            foreach (var child in mChildren)
            {
                // Children of a kind not queried this run are left uncoloured; IsParent counts as
                // repeater.
                if ((!mQueryRepeaters && child.IsParent) || (!mQueryOrdinary && !child.IsParent))
                {
                    continue;
                }
                var cell = row.Cells[mChildColumnIdMap[child.Id]];
                var e = false;
                // string.Format turns a null cell value into an empty string, so untouched cells
                // compare as empty.
                var actualValue = string.Format("{0}", cell.Value);
                if (!mExpectedChildIds.Contains(child.Id))
                {
                    // A child not queried this run is an error if any bar appears for it.
                    e = !string.IsNullOrWhiteSpace(actualValue);
                }
                else if (child.Parent == parent)
                {
                    e = !expectedHits.Equals(actualValue);
                }
                else
                {
                    e = !expectedUnassignedHits.Equals(actualValue);
                }
                if (e)
                {
                    cell.Style.BackColor = mErrorColor;
                }
            }
        }

        private void resultsBtn_Click(object sender, EventArgs e)
        {
            var results = new List<string>();

            foreach (var parent in mActiveParents)
            {
                results.Add(string.Format("Überprüfung von {0}:", parent.FullName));

                // Starting at 1 skips the all-ids kind, which assigned-only runs never query.
                for (var i = mAssignedOnly ? 1: 0; i < 2; i++)
                {
                    var all = i == 0;
                    var expectedChildren = all ? mExpectedChildIds : mExpectedChildren[parent];
                    var receivedChildren = mReceivedChildren[parent][all ? 0 : 1];

                    results.Add(all ? "Alle vorhandenen Teilnehmer:" : "Direkt zugewiesene Teilnehmer:");
                    results.Add(string.Format("\t\tErwartet: \t{0}", string.Join(", ", expectedChildren.Select(id => ((LogId)id).ToString()))));

                    for (var fsc = 0; fsc < 2; fsc++)
                    {
                        // Duplicates are removed and ids sorted, so that missing and unexpected
                        // are set differences against the expectation.
                        var received = receivedChildren[fsc].Distinct().OrderBy(c => c).ToList();
                        var missing = expectedChildren.Except(received).ToList();
                        var unexpected = received.Except(expectedChildren).ToList();
                        // Shows ☒ when any id is missing or unexpected for this source, otherwise
                        // ☑.
                        results.Add(string.Format("\t{1} FSC{0}", fsc, missing.Count > 0 || unexpected.Count > 0 ? "☒": "☑"));
                        results.Add(string.Format("\t\tErhalten: \t{0}", string.Join(", ", received.Select(id => ((LogId)id).ToString()))));
                        if (missing.Count > 0)
                        {
                            results.Add(string.Format("\t\tFehlend: \t{0}", string.Join(", ", missing.Select(id => ((LogId)id).ToString()))));
                        }
                        if (unexpected.Count > 0)
                        {
                            results.Add(string.Format("\t\tUnerwartet: \t{0}", string.Join(", ", unexpected.Select(id => ((LogId)id).ToString()))));
                        }
                    }
                }

                results.Add(string.Empty);
            }

            QuaraTro.Controls.TextDisplayForm.ShowTextDisplay(this, Text, string.Join("\n", results), Global.Get().Icon);
        }

        private void RepeaterDataCheckForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing during a run is turned into an abort. The worker's completion step closes
            // the form once the thread has unwound.
            if (Running)
            {
                mAbort = true;
                e.Cancel = true;
                mCloseWhenDone = true;
            }
        }

        private void ordinaryCb_CheckedChanged(object sender, EventArgs e)
        {
            if (Running) return;
            // The start button is disabled unless at least one participant kind is selected. This
            // is skipped while running, so the abort button stays usable.
            startBtn.Enabled = ordinaryCb.Checked || repeaterCb.Checked;
        }

        private void repeaterCb_CheckedChanged(object sender, EventArgs e)
        {
            if (Running) return;
            startBtn.Enabled = ordinaryCb.Checked || repeaterCb.Checked;
        }

        private void singleParticipantToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mSingleQueryParticipant == null) return;

            // Selects only the kind matching the participant, so the bulk and error logic cover
            // it. mSingleQueryParticipant stays set for this run.
            repeaterCb.Checked = mSingleQueryParticipant.IsParent;
            ordinaryCb.Checked = !repeaterCb.Checked;

            StartStop();
        }

        private void resultsDgv_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Acts only on right clicks in a child column while idle. The three fixed columns have
            // no entry in mColumnChildIdMap.
            if (e.Button != MouseButtons.Right) return;
            if (Running) return;

            uint childId;
            if (!mColumnChildIdMap.TryGetValue(e.ColumnIndex, out childId)) return;

            var participant = mChildren.FirstOrDefault(c => c.Id == childId);
            if (participant == null) return;

            mSingleQueryParticipant = participant;
            singleParticipantToolStripMenuItem.Text = string.Format("Nur {0} abfragen", mSingleQueryParticipant.FullName);

            gridCm.Show(MousePosition);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container when disposing from code.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The three fixed grid columns are added here before Load adds the
        /// child columns, which the offset of 3 relies on. Normal participants start checked and
        /// repeaters unchecked. The results button starts disabled until a run completes.
        /// </summary>
        private void InitializeComponent()
        {
            optionsPnl = new Panel();
            gbComponentType = new GroupBox();
            ordinaryCb = new CheckBox();
            repeaterCb = new CheckBox();
            autoShowResultsCb = new CheckBox();
            pauseCb = new CheckBox();
            assignedOnlyCb = new CheckBox();
            resultsBtn = new Button();
            progressMessageLbl = new Label();
            progressBar = new ProgressBar();
            startBtn = new Button();
            gridCm = new ContextMenuStrip();
            singleParticipantToolStripMenuItem = new ToolStripMenuItem();
            resultsDgv = new QuaraTro.Controls.DataGridView();
            idCol = new DataGridViewTextBoxColumn();
            repeaterCol = new DataGridViewTextBoxColumn();
            activeCol = new DataGridViewCheckBoxColumn();
            optionsPnl.SuspendLayout();
            gbComponentType.SuspendLayout();
            gridCm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)resultsDgv).BeginInit();
            SuspendLayout();

            optionsPnl.Controls.Add(gbComponentType);
            optionsPnl.Controls.Add(autoShowResultsCb);
            optionsPnl.Controls.Add(pauseCb);
            optionsPnl.Controls.Add(assignedOnlyCb);
            optionsPnl.Controls.Add(resultsBtn);
            optionsPnl.Controls.Add(progressMessageLbl);
            optionsPnl.Controls.Add(progressBar);
            optionsPnl.Controls.Add(startBtn);
            optionsPnl.Dock = DockStyle.Bottom;
            optionsPnl.Location = new Point(0, 344);
            optionsPnl.Name = "optionsPnl";
            optionsPnl.Size = new Size(892, 125);
            optionsPnl.TabIndex = 0;

            gbComponentType.Controls.Add(ordinaryCb);
            gbComponentType.Controls.Add(repeaterCb);
            gbComponentType.Location = new Point(12, 24);
            gbComponentType.Name = "gbComponentType";
            gbComponentType.Size = new Size(243, 60);
            gbComponentType.TabIndex = 8;
            gbComponentType.TabStop = false;

            ordinaryCb.AutoSize = true;
            ordinaryCb.Checked = true;
            ordinaryCb.CheckState = CheckState.Checked;
            ordinaryCb.Location = new Point(6, 14);
            ordinaryCb.Name = "ordinaryCb";
            ordinaryCb.Size = new Size(120, 17);
            ordinaryCb.TabIndex = 2;
            ordinaryCb.Text = "Normale Teilnehmer";
            ordinaryCb.UseVisualStyleBackColor = true;
            ordinaryCb.CheckedChanged += ordinaryCb_CheckedChanged;

            repeaterCb.AutoSize = true;
            repeaterCb.Location = new Point(6, 37);
            repeaterCb.Name = "repeaterCb";
            repeaterCb.Size = new Size(70, 17);
            repeaterCb.TabIndex = 3;
            repeaterCb.Text = "Repeater";
            repeaterCb.UseVisualStyleBackColor = true;
            repeaterCb.CheckedChanged += repeaterCb_CheckedChanged;

            autoShowResultsCb.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            autoShowResultsCb.AutoSize = true;
            autoShowResultsCb.Checked = true;
            autoShowResultsCb.CheckState = CheckState.Checked;
            autoShowResultsCb.Location = new Point(696, 6);
            autoShowResultsCb.Name = "autoShowResultsCb";
            autoShowResultsCb.Size = new Size(184, 17);
            autoShowResultsCb.TabIndex = 4;
            autoShowResultsCb.Text = "Ergebnisse automatisch anzeigen";
            autoShowResultsCb.UseVisualStyleBackColor = true;

            pauseCb.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pauseCb.AutoSize = true;
            pauseCb.Location = new Point(696, 29);
            pauseCb.Name = "pauseCb";
            pauseCb.Size = new Size(56, 17);
            pauseCb.TabIndex = 5;
            pauseCb.Text = "Pause";
            pauseCb.UseVisualStyleBackColor = true;

            assignedOnlyCb.AutoSize = true;
            assignedOnlyCb.Location = new Point(12, 6);
            assignedOnlyCb.Name = "assignedOnlyCb";
            assignedOnlyCb.Size = new Size(243, 17);
            assignedOnlyCb.TabIndex = 1;
            assignedOnlyCb.Text = "Nur direkt zugewiesene Bestandteile abfragen";
            assignedOnlyCb.UseVisualStyleBackColor = true;

            resultsBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            resultsBtn.Enabled = false;
            resultsBtn.Location = new Point(805, 90);
            resultsBtn.Name = "resultsBtn";
            resultsBtn.Size = new Size(75, 23);
            resultsBtn.TabIndex = 7;
            resultsBtn.Text = "Ergebnisse";
            resultsBtn.UseVisualStyleBackColor = true;
            resultsBtn.Click += resultsBtn_Click;

            progressMessageLbl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            progressMessageLbl.AutoSize = true;
            progressMessageLbl.Location = new Point(261, 74);
            progressMessageLbl.Name = "progressMessageLbl";
            progressMessageLbl.Size = new Size(16, 13);
            progressMessageLbl.TabIndex = 2;
            progressMessageLbl.Text = "...";
            progressMessageLbl.Visible = false;

            progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Location = new Point(93, 90);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(706, 23);
            progressBar.TabIndex = 1;
            progressBar.Visible = false;

            startBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            startBtn.Location = new Point(12, 90);
            startBtn.Name = "startBtn";
            startBtn.Size = new Size(75, 23);
            startBtn.TabIndex = 6;
            startBtn.Text = "Start";
            startBtn.UseVisualStyleBackColor = true;
            startBtn.Click += startBtn_Click;

            gridCm.Items.AddRange(new ToolStripItem[] { singleParticipantToolStripMenuItem });
            gridCm.Name = "gridCm";
            gridCm.Size = new Size(163, 26);

            singleParticipantToolStripMenuItem.Name = "singleParticipantToolStripMenuItem";
            singleParticipantToolStripMenuItem.Size = new Size(162, 22);
            singleParticipantToolStripMenuItem.Text = "singleParticipant";
            singleParticipantToolStripMenuItem.Click += singleParticipantToolStripMenuItem_Click;

            resultsDgv.AllowUserToAddRows = false;
            resultsDgv.AllowUserToDeleteRows = false;
            resultsDgv.AllowUserToResizeRows = false;
            resultsDgv.Columns.AddRange(new DataGridViewColumn[] { idCol, repeaterCol, activeCol });
            resultsDgv.Dock = DockStyle.Fill;
            resultsDgv.Location = new Point(0, 0);
            resultsDgv.Name = "resultsDgv";
            resultsDgv.RowHeadersWidth = 25;
            resultsDgv.Size = new Size(892, 344);
            resultsDgv.TabIndex = 0;
            resultsDgv.CellMouseClick += resultsDgv_CellMouseClick;

            idCol.Frozen = true;
            idCol.HeaderText = "#";
            idCol.MinimumWidth = 40;
            idCol.Name = "idCol";
            idCol.ReadOnly = true;
            idCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            idCol.Width = 40;

            repeaterCol.Frozen = true;
            repeaterCol.HeaderText = "Repeater";
            repeaterCol.MinimumWidth = 150;
            repeaterCol.Name = "repeaterCol";
            repeaterCol.ReadOnly = true;
            repeaterCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            repeaterCol.Width = 150;

            activeCol.Frozen = true;
            activeCol.HeaderText = "✓";
            activeCol.MinimumWidth = 30;
            activeCol.Name = "activeCol";
            activeCol.Resizable = DataGridViewTriState.False;
            activeCol.ToolTipText = "Ausgewählt für Überprüfung";
            activeCol.Width = 30;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Tomato;
            ClientSize = new Size(892, 469);
            Controls.Add(resultsDgv);
            Controls.Add(optionsPnl);
            Name = "RepeaterDataCheckForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Repeaterdaten-Überprüfung";
            FormClosing += RepeaterDataCheckForm_FormClosing;
            Load += RepeaterDataCheckForm_Load;
            optionsPnl.ResumeLayout(false);
            optionsPnl.PerformLayout();
            gbComponentType.ResumeLayout(false);
            gbComponentType.PerformLayout();
            gridCm.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)resultsDgv).EndInit();
            ResumeLayout(false);
        }
    }
}
