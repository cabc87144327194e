namespace Mivotor.Chromeleon.Evaluation.ReportCategories.General {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class GeneralVariableResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal GeneralVariableResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.Chromeleon.Evaluation.ReportCategories.General.GeneralVariableResources", typeof(GeneralVariableResources).Assembly);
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

        internal static string ComputerName_DisplayName {
            get {
                return ResourceManager.GetString("ComputerName_DisplayName", resourceCulture);
            }
        }
        
        internal static string ComputerName_ShortName {
            get {
                return ResourceManager.GetString("ComputerName_ShortName", resourceCulture);
            }
        }
        
        internal static string CurrentPrinter_DisplayName {
            get {
                return ResourceManager.GetString("CurrentPrinter_DisplayName", resourceCulture);
            }
        }
        
        internal static string CurrentPrinter_ShortName {
            get {
                return ResourceManager.GetString("CurrentPrinter_ShortName", resourceCulture);
            }
        }
        
        internal static string CurrentTime_DisplayName {
            get {
                return ResourceManager.GetString("CurrentTime_DisplayName", resourceCulture);
            }
        }
        
        internal static string CurrentTime_ShortName {
            get {
                return ResourceManager.GetString("CurrentTime_ShortName", resourceCulture);
            }
        }

        internal static string ERR_CANT_GET_SERIAL_NUMBER {
            get {
                return ResourceManager.GetString("ERR_CANT_GET_SERIAL_NUMBER", resourceCulture);
            }
        }

        internal static string ERR_NO_SEQUENCE {
            get {
                return ResourceManager.GetString("ERR_NO_SEQUENCE", resourceCulture);
            }
        }

        internal static string ERR_SERIAL_NUMBER_IS_NOT_VALID {
            get {
                return ResourceManager.GetString("ERR_SERIAL_NUMBER_IS_NOT_VALID", resourceCulture);
            }
        }
        
        internal static string LoggedOnUser_DisplayName {
            get {
                return ResourceManager.GetString("LoggedOnUser_DisplayName", resourceCulture);
            }
        }
        
        internal static string LoggedOnUser_ShortName {
            get {
                return ResourceManager.GetString("LoggedOnUser_ShortName", resourceCulture);
            }
        }
        
        internal static string MyDocumentsFolder_DisplayName {
            get {
                return ResourceManager.GetString("MyDocumentsFolder_DisplayName", resourceCulture);
            }
        }
        
        internal static string MyDocumentsFolder_ShortName {
            get {
                return ResourceManager.GetString("MyDocumentsFolder_ShortName", resourceCulture);
            }
        }

        internal static string NAME_GENERAL_CATEGORY {
            get {
                return ResourceManager.GetString("NAME_GENERAL_CATEGORY", resourceCulture);
            }
        }
        
        internal static string ReportModeId_DisplayName {
            get {
                return ResourceManager.GetString("ReportModeId_DisplayName", resourceCulture);
            }
        }
        
        internal static string ReportModeId_ShortName {
            get {
                return ResourceManager.GetString("ReportModeId_ShortName", resourceCulture);
            }
        }
        
        internal static string ReportModeQueue {
            get {
                return ResourceManager.GetString("ReportModeQueue", resourceCulture);
            }
        }
        
        internal static string ReportModeUser {
            get {
                return ResourceManager.GetString("ReportModeUser", resourceCulture);
            }
        }
        
        internal static string ReportOperator_DisplayName {
            get {
                return ResourceManager.GetString("ReportOperator_DisplayName", resourceCulture);
            }
        }
        
        internal static string ReportOperator_ShortName {
            get {
                return ResourceManager.GetString("ReportOperator_ShortName", resourceCulture);
            }
        }
        
        internal static string ReportTime_DisplayName {
            get {
                return ResourceManager.GetString("ReportTime_DisplayName", resourceCulture);
            }
        }
        
        internal static string ReportTime_ShortName {
            get {
                return ResourceManager.GetString("ReportTime_ShortName", resourceCulture);
            }
        }
        
        internal static string SerialNumber_DisplayName {
            get {
                return ResourceManager.GetString("SerialNumber_DisplayName", resourceCulture);
            }
        }
        
        internal static string SerialNumber_ShortName {
            get {
                return ResourceManager.GetString("SerialNumber_ShortName", resourceCulture);
            }
        }
        
        internal static string VersionNumber_DisplayName {
            get {
                return ResourceManager.GetString("VersionNumber_DisplayName", resourceCulture);
            }
        }
        
        internal static string VersionNumber_ShortName {
            get {
                return ResourceManager.GetString("VersionNumber_ShortName", resourceCulture);
            }
        }
    }
}
