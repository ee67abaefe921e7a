/*
 * Integer converter that appends the fixed, unlocalized unit dBc.
 */
using System;

namespace TELVENIA.Device.Parameter.Converter
{
    public class dBcIntegerSuffixConverter : IntegerSuffixConverter
    {
        public override string UnitSuffix
        {
            get { return "dBc"; }
        }
    }
}
