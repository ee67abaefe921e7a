/*
 * Holds a set of numbered feature flags and maps it to and from a 16-byte, 128-bit device mask.
 * ValueComparator and the CastedValue setter compare sets by content, so two sets with the same
 * flags in any order count as equal, and assigning such a set does not change Value. The default
 * is an empty set.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;
using System.Linq;
using TELVENIA.Device.Types;
using System.Collections.Generic;
using QuaraTro.Properties;

namespace TELVENIA.Device.Parameter.System {
	[Serializable]
	[Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.CRCExclude | SyncPolicyAttribute.SyncPolicyEnum.AdminOnlyWriteToDeviceForceDefaults)]
	[MinimumVersion(1,7,0)]
	[ParameterId(47)]
	[NoReset]
	public class AssistantFeatures : DeviceParameter
	{
		public AssistantFeatures()
		{
		}
		#region ParamDef

	    public override string Name => Strings.ParameterAssistantFeaturesName;

	    public override string Description => Strings.ParameterAssistantFeaturesDescription;

	    public override string Category => Strings.ParameterCategorySystem;

	    public override Type Converter => typeof(AssistantFeaturesConverter);

	    public override string Editor => "TELVENIA.GUI.AssistantFeaturesEditor, TELVENIA.GUI";

	    public override object DefaultValue => new HashSet<AssistantFeatureFlag>();

	    public override QuaraTro.Properties.PropertySpec.EqualityComparison ValueComparator
		{
		    get
		    {
                // Null equals only null. Two flag sets are equal when they hold the same members,
                // and any other pair falls back to Equals.
                return (A, B) =>
                {
                    if (A == null)
                        return B == null;
                    if (A is HashSet<AssistantFeatureFlag>)
                    {
                        if (!(B is HashSet<AssistantFeatureFlag>))
                            return false;
                        var hashA = (HashSet<AssistantFeatureFlag>)A;
                        var hashB = (HashSet<AssistantFeatureFlag>)B;
                        return hashA.SetEquals(hashB);
                    }
                    else
                        return A.Equals(B);
                };
            }
	    }

	    public override byte[] DeviceValue
	    {
	        get
	        {
	            var bytewise = new byte[16];
	            foreach (var flag in CastedValue)
	            {
	                bytewise[flag.GetByteIndex()] |= flag.GetBitMask();
	            }

	            // The top bit of the last byte is always cleared, so a flag mapped there is never
	            // sent to the device.
	            bytewise[15] &= 0x7F;

	            return bytewise;
	        }
	        set
	        {
	            if (value.Length != 16)
	            {
	                throw new ArgumentException("Needs to be 16 bytes", Name);
	            }

	            var lst = new HashSet<AssistantFeatureFlag>();
	            // A mask made entirely of 0xFF bytes decodes to an empty set rather than to all
	            // 128 flags.
	            if (value.Any(b => b != 0xFF))
	            {
	                var i = 0;
	                foreach (var mask in value)
	                {
	                    var bitIndex = 0;
	                    byte probe = 1;
	                    // Bit b of byte i becomes flag number i*8+b; for example byte 2 = 0x05
	                    // yields flags 16 and 18. The loop ends after eight bits because shifting
	                    // 0x80 left overflows the byte to 0.
	                    while (probe > 0)
	                    {
	                        if ((mask & probe) == probe)
	                        {
	                            lst.Add((AssistantFeatureFlag)((i*8)+bitIndex));
	                        }
	                        probe <<= 1;
	                        bitIndex++;
	                    }
	                    i++;
	                }
	            }
	            // Going through CastedValue skips the update when the decoded set equals the
	            // current one.
	            CastedValue = lst;
	        }
	    }

	    public override string[] NeededFeatures => new[] { "admin" };

        public HashSet<AssistantFeatureFlag> CastedValue
		{
			get { return (HashSet<AssistantFeatureFlag>)Value; }
			set {
				var val = value;
				if (CastedValue.SetEquals(val))
					return;
				Value = val;
			}
		}
	    #endregion
	}
}
