/*
 * Exception for a non-Ok acknowledge code. The message is the localized name of the code, and Code
 * keeps the raw value so callers can act on it.
 */
using System;

namespace TELVENIA.Device.Connection
{
    /// <summary>
    /// The central answered a frame with an acknowledge code other than Ok.
    /// </summary>
    public class AckCodeException : Exception
    {
        public AckCodeException(AckCode code)
            : base(GetAckCodeName(code))
        {
            Code = code;
        }

        public AckCode Code { get; private set; }

        public static string GetAckCodeName(AckCode code)
        {
            switch (code)
            {
                case AckCode.Ok: return Strings.AckCodeOk;
                case AckCode.Timeout: return Strings.AckCodeTimeout;
                case AckCode.CSumError: return Strings.AckCodeCSumError;
                case AckCode.Busy: return Strings.AckCodeBusy;
                case AckCode.Error: return Strings.AckCodeError;
                case AckCode.XOFF: return Strings.AckCodeXOFF;
                case AckCode.XON: return Strings.AckCodeXON;
                case AckCode.Disconnected: return Strings.AckCodeDisconnected;
                // Any value outside the listed codes, such as a byte the enum does not define,
                // gets the generic unknown text instead of throwing.
                default: return Strings.AckCodeUnknown;
            }
        }
    }
}
