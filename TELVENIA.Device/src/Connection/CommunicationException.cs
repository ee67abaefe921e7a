using System;

namespace TELVENIA.Device.Connection
{
    /// <summary>
    /// A failure of the link to the central unit (closed stream, lost connection, refused state).
    /// </summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message)
            : base(message)
        {
        }
    }
}
