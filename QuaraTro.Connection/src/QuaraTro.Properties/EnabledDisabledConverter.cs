/*
 * Turns a bool into "Enabled" or "Disabled" for a property grid and reads those two texts back.
 * Every other conversion goes to BooleanConverter, which also supplies the true and false values
 * for the drop-down list.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace QuaraTro.Properties
{
    /// <summary>
    /// Shows a bool as "Enabled" or "Disabled" and offers both in a drop-down list.
    /// </summary>
    public class EnabledDisabledConverter : BooleanConverter
    {
        private const string TrueText = "Enabled";
        private const string FalseText = "Disabled";

        public static string ConvertToString(bool value)
        {
            return value ? TrueText : FalseText;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Non-bool values, null included, and non-string targets take the base path.
            if (destinationType == typeof(string) && value is bool)
            {
                return ConvertToString((bool)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            // The match is exact and case-sensitive: "enabled" misses and falls to
            // BooleanConverter, which reads "True" or "False" and throws on any other text.
            if (text == TrueText || text == FalseText)
            {
                return text == TrueText;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
