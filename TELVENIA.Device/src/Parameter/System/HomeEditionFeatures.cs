/*
 * Holds one boolean switch, stored as a single device byte and restricted to the admin feature.
 * Language watches this parameter: while it is true, Language offers only German as a choice, and
 * when a change leaves it true, Language resets itself to its default.
 */
using System;
using System.ComponentModel;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System
{
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
    [NoReset]
    [ReadOnly(true)]
    public class HomeEditionFeatures : DeviceParameter
    {
        public HomeEditionFeatures()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterHomeEditionFeaturesName; }
        }
        public override string Description
        {
            get { return Strings.ParameterHomeEditionFeaturesDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }
        public override Object DefaultValue
        {
            get { return false; }
        }
        public override byte[] DeviceValue
        {
            get { return new[] {CastedValue ? (byte) 1 : (byte) 0}; }
            set
            {
                // Only a one-byte array is accepted, and the exception uses Name as its parameter
                // name. Any nonzero byte reads as true, and the assignment goes straight to Value,
                // bypassing the equality check in CastedValue.
                if(value.Length != 1 )
                    throw new ArgumentException("Needs to be 8 bit", Name);
                Value = (value[0] > 0 ? 1 : 0) != 0;
            }
        }
        public override string[] NeededFeatures
        {
            get
            {
                return new[] { "admin" };
            }
        }

        public bool CastedValue
        {
            get { return (bool) Value; }
            set
            {
                // Skipping an equal value leaves Value untouched, so setting the same state twice
                // assigns nothing.
                if (CastedValue == value)
                    return;
                Value = value;
            }
        }
    }
}
