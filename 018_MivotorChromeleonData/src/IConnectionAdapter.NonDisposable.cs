using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface implemented by adapters that can request data from a data source.
    /// Used by adapters that have a connection to a specific source or a collection
    /// of child connection adapters (database or directory).
    /// </summary>
    internal interface IConnectionAdapter
    {
        /// <summary>
        /// Gets the item cache.
        /// </summary>
        ItemCache Cache { get; }

        /// <summary>
        /// Enumerates the children of a given item.
        /// </summary>
        IEnumerable<DataItemInfo> LoadChildren(IParentItem item);

        /// <summary>
        /// Loads a data item.
        /// </summary>
        void LoadData(IDataItem item);

        /// <summary>
        /// Fills the given children of the parent with data fetched ahead in one go; only
        /// meaningful when CanPrefetchData is true.
        /// </summary>
        void LoadPreFetchedData(IParentItem parent, IList<IDataItem> children);

        /// <summary>
        /// Whether this adapter supports LoadPreFetchedData.
        /// </summary>
        bool CanPrefetchData { get; }

        /// <summary>
        /// Loads the audit trail entries recorded for one item.
        /// </summary>
        IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item);

        /// <summary>
        /// Loads the Cm6 history entries for one item.
        /// </summary>
        IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item);
    }
}
