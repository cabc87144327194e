/*
 * Determines which locks a save of changed data items needs. GetGlobalLockType asks for the
 * instrument accounting lock only when an existing folder was renamed or moved. GetLockedItemIds
 * returns the ids of affected parent folders. It also returns, for each changed or audit-related
 * item, the topmost ancestor reachable without passing a folder, unless that ancestor is newly
 * inserted. Both methods cast items to DataItem to read their change flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using GlobalWriteLockOptions = Mivotor.Chromeleon.Data.Common.GlobalWriteLockOptions;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
  internal class WriteLocksGatherer
  {
    public GlobalWriteLockOptions GetGlobalLockType(IEnumerable<IDataItem> items)
    {
      bool nonRootFoldersChanged = false;
      foreach (IDataItem item in items)
      {
        // Folders inserted or deleted in the same save do not count; the loop stops at the first
        // existing folder that was renamed or moved.
        if (item is IFolder)
        {
          var dataItem = item as DataItem;

          if (!dataItem.Inserted && !dataItem.Deleted)
          {
            if (dataItem.Renamed || dataItem.Moved)
            {
              nonRootFoldersChanged = true;
              break;
            }
          }
        }
      }

      if (!nonRootFoldersChanged)
      {
        return GlobalWriteLockOptions.None;
      }

      return GlobalWriteLockOptions.LockInstrumentAccounting;
    }

    public IEnumerable<Guid> GetLockedItemIds(IEnumerable<IDataItem> items, IEnumerable<SharedItemAuditTrailEntry> auditTrailEntries)
    {
      if (items == null)
      {
        throw new ArgumentNullException(nameof(items));
      }

      if (auditTrailEntries == null)
      {
        throw new ArgumentNullException(nameof(auditTrailEntries));
      }

      var additionalItems = new Set<IDataItem>();

      // Items named in audit trail relations are locked together with the changed items.
      foreach(SharedItemAuditTrailEntry auditEntry in auditTrailEntries)
      {
        foreach(SharedItemAuditTrailEntryRelation relation in auditEntry.Relations)
        {
          additionalItems.Add(relation.Item);
        }
      }

      var parents = new Set<IDataItem>();

      foreach (IDataItem item in items)
      {
        var dataItem = item as DataItem;

        // Parents are locked for non-recursive deletes and moves, for renames and inserts, and for
        // updates of versioned types; data sources never lock a parent.
        if (((dataItem.Deleted || dataItem.Moved) && !dataItem.Recursive) || 
            dataItem.Renamed || dataItem.Inserted || ( dataItem.Updated && dataItem.IsTypeVersioned) )
        {
          if (item is IDataSource == false)
          {
            if (item.Parent is IFolder)
            {
              var parent = item.Parent as DataItem;

              // A parent counts only if it is neither inserted nor deleted and its
              // VersionTransactionNumber equals the current one.
              if (parent != null && !parent.Inserted && !parent.Deleted && parent.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber)
              {
                parents.Add(parent);
              }
            }

            // For a moved item, the previous folder is checked by the same rules.
            if (dataItem.OldParentIsValid && dataItem.OldParent is IFolder)
            {
              var oldParent = dataItem.OldParent as DataItem;

              if (oldParent != null && !oldParent.Inserted && !oldParent.Deleted && oldParent.VersionTransactionNumber == DataItem.CurrentVersionTransactionNumber)
              {
                parents.Add(oldParent);
              }
            }
          }
        }
      }

      var firstNonInsertedItems = new Set<IDataItem>();

      var relativeItems = new Set<IDataItem>(items);

      relativeItems.AddMany(additionalItems);

      foreach (IDataItem currentItem in relativeItems)
      {
        IDataItem item = currentItem;

        IDataItem parentItem;
        // Climbs while GetParentToLock finds a non-folder parent. For C under B under folder A,
        // the climb stops at B, which is locked unless it is inserted.
        while ((parentItem = GetParentToLock(item)) != null)
        {
          item = parentItem;
        }

        if (item != null)
        {
          var dataItem = item as DataItem;

          if (!dataItem.Inserted)
          {
            firstNonInsertedItems.Add(dataItem);
          }
        }
      }

      var guids = new Set<Guid>();

      guids.AddMany(parents.Select(item => item.Id));
      guids.AddMany(firstNonInsertedItems.Select(item => item.Id));
      return guids;
    }

    /// <summary>
    /// Returns null for a null item, for a data source, or when the parent is a folder. A
    /// non-recursive delete follows OldParent instead of Parent.
    /// </summary>
    private static IDataItem GetParentToLock(IDataItem item)
    {
      if (item == null || item is IDataSource)
      {
        return null;
      }

      IDataItem parent;

      var dataItem = item as DataItem;
      if (item.Deleted && !dataItem.Recursive)
      {
        parent = dataItem.OldParent;
      }
      else
      {
        parent = item.Parent;
      }

      if (parent is IFolder)
      {
        return null;
      }

      return parent;
    }
  }
}
