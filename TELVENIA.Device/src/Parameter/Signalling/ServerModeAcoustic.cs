/*
 * Holds a boolean device setting, default false, that is sent as a 16-bit little-endian word of 0
 * or 1. OnPropertyChanged resets it to default when the home edition switch turns on, and copies
 * the ServerModeAcoustic bit whenever the assistant options bitmask changes.
 * AssistantOptionsMetaParam copies this value back into that bit.
 */
using System;
using MiscUtil.Conversion;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.Signalling
{
	[Serializable]
	[Visibility(VisibilityAttribute.VisibilityEnum.HomeHidden)]
	[Dependencies(typeof(AssistantOptionsMetaParam),typeof(HomeEditionFeatures))]
	public class ServerModeAcoustic : DeviceParameter {
		public ServerModeAcoustic()
		{
            
		}

	    public override string Name => Strings.ParameterSignallingServerModeAcousticName;

	    public override string Description => Strings.ParameterSignallingServerModeAcousticDescription;

	    public override string Category => Strings.ParameterCategoryEventSignalling;

	    public override Type Converter => typeof(EnabledDisabledConverter);

	    public override void OnPropertyChanged (PropertySpec prop)
		{
			if(prop is HomeEditionFeatures) {
				if(HomeEdition.CastedValue)
					ResetToDefault();
			} else if(prop is AssistantOptionsMetaParam) {
				try {
					// If reading the assistant options throws, the value falls back to false,
					// which is the default.
					Value = AssistantOptions.CastedValue.HasFlag(AssistantOptionsMetaParam.MetaFlags.ServerModeAcoustic);
				} catch(Exception) {
					Value = DefaultValue;
				}
			}
		}

		public override object DefaultValue => false;

	    public override byte[] DeviceValue
		{
			// True is written as {0x01, 0x00}.
			get { return EndianBitConverter.Little.GetBytes((ushort)((bool)Value?1:0)); }
			set {
				if(value.Length != 2) {
					throw new ArgumentException("Needs to be 16 bit", Name);
				}
				// Any nonzero word means true; for example {0x00, 0x01} reads as 256 and gives
				// true.
				Value=EndianBitConverter.Little.ToUInt16(value, 0)>0;
			}
		}

	    public bool CastedValue
		{
			get { return (bool)Value; }
			set {
				if(CastedValue == value)
					return;
				Value = value;
			}
		}

		public HomeEditionFeatures HomeEdition => AllParameters != null ? AllParameters.GetParameter<HomeEditionFeatures>() : new HomeEditionFeatures();

	    public AssistantOptionsMetaParam AssistantOptions => AllParameters != null ? AllParameters.GetParameter<AssistantOptionsMetaParam>() : new AssistantOptionsMetaParam();
	}
}
