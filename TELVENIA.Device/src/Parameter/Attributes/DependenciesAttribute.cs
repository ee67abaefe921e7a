using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

using QuaraTro.Utilities;

namespace TELVENIA.Device.Parameter.Attributes
{
    /// <summary>
    /// An attribute to describe parameter dependencies.
    /// </summary>
    internal class DependenciesAttribute : Attribute
    {
        /// <summary>
        /// Construct a DependenciesAttribute.
        /// </summary>
        /// <param name="a_types">The types the parameter needs.</param>
        public DependenciesAttribute(params Type[] a_types)
            : base()
        {
            // Copies the params array; an attribute without arguments yields an empty list, which
            // the sorter treats as no dependencies.
            this.Types = new List<Type>(a_types);
        }

        /// <summary>
        /// The types the parameter needs.
        /// </summary>
        public List<Type> Types;

    }
}
