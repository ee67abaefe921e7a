/*
 * On/off device parameter for cyclic RSSI measurement. It is shown with EnabledDisabledConverter
 * and stored on the device as a 16-bit little-endian value, 0 or 1. Its value follows two other
 * parameters: it is reset to the default when the home edition flag turns true, and it copies the
 * CyclicRSSIMeasurement flag whenever the assistant options change. The Dependencies attribute
 * makes ParameterSorter place it after those two parameters, so they are set before it reacts to
 * them.
 */
using System;
using System.Text;
using System.Diagnostics.Contracts;
using System.ComponentModel;

using QuaraTro.Utilities;
using QuaraTro.Properties;
using MiscUtil.Conversion;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    /// <summary>
    /// A class to model the cyclic RSSI measurement.
    /// </summary>
    [Serializable()]
    [Visibility(VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly)]
    [PrintExclude]
    [Dependencies(typeof(AssistantOptionsMetaParam),
                  typeof(HomeEditionFeatures)
        )]
    public class CyclicRSSIMeasurement : DeviceParameter
    {
        public CyclicRSSIMeasurement()
        {
        }

        public override string Name
        {
            get { return Strings.ParameterRadioNetworkCyclicRSSIMeasurementName; }
        }

        public override String Description
        {
            get { return Strings.ParameterRadioNetworkCyclicRSSIMeasurementDescription; }
        }

        public override string Category
        {
            get
            {
                return Strings.ParameterCategoryRadioNetwork;
            }
        }

        // structural attributes

        /// <summary>
        /// Gets the converter type.
        /// </summary>
        public override Type Converter { get { return typeof(EnabledDisabledConverter); } }

        /// <summary>
        /// Method is called when the property value is changed.
        /// </summary>
        /// <param name="prop">The changed property.</param>
        public override void OnPropertyChanged(PropertySpec prop)
        {
            // Called when another parameter changes; changes to any other parameter are ignored.
            if (prop is HomeEditionFeatures)
            {
                if (this.HomeEdition.CastedValue == true)
                {
                    // With the home edition active, the parameter returns to its default value,
                    // false.
                    this.ResetToDefault();
                }
            }
            else if (prop is AssistantOptionsMetaParam)
            {
                try
                {
                    // Mirrors the assistant option bit: if the flag is set, the value becomes
                    // true, otherwise false.
                    this.Value = this.AssistantOptions.CastedValue.HasFlag(AssistantOptionsMetaParam.MetaFlags.CyclicRSSIMeasurement);
                }
                catch (Exception)
                {
                    // If the assistant options cannot be read, for example because their value is
                    // not of the expected type, the value falls back to false.
                    this.Value = this.DefaultValue;
                }
            }
        }

        // value attributes and conversion

        /// <summary>
        /// Gets the default value.
        /// </summary>
        public override Object DefaultValue
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the value as a 16 bit device value.
        /// </summary>
        public override byte[] DeviceValue
        {
            get
            {
                // true is written as bytes {1, 0} and false as {0, 0}.
                return EndianBitConverter.Little.GetBytes((UInt16)(((bool)this.Value) ? 1 : 0));
            }
            set
            {
                // Only a 2-byte array is accepted; any other length throws with the parameter
                // name.
                if (value.Length != 2)
                {
                    throw new ArgumentException("Needs to be 16 bit", this.Name);
                }
                // Any nonzero value means enabled, so {0, 1}, which reads as 256, also gives true.
                this.Value = (EndianBitConverter.Little.ToUInt16(value, 0) > 0);
            }
        }

        /// <summary>
        /// Gets or sets the value casted to bool.
        /// </summary>
        public bool CastedValue
        {
            get
            {
                return (bool)this.Value;
            }
            set
            {
                // An unchanged value is not reassigned, so the Value setter and its feature check
                // do not run.
                if (this.CastedValue == value)
                {
                    return;
                }
                this.Value = value;
            }
        }

        /// <summary>The reference to the homeedition feature parameter.</summary>
        public HomeEditionFeatures HomeEdition
        {
            get
            {
                if (this.AllParameters != null)
                {
                    return this.AllParameters.GetParameter<HomeEditionFeatures>();
                }

                // Without AllParameters this returns a new, unlinked instance, so checks then see
                // that parameter's own default value.
                return new HomeEditionFeatures();
            }
        }

        /// <summary>The reference to the assistantOptions feature parameter.</summary>
        public AssistantOptionsMetaParam AssistantOptions
        {
            get
            {
                if (this.AllParameters != null)
                {
                    return this.AllParameters.GetParameter<AssistantOptionsMetaParam>();
                }

                // Same fallback as HomeEdition: a new instance with its default value when
                // AllParameters is not set.
                return new AssistantOptionsMetaParam();
            }
        }
    }
}
