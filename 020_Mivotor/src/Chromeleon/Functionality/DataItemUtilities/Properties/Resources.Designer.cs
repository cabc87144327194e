namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties
{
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties.Resources", typeof(Resources).Assembly);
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
        internal static string Chromeleon_SDK_is_already_used_by_a_different_task
        {
            get
            {
                return ResourceManager.GetString("Chromeleon_SDK_is_already_used_by_a_different_task", resourceCulture);
            }
        }
        internal static string CleanupXVaultWorkflow_OnDoWork_The_given_sequence_URI___0___is_not_part_of_a_redirected_pair_of_sequences_
        {
            get
            {
                return ResourceManager.GetString("CleanupXVaultWorkflow_OnDoWork_The_given_sequence_URI___0___is_not_part_of_a_redirected_pair_of" +
                        "_sequences_", resourceCulture);
            }
        }
        internal static string DownloadWorkflow_ErrorReadingSequence
        {
            get
            {
                return ResourceManager.GetString("DownloadWorkflow_ErrorReadingSequence", resourceCulture);
            }
        }
        internal static string DownloadWorkflow_SerializationErrorReadingSequenc
        {
            get
            {
                return ResourceManager.GetString("DownloadWorkflow_SerializationErrorReadingSequenc", resourceCulture);
            }
        }
        internal static string DownloadWorkflow_UnexpectedError
        {
            get
            {
                return ResourceManager.GetString("DownloadWorkflow_UnexpectedError", resourceCulture);
            }
        }
        internal static string ErrorFrozenChromatogramNotAllowed
        {
            get
            {
                return ResourceManager.GetString("ErrorFrozenChromatogramNotAllowed", resourceCulture);
            }
        }
        internal static string ErrorMissingBlankRunInjection
        {
            get
            {
                return ResourceManager.GetString("ErrorMissingBlankRunInjection", resourceCulture);
            }
        }
        internal static string ErrorMissingSignalOfBlankRunInjection
        {
            get
            {
                return ResourceManager.GetString("ErrorMissingSignalOfBlankRunInjection", resourceCulture);
            }
        }
        internal static string MsConfirmationPeak
        {
            get
            {
                return ResourceManager.GetString("MsConfirmationPeak", resourceCulture);
            }
        }
        internal static string MsQuantificationPeak
        {
            get
            {
                return ResourceManager.GetString("MsQuantificationPeak", resourceCulture);
            }
        }
        internal static string SequenceIsAlreadyQueued
        {
            get
            {
                return ResourceManager.GetString("SequenceIsAlreadyQueued", resourceCulture);
            }
        }
        internal static string SequenceIsAlreadyQueuedOnInstrument
        {
            get
            {
                return ResourceManager.GetString("SequenceIsAlreadyQueuedOnInstrument", resourceCulture);
            }
        }
        internal static string The_Chromeleon_6_SDK_instance_is_already_in_use_
        {
            get
            {
                return ResourceManager.GetString("The_Chromeleon_6_SDK_instance_is_already_in_use_", resourceCulture);
            }
        }
        internal static string TxpCreationTaskInterpreter_NoSequenceUrl_Error
        {
            get
            {
                return ResourceManager.GetString("TxpCreationTaskInterpreter_NoSequenceUrl_Error", resourceCulture);
            }
        }
        internal static string TxpCreationTaskInterpreter_SequenceModified_Error
        {
            get
            {
                return ResourceManager.GetString("TxpCreationTaskInterpreter_SequenceModified_Error", resourceCulture);
            }
        }
        internal static string TxpCreationTaskInterpreter_SettingRedirection_Error
        {
            get
            {
                return ResourceManager.GetString("TxpCreationTaskInterpreter_SettingRedirection_Error", resourceCulture);
            }
        }
        internal static string XVaultSequenceCleanupHandler_Execute_No_sequence_url_in_removed_xVault_sequence_request_
        {
            get
            {
                return ResourceManager.GetString("XVaultSequenceCleanupHandler_Execute_No_sequence_url_in_removed_xVault_sequence_request_", resourceCulture);
            }
        }
        internal static string Cm6Helper_CheckDataSourceMountPoint_Access_denied_for_Chromeleon_6
        {
            get
            {
                return ResourceManager.GetString("Cm6Helper_CheckDataSourceMountPoint_Access_denied_for_Chromeleon_6", resourceCulture);
            }
        }
        internal static string Cm6Helper_CheckDataSourceMountPoint_Invalid_logon_data_for_Chromeleon_6
        {
            get
            {
                return ResourceManager.GetString("Cm6Helper_CheckDataSourceMountPoint_Invalid_logon_data_for_Chromeleon_6", resourceCulture);
            }
        }
        internal static string ProgramException
        {
            get
            {
                return ResourceManager.GetString("ProgramException", resourceCulture);
            }
        }
        internal static string ProgramNotFound
        {
            get
            {
                return ResourceManager.GetString("ProgramNotFound", resourceCulture);
            }
        }
        internal static string ProgramStarted
        {
            get
            {
                return ResourceManager.GetString("ProgramStarted", resourceCulture);
            }
        }
        internal static string ProgramTerminated
        {
            get
            {
                return ResourceManager.GetString("ProgramTerminated", resourceCulture);
            }
        }
        internal static string QueryResultSequences
        {
            get
            {
                return ResourceManager.GetString("QueryResultSequences", resourceCulture);
            }
        }
        internal static string WaitingUpTo
        {
            get
            {
                return ResourceManager.GetString("WaitingUpTo", resourceCulture);
            }
        }
        internal static string WorklistImported
        {
            get
            {
                return ResourceManager.GetString("WorklistImported", resourceCulture);
            }
        }
        internal static string WorklistImportFailed
        {
            get
            {
                return ResourceManager.GetString("WorklistImportFailed", resourceCulture);
            }
        }
        internal static string WorklistFilesFilter
        {
            get
            {
                return ResourceManager.GetString("WorklistFilesFilter", resourceCulture);
            }
        }
    }
}
