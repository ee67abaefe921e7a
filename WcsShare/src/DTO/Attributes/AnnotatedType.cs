/*
 * Declares two attributes for database DTOs. Index can be repeated on a class and names an index
 * together with the properties it covers. MaxStringLength sets a single limit on one property.
 * Both validate in their constructors, so a bad declaration throws when the attribute is
 * instantiated, which happens when it is read through reflection.
 */
using System;

namespace WcsShare.DTO.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class Index : Attribute
    {
        readonly string mName;
        readonly string[] mProperties;

        /// <summary>
        /// Index("Time") with no properties throws; the name itself is not checked.
        /// </summary>
        public Index(string name, params string[] properties)
        {
            if (properties == null || properties.Length == 0)
            {
                throw new ArgumentOutOfRangeException("properties",
                    "You have to specify at least one property to create an index");
            }
            mName = name;
            mProperties = properties;
        }

        public string Name { get { return mName; }}
        public string[] Properties { get { return mProperties; } }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MaxStringLength : Attribute
    {
        readonly int mMaxLength;

        public MaxStringLength(int maxLength)
        {
            if (maxLength <= 0)
            {
                throw new ArgumentOutOfRangeException("maxLength", "You cannot specify a max length of 0 or smaller");
            }
            mMaxLength = maxLength;
        }

        public int MaxLength { get { return mMaxLength; } }
    }
}
