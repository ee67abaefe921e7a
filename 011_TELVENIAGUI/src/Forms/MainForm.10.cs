using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.Localization;
using QuaraTro.OEM;
using QuaraTro.OEM.Data;
using QuaraTro.OEM.SubWindows;
using QuaraTro.Product;
using QuaraTro.Properties;
using QuaraTro.Utilities;
using QuaraTro.Utilities.ApplicationSettings;
using QuaraTro.Utilities.Debugging;
using QuaraTro.Utilities.Shared;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Connection.Events;
using TELVENIA.Device.Connection.Modbus;
using TELVENIA.Device.Connection.WF3X;
using TELVENIA.Device.Converters;
using TELVENIA.Device.Exceptions;
using TELVENIA.Device.Localization;
using TELVENIA.Device.Protocol;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Actions;
using TELVENIA.GUI.Forms.Alarm_Log_Filter;
using TELVENIA.GUI.WSN;
using Timer = System.Timers.Timer;



namespace TELVENIA.GUI.Forms
{
    public partial class MainForm : Form, IInvokeHandler
    {

        private static readonly Color AlarmColor        = Color.FromArgb(255, 180, 180);
        private static readonly Color FaultColor        = Color.FromArgb(255, 255, 128);
        private static readonly Color WarningColor      = Color.FromArgb(192, 224, 255);
        private static readonly Color InfoColor         = Color.FromArgb(100, 200, 70);
        private static readonly Color ShutdownColor     = Color.FromArgb(192, 192, 192);
        private static readonly Color BatteryEmptyColor = Color.FromArgb(180, 220, 255);

        private static readonly Color DisabledBackColor = Color.FromArgb(223, 223, 223);
        private static readonly Color DisabledTextColor = Color.FromArgb(95, 95, 95);

        #region IInvokeHandler Members

        Object IInvokeHandler.Invoke(Delegate a)
        {
            return Invoke(a);
        }

        IAsyncResult IInvokeHandler.BeginInvoke(Delegate a)
        {
            return BeginInvoke(a);
        }

        #endregion

        private delegate void CommunicationFunc();

        /// <summary>
        /// Sends a transceiver-mode frame to destinations 1 to 4, then waits and switches the
        /// operational status to radio mode 0.
        /// </summary>
        private void fwf_DoWork(object sender, FunctionWaitForm.FunctionWaitEventArgs e)
        {
            QuaraTro.Controls.FunctionWaitForm fwf = (QuaraTro.Controls.FunctionWaitForm)sender;
            try
            {
                // The byte loop counter ends at 5, well inside the byte range.
                for (byte i = 1; i <= 4; i++)
                {

                    TransceiverMode frame = new TransceiverMode { DestinationId = i };

                    TransceiverMode tm = frame;
                    tm.Payload = new byte[] { 102, 2, 0x00 };
                    // Each send waits up to 10000 ms with up to 3 retries 2000 ms apart; a timeout
                    // or ack error stops the remaining destinations but is not fatal.
                    _commManager.Send(frame, 10000, new RetryHandlerLimited(3, 2000));
                }
            }
            catch (Exception ex)
            {
                if (ex is System.TimeoutException || ex is TELVENIA.Device.Connection.AckCodeException)
                {
                    this.ShowMessageBox("Oopsie - a timeout occurred while switching out of logging mode.",
                                        Global.Get().FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Hand);
                }
                else
                {
                    throw;
                }
            }

            // Runs even after a timeout, so the state change below is attempted regardless of how
            // many transceivers acknowledged.
            Thread.Sleep(20000);

            _debugDiskLogger.IncludeDateInFilename = false;
            // Starts from the clean state and only changes the radio-mode bits: RadioMode1
            // cleared, RadioMode0 set, every other flag kept.
            OperationalStatusValue state = _stateManager.CleanState;

            state &= ~OperationalStatusValue.RadioMode1;
            state |= OperationalStatusValue.RadioMode0;
            var osCommand = new OperationalStatus(state);

            // StateChangeWaitForm is a form, so it is created and started on the wait form's UI
            // thread instead of this worker.
            fwf.Invoke((MethodInvoker)delegate
            {
                StateChangeWaitForm swWaitForm = new StateChangeWaitForm(_stateManager, osCommand, state);
                swWaitForm.Start(fwf);
            });
        }

        private static bool IsValidSRD(Component c)
        {
            // Only reachable, not shut down SRD4000 components are awaited for an answer.
            return c.Reachable && c is TELVENIA.Device.Components.SRD4000 && !c.Shutdown;
        }

        private static string OrderByComponentName(Component c)
        {
            return c.FullName;
        }

        private static int SortByRow(LogId a, LogId b)
        {
            // Three-way comparison for List.Sort; equal ids give 0.
            return a == b ? 0 : a < b ? -1 : 1;
        }

        private static bool IsReachableComponent(Component c)
        {
            return c.Reachable && !c.Shutdown;
        }

        private static string OrderByFullName(Component c)
        {
            return c.FullName;
        }

        private static int SortById(LogId a, LogId b)
        {
            return a == b ? 0 : a < b ? -1 : 1;
        }

        private void fwfComponentValues_DoWork(object sender, FunctionWaitForm.FunctionWaitEventArgs e)
        {
            var findComponents = e.Argument as SearchForComponentsEventArgs;
            var expected       = findComponents.Components.Where(IsValidSRD).OrderBy(OrderByComponentName).ToList();
            var results        = new Dictionary<LogId, ComponentValueCollector.ComponentValueSet>();

            // Runs on the communication thread for every received frame while registered; results
            // and expected are shared with this method's body. Returning Handled only once every
            // expected SRD has answered.
            var evaluator = new FrameEvaluator((cm, frame) =>
            {
                if (frame is SetComponentValueV2)
                {
                    var scvframe = frame as SetComponentValueV2;
                    
                    // Sensor data
                    if (scvframe.FieldComponentValueType == SetComponentValueV2.ComponentValueType.SensorData && (scvframe).Payload.Length >= 5)
                    {
                        var compId = scvframe.FieldSourceId;
                        ComponentValueCollector.ComponentValueSet cv;
                        if (results.ContainsKey(compId))
                        {
                            cv = results[compId];
                        }
                        else
                        {
                            // Frames from a source not in the device's component list are ignored,
                            // so results only ever holds known components.
                            if (!_device.Components.Contains(compId)) { return FrameEvaluatorResult.NotHandled; } // Skip if not in device list
                            Component c = _device.Components[compId];
                            cv = new ComponentValueCollector.ComponentValueSet(c);
                            results.Add(cv.Component.Id, cv);
                        }
                        cv.SmokePercent       = scvframe.FieldSensorDataSRDSmokePercent;
                        cv.Temperature        = scvframe.FieldSensorDataSRDTemperatureCelsius;
                        cv.Pollution          = scvframe.FieldSensorDataSRDPollutionPercent;
                        cv.HasSRDValues       = true;
                        // Removing by id is harmless for repeat answers or for ids never expected;
                        // a component answering twice just overwrites its readings.
                        expected.RemoveAll(c => c.Id == scvframe.FieldSourceId);
                        
                        if (expected.Count == 0)
                        {
                            return FrameEvaluatorResult.Handled;
                        }
                    }
                }

                return FrameEvaluatorResult.NotHandled;
            });

            // The evaluator must be registered before any request goes out, or replies arriving
            // during the first Send_wait_end_2 would be missed. The finally below always
            // unregisters it, including on rethrown errors.
            _commManager.AddReceiveFrameEvaluator(evaluator);
            try
            {
                // Requests are sent in groups of at most 8 reachable components; for example 19
                // reachable components go out as 8, 8 and a final 3. The broadcast targets every
                // reachable component, while expected holds only reachable, not shut down SRD4000
                // units.
                List<Component> broadcastList = new List<Component>();
                foreach (Component component in _device.Components)
                {
                    if (component.Reachable)
                    {
                        broadcastList.Add(component);
                        if (broadcastList.Count == 8)
                        {
                            _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                            broadcastList.Clear();
                        }
                    }
                }

                // Sends the remaining partial group; skipped when the count was an exact multiple
                // of 8 or nothing was reachable.
                if (broadcastList.Count > 0)
                {
                    _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                    broadcastList.Clear();
                }
            }
            catch (Exception ex)
            {
                // Only timeouts and ack-code errors are tolerated; any other failure propagates to
                // the caller.
                if (!(ex is TimeoutException || ex is AckCodeException))
                {
                    throw;
                }
                // Gives up with a message and null results when nothing came back or nothing is
                // still outstanding; otherwise falls through so partial readings are still
                // returned.
                if (!expected.Any() || !results.Any())
                {
                    _debugDiskLogger.WriteLine(ex.Message);
                    Trace.WriteLine(ex.Message);
                    this.ShowMessageBox(Strings.Txt_Dlg_NoEvents_Message, Global.Get().FullName, MessageBoxIcon.Stop);
                    e.Results = null;
                    _activityLog.EndTask();
                    return;
                }
            }
            finally
            {
                _commManager.RemoveReceiveFrameEvaluator(evaluator);
            }

            // Reached also after a tolerated timeout, so results may cover only some of the
            // expected components.
            e.Results = results;
        }

        /// <summary>
        /// Same request pattern as fwfComponentValues_DoWork, but collects version, features and
        /// alarm groups from Version frames instead of sensor data.
        /// </summary>
        private void fwfComponentVersion_DoWork(object sender, FunctionWaitForm.FunctionWaitEventArgs e)
        {
            var findComponents          = e.Argument as SearchForComponentsEventArgs;
            var _findComponents         = findComponents.Components.Where(IsValidSRD).OrderBy(OrderByComponentName).ToList();
            // expected is the same list instance as _findComponents, so RemoveAll in the evaluator
            // shrinks both.
            var expected                = _findComponents;
            var results                 = new Dictionary<LogId, ComponentValueCollector.ComponentValueSet>();

            var evaluator = new FrameEvaluator((cm, frame) =>
            {
                if (frame is SetComponentValueV2)
                {
                    var scvframe = frame as SetComponentValueV2;
                    // Version
                    if (scvframe.FieldComponentValueType == SetComponentValueV2.ComponentValueType.Version)
                    {
                        var compId = scvframe.FieldSourceId;

                        ComponentValueCollector.ComponentValueSet cv;
                        if (results.ContainsKey(compId))
                        {
                            cv = results[compId];
                        }
                        else
                        {
                            if (!_device.Components.Contains(compId)) { return FrameEvaluatorResult.NotHandled; } // Skip if not in device list
                            Component c = _device.Components[compId];
                            cv = new ComponentValueCollector.ComponentValueSet(c);
                            results.Add(cv.Component.Id, cv);
                        }
                        cv.SoftwareVersion = scvframe.FieldVersion;
                        cv.Features = scvframe.FieldFeatures;
                        cv.AlarmGroups = scvframe.FieldAGroups;
                        cv.HasVersion = true;
                        expected.RemoveAll(c => c.Id == scvframe.FieldSourceId);
                        
                        if (expected.Count == 0)
                        {
                            return FrameEvaluatorResult.Handled;
                        }
                    }
                }

                return FrameEvaluatorResult.NotHandled;
            });

            // Registered before sending and removed in finally, for the same reason as in the
            // sensor-value request.
            _commManager.AddReceiveFrameEvaluator(evaluator);
            try
            {
                List<Component> broadcastList = new List<Component>();
                foreach (Component component in _device.Components)
                {
                    if (component.Reachable)
                    {
                        broadcastList.Add(component);
                        if (broadcastList.Count == 8)
                        {
                            _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                            broadcastList.Clear();
                        }
                    }
                }

                if (broadcastList.Count > 0)
                {
                    _commManager.Send_wait_end_2(new GetComponentValue(broadcastList), broadcastList, 10000);
                    broadcastList.Clear();
                }
            }
            catch (Exception ex)
            {
                if (!(ex is TimeoutException || ex is AckCodeException))
                {
                    throw;
                }
                // Same give-up rule as for sensor values: stop with null results only when nothing
                // answered or nothing is outstanding.
                if (!expected.Any() || !results.Any())
                {
                    _debugDiskLogger.WriteLine(ex.Message);
                    Trace.WriteLine(ex.Message);
                    this.ShowMessageBox(Strings.Txt_Dlg_NoEvents_Message, Global.Get().FullName, MessageBoxIcon.Stop);
                    e.Results = null;
                    _activityLog.EndTask();
                    return;
                }
            }
            finally
            {
                _commManager.RemoveReceiveFrameEvaluator(evaluator);
            }

            e.Results = results;
        }
   }
   
}
