/*
 * Sync step that queues each source item whose key is absent from TargetItemList onto
 * CopyItemList, then calls Workflow.Transform.
 */
using System.Linq;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class ItemsMissingOnTargetToCopyItemListAdded : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.ItemsMissingOnTargetToCopyItemListAdded; }
        }

        
        public void Transform()
        {
            foreach (var sourceItemCopyId in Machine.SourceItemList.Keys.Where(sourceItemCopyId => Machine.TargetItemList.ContainsKey(sourceItemCopyId) == false))
            {
                // Appends to the existing CopyItemList, so anything queued earlier stays. Items
                // already on the target are not queued here.
                Machine.CopyItemList.Add(Machine.SourceItemList[sourceItemCopyId]);
            }

            Workflow.Transform(this);
        }

        #endregion
    }
}
