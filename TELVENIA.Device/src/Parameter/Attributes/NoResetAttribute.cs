/*
 * Marker attribute with no data, so only its presence on a member carries meaning.
 */
namespace TELVENIA.Device.Parameter.Attributes
{
    using global::System;
    public class NoResetAttribute : Attribute
    {

    }
}
