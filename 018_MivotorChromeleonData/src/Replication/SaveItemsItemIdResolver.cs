/*
 * Looks up a data item by its id among the items a save works on, for code that needs an
 * IItemIdResolver. One resolver searches a plain item sequence, the other the keys of a dictionary
 * from saved items to their options. Both scan in order, return the first match or null when none
 * matches, and do not use the item type id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>Finds an item among the items of a save.</summary>
    internal class SaveItemsItemIdResolver : IItemIdResolver
    {
        private readonly IEnumerable<IDataItem> m_Items;

        public SaveItemsItemIdResolver([NotNull] IEnumerable<IDataItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            m_Items = items;
        }

        public IDataItem Resolve(Guid itemId, ItemTypeId itemTypeId)
        {
            // Null entries are skipped. The sequence is enumerated afresh on every call, so items
            // added to it after construction are found too.
            return m_Items.FirstOrDefault(item => item != null && item.Id == itemId);
        }
    }

    /// <summary>Finds an item among the saved items of a save.</summary>
    internal class SaveItemsAndOptionsItemIdResolver : IItemIdResolver
    {
        private readonly IDictionary<DataItem, ItemTransactionOptions> m_SavedItemsAndOptions;

        public SaveItemsAndOptionsItemIdResolver([NotNull] IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions)
        {
            if (savedItemsAndOptions == null)
            {
                throw new ArgumentNullException("savedItemsAndOptions");
            }
            m_SavedItemsAndOptions = savedItemsAndOptions;
        }

        public IDataItem Resolve(Guid itemId, ItemTypeId itemTypeId)
        {
            return m_SavedItemsAndOptions.Keys.FirstOrDefault(item => item.Id == itemId);
        }
    }
}
