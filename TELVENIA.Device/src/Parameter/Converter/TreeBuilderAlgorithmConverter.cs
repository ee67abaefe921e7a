/*
 * Shows a TreeBuilderAlgorithm.Algorithm as the name from TreeBuilderAlgorithm.GetAlgorithmName.
 * Any other value or target type, and all reading back from text, falls to the base
 * StringConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using TELVENIA.Device.Parameter.StartingOperation;

namespace TELVENIA.Device.Parameter.Converter
{

    public class TreeBuilderAlgorithmConverter : StringConverter
    {

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is TreeBuilderAlgorithm.Algorithm && destinationType == typeof(string))
            {
                var v = (TreeBuilderAlgorithm.Algorithm)value;
                return TreeBuilderAlgorithm.GetAlgorithmName(v);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

}
