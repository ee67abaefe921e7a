/*
 * Displays the sounder state as an image in a grid cell. An AlarmIndicationStatusEnum value of On
 * or Off maps to the buzzer-on or buzzer-off resource, and every other value, including null, maps
 * to a shared 1×1 blank bitmap.
 */
namespace TELVENIA.GUI {
    #region Using Directives

    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using static TELVENIA.Device.Component;
    using TELVENIA.GUI.Properties;

    #endregion

    public class SounderSymbolCell : DataGridViewImageCell {
        public SounderSymbolCell() {
            // Normal layout draws the icon centered at its native size, without scaling.
            ImageLayout = DataGridViewImageCellLayout.Normal;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context) {
            if (value is AlarmIndicationStatusEnum) {
                var val = (AlarmIndicationStatusEnum) value;
                switch (val) {
                case AlarmIndicationStatusEnum.On:
                    return Resources.BuzzerOn;

                case AlarmIndicationStatusEnum.Off:
                    return Resources.BuzzerOff;
                }
            }

            // Any value other than On or Off, including null, shows no image: an empty one, as
            // Mono draws its error image for null.
            return NoImage;
        }

        /// <summary>
        /// A single blank bitmap is created once and shared by all cells.
        /// </summary>
        static readonly Bitmap NoImage = new Bitmap(1, 1);

        static readonly Dictionary<uint, Bitmap> Cache = new Dictionary<uint, Bitmap>();
    }
}
