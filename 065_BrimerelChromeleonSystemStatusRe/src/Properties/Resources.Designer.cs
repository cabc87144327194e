namespace Brimerel.Chromeleon.SystemStatusReport.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Chromeleon.SystemStatusReport.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string CLI_Arg
        {
            get
            {
                return ResourceManager.GetString("CLI_Arg", resourceCulture);
            }
        }

        internal static string CLI_ArgError
        {
            get
            {
                return ResourceManager.GetString("CLI_ArgError", resourceCulture);
            }
        }

        internal static string CLI_Param
        {
            get
            {
                return ResourceManager.GetString("CLI_Param", resourceCulture);
            }
        }

        internal static string CLI_UsageHelp
        {
            get
            {
                return ResourceManager.GetString("CLI_UsageHelp", resourceCulture);
            }
        }

        internal static string CLIProgressDot
        {
            get
            {
                return ResourceManager.GetString("CLIProgressDot", resourceCulture);
            }
        }

        internal static string EventLog_Application
        {
            get
            {
                return ResourceManager.GetString("EventLog_Application", resourceCulture);
            }
        }

        internal static string EventLog_ApplicationFile
        {
            get
            {
                return ResourceManager.GetString("EventLog_ApplicationFile", resourceCulture);
            }
        }

        internal static string EventLog_Created
        {
            get
            {
                return ResourceManager.GetString("EventLog_Created", resourceCulture);
            }
        }

        internal static string EventLog_IncorrectPermissions
        {
            get
            {
                return ResourceManager.GetString("EventLog_IncorrectPermissions", resourceCulture);
            }
        }

        internal static string EventLog_NotCreated
        {
            get
            {
                return ResourceManager.GetString("EventLog_NotCreated", resourceCulture);
            }
        }
  
        internal static string EventLog_System
        {
            get
            {
                return ResourceManager.GetString("EventLog_System", resourceCulture);
            }
        }
  
        internal static string EventLog_SystemFile
        {
            get
            {
                return ResourceManager.GetString("EventLog_SystemFile", resourceCulture);
            }
        }

        internal static string File_NotExist
        {
            get
            {
                return ResourceManager.GetString("File_NotExist", resourceCulture);
            }
        }

        internal static string FirewallLog_DefaultFilename
        {
            get
            {
                return ResourceManager.GetString("FirewallLog_DefaultFilename", resourceCulture);
            }
        }

        internal static string FirewallLog_W7DefaultPath
        {
            get
            {
                return ResourceManager.GetString("FirewallLog_W7DefaultPath", resourceCulture);
            }
        }

        internal static string Folder_NoPermission
        {
            get
            {
                return ResourceManager.GetString("Folder_NoPermission", resourceCulture);
            }
        }

        internal static string Folder_NotExist
        {
            get
            {
                return ResourceManager.GetString("Folder_NotExist", resourceCulture);
            }
        }

        internal static string InstrumentFolderName
        {
            get
            {
                return ResourceManager.GetString("InstrumentFolderName", resourceCulture);
            }
        }
        
        internal static string Options_AuditTrailSourceFolder
        {
            get
            {
                return ResourceManager.GetString("Options_AuditTrailSourceFolder", resourceCulture);
            }
        }
        
        internal static string Options_CreateNewReport
        {
            get
            {
                return ResourceManager.GetString("Options_CreateNewReport", resourceCulture);
            }
        }
        
        internal static string Options_NumberofDays
        {
            get
            {
                return ResourceManager.GetString("Options_NumberofDays", resourceCulture);
            }
        }
        
        internal static string Options_UseAllReports
        {
            get
            {
                return ResourceManager.GetString("Options_UseAllReports", resourceCulture);
            }
        }
        
        internal static string Options_UseMostRecentReport
        {
            get
            {
                return ResourceManager.GetString("Options_UseMostRecentReport", resourceCulture);
            }
        }
        
        internal static string Options_UseNumberOfDaysReports
        {
            get
            {
                return ResourceManager.GetString("Options_UseNumberOfDaysReports", resourceCulture);
            }
        }

        internal static string PageDescription_AuditTrailOptions
        {
            get
            {
                return ResourceManager.GetString("PageDescription_AuditTrailOptions", resourceCulture);
            }
        }

        internal static string PageDescription_DataVaults
        {
            get
            {
                return ResourceManager.GetString("PageDescription_DataVaults", resourceCulture);
            }
        }
        
        internal static string PageDescription_Folders
        {
            get
            {
                return ResourceManager.GetString("PageDescription_Folders", resourceCulture);
            }
        }
        
        internal static string PageDescription_Reports
        {
            get
            {
                return ResourceManager.GetString("PageDescription_Reports", resourceCulture);
            }
        }
        
        internal static string PageDescription_Summary
        {
            get
            {
                return ResourceManager.GetString("PageDescription_Summary", resourceCulture);
            }
        }
        
        internal static string PageTitle_DataVaults
        {
            get
            {
                return ResourceManager.GetString("PageTitle_DataVaults", resourceCulture);
            }
        }
        
        internal static string PageTitle_Folders
        {
            get
            {
                return ResourceManager.GetString("PageTitle_Folders", resourceCulture);
            }
        }
        
        internal static string PageTitle_Reports
        {
            get
            {
                return ResourceManager.GetString("PageTitle_Reports", resourceCulture);
            }
        }
        
        internal static string PageTitle_Summary
        {
            get
            {
                return ResourceManager.GetString("PageTitle_Summary", resourceCulture);
            }
        }

        internal static string Reports_AddinsFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_AddinsFiles", resourceCulture);
            }
        }

        internal static string Reports_AgilentICFFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_AgilentICFFiles", resourceCulture);
            }
        }

        internal static string Reports_CacheFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_CacheFiles", resourceCulture);
            }
        }

        internal static string Reports_DataFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_DataFiles", resourceCulture);
            }
        }

        internal static string Reports_DataFiles_RootFolder
        {
            get
            {
                return ResourceManager.GetString("Reports_DataFiles_RootFolder", resourceCulture);
            }
        }

        internal static string Reports_DataVaultsFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_DataVaultsFiles", resourceCulture);
            }
        }

        internal static string Reports_EventLogs
        {
            get
            {
                return ResourceManager.GetString("Reports_EventLogs", resourceCulture);
            }
        }

        internal static string Reports_Firewall
        {
            get
            {
                return ResourceManager.GetString("Reports_Firewall", resourceCulture);
            }
        }

        internal static string Reports_InstrConfigFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_InstrConfigFiles", resourceCulture);
            }
        }
        
        internal static string Reports_InstrumentAuditTrails
        {
            get
            {
                return ResourceManager.GetString("Reports_InstrumentAuditTrails", resourceCulture);
            }
        }

        internal static string Reports_IQFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_IQFiles", resourceCulture);
            }
        }

        internal static string Reports_LogFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_LogFiles", resourceCulture);
            }
        }

        internal static string Reports_SchedulerFiles
        {
            get
            {
                return ResourceManager.GetString("Reports_SchedulerFiles", resourceCulture);
            }
        }

        internal static string Reports_Services
        {
            get
            {
                return ResourceManager.GetString("Reports_Services", resourceCulture);
            }
        }

        internal static string Reports_SetupLogs
        {
            get
            {
                return ResourceManager.GetString("Reports_SetupLogs", resourceCulture);
            }
        }

        internal static string Reports_SQL
        {
            get
            {
                return ResourceManager.GetString("Reports_SQL", resourceCulture);
            }
        }

        internal static string ReportsFolder_CannotCreate
        {
            get
            {
                return ResourceManager.GetString("ReportsFolder_CannotCreate", resourceCulture);
            }
        }
        
        internal static string ReportsFolder_SubFolderBase
        {
            get
            {
                return ResourceManager.GetString("ReportsFolder_SubFolderBase", resourceCulture);
            }
        }
        
        internal static string ReportsFolder_TopFolder
        {
            get
            {
                return ResourceManager.GetString("ReportsFolder_TopFolder", resourceCulture);
            }
        }

        internal static string ReportsLog_AgilentICFDir
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_AgilentICFDir", resourceCulture);
            }
        }

        internal static string ReportsLog_AuditTrailFailed
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_AuditTrailFailed", resourceCulture);
            }
        }

        internal static string ReportsLog_AuditTrailFailed_NoAccess
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_AuditTrailFailed_NoAccess", resourceCulture);
            }
        }
        
        internal static string ReportsLog_AuditTrailNoAccess
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_AuditTrailNoAccess", resourceCulture);
            }
        }
        
        internal static string ReportsLog_AuditTrailNoAccessWithException
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_AuditTrailNoAccessWithException", resourceCulture);
            }
        }
        
        internal static string ReportsLog_CmbxCreated
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_CmbxCreated", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Computer
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Computer", resourceCulture);
            }
        }
        
        internal static string ReportsLog_DateTime
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_DateTime", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Error
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Error", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Fail
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Fail", resourceCulture);
            }
        }
        
        internal static string ReportsLog_FileCopied
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FileCopied", resourceCulture);
            }
        }
        
        internal static string ReportsLog_FileCreated
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FileCreated", resourceCulture);
            }
        }
        
        internal static string ReportsLog_FileInWrongFormat
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FileInWrongFormat", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Filename
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Filename", resourceCulture);
            }
        }

        internal static string ReportsLog_FileNotCopied
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FileNotCopied", resourceCulture);
            }
        }

        internal static string ReportsLog_FileNotCreated
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FileNotCreated", resourceCulture);
            }
        }

        internal static string ReportsLog_FilesNotCopied
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FilesNotCopied", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Folder
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Folder", resourceCulture);
            }
        }
        
        internal static string ReportsLog_FolderDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_FolderDoesNotExist", resourceCulture);
            }
        }

        internal static string ReportsLog_IQAlreadyRunning
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_IQAlreadyRunning", resourceCulture);
            }
        }

        internal static string ReportsLog_IQFailedToExit
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_IQFailedToExit", resourceCulture);
            }
        }

        internal static string ReportsLog_NewIQCreated
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_NewIQCreated", resourceCulture);
            }
        }
        
        internal static string ReportsLog_NoFolderSpecified
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_NoFolderSpecified", resourceCulture);
            }
        }
        
        internal static string ReportsLog_NoReportsSpecified
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_NoReportsSpecified", resourceCulture);
            }
        }
        
        internal static string ReportsLog_NotCreated
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_NotCreated", resourceCulture);
            }
        }

        internal static string ReportsLog_NotRequested
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_NotRequested", resourceCulture);
            }
        }

        internal static string ReportsLog_NumFilesCopied
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_NumFilesCopied", resourceCulture);
            }
        }
        
        internal static string ReportsLog_OS
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_OS", resourceCulture);
            }
        }
        
        internal static string ReportsLog_PathShortened
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_PathShortened", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Product
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Product", resourceCulture);
            }
        }
        
        internal static string ReportsLog_RerunMessage
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_RerunMessage", resourceCulture);
            }
        }

        internal static string ReportsLog_Result
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Result", resourceCulture);
            }
        }

        internal static string ReportsLog_RunIQFailed
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_RunIQFailed", resourceCulture);
            }
        }

        internal static string ReportsLog_ServiceStatusFailed
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_ServiceStatusFailed", resourceCulture);
            }
        }
        
        internal static string ReportsLog_SQLLogsFailed
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_SQLLogsFailed", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Success
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Success", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Title
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Title", resourceCulture);
            }
        }
        
        internal static string ReportsLog_TitleVersion
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_TitleVersion", resourceCulture);
            }
        }

        internal static string ReportsLog_UnableToCreateIQ
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_UnableToCreateIQ", resourceCulture);
            }
        }

        internal static string ReportsLog_UnableToGetReports
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_UnableToGetReports", resourceCulture);
            }
        }
        
        internal static string ReportsLog_Unknown
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_Unknown", resourceCulture);
            }
        }
        
        internal static string ReportsLog_User
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_User", resourceCulture);
            }
        }

        internal static string ReportsLog_ZeroFilesCopied
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_ZeroFilesCopied", resourceCulture);
            }
        }
        
        internal static string ReportsLog_ZipFile
        {
            get
            {
                return ResourceManager.GetString("ReportsLog_ZipFile", resourceCulture);
            }
        }
        
        internal static string ReportsPage_AddInFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_AddInFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_AgilentICFTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_AgilentICFTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_AuditTrailsTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_AuditTrailsTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_CacheFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_CacheFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_DataVaultConfigFileTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_DataVaultConfigFileTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_EventLogFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_EventLogFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_FirewallFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_FirewallFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_InstrumentFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_InstrumentFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_IQFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_IQFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_LogFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_LogFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_RootFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_RootFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_SchedulerFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_SchedulerFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_SetupLogsTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_SetupLogsTitle", resourceCulture);
            }
        }

        internal static string ReportsPage_SQLErrorFilesTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPage_SQLErrorFilesTitle", resourceCulture);
            }
        }

        internal static string ReportsPageServicesSnaphotFileTitle
        {
            get
            {
                return ResourceManager.GetString("ReportsPageServicesSnaphotFileTitle", resourceCulture);
            }
        }

        internal static string RequiredService_ChromeleonDataVaultServer
        {
            get
            {
                return ResourceManager.GetString("RequiredService_ChromeleonDataVaultServer", resourceCulture);
            }
        }

        internal static string RequiredService_ChromeleonLicenseServer
        {
            get
            {
                return ResourceManager.GetString("RequiredService_ChromeleonLicenseServer", resourceCulture);
            }
        }

        internal static string RequiredService_ChromeleonUserServer
        {
            get
            {
                return ResourceManager.GetString("RequiredService_ChromeleonUserServer", resourceCulture);
            }
        }
        
        internal static string RequiredServices_Error
        {
            get
            {
                return ResourceManager.GetString("RequiredServices_Error", resourceCulture);
            }
        }
        
        internal static string RequiredServices_ErrorText
        {
            get
            {
                return ResourceManager.GetString("RequiredServices_ErrorText", resourceCulture);
            }
        }
        
        internal static string ServicesStatus_FileHeader
        {
            get
            {
                return ResourceManager.GetString("ServicesStatus_FileHeader", resourceCulture);
            }
        }
        
        internal static string ServicesStatus_Filename
        {
            get
            {
                return ResourceManager.GetString("ServicesStatus_Filename", resourceCulture);
            }
        }

        internal static global::System.Drawing.Icon SSR
        {
            get
            {
                object obj = ResourceManager.GetObject("SSR", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSR_16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SSR_16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSR_32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("SSR_32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSR_48x48
        {
            get
            {
                object obj = ResourceManager.GetObject("SSR_48x48", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSR_64x64
        {
            get
            {
                object obj = ResourceManager.GetObject("SSR_64x64", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusExecuting
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusExecuting", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusFailed
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusFailed", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusFinished
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusFinished", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusInfo
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusInfo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusNotRequested
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusNotRequested", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusRequested
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusRequested", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SSRStatusWarning
        {
            get
            {
                object obj = ResourceManager.GetObject("SSRStatusWarning", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Summary_Cancelled
        {
            get
            {
                return ResourceManager.GetString("Summary_Cancelled", resourceCulture);
            }
        }
        
        internal static string Summary_DeletingFiles
        {
            get
            {
                return ResourceManager.GetString("Summary_DeletingFiles", resourceCulture);
            }
        }
        
        internal static string Summary_ErrorDeletingTempFiles
        {
            get
            {
                return ResourceManager.GetString("Summary_ErrorDeletingTempFiles", resourceCulture);
            }
        }
        
        internal static string Summary_Executing
        {
            get
            {
                return ResourceManager.GetString("Summary_Executing", resourceCulture);
            }
        }
        
        internal static string Summary_InsufficientDiskSpace
        {
            get
            {
                return ResourceManager.GetString("Summary_InsufficientDiskSpace", resourceCulture);
            }
        }
        
        internal static string Summary_NoFilesExist
        {
            get
            {
                return ResourceManager.GetString("Summary_NoFilesExist", resourceCulture);
            }
        }
        
        internal static string Summary_ReportGenerationCancelled
        {
            get
            {
                return ResourceManager.GetString("Summary_ReportGenerationCancelled", resourceCulture);
            }
        }
        
        internal static string Summary_ReportGenerationFinished
        {
            get
            {
                return ResourceManager.GetString("Summary_ReportGenerationFinished", resourceCulture);
            }
        }
        
        internal static string Summary_WarningMessage
        {
            get
            {
                return ResourceManager.GetString("Summary_WarningMessage", resourceCulture);
            }
        }
        
        internal static string Summary_ZippingFiles
        {
            get
            {
                return ResourceManager.GetString("Summary_ZippingFiles", resourceCulture);
            }
        }
    }
}
