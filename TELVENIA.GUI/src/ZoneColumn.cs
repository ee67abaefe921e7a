using System;
using System.Windows.Forms;

namespace TELVENIA.GUI
{
    public class ZoneColumn : DataGridViewComboBoxColumn
    {
        /// <summary>
        /// Mono's DataGridViewComboBoxColumn constructor sets its own combo box template through
        /// the setter below; only the templates set after it must be ZoneCells.
        /// </summary>
        bool _constructed;

        public ZoneColumn()
        {
            _constructed = true;
            // Goes through the overridden setter, so the column starts with a ZoneCell template.
            CellTemplate = new ZoneCell();
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Rejects null and any cell that is not a ZoneCell, so every cell the column
                // creates can hide itself when there is no zone.
                if (_constructed && (value == null || !(value is ZoneCell)))
                {
                    string msg = string.Format("This column may only contain cells of type {0}!", typeof(ZoneCell).Name);
                    throw new ArgumentException(msg);
                }
                base.CellTemplate = value;
            }
        }
    }
}
