using System;

namespace TELVENIA.Device.Parameter.Attributes
{
    /// <summary>
    /// An attribute that indicates, that this device parameter is available
    /// for transceiver parameterization. The parameters between transceiver and repeater are
    /// shared. The transceiver parameter id is in the attribute and is in the upper byte of the two byte ids.
    /// Also the transceiver parameter converts its value to transceiver value and its value is compatible with transceiver. e.g. values seconds are converated to minute
    /// value to tranceiver
    /// </summary>
    public class TransceiverParameterAttribute : Attribute
    {
        /// <summary>
        /// Constructor of the TransceiverParameterAttribute.
        /// </summary>
        public TransceiverParameterAttribute()
            : this((byte)0, TransceiverParameterType.None)
        {
        }
        /// <summary>
        /// Constructor of the TransceiverParameterAttribute.
        /// </summary>
        public TransceiverParameterAttribute(byte a_id, TransceiverParameterType a_parameterType)
        {
            // Id 0 with type None is the parameterless default, meaning not available for the
            // transceiver.
            this.ParameterID = a_id;
            this.ParameterType = a_parameterType;
        }

        /// <summary>
        /// Enum for Transceiver Parameter types
        /// </summary>
        public enum TransceiverParameterType
        {
            /// <summary>
            /// No transceiver parameter. Not available for transceiiver
            /// </summary>
            None = 0,
            /// <summary>
            /// Parameter which is possible to set with cycle time command
            /// </summary>
            CycleParameter = 1,
            /// <summary>
            /// Parameter which is possible to set with heartbeat command.
            /// </summary>
            HeartbeatParameter = 2,

        }

        /// <summary>Transceiver ParameterID. Not used in the repeater but in the spi comunication</summary>
        public byte ParameterID { get; private set; }
        /// <summary><see cref="TransceiverParameterType"/></summary>
        public TransceiverParameterType ParameterType { get; private set; }
    }
}
