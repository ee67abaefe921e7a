using System;
using System.Linq;
using QuaraTro.SystemDefs.TELVENIA;

namespace TELVENIA.Device
{
    /// <summary>
    /// The type codes a central (Base) or component class stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TypeCodeAttribute : Attribute
    {
        public TypeCodeAttribute(uint code)
        {
            Codes = new[] { (byte)code };
        }

        public TypeCodeAttribute(params TypeCodes.Components[] codes)
        {
            Codes = codes.Select(c => (byte)c).ToArray();
        }

        public byte[] Codes { get; private set; }
    }
}
