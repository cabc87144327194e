/*
 * Sorts a List<T> in place with quicksort, using T's CompareTo or a supplied comparer. Both public
 * overloads sort the whole list. The private method partitions around the last element and
 * recurses on both sides, so empty and one-element lists are left unchanged.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public static class Sort<T> where T : IComparable<T>
    {
        public static void QuickSort(List<T> list)
        {
            QuickSort(list, 0, list.Count - 1, null);
        }

        public static void QuickSort(List<T> list, IComparer<T> specialComparer)
        {
            QuickSort(list, 0, list.Count - 1, specialComparer);
        }

        private static void QuickSort(IList<T> list, int left, int right, IComparer<T> specialComparer)
        {
            if (left < right)
            {
                // Trace for [3,1,2]: the pivot is 2; smaller stops at 0 and bigger at 2, and the
                // swap gives [2,1,3]; next, smaller stops at 2 and bigger at 1, so the loop ends;
                // then [2,1] and [3] are sorted separately, giving [1,2,3].
                T pivotElement = list[right]; // choose pivot element

                var smaller = left - 1;
                var bigger = right + 1;

                // The smaller <= bigger test in both scans stops them from running past each other
                // and outside the range.
                do
                {
                    do
                    {
                        smaller = smaller + 1;
                    } while (smaller <= bigger && IsSmaller(list[smaller], pivotElement, specialComparer));
                    do
                    {
                        bigger = bigger - 1;
                    } while (smaller <= bigger && IsBigger(list[bigger], pivotElement, specialComparer));
                    if (smaller < bigger)
                    {
                        Exchange(list, smaller, bigger);
                    }
                } while (smaller <= bigger);

                QuickSort(list, left, bigger, specialComparer);
                QuickSort(list, smaller, right, specialComparer);
            }
        }

        private static void Exchange(IList<T> list, int index1, int index2)
        {
            T temp = list[index1];
            list[index1] = list[index2];
            list[index2] = temp;
        }

        private static bool IsSmaller(T item1, T item2, IComparer<T> specialComparer)
        {
            if (specialComparer != null)
            {
                return (specialComparer.Compare(item1, item2) < 0);
            }
            return (item1.CompareTo(item2) < 0);
        }

        private static bool IsBigger(T item1, T item2, IComparer<T> specialComparer)
        {
            if (specialComparer != null)
            {
                return (specialComparer.Compare(item1, item2) > 0);
            }
            return (item1.CompareTo(item2) > 0);
        }
    }
}
