/*
 * Drives the customized sync as a chain of statuses. Each status does its work and calls Transform
 * with itself, and Transform picks the successor from the status's Name and hands it to
 * Machine.ChangeStatus. The chain validates the item type, source and target, builds the source,
 * target and copy lists, and copies items. If a backup limit is in use, it then narrows and
 * removes old source items. Several steps check a list on Machine and divert to the stop helper,
 * which logs and then either throws or returns Finished.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
	using System;
	using Mivotor.Chromeleon.Data;

    internal static class Workflow
	{
		/// <summary>
		/// Executes a <see cref="ICustomizedSyncStatus"/> and changes it when the status had been changed.
		/// </summary>
		internal static void Transform(ICustomizedSyncStatus customizedSyncStatus)
		{
			if (customizedSyncStatus == null)
				return;

			var newCustomizedSyncStatus = (ICustomizedSyncStatus) null;
			switch (customizedSyncStatus.Name)
			{
				case CustomizedSyncStatus.Initialized:
					newCustomizedSyncStatus = new ItemTypeIdValidated();
					break;

				case CustomizedSyncStatus.ItemTypeIdValidated:
					newCustomizedSyncStatus = new SourceValidated();
					break;

				case CustomizedSyncStatus.SourceValidated:
					// An empty source ends the run before any list is built.
					newCustomizedSyncStatus = customizedSyncStatus.Machine.SourceItem.Children.Count > 0 ?
						new SourceItemListCreated() : LogStopMessageAndThrowExceptionOrGetFinishStatus("Empty source. Nothing to synchronize.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.SourceItemListCreated:
					newCustomizedSyncStatus = (customizedSyncStatus.Machine.SourceItemList.Count > 0) ?
						new TargetValidated() : LogStopMessageAndThrowExceptionOrGetFinishStatus(String.Format("Empty source list of type {0}. Nothing to synchronize.",
							customizedSyncStatus.Machine.ItemTypeId), customizedSyncStatus);
					break;

				case CustomizedSyncStatus.TargetValidated:
					newCustomizedSyncStatus = new TargetItemListCreated();
					break;

				case CustomizedSyncStatus.TargetItemListCreated:
					newCustomizedSyncStatus = new EmptyCopyItemListCreated();
					break;

				case CustomizedSyncStatus.EmptyCopyItemListCreated:
					newCustomizedSyncStatus = new ItemsMissingOnTargetToCopyItemListAdded();
					break;

				case CustomizedSyncStatus.ItemsMissingOnTargetToCopyItemListAdded:
					newCustomizedSyncStatus = new SourceItemOfLastCreatedTargetItemToCopyItemListAdded();
					break;

				case CustomizedSyncStatus.SourceItemOfLastCreatedTargetItemToCopyItemListAdded:
					// With nothing to copy, both the copying and the old-item cleanup are skipped.
					newCustomizedSyncStatus = (customizedSyncStatus.Machine.CopyItemList.Count > 0) ? new ItemsCopied() :
						LogStopMessageAndThrowExceptionOrGetFinishStatus("Empty copy list. Nothing to synchronize.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.ItemsCopied:
					newCustomizedSyncStatus = new UseBackupLimitValidated();
					break;

				case CustomizedSyncStatus.UseBackupLimitValidated:
					// Without a backup limit, old source items are kept and the run ends here.
					newCustomizedSyncStatus = customizedSyncStatus.Machine.UseBackupLimit ? new EmptyOldSourceItemListCreated() :
						LogStopMessageAndThrowExceptionOrGetFinishStatus("Removing of old source items is disabled.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.EmptyOldSourceItemListCreated:
					// This check reads SourceItemList; OldSourceItemList is first checked only
					// after OldSourceItemsAddedToList.
					newCustomizedSyncStatus = (customizedSyncStatus.Machine.SourceItemList.Count > 0) ? new OldSourceItemsAddedToList() :
						LogStopMessageAndThrowExceptionOrGetFinishStatus("No sources item found. Nothing to remove.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.OldSourceItemsAddedToList:
					newCustomizedSyncStatus = (customizedSyncStatus.Machine.OldSourceItemList.Count > 0) ? new OldSourceItemsNotOnTargetRemovedFromList() :
						LogStopMessageAndThrowExceptionOrGetFinishStatus("No old sources item found. Nothing to remove.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.OldSourceItemsNotOnTargetRemovedFromList:
					// The count is checked again after each narrowing status, so a list that has
					// become empty finishes before OldSourceItemsRemoved.
					newCustomizedSyncStatus = (customizedSyncStatus.Machine.OldSourceItemList.Count > 0) ? new OldSourceItemsWithCopyErrorRemovedFromList() :
						LogStopMessageAndThrowExceptionOrGetFinishStatus("Empty old source item list. Nothing to remove.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.OldSourceItemsWithCopyErrorRemovedFromList:
					newCustomizedSyncStatus = (customizedSyncStatus.Machine.OldSourceItemList.Count > 0) ? new OldSourceItemsRemoved() :
						LogStopMessageAndThrowExceptionOrGetFinishStatus("Empty old source item list. Nothing to remove.", customizedSyncStatus);
					break;

				case CustomizedSyncStatus.OldSourceItemsRemoved:
					// If Machine.Exceptions holds anything, its first entry is thrown here and
					// Finished is never set.
					ThrowCopyException(customizedSyncStatus);
					newCustomizedSyncStatus = new Finished();
					break;
			}

			// A Name with no case above leaves the successor null, and null is passed to
			// ChangeStatus.
			customizedSyncStatus.Machine.ChangeStatus(newCustomizedSyncStatus);
		}

		private static void ThrowCopyException(ICustomizedSyncStatus customizedSyncStatus)
		{
			// Only the first exception is thrown; any further entries stay in the list.
			if (customizedSyncStatus.Machine.Exceptions.Count > 0)
			{
				throw customizedSyncStatus.Machine.Exceptions[0];
			}
		}

		private static ICustomizedSyncStatus LogStopMessageAndThrowExceptionOrGetFinishStatus(string stopMessage, ICustomizedSyncStatus customizedSyncStatus)
		{
            TaskInterpreter.TaskInterpreterLogHelper.LogInfo(stopMessage);
			// Order matters here: a data vault downtime error takes precedence over recorded
			// exceptions, and only with neither does the early stop count as a normal finish. For
			// example, an empty copy list with one recorded exception throws that exception
			// instead of finishing.
			if (customizedSyncStatus.Machine.ErrorCausedOfActiveDowntime)
			{
				throw customizedSyncStatus.Machine.DataVaultUnavailabilityException;
			}
			ThrowCopyException(customizedSyncStatus);
			var finishSatus = new Finished();
			return finishSatus;
		}
	}
}
