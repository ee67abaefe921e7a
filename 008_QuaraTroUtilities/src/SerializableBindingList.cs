using System;
using System.ComponentModel;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// A BindingList that can be binary serialized with the project.
    /// </summary>
    [Serializable]
    public class SerializableBindingList<T> : BindingList<T>
    {
    }
}
