/*
 * Binary search over a List<T> that must already be sorted ascending by the ordering used to
 * search, either T's own CompareTo or a supplied comparer. Both public overloads search the whole
 * list and return the index of a matching element, or -1 if there is none.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public static class Search<T> where T : IComparable<T>
    {
        public static int BinarySearch(T item, List<T> list)
        {
            // ReSharper disable once IntroduceOptionalParameters.Global
            return BinarySearch(item, list, 0, list.Count - 1, null);
        }

        public static int BinarySearch(T item, List<T> list, IComparer<T> specialComparer)
        {
            return BinarySearch(item, list, 0, list.Count - 1, specialComparer);
        }

        /// <summary>
        /// Narrows the inclusive range [left, right] by half on each pass. When several elements
        /// are equal it returns whichever one a probe hits first, which need not be the lowest
        /// index.
        /// </summary>
        private static int BinarySearch(T item, IList<T> list, int left, int right, IComparer<T> specialComparer)
        {
            // This guard is needed because the do-while probes once before it checks the range, so
            // an empty list would otherwise read element 0.
            if (list == null || list.Count <= 0)
            {
                return -1;
            }

            do
            {
                // Example: left 0 and right 4 give median 2; if item is larger, left becomes 3 and
                // the next median is 3.
                int median = (left + right)/2;
                T middleElement = list[median];
                if (specialComparer != null)
                {
                    if (specialComparer.Compare(item, middleElement) < 0)
                    {
                        right = median - 1;
                    } else if (specialComparer.Compare(item, middleElement) > 0)
                    {
                        left = median + 1;
                    } else
                    {
                        return median;
                    }
                } else
                {
                    // sequence in list is node.ScheduleTime, task.Priority, task.RelatedStartTime, task.Identifier
                    if (item.CompareTo(middleElement) < 0)
                    {
                        right = median - 1;
                    } else if (item.CompareTo(middleElement) > 0)
                    {
                        left = median + 1;
                    } else
                    {
                        return median;
                    }
                }
            } while (left <= right);

            return -1;
        }
    }
}
