/*
 * Integer converter whose unit text is the localized milliseconds suffix.
 */
using System;

namespace TELVENIA.Device.Parameter.Converter
{
    public class MilliSecondsIntegerSuffixConverter : IntegerSuffixConverter
    {
        public override string UnitSuffix
        {
            get { return Strings.IntegerSuffixMilliSeconds; }
        }
    }
}
