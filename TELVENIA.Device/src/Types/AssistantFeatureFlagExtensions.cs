using System.Collections.Generic;
using System.Linq;

namespace TELVENIA.Device.Types
{
    /// <summary>
    /// Flag n is bit n % 8 of byte n / 8 of the AssistantFeatures value; its text is the string
    /// AssistantFeature_&lt;name&gt;.
    /// </summary>
    public static class AssistantFeatureFlagExtensions
    {
        public static string ToDisplayString(this AssistantFeatureFlag flag)
        {
            return Strings.ResourceManager.GetString("AssistantFeature_" + flag, Strings.Culture) ?? flag.ToString();
        }

        public static string ToDisplayString(this HashSet<AssistantFeatureFlag> flags)
        {
            return string.Join(", ", flags.OrderBy(f => f).Select(f => f.ToDisplayString()).ToArray());
        }

        public static int GetByteIndex(this AssistantFeatureFlag flag)
        {
            return (int)flag / 8;
        }

        public static byte GetBitMask(this AssistantFeatureFlag flag)
        {
            return (byte)(1 << ((int)flag % 8));
        }
    }
}
