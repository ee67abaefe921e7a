/*
 * Writes communication traffic and messages to a debug log file whose path follows the file
 * currently open in the data manager. The constructor subscribes to the data manager's property
 * changes and to seven logging events of the communication manager; each handler forwards to the
 * base Log with a direction and either text or a delegate that formats bytes as hex.
 * UpdateLogFilename derives the log path from the stored data file name, optionally adding a
 * yyMMdd date. A five-minute timer keeps that date current while IncludeDateInFilename is true,
 * and mIncludeDateInFilename is shared by the property, the timer handler and UpdateLogFilename.
 */
namespace TELVENIA.GUI {
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Timers;

    using QuaraTro.Utilities;

    using TELVENIA.Data;
    using TELVENIA.Device.Connection;

    #endregion

    public class DebugDiskLogger : BaseDiskLogger {
        #region Constructors

        public DebugDiskLogger(Data.Manager dataManager, CommunicationManager commManager) {
            dataManager.PropertyChanged += dataManager_PropertyChanged;

            commManager.LogText += CommunicationManager_LogText;
            commManager.LogFrameReceived += CommunicationManager_LogFrameReceived;
            commManager.LogFrameSent += CommunicationManager_LogFrameSent;
            commManager.LogAckCodeReceived += CommunicationManager_LogAckCodeReceived;
            commManager.LogAckCodeSent += CommunicationManager_LogAckCodeSent;
            commManager.LogCorruptDataReceived += CommunicationManager_LogCorruptDataReceived;
            commManager.LogExceptionCaught += CommunicationManager_LogExceptionCaught;

            // The field already defaults to false, so this assignment stops at the equality check
            // in the setter and never reaches the timer, which is only created further down.
            IncludeDateInFilename = false;

            // While this is null, UpdateLogFilename sets LogFileName to null.
            mDataManagerFilename = null;

            // 300000 ms is five minutes, and AutoReset makes the timer fire repeatedly. It is not
            // started here; only setting IncludeDateInFilename to true starts it.
            mUpdateDateTimer = new Timer(300000 /* 5 Minutes */);
            mUpdateDateTimer.AutoReset = true;
            mUpdateDateTimer.Elapsed += mUpdateDateTimer_Elapsed;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigning the current value does nothing. A change recomputes the log name at once and
        /// starts or stops the refresh timer to match.
        /// </summary>
        public bool IncludeDateInFilename {
            get {
                return mIncludeDateInFilename;
            }

            set {
                if (mIncludeDateInFilename == value) {
                    return;
                }

                mIncludeDateInFilename = value;
                UpdateLogFilename();

                if (mIncludeDateInFilename) {
                    mUpdateDateTimer.Start();
                } else {
                    mUpdateDateTimer.Stop();
                }
            }
        }

        /// <summary>
        /// When true, every recomputation of the log name sets LogEnabled to true, including one
        /// that set the name to null.
        /// </summary>
        public bool AutoReenableLogOnFilenameUpdate { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Re-deriving the name on each tick makes a new date show up within five minutes. If the
        /// flag has been cleared in the meantime, the timer stops itself instead.
        /// </summary>
        private void mUpdateDateTimer_Elapsed(object sender, ElapsedEventArgs e) {
            if (mIncludeDateInFilename) {
                UpdateLogFilename();
            } else {
                mUpdateDateTimer.Stop();
            }
        }

        private void UpdateLogFilename() {
            if (mDataManagerFilename == null) {
                LogFileName = null;
            } else if (mIncludeDateInFilename) {
                // ChangeExtension replaces the existing extension, e.g. "site.telvenia" becomes
                // "site.240315.log" with the yyMMdd date inserted before "log".
                LogFileName = Path.ChangeExtension(mDataManagerFilename, String.Format("{0}.log", DateTime.Now.ToString("yyMMdd")));
            } else {
                // For example, "site.telvenia" becomes "site.log".
                LogFileName = Path.ChangeExtension(mDataManagerFilename, "log");
            }

            if (AutoReenableLogOnFilenameUpdate) {
                LogEnabled = true;
            }
        }

        /// <summary>
        /// Senders that are not a Data.Manager are ignored. IsDirty is among the watched names, so
        /// the file name is read again on every dirty-state change.
        /// </summary>
        void dataManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var dataManager = sender as Data.Manager;
            if (dataManager == null) {
                return;
            }

            if ((e.PropertyName == "FileName") || (e.PropertyName == "FileNameSet") || (e.PropertyName == "IsDirty")) {
                // Update filename context
                if (!dataManager.FileNameSet) {
                    mDataManagerFilename = null;
                } else {
                    mDataManagerFilename = dataManager.FileName;
                }

                UpdateLogFilename();
            }
        }

        private void CommunicationManager_LogText(string text) {
            Log(LogDirection.None, text, true);
        }

        private void CommunicationManager_LogFrameReceived(Frame frame) {
            try {
                // The delegate defers hex formatting to the base Log. Any exception thrown during
                // this call is discarded, so a bad frame cannot propagate out of the event.
                Log(LogDirection.Receive, delegate { return frame.OriginalData.Bytes2HexStr(false); }, true);
            } catch (Exception) {
            }
        }

        private void CommunicationManager_LogFrameSent(Frame frame) {
            Log(LogDirection.Transmit, delegate { return frame.OriginalData.Bytes2HexStr(false); }, true);
        }

        private void CommunicationManager_LogAckCodeReceived(AckCode code) {
            // The ack code is cast to a single byte and logged as one hex byte.
            Log(LogDirection.Receive, delegate {
                var data = new byte[1];
                data[0] = (byte) code;
                return data.Bytes2HexStr(false);
            }, true);
        }

        private void CommunicationManager_LogAckCodeSent(AckCode code) {
            Log(LogDirection.Transmit, delegate {
                var data = new byte[1];
                data[0] = (byte) code;
                return data.Bytes2HexStr(false);
            }, true);
        }

        private void CommunicationManager_LogCorruptDataReceived(CommunicationThread.CorruptDataInfo info, byte[] data) {
            Log(LogDirection.Receive, delegate { return data.Bytes2HexStr(false); }, true);
        }

        /// <summary>
        /// The exception is logged as its type name and message, for example
        /// "System.TimeoutException: " followed by the text.
        /// </summary>
        private void CommunicationManager_LogExceptionCaught(Exception exception) {
            Log(LogDirection.None, String.Format("{0}: {1}", exception.GetType(), exception.Message), true);
        }

        #endregion

        #region Fields

        string mDataManagerFilename;
        bool mIncludeDateInFilename;
        Timer mUpdateDateTimer;

        #endregion
    }
}
