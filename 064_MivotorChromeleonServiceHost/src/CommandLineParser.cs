/*
 * Picks the run mode and the set of services to host from the first command-line argument. Parse
 * matches args[0] against a fixed list of case-insensitive prefixes and sets the StartAsService or
 * OwnProcessStarted flags. It then hands the text after the prefix to ParseServiceList, which
 * fills ServicesToStart from the registry passed to the constructor. Main reads these results only
 * when Parse returned true.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.ServiceHost
{
  class CommandLineParser
  {
    /// <summary>
    /// Set for no arguments, for /s: and for /specific:. Main uses it to choose ServiceBase.Run
    /// over the console start-and-wait path.
    /// </summary>
    private bool m_StartAsService;
    /// <summary>
    /// Set only by /op:, which leaves StartAsService false.
    /// </summary>
    private bool m_OwnProcessStarted;
    private readonly IDictionary<string, HostableService> m_Services;
    /// <summary>
    /// Filled only by ParseServiceList. It stays empty when there are no arguments, and Main then
    /// falls back to the full registry.
    /// </summary>
    private readonly Dictionary<string, HostableService> m_ServicesToStart = new Dictionary<string, HostableService>();

    internal CommandLineParser(IDictionary<string, HostableService> services)
    {
      m_Services = services;
    }

    public Dictionary<string, HostableService> ServicesToStart
    {
      get
      {
        return m_ServicesToStart;
      }
    }

    public bool StartAsService
    {
      get
      {
        return m_StartAsService;
      }
    }

    public bool OwnProcessStarted
    {
      get
      {
        return m_OwnProcessStarted;
      }
    }

    /// <summary>
    /// Only args[0] is examined, so any further arguments are ignored. The return is false for
    /// help, for the assembly listing and for unknown input, so the caller starts nothing in those
    /// cases.
    /// </summary>
    internal bool Parse(string[] args)
    {
      // No arguments means service mode with an empty ServicesToStart.
      if (args.Length < 1)
      {
        m_StartAsService = true;
        return true;
      }
      string remainder;
      // Prefixes are tried in this order and ignore case, so "/S:data" matches here. /s: and
      // /specific: behave the same, as do /n: and /noservice:.
      if (Match(args[0], "/s:", out remainder))
      {
        m_StartAsService = true;
        return ParseServiceList(remainder);
      }
      if (Match(args[0], "/specific:", out remainder))
      {
        m_StartAsService = true;
        return ParseServiceList(remainder);
      }
      // Because StartAsService stays false, /op: ends up on Main's console path with the listed
      // services.
      if (Match(args[0], "/op:", out remainder))
      {
        m_OwnProcessStarted = true;
        return ParseServiceList(remainder);
      }
      if (Match(args[0], "/n:", out remainder))
      {
        return ParseServiceList(remainder);
      }
      if (Match(args[0], "/noservice:", out remainder))
      {
        return ParseServiceList(remainder);
      }
      // Match is a prefix test, so "/helpme" also prints the help.
      if (Match(args[0], "/?", out remainder))
      {
        ShowHelp();
        return false;
      }
      if (Match(args[0], "/help", out remainder))
      {
        ShowHelp();
        return false;
      }
      if (Match(args[0], "/loadedAssemblies", out remainder))
      {
        ShowLoadedAssemblies();
        return false;
      }
      Console.WriteLine(string.Format("Unknown command line parameter: {0}", (object) args[0]));
      return false;
    }

    private static void ShowHelp()
    {
      Console.WriteLine("Usage:");
      Console.WriteLine("SERVICEHOST /noservice:ServiceList or /n:ServiceList");
      Console.WriteLine("   starts specified server(s) in non-service mode");
      Console.WriteLine();
      Console.WriteLine("SERVICEHOST /specific:ServiceList or /s:ServiceList");
      Console.WriteLine("   starts specified server(s) in service mode");
      Console.WriteLine();
      Console.WriteLine("   ServiceList: All or one or more server(s) separated by ','.");
      Console.WriteLine("   Valid servers are:");
      foreach (string str in Program.Services.Keys)
        Console.WriteLine("      {0}", (object) str);
      Console.WriteLine("   Use 'All' to start all services");
      Console.WriteLine();
      Console.WriteLine("SERVICEHOST /loadedAssemblies");
      Console.WriteLine("   shows the loaded assemblies");
      Console.WriteLine();
      Console.WriteLine("SERVICEHOST /? or /help");
      Console.WriteLine("   shows this info");
    }

    private static void ShowLoadedAssemblies()
    {
      AppDomain currentDomain = AppDomain.CurrentDomain;
      foreach (System.Reflection.Assembly assembly in currentDomain.GetAssemblies())
        Console.WriteLine("Loaded: {0}", (object) assembly.FullName);
    }

    /// <summary>
    /// Returns true only when expected sits at index 0 of s, ignoring case. The remainder is
    /// whatever follows it; for example, "/n:data,print" with "/n:" gives "data,print". On a
    /// mismatch, remainder is null.
    /// </summary>
    private static bool Match(string s, string expected, out string remainder)
    {
      remainder = (string) null;
      if (s.IndexOf(expected, StringComparison.InvariantCultureIgnoreCase) != 0)
        return false;
      remainder = s.Substring(expected.Length);
      return true;
    }

    /// <summary>
    /// Splits on ';' or ','. "All" counts only when it is the sole entry, so "All,data" goes to the
    /// per-name lookup, where "all" is not a registered key.
    /// </summary>
    private bool ParseServiceList(string parameters)
    {
      string[] strArray = parameters.Split(new char[2]
      {
        ';',
        ','
      });
      if (strArray.Length == 1 && strArray[0].Equals("All", StringComparison.InvariantCultureIgnoreCase))
      {
        // Copies every registry entry under its registered key.
        foreach (KeyValuePair<string, HostableService> keyValuePair in m_Services)
          m_ServicesToStart.Add(keyValuePair.Key, keyValuePair.Value);
        return true;
      }
      return ParseServiceList((IEnumerable<string>) strArray);
    }

    private bool ParseServiceList(IEnumerable<string> parameters)
    {
      // Each name is lowercased before lookup, so "Data" finds the key "data". An unknown or empty
      // entry (as from a trailing comma in "data,") prints a message and returns false. Entries
      // added before it stay added. A name given twice makes Dictionary.Add throw
      // ArgumentException.
      foreach (string str in parameters)
      {
        HostableService hostableService;
        if (m_Services.TryGetValue(str.ToLower(), out hostableService))
        {
          m_ServicesToStart.Add(str.ToLower(), hostableService);
        }
        else
        {
          Console.WriteLine(string.Format("Unknown service: {0}", (object) str));
          return false;
        }
      }
      return true;
    }
  }
}
