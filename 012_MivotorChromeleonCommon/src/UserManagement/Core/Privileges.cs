/*
 * Defines the catalogue of privilege ids as string constants, each tagged with a
 * CmPrivilegeAttribute that gives its category and flags, and builds lookup tables from those tags
 * at run time. The first call to any collection or group query triggers EnsureInitialized. It
 * reflects over the public static string fields, keeps those whose value equals the field name and
 * whose attribute is present and not disabled, and fills four static tables: known ids,
 * default-enabled ids, categories with their members, and mutually exclusive groups. The public
 * API answers membership, category and group questions from those tables. Display names and
 * descriptions come from PrivilegeResources by key convention, fall back to the raw id, and never
 * touch the tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Common.UserManagement.Core {

    /// <summary>
    /// Static holder whose public const fields are the privilege ids. To add a privilege, add a
    /// const whose value equals its name and tag it with CmPrivilege with a Category set, because
    /// EnsureInitialized ignores any field that breaks the naming rule.
    /// </summary>
    public static class Privileges {
        /// <summary>
        /// Marker read by EnsureInitialized through reflection. Being internal, it can only be
        /// applied inside this assembly, and it carries no behaviour beyond its four settings.
        /// </summary>
        internal class CmPrivilegeAttribute : Attribute {
            private string m_Category;
            private bool m_Disabled;
            private bool m_Default;
            private string m_MutuallyExclusivePrivilege;

            /// <summary>
            /// This parameterless constructor is the only one, so every setting in the field tags
            /// arrives as a named property assignment. Any property left out keeps its default:
            /// false for the flags and null for the strings.
            /// </summary>
            public CmPrivilegeAttribute() {
            }

            /// <summary>
            /// When true, EnsureInitialized also adds the privilege to
            /// m_AllPrivilegesEnabledByDefault. It does not change whether the privilege is known.
            /// </summary>
            public bool Default {
                get {
                    return m_Default;
                }
                set {
                    m_Default = value;
                }
            }

            /// <summary>
            /// When true, EnsureInitialized skips the field entirely. The id is then absent from
            /// every table, and IsKnownPrivilege returns false for it, even though the constant
            /// still compiles and can be referenced.
            /// </summary>
            public bool Disabled {
                get {
                    return m_Disabled;
                }
                set {
                    m_Disabled = value;
                }
            }

            /// <summary>
            /// Used as a dictionary key in m_AllCategories, so it must be non-null on every enabled
            /// privilege. A missing Category reaches ContainsKey in EnsureInitialized, which throws
            /// ArgumentNullException for a null key.
            /// </summary>
            public string Category {
                get {
                    return m_Category;
                }
                set {
                    m_Category = value;
                }
            }

            /// <summary>
            /// Privileges that name the same string here form one group in
            /// m_AllCMutuallyExclusivePrivilegeGroups, and that string becomes the group's main id.
            /// A null or empty value means the privilege joins no group.
            /// </summary>
            public string MutuallyExclusivePrivilege {
                get {
                    return m_MutuallyExclusivePrivilege;
                }
                set {
                    m_MutuallyExclusivePrivilege = value;
                }
            }
        }

        /// <summary>
        /// Each value repeats its field name because EnsureInitialized drops any field where the
        /// two differ. The Category text is the key for GetCategoryPrivileges, and for
        /// GetCategoryName after a CAT_ prefix is added.
        /// </summary>
        [CmPrivilege(Category="InstrumentConfiguration")]
        public const string ModifyServerSecurity = "ModifyServerSecurity";
        [CmPrivilege(Category="InstrumentConfiguration")]
        public const string ModifyInstrumentSecurity = "ModifyInstrumentSecurity";
        [CmPrivilege(Category="InstrumentConfiguration")]
        public const string ModifyInstrumentConfiguration = "ModifyInstrumentConfiguration";
        
        [CmPrivilege(Category="ControlPanel")]
        public const string CreatePanel = "CreatePanel";
        [CmPrivilege(Category="ControlPanel")]
        public const string DeletePanel = "DeletePanel";
        [CmPrivilege(Category="ControlPanel")]
        public const string DesignPanel = "DesignPanel";
        [CmPrivilege(Category="ControlPanel")]
        public const string AddPanel = "AddPanel";
        [CmPrivilege(Category="ControlPanel")]
        public const string ExportPanel = "ExportPanel";
        [CmPrivilege(Category="ControlPanel")]
        public const string ImportPanel = "ImportPanel";

        [CmPrivilege(Category="InstrumentMethod")]
        public const string CreateInstrumentMethod = "CreateInstrumentMethod";
        [CmPrivilege(Category="InstrumentMethod")]
        public const string DeleteInstrumentMethod = "DeleteInstrumentMethod";
        [CmPrivilege(Category="InstrumentMethod")]
        public const string ModifyInstrumentMethod = "ModifyInstrumentMethod";
        [CmPrivilege(Category="InstrumentMethod")]
        public const string ModifyInstrumentMethodScript = "ModifyInstrumentMethodScript";
        [CmPrivilege(Category="InstrumentMethod")]
        public const string CopyInstrumentMethod = "CopyInstrumentMethod";
        [CmPrivilege(Category="InstrumentMethod")]
        public const string MoveInstrumentMethod = "MoveInstrumentMethod";
        [CmPrivilege(Category="InstrumentMethod")]
        public const string RenameInstrumentMethod = "RenameInstrumentMethod";

        [CmPrivilege(Category="InstrumentAuditTrail")]
        public const string CopyInstrumentAuditTrail = "CopyInstrumentAuditTrail";
        [CmPrivilege(Category="InstrumentAuditTrail")]
        public const string MoveInstrumentAuditTrail = "MoveInstrumentAuditTrail";
        [CmPrivilege(Category="InstrumentAuditTrail")]
        public const string DeleteInstrumentAuditTrail = "DeleteInstrumentAuditTrail";
        [CmPrivilege(Category="InstrumentAuditTrail")]
        public const string RenameInstrumentAuditTrail = "RenameInstrumentAuditTrail";

        [CmPrivilege(Category="InstrumentControl")]
        public const string ControlInstrument = "ControlInstrument";
        [CmPrivilege(Category="InstrumentControl")]
        public const string TakeOverInstrumentControl = "TakeOverInstrumentControl";
        [CmPrivilege(Category="InstrumentControl")]
        public const string QueueControl = "QueueControl";
        [CmPrivilege(Category="InstrumentControl")]
        public const string ControlInstrumentWhileQueueIsRunning = "ControlInstrumentWhileQueueIsRunning";
        [CmPrivilege(Category="InstrumentControl")]
        public const string ChangePerformanceLimit = "ChangePerformanceLimit";
        [CmPrivilege(Category="InstrumentControl")]
        public const string ChangeQualificationInterval = "ChangeQualificationInterval";
        [CmPrivilege(Category="InstrumentControl")]
        public const string OverrideQualification = "OverrideQualification";
        [CmPrivilege(Category="InstrumentControl")]
        public const string ApproveQualification = "ApproveQualification";
        /// <summary>
        /// Default=true puts this id into AllPrivilegesEnabledByDefault. The InstrumentControl
        /// entries above it are known but not enabled by default.
        /// </summary>
        [CmPrivilege(Default=true, Category = "InstrumentControl")]
        public const string ManualInjection = "ManualInjection";

        [CmPrivilege(Default = true, Category="InstrumentControl")]
        public const string ExecuteOnDemandAutoTune = "ExecuteOnDemandAutoTune";
        [CmPrivilege(Default = true, Category="InstrumentControl")]
        public const string ExecuteOnDemandManualTune = "ExecuteOnDemandManualTune";
        [CmPrivilege(Default = true, Category="InstrumentControl")]
        public const string ExecuteAutoTuneWithinSequence = "ExecuteAutoTuneWithinSequence";
        [CmPrivilege(Default = true, Category="InstrumentControl")]
        public const string OverrideFailedDiagnostics = "OverrideFailedDiagnostics";
        [CmPrivilege(Default = true, Category="InstrumentControl")]
        public const string ScheduleHealthCheck = "ScheduleHealthCheck";

        [CmPrivilege(Category="DataVault")]
        public const string CreateDataVault = "CreateDataVault";
        [CmPrivilege(Category="DataVault")]
        public const string MountDismountDataVault = "MountDismountDataVault";
        [CmPrivilege(Category="DataVault")]
        public const string RenameDataVault = "RenameDataVault";
        [CmPrivilege(Category="DataVault")]
        public const string ModifyHistoryAndVersioningMode = "ModifyHistoryAndVersioningMode";
        [CmPrivilege(Category="DataVault")]
        public const string ModifyDataVaultSecuritySettings = "ModifyDataVaultSecuritySettings";
        [CmPrivilege(Category="DataVault")]
        public const string ModifyDataVaultCustomVariables = "ModifyDataVaultCustomVariables";
        [CmPrivilege(Category="DataVault")]
        public const string RestoreVersions = "RestoreVersions";
        [CmPrivilege(Category="DataVault")]
        public const string ModifyDataVaultCustomFormulas = "ModifyDataVaultCustomFormulas";
        
        [CmPrivilege(Category="Folder")]
        public const string CreateFolder = "CreateFolder";
        [CmPrivilege(Category="Folder")]
        public const string DeleteFolder = "DeleteFolder";
        [CmPrivilege(Category="Folder")]
        public const string RenameFolder = "RenameFolder";
        [CmPrivilege(Category="Folder")]
        public const string CopyFolder = "CopyFolder";
        [CmPrivilege(Category="Folder")]
        public const string MoveFolder = "MoveFolder";
        [CmPrivilege(Category="Folder")]
        public const string LockFolder = "LockFolder";
        [CmPrivilege(Category="Folder")]
        public const string UnlockFolder = "UnlockFolder";
        [CmPrivilege(Category="Folder")]
        public const string ModifyFolderSecuritySettings = "ModifyFolderSecuritySettings";

        [CmPrivilege(Category="Query")]
        public const string CreateQuery = "CreateQuery";
        [CmPrivilege(Category="Query")]
        public const string DeleteQuery = "DeleteQuery";
        [CmPrivilege(Category="Query")]
        public const string ModifyQuery = "ModifyQuery";
        [CmPrivilege(Category="Query")]
        public const string CopyQuery = "CopyQuery";
        [CmPrivilege(Category="Query")]
        public const string MoveQuery = "MoveQuery";
        [CmPrivilege(Category="Query")]
        public const string ExecuteQuery = "ExecuteQuery";
        [CmPrivilege(Category="Query")]
        public const string RenameQuery = "RenameQuery";

        [CmPrivilege(Category="Sequence")]
        public const string CreateSequence = "CreateSequence";
        [CmPrivilege(Category="Sequence")]
        public const string CreateSequenceViaWizard = "CreateSequenceViaWizard";
        [CmPrivilege(Category="Sequence")]
        public const string CreateSequenceViaEWorkflow = "CreateSequenceViaEWorkflow"; 
        [CmPrivilege(Category="Sequence")]
        public const string CreateSequenceViaSaveAs = "CreateSequenceViaSaveAs";
        [CmPrivilege(Category="Sequence")]
        public const string CreateSequenceViaSaveAsRawData = "CreateSequenceViaSaveAsRawData";
        [CmPrivilege(Category = "Sequence")]
        public const string CreateSequenceFromInjectionQueryResults = "CreateSequenceFromInjectionQueryResults";
        [CmPrivilege(Category = "Sequence")]
        public const string CreateSequenceFromWorklist = "CreateSequenceFromWorklist";
        [CmPrivilege(Category="Sequence")]
        public const string ModifySequence = "ModifySequence";
        [CmPrivilege(Category="Sequence")]
        public const string ModifyRunningSequence = "ModifyRunningSequence";
        [CmPrivilege(Category="Sequence")]
        public const string RenameSequence = "RenameSequence";
        [CmPrivilege(Category="Sequence")]
        public const string RenameSequenceWithRawData = "RenameSequenceWithRawData";
        [CmPrivilege(Category="Sequence")]
        public const string CopySequence = "CopySequence";
        /// <summary>
        /// Disabled=true makes EnsureInitialized skip this field. ReplicateEWorkflowSequence is
        /// therefore missing from AllPrivileges and from the Sequence category list, and
        /// IsKnownPrivilege rejects it.
        /// </summary>
        [CmPrivilege(Disabled=true, Category="Sequence")]
        public const string ReplicateEWorkflowSequence = "ReplicateEWorkflowSequence";       
        [CmPrivilege(Category="Sequence")]
        public const string MoveSequence = "MoveSequence";
        [CmPrivilege(Category="Sequence")]
        public const string DeleteSequence = "DeleteSequence";
        [CmPrivilege(Category="Sequence")]
        public const string DeleteLockedSequence = "DeleteLockedSequence";
        [CmPrivilege(Category="Sequence")]
        public const string LockSequence = "LockSequence";
        [CmPrivilege(Category="Sequence")]
        public const string UnlockSequence = "UnlockSequence";
        [CmPrivilege(Category="Sequence")]
        public const string ManageSequenceVariables = "ManageSequenceVariables";
        [CmPrivilege(Category="Sequence")]
        public const string ModifyUpdateVisibleViews = "ModifyUpdateVisibleViews";
        [CmPrivilege(Category="Sequence")]
        public const string ManualSequenceUpload = "ManualSequenceUpload";

        [CmPrivilege(Category="Injection")]
        public const string CopyInjection = "CopyInjection";
        [CmPrivilege(Category="Injection")]
        public const string AddNewInjection = "AddNewInjection";
        [CmPrivilege(Category="Injection")]
        public const string InsertInjectionBetweenFinished = "InsertInjectionBetweenFinished";
        [CmPrivilege(Category="Injection")]
        public const string ModifyFinishedInjection = "ModifyFinishedInjection";
        [CmPrivilege(Category="Injection")]
        public const string ModifyFinishedInjectionStatus = "ModifyFinishedInjectionStatus";
        [CmPrivilege(Category="Injection")]
        public const string DeleteFinishedInjection = "DeleteFinishedInjection";
        [CmPrivilege(Category="Injection")]
        public const string DeleteIndividualChannelAuditTrail = "DeleteIndividualChannelAuditTrail";
        [CmPrivilege(Category = "Injection")]
        public const string LockInjections = "LockInjections";
        [CmPrivilege(Category = "Injection")]
        public const string UnlockInjections = "UnlockInjections";

        [CmPrivilege(Category="EWorkflow")]
        public const string CreateEWorkflow = "CreateEWorkflow";
        [CmPrivilege(Category="EWorkflow")]
        public const string ModifyEWorkflow = "ModifyEWorkflow";
        [CmPrivilege(Category="EWorkflow")]
        public const string RenameEWorkflow = "RenameEWorkflow";
        [CmPrivilege(Category="EWorkflow")]
        public const string DeleteEWorkflow = "DeleteEWorkflow";
        [CmPrivilege(Category="EWorkflow")]
        public const string ExecuteEWorkflow = "ExecuteEWorkflow";
        [CmPrivilege(Category="EWorkflow")]
        public const string RunEWorkflowInDevelopment = "RunEWorkflowInDevelopment";
        [CmPrivilege(Category="EWorkflow")]
        public const string RunEWorkflowReadyForUse = "RunEWorkflowReadyForUse";
        [CmPrivilege(Category="EWorkflow")]
        public const string RunEWorkflowRetired = "RunEWorkflowRetired";
        [CmPrivilege(Category="EWorkflow")]
        public const string SendEWorkflowToFile = "SendEWorkflowToFile";
        [CmPrivilege(Category="EWorkflow")]
        public const string ImportEWorkflowFromFile = "ImportEWorkflowFromFile";
        [CmPrivilege(Category="EWorkflow")]
        public const string EWorkflowOverrideAccessControl = "EWorkflowOverrideAccessControl";
        [CmPrivilege(Category="EWorkflow")]
        public const string ModifyEWorkflowUpdateVisibleViews = "ModifyEWorkflowUpdateVisibleViews";

        [CmPrivilege(Category="ManualDataProcessing")]
        public const string ManipulatePeaks = "ManipulatePeaks";
        [CmPrivilege(Category="ManualDataProcessing")]
        public const string DeletePeakManipulations = "DeletePeakManipulations";
        [CmPrivilege(Category="ManualDataProcessing")]
        public const string EditInjectionSpecificXicDetectionSettings = "EditInjectionSpecificXicDetectionSettings";

        [CmPrivilege(Category = "ProcessingMethod")]
        public const string CreateProcessingMethod = "CreateProcessingMethod";
        [CmPrivilege(Category = "ProcessingMethod")]
        public const string DeleteProcessingMethod = "DeleteProcessingMethod";
        /// <summary>
        /// This field and the next both name ModifyProcessingMethod as their exclusive privilege,
        /// so they share one group keyed and headed by ModifyProcessingMethod. Passing either id to
        /// TryGetMutuallyExclusivePrivileges returns the list holding both, and
        /// TryGetMutuallyExclusivePrivilegesMainPrivilege returns ModifyProcessingMethod for
        /// either.
        /// </summary>
        [CmPrivilege(MutuallyExclusivePrivilege="ModifyProcessingMethod", Category="ProcessingMethod")]
        public const string ModifyProcessingMethod = "ModifyProcessingMethod";
        /// <summary>
        /// This field names the other field rather than itself, and that shared string is what
        /// joins the two. Giving it its own name here would create a separate one-member group
        /// instead.
        /// </summary>
        [CmPrivilege(MutuallyExclusivePrivilege="ModifyProcessingMethod", Category="ProcessingMethod")]
        public const string ModifyProcessingMethodRestricted = "ModifyProcessingMethodRestricted";
        [CmPrivilege(Category="ProcessingMethod")]
        public const string CopyProcessingMethod = "CopyProcessingMethod";
        [CmPrivilege(Category="ProcessingMethod")]
        public const string MoveProcessingMethod = "MoveProcessingMethod";
        [CmPrivilege(Category="ProcessingMethod")]
        public const string RenameProcessingMethod = "RenameProcessingMethod";
        [CmPrivilege(Category="ProcessingMethod")]
        public const string ManageComponentVariables = "ManageComponentVariables";
        [CmPrivilege(Category="ProcessingMethod")]
        public const string UpdateDetectionAlgorithmVersion = "UpdateDetectionAlgorithmVersion";

        [CmPrivilege(Category="SpectralLibrary")]
        public const string CreateSpectralLibrary = "CreateSpectralLibrary";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string DeleteSpectralLibrary = "DeleteSpectralLibrary";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string ModifySpectralLibrary = "ModifySpectralLibrary";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string CopySpectralLibrary = "CopySpectralLibrary";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string MoveSpectralLibrary = "MoveSpectralLibrary";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string RenameSpectralLibrary = "RenameSpectralLibrary";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string AddSpectrum = "AddSpectrum";
        [CmPrivilege(Category="SpectralLibrary")]
        public const string DeleteSpectrum = "DeleteSpectrum";

        [CmPrivilege(Category="ReportTemplate")]
        public const string CreateReportTemplate = "CreateReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string DeleteReportTemplate = "DeleteReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string ModifyReportTemplate = "ModifyReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string RenameReportTemplate = "RenameReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string CopyReportTemplate = "CopyReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string MoveReportTemplate = "MoveReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string ProtectReportTemplate = "ProtectReportTemplate";
        [CmPrivilege(Category="ReportTemplate")]
        public const string UnprotectReportTemplate = "UnprotectReportTemplate";

        [CmPrivilege(Category="ElectronicReport")]
        public const string CreateElectronicReport = "CreateElectronicReport";
        [CmPrivilege(Category="ElectronicReport")]
        public const string DeleteElectronicReport = "DeleteElectronicReport";
        [CmPrivilege(Category="ElectronicReport")]
        public const string CopyElectronicReport = "CopyElectronicReport";
        [CmPrivilege(Category="ElectronicReport")]
        public const string MoveElectronicReport = "MoveElectronicReport";
        [CmPrivilege(Category="ElectronicReport")]
        public const string PrintElectronicReport = "PrintElectronicReport";
        [CmPrivilege(Category="ElectronicReport")]
        public const string ExportElectronicReport = "ExportElectronicReport";

        [CmPrivilege(Category="Reporting")]
        public const string GeneralPrint = "GeneralPrint";
        [CmPrivilege(Category="Reporting")]
        public const string ExportPDF = "ExportPDF";
        [CmPrivilege(Category="Reporting")]
        public const string ExportXLS = "ExportXLS";
        [CmPrivilege(Category="Reporting")]
        public const string ExportText = "ExportText";
        [CmPrivilege(Category="Reporting")]
        public const string ExportAnDI = "ExportAnDI";
        [CmPrivilege(Category="Reporting")]
        public const string ExportGAML = "ExportGAML";
        [CmPrivilege(Category="Reporting")]
        public const string ExportRAW = "ExportRAW";
        [CmPrivilege(Category="Reporting")]
        public const string ExportADF = "ExportADF";
        [CmPrivilege(Category="Reporting")]
        public const string PrintExportUnsavedData = "PrintExportUnsavedData";
        [CmPrivilege(Category="Reporting")]
        public const string CallExternalProgram = "CallExternalProgram";
        [CmPrivilege(Category="Reporting")]
        public const string ModifyDefaultPrintSettings = "ModifyDefaultPrintSettings";
        [CmPrivilege(Category="Reporting")]
        public const string ModifyDefaultExportSettings = "ModifyDefaultExportSettings";
        /// <summary>
        /// AllowFormulaCustomization is the only Reporting entry marked Default, so it is the only
        /// id from this category in AllPrivilegesEnabledByDefault.
        /// </summary>
        [CmPrivilege(Default = true, Category = "Reporting")]
        public const string AllowFormulaCustomization = "AllowFormulaCustomization";
        [CmPrivilege(Category="Reporting")]
        public const string ModifyReportingCustomFormulas = "ModifyReportingCustomFormulas";
        [CmPrivilege(Category="Reporting")]
        public const string CSVExportAuditTrail = "CSVExportAuditTrail";

        [CmPrivilege(Category="ViewSettings")]
        public const string CreateViewSettings = "CreateViewSettings";
        [CmPrivilege(Category="ViewSettings")]
        public const string DeleteViewSettings = "DeleteViewSettings";
        [CmPrivilege(Category="ViewSettings")]
        public const string ModifyViewSettings = "ModifyViewSettings";
        [CmPrivilege(Category="ViewSettings")]
        public const string RenameViewSettings = "RenameViewSettings";
        [CmPrivilege(Category="ViewSettings")]
        public const string CopyViewSettings = "CopyViewSettings";
        [CmPrivilege(Category="ViewSettings")]
        public const string MoveViewSettings = "MoveViewSettings";

        [CmPrivilege(Category="Signature")]
        public const string SubmitResults = "SubmitResults";
        [CmPrivilege(Category="Signature")]
        public const string ReviewResults = "ReviewResults";
        [CmPrivilege(Category="Signature")]
        public const string ApproveResults = "ApproveResults";
        [CmPrivilege(Category="Signature")]
        public const string UndoSubmittedResults = "UndoSubmittedResults";
        [CmPrivilege(Category="Signature")]
        public const string UndoReviewedResults = "UndoReviewedResults";
        [CmPrivilege(Category="Signature")]
        public const string UndoApprovedResults = "UndoApprovedResults";
        [CmPrivilege(Category="Signature")]
        public const string ModifySignatureRequirements = "ModifySignatureRequirements";
        
        [CmPrivilege(Category="Archive")]
        public const string ImportChromeleonData = "ImportChromeleonData";
        [CmPrivilege(Category="Archive")]
        public const string ExportChromeleonData = "ExportChromeleonData";
        [CmPrivilege(Category = "Archive")]
        public const string ImportNonChromeleonData = "ImportNonChromeleonData";
        
        /// <summary>
        /// Notifications has this single member, and because it is marked Default, the whole
        /// category is enabled by default.
        /// </summary>
        [CmPrivilege(Default=true, Category="Notifications")]
        public const string ModifySequenceNotificationSettings = "ModifySequenceNotificationSettings";
        
        [CmPrivilege(Category="Admin")]
        public const string ManageUserDatabase = "ManageUserDatabase";
        [CmPrivilege(Category="Admin")]
        public const string ManageLicenses = "ManageLicenses";
        [CmPrivilege(Category="Admin")]
        public const string ManageGlobalPolicies = "ManageGlobalPolicies";
        [CmPrivilege(Category="Admin")]
        public const string ManageScheduler = "ManageScheduler";
        [CmPrivilege(Category="Admin")]
        public const string ManageEWorkflowTags = "ManageEWorkflowTags";
        [CmPrivilege(Category="Admin")]
        public const string ManagePrivilegedActions = "ManagePrivilegedActions";
        [CmPrivilege(Category = "Admin")]
        public const string PrivilegedActionsOverwriteStandardComment = "PrivilegedActionsOverwriteStandardComment";
        [CmPrivilege(Category = "Admin")]
        public const string ModifyGlobalSecuritySettings = "ModifyGlobalSecuritySettings";
        [CmPrivilege(Category = "Admin")]
        public const string BreakLock = "BreakLock";
        [CmPrivilege(Category = "Admin")]
        public const string RevokeLock = "RevokeLock";
        [CmPrivilege(Category = "Admin")]
        public const string ManageMaintenanceWindow = "ManageMaintenanceWindow";
        [CmPrivilege(Category = "Admin")]
        public const string ManageUpdaterServiceAndRepository = "ManageUpdaterServiceAndRepository";

        /// <summary>
        /// Default=false has the same effect as leaving Default out. Of the two ChromeleonXPS
        /// entries, only UseClientUserInterface reaches the default-enabled list.
        /// </summary>
        [CmPrivilege(Default=false, Category="ChromeleonXPS")]
        public const string ManageUserInterface = "ManageUserInterface";
        [CmPrivilege(Default=true, Category="ChromeleonXPS")]
        public const string UseClientUserInterface = "UseClientUserInterface";

        /// <summary>
        /// Per-category record built by EnsureInitialized. PrivilegeIds holds the members in the
        /// order reflection returned the fields, and GetCategoryPrivileges hands the list object
        /// out as is.
        /// </summary>
        private class PrivilegeCategory {
            public string Id 			{ get; set; }
            public List<string> PrivilegeIds { get; set; }
        }

        /// <summary>
        /// Group record for privileges that share a MutuallyExclusivePrivilege value.
        /// MainPrivilegeId is that shared attribute text, so it is a member of PrivilegeIds only if
        /// some field names itself, as ModifyProcessingMethod does.
        /// </summary>
        private class MutuallyExclusivePrivilegesGroup {
            /// <summary>
            /// Starts with an empty member list. EnsureInitialized adds the first member right
            /// after construction, so no stored group is empty.
            /// </summary>
            public MutuallyExclusivePrivilegesGroup(string privilegeId) {
                this.MainPrivilegeId = privilegeId;
                this.PrivilegeIds = new List<string>();
            }
            public string MainPrivilegeId { get; private set; }
            public List<string> PrivilegeIds { get; private set; }
        }
        
        /// <summary>
        /// Used as a set: every value written is 1, and only the keys are read. Whether this field
        /// is null is what EnsureInitialized checks to decide if the reflection scan must run.
        /// </summary>
        private static Dictionary<string, int> m_AllPrivileges;
        /// <summary>
        /// Ids whose attribute has Default=true, in scan order. It is a subset of the keys of
        /// m_AllPrivileges.
        /// </summary>
        private static List<string> m_AllPrivilegesEnabledByDefault;
        /// <summary>
        /// Maps a category id to its record. Entries are created only when their first member is
        /// found, so only categories with at least one enabled privilege appear.
        /// </summary>
        private static Dictionary<string, PrivilegeCategory> m_AllCategories;
        /// <summary>
        /// Keyed by the MutuallyExclusivePrivilege string, which is the main id and not the id
        /// being asked about. That is why both public group queries scan its values linearly.
        /// </summary>
        private static Dictionary<String, MutuallyExclusivePrivilegesGroup> m_AllCMutuallyExclusivePrivilegeGroups;

        /// <summary>
        /// Returns the first element that is a T or derives from it. It returns null when the array
        /// is null or holds no such element, and later matches are ignored.
        /// </summary>
        private static T GetAttribute<T>(Object[] attributeList) where T : Attribute {
            if(attributeList == null) {
                return null;
            }
            foreach(Object attribute in attributeList) {
                // The as cast yields null for elements of other attribute types instead of
                // throwing, so those elements are simply passed over.
                T castedAttribute = attribute as T;
                if(castedAttribute != null) {
                    return castedAttribute;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null field. Otherwise it picks the first attribute of type T declared
        /// directly on the field; inherit is false, so attributes from base declarations are not
        /// searched.
        /// </summary>
        private static T GetAttribute<T>(FieldInfo fieldInfo) where T : Attribute {
            if(fieldInfo == null) {
                return null;
            }
            // GetCustomAttributes already filters by typeof(T), so the array overload mainly turns
            // the array into a single typed instance or null.
            object[] dieseml = fieldInfo.GetCustomAttributes(typeof(T), false);
            return Privileges.GetAttribute<T>(dieseml);
        }

        /// <summary>
        /// Lazily builds all four tables in one reflection pass. The tables are filled into locals
        /// and assigned to the static fields only after the scan finishes. If the scan throws
        /// midway, m_AllPrivileges stays null and the next call repeats the whole scan.
        /// </summary>
        private static void EnsureInitialized() {
            if (m_AllPrivileges != null) {
                return;
            }

            Dictionary<string, int> allPrivileges = new Dictionary<string, int>();
            Dictionary<string, PrivilegeCategory> allCategories = new Dictionary<string, PrivilegeCategory>();
            List<string> allPrivilegesEnabledByDefault = new List<string>();
            Dictionary<String, MutuallyExclusivePrivilegesGroup> allMutuallyExclusivePrivilegeGroups = new Dictionary<string,MutuallyExclusivePrivilegesGroup>();

            {
                Type privilegesType = typeof(Privileges);
                // Public static fields include the const declarations, and GetValue(null) below
                // reads them without an instance. Private and instance fields are never
                // considered.
                FieldInfo[] allFieldInfos = privilegesType.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo field in allFieldInfos) {
                    // Public static fields of any type other than string are skipped, since only
                    // strings can be privilege ids.
                    if (field.FieldType != typeof(string)) {
                        continue;
                    }
                    string privilegeId = (string)field.GetValue(null);
                    // enforce convention that privilege id equals field name
                    if (privilegeId != field.Name) {
                        continue;
                    }
                    // A public static string without the attribute is treated as not a privilege,
                    // the same as a disabled one.
                    CmPrivilegeAttribute ppa = Privileges.GetAttribute<CmPrivilegeAttribute>(field);
                    if (ppa == null || ppa.Disabled) {
                        // don't care about this privilege
                        continue;
                    }
                    // found valid privilege
                    allPrivileges[privilegeId] = 1;
                    if (ppa.Default) {
                        allPrivilegesEnabledByDefault.Add(privilegeId);
                    }
                    // also populate the category dictionary
                    if (allCategories.ContainsKey(ppa.Category)) {
                        // The first member of a category creates its record in the else branch,
                        // and later members append to that list. InstrumentConfiguration, for
                        // example, ends up with three ids.
                        allCategories[ppa.Category].PrivilegeIds.Add(privilegeId);
                    }
                    else {
                        PrivilegeCategory category = new PrivilegeCategory();
                        category.Id = ppa.Category;
                        category.PrivilegeIds = new List<string>();
                        category.PrivilegeIds.Add(privilegeId);
                        allCategories.Add(ppa.Category, category);
                    }
                    // Only privileges with a non-empty exclusive name join a group. The first such
                    // field creates the group, and later ones with the same name append to it. For
                    // the processing-method pair, this yields one group keyed
                    // ModifyProcessingMethod that holds both ids.
                    if (!String.IsNullOrEmpty(ppa.MutuallyExclusivePrivilege)) {
                        // found mutually exclusive privilege, add it to the group
                        if (allMutuallyExclusivePrivilegeGroups.ContainsKey(ppa.MutuallyExclusivePrivilege)) {
                            // there is already a group with this id
                            allMutuallyExclusivePrivilegeGroups[ppa.MutuallyExclusivePrivilege].PrivilegeIds.Add(privilegeId);
                        }
                        else {
                            // this is the first privilege with this mutually exclusive privilege,
                            // add it as main privilege
                            MutuallyExclusivePrivilegesGroup mutuallyExclusivePrivilegeGroup = new MutuallyExclusivePrivilegesGroup(ppa.MutuallyExclusivePrivilege);
                            mutuallyExclusivePrivilegeGroup.PrivilegeIds.Add(privilegeId);
                            allMutuallyExclusivePrivilegeGroups.Add(ppa.MutuallyExclusivePrivilege, mutuallyExclusivePrivilegeGroup);
                        }
                    }                    
                }
            }

            // Publishes the tables built above; until this point every static table is still null.
            m_AllPrivileges = allPrivileges;
            m_AllPrivilegesEnabledByDefault = allPrivilegesEnabledByDefault;
            m_AllCategories = allCategories;
            m_AllCMutuallyExclusivePrivilegeGroups = allMutuallyExclusivePrivilegeGroups;
        }

        /// <summary>
        /// Looks up a key in the PrivilegeResources resource set through ResourceManager.GetString,
        /// which returns null for a key it does not have. The default is substituted only in that
        /// null case, so an empty resource value comes back as empty.
        /// </summary>
        private static String GetResourceString(string name, string defaultValue) {
            string ret = PrivilegeResources.ResourceManager.GetString(name);
            if (ret == null) {
                ret = defaultValue;
            }
            return ret;
        }

        #region Public API

        /// <summary>
        /// Enumerates the keys of m_AllPrivileges: every tagged, enabled constant whose value
        /// matches its name. Disabled ones such as ReplicateEWorkflowSequence are not included.
        /// </summary>
        public static IEnumerable<String> AllPrivileges {
            get {
                EnsureInitialized();
                return m_AllPrivileges.Keys;
            }
        }

        /// <summary>
        /// Returns the stored list itself, typed as IEnumerable. It holds the ids tagged
        /// Default=true, for example ManualInjection and UseClientUserInterface.
        /// </summary>
        public static IEnumerable<String> AllPrivilegesEnabledByDefault {
            get {
                EnsureInitialized();
                return m_AllPrivilegesEnabledByDefault;
            }
        }

        /// <summary>
        /// Each key is a Category string used by at least one enabled privilege, so no category
        /// here is empty.
        /// </summary>
        public static IEnumerable<string> AllCategories {
            get {
                EnsureInitialized();
                return m_AllCategories.Keys;
            }
        }

        /// <summary>
        /// Returns the privileges of a particular category.
        /// </summary>
        public static IEnumerable<string> GetCategoryPrivileges(String categoryId) {
            // A null categoryId reaches ContainsKey, which throws ArgumentNullException. An
            // unknown id returns an empty sequence rather than null.
            EnsureInitialized();
            if (!m_AllCategories.ContainsKey(categoryId)) {
                return Enumerable.Empty<string>();
            }
            // Hands back the category's own list, for example the single id
            // ModifySequenceNotificationSettings for Notifications.
            return m_AllCategories[categoryId].PrivilegeIds;
        }

        /// <summary>
        /// Tries a PRIV_&lt;id&gt;_TEXT key first, such as PRIV_CreateQuery_TEXT, then falls back
        /// to GetPrivilegeName, which in turn falls back to the id. The result is therefore never
        /// empty for a non-empty id. It does not call EnsureInitialized or check that the id is
        /// known.
        /// </summary>
        public static string GetPrivilegeDescription(string privilegeId) {
            // By convention, the resource key is exactly the same as the privilege id, plus an appendix
            string ret = GetResourceString("PRIV_" + privilegeId + "_TEXT", String.Empty);
            // Passing String.Empty as the default and testing with IsNullOrEmpty lets both a
            // missing key and an empty resource value fall through to the name lookup.
            if (String.IsNullOrEmpty(ret)) {
                ret = GetPrivilegeName(privilegeId);
            }
            return ret;
        }

        /// <summary>
        /// Looks up the PRIV_&lt;id&gt; key and returns the raw id when that value is missing or
        /// empty. An unknown id such as Foo therefore comes back as Foo.
        /// </summary>
        public static string GetPrivilegeName(string privilegeId) {
            string ret = GetResourceString("PRIV_" + privilegeId, String.Empty);
            if (String.IsNullOrEmpty(ret)) {
                ret = privilegeId;
            }
            return ret;
        }

        /// <summary>
        /// Follows the same pattern with a CAT_ prefix, such as CAT_DataVault, falling back to the
        /// category id. It does not check the id against AllCategories.
        /// </summary>
        public static string GetCategoryName(string categoryId) {
            string ret = GetResourceString("CAT_" + categoryId, String.Empty);
            if (String.IsNullOrEmpty(ret)) {
                ret = categoryId;
            }
            return ret;
        }

        /// <summary>
        /// Use this method to validate privilege ids for which you cannot verify the valid
        /// format via compile time constants, i.e. for privilege Ids that you get from a file
        /// or database. If a privilege id is not known, this method will return false.
        /// </summary>
        public static Boolean IsKnownPrivilege(String privilegeId) {
            // Null and empty ids are rejected before initialization, so for them this method never
            // triggers the reflection scan.
            if (String.IsNullOrEmpty(privilegeId)) {
                return false;
            }
            EnsureInitialized();
            // The dictionary uses the default string comparer, which is case-sensitive and exact,
            // so createquery is not a known privilege.
            return m_AllPrivileges.ContainsKey(privilegeId);
        }

        /// <summary>
        /// Returns the privileges of the mutually exclusive group, including the passed privilege,
        /// iff the passed privilege is part of such a group. Returns the empty enumeration otherwise
        /// </summary>
        public static IEnumerable<String> TryGetMutuallyExclusivePrivileges(String privilegeId) {
            // Unlike IsKnownPrivilege, this initializes even for a null or empty id. Such ids then
            // return an empty sequence.
            EnsureInitialized();
            if (!String.IsNullOrEmpty(privilegeId)) {
                // Each attribute names at most one exclusive privilege, so an id belongs to at
                // most one group and the first match is the only one. An ungrouped id such as
                // CreateQuery scans every group and gets the empty sequence.
                foreach (MutuallyExclusivePrivilegesGroup mutExg in m_AllCMutuallyExclusivePrivilegeGroups.Values)
                {
                    if (mutExg.PrivilegeIds.Contains(privilegeId))
                    {
                        // Returns the group's own list, which includes privilegeId itself.
                        return mutExg.PrivilegeIds;
                    }
                }
            }
            return Enumerable.Empty<string>();
        }
        
        /// <summary>
        /// Returns the main privilege for a mutually exclusive group if it exists and an empty string otherwise.
        /// </summary>
        public static string TryGetMutuallyExclusivePrivilegesMainPrivilege(string privilegeId)
        {
            // Runs the same scan as TryGetMutuallyExclusivePrivileges but returns MainPrivilegeId.
            // ModifyProcessingMethodRestricted maps to ModifyProcessingMethod, and
            // ModifyProcessingMethod maps to itself.
            EnsureInitialized();
            if (!string.IsNullOrEmpty(privilegeId))
            {
                foreach (MutuallyExclusivePrivilegesGroup mutExg in m_AllCMutuallyExclusivePrivilegeGroups.Values)
                {
                    if (mutExg.PrivilegeIds.Contains(privilegeId))
                    {
                        return mutExg.MainPrivilegeId;
                    }
                }
            }
            // String.Empty, not null, is returned for null, empty, unknown and ungrouped ids
            // alike.
            return string.Empty;
        }

        #endregion // public API

    }

}
