/*
 * Declares seventeen named states with implicit values in declaration order, Initialized as 0 and
 * Finished as 16; ICustomizedSyncStatus in the same namespace uses it as the type of Name.
 */
using log4net;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    /// <summary>
    /// Inserting a member shifts the value of every later one, so any stored or compared numbers
    /// would change.
    /// </summary>
    public enum CustomizedSyncStatus { Initialized,
                                ItemTypeIdValidated,
                                SourceValidated,
                                SourceItemListCreated,
                                TargetValidated,
                                TargetItemListCreated,
                                EmptyCopyItemListCreated,
                                ItemsMissingOnTargetToCopyItemListAdded,
                                SourceItemOfLastCreatedTargetItemToCopyItemListAdded,
                                ItemsCopied,
                                UseBackupLimitValidated,
                                EmptyOldSourceItemListCreated,
                                OldSourceItemsAddedToList,
                                OldSourceItemsNotOnTargetRemovedFromList,
                                OldSourceItemsWithCopyErrorRemovedFromList,
                                OldSourceItemsRemoved,
                                Finished
    }
}
