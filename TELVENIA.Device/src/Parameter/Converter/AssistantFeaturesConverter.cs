/*
 * Turns assistant feature flags into display text: a whole HashSet of flags or a single flag is
 * formatted with ToDisplayString, and the base StringConverter handles every other value or target
 * type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.Converter
{
    internal class AssistantFeaturesConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is HashSet<AssistantFeatureFlag>)
                {
                    HashSet<AssistantFeatureFlag> flags = (HashSet<AssistantFeatureFlag>)value;

                    return flags.ToDisplayString();        
                }
                else if (value is AssistantFeatureFlag)
                {
                    AssistantFeatureFlag flags = (AssistantFeatureFlag)value;

                    return flags.ToDisplayString();
                }
                // let base class handle other cases
            }

            // Reached for targets other than string, or for values of another type, such as null.
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
