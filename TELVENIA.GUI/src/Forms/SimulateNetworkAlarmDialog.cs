/*
 * Sends a simulated network alarm frame, to set or to reset, built from a panel number, a zone, a
 * participant ID and a display text, through a CommunicationManager. Both buttons call
 * SetNetworkAlarm. It reads the inputs on the UI thread and locks the option panel. It then runs
 * DoSetNetworkAlarm on a background thread. The outcome comes back to the UI thread through
 * Invoke, which restores the panel and cursor and reports a failure. Without a manager, the
 * options are disabled at load and any send returns false.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Controls;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI.Forms
{
    public partial class SimulateNetworkAlarmDialog : Form
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used. That disables the inputs on load
        /// and makes DoSetNetworkAlarm fail.
        /// </summary>
        private CommunicationManager mCommManager;

        public SimulateNetworkAlarmDialog()
        {
            InitializeComponent();
            mCommManager = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls exist before the manager is
        /// stored.
        /// </summary>
        public SimulateNetworkAlarmDialog(CommunicationManager a_comm_manager)
            : this()
        {
            mCommManager = a_comm_manager;
        }

        /// <summary>
        /// Runs on the worker thread. It returns false when there is no manager or when Send throws
        /// any exception, and true otherwise.
        /// </summary>
        private bool DoSetNetworkAlarm(byte a_panel_number, Zone a_zone, LogId a_participant_id, string a_display_text, bool a_set)
        {
            if (mCommManager == null)
            {
                return false;
            }

            RetryHandlerLimited retryHandler = new RetryHandlerLimited(3, 1500);
            SimulateSB0Frame msg = SimulateSB0Frame.CreateNetworkAlarm(a_panel_number, a_zone, a_participant_id, a_set, a_display_text);
            try
            {
                mCommManager.Send(msg, retryHandler);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void SetNetworkAlarm(bool a_set)
        {
            // Captured here on the UI thread because the worker thread must not touch the
            // controls.
            byte panelNumber = (byte)nudPanelNumber.Value;
            Zone zoneID = new Zone((byte)nudZone.Value);
            LogId participantID = new LogId((byte)nudParticipantID.Value);
            string displayText = tbDisplayText.Text;

            var backupCursor = Cursor;
            // Locks all inputs and both buttons until the send finishes, so a second click cannot
            // start a parallel send.
            pOptions.Enabled = false;
            Cursor = Cursors.WaitCursor;
            ThreadStart ts = () =>
            {
                bool setResult = DoSetNetworkAlarm(panelNumber, zoneID, participantID, displayText, a_set);
                try
                {
                    // Marshals back to the UI thread to undo the lock and show the error.
                    Invoke(new MethodInvoker(() =>
                    {
                        Cursor = backupCursor;
                        pOptions.Enabled = true;
                        if (!setResult)
                        {
                            MessageBox.Show(this, "Das Setzen des Netzwerk-Alarms ist fehlgeschlagen.", Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }));
                }
                catch (ObjectDisposedException)
                {
                    // The dialog was closed while the send was running.
                }
                catch (InvalidOperationException)
                {
                    // The dialog's window handle no longer exists.
                }
            };
            // A background thread does not keep the process alive if the application exits
            // mid-send.
            Thread setNetworkAlarmThread = new Thread(ts)
            {
                Name = "Set Network Alarm",
                IsBackground = true
            };
            setNetworkAlarmThread.Start();
        }

        private void SimulateNetworkAlarmDialog_Load(object sender, EventArgs e)
        {
            if (tlpOptions.RowCount > 0)
            {
                // Integer division trims the height to a multiple of the row count. For example,
                // 185 / 7 = 26 and 26 * 7 = 182.
                tlpOptions.Height = tlpOptions.Height / tlpOptions.RowCount * tlpOptions.RowCount;
                if (ClientSize.Height < tlpOptions.Height)
                {
                    // Grows the client area only when it is too small for the trimmed table.
                    ClientSize = new Size(ClientSize.Width, tlpOptions.Height);
                }
            }

            if (mCommManager == null)
            {
                pOptions.Enabled = false;
            }
        }

        private void bSetAlarm_Click(object sender, EventArgs e)
        {
            SetNetworkAlarm(true);
        }

        private void bResetAlarm_Click(object sender, EventArgs e)
        {
            SetNetworkAlarm(false);
        }
    }
}
