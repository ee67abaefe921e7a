/*
 * Lets a bound grid sort by a column. ApplySortCore reorders the underlying list in place by the
 * column property's values and records the state that IsSorted, SortProperty and SortDirection
 * report.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// A BindingList that a bound grid can sort by a column's property.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private bool _isSorted;
        private ListSortDirection _sortDirection;
        private PropertyDescriptor _sortProperty;

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return _isSorted; } }
        protected override ListSortDirection SortDirectionCore { get { return _sortDirection; } }
        protected override PropertyDescriptor SortPropertyCore { get { return _sortProperty; } }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            var items = (List<T>)Items;
            items.Sort((a, b) =>
            {
                // Values are compared through the default object comparer, so they must be
                // comparable with each other; descending order flips the sign of each result.
                int result = Comparer<object>.Default.Compare(prop.GetValue(a), prop.GetValue(b));
                return direction == ListSortDirection.Ascending ? result : -result;
            });
            _sortProperty = prop;
            _sortDirection = direction;
            _isSorted = true;
            // Reset with index -1 tells bound views to reread the whole list.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// Only clears the sort state; the items keep their sorted order.
        /// </summary>
        protected override void RemoveSortCore()
        {
            _isSorted = false;
            _sortProperty = null;
        }
    }
}
