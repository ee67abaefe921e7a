using System;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// Manual call point; counts as a manual point in the zone rules.
    /// </summary>
    [Serializable]
    [TypeCode(TypeCodes.Components.MCP)]
    public class MCP : PointComponent
    {
        public MCP()
        {
        }

        protected MCP(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
