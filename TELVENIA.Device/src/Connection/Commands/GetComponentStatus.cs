/*
 * Builds the one-byte status request for a component and reads the central's answer, which carries
 * four status bytes after the id. The same class serves both directions, and the payload length
 * tells them apart.
 */
using System.Collections.Generic;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Request: [id]; the central answers [id][ComponentStatus, 32 bits little-endian].
    /// </summary>
    [CommandCode(0x13)]
    public sealed class GetComponentStatus : Frame
    {
        public GetComponentStatus()
        {
        }

        public GetComponentStatus(LogId id)
        {
            Payload = new byte[] { (byte)id };
        }

        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
        }

        public ComponentStatus FieldStatus
        {
            // Copies bytes 1 to 4 into their own array for the ComponentStatus conversion.
            // GetRange throws when the payload is shorter than 5 bytes, as a request is.
            get { return (ComponentStatus)new List<byte>(Payload).GetRange(1, 4).ToArray(); }
        }

        public override string Name
        {
            get { return Strings.CommandNameGetComponentStatus; }
        }

        public override string Decode(Base device)
        {
            // A request carries only the id, so the status is left out rather than read past the
            // end.
            if (Payload.Length < 5)
                return string.Format("{0} - {1}", Name, FormatId(FieldLogId));
            return string.Format("{0} - {1}: {2}", Name, FormatId(FieldLogId), FieldStatus);
        }
    }
}
