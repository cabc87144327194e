/*
 * Sorts objects by the value of one property, read through a PropertyDescriptor, ascending or
 * descending. Every result is multiplied by a direction factor of +1 or −1, so null objects and
 * null property values come first in ascending order and last in descending order. Strings are
 * compared case-insensitively in the current culture. Other IComparable values use their own
 * CompareTo, and any remaining values are compared by their ToString text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    public class PropertySortComparer<T> : IComparer<T>
    {
        public PropertySortComparer(PropertyDescriptor descriptor, ListSortDirection direction)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            Descriptor = descriptor;
            Direction = direction;
        }

        public PropertySortComparer(string propertyName, ListSortDirection direction)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            // The property is matched ignoring case, so "name" finds Name; an unknown name throws
            // ArgumentOutOfRangeException instead of leaving Descriptor null.
            Descriptor = TypeDescriptor.GetProperties(typeof(T)).Find(propertyName, true);
            if (Descriptor == null)
            {
                throw new ArgumentOutOfRangeException("propertyName");
            }
            Direction = direction;
        }

        public PropertyDescriptor Descriptor
        {
            get;
            private set;
        }

        public ListSortDirection Direction
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The interface method forwards here, so a subclass can override this to change ordering
        /// for every IComparer&lt;T&gt; caller.
        /// </summary>
        protected virtual int Compare(T x, T y)
        {
            if (((object)x == null) && ((object)y == null) || object.ReferenceEquals(x, y))
            {
                return 0;
            }
            if (x == null)
            {
                // Example: ascending, x null and y not null gives −1, so x sorts first; descending
                // gives +1.
                return -DirectionFactor;
            }
            if (y == null)
            {
                return DirectionFactor;
            }

            return ComparePropertyValues(Descriptor.GetValue(x), Descriptor.GetValue(y));
        }

        private int ComparePropertyValues(object xValue, object yValue)
        {
            if ((xValue == null) && (yValue == null) || object.ReferenceEquals(xValue, yValue))
            {
                return 0;
            }
            if (xValue == null)
            {
                return -DirectionFactor;
            }
            if (yValue == null)
            {
                return DirectionFactor;
            }

            string xString = xValue as string;
            IComparable xComparable = xValue as IComparable;
            if (xString != null)
            {
                // If y's value is not a string, it becomes null, and a null string sorts below any
                // string; with Ascending that gives a positive result.
                return CompareStrings(xString, yValue as string);
            }
            else if (xComparable != null)
            {
                // yValue is passed as it is, so both values must be of a type the CompareTo
                // accepts. Example: ascending 3 against 5 gives −1, and descending gives +1.
                return DirectionFactor*xComparable.CompareTo(yValue);
            }

            return CompareStrings(xValue.ToString(), yValue.ToString());
        }

        private int CompareStrings(string xString, string yString)
        {
            return DirectionFactor*String.Compare(xString, yString, StringComparison.CurrentCultureIgnoreCase);
        }
        
        private int DirectionFactor
        {
            get { return ((Direction == ListSortDirection.Ascending) ? 1 : -1); }
        }

        int IComparer<T>.Compare(T x, T y)
        {
            return Compare(x, y);
        }
    }
}
