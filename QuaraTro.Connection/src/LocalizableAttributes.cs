namespace QuaraTro.Connection
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Display name read from the string resources.
    /// </summary>
    [Serializable]
    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Initializes a new instance of the LocalizableDisplayNameAttribute class.
        /// </summary>
        /// <param name="key">Resource key of the display name.</param>
        public LocalizableDisplayNameAttribute(string key)
            : base(Strings.ResourceManager.GetString(key))
        {
        }
    }

    /// <summary>
    /// Category read from the string resources.
    /// </summary>
    [Serializable]
    public class LocalizableCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Initializes a new instance of the LocalizableCategoryAttribute class.
        /// </summary>
        /// <param name="key">Resource key of the category.</param>
        public LocalizableCategoryAttribute(string key)
            : base(Strings.ResourceManager.GetString(key))
        {
        }
    }

    /// <summary>
    /// Description read from the string resources.
    /// </summary>
    [Serializable]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Initializes a new instance of the LocalizableDescriptionAttribute class.
        /// </summary>
        /// <param name="key">Resource key of the description.</param>
        public LocalizableDescriptionAttribute(string key)
            : base(Strings.ResourceManager.GetString(key))
        {
        }
    }
}
