using System.Linq;
using System.Configuration;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
  internal class RawFileServerConfiguration
  {
    /// <summary>
    /// Default for the immediate clean-up threshold, in MiB, not bytes.
    /// </summary>
    private const int VirtualMemoryDefaultThresholdImmediateCleanupMiB = 1365;

    private const string AppSettingMinCleanUpInterval = "RawFileServer.MinCleanUpIntervalSec";
    private const string AppSettingMemoryThreshold = "RawFileServer.MemoryThresholdMB";
    private const string AppSettingMemoryThresholdImmediateCleanup = "RawFileServer.MemoryThresholdImmediateCleanupMiB";

    private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName());

    /// Loads the configuration values.
    public static RawFileServerConfiguration Load()
    {
      var result = new RawFileServerConfiguration
      {
        MinCleanUpIntervalSec = LoadValue(AppSettingMinCleanUpInterval, 2),
        VirtualMemoryThresholdMB = LoadValue(AppSettingMemoryThreshold, 1000),
        VirtualMemoryThresholdImmediateCleanup = 1048576L * LoadValue(AppSettingMemoryThresholdImmediateCleanup, VirtualMemoryDefaultThresholdImmediateCleanupMiB)
      };
      return result;
    }

    ///<summary>Helper to load a value from the configuration file.</summary>
    private static int LoadValue(string name, int defaultValue)
    {
      try
      {
        string configValue = ConfigurationManager.AppSettings[name];
        int value;
        // A missing key yields null, which TryParse rejects, so absent, empty and non-numeric
        // settings all fall back to the default.
        if (int.TryParse(configValue, out value))
        {
          s_Log.DebugFormat("read value {0} for {1}", value, name);
          return value;
        }
        s_Log.InfoFormat("configuration value \"{0}\" for {1} was not valid.", configValue ?? "null", name);
        return defaultValue;
      }
      catch (ConfigurationErrorsException ex)
      {
        s_Log.Info("could not read configuration value \"" + name + "\"", ex);
      }
      return defaultValue;
    }

    /// Minimal time interval to begin a new clean-up for obsolete contexts (in seconds).
    internal int MinCleanUpIntervalSec { get; private set; }

    /// virtual memory threshold (in MB) for this application to claim for the Working Set.
    internal int VirtualMemoryThresholdMB { get; private set; }

    /// Threshold after which memory should be released immediately (unit: Bytes!).  
    internal long VirtualMemoryThresholdImmediateCleanup
    {
      get { return m_VirtualMemoryThresholdImmediateCleanup; }
      private set { m_VirtualMemoryThresholdImmediateCleanup = value; }
    }

    private long m_VirtualMemoryThresholdImmediateCleanup;
  }
}
