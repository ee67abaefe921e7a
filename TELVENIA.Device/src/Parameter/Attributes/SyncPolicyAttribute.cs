using System;

namespace TELVENIA.Device.Parameter.Attributes
{
    /// <summary>
    /// Marks a device parameter class with how it is synchronised with the device; without an
    /// explicit policy the default policy applies.
    /// </summary>
    public class SyncPolicyAttribute : Attribute
    {
        /// <summary>
        /// Values are bit flags and are combined with |, so each member must stay a distinct single
        /// bit.
        /// </summary>
        [Flags]
        public enum SyncPolicyEnum : ushort
        {
            None = 0x00,
            WriteDefaults = 0x01,
            ReadFromDevice = 0x02,
            WriteToDevice = 0x04,
            ForceWriteDefaults = 0x08,
            NeedsStartingOperation = 0x10,
            CRCExclude = 0x20,
            CRCInclude = 0x40,
            PCParameter = 0x80,
            AdminOnlyWriteToDeviceForceDefaults = 0x100
        }

        /// <summary>
        /// The standard sync policy only includes properties that are protected by the CRC
        /// </summary>
        public const SyncPolicyEnum DefaultSyncPolicy = SyncPolicyEnum.WriteDefaults | SyncPolicyEnum.WriteToDevice | SyncPolicyEnum.CRCInclude;

        /// <summary>
        /// The method of synchronization
        /// </summary>
        public SyncPolicyEnum SyncPolicy
        {
            get; private set;
        }

        /// <summary>
        /// c-tor
        /// </summary>
        public SyncPolicyAttribute()
            : this(DefaultSyncPolicy)
        {
            // NOOP
        }

        /// <summary>
        /// c-tor
        /// </summary>
        public SyncPolicyAttribute(SyncPolicyEnum syncPolicy)
        {
            // Stored as given; no check that conflicting flags such as CRCExclude and CRCInclude
            // are not both set.
            SyncPolicy = syncPolicy;
        }
    }
}
