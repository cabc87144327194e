using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Collection of ItemLists
    /// </summary>
    internal class ItemListCollection : KeyedCollection<ItemListKey, ItemList>
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public ItemListCollection() : base()
        {
        }

        /// <summary>
        /// Gets the item list corresponding to the specified type and relation
        /// </summary>
        /// <param name="type">Type of the object to query</param>
        /// <param name="relationType">Parent/child relation</param>
        /// <param name="value">ItemList if found, null otherwise</param>
        /// <returns>True if ItemList was found, false otherwise</returns>
        public bool TryGetValue(Type type, ParentChildRelationType relationType, out ItemList value)
        {
            // KeyedCollection creates its lookup dictionary lazily, so Dictionary can still be
            // null while the collection is empty; then the lookup reports not found.
            if (this.Dictionary != null) { return this.Dictionary.TryGetValue(new ItemListKey(type, relationType), out value); }

            // Out parameters must be assigned on every path, so the miss case sets null
            // explicitly.
            value = null;
            return false;
        }

        /// <summary>
        /// Extracts key from Itemlist
        /// </summary>
        /// <param name="item">ItemList</param>
        /// <returns>Key corresponding to the itemlist</returns>
        protected override ItemListKey GetKeyForItem(ItemList item)
        {
            // Two lists with the same child type and relation type produce equal keys, so adding
            // both throws a duplicate-key ArgumentException.
            return new ItemListKey(item.Type, item.RelationType);
        }
    }
}
