/*
 * Sync step that collects source items whose last update started before a cutoff into
 * OldSourceItemList. The cutoff is the current local time minus UsedBackupTimeLimit. The step then
 * logs the size of the list and calls Workflow.Transform.
 */
using System;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    internal class OldSourceItemsAddedToList : ICustomizedSyncStatus
    {
        #region ICustomizedSyncStatus Members

        public Instance Machine { get; set; }

        public CustomizedSyncStatus Name
        {
            get { return CustomizedSyncStatus.OldSourceItemsAddedToList; }
        }

        
        public void Transform()
        {
            var oldestLastModification = GetOldestLastModificationDateTime();
            AddSourceItemsOlderThanGivenDate(oldestLastModification);
            TaskInterpreterLogHelper.LogInfo(string.Format("Found {0} source items older than {1}", Machine.OldSourceItemList.Count, oldestLastModification));

            Workflow.Transform(this);
        }

        #endregion

        private DateTime GetOldestLastModificationDateTime()
        {
            var range = Machine.CustomizedSyncParameters.UsedBackupTimeLimit;
            // For example, a limit that converts to 30 days, run at noon, gives a cutoff of noon
            // 30 days earlier.
            return DateTime.Now.Subtract(range.ToTimeSpan());
        }

        private void AddSourceItemsOlderThanGivenDate(DateTime oldestLastModification)
        {
            // The comparison is strict, so an item whose StartTime equals the cutoff is left out.
            // Items are appended, so OldSourceItemList must already exist, as
            // EmptyOldSourceItemListCreated ensures.
            var sourceItemsToRemove = Machine.SourceItemList.Where(keyValuePair => keyValuePair.Value.LastUpdateLogEntry.StartTime < oldestLastModification);
            foreach (var keyValuePair in sourceItemsToRemove)
            {
                Machine.OldSourceItemList.Add(keyValuePair.Value);
            }
        }
    }
}
