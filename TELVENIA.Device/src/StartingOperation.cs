using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.Device.EventLogV3;
using Commands = TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device
{
    /// <summary>
    /// One instance keeps the enabled-component snapshots and parameter values read in its
    /// constructor, the phase WorkItems and a noise cache, so several Start calls on the same
    /// object share them; Start resets the error list, the unreachable flags, mModeChanged and the
    /// work-item states at the beginning of each run.
    /// </summary>
    public class StartingOperation
    {
        /// <summary>
        /// Callback surface the operation reports to. Start calls ProgressInit first and
        /// ProgressFinished in its last finally block; SaveProjectData is called after the central
        /// has switched to running mode, or after it returned to the earlier state for
        /// FullRepeaters. Model changes go through the inherited Invoke, and the AbortOperation
        /// member it inherits is read by CheckAbortConditions.
        /// </summary>
        public interface IStartingOperationProgressReceiver : IProgressReceiver, QuaraTro.Utilities.Shared.IInvokeHandler
        {
            void SaveProjectData();

            void ProgressInit();

            void ShowEstimationCheck(List<string> messages);

            void AddError(string errorMessage);
        };

        /// <summary>
        /// Raised from the network-building phase only when Start was called with interactive set,
        /// with the tree TreeBuilder produced before it is applied to the components; the empty
        /// default delegate means raising it needs no null check.
        /// </summary>
        public delegate void PreTopologyChangedHandler(List<TreeNode> tree);
        public event PreTopologyChangedHandler PreTopologyChanged = delegate { };

        /// <summary>
        /// Selects the sequence Start runs: FullAll assigns repeaters and then components from
        /// scratch, FullRepeaters only builds the repeater tree, Existing restarts the stored tree,
        /// ExistingSearchComponents restarts the repeaters and reassigns the ordinary components,
        /// and MeasureOnly restarts the repeaters and measures component signals without building a
        /// tree. FullRepeaters and MeasureOnly end by returning the central to the state it had at
        /// construction instead of running mode, and they do not clear the needs-starting-operation
        /// flag.
        /// </summary>
        public enum TypeEnum
        {
            FullAll,
            FullRepeaters,
            Existing,
            ExistingSearchComponents,
            MeasureOnly,
        }

        /// <summary>
        /// Delegate type the lambdas are cast to when passed to the progress receiver's Invoke.
        /// </summary>
        public delegate void MethodInvoker();

        /// <summary>
        /// Outcome of one ranged transfer, sorted by LogId: OKs and Errors hold replies for
        /// expected ids, the Unexpected lists hold replies for ids outside the expected set,
        /// Responded is OKs plus Errors, and Missing is the expected ids that gave no reply. Only
        /// Errors and Missing count as work to retry; the retry loops in the Checked* methods move
        /// recovered ids into OKs.
        /// </summary>
        private class CheckedRangedTransferResult
        {
            public readonly List<LogId> OKs;
            public List<LogId> Errors;
            public readonly List<LogId> UnexpectedOKs;
            public readonly List<LogId> UnexpectedErrors;
            public List<LogId> Responded;
            public List<LogId> Expected;
            public List<LogId> Missing;

            public CheckedRangedTransferResult()
            {
                this.OKs = new List<LogId>();
                this.Errors = new List<LogId>();
                this.UnexpectedOKs = new List<LogId>();
                this.UnexpectedErrors = new List<LogId>();
                this.Responded = new List<LogId>();
                this.Expected = new List<LogId>();
                this.Missing = new List<LogId>();
            }

            /// <summary>
            /// Records a successful single-id retry: the id leaves both retry buckets and joins
            /// OKs; OKs is not checked for duplicates, so an id already there is added again.
            /// </summary>
            public void SetAsOk(LogId id)
            {
                this.Errors.Remove(id);
                this.Missing.Remove(id);
                this.OKs.Add(id);
            }

            /// <summary>
            /// Union drops duplicates and broadcast ids are then removed, so a broadcast error
            /// never counts as retry work. Example: Errors [3, 5] and Missing [5, 7] give [3, 5,
            /// 7]. Callers treat an empty result as success.
            /// </summary>
            public IEnumerable<LogId> GetItemsToRetry()
            {
                var lst = this.Errors.Union(this.Missing).ToList();
                lst.RemoveAll(id => id.IsBroadcast);
                return lst;
            }

            private string FormatList(IEnumerable<LogId> list)
            {
                return string.Join(", ", list.Select(id => id.ToString()));
            }

            /// <summary>
            /// Lists all seven buckets on one line for debug logging of a transfer result.
            /// </summary>
            public override string ToString()
            {
                return string.Format("OK: [{0}] / ERR: [{1}] / UOK: [{2}] / UERR: [{3}] / RESP: [{4}] / EXP: [{5}] / MISS: [{6}]",
                    this.FormatList(this.OKs), this.FormatList(this.Errors),
                    this.FormatList(this.UnexpectedOKs), this.FormatList(this.UnexpectedErrors),
                    this.FormatList(this.Responded), this.FormatList(this.Expected), this.FormatList(this.Missing));
            }

            private string PrettyPrint()
            {
                string sOut = "";
                if (this.Errors.Count() > 0)
                {
                    sOut += string.Format(Strings.CheckedRangedTransferResultPrettyPrintFormatErrors, FormatList(this.Errors));
                    sOut += Environment.NewLine;
                }

                if (this.Missing.Count() > 0)
                {
                    sOut += string.Format(Strings.CheckedRangedTransferResultPrettyPrintFormatMissing, FormatList(this.Missing));
                    sOut += Environment.NewLine;
                }

                return sOut;
            }
        }

        /// <summary>
        /// Describes which LogIds a ranged transfer covers: the inclusive span From to To, whether
        /// only the master's own reachable children count (Mine), and whether any replies are
        /// expected at all (Expect). A null RangeParams in CheckedRangedTransfer means no expected
        /// ids, and any loop end from the master finishes the transfer.
        /// </summary>
        private class RangeParams
        {
            public RangeParams(LogId id)
                : this(id, true)
            {
            }

            /// <summary>
            /// Single id with From equal to To and Mine false. With expect false the expected list
            /// stays empty, so Missing is always empty and every reply is filed as unexpected; only
            /// HfCompError packages can then put the id into Errors.
            /// </summary>
            public RangeParams(LogId id, bool expect)
                : this(id, id, false, expect)
            {
            }

            /// <summary>
            /// Range overload with Expect true; callers pass Mine true when only the master's own
            /// children should answer, as for transfers to components, and false when every enabled
            /// component in the span should, as for data written into repeaters.
            /// </summary>
            public RangeParams(LogId from, LogId to, bool mine)
                : this(from, to, mine, true)
            {
            }

            public RangeParams(LogId from, LogId to, bool mine, bool expect)
            {
                this.From = from;
                this.To = to;
                this.Mine = mine;
                this.Expect = expect;
            }

            public LogId From { get; private set; }

            public LogId To { get; private set; }

            public bool Mine { get; private set; }

            public bool Expect { get; private set; }

            /// <summary>
            /// Turns the span into expected ids by comparing each component's byte id against From
            /// and To inclusively. Example: From 1, To 3 and enabled components 1, 2 and 5 give [1,
            /// 2]; with Mine, an id also needs Reachable and a parent whose id equals master.
            /// </summary>
            public List<LogId> GetIds(LogId master, IEnumerable<Component> components)
            {
                IEnumerable<Component> comps = components.Where(c => c.Id >= (byte)this.From && c.Id <= (byte)this.To);
                if (this.Mine)
                {
                    comps = comps.Where(c => c.Reachable && (LogId)c.Parent.Id == master);
                }

                return comps.Select(c => new LogId(c.Id)).ToList();
            }
        }

        private const string cEstimationMsgFormat = "{0}, finished in {1}ms, estimated {2}000ms";

        #region Start

        /// <summary>
        /// Each phase is one WorkItem field; Start runs them, GetWorkItems lists them for display
        /// and CalculateEstimatedDuration matches them by reference. The instances live as long as
        /// this object, so their State and Name carry over between runs, which is why Start sets
        /// every listed item back to Idle.
        /// </summary>
        private readonly WorkItem mSwitchModeStartingOp = new WorkItem(100, Strings.StartingOperationWorkItemSwitchModeStartingOp);
        private readonly WorkItem mResetCentral = new WorkItem(200, Strings.StartingOperationWorkItemResetCentral);

        #endregion
        #region StartingOp1

        private readonly WorkItem mStartBackbone = new WorkItem(300, Strings.StartingOperationWorkItemStartBackbone);
        private readonly WorkItem mBuildBackbone = new WorkItem(400, Strings.StartingOperationWorkItemBuildBackbone);
        private readonly WorkItem mMeasureRemainingRepeaterSignals = new WorkItem(500, Strings.StartingOperationWorkItemMeasureRemainingRepeaterSignals);
        private readonly WorkItem mSendDataToRepeaters = new WorkItem(600, Strings.StartingOperationWorkItemSendDataToRepeaters);

        #endregion
        #region StartingOp2

        private readonly WorkItem mComponentModeChange = new WorkItem(800, Strings.StartingOperationWorkItemComponentModeChange);
        private readonly WorkItem mSignalMeasurement = new WorkItem(900, Strings.StartingOperationWorkItemSignalMeasurement);
        private readonly WorkItem mBuildNetwork = new WorkItem(1000, Strings.StartingOperationWorkItemBuildNetwork);
        private readonly WorkItem mUpdatePrioRepeaters = new WorkItem(1100, Strings.StartingOperationWorkItemUpdatePrioRepeaters);
        private readonly WorkItem mSendFinalDataToRepeaters = new WorkItem(1200, Strings.StartingOperationWorkItemSendFinalDataToRepeaters);

        #endregion
        #region FinishSO2

        private readonly WorkItem mSendDataToComponents = new WorkItem(1300, Strings.StartingOperationWorkItemSendDataToComponents);
        private readonly WorkItem mGetComponentValues = new WorkItem(1400, Strings.StartingOperationWorkItemGetComponentValues);
        private readonly WorkItem mHeartbeatActivation = new WorkItem(1500, Strings.StartingOperationWorkItemHeartbeatActivation);

        #endregion
        #region Return

        /// <summary>
        /// Its Name is switched between the running and the last-mode text by type, both in Start
        /// and in GetWorkItems, and again in Start's failure branch.
        /// </summary>
        private readonly WorkItem mSwitchModeFinal = new WorkItem(1600, Strings.StartingOperationWorkItemSwitchModeRunning);
        private readonly WorkItem mGetRepeaterValues = new WorkItem(1700, Strings.StartingOperationWorkItemGetRepeaterValues);

        #endregion

        /// <summary>
        /// Raised when repeaters or components stay without a parent and the parameters forbid
        /// that. The constructors are private, so instances come only from the factory methods,
        /// whose message lists each FullName on its own line. Start treats this type as an expected
        /// failure: it logs and reports it instead of rethrowing.
        /// </summary>
        public class UnreachableException : Exception
        {
            private UnreachableException(string message)
                : base(message)
            {
            }

            private UnreachableException(string message, Exception inner)
                : base(message, inner)
            {
            }

            private UnreachableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }

            public static UnreachableException Repeaters(IEnumerable<Component> repeaters)
            {
                return UnreachableException.Repeaters(repeaters, null);
            }

            public static UnreachableException Repeaters(IEnumerable<Component> repeaters, Exception inner)
            {
                // The names are joined with a newline and inserted into the localized format; a
                // non-null inner exception is kept as InnerException.
                string msg = string.Format(Strings.StartingOperationUnreachableExceptionRepeaters, string.Join("\n", repeaters.Select(c => c.FullName).ToArray()));
                if (inner == null)
                {
                    return new UnreachableException(msg);
                }

                return new UnreachableException(msg, inner);
            }

            public static UnreachableException Components(IEnumerable<Component> components)
            {
                return UnreachableException.Components(components, null);
            }
            public static UnreachableException Components(IEnumerable<Component> components, Exception inner)
            {
                string msg = string.Format(Strings.StartingOperationUnreachableExceptionComponents, string.Join("\n", components.Select(c => c.FullName).ToArray()));
                if (inner == null)
                {
                    return new UnreachableException(msg);
                }

                return new UnreachableException(msg, inner);
            }
        }

        #region Constructors

        /// <summary>
        /// Signal and noise store shared with TreeBuilder. The constructor sets it to null and
        /// every measuring or parent-assigning step dereferences it, so the caller must assign a
        /// store before Start.
        /// </summary>
        public SignalStoreItem Signals { get; set; }
        private readonly Byte mRepeaterSignalFSC1DestId;
        /// <summary>
        /// Destination ids given to DirectCommand for repeater signal measurements on the two
        /// repeater measurement channels; the FSC0 one is 1 and the FSC1 one keeps its default of
        /// 0.
        /// </summary>
        private readonly Byte mRepeaterSignalFSC0DestId = 1;

        #endregion

        private readonly CommunicationManager mCommManager;
        private readonly TELVENIA.Device.Base mDevice;
        private readonly IStartingOperationProgressReceiver mPr;
        private readonly IRetryHandler mRetryHandler;
        private TypeEnum mType;
        private readonly List<Types.Channel> mChannels;
        /// <summary>
        /// Central state captured at construction; the closing switch goes back to it after a
        /// failed run and after FullRepeaters and MeasureOnly runs.
        /// </summary>
        private readonly OperationalStatusValue mLastState;
        /// <summary>
        /// Signal-to-noise thresholds passed to GetSignalClass wherever a signal is graded into a
        /// SignalClass; most acceptance checks need Mid or better.
        /// </summary>
        private readonly int mDbcLow;
        private readonly int mDbcMid;
        /// <summary>
        /// Sample count sent with every noise and signal measurement command.
        /// </summary>
        private readonly Byte mSigCount;
        /// <summary>
        /// Milliseconds slept before each ranged send in CheckedRangedTransfer and
        /// MeasureAllSignals.
        /// </summary>
        int _preRangeTransferWait = 600;
        SleepDisabler mSleepDisabler = new SleepDisabler();

        /// <summary>
        /// Set when at least one enabled repeater ends the backbone phase without a parent, even
        /// when the parameters allow that and the run goes on; cleared at each Start.
        /// UnreachableComponents is the same for ordinary components after the network phase.
        /// </summary>
        public bool UnreachableRepeaters { get; private set; }

        public bool UnreachableComponents { get; private set; }

        /// <summary>
        /// True once the components have been woken in this run; StartComponents then skips its own
        /// wakeup. Start clears it.
        /// </summary>
        private bool mModeChanged;
        /// <summary>
        /// Errors collected during the run, recreated by each Start; getErrors returns null until
        /// the first Start.
        /// </summary>
        List<IStartingOperationError> mErrorList;

        /// <summary>
        /// Whether any ordinary component is enabled; without one, GetWorkItems omits the component
        /// phases and the component methods return right after the repeater steps.
        /// </summary>
        private readonly bool mHasComps;

        /// <summary>
        /// Fixed channels for repeater-to-repeater signals, read from the channel group at indices
        /// 1 and 2 in the constructor; MeasureNoise also measures them when they are not part of
        /// mChannels.
        /// </summary>
        private Types.Channel mRepeaterSignalMeassureChannelFSC1;
        private Types.Channel mRepeaterSignalMeassureChannelFSC0;

        List<Component> mEnabledComponents; // Implement as list for convenience
        List<Component> mEnabledOrdinary;
        List<TELVENIA.Device.Components.Repeater> mEnabledRepeaters;
        List<Component> mEnabledParticipants;
        List<IParent> mEnabledParents;

        /// <summary>
        /// Reads the channel, sample-count and threshold parameters once; other parameters such as
        /// MaxCascades or the Allow* switches are read when their phase runs. The enabled-component
        /// lists are also taken here, so a component enabled or disabled later keeps its old
        /// membership for this instance.
        /// </summary>
        public StartingOperation(CommunicationManager commManager, TELVENIA.Device.Base device, IStartingOperationProgressReceiver pr, IRetryHandler retryHandler)
        {
            mCommManager = commManager;
            mDevice = device;
            mPr = pr;
            mRetryHandler = retryHandler;
            // The measured channels are the first ChannelMeasureCount channels of the group.
            // Example: a group of 8 channels with a count of 3 gives the first 3; a count above
            // the group size just gives the whole group.
            mChannels = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels.Take(
                (int)mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelMeasureCount>().CastedValue).ToList();
            // Indexing needs a channel group with at least three entries; index 2 is the FSC0
            // channel and index 1 the FSC1 channel.
            mRepeaterSignalMeassureChannelFSC0 = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels[2];
            mRepeaterSignalMeassureChannelFSC1 = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels[1];
            mSigCount = (byte)mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.SignalStrengthSampleCount>().CastedValue;
            mLastState = mDevice.State.GetCleanStatus();
            mDbcLow = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.RequiredSignalNoiseDifferenceLow>().CastedValue;
            mDbcMid = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.RequiredSignalNoiseDifferenceMid>().CastedValue;
            this.Signals = null;

            // For use in the methods
            mEnabledComponents = mDevice.Components.Where(c => c.Enabled).ToList();
            // Ordinary, Repeaters, Parents and Participants are filtered separately;
            // mEnabledComponents covers every enabled component and is what RangeParams.GetIds
            // checks expected ids against.
            mEnabledOrdinary = mDevice.Components.Ordinary.Where(o => o.Enabled).ToList();
            mEnabledRepeaters = mDevice.Components.Repeaters.Where(r => r.Enabled).ToList();
            mEnabledParents = mDevice.Components.Parents.Where(p => ((Component)p).Enabled).ToList();
            mEnabledParticipants = mDevice.Components.Participants.Where(p => p.Enabled).ToList();

            mHasComps = mEnabledOrdinary.Count > 0;
        }

        public List<IStartingOperationError> getErrors()
        {
            return this.mErrorList;
        }

        /// <summary>
        /// Polled by CheckAbortConditions, which sleeps in 500 ms steps while it is set and no
        /// abort has been requested.
        /// </summary>
        public bool Paused { get; set; }
        /// <summary>
        /// When set, a successful run first switches to the current state with bit 0x0100 added and
        /// then to running state with the same bit added, instead of plain running state.
        /// </summary>
        public bool EndInMaintenance { get; set; }

        /// <summary>
        /// Undefined enum values throw ArgumentException.
        /// </summary>
        public static string GetTypeName(TypeEnum type)
        {
            switch (type)
            {
                case TypeEnum.FullAll: return Strings.StartingOperationTypeFullAll;
                case TypeEnum.FullRepeaters: return Strings.StartingOperationTypeFullRepeaters;
                case TypeEnum.Existing: return Strings.StartingOperationTypeExisting;
                case TypeEnum.ExistingSearchComponents: return Strings.StartingOperationTypeExistingSearchComponents;
                case TypeEnum.MeasureOnly: return Strings.StartingOperationTypeMeasureOnly;
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Only MeasureOnly has its own title; all other types share the generic starting-operation
        /// string.
        /// </summary>
        public static string GetStartingOperationString(TypeEnum type)
        {
            if (type == TypeEnum.MeasureOnly)
                return Strings.StartingOperationTypeMeasureOnly;
            else
                return Strings.StartingOperation;

        }

        /// <summary>
        /// Runs a full, non-interactive starting operation.
        /// </summary>
        public void Start()
        {
            Start(TypeEnum.FullAll, false);
        }

        /// <summary>
        /// Runs one complete starting operation on the calling thread, blocking through many sleeps
        /// and waits of up to 30 s each. Order: switch the central into starting-operation mode,
        /// reset component values, run the phases for the type, then in finally switch the central
        /// out again, read repeater values, reset and report. Expected failures are logged and
        /// handed to ProgressFinished instead of thrown; any other exception propagates after the
        /// finally block, which then reports failure with a null exception.
        /// </summary>
        public void Start(TypeEnum type, bool interactive)
        {
            bool ok = false;
            Exception ex = null;
            this.mErrorList = new List<IStartingOperationError>();

            this.mType = type;
            this.mPr.ProgressInit();

            this.Log(Strings.StartingOperationBegin);

            // Repeats the naming done in GetWorkItems, so the listed item has the right title even
            // when GetWorkItems was called for another type.
            switch (type)
            {
                case TypeEnum.FullRepeaters:
                case TypeEnum.MeasureOnly:
                    this.mSwitchModeFinal.Name = Strings.StartingOperationWorkItemSwitchModeLast;
                    break;
                default:
                    this.mSwitchModeFinal.Name = Strings.StartingOperationWorkItemSwitchModeRunning;
                    break;
            }

            foreach (var item in this.GetWorkItems(type))
            {
                item.State = WorkItem.WorkItemState.Idle;
            }

            this.mModeChanged = false;
            this.UnreachableRepeaters = false;
            this.UnreachableComponents = false;

            int repCount = mEnabledRepeaters.Count();
            // Grows with the repeater count: 5000 ms plus 10000 ms per enabled repeater, e.g. 4
            // repeaters give 45000 ms. The same value limits the switch back to the earlier state
            // at the end.
            int switchModeTimeout = 5000 + repCount * 10 * 1000;

            this.mEstimationCheckWatch = new Stopwatch();
            this.mEstimationCheckWatch.Start();
            this.mEstimationCheckMessages = new List<string>();

            try
            {
                // try to switch mode, otherwise StartingOp may be reset again
                this.mSwitchModeStartingOp.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    this.mCommManager.WaitForStateChange(new StartingOperationStart(), (OperationalStatusValue)(StartingOperationStart.BitStartHW | StartingOperationStart.BitStartParticipants | StartingOperationStart.BitStartReservedPart2), switchModeTimeout);
                    this.LogEstimationCheck(this.mSwitchModeStartingOp);
                });

                // On the UI thread, clears stored values of disabled components, keeping their
                // software version, and clears the status of every component that has one.
                this.mResetCentral.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    this.mPr.Invoke((MethodInvoker)(() =>
                    {
                        foreach (var c in this.mDevice.Components)
                        {
                            if (!c.Enabled)
                                c.ClearValues(Component.ClearValueFlags.AllExceptSoftwareVersion);
                            if (c.ComponentStatus != null)
                                c.ComponentStatus.Clear();
                        }
                    }));
                    this.LogEstimationCheck(this.mResetCentral);
                });

                // Value clearing depends on type: the Full types clear every enabled participant,
                // ExistingSearchComponents clears the ordinary components and drops component
                // entries from the signal store, and Existing and MeasureOnly keep all values.
                switch (type)
                {
                    case TypeEnum.FullAll:
                    case TypeEnum.FullRepeaters:
                        this.mPr.Invoke((MethodInvoker)(() =>
                        {
                            foreach (var c in this.mEnabledParticipants)
                            {
                                c.ClearValues(Component.ClearValueFlags.AllExceptSoftwareVersion);
                            }

                        }));
                        break;

                    case TypeEnum.ExistingSearchComponents:
                        this.mPr.Invoke((MethodInvoker)(() =>
                        {
                            foreach (var comp in this.mEnabledOrdinary)
                            {
                                comp.ClearValues(Component.ClearValueFlags.AllExceptSoftwareVersion);
                            }
                        }));
                        this.Signals.ClearComponents();
                        break;
                }

                // Phase sequence per type; each call runs its own WorkItems and throws when a
                // failure should end the run.
                switch (type)
                {
                    case TypeEnum.FullAll:
                        this.FindAndAssignRepeaters();
                        this.FindAndAssignComponents(interactive);
                        this.StartComponents();
                        break;

                    case TypeEnum.FullRepeaters:
                        this.FindAndAssignRepeaters();
                        break;

                    case TypeEnum.Existing:
                        this.StartRepeaters();
                        this.UpdateSignalStoreParents();
                        this.StartComponents();
                        break;

                    case TypeEnum.ExistingSearchComponents:
                        this.StartRepeaters();
                        this.FindAndAssignComponents(interactive);
                        this.StartComponents();
                        break;

                    case TypeEnum.MeasureOnly:
                        this.StartRepeaters();
                        this.FindComponentsWithoutAssignments();
                        break;

                    default: throw new ArgumentException();
                }

                // Reached only when every phase returned; the finally block uses ok to choose
                // between running mode and the earlier state.
                ok = true;
            }
            catch (Exception e)
            {
                QuaraTro.Utilities.Small.PreserveStackTrace(e);

                // Only these five exception types are treated as an ordinary failed run; anything
                // else propagates after the finally block has switched the central back and
                // reported failure.
                if ((!(e is UnreachableException)) &&
                    (!(e is CommunicationException)) &&
                    (!(e is OperationCanceledException)) &&
                    (!(e is TimeoutException)) &&
                    (!(e is AckCodeException)))
                    throw;

                this.Log(Strings.StartingOperationFailure);

                ex = e;
            }
            finally
            {
                try
                {
                    // Successful runs of the types that build or restart the whole network clear
                    // the needs-starting-operation flag and go to running mode; failures and the
                    // FullRepeaters and MeasureOnly types take the else branch back to the state
                    // captured at construction.
                    if (ok && (type != TypeEnum.FullRepeaters) && (type != TypeEnum.MeasureOnly))
                    {
                        this.mDevice.ClearNeedsStartingOperation();
                        // The maintenance state is the current state with bit 0x0100 ORed in;
                        // EndInMaintenance adds the same bit to running state.
                        var stateMaintenance = (OperationalStatusValue)(((ushort)this.mDevice.State) | 0x0100);
                        var stateRunning = OperationalStatusValue.Connected | OperationalStatusValue.Running;
                        if (this.EndInMaintenance)
                            stateRunning = (OperationalStatusValue)(((ushort)stateRunning) | 0x0100);
                        this.Log(Strings.StartingOperationSwitchRunningModeCentral);
                        // With EndInMaintenance the central first goes to the maintenance state
                        // and then to the target state; each switch is followed by a 5 s sleep,
                        // and project data is saved before WaitForRunningMode.
                        this.mSwitchModeFinal.Run(() =>
                        {
                            this.ResetEstimationCheckWatch();
                            if (this.EndInMaintenance)
                            {
                                this.mCommManager.WaitForStateChange(stateMaintenance);
                                Thread.Sleep(5000);
                            }

                            this.mCommManager.WaitForStateChange(stateRunning);
                            Thread.Sleep(5000); // Wait for switchover to running mode
                            this.mPr.SaveProjectData();
                            this.mCommManager.WaitForRunningMode();
                            this.LogEstimationCheck(this.mSwitchModeFinal);
                        });
                    }
                    else
                    {
                        // The Name is set again here because a failed FullAll, Existing or
                        // ExistingSearchComponents run also leaves through this branch. Only
                        // FullRepeaters saves project data after returning to the earlier state.
                        this.Log(Strings.StartingOperationSwitchLastModeCentral);
                        this.mSwitchModeFinal.Name = Strings.StartingOperationWorkItemSwitchModeLast;
                        this.mSwitchModeFinal.Run(() =>
                        {
                            this.ResetEstimationCheckWatch();
                            this.mCommManager.WaitForStateChange(this.mLastState, switchModeTimeout);
                            if (type == TypeEnum.FullRepeaters)
                            {
                                Thread.Sleep(5000);
                                this.mPr.SaveProjectData();
                            }

                            this.LogEstimationCheck(this.mSwitchModeFinal);
                        });

                    }
                    // Follow-up steps run only after success and after the final mode switch: the
                    // Full types read repeater values, then every successful type sends a Reset
                    // with the ResetToStartingOperation flag.
                    if (ok)
                    {
                        switch (type)
                        {
                            case TypeEnum.FullAll:
                            case TypeEnum.FullRepeaters:
                                // The reachable repeaters are captured before the WorkItem runs,
                                // ordered by ParentId, and only their values are queried.
                                List<IParent> rreps = this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>().OrderBy(r => r.ParentId).ToList();
                                this.mGetRepeaterValues.Run(() =>
                                {
                                    this.ResetEstimationCheckWatch();
                                    this.GetRepeaterValues(rreps);
                                    this.LogEstimationCheck(this.mGetRepeaterValues);
                                });
                                break;
                        }

                        this.mCommManager.Send(new Commands.Reset(Commands.Reset.ResetFlags.ResetToStartingOperation), this.mRetryHandler);

                        // Centrals reporting a software version below 1.6.6 also get the
                        // DataTimeStamp parameter written with the factory-settings and end-write
                        // flags.
                        if (this.mCommManager.DiscoveryInformation.CentralSoftwareVersion < new Version(1, 6, 6))
                        {
                            var dpDts = this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.System.DataTimeStamp>();
                            this.mCommManager.Send(new Commands.ParameterWrite(dpDts, Commands.ParameterWrite.ParameterWriteFlags.FactorySettings | Commands.ParameterWrite.ParameterWriteFlags.EndWrite), this.mRetryHandler);
                        }
                    }

                    this.Log(ok ? Strings.StartingOperationSuccess : Strings.StartingOperationFailure);
                }
                catch (Exception e)
                {
                    // A failure during the closing steps turns the run into a failure and replaces
                    // any earlier exception; ProgressFinished in the inner finally is reached on
                    // every path out of the outer try.
                    ok = false;
                    ex = e;
                }
                finally
                {
                    this.mPr.ProgressFinished(ok, ex);
                }
            }
        }

        /// <summary>
        /// Sums the per-item estimates for the given list, usually the one from GetWorkItems for
        /// the same type. Example with 2 repeaters, 10 ordinary components and 3 channels: the
        /// starting-op switch gives 2 + 2 * 3 = 8 and the signal measurement (2 + 1) * 10 * 3 * 7 =
        /// 630.
        /// </summary>
        public int CalculateEstimatedDuration(IEnumerable<WorkItem> workItems, TypeEnum type)
        {
            int estimatedDuration = 0;

            foreach (var item in workItems)
            {
                estimatedDuration += this.CalculateEstimatedDuration(item, type);
            }

            return estimatedDuration;
        }

        /// <summary>
        /// Estimates use the sizes of the snapshot lists taken in the constructor; an item not
        /// matched by reference adds 0.
        /// </summary>
        private int CalculateEstimatedDuration(WorkItem workItem, TypeEnum type)
        {
            var repCount = this.mEnabledRepeaters.Count();
            var compCount = this.mEnabledOrdinary.Count();
            var compuCount = this.mEnabledComponents.Count();
            var chanCount = this.mChannels.Count();
            var maxCascs = this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.MaxCascades>().CastedValue;
            if (workItem == this.mSwitchModeStartingOp)
            {
                return 2 + repCount * 3;
            }
            else if (workItem == this.mResetCentral)
            {
                return 1;
            }
            else if (workItem == this.mBuildBackbone)
            {
                // Grows with the square of the repeater count: 3 repeaters give 3 * 90 + 9 * 12 =
                // 378.
                return repCount * 90 + repCount * repCount * 12;
            }
            else if (workItem == this.mMeasureRemainingRepeaterSignals)
            {
                return repCount;
            }
            else if (workItem == this.mStartBackbone)
            {
                return repCount * 3;
            }
            else if (workItem == this.mSendDataToRepeaters)
            {
                return repCount * 3;
            }
            else if (workItem == this.mComponentModeChange)
            {
                return 2 * (repCount + 1) * 14; // Repeaters and central go to wakeup mode twice
            }
            else if (workItem == this.mSignalMeasurement)
            {
                return (repCount + 1) * compCount * chanCount * 7;
            }
            else if (workItem == this.mBuildNetwork)
            {
                // Integer division: 4 repeaters and 50 components give 16 * 50 / 200 = 4, while 2
                // repeaters and 10 components give 0.
                return repCount * repCount * compCount / 200;
            }
            else if (workItem == this.mUpdatePrioRepeaters)
            {
                return repCount * 6;
            }
            else if (workItem == this.mSendFinalDataToRepeaters)
            {
                return 2 + repCount * compCount * 2;
            }
            else if (workItem == this.mSendDataToComponents)
            {
                return repCount * 7 + compuCount * 3;
            }
            else if (workItem == this.mGetComponentValues)
            {
                return compuCount * 5 + repCount * 2;
            }
            else if (workItem == this.mHeartbeatActivation)
            {
                // compCount / 2 is integer division, so 7 components with 1 repeater give 2 * 3 =
                // 6.
                return (repCount + 1) * (compCount / 2);
            }
            else if (workItem == this.mSwitchModeFinal)
            {
                if ((type == TypeEnum.FullRepeaters) || (type == TypeEnum.MeasureOnly))
                {
                    return (repCount + 1) * 4;
                }

                // Running-mode switches use a fixed estimate; only the return to the earlier state
                // scales with the repeater count.
                return 1046;
            }
            else if (workItem == this.mGetRepeaterValues)
            {
                return repCount * 6;
            }
            return 0;
        }

        private Stopwatch mEstimationCheckWatch;

        private List<string> mEstimationCheckMessages;

        private void ResetEstimationCheckWatch()
        {
        }

        private void LogEstimationCheck(WorkItem step)
        {
        }

        public ThreadedBindingList<WorkItem> GetWorkItems()
        {
            return this.GetWorkItems(TypeEnum.FullAll);
        }
        /// <summary>
        /// Builds the display list in the order Start runs the phases for the type; the component
        /// phases are left out when no ordinary component is enabled. As a side effect it renames
        /// mSwitchModeFinal, which Start also does.
        /// </summary>
        public ThreadedBindingList<WorkItem> GetWorkItems(TypeEnum type)
        {
            ThreadedBindingList<WorkItem> list = new ThreadedBindingList<WorkItem>();

            list.Add(this.mSwitchModeStartingOp);
            list.Add(this.mResetCentral);
            switch (type)
            {
                case TypeEnum.FullAll:
                    list.Add(this.mBuildBackbone);
                    list.Add(this.mMeasureRemainingRepeaterSignals);
                    list.Add(this.mSendDataToRepeaters);
                    if (this.mHasComps)
                    {
                        list.Add(this.mComponentModeChange);
                        list.Add(this.mSignalMeasurement);
                        list.Add(this.mBuildNetwork);
                    }

                    list.Add(this.mUpdatePrioRepeaters);
                    if (this.mHasComps)
                    {
                        list.Add(this.mSendFinalDataToRepeaters);
                        list.Add(this.mSendDataToComponents);
                        list.Add(this.mGetComponentValues);
                        list.Add(this.mHeartbeatActivation);
                    }

                    break;

                case TypeEnum.FullRepeaters:
                    list.Add(this.mBuildBackbone);
                    list.Add(this.mMeasureRemainingRepeaterSignals);
                    break;

                // For Existing, SendFinalDataToRepeaters precedes ComponentModeChange because
                // StartComponents sends the final repeater data before waking the components;
                // mUpdatePrioRepeaters is absent because StartComponents skips it for this type.
                case TypeEnum.Existing:
                    list.Add(this.mStartBackbone);
                    if (this.mHasComps)
                    {
                        list.Add(this.mSendFinalDataToRepeaters);
                        list.Add(this.mComponentModeChange);
                        list.Add(this.mSendDataToComponents);
                        list.Add(this.mGetComponentValues);
                        list.Add(this.mHeartbeatActivation);
                    }

                    break;

                case TypeEnum.ExistingSearchComponents:
                    list.Add(this.mStartBackbone);
                    list.Add(this.mSendDataToRepeaters);
                    if (this.mHasComps)
                    {
                        list.Add(this.mComponentModeChange);
                        list.Add(this.mSignalMeasurement);
                        list.Add(this.mBuildNetwork);
                    }

                    if (this.mHasComps)
                    {
                        list.Add(this.mSendFinalDataToRepeaters);
                        list.Add(this.mSendDataToComponents);
                        list.Add(this.mGetComponentValues);
                        list.Add(this.mHeartbeatActivation);
                    }

                    break;

                // MeasureOnly lists no network building: FindComponentsWithoutAssignments only
                // measures and keeps the existing parents.
                case TypeEnum.MeasureOnly:
                    list.Add(this.mStartBackbone);
                    list.Add(this.mSendDataToRepeaters);
                    if (this.mHasComps)
                    {
                        list.Add(this.mComponentModeChange);
                        list.Add(this.mSignalMeasurement);
                    }

                    break;

                default:
                    throw new ArgumentException();
            }

            list.Add(this.mSwitchModeFinal);
            switch (type)
            {
                case TypeEnum.FullRepeaters:
                case TypeEnum.MeasureOnly:
                    this.mSwitchModeFinal.Name = Strings.StartingOperationWorkItemSwitchModeLast;
                    break;
                default:
                    this.mSwitchModeFinal.Name = Strings.StartingOperationWorkItemSwitchModeRunning;
                    break;

            }

            // Repeater values are read only after Full runs, matching the follow-up in Start's
            // finally block.
            switch (type)
            {
                case TypeEnum.FullAll:
                case TypeEnum.FullRepeaters:
                    list.Add(this.mGetRepeaterValues);
                    break;
            }

            return list;
        }

        /// <summary>
        /// Builds the repeater backbone and then fills gaps in the repeater-to-repeater signal
        /// table. Every enabled participant is first unassigned, then repeaters are attached level
        /// by level from the central outward; each attached repeater is started and measured from
        /// at once, which provides the signals later levels are judged by.
        /// </summary>
        private void FindAndAssignRepeaters()
        {
            #region Build backbone

            this.mBuildBackbone.Run(() => 
            {
                this.ResetEstimationCheckWatch();
                // Clears the parent of every enabled participant, writing each one to the central,
                // so the level loop below finds them all unassigned.
                this.AssignComponentsTo(mEnabledParticipants, null);

                // Possible parents of the current repeater
                List<IParent> candidates = new List<IParent>();
                // With cross-zone repeaters disabled a repeater may only take a parent in its own
                // zone, compared by reference, or a parent without a zone.
                bool sameZoneOnly = !this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.CrossZoneRepeaters>().CastedValue;
                var algorithm = this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.TreeBuilderAlgorithm>().CastedValue;
                // Both SortByNumParentsAbsoluteSignal variants switch to best-SNR selection with a
                // second relaxed pass; any other algorithm takes the first candidate of at least
                // Mid class.
                bool bestSignal = (algorithm == TELVENIA.Device.Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.SortByNumParentsAbsoluteSignal) ||
                                  (algorithm == TELVENIA.Device.Parameter.StartingOperation.TreeBuilderAlgorithm.Algorithm.SortByNumParentsAbsoluteSignalPreferCentral);
                // Fetch all backbone signals
                this.MeasureParentNoiseAndSignals(this.mDevice.CentralParent);
                // Used to restrict choices to layers
                var maxLevels = this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.MaxCascades>().CastedValue;
                IEnumerable<Component> unassigned;

                // One pass per allowed cascade level; the loop stops early once no repeater is
                // left without a parent.
                for (int level = 0; level < maxLevels; level++)
                {
                    this.CheckAbortConditions();
                    // Lazy query: it is re-evaluated at each enumeration, so repeaters assigned
                    // earlier drop out of later passes.
                    unassigned = this.mEnabledRepeaters.Where(r => r.Parent == null);
                    if (!unassigned.Any())
                        break;

                    foreach (var rep in unassigned)
                    {
                        this.CheckAbortConditions();
                        candidates.Clear();
                        candidates.Add(this.mDevice.CentralParent);
                        candidates.AddRange(this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>());
                        // Only parents exactly one level above the current pass qualify, via Level
                        // == level - 1; the candidate list starts with the central, so in
                        // first-fit mode the central wins whenever it qualifies.
                        IEnumerable<IParent> possible = candidates.Where(p => p.Level == level - 1);
                        if (sameZoneOnly)
                            possible = possible.Where(p => p.Zone == null || ReferenceEquals(p.Zone, rep.Zone));

                        // Best-signal mode requires High class here; the relaxed pass after the
                        // loop accepts Mid.
                        if (bestSignal)
                        {
                            this.AssignRepeaterToBestSignal(rep, possible, Types.SignalNoisePair.SignalClass.High);
                        }
                        else
                        {
                            foreach (var parent in possible)
                            {
                                this.CheckAbortConditions();
                                KeyValuePair<Channel, Types.SignalNoisePair> wc;
                                try
                                {
                                    // GetWorstChannel throws KeyNotFoundException when the store
                                    // has no data for the pair; such a parent is skipped.
                                    wc = this.Signals.GetWorstChannel(rep, parent);
                                }
                                catch (KeyNotFoundException)
                                {
                                    continue;
                                }

                                // The pair is graded by its worst channel; a null pair or null
                                // signal fails the check.
                                if ((wc.Value != null) && (wc.Value.Signal != null) && (wc.Value.GetSignalClass(this.mDbcLow, this.mDbcMid) >= Types.SignalNoisePair.SignalClass.Mid))
                                {
                                    this.CheckAbortConditions();
                                    this.AssignRepeater(rep, parent);
                                    // Both the current and the reference signal pair get the
                                    // worst-channel value, on the UI thread.
                                    this.mPr.Invoke((MethodInvoker)(() => { rep.CurrentSignalNoisePair = rep.ReferenceSignalNoisePair = wc.Value; }));
                                    this.CheckAbortConditions();
                                    // The new repeater is started and measured from before the
                                    // next unassigned repeater is considered, and break keeps only
                                    // the first qualifying parent.
                                    this.StartRepeater(rep);
                                    this.MeasureParentNoiseAndSignals((IParent)rep);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Relaxed pass for best-signal mode: it repeats until a full sweep assigns
                // nothing, accepting Mid class from any candidate whose level is below maxLevels -
                // 1. Example: with MaxCascades 4, parents at level 3 or more are dropped.
                if (bestSignal)
                {
                    bool assignedAny = true;
                    while (assignedAny)
                    {
                        assignedAny = false;
                        unassigned = this.mEnabledRepeaters.Where(r => r.Parent == null);
                        foreach (var rep in unassigned)
                        {
                            this.CheckAbortConditions();
                            candidates.Clear();
                            candidates.Add(this.mDevice.CentralParent);
                            candidates.AddRange(this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>());
                            if (sameZoneOnly)
                                candidates.RemoveAll(p => !(p.Zone == null || ReferenceEquals(p.Zone, rep.Zone)));
                            candidates.RemoveAll(p => p.Level >= maxLevels - 1);
                            if (this.AssignRepeaterToBestSignal(rep, candidates, Types.SignalNoisePair.SignalClass.Mid))
                                assignedAny = true;
                        }
                    }
                }

                // Check if any repeaters are left unreachable
                bool allowUnassigned = this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.AllowUnassignedRepeaters>().CastedValue;
                // The error is always recorded and the flag set; the exception is only thrown when
                // AllowUnassignedRepeaters is off.
                IEnumerable<Component> unreachables = this.mEnabledRepeaters.Where(r => r.Parent == null);
                if (unreachables.Count() > 0)
                {
                    this.UnreachableRepeaters = true;
                    this.mErrorList.Add(new RepeaterUnreachable(unreachables));

                    if (!allowUnassigned)
                    {
                        throw UnreachableException.Repeaters(unreachables);
                    }
                }
                this.LogEstimationCheck(this.mBuildBackbone);

            });

            #endregion
            #region Measure remaining repeater signals

            // Check if there are any missing signals (may have been failed once)
            this.mMeasureRemainingRepeaterSignals.Run(() => 
                {
                    this.ResetEstimationCheckWatch();
                    // Pairs run over the central and all reachable repeaters in both roles, with
                    // the central skipped as the source side.
                    List<IParent> pars = new List<IParent>() { this.mDevice.CentralParent };
                    pars.AddRange(this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>());
                    foreach (var from in pars)
                    {
                        foreach (var to in pars)
                        {
                            this.CheckAbortConditions();
                            if ((from != to) && (from != this.mDevice.CentralParent)) // Signal from Central will have been measured already
                            {
                                // A pair is measured only when the store holds no data with to as
                                // parent and from as target; the measurement uses the FSC1 channel
                                // and destination with two tries, and a CommunicationException
                                // leaves the gap as it is.
                                if (this.Signals.GetComponentData((Component)from, to) == null)
                                {
                                    try
                                    {
                                        this.MeasureSignal(to, (Component)from, this.mRepeaterSignalMeassureChannelFSC1, this.mRepeaterSignalFSC1DestId, 2);
                                    }
                                    catch (CommunicationException)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    this.LogEstimationCheck(this.mMeasureRemainingRepeaterSignals);

                });

            #endregion
        }

        /// <summary>
        /// Restarts the stored repeater tree without measuring. All reachable repeaters are first
        /// reassigned to their current parents, which writes them to the central and the signal
        /// store, and only then started one by one, both passes in ParentId order.
        /// </summary>
        private void StartRepeaters()
        {
            this.mStartBackbone.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    // Start all repeaters
                    mDevice.DeviceNeedsStartingOperation = true;
                    // reps is a lazy query, so the second loop re-evaluates Reachable and the
                    // ordering.
                    var reps = this.mEnabledRepeaters.Where(r => r.Reachable).OrderBy(r => ((IParent)r).ParentId);
                    foreach (var r in reps)
                    {
                        this.CheckAbortConditions();
                        this.AssignRepeater(r, r.Parent);
                    }
                    foreach (var r in reps)
                    {
                        this.CheckAbortConditions();
                        this.StartRepeater(r);
                    }
                    this.LogEstimationCheck(this.mStartBackbone);
                });
        }

        /// <summary>
        /// MeasureOnly path: it keeps the existing parents, copies them into the signal store,
        /// sends the component lists to the repeaters and, when ordinary components exist, wakes
        /// them and measures every reachable parent's signals on all channels before filling gaps
        /// individually. No tree is built and nothing is reassigned.
        /// </summary>
        private void FindComponentsWithoutAssignments()
        {
            var reps = this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>().OrderBy(r => r.ParentId).ToList();
            var pars = this.mEnabledParents.Where(p => p.Reachable).OrderBy(p => p.ParentId).ToList();
            foreach (var c in this.mEnabledComponents)
            {
                this.Signals.SetParent(c, c.Parent);
            }
            this.mSendDataToRepeaters.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    this.SendAllComponentsToRepeater(reps);
                    this.LogEstimationCheck(this.mSendDataToRepeaters);
                });
            // Without ordinary components the wakeup and measurement steps are skipped and
            // mModeChanged stays false.
            if (!this.mHasComps)
                return;
            this.WakeupComponents(pars);
            this.mModeChanged = true;
            this.mSignalMeasurement.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    foreach (var par in pars)
                    {
                        this.CheckAbortConditions();
                        this.MeasureAllSignals(par);
                    }
                    this.MeasureMissingSignals();
                    this.LogEstimationCheck(this.mSignalMeasurement);
                });
        }

        // Wakeup components by mode wakeup
        // Send ordinary components to repeaters
        // Initiate signal measurement
        // Build tree
        private void FindAndAssignComponents(bool interactive)
        {
            var reps = this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>().OrderBy(r => r.ParentId).ToList();
            var pars = this.mEnabledParents.Where(p => p.Reachable).OrderBy(p => p.ParentId).ToList();
            // Unassigns every enabled ordinary component and writes it to the central before the
            // repeaters receive the component lists.
            this.AssignComponentsTo(this.mEnabledOrdinary, null);
            this.mSendDataToRepeaters.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    this.SendAllComponentsToRepeater(reps);
                    this.LogEstimationCheck(this.mSendDataToRepeaters);
                });
            if (!this.mHasComps)
                return;

            this.WakeupComponents(pars);
            this.mModeChanged = true;
            this.mSignalMeasurement.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    foreach (var par in pars)
                    {
                        this.CheckAbortConditions();
                        this.MeasureAllSignals(par);
                    }
                    this.MeasureMissingSignals();
                    this.LogEstimationCheck(this.mSignalMeasurement);
                });
            // Builds the tree from the collected signals, lets PreTopologyChanged handlers see it
            // in interactive runs, then applies it on the UI thread and mirrors each new parent
            // into the signal store.
            this.mBuildNetwork.Run(() =>
                {
                    try
                    {
                        this.ResetEstimationCheckWatch();
                        var tb = new TreeBuilder(this.mDevice, this.Signals);
                        var tree = tb.BuildTree(true, false);
                        if (interactive)
                            this.PreTopologyChanged(tree);
                        this.mPr.Invoke((MethodInvoker)(() =>
                            {
                                tb.Apply(tree);
                                foreach (var comp in this.mEnabledComponents)
                                {
                                    this.Signals.SetParent(comp, comp.Parent);
                                }
                            }));
                        // Components still without a parent after Apply are recorded;
                        // AllowUnassignedComponents decides whether this ends the run.
                        IEnumerable<Component> unreachables = this.mEnabledOrdinary.Where(c => c.Parent == null);
                        bool haltOnError = !this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.StartingOperation.AllowUnassignedComponents>().CastedValue;
                        if (unreachables.Count() > 0)
                        {
                            this.UnreachableComponents = true;
                            this.mErrorList.Add(new ComponentUnreachable(unreachables));

                            if (haltOnError)
                            {
                                throw UnreachableException.Components(unreachables);
                            }
                        }
                        this.LogEstimationCheck(this.mBuildNetwork);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                });
        }

        /// <summary>
        /// Existing path: copies each enabled component's current parent into the signal store,
        /// which the later reads through GetWorstChannel and GetAverageNoise depend on.
        /// </summary>
        private void UpdateSignalStoreParents()
        {
            foreach (var comp in this.mEnabledComponents)
            {
                Signals.SetParent(comp, comp.Parent);
            }
        }

        // Transmit basic component data (PrioGen)
        // Switch components to operational mode
        // Transmit extended data (Noise, Signal)
        // Send component information from all components to repeaters
        // Start HB
        private void StartComponents()
        {
            // Both lists are ordered by ParentId; reps holds only reachable repeaters, pars every
            // reachable parent, and a failure while building them becomes a CommunicationException
            // so Start treats it as an ordinary failed run.
            List<IParent> reps;
            List<IParent> pars;

            #region Generate PrioGen

            try
            {
                reps = this.mEnabledRepeaters.Where(r => r.Reachable).Cast<IParent>().OrderBy(r => r.ParentId).ToList();
                pars = this.mEnabledParents.Where(p => p.Reachable).OrderBy(p => p.ParentId).ToList();
            }
            catch
            {
                throw new CommunicationException(Strings.CommunicationExceptionFailedSortParents);
            }

            // Priority data is generated in the device model before any component is written to
            // the central; a failure here is also mapped to CommunicationException.
            try
            {
                this.mDevice.GeneratePriorityInfo();
            }
            catch
            {
                throw new CommunicationException(Strings.CommunicationExceptionFailedGeneratePrioGen);
            }

            // Each enabled component is written to the central with up to two tries; the abort
            // check skips the mode test, and a write that still fails ends the run.
            foreach (var comp in this.mEnabledComponents)
            {
                if (!QuaraTro.Utilities.Small.Retry(2, () =>
                {
                    CheckAbortConditions(false);

                    try
                    {
                        CommunicationHelper.SetComponentData(this.mDevice.CommunicationManager, comp);
                    }
                    catch
                    {
                        return false;
                    }

                    return true;
                }))
                {
                    throw new CommunicationException(Strings.CommunicationExceptionFailedWriteComponentsIntoCentral);
                }
            }

            #endregion
            #region PerformZBag

            // Among the types that reach StartComponents, only FullAll updates the repeater
            // priority data.
            if (this.mType != TypeEnum.Existing && this.mType != TypeEnum.ExistingSearchComponents && this.mType != TypeEnum.MeasureOnly)
            {
                this.mUpdatePrioRepeaters.Run(() =>
                    {
                        this.ResetEstimationCheckWatch();
                        // Update individual repeater priority data
                        foreach (var r in reps)
                        {
                            this.CheckAbortConditions();
                            // step collects r and every repeater below it: passes over the
                            // remaining repeaters move any whose parent id is already in step,
                            // until a pass adds nothing. Example: A under the central, B under A,
                            // C under B and D under the central give A, B and C for r = A.
                            var step = new List<LogId>() { (LogId)r.Id };
                            var wb = new List<IParent>(reps);
                            bool addedAny = true;
                            while (addedAny)
                            {
                                addedAny = false;
                                foreach (var p in new List<IParent>(wb))
                                {
                                    if (step.Contains((LogId)p.Parent.Id))
                                    {
                                        wb.Remove(p);
                                        step.Add((LogId)p.Id);
                                        addedAny = true;
                                    }
                                }
                            }

                            // Each id in step is written into r on its own, with up to three
                            // tries; a try succeeds when nothing is left to retry.
                            foreach (var curBag in step)
                            {
                                if (!QuaraTro.Utilities.Small.Retry(3, () =>
                                {
                                    this.CheckAbortConditions();
                                    var res = this.CheckedSendAllComponentDataHF((Component)r, curBag, curBag);
                                    // Wait until everything should have arrived
                                    if (curBag == (LogId)r.Id)
                                        Thread.Sleep(2000);
                                    return res.GetItemsToRetry().Count() == 0;
                                }))
                                {
                                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteDataInto, curBag, r.FullName));
                                }
                            }
                        }
                        this.LogEstimationCheck(this.mUpdatePrioRepeaters);

                    });
            }

            #endregion

            if (!this.mHasComps)
                return;

            this.mSendFinalDataToRepeaters.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    this.SendAllComponentsFinalToRepeater(reps);
                    this.LogEstimationCheck(this.mSendFinalDataToRepeaters);
                });

            // Progress flags let a retry resume at the first unfinished step. A
            // CommunicationException restarts the loop up to three times, so the loop gets at most
            // four attempts before the exception ends the run; other exceptions leave at once.
            bool sentComps = false;
            bool sentNoise = false;
            bool hbActiv = false;
            int hbActivTries = 0;
            while (true)
            {
                // Unfinished items are set back to Idle before each attempt so their WorkItem can
                // run again. mModeChanged is only set after the loop, so when it started false
                // every retry repeats the wakeup.
                if (!this.mModeChanged)
                    this.mComponentModeChange.State = WorkItem.WorkItemState.Idle;
                if (!sentComps)
                    this.mSendDataToComponents.State = WorkItem.WorkItemState.Idle;
                if (!sentNoise)
                    this.mGetComponentValues.State = WorkItem.WorkItemState.Idle;
                if (!hbActiv)
                    this.mHeartbeatActivation.State = WorkItem.WorkItemState.Idle;

                try
                {
                    if (!this.mModeChanged)
                        this.WakeupComponents(pars);

                    if (!sentComps)
                    {
                        this.mSendDataToComponents.Run(() =>
                        {
                            this.ResetEstimationCheckWatch();
                            this.SendAllDataToComponents(pars);
                            this.SendExtendedDataToComponents(mEnabledComponents);
                            this.LogEstimationCheck(this.mSendDataToComponents);
                        });
                        sentComps = true;
                    }
                    if (!sentNoise)
                    {
                        this.mGetComponentValues.Run(() =>
                        {
                            this.ResetEstimationCheckWatch();
                            this.GetComponentValues(pars);
                            this.LogEstimationCheck(this.mGetComponentValues);
                        });
                        sentNoise = true;
                    }
                    if (!hbActiv)
                    {
                        this.mHeartbeatActivation.Run(() =>
                        {
                            this.ResetEstimationCheckWatch();
                            this.HeartbeatActivationBroadcast(pars);
                            this.LogEstimationCheck(this.mHeartbeatActivation);
                        });
                        hbActiv = true;
                    }

                    break;
                }
                catch (CommunicationException e)
                {
                    if (hbActivTries++ < 3)
                        continue;
                    QuaraTro.Utilities.Small.PreserveStackTrace(e);
                    throw;
                }
            }
            this.mModeChanged = true;

        }

        /// <summary>
        /// Sends the Wakeup mode change through every given parent twice, to destination 0 and with
        /// assumeDecommissioned set. Callers set mModeChanged themselves afterwards.
        /// </summary>
        private void WakeupComponents(List<IParent> pars)
        {
            this.mComponentModeChange.Run(() =>
                {
                    this.ResetEstimationCheckWatch();
                    for (int i = 0; i < 2; ++i)
                    {
                        this.CheckAbortConditions();
                        this.ModeChangeBroadcast(pars, TELVENIA.Device.Connection.Commands.TransceiverMode.Mode.Wakeup, true, 0);
                        this.CheckAbortConditions();
                    }
                    this.LogEstimationCheck(this.mComponentModeChange);
                });
        }

        /// <summary>
        /// Checkpoint for pause, abort and mode. A pause blocks in 500 ms steps until it is lifted
        /// or an abort arrives; an abort, or with checkMode the device state losing the StartingOp
        /// bit, throws OperationCanceledException, which Start treats as an ordinary failure.
        /// GetRepeaterValues, which runs after the final mode switch, passes false.
        /// </summary>
        private void CheckAbortConditions(bool checkMode = true)
        {
            while (Paused && !this.mPr.AbortOperation)
                Thread.Sleep(500);
            if (this.mPr.AbortOperation)
                throw new OperationCanceledException(Strings.ErrorUserCanceled);
            if (checkMode && ((this.mDevice.State & OperationalStatusValue.StartingOp) == 0))
                throw new OperationCanceledException(Strings.ErrorDeviceLeftStartingOperation);
        }

        /// <summary>
        /// Sets the parent on the UI thread and then writes the component to the central right
        /// away, one component at a time; a null parent unassigns it.
        /// </summary>
        private void AssignComponentsTo(IEnumerable<Component> components, IParent parent)
        {
            foreach (var comp in components)
            {
                this.CheckAbortConditions(false);
                this.mPr.Invoke((MethodInvoker)(() =>
                    {
                        comp.Parent = parent;
                    }));
                CommunicationHelper.SetComponentData(this.mDevice.CommunicationManager, comp);
            }
        }

        /// <summary>
        /// Same as AssignComponentsTo for one repeater, plus the parent is recorded in the signal
        /// store.
        /// </summary>
        private void AssignRepeater(Component repeater, IParent parent)
        {
            this.mPr.Invoke((MethodInvoker)(() =>
                {
                    repeater.Parent = parent;
                }));
            CommunicationHelper.SetComponentData(this.mDevice.CommunicationManager, repeater);
            this.Signals.SetParent(repeater, parent);
        }

        /// <summary>
        /// Brings one repeater into the tree: its data is written into every repeater on its path,
        /// it is switched to the new mode through its parent, and its own store is erased and
        /// refilled with its own record and those of all other enabled repeaters. Any step that
        /// runs out of tries ends with CommunicationException.
        /// </summary>
        private void StartRepeater(Component repeater)
        {
            var errorIds = new List<LogId>();

            #region Transfer repeater information to repeater

            // Send new repeater to starter repeaters
            var parents = new List<IParent>();
            IParent p;
            // Walks up from the parent until the central parent. Example: R3 under R2, R2 under R1
            // and R1 under the central gives [R2, R1], reversed to [R1, R2], so writing starts
            // next to the central; a repeater directly under the central gives an empty list.
            for (p = repeater.Parent; p != this.mDevice.CentralParent; p = p.Parent)
            {
                parents.Add(p);
            }

            var orderedParents = parents.Reverse<IParent>().ToList();
            foreach (var rep in orderedParents)
            {
                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusWriteRepData, repeater.FullName, rep.FullName));
                // Data of this repeater only, sent into rep through rep's own parent; a leftover
                // Errors or Missing id fails at once without an outer retry.
                var res = this.CheckedSendAllComponentDataHF((Component)rep, (LogId)repeater.Id, (LogId)repeater.Id);
                if (res.GetItemsToRetry().Count() > 0)
                {
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteDataInto, repeater.FullName, rep.FullName));
                }

                this.CheckAbortConditions();
            }

            // One counter is shared by the erase, own-data and other-data steps, and each failure
            // restarts from the mode switch. Erase and own data continue while tries++ < 2, other
            // data while tries++ < 3. Example: two failed erases leave tries at 2, so a third
            // erase failure throws while an other-data failure still gets one more round.
            int tries = 0;
            while (true)
            {
                #region Switch mode of repeater

                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusSwitchRepMode, repeater.FullName));
                if (!QuaraTro.Utilities.Small.Retry(3, () =>
                {
                    this.CheckAbortConditions();
                    var sw = new DirectCommand { DestinationId = 0 };
                    sw.HfSwitchModeRange((byte)repeater.Parent.Id, (byte)repeater.Id, (byte)repeater.Id);
                    // Mode switch addressed to the repeater through its parent with a 30 s wait;
                    // Expect is false, so only HfCompError packages for the id make a try fail.
                    var res = this.CheckedRangedTransfer((LogId)repeater.Parent.Id, new RangeParams((LogId)repeater.Id, false), sw, 30000);
                    return res.GetItemsToRetry().Count() == 0;
                }))
                {
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedSwitchMode, repeater.FullName));
                }

                #endregion
                #region Erase repeater data in new repeater

                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusEraseRepData, repeater.FullName));
                if (!QuaraTro.Utilities.Small.Retry(3, () =>
                {
                    this.CheckAbortConditions();
                    // Erase of the repeater's stored participant data, sent the same way with the
                    // default 20 s wait.
                    var er = new DirectCommand { DestinationId = 0 };
                    er.ClearAllParticipantDataHF(repeater);
                    var res = this.CheckedRangedTransfer((LogId)repeater.Parent.Id, new RangeParams((LogId)repeater.Id, false), er);
                    return res.GetItemsToRetry().Count() == 0;
                }))
                {
                    if (tries++ < 2)
                        continue;
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedEraseData, repeater.FullName));
                }

                Thread.Sleep(6000);

                #endregion
                #region Write new repeater data to new repeater

                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusWriteOwnRepData, repeater.FullName));
                if (!QuaraTro.Utilities.Small.Retry(3, () =>
                {
                    this.CheckAbortConditions();
                    // Own record written without the per-id retry loops of
                    // CheckedSendAllComponentDataHF; the outer Retry(3) repeats the whole transfer
                    // instead.
                    var res = this.CheckedSendAllComponentDataHF(repeater, (LogId)repeater.Id, (LogId)repeater.Id, false);
                    return res.GetItemsToRetry().Count() == 0;
                }))
                {
                    if (tries++ < 2)
                        continue;
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteOwnData, repeater.FullName));
                }

                Thread.Sleep(2000); // Wait 2 seconds for more heap space

                #endregion
                #region Write other repeater data to new repeater

                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusWriteOtherRepData, repeater.FullName));
                // Other repeaters are written in two ranges that skip the repeater's own id.
                // Example: enabled repeaters 10, 11, 12 and 14 with new repeater 12 give ranges
                // 10–11 and 13–14; with a single enabled repeater the step is skipped.
                var reps = this.mEnabledRepeaters.OrderBy(r => r.Id).ToList();
                if (reps.Count > 1)
                {
                    uint firstRepId = reps.First().Id;
                    uint lastRepId = reps.Last().Id;

                    if (!QuaraTro.Utilities.Small.Retry(3, () =>
                        {
                            this.CheckAbortConditions();
                            errorIds.Clear();
                            if (repeater.Id > firstRepId)
                            {
                                var res = this.CheckedSendAllComponentDataHF(repeater, (LogId)firstRepId, (LogId)(repeater.Id - 1));
                                errorIds.AddRange(res.GetItemsToRetry());
                            }

                            this.CheckAbortConditions();
                            if (repeater.Id < lastRepId)
                            {
                                var res = this.CheckedSendAllComponentDataHF(repeater, (LogId)(repeater.Id + 1), (LogId)lastRepId);
                                errorIds.AddRange(res.GetItemsToRetry());
                            }

                            this.CheckAbortConditions();
                            if (errorIds.Count > 0)
                                return false;
                            return true;
                        }))
                    {
                        // When retries run out, the message names the failed ids if the last try
                        // had any, otherwise it uses the generic other-repeaters text.
                        if (tries++ < 3)
                            continue;
                        if (errorIds.Count > 0)
                        {
                            throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteIntoRepeater, repeater.FullName, string.Join(", ", errorIds.Select(id => id.ToString()).ToArray())));
                        }
                        else
                        {
                            throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteOtherRepeaters, repeater.FullName));
                        }
                    }
                }
                break;

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Only parents with at least one enabled child are used, in reverse order of the given
        /// list, so with pars sorted by ParentId the highest ParentId goes first.
        /// </summary>
        private void HeartbeatActivationBroadcast(IEnumerable<IParent> parents)
        {
            foreach (var par in parents.Where(p => this.mDevice.Components.GetChildren(p).Where(c => c.Enabled).Count() > 0).Reverse())
            {
                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusHeartbeatActivationBroadcast, par.FullName));
                if (!this.CheckedSendAllComponentHBActivation(par as Component))
                {
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionHeartbeatActivationFailed, par.FullName));
                }
            }
        }

        private void ModeChangeBroadcast(IEnumerable<IParent> parents, TELVENIA.Device.Connection.Commands.TransceiverMode.Mode mode)
        {
            this.ModeChangeBroadcast(parents, mode, false, 1);
        }

        /// <summary>
        /// For each parent, up to three tries of sending an HfWakeUp with the given mode and
        /// waiting for an HfDataPackage whose target is that parent. A try fails after 30 s without
        /// any frame, and on a timeout, ack-code or index error after a 5 s pause; other exceptions
        /// propagate. A parent that fails all tries ends the method with CommunicationException.
        /// </summary>
        private void ModeChangeBroadcast(IEnumerable<IParent> parents, TELVENIA.Device.Connection.Commands.TransceiverMode.Mode mode, bool assumeDecommissioned, byte destination)
        {
            var dummyRetry = new TELVENIA.Device.Connection.RetryHandlerNever();
            var failed = new List<LogId>();
            foreach (var master in parents)
            {
                int tries = 3;
                if (!QuaraTro.Utilities.Small.Retry(tries, () =>
                {
                    this.CheckAbortConditions();
                    try
                    {
                        this.Log(string.Format(Strings.StartingOperationStatusModeChangeBroadcast, master.FullName, TELVENIA.Device.Connection.Commands.TransceiverMode.GetModeName(mode)));
                        var cmd = new DirectCommand() { DestinationId = destination };
                        cmd.HfWakeUp((byte)master.Id, (byte)mode, assumeDecommissioned);

                        // The receive queue is registered before the send, so a quick reply is
                        // already captured.
                        var queueManagerRes = new ReceiveQueueHandler(this.mCommManager, new List<Type>() { typeof(HfDataPackage) });

                        // 不能发送时，同一个端口发送两帧之间，需要大一些的间隙
                        // 否则 SendFrame 中，在 WaitForConfirmFrame 之后不能正常读取到有效的 StartByte
                        Thread.Sleep(800);

                        this.mCommManager.Send(cmd, this.mRetryHandler);
                        while (true)
                        {
                            this.CheckAbortConditions();
                            // Every frame of a batch is checked; packages for other targets are
                            // dropped and waiting resumes with a fresh 30 s limit.
                            var queueReady = queueManagerRes.ReceivedEvent.WaitOne(30000);
                            if (!queueReady)
                            {
                                return false;
                            }

                            foreach (Frame frame in queueManagerRes.DequeueAll())
                            {
                                var dp = frame as Commands.HfDataPackage;
                                if (dp.FieldTarget == (LogId)master.Id)
                                {
                                    Thread.Sleep(1000); // Wait 1 second here, we'll soon need the heap
                                    return true;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if ((e is System.TimeoutException) || (e is AckCodeException) || (e is System.IndexOutOfRangeException))
                        {
                            Thread.Sleep(5000);
                            return false;
                        }
                        throw;
                    }
                }))
                {
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionModeChangeFailed, master.FullName));
                }
            }
        }

        #region Send components into the dumb repeaters

        /// <summary>
        /// Sends each non-root repeater the component bits through its parent, one repeater at a
        /// time in the given order. A try counts only when the reply has status set, names the
        /// parent as target and is of the booked or general frame type; three failed tries throw.
        /// </summary>
        private void SendAllComponentsToRepeater(IEnumerable<IParent> repeaters)
        {
            foreach (var rep in repeaters)
            {
                this.CheckAbortConditions();
                // Root repeater has no parent and thus doesn't need updating
                if (rep.Parent != null)
                {
                    this.Log(string.Format(Strings.StartingOperationStatusSendComponentDataToRepeaterFormat, rep.FullName));
                    if (!QuaraTro.Utilities.Small.Retry(3, () =>
                        {
                            this.CheckAbortConditions();
                            DirectCommand dc = new DirectCommand { DestinationId = 0 };
                            dc.SendAllComponentBitsHF(rep.Parent, rep);
                            var pkg = this.mCommManager.SendAndReceive<Commands.HfDataPackage>(dc, 20000, this.mRetryHandler);
                            if (!pkg.FieldStatus)
                                return false;
                            if (!pkg.FieldTarget.Equals((LogId)rep.Parent.Id))
                                return false;
                            if ((pkg.FieldCommandType != Commands.HfDataPackage.CommandType.HfCompBooked) && (pkg.FieldCommandType != Commands.HfDataPackage.CommandType.HfGeneralHfFrame))
                                return false;
                            return true;
                        }))
                    {
                        throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedToTransferComponents, rep.FullName));
                    }

                    this.CheckAbortConditions();
                    Thread.Sleep(2000); // Wait to make sure everything got there before sending again into central (how do we know if our ack packages arrived?)
                }
            }
        }

        private void SendAllComponentsFinalToRepeater(IEnumerable<IParent> repeaters)
        {
            foreach (var rep in repeaters)
            {
                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusSendAllComponentsToRepeater, rep.FullName));
                // Full id range 1 to MaxComponents is written into each repeater via its parent;
                // CheckedSendAllComponentDataHF already retries single ids, so anything left fails
                // the run and is listed in the message.
                var res = this.CheckedSendAllComponentDataHF((Component)rep, (LogId)(byte)1, (LogId)this.mDevice.Components.MaxComponents);
                this.CheckAbortConditions();
                if (res.GetItemsToRetry().Count() > 0)
                {
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteIntoRepeater, rep.FullName, string.Join(", ", res.GetItemsToRetry().Select(id => id.ToString()).ToArray())));
                }

                this.CheckAbortConditions();
            }
        }

        /// <summary>
        /// Sends each parent's own reachable children their data over the full id range and
        /// collects per-parent leftovers. Leftovers are retried one id at a time in at most two
        /// passes, each id first woken individually. What still fails ends an Existing run, while
        /// other types unassign those components and write the change into every reachable
        /// repeater.
        /// </summary>
        private void SendAllDataToComponents(IEnumerable<IParent> repeaters)
        {
            var retry = new Dictionary<IParent, List<LogId>>();
            foreach (var rep in repeaters)
            {
                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusSendAllDataToComponents, rep.FullName));
                var res = this.CheckedSendAllComponentDataToComponentHF((Component)rep, (LogId)(byte)1, (LogId)this.mDevice.Components.MaxComponents);
                var ritr = res.GetItemsToRetry().ToList();
                if (ritr.Count > 0)
                {
                    retry.Add(rep, ritr);
                }

                this.CheckAbortConditions();
            }

            if (retry.Count > 0)
            {
                var failed = new List<LogId>();
                int pass = 0;
                while (true) // Retry a second time to give the repeaters a last chance, but more importantly create a clearly visible error message!
                {
                    pass++;
                    foreach (var par in retry.Keys)
                    {
                        this.CheckAbortConditions();
                        var lst = retry[par];
                        if (lst.Count == 0)
                            continue;

                        var succeeded = new List<LogId>();
                        foreach (var sub in lst)
                        {
                            this.CheckAbortConditions();
                            this.Log(string.Format(Strings.StartingOperationStatusSendAllDataToComponentFormat, par.FullName, this.mDevice.Components[sub].FullName));
                            // Individual wakeup of one child through its parent with a 30 s wait;
                            // a reply without status counts as a failure for this pass.
                            var dc = new DirectCommand { DestinationId = 1 };
                            dc.HfWakeUp((byte)par.Id, (byte)sub, (byte)TELVENIA.Device.Connection.Commands.TransceiverMode.Mode.Wakeup, false);
                            var pkg = this.mCommManager.SendAndReceive<Commands.HfDataPackage>(dc, 30000, this.mRetryHandler);
                            if (!pkg.FieldStatus)
                            {
                                // Example: ids 5 and 7 left for a parent; in pass 1 id 5 succeeds
                                // and 7 fails, so failed is [7] and the list keeps [7]; after 5 s
                                // pass 2 fails 7 again without adding it twice, and the loop ends
                                // with failed [7].
                                if ((pass == 1) || !failed.Contains(sub))
                                    failed.Add(sub);
                                continue;
                            }

                            var res = this.CheckedSendAllComponentDataToComponentHF((Component)par, sub, sub);
                            if (res.GetItemsToRetry().Count() > 0)
                            {
                                if ((pass == 1) || !failed.Contains(sub))
                                    failed.Add(sub);
                                continue;
                            }
                            succeeded.Add(sub); // Can't call remove inside this foreach
                        }
                        lst.RemoveAll(id => succeeded.Contains(id)); // Reduce needed retries
                        if (pass > 1)
                            failed.RemoveAll(id => succeeded.Contains(id)); // Eliminate succeeded retries
                    }
                    failed.RemoveAll(id => !id.IsOrdinary); // Make sure we only have real component id's
                    if ((pass >= 2) || (failed.Count <= 0))
                        break;
                    Thread.Sleep(5000);
                }

                if (this.mType == TypeEnum.Existing)
                {
                    if (failed.Count > 0)
                    {
                        throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteIntoComponents, string.Join(", ", failed.Select(eid => eid.ToString()).ToArray())));
                    }
                }
                else if (failed.Count > 0)
                {
                    // Each failed component is unassigned in the central and the signal store,
                    // then its single record is written into every reachable repeater; a repeater
                    // that cannot take it ends the run.
                    foreach (var sub in failed)
                    {
                        this.CheckAbortConditions();
                        var comp = this.mDevice.Components[sub];
                        this.Log(string.Format(Strings.StartingOperationStatusSetUnreachableComponentUnassigned, comp.FullName));
                        DebugLog(string.Format("SendAllDataToComponents: Setting {0} to unassigned", sub));
                        this.AssignComponentsTo(new List<Component> { comp }, null);
                        this.Signals.SetParent(comp, null);
                        var rep = this.mEnabledRepeaters.Where(r => r.Reachable).ToList();
                        foreach (var r in rep)
                        {
                            this.CheckAbortConditions();
                            var res = this.CheckedSendAllComponentDataHF(r, sub, sub);
                            if (res.GetItemsToRetry().Count() > 0)
                            {
                                throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedWriteIntoRepeater, r.FullName, comp.FullName));
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region Measurements / HB Activation / Status

        /// <summary>
        /// Writes extended data into each reachable component: parents get their average noise, and
        /// every non-central component with a parent gets the signal of its worst channel toward
        /// that parent, which also becomes its reference pair. Timeouts and ack-code errors become
        /// a CommunicationException naming the field and component; other exceptions pass through.
        /// </summary>
        private void SendExtendedDataToComponents(List<Component> componentList)
        {
            // Create a retry handler and disable retry on acknowledge vs timeout
            var retryHandler = new RetryHandlerLimited(3, 1000);
            foreach (Component comp in componentList)
            {
                this.CheckAbortConditions();
                if (!comp.Reachable)
                    continue;

                if (comp is IParent)
                {
                    var noise = this.Signals.GetAverageNoise(comp as IParent);
                    if (noise != null)
                    {
                        try
                        {
                            var noiseFrame = Commands.ExtendedComponentData.WriteNoiseLevel((LogId)comp.Id, noise);
                            this.mCommManager.Send(noiseFrame, 10000, retryHandler);
                        }
                        catch (Exception e)
                        {
                            if (!(e is TimeoutException) && !(e is AckCodeException))
                                throw;
                            throw new CommunicationException(string.Format(Strings.StartingOpErrorWriteExtendedDataIntoComponent, Strings.NoiseLevel, comp.FullName));
                        }
                    }
                }

                if (!(comp is TELVENIA.Device.Components.CentralComponent) && comp.Parent != null)
                {
                    var kvp = this.Signals.GetWorstChannel(comp, comp.Parent);
                    var sp = kvp.Value;
                    // Without a stored pair the parent's noise is measured again and the worst
                    // channel read once more; if it is still null, no signal is written for this
                    // component.
                    if (sp == null)
                    {
                        this.MeasureNoise(comp.Parent);
                        sp = this.Signals.GetWorstChannel(comp, comp.Parent).Value;
                    }
                    if (sp != null)
                    {
                        comp.ReferenceSignalNoisePair = sp;
                        try
                        {
                            var signalFrame = Commands.ExtendedComponentData.WriteSignalStrength((LogId)comp.Id, sp.Signal);
                            this.mCommManager.Send(signalFrame, 10000, retryHandler);
                        }
                        catch (Exception e)
                        {
                            if (!(e is TimeoutException) && !(e is AckCodeException))
                                throw;
                            throw new CommunicationException(string.Format(Strings.StartingOpErrorWriteExtendedDataIntoComponent, Strings.SignalStrength, comp.FullName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests values from each parent for the full id range and pauses 2 s between parents;
        /// the transfer result is not checked, so missing replies do not fail the run.
        /// </summary>
        private void GetComponentValues(IEnumerable<IParent> repeaters)
        {
            foreach (var r in repeaters)
            {
                this.CheckAbortConditions();
                this.Log(string.Format(Strings.StartingOperationStatusGetComponentValues, r.FullName));
                this.CheckedGetComponentValuesHF(r, (LogId)(byte)1, (LogId)this.mDevice.Components.MaxComponents);
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Broadcasts one query for repeater energy values and removes a reachable repeater from
        /// the wait list when a non-empty SetComponentValueV2 with battery values arrives from it.
        /// Up to three broadcasts are sent while repeaters are missing; 30 s without frames ends an
        /// attempt, and timeouts and ack-code errors only end the current attempt.
        /// </summary>
        private void GetRepeaterValues(IEnumerable<IParent> repeaters)
        {
            var dummyRetry = new RetryHandlerNever();
            var ids = repeaters.Where(r => r.Reachable).Select(r => (LogId)r.Id).ToList();
            var call = Commands.SensorCall.QueryRepeaterEnergyValuesBC();
            int tries = 0;
            while ((tries++ < 3) && (ids.Count > 0))
            {
                CheckAbortConditions(false);
                try
                {
                    var queue = new ReceiveQueueHandler(this.mCommManager, new List<Type>() { typeof(Commands.SetComponentValueV2) });
                    this.mCommManager.Send(call, this.mRetryHandler);
                    while (ids.Count > 0)
                    {
                        CheckAbortConditions(false);
                        var queueReady = queue.ReceivedEvent.WaitOne(30000);
                        if (!queueReady)
                            break;
                        var frames = queue.DequeueAll();
                        foreach (var f in frames)
                        {
                            CheckAbortConditions(false);
                            if ((f is Commands.SetComponentValueV2) && (f.Payload.Length != 0))
                            {
                                var cv = f as Commands.SetComponentValueV2;
                                if (cv.FieldComponentValueType == Commands.SetComponentValueV2.ComponentValueType.BatteryValues)
                                {
                                    ids.Remove(cv.FieldSourceId);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!(e is TimeoutException) && !(e is AckCodeException))
                        throw;
                }
            }
            if (ids.Count > 0)
            {
                DebugLog(string.Format("GetRepeaterValues: Missing values for {0}.", string.Join(", ", ids)));
            }
        }

        /// <summary>
        /// Among the possible parents, keeps those whose worst channel toward the repeater reaches
        /// the minimum class, picks the one with the highest SNR, then assigns it, records the
        /// signal pair, starts the repeater and measures from it. Example: P1 at SNR 20 and P2 at
        /// SNR 25 both qualify, so P2 is chosen. Returns false without changes when none qualifies.
        /// </summary>
        bool AssignRepeaterToBestSignal(Component repeater, IEnumerable<IParent> possibleParents, Types.SignalNoisePair.SignalClass minimumSignalClass)
        {
            var parentSignals = new Dictionary<IParent, Types.SignalNoisePair>();
            foreach (var parent in possibleParents)
            {
                this.CheckAbortConditions();
                KeyValuePair<Channel, Types.SignalNoisePair> bestSnPair;
                try
                {
                    bestSnPair = this.Signals.GetWorstChannel(repeater, parent);
                }
                catch (KeyNotFoundException)
                {
                    // There may be situations where repeaters don't have signal store data towards all other repeaters
                    continue;
                }

                if ((bestSnPair.Value != null) && (bestSnPair.Value.Signal != null) && ((int)bestSnPair.Value.GetSignalClass(this.mDbcLow, this.mDbcMid) >= (int)minimumSignalClass))
                {
                    parentSignals.Add(parent, bestSnPair.Value);
                }
            }

            var list = parentSignals.Keys.ToList();
            // The comparison is negated, so the list is sorted by descending SNR.
            list.Sort((pa, pb) => -(parentSignals[pa].SNR.CompareTo(parentSignals[pb].SNR)));

            IParent bestPar = list.FirstOrDefault();
            if (bestPar != null) // We have a valid parent
            {
                this.CheckAbortConditions();
                this.AssignRepeater(repeater, bestPar);
                this.mPr.Invoke((MethodInvoker)(() => { repeater.CurrentSignalNoisePair = repeater.ReferenceSignalNoisePair = parentSignals[bestPar]; }));
                this.CheckAbortConditions();
                this.StartRepeater(repeater);

                this.MeasureParentNoiseAndSignals((IParent)repeater);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Measures noise at a parent and signals from it to every enabled repeater on both
        /// repeater channels, then re-measures pairs that have fewer than two non-zero channel
        /// values. Parents without a parent, other than the central component, are skipped, and a
        /// noise failure ends the method silently.
        /// </summary>
        private void MeasureParentNoiseAndSignals(IParent from)
        {
            if ((from.Parent == null) && (!ReferenceEquals(from, this.mDevice.CentralComponent))) // Invalid or Inactive IParent
                return;
            try
            {
                this.MeasureNoise(from);
            }
            catch (Exception)
            {
                return;
            }

            // Start signal measurement
            this.CheckAbortConditions();
            // Range of repeater ids starting at 129 and spanning MaxRepeaters ids, e.g.
            // MaxRepeaters 16 gives 129 to 144.
            var from_log = (LogId)129u;
            var to_log = (LogId)((byte)from_log + this.mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.System.MaxRepeaters>().CastedValue - 1u);
            for (int i = 0; i < 2; ++i)
            {
                this.CheckAbortConditions();
                if (i != 0)
                    Thread.Sleep(500);
                // The first pass uses the FSC1 channel and destination, the second, after 500 ms,
                // FSC0; a CommunicationException only ends the current pass.
                var chan = (i == 0) ? this.mRepeaterSignalMeassureChannelFSC1 : this.mRepeaterSignalMeassureChannelFSC0;
                var destId = (i == 0) ? this.mRepeaterSignalFSC1DestId : this.mRepeaterSignalFSC0DestId;
                try
                {
                    var successful = this.MeasureAllSignals(from, chan, from_log, to_log, destId);
                    // Use a single measurement for all remaining repeaters
                    var rem = this.mEnabledRepeaters.Where(r => !successful.Contains((LogId)r.Id) && (r != from));
                    // Repeaters that did not report during the range run, other than the source,
                    // are measured one by one with a single try.
                    foreach (var r in rem)
                    {
                        this.CheckAbortConditions();
                        this.MeasureSignal(from, r, chan, destId, 1);
                    }
                }
                catch (CommunicationException)
                {
                }
            }

            // Additionally, make sure there are two valid measurements from Central
            foreach (var r in this.mEnabledRepeaters)
            {
                this.CheckAbortConditions();
                if (r != from)
                {
                    var ssi = this.Signals.GetComponentData(r, from);
                    // Counts channels with a non-zero signal. Example: only FSC1 has a value, so
                    // vals is 1, fsc1NoData is false and only FSC0 is re-measured; if that throws,
                    // the pair's signals are cleared and the FSC0 error is logged.
                    int vals = 0;
                    if (ssi != null)
                    foreach (var kvp in ssi)
                    {
                        if ((int)kvp.Value.Signal != 0)
                            ++vals;
                    }
                    if (vals < 2)
                    {
                        var fsc1NoData = ssi == null || !ssi.ContainsKey(this.mRepeaterSignalMeassureChannelFSC1) || ((int)ssi[this.mRepeaterSignalMeassureChannelFSC1].Signal == 0);
                        var fsc0NoData = ssi == null || !ssi.ContainsKey(this.mRepeaterSignalMeassureChannelFSC0) || ((int)ssi[this.mRepeaterSignalMeassureChannelFSC0].Signal == 0);
                        if (fsc1NoData)
                        {
                            Thread.Sleep(500);
                            DebugLog(string.Format("MeasureParentNoiseAndSignals: Re-measuring FSC1 for {0} to {1}", from.FullName, r.FullName));
                            try
                            {
                                this.MeasureSignal(from, r, this.mRepeaterSignalMeassureChannelFSC1, this.mRepeaterSignalFSC1DestId, 1);
                                fsc1NoData = false;
                            }
                            catch
                            {
                                fsc1NoData = true;
                            }
                        }
                        if (fsc0NoData)
                        {
                            Thread.Sleep(500);
                            DebugLog(string.Format("MeasureParentNoiseAndSignals: Re-measuring FSC0 for {0} to {1}", from.FullName, r.FullName));
                            try
                            {
                                this.MeasureSignal(from, r, this.mRepeaterSignalMeassureChannelFSC0, this.mRepeaterSignalFSC0DestId, 1);
                                fsc0NoData = false;
                            }
                            catch
                            {
                                fsc0NoData = true;
                            }
                        }
                        // A channel still missing clears all stored signals for the pair and logs
                        // whether FSC1, FSC0 or both failed.
                        if (fsc1NoData || fsc0NoData)
                        {
                            DebugLog(string.Format("MeasureParentNoiseAndSignals: Missing data for {0} to {1}, clearing signal store", from.FullName, r.FullName));
                            this.Signals.ClearSignals(from, r);
                            if (fsc1NoData && !fsc0NoData)
                                this.LogError(string.Format(Strings.StartingOperationErrorNoRepeaterSignalFSC1Format, from.FullName, r.FullName));
                            else if (fsc0NoData && !fsc1NoData)
                                this.LogError(string.Format(Strings.StartingOperationErrorNoRepeaterSignalFSC0Format, from.FullName, r.FullName));
                            else if (fsc1NoData && fsc0NoData)
                                this.LogError(string.Format(Strings.StartingOperationErrorNoRepeaterSignalFormat, from.FullName, r.FullName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Measures noise at the parent on every measured channel and on both repeater channels
        /// when they are not among them, then returns the store's noise table for the parent. An
        /// unreachable parent throws before any command is sent.
        /// </summary>
        private Dictionary<Channel, SignalStrength> MeasureNoise(IParent from)
        {
            if (!from.Reachable)
                throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedToMeasureNoise, from.FullName));

            // Backwards for better visual effect (High first)
            var chans = this.mChannels.AsEnumerable().Reverse().ToList();
            foreach (var chan in chans)
            {
                this.CheckAbortConditions();
                this.MeasureNoise(from, chan);
            }
            if (!this.mChannels.Contains(this.mRepeaterSignalMeassureChannelFSC1))
            {
                this.CheckAbortConditions();
                this.MeasureNoise(from, this.mRepeaterSignalMeassureChannelFSC1);
            }
            if (!this.mChannels.Contains(this.mRepeaterSignalMeassureChannelFSC0))
            {
                this.CheckAbortConditions();
                this.MeasureNoise(from, this.mRepeaterSignalMeassureChannelFSC0);
            }

            return this.Signals.GetNoise(from);
        }

        /// <summary>
        /// Cache of accepted noise values per parent and channel, created on first use. It is never
        /// cleared, so a value accepted in an earlier Start still skips the measurement later.
        /// </summary>
        private Dictionary<IParent, Dictionary<Types.Channel, Types.SignalStrength>> mParentNoiseLevels;

        /// <summary>
        /// Measures noise for one parent and channel unless the cache already holds a value
        /// NoiseLevelOK accepts. Up to five requests with a 30 s wait each; a reply for this parent
        /// is stored when its value is OK, or always for the central, but only an OK value is
        /// cached and ends the loop.
        /// </summary>
        private void MeasureNoise(IParent from, Channel chan)
        {
            if (!from.Reachable)
                throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedToMeasureNoise, from.FullName));
            if (this.mParentNoiseLevels != null)
            {
                if (this.mParentNoiseLevels.ContainsKey(from))
                {
                    var npair = this.mParentNoiseLevels[from];
                    if (npair.ContainsKey(chan))
                    {
                        var nval = npair[chan];
                        if (TELVENIA.Device.Types.SignalStrength.NoiseLevelOK((sbyte)nval))
                            return;
                    }
                }
            }
            this.Log(string.Format(Strings.StartingOperationStatusMeasureNoise, from.FullName, chan));
            var nl = new TELVENIA.Device.Connection.Commands.NoiseLevel((LogId)from.Id, (Channel)chan, this.mSigCount);
            var dummyRetry = new RetryHandlerNever();
            int tries = 5;
            int i = 0;
            while (i++ < tries)
            {
                this.CheckAbortConditions();
                Commands.NoiseLevel nlResponse;
                try
                {
                    nlResponse = this.mCommManager.SendAndReceive<TELVENIA.Device.Connection.Commands.NoiseLevel>(nl, 30000, dummyRetry);
                }
                catch (Exception e)
                {
                    // Timeouts and ack-code errors move straight to the next try without the 1 s
                    // pause; other exceptions propagate.
                    if (!(e is TimeoutException) && !(e is AckCodeException))
                        throw;
                    continue;
                }
                if (nlResponse.FieldId == (LogId)from.Id)
                {
                    if (nlResponse.NoiseValueOK || (from is TELVENIA.Device.Components.CentralComponent))
                    {
                        this.mPr.Invoke((MethodInvoker)(() => { this.Signals.SetNoise(from, chan, nlResponse.FieldNoiseValue); }));
                        if (nlResponse.NoiseValueOK)
                        {
                            if (this.mParentNoiseLevels == null)
                                this.mParentNoiseLevels = new Dictionary<IParent, Dictionary<Types.Channel, Types.SignalStrength>>();
                            if (!this.mParentNoiseLevels.ContainsKey(from))
                                this.mParentNoiseLevels[from] = new Dictionary<Types.Channel, Types.SignalStrength>();
                            var npair = this.mParentNoiseLevels[from];
                            npair[chan] = nlResponse.FieldNoiseValue;
                            break; // Valid noise value received
                        }
                    }
                }
                Thread.Sleep(1000);
                this.CheckAbortConditions();
            }

            // When the counter has reached the limit, a central that already has noise in the
            // store only raises a ShowError message and the method returns normally; any other
            // parent throws CommunicationException.
            if (i >= tries)
            {
                // Fatal error in central
                if ((from is TELVENIA.Device.Components.CentralComponent) && (this.Signals.GetNoise(from) != null))
                {
                    this.mPr.ShowError(Strings.StartingOpErrorCentralBadNoiseValue);
                }
                else
                {
                    throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedToMeasureNoise, from.FullName));
                }
            }
        }

        /// <summary>
        /// Measures one parent-to-target signal on one channel and returns true, or throws
        /// CommunicationException when every try fails; the return value is never false. Each try
        /// re-measures the parent's noise first, which sends nothing for channels whose cached
        /// value is OK.
        /// </summary>
        private bool MeasureSignal(IParent from, Component target, Channel channel, byte destId, byte tries)
        {
            if (!QuaraTro.Utilities.Small.Retry(tries, 500, () =>
            {
                CheckAbortConditions();
                try
                {
                    // Do NoiseLevelMeasurement before measuring a single Signal
                    MeasureNoise(from);

                    // Send the messages
                    var recv = new ReceiveQueueHandler(this.mCommManager, new List<Type>() { typeof(Commands.SignalStrengthMeassure) });
                    this.Log(string.Format(Strings.StartingOperationStatusMeasureSignal, from.FullName, target.FullName, channel));
                    // The send has a 20 s timeout and uses the shared retry handler; a timeout or
                    // ack-code error anywhere in the try fails only that try.
                    var dc = new DirectCommand { DestinationId = destId };
                    dc.MeasureSignalStrengthHF(from, target, (byte)channel, this.mSigCount);
                    this.mCommManager.Send(dc, 20000, this.mRetryHandler);

                    // Receive answers until we receive the one for the desired parent/target. (Required for multi hop ack)
                    bool received = false;
                    int recvCount = 0;
                    // Up to five batches are read, because multi-hop acks can bring frames for
                    // other pairs first. Only a frame for this parent or target is stored, and
                    // it decides the result, and it must reach at least Mid.
                    while ((recvCount++ < 5) && !received)
                    {
                        CheckAbortConditions();
                        var queueReady = recv.ReceivedEvent.WaitOne(30000);
                        if (!queueReady)
                        {
                            DebugLog("MeasureSignal: Timeout while waiting for signal frames");
                            return false;
                        }

                        var frames = recv.DequeueAll();
                        foreach (Commands.SignalStrengthMeassure ssmframe in frames)
                        {
                            bool isThisParentOrTarget = ((ssmframe.SignalStrengthParentId == (LogId)from.Id) || (ssmframe.SignalStrengthTargetId == (LogId)target.Id));
                            int pv = (int)ssmframe.SignalStrengthParentValue;
                            int tv = (int)ssmframe.SignalStrengthTargetValue;
                            // The stored signal is the weaker of the two reported values. Example:
                            // parent value 40 and target value 35 store 35. A frame for this pair
                            // that is not DataOK with a non-zero minimum fails the try.
                            var ss = Math.Min(pv, tv);
                            if (!ssmframe.DataOK && (ss != 0))
                            {
                                if (isThisParentOrTarget)
                                {
                                    DebugLog("MeasureSignal: Signal data is not ok");
                                    return false;
                                }
                            }

                            if (isThisParentOrTarget)
                            this.mPr.Invoke((MethodInvoker)(() =>
                            {
                                this.Signals.SetSignal(from, target, channel, (SignalStrength)ss);
                            }));

                            if (isThisParentOrTarget)
                            {
                                // Enough data if we have a valid signal
                                var chainvals = this.Signals.GetComponentData(target, from);
                                if (chainvals == null)
                                {
                                    DebugLog("MeasureSignal: No signal data found");
                                    return false;
                                }

                                if (!chainvals.ContainsKey(channel))
                                {
                                    DebugLog("MeasureSignal: Signal for channel not found");
                                    return false;
                                }

                                // The stored value for this pair and channel must reach Mid class
                                // for the try to count; a frame that stores a weaker signal fails
                                // the try while its value stays in the store.
                                if (chainvals[channel].GetSignalClass(mDbcLow, mDbcMid) < Types.SignalNoisePair.SignalClass.Mid)
                                {
                                    DebugLog("MeasureSignal: Signal class is too low");
                                    return false;
                                }
                                received = true;
                                break; // Signal is valid
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!(e is TimeoutException) && !(e is AckCodeException))
                        throw;
                    DebugLog("MeasureSignal: Timeout while waiting for signal");
                    return false;
                }


                CheckAbortConditions();
                // A successful try pauses 1 s before returning.
                System.Threading.Thread.Sleep(1000);

                return true;
            }))
            {
                throw new CommunicationException(string.Format(Strings.CommunicationExceptionFailedToMeasureSignal, target.FullName, from.FullName));
            }

            return true;
        }

        /// <summary>
        /// Asks source to measure every target id from from to to on one channel and returns the
        /// target ids reported with source as parent, possibly with duplicates. Send failures and a
        /// silent start cause at most two resumed runs; a third needed retry throws
        /// CommunicationException. Every accepted measurement frame is stored in the signal store,
        /// whichever parent it names.
        /// </summary>
        private List<LogId> MeasureAllSignals(IParent source, Channel chan, LogId from, LogId to, byte destinationID)
        {
            List<LogId> successful = new List<LogId>();
            var dummyRetry = new TELVENIA.Device.Connection.RetryHandlerNever();
            try
            {
                // The queue is cleared before every send, so frames left over from an earlier run
                // are dropped.
                var recv = new ReceiveQueueHandler(this.mCommManager, new List<Type>() { typeof(Commands.HfDataPackage), typeof(Commands.SignalStrengthMeassure) });
                int loopDetect = 0;
                LogId curFrom = from;
                bool isRetry = false;
                while (true)
                {
                    if (isRetry)
                    {
                        this.CheckAbortConditions();
                        if (loopDetect++ < 2)
                        {
                            if (successful.Count > 0) // Already received some signals
                            {
                                // On retry, start with the first repeater not present in the list
                                // successful can be unordered, so order it first, then get
                                // the max value from the list
                                curFrom = successful.OrderBy(i => i).Last();
                                // A retry resumes after the highest id already reported. Example:
                                // range 10 to 20 with reports for 12, 11 and 14 resumes at 15;
                                // with no reports it starts at from again.
                                curFrom = (LogId)((byte)((byte)curFrom + 1));
                            }
                            else // Start at the beginning of the range
                            {
                                curFrom = from;
                            }

                            // Leave if we are outside of the range
                            if ((int)curFrom > (int)to)
                                break;
                            System.Threading.Thread.Sleep(1600);
                        }
                        else
                        {
                            throw new CommunicationException(string.Format(Strings.CommunicationExceptionStartSignalStrengthMeasurement, source.FullName));
                        }
                    }
                    isRetry = true;

                    recv.Clear();

                    DebugLog("MeasureAllSignals: Starting signal measurement");
                    this.Log(string.Format(Strings.StartingOperationStatusMeasureAllSignals, source.FullName, curFrom, to, chan));
                    var dc = new DirectCommand { DestinationId = destinationID };
                    dc.MeasureSignalStrengthHFRange((Component)source, curFrom, to, (byte)chan, this.mSigCount);

                    // Give the slaves some time to exhaust their heaps after sending mode, if we don't allow a wait here, we will experience a few weird bugs
                    Thread.Sleep(this._preRangeTransferWait);
                    try
                    {
                        // A failed send counts as a retry and goes back to the top, where
                        // loopDetect limits the repetitions.
                        this.mCommManager.Send(dc, 20000, dummyRetry);
                    }
                    catch (Exception e)
                    {
                        if (!(e is TimeoutException) && !(e is AckCodeException))
                            throw;
                        // Redo range on timeout or error
                        continue;
                    }

                    bool received = false;
                    bool loopBegan = false;
                    bool restart = false;
                    while (!received)
                    {
                        CheckAbortConditions();
                        var queueReady = recv.ReceivedEvent.WaitOne(30000);
                        if (!queueReady)
                        {
                            DebugLog("MeasureAllSignals: Timeout while waiting for signals");
                            // A 30 s silence before the first measurement frame restarts the
                            // range; after measurement frames have arrived it ends the run with
                            // what was collected.
                            if (!loopBegan)
                                restart = true;
                            break;
                        }

                        var frames = recv.DequeueAll();
                        foreach (var frame in frames)
                        {
                            CheckAbortConditions();
                            if (frame is Commands.SignalStrengthMeassure)
                            {
                                loopBegan = true;
                                var ssmframe = frame as Commands.SignalStrengthMeassure;
                                if (ssmframe.SignalStrengthParentId == (LogId)source.Id)
                                {
                                    successful.Add(ssmframe.SignalStrengthTargetId);
                                }
                                int pv = (int)ssmframe.SignalStrengthParentValue;
                                int tv = (int)ssmframe.SignalStrengthTargetValue;
                                var ss = Math.Min(pv, tv);
                                // Frames are stored when DataOK, or when the weaker value is 0;
                                // ids unknown to the component collection raise
                                // KeyNotFoundException inside the UI call and are skipped.
                                if (ssmframe.DataOK || (ss == 0))
                                {
                                    this.mPr.Invoke((MethodInvoker)(() =>
                                    {
                                        try
                                        {
                                            this.Signals.SetSignal((IParent)this.mDevice.Components[ssmframe.SignalStrengthParentId], this.mDevice.Components[ssmframe.SignalStrengthTargetId], chan, (SignalStrength)ss);
                                        }
                                        catch (KeyNotFoundException e)
                                        {
                                            DebugLog(string.Format("MeasureAllSignals: {0}", e.Message));
                                        }
                                    }));
                                }
                            }
                            else if (frame is Commands.HfDataPackage)
                            {
                                var dp = frame as Commands.HfDataPackage;
                                if ((dp.FieldCommandType == Commands.HfDataPackage.CommandType.HfCompLoopEnd))
                                {
                                    if (dp.FieldTarget == (LogId)source.Id)
                                    {
                                        // The loop end must come from source and match the current
                                        // range exactly; a loop end for another range ends this
                                        // batch and waiting goes on.
                                        if ((dp.FieldFromId == curFrom) && (dp.FieldToId == to))
                                        {
                                            DebugLog("MeasureAllSignals: END");
                                            received = true;
                                            break;
                                        }
                                        else
                                        {
                                            DebugLog(string.Format("MeasureAllSignals: Ignored loop end for range {0}-{1}", dp.FieldFromId, dp.FieldToId));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("MeasureAllSignals: Ignored loop end from repeater {0}", dp.FieldTarget));
                                    }
                                }
                            }
                        }
                    }

                    if (restart)
                        continue;
                    break;
                }
            }
            catch (Exception e)
            {
                // Timeouts and ack-code errors stop the measurement with the ids collected so far;
                // other exceptions propagate.
                if (!(e is TimeoutException) && !(e is AckCodeException))
                    throw;
                DebugLog("MeasureAllSignals: Caught timeout exception: " + e.Message + "\\n" + e.StackTrace);
            }

            // Let the repeaters release their buffers
            Thread.Sleep(1600);
            return successful;
        }

        /// <summary>
        /// Full-range measurement from one parent to all components on every measured channel; a
        /// channel whose noise cannot be measured is skipped, and the reported ids are not used.
        /// </summary>
        private void MeasureAllSignals(IParent source)
        {
            foreach (var chan in this.mChannels)
            {
                this.CheckAbortConditions();
                // Used for noise level measurement
                try
                {
                    this.MeasureNoise(source, chan);
                }
                catch (CommunicationException)
                {
                    continue;
                }

                this.MeasureAllSignals(source, chan, (LogId)(byte)1, (LogId)this.mDevice.Components.MaxComponents, 1);
            }
        }

        /// <summary>
        /// Finds enabled ordinary components with no usable signal toward any parent and measures
        /// them one by one from the central and then each reachable repeater, on every measured
        /// channel. Example: 3 parents, 2 channels and 4 such components make 24 single-try
        /// measurements, each failure ignored. An exception while scanning the store skips the
        /// whole fill-in.
        /// </summary>
        private void MeasureMissingSignals()
        {
            /*
             * Fill missing signals into signal store
             */
            DebugLog("MeasureMissingSignals: Starting measurement");
            List<Component> meas = new List<Component>();
            try
            {
                foreach (var comp in this.mEnabledOrdinary)
                {
                    var kvp = this.Signals.GetComponentDataForAllParents(comp);
                    foreach (var kvpInner in kvp.Values)
                    {
                        var chan_kvp = SignalStoreItem.GetWorstChannel(kvpInner);
                        if (chan_kvp.Value != null && chan_kvp.Value.GetSignalClass(mDbcLow, mDbcMid) >= Types.SignalNoisePair.SignalClass.Mid)
                        {
                            // If there is a usable signal towards any parent,
                            // it need not be measured manually
                            meas.Add(comp);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugLog(string.Format("MeasureMissingSignals: Caught exception while determining components with signals: {0}", e.Message));
                return;
            }
            // Except is lazy, but meas does not change after the scan, so every enumeration gives
            // the same set.
            var notmeas = this.mEnabledOrdinary.Except(meas);
            if (notmeas.Count() <= 0)
                return;
            var pars = this.mEnabledRepeaters.Where(p => p.Reachable).Cast<IParent>().OrderBy(p => p.ParentId).ToList();
            pars.Insert(0, this.mDevice.CentralParent);
            foreach (var par in pars)
            {
                foreach (var chan in this.mChannels)
                {
                    foreach (var comp in notmeas)
                    {
                        this.CheckAbortConditions();
                        try
                        {
                            this.MeasureSignal(par, comp, chan, 1, 1);
                        }
                        catch (CommunicationException e)
                        {
                            DebugLog(string.Format("MeasureMissingSignals: Caught communication exception: {0}", e.Message));
                        }
                    }
                }
            }
            DebugLog("MeasureMissingSignals: Done");
        }

        /// <summary>
        /// Sends the heartbeat-activation range for all ids through the master with no expected
        /// ids, so the result holds only errors reported by HfCompError packages. Each errored id
        /// is resent alone, up to three rounds, and the method returns true when no error is left.
        /// </summary>
        private bool CheckedSendAllComponentHBActivation(Component master)
        {
            var dc = new DirectCommand { DestinationId = 1 };
            dc.SendAllComponentHBActivation(master, (LogId)(byte)1, (LogId)this.mDevice.Components.MaxComponents);
            // Timeout grows with the id space: 10000 ms plus 1000 ms per MaxComponents slot, e.g.
            // 64 slots give 74000 ms per wait.
            var res = this.CheckedRangedTransfer((LogId)master.Id, null, dc, 10000 + (int)this.mDevice.Components.MaxComponents * 1000);
            // Check if everything is okay
            for (int i = 0; (res.Errors.Count > 0) && (i < 3); ++i)
            {
                var clist = new List<LogId>(res.Errors);
                foreach (var cid in clist)
                {
                    this.CheckAbortConditions();
                    dc = new DirectCommand { DestinationId = 1 };
                    dc.SendAllComponentHBActivation(master, cid, cid);
                    var tres = this.CheckedRangedTransfer((LogId)master.Id, null, dc, 30000);
                    if (tres.GetItemsToRetry().Count() == 0)
                    {
                        res.Errors.Remove(cid);
                        res.OKs.Add(cid);
                    }
                }
            }
            return res.Errors.Count() == 0;
        }

        // Check range (send method returns value and error)
        // Check range for missing value (send method returns value)
        // Check individual components for value, resend if necessary
        private StartingOperation.CheckedRangedTransferResult CheckedSendAllComponentDataHF(Component target, LogId from, LogId to)
        {
            return this.CheckedSendAllComponentDataHF(target, from, to, true);
        }

        // Check range (send method returns value and error)
        // Check range for missing value (send method returns value)
        // Check individual components for value, resend if necessary
        private StartingOperation.CheckedRangedTransferResult CheckedSendAllComponentDataHF(Component target, LogId from, LogId to, bool retry)
        {
            // Sends the records for ids from to to into target through target's parent, so target
            // needs a parent. Every enabled component in the span is expected, whatever its
            // parent, with a 60 s wait. With retry set, errored ids and then missing ids are
            // resent alone, up to three rounds each, and recovered ids move to OKs.
            var dc = new DirectCommand { DestinationId = 0 };
            dc.SendAllComponentDataHF(target, from, to);
            // Example: span 1 to 10 with enabled components 2, 4 and 6, where 4 reports an error
            // and 6 stays silent, gives Errors [4] and Missing [6]; both are then retried singly
            // with the default 20 s wait.
            var res = this.CheckedRangedTransfer((LogId)target.Parent.Id, new RangeParams(from, to, false), dc, 60000);
            if (!retry)
                return res;
            this.CheckAbortConditions();
            for (int i = 0; (res.Errors.Count > 0) && (i < 3); ++i)
            {
                var clist = new List<LogId>(res.Errors);
                foreach (var cid in clist)
                {
                    this.CheckAbortConditions();
                    dc = new DirectCommand { DestinationId = 0 };
                    dc.SendAllComponentDataHF(target, cid, cid);
                    var tres = this.CheckedRangedTransfer((LogId)target.Parent.Id, new RangeParams(cid), dc);
                    if (tres.GetItemsToRetry().Count() == 0)
                    {
                        res.Errors.Remove(cid);
                        res.OKs.Add(cid);
                    }
                }
            }
            for (int i = 0; (res.Missing.Count > 0) && (i < 3); ++i)
            {
                var mlist = new List<LogId>(res.Missing);
                foreach (var cid in mlist)
                {
                    this.CheckAbortConditions();
                    dc = new DirectCommand { DestinationId = 0 };
                    dc.SendAllComponentDataHF(target, cid, cid);
                    var tres = this.CheckedRangedTransfer((LogId)target.Parent.Id, new RangeParams(cid), dc);
                    if (tres.GetItemsToRetry().Count() == 0)
                    {
                        res.Missing.Remove(cid);
                        res.OKs.Add(cid);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Sends component data from target to its own children: the master is target itself and
        /// only its reachable enabled children in the span are expected, so a parent without such
        /// children gets nothing sent. Broadcast errors are dropped, and each remaining errored or
        /// missing id gets one single-id retry recorded through SetAsOk.
        /// </summary>
        private StartingOperation.CheckedRangedTransferResult CheckedSendAllComponentDataToComponentHF(Component target, LogId from, LogId to)
        {
            var dc = new DirectCommand { DestinationId = 1 };
            dc.SendAllComponentDataToComponentHF(target, from, to);
            var res = this.CheckedRangedTransfer((LogId)target.Id, new RangeParams(from, to, true), dc);
            this.CheckAbortConditions();
            res.Errors.RemoveAll(id => id.IsBroadcast);
            var retry = new List<LogId>(res.GetItemsToRetry());
            foreach (var cid in retry)
            {
                this.CheckAbortConditions();
                dc = new DirectCommand { DestinationId = 1 };
                dc.SendAllComponentDataToComponentHF(target, cid, cid);
                var tres = this.CheckedRangedTransfer((LogId)target.Id, new RangeParams(cid), dc);
                if (tres.GetItemsToRetry().Count() == 0)
                {
                    res.SetAsOk(cid);
                }
            }
            return res;
        }

        private StartingOperation.CheckedRangedTransferResult CheckedGetComponentValuesHF(IParent master, LogId from, LogId to)
        {
            byte bitfield = 5;
            // The central uses a divider of 5 and every other master 10; the single-id retries
            // below always pass 5. Only errored ids are retried, missing ones stay in the result.
            byte divider = (byte)((master == this.mDevice.CentralParent) ? (bitfield) : (2 * bitfield));
            var dc = new DirectCommand { DestinationId = 1 };
            dc.GetComponentValuesRange(master, from, to, 39, divider);
            var comps = this.mDevice.Components.GetChildren(master).Where(c => c.Enabled).ToList();
            var res = this.CheckedRangedTransfer((LogId)master.Id, new RangeParams(from, to, true), dc);
            this.CheckAbortConditions();
            if (res.Errors.Count() > 0)
            {
                var retry = new List<LogId>(res.Errors);
                foreach (var cid in retry)
                {
                    this.CheckAbortConditions();
                    dc = new DirectCommand { DestinationId = 1 };
                    dc.GetComponentValuesRange(master, cid, cid, 39, bitfield);
                    var tres = this.CheckedRangedTransfer((LogId)master.Id, new RangeParams(cid), dc);
                    if (tres.GetItemsToRetry().Count() == 0)
                    {
                        res.Errors.Remove(cid);
                        res.OKs.Add(cid);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Tells the evaluating queue handler to ignore general HF frames, so only the other
        /// HfDataPackage types and SensorCallAck replies reach CheckedRangedTransfer.
        /// </summary>
        private FrameEvaluatorResult CheckedRangedTransferFilter(CommunicationManager cm, Frame f)
        {
            var dp = f as Commands.HfDataPackage;
            if (dp != null && dp.FieldCommandType == Commands.HfDataPackage.CommandType.HfGeneralHfFrame)
            {
                return FrameEvaluatorResult.Ignore;
            }
            return FrameEvaluatorResult.OK;
        }

        /// <summary>
        /// Each non-empty message goes to the progress receiver, the device's event log and the
        /// communication manager's text log, in that order.
        /// </summary>
        private void Log(string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return;
            this.mPr.ProgressMessageLogged(msg);
            this.mDevice.EventLogStoreV3.Add(new EventLogEntryText(msg), false);
            this.mCommManager.DoLogText(msg);
        }

        private void LogError(string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return;
            this.Log(string.Format(Strings.StartingOperationErrorFormat, msg));
        }

        private void DebugLog(string msg)
        {
        }

        /// <summary>
        /// Files one reply by its status. An id outside the expected list goes to the Unexpected
        /// buckets; CheckedRangedTransfer always passes a list, and an empty one, from a null range
        /// or Expect false, files every reply as unexpected.
        /// </summary>
        private void CheckedRangedTransferProcessResponse(CheckedRangedTransferResult res, List<LogId> expected, LogId id, bool status)
        {
            if (status)
            {
                if ((expected != null) && !expected.Contains(id))
                {
                    DebugLog(string.Format("CheckedRangedTransfer: Unexpected OK for {0}", id));
                    res.UnexpectedOKs.Add(id);
                }
                else
                {
                    DebugLog(string.Format("CheckedRangedTransfer: OK for {0}", id));
                    res.OKs.Add(id);
                }
            }
            else
            {
                if ((expected != null) && !expected.Contains(id))
                {
                    DebugLog(string.Format("CheckedRangedTransfer: Unexpected ERROR for {0}", id));
                    res.UnexpectedErrors.Add(id);
                }
                else
                {
                    DebugLog(string.Format("CheckedRangedTransfer: ERROR for {0}", id));
                    res.Errors.Add(id);
                }
            }
        }

        private CheckedRangedTransferResult CheckedRangedTransfer(LogId master, RangeParams range, Frame cmd)
        {
            return this.CheckedRangedTransfer(master, range, cmd, 20000);
        }

        /// <summary>
        /// Sends cmd and collects per-id replies until a loop-end package from master arrives. A
        /// timeout or ack-code error resends, up to four sends in all, and the result keeps
        /// accumulating over the sends; when they are used up the collected result is returned
        /// without an exception. Other exceptions, including OperationCanceledException from the
        /// abort checks, propagate.
        /// </summary>
        private CheckedRangedTransferResult CheckedRangedTransfer(LogId master, RangeParams range, Frame cmd, int timeout)
        {
            var res = new CheckedRangedTransferResult();
            var expected = new List<LogId>();
            if ((range != null) && range.Expect)
            {
                expected.AddRange(range.GetIds(master, this.mEnabledComponents));
            }
            // A Mine range with no expected children returns an empty result without sending
            // anything.
            if ((range != null) && (range.Mine) && (expected.Count <= 0))
            {
                // No children in range, abort
                return res;
            }

            var types = new List<Type>() { typeof(Commands.HfDataPackage), typeof(Commands.SensorCallAck) };
            // The queue is created once before the first send and not cleared between sends, so
            // replies that arrive late from an earlier send are still counted.
            var queueManagerRes = new EvalReceiveQueueHandler(this.mCommManager, types, this.CheckedRangedTransferFilter);
            int tries = 0;
            while (true)
            {
                try
                {
                    CheckAbortConditions();
                    System.Threading.Thread.Sleep(this._preRangeTransferWait);
                    this.mCommManager.Send(cmd, this.mRetryHandler);

                    var searching = true;
                    while (searching)
                    {
                        this.CheckAbortConditions();

                        // Each wait for a batch has the full timeout; a silent period throws
                        // TimeoutException into the catch below.
                        var queueReady = queueManagerRes.ReceivedEvent.WaitOne(timeout);
                        if (!queueReady)
                        {
                            // Throw to allow just the exception part to handle retry
                            throw new System.TimeoutException();
                        }

                        var frames = queueManagerRes.DequeueAll();
                        foreach (var frame in frames)
                        {
                            if (frame is Commands.HfDataPackage)
                            {
                                var dp = frame as Commands.HfDataPackage;
                                switch (dp.FieldCommandType)
                                {
                                    case Commands.HfDataPackage.CommandType.HfCompLoopEnd:
                                        if (dp.FieldTarget == master)
                                        {
                                            // With a range, the loop end must name exactly From
                                            // and To; with a null range any loop end from master
                                            // ends the wait.
                                            if ((range == null) || ((dp.FieldFromId == range.From) && (dp.FieldToId == range.To)))
                                            {
                                                DebugLog("CheckedRangedTransfer: END");
                                                searching = false;
                                            }
                                            else if (range != null)
                                            {
                                                DebugLog(string.Format("CheckedRangedTransfer: Ignored loop end for {0}-{1}, expected {2}-{3}", dp.FieldFromId, dp.FieldToId, range.From, range.To));
                                            }
                                        }
                                        else
                                        {
                                            DebugLog(string.Format("CheckedRangedTransfer: Ignored loop end from {0}, expected {1}", dp.FieldTarget, master));
                                        }
                                        break;

                                    // Booked packages count as OK replies from their source.
                                    case Commands.HfDataPackage.CommandType.HfCompBooked:
                                        this.CheckedRangedTransferProcessResponse(res, expected, dp.FieldSource, true);
                                        break;

                                    case Commands.HfDataPackage.CommandType.HfCompError:
                                        // HfDataPackage doesn't have a FieldStatus (IBlockingAck), so the ack do nothing doesn't work.
                                        if (dp.FieldSource != (LogId)LogId.Broadcast)
                                        {
                                            res.Errors.Add(dp.FieldSource);
                                        }
                                        break;

                                    default:
                                        DebugLog(string.Format("CheckedRangedTransfer: Unhandled HfDataPackage type {0}", dp.FieldCommandType));
                                        break;
                                }
                            }
                            else if (frame is Commands.SensorCallAck)
                            {
                                var sca = frame as Commands.SensorCallAck;
                                // SensorCallAck replies are filed by their status flag, OK or
                                // error.
                                this.CheckedRangedTransferProcessResponse(res, expected, sca.FieldSource, sca.FieldStatus);
                            }
                        }
                    }
                    this.CheckAbortConditions();
                }
                catch (Exception ex)
                {
                    if (!(ex is System.TimeoutException) && !(ex is AckCodeException))
                        throw;
                    this.CheckAbortConditions();
                    if (tries++ < 3)
                        continue;
                    DebugLog(string.Format("CheckedRangedTransfer: Max exception retry count exceeded. {0}: {1}", ex.GetType(), ex.Message));
                }
                break;
            }

            // Responded is computed before broadcast ids leave Errors. Example: expected [3, 4, 5]
            // with an OK from 3 and an error from 4 gives Responded [3, 4] and Missing [5].
            res.Responded = res.OKs.Union(res.Errors).ToList();
            if (expected != null)
            {
                res.Expected = expected;
                res.Missing = expected.Except(res.Responded).ToList();
            }
            res.Errors.RemoveAll(id => id.IsBroadcast);
            DebugLog(string.Format("CheckedRangedTransfer: Returning {0}", res.ToString()));
            return res;
        }

        #endregion
    };
}
