/*
 * Builds and reads the connect frame with command code 0x02. A payload of more than two bytes is
 * read as the long form: a little-endian PIN, a monitored flag and a connection type. A payload of
 * two bytes or fewer is read as the short form: a PIN-ok flag and a connection type. The
 * parameterised constructor always builds the long form with type PC.
 */
using System.Collections.Generic;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Connection.Commands
{
	[CommandCode(0x02)]
	public sealed class Connect : Frame
    {
		public enum ConnectionType
		{
			Unknown = 0,
			PC = 0x01,
			Server = 0x02,
			Monitor = 0x03
		}

		public static string GetConnectionTypeName(ConnectionType type)
		{
			switch (type)
			{
				case ConnectionType.PC:
					return Strings.ConnectionTypePCName;
				case ConnectionType.Server:
					return Strings.ConnectionTypeServerName;
				case ConnectionType.Monitor:
					return Strings.ConnectionTypeMonitorName;
				default:
					return Strings.Unknown;
			}
		}

		public Connect()
		{}

		/// <summary>
		/// Payload layout is bytes 0-3 PIN (little-endian), byte 4 monitored as 1 or 0, byte 5
		/// connection type; PIN 1234 gives D2 04 00 00.
		/// </summary>
		public Connect(uint pin, bool monitored)
		{
			var f = new List<byte>();
			f.AddRange(EndianBitConverter.Little.GetBytes(pin));
			f.Add((byte)(monitored ? 1 : 0));
			f.Add((byte)ConnectionType.PC);
			Payload = f.ToArray();
		}

		public uint FieldPin
		{
			// uint.MaxValue marks the short form, which carries no PIN.
			get { return Payload.Length <= 2 ? uint.MaxValue : EndianBitConverter.Little.ToUInt32(Payload, 0); }
		}

		public bool FieldMonitored
		{
			get { return Payload.Length > 2 && Payload[4] > 0; }
		}

        public bool FieldPinok
        {
            // This is only true for the short form, when byte 0 is non-zero; the long form always
            // reads false.
            get { return Payload.Length>2?false:(Payload[0] != 0x00);}
        }

		public ConnectionType FieldConnectionType
		{
			get
			{
				if (Payload.Length <= 2)
					return FieldPinok ? (ConnectionType)Payload[1] : ConnectionType.PC;
				return (ConnectionType)Payload[5];
			}
		}


		public override string Name
		{
			get { return Strings.CommandNameConnect; }
		}

		public override string Decode(Base device)
		{
			if (Payload.Length <= 2)
            	return string.Format(Strings.FrameConnectFormatCentral, Name, FieldPinok ? "true" : "false", GetConnectionTypeName(FieldConnectionType));
			// The PIN is never written into the decoded text; asterisks are shown instead.
			return string.Format(Strings.FrameConnectFormatPC, Name, "******", FieldMonitored ? "true" : "false", GetConnectionTypeName(FieldConnectionType));
		}
	}
}
