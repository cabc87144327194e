/*
 * Entry point that registers every hostable service under a lowercase key, parses the command line
 * and runs the chosen services. In service mode it hands them to ServiceBase.Run. In console mode
 * it starts each one, waits for Enter, then stops them in reverse order. LogInfo and LogError
 * write to the Windows event log under one source and swallow any failure.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Diagnostics;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.ServiceHost
{
  public class Program
  {
    /// <summary>
    /// Keys are lowercase because CommandLineParser lowercases user input before looking it up
    /// here.
    /// </summary>
    private static readonly Dictionary<string, HostableService> s_Services = new Dictionary<string, HostableService>();
    private const string SCHEDULER = "scheduler";
    /// <summary>
    /// Prepended to every log entry. It is empty until Main fills it.
    /// </summary>
    private static string s_processInfo = string.Empty;

    internal static Dictionary<string, HostableService> Services
    {
      get
      {
        return s_Services;
      }
    }

    public static void Main(string[] args)
    {
      // The scope is disposed when Main returns, after ServiceBase.Run ends or the console
      // services are stopped.
      using (ServiceLocatorScope parentLocator = new ServiceLocatorScope())// Create Windsor container for dependency injection.
      {
        string argsString = string.Empty;
        if (args.Length > 0)
          argsString = args[0];
        
        // Only the first argument is recorded, matching the single argument the parser reads.
        s_processInfo = string.Format("Process: ServiceHost; Arguments: '{0}'; ProcessID: {1}; \r\n", (object)argsString, (object)Process.GetCurrentProcess().Id);

        LogInfo("Enter Main");

        string str = string.Empty;
        // "All" copies the registry in this order, which becomes the console start order.
        s_Services.Add("licensing", (HostableService)new LicenseService());
        s_Services.Add("users", (HostableService)new UserManagementService());
        s_Services.Add("discovery", (HostableService)new DiscoveryServerService());
        s_Services.Add("data", (HostableService)new DataVaultServerService());
        s_Services.Add(SCHEDULER, (HostableService)new SchedulerService());
        s_Services.Add("instruments", (HostableService)new InstrumentServerService());
        s_Services.Add("print", (HostableService)new PrintService());
        s_Services.Add("updater", (HostableService)new UpdaterService());

        CommandLineParser commandLineParser = new CommandLineParser((IDictionary<string, HostableService>)s_Services);
        // False covers help, the assembly listing and unknown input or service names.
        if (!commandLineParser.Parse(args))
        {
          LogInfo("No service started.");
          Console.WriteLine("\nNo service started.");
        }
        else if (commandLineParser.StartAsService)
        {
          try
          {
            // With no arguments the parser leaves ServicesToStart empty, so every registered
            // service is run.
            Dictionary<string, HostableService> dictionary = args.Length < 1 ? s_Services : commandLineParser.ServicesToStart;
            ServiceBase[] services = new ServiceBase[dictionary.Count];
            int index = 0;
            foreach (HostableService @base in dictionary.Values)
            {
              services[index] = @base;
              ++index;
            }
            LogInfo("Service Classes initialized");
            // Blocks until the service control manager has stopped all the services.
            ServiceBase.Run(services);
          }
          catch (Exception)
          {
          }
        }
        else
        {
          // Each service gets its own try/catch, so one failing start is logged as an error and
          // the rest still start.
          foreach (KeyValuePair<string, HostableService> keyValuePair in commandLineParser.ServicesToStart)
          {
            try
            {
              keyValuePair.Value.StartService();
              str = string.Format("{0} has been started successfully in non-service mode", (object)keyValuePair.Value.ServiceName);
              Console.WriteLine(str);
              LogInfo(str);
            }
            catch (Exception ex)
            {
              str = string.Format("{0} threw an exception during startup in non-service mode. Details: {1}", (object)keyValuePair.Value.ServiceName, (object)ex.Message);
              Console.WriteLine(str);
              LogError(str);
            }
          }
          Console.WriteLine("Press Enter to stop all services");
          // Blocks until a line is entered.
          Console.ReadLine();
          Dictionary<string, HostableService> dict = new Dictionary<string, HostableService>();
          // Builds a copy with the entries added last-first. Enumerated in insertion order, this
          // makes the stop loop run opposite to the start order.
          GetReverseDictionary(commandLineParser.ServicesToStart.GetEnumerator(), ref dict);
          foreach (KeyValuePair<string, HostableService> keyValuePair in dict)
          {
            try
            {
              // Each stop is isolated, so one failure does not skip the remaining services.
              keyValuePair.Value.StopService();
            }
            catch (Exception ex)
            {
              str = string.Format("{0} threw an exception during shutdown in non-service mode. Details: {1}", (object)keyValuePair.Value.ServiceName, (object)ex.Message);
              Console.WriteLine(str);
              LogError(str);
            }
          }
        }
      }
    }

    /// <summary>
    /// Advances, recurses, then adds on the way back, so the deepest (last) entry is stored first.
    /// For example, the start order licensing, data gives dict entries data, licensing. The
    /// recursion ends when Current returns the default pair, with a null key, after the enumerator
    /// passes the end. Each call advances its own struct copy before passing it down.
    /// </summary>
    private static void GetReverseDictionary(Dictionary<string, HostableService>.Enumerator enumerator, ref Dictionary<string, HostableService> dict)
    {
      enumerator.MoveNext();
      KeyValuePair<string, HostableService> current = enumerator.Current;
      if ((object) current.Key == null)
        return;
      Program.GetReverseDictionary(enumerator, ref dict);
      dict[current.Key] = current.Value;
    }

    /// <summary>
    /// Creates the "ServiceHost" source in the Application log when it is missing. Any exception is
    /// swallowed, so a logging failure never stops the host.
    /// </summary>
    internal static void LogInfo(string msg)
    {
      try
      {
        if (!EventLog.SourceExists("ServiceHost"))
          EventLog.CreateEventSource("ServiceHost", "Application");
        EventLog.WriteEntry("ServiceHost", s_processInfo + msg, EventLogEntryType.Information);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Same path as LogInfo, but the entry type is Error.
    /// </summary>
    internal static void LogError(string msg)
    {
      try
      {
        if (!EventLog.SourceExists("ServiceHost"))
          EventLog.CreateEventSource("ServiceHost", "Application");
        EventLog.WriteEntry("ServiceHost", s_processInfo + msg, EventLogEntryType.Error);
      }
      catch
      {
      }
    }

    private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
      string fullName = args.LoadedAssembly.FullName;
      LogInfo(string.Format("Load Assembly {0}", (object)args.LoadedAssembly.FullName));
    }
  }
}
