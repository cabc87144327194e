/*
 * Sync step that drops from OldSourceItemList every item whose CopiedId has no match in
 * TargetItemList, keeping the rest. It logs how many were dropped, then calls Workflow.Transform.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class OldSourceItemsNotOnTargetRemovedFromList : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.OldSourceItemsNotOnTargetRemovedFromList; }
        }

        
        public void Transform()
        {
            var itemsToRemoveFromList = GetOldSourceItemsNotOnTarget();
            RemoveOldSourceItemsNotOnTargetFromList(itemsToRemoveFromList);
            TaskInterpreterLogHelper.LogInfo(string.Format("Removed {0} items from old source item list, because no corresponding target item found.", itemsToRemoveFromList.Count()));
            Workflow.Transform(this);
        }

        #endregion

        private IEnumerable<IDataItem> GetOldSourceItemsNotOnTarget()
        {
            // ToList takes a snapshot first. Removing from a List<T> while a lazy query still
            // walks it would throw on the next step of enumeration.
            var itemsToRemoveFromList = Machine.OldSourceItemList.Where(dataItem => Machine.TargetItemList.ContainsKey(dataItem.CopiedId) == false).ToList();
            return itemsToRemoveFromList;
        }

        private void RemoveOldSourceItemsNotOnTargetFromList(IEnumerable<IDataItem> itemsToRemoveFromList)
        {
            foreach (var item in itemsToRemoveFromList)
            {
                // Remove deletes only the first entry equal to the item, so an item listed twice
                // leaves one entry behind.
                Machine.OldSourceItemList.Remove(item);
            }
        }
    }
}
