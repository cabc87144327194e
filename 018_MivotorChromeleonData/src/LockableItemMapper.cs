/*
 * Adds handling of a container's locked flag to cached item mapping. The flag is bound for send
 * statements, read back into LockableItemData when item data is set, and copied into an item's
 * prefetched data when present. The locked column is also listed as an optional prefetch column so
 * result rows can carry it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;

using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using System.Data;

namespace Mivotor.Chromeleon.Data
{
    internal abstract class LockableItemMapper : CacheItemMapper
    {
        protected LockableItemMapper(DbConnectionAdapter adapter, Type itemType) : base(adapter, itemType)
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ContainerLockedColumn, "Locked", StatementTypes.Send));
        }

        protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
        {
            base.SetItemData(data, resultRow);

            LockableItemData itemData = data as LockableItemData;
            // The row must contain the locked column typed as bool before the cast. The same value
            // is stored as SavedLockedState, so the loaded and saved states start out equal.
            CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ContainerLockedColumn, typeof(bool));
            itemData.Locked = (bool)resultRow[DatabaseSchema.ContainerLockedColumn];
            itemData.SavedLockedState = itemData.Locked;
        }

        public override void SetPrefetchedData(IDataItem item, IDictionary<DataColumn, object> resultRow)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (resultRow == null)
                throw new ArgumentNullException("resultRow");
            base.SetPrefetchedData(item, resultRow);
            PreFetchedData backup = (item as DataItem).PreFetchedData;
            // When the base call left no PreFetchedData on the item, the locked column is not read
            // at all.
            if (backup == null)
                return;

            CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ContainerLockedColumn, typeof(bool));
            bool locked = (bool)resultRow[DatabaseSchema.ContainerLockedColumn];

            backup.Locked = locked;
        }

        /// <summary>
        /// Only the locked column is offered as optional prefetched data here.
        /// </summary>
        protected override IEnumerable<DataColumn> GetOptionalPreFetchedDataColumns()
        {
            return new[] { DatabaseSchema.ContainerLockedColumn };
        }
    }
}
