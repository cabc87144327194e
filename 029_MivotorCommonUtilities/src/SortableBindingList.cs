using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// A binding list that supports sorting.
    /// Note that it won't allow sorting on a "null" list.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SortableBindingList{T}"/> class.
        /// </summary>
        public SortableBindingList()
        {

        }

        /// <summary>
        /// The given list becomes the backing store; Sort only reorders it when it is a List of T.
        /// </summary>
        public SortableBindingList(IList<T> items)
            : base(items)
        {
        }

        protected override bool IsSortedCore
        {
            get { return m_IsSorted; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return m_SortDirection; }
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_SortProperty; }
        }

        /// <summary>
        /// Records the property and direction before sorting so that a later Sort call reapplies
        /// the same order.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            m_SortProperty = prop;
            m_SortDirection = direction;
            Sort();
        }

        /// <summary>
        /// Sorts the list, i.e. re-sorts the list showing the changes.
        /// </summary>
        /// <param name="propertyName">The name of the property to sort on.</param>
        public void Sort(string propertyName)
        {
            // An empty name is rejected too, with ArgumentNullException in both cases.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            // First, let's find the property to sort on.
            var prop = TypeDescriptor.GetProperties(typeof(T)).Find(propertyName, true);

            // An unknown property name is ignored silently and leaves the current sort unchanged.
            if (prop != null)
            {
                // Toggle sort direction.
                var direction = ListSortDirection.Ascending;
                // Sorting again on the same property flips the direction; a new property always
                // starts ascending.
                if (m_SortProperty != null && m_SortProperty.Name == prop.Name)
                {
                    direction = m_SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }

                // And, apply.
                ApplySortCore(prop, direction);
            }
        }

        /// <summary>
        /// Reapplies the last chosen sort, for example after items were added.
        /// </summary>
        public void Sort()
        {
            if (m_SortProperty != null)
            {
                // The comparer sort needs a List of T; any other backing list is left unsorted yet
                // still marked sorted.
                var items = this.Items as List<T>; // Handles through interface IList<T>
                // An empty list skips sorting and the bindings reset.
                if (items != null && items.Any())
                {
                    items.Sort(new PropertySortComparer<T>(m_SortProperty, m_SortDirection));
                    // Reset in order to update a status display after sorting.
                    ResetBindings();
                }
                // Set even when nothing was reordered so that bound controls show the sort glyph.
                m_IsSorted = true;
            }
        }

        public string SortingPropertyName
        {
            get 
            {
                if (m_SortProperty == null)
                {
                    // Empty string rather than null when no sort has been applied.
                    return string.Empty;
                }
                return m_SortProperty.Name;             
            }
        }

        bool m_IsSorted;
        PropertyDescriptor m_SortProperty;
        ListSortDirection m_SortDirection;
    }
}
