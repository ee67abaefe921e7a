using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// A BindingList that can be binary serialized with the project.
    /// </summary>
    [Serializable]
    public class SerializableBindingList<T> : BindingList<T>
    {
        /// <summary>
        /// Mono's BindingList does not listen to the items' PropertyChanged again after
        /// deserialization; putting the items back in makes it (and .NET) listen once.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            var items = new List<T>(this);
            bool raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            base.ClearItems();
            foreach (T item in items)
                base.InsertItem(Count, item);
            RaiseListChangedEvents = raise;
        }
    }
}
