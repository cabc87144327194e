using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    internal abstract partial class CacheItemMapper
    {
        /// <summary>
        /// Whether the type's cache data is loaded on demand; mappers of such types say so.
        /// </summary>
        protected virtual bool IsCacheDataLazilyLoaded
        {
            get { return false; }
        }

        /// <summary>
        /// Sets the copied IDs that older schemas do not store; by default on the simple children.
        /// </summary>
        public virtual void FixCopiedIds(IDataItem item)
        {
            FixSimpleChildrenCopiedIds(item);
        }

        /// <summary>
        /// Fixes the copied IDs of all simple children first, then the references between them.
        /// </summary>
        protected void FixSimpleChildrenCopiedIds(IDataItem item)
        {
            ItemData itemData = ((DataItem)item).BaseData;
            foreach (SimpleItemMapper simpleItemMapper in AvailableItemMappers)
            {
                IList itemList = simpleItemMapper.GetItemList(itemData);
                foreach (ISimpleItem simpleItem in itemList)
                {
                    simpleItemMapper.FixCopiedIds(simpleItem);
                }
                foreach (ISimpleItem simpleItem in itemList)
                {
                    simpleItemMapper.FixCopiedIdReferences(simpleItem);
                }
            }
            FixCopiedIdReferences(item);
        }

        /// <summary>
        /// Restores the references of the item's own data to its simple children by their copied IDs.
        /// </summary>
        public virtual void FixCopiedIdReferences(IDataItem item)
        {
        }
    }

    internal partial class DbConnectionAdapter
    {
        /// <summary>
        /// Lets each item's mapper set the copied IDs the schema does not store.
        /// </summary>
        private void FixCopiedIds(IList<IDataItem> items)
        {
            foreach (IDataItem item in items)
            {
                ItemAdapter(item).FixCopiedIds(item);
            }
        }
    }
}
