using System;

namespace WcsShare.DTO.Attributes
{
    /// <summary>
    /// Marks the property that holds a record's time column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TimeAttribute : Attribute
    {
    }
}
