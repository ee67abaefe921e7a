/*
 * Shows a PropertyGrid one PropertySpecDescriptor per member through ICustomTypeDescriptor. A grid
 * edit goes through the descriptor to PropertySpec.Value, whose ValueChanged event comes back to
 * PropertyValueChanged. Apply, IsDirty and Reset act on all members together, and after binary
 * deserialization the unserialized ValueChanged subscriptions are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace QuaraTro.Properties
{
    /// <summary>
    /// A bag of typed properties, one per class and keyed by the class's full name, that a
    /// PropertyGrid shows and edits. A change of one property is passed to the others
    /// (OnPropertyChanged) and then raised as PropertyChanged with the key as property name.
    /// </summary>
    [Serializable]
    public class PropertyCustomCollection : ICustomTypeDescriptor, INotifyPropertyChanged, IDeserializationCallback
    {
        /// <summary>
        /// The key is the runtime class of the instance, so a subclass gets its own key and two
        /// instances of one class cannot both be held.
        /// </summary>
        private readonly Dictionary<string, PropertySpec> mProperties = new Dictionary<string, PropertySpec>();

        /// <summary>
        /// Listeners are not serialized; after deserialization the event stays empty until
        /// something subscribes again.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The properties by key (the full name of their class).
        /// </summary>
        public Dictionary<string, PropertySpec> Properties
        {
            // This is the live dictionary, so adding through it skips the ValueChanged
            // subscription that AddProperty makes.
            get { return mProperties; }
        }

        /// <summary>
        /// The properties in the order they were added.
        /// </summary>
        public List<PropertySpec> Parameters
        {
            // Each call builds a new list, so loops over it are unaffected by members added or
            // removed meanwhile.
            get { return mProperties.Values.ToList(); }
        }

        public PropertySpec this[string key]
        {
            get { return mProperties[key]; }
        }

        public PropertySpec this[Type type]
        {
            get { return mProperties[type.FullName]; }
        }

        public void AddProperty(PropertySpec property)
        {
            // A duplicate class makes Add throw before the handler is attached, so the collection
            // is left as it was.
            mProperties.Add(property.GetType().FullName, property);
            property.ValueChanged += PropertyValueChanged;
        }

        public void RemoveProperty(PropertySpec property)
        {
            // Removal is by class key, so whichever instance holds that key is dropped, while the
            // handler is detached from the given instance.
            mProperties.Remove(property.GetType().FullName);
            property.ValueChanged -= PropertyValueChanged;
        }

        /// <summary>
        /// The property of class T; throws KeyNotFoundException when there is none.
        /// </summary>
        public T GetParameter<T>() where T : PropertySpec
        {
            return (T)mProperties[typeof(T).FullName];
        }

        public bool TryGetParameter<T>(out T parameter) where T : PropertySpec
        {
            PropertySpec property;
            mProperties.TryGetValue(typeof(T).FullName, out property);
            // When the key is absent, property stays null and the cast yields null, so the method
            // returns false; it also returns false when the key holds something that is not a T.
            parameter = property as T;
            return parameter != null;
        }

        public bool HasParameter<T>() where T : PropertySpec
        {
            return mProperties.ContainsKey(typeof(T).FullName);
        }

        /// <summary>
        /// A copy holding a clone of every property.
        /// </summary>
        public PropertyCustomCollection Clone()
        {
            // Clones are subscribed to the new collection only, and PropertyChanged listeners are
            // not copied. PropertySpec.Clone uses MemberwiseClone, so values held by reference are
            // shared with the original.
            var clone = new PropertyCustomCollection();
            foreach (PropertySpec property in mProperties.Values)
                clone.AddProperty(property.Clone());
            return clone;
        }

        /// <summary>
        /// Sets the value of each property that both collections hold, in the source's order.
        /// </summary>
        public void CopyValuesFrom(PropertyCustomCollection source)
        {
            foreach (PropertySpec property in source.Parameters)
            {
                PropertySpec own;
                // Assigning Value runs the equality test and CheckValue. An equal value raises
                // nothing; a rejected value throws midway and leaves the earlier copies in place.
                // Each real change triggers OnPropertyChanged on the others, whose adjustments a
                // later copy may overwrite.
                if (mProperties.TryGetValue(property.GetType().FullName, out own))
                    own.Value = property.Value;
            }
        }

        public void Apply()
        {
            // Apply raises no events; it only makes each current value the applied one.
            foreach (PropertySpec property in Parameters)
                property.Apply();
        }

        public bool IsDirty()
        {
            // Stops at the first dirty member.
            return mProperties.Values.Any(p => p.IsDirty());
        }

        public void Reset()
        {
            // Reset skips CheckValue but still raises ValueChanged for each member that differs,
            // so the other members are notified one at a time as the loop goes.
            foreach (PropertySpec property in Parameters)
                property.Reset();
        }

        private void PropertyValueChanged(object sender, EventArgs e)
        {
            // Only PropertySpec events are subscribed here, so the cast holds for senders that
            // arrive through AddProperty.
            var changed = (PropertySpec)sender;
            string key = changed.GetType().FullName;
            PropertySpec held;
            // A property taken out through Properties still reports here; it is no member any more.
            if (!mProperties.TryGetValue(key, out held) || held != changed)
                return;

            // The changed property itself is skipped. If a neighbour changes its own value in
            // OnPropertyChanged, this method runs again for it before the outer loop continues.
            foreach (PropertySpec property in Parameters.Where(p => p != changed))
                property.OnPropertyChanged(changed);

            // The local copy keeps the call valid if the last listener unsubscribes between the
            // check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(key));
        }

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // The dictionary fills itself in its own callback, which may not have run yet.
            mProperties.OnDeserialization(sender);
            foreach (PropertySpec property in mProperties.Values)
            {
                // Removing before adding leaves exactly one subscription even if this callback
                // runs more than once.
                property.ValueChanged -= PropertyValueChanged;
                property.ValueChanged += PropertyValueChanged;
            }
        }

        #region ICustomTypeDescriptor: the grid sees one PropertySpecDescriptor per property

        public PropertyDescriptorCollection GetProperties()
        {
            // Fresh descriptors are made on every call, each named by its class key.
            return new PropertyDescriptorCollection(mProperties.Values.Select(p => (PropertyDescriptor)new PropertySpecDescriptor(p)).ToArray());
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored, so every member is shown.
            return GetProperties();
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor reads and writes through this collection.
            return this;
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            // No member is marked as the default property.
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        #endregion

        /// <summary>
        /// Shows one property in the grid: its name, category, description, converter (a drop-down
        /// list when it has choices), editor and read-only state.
        /// </summary>
        public class PropertySpecDescriptor : PropertyDescriptor
        {
            private readonly PropertySpec mItem;

            public PropertySpecDescriptor(PropertySpec item)
                : base(item.GetType().FullName, item.Attributes)
            {
                mItem = item;
            }

            public PropertySpec Item
            {
                get { return mItem; }
            }

            public string InfoText
            {
                get { return mItem.InfoText; }
            }

            public override string DisplayName
            {
                get { return mItem.Name; }
            }

            public override string Category
            {
                get { return mItem.Category; }
            }

            public override string Description
            {
                get { return mItem.Description; }
            }

            public override Type ComponentType
            {
                get { return typeof(PropertyCustomCollection); }
            }

            public override bool IsReadOnly
            {
                get { return mItem.ReadOnly; }
            }

            public override Type PropertyType
            {
                get
                {
                    // The type follows the current value: a null Value with a DefaultValue of 9600
                    // gives Int32, and with both null the result is object.
                    object value = mItem.Value ?? mItem.DefaultValue;
                    return value != null ? value.GetType() : typeof(object);
                }
            }

            public override TypeConverter Converter
            {
                get
                {
                    // A new converter is made on every read, so the Converter type needs a public
                    // parameterless constructor.
                    TypeConverter converter = mItem.Converter != null
                        ? (TypeConverter)Activator.CreateInstance(mItem.Converter)
                        : TypeDescriptor.GetConverter(PropertyType);
                    // With choices, text not among them still reaches the converter chosen here.
                    return mItem.Choices != null ? new ChoiceConverter(mItem, converter) : converter;
                }
            }

            public override object GetEditor(Type editorBaseType)
            {
                // Type.GetType returns null for a name it cannot resolve, which leads to the base
                // editor.
                Type editor = mItem.Editor != null ? Type.GetType(mItem.Editor) : null;
                // The editor is only used when it fits the kind the grid asks for, for example a
                // UITypeEditor.
                if (editor != null && editorBaseType.IsAssignableFrom(editor))
                    return Activator.CreateInstance(editor);
                return base.GetEditor(editorBaseType);
            }

            public override object GetValue(object component)
            {
                return mItem.Value;
            }

            public override void SetValue(object component, object value)
            {
                // This goes through the Value setter, so an exception from CheckValue reaches the
                // grid.
                mItem.Value = value;
            }

            public override bool CanResetValue(object component)
            {
                // The grid offers no reset for these properties.
                return false;
            }

            public override void ResetValue(object component)
            {
            }

            public override bool ShouldSerializeValue(object component)
            {
                // False here means the grid never shows a value as changed from its default.
                return false;
            }
        }

        /// <summary>
        /// Offers a property's choices as an exclusive drop-down list, shown by their texts; other
        /// values and conversions go to the property's own converter.
        /// </summary>
        private class ChoiceConverter : TypeConverter
        {
            private readonly PropertySpec mItem;
            private readonly TypeConverter mInner;

            public ChoiceConverter(PropertySpec item, TypeConverter inner)
            {
                mItem = item;
                mInner = inner;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The grid gets the values, not the texts, and turns each one into text through
                // ConvertTo below.
                return new StandardValuesCollection(mItem.Choices.Select(c => c.Value).ToArray());
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Strings are always accepted because choice texts arrive as strings.
                return sourceType == typeof(string) || mInner.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // Texts match exactly; an unmatched string goes to the inner converter, which may
                // throw.
                PropertyChoice choice = mItem.Choices.FirstOrDefault(c => Equals(c.Text, value));
                return choice != null ? choice.Value : mInner.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Values are matched with the property's own ValueComparator rather than plain
                // Equals; targets other than string skip the choices.
                PropertyChoice choice = destinationType == typeof(string)
                    ? mItem.Choices.FirstOrDefault(c => mItem.ValueComparator(c.Value, value))
                    : null;
                return choice != null ? choice.Text : mInner.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
