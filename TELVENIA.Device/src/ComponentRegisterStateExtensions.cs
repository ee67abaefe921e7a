/*
 * Maps ComponentRegisterState values to display texts taken from the Strings class, as an
 * extension method that can be called on any such value.
 */
namespace TELVENIA.Device
{
    public static class ComponentRegisterStateExtensions
    {
        /// <summary>
        /// Gets the formatted string representation of a component register state value.
        /// </summary>
        /// <param name="a_state">The component register state value.</param>
        /// <returns>The formatted string representation.</returns>
        public static string ToFormattedString(this ComponentRegisterState a_state)
        {
            // Twelve values have their own case. Some keys differ from the value name:
            // SentAcceptedNew maps to RegisterAccepted and ModeStopped maps to RegisterStopped.
            // Any other value, including a newly added member or an undefined cast, falls to
            // default and shows Strings.Unknown until a case is added for it.
            switch (a_state)
            {
                case ComponentRegisterState.ModeStarting:
                    return Strings.RegisterModeStarting;

                case ComponentRegisterState.ModeStarted:
                    return Strings.RegisterModeStarted;

                case ComponentRegisterState.ReceivedRequest:
                    return Strings.RegisterReceivedRequest;

                case ComponentRegisterState.SentAcceptedNew:
                    return Strings.RegisterAccepted;

                case ComponentRegisterState.SentAcceptedOverwrite:
                    return Strings.RegisterAcceptedOverwrite;

                case ComponentRegisterState.ReceivedAckOk:
                    return Strings.RegisterReceivedAckOk;

                case ComponentRegisterState.ReceivedAckFailed:
                    return Strings.RegisterReceivedAckFailed;

                case ComponentRegisterState.WaitForIomData:
                    return Strings.RegisterWaitForIomData;

                case ComponentRegisterState.ModeStopping:
                    return Strings.RegisterModeStopping;

                case ComponentRegisterState.ModeStopped:
                    return Strings.RegisterStopped;

                case ComponentRegisterState.ModeDialog:
                    return Strings.RegisterModeDialog;

                case ComponentRegisterState.Successful:
                    return Strings.RegisterSuccessful;

                default:
                    return Strings.Unknown;
            }
        }
    }
}
