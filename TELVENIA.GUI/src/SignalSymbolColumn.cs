using System.Windows.Forms;
using TELVENIA.Device.Parameter.RadioNetwork;

namespace TELVENIA.GUI
{
    /// <summary>
    /// DataGridViewColumn that has a SignalSymbolCell as CellType.
    /// </summary>
    public class SignalSymbolColumn : CustomCellColumn<SignalSymbolCell>
    {
    }
}
