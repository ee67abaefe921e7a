using System.Windows.Forms;

namespace TELVENIA.GUI
{
    /// <summary>
    /// DataGridViewColumn whose cells are all of type <typeparamref name="TCell"/>.
    /// </summary>
    public class CustomCellColumn<TCell> : DataGridViewColumn where TCell : DataGridViewCell, new()
    {
        public CustomCellColumn() : base(new TCell()) { }
    }
}
