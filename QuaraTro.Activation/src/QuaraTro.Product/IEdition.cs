using System;
using System.Collections.Generic;

namespace QuaraTro.Product
{
    /// <summary>
    /// An edition of a product: the features it unlocks and its demo.
    /// </summary>
    public interface IEdition
    {
        /// <summary>
        /// The name shown to the user; also part of the demo's registry path.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The edition id, part of every activation key and stored with the activation.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// The features the program tests for, e.g. "config.srd" or "print.complete".
        /// </summary>
        List<string> Features { get; }

        bool DemoAvailable { get; }

        TimeSpan DemoLength { get; }

        bool AllowTemporaryActivation { get; }

        /// <summary>
        /// Edition data by name, e.g. "default_device_type".
        /// </summary>
        IDictionary<string, object> CustomAttributes { get; }
    }
}
