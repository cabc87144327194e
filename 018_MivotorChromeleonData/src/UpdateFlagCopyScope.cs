/*
 * Carries the original item's Updated flag and changed-property categories over to a copied item.
 * The constructor reads them from the original, and disposing writes them onto the copy, so
 * anything done to the copy's flags inside a using block is replaced when the block ends.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
    internal class UpdateFlagCopyScope : IDisposable
    {
        public UpdateFlagCopyScope(IDataItem copiedItem, IDataItem originalItem)
        {
            if (copiedItem == null)
            {
                throw new ArgumentNullException("copiedItem");
            }
            if (originalItem == null)
            {
                throw new ArgumentNullException("originalItem");
            }

            // Both arguments must be concrete DataItem instances; any other IDataItem
            // implementation is rejected with ArgumentException.
            DataItem originalDataItem = originalItem as DataItem;
            if (originalDataItem == null)
            {
                throw new ArgumentException();
            }
            Item = copiedItem as DataItem;
            if (Item == null)
            {
                throw new ArgumentException();
            }
            // Values are captured at construction, so changes made to the original inside the
            // scope are not carried over.
            Updated = originalDataItem.Updated;
            Categories = originalDataItem.ItemStatus.ChangedPropertiesCategories;
        }

        private DataItem Item { get; set; }
        private bool Updated { get; set; }
        private ItemPropertyCategories Categories { get; set; }
        private bool Disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls harmless, so the values are written to the
            // copy only once.
            if (!Disposed)
            {
                if (disposing)
                {
                    Item.Updated = Updated;
                    Item.ItemStatus.ChangedPropertiesCategories = Categories;
                }
                Disposed = true;
            }
        }
    }
}
