using System;

namespace WcsShare.DTO
{
    /// <summary>
    /// Statistics of a central device's system, as the statistics and view services return them.
    /// </summary>
    [Serializable]
    public sealed class SystemStatisticsDto
    {
    }
}
