/*
 * Shows a Norm.NormCode as the name from Norm.GetNormCodeName. Every other value or target type
 * goes through the base StringConverter unchanged. Only display is customized; reading text back
 * stays with the base.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.Converter
{

    public class NormCodeConverter : StringConverter
    {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is Norm.NormCode && destinationType == typeof(string))
            {
                var v = (Norm.NormCode)value;
                return Norm.GetNormCodeName(v);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

}
