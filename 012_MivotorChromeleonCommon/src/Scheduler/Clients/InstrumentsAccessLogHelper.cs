/*
 * Sends scheduler instrument-access messages and exceptions to a LogProvider that the static
 * constructor builds once from an embedded log4net configuration resource. If that resource is
 * absent, the provider stays null and both logging methods do nothing.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
  using System;
  using System.Diagnostics;
  using System.Reflection;
  using Mivotor.Common.Utilities;

  public static class InstrumentsAccessLogHelper
  {
    private static readonly LogProvider LogProvider;

    static InstrumentsAccessLogHelper()
    {
      using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Mivotor.Chromeleon.Common.Scheduler.log4netConfiguration.xml"))
      {
        if (stream != null)
        {
          LogProvider = new LogProvider("SchedulerInstrumentsAccess", stream);
        }
      }
    }

    /// <summary>
    /// Calls to this method are removed at compile time from any caller built without DEBUG or
    /// AlwaysLog defined.
    /// </summary>
    [Conditional("DEBUG"), Conditional("AlwaysLog")]
    public static void LogInfo(string message)
    {
      if (LogProvider != null)
      {
        LogProvider.Log(message);
      }
    }

    [Conditional("DEBUG"), Conditional("AlwaysLog")]
    public static void LogError(Exception exception)
    {
      if (LogProvider != null)
      {
        LogProvider.Log(exception);
      }
    }
  }
}
