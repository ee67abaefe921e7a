/*
 * Writes a maintenance log of device traffic: it subscribes to the communication manager's log
 * events for sent and received frames and passes each frame that FrameFilter accepts to the base
 * logger, with decoding against the data manager's device supplied as a delegate. Switching
 * LogEnabled writes a timestamped start or stop marker around the change.
 */
using System;
using TELVENIA.Data;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.GUI
{
    /// <summary>
    /// Class to log messages while the maintenance process runs
    /// </summary>
    public class MaintenanceDiskLogger : BaseDiskLogger
    {
        private Manager _dataManager;

        public MaintenanceDiskLogger(Manager dataManager)
        {
            _dataManager = dataManager;
            _dataManager.Device.CommunicationManager.LogFrameReceived += new Device.Connection.CommunicationManager.FrameHandler(CommunicationManager_LogFrameReceived);
            _dataManager.Device.CommunicationManager.LogFrameSent += new Device.Connection.CommunicationManager.FrameHandler(CommunicationManager_LogFrameSent);
        }

        private void CommunicationManager_LogFrameReceived(Device.Connection.Frame frame)
        {
            // Any exception from filtering, decoding or logging a received frame is caught and
            // discarded here, so it does not leave this event handler.
            try
            {
                if (!FrameFilter(frame))
                    return;
                Log(LogDirection.Receive, () => { return frame.Decode(_dataManager.Device); }, false);
            }
            catch (Exception) { }
        }

        private void CommunicationManager_LogFrameSent(Frame frame)
        {
            if (!FrameFilter(frame))
                return;
            Log(LogDirection.Transmit, () => { return frame.Decode(_dataManager.Device); }, false);
        }

        /// <summary>
        /// Checks if the frame is in the allowed list of frames
        /// </summary>
        /// <returns></returns>
        public bool FrameFilter(Frame frame)
        {
            // The is checks also match subclasses of the listed types; for example a CentralStatus
            // frame passes, while a frame of any unlisted type returns false and is not logged.
            if (frame is SetComponentStatus ||
                frame is SetComponentValue || frame is SetComponentValueV2 ||
                frame is CommunicationCheckResponse ||
                frame is SensorCall ||
                frame is SensorCallAck ||
                frame is CentralStatus ||
                frame is LineStatus)
                return true;
            return false;
        }

        /// <summary>
        /// On/Off switch for this logger
        /// </summary>
        public override bool LogEnabled
        {
            get
            {
                return base.LogEnabled;
            }
            set
            {
                // Setting the value the logger already has returns early, so no duplicate start or
                // stop marker is written.
                if (base.LogEnabled == value) return;
                if (value)
                {
                    // Enabling happens before the start marker and disabling after the stop
                    // marker, so both markers are logged while logging is on.
                    base.LogEnabled = true;
                    Log(LogDirection.None, string.Format(Strings.MaintenanceStartedFormat, DateTime.Now), false);
                }
                else
                {
                    Log(LogDirection.None, string.Format(Strings.MaintenanceStoppedFormat, DateTime.Now), false);
                    base.LogEnabled = false;
                }
            }
        }
    }
}
