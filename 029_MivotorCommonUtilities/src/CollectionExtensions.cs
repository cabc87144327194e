using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    public static class CollectionExtensions
    {
        public static void AddMany<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static string ToDelimitedString<T>(this IEnumerable<T> enumerable)
        {
            // The separator then gets a space appended, for example ", " under a comma list
            // separator.
            return ToDelimitedString(enumerable, System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
        }

        public static string ToDelimitedString<T>(this IEnumerable<T> enumerable, string listSeparator)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException("enumerable");
            }

            return enumerable.Aggregate(new StringBuilder(), (seed, item) =>
            {
                // Uses the builder length, so items that render as empty strings before the first
                // non-empty one add no separator.
                if (seed.Length > 0)
                {
                    seed.AppendFormat("{0} ", listSeparator);
                }
                seed.Append(item);
                return seed;
            }).ToString();
        }

        /// <summary>
        /// Convert an enumerator to an array.  If the provided enumerable's size or contents
        /// change during enumeration, the method will retry until a proper array is returned.
        /// We can either take a copy of the object each time we iterate, or sit on it until
        /// all copies return the same thing.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <returns>The array made from the input enumerable</returns>
        public static T[] SafeToArray<T>(this IEnumerable<T> enumerable, bool waitStable)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException("enumerable");
            }

            // Retries until a copy succeeds, with no limit or delay; a source that never settles
            // spins forever.
            while (true)
            {
                T[] array;
                try
                {
                    array = enumerable.ToArray();
                    if (!waitStable)
                    {
                        return array;
                    }
                    else if (array.SequenceEqual(enumerable))
                    {
                        return array;
                    }
                }
                catch (ArgumentException)
                {
                    // Race condition copying the array
                    // Try again to get another array
                }
                catch (InvalidOperationException)
                {
                    // Race condition copying the array
                    // Try again to get another array
                }
            }
        }

        /// <summary>
        /// Convert an enumerator to a List.  If the provided enumerable's size or contents
        /// change during enumeration, the method will retryuntil a proper List is returned.
        /// We can either take a copy of the object each time we iterate, or sit on it until
        /// all copies return the same thing.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <returns>The List made from the input enumerable</returns>
        public static List<T> SafeToList<T>(this IEnumerable<T> enumerable, bool waitStable)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException("enumerable");
            }

            while (true)
            {
                List<T> list;
                try
                {
                    list = enumerable.ToList();
                    if (!waitStable)
                    {
                        return list;
                    }
                    else if (list.SequenceEqual(enumerable))
                    {
                        return list;
                    }
                }
                catch (ArgumentException)
                {
                    // Race condition copying the list
                    // Try again to get another list
                }
                catch (InvalidOperationException)
                {
                    // Race condition copying the list
                    // Try again to get another list
                }
            }
        }

        public static List<T> SafeToList<T>(this IEnumerable<T> enumerable)
        {
            return enumerable.SafeToList(false);
        }

        public static T[] SafeToArray<T>(this IEnumerable<T> enumerable)
        {
            return enumerable.SafeToArray(false);
        }

        /// <summary>
        /// Iterate over an enumerable attempting to apply an acton to each member.
        /// If the provided enumerable's size or contents change during enumeration, the method will retry.
        /// <para>Warning this method assumes that repeated attempts will read the same contents</para>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        public static void SafeForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException("enumerable");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            while (true)
            {
                bool inAction = false;
                try
                {
                    // After a retry the action runs again from the first item, so items done
                    // before the failure are processed twice.
                    foreach (var item in enumerable)
                    {
                        inAction = true;
                        action(item);
                        inAction = false;
                    }
                }
                catch (InvalidOperationException)
                {
                    if (inAction)
                    {
                        throw;
                    }
                    // Race condition iterating the list
                    // Try again to process
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Update a collection of items based on new version of the data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="collection"></param>
        /// <param name="updateData"></param>
        /// <param name="partition"></param>
        /// <param name="converter"></param>
        public static void UpdateWithMinimalChange<T, U>(this ICollection<T> collection,
                                                         IEnumerable<U> updateData,
                                                         Func<T, bool> partition,
                                                         Func<T, U, bool> comparer,
                                                         Func<U, T> converter,
                                                         Action<T> postRemoveAction)
        {
            // Remove the items that are gone
            // Add the items that are new
            var toRemove = collection.Where(item => partition(item) && !updateData.Any(updateItem => comparer(item, updateItem))).ToList();
            foreach (var item in toRemove)
            {
                collection.Remove(item);
                if (postRemoveAction != null)
                {
                    postRemoveAction(item);
                }
            }
    
            // Runs after removal and matches against the remaining partition items, so only
            // unmatched update items are converted and added.
            var toAdd = updateData.Where(updateItem => !collection.Where(partition).Any(item => comparer(item, updateItem))).ToList();
            foreach (var item in toAdd)
            {
                collection.Add(converter(item));
            }
        }

        /// <summary>
        /// Update a collection of items based on new data blindly using a non-threadsafe strategy
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="collection"></param>
        /// <param name="updateData"></param>
        /// <param name="comparer"></param>
        /// <param name="adder"></param>
        /// <param name="remover"></param>
        /// <param name="updater"></param>
        public static void UpdateWithMinimalChange<T, U>(this ICollection<T> collection,
                                                         IEnumerable<U> updateData,
                                                         Func<T, U, bool> comparer,
                                                         Action<U, ICollection<T>> adder,
                                                         Action<T, ICollection<T>> remover,
                                                         Action<T, U> updater)
        {
            //remove stuff no longer present
            var toRemove = collection.Where(item => !updateData.Any(updateItem => comparer(item, updateItem))).ToList();
            toRemove.ForEach(item => remover(item, collection));
            //add or update remaining
            foreach (var updateItem in updateData)
            {
                try
                {
                    // First throws InvalidOperationException when nothing matches, which sends the
                    // item to adder. An exception of that type thrown by comparer or updater leads
                    // to an add as well.
                    var item = collection.First(existing => comparer(existing, updateItem));
                    updater(item, updateItem);
                }
                catch (InvalidOperationException)
                {
                    adder(updateItem, collection);
                }
            }
        }

        public static T SingleOrDefaultNoThrow<T>(this IEnumerable<T> enumerable)
        {
            // Returns default both for an empty sequence and for more than one element, so a
            // result of default does not show which case occurred.
            if (enumerable.Skip(1).Any())
            {
                return default(T);
            }
            else
            {
                return enumerable.FirstOrDefault();
            }
        }
    }
}
