/*
 * Yields the folders and loaded children of a parent item recursively, hiding deleted items unless
 * they belong to a transaction; an item that is not a parent yields nothing.
 */
using System.Collections.Generic;
using System.Transactions;
using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;


namespace Mivotor.Chromeleon.Data
{
  public abstract partial class DataItem : IDataItem, INotifyPropertyChanged, ICmSerializable, ICacheable
  {
    #region Access to ancestor items

    public IEnumerable<IDataItem> GetItemsRecursively()
    {
      IParentItemInternal iParentItem = this as IParentItemInternal;

      if (iParentItem != null)
      {
        // Deleted items that still carry a transaction are kept, so an item being copied stays
        // visible.
        foreach (IDataItem iDataItem in iParentItem.GetFoldersAndLoadedChildrenRecursively())
        {
          // Fix for defect 19749,19736: A blank folder is shown in the tree, though the folder is currently being copied.
          if (iDataItem.Transaction != null || !iDataItem.Deleted)
            yield return iDataItem;
        }
      }

      yield break;
    }

    #endregion
  }
}
