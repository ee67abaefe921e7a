using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics.Contracts;

using MiscUtil.Conversion;

using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter
{
    /// <summary>
    /// A base class for device parameters.
    /// </summary>
    [Serializable]
    public abstract class DeviceParameter : QuaraTro.Properties.PropertySpec
    {
        /// <summary>
        /// Constructs a DeviceParameter.
        /// </summary>
        public DeviceParameter()
        {
            // Runs for every derived parameter before the derived constructor body.
            this.Initialize();
        }

        /// <summary>
        /// Gets and sets the device value as an 8-bit array.
        /// Shall be overridden if used.
        /// </summary>
        public virtual byte[] DeviceValue
        {
            // Derived parameters that are sent to the device must override both accessors.
            get
            {
                throw new NotImplementedException("Device parameter get device value not implemented");
            }
            set
            {
                throw new NotImplementedException("Device parameter get device value not implemented");
            }
        }


        public virtual string[] NeededFeatures
        {
            get
            {
                return new string[] {};
            }
        }

        /// <summary>
        /// Gets the parameter id from the attribute, or 0xFFFF if there is none.
        /// </summary>
        public ushort Id
        {
            get
            {
                if (this.IdAttribute != null)
                {
                    return this.IdAttribute.Id;
                }

                // 0xFFFF marks a parameter with no id attribute.
                return 0xFFFF;
            }
        }

        public SyncPolicyAttribute.SyncPolicyEnum SyncPolicy
        {
            get
            {
                // Parameters without an id are never synchronized, whatever sync attribute they
                // carry.
                if (IdAttribute == null)
                    return SyncPolicyAttribute.SyncPolicyEnum.None;

                if (SyncPolicyAttribute != null)
                {
                    return this.SyncPolicyAttribute.SyncPolicy;
                }

                // With an id but no explicit policy, the parameter writes defaults, counts in the
                // CRC and is written to the device.
                SyncPolicyAttribute.SyncPolicyEnum policyInit = SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults |
                    SyncPolicyAttribute.SyncPolicyEnum.CRCInclude |
                    SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice;

                return policyInit;
            }
        }

        public bool NeedsStartingOperation
        {
            get
            {
                // Only an explicit attribute can ask for a starting operation; the default policy
                // never does.
                return (SyncPolicyAttribute != null && (SyncPolicyAttribute.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation) > 0);
            }
        }

        public ParameterIdAttribute IdAttribute
        {
            get
            {
                Type type = this.GetType();
                // Reads the attribute by reflection on each access, including inherited ones.
                object[] parameterIdAttributes = type.GetCustomAttributes(typeof(ParameterIdAttribute), true);
                if (parameterIdAttributes.Length > 0)
                {
                    return (ParameterIdAttribute)parameterIdAttributes[0];
                }
                else
                {
                    return null;
                }
            }
        }

        public SyncPolicyAttribute SyncPolicyAttribute
        {
            get
            {
                Type type = this.GetType();
                object[] syncPolicyAttributes = type.GetCustomAttributes(typeof(SyncPolicyAttribute), true);
                if (syncPolicyAttributes.Length > 0)
                {
                    return (SyncPolicyAttribute)syncPolicyAttributes[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the minimum version if the effective some changed by version. Null is returned if no minimum version.
        /// </summary>
        public MinimumVersionAttribute MinimumVersionAttribute
        {
            get
            {
                Type type = this.GetType();
                object[] minimumVersionAttributes = type.GetCustomAttributes(typeof(MinimumVersionAttribute), true);
                if (minimumVersionAttributes.Length > 0)
                {
                    return (MinimumVersionAttribute)minimumVersionAttributes[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Check wheter given version can use the parameter. e.g. parameter value change ranges has changed and conversion required
        /// </summary>
        /// <param name="version">The version to cheak</param>
        /// <returns>true if minimum version is ok or is not defined.</returns>
        public virtual bool CheckMinimumVersion(Version version)
        {
            MinimumVersionAttribute mva = this.MinimumVersionAttribute;
            if (mva == null) return true;


            // A parameter without a minimum version works with any version.
            return (version >= mva.Version);
        }

        /// <summary>
        /// Checks the set value if it is correct when features are available.
        /// Raise an exception if values is not correct with given features.
        /// </summary>
        /// <param name="value">The value to check</param>
        /// <param name="features">List of features</param>
        public virtual void CheckValueForFeatures(object value, List<string> features)
        {
        }

        /// <summary>
        /// Sets the value of the parameter.
        /// </summary>
        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Feature checks run only on a real change and only once features are known; a
                // null value throws here.
                if (!value.Equals(base.Value) && (AvailableFeatures != null))
                {
                    CheckValueForFeatures(value, AvailableFeatures);
                }
                base.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets available features of the device.
        /// </summary>
        public List<string> AvailableFeatures
        {
            get
            {
                return mAvailableFeatures;
            }
            set
            {
                mAvailableFeatures = value;
            }
        }

        /// <summary>Gets or sets the reference of all parameters.</summary>
        public QuaraTro.Properties.PropertyCustomCollection AllParameters
        {
            get { return mAllParameters; }
            set { mAllParameters = value; }
        }

        // parameter can acces available features
        [NonSerialized]
        private List<string> mAvailableFeatures;
        
        // AllParametes is initialized in generator
        [NonSerialized]
        private QuaraTro.Properties.PropertyCustomCollection mAllParameters;
    }
}
