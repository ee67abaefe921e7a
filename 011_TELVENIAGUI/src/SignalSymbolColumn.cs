using System.Windows.Forms;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types.SignalQuality;

namespace TELVENIA.GUI
{
    /// <summary>
    /// DataGridViewColumn that has a SignalSymbolCell as CellType.
    /// </summary>
    public class SignalSymbolColumn : CustomCellColumn<SignalSymbolCell>
    {
    }
}
