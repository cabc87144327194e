/*
 * Orders items of type T by the value a single property descriptor reads from each one, in
 * ascending or descending order. Compare reads both values and then calls the ascending
 * comparison. That comparison tries IComparable first, then equality, and finally compares the
 * values' string forms. Descending order simply negates the ascending result.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    internal class ItemComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Both settings are fixed at construction, so the comparer cannot be switched to another
        /// property or direction afterwards.
        /// </summary>
        System.ComponentModel.PropertyDescriptor m_SortProperty;
        System.ComponentModel.ListSortDirection m_SortDirection;

        public ItemComparer(System.ComponentModel.PropertyDescriptor sortProperty, System.ComponentModel.ListSortDirection sortDirection)
        {
            m_SortProperty = sortProperty;
            m_SortDirection = sortDirection;
        }

        public System.ComponentModel.PropertyDescriptor SortProperty
        {
            get { return m_SortProperty; }
        }

        public System.ComponentModel.ListSortDirection SortDirection
        {
            get { return m_SortDirection; }
        }

        public int Compare(T x, T y)
        {
            var xValue = SortProperty.GetValue(x);
            var yValue = SortProperty.GetValue(y);
            // Any direction other than Ascending is treated as descending.
            return m_SortDirection == System.ComponentModel.ListSortDirection.Ascending ? CompareAscending(xValue, yValue) : CompareDescending(xValue, yValue);
        }

        int CompareAscending(object xValue, object yValue)
        {
            int result;
            // If values implement IComparable
            if (xValue is IComparable)
            {
                result = ((IComparable)xValue).CompareTo(yValue);
            }
            // If values don't implement IComparable but are equivalent
            else if (object.Equals(xValue, yValue))
            {
                // Two null values also end up here, because null never passes the IComparable
                // test.
                result = 0;
            }
            // Values don't implement IComparable and are not equivalent, so compare as string values
            else result = Convert.ToString(xValue).CompareTo(Convert.ToString(yValue));
            // For example, two unequal objects that are not comparable are ordered by their string
            // forms.
            return result;
        }

        int CompareDescending(object xValue, object yValue)
        {
            // Call CompareAscending and negate the result
            return CompareAscending(xValue, yValue) * -1;
        }
    }
}
