namespace Mivotor.BackupRestore.UI.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.BackupRestore.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap AuditTrail_16x16 {
            get {
                object obj = ResourceManager.GetObject("AuditTrail_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string BackupProcessFinished {
            get {
                return ResourceManager.GetString("BackupProcessFinished", resourceCulture);
            }
        }

        internal static string BackupProcessStarted {
            get {
                return ResourceManager.GetString("BackupProcessStarted", resourceCulture);
            }
        }

        internal static string BackupProgressCaption {
            get {
                return ResourceManager.GetString("BackupProgressCaption", resourceCulture);
            }
        }

        internal static string BackupVersionsNotSelected {
            get {
                return ResourceManager.GetString("BackupVersionsNotSelected", resourceCulture);
            }
        }

        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }

        internal static string CM_Version {
            get {
                return ResourceManager.GetString("CM_Version", resourceCulture);
            }
        }

        internal static string Comments {
            get {
                return ResourceManager.GetString("Comments", resourceCulture);
            }
        }

        internal static string ConfirmSaveAsMessageBody {
            get {
                return ResourceManager.GetString("ConfirmSaveAsMessageBody", resourceCulture);
            }
        }

        internal static string ConfirmSaveAsMessageTitle {
            get {
                return ResourceManager.GetString("ConfirmSaveAsMessageTitle", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Connecting {
            get {
                object obj = ResourceManager.GetObject("Connecting", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ContainerVersionWarning {
            get {
                return ResourceManager.GetString("ContainerVersionWarning", resourceCulture);
            }
        }

        internal static string CreateV1CMBXLabel {
            get {
                return ResourceManager.GetString("CreateV1CMBXLabel", resourceCulture);
            }
        }

        internal static string CreateV2CMBXLabel {
            get {
                return ResourceManager.GetString("CreateV2CMBXLabel", resourceCulture);
            }
        }

        internal static string DataItemImportedTo {
            get {
                return ResourceManager.GetString("DataItemImportedTo", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Datasource_16x16 {
            get {
                object obj = ResourceManager.GetObject("Datasource_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DestinationAccessFailed {
            get {
                return ResourceManager.GetString("DestinationAccessFailed", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap ElectronicReport_16x16 {
            get {
                object obj = ResourceManager.GetObject("ElectronicReport_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EmptyTagList {
            get {
                return ResourceManager.GetString("EmptyTagList", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Error {
            get {
                object obj = ResourceManager.GetObject("Error", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Error_32x32 {
            get {
                object obj = ResourceManager.GetObject("Error_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ErrorDuringInit {
            get {
                return ResourceManager.GetString("ErrorDuringInit", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Folder_16x16 {
            get {
                object obj = ResourceManager.GetObject("Folder_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap FolderSelected_16x16 {
            get {
                object obj = ResourceManager.GetObject("FolderSelected_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string HideDetails {
            get {
                return ResourceManager.GetString("HideDetails", resourceCulture);
            }
        }

        internal static string ImportError {
            get {
                return ResourceManager.GetString("ImportError", resourceCulture);
            }
        }

        internal static string ImportFromTitle {
            get {
                return ResourceManager.GetString("ImportFromTitle", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Info {
            get {
                object obj = ResourceManager.GetObject("Info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InjectionBlank_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionBlank_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InjectionMatrix_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionMatrix_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Injections {
            get {
                return ResourceManager.GetString("Injections", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap InjectionSpiked_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionSpiked_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InjectionStandard_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionStandard_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InjectionUnknown_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionUnknown_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InjectionUnspiked_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionUnspiked_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InjectionValidation_16x16 {
            get {
                object obj = ResourceManager.GetObject("InjectionValidation_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap InstrumentMethod_16x16 {
            get {
                object obj = ResourceManager.GetObject("InstrumentMethod_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string InvalidDestination {
            get {
                return ResourceManager.GetString("InvalidDestination", resourceCulture);
            }
        }

        internal static string IsPathValid_TargetDirectoryDoesNotExist {
            get {
                return ResourceManager.GetString("IsPathValid_TargetDirectoryDoesNotExist", resourceCulture);
            }
        }

        internal static string IsPathValid_TargetPathInvalid {
            get {
                return ResourceManager.GetString("IsPathValid_TargetPathInvalid", resourceCulture);
            }
        }

        internal static string IsPathValid_TargetPathMustBeFullPath {
            get {
                return ResourceManager.GetString("IsPathValid_TargetPathMustBeFullPath", resourceCulture);
            }
        }

        internal static string IsPathValid_TargetPathMustHaveFilename {
            get {
                return ResourceManager.GetString("IsPathValid_TargetPathMustHaveFilename", resourceCulture);
            }
        }

        internal static string ItemName {
            get {
                return ResourceManager.GetString("ItemName", resourceCulture);
            }
        }

        internal static string ItemPath {
            get {
                return ResourceManager.GetString("ItemPath", resourceCulture);
            }
        }

        internal static string LinkedObjects {
            get {
                return ResourceManager.GetString("LinkedObjects", resourceCulture);
            }
        }

        internal static string LockedDestination {
            get {
                return ResourceManager.GetString("LockedDestination", resourceCulture);
            }
        }

        internal static string NA {
            get {
                return ResourceManager.GetString("NA", resourceCulture);
            }
        }

        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }

        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }

        internal static string OriginalLocationCommonRoot {
            get {
                return ResourceManager.GetString("OriginalLocationCommonRoot", resourceCulture);
            }
        }

        internal static string OriginalLocationNotAvailable {
            get {
                return ResourceManager.GetString("OriginalLocationNotAvailable", resourceCulture);
            }
        }

        internal static string OriginalLocationUndetermined {
            get {
                return ResourceManager.GetString("OriginalLocationUndetermined", resourceCulture);
            }
        }

        internal static string OverwriteFolder {
            get {
                return ResourceManager.GetString("OverwriteFolder", resourceCulture);
            }
        }

        internal static string OverwriteInstrumentMethod {
            get {
                return ResourceManager.GetString("OverwriteInstrumentMethod", resourceCulture);
            }
        }

        internal static string OverwriteProcessingMethod {
            get {
                return ResourceManager.GetString("OverwriteProcessingMethod", resourceCulture);
            }
        }

        internal static string OverwriteSequence {
            get {
                return ResourceManager.GetString("OverwriteSequence", resourceCulture);
            }
        }

        internal static string OverwriteWorkflow {
            get {
                return ResourceManager.GetString("OverwriteWorkflow", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Presentation_16x16 {
            get {
                object obj = ResourceManager.GetObject("Presentation_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Procedure_16x16 {
            get {
                object obj = ResourceManager.GetObject("Procedure_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ProcessingMethod_16x16 {
            get {
                object obj = ResourceManager.GetObject("ProcessingMethod_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Progress {
            get {
                object obj = ResourceManager.GetObject("Progress", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ProgressForm_OnBtnCancelClick_Cancelling {
            get {
                return ResourceManager.GetString("ProgressForm_OnBtnCancelClick_Cancelling", resourceCulture);
            }
        }

        internal static string ProgressText {
            get {
                return ResourceManager.GetString("ProgressText", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Query_16x16 {
            get {
                object obj = ResourceManager.GetObject("Query_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ReportDefinition_16x16 {
            get {
                object obj = ResourceManager.GetObject("ReportDefinition_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string RestoreProcessFinished {
            get {
                return ResourceManager.GetString("RestoreProcessFinished", resourceCulture);
            }
        }

        internal static string RestoreProcessStarted {
            get {
                return ResourceManager.GetString("RestoreProcessStarted", resourceCulture);
            }
        }

        internal static string RestoreProgressCaption {
            get {
                return ResourceManager.GetString("RestoreProgressCaption", resourceCulture);
            }
        }

        internal static string RestoreWarningCaption {
            get {
                return ResourceManager.GetString("RestoreWarningCaption", resourceCulture);
            }
        }

        internal static string SendToCaption {
            get {
                return ResourceManager.GetString("SendToCaption", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Sequence_16x16 {
            get {
                object obj = ResourceManager.GetObject("Sequence_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Shortcut_7x7 {
            get {
                object obj = ResourceManager.GetObject("Shortcut_7x7", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Signal_16x16 {
            get {
                object obj = ResourceManager.GetObject("Signal_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap SpectralLibrary_16x16 {
            get {
                object obj = ResourceManager.GetObject("SpectralLibrary_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string StandardBackupFileFilterExpression {
            get {
                return ResourceManager.GetString("StandardBackupFileFilterExpression", resourceCulture);
            }
        }

        internal static string TagAddedAndRemoved {
            get {
                return ResourceManager.GetString("TagAddedAndRemoved", resourceCulture);
            }
        }

        internal static string TagListDelimiter {
            get {
                return ResourceManager.GetString("TagListDelimiter", resourceCulture);
            }
        }

        internal static string TagsAutomaticallyRemoved {
            get {
                return ResourceManager.GetString("TagsAutomaticallyRemoved", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Tick {
            get {
                object obj = ResourceManager.GetObject("Tick", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Icon TransferFile_general {
            get {
                object obj = ResourceManager.GetObject("TransferFile_general", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string ViewDetails {
            get {
                return ResourceManager.GetString("ViewDetails", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap Warning {
            get {
                object obj = ResourceManager.GetObject("Warning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Warning_32x32 {
            get {
                object obj = ResourceManager.GetObject("Warning_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string WorkflowBackupFileFilterExpression {
            get {
                return ResourceManager.GetString("WorkflowBackupFileFilterExpression", resourceCulture);
            }
        }
    }
}
