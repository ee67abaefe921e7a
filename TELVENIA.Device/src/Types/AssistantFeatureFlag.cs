/*
 * Defines a serializable feature-flag enum whose only member has the value zero.
 */
using System;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public enum AssistantFeatureFlag
    {
        Hausalarm = 0x0000,
    }
}
