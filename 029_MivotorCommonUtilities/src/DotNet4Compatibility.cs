using System;
using System.Collections.Generic;
using Mivotor.Common.Utilities.Properties;

namespace Mivotor.Common.Utilities
{
    public static class DotNet4Compatibility
    {
        /// <summary>
        /// Sorts the elements of a sequence in place using a comparison.
        /// The same as List.Sort() except this will call the passed in comparer as many times as needed based 
        /// on the arguments and not assume it will always be called the exact same way which it looks like is
        /// a dangerous assumption that the List.Sort() makes (or rather the implementation in version 3.5 of .NET).
        ///
        /// See http://connect.microsoft.com/VisualStudio/feedback/details/634768/net-4-c-list-t-sort-operator
        /// http://msdn.microsoft.com/en-us/library/bb447163.aspx
        /// </summary>
        public static void QuickSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (comparison == null)
            {
                throw new ArgumentNullException("comparison");
            }

            // Empty and single-item lists are left untouched and the comparison is never called.
            if (list.Count > 1)
            {
                var qs = new QuickSorter<T>(list, comparison);
                qs.Sort(0, list.Count - 1);
            }
        }
        
        /// <summary>
        /// Sorts the elements of a sequence in place using the default comparer type.
        /// </summary>
        public static void QuickSort<T>(this IList<T> list)
        {
            var comparer = Comparer<T>.Default;
            list.QuickSort(comparer.Compare);
        }

        private class QuickSorter<T>
        {
            private readonly IList<T> m_List;

            private readonly Comparison<T> m_Comparison;
            
            public QuickSorter(IList<T> list, Comparison<T> comparison)
            {
                m_List = list;
                m_Comparison = comparison;
            }

            /// <summary>
            /// Recurses into the smaller partition and loops over the larger one, so stack depth
            /// stays logarithmic in the list size.
            /// </summary>
            public void Sort(int start, int end)
            {
                while (start < end)
                {
                    // Find pivot element by the median of the values in three positions.
                    var mid = start + ((end - start) / 2);
                    // After these three swaps, start <= mid <= end by the comparison, so mid holds
                    // the median used as the pivot.
                    SwapIfGreater(start, mid);
                    SwapIfGreater(start, end);
                    SwapIfGreater(mid, end);
                    var pivot = m_List[mid];

                    var left = start;
                    var right = end;
                    do
                    {
                        try
                        {
                            // These scans have no bounds checks; a consistent comparison stops
                            // them at the pivot, or at an item on the wrong side.
                            while (m_Comparison(m_List[left], pivot) < 0)
                            {
                                left++;
                            }

                            while (m_Comparison(pivot, m_List[right]) < 0)
                            {
                                right--;
                            }
                        }
                        catch (IndexOutOfRangeException)
                        {
                            throw new ArgumentException(Resources.InconsistentSortComparisonFunction);
                        }

                        if (left > right)
                        {
                            break;
                        }

                        if (left < right)
                        {
                            Swap(left, right);
                        }

                        if (left != Int32.MaxValue)
                        {
                            left++;
                        }
                        if (right != Int32.MinValue)
                        {
                            right--;
                        }
                    } while (left <= right);

                    // A partition that does not shrink would loop forever, so it is treated as an
                    // inconsistent comparison.
                    if (left <= start || right >= end)
                    {
                        // this is a sign that the comparer is inconsistent
                        throw new ArgumentException(Resources.InconsistentSortComparisonFunction);
                    }

                    // Sort the smallest partition first to minimise stack usage.
                    if (right - start > end - left)
                    {
                        Sort(left, end);
                        end = right;
                    }
                    else
                    {
                        Sort(start, right);
                        start = left;
                    }
                }
            }

            private void Swap(int index1, int index2)
            {
                if (index1 != index2)
                {
                    var tmp = m_List[index1];
                    m_List[index1] = m_List[index2];
                    m_List[index2] = tmp;
                }
            }

            private void SwapIfGreater(int index1, int index2)
            {
                if (index1 != index2)
                {
                    var val1 = m_List[index1];
                    var val2 = m_List[index2];

                    if (m_Comparison(val1, val2) > 0)
                    {
                        m_List[index1] = val2;
                        m_List[index2] = val1;
                    }
                }
            }
        }
    }
}
