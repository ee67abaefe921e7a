/*
 * A name, a text and a typed value describe one flag, and an implicit conversion turns any
 * instance into a string-valued one.
 */
using System;

namespace WcsShare.DTO.Container
{
    [Serializable]
    public sealed class FlagDescriptor<T>
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public T Value { get; set; }
        public override string ToString()
        {
            // Puts Value before Text, for example "Armed=True (System armed)".
            return String.Format("{0}={2} ({1})",Name,Text,Value);
        }

        /// <summary>
        /// Keeps Name and Text and replaces Value with its ToString(), so d and its Value must both
        /// be non-null.
        /// </summary>
        public static implicit operator FlagDescriptor<String>(FlagDescriptor<T> d)
        {
            return new FlagDescriptor<String>
                       {
                           Name = d.Name,
                           Text = d.Text,
                           Value = d.Value.ToString()
                       };
        }
    }
}
