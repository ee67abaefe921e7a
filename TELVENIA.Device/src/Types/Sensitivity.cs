namespace TELVENIA.Device.Types
{
    /// <summary>
    /// Radio sensitivity of the components, from short range to the longest range.
    /// </summary>
    public enum Sensitivity : byte
    {
        ShortRange = 1,
        Standard = 2,
        Long1 = 3,
        Long2 = 4,
        Long3 = 5,
        Long4 = 6,
        Long5 = 7,
    }
}
