/*
 * Reads the parameter write acknowledgement (code 0x8c): byte 0 is the parameter id and the
 * remaining bytes are its data, with 0xff and an empty array returned when those bytes are absent.
 */
using System.Linq;

namespace TELVENIA.Device.Connection.Commands
{
	[CommandCode(0x8c)]
	public sealed class ParameterWriteAck : Frame
	{
		public ParameterWriteAck()
		{
		}

		public byte FieldId
		{
			get { return Payload.Length < 1 ? (byte)0xff : Payload[0]; }
		}

		public byte[] FieldData
		{
			get { return Payload.Length < 2 ? new byte[0] : Payload.Skip(1).ToArray(); }
		}

		public override string Name
		{
			get { return "ParameterWriteAck"; }
		}

		public override string Decode(Base device)
		{
			return string.Format("{0} for {1}", Name, FieldId);
		}
	}
}
