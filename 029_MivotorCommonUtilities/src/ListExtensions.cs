using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.Utilities
{
    public static class ListExtensions
    {
        /// <summary>
        /// Sorts the elements of a list in place, using the Linq OrderBy logic, which is stable.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the list.</typeparam>
        /// <param name="list">The list to be sorted.</param>
        /// <exception cref="ArgumentNullException">
        /// list is null.
        /// </exception>
        public static void StableSort<T>(this IList<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            ReplaceAllItems(list, new List<T>(list).OrderBy(x => x));
        }

        /// <summary>
        /// Sorts the elements of a list in place, using the Linq OrderBy logic, which is stable, and a specified comparer.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the list.</typeparam>
        /// <param name="list">The list to be sorted.</param>
        /// <param name="comparer">The comparer used for sorting.</param>
        /// <exception cref="ArgumentNullException">
        /// list is null.
        /// </exception>
        public static void StableSort<T>(this IList<T> list, IComparer<T> comparer)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // A null comparer makes OrderBy use the default comparer.
            ReplaceAllItems(list, new List<T>(list).OrderBy(x => x, comparer));
        }

        /// <summary>
        /// Sorts the elements of a list in place, using the Linq OrderBy logic, which is stable, and a specified comparison.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the list.</typeparam>
        /// <param name="list">The list to be sorted.</param>
        /// <param name="comparison">The comparison used for sorting.</param>
        /// <exception cref="ArgumentNullException">
        /// list is null.
        /// <para>-OR-</para>
        /// <para>comparison is null.</para>
        /// </exception>
        public static void StableSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // A null comparison throws inside Comparer<T>.Create.
            ReplaceAllItems(list, new List<T>(list).OrderBy(x => x, Comparer<T>.Create(comparison)));
        }

        /// <summary>
        /// Writes items back by index, so target must allow indexed set; a read-only list throws.
        /// </summary>
        private static void ReplaceAllItems<T>(IList<T> target, IEnumerable<T> source)
        {
            var i = 0;
            foreach (var item in source)
            {
                target[i] = item;
                i++;
            }
        }
    }
}
