/*
 * Shows one parent component of a device as a card with its icon, display id, name, child count,
 * signal quality, status text, progress and an animated state icon, plus a checkbox to enable
 * measurement and a button to choose the parent. Signal averages arrive through UpdateSignalData,
 * which may be called from any thread and marshals itself onto the UI thread before deriving
 * SignalClass from the worst channel. SignalClass, ControlsEnabled and MeasurementEnabled together
 * decide through UpdateChooseButton whether the choose button is enabled, and every setter of
 * those three re-runs that check. Clicking the button raises OnParentChosen and toggling the
 * checkbox raises MeasurementEnabledChanged. When the parent already holds its maximum number of
 * children, a resting cursor makes a tooltip appear that explains the disabled button, and a 500
 * ms timer polls to hide it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using TELVENIA.Device;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Controls;
using System.Collections.Generic;

namespace TELVENIA.GUI.Controls
{
    public sealed partial class AnalyzerParentControl : UserControl
    {
        /// <summary>
        /// Fired from the checkbox handler, so it also fires when MeasurementEnabled is set in code
        /// to a value that differs from the checkbox, because assigning Checked raises
        /// CheckedChanged.
        /// </summary>
        public delegate void MeasurementEnabledChangedHandler(IParent parent, bool enabled);
        public delegate void ParentChosenHandler(IParent parent);

        /// <summary>
        /// Selects which frame sequence and tick interval UpdateStateIcon loads; None, and any
        /// unlisted value, hides the icon and stops the animation.
        /// </summary>
        public enum AnalyzerStateIcon
        {
            None,
            AlarmClock,
            AlarmClockHammer,
            Measure,
            Save,
            Wait,
        }

        private Device.Base _device;
        private readonly IParent _parent;

        /// <summary>
        /// Set once in the constructor and only for non-central parents; it is read only by the
        /// disabled-button tooltip logic, not by UpdateChooseButton.
        /// </summary>
        private bool _parentIsFull = false; // disable choosing it if it already has max children

        // SignalClass represents the worst SNR of all monitored channels.
        private Device.Types.SignalNoisePair.SignalClass _signalClass;
        private bool _idle;
        private bool _measurementEnabled;
        private bool _controlsEnabled;
        /// <summary>
        /// Signal-to-noise thresholds read once in the constructor and passed to GetSignalClass and
        /// GetSignalClassName to classify each average.
        /// </summary>
        private int _dbcLow, _dbcMid;

        /// <summary>
        /// Debug text rebuilt on each admin signal update; _signalTooltipShow records whether the
        /// cursor is over the signal picture so fresh text can be shown at once.
        /// </summary>
        private string _signalTooltip;
        private bool _signalTooltipShow;

        [NonSerialized] private ParentChosenHandler _parentChosen;
        /// <summary>
        /// Starts as a no-op delegate, so the checkbox handler can invoke it without a null check;
        /// _parentChosen starts null and RaiseParentChosen checks for that instead.
        /// </summary>
        [NonSerialized] private MeasurementEnabledChangedHandler _measurementEnabledChanged = (param0, param1) => { };

        private AnalyzerStateIcon mStateIcon;
        /// <summary>
        /// Frames of the current state icon animation; it also serves as the lock object for every
        /// method that touches the frame list, the frame index or the animation timer.
        /// </summary>
        private readonly List<Bitmap> mStateIconFrames = new List<Bitmap>();
        private Timer mStateIconAnimationTimer;
        private int mStateIconCurrentFrame;

        /// <summary>
        /// True while the disabled-button tooltip is shown; it stops a second show and tells the
        /// hide check there is something to hide.
        /// </summary>
        private bool _chooseBtnTooltipVisible;

        /// <summary>
        /// Shows the choose button by default.
        /// </summary>
        public AnalyzerParentControl(Device.Base device, IParent parent) : this(device, parent, true)
        { }

        public AnalyzerParentControl(Device.Base device, IParent parent, bool showChooseButton)
        {
            // Must run first, because every following line works on controls created by the
            // designer code.
            InitializeComponent();

            _device = device;
            _parent = parent;

            // Goes through the property so the "none" signal image is set; ControlsEnabled is
            // still false here, so the choose button starts disabled.
            SignalClass = Device.Types.SignalNoisePair.SignalClass.None;

            // The parent must also be a Component, otherwise the cast throws InvalidCastException
            // and the control is never built.
            var component = (Component)parent;
            parentPictureBox.Image = new Icon(DisplayComponent.GetIcon(component), parentPictureBox.Size).ToBitmap();
            this.groupBox.Text = component.DisplayId;
            this.nameLbl.Text = component.Name;

            // Counts the device's ordinary components whose Parent equals this parent.
            int childrenCount = _device.Components.Ordinary.Count(c => (c.Parent == _parent));
            // Central components show the count without a maximum and are never marked as full.
            if (parent is TELVENIA.Device.Components.CentralComponent)
            {
                childrenCountLbl.Text = string.Format(Strings.AnalyzerParentControlAssignedParticipantsFormat, childrenCount);
            }
            else
            {
                // For example 3 assigned children against a maximum of 3 gives "3 of 3" in the
                // label's format and marks the parent full.
                uint maxChildren = _device.Parameters.GetParameter<Device.Parameter.System.MaxChildren>().CastedValue;
                childrenCountLbl.Text = string.Format(Strings.AnalyzerParentControlAssignedParticipantsOfMaxFormat, childrenCount, maxChildren);
                if (childrenCount >= maxChildren)
                {
                    _parentIsFull = true;
                }
            }

            // Enabling controls alone is not enough: the button stays disabled until measurement
            // is enabled and the signal class reaches Mid or above.
            ControlsEnabled = true;

            _dbcLow = _device.Parameters.GetParameter<Device.Parameter.RadioNetwork.RequiredSignalNoiseDifferenceLow>().CastedValue;
            _dbcMid = _device.Parameters.GetParameter<Device.Parameter.RadioNetwork.RequiredSignalNoiseDifferenceMid>().CastedValue;

            // Hiding the button shrinks the control by the button height plus its gap below the
            // status panel; with a 23 px button whose Top is 80 and a panel Bottom of 70, the
            // height drops by 33 px.
            if (!showChooseButton)
            {
                chooseButton.Visible = false;
                // The remaining space of the root panel should be adjusted
                Height = Height - (chooseButton.Height + (chooseButton.Top - statusPanel.Bottom));
            }

            // The group box covers most of the capture panel, so its mouse moves are routed to the
            // same handler as the panel's own.
            groupBox.MouseMove += mouseMoveCapturePanel_MouseMove;
        }

        void ChooseButtonClick(object sender, EventArgs e)
        {
            RaiseParentChosen();
        }

        /// <summary>
        /// Transparency is applied at load time, and the button state is recomputed once the
        /// control is shown.
        /// </summary>
        private void AnalyzerParentControl_Load(object sender, EventArgs e)
        {
            enabledCheckBox.BackColor = Color.Transparent;
            statusLabel.BackColor = Color.Transparent;
            parentPictureBox.BackColor = Color.Transparent;
            signalPictureBox.BackColor = Color.Transparent;
            progressLabel.BackColor = Color.Transparent;
            statusPanel.BackColor = Color.Transparent;

            UpdateChooseButton();
        }

        /// <summary>
        /// Updating the property first keeps the button state in step before subscribers are told
        /// of the new value.
        /// </summary>
        private void enabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            MeasurementEnabled = enabledCheckBox.Checked;
            this._measurementEnabledChanged(_parent, MeasurementEnabled);
        }

        /// <summary>
        /// Only the constructor, UpdateSignalData and ClearSignalData set this; a value outside the
        /// four cases keeps the previous image but still re-checks the button.
        /// </summary>
        public Device.Types.SignalNoisePair.SignalClass SignalClass
        {
            get { return _signalClass; }
            private set
            {
                _signalClass = value;
                switch (_signalClass)
                {
                    case Device.Types.SignalNoisePair.SignalClass.High:
                        signalPictureBox.Image = Properties.Resources.SignalSmallRectHigh;
                        break;

                    case Device.Types.SignalNoisePair.SignalClass.Mid:
                        signalPictureBox.Image = Properties.Resources.SignalSmallRectMid;
                        break;

                    case Device.Types.SignalNoisePair.SignalClass.Low:
                        signalPictureBox.Image = Properties.Resources.SignalSmallRectLow;
                        break;

                    case Device.Types.SignalNoisePair.SignalClass.None:
                        signalPictureBox.Image = Properties.Resources.SignalSmallRectNone;
                        break;
                }
                UpdateChooseButton();
            }
        }

        /// <summary>
        /// The control's Text is the status label's text, so setting Text changes the status line.
        /// </summary>
        public override string Text
        {
            get { return statusLabel.Text; }
            set { statusLabel.Text = value; }
        }

        /// <summary>
        /// A busy control gets a yellow status panel; becoming idle also overwrites the status
        /// text, while becoming busy leaves the current text in place.
        /// </summary>
        public bool Idle
        {
            get { return _idle; }
            set
            {
                _idle = value;
                statusPanel.BackColor = (_idle ? SystemColors.Control : Color.Yellow);
                if (Idle)
                    this.Text = Strings.AnalyzerStatusIdle;
            }
        }

        public IParent IParent
        {
            get { return _parent; }
        }

        /// <summary>
        /// When the checkbox triggers this setter, the value already matches, so the guard stops
        /// the assignment and the checkbox event does not loop.
        /// </summary>
        public bool MeasurementEnabled
        {
            get { return _measurementEnabled; }
            set
            {
                _measurementEnabled = value;
                UpdateChooseButton();
                if (enabledCheckBox.Checked != _measurementEnabled)
                {
                    enabledCheckBox.Checked = _measurementEnabled;
                }

            }
        }

        public bool ControlsEnabled
        {
            get { return _controlsEnabled; }
            set
            {
                _controlsEnabled = value;
                UpdateChooseButton();
            }
        }

        /// <summary>
        /// Any thread may call this; off the UI thread it queues itself through BeginInvoke and
        /// returns at once, so the update runs later and asynchronously.
        /// </summary>
        public void UpdateSignalData(Dictionary<Channel, Device.Types.SignalNoisePair> averages,
            Dictionary<Channel, List<Device.Types.SignalNoisePair>> history, Channel channel)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => UpdateSignalData(averages, history, channel)));
                return;
            }

            // The class comes from the worst channel's average only, so one weak channel lowers
            // the class of the whole parent.
            var worst = Device.SignalStoreItem.GetWorstChannel(averages);
            this.SignalClass = worst.Value.GetSignalClass(_dbcLow, _dbcMid);

            // Only admin sessions build the debug tooltip text; other users see the signal image
            // alone.
            if (Program.IsAdminExt)
            {
                try
                {
                    string debugstr = string.Empty;
                    // Channels are listed in ascending order of their byte value.
                    IEnumerable<Channel> sortedHistoryChannels = history.Keys.OrderBy(c => (byte) c);
                    foreach (Channel c in sortedHistoryChannels)
                    {
                        var items = new List<string>();
                        foreach (Device.Types.SignalNoisePair sample in history[c])
                        {
                            // Missing samples appear as "X"; a history of -40, none and -42 on
                            // channel 3 yields "C#3: -40, X, -42".
                            items.Add(sample != null ? ((sbyte) sample.Signal).ToString() : "X");
                        }
                        debugstr += string.Format("C#{0}: {1}\n", (byte) c, string.Join(", ", items));
                    }

                    IEnumerable<Channel> sortedAverageChannels = averages.Keys.OrderBy(c => (byte) c);
                    foreach (Channel c in sortedAverageChannels)
                    {
                        Device.Types.SignalNoisePair average = averages[c];
                        debugstr += string.Format("Average C#{0}: {1} - {2} = {3} dBc ({4})\n",
                            (byte) c,
                            average.Signal, average.Noise, (sbyte) average.SNR,
                            average.GetSignalClassName(_dbcLow, _dbcMid));
                    }

                    // The worst-channel line comes last and has no trailing newline.
                    debugstr += string.Format("Worst: C#{0}: {1} - {2} = {3} dBc ({4})",
                        (byte) worst.Key,
                        worst.Value.Signal, worst.Value.Noise, (sbyte) worst.Value.SNR,
                        worst.Value.GetSignalClassName(_dbcLow, _dbcMid));

                    this._signalTooltip = debugstr;
                    if (this._signalTooltipShow)
                    {
                        // While the cursor rests on the signal picture, the tooltip is shown again
                        // so the new text appears without leaving and re-entering.
                        signalPictureBox_MouseEnter(this.signalPictureBox, null);
                    }
                }
                catch (Exception)
                {
                    // If building the text throws, the tooltip is cleared; the signal class set
                    // above stays.
                    debugSignalToolTip.RemoveAll();
                }
            }
        }

        /// <summary>
        /// Resets to the "none" image, which also disables the choose button, and drops any debug
        /// tooltip.
        /// </summary>
        public void ClearSignalData()
        {
            this.SignalClass = Device.Types.SignalNoisePair.SignalClass.None;
            this._signalTooltip = string.Empty;
            this._signalTooltipShow = false;
            debugSignalToolTip.RemoveAll();
        }

        /// <summary>
        /// All three conditions are needed; the comparison uses the enum's numeric order, so Mid
        /// and any value above it qualify.
        /// </summary>
        private void UpdateChooseButton()
        {
            bool enabled = ControlsEnabled
                           && MeasurementEnabled
                           && (SignalClass >= Device.Types.SignalNoisePair.SignalClass.Mid);

            chooseButton.Enabled = enabled;
        }

        /// <summary>
        /// Lock-free subscription: each loop builds the combined delegate and swaps it in only if
        /// the field still holds the delegate read before, retrying when another thread changed it
        /// in between.
        /// </summary>
        public event ParentChosenHandler OnParentChosen
        {
            add
            {
                ParentChosenHandler handler;
                var beforeChange = _parentChosen;
                do
                {
                    handler = beforeChange;
                    var recalculated = (ParentChosenHandler)Delegate.Combine(handler, value);
                    beforeChange = System.Threading.Interlocked.CompareExchange(ref _parentChosen, recalculated, handler);
                } while (beforeChange != handler);
            }
            remove
            {
                ParentChosenHandler handler;
                var beforeChange = _parentChosen;
                do
                {
                    handler = beforeChange;
                    var recalculated = (ParentChosenHandler)Delegate.Remove(handler, value);
                    beforeChange = System.Threading.Interlocked.CompareExchange(ref _parentChosen, recalculated, handler);
                } while (beforeChange != handler);
            }
        }

        /// <summary>
        /// The field is null when nothing has subscribed, so the click does nothing.
        /// </summary>
        private void RaiseParentChosen()
        {
            if (_parentChosen != null)
                _parentChosen(_parent);
        }


        /// <summary>
        /// Same compare-and-swap loop as OnParentChosen; the no-op initial delegate is never
        /// removed, so the field never becomes null.
        /// </summary>
        public event MeasurementEnabledChangedHandler MeasurementEnabledChanged
        {
            add
            {
                MeasurementEnabledChangedHandler handler;
                var beforeChange = _measurementEnabledChanged;
                do
                {
                    handler = beforeChange;
                    var recalculated = (MeasurementEnabledChangedHandler)Delegate.Combine(handler, value);
                    beforeChange = System.Threading.Interlocked.CompareExchange(ref _measurementEnabledChanged, recalculated, handler);
                } while (beforeChange != handler);
            }
            remove
            {
                MeasurementEnabledChangedHandler handler;
                var beforeChange = _measurementEnabledChanged;
                do
                {
                    handler = beforeChange;
                    var recalculated = (MeasurementEnabledChangedHandler)Delegate.Remove(handler, value);
                    beforeChange = System.Threading.Interlocked.CompareExchange(ref _measurementEnabledChanged, recalculated, handler);
                } while (beforeChange != handler);
            }
        }

        /// <summary>
        /// A max of 0 hides the label; otherwise (2, 5) shows "(2 / 5)", and current is not checked
        /// against max.
        /// </summary>
        internal void SetProgress(int current, int max)
        {
            if (max == 0)
            {
                progressLabel.Visible = false;
                return;
            }

            progressLabel.Text = String.Format("({0} / {1})", current, max);
            progressLabel.Visible = true;
        }

        public AnalyzerStateIcon StateIcon
        {
            get { return mStateIcon; }
            set
            {
                // Setting the same icon returns early, so a running animation is not restarted
                // from its first frame.
                if (mStateIcon == value)
                    return;

                mStateIcon = value;
                UpdateStateIcon();
            }
        }

        /// <summary>
        /// Each icon loads its frames, restarts the timer and shows frame 0 at once; repeated
        /// frames make a back-and-forth cycle, so AlarmClock's four frames at 25 ms loop every 100
        /// ms.
        /// </summary>
        private void UpdateStateIcon()
        {
            // The nested lock in SetStateIconAnimated is taken by the same thread and Monitor
            // locks are re-entrant, so it does not deadlock.
            lock (mStateIconFrames)
            {
                mStateIconFrames.Clear();

                switch (mStateIcon)
                {
                    case AnalyzerStateIcon.AlarmClock:
                        mStateIconFrames.Add(Properties.Resources.AlarmClock1);
                        mStateIconFrames.Add(Properties.Resources.AlarmClock2);
                        mStateIconFrames.Add(Properties.Resources.AlarmClock1);
                        mStateIconFrames.Add(Properties.Resources.AlarmClock3);

                        SetStateIconAnimated(true, 25);
                        SetStateIcon(Properties.Resources.AlarmClock1);
                        break;

                    case AnalyzerStateIcon.AlarmClockHammer:
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer1);
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer2);
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer3);
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer4);
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer3);
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer2);
                        mStateIconFrames.Add(Properties.Resources.AlarmClockHammer1);

                        SetStateIconAnimated(true, 50);
                        SetStateIcon(Properties.Resources.AlarmClockHammer1);
                        break;

                    case AnalyzerStateIcon.Measure:
                        mStateIconFrames.Add(Properties.Resources.Measure1);
                        mStateIconFrames.Add(Properties.Resources.Measure2);
                        mStateIconFrames.Add(Properties.Resources.Measure3);
                        mStateIconFrames.Add(Properties.Resources.Measure4);

                        SetStateIconAnimated(true, 200);
                        SetStateIcon(Properties.Resources.Measure1);
                        break;

                    case AnalyzerStateIcon.Save:
                        mStateIconFrames.Add(Properties.Resources.Save1);
                        mStateIconFrames.Add(Properties.Resources.Save2);
                        mStateIconFrames.Add(Properties.Resources.Save3);
                        mStateIconFrames.Add(Properties.Resources.Save2);
                        mStateIconFrames.Add(Properties.Resources.Save4);

                        SetStateIconAnimated(true, 100);
                        SetStateIcon(Properties.Resources.Save1);
                        break;

                    case AnalyzerStateIcon.Wait:
                        mStateIconFrames.Add(Properties.Resources.Wait1);
                        mStateIconFrames.Add(Properties.Resources.Wait2);
                        mStateIconFrames.Add(Properties.Resources.Wait3);
                        mStateIconFrames.Add(Properties.Resources.Wait4);
                        mStateIconFrames.Add(Properties.Resources.Wait5);
                        mStateIconFrames.Add(Properties.Resources.Wait6);

                        SetStateIconAnimated(true, 100);
                        SetStateIcon(Properties.Resources.Wait1);
                        break;

                    case AnalyzerStateIcon.None:
                    default:
                        SetStateIconAnimated(false, 0);
                        SetStateIcon(null);
                        break;
                }
            }
        }

        /// <summary>
        /// The old timer is stopped, unhooked and disposed before a new one is made, so at most one
        /// timer drives the animation; an interval of 0 or less leaves it static.
        /// </summary>
        private void SetStateIconAnimated(bool animated, int interval)
        {
            lock (mStateIconFrames)
            {
                if (mStateIconAnimationTimer != null)
                {
                    mStateIconAnimationTimer.Stop();
                    mStateIconAnimationTimer.Tick -= mStateIconAnimationTimer_Tick;
                    mStateIconAnimationTimer.Dispose();
                    mStateIconAnimationTimer = null;
                }

                mStateIconCurrentFrame = 0;

                if (animated && interval > 0)
                {
                    // A Windows Forms timer raises Tick on the UI thread, so the tick handler may
                    // set the picture box image directly.
                    mStateIconAnimationTimer = new Timer();
                    mStateIconAnimationTimer.Interval = interval;
                    mStateIconAnimationTimer.Tick += mStateIconAnimationTimer_Tick;
                    mStateIconAnimationTimer.Start();
                }
            }
        }

        /// <summary>
        /// The index advances before the frame is shown, since frame 0 is already displayed; with 4
        /// frames it runs 1, 2, 3, 0, 1 and so on.
        /// </summary>
        private void mStateIconAnimationTimer_Tick(object sender, EventArgs e)
        {
            lock (mStateIconFrames)
            {
                mStateIconCurrentFrame++;
                if (mStateIconCurrentFrame >= mStateIconFrames.Count)
                {
                    mStateIconCurrentFrame = 0;
                }

                // After switching to None, a late tick finds no frames and returns without
                // touching the icon.
                if (mStateIconFrames.Count == 0)
                    return;

                SetStateIcon(mStateIconFrames[mStateIconCurrentFrame]);
            }
        }

        /// <summary>
        /// Null hides the picture box but keeps its previous image; the image is only reassigned
        /// when it differs.
        /// </summary>
        private void SetStateIcon(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                stateIcon.Visible = false;
                return;
            }

            if (stateIcon.Image != bitmap)
                stateIcon.Image = bitmap;
            stateIcon.Visible = true;
        }

        /// <summary>
        /// Also called from UpdateSignalData with a null argument to refresh the text; the tooltip
        /// is placed at the right edge of the signal picture.
        /// </summary>
        private void signalPictureBox_MouseEnter(object sender, EventArgs e)
        {
            if (!Program.IsAdminExt) return;

            this._signalTooltipShow = true;
            this.debugSignalToolTip.RemoveAll();
            this.debugSignalToolTip.Show(this._signalTooltip, signalPictureBox, signalPictureBox.Width, 0);
        }

        private void signalPictureBox_MouseLeave(object sender, EventArgs e)
        {
            this._signalTooltipShow = false;
            debugSignalToolTip.RemoveAll();
        }

        private void statusLabel_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows only if not already shown, the parent is full, the button is disabled and the
        /// cursor is inside the panel; the text sits 6 px right of and 17 px above the cursor in
        /// panel coordinates.
        /// </summary>
        private bool checkShowDisabledChooseTooltip()
        {
            if (!_chooseBtnTooltipVisible && _parentIsFull && !chooseButton.Enabled)
            {
                if (mouseMoveCapturePanel.ClientRectangle.Contains(mouseMoveCapturePanel.PointToClient(Cursor.Position)))
                {
                    Point screenPos = mouseMoveCapturePanel.PointToClient(Cursor.Position);
                    chooseDisabledToolTip.Show(Strings.AnalyzerParentControlChooseDisabled, mouseMoveCapturePanel, screenPos.X + 6, screenPos.Y - 17);
                    _chooseBtnTooltipVisible = true;
                    // Starts the 500 ms polling that hides the tooltip once the cursor leaves or
                    // the button becomes enabled.
                    chooseDisabledTooltipTimer.Enabled = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when it actually hid the tooltip, which tells the mouse handler not to
        /// schedule a new show on that move.
        /// </summary>
        private bool checkHideDisabledChooseTooltip()
        {
            if (_chooseBtnTooltipVisible)
            {
                if (chooseButton.Enabled || !mouseMoveCapturePanel.ClientRectangle.Contains(mouseMoveCapturePanel.PointToClient(Cursor.Position)))
                {
                    chooseDisabledToolTip.Hide(mouseMoveCapturePanel);
                    _chooseBtnTooltipVisible = false;
                    chooseDisabledTooltipTimer.Enabled = false;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each mouse move that does not hide the tooltip starts a short-lived thread; several can
        /// run at once, and the visible flag checked on the UI thread keeps the tooltip from being
        /// shown twice.
        /// </summary>
        private void mouseMoveCapturePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_parentIsFull) return;

            if (!checkHideDisabledChooseTooltip())
            {
                Point startPos = Cursor.Position;
                System.Threading.Thread t = new System.Threading.Thread(() =>
                {
                    System.Threading.Thread.Sleep(750);
                    Point endPos = Cursor.Position;
                    // A cursor that moved more than 5 px on either axis during the wait cancels
                    // the show; from (100, 100) to (104, 103) stays within range and the tooltip
                    // appears.
                    if (Math.Abs(endPos.X - startPos.X) > 5 || Math.Abs(Cursor.Position.Y - startPos.Y) > 5)
                    {
                        return;
                    }
                    try
                    {
                        // The show check touches controls, so it is queued onto the UI thread
                        // rather than run on this worker.
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            checkShowDisabledChooseTooltip();
                        }));
                    }
                    catch (InvalidOperationException)
                    {
                        // The control was closed or disposed while waiting; nothing to show.
                    }
                });
                t.Name = "AnalyzerParentControl tooltip hover";
                // A background thread does not keep the process alive if the application closes
                // during the 750 ms wait.
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>
        /// Polling is needed because the panel receives no mouse move once the cursor has left it,
        /// so movement alone cannot hide the tooltip.
        /// </summary>
        private void chooseDisabledTooltipTimer_Tick(object sender, EventArgs e)
        {
            checkHideDisabledChooseTooltip();
        }
    }
}
