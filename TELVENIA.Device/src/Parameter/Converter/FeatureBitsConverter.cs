/*
 * Shows a ComponentData.FeatureBits value as text, using the names from
 * ComponentData.GetFeatureBitNames. Any other value or target type, and all reading back from
 * text, goes to the base StringConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.Converter
{

    public class FeatureBitsConverter : StringConverter
    {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ComponentData.FeatureBits && destinationType == typeof(string))
            {
                var v = (ComponentData.FeatureBits)value;
                // A byte value of zero gets the localized None text instead of a name lookup.
                if ((byte)v == 0)
                    return Strings.None;

                return TELVENIA.Device.Types.ComponentData.GetFeatureBitNames(v);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

}
