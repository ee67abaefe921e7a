/*
 * Helpers for the GUI built on the device connection and state manager. StopMonitoring and
 * StartMonitoring confirm with the user and then wait on a StateChangeWaitForm for the device to
 * reach a target state derived from the manager's clean state. After stopping, each participant
 * that reports a radio connection fault gets a status command clearing that fault, and the helper
 * waits for a matching reply before moving on. Further helpers send an EEPROM flush via a
 * ResetStartup command, build the per-device project file path, pick the right "unavailable"
 * message, and check whether a file exists on a background thread with a timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TELVENIA.Device;
using QuaraTro.Controls;
using TELVENIA.Device.Connection;
using System.Windows.Forms;
using TELVENIA.GUI.Forms;
using QuaraTro.Utilities;
using TELVENIA.GUI.States.Manager;
using TELVENIA.Device.Connection.Commands;
using System.IO;
using QuaraTro.Product;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using MiscUtil.Conversion;
using System.Threading;

namespace TELVENIA.GUI
{
    public static class Utilities
    {
        /// <summary>
        /// Returns false if the user declines or the state change fails, and true once the state
        /// change has finished; clearing radio faults does not change the result.
        /// </summary>
        public static bool StopMonitoring(IWin32Window owner, string prompt, string title, StateManagerCentral stateManager, Device.Base device)
        {
            DialogResult dr = MessageBox.Show(owner, prompt, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

            if (dr != DialogResult.Yes)
                return false;

            // Starts from the clean state so only the running (monitoring) and ready (installation)
            // bits differ from it.
            OperationalStatusValue to = stateManager.CleanState;
            // clear running (monitoring)...
            to &= ~(OperationalStatusValue.Running);
            // ... and set ready (installation)!
            to |= OperationalStatusValue.Ready;

            StateChangeWaitForm swf = new StateChangeWaitForm(stateManager, to)
            {
                Icon = Global.Get().Icon,
            };

            // If the device does not reach the target state, no radio fault clearing is attempted.
            if(!swf.Start(owner)) return false;

            // This list only sets the wait form's timeout, since the loop below checks every
            // participant again; e.g. 3 faulted participants give 60000 ms.
            var participants = device.Components.Participants.Where(c => c.ComponentStatus.Has(ComponentStatus.ComponentStatusFlags.FaultRadioConnection)).ToList();
            if (participants.Count > 0)
            {
                int wfTimeout = 20000 * participants.Count;
                string wfMessage = Strings.StateChangeClearRadioFaults;

                QuaraTro.Controls.FunctionWaitForm.FunctionDelegate wfFunc = () =>
                {
                    RetryHandlerNever rhn = new RetryHandlerNever();

                    // Each command gets its own 6-second reply window below, so the queue is
                    // created once and cleared before every command.
                    ReceiveQueueHandler rqh = new ReceiveQueueHandler(device.CommunicationManager, new List<Type> { typeof(SetComponentStatus) });

                    foreach (var c in device.Components.Participants)
                    {
                        if (c.ComponentStatus.Has(ComponentStatus.ComponentStatusFlags.FaultRadioConnection))
                        {
                            // Adds no flags and removes FaultRadioConnection, which clears the radio fault
                            // on this one detector.
                            var command = SimulateSB0Frame.CreateSetComponentStatus((LogId)c.Id, new ComponentStatus(new ComponentStatus.ComponentStatusFlags()), new ComponentStatus(ComponentStatus.ComponentStatusFlags.FaultRadioConnection));
                            // Clearing drops frames left from earlier participants, so only
                            // replies received after this send can satisfy the check.
                            rqh.Clear();
                            bool retry = QuaraTro.Utilities.Small.RetryThrower(3, 2000,
                            () =>
                            {
                                device.CommunicationManager.Send(command, rhn);

                                // Replies are awaited for up to 6 seconds in total, and each wait
                                // covers only the time left before the deadline.
                                DateTime t = DateTime.Now.AddSeconds(6);
                                TimeSpan remainingTime;

                                do
                                {
                                    remainingTime = t - DateTime.Now;
                                    if (rqh.ReceivedEvent.WaitOne(remainingTime))
                                    {
                                        var frames = rqh.DequeueAll().OfType<SetComponentStatus>();

                                        // Only a SetComponentStatus for this component's LogId
                                        // whose remove mask holds FaultRadioConnection counts as
                                        // confirmation; any other frame is ignored and the wait
                                        // goes on.
                                        foreach (var frame in frames)
                                            if ((frame.FieldLogId == (LogId)c.Id) && frame.FieldStatusRemove.Has(ComponentStatus.ComponentStatusFlags.FaultRadioConnection))
                                                return;
                                    }
                                }
                                while (remainingTime > TimeSpan.Zero);

                                // The exception is thrown into RetryThrower, which was called with
                                // 3 and 2000.
                                throw new TimeoutException("Did not receive fault reset.");
                            }); // retry thrower

                            // When RetryThrower returns true, the loop pauses 500 ms before the
                            // next faulted participant.
                            if (retry)
                                Thread.Sleep(500);
                        }
                    }
                };

                FunctionWaitForm wf = new FunctionWaitForm(wfTimeout, wfMessage, wfFunc);
                wf.Start(owner);
            }

            return true;
        }

        public static bool StartMonitoring(IWin32Window owner, string prompt, string title, StateManagerCentral stateManager, Device.Base device)
        {
            #region Start Monitoring Dialog, covering commissioning time

            DialogResult dr = MessageBox.Show(owner, prompt, title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

            if (dr != DialogResult.Yes)
                return false;

            // Read new clean state from current one, remove Maintenance and add Running (monitoring)
            OperationalStatusValue to = stateManager.CleanState;
            // Maintenance is removed, and other bits of the clean state stay as they were.
            to &= ~(OperationalStatusValue.Maintenance);
            to |= OperationalStatusValue.Running;

            // Math.Ceiling rounds the constant up to whole seconds before it goes to the wait
            // form.
            int physicalCommissioningTimeSec = (int)Math.Ceiling(1255078.125);

            // open waitform until device switches to monitoring
            StateChangeWaitForm swf = new StateChangeWaitForm(stateManager, to, true, physicalCommissioningTimeSec);
            // Returns false when the wait form reports that the switch to monitoring failed.
            if (!swf.Start(owner))
                return false;

            #endregion

            return true;
        }

        /// <summary>
        /// Builds the payload from the address as little-endian bytes, then the length byte, then
        /// that many copies of data; e.g. address 0x100, length 2, data 0xFF gives 00 01 00 00 02
        /// FF FF. Returns false on a timeout or AckCodeException and rethrows any other exception.
        /// </summary>
        public static bool FlushEEPROM(CommunicationManager commManager, int address, byte length, byte data, IRetryHandler rh = null)
        {
            var rstCommand = new Device.Connection.Commands.ResetStartup()
            {
                DestinationId = 10,
                SourceId = 0,
            };

            var adrBytes = EndianBitConverter.Little.GetBytes(address);
            var builder = new List<byte>();
            builder.AddRange(adrBytes);
            builder.Add(length);
            for (int i = 0; i < length; i++)
                builder.Add(data);

            rstCommand.Payload = builder.ToArray();

            try
            {
                // Both calls pass a 5000 timeout; a retry handler is passed only when one was
                // given.
                if (rh == null)
                    commManager.Send(rstCommand, 5000);
                else
                    commManager.Send(rstCommand, 5000, rh);
            }
            catch (Exception ex)
            {
                if (ex is TimeoutException || ex is AckCodeException) { }
                else throw;

                return false;
            }

            return true;
        }

        /// <summary>
        /// The path is "SN" plus the serial number, a dot and the product's file extension, inside
        /// the user's application data folder; e.g. serial 42 gives "SN42." followed by that
        /// extension.
        /// </summary>
        public static string GetAppDataProjectFileName(Device.Base device)
        {
            // Get device serial number of current device
            UInt64 serial = device.Parameters.GetParameter<SerialNumber>().CastedValue;

            // Folder path + file name
            string rarsFilePath = Path.Combine(Application.UserAppDataPath, string.Format("SN{0}.{1}", serial, Global.Get().FileExtension));

            return rarsFilePath;
        }

        public static void ShowControlUnavailableMessage(IWin32Window a_owner)
        {
            string msg;
            var activationInfo = Program.ActivationInfo;

            // The home-device message is chosen only when the edition is not the light edition,
            // the product is not the home product and the device is a home device; otherwise the
            // message names the current edition.
            if (activationInfo.Edition != activationInfo.Product.LightEdition && !Program.ProductIsHome && Program.DeviceIsHome)
                msg = Strings.UnavailableDeviceHomeMessage;
            else
                msg = string.Format(Strings.UnavailableMessage, activationInfo.Edition.Name);

            MessageBox.Show(a_owner, msg, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Verifies in a safe thread that a file exists (without risk of unresponsive application due to network transient issue)
        /// </summary>
        /// <param name="a_filename">File to check</param>
        /// <param name="a_timeoutMillis">Timeout waiting for answer (in milliseconds)</param>
        /// <returns>True if file exists, false if file does not exist or timeout occurred</returns>
        public static bool CheckFileExistsWithTimeout(string a_filename, int a_timeoutMillis = 500)
        {
            bool fileExists = false;
            // IsBackground lets the process exit even if File.Exists is still blocked on this
            // thread.
            System.Threading.Thread thread = new System.Threading.Thread(() => { if (System.IO.File.Exists(a_filename)) fileExists = true; }) { Name = "Check file exists", IsBackground = true };
            thread.Start();
            // Join returns false on timeout, so the result is false even if the thread finds the
            // file later; the thread itself is not stopped.
            return thread.Join(a_timeoutMillis) && fileExists;
        }
    }
}
