/*
 * Declares the disposable contract for connection adapters: access to an item cache, loading an
 * item's data, children, audit trail and history entries, and an optional prefetch path signalled
 * by CanPrefetchData.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;


namespace Mivotor.Chromeleon.Data
{
    internal interface IConnectionAdapter : IDisposable
    {
        bool CanPrefetchData { get; }
        ItemCache Cache { get; }
        void LoadData(IDataItem item);
        IEnumerable<DataItemInfo> LoadChildren(IParentItem parentItem);
        void LoadPreFetchedData(IParentItem parent, IList<IDataItem> children);
        IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item);
        IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item);
    }
}
