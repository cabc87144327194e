namespace Mivotor.Chromeleon.Data.Common.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.Common.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string ERR_FILE_NO_SPECTRA_FIELD_1 {
            get {
                return ResourceManager.GetString("ERR_FILE_NO_SPECTRA_FIELD_1", resourceCulture);
            }
        }
        
        internal static string ERR_INVALID_SPECTRA_INDEX_RANGE_2 {
            get {
                return ResourceManager.GetString("ERR_INVALID_SPECTRA_INDEX_RANGE_2", resourceCulture);
            }
        }
        
        internal static string Error___0___is_not_properly_linked_with___1____Remove_sequence_from_queue_manually {
            get {
                return ResourceManager.GetString("Error___0___is_not_properly_linked_with___1____Remove_sequence_from_queue_manually", resourceCulture);
            }
        }
        
        internal static string ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_ONE {
            get {
                return ResourceManager.GetString("ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_ONE", resourceCulture);
            }
        }
        
        internal static string ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_ONE_NAME {
            get {
                return ResourceManager.GetString("ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_ONE_NAME", resourceCulture);
            }
        }
        
        internal static string ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_TWO {
            get {
                return ResourceManager.GetString("ERROR_MESSAGE_DUPLICATE_DATAVAULT_PART_TWO", resourceCulture);
            }
        }
        
        internal static string InvalidOriginalSequenceRedirectInfo_ItemIds {
            get {
                return ResourceManager.GetString("InvalidOriginalSequenceRedirectInfo_ItemIds", resourceCulture);
            }
        }
        
        internal static string MutexTimeoutExceptionMessage {
            get {
                return ResourceManager.GetString("MutexTimeoutExceptionMessage", resourceCulture);
            }
        }
        
        internal static string NameContainsInvalidCharacters {
            get {
                return ResourceManager.GetString("NameContainsInvalidCharacters", resourceCulture);
            }
        }
        
        internal static string NetworkVaultRedirectInfoCheck_CheckActiveRedirectInfo_Transaction_Different_network_vault_sequence_previously_located_here {
            get {
                return ResourceManager.GetString("NetworkVaultRedirectInfoCheck_CheckActiveRedirectInfo_Transaction_Different_network_" +
                        "vault_sequence_previously_located_here", resourceCulture);
            }
        }
        
        internal static string NetworkVaultRedirectInfoCheck_CheckEmptyRedirectInfo__0__could_not_be_found__it_maybe_deleted {
            get {
                return ResourceManager.GetString("NetworkVaultRedirectInfoCheck_CheckEmptyRedirectInfo__0__could_not_be_found__it_mayb" +
                        "e_deleted", resourceCulture);
            }
        }
        
        internal static string ObjectAuditTrailCopyDescription {
            get {
                return ResourceManager.GetString("ObjectAuditTrailCopyDescription", resourceCulture);
            }
        }
        
        internal static string ObjectAuditTrailImportDescription {
            get {
                return ResourceManager.GetString("ObjectAuditTrailImportDescription", resourceCulture);
            }
        }
        
        internal static string RemoveRedirection {
            get {
                return ResourceManager.GetString("RemoveRedirection", resourceCulture);
            }
        }
        
        internal static string SetRedirectionToNetworkSequence {
            get {
                return ResourceManager.GetString("SetRedirectionToNetworkSequence", resourceCulture);
            }
        }
        
        internal static string SetRedirectionToXVaultSequence {
            get {
                return ResourceManager.GetString("SetRedirectionToXVaultSequence", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_AssociatedFile {
            get {
                return ResourceManager.GetString("TYPE_NAME_AssociatedFile", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_AssociatedInstrument {
            get {
                return ResourceManager.GetString("TYPE_NAME_AssociatedInstrument", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_AuditTrail {
            get {
                return ResourceManager.GetString("TYPE_NAME_AuditTrail", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Chromatogram {
            get {
                return ResourceManager.GetString("TYPE_NAME_Chromatogram", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Component {
            get {
                return ResourceManager.GetString("TYPE_NAME_Component", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Condition {
            get {
                return ResourceManager.GetString("TYPE_NAME_Condition", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_CustomRawItem {
            get {
                return ResourceManager.GetString("TYPE_NAME_CustomRawItem", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_DataPresentationLayout {
            get {
                return ResourceManager.GetString("TYPE_NAME_DataPresentationLayout", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_DataSource {
            get {
                return ResourceManager.GetString("TYPE_NAME_DataSource", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_DataSourceHost {
            get {
                return ResourceManager.GetString("TYPE_NAME_DataSourceHost", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_DetectionSetting {
            get {
                return ResourceManager.GetString("TYPE_NAME_DetectionSetting", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_ElectronicInjectionReport {
            get {
                return ResourceManager.GetString("TYPE_NAME_ElectronicInjectionReport", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_ElectronicReport {
            get {
                return ResourceManager.GetString("TYPE_NAME_ElectronicReport", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Injection {
            get {
                return ResourceManager.GetString("TYPE_NAME_Injection", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_InjectionQuery {
            get {
                return ResourceManager.GetString("TYPE_NAME_InjectionQuery", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_InstrumentMethod {
            get {
                return ResourceManager.GetString("TYPE_NAME_InstrumentMethod", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_IRCStep {
            get {
                return ResourceManager.GetString("TYPE_NAME_IRCStep", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_LibrarySpectrum {
            get {
                return ResourceManager.GetString("TYPE_NAME_LibrarySpectrum", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_MSRawItem {
            get {
                return ResourceManager.GetString("TYPE_NAME_MSRawItem", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_None {
            get {
                return ResourceManager.GetString("TYPE_NAME_None", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_PLURAL_SmoothChannelAction {
            get {
                return ResourceManager.GetString("TYPE_NAME_PLURAL_SmoothChannelAction", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Procedure {
            get {
                return ResourceManager.GetString("TYPE_NAME_Procedure", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_ProcedureSample {
            get {
                return ResourceManager.GetString("TYPE_NAME_ProcedureSample", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_ProcessingMethod {
            get {
                return ResourceManager.GetString("TYPE_NAME_ProcessingMethod", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_ReferenceSpectrum {
            get {
                return ResourceManager.GetString("TYPE_NAME_ReferenceSpectrum", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_ReportDefinition {
            get {
                return ResourceManager.GetString("TYPE_NAME_ReportDefinition", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_RootItem {
            get {
                return ResourceManager.GetString("TYPE_NAME_RootItem", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Sequence {
            get {
                return ResourceManager.GetString("TYPE_NAME_Sequence", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SequenceDefinition {
            get {
                return ResourceManager.GetString("TYPE_NAME_SequenceDefinition", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SequenceLayout {
            get {
                return ResourceManager.GetString("TYPE_NAME_SequenceLayout", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_Signal {
            get {
                return ResourceManager.GetString("TYPE_NAME_Signal", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SmartDetectionSetting {
            get {
                return ResourceManager.GetString("TYPE_NAME_SmartDetectionSetting", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SmoothChannelAction {
            get {
                return ResourceManager.GetString("TYPE_NAME_SmoothChannelAction", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SpectralField {
            get {
                return ResourceManager.GetString("TYPE_NAME_SpectralField", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SpectraLibrary {
            get {
                return ResourceManager.GetString("TYPE_NAME_SpectraLibrary", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SubFolder {
            get {
                return ResourceManager.GetString("TYPE_NAME_SubFolder", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_SystemSuitabilityTest {
            get {
                return ResourceManager.GetString("TYPE_NAME_SystemSuitabilityTest", resourceCulture);
            }
        }
        
        internal static string TYPE_NAME_UnidentifiedPeakGroup {
            get {
                return ResourceManager.GetString("TYPE_NAME_UnidentifiedPeakGroup", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_AssociatedFile {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_AssociatedFile", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_AssociatedInstrument {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_AssociatedInstrument", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_AuditTrail {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_AuditTrail", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Chromatogram {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Chromatogram", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Component {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Component", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Condition {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Condition", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_CustomRawItem {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_CustomRawItem", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_DataPresentationLayout {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_DataPresentationLayout", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_DataSource {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_DataSource", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_DataSourceHost {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_DataSourceHost", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_DetectionSetting {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_DetectionSetting", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_ElectronicInjectionReport {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_ElectronicInjectionReport", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_ElectronicReport {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_ElectronicReport", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Injection {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Injection", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_InjectionQuery {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_InjectionQuery", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_InstrumentMethod {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_InstrumentMethod", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_IRCStep {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_IRCStep", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_LibrarySpectrum {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_LibrarySpectrum", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_MSRawItem {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_MSRawItem", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_None {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_None", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Procedure {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Procedure", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_ProcedureSample {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_ProcedureSample", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_ProcessingMethod {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_ProcessingMethod", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_ReferenceSpectrum {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_ReferenceSpectrum", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_ReportDefinition {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_ReportDefinition", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_RootItem {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_RootItem", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Sequence {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Sequence", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SequenceDefinition {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SequenceDefinition", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SequenceLayout {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SequenceLayout", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_Signal {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_Signal", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SmartDetectionSetting {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SmartDetectionSetting", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SmoothChannelAction {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SmoothChannelAction", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SpectralField {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SpectralField", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SpectraLibrary {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SpectraLibrary", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SubFolder {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SubFolder", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_SystemSuitabilityTest {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_SystemSuitabilityTest", resourceCulture);
            }
        }
        
        internal static string TYPE_PLURAL_NAME_UnidentifiedPeakGroup {
            get {
                return ResourceManager.GetString("TYPE_PLURAL_NAME_UnidentifiedPeakGroup", resourceCulture);
            }
        }
        
        internal static string WriteAuditTrailEntryFailed {
            get {
                return ResourceManager.GetString("WriteAuditTrailEntryFailed", resourceCulture);
            }
        }
    }
}
