/*
 * Attribute that tags a parameter class with a 16-bit numeric identifier.
 */
using System;

namespace TELVENIA.Device.Parameter.Attributes
{
    public class ParameterIdAttribute : Attribute
    {
        public UInt16 Id { get; private set; }

        public ParameterIdAttribute(UInt16 id)
        {
            Id = id;
        }
    }
}
