/*
 * Pairs a property type with an optional maximum string length taken from a MaxStringLength
 * attribute. When no attribute is given, TryGetMaxLength reports false with a length of 0.
 */
using System;
using WcsShare.DTO.Attributes;

namespace WcsShare.DTO
{
    public sealed class AnnotatedType
    {
        private readonly bool mHasMaxLength;
        private readonly int mMaxLength;

        public Type Type { get; private set; }

        internal AnnotatedType(Type type, MaxStringLength maxStringLength)
        {
            Type = type;
            if (maxStringLength != null)
            {
                mHasMaxLength = true;
                mMaxLength = maxStringLength.MaxLength;
            }
            else
            {
                mHasMaxLength = false;
                mMaxLength = 0;
            }
        }

        /// <summary>
        /// Follows the Try pattern: with a limit of 17 it returns true and 17, otherwise false and
        /// 0.
        /// </summary>
        public bool TryGetMaxLength(out int maxLength)
        {
            if (mHasMaxLength)
            {
                maxLength = mMaxLength;
                return true;
            }
            maxLength = 0;
            return false;
        }
    }
}
