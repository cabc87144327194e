using System.Configuration;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class SchedulerClient : ApplicationSettingsBase
    {
        private static SchedulerClient defaultInstance = ((SchedulerClient)(Synchronized(new SchedulerClient())));

        public static SchedulerClient Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("ChromeleonSchedulerService")]
        public string baseSchedulerAddress
        {
            get
            {
                return ((string)(this["baseSchedulerAddress"]));
            }
        }
        
        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("Administration")]
        public string administrationAddressExtension
        {
            get
            {
                return ((string)(this["administrationAddressExtension"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("Instruments")]
        public string instrumentAddressExtension
        {
            get
            {
                return ((string)(this["instrumentAddressExtension"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("Console")]
        public string consoleAddressExtension
        {
            get
            {
                return ((string)(this["consoleAddressExtension"]));
            }
        }

        [ApplicationScopedSettingAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [DefaultSettingValueAttribute("1325")]
        public string baseTcpAddressPort
        {
            get
            {
                return ((string)(this["baseTcpAddressPort"]));
            }
        }
    }
}
