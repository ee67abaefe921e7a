/*
 * Integer converter whose unit text is the localized seconds suffix.
 */
using System;

namespace TELVENIA.Device.Parameter.Converter
{
    public class SecondsIntegerSuffixConverter : IntegerSuffixConverter
    {
        public override string UnitSuffix
        {
            get { return Strings.IntegerSuffixSeconds; }
        }
    }
}
