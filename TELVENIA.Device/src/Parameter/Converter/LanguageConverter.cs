using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.Converter
{
    /// <summary>
    /// This is trasnformes the represenation of a language from an integer id to a name.
    /// </summary>
    [Serializable]
    public class LanguageConverter : StringConverter
    {
        /// <summary>
        /// Converts a language code to its name.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a language code going to string becomes a name; everything else goes to the
            // base converter.
            if (value is Language.LanguageCode && destinationType == typeof(string))
            {
                Language.LanguageCode langCode = (Language.LanguageCode)value;
                return Language.GetLanguageCodeName(langCode);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
