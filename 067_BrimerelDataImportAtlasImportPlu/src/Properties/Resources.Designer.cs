namespace Brimerel.DataImport.AtlasImportPlugin.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.DataImport.AtlasImportPlugin.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string AtlasImporter_CorruptWorkbookError {
            get {
                return ResourceManager.GetString("AtlasImporter_CorruptWorkbookError", resourceCulture);
            }
        }
        
        internal static string AtlasImportPlugin_NameSeparator {
            get {
                return ResourceManager.GetString("AtlasImportPlugin_NameSeparator", resourceCulture);
            }
        }
        
        internal static string AtlasWorkbookConverter_GetInjectionStatusException {
            get {
                return ResourceManager.GetString("AtlasWorkbookConverter_GetInjectionStatusException", resourceCulture);
            }
        }
        
        internal static string AtlasWorkbookConverter_NoChangeHistoryWarning {
            get {
                return ResourceManager.GetString("AtlasWorkbookConverter_NoChangeHistoryWarning", resourceCulture);
            }
        }
        
        internal static string AtlasWorkbookConverter_TempFileAccessError {
            get {
                return ResourceManager.GetString("AtlasWorkbookConverter_TempFileAccessError", resourceCulture);
            }
        }
        
        internal static string AtlasWorkbookConverter_TempFileCreationError {
            get {
                return ResourceManager.GetString("AtlasWorkbookConverter_TempFileCreationError", resourceCulture);
            }
        }
        
        internal static string Base_Header_AmtAbsArea {
            get {
                return ResourceManager.GetString("Base_Header_AmtAbsArea", resourceCulture);
            }
        }
        
        internal static string Base_Header_AmtPctArea {
            get {
                return ResourceManager.GetString("Base_Header_AmtPctArea", resourceCulture);
            }
        }
        
        internal static string Base_Header_Base_End_Height {
            get {
                return ResourceManager.GetString("Base_Header_Base_End_Height", resourceCulture);
            }
        }
        
        internal static string Base_Header_Base_Start_Height {
            get {
                return ResourceManager.GetString("Base_Header_Base_Start_Height", resourceCulture);
            }
        }
        
        internal static string Base_Header_Commment {
            get {
                return ResourceManager.GetString("Base_Header_Commment", resourceCulture);
            }
        }
        
        internal static string Base_Header_Component_Name {
            get {
                return ResourceManager.GetString("Base_Header_Component_Name", resourceCulture);
            }
        }
        
        internal static string Base_Header_Efficiency_Base {
            get {
                return ResourceManager.GetString("Base_Header_Efficiency_Base", resourceCulture);
            }
        }
        
        internal static string Base_Header_Efficiency_Half {
            get {
                return ResourceManager.GetString("Base_Header_Efficiency_Half", resourceCulture);
            }
        }
        
        internal static string Base_Header_Fit_RT {
            get {
                return ResourceManager.GetString("Base_Header_Fit_RT", resourceCulture);
            }
        }
        
        internal static string Base_Header_FitRT {
            get {
                return ResourceManager.GetString("Base_Header_FitRT", resourceCulture);
            }
        }
        
        internal static string Base_Header_Hit_Quality {
            get {
                return ResourceManager.GetString("Base_Header_Hit_Quality", resourceCulture);
            }
        }
        
        internal static string Base_Header_Library_Name {
            get {
                return ResourceManager.GetString("Base_Header_Library_Name", resourceCulture);
            }
        }
        
        internal static string Base_Header_Moment1 {
            get {
                return ResourceManager.GetString("Base_Header_Moment1", resourceCulture);
            }
        }
        
        internal static string Base_Header_Moment2 {
            get {
                return ResourceManager.GetString("Base_Header_Moment2", resourceCulture);
            }
        }
        
        internal static string Base_Header_Moment3 {
            get {
                return ResourceManager.GetString("Base_Header_Moment3", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_Area {
            get {
                return ResourceManager.GetString("Base_Header_Peak_Area", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_AreaPC {
            get {
                return ResourceManager.GetString("Base_Header_Peak_AreaPC", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_End {
            get {
                return ResourceManager.GetString("Base_Header_Peak_End", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_End_Height {
            get {
                return ResourceManager.GetString("Base_Header_Peak_End_Height", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_Max {
            get {
                return ResourceManager.GetString("Base_Header_Peak_Max", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_Name {
            get {
                return ResourceManager.GetString("Base_Header_Peak_Name", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_Start {
            get {
                return ResourceManager.GetString("Base_Header_Peak_Start", resourceCulture);
            }
        }
        
        internal static string Base_Header_Peak_Start_Height {
            get {
                return ResourceManager.GetString("Base_Header_Peak_Start_Height", resourceCulture);
            }
        }
        
        internal static string Base_Header_TailFactor {
            get {
                return ResourceManager.GetString("Base_Header_TailFactor", resourceCulture);
            }
        }
        
        internal static string Base_Header_Width_10 {
            get {
                return ResourceManager.GetString("Base_Header_Width_10", resourceCulture);
            }
        }
        
        internal static string Base_Header_Width_Base {
            get {
                return ResourceManager.GetString("Base_Header_Width_Base", resourceCulture);
            }
        }
        
        internal static string Base_Header_Width_Half {
            get {
                return ResourceManager.GetString("Base_Header_Width_Half", resourceCulture);
            }
        }
        
        internal static string DataInDifferentFormat {
            get {
                return ResourceManager.GetString("DataInDifferentFormat", resourceCulture);
            }
        }
        
        internal static string DataInUnsupportedFormat {
            get {
                return ResourceManager.GetString("DataInUnsupportedFormat", resourceCulture);
            }
        }
        
        internal static string Header_AmtAbsHeight {
            get {
                return ResourceManager.GetString("Header_AmtAbsHeight", resourceCulture);
            }
        }
        
        internal static string Header_AmtModArea {
            get {
                return ResourceManager.GetString("Header_AmtModArea", resourceCulture);
            }
        }
        
        internal static string Header_AmtModHeight {
            get {
                return ResourceManager.GetString("Header_AmtModHeight", resourceCulture);
            }
        }
        
        internal static string Header_AmtNormArea {
            get {
                return ResourceManager.GetString("Header_AmtNormArea", resourceCulture);
            }
        }
        
        internal static string Header_AmtNormHeight {
            get {
                return ResourceManager.GetString("Header_AmtNormHeight", resourceCulture);
            }
        }
        
        internal static string Header_AmtPctHeight {
            get {
                return ResourceManager.GetString("Header_AmtPctHeight", resourceCulture);
            }
        }
        
        internal static string Header_AsymRatio {
            get {
                return ResourceManager.GetString("Header_AsymRatio", resourceCulture);
            }
        }
        
        internal static string Header_ChannelNumber {
            get {
                return ResourceManager.GetString("Header_ChannelNumber", resourceCulture);
            }
        }
        
        internal static string Header_ColCap {
            get {
                return ResourceManager.GetString("Header_ColCap", resourceCulture);
            }
        }
        
        internal static string Header_CorrectedRT {
            get {
                return ResourceManager.GetString("Header_CorrectedRT", resourceCulture);
            }
        }
        
        internal static string Header_Corrections {
            get {
                return ResourceManager.GetString("Header_Corrections", resourceCulture);
            }
        }
        
        internal static string Header_DilutionFactor {
            get {
                return ResourceManager.GetString("Header_DilutionFactor", resourceCulture);
            }
        }
        
        internal static string Header_ExpectedRT {
            get {
                return ResourceManager.GetString("Header_ExpectedRT", resourceCulture);
            }
        }
        
        internal static string Header_Features {
            get {
                return ResourceManager.GetString("Header_Features", resourceCulture);
            }
        }
        
        internal static string Header_GroupNo {
            get {
                return ResourceManager.GetString("Header_GroupNo", resourceCulture);
            }
        }
        
        internal static string Header_InjNo {
            get {
                return ResourceManager.GetString("Header_InjNo", resourceCulture);
            }
        }
        
        internal static string Header_InjStatus {
            get {
                return ResourceManager.GetString("Header_InjStatus", resourceCulture);
            }
        }
        
        internal static string Header_ISTDRatioArea {
            get {
                return ResourceManager.GetString("Header_ISTDRatioArea", resourceCulture);
            }
        }
        
        internal static string Header_ISTDRatioHeight {
            get {
                return ResourceManager.GetString("Header_ISTDRatioHeight", resourceCulture);
            }
        }
        
        internal static string Header_Lib_Search_Hit {
            get {
                return ResourceManager.GetString("Header_Lib_Search_Hit", resourceCulture);
            }
        }
        
        internal static string Header_Lib_Search_Hits {
            get {
                return ResourceManager.GetString("Header_Lib_Search_Hits", resourceCulture);
            }
        }
        
        internal static string Header_LibEntryNo {
            get {
                return ResourceManager.GetString("Header_LibEntryNo", resourceCulture);
            }
        }
        
        internal static string Header_LibraryPath {
            get {
                return ResourceManager.GetString("Header_LibraryPath", resourceCulture);
            }
        }
        
        internal static string Header_Moment4 {
            get {
                return ResourceManager.GetString("Header_Moment4", resourceCulture);
            }
        }
        
        internal static string Header_PeakName {
            get {
                return ResourceManager.GetString("Header_PeakName", resourceCulture);
            }
        }
        
        internal static string Header_PGF {
            get {
                return ResourceManager.GetString("Header_PGF", resourceCulture);
            }
        }
        
        internal static string Header_PkPur {
            get {
                return ResourceManager.GetString("Header_PkPur", resourceCulture);
            }
        }
        
        internal static string Header_Quant_Err_Area {
            get {
                return ResourceManager.GetString("Header_Quant_Err_Area", resourceCulture);
            }
        }
        
        internal static string Header_Quant_Err_Height {
            get {
                return ResourceManager.GetString("Header_Quant_Err_Height", resourceCulture);
            }
        }
        
        internal static string Header_Quant_Err_User {
            get {
                return ResourceManager.GetString("Header_Quant_Err_User", resourceCulture);
            }
        }
        
        internal static string Header_RawHeight {
            get {
                return ResourceManager.GetString("Header_RawHeight", resourceCulture);
            }
        }
        
        internal static string Header_RawMaxY {
            get {
                return ResourceManager.GetString("Header_RawMaxY", resourceCulture);
            }
        }
        
        internal static string Header_RelRT {
            get {
                return ResourceManager.GetString("Header_RelRT", resourceCulture);
            }
        }
        
        internal static string Header_ResRatio {
            get {
                return ResourceManager.GetString("Header_ResRatio", resourceCulture);
            }
        }
        
        internal static string Header_RetValue {
            get {
                return ResourceManager.GetString("Header_RetValue", resourceCulture);
            }
        }
        
        internal static string Header_RFArea {
            get {
                return ResourceManager.GetString("Header_RFArea", resourceCulture);
            }
        }
        
        internal static string Header_RFHeight {
            get {
                return ResourceManager.GetString("Header_RFHeight", resourceCulture);
            }
        }
        
        internal static string Header_RRFArea {
            get {
                return ResourceManager.GetString("Header_RRFArea", resourceCulture);
            }
        }
        
        internal static string Header_RRFHeight {
            get {
                return ResourceManager.GetString("Header_RRFHeight", resourceCulture);
            }
        }
        
        internal static string Header_SampleNo {
            get {
                return ResourceManager.GetString("Header_SampleNo", resourceCulture);
            }
        }
        
        internal static string Header_SpecMax {
            get {
                return ResourceManager.GetString("Header_SpecMax", resourceCulture);
            }
        }
        
        internal static string Header_StatsAvail {
            get {
                return ResourceManager.GetString("Header_StatsAvail", resourceCulture);
            }
        }
        
        internal static string Header_StatsWarn {
            get {
                return ResourceManager.GetString("Header_StatsWarn", resourceCulture);
            }
        }
        
        internal static string Header_StdAmount {
            get {
                return ResourceManager.GetString("Header_StdAmount", resourceCulture);
            }
        }
        
        internal static string Header_StdArea {
            get {
                return ResourceManager.GetString("Header_StdArea", resourceCulture);
            }
        }
        
        internal static string Header_StdConc {
            get {
                return ResourceManager.GetString("Header_StdConc", resourceCulture);
            }
        }
        
        internal static string Header_StdHeight {
            get {
                return ResourceManager.GetString("Header_StdHeight", resourceCulture);
            }
        }
        
        internal static string Header_StdID {
            get {
                return ResourceManager.GetString("Header_StdID", resourceCulture);
            }
        }
        
        internal static string Header_StdPurity {
            get {
                return ResourceManager.GetString("Header_StdPurity", resourceCulture);
            }
        }
        
        internal static string Header_StdVolume {
            get {
                return ResourceManager.GetString("Header_StdVolume", resourceCulture);
            }
        }
        
        internal static string Header_UncorrArea {
            get {
                return ResourceManager.GetString("Header_UncorrArea", resourceCulture);
            }
        }
        
        internal static string Header_UserEq3 {
            get {
                return ResourceManager.GetString("Header_UserEq3", resourceCulture);
            }
        }
        
        internal static string Header_UserEq4 {
            get {
                return ResourceManager.GetString("Header_UserEq4", resourceCulture);
            }
        }
        
        internal static string Header_UserEq5 {
            get {
                return ResourceManager.GetString("Header_UserEq5", resourceCulture);
            }
        }
        
        internal static string ImportedWorkbookFromLocation {
            get {
                return ResourceManager.GetString("ImportedWorkbookFromLocation", resourceCulture);
            }
        }
        
        internal static string InjectionFormatString {
            get {
                return ResourceManager.GetString("InjectionFormatString", resourceCulture);
            }
        }
        
        internal static string Parameters_AmtMod {
            get {
                return ResourceManager.GetString("Parameters_AmtMod", resourceCulture);
            }
        }
        
        internal static string Parameters_Moments {
            get {
                return ResourceManager.GetString("Parameters_Moments", resourceCulture);
            }
        }
        
        internal static string Parameters_Widths {
            get {
                return ResourceManager.GetString("Parameters_Widths", resourceCulture);
            }
        }
        
        internal static string ProcessingMethodComment {
            get {
                return ResourceManager.GetString("ProcessingMethodComment", resourceCulture);
            }
        }
        
        internal static string RawDataFormatNotSupported {
            get {
                return ResourceManager.GetString("RawDataFormatNotSupported", resourceCulture);
            }
        }
        
        internal static string SampleFormatString {
            get {
                return ResourceManager.GetString("SampleFormatString", resourceCulture);
            }
        }

        internal static string UnableToOpenRawData {
            get {
                return ResourceManager.GetString("UnableToOpenRawData", resourceCulture);
            }
        }

        internal static string UnableToSetCalibComponent {
            get {
                return ResourceManager.GetString("UnableToSetCalibComponent", resourceCulture);
            }
        }
    }
}
