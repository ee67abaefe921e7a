/*
 * Defines five tree builder tuning parameters, each holding a decimal factor and exchanging it
 * with the device as a 16-bit little-endian fixed-point number in thousandths. Encoding multiplies
 * Value by 1000 and casts to an integer, which drops any digit past the third decimal. Decoding
 * divides the raw word by 1000. Four of them carry SyncPolicy None and Visibility Never.
 * TreeBuilderCentralBonus has parameter id 38 and the write-defaults, starting-operation and CRC
 * sync flags. Value must hold a boxed decimal, because DeviceValue and CastedValue unbox it
 * directly.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Parameter.StartingOperation
{

    /// <summary>
    /// device paramter TreeBuilderStartScore.
    /// default value 1.0
    /// </summary>
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)] 
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    public class TreeBuilderStartScore : DeviceParameter
    {
        public TreeBuilderStartScore() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterTreeBuilderStartScoreName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// 1.0
        /// </summary>
        public override object DefaultValue
        {
            // Encodes as 1000, bytes 0xE8 0x03.
            get { return 1.0m; }
        }

        public override byte[] DeviceValue
        {
            // The unsigned encoding covers 0 to 65.535. A negative or larger product makes the
            // decimal-to-ushort cast throw OverflowException. A value of 1.2345 is truncated to
            // 1234.
            get { return EndianBitConverter.Little.GetBytes((ushort)((decimal)Value * 1000.0m)); }
            set 
            {
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                // The division by 1000.0m gives a decimal, e.g. bytes 0xF4 0x01 give raw 500,
                // which becomes 0.5.
                Value = (decimal)EndianBitConverter.Little.ToUInt16(value, 0) / 1000.0m;
            }
        }

        /// <summary>
        /// Unboxes Value directly, so it throws InvalidCastException if Value holds anything other
        /// than a decimal.
        /// </summary>
        public decimal CastedValue
        {
            get { return (decimal)Value; }
        }
    }

    /// <summary>
    /// device paramter TreeBuilderNumChildrenWeight.
    /// default value 0.0
    /// </summary>
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)] 
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    public class TreeBuilderNumChildrenWeight : DeviceParameter
    {
        public TreeBuilderNumChildrenWeight() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterTreeBuilderNumChildrenWeightName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// 0.0
        /// </summary>
        public override object DefaultValue
        {
            // Zero encodes as bytes 0x00 0x00.
            get { return 0.0m; }
        }

        public override byte[] DeviceValue
        {
            // Signed 16-bit encoding, so a weight beyond ±32.767 makes the cast throw
            // OverflowException. A weight of 0.25 becomes 250, bytes 0xFA 0x00.
            get { return EndianBitConverter.Little.GetBytes((short)((decimal)Value * 1000m)); }
            set 
            {
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                // The word is read as unsigned, so a decoded weight lies between 0 and 65.535.
                Value = (decimal)EndianBitConverter.Little.ToUInt16(value, 0) / 1000.0m;
            }
        }

        public decimal CastedValue
        {
            get { return (decimal)Value; }
        }
    }

    /// <summary>
    /// device paramter TreeBuilderNumCascadeWeight.
    /// default value 0.0
    /// </summary>
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)] 
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    public class TreeBuilderNumCascadeWeight : DeviceParameter
    {
        public TreeBuilderNumCascadeWeight() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterTreeBuilderNumCascadeWeightName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// 0.0
        /// </summary>
        public override object DefaultValue
        {
            get { return 0.0m; }
        }

        public override byte[] DeviceValue
        {
            // Uses the same scheme as the children weight: signed 16-bit thousandths, with
            // fractions past the third decimal truncated.
            get { return EndianBitConverter.Little.GetBytes((short)((decimal)Value * 1000m)); }
            set 
            {
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                // Decoded as unsigned thousandths, giving a value from 0 to 65.535.
                Value = (decimal)EndianBitConverter.Little.ToUInt16(value, 0) / 1000.0m;
            }
        }

        public decimal CastedValue
        {
            get { return (decimal)Value; }
        }
    }

    /// <summary>
    /// device paramter TreeBuilderGoodSignalBonus.
    /// default value 1.25
    /// </summary>
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)] 
    public class TreeBuilderGoodSignalBonus : DeviceParameter
    {
        public TreeBuilderGoodSignalBonus() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterTreeBuilderGoodSignalBonusName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// 1.25
        /// </summary>
        public override object DefaultValue
        {
            // 1.25 encodes as 1250, bytes 0xE2 0x04.
            get { return 1.25m; }
        }

        public override byte[] DeviceValue
        {
            // Signed cast, so a bonus above 32.767 throws OverflowException when encoded.
            get { return EndianBitConverter.Little.GetBytes((short)((decimal)Value * 1000m)); }
            set 
            {
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                Value = (decimal)EndianBitConverter.Little.ToUInt16(value, 0) / 1000.0m;
            }
        }

        public decimal CastedValue
        {
            get { return (decimal)Value; }
        }
    }

    /// <summary>
    /// device paramter TreeBuilderCentralBonus.
    /// default value 1.5
    /// </summary>
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | 
        SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | 
        SyncPolicyAttribute.SyncPolicyEnum.PCParameter)] 
    [ParameterId(38)]
    public class TreeBuilderCentralBonus : DeviceParameter
    {
        public TreeBuilderCentralBonus() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterTreeBuilderCentralBonusName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// 1.5
        /// </summary>
        public override object DefaultValue
        {
            // 1.5 encodes as 1500, bytes 0xDC 0x05.
            get { return 1.5m; }
        }

        public override byte[] DeviceValue
        {
            get { return EndianBitConverter.Little.GetBytes((short)((decimal)Value * 1000m)); }
            set 
            {
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                // Decodes as a signed word, so the stored bonus can be negative; for example bytes
                // 0xFF 0xFF give -0.001. This matches the short cast used for encoding.
                Value = (decimal)EndianBitConverter.Little.ToInt16(value, 0) / 1000.0m;
            }
        }

        public decimal CastedValue
        {
            get { return (decimal)Value; }
        }
    }
}
