/*
 * Input module point that adds no state of its own, only its type code. Both constructors defer to
 * PointComponent, the protected one rebuilding a deserialized instance.
 */
using System;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// Input module.
    /// </summary>
    [Serializable]
    [TypeCode(TypeCodes.Components.IModule)]
    public class IModule : PointComponent
    {
        public IModule()
        {
        }

        protected IModule(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
