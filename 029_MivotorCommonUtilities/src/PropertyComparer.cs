using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Common.Base
{
    /// <summary>
    /// Compares objects by the value of one property, in a sort direction: values that are
    /// comparable are compared as such, others by their texts; a missing value comes first.
    /// Derived comparers override <see cref="Compare(T, T)"/> to add their own rules.
    /// </summary>
    public class PropertyComparer<T> : IComparer<T>
    {
        public PropertyComparer()
        {
        }

        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
            Property = property;
            Direction = direction;
        }

        /// <summary>The property compared.</summary>
        public PropertyDescriptor Property { get; set; }

        /// <summary>The sort direction.</summary>
        public ListSortDirection Direction { get; set; }

        int IComparer<T>.Compare(T x, T y)
        {
            return Compare(x, y);
        }

        protected virtual int Compare(T x, T y)
        {
            object first = x == null ? null : Property.GetValue(x);
            object second = y == null ? null : Property.GetValue(y);
            int result;
            if (first == null || second == null)
            {
                result = first == null ? (second == null ? 0 : -1) : 1;
            }
            else if (first is IComparable && first.GetType() == second.GetType())
            {
                result = Comparer.Default.Compare(first, second);
            }
            else
            {
                result = string.Compare(first.ToString(), second.ToString(), StringComparison.CurrentCulture);
            }
            return Direction == ListSortDirection.Ascending ? result : -result;
        }
    }
}
