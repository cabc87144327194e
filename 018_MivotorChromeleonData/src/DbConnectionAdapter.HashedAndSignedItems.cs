using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    internal partial class DbConnectionAdapter : BaseDataSourceConnectionAdapter, ISupportDataBaseQuery, IDatabaseSchemaVersionProvider, IConnectionMetadataProvider
    {
        /// <summary>
        /// Returns a lazy filter, so HashUpdated is read only when the result is enumerated; each
        /// item must be a DataItem for the check to run.
        /// </summary>
        private static IEnumerable<IDataItem> GetHashedItems(IEnumerable<IDataItem> items)
        {
            return items.Where(item => (item as DataItem).HashUpdated);
        }

        /// <summary>
        /// Builds an eager list of signable items whose signature reports a pending operation;
        /// items that are not ISignableItem are skipped.
        /// </summary>
        private static IEnumerable<ISignableItem> GetNewlySignedItems(IEnumerable<IDataItem> items)
        {
            var newlySignedItems = new List<ISignableItem>();
            foreach (var item in items)
            {
                var itemWithSignature = item as ISignableItem;
                if (itemWithSignature != null)
                {
                    var electronicSignature = itemWithSignature.ElectronicSignature;
                    var signature = electronicSignature as ElectronicSignature;
                    if (signature.IsSignatureOperationPending)
                    {
                        newlySignedItems.Add(itemWithSignature);
                    }
                }
            }
            return newlySignedItems;
        }

        /// <summary>
        /// Returns the item with all its descendants, unfiltered, depth-first.
        /// </summary>
        private static IEnumerable<IDataItem> GetHashedItemsRecursively(IDataItem item)
        {
            var items = new List<IDataItem>();
            var parentItem = item as IParentItem;
            if (parentItem != null)
            {
                foreach (var child in parentItem.Children)
                    items.AddRange(GetHashedItemsRecursively(child));
            }
            // The item is appended after its children, so for parent P with children A and B the
            // result is A, B, P.
            items.Add(item);
            return items;
        }
    }
}
