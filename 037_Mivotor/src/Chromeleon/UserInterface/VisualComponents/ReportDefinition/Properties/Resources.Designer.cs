// Strongly typed access to the part's string resources (Properties/Resources.resx).
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AutoRepeatAreaDescription_AlsoAutoRepeatChannels {
            get { return ResourceManager.GetString("AutoRepeatAreaDescription_AlsoAutoRepeatChannels", resourceCulture); }
        }

        internal static string AutoRepeatAreaDescription_AutoRepeatType {
            get { return ResourceManager.GetString("AutoRepeatAreaDescription_AutoRepeatType", resourceCulture); }
        }

        internal static string AutoRepeatAreaDescription_AvoidSplitTables {
            get { return ResourceManager.GetString("AutoRepeatAreaDescription_AvoidSplitTables", resourceCulture); }
        }

        internal static string AutoRepeatAreaDescription_InsertPageBreak {
            get { return ResourceManager.GetString("AutoRepeatAreaDescription_InsertPageBreak", resourceCulture); }
        }

        internal static string AutoRepeatAreaDescription_NumberOfLinesToInsert {
            get { return ResourceManager.GetString("AutoRepeatAreaDescription_NumberOfLinesToInsert", resourceCulture); }
        }

        internal static string AutoRepeatChannelSettings_RepeatType {
            get { return ResourceManager.GetString("AutoRepeatChannelSettings_RepeatType", resourceCulture); }
        }

        internal static string AutoRepeatChannelSettings_SelectedChannels {
            get { return ResourceManager.GetString("AutoRepeatChannelSettings_SelectedChannels", resourceCulture); }
        }

        internal static string AutoRepeatChannelSettings_SelectedDetectors {
            get { return ResourceManager.GetString("AutoRepeatChannelSettings_SelectedDetectors", resourceCulture); }
        }

        internal static string AutoRepeatComponentSettings_RepeatAllComponents {
            get { return ResourceManager.GetString("AutoRepeatComponentSettings_RepeatAllComponents", resourceCulture); }
        }

        internal static string AutoRepeatComponentSettings_RepeatComponentUnderCertainConditions {
            get { return ResourceManager.GetString("AutoRepeatComponentSettings_RepeatComponentUnderCertainConditions", resourceCulture); }
        }

        internal static string AutoRepeatComponentSettings_RepeatSelectedComponents {
            get { return ResourceManager.GetString("AutoRepeatComponentSettings_RepeatSelectedComponents", resourceCulture); }
        }

        internal static string AutoRepeatGroupSettings_GroupSize_DisplayName {
            get { return ResourceManager.GetString("AutoRepeatGroupSettings_GroupSize_DisplayName", resourceCulture); }
        }

        internal static string AutoRepeatGroupSettings_IsGroupingEnabled_DisplayName {
            get { return ResourceManager.GetString("AutoRepeatGroupSettings_IsGroupingEnabled_DisplayName", resourceCulture); }
        }

        internal static string AutoRepeatGroupSettings_SortFormula_DisplayName {
            get { return ResourceManager.GetString("AutoRepeatGroupSettings_SortFormula_DisplayName", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeBlank {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeBlank", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeMatrix {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeMatrix", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeSpiked {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeSpiked", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeStandard {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeStandard", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeUnknown {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeUnknown", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeUnspiked {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeUnspiked", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_IncludeValidation {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_IncludeValidation", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_LimitNumberOfRepeats {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_LimitNumberOfRepeats", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_MaximumNumberOfRepeats {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_MaximumNumberOfRepeats", resourceCulture); }
        }

        internal static string AutoRepeatInjectionSettings_OnlyIncludeInjectionsMatchingConditions {
            get { return ResourceManager.GetString("AutoRepeatInjectionSettings_OnlyIncludeInjectionsMatchingConditions", resourceCulture); }
        }

        internal static string AutoRepeatPeakSettings_IncludeIdentifiedPeaks {
            get { return ResourceManager.GetString("AutoRepeatPeakSettings_IncludeIdentifiedPeaks", resourceCulture); }
        }

        internal static string AutoRepeatPeakSettings_IncludeUnidentifiedPeaks {
            get { return ResourceManager.GetString("AutoRepeatPeakSettings_IncludeUnidentifiedPeaks", resourceCulture); }
        }

        internal static string AutoRepeatPeakSettings_RejectPeaksByCustomConditions {
            get { return ResourceManager.GetString("AutoRepeatPeakSettings_RejectPeaksByCustomConditions", resourceCulture); }
        }

        internal static string AutorepeatAreaDescription_AutorepeatAreas_DisplayName {
            get { return ResourceManager.GetString("AutorepeatAreaDescription_AutorepeatAreas_DisplayName", resourceCulture); }
        }

        internal static string AutorepeatAreaDescription_AutorepeatChannelSettings_DisplayName {
            get { return ResourceManager.GetString("AutorepeatAreaDescription_AutorepeatChannelSettings_DisplayName", resourceCulture); }
        }

        internal static string AutorepeatAreaDescription_AutorepeatComponentSettings_DisplayName {
            get { return ResourceManager.GetString("AutorepeatAreaDescription_AutorepeatComponentSettings_DisplayName", resourceCulture); }
        }

        internal static string AutorepeatAreaDescription_AutorepeatInjectionSettings_DisplayName {
            get { return ResourceManager.GetString("AutorepeatAreaDescription_AutorepeatInjectionSettings_DisplayName", resourceCulture); }
        }

        internal static string AutorepeatAreaDescription_AutorepeatPeakSettings_DisplayName {
            get { return ResourceManager.GetString("AutorepeatAreaDescription_AutorepeatPeakSettings_DisplayName", resourceCulture); }
        }

        internal static string CellObject_Range_DisplayName {
            get { return ResourceManager.GetString("CellObject_Range_DisplayName", resourceCulture); }
        }

        internal static string ChangeCellValueCommandName {
            get { return ResourceManager.GetString("ChangeCellValueCommandName", resourceCulture); }
        }

        internal static string ChangeSheetCommandName {
            get { return ResourceManager.GetString("ChangeSheetCommandName", resourceCulture); }
        }

        internal static string ClearCommandName {
            get { return ResourceManager.GetString("ClearCommandName", resourceCulture); }
        }

        internal static string CmbxExportParameters_Comment_DisplayName {
            get { return ResourceManager.GetString("CmbxExportParameters_Comment_DisplayName", resourceCulture); }
        }

        internal static string CmbxExportParameters_Include3DFields_DisplayName {
            get { return ResourceManager.GetString("CmbxExportParameters_Include3DFields_DisplayName", resourceCulture); }
        }

        internal static string CmbxExportParameters_IncludeVersions_DisplayName {
            get { return ResourceManager.GetString("CmbxExportParameters_IncludeVersions_DisplayName", resourceCulture); }
        }

        internal static string ERR_CALLED_METHOD_OF_DISPOSED_OBJECT {
            get { return ResourceManager.GetString("ERR_CALLED_METHOD_OF_DISPOSED_OBJECT", resourceCulture); }
        }

        internal static string ERR_INVALID_ARGUMENT_TYPE {
            get { return ResourceManager.GetString("ERR_INVALID_ARGUMENT_TYPE", resourceCulture); }
        }

        internal static string ERR_NO_DEFAULT_VALUE {
            get { return ResourceManager.GetString("ERR_NO_DEFAULT_VALUE", resourceCulture); }
        }

        internal static string ERR_NO_PROCESSINGMETHOD {
            get { return ResourceManager.GetString("ERR_NO_PROCESSINGMETHOD", resourceCulture); }
        }

        internal static string ERR_NO_REPORTDEFINITION {
            get { return ResourceManager.GetString("ERR_NO_REPORTDEFINITION", resourceCulture); }
        }

        internal static string ERR_RENDER_PLOT {
            get { return ResourceManager.GetString("ERR_RENDER_PLOT", resourceCulture); }
        }

        internal static string ERR_UNKNOWN_REPORTDEFINITION_VAR {
            get { return ResourceManager.GetString("ERR_UNKNOWN_REPORTDEFINITION_VAR", resourceCulture); }
        }

        internal static string ERR_VALUE_TOO_SMALL {
            get { return ResourceManager.GetString("ERR_VALUE_TOO_SMALL", resourceCulture); }
        }

        internal static string ERR_WRONG_NUMBER_OF_ARGUMENTS {
            get { return ResourceManager.GetString("ERR_WRONG_NUMBER_OF_ARGUMENTS", resourceCulture); }
        }

        internal static string ErrorInsertCells {
            get { return ResourceManager.GetString("ErrorInsertCells", resourceCulture); }
        }

        internal static string ExcelFormula {
            get { return ResourceManager.GetString("ExcelFormula", resourceCulture); }
        }

        internal static string ExecutionMode_CurrentInjection {
            get { return ResourceManager.GetString("ExecutionMode_CurrentInjection", resourceCulture); }
        }

        internal static string ExecutionMode_CurrentSequence {
            get { return ResourceManager.GetString("ExecutionMode_CurrentSequence", resourceCulture); }
        }

        internal static string ExecutionMode_Summary {
            get { return ResourceManager.GetString("ExecutionMode_Summary", resourceCulture); }
        }

        internal static string ExportParameters_FileNameFormula_DisplayName {
            get { return ResourceManager.GetString("ExportParameters_FileNameFormula_DisplayName", resourceCulture); }
        }

        internal static string ExportParameters_InjectionCondition_DisplayName {
            get { return ResourceManager.GetString("ExportParameters_InjectionCondition_DisplayName", resourceCulture); }
        }

        internal static string ExportSettings_Format_AnDI {
            get { return ResourceManager.GetString("ExportSettings_Format_AnDI", resourceCulture); }
        }

        internal static string ExportSettings_Format_Cmbx {
            get { return ResourceManager.GetString("ExportSettings_Format_Cmbx", resourceCulture); }
        }

        internal static string ExportSettings_Format_Excel {
            get { return ResourceManager.GetString("ExportSettings_Format_Excel", resourceCulture); }
        }

        internal static string ExportSettings_Format_ExternalProgram {
            get { return ResourceManager.GetString("ExportSettings_Format_ExternalProgram", resourceCulture); }
        }

        internal static string ExportSettings_Format_GAML {
            get { return ResourceManager.GetString("ExportSettings_Format_GAML", resourceCulture); }
        }

        internal static string ExportSettings_Format_PDF {
            get { return ResourceManager.GetString("ExportSettings_Format_PDF", resourceCulture); }
        }

        internal static string ExportSettings_Format_Raw {
            get { return ResourceManager.GetString("ExportSettings_Format_Raw", resourceCulture); }
        }

        internal static string ExportSettings_Format_RawDataText {
            get { return ResourceManager.GetString("ExportSettings_Format_RawDataText", resourceCulture); }
        }

        internal static string ExportSettings_Format_Text {
            get { return ResourceManager.GetString("ExportSettings_Format_Text", resourceCulture); }
        }

        internal static string ExportSettings_Formats_DisplayName {
            get { return ResourceManager.GetString("ExportSettings_Formats_DisplayName", resourceCulture); }
        }

        internal static string ExportSettings_Location_DisplayName {
            get { return ResourceManager.GetString("ExportSettings_Location_DisplayName", resourceCulture); }
        }

        internal static string ExternalLinkSourceNotificationMessage {
            get { return ResourceManager.GetString("ExternalLinkSourceNotificationMessage", resourceCulture); }
        }

        internal static string ExternalLinkTargetsNotificationMessage {
            get { return ResourceManager.GetString("ExternalLinkTargetsNotificationMessage", resourceCulture); }
        }

        internal static string ExternalProgramWaitMode_DoNotWaitForProgramTermination {
            get { return ResourceManager.GetString("ExternalProgramWaitMode_DoNotWaitForProgramTermination", resourceCulture); }
        }

        internal static string ExternalProgramWaitMode_WaitForProgramTermination {
            get { return ResourceManager.GetString("ExternalProgramWaitMode_WaitForProgramTermination", resourceCulture); }
        }

        internal static string ExternalProgramWaitMode_WaitSpecifiedTime {
            get { return ResourceManager.GetString("ExternalProgramWaitMode_WaitSpecifiedTime", resourceCulture); }
        }

        internal static string FillRangeCommandName {
            get { return ResourceManager.GetString("FillRangeCommandName", resourceCulture); }
        }

        internal static string GAMLResultExportParameters_DataDefinitionFile_DisplayName {
            get { return ResourceManager.GetString("GAMLResultExportParameters_DataDefinitionFile_DisplayName", resourceCulture); }
        }

        internal static string GeneralChart {
            get { return ResourceManager.GetString("GeneralChart", resourceCulture); }
        }

        internal static string GraphicalObject_Position_DisplayName {
            get { return ResourceManager.GetString("GraphicalObject_Position_DisplayName", resourceCulture); }
        }

        internal static string ImageObject_DisplayName {
            get { return ResourceManager.GetString("ImageObject_DisplayName", resourceCulture); }
        }

        internal static string InteractiveLinkSourceNotificationMessage {
            get { return ResourceManager.GetString("InteractiveLinkSourceNotificationMessage", resourceCulture); }
        }

        internal static string LineStyle_SolidBlack {
            get { return ResourceManager.GetString("LineStyle_SolidBlack", resourceCulture); }
        }

        internal static string LineStyle_SolidBlue {
            get { return ResourceManager.GetString("LineStyle_SolidBlue", resourceCulture); }
        }

        internal static string LineStyle_SolidGreen {
            get { return ResourceManager.GetString("LineStyle_SolidGreen", resourceCulture); }
        }

        internal static string LineStyle_SolidRed {
            get { return ResourceManager.GetString("LineStyle_SolidRed", resourceCulture); }
        }

        internal static string LineStyle_SolidYellow {
            get { return ResourceManager.GetString("LineStyle_SolidYellow", resourceCulture); }
        }

        internal static string MoveObjectCommandName {
            get { return ResourceManager.GetString("MoveObjectCommandName", resourceCulture); }
        }

        internal static string MoveObjectsCommandValue {
            get { return ResourceManager.GetString("MoveObjectsCommandValue", resourceCulture); }
        }

        internal static string MoveRangeCommandName {
            get { return ResourceManager.GetString("MoveRangeCommandName", resourceCulture); }
        }

        internal static string OverwriteReportFormulaWithPlainText {
            get { return ResourceManager.GetString("OverwriteReportFormulaWithPlainText", resourceCulture); }
        }

        internal static string OverwriteReportTableBodyWithPlainText {
            get { return ResourceManager.GetString("OverwriteReportTableBodyWithPlainText", resourceCulture); }
        }

        internal static string OverwriteReportTableWithPlainTextNotPossible {
            get { return ResourceManager.GetString("OverwriteReportTableWithPlainTextNotPossible", resourceCulture); }
        }

        internal static string OverwriteReportTableWithPlainTextNotPossibleUseProperties {
            get { return ResourceManager.GetString("OverwriteReportTableWithPlainTextNotPossibleUseProperties", resourceCulture); }
        }

        internal static string PDFResultExportParameters_FontEmbedding_DisplayName {
            get { return ResourceManager.GetString("PDFResultExportParameters_FontEmbedding_DisplayName", resourceCulture); }
        }

        internal static string PDFResultExportParameters_UseCompression_DisplayName {
            get { return ResourceManager.GetString("PDFResultExportParameters_UseCompression_DisplayName", resourceCulture); }
        }

        internal static string PlotTypeIsNotSupported {
            get { return ResourceManager.GetString("PlotTypeIsNotSupported", resourceCulture); }
        }

        internal static string PrintSettings_CreateElectronicReport {
            get { return ResourceManager.GetString("PrintSettings_CreateElectronicReport", resourceCulture); }
        }

        internal static string PrintSettings_PrintSheetSetups_DisplayName {
            get { return ResourceManager.GetString("PrintSettings_PrintSheetSetups_DisplayName", resourceCulture); }
        }

        internal static string PrintSettings_PrinterSettings_DisplayName {
            get { return ResourceManager.GetString("PrintSettings_PrinterSettings_DisplayName", resourceCulture); }
        }

        internal static string RAWFormatExportParameters_ExportSequenceData_DisplayName {
            get { return ResourceManager.GetString("RAWFormatExportParameters_ExportSequenceData_DisplayName", resourceCulture); }
        }

        internal static string RemoveObjectCommandName {
            get { return ResourceManager.GetString("RemoveObjectCommandName", resourceCulture); }
        }

        internal static string ReportDefinition_Category {
            get { return ResourceManager.GetString("ReportDefinition_Category", resourceCulture); }
        }

        internal static string ReportDefinition_CurrentSheet_DisplayName {
            get { return ResourceManager.GetString("ReportDefinition_CurrentSheet_DisplayName", resourceCulture); }
        }

        internal static string ReportDefinition_ExportSettings_DisplayName {
            get { return ResourceManager.GetString("ReportDefinition_ExportSettings_DisplayName", resourceCulture); }
        }

        internal static string ReportDefinition_PrintSettings_DisplayName {
            get { return ResourceManager.GetString("ReportDefinition_PrintSettings_DisplayName", resourceCulture); }
        }

        internal static string ReportDefinition_SheetCollection_DisplayName {
            get { return ResourceManager.GetString("ReportDefinition_SheetCollection_DisplayName", resourceCulture); }
        }

        internal static string ReportDefinition_ShowFormulas_DisplayName {
            get { return ResourceManager.GetString("ReportDefinition_ShowFormulas_DisplayName", resourceCulture); }
        }

        internal static string ReportFormulaObject_FixedChannel_DisplayName {
            get { return ResourceManager.GetString("ReportFormulaObject_FixedChannel_DisplayName", resourceCulture); }
        }

        internal static string ReportFormulaObject_FixedComponent_DisplayName {
            get { return ResourceManager.GetString("ReportFormulaObject_FixedComponent_DisplayName", resourceCulture); }
        }

        internal static string ReportFormulaObject_Formula_DisplayName {
            get { return ResourceManager.GetString("ReportFormulaObject_Formula_DisplayName", resourceCulture); }
        }

        internal static string ReportFormulaObject_SignatureVariableValue {
            get { return ResourceManager.GetString("ReportFormulaObject_SignatureVariableValue", resourceCulture); }
        }

        internal static string ReportFormula_DisplayName {
            get { return ResourceManager.GetString("ReportFormula_DisplayName", resourceCulture); }
        }

        internal static string ResizeObjectCommandName {
            get { return ResourceManager.GetString("ResizeObjectCommandName", resourceCulture); }
        }

        internal static string ResizeObjectsCommandValue {
            get { return ResourceManager.GetString("ResizeObjectsCommandValue", resourceCulture); }
        }

        internal static string ResultExportParameters_ExportSheetSetups_DisplayName {
            get { return ResourceManager.GetString("ResultExportParameters_ExportSheetSetups_DisplayName", resourceCulture); }
        }

        internal static string SetupCollection_UnknownSetupName {
            get { return ResourceManager.GetString("SetupCollection_UnknownSetupName", resourceCulture); }
        }

        internal static string SheetDescriptionCollection_UnknownSheet {
            get { return ResourceManager.GetString("SheetDescriptionCollection_UnknownSheet", resourceCulture); }
        }

        internal static string SheetDescription_AutorepeatArea_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_AutorepeatArea_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_CellEntry_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_CellEntry_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_ColumnWidth_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_ColumnWidth_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_Column_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_Column_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_GraphicalObjects_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_GraphicalObjects_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_Name_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_Name_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_PageSetup_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_PageSetup_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_Protected_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_Protected_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_ReportTableObjects_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_ReportTableObjects_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_RowHeight_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_RowHeight_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_Row_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_Row_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_Rows_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_Rows_DisplayName", resourceCulture); }
        }

        internal static string SheetDescription_ViewOptions_DisplayName {
            get { return ResourceManager.GetString("SheetDescription_ViewOptions_DisplayName", resourceCulture); }
        }

        internal static string SheetObject_InvalidRendererAssignment {
            get { return ResourceManager.GetString("SheetObject_InvalidRendererAssignment", resourceCulture); }
        }

        internal static string SheetSetupCondition_EachInjection_DisplayName {
            get { return ResourceManager.GetString("SheetSetupCondition_EachInjection_DisplayName", resourceCulture); }
        }

        internal static string SheetSetup_Condition_DisplayName {
            get { return ResourceManager.GetString("SheetSetup_Condition_DisplayName", resourceCulture); }
        }

        internal static string TextRawDataExportParameters_FixedChannels_DisplayName {
            get { return ResourceManager.GetString("TextRawDataExportParameters_FixedChannels_DisplayName", resourceCulture); }
        }

        internal static string TextRawDataExportParameters_UseFixedChannel_DisplayName {
            get { return ResourceManager.GetString("TextRawDataExportParameters_UseFixedChannel_DisplayName", resourceCulture); }
        }

        /// <summary>The image of the plot type in the insert dialogs.</summary>
        internal static System.Drawing.Bitmap CalibrationPlot_32x32 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CalibrationPlot_32x32", resourceCulture); }
        }

        /// <summary>The image of the plot type in the insert dialogs.</summary>
        internal static System.Drawing.Bitmap ChromatogramPlot_32x32 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ChromatogramPlot_32x32", resourceCulture); }
        }

        /// <summary>The image of the plot type in the insert dialogs.</summary>
        internal static System.Drawing.Bitmap SpectraPlot_32x32 {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("SpectraPlot_32x32", resourceCulture); }
        }
    }
}
