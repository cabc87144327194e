using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The item lists are lists of their items and dictionaries of them by name, so the LINQ
    /// methods cannot tell which sequence to take; these take the items (in list order). Written
    /// from the calls of 020.
    /// </summary>
    public static class ItemListExtensions
    {
        public static TItem First<TItem>(this IItemList<TItem> list) where TItem : IDataItem
        {
            return ((IEnumerable<TItem>)list).First();
        }

        public static TItem FirstOrDefault<TItem>(this IItemList<TItem> list) where TItem : IDataItem
        {
            return ((IEnumerable<TItem>)list).FirstOrDefault();
        }

        public static TItem FirstOrDefault<TItem>(this IItemList<TItem> list, Func<TItem, bool> predicate) where TItem : IDataItem
        {
            return ((IEnumerable<TItem>)list).FirstOrDefault(predicate);
        }

        public static TItem[] ToArray<TItem>(this IItemList<TItem> list) where TItem : IDataItem
        {
            return ((IEnumerable<TItem>)list).ToArray();
        }
    }
}
