using System;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// Radio manual call point; counts as a manual point in the zone rules.
    /// </summary>
    [Serializable]
    [TypeCode(TypeCodes.Components.HFM)]
    public class HFM : PointComponent
    {
        public HFM()
        {
        }

        protected HFM(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
