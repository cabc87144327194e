/*
 * Sync step that drops from OldSourceItemList each item whose CopiedId was recorded in
 * CopyErrorItemList, then calls Workflow.Transform.
 */
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class OldSourceItemsWithCopyErrorRemovedFromList : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.OldSourceItemsWithCopyErrorRemovedFromList; }
        }

        
        public void Transform()
        {
            var itemsToRemoveFromList = GetOldSourceItemsWithCopyError();
            RemoveOldSourceItemsNotOnTargetFromList(itemsToRemoveFromList);
            // The number logged is the size of CopyErrorItemList, not the number removed here. It
            // can include failed items that were never on OldSourceItemList.
            TaskInterpreterLogHelper.LogInfo(string.Format("Removed {0} items from old source item list, because of a copy error.", Machine.CopyErrorItemList.Count));
            Workflow.Transform(this);
        }

        #endregion

        private IEnumerable<IDataItem> GetOldSourceItemsWithCopyError()
        {
            // ToList snapshots the matches so the list can be changed afterwards. Only the keys of
            // CopyErrorItemList are consulted.
            var itemsToRemoveFromList = Machine.OldSourceItemList.Where(dataItem => Machine.CopyErrorItemList.ContainsKey(dataItem.CopiedId)).ToList();
            return itemsToRemoveFromList;
        }

        /// <summary>
        /// Despite its name, this removes whatever items it is given, which here are the ones with
        /// copy errors.
        /// </summary>
        private void RemoveOldSourceItemsNotOnTargetFromList(IEnumerable<IDataItem> itemsToRemoveFromList)
        {
            foreach (var item in itemsToRemoveFromList)
            {
                Machine.OldSourceItemList.Remove(item);
            }
        }
    }
}
