using System;
using System.Linq;

namespace TELVENIA.Device.Parameter.Attributes
{
    /// <summary>
    /// This attribute means the parameter is excluded from printing.
    /// </summary>
    public class PrintExcludeAttribute : Attribute
    {
        /// <summary>
        /// Constructs a PrintExcludeAttribute.
        /// </summary>
        public PrintExcludeAttribute()
        {
        }
    }
}
