// Stands in for Equin.ApplicationFramework's BindingListView<T> (not served by any registry): a view
// over a plain list, bindable to a DataGridView, whose rows are ObjectView<T> wrappers. Only what
// SRDConfigForm uses: the constructor, Refresh(), sorting by a column, and ObjectView<T>.Object.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Equin.ApplicationFramework
{
    /// <summary>
    /// A sortable view of a source list. The view holds one ObjectView per source item; after the
    /// source list itself changes, Refresh() rebuilds the view. A property change of an item shows
    /// as a changed row.
    /// </summary>
    public class BindingListView<T> : BindingList<ObjectView<T>>, ITypedList
    {
        private readonly IList<T> mSource;
        private PropertyDescriptor mSortProperty;
        private ListSortDirection mSortDirection;

        public BindingListView(IList<T> source)
        {
            mSource = source;
            Refresh();
        }

        /// <summary>
        /// Rebuilds the view from the source list, keeping the current sort.
        /// </summary>
        public void Refresh()
        {
            RaiseListChangedEvents = false;
            ClearItems();
            IEnumerable<T> items = mSource;
            if (mSortProperty != null)
            {
                PropertyDescriptor inner = ((ObjectViewPropertyDescriptor)mSortProperty).Inner;
                items = mSortDirection == ListSortDirection.Ascending
                    ? items.OrderBy(i => inner.GetValue(i), Comparer<object>.Default)
                    : items.OrderByDescending(i => inner.GetValue(i), Comparer<object>.Default);
            }
            foreach (T item in items)
                Add(new ObjectView<T>(item));
            RaiseListChangedEvents = true;
            ResetBindings();
        }

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return mSortProperty != null; } }
        protected override PropertyDescriptor SortPropertyCore { get { return mSortProperty; } }
        protected override ListSortDirection SortDirectionCore { get { return mSortDirection; } }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            mSortProperty = prop as ObjectViewPropertyDescriptor ?? new ObjectViewPropertyDescriptor(prop);
            mSortDirection = direction;
            Refresh();
        }

        protected override void RemoveSortCore()
        {
            mSortProperty = null;
            Refresh();
        }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>()
                .Select(p => (PropertyDescriptor)new ObjectViewPropertyDescriptor(p)).ToArray());
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return typeof(T).Name;
        }

        /// <summary>
        /// A property of T, read and written through the ObjectView that wraps the item.
        /// </summary>
        private sealed class ObjectViewPropertyDescriptor : PropertyDescriptor
        {
            public readonly PropertyDescriptor Inner;

            public ObjectViewPropertyDescriptor(PropertyDescriptor inner) : base(inner)
            {
                Inner = inner;
            }

            private static object Unwrap(object component)
            {
                var view = component as ObjectView<T>;
                return view != null ? (object)view.Object : component;
            }

            public override Type ComponentType { get { return typeof(ObjectView<T>); } }
            public override bool IsReadOnly { get { return Inner.IsReadOnly; } }
            public override Type PropertyType { get { return Inner.PropertyType; } }
            public override bool CanResetValue(object component) { return Inner.CanResetValue(Unwrap(component)); }
            public override object GetValue(object component) { return Inner.GetValue(Unwrap(component)); }
            public override void ResetValue(object component) { Inner.ResetValue(Unwrap(component)); }
            public override void SetValue(object component, object value) { Inner.SetValue(Unwrap(component), value); }
            public override bool ShouldSerializeValue(object component) { return Inner.ShouldSerializeValue(Unwrap(component)); }
        }
    }

    /// <summary>
    /// One row of a BindingListView: the source item, whose property changes it passes on.
    /// </summary>
    public class ObjectView<T> : INotifyPropertyChanged
    {
        public ObjectView(T obj)
        {
            Object = obj;
            var notifying = obj as INotifyPropertyChanged;
            if (notifying != null)
                notifying.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, e);
        }

        public T Object { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
