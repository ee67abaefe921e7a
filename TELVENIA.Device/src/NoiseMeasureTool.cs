/*
 * Measures the radio noise level at every parent that is reachable when the tool is built, on two
 * channels per parent, and keeps the last ten readings of each channel as one table row with a
 * running average. Start blocks the caller and runs MeasurementLoop, which goes through all
 * parents in a cycle until the user aborts or the device disconnects. Each pass writes one column,
 * 1 to 10, that is shared through mCurrentIndex. TryMeasureNoise sends one command per parent and
 * channel and stores the reply in that column. Events report which row is being measured and each
 * new value, and GetMeasurementData exposes the same row objects for display.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;

using TELVENIA.Device.Types;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;

using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using MiscUtil.Conversion;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.EventLogV3;

namespace TELVENIA.Device
{
    /// <summary>
    /// A class to measure the noise level at the reachable parents.
    /// </summary>
    public class NoiseMeasureTool
    {
        #region "delegates"
        public delegate void MethodInvoker();
        /// <summary>
        /// Raised with the parent and channel just before each measurement, and with null and 255
        /// once the loop has ended.
        /// </summary>
        public delegate void CurrentlyMeasuringChangedHandler(IParent parent, byte fsc);
        /// <summary>
        /// Raised after each stored reading; index is the column 1..10 and value is 0 when no valid
        /// reply came.
        /// </summary>
        public delegate void NoiseMeasurementHandler(IParent parent, byte fsc, byte index, sbyte value);
        #endregion

        #region "Sub Classes"
        public enum ParentState
        {
            Idle,
            MeasuringNoise,
        }
        
        /// <summary>
        /// A class to represent one row of noise measurements
        /// </summary>
        public class NoiseMeasurementData
        {
            /// <summary>
            /// One row per parent and channel (fsc 0 or 1); it starts cleared and enabled, so the
            /// loop measures it from the first pass.
            /// </summary>
            public NoiseMeasurementData(IParent parent, byte fsc)
            {
                this.Parent = parent;
                this.Fsc = fsc;

                // Slot 0 holds the average, and slots 1..10 hold the readings of the ten columns.
                NoiseValues = new sbyte[11];
                
                Clear();
                Enabled = true;
            }

            // only these are public, as these are later serialized
            public bool Enabled { get; set; }
            public IParent Parent { get; private set; }
            // redundant data but is needed for data grid view
            public Component.NumericallySortableDisplayId Id 
            {
                get { return ((Component)this.Parent).SortableDisplayId; }
            }
            public string Name
            {
                get { return this.Parent.Name; }
            }
            public byte Fsc { get; private set; }

            public SByte NoiseValue1 { get { return this.NoiseValues[1]; } }
            public SByte NoiseValue2 { get { return this.NoiseValues[2]; } }
            public SByte NoiseValue3 { get { return this.NoiseValues[3]; } }
            public SByte NoiseValue4 { get { return this.NoiseValues[4]; } }
            public SByte NoiseValue5 { get { return this.NoiseValues[5]; } }
            public SByte NoiseValue6 { get { return this.NoiseValues[6]; } }
            public SByte NoiseValue7 { get { return this.NoiseValues[7]; } }
            public SByte NoiseValue8 { get { return this.NoiseValues[8]; } }
            public SByte NoiseValue9 { get { return this.NoiseValues[9]; } }
            public SByte NoiseValue10 { get { return this.NoiseValues[10]; } }
            public SByte NoiseValueAverage { get { return this.NoiseValues[0]; } }

            // array entry zero is reserved for the average
            private sbyte[] NoiseValues;

            /// <summary>
            /// Indices outside 1..10 are ignored, so the average slot can only be written through
            /// UpdateAverage.
            /// </summary>
            internal void SetNoiseValue(byte index, sbyte value)
            {
                if (index <= 0 || index > 10)
                {
                    return; // out of bounds
                }

                NoiseValues[index] = value;
                UpdateAverage();
            }

            /// <summary>
            /// Zero counts as "no reading" and is left out of the average. With -80 and -90 in two
            /// slots and zeros elsewhere, the sum is -170 over 2, giving -85. Integer division
            /// truncates toward zero, so -81 and -80 give -161/2 = -80. If every slot is zero, the
            /// average is 0.
            /// </summary>
            private void UpdateAverage()
            {
                int sum = 0;
                int divisor = 0;
                for (int i = 1; i <= 10; ++i)
                {
                    if (NoiseValues[i] != 0)
                    {
                        sum += NoiseValues[i];
                        ++divisor;
                    }
                }
                if (divisor > 0)
                    NoiseValues[0] = (sbyte)(sum / divisor);
                else
                    NoiseValues[0] = 0;
            }


            /// <summary>
            /// Resets all eleven slots, the average included; Enabled is left as it is.
            /// </summary>
            internal void Clear()
            {
                for (int i = 0; i <= 10; ++i)
                {
                    NoiseValues[i] = 0;
                }

                
            }
        }
        #endregion

        #region "private variables"
        private Base mDevice;
        /// <summary>
        /// Snapshot of the parents that were reachable at construction; parents that become
        /// reachable later are not measured.
        /// </summary>
        private List<IParent> mParents;
        private IProgressReceiver mProgressReceiver;
        /// <summary>
        /// Pause between two measurements, read from the AnalyzerDelay parameter and passed to
        /// Thread.Sleep as milliseconds.
        /// </summary>
        private int mDelay;
        private byte mMeasureDuration;
        private Channel mRepeaterSignalMeassureChannelFSC0;
        private Channel mRepeaterSignalMeassureChannelFSC1;
        /// <summary>
        /// Keyed by parent, then by fsc; the constructor fills exactly keys 0 and 1 for every
        /// parent in mParents.
        /// </summary>
        private Dictionary<IParent, Dictionary<byte, NoiseMeasurementData>> mMeasurements;
        /// <summary>
        /// Column that the current pass writes; it runs from 1 to 10 and then wraps back to 1.
        /// </summary>
        private byte mCurrentIndex;

        #endregion

        public event CurrentlyMeasuringChangedHandler CurrentlyMeasuringChanged;
        public event NoiseMeasurementHandler NoiseMeasurement;

        #region "Constructors"
        /// <summary>
        /// Constructs an instance of the noise measure tool.
        /// </summary>
        /// <param name="device">The device to use.</param>
        /// <param name="progressReceiver">The handler to use for progress.</param>
        public NoiseMeasureTool(Base device, IProgressReceiver progressReceiver)
        {
            this.mDevice = device;
            this.mParents = new List<IParent>(from p in this.mDevice.Components.Parents where p.Reachable == true select p);
            this.mProgressReceiver = progressReceiver;

            mMeasurements = new Dictionary<IParent, Dictionary<byte, NoiseMeasurementData>>();
            foreach (IParent parent in mParents)
            {
                var map = new Dictionary<byte, NoiseMeasurementData>();
                this.mMeasurements.Add(parent, map);

                map.Add(0, new NoiseMeasurementData(parent, 0));
                map.Add(1, new NoiseMeasurementData(parent, 1));
            }

            // Both keys must exist, because MeasurementLoop and TryMeasureNoise index the map for
            // fsc 0 and 1 without checking.
            this.mDelay = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.AnalyzerDelay>().CastedValue;
            mMeasureDuration = 5;

            // fsc 1 measures on channel 1 of the channel group and fsc 0 on channel 2;
            // TryMeasureNoise gets the channel matching the row.
            mRepeaterSignalMeassureChannelFSC1 = mDevice.Parameters.GetParameter<Parameter.RadioNetwork.ChannelGroup>().Channels[1];
            mRepeaterSignalMeassureChannelFSC0 = mDevice.Parameters.GetParameter<Parameter.RadioNetwork.ChannelGroup>().Channels[2];
        }
        #endregion

        /// <summary>
        /// Has no normal exit: the loop ends only when an exception leaves it, usually from
        /// CheckAbortConditions.
        /// </summary>
        private void MeasurementLoop()
        {
            bool success = false;
            try
            {
                mCurrentIndex = 1;
                while (true)
                {
                    CheckAbortConditions();
                    mProgressReceiver.ProgressChanged(mCurrentIndex);

                    bool measuredAny = false;
                    foreach (IParent parent in this.mParents)
                    {
                        // Checked per parent and again after each measurement, so an abort takes
                        // effect within one measurement plus one delay.
                        CheckAbortConditions();

                        for (byte fsc = 0; fsc < 2; ++fsc)
                        {
                            var rowData = mMeasurements[parent][fsc];
                            if (!rowData.Enabled)
                                continue;

                            measuredAny = true;
                            TryMeasureNoise(parent, fsc, fsc == 0 ? mRepeaterSignalMeassureChannelFSC0 : mRepeaterSignalMeassureChannelFSC1);
                            CheckAbortConditions();
                            Thread.Sleep(mDelay);
                        }
                    }
                    // When every row is disabled, this short sleep keeps the loop from spinning at
                    // full speed.
                    if (!measuredAny)
                        Thread.Sleep(100);

                    ++mCurrentIndex;
                    // After column 10 the next pass overwrites column 1, so each row keeps the
                    // latest ten readings.
                    if (mCurrentIndex > 10)
                    {
                        mCurrentIndex = 1;
                    }
                }
            }
            finally
            {
                // 255 with a null parent tells listeners that nothing is being measured any more.
                if (CurrentlyMeasuringChanged != null)
                    CurrentlyMeasuringChanged(null, 255);
                mProgressReceiver.ProgressFinished(success);
            }
        }

        /// <summary>
        /// Throws on user abort or when the Connected bit is cleared from the device state; the
        /// exception ends MeasurementLoop.
        /// </summary>
        private void CheckAbortConditions()
        {
            if (this.mProgressReceiver.AbortOperation)
            {
                throw new Analyzer.UserCanceledException(Strings.ErrorUserCanceled);
            }
            if ((mDevice.State & OperationalStatusValue.Connected) == 0)
            {
                throw new OperationCanceledException(Strings.ErrorStreamClosed);
            }
        }

        private bool TryMeasureNoise(IParent p, byte fsc, Channel channel)
        {
            try
            {
                var retryHandler = new RetryHandlerNever();
                if (this.CurrentlyMeasuringChanged != null)
                    this.CurrentlyMeasuringChanged(p, fsc);
                // The destination is 1 for fsc 0 and 0 for fsc 1.
                var cmd = new DirectCommand()
                    {
                        DestinationId = (fsc == 0) ? (byte)1 : (byte)0
                    };

                cmd.MeasureNoiseHF(p, (byte)channel, mMeasureDuration);

                NoiseLevel mr = null;
                bool validNoise = false;
                bool validIdentity = false;
                try
                {
                    mr = mDevice.CommunicationManager.SendAndReceive<NoiseLevel>(cmd, 30000, retryHandler);
                    // A reply counts only if it names the parent that was asked; for any other
                    // reply, 0 is stored instead of its value.
                    validIdentity = (mr.FieldId == (LogId)p.Id);
                    // A reply with the right identity but NoiseValueOK false still stores its
                    // value, yet makes the method return false.
                    validNoise = (validIdentity && mr.NoiseValueOK);
                }
                catch (Exception e)
                {
                    // A timeout or a NAK leaves both flags false, so 0 is stored for this column,
                    // and UpdateAverage then leaves it out. Any other exception is passed on to
                    // Start.
                    if ((e is TimeoutException) || (e is AckCodeException))
                    {
                        // swallow: 
                        // - this command just says to retry later
                        // - no events will be logged
                        validIdentity = false;
                        validNoise = false;
                    }
                    else
                        throw;
                }

                sbyte noise = (validIdentity) ? (sbyte)mr.FieldNoiseValue : (sbyte)0;
                // The value is stored before the event is raised, so handlers that read the row
                // see the new value and the new average.
                mMeasurements[p][fsc].SetNoiseValue(mCurrentIndex, noise);
                if (this.NoiseMeasurement != null)
                    this.NoiseMeasurement(p, fsc, mCurrentIndex, noise);

                return validNoise;
            }
            catch (CommunicationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the noise measurement.
        /// </summary>
        public void Start()
        {
            try
            {
                // Runs on the calling thread and returns only after an abort, a disconnect or an
                // error.
                MeasurementLoop();
            }
            catch (Exception e)
            {
                // Communication, cancel and timeout errors end the run quietly; only a user cancel
                // is not shown as an error. Any other exception is rethrown.
                if (e is CommunicationException ||
                    e is OperationCanceledException ||
                    e is TimeoutException)
                {
                    // swallow
                    if (!(e is Analyzer.UserCanceledException))
                        mProgressReceiver.ShowError(e.Message);
                }
                else
                    throw;
            }
        }


        /// <summary>
        /// The list holds references to the live row objects, so values stored later show up
        /// through it.
        /// </summary>
        public SortableBindingList<NoiseMeasurementData> GetMeasurementData()
        {
            var rv = new SortableBindingList<NoiseMeasurementData>();
            foreach (var noiseMeasurementPerDevice in mMeasurements.Values)
            {
                foreach (var measurementData in noiseMeasurementPerDevice.Values)
                {
                    rv.Add(measurementData);
                }
                
            }

            return rv;
        }

        public void SetMeasureDuration(byte duration)
        {
            // Values outside 1..10 are ignored without notice; the next MeasureNoiseHF command
            // uses the stored value.
            if (1 <= duration && duration <= 10)
            {
                this.mMeasureDuration = duration;
            }
        }

        /// <summary>
        /// Zeroes every row but keeps the table and the rows' Enabled state; the next pass keeps
        /// writing at the current column.
        /// </summary>
        public void ClearMeasurementData()
        {
            foreach (var noiseMeasurementPerDevice in mMeasurements.Values)
            {
                foreach (var measurementData in noiseMeasurementPerDevice.Values)
                {
                    measurementData.Clear();
                }
            }
        }
    }
}
