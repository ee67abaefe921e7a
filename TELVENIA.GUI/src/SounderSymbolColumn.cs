/*
 * Defines a grid column whose cells are SounderSymbolCell, with its default null value cleared.
 */
namespace TELVENIA.GUI {
    using System.Windows.Forms;

    public class SounderSymbolColumn : CustomCellColumn<SounderSymbolCell> {
        public SounderSymbolColumn() {
            DefaultCellStyle.NullValue = null;
        }
    }
}
