namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// The scheduler's texts (task and action messages, errors); AbstractActionListValidator reads
    /// the ActionValidationResult_ texts by name from the same resources.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources()
        {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static string ActionValidationResult_RunActionsForNoSourceItems
        {
            get
            {
                return ResourceManager.GetString("ActionValidationResult_RunActionsForNoSourceItems", resourceCulture);
            }
        }
        internal static string ActionValidationResult_WrongActionDefinitionForForNoSourceItems
        {
            get
            {
                return ResourceManager.GetString("ActionValidationResult_WrongActionDefinitionForForNoSourceItems", resourceCulture);
            }
        }
        internal static string AtLeastOneActionFailed
        {
            get
            {
                return ResourceManager.GetString("AtLeastOneActionFailed", resourceCulture);
            }
        }
        internal static string CacheAlgorithmEventArgs_Message_must_be_set
        {
            get
            {
                return ResourceManager.GetString("CacheAlgorithmEventArgs_Message_must_be_set", resourceCulture);
            }
        }
        internal static string CacheCleaner_ObserveLimit_Items_removed_
        {
            get
            {
                return ResourceManager.GetString("CacheCleaner_ObserveLimit_Items_removed_", resourceCulture);
            }
        }
        internal static string CacheCleaner_ObserveLimit_Start_removing__0__items_
        {
            get
            {
                return ResourceManager.GetString("CacheCleaner_ObserveLimit_Start_removing__0__items_", resourceCulture);
            }
        }
        internal static string CleanupDownloadStarted
        {
            get
            {
                return ResourceManager.GetString("CleanupDownloadStarted", resourceCulture);
            }
        }
        internal static string CopiedAclsOf
        {
            get
            {
                return ResourceManager.GetString("CopiedAclsOf", resourceCulture);
            }
        }
        internal static string CopiedSubItem
        {
            get
            {
                return ResourceManager.GetString("CopiedSubItem", resourceCulture);
            }
        }
        internal static string CopyFailed
        {
            get
            {
                return ResourceManager.GetString("CopyFailed", resourceCulture);
            }
        }
        internal static string CopySuccess
        {
            get
            {
                return ResourceManager.GetString("CopySuccess", resourceCulture);
            }
        }
        internal static string CopySuccessIfNewer
        {
            get
            {
                return ResourceManager.GetString("CopySuccessIfNewer", resourceCulture);
            }
        }
        internal static string CopySuccessOverwrite
        {
            get
            {
                return ResourceManager.GetString("CopySuccessOverwrite", resourceCulture);
            }
        }
        internal static string CurrentVersionIsNeedsToBeUpgradedFirst
        {
            get
            {
                return ResourceManager.GetString("CurrentVersionIsNeedsToBeUpgradedFirst", resourceCulture);
            }
        }
        internal static string DataVaultNotExistRestartServices
        {
            get
            {
                return ResourceManager.GetString("DataVaultNotExistRestartServices", resourceCulture);
            }
        }
        internal static string DestinationItemHasADifferentOriginal
        {
            get
            {
                return ResourceManager.GetString("DestinationItemHasADifferentOriginal", resourceCulture);
            }
        }
        internal static string DestinationItemIsRedirectedItSelf
        {
            get
            {
                return ResourceManager.GetString("DestinationItemIsRedirectedItSelf", resourceCulture);
            }
        }
        internal static string DestinationObjectAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("DestinationObjectAlreadyExists", resourceCulture);
            }
        }
        internal static string DetectedCachedNetworkSequence
        {
            get
            {
                return ResourceManager.GetString("DetectedCachedNetworkSequence", resourceCulture);
            }
        }
        internal static string DownloadCompleted
        {
            get
            {
                return ResourceManager.GetString("DownloadCompleted", resourceCulture);
            }
        }
        internal static string DownloadDataTransfered
        {
            get
            {
                return ResourceManager.GetString("DownloadDataTransfered", resourceCulture);
            }
        }
        internal static string ErorrCheckingModification
        {
            get
            {
                return ResourceManager.GetString("ErorrCheckingModification", resourceCulture);
            }
        }
        internal static string ErrorAccessRemoteItem
        {
            get
            {
                return ResourceManager.GetString("ErrorAccessRemoteItem", resourceCulture);
            }
        }
        internal static string ErrorAccessXVaultItem
        {
            get
            {
                return ResourceManager.GetString("ErrorAccessXVaultItem", resourceCulture);
            }
        }
        internal static string ErrorChromeleon6DataSourceIsNotAvalailableAtPresent
        {
            get
            {
                return ResourceManager.GetString("ErrorChromeleon6DataSourceIsNotAvalailableAtPresent", resourceCulture);
            }
        }
        internal static string ErrorChromeleon6InvalidLogonUserModeEnabled
        {
            get
            {
                return ResourceManager.GetString("ErrorChromeleon6InvalidLogonUserModeEnabled", resourceCulture);
            }
        }
        internal static string ErrorCopyAtLeastOneItemCouldNotBeCopied
        {
            get
            {
                return ResourceManager.GetString("ErrorCopyAtLeastOneItemCouldNotBeCopied", resourceCulture);
            }
        }
        internal static string ErrorCopyItemAtLeastOneActionFailed
        {
            get
            {
                return ResourceManager.GetString("ErrorCopyItemAtLeastOneActionFailed", resourceCulture);
            }
        }
        internal static string ErrorCopySequence
        {
            get
            {
                return ResourceManager.GetString("ErrorCopySequence", resourceCulture);
            }
        }
        internal static string ErrorDeleteDataItem
        {
            get
            {
                return ResourceManager.GetString("ErrorDeleteDataItem", resourceCulture);
            }
        }
        internal static string ErrorDeleteItem
        {
            get
            {
                return ResourceManager.GetString("ErrorDeleteItem", resourceCulture);
            }
        }
        internal static string ErrorDetail
        {
            get
            {
                return ResourceManager.GetString("ErrorDetail", resourceCulture);
            }
        }
        internal static string ErrorInitializingCm6SdkInstance
        {
            get
            {
                return ResourceManager.GetString("ErrorInitializingCm6SdkInstance", resourceCulture);
            }
        }
        internal static string ErrorInstrumentAuditTrailAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("ErrorInstrumentAuditTrailAlreadyExists", resourceCulture);
            }
        }
        internal static string ErrorIsNotAParent
        {
            get
            {
                return ResourceManager.GetString("ErrorIsNotAParent", resourceCulture);
            }
        }
        internal static string ErrorItemNotFound
        {
            get
            {
                return ResourceManager.GetString("ErrorItemNotFound", resourceCulture);
            }
        }
        internal static string ErrorItemTypeNotSupported
        {
            get
            {
                return ResourceManager.GetString("ErrorItemTypeNotSupported", resourceCulture);
            }
        }
        internal static string ErrorLoadingQueryFile
        {
            get
            {
                return ResourceManager.GetString("ErrorLoadingQueryFile", resourceCulture);
            }
        }
        internal static string ErrorMessagePathLengthExceeded
        {
            get
            {
                return ResourceManager.GetString("ErrorMessagePathLengthExceeded", resourceCulture);
            }
        }
        internal static string ErrorMissingPrivilegesForScheduler
        {
            get
            {
                return ResourceManager.GetString("ErrorMissingPrivilegesForScheduler", resourceCulture);
            }
        }
        internal static string ErrorMovingRedirectedSequence
        {
            get
            {
                return ResourceManager.GetString("ErrorMovingRedirectedSequence", resourceCulture);
            }
        }
        internal static string ErrorNoSmartXBaseMethodFound
        {
            get
            {
                return ResourceManager.GetString("ErrorNoSmartXBaseMethodFound", resourceCulture);
            }
        }
        internal static string ErrorOverwriteExistingItem
        {
            get
            {
                return ResourceManager.GetString("ErrorOverwriteExistingItem", resourceCulture);
            }
        }
        internal static string ErrorParentItemCreation
        {
            get
            {
                return ResourceManager.GetString("ErrorParentItemCreation", resourceCulture);
            }
        }
        internal static string ErrorQueryItemAtLeastOneActionFailed
        {
            get
            {
                return ResourceManager.GetString("ErrorQueryItemAtLeastOneActionFailed", resourceCulture);
            }
        }
        internal static string ErrorRedirectedItemAtLeastOneActionFailed
        {
            get
            {
                return ResourceManager.GetString("ErrorRedirectedItemAtLeastOneActionFailed", resourceCulture);
            }
        }
        internal static string ErrorRemoveAtLeastOneItemCouldNotBeRemoved
        {
            get
            {
                return ResourceManager.GetString("ErrorRemoveAtLeastOneItemCouldNotBeRemoved", resourceCulture);
            }
        }
        internal static string ErrorRemoving
        {
            get
            {
                return ResourceManager.GetString("ErrorRemoving", resourceCulture);
            }
        }
        internal static string ErrorRunningExternalProgram
        {
            get
            {
                return ResourceManager.GetString("ErrorRunningExternalProgram", resourceCulture);
            }
        }
        internal static string ErrorTargetFolderMustBeEmpty
        {
            get
            {
                return ResourceManager.GetString("ErrorTargetFolderMustBeEmpty", resourceCulture);
            }
        }
        internal static string ErrorUnsupportedItemType
        {
            get
            {
                return ResourceManager.GetString("ErrorUnsupportedItemType", resourceCulture);
            }
        }
        internal static string ErrorUnsupportedItemTypeQuery
        {
            get
            {
                return ResourceManager.GetString("ErrorUnsupportedItemTypeQuery", resourceCulture);
            }
        }
        internal static string ErrorUnsupportedItemTypeRedirectedItem
        {
            get
            {
                return ResourceManager.GetString("ErrorUnsupportedItemTypeRedirectedItem", resourceCulture);
            }
        }
        internal static string ErrorVersioningIsDisabled
        {
            get
            {
                return ResourceManager.GetString("ErrorVersioningIsDisabled", resourceCulture);
            }
        }
        internal static string GeneralException
        {
            get
            {
                return ResourceManager.GetString("GeneralException", resourceCulture);
            }
        }
        internal static string GeneralExceptionWithItem
        {
            get
            {
                return ResourceManager.GetString("GeneralExceptionWithItem", resourceCulture);
            }
        }
        internal static string GetListOfCachedNetworkSequencesToDelete
        {
            get
            {
                return ResourceManager.GetString("GetListOfCachedNetworkSequencesToDelete", resourceCulture);
            }
        }
        internal static string Info_Copy_SignedCm6Sequence_RemovedSignature
        {
            get
            {
                return ResourceManager.GetString("Info_Copy_SignedCm6Sequence_RemovedSignature", resourceCulture);
            }
        }
        internal static string Info_Copy_SignedCm6Sequence_UpdateSignature
        {
            get
            {
                return ResourceManager.GetString("Info_Copy_SignedCm6Sequence_UpdateSignature", resourceCulture);
            }
        }
        internal static string InjectionCommandsGenerated
        {
            get
            {
                return ResourceManager.GetString("InjectionCommandsGenerated", resourceCulture);
            }
        }
        internal static string InstrumentAuditTrailAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("InstrumentAuditTrailAlreadyExists", resourceCulture);
            }
        }
        internal static string InvalidParentUrl
        {
            get
            {
                return ResourceManager.GetString("InvalidParentUrl", resourceCulture);
            }
        }
        internal static string InvalidTaskDefinition
        {
            get
            {
                return ResourceManager.GetString("InvalidTaskDefinition", resourceCulture);
            }
        }
        internal static string IsAlreadyLockedSimple
        {
            get
            {
                return ResourceManager.GetString("IsAlreadyLockedSimple", resourceCulture);
            }
        }
        internal static string LocalCachedNetworkSequenceModeOff
        {
            get
            {
                return ResourceManager.GetString("LocalCachedNetworkSequenceModeOff", resourceCulture);
            }
        }
        internal static string LocalCachedNetworkSequenceModeOn
        {
            get
            {
                return ResourceManager.GetString("LocalCachedNetworkSequenceModeOn", resourceCulture);
            }
        }
        internal static string LocalNetworkSequenceCacheUrlAvailable
        {
            get
            {
                return ResourceManager.GetString("LocalNetworkSequenceCacheUrlAvailable", resourceCulture);
            }
        }
        internal static string LocalNetworkSequenceCacheUrlNotAvailable
        {
            get
            {
                return ResourceManager.GetString("LocalNetworkSequenceCacheUrlNotAvailable", resourceCulture);
            }
        }
        internal static string LostPermanentLock
        {
            get
            {
                return ResourceManager.GetString("LostPermanentLock", resourceCulture);
            }
        }
        internal static string MissingPrevilegesForDownloading
        {
            get
            {
                return ResourceManager.GetString("MissingPrevilegesForDownloading", resourceCulture);
            }
        }
        internal static string MoveSuccess
        {
            get
            {
                return ResourceManager.GetString("MoveSuccess", resourceCulture);
            }
        }
        internal static string NetworkSequenceCacheNotFound
        {
            get
            {
                return ResourceManager.GetString("NetworkSequenceCacheNotFound", resourceCulture);
            }
        }
        internal static string NoSourceItemErrorMessage
        {
            get
            {
                return ResourceManager.GetString("NoSourceItemErrorMessage", resourceCulture);
            }
        }
        internal static string NoTaskActionDefined
        {
            get
            {
                return ResourceManager.GetString("NoTaskActionDefined", resourceCulture);
            }
        }
        internal static string NotCopied
        {
            get
            {
                return ResourceManager.GetString("NotCopied", resourceCulture);
            }
        }
        internal static string NotCopiedBecauseItsOlder
        {
            get
            {
                return ResourceManager.GetString("NotCopiedBecauseItsOlder", resourceCulture);
            }
        }
        internal static string NotDataVaultUnavailabilityCacheInitialized
        {
            get
            {
                return ResourceManager.GetString("NotDataVaultUnavailabilityCacheInitialized", resourceCulture);
            }
        }
        internal static string NotMoved
        {
            get
            {
                return ResourceManager.GetString("NotMoved", resourceCulture);
            }
        }
        internal static string NothingToDo
        {
            get
            {
                return ResourceManager.GetString("NothingToDo", resourceCulture);
            }
        }
        internal static string OldDataRemoved
        {
            get
            {
                return ResourceManager.GetString("OldDataRemoved", resourceCulture);
            }
        }
        internal static string OptimizedDownload
        {
            get
            {
                return ResourceManager.GetString("OptimizedDownload", resourceCulture);
            }
        }
        internal static string PDS00_IsRedirectedFrom
        {
            get
            {
                return ResourceManager.GetString("PDS00_IsRedirectedFrom", resourceCulture);
            }
        }
        internal static string PDS00_IsRedirectedTo
        {
            get
            {
                return ResourceManager.GetString("PDS00_IsRedirectedTo", resourceCulture);
            }
        }
        internal static string PDS00_IsRedirectedToUnknownInstrument
        {
            get
            {
                return ResourceManager.GetString("PDS00_IsRedirectedToUnknownInstrument", resourceCulture);
            }
        }
        internal static string PDS01_XVaultVersioningIsOff
        {
            get
            {
                return ResourceManager.GetString("PDS01_XVaultVersioningIsOff", resourceCulture);
            }
        }
        internal static string PDS02_MissingSchedulerPrivileges
        {
            get
            {
                return ResourceManager.GetString("PDS02_MissingSchedulerPrivileges", resourceCulture);
            }
        }
        internal static string PDS03_WrongDataVaultSchemaVersionForRedirectInfo
        {
            get
            {
                return ResourceManager.GetString("PDS03_WrongDataVaultSchemaVersionForRedirectInfo", resourceCulture);
            }
        }
        internal static string PDS04_XVaultTargetFolderMustBeEmpty
        {
            get
            {
                return ResourceManager.GetString("PDS04_XVaultTargetFolderMustBeEmpty", resourceCulture);
            }
        }
        internal static string PDS05_ErrorDetermineIfASequenceWasModifiedDuringDownload
        {
            get
            {
                return ResourceManager.GetString("PDS05_ErrorDetermineIfASequenceWasModifiedDuringDownload", resourceCulture);
            }
        }
        internal static string PDS06_ErrorSourceWasModifiedDuringDownload
        {
            get
            {
                return ResourceManager.GetString("PDS06_ErrorSourceWasModifiedDuringDownload", resourceCulture);
            }
        }
        internal static string PDS07_FailedToAcquireATemporaryLockFolder
        {
            get
            {
                return ResourceManager.GetString("PDS07_FailedToAcquireATemporaryLockFolder", resourceCulture);
            }
        }
        internal static string PDS08_IsAlreadyLocked
        {
            get
            {
                return ResourceManager.GetString("PDS08_IsAlreadyLocked", resourceCulture);
            }
        }
        internal static string PDS09_ErrorReacquireTempLock
        {
            get
            {
                return ResourceManager.GetString("PDS09_ErrorReacquireTempLock", resourceCulture);
            }
        }
        internal static string PDS10_ErrorReleasingTempLock
        {
            get
            {
                return ResourceManager.GetString("PDS10_ErrorReleasingTempLock", resourceCulture);
            }
        }
        internal static string PDS11_ErrorWrongRedirectInfo
        {
            get
            {
                return ResourceManager.GetString("PDS11_ErrorWrongRedirectInfo", resourceCulture);
            }
        }
        internal static string PDS12_NetworkSequenceNotAvailable
        {
            get
            {
                return ResourceManager.GetString("PDS12_NetworkSequenceNotAvailable", resourceCulture);
            }
        }
        internal static string PDS13_ErrorSourceWasModifiedDuringUpload
        {
            get
            {
                return ResourceManager.GetString("PDS13_ErrorSourceWasModifiedDuringUpload", resourceCulture);
            }
        }
        internal static string RedirectsToANonExistingItem
        {
            get
            {
                return ResourceManager.GetString("RedirectsToANonExistingItem", resourceCulture);
            }
        }
        internal static string ReleaseRedirectInfo
        {
            get
            {
                return ResourceManager.GetString("ReleaseRedirectInfo", resourceCulture);
            }
        }
        internal static string RemoveError
        {
            get
            {
                return ResourceManager.GetString("RemoveError", resourceCulture);
            }
        }
        internal static string RemoveSuccess
        {
            get
            {
                return ResourceManager.GetString("RemoveSuccess", resourceCulture);
            }
        }
        internal static string Removing
        {
            get
            {
                return ResourceManager.GetString("Removing", resourceCulture);
            }
        }
        internal static string Scan
        {
            get
            {
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }
        internal static string SequenceToTransferNotAvailable
        {
            get
            {
                return ResourceManager.GetString("SequenceToTransferNotAvailable", resourceCulture);
            }
        }
        internal static string SetRedirectInfoToOriginal
        {
            get
            {
                return ResourceManager.GetString("SetRedirectInfoToOriginal", resourceCulture);
            }
        }
        internal static string SetRedirectInfoToXVault
        {
            get
            {
                return ResourceManager.GetString("SetRedirectInfoToXVault", resourceCulture);
            }
        }
        internal static string SlowDownload
        {
            get
            {
                return ResourceManager.GetString("SlowDownload", resourceCulture);
            }
        }
        internal static string SmartXMethodsUrlNotification
        {
            get
            {
                return ResourceManager.GetString("SmartXMethodsUrlNotification", resourceCulture);
            }
        }
        internal static string TargetValidated_CreateParentIfNotExist_Target_folder___0___could_not_be_created
        {
            get
            {
                return ResourceManager.GetString("TargetValidated_CreateParentIfNotExist_Target_folder___0___could_not_be_created", resourceCulture);
            }
        }
        internal static string TargetValidated_Transform_Given_data_vault___0___cannot_be_resolved_
        {
            get
            {
                return ResourceManager.GetString("TargetValidated_Transform_Given_data_vault___0___cannot_be_resolved_", resourceCulture);
            }
        }
        internal static string TargetValidated_Transform__0__must_be_a_parent_item_
        {
            get
            {
                return ResourceManager.GetString("TargetValidated_Transform__0__must_be_a_parent_item_", resourceCulture);
            }
        }
        internal static string TaskProgressInitialized
        {
            get
            {
                return ResourceManager.GetString("TaskProgressInitialized", resourceCulture);
            }
        }
        internal static string Task_Canceled_ByUser
        {
            get
            {
                return ResourceManager.GetString("Task_Canceled_ByUser", resourceCulture);
            }
        }
        internal static string Task_Interrupted
        {
            get
            {
                return ResourceManager.GetString("Task_Interrupted", resourceCulture);
            }
        }
        internal static string UnknownIdentity
        {
            get
            {
                return ResourceManager.GetString("UnknownIdentity", resourceCulture);
            }
        }
        internal static string UnknownInstrument
        {
            get
            {
                return ResourceManager.GetString("UnknownInstrument", resourceCulture);
            }
        }
        internal static string UnknownItemType
        {
            get
            {
                return ResourceManager.GetString("UnknownItemType", resourceCulture);
            }
        }
        internal static string UnknownSequence
        {
            get
            {
                return ResourceManager.GetString("UnknownSequence", resourceCulture);
            }
        }
        internal static string UnknownTarget
        {
            get
            {
                return ResourceManager.GetString("UnknownTarget", resourceCulture);
            }
        }
        internal static string UnsupportedItemType
        {
            get
            {
                return ResourceManager.GetString("UnsupportedItemType", resourceCulture);
            }
        }
        internal static string UploadDataTransferred
        {
            get
            {
                return ResourceManager.GetString("UploadDataTransferred", resourceCulture);
            }
        }
        internal static string UrlPlannedDownUntil
        {
            get
            {
                return ResourceManager.GetString("UrlPlannedDownUntil", resourceCulture);
            }
        }
        internal static string XVaultFound
        {
            get
            {
                return ResourceManager.GetString("XVaultFound", resourceCulture);
            }
        }
        internal static string XVaultNotFound
        {
            get
            {
                return ResourceManager.GetString("XVaultNotFound", resourceCulture);
            }
        }
        internal static string XVaultNotFoundOn
        {
            get
            {
                return ResourceManager.GetString("XVaultNotFoundOn", resourceCulture);
            }
        }
        internal static string downloadProcedure
        {
            get
            {
                return ResourceManager.GetString("downloadProcedure", resourceCulture);
            }
        }
        internal static string uploadProcedure
        {
            get
            {
                return ResourceManager.GetString("uploadProcedure", resourceCulture);
            }
        }
    }
}
