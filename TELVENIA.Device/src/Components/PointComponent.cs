using System;
using System.Runtime.Serialization;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// A point of the radio network (detector, call point, sounder, module). Also the class of
    /// any type code that no other component class claims.
    /// </summary>
    [Serializable]
    public class PointComponent : Component
    {
        public PointComponent()
        {
        }

        protected PointComponent(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
