using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TypeCode = TELVENIA.Device.Types.TypeCode;

namespace TELVENIA.Device
{
    /// <summary>
    /// Registers components with the central: switches the central into register mode, answers
    /// each register request it forwards with an acceptance (the logical id given to the
    /// component), waits for the component's Register frame and adds the component to the
    /// project. Runs on its own thread until StopRegistering; the central then goes back to the
    /// state it had before, and the last state reported is Successful (ModeStopped when the
    /// switch back failed).
    /// </summary>
    public class ComponentRegistering : IDisposable
    {
        private const int RegisterAnswerTimeout = 15000;

        private readonly CommunicationManager mCommManager;
        private readonly Base mDevice;
        private readonly IInvokeHandler mInvokeHandler;
        private Thread mThread;
        private volatile bool mStop;
        private volatile bool mDisposed;

        public delegate void StateChangedHandler(ComponentRegisterState state);
        public delegate void ComponentRegisteredHandler(Component component, bool overwritten);
        public delegate bool ConfirmOverwriteHandler(Component component);
        public delegate void ErrorMessageHandler(string message);

        public event StateChangedHandler StateChanged;
        public event ComponentRegisteredHandler ComponentRegistered;
        /// <summary>
        /// Asked when the requesting unit is already in the project (same physical id); without
        /// a handler the registration is renewed.
        /// </summary>
        public event ConfirmOverwriteHandler ConfirmOverwrite;
        public event ErrorMessageHandler ErrorMessage;

        public ComponentRegistering(CommunicationManager commManager, Base device, IInvokeHandler invokeHandler)
        {
            mCommManager = commManager;
            mDevice = device;
            mInvokeHandler = invokeHandler;
            State = ComponentRegisterState.ModeStopped;
        }

        public ComponentRegisterState State { get; private set; }

        /// <summary>
        /// When set, the central registers the unit under this type instead of the one it reports;
        /// the component handed on keeps the reported type, for the caller to compare.
        /// </summary>
        public TypeCodes.Components? ForcedType { get; set; }

        /// <summary>
        /// The logical id a component gets when ForceLogicalID is set.
        /// </summary>
        public LogId NewLogicalID { get; set; }

        public bool ForceLogicalID { get; set; }

        /// <summary>
        /// The zone of newly registered components (null: none).
        /// </summary>
        public Zone NewZone { get; set; }

        /// <summary>
        /// Leave register mode after the first component has been registered.
        /// </summary>
        public bool StopAfterSuccess { get; set; }

        public void StartRegistering()
        {
            if (mThread != null && mThread.IsAlive)
                return;
            mStop = false;
            mThread = new Thread(Run) { IsBackground = true, Name = "ComponentRegistering" };
            mThread.Start();
        }

        public void StopRegistering()
        {
            mStop = true;
        }

        public void Dispose()
        {
            mDisposed = true;
            mStop = true;
        }

        private void SetState(ComponentRegisterState state)
        {
            State = state;
            if (!mDisposed && StateChanged != null)
                StateChanged(state);
        }

        private void RaiseError(string message)
        {
            if (!mDisposed && ErrorMessage != null)
                ErrorMessage(message);
        }

        private void Run()
        {
            OperationalStatusValue lastState = mDevice.State.GetCleanStatus() & ~OperationalStatusValue.Registering;
            var requests = new ReceiveQueueHandler(mCommManager, new List<Type> { typeof(RegisterRequest) });
            try
            {
                SetState(ComponentRegisterState.ModeStarting);
                try
                {
                    mCommManager.WaitForStateChange(lastState | OperationalStatusValue.Registering);
                }
                catch (Exception ex)
                {
                    if (!(ex is CommunicationException || ex is TimeoutException || ex is AckCodeException))
                        throw;
                    RaiseError(string.Format(Strings.RegisterFailedToSwitchModeFormat, OperationalStatusValue.Registering.GetStatusText()));
                    SetState(ComponentRegisterState.ModeStopped);
                    return;
                }
                SetState(ComponentRegisterState.ModeStarted);

                while (!mStop)
                {
                    if (!requests.ReceivedEvent.WaitOne(100))
                        continue;
                    foreach (RegisterRequest request in requests.DequeueAll().Cast<RegisterRequest>())
                    {
                        if (mStop)
                            break;
                        if (HandleRequest(request) && StopAfterSuccess)
                            mStop = true;
                    }
                }
            }
            finally
            {
                // The queue stays subscribed until it is collected; from here on it takes nothing.
                requests.ChangeTypes(new List<Type>());
            }

            SetState(ComponentRegisterState.ModeStopping);
            try
            {
                mCommManager.WaitForStateChange(lastState);
                SetState(ComponentRegisterState.Successful);
            }
            catch (Exception ex)
            {
                if (!(ex is CommunicationException || ex is TimeoutException || ex is AckCodeException))
                    throw;
                RaiseError(string.Format(Strings.RegisterFailedToSwitchModeFormat, lastState.GetStatusText()));
                SetState(ComponentRegisterState.ModeStopped);
            }
        }

        /// <summary>
        /// Accepts one request and adds the component to the project; false when it was refused or
        /// the component did not answer.
        /// </summary>
        private bool HandleRequest(RegisterRequest request)
        {
            SetState(ComponentRegisterState.ReceivedRequest);

            uint physicalId = request.FieldPhysicalId;
            TypeCode typeCode = request.FieldTypeCode;
            TypeCode acceptedType = ForcedType.HasValue ? new TypeCode(ForcedType.Value, typeCode.Flags) : typeCode;

            Component existing = mDevice.Components.FirstOrDefault(c => c.PhysicalId == physicalId && !(c is CentralComponent));
            bool overwrite = existing != null;
            if (overwrite && ConfirmOverwrite != null && !ConfirmOverwrite(existing))
                return false;

            var data = new ComponentData
            {
                Config = ComponentConfig.Flags.Registered,
                AlarmGroups = AGroups.All,
                AlarmGroupsCentral = AGroups.All,
                TypeCode = typeCode,
                PhysicalId = physicalId,
                Zone = NewZone != null ? (Types.Zone)NewZone : (Types.Zone)(byte)0,
                Priority = (ushort)0,
            };

            // A new component, with the parent the request came through (the central otherwise).
            Component component = existing;
            if (!overwrite)
            {
                IParent parent = mDevice.CentralParent;
                if (request.HasParent && mDevice.Components[request.FieldParentId] is IParent)
                    parent = (IParent)mDevice.Components[request.FieldParentId];
                component = Component.Create(mDevice, data, 0, null, null, null, parent);
            }

            LogId id = overwrite ? (LogId)existing.Id : ForceLogicalID ? NewLogicalID : FreeId(component is Repeater);
            if (id == null)
            {
                RaiseError(Strings.ErrorMaximumParticipantsReached);
                return false;
            }

            SetState(overwrite ? ComponentRegisterState.SentAcceptedOverwrite : ComponentRegisterState.SentAcceptedNew);
            Register answer;
            try
            {
                answer = mCommManager.SendAndReceive<Register>(new RegisterAccepted(physicalId, id, acceptedType), RegisterAnswerTimeout, new RetryHandlerNever());
            }
            catch (Exception ex)
            {
                if (!(ex is CommunicationException || ex is TimeoutException || ex is AckCodeException))
                    throw;
                SetState(ComponentRegisterState.ReceivedAckFailed);
                RaiseError(Strings.ErrorTimeoutRegisterAccepted);
                return false;
            }
            if (answer.FieldPhysicalId != physicalId || answer.FieldId != id)
            {
                SetState(ComponentRegisterState.ReceivedAckFailed);
                RaiseError(Strings.ErrorRegisterPhysIdMismatch);
                return false;
            }
            SetState(ComponentRegisterState.ReceivedAckOk);

            if (!overwrite)
            {
                component.Id = (byte)id;
                // A forced id that is taken is the caller's to settle (e.g. a replacement keeps the
                // old component and takes over the new serial number).
                try
                {
                    if (!mDevice.Components.Contains(id))
                        mInvokeHandler.Invoke(new Action(() => mDevice.Components.Add(component)));
                }
                catch (InvalidOperationException ex)
                {
                    // The project is full (ComponentList refuses more components or repeaters).
                    RaiseError(ex.Message);
                    return false;
                }
            }
            else
            {
                mInvokeHandler.Invoke(new Action(() => existing.Config = data.Config));
            }

            if (!mDisposed && ComponentRegistered != null)
                ComponentRegistered(component, overwrite);
            return true;
        }

        /// <summary>
        /// The lowest free logical id: repeaters 129..254, other components 1..128.
        /// </summary>
        private LogId FreeId(bool repeater)
        {
            int first = repeater ? 129 : 1;
            int last = repeater ? 254 : 128;
            for (int i = first; i <= last; i++)
            {
                if (!mDevice.Components.Contains((LogId)(byte)i))
                    return (LogId)(byte)i;
            }
            return null;
        }
    }
}
