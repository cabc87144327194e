namespace Mivotor.Chromeleon.Data.Properties {
    /// <summary>
    ///   Strongly-typed and parameterized string resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class SequenceResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SequenceResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Data.Properties.SequenceResources", typeof(SequenceResources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to With this flag, Chromeleon can skip processing a sequence during verification and approval. Because a sequence created by the qualification runs executed during installation is signed by the vendor, Chromeleon can trust these sequences and does not necessarily have to verify system version or file consistency..
        /// </summary>
        public static string CreatedByQualificationRun_Description {
            get {
                return ResourceManager.GetString("CreatedByQualificationRun_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created by Qualification Run.
        /// </summary>
        public static string CreatedByQualificationRun_DisplayName {
            get {
                return ResourceManager.GetString("CreatedByQualificationRun_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string CustomFieldName_DisplayName {
            get {
                return ResourceManager.GetString("CustomFieldName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Fields.
        /// </summary>
        public static string CustomFieldsNodeName {
            get {
                return ResourceManager.GetString("CustomFieldsNodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Fields.
        /// </summary>
        public static string CustomFieldsNodeShortName {
            get {
                return ResourceManager.GetString("CustomFieldsNodeShortName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Fields.
        /// </summary>
        public static string CustomFieldsNodeType {
            get {
                return ResourceManager.GetString("CustomFieldsNodeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Used by sequences to show how many signatures and which signature status is required..
        /// </summary>
        public static string DesignatedSignatureStates_Description {
            get {
                return ResourceManager.GetString("DesignatedSignatureStates_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Designated Signature States.
        /// </summary>
        public static string DesignatedSignatureStates_DisplayName {
            get {
                return ResourceManager.GetString("DesignatedSignatureStates_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This flag (and the &apos;TreeNodesDisplayed&apos; flag) can be used by the Data Review workspace to decide which Data Sources must be loaded (which can be long operation) and which Timebase setting should be used after loading..
        /// </summary>
        public static string DisplayingImportedResults_Description {
            get {
                return ResourceManager.GetString("DisplayingImportedResults_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Displaying Imported Results.
        /// </summary>
        public static string DisplayingImportedResults_DisplayName {
            get {
                return ResourceManager.GetString("DisplayingImportedResults_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hidden.
        /// </summary>
        public static string HiddenColumnDisplayValue {
            get {
                return ResourceManager.GetString("HiddenColumnDisplayValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A value of ‘true’ indicates that the sequence has been upgraded..
        /// </summary>
        public static string Imported_Description {
            get {
                return ResourceManager.GetString("Imported_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Imported.
        /// </summary>
        public static string Imported_DisplayName {
            get {
                return ResourceManager.GetString("Imported_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Injection.
        /// </summary>
        public static string InjectionNodeDescription {
            get {
                return ResourceManager.GetString("InjectionNodeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sequence Injection.
        /// </summary>
        public static string InjectionNodeType {
            get {
                return ResourceManager.GetString("InjectionNodeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Injections.
        /// </summary>
        public static string InjectionsNodeDescription {
            get {
                return ResourceManager.GetString("InjectionsNodeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Injections.
        /// </summary>
        public static string InjectionsNodeName {
            get {
                return ResourceManager.GetString("InjectionsNodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sequence Injection Root.
        /// </summary>
        public static string InjectionsNodeType {
            get {
                return ResourceManager.GetString("InjectionsNodeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the instrument this sequence was last queried on..
        /// </summary>
        public static string Instrument_Description {
            get {
                return ResourceManager.GetString("Instrument_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument.
        /// </summary>
        public static string Instrument_DisplayName {
            get {
                return ResourceManager.GetString("Instrument_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Documented..
        /// </summary>
        public static string InstrumentUri_Description {
            get {
                return ResourceManager.GetString("InstrumentUri_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument URI.
        /// </summary>
        public static string InstrumentUri_DisplayName {
            get {
                return ResourceManager.GetString("InstrumentUri_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This flag is used by the Chromeleon interface to indicate that this item is protected..
        /// </summary>
        public static string Locked_Description {
            get {
                return ResourceManager.GetString("Locked_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locked.
        /// </summary>
        public static string Locked_DisplayName {
            get {
                return ResourceManager.GetString("Locked_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification Settings are used to configure Chromeleon to send email messages to the specified recipients when a sequence is pending review or approval. To specify the email recipients, enter a valid email address for the Review Group User or Approve Group User for the project. For more information, see the Setting Up Signature Notification section in the Chromeleon Server Installation and Configuration Manual..
        /// </summary>
        public static string NotificationSettings_Description {
            get {
                return ResourceManager.GetString("NotificationSettings_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification Settings.
        /// </summary>
        public static string NotificationSettings_DisplayName {
            get {
                return ResourceManager.GetString("NotificationSettings_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing.
        /// </summary>
        public static string PreferredChannel_Description {
            get {
                return ResourceManager.GetString("PreferredChannel_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferred Channel.
        /// </summary>
        public static string PreferredChannel_DisplayName {
            get {
                return ResourceManager.GetString("PreferredChannel_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the preferred Data Presentation Layout for this sequence..
        /// </summary>
        public static string PreferredDataPresentationLayoutName_Description {
            get {
                return ResourceManager.GetString("PreferredDataPresentationLayoutName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferred Presentation Layout Name.
        /// </summary>
        public static string PreferredDataPresentationLayoutName_DisplayName {
            get {
                return ResourceManager.GetString("PreferredDataPresentationLayoutName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the preferred Report Definition for this sequence..
        /// </summary>
        public static string PreferredReportDefinitionName_Description {
            get {
                return ResourceManager.GetString("PreferredReportDefinitionName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferred Report Definition Name.
        /// </summary>
        public static string PreferredReportDefinitionName_DisplayName {
            get {
                return ResourceManager.GetString("PreferredReportDefinitionName_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        public static string SequenceApproveDate {
            get {
                return ResourceManager.GetString("SequenceApproveDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Approve User.
        /// </summary>
        public static string SequenceApproveUser {
            get {
                return ResourceManager.GetString("SequenceApproveUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authorized Approve User.
        /// </summary>
        public static string SequenceAuthorizedApproveUser {
            get {
                return ResourceManager.GetString("SequenceAuthorizedApproveUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authorized Review User.
        /// </summary>
        public static string SequenceAuthorizedReviewUser {
            get {
                return ResourceManager.GetString("SequenceAuthorizedReviewUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authorized Submit User.
        /// </summary>
        public static string SequenceAuthorizedSubmitUser {
            get {
                return ResourceManager.GetString("SequenceAuthorizedSubmitUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creation Date.
        /// </summary>
        public static string SequenceCreationDate {
            get {
                return ResourceManager.GetString("SequenceCreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creation Operator.
        /// </summary>
        public static string SequenceCreationOperator {
            get {
                return ResourceManager.GetString("SequenceCreationOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creation Vault.
        /// </summary>
        public static string SequenceCreationVault {
            get {
                return ResourceManager.GetString("SequenceCreationVault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default View Settings.
        /// </summary>
        public static string SequenceDefaultViewSettings {
            get {
                return ResourceManager.GetString("SequenceDefaultViewSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string SequenceDesignatedSignStatus {
            get {
                return ResourceManager.GetString("SequenceDesignatedSignStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder.
        /// </summary>
        public static string SequenceFolder {
            get {
                return ResourceManager.GetString("SequenceFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument.
        /// </summary>
        public static string SequenceInstrument {
            get {
                return ResourceManager.GetString("SequenceInstrument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Update Date.
        /// </summary>
        public static string SequenceLastUpdate {
            get {
                return ResourceManager.GetString("SequenceLastUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Update Operator.
        /// </summary>
        public static string SequenceLastUpdateOperator {
            get {
                return ResourceManager.GetString("SequenceLastUpdateOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locked.
        /// </summary>
        public static string SequenceLocked {
            get {
                return ResourceManager.GetString("SequenceLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Original Procedure.
        /// </summary>
        public static string SequenceOriginalProcedure {
            get {
                return ResourceManager.GetString("SequenceOriginalProcedure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferred Quantify Channel.
        /// </summary>
        public static string SequencePreferredChannel {
            get {
                return ResourceManager.GetString("SequencePreferredChannel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preferred Report.
        /// </summary>
        public static string SequencePreferredReport {
            get {
                return ResourceManager.GetString("SequencePreferredReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Redirect URL.
        /// </summary>
        public static string SequenceRedirectUrl {
            get {
                return ResourceManager.GetString("SequenceRedirectUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Review Date.
        /// </summary>
        public static string SequenceReviewDate {
            get {
                return ResourceManager.GetString("SequenceReviewDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Review User.
        /// </summary>
        public static string SequenceReviewUser {
            get {
                return ResourceManager.GetString("SequenceReviewUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        public static string SequenceServer {
            get {
                return ResourceManager.GetString("SequenceServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Signature Status.
        /// </summary>
        public static string SequenceSignStatus {
            get {
                return ResourceManager.GetString("SequenceSignStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submit Date.
        /// </summary>
        public static string SequenceSubmitDate {
            get {
                return ResourceManager.GetString("SequenceSubmitDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submit User.
        /// </summary>
        public static string SequenceSubmitUser {
            get {
                return ResourceManager.GetString("SequenceSubmitUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string SequenceTitle {
            get {
                return ResourceManager.GetString("SequenceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of the server this item is associated with..
        /// </summary>
        public static string Server_Description {
            get {
                return ResourceManager.GetString("Server_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        public static string Server_DisplayName {
            get {
                return ResourceManager.GetString("Server_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to With this flag prevents the individual editing injections..
        /// </summary>
        public static string SingleInjectionLocked {
            get {
                return ResourceManager.GetString("SingleInjectionLocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Columns.
        /// </summary>
        public static string TableColumnsNodeDescription {
            get {
                return ResourceManager.GetString("TableColumnsNodeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Columns.
        /// </summary>
        public static string TableColumnsNodeName {
            get {
                return ResourceManager.GetString("TableColumnsNodeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Columns.
        /// </summary>
        public static string TableColumnsNodeType {
            get {
                return ResourceManager.GetString("TableColumnsNodeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The definition of the tabular layout of injections..
        /// </summary>
        public static string TableLayout_Description {
            get {
                return ResourceManager.GetString("TableLayout_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Layout.
        /// </summary>
        public static string TableLayout_DisplayName {
            get {
                return ResourceManager.GetString("TableLayout_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This flag is used to modify the behavior of specific table layout display instances.
        ///By default, each time the table layout is displayed, the layout instance is changed to match the current default table layout. When this flag is true, the named column layout instance will not update when a new default is set..
        /// </summary>
        public static string TableLayoutIsDefault_Description {
            get {
                return ResourceManager.GetString("TableLayoutIsDefault_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Is Default.
        /// </summary>
        public static string TableLayoutIsDefault_DisplayName {
            get {
                return ResourceManager.GetString("TableLayoutIsDefault_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This value is shown in the chromatography browser.
        ///If no value is specified, the system uses the item name..
        /// </summary>
        public static string Title_Description {
            get {
                return ResourceManager.GetString("Title_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string Title_DisplayName {
            get {
                return ResourceManager.GetString("Title_DisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visible.
        /// </summary>
        public static string VisibleColumnDisplayValue {
            get {
                return ResourceManager.GetString("VisibleColumnDisplayValue", resourceCulture);
            }
        }
    }
}
