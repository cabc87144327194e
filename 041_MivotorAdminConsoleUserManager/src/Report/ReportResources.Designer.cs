namespace Mivotor.AdminConsole.UserManager.Report {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of
    ///   the user database and global policies reports.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ReportResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ReportResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Mivotor.AdminConsole.UserManager.Report.ReportResources", typeof(ReportResources).Assembly);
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
        
        internal static string HTML_ACCESS_GROUPS {
            get {
                return ResourceManager.GetString("HTML_ACCESS_GROUPS", resourceCulture);
            }
        }
        
        internal static string HTML_AUTH_CM {
            get {
                return ResourceManager.GetString("HTML_AUTH_CM", resourceCulture);
            }
        }
        
        internal static string HTML_AUTH_LDAP {
            get {
                return ResourceManager.GetString("HTML_AUTH_LDAP", resourceCulture);
            }
        }
        
        internal static string HTML_AUTH_TYPE {
            get {
                return ResourceManager.GetString("HTML_AUTH_TYPE", resourceCulture);
            }
        }
        
        internal static string HTML_CANT_BE_CHANGED {
            get {
                return ResourceManager.GetString("HTML_CANT_BE_CHANGED", resourceCulture);
            }
        }
        
        internal static string HTML_CHANGE_INTERVAL {
            get {
                return ResourceManager.GetString("HTML_CHANGE_INTERVAL", resourceCulture);
            }
        }
        
        internal static string HTML_CHROMELEON_USER_MANAGER {
            get {
                return ResourceManager.GetString("HTML_CHROMELEON_USER_MANAGER", resourceCulture);
            }
        }
        
        internal static string HTML_COMPUTER_NAME {
            get {
                return ResourceManager.GetString("HTML_COMPUTER_NAME", resourceCulture);
            }
        }
        
        internal static string HTML_DEFAULT_LOGON_ROLE {
            get {
                return ResourceManager.GetString("HTML_DEFAULT_LOGON_ROLE", resourceCulture);
            }
        }
        
        internal static string HTML_DESCRIPTION {
            get {
                return ResourceManager.GetString("HTML_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string HTML_FULL_NAME {
            get {
                return ResourceManager.GetString("HTML_FULL_NAME", resourceCulture);
            }
        }
        
        internal static string HTML_JOB_TITLE {
            get {
                return ResourceManager.GetString("HTML_JOB_TITLE", resourceCulture);
            }
        }
        
        internal static string HTML_LICENSES {
            get {
                return ResourceManager.GetString("HTML_LICENSES", resourceCulture);
            }
        }
        
        internal static string HTML_LOCKED {
            get {
                return ResourceManager.GetString("HTML_LOCKED", resourceCulture);
            }
        }
        
        internal static string HTML_LOGON {
            get {
                return ResourceManager.GetString("HTML_LOGON", resourceCulture);
            }
        }
        
        internal static string HTML_LOGON_PASSWORD {
            get {
                return ResourceManager.GetString("HTML_LOGON_PASSWORD", resourceCulture);
            }
        }
        
        internal static string HTML_LOGON_ROLE {
            get {
                return ResourceManager.GetString("HTML_LOGON_ROLE", resourceCulture);
            }
        }
        
        internal static string HTML_MEMBERS {
            get {
                return ResourceManager.GetString("HTML_MEMBERS", resourceCulture);
            }
        }
        
        internal static string HTML_MUST_BE_CHANGED {
            get {
                return ResourceManager.GetString("HTML_MUST_BE_CHANGED", resourceCulture);
            }
        }
        
        internal static string HTML_NAME {
            get {
                return ResourceManager.GetString("HTML_NAME", resourceCulture);
            }
        }
        
        internal static string HTML_NONE_DOT {
            get {
                return ResourceManager.GetString("HTML_NONE_DOT", resourceCulture);
            }
        }
        
        internal static string HTML_OPERATING_SYSTEM {
            get {
                return ResourceManager.GetString("HTML_OPERATING_SYSTEM", resourceCulture);
            }
        }
        
        internal static string HTML_ORG_UNIT {
            get {
                return ResourceManager.GetString("HTML_ORG_UNIT", resourceCulture);
            }
        }
        
        internal static string HTML_PRIVILEGES {
            get {
                return ResourceManager.GetString("HTML_PRIVILEGES", resourceCulture);
            }
        }
        
        internal static string HTML_ROLES {
            get {
                return ResourceManager.GetString("HTML_ROLES", resourceCulture);
            }
        }
        
        internal static string HTML_SERVER_TYPE {
            get {
                return ResourceManager.GetString("HTML_SERVER_TYPE", resourceCulture);
            }
        }
        
        internal static string HTML_SIGNATURE_PASSWORD {
            get {
                return ResourceManager.GetString("HTML_SIGNATURE_PASSWORD", resourceCulture);
            }
        }
        
        internal static string HTML_USERS {
            get {
                return ResourceManager.GetString("HTML_USERS", resourceCulture);
            }
        }
        
        internal static string HTML_USER_DATABASE_POLICIES {
            get {
                return ResourceManager.GetString("HTML_USER_DATABASE_POLICIES", resourceCulture);
            }
        }
        
        internal static string HTML_USER_MANAGEMENT_SERVER {
            get {
                return ResourceManager.GetString("HTML_USER_MANAGEMENT_SERVER", resourceCulture);
            }
        }
        
        internal static string HTML_USER_STATE {
            get {
                return ResourceManager.GetString("HTML_USER_STATE", resourceCulture);
            }
        }
        
        internal static string HTML_USE_LOGON_ACCESS_GROUPS {
            get {
                return ResourceManager.GetString("HTML_USE_LOGON_ACCESS_GROUPS", resourceCulture);
            }
        }
        
        internal static string HTML_VERSION {
            get {
                return ResourceManager.GetString("HTML_VERSION", resourceCulture);
            }
        }
        
        internal static string REPORT_FILE_NAME_GLOBAL_POLICIES {
            get {
                return ResourceManager.GetString("REPORT_FILE_NAME_GLOBAL_POLICIES", resourceCulture);
            }
        }
        
        internal static string REPORT_FILE_NAME_USER_DB {
            get {
                return ResourceManager.GetString("REPORT_FILE_NAME_USER_DB", resourceCulture);
            }
        }
        
        internal static string REPORT_NAME_GLOBAL_POLICIES {
            get {
                return ResourceManager.GetString("REPORT_NAME_GLOBAL_POLICIES", resourceCulture);
            }
        }
        
        internal static string REPORT_NAME_USER_DB {
            get {
                return ResourceManager.GetString("REPORT_NAME_USER_DB", resourceCulture);
            }
        }
    }
}
