using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Represents all transfer operation add-ins.  These are the global
    /// transfer types, comparable to the "Make Copy" option in CM5.Copy
    /// leaves the original file in place.  Copying a folder results in all
    /// children of the folder being recursively copied, unchanged, to the
    /// target destination.
    /// </summary>
    /// <seealso cref="TaskTransferAddinBase"/>
    public enum TransferFlags
    {
        /// <summary>
        /// Move or Archive original file or folder to another storage location
        /// depending on the destination Data Vault or File System and removes
        /// the original object.  This enum value is internally used by CM to
        /// move object between local folders.
        /// </summary>
        Move,

        /// <summary>
        /// Copy the original file or folder to another storage location depending on
        /// the destination Data Vault or File System without removing the original.
        /// </summary>
        Copy
    }

    /// <summary>
    /// Enum type to describe one of the process steps during a file transfer.
    /// </summary>
    public enum TaskInstanceErrorCode
    {
        /// <summary>
        /// Item is temporarily locked (current retry count is MaximumRetryCount - 1 to 0).
        /// </summary>
        ErrorIsTemporarlyLocked,

        /// <summary>
        /// copy item transaction failed.
        /// </summary>
        ErrorCopyItem,

        /// <summary>
        /// Old target item still exists, checking item has modified already (ModifiedBeforeFQNDate).
        /// </summary>
        ErrorOldItemLeft,

        /// <summary>
        /// Failed to release temporary lock the source file/folder.
        /// </summary>
        ErrorReleaseTemporaryLock,

        /// <summary>
        /// Cache transaction failed (SQLite actions e.g. deletion of old target item folder or caching of transfer result).
        /// </summary>
        ErrorCacheTransaction,

        /// <summary>
        /// aborted transaction.
        /// </summary>
        ErrorAbortedTransaction,

        /// <summary>
        /// Thrown if the task execution has failed with an unexpected exeption.
        /// </summary>
        ErrorUnknownException,

        /// <summary>
        /// One or more files disappeared during transfer.
        /// </summary>
        ErrorCheckBeforeUploadCompletedFailed,

        /// <summary>
        /// One or more files were modified during transfer.
        /// </summary>
        ErrorModifiedBeforeUploadCompleted,

        /// <summary>
        /// Target parent is not locked, thus the target folder wasn't
        /// created while processing a transaction.
        /// </summary>
        FatalTargetParentIsNotLocked,

        /// <summary>
        /// Source item does not exist, thus the source item is missing
        /// when appying a CommandPermanentLockItem in a TaskTransaction.
        /// </summary>
        FatalSourceItemNotFound,

        /// <summary>
        /// Source folder is permanent locked, thus it is not available/displayed 
        /// (also show permanent locked but 0 assigned items) in course
        /// of the requested query for locked items
        /// (e.g. if a CommandPermanentLockItem is applied).
        /// </summary>
        FatalIsPermanentLocked,

        /// <summary>
        /// Redirection url is invalid, thus the transfer was rejected.
        /// </summary>
        FatalPermanentLockForInvalidRedirectionUrl,

        /// <summary>
        /// Unsupported Chromeleon 6 object handle for VpEnumerator class.
        /// </summary>
        FatalUnsupportedObjectHandle,

        /// <summary>
        /// Source data vaults is not supported.
        /// </summary>
        FatalNotSupportedSourceDataVault,

        /// <summary>
        /// Missing user privileges. Currently thrown, when transferring private items.
        /// </summary>
        FatalMissingUserPrevileges,

        /// <summary>
        /// Lost permanent lock, thus the transfer was rejected.
        /// </summary>
        FatalLostPermanentLockException,

        /// <summary>
        /// One or more files were modified during transfer.
        /// </summary>
        FatalModifiedBeforeDownloadCompleted,

        /// <summary>
        /// One or more files disappeared during transfer and could not be recovered. They may never have arrived at the destination.
        /// </summary>
        FatalCheckBeforeDownloadCompletedFailed,

        /// <summary>
        /// Target item is not available/missing in the controller vault. Thus, 
        /// the trigger time can not be set for the controller vault item.
        /// </summary>
        FatalControllerVaultItemNotFoundException,

        /// <summary>
        /// Modified source folder is caused by a newly created extraneous 
        /// file inside the permanent locked source folder.
        /// </summary>
        FatalModifiedPermanentLock,

        /// <summary>
        /// ParentItem of controller vault is not a subfolder of the
        /// general instruments folder.
        /// </summary>
        FatalParentItemOfControllerVaultItemIsNotSubFolder,

        /// <summary>
        /// Target Item of Transfer Task exeeds maximum path limitation.
        /// </summary>
        FatalMaxPathLengthLimitExceededException,

        /// <summary>
        /// Removal of existing target item failed, e.g. used by S3Explorer.
        /// </summary>
        FatalRemovingExistingTargetItemFailed,

        /// <summary>
        /// Operation with specifed source/target parameters is not supported
        /// </summary>
        FatalUnsupportedFeatureException,

        /// <summary>
        /// No SmartX startup base method was found.
        /// </summary>
        FatalNoSmartXStartupBaseMethodFound,

        /// <summary>
        /// Thrown if the task execution has failed with an unexpected exeption.
        /// </summary>
        FatalErrorException,

        /// <summary>
        /// Versioning must be enabled in order to export items 
        /// </summary>
        FatalErrorVersioningDisabled,

        /// <summary>
        /// maps to the fatal aborted transaction.
        /// </summary>
        FatalErrorCopyItem,

        // The codes 020's task errors report under names of their own.
        CreationFailed,
        NotUpdatable,
        NetworkPath,
        RunExternalProgramActionError,
        InvalidSource,
        InvalidSourceItemType,
        Unexpected,
        NoTaskActionDefined,
        DataVaultContentMissingConfiguration,
        NotSupported,
        OnlyAllowedMovingSequenceFromLocalToRemoteException,
    }

    /// <summary>
    /// Describes the possible policies which can be applied to parallel executions of a task
    /// </summary>
    [Mivotor.Common.Serialization.CmDataContractAttribute]
    public enum TaskInstancesPolicy
    {
        /// <summary>
        /// ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        UnknownEnumValue,
        /// <summary>
        /// more instances can be running
        /// </summary>
        Parallel,
        /// <summary>
        /// if a task_instance is already running it will be ignored
        /// </summary>
        IgnoreNew,
        /// <summary>
        /// existing parallel instances will be aborted
        /// </summary>
        StopExisting,
        /// <summary>
        /// only one task must run at once: other instances will be waiting
        /// </summary>
        Queue,
    }
    /// <summary>
    /// The status of a TaskInterpreter: Only for internal use.
    /// </summary>
    public enum TaskInterpreterStatus
    {
        /// <summary>
        /// ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        UnknownEnumValue,
        /// <summary>
        /// TaskInterpreter-Status: Initialized
        /// </summary>
        Initialized,
        /// <summary>
        /// TaskInterpreter-Status: Stopped
        /// </summary>
        Stopped,
        /// <summary>
        /// TaskInterpreter-Status: Interrupted
        /// </summary>
        Interrupted,
        /// <summary>
        /// TaskInterpreter-Status: HandleDataItems
        /// </summary>
        HandleDataItems,
        /// <summary>
        /// TaskInterpreter-Status: DoActions
        /// </summary>
        DoActions,
        // States a resumed task may be in (020 reads them).
        HandleError,
        PostAction
    }
    /// <summary>
    /// The type of a trigger.
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        UnknownEnumValue,
        /// <summary>
        /// TriggerType: Manually
        /// </summary>
        Manually,
        /// <summary>
        /// TriggerType: Hourly
        /// </summary>
        Hourly,
        /// <summary>
        /// TriggerType: Daily
        /// </summary>
        Daily,
        /// <summary>
        /// TriggerType: Weekly
        /// </summary>
        Weekly,
        /// <summary>
        /// TriggerType: Monthly
        /// </summary>
        Monthly,
    }
    /// <summary>
    /// The type of a task query.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataContractAttribute]
    public enum TaskQueryType
    {
        /// <summary>
        /// TaskQueryType: ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        Unknown,
        /// <summary>
        /// TaskQueryType: All
        /// </summary>
        All,
        /// <summary>
        /// TaskQueryType: Latest
        /// </summary>
        Latest,
        /// <summary>
        /// TaskQueryType: Earliest
        /// </summary>
        Earliest,
        /// <summary>
        ///  TaskQueryType: Next
        /// </summary>
        Next,
        /// <summary>
        /// TaskQueryType: Disabled
        /// </summary>
        Disabled,
        /// <summary>
        /// TaskQueryType: Enabled
        /// </summary>
        Enabled
    }
    /// <summary>
    /// The status of a task.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataContractAttribute]
    public enum TaskStatus
    {
        /// <summary>
        /// ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        UnknownEnumValue,
        /// <summary>
        /// TaskStatus: Waiting
        /// </summary>
        Waiting,
        /// <summary>
        /// TaskStatus: Finished
        /// </summary>
        Finished,
        /// <summary>
        /// TaskStatus: Running
        /// </summary>
        Running,
        /// <summary>
        /// TaskStatus: WaitingForRetry
        /// </summary>
        WaitingForRetry,
        /// <summary>
        /// TaskStatus: Failed
        /// </summary>
        Failed
    }
    /// <summary>
    /// The type of status errors.
    /// </summary>
    public enum TaskStatusErrorType
    {
        /// <summary>
        /// ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        UnknownEnumValue,
        /// <summary>
        /// TaskStatusErrorType: FatalError
        /// </summary>
        FatalError,
        /// <summary>
        /// TaskStatusErrorType: RecoverableError
        /// </summary>
        RecoverableError,
        /// <summary>
        /// TaskStatusErrorType: UnknownError
        /// </summary>
        UnknownError,
        /// <summary>
        /// TaskStatusErrorType: None
        /// </summary>
        None
    }
    /// <summary>
    /// Determines the result of an update-operation
    /// on a task when it already exists.
    /// </summary>
    /// <seealso cref="All"/>
    /// <seealso cref="Definition"/>
    /// <seealso cref="Identifier"/>
    /// <seealso cref="Result"/>
    public enum TaskUpdateType
    {
        /// <summary>
        /// ReadOnly: may be returned if the value comes from CM4
        /// </summary>
        UnknownEnumValue,
        /// <summary>
        /// All parts of the task will be updated.
        /// </summary>
        All,
        /// <summary>
        /// Only the definition of the task will be updated.
        /// This is all the parameters to the addins.
        /// </summary>
        Definition,
        /// <summary>
        /// Only the identifier of the task will be updated.
        /// This is all the general parameters of the task.
        /// </summary>
        Identifier,
        /// <summary>
        /// Only the information about the latest run of the task will be updated.
        /// </summary>
        Result
    }
    /// <summary>
    /// Instructs the file-transfer when a target already exists.
    /// </summary>
    public enum TransferExistingTargetRule
    {
        /// <summary>
        /// If the target already exists, it is overwritten in its entirety without regard of
        /// what actually is inside the target-directory.
        /// </summary>
        Overwrite = 0,
        /// <summary>
        /// If the source already exists, it is not copied over.
        /// </summary>
        DoNotTransfer
    }

    /// <summary>
    /// Describes the available external program options
    /// </summary>
    public enum TransferExternalProgramOption
    {
        /// <summary>
        /// No external program will be run
        /// </summary>
        None,
        /// <summary>
        /// The program will be run after the transfer, on the result directory
        /// </summary>
        RunAfterSuccessfulTransfer,
        /// <summary>
        /// The transferred sequences will be passed one-by-one to the external program
        /// </summary>
        RunAfterEachSuccessfulTransferredSequence,
    }

}
