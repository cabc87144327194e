namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string ChromatogramPlot3DErrorText {
            get {
                return ResourceManager.GetString("ChromatogramPlot3DErrorText", resourceCulture);
            }
        }
        
        internal static string DatabaseIsDown {
            get {
                return ResourceManager.GetString("DatabaseIsDown", resourceCulture);
            }
        }
        
        internal static string SummaryAverage {
            get {
                return ResourceManager.GetString("SummaryAverage", resourceCulture);
            }
        }
        
        internal static string SummaryMaximum {
            get {
                return ResourceManager.GetString("SummaryMaximum", resourceCulture);
            }
        }
        
        internal static string SummaryMinimum {
            get {
                return ResourceManager.GetString("SummaryMinimum", resourceCulture);
            }
        }
        
        internal static string SummaryStdDev {
            get {
                return ResourceManager.GetString("SummaryStdDev", resourceCulture);
            }
        }
        
        internal static string NoMSRawData {
            get {
                return ResourceManager.GetString("NoMSRawData", resourceCulture);
            }
        }
        
        internal static string DatabaseName {
            get {
                return ResourceManager.GetString("DatabaseName", resourceCulture);
            }
        }
        
        internal static string DatabaseSizeLimitReachedPossibleAction {
            get {
                return ResourceManager.GetString("DatabaseSizeLimitReachedPossibleAction", resourceCulture);
            }
        }
        
        internal static string DatabaseSizeLimitReachedPossibleActionControllerVault {
            get {
                return ResourceManager.GetString("DatabaseSizeLimitReachedPossibleActionControllerVault", resourceCulture);
            }
        }
        
        internal static string DataItemIsNotDatabase {
            get {
                return ResourceManager.GetString("DataItemIsNotDatabase", resourceCulture);
            }
        }
        
        internal static string DuplicateNameSuffix {
            get {
                return ResourceManager.GetString("DuplicateNameSuffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap EmptyTrash_16x16 {
            get {
                object obj = ResourceManager.GetObject("EmptyTrash_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ExternalObjectLoadingState_Available {
            get {
                return ResourceManager.GetString("ExternalObjectLoadingState_Available", resourceCulture);
            }
        }
        
        internal static string ExternalObjectLoadingState_Loading {
            get {
                return ResourceManager.GetString("ExternalObjectLoadingState_Loading", resourceCulture);
            }
        }
        
        internal static string ExternalObjectLoadingState_NotAvailable {
            get {
                return ResourceManager.GetString("ExternalObjectLoadingState_NotAvailable", resourceCulture);
            }
        }
        
        internal static string ExternalObjectLoadingState_Unknown {
            get {
                return ResourceManager.GetString("ExternalObjectLoadingState_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap FullTrash_16x16 {
            get {
                object obj = ResourceManager.GetObject("FullTrash_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string GeneralDowntimeWarning {
            get {
                return ResourceManager.GetString("GeneralDowntimeWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap InstrumentFolder {
            get {
                object obj = ResourceManager.GetObject("InstrumentFolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LegacyDataVault {
            get {
                return ResourceManager.GetString("LegacyDataVault", resourceCulture);
            }
        }
        
        internal static string MessageImportanceHigh {
            get {
                return ResourceManager.GetString("MessageImportanceHigh", resourceCulture);
            }
        }
        
        internal static string MessageImportanceLow {
            get {
                return ResourceManager.GetString("MessageImportanceLow", resourceCulture);
            }
        }
        
        internal static string MessageImportanceUrgent {
            get {
                return ResourceManager.GetString("MessageImportanceUrgent", resourceCulture);
            }
        }
        
        internal static string RawFileCacheTitle {
            get {
                return ResourceManager.GetString("RawFileCacheTitle", resourceCulture);
            }
        }
        
        internal static string RoundStack_RoundStack_Capacity_need_to_be_at_least_1 {
            get {
                return ResourceManager.GetString("RoundStack_RoundStack_Capacity_need_to_be_at_least_1", resourceCulture);
            }
        }
        
        internal static string SqlExpressBasedDataVault {
            get {
                return ResourceManager.GetString("SqlExpressBasedDataVault", resourceCulture);
            }
        }
        
        internal static string SwitchDowntimeOffDataAcquisition {
            get {
                return ResourceManager.GetString("SwitchDowntimeOffDataAcquisition", resourceCulture);
            }
        }
        
        internal static string SwitchDowntimeOffUnsupportedDataVault {
            get {
                return ResourceManager.GetString("SwitchDowntimeOffUnsupportedDataVault", resourceCulture);
            }
        }
        
        internal static string UnavailabilityDurationMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("UnavailabilityDurationMustBeGreaterThanZero", resourceCulture);
            }
        }
        
        internal static string UnavailabilityDurationMustNotExceed24Hours {
            get {
                return ResourceManager.GetString("UnavailabilityDurationMustNotExceed24Hours", resourceCulture);
            }
        }
        
        internal static string UniqueNameFormat {
            get {
                return ResourceManager.GetString("UniqueNameFormat", resourceCulture);
            }
        }
        
        internal static string DeleteRawDataPrompt {
            get {
                return ResourceManager.GetString("DeleteRawDataPrompt", resourceCulture);
            }
        }
        
        internal static string XVault {
            get {
                return ResourceManager.GetString("XVault", resourceCulture);
            }
        }
    }
}
