using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Common.Services
{
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
  internal sealed class ChromeleonServiceStarter : global::System.Configuration.ApplicationSettingsBase
  {
    private static ChromeleonServiceStarter defaultInstance = ((ChromeleonServiceStarter)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ChromeleonServiceStarter())));

    public static ChromeleonServiceStarter Default
    {
      get
      {
        return defaultInstance;
      }
    }

    [global::System.Configuration.ApplicationScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("ChromeleonServiceStarter.exe")]
    public string ApplicationPath
    {
      get
      {
        return ((string)(this["ApplicationPath"]));
      }
    }
  }
}
