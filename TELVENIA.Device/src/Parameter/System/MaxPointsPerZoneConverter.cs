using System;
using System.ComponentModel;
using System.Globalization;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Converter used for displaying the unlimited value (-1)
    /// </summary>
    public class MaxPointsPerZoneConverter : StringConverter {
        /// <summary>
        /// Only the int -1 becomes the localized unlimited text, and every other value falls
        /// through to the normal string conversion.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (value is int && destinationType == typeof(string) && ((int)value) == -1) {
                return global::TELVENIA.Device.Strings.Unlimited;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// This is the inverse of ConvertTo, so the unlimited text typed back in turns into -1
        /// again; other text is parsed as an int.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            string str = value as string;
            if (str == global::TELVENIA.Device.Strings.Unlimited) {
                return -1;
            }
            if (str != null) {
                return int.Parse(str, culture);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
