/*
 * Shows an event log entry's direction as an icon in a DataGridView image cell. When the cell
 * value is a DirectionEnum, it draws the matching resource image for Received, Sent or Status into
 * a new 21×21 bitmap and returns that bitmap as the formatted value. Any other value is left to
 * the base image cell's formatting.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace TELVENIA.GUI
{
    public class EventLogDirectionCell : DataGridViewImageCell
    {
        public EventLogDirectionCell()
        {
            // Normal layout shows the returned bitmap at its own 21×21 size instead of stretching
            // it to the cell.
            this.ImageLayout = DataGridViewImageCellLayout.Normal;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Null values and values of any other type skip the icon drawing and keep the standard
            // image-cell behaviour.
            if ((value == null) || !(value is Device.EventLogV3.EventLogEntryBase.DirectionEnum))
                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);

            Device.EventLogV3.EventLogEntryBase.DirectionEnum val = (Device.EventLogV3.EventLogEntryBase.DirectionEnum)value;

            // A new bitmap is created on every formatting call, and each resource image is scaled
            // into its full 21×21 area.
            Bitmap bm = new Bitmap(21, 21);

            using (Graphics g = Graphics.FromImage(bm))
            {
                switch (val)
                {
                    case Device.EventLogV3.EventLogEntryBase.DirectionEnum.Received:
                        g.DrawImage(Properties.Resources.EventLogDirectionReceived, 0, 0, 21, 21);
                        break;
                    case Device.EventLogV3.EventLogEntryBase.DirectionEnum.Sent:
                        g.DrawImage(Properties.Resources.EventLogDirectionSent, 0, 0, 21, 21);
                        break;
                    case Device.EventLogV3.EventLogEntryBase.DirectionEnum.Status:
                        g.DrawImage(Properties.Resources.EventLogDirectionStatus, 0, 0, 21, 21);
                        break;
                    default:
                        // default: draw nothing
                        g.FillRectangle(Brushes.Transparent, 0, 0, 21, 21);
                        break;
                }
            }

            return bm;
        }
    }
}
