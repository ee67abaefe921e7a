using System;
using System.Collections.Generic;
using System.Linq;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    /// <summary>
    /// The channel group of the radio network, chosen by its index (0-9, as the channel group
    /// scan offers them). A group holds the four working channels (index 1 and 2 are the FSC1 and
    /// FSC0 measuring channels), the channel new components register on and the analyzer channel.
    /// The table is this product's own.
    /// </summary>
    [Serializable]
    [ParameterId(3)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude)]
    public class ChannelGroup : DeviceParameter
    {
        /// <summary>Per group: working channels 0-3, register channel, analyzer channel.</summary>
        private static readonly byte[][] sGroups =
        {
            new byte[] { 50, 52, 54, 58, 23, 56 },
            new byte[] { 60, 62, 64, 68, 25, 66 },
            new byte[] { 70, 72, 74, 78, 27, 76 },
            new byte[] { 80, 82, 84, 88, 29, 86 },
            new byte[] { 90, 92, 94, 98, 31, 96 },
            new byte[] { 100, 102, 104, 108, 33, 106 },
            new byte[] { 110, 112, 114, 118, 35, 116 },
            new byte[] { 120, 122, 124, 128, 37, 126 },
            new byte[] { 130, 132, 134, 138, 39, 136 },
            new byte[] { 140, 142, 144, 148, 41, 146 },
        };

        /// <summary>
        /// The groups a home edition central may use.
        /// </summary>
        public static readonly byte[] AllowedValuesForHomeEdition = { 0 };

        public ChannelGroup() : base() { }

        public override string Name
        {
            get { return Strings.ParameterChannelGroupName; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryRadioNetwork; }
        }

        public override PropertyChoice[] Choices
        {
            get
            {
                return sGroups.Select((g, i) => new PropertyChoice(
                    string.Format(Strings.ParameterChannelGroupPropertyChoiceFormat, i + 1, string.Join("/", g.Take(4).Select(c => c.ToString()).ToArray())),
                    (byte)i)).ToArray();
            }
        }

        protected override void CheckValue(object value)
        {
            if ((byte)value >= sGroups.Length)
                throw new ArgumentOutOfRangeException(Name);
        }

        public override object DefaultValue
        {
            get { return (byte)0; }
        }

        public byte CastedValue
        {
            get { return (byte)Value; }
            set { Value = value; }
        }

        /// <summary>
        /// A new list on every call: callers append channels to it.
        /// </summary>
        public List<Channel> Channels
        {
            get { return sGroups[CastedValue].Take(4).Select(c => (Channel)c).ToList(); }
        }

        public Channel RegisterChannel
        {
            get { return sGroups[CastedValue][4]; }
        }

        public Channel AnalyzerChannel
        {
            get { return sGroups[CastedValue][5]; }
        }

        /// <summary>
        /// The working channels, then the register and the analyzer channel.
        /// </summary>
        public List<Channel> AllChannels
        {
            get { return sGroups[CastedValue].Select(c => (Channel)c).ToList(); }
        }

        /// <summary>
        /// The channels of the group in AllChannels order; setting them selects that group.
        /// </summary>
        public override byte[] DeviceValue
        {
            get { return (byte[])sGroups[CastedValue].Clone(); }
            set
            {
                int index = Array.FindIndex(sGroups, g => g.SequenceEqual(value.Take(g.Length)));
                if (index < 0)
                    throw new ArgumentOutOfRangeException(Name);
                Value = (byte)index;
            }
        }
    }
}
