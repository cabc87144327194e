namespace Mivotor.Chromeleon.Data.RawFileServer.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string CouldNotLoadDataVaultProperties {
            get { return ResourceManager.GetString("CouldNotLoadDataVaultProperties", resourceCulture); }
        }

        internal static string DownloadTxpEngine_DataVaultServerComError {
            get { return ResourceManager.GetString("DownloadTxpEngine_DataVaultServerComError", resourceCulture); }
        }

        internal static string DownloadTxpEngine_RequestTxpTimeoutError {
            get { return ResourceManager.GetString("DownloadTxpEngine_RequestTxpTimeoutError", resourceCulture); }
        }

        internal static string DuplicatedDataVaultId {
            get { return ResourceManager.GetString("DuplicatedDataVaultId", resourceCulture); }
        }

        internal static string ERR_ALREADY_CONNECTED {
            get { return ResourceManager.GetString("ERR_ALREADY_CONNECTED", resourceCulture); }
        }

        internal static string ERR_CREATE_FOLDER_FAILED {
            get { return ResourceManager.GetString("ERR_CREATE_FOLDER_FAILED", resourceCulture); }
        }

        internal static string ERR_DATASOURCE_INSTALLED_DIFFERENT_LOCATION_3 {
            get { return ResourceManager.GetString("ERR_DATASOURCE_INSTALLED_DIFFERENT_LOCATION_3", resourceCulture); }
        }

        internal static string ERR_DATASOURCE_NOT_INSTALLED_1 {
            get { return ResourceManager.GetString("ERR_DATASOURCE_NOT_INSTALLED_1", resourceCulture); }
        }

        internal static string ERR_DELETE_FILE_FAILED {
            get { return ResourceManager.GetString("ERR_DELETE_FILE_FAILED", resourceCulture); }
        }

        internal static string ERR_DELETE_FOLDER_FAILED {
            get { return ResourceManager.GetString("ERR_DELETE_FOLDER_FAILED", resourceCulture); }
        }

        internal static string ERR_FILE_IN_DIFFERENT_TRANSACTION_1 {
            get { return ResourceManager.GetString("ERR_FILE_IN_DIFFERENT_TRANSACTION_1", resourceCulture); }
        }

        internal static string ERR_FILE_IN_TRANSACTION_1 {
            get { return ResourceManager.GetString("ERR_FILE_IN_TRANSACTION_1", resourceCulture); }
        }

        internal static string ERR_FILE_IN_TRANSACTION_HASHING {
            get { return ResourceManager.GetString("ERR_FILE_IN_TRANSACTION_HASHING", resourceCulture); }
        }

        internal static string ERR_FILE_NOT_FOUND_1 {
            get { return ResourceManager.GetString("ERR_FILE_NOT_FOUND_1", resourceCulture); }
        }

        internal static string ERR_FILE_NOT_IN_TRANSACTION {
            get { return ResourceManager.GetString("ERR_FILE_NOT_IN_TRANSACTION", resourceCulture); }
        }

        internal static string ERR_HASH_ALGORITHM_NOT_SUPPORTED {
            get { return ResourceManager.GetString("ERR_HASH_ALGORITHM_NOT_SUPPORTED", resourceCulture); }
        }

        internal static string ERR_HASH_CONTENT_TYPE_NOT_SUPPORTED {
            get { return ResourceManager.GetString("ERR_HASH_CONTENT_TYPE_NOT_SUPPORTED", resourceCulture); }
        }

        internal static string ERR_HASH_METHOD_NOT_SUPPORTED {
            get { return ResourceManager.GetString("ERR_HASH_METHOD_NOT_SUPPORTED", resourceCulture); }
        }

        internal static string ERR_HASH_OPTION_NOT_SUPPORTED {
            get { return ResourceManager.GetString("ERR_HASH_OPTION_NOT_SUPPORTED", resourceCulture); }
        }

        internal static string ERR_INVALID_AUDITTRAIL {
            get { return ResourceManager.GetString("ERR_INVALID_AUDITTRAIL", resourceCulture); }
        }

        internal static string ERR_INVALID_RETENTION_TIME_RANGE_2 {
            get { return ResourceManager.GetString("ERR_INVALID_RETENTION_TIME_RANGE_2", resourceCulture); }
        }

        internal static string ERR_INVALID_SPECTRUM {
            get { return ResourceManager.GetString("ERR_INVALID_SPECTRUM", resourceCulture); }
        }

        internal static string ERR_INVALID_TRANSACTION {
            get { return ResourceManager.GetString("ERR_INVALID_TRANSACTION", resourceCulture); }
        }

        internal static string ERR_INVALID_TRANSACTION_COMMITTED {
            get { return ResourceManager.GetString("ERR_INVALID_TRANSACTION_COMMITTED", resourceCulture); }
        }

        internal static string ERR_INVALID_TRANSACTION_ROLLEDBACK {
            get { return ResourceManager.GetString("ERR_INVALID_TRANSACTION_ROLLEDBACK", resourceCulture); }
        }

        internal static string ERR_LOW_DRIVE_SPACE {
            get { return ResourceManager.GetString("ERR_LOW_DRIVE_SPACE", resourceCulture); }
        }

        internal static string ERR_RAW_FILE_SERVICE_ALREADY_RUNNING {
            get { return ResourceManager.GetString("ERR_RAW_FILE_SERVICE_ALREADY_RUNNING", resourceCulture); }
        }

        internal static string ERR_RAW_FILE_SERVICE_CANNOTGET_ACCESS {
            get { return ResourceManager.GetString("ERR_RAW_FILE_SERVICE_CANNOTGET_ACCESS", resourceCulture); }
        }

        internal static string ERR_RAW_FILE_SERVICE_REFUSED_ACCESS {
            get { return ResourceManager.GetString("ERR_RAW_FILE_SERVICE_REFUSED_ACCESS", resourceCulture); }
        }

        internal static string ERR_SEQ_ALREADY_DOWNLOADING {
            get { return ResourceManager.GetString("ERR_SEQ_ALREADY_DOWNLOADING", resourceCulture); }
        }

        internal static string ERR_UNINITIALIZED_CONNECTION {
            get { return ResourceManager.GetString("ERR_UNINITIALIZED_CONNECTION", resourceCulture); }
        }

        internal static string ERR_UNKNOWN_COMMAND {
            get { return ResourceManager.GetString("ERR_UNKNOWN_COMMAND", resourceCulture); }
        }

        internal static string ERR_UNKNOWN_DATA {
            get { return ResourceManager.GetString("ERR_UNKNOWN_DATA", resourceCulture); }
        }

        internal static string ERR_UNKNOWN_FILE_TYPE {
            get { return ResourceManager.GetString("ERR_UNKNOWN_FILE_TYPE", resourceCulture); }
        }

        internal static string ERR_UNKNOWN_TASK {
            get { return ResourceManager.GetString("ERR_UNKNOWN_TASK", resourceCulture); }
        }

        internal static string ERR_WRITE_FILE_FAILED {
            get { return ResourceManager.GetString("ERR_WRITE_FILE_FAILED", resourceCulture); }
        }

        internal static string ERROR_Replication_Cleanup_NotSupported {
            get { return ResourceManager.GetString("ERROR_Replication_Cleanup_NotSupported", resourceCulture); }
        }

        internal static string Error_unsupported_transaction_package_version {
            get { return ResourceManager.GetString("Error_unsupported_transaction_package_version", resourceCulture); }
        }

        internal static string ErrorReplicationLockAcquire {
            get { return ResourceManager.GetString("ErrorReplicationLockAcquire", resourceCulture); }
        }

        internal static string ErrorSchedulerServiceStartFailed {
            get { return ResourceManager.GetString("ErrorSchedulerServiceStartFailed", resourceCulture); }
        }

        internal static string ExecuteTransactionPackageFailed {
            get { return ResourceManager.GetString("ExecuteTransactionPackageFailed", resourceCulture); }
        }

        internal static string Failed_to_connect_database_access {
            get { return ResourceManager.GetString("Failed_to_connect_database_access", resourceCulture); }
        }

        internal static string FinalSequenceUploadEngine_Cleanup_A_cleanup_of_a_sequence_which_is_still_redirected_is_not_supported {
            get { return ResourceManager.GetString("FinalSequenceUploadEngine_Cleanup_A_cleanup_of_a_sequence_which_is_still_redirected_is_not_supported", resourceCulture); }
        }

        internal static string FinalSequenceUploadEngine_Retry_Retrying_upload____ {
            get { return ResourceManager.GetString("FinalSequenceUploadEngine_Retry_Retrying_upload____", resourceCulture); }
        }

        internal static string FinalSequenceUploadEngine_Start_Upload_was_cancelled_by_user_ {
            get { return ResourceManager.GetString("FinalSequenceUploadEngine_Start_Upload_was_cancelled_by_user_", resourceCulture); }
        }

        internal static string FinalSequenceUploadEngine_Start_WCF_Timeout {
            get { return ResourceManager.GetString("FinalSequenceUploadEngine_Start_WCF_Timeout", resourceCulture); }
        }

        internal static string FinalUploadEngine_Add_Final_upload_is_already_initiated_for__0__ {
            get { return ResourceManager.GetString("FinalUploadEngine_Add_Final_upload_is_already_initiated_for__0__", resourceCulture); }
        }

        internal static string InvalidOriginalSequenceRedirectInfo_ItemIds {
            get { return ResourceManager.GetString("InvalidOriginalSequenceRedirectInfo_ItemIds", resourceCulture); }
        }

        internal static string InvalidRedirectInfo {
            get { return ResourceManager.GetString("InvalidRedirectInfo", resourceCulture); }
        }

        internal static string InvalidStateOperation {
            get { return ResourceManager.GetString("InvalidStateOperation", resourceCulture); }
        }

        internal static string LocalHostIsNoLoadBalancerForUrl {
            get { return ResourceManager.GetString("LocalHostIsNoLoadBalancerForUrl", resourceCulture); }
        }

        internal static string NoControllerVaultOnHost {
            get { return ResourceManager.GetString("NoControllerVaultOnHost", resourceCulture); }
        }

        internal static string NoDataVaultForId {
            get { return ResourceManager.GetString("NoDataVaultForId", resourceCulture); }
        }

        internal static string ObjectAuditTrailCopyDescription {
            get { return ResourceManager.GetString("ObjectAuditTrailCopyDescription", resourceCulture); }
        }

        internal static string PossibleCorruptRawFile {
            get { return ResourceManager.GetString("PossibleCorruptRawFile", resourceCulture); }
        }

        internal static string RawFileCacheLimitExceededTemplate {
            get { return ResourceManager.GetString("RawFileCacheLimitExceededTemplate", resourceCulture); }
        }

        internal static string RawFileFailedIntegrityCheck {
            get { return ResourceManager.GetString("RawFileFailedIntegrityCheck", resourceCulture); }
        }

        internal static string RedirectInfoRetrievalFailed {
            get { return ResourceManager.GetString("RedirectInfoRetrievalFailed", resourceCulture); }
        }

        internal static string RemoveRedirectInfoExecutor_CheckRedirectInfo__0__is_not_linked_with__1___It_is_linked_with__2_ {
            get { return ResourceManager.GetString("RemoveRedirectInfoExecutor_CheckRedirectInfo__0__is_not_linked_with__1___It_is_linked_with__2_", resourceCulture); }
        }

        internal static string RemoveRedirectInfoExecutor_CheckRedirectInfo__0__is_not_linked_with__1___Please_remove_your_sequence_manually_ {
            get { return ResourceManager.GetString("RemoveRedirectInfoExecutor_CheckRedirectInfo__0__is_not_linked_with__1___Please_remove_your_sequence_manually_", resourceCulture); }
        }

        internal static string RemoveRedirectInfoExecutor_Execute_Invalid_redirect_info_found_for_ {
            get { return ResourceManager.GetString("RemoveRedirectInfoExecutor_Execute_Invalid_redirect_info_found_for_", resourceCulture); }
        }

        internal static string RemoveRedirectInfoExecutor_Execute_Invalid_redirect_info_found_for__0___ {
            get { return ResourceManager.GetString("RemoveRedirectInfoExecutor_Execute_Invalid_redirect_info_found_for__0___", resourceCulture); }
        }

        internal static string RemoveRedirectInfoExecutor_Execute_Invalid_save_result_when_removing_redirect_info_for__0__ {
            get { return ResourceManager.GetString("RemoveRedirectInfoExecutor_Execute_Invalid_save_result_when_removing_redirect_info_for__0__", resourceCulture); }
        }

        internal static string RemoveRedirectInfoExecutor_Execute_Redirect_info_of___0___is_not_removed_after_database_commit_ {
            get { return ResourceManager.GetString("RemoveRedirectInfoExecutor_Execute_Redirect_info_of___0___is_not_removed_after_database_commit_", resourceCulture); }
        }

        internal static string Scheduler_Server__Remove_RedirectInfo_ {
            get { return ResourceManager.GetString("Scheduler_Server__Remove_RedirectInfo_", resourceCulture); }
        }

        internal static string TxpExecutionResultMissing {
            get { return ResourceManager.GetString("TxpExecutionResultMissing", resourceCulture); }
        }

        internal static string TxpExecutorFacade_Commit___0___Database_transaction_cannot_be_committed__it_is_either_already_committed_or_automatically_rollbacked_ {
            get { return ResourceManager.GetString("TxpExecutorFacade_Commit___0___Database_transaction_cannot_be_committed__it_is_either_already_committed_or_automatically_rollbacked_", resourceCulture); }
        }

        internal static string TxpExecutorFacade_Commit___0___Reuse_executor_of_type__1__for_final_commit_ {
            get { return ResourceManager.GetString("TxpExecutorFacade_Commit___0___Reuse_executor_of_type__1__for_final_commit_", resourceCulture); }
        }

        internal static string TxpExecutorFacade_EnqueueItemCacheTxpExecutor_Executor_did_not_return_a_valid_Save_result__Save_operation_failed_on__0__Error_message___1_ {
            get { return ResourceManager.GetString("TxpExecutorFacade_EnqueueItemCacheTxpExecutor_Executor_did_not_return_a_valid_Save_result__Save_operation_failed_on__0__Error_message___1_", resourceCulture); }
        }

        internal static string TxpExecutorFacade_GetTxpExecutor_Invalid_transaction_package___0_____property_sequence_URI_must_be_set_ {
            get { return ResourceManager.GetString("TxpExecutorFacade_GetTxpExecutor_Invalid_transaction_package___0_____property_sequence_URI_must_be_set_", resourceCulture); }
        }

        internal static string TxpExecutorFacade_GetTxpExecutor_Invalid_transaction_package___0_____property_xvault_sequence_URI_must_be_set_ {
            get { return ResourceManager.GetString("TxpExecutorFacade_GetTxpExecutor_Invalid_transaction_package___0_____property_xvault_sequence_URI_must_be_set_", resourceCulture); }
        }

        internal static string TxpExecutorFacade_Remove__XVault_URI__0 {
            get { return ResourceManager.GetString("TxpExecutorFacade_Remove__XVault_URI__0", resourceCulture); }
        }

        internal static string TxpExecutorFacade_Remove_Original_Uri___0 {
            get { return ResourceManager.GetString("TxpExecutorFacade_Remove_Original_Uri___0", resourceCulture); }
        }

        internal static string TxpExecutorFacade_Remove_Task__0__is_still_running___1 {
            get { return ResourceManager.GetString("TxpExecutorFacade_Remove_Task__0__is_still_running___1", resourceCulture); }
        }

        internal static string TxpMissingInTempStore {
            get { return ResourceManager.GetString("TxpMissingInTempStore", resourceCulture); }
        }

        internal static string TxpTempStoreLoadFailed {
            get { return ResourceManager.GetString("TxpTempStoreLoadFailed", resourceCulture); }
        }

        internal static string UnhandledTriggerInState {
            get { return ResourceManager.GetString("UnhandledTriggerInState", resourceCulture); }
        }

        internal static string UnknownError {
            get { return ResourceManager.GetString("UnknownError", resourceCulture); }
        }

        internal static string UploadEngineFacade_UpdateUploadStatusBasedOnXVaultEngine_Cancelled_by_user {
            get { return ResourceManager.GetString("UploadEngineFacade_UpdateUploadStatusBasedOnXVaultEngine_Cancelled_by_user", resourceCulture); }
        }

        internal static string WaitForTxpExecutionTimeout {
            get { return ResourceManager.GetString("WaitForTxpExecutionTimeout", resourceCulture); }
        }

        internal static string WrongRedirectInfo {
            get { return ResourceManager.GetString("WrongRedirectInfo", resourceCulture); }
        }

        internal static string XVaultEngineNotRunning {
            get { return ResourceManager.GetString("XVaultEngineNotRunning", resourceCulture); }
        }

        internal static string XVaultItemMissing {
            get { return ResourceManager.GetString("XVaultItemMissing", resourceCulture); }
        }
    }
}
