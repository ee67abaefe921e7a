/*
 * Attribute that tags a parameter class with one of eight visibility levels, from Full, through
 * hidden and read-only variants, Admin and Debug, to Never.
 */
using System;

namespace TELVENIA.Device.Parameter.Attributes
{
    public class VisibilityAttribute : Attribute
    {
        public enum VisibilityEnum
        {
            Full,
            HomeHidden,
            HomeHiddenLightReadOnly,
            LightReadOnly,
            NormalReadOnly,
            Admin,
            Debug,
            Never
        }

        public VisibilityEnum Visibility { get; private set; }

        public VisibilityAttribute(VisibilityEnum visibility)
        {
            Visibility = visibility;
        }
    }
}
