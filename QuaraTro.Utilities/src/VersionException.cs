using System;
using System.Runtime.Serialization;
using System.Security;

namespace QuaraTro.Utilities {
    /// <summary>
    /// Represents a version check related runtime exception.
    /// </summary>
    public class VersionException : Exception, ISerializable {

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VersionException() {
        }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="message">Error message.</param>
        public VersionException(string message) : base(message) {
        }


        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">Serialized object info.</param>
        /// <param name="context">Serialization context.</param>
        [SecuritySafeCritical]
        protected VersionException(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            // The keys must match the names written in GetObjectData. A renamed key would leave
            // that version unrestored after a round trip.
            VersionCurrent = Small.Get<Version>(info, "VersionCurrent");
            VersionMinimum = Small.Get<Version>(info, "VersionMinimum");
            VersionMaximum = Small.Get<Version>(info, "VersionMaximum");
        }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception class.</param>
        public VersionException(string message, Exception innerException) : base(message, innerException) {
        }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="current">Current version.</param>
        /// <param name="minimum">Minimum version.</param>
        /// <param name="maximum">Maximum version.</param>
        public VersionException(string message, Version current, Version minimum, Version maximum) : base(message) {
            this.VersionCurrent = current;
            this.VersionMinimum = minimum;
            this.VersionMaximum = maximum;
        }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="current">Current version.</param>
        /// <param name="minimum">Minimum version.</param>
        /// <param name="maximum">Maximum version.</param>
        /// <param name="innerException">Inner exception class.</param>
        public VersionException(string message, Version current, Version minimum, Version maximum, Exception innerException) : base(message, innerException) 
        {
            this.VersionCurrent = current;
            this.VersionMinimum = minimum;
            this.VersionMaximum = maximum;
        }

        /// <summary>
        /// Gets the error message and formats it.
        /// </summary>
        public override string Message {
            get
            {
                // Without a current version, or with neither bound set, there is nothing to
                // compare, so the plain message is returned unchanged.
                if(this.VersionCurrent == null || (this.VersionMinimum == null && this.VersionMaximum == null))
                {
                    return base.Message;
                }

                // Reaching here means at least one bound is set, so a null minimum leaves only the
                // maximum. The format receives the base message, current and maximum as arguments
                // 0 to 2.
                if (this.VersionMinimum == null)
                {
                    return string.Format(Strings.VersionExceptionFormatMaximum, base.Message, VersionCurrent, VersionMaximum);
                }

                // Only the minimum is known here. The arguments are the base message, current and
                // minimum.
                if (this.VersionMaximum == null)
                {
                    return string.Format(Strings.VersionExceptionFormatMinimum, base.Message, VersionCurrent, VersionMinimum);
                }

                // Both bounds are set. For example, current 1.2, minimum 1.0 and maximum 1.5 are
                // passed as arguments 1, 2 and 3 after the base message.
                return string.Format(Strings.VersionExceptionFormatBoth, base.Message, VersionCurrent, VersionMinimum, VersionMaximum);
            }
        }


        /// <summary>
        /// Gets the current version.
        /// </summary>
        public virtual Version VersionCurrent { get; private set; }

        /// <summary>
        /// Gets the minimum version.
        /// </summary>
        public virtual Version VersionMinimum { get; private set; }

        /// <summary>
        /// Gets the maximum version.
        /// </summary>
        public virtual Version VersionMaximum { get; private set; }

        /// <summary>
        /// Sets the object data parameters for serialization.
        /// </summary>
        /// <param name="info">Serialized object info.</param>
        /// <param name="context">Serialization context.</param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            // Base data goes first so the message, inner exception and stack trace are stored with
            // the three versions. The key names below are the ones the deserialization constructor
            // reads back.
            base.GetObjectData(info, context);
            Small.Add<Version>(info, "VersionCurrent", VersionCurrent);
            Small.Add<Version>(info, "VersionMinimum", VersionMinimum);
            Small.Add<Version>(info, "VersionMaximum", VersionMaximum);
        }
    }
}
