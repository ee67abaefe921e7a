using System;

using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter
{
    /// <summary>
    /// A class representing the filter of repeater signals.
    /// </summary>
    [Serializable]
    public class SignalFilterValue
    {
        /// <summary>
        /// Constructs a default SignalFilterValue, which won't filter any repeater.
        /// </summary>
        public SignalFilterValue()
        {
            // No flags means this filter excludes no repeater.
            Filter = ComponentStatus.ComponentStatusFlags.None;
            ForcedFlags = ComponentStatus.ComponentStatusFlags.None;
            ForbiddenFlags = ComponentStatus.ComponentStatusFlags.None;
        }

        /// <summary>
        /// Constructs a new SignalFilterValue instance.
        /// </summary>
        /// <param name="a_filter">The signal filter.</param>
        public SignalFilterValue(ComponentStatus.ComponentStatusFlags a_filter)
        {
            Filter = a_filter;
            ForcedFlags = ComponentStatus.ComponentStatusFlags.None;
            ForbiddenFlags = ComponentStatus.ComponentStatusFlags.None;
        }

        /// <summary>
        /// Constructs a new SignalFilterValue instance.
        /// </summary>
        /// <param name="a_filter">The signal filter.</param>
        /// <param name="a_forced">Forced attributes.</param>
        /// <param name="a_forbidden">Forbitten attributes.</param>
        public SignalFilterValue(ComponentStatus.ComponentStatusFlags a_filter, ComponentStatus.ComponentStatusFlags a_forced, ComponentStatus.ComponentStatusFlags a_forbidden)
        {
            Filter = a_filter;
            ForcedFlags = a_forced;
            ForbiddenFlags = a_forbidden;
        }

        /// <summary>
        /// Cast a ComponentStatusFlags to a SignalFilterValue.
        /// </summary>
        /// <param name="a_filter">The signal filter.</param>
        /// <returns>The new filter value.</returns>
        public static explicit operator SignalFilterValue(ComponentStatus.ComponentStatusFlags a_filter)
        {
            // Explicit cast keeps forced and forbidden masks at None.
            return new SignalFilterValue(a_filter);
        }

        /// <summary>
        /// Compares for equality.
        /// </summary>
        /// <param name="a_other">The other instance.</param>
        /// <returns></returns>
        public override bool Equals(object a_other)
        {
            if (a_other is SignalFilterValue)
            {
                SignalFilterValue sfv = (SignalFilterValue)a_other;
                // Only Filter counts for equality; forced and forbidden masks are ignored,
                // matching GetHashCode.
                return this.Filter.Equals(sfv.Filter);
            }

            if (a_other is ComponentStatus.ComponentStatusFlags)
            {
                // Allows comparing directly with a bare flags value.
                return Filter.Equals((ComponentStatus.ComponentStatusFlags)a_other);
            }

            return false;
        }

        /// <summary>
        /// Generates a hash code.
        /// </summary>
        /// <returns>A hash code.</returns>
        public override int GetHashCode()
        {
            // Must stay based on Filter alone to agree with Equals.
            return Filter.GetHashCode();
        }

        /// <summary>
        /// Gets the actual filter.
        /// </summary>
        public ComponentStatus.ComponentStatusFlags Filter
        {
            get
            {
                return mFilter;
            }
            set
            {
                mFilter = value;
            }
        }

        /// <summary>
        /// Gets a flags mask for flags that are forced in filter.
        /// Other bit should be ignored.
        /// </summary>
        public ComponentStatus.ComponentStatusFlags ForcedFlags
        {
            get
            {
                return mForcedFlags;
            }
            set
            {
                mForcedFlags = value;
            }
        }

        /// <summary>
        /// Gets a flags mask representing those flags which must not be set in filter.
        /// Other bit should be ignored.
        /// </summary>
        public ComponentStatus.ComponentStatusFlags ForbiddenFlags
        {
            get
            {
                return mForbiddenFlags;
            }
            set
            {
                mForbiddenFlags = value;
            }
        }

        /// <summary>
        /// filter
        /// </summary>
        private ComponentStatus.ComponentStatusFlags mFilter;

        /// <summary>
        /// serialization ommitted field
        /// </summary>
        [NonSerialized]
        private ComponentStatus.ComponentStatusFlags mForcedFlags;

        /// <summary>
        /// serialization ommitted field
        /// </summary>
        [NonSerialized]
        private ComponentStatus.ComponentStatusFlags mForbiddenFlags;
    }
}
