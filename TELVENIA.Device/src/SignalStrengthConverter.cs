/*
 * Converts signal strengths for property editing between SignalStrength, sbyte, byte and string.
 * ConvertTo holds all the rules, with one branch per destination type. ConvertFrom reads the
 * edited property's type from the context and calls ConvertTo with that type as destination. Text
 * is parsed from its first space-separated token, so any unit after the number is ignored.
 */
using System;
using System.ComponentModel;

using TELVENIA.Device.Types;


namespace TELVENIA.Device
{

    public class SignalStrengthConverter : StringConverter
    {
        /// <summary>
        /// Accepts the four types handled below and refuses any other source type.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            if (sourceType == typeof(SignalStrength))
                return true;
            if (sourceType == typeof(sbyte))
                return true;
            if (sourceType == typeof(byte))
                return true;

            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Each string result comes from SignalStrength.ToString; sbyte and byte values are
            // first wrapped in a SignalStrength.
            if (destinationType == typeof(string))
            {
                if (value is SignalStrength)
                {
                    var ss = (SignalStrength)value;
                    return ss.ToString();
                }
                else if (value is sbyte)
                {
                    var v = (sbyte)value;
                    var ss = new SignalStrength(v);
                    return ss.ToString();
                }
                else if (value is byte)
                {
                    var v = (byte)value;
                    var ss = new SignalStrength(v);
                    return ss.ToString();
                }
            }
            else if (destinationType == typeof(SignalStrength))
            {
                if (value is string)
                {
                    var str = (string)value;
                    // Splitting on spaces with empty entries removed takes the number in front of
                    // any unit: "-75 dBm" gives the token "-75" and the value -75. Blank text
                    // leaves no token and throws.
                    var split = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length == 0)
                        throw new ArgumentException("The given signal strength string could not be parsed.");

                    // Any parse failure, such as a non-number or a value outside -128 to 127,
                    // becomes the same ArgumentException.
                    try
                    {
                        var v = sbyte.Parse(split[0], culture);
                        return new SignalStrength(v);
                    }
                    catch
                    {
                        throw new ArgumentException("The given signal strength string could not be parsed.");
                    }
                }
                else if (value is sbyte)
                {
                    var v = (sbyte)value;
                    return new SignalStrength(v);
                }
                else if (value is byte)
                {
                    var v = (byte)value;
                    return new SignalStrength(v);
                }
            }
            else if (destinationType == typeof(sbyte))
            {
                if(value is string)
                {
                    var str = (string)value;
                    var split = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length == 0)
                        throw new ArgumentException("The given signal strength string could not be parsed.");

                    // Uses the same token rule as above but returns the raw sbyte.
                    try
                    {
                        return sbyte.Parse(split[0], culture);
                    }
                    catch
                    {
                        throw new ArgumentException("The given signal strength string could not be parsed.");
                    }
                }
                else if(value is SignalStrength)
                {
                    var v = (SignalStrength)value;
                    // Uses SignalStrength's explicit conversion to sbyte.
                    return (sbyte)v;
                }
            }
            else if (destinationType == typeof(byte))
            {
                if (value is string)
                {
                    var str = (string)value;
                    var split = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length == 0)
                        throw new ArgumentException("The given signal strength string could not be parsed.");

                    // byte.Parse rejects negatives, so "-75 dBm" throws here; only 0 to 255 pass.
                    try
                    {
                        return byte.Parse(split[0], culture);
                    }
                    catch
                    {
                        throw new ArgumentException("The given signal strength string could not be parsed.");
                    }
                }
                else if (value is SignalStrength)
                {
                    var v = (SignalStrength)value;
                    // Uses SignalStrength's explicit conversion to byte.
                    return (byte)v;
                }
            }

            // Combinations not handled above, such as string to string or SignalStrength to
            // SignalStrength, fall to the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Needs a context with a PropertyDescriptor; a null context or a null descriptor
            // throws here.
            Type propType = context.PropertyDescriptor.PropertyType;

            // ConvertTo is used only when both the value type and the property type are among the
            // four handled types, with the property type as destination. For example, text for an
            // sbyte property goes through the sbyte branch.
            if (value is string || value is SignalStrength || value is sbyte || value is byte)
                if (propType == typeof(string) || propType == typeof(SignalStrength) || propType == typeof(sbyte) || propType == typeof(byte))
                    return ConvertTo(context, culture, value, propType);

            return base.ConvertFrom(context, culture, value);
        }
    }

}
