/*
 * Boolean starting-operation parameter, default true, that mirrors the AllowUnassignedComponents
 * bit of StartingOpMetaParam. When the meta parameter changes, OnPropertyChanged copies that bit.
 * When the home edition is switched on, the value resets to true. The value is exchanged with the
 * device as a single 0/1 byte.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using System.ComponentModel;

namespace TELVENIA.Device.Parameter.StartingOperation
{
    using TELVENIA.Device.Parameter.System;

    [Serializable]
    [Dependencies(typeof(StartingOpMetaParam), typeof(HomeEditionFeatures))]
    [Visibility(VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation)]
    public class AllowUnassignedComponents : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterAllowUnassignedComponentsName; }
        }

        public override string Description
        {
            get { return Strings.ParameterAllowUnassignedComponentsDescription; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }
        #endregion

        #region Constructor

        public AllowUnassignedComponents()
            : base()
        {
        }

        #endregion

        #region MetaData


        public override Type Converter
        {
            get { return typeof(EnabledDisabledConverter); }
        }

        #region Helper

        /// <summary>
        /// Unboxes Value as bool, so Value must always hold a boolean.
        /// </summary>
        public bool CastedValue
        {
            get { return (bool)Value; }
        }

        #endregion

        #endregion

        #region Helper

        public override object DefaultValue
        {
            get { return true; }
        }

        public override void OnPropertyChanged(PropertySpec prop)
        {
            if (prop is StartingOpMetaParam)
            {
                // If reading the meta flags or assigning the bit throws, the parameter falls back
                // to its default of true instead of passing the error on.
                try
                {
                    Value = StartingOpMeta.CastedValue.HasFlag(StartingOpMetaParam.MetaFlags.AllowUnassignedComponents);
                }
                catch (Exception)
                {
                    Value = DefaultValue;
                }
            }

            // This check runs even after a meta change. Turning the home edition on forces the
            // default; turning it off keeps the current value.
            if (prop is HomeEditionFeatures && HomeEdition.CastedValue)
            {
                ResetToDefault();
            }
        }

        #endregion Helper
        #region Value transformation

        public override byte[] DeviceValue
        {
            // True is sent as 1 and false as 0.
            get { return new byte[] { (byte)(CastedValue ? 1 : 0) }; }
            set
            {
                // Exactly one byte is required, otherwise ArgumentException is thrown. Any nonzero
                // byte reads as true, e.g. 0x02 gives true.
                if (value.Length != 1)
                {
                    throw new ArgumentException("Needs to be 8 bit", Name);
                }

                Value = value[0] == 0x00 ? false : true;
            }
        }

        #endregion

        public override string[] NeededFeatures
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// Outside a parameter set, a newly built HomeEditionFeatures decides the home-edition
        /// check.
        /// </summary>
        public HomeEditionFeatures HomeEdition
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<HomeEditionFeatures>();
                }
                else
                {
                    return new HomeEditionFeatures();
                }
            }
        }

        /// <summary>
        /// Without a parameter set, a new default StartingOpMetaParam is returned, and its flags
        /// decide the copied bit.
        /// </summary>
        public StartingOpMetaParam StartingOpMeta
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<StartingOpMetaParam>();
                }
                else
                {
                    return new StartingOpMetaParam();
                }
            }
        }
    }
}
