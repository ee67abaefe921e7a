/*
 * Turns an event mask into display text for property grids. It accepts either a raw status flag
 * set or a signal filter value, which it reduces to its Filter mask, and passes every other
 * conversion on to StringConverter.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using TELVENIA.Device.Types;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Converter
{
    public class EventMaskConverter : StringConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                ComponentStatus.ComponentStatusFlags eventMask = ComponentStatus.ComponentStatusFlags.None;

                // Any other input type leaves the mask at None, so it is shown as "none".
                if (value is ComponentStatus.ComponentStatusFlags)
                {
                    eventMask = (ComponentStatus.ComponentStatusFlags)value;
                }
                else if (value is SignalFilterValue)
                {
                    eventMask = ((SignalFilterValue)value).Filter;
                }

                // A mask that carries only reserved bits, or no bits at all, reads as "none", so
                // reserved bits never show up as names.
                if (((uint)eventMask & ~(uint)ComponentStatus.ReservedMask) == 0)
                {
                    return Strings.None;
                }
                // Only an exact match gives "all"; a mask missing any flag falls through to the
                // name list.
                if (eventMask == ComponentStatus.ComponentStatusFlags.All)
                {
                    return Strings.All;
                }
                return ComponentStatus.GetStatusFlagsNames(eventMask, true);
            }
            else
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
