using System;
using System.ComponentModel;
using System.Linq;

namespace QuaraTro.Properties
{
    /// <summary>
    /// Base of every typed property kept in a <see cref="PropertyCustomCollection"/>: a value with a
    /// default and an applied (committed) value for dirty tracking, plus the texts, converter,
    /// editor and choices the property grid shows.
    /// </summary>
    [Serializable]
    public abstract class PropertySpec
    {
        /// <summary>
        /// Tells whether two values of the property count as equal.
        /// </summary>
        public delegate bool EqualityComparison(object a, object b);

        private object mValue;
        private object mAppliedValue;
        private bool mReadOnly;

        /// <summary>
        /// Raised after the value has changed; the collections holding the property listen to it.
        /// </summary>
        [field: NonSerialized]
        internal event EventHandler ValueChanged;

        public abstract string Name { get; }

        public virtual string Category
        {
            get { return string.Empty; }
        }

        public virtual string Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Extra hint shown for the selected property, or null for none.
        /// </summary>
        public virtual string InfoText
        {
            get { return null; }
        }

        /// <summary>
        /// Assembly-qualified type name of the UITypeEditor that edits the value, or null.
        /// </summary>
        public virtual string Editor
        {
            get { return null; }
        }

        /// <summary>
        /// TypeConverter type that turns the value into text and back, or null.
        /// </summary>
        public virtual Type Converter
        {
            get { return null; }
        }

        /// <summary>
        /// The values offered in the grid's drop-down list, or null for free input.
        /// </summary>
        public virtual PropertyChoice[] Choices
        {
            get { return null; }
        }

        public abstract object DefaultValue { get; }

        public virtual EqualityComparison ValueComparator
        {
            get { return (a, b) => Equals(a, b); }
        }

        /// <summary>
        /// Sets the value after CheckValue accepted it; an equal value changes nothing.
        /// </summary>
        public virtual object Value
        {
            get { return mValue; }
            set
            {
                if (ValueComparator(mValue, value))
                    return;

                CheckValue(value);
                SetValue(value);
            }
        }

        public bool ReadOnly
        {
            get { return mReadOnly || Attributes.OfType<ReadOnlyAttribute>().Any(a => a.IsReadOnly); }
            set { mReadOnly = value; }
        }

        /// <summary>
        /// The attributes of the property's class.
        /// </summary>
        public Attribute[] Attributes
        {
            get { return Attribute.GetCustomAttributes(GetType(), true); }
        }

        /// <summary>
        /// The value as the grid shows it: the text of its choice, else through the converter.
        /// </summary>
        public string ConvertedValueString
        {
            get
            {
                PropertyChoice choice = Choices == null ? null : Choices.FirstOrDefault(c => ValueComparator(c.Value, Value));
                if (choice != null)
                    return choice.Text;

                TypeConverter converter = Converter != null
                    ? (TypeConverter)Activator.CreateInstance(Converter)
                    : TypeDescriptor.GetConverter(Value ?? string.Empty);
                return converter.ConvertToString(Value);
            }
        }

        /// <summary>
        /// Throws when the value is not allowed.
        /// </summary>
        protected virtual void CheckValue(object value)
        {
        }

        /// <summary>
        /// Called by the collection when another of its properties has changed.
        /// </summary>
        public virtual void OnPropertyChanged(PropertySpec changed)
        {
        }

        /// <summary>
        /// Sets value and applied value to the default, without raising a change.
        /// </summary>
        public void Initialize()
        {
            mValue = DefaultValue;
            mAppliedValue = mValue;
        }

        /// <summary>
        /// Sets the value without CheckValue and the derived Value setters.
        /// </summary>
        public void ForceSetValue(object value)
        {
            if (!ValueComparator(mValue, value))
                SetValue(value);
        }

        /// <summary>
        /// Commits the value: the property is no longer dirty.
        /// </summary>
        public void Apply()
        {
            mAppliedValue = mValue;
        }

        public bool IsDirty()
        {
            return !ValueComparator(mValue, mAppliedValue);
        }

        /// <summary>
        /// Goes back to the last applied value.
        /// </summary>
        public void Reset()
        {
            ForceSetValue(mAppliedValue);
        }

        public void ResetToDefault()
        {
            ForceSetValue(DefaultValue);
        }

        /// <summary>
        /// A copy with the same values that belongs to no collection.
        /// </summary>
        public PropertySpec Clone()
        {
            var clone = (PropertySpec)MemberwiseClone();
            clone.ValueChanged = null;
            return clone;
        }

        /// <summary>
        /// Orders by category, then by name.
        /// </summary>
        public static int AlphabeticalComparisonByCategoryAndName(PropertySpec a, PropertySpec b)
        {
            int result = string.Compare(a.Category, b.Category, StringComparison.CurrentCulture);
            return result != 0 ? result : string.Compare(a.Name, b.Name, StringComparison.CurrentCulture);
        }

        private void SetValue(object value)
        {
            mValue = value;
            EventHandler handler = ValueChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
