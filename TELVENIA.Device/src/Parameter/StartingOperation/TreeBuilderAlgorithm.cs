/*
 * Holds the tree builder algorithm selection as an Algorithm enum value and exchanges it with the
 * device as a 16-bit little-endian word. Every assignment goes through the overridden Value
 * setter, so values from the property grid, from CastedValue and from DeviceValue all get the same
 * mapping, which replaces Default and TreeScoring with the default algorithm. Choices offers only
 * the three sort-by-parents variants. GetAlgorithmName turns any enum value into a display string.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Parameter.StartingOperation
{
    /// <summary>
    /// Device parameter TreeBuilderAlgorithm.
    /// default value 4
    /// Values: 
    /// - 0: Default Algorithm
    /// - 1: Tree Scoring
    /// - 2: Sort By Num Parents
    /// - 3: Sort By Num Parents - Central bonus, signal strength tie break
    /// - 4: Sort By Num Parents - Signal strength on score difference
    /// </summary>
    [Serializable]
    [ParameterId(0x24)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | 
        SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | 
        SyncPolicyAttribute.SyncPolicyEnum.PCParameter)] 
    public class TreeBuilderAlgorithm : DeviceParameter
    {
        /// <summary>
        /// These numeric values are what DeviceValue sends; for example SortByNumParents goes out
        /// as bytes 0x02 0x00.
        /// </summary>
        public enum Algorithm : int
        {
            Default = 0,
            TreeScoring = 1,
            SortByNumParents = 2,
            SortByNumParentsAbsoluteSignalPreferCentral = 3,
            SortByNumParentsAbsoluteSignal = 4
        }

        public TreeBuilderAlgorithm() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterTreeBuilderAlgorithmName; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        public override PropertyChoice[] Choices
        {
            get
            {
                return new PropertyChoice[] { 
                    new PropertyChoice(Strings.TreeBuilderAlgorithNameSortByNumParentsAbsoluteSignalPreferCentral, Algorithm.SortByNumParentsAbsoluteSignalPreferCentral), 
                    new PropertyChoice(Strings.TreeBuilderAlgorithNameSortByNumParentsAbsoluteSignal, Algorithm.SortByNumParentsAbsoluteSignal), 
                    new PropertyChoice(Strings.TreeBuilderAlgorithNameSortByNumParents, Algorithm.SortByNumParents)
                };
            }
        }

        /// <summary>
        /// get type of converter for this parameter in PropertyGrid
        /// </summary>
        public override Type Converter
        {
            get { return typeof(TreeBuilderAlgorithmConverter); }
        }
        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// 4
        /// </summary>
        public override object DefaultValue
        {
            // SortByNumParentsAbsoluteSignal, numeric value 4, which is also what the Value setter
            // stores in place of 0 and 1.
            get { return Algorithm.SortByNumParentsAbsoluteSignal; }
        }

        public override Object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // The incoming object is unboxed straight to Algorithm, so it must hold an
                // Algorithm or an int; any other boxed type makes this cast throw.
                Algorithm a = (Algorithm)value;
                // Both Default (0) and TreeScoring (1) are stored as DefaultValue, so a device
                // reply of 0x01 0x00 ends up as 4; every other number, including ones outside the
                // enum such as 9, is stored unchanged.
                if (a == Algorithm.Default)
                {
                    base.Value = DefaultValue;
                }
                else if (a == Algorithm.TreeScoring)
                {
                    base.Value = DefaultValue;
                }
                else
                {
                    base.Value = a;
                }
            }
        }
        
        public override byte[] DeviceValue
        {
            // Reads through CastedValue and a short cast, so the default 4 becomes bytes 0x04
            // 0x00.
            get { return EndianBitConverter.Little.GetBytes((short)CastedValue); }
            set
            {
                // Anything but exactly two bytes is rejected before decoding.
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                // The raw word is converted to Algorithm before the assignment, so the setter's
                // unboxing cast succeeds and its 0/1 remapping still applies.
                Value = (Algorithm)EndianBitConverter.Little.ToUInt16(value, 0);
            }
        }

        public Algorithm CastedValue 
        {
            get { return (Algorithm)Value;  }
            set { Value = value; }
        }

        /// <summary>
        /// A value with no matching case, such as 5, falls through to Strings.Unknown.
        /// </summary>
        public static string GetAlgorithmName(Algorithm algo)
        {
            switch (algo)
            {
                case Algorithm.Default:
                    return Strings.TreeBuilderAlgorithNameDefault;
                case Algorithm.TreeScoring:
                    return Strings.TreeBuilderAlgorithNameTreeScoring;
                case Algorithm.SortByNumParents:
                    return Strings.TreeBuilderAlgorithNameSortByNumParents;
                case Algorithm.SortByNumParentsAbsoluteSignal:
                    return Strings.TreeBuilderAlgorithNameSortByNumParentsAbsoluteSignal;
                case Algorithm.SortByNumParentsAbsoluteSignalPreferCentral:
                    return Strings.TreeBuilderAlgorithNameSortByNumParentsAbsoluteSignalPreferCentral;
                default:
                    return Strings.Unknown;
            }
        }

    }
}
