/*
 * Adds one source item to Machine.CopyItemList: the one whose CopiedId matches the most recently
 * created target item that still has a source counterpart. Target items are sorted by creation
 * start time in ascending order and then scanned from newest to oldest.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Mivotor.Chromeleon.Data;

    internal class SourceItemOfLastCreatedTargetItemToCopyItemListAdded : ICustomizedSyncStatus
	{
		#region Implementation of ICustomizedSyncStatus

		public CustomizedSyncStatus Name
		{
			get { return CustomizedSyncStatus.SourceItemOfLastCreatedTargetItemToCopyItemListAdded; }
		}

		public Instance Machine { get; set; }

		public void Transform()
		{
			List<KeyValuePair<Guid, IDataItem>> targetCopyItemListSortedByCreationDate = GetTargetItemListSortedByCreationDate();

			var lastCreatedTargetItemCopyId = GetCopiedIdOfLastCreatedTargetItem(targetCopyItemListSortedByCreationDate);

			// Guid.Empty means the target list was empty. The ContainsKey check also rejects the
			// leftover key when no target matched.
			if (lastCreatedTargetItemCopyId != Guid.Empty && Machine.SourceItemList.ContainsKey(lastCreatedTargetItemCopyId))
			{
				Machine.CopyItemList.Add(Machine.SourceItemList[lastCreatedTargetItemCopyId]);
			}
			Workflow.Transform(this);
		}

		private Guid GetCopiedIdOfLastCreatedTargetItem(IList<KeyValuePair<Guid, IDataItem>> targetCopyItemListSortedByCreationDate)
		{
			var copiedId = Guid.Empty;
			var targetItemCount = targetCopyItemListSortedByCreationDate.Count;
			// Example: targets a, b and c are listed in creation order and only a and b exist in
			// the source, so c is skipped, b matches and the loop stops. If nothing matches,
			// copiedId keeps the oldest item's key.
			for (var i = targetItemCount; i > 0; i--)
			{
				copiedId = targetCopyItemListSortedByCreationDate[i - 1].Key;
				if(Machine.SourceItemList.ContainsKey(copiedId))
					break;
			}

			return copiedId;
		}

		private List<KeyValuePair<Guid, IDataItem>> GetTargetItemListSortedByCreationDate()
		{
			var targetCopyItemList = Machine.TargetItemList.ToList();
			targetCopyItemList.Sort((firstPair, nextPair) => firstPair.Value.CreationLogEntry.StartTime.CompareTo(nextPair.Value.CreationLogEntry.StartTime));
			return targetCopyItemList;
		}

		#endregion
	}
}
