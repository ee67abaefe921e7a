/*
 * Base for converters that show an int or ushort as the number, a space and a unit text that each
 * subclass supplies. Reading text back keeps only the leading decimal digits and ignores the rest,
 * so the suffix is never checked: a seconds converter would read "5 ms" as 5.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace TELVENIA.Device.Parameter.Converter
{
    public abstract class IntegerSuffixConverter : StringConverter
    {
        /// <summary>
        /// Text placed after the number; subclasses return a fixed or a localized unit.
        /// </summary>
        public abstract string UnitSuffix { get; }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if( value is int && destinationType == typeof( string ) )
            {
                return( string.Format( "{0} {1}", (int)value, UnitSuffix ) );
            }
            
            if( value is ushort && destinationType == typeof( string ) )
            {
                return( string.Format( "{0} {1}", (ushort)value, UnitSuffix ) );
            }
            
            return( base.ConvertTo( context, culture, value, destinationType ) );
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if( value is string )
            {
                var valueString = (string)value;

                // Counts the leading digit characters and stops at the first non-digit, so "250
                // ms" gives index 3 and the value 250.
                var unitValueDelimiterIndex = 0;

                foreach( var c in valueString.ToCharArray() )
                {
                    if( !char.IsDigit( c ) )
                    {
                        break;
                    }

                    unitValueDelimiterIndex++;
                }


                // Text with no leading digit, such as "" or "-5 ms", returns -1 instead of
                // throwing; -1 also marks a failed parse below.
                if( unitValueDelimiterIndex < 1 )
                    return -1;

                // Too many digits overflow int.Parse, as with "99999999999", and that case also
                // returns -1.
                try
                {
                    return int.Parse( valueString.Substring( 0, unitValueDelimiterIndex ) );
                }
                catch( Exception )
                {
                    return -1;
                }
            }
            
            return( base.ConvertFrom( context, culture, value ) );
        }
    }
}
