/*
 * Type converter for a PIN held as uint. Toward string it always returns a fixed mask, so the real
 * digits are never displayed. From a string it checks the length against PIN.MinimumLength and
 * PIN.MaximumLength and then parses the digits. Input that is not a string goes to the base
 * StringConverter.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;

using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.Converter
{
    /// <summary>
    /// This trasnlates the uint pin to the string and back.
    /// </summary>
     public class PinConverter : StringConverter
    {
        /// <summary>
        /// Converts the pin to a masked string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is uint && destinationType == typeof(string))
            {
                return "••••••";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Converts a string to the pin.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            uint pin;
            if (value is string)
            {
                string s = (string)value;
                // Length is checked before parsing, so a string that is too short or too long gets
                // the length message even if it also contains non-digits.
                if (s.Length < System.PIN.MinimumLength || s.Length > System.PIN.MaximumLength)
                {
                    throw new FormatException(String.Format(Strings.ErrorPINLengthFormat, System.PIN.MinimumLength, System.PIN.MaximumLength));
                }

                try
                {
                    // Leading zeros do not survive in the uint, so "0012" becomes 12.
                    pin = uint.Parse(s.Substring(0, Math.Min(s.Length, (int)System.PIN.MaximumLength)));
                }
                catch
                {
                    // Any parse failure, such as a letter, a sign or a value beyond uint, is
                    // reported as ErrorPINCharacters.
                    throw new FormatException(Strings.ErrorPINCharacters);
                }
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
            return pin;
        }
    }
}
