using System.Linq;
using QuaraTro.Utilities;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// A service command whose DestinationId selects the function: 9 reads the project EEPROM
    /// ([address u32][count], answered by [address u32][count][data]), 10 writes it
    /// ([address u32][count][data]), others reset parts of the central. With two ids it resets the
    /// start-up state of those components ([first][last]).
    /// </summary>
    [CommandCode(0x27)]
    public sealed class ResetStartup : Frame
    {
        public ResetStartup()
        {
        }

        public ResetStartup(LogId first, LogId last)
        {
            Payload = new byte[] { (byte)first, (byte)last };
        }

        public override string Name
        {
            get { return Strings.CommandNameResetStartup; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} ({1}) {2}", Name, DestinationId, Converter.Bytes2HexStr(Payload, true));
        }
    }
}
