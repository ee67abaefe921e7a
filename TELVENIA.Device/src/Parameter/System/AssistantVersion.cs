using System;
using System.ComponentModel;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System {
	[Serializable]
	[Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
	[NoReset]
	[ReadOnly(true)]
	public class AssistantVersion : DeviceParameter {
		public AssistantVersion()
		{
		}

	    #region PROPERTIES

	    public override string Name => Strings.ParameterAssistantVersionName;

	    public override string Description => Strings.ParameterAssistantVersionDescription;

	    public override string Category => Strings.ParameterCategorySystem;

	    public override object DefaultValue => new Version(0, 0, 0, 0);

	    public override byte[] DeviceValue
	    {
	        get
	        {
	            var version = CastedValue;
	            // Each component is cast to a byte, so only its low eight bits are sent; a
	            // component of 256 would go out as 0.
	            return new[] {(byte) version.Major, (byte) version.Minor, (byte) version.Build, (byte) version.Revision};
	        }
	        set
	        {
	            if (value.Length != 4)
	            {
	                throw new ArgumentException("Needs to be 4 byte", Name);
	            }
	            // For example, {1, 7, 0, 2} becomes version 1.7.0.2.
	            Value = new Version(value[0], value[1], value[2], value[3]);
	        }
	    }

	    public override string[] NeededFeatures => new[] { "admin" };

	    public Version CastedValue
		{
			get { return (Version)Value; }
			set {
				// Version's == operator compares by value, so assigning an equal version leaves
				// Value untouched.
				if(CastedValue == value)
					return;
				Value = value;
			}
		}
	    #endregion
	}
}
