namespace Mivotor.Chromeleon.AdminServices.Scheduler {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12" +
        ".0.0.0")]
    internal sealed partial class CmSchedulerSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static CmSchedulerSettings defaultInstance = ((CmSchedulerSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CmSchedulerSettings())));
        
        public static CmSchedulerSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8000/TorrerixSchedulerService")]
        public string baseHttpAddress {
            get {
                return ((string)(this["baseHttpAddress"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        [global::System.Configuration.ApplicationScopedSetting]
        public int MaxQueueItems {
            get {
                return ((int)(this["MaxQueueItems"]));
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("120000")]
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int OpeningTimeOut {
            get {
                return ((int)(this["OpeningTimeOut"]));
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool OpenAsync {
            get {
                return ((bool)(this["OpenAsync"]));
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Configuration.UserScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool UseMutex {
            get {
                return ((bool)(this["UseMutex"]));
            }
            set {
                this["UseMutex"] = value;
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int AuditTrailExpiryMonths {
            get {
                return ((int)(this["AuditTrailExpiryMonths"]));
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("net.tcp://localhost:1325/TorrerixSchedulerService")]
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string baseTcpAddress {
            get {
                return ((string)(this["baseTcpAddress"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("net.pipe://localhost/TorrerixSchedulerService")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string baseNamedPipeAddress {
            get {
                return ((string)(this["baseNamedPipeAddress"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Administration")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string administrationAddressExtension {
            get {
                return ((string)(this["administrationAddressExtension"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Instruments")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string instrumentAddressExtension {
            get {
                return ((string)(this["instrumentAddressExtension"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Console")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string consoleAddressExtension {
            get {
                return ((string)(this["consoleAddressExtension"]));
            }
        }
    }
}
