/*
 * Draws one of four 21-pixel signal icons into a data grid image cell. The icon follows the signal
 * class that a SignalNoisePair reports for the device's low and mid signal-noise difference
 * thresholds.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using System.ComponentModel;


using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.GUI.Properties;

using TELVENIA.Device.Types;

namespace TELVENIA.GUI
{
    /// <summary>
    /// DataGridViewCell that will show Icons according to the signal quality of a <see cref="SignalNoisePair"/>.
    /// </summary>
    public class SignalSymbolCell : DataGridViewImageCell
    {
        public SignalSymbolCell()
        {
            // Normal layout shows the 21x21 bitmap at its own size instead of stretching it to the
            // cell.
            ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Normal;
            DoDraw = true;
        }

        /// <summary>
        /// Builds a new bitmap on every call. Values that are not a SignalNoisePair, including
        /// null, get the None icon. The thresholds are read again from the device parameters each
        /// time, so changed settings show at the next repaint.
        /// </summary>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            SignalNoisePair.SignalClass signalClass = SignalNoisePair.SignalClass.None;
            if (value is SignalNoisePair)
            {
                SignalNoisePair current = (SignalNoisePair)value;
                var parameters = Program.DataManager.Device.Parameters;
                int minimumDifferenceLow = parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
                int minimumDifferenceMid = parameters.GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;

                signalClass = current.GetSignalClass(minimumDifferenceLow, minimumDifferenceMid);
            }

            Bitmap image = new Bitmap(21, 21);
            // With DoDraw false the cell still returns the bitmap, but leaves it blank, so no icon
            // appears.
            if (DoDraw)
            {
                using (Graphics gfx = Graphics.FromImage(image))
                {
                    switch (signalClass)
                    {
                        case SignalNoisePair.SignalClass.None:
                            gfx.DrawImage(Resources.SignalIconNone, 0, 0, 21, 21);
                            break;
                        case SignalNoisePair.SignalClass.Low:
                            gfx.DrawImage(Resources.SignalIconLow, 0, 0, 21, 21);
                            break;
                        case SignalNoisePair.SignalClass.Mid:
                            gfx.DrawImage(Resources.SignalIconMid, 0, 0, 21, 21);
                            break;
                        case SignalNoisePair.SignalClass.High:
                            gfx.DrawImage(Resources.SignalIconHigh, 0, 0, 21, 21);
                            break;
                        // A class outside the four handled ones stops formatting with an exception
                        // instead of drawing an empty icon.
                        default:
                            throw new InvalidOperationException();
                    }
                }
            }
            return image;
        }

        public bool DoDraw { get; set; }

    }
}
