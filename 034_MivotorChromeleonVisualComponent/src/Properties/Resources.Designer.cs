// Strongly typed access to the part's resources (Properties/Resources.resx).
namespace Mivotor.Chromeleon.VisualComponents.Procedures.Properties {
    using System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Add {
            get { return ResourceManager.GetString("Add", resourceCulture); }
        }

        internal static string AddCustomVariableFailed {
            get { return ResourceManager.GetString("AddCustomVariableFailed", resourceCulture); }
        }

        internal static string AddCustomVariableFailedCaption {
            get { return ResourceManager.GetString("AddCustomVariableFailedCaption", resourceCulture); }
        }

        internal static string AddCustomVariableInjectionLocked {
            get { return ResourceManager.GetString("AddCustomVariableInjectionLocked", resourceCulture); }
        }

        internal static string AddFieldInjectionLocked {
            get { return ResourceManager.GetString("AddFieldInjectionLocked", resourceCulture); }
        }

        internal static string AddMethodFailed {
            get { return ResourceManager.GetString("AddMethodFailed", resourceCulture); }
        }

        internal static string AddMethodFailedCaption {
            get { return ResourceManager.GetString("AddMethodFailedCaption", resourceCulture); }
        }

        internal static string AddNewProcedureSample {
            get { return ResourceManager.GetString("AddNewProcedureSample", resourceCulture); }
        }

        internal static string AllFiles {
            get { return ResourceManager.GetString("AllFiles", resourceCulture); }
        }

        internal static string Apply {
            get { return ResourceManager.GetString("Apply", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Browse {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Browse", resourceCulture); }
        }

        internal static string CaptionItemNone {
            get { return ResourceManager.GetString("CaptionItemNone", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ChangeInstrument_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ChangeInstrument_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Clear_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Clear_16x16", resourceCulture); }
        }

        internal static string ClickHereToReloadMessage {
            get { return ResourceManager.GetString("ClickHereToReloadMessage", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Collapse {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Collapse", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Collapse_Horizontal_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Collapse_Horizontal_16x16", resourceCulture); }
        }

        internal static string ColumnHeaderDescription {
            get { return ResourceManager.GetString("ColumnHeaderDescription", resourceCulture); }
        }

        internal static string ColumnHeaderLastModified {
            get { return ResourceManager.GetString("ColumnHeaderLastModified", resourceCulture); }
        }

        internal static string ColumnHeaderName {
            get { return ResourceManager.GetString("ColumnHeaderName", resourceCulture); }
        }

        internal static string ColumnLayoutConversionFailed {
            get { return ResourceManager.GetString("ColumnLayoutConversionFailed", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ColumnWidth_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ColumnWidth_16x16", resourceCulture); }
        }

        internal static string ComplianceLicenseMissing {
            get { return ResourceManager.GetString("ComplianceLicenseMissing", resourceCulture); }
        }

        internal static string ConnectButtonText {
            get { return ResourceManager.GetString("ConnectButtonText", resourceCulture); }
        }

        internal static string ConnectToInstrumentText {
            get { return ResourceManager.GetString("ConnectToInstrumentText", resourceCulture); }
        }

        internal static string ConnectingToInstrumentText {
            get { return ResourceManager.GetString("ConnectingToInstrumentText", resourceCulture); }
        }

        internal static string ContactAdministratorText {
            get { return ResourceManager.GetString("ContactAdministratorText", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Copy_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Copy_16x16", resourceCulture); }
        }

        internal static string CurrentDataVault {
            get { return ResourceManager.GetString("CurrentDataVault", resourceCulture); }
        }

        internal static string CustomFormulaCopyFailed {
            get { return ResourceManager.GetString("CustomFormulaCopyFailed", resourceCulture); }
        }

        internal static string CustomListEmptyField {
            get { return ResourceManager.GetString("CustomListEmptyField", resourceCulture); }
        }

        internal static string CustomVariableRename {
            get { return ResourceManager.GetString("CustomVariableRename", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Cut_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Cut_16x16", resourceCulture); }
        }

        internal static string DataPickerAddMethodButton {
            get { return ResourceManager.GetString("DataPickerAddMethodButton", resourceCulture); }
        }

        internal static string DataPickerAddMethodTitle {
            get { return ResourceManager.GetString("DataPickerAddMethodTitle", resourceCulture); }
        }

        internal static string DataPickerSelect {
            get { return ResourceManager.GetString("DataPickerSelect", resourceCulture); }
        }

        internal static string DataPickerSelectSequenceLocation {
            get { return ResourceManager.GetString("DataPickerSelectSequenceLocation", resourceCulture); }
        }

        internal static string DataSourceLocked {
            get { return ResourceManager.GetString("DataSourceLocked", resourceCulture); }
        }

        internal static string DataVaultLoadError {
            get { return ResourceManager.GetString("DataVaultLoadError", resourceCulture); }
        }

        internal static string DataVaultRetrievalError {
            get { return ResourceManager.GetString("DataVaultRetrievalError", resourceCulture); }
        }

        internal static string DeleteConfirmationFormat {
            get { return ResourceManager.GetString("DeleteConfirmationFormat", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Delete_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Delete_16x16", resourceCulture); }
        }

        internal static string DescriptionHeaderText {
            get { return ResourceManager.GetString("DescriptionHeaderText", resourceCulture); }
        }

        internal static string DescriptionPageDescription {
            get { return ResourceManager.GetString("DescriptionPageDescription", resourceCulture); }
        }

        internal static string DescriptionPageTitle {
            get { return ResourceManager.GetString("DescriptionPageTitle", resourceCulture); }
        }

        internal static string EWorkFlowOn {
            get { return ResourceManager.GetString("EWorkFlowOn", resourceCulture); }
        }

        internal static string EmptyCategory {
            get { return ResourceManager.GetString("EmptyCategory", resourceCulture); }
        }

        internal static string EmptySequenceLocation {
            get { return ResourceManager.GetString("EmptySequenceLocation", resourceCulture); }
        }

        internal static string EmptySequenceName {
            get { return ResourceManager.GetString("EmptySequenceName", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Error {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Error", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Expand {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Expand", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Expand_Horizontal_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Expand_Horizontal_16x16", resourceCulture); }
        }

        internal static string FileNotAvailable {
            get { return ResourceManager.GetString("FileNotAvailable", resourceCulture); }
        }

        internal static string FileNotAvailableCaption {
            get { return ResourceManager.GetString("FileNotAvailableCaption", resourceCulture); }
        }

        internal static string FileOpenFailed {
            get { return ResourceManager.GetString("FileOpenFailed", resourceCulture); }
        }

        internal static string FileOpenFailedCaption {
            get { return ResourceManager.GetString("FileOpenFailedCaption", resourceCulture); }
        }

        internal static System.Drawing.Bitmap FillCell_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FillCell_16x16", resourceCulture); }
        }

        internal static string FilterDV {
            get { return ResourceManager.GetString("FilterDV", resourceCulture); }
        }

        internal static string FilterNone {
            get { return ResourceManager.GetString("FilterNone", resourceCulture); }
        }

        internal static string FilterState {
            get { return ResourceManager.GetString("FilterState", resourceCulture); }
        }

        internal static string FilterTag {
            get { return ResourceManager.GetString("FilterTag", resourceCulture); }
        }

        internal static string FilterType {
            get { return ResourceManager.GetString("FilterType", resourceCulture); }
        }

        internal static string FilteredFor {
            get { return ResourceManager.GetString("FilteredFor", resourceCulture); }
        }

        internal static string GroupItem {
            get { return ResourceManager.GetString("GroupItem", resourceCulture); }
        }

        internal static string GroupItems {
            get { return ResourceManager.GetString("GroupItems", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Help {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Help", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Info {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Info", resourceCulture); }
        }

        internal static string InjectVolumeConflict {
            get { return ResourceManager.GetString("InjectVolumeConflict", resourceCulture); }
        }

        internal static string InjectionCustomFieldTypeViolation {
            get { return ResourceManager.GetString("InjectionCustomFieldTypeViolation", resourceCulture); }
        }

        internal static string InjectionFieldTypeViolation {
            get { return ResourceManager.GetString("InjectionFieldTypeViolation", resourceCulture); }
        }

        internal static string InjectionFieldViolation {
            get { return ResourceManager.GetString("InjectionFieldViolation", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InsertRow_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InsertRow_16x16", resourceCulture); }
        }

        internal static string InstrumentConfigurationDescription {
            get { return ResourceManager.GetString("InstrumentConfigurationDescription", resourceCulture); }
        }

        internal static string InstrumentConfigurationTitle {
            get { return ResourceManager.GetString("InstrumentConfigurationTitle", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentMethod {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentMethod", resourceCulture); }
        }

        internal static string InstrumentNotAvailable {
            get { return ResourceManager.GetString("InstrumentNotAvailable", resourceCulture); }
        }

        internal static string InstrumentNotAvailableCaption {
            get { return ResourceManager.GetString("InstrumentNotAvailableCaption", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentOffline {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentOffline", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentOnline {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentOnline", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentRemoteOffline_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentRemoteOffline_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentRemoteOnline_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentRemoteOnline_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentRemoteRunning_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentRemoteRunning_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap InstrumentRunning_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("InstrumentRunning_16x16", resourceCulture); }
        }

        internal static string InstrumentStatusConnecting {
            get { return ResourceManager.GetString("InstrumentStatusConnecting", resourceCulture); }
        }

        internal static string InstrumentStatusDisconnected {
            get { return ResourceManager.GetString("InstrumentStatusDisconnected", resourceCulture); }
        }

        internal static string InstrumentStatusNoAccess {
            get { return ResourceManager.GetString("InstrumentStatusNoAccess", resourceCulture); }
        }

        internal static string InstrumentStatusRemoteConnecting {
            get { return ResourceManager.GetString("InstrumentStatusRemoteConnecting", resourceCulture); }
        }

        internal static string InstrumentStatusRemoteDisconnected {
            get { return ResourceManager.GetString("InstrumentStatusRemoteDisconnected", resourceCulture); }
        }

        internal static string InstrumentStatusRemoteUnknown {
            get { return ResourceManager.GetString("InstrumentStatusRemoteUnknown", resourceCulture); }
        }

        internal static string InstrumentStatusUnknown {
            get { return ResourceManager.GetString("InstrumentStatusUnknown", resourceCulture); }
        }

        internal static string InstrumentUnderMaintenance {
            get { return ResourceManager.GetString("InstrumentUnderMaintenance", resourceCulture); }
        }

        internal static string InvalidInstrument {
            get { return ResourceManager.GetString("InvalidInstrument", resourceCulture); }
        }

        internal static string InvalidInstrumentCaption {
            get { return ResourceManager.GetString("InvalidInstrumentCaption", resourceCulture); }
        }

        internal static string InvalidSequenceLocation {
            get { return ResourceManager.GetString("InvalidSequenceLocation", resourceCulture); }
        }

        internal static string InvalidSequenceName {
            get { return ResourceManager.GetString("InvalidSequenceName", resourceCulture); }
        }

        internal static string InvalidSequenceUriSchema {
            get { return ResourceManager.GetString("InvalidSequenceUriSchema", resourceCulture); }
        }

        internal static string InvalidVialPosition {
            get { return ResourceManager.GetString("InvalidVialPosition", resourceCulture); }
        }

        internal static string ItemDeterminedByTheProcedure {
            get { return ResourceManager.GetString("ItemDeterminedByTheProcedure", resourceCulture); }
        }

        internal static string ItemLoadFailed {
            get { return ResourceManager.GetString("ItemLoadFailed", resourceCulture); }
        }

        internal static string ItemReplaceCaption {
            get { return ResourceManager.GetString("ItemReplaceCaption", resourceCulture); }
        }

        internal static string ItemReplaceText {
            get { return ResourceManager.GetString("ItemReplaceText", resourceCulture); }
        }

        internal static string ItemTypeFile {
            get { return ResourceManager.GetString("ItemTypeFile", resourceCulture); }
        }

        internal static string ItemTypeInstrument {
            get { return ResourceManager.GetString("ItemTypeInstrument", resourceCulture); }
        }

        internal static string LaunchButtonText {
            get { return ResourceManager.GetString("LaunchButtonText", resourceCulture); }
        }

        internal static string LockedTrySaveAs {
            get { return ResourceManager.GetString("LockedTrySaveAs", resourceCulture); }
        }

        internal static string MaxAutoConnectInstrumentsText {
            get { return ResourceManager.GetString("MaxAutoConnectInstrumentsText", resourceCulture); }
        }

        internal static string MaxInstrumentConnectMessage {
            get { return ResourceManager.GetString("MaxInstrumentConnectMessage", resourceCulture); }
        }

        internal static string MaxLengthViolation {
            get { return ResourceManager.GetString("MaxLengthViolation", resourceCulture); }
        }

        internal static string MethodConfigurationDescription {
            get { return ResourceManager.GetString("MethodConfigurationDescription", resourceCulture); }
        }

        internal static string MethodConfigurationTitle {
            get { return ResourceManager.GetString("MethodConfigurationTitle", resourceCulture); }
        }

        internal static string ModifiedCaptionInformation {
            get { return ResourceManager.GetString("ModifiedCaptionInformation", resourceCulture); }
        }

        internal static string ModifyProcedureSampleName {
            get { return ResourceManager.GetString("ModifyProcedureSampleName", resourceCulture); }
        }

        internal static string MulitSelectPasteError {
            get { return ResourceManager.GetString("MulitSelectPasteError", resourceCulture); }
        }

        internal static string NameHeaderText {
            get { return ResourceManager.GetString("NameHeaderText", resourceCulture); }
        }

        internal static string NewProcedureSampleRow {
            get { return ResourceManager.GetString("NewProcedureSampleRow", resourceCulture); }
        }

        internal static string NoAssociatedFilesText {
            get { return ResourceManager.GetString("NoAssociatedFilesText", resourceCulture); }
        }

        internal static string NoEWorkflowsFoundText {
            get { return ResourceManager.GetString("NoEWorkflowsFoundText", resourceCulture); }
        }

        internal static string NoIdleInstrumentSelectedText {
            get { return ResourceManager.GetString("NoIdleInstrumentSelectedText", resourceCulture); }
        }

        internal static string NoImportDestination {
            get { return ResourceManager.GetString("NoImportDestination", resourceCulture); }
        }

        internal static string NoInjectDeviceSelected {
            get { return ResourceManager.GetString("NoInjectDeviceSelected", resourceCulture); }
        }

        internal static string NoMoreSamplerPositionsAvailable {
            get { return ResourceManager.GetString("NoMoreSamplerPositionsAvailable", resourceCulture); }
        }

        internal static string NoRunEWorkFlowOnInstrument {
            get { return ResourceManager.GetString("NoRunEWorkFlowOnInstrument", resourceCulture); }
        }

        internal static string NoSamplerPositionsAvailable {
            get { return ResourceManager.GetString("NoSamplerPositionsAvailable", resourceCulture); }
        }

        internal static string NoSamplerPositionsAvailableCaption {
            get { return ResourceManager.GetString("NoSamplerPositionsAvailableCaption", resourceCulture); }
        }

        internal static string NoTag {
            get { return ResourceManager.GetString("NoTag", resourceCulture); }
        }

        internal static string NotFiltered {
            get { return ResourceManager.GetString("NotFiltered", resourceCulture); }
        }

        internal static string NotificationSettings {
            get { return ResourceManager.GetString("NotificationSettings", resourceCulture); }
        }

        internal static string On {
            get { return ResourceManager.GetString("On", resourceCulture); }
        }

        internal static string OpenMethodFailedCaption {
            get { return ResourceManager.GetString("OpenMethodFailedCaption", resourceCulture); }
        }

        internal static string OpenViewSettingError {
            get { return ResourceManager.GetString("OpenViewSettingError", resourceCulture); }
        }

        internal static string OverwriteFailed {
            get { return ResourceManager.GetString("OverwriteFailed", resourceCulture); }
        }

        internal static string PasteErrorCaption {
            get { return ResourceManager.GetString("PasteErrorCaption", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Paste_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Paste_16x16", resourceCulture); }
        }

        internal static string PathWithEmptyDataVault {
            get { return ResourceManager.GetString("PathWithEmptyDataVault", resourceCulture); }
        }

        internal static string PickerSelectMethodTitle {
            get { return ResourceManager.GetString("PickerSelectMethodTitle", resourceCulture); }
        }

        internal static string PickerSelectPickButtonText {
            get { return ResourceManager.GetString("PickerSelectPickButtonText", resourceCulture); }
        }

        internal static string PickerSelectSequenceLocationTitle {
            get { return ResourceManager.GetString("PickerSelectSequenceLocationTitle", resourceCulture); }
        }

        internal static string PositionDefinedAtLaunch {
            get { return ResourceManager.GetString("PositionDefinedAtLaunch", resourceCulture); }
        }

        internal static string PositionIsPredefined {
            get { return ResourceManager.GetString("PositionIsPredefined", resourceCulture); }
        }

        internal static string PositionIsPredefinedCaption {
            get { return ResourceManager.GetString("PositionIsPredefinedCaption", resourceCulture); }
        }

        internal static string PositionNotAvailable {
            get { return ResourceManager.GetString("PositionNotAvailable", resourceCulture); }
        }

        internal static string PredefinedItem {
            get { return ResourceManager.GetString("PredefinedItem", resourceCulture); }
        }

        internal static string PredefinedSequenceCommentLabel {
            get { return ResourceManager.GetString("PredefinedSequenceCommentLabel", resourceCulture); }
        }

        internal static string PredefinedSequenceLocationLabel {
            get { return ResourceManager.GetString("PredefinedSequenceLocationLabel", resourceCulture); }
        }

        internal static string PredefinedSequenceNameLabel {
            get { return ResourceManager.GetString("PredefinedSequenceNameLabel", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Presentation {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Presentation", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Procedure {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Procedure", resourceCulture); }
        }

        internal static string ProcedureAssignmentFailed {
            get { return ResourceManager.GetString("ProcedureAssignmentFailed", resourceCulture); }
        }

        internal static string ProcedureEditorCaption {
            get { return ResourceManager.GetString("ProcedureEditorCaption", resourceCulture); }
        }

        internal static System.Drawing.Icon ProcedureIcon {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("ProcedureIcon", resourceCulture); }
        }

        internal static string ProcedureNameExists {
            get { return ResourceManager.GetString("ProcedureNameExists", resourceCulture); }
        }

        internal static string ProcedureNameExistsCaption {
            get { return ResourceManager.GetString("ProcedureNameExistsCaption", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ProcedureNotAvailable_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ProcedureNotAvailable_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ProcessingMethod {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ProcessingMethod", resourceCulture); }
        }

        internal static string QueueStatusFormat {
            get { return ResourceManager.GetString("QueueStatusFormat", resourceCulture); }
        }

        internal static string RackViewLabelText {
            get { return ResourceManager.GetString("RackViewLabelText", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ReadOnly {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ReadOnly", resourceCulture); }
        }

        internal static string ReplaceItemsCaption {
            get { return ResourceManager.GetString("ReplaceItemsCaption", resourceCulture); }
        }

        internal static string ReplaceItemsQuestion {
            get { return ResourceManager.GetString("ReplaceItemsQuestion", resourceCulture); }
        }

        internal static System.Drawing.Bitmap ReportDefinition {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ReportDefinition", resourceCulture); }
        }

        internal static string RestoreFilter {
            get { return ResourceManager.GetString("RestoreFilter", resourceCulture); }
        }

        internal static string RunProcedureOnInstrumentText {
            get { return ResourceManager.GetString("RunProcedureOnInstrumentText", resourceCulture); }
        }

        internal static string RunProcess {
            get { return ResourceManager.GetString("RunProcess", resourceCulture); }
        }

        internal static string RunProcessCaption {
            get { return ResourceManager.GetString("RunProcessCaption", resourceCulture); }
        }

        internal static string SampleConfigurationDescription {
            get { return ResourceManager.GetString("SampleConfigurationDescription", resourceCulture); }
        }

        internal static string SampleConfigurationDescriptionWithoutNumbers {
            get { return ResourceManager.GetString("SampleConfigurationDescriptionWithoutNumbers", resourceCulture); }
        }

        internal static string SampleConfigurationTitle {
            get { return ResourceManager.GetString("SampleConfigurationTitle", resourceCulture); }
        }

        internal static string SamplerStartPositionInfo {
            get { return ResourceManager.GetString("SamplerStartPositionInfo", resourceCulture); }
        }

        internal static string SaveAsOverItselfCaption {
            get { return ResourceManager.GetString("SaveAsOverItselfCaption", resourceCulture); }
        }

        internal static string SaveAsOverItselfMessage {
            get { return ResourceManager.GetString("SaveAsOverItselfMessage", resourceCulture); }
        }

        internal static string SaveButtonText {
            get { return ResourceManager.GetString("SaveButtonText", resourceCulture); }
        }

        internal static string SaveEworkflowDataVaultLockedCaption {
            get { return ResourceManager.GetString("SaveEworkflowDataVaultLockedCaption", resourceCulture); }
        }

        internal static string SaveEworkflowDataVaultLockedText {
            get { return ResourceManager.GetString("SaveEworkflowDataVaultLockedText", resourceCulture); }
        }

        internal static string SaveFileAsTitle {
            get { return ResourceManager.GetString("SaveFileAsTitle", resourceCulture); }
        }

        internal static string SaveMethodAsTitle {
            get { return ResourceManager.GetString("SaveMethodAsTitle", resourceCulture); }
        }

        internal static string SaveProcedureFailed {
            get { return ResourceManager.GetString("SaveProcedureFailed", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Save_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Save_16x16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Save_Warning_16x16 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Save_Warning_16x16", resourceCulture); }
        }

        internal static string SelectedEWorkflowEditingText {
            get { return ResourceManager.GetString("SelectedEWorkflowEditingText", resourceCulture); }
        }

        internal static string SelectedEWorkflowIsFilteredOut {
            get { return ResourceManager.GetString("SelectedEWorkflowIsFilteredOut", resourceCulture); }
        }

        internal static string SequenceConfigurationDescription {
            get { return ResourceManager.GetString("SequenceConfigurationDescription", resourceCulture); }
        }

        internal static string SequenceConfigurationTitle {
            get { return ResourceManager.GetString("SequenceConfigurationTitle", resourceCulture); }
        }

        internal static string SequenceContainsPendingChanges {
            get { return ResourceManager.GetString("SequenceContainsPendingChanges", resourceCulture); }
        }

        internal static string SequenceCreationFailed {
            get { return ResourceManager.GetString("SequenceCreationFailed", resourceCulture); }
        }

        internal static string SequenceCreationInstrumentNotAllowed {
            get { return ResourceManager.GetString("SequenceCreationInstrumentNotAllowed", resourceCulture); }
        }

        internal static string SequenceCreationMaxNumberOfSamplesExceeded {
            get { return ResourceManager.GetString("SequenceCreationMaxNumberOfSamplesExceeded", resourceCulture); }
        }

        internal static string SequenceCreationMissingPrivilege {
            get { return ResourceManager.GetString("SequenceCreationMissingPrivilege", resourceCulture); }
        }

        internal static string SequenceCreationNoInstrument {
            get { return ResourceManager.GetString("SequenceCreationNoInstrument", resourceCulture); }
        }

        internal static string SequenceCreationNoSamplerStartPosition {
            get { return ResourceManager.GetString("SequenceCreationNoSamplerStartPosition", resourceCulture); }
        }

        internal static string SequenceCreationSucceeded {
            get { return ResourceManager.GetString("SequenceCreationSucceeded", resourceCulture); }
        }

        internal static string SequenceCustomFieldTypeViolation {
            get { return ResourceManager.GetString("SequenceCustomFieldTypeViolation", resourceCulture); }
        }

        internal static string SequenceCustomFieldValueViolation {
            get { return ResourceManager.GetString("SequenceCustomFieldValueViolation", resourceCulture); }
        }

        internal static string SequenceFileAddFailed {
            get { return ResourceManager.GetString("SequenceFileAddFailed", resourceCulture); }
        }

        internal static string SequenceLocationFormulaEvaluationFailed {
            get { return ResourceManager.GetString("SequenceLocationFormulaEvaluationFailed", resourceCulture); }
        }

        internal static string SequenceLocationInaccessible {
            get { return ResourceManager.GetString("SequenceLocationInaccessible", resourceCulture); }
        }

        internal static string SequenceLocationLocked {
            get { return ResourceManager.GetString("SequenceLocationLocked", resourceCulture); }
        }

        internal static string SequenceLocationNotWellFormed {
            get { return ResourceManager.GetString("SequenceLocationNotWellFormed", resourceCulture); }
        }

        internal static string SequenceLocationUriInvalid {
            get { return ResourceManager.GetString("SequenceLocationUriInvalid", resourceCulture); }
        }

        internal static string SequenceLocked {
            get { return ResourceManager.GetString("SequenceLocked", resourceCulture); }
        }

        internal static string SequenceMethodAddFailed {
            get { return ResourceManager.GetString("SequenceMethodAddFailed", resourceCulture); }
        }

        internal static string SequenceNameExists {
            get { return ResourceManager.GetString("SequenceNameExists", resourceCulture); }
        }

        internal static string SequenceNameFormulaEvaluationFailed {
            get { return ResourceManager.GetString("SequenceNameFormulaEvaluationFailed", resourceCulture); }
        }

        internal static string SequencePropertyValueHeaderText {
            get { return ResourceManager.GetString("SequencePropertyValueHeaderText", resourceCulture); }
        }

        internal static string SequenceStatusFormat {
            get { return ResourceManager.GetString("SequenceStatusFormat", resourceCulture); }
        }

        internal static string SequenceTransactionLockException {
            get { return ResourceManager.GetString("SequenceTransactionLockException", resourceCulture); }
        }

        internal static string SequenceTransactionLockExceptionCaption {
            get { return ResourceManager.GetString("SequenceTransactionLockExceptionCaption", resourceCulture); }
        }

        internal static string SequenceWrongInstrument {
            get { return ResourceManager.GetString("SequenceWrongInstrument", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Shortcut {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Shortcut", resourceCulture); }
        }

        internal static string ShortcutFileNotAvailable {
            get { return ResourceManager.GetString("ShortcutFileNotAvailable", resourceCulture); }
        }

        internal static string ShortcutMethodNotAvailable {
            get { return ResourceManager.GetString("ShortcutMethodNotAvailable", resourceCulture); }
        }

        internal static System.Drawing.Bitmap SpectralLibrary {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SpectralLibrary", resourceCulture); }
        }

        internal static string StaleTrySaveAs {
            get { return ResourceManager.GetString("StaleTrySaveAs", resourceCulture); }
        }

        internal static string StateText {
            get { return ResourceManager.GetString("StateText", resourceCulture); }
        }

        internal static string StatusDescriptionFormatText {
            get { return ResourceManager.GetString("StatusDescriptionFormatText", resourceCulture); }
        }

        internal static string StatusStateFormat {
            get { return ResourceManager.GetString("StatusStateFormat", resourceCulture); }
        }

        internal static string StatusTypeFormat {
            get { return ResourceManager.GetString("StatusTypeFormat", resourceCulture); }
        }

        internal static string String1 {
            get { return ResourceManager.GetString("String1", resourceCulture); }
        }

        internal static string StudioItemModified {
            get { return ResourceManager.GetString("StudioItemModified", resourceCulture); }
        }

        internal static string StudioModifiedCaption {
            get { return ResourceManager.GetString("StudioModifiedCaption", resourceCulture); }
        }

        internal static string SymbolsUnavailable {
            get { return ResourceManager.GetString("SymbolsUnavailable", resourceCulture); }
        }

        internal static string TooFewSamplerPositions {
            get { return ResourceManager.GetString("TooFewSamplerPositions", resourceCulture); }
        }

        internal static string TooFewSamplerPositionsCaption {
            get { return ResourceManager.GetString("TooFewSamplerPositionsCaption", resourceCulture); }
        }

        internal static string TypeHeaderText {
            get { return ResourceManager.GetString("TypeHeaderText", resourceCulture); }
        }

        internal static string TypeText {
            get { return ResourceManager.GetString("TypeText", resourceCulture); }
        }

        internal static string UnableToAccessDataSource {
            get { return ResourceManager.GetString("UnableToAccessDataSource", resourceCulture); }
        }

        internal static string UnknownDataSourceAccessError {
            get { return ResourceManager.GetString("UnknownDataSourceAccessError", resourceCulture); }
        }

        internal static string UnknownError {
            get { return ResourceManager.GetString("UnknownError", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Waiting {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Waiting", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Warning {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Warning", resourceCulture); }
        }

        internal static string WorkflowLockedMessage {
            get { return ResourceManager.GetString("WorkflowLockedMessage", resourceCulture); }
        }

        internal static string WorkflowModified {
            get { return ResourceManager.GetString("WorkflowModified", resourceCulture); }
        }

        internal static string WorkflowModifiedCaption {
            get { return ResourceManager.GetString("WorkflowModifiedCaption", resourceCulture); }
        }

        internal static string WorkflowStaleMessage {
            get { return ResourceManager.GetString("WorkflowStaleMessage", resourceCulture); }
        }

        internal static string WorkflowValidationSaveFailed {
            get { return ResourceManager.GetString("WorkflowValidationSaveFailed", resourceCulture); }
        }

        internal static string WorkflowValidationSaveFailedCaption {
            get { return ResourceManager.GetString("WorkflowValidationSaveFailedCaption", resourceCulture); }
        }

        internal static string eWorkflowEditorNoTagsAvailable {
            get { return ResourceManager.GetString("eWorkflowEditorNoTagsAvailable", resourceCulture); }
        }

        internal static string eWorkflowNotAvailableText {
            get { return ResourceManager.GetString("eWorkflowNotAvailableText", resourceCulture); }
        }

        internal static System.Drawing.Bitmap eWorkflowWizard_60x60 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("eWorkflowWizard_60x60", resourceCulture); }
        }
    }
}
