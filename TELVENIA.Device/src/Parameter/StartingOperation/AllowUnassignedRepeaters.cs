/*
 * Debug-visible boolean starting-operation parameter, default true, that follows the
 * AllowUnassignedRepeaters bit of StartingOpMetaParam. OnPropertyChanged copies that bit whenever
 * the meta parameter changes. It then always passes the change on to the base class. The value
 * goes to the device as one 0/1 byte.
 */
using System;
using System.ComponentModel;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.StartingOperation
{
    [Serializable]
    [Dependencies(typeof(StartingOpMetaParam))]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation)]
    public class AllowUnassignedRepeaters : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterAllowUnassignedRepeatersName; }
        }

        public override string Description
        {
            get { return Strings.ParameterAllowUnassignedRepeatersDescription; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        #endregion

        #region Constructor

        public AllowUnassignedRepeaters()
            : base()
        {
        }

        #endregion

        #region MetaData


        public override Type Converter
        {
            get { return typeof (EnabledDisabledConverter); }
        }

        #region Helper

        /// <summary>
        /// Unboxes Value as bool, so Value must hold a boolean.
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
                // Any exception while reading the flags or assigning the bit leaves the parameter
                // at its default of true.
                try
                {
                    Value = StartingOpMeta.CastedValue.HasFlag(StartingOpMetaParam.MetaFlags.AllowUnassignedRepeaters);
                }
                catch (Exception)
                {
                    Value = DefaultValue;
                }
            }
            // Runs for every changed property, including the meta parameter handled above.
            base.OnPropertyChanged(prop);
        }

        #endregion Helper
        #region Value transformation

        public override byte[] DeviceValue
        {
            // 1 stands for true and 0 for false.
            get { return new byte[] { (byte)(CastedValue ? 1 : 0) }; }
            set
            {
                // An array of any other length throws. Any nonzero byte, such as 0xFF, reads as
                // true.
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
        /// Without a parameter set, a new StartingOpMetaParam supplies the flags.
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
