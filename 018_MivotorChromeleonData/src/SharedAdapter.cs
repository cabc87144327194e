/*
 * Pairs a connection adapter with its item's Guid and a reference count, and stores such pairs in
 * a collection keyed by that Guid.
 */
using System;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Data
{
    internal class SharedAdapter
    {
        #region Constructors

        public SharedAdapter(Guid itemId, IConnectionAdapter adapter)
        {
            // Only the adapter is checked for null; the item id is stored as given.
            if (adapter == null)
            {
                throw new ArgumentNullException("adapter");
            }

            ItemId = itemId;
            Adapter = adapter;
        }

        #endregion

        #region Properties

        public Guid ItemId { get; private set; }

        public IConnectionAdapter Adapter { get; private set; }

        /// <summary>
        /// Starts at zero, and its public setter lets callers change it.
        /// </summary>
        public int RefCount { get; set; }

        #endregion
    }

    internal class SharedAdapterCollection : KeyedCollection<Guid, SharedAdapter>
    {
        #region Constructors

        public SharedAdapterCollection()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The collection looks entries up by this Guid, so adding a second adapter with the same
        /// ItemId throws ArgumentException.
        /// </summary>
        protected override Guid GetKeyForItem(SharedAdapter item)
        {
            return item.ItemId;
        }

        #endregion
    }
}
