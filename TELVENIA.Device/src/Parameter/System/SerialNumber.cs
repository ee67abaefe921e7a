/*
 * Serial-number parameter with id 23, held as a boxed UInt32 with default 0 and exchanged with the
 * device as a little-endian 32-bit value. Its sync policy combines ReadFromDevice and CRCInclude.
 * It is visible only in debug and is marked NoReset.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System
{
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude)]
    [NoReset]
    [ParameterId(23)]
    public class SerialNumber : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterSerialNumberName; }
        }

        public override string Description
        {
            get { return Strings.ParameterSerialNumberDescription; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }

        #endregion

        #region Constructor

        public SerialNumber()
            : base()
        {
        }

        #endregion

        public override object DefaultValue
        {
            // The cast keeps the default a UInt32, which CastedValue requires when unboxing.
            get { return (UInt32)0; }
        }

        #region Value transformation

        public override byte[] DeviceValue
        {
            // Written low byte first, so 0x12345678 becomes 78 56 34 12.
            get { return MiscUtil.Conversion.EndianBitConverter.Little.GetBytes((UInt32)Value); }
            set
            {
                // Any length other than four throws ArgumentException, so only exact 32-bit arrays
                // are accepted.
                if (value.Length != 4)
                {
                    throw new ArgumentException("Needs to be 32 bit", Name);
                }
                Value = MiscUtil.Conversion.EndianBitConverter.Little.ToUInt32(value, 0);
            }
        }

        public UInt32 CastedValue
        {
            // Unboxes as UInt32, so Value must hold exactly that type. The default and
            // DeviceValue's setter both keep it.
            get { return (UInt32)Value; }
            set { Value = value; }
        }

        #endregion
    }
}
