using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.WcfHosts;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  /// <summary>
  /// The scheduler service: starts the task engine, then the scheduler's public WCF hosts (the scheduler and the
  /// TxP creation service, one of each for every certificate version this computer allows); closing shuts them down
  /// in the same order and stops the engine. A host that cannot start is logged and the others still start.
  /// </summary>
  public class CmSchedulerServiceHost : IDisposable
  {
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(CmSchedulerServiceHost));

    private readonly object m_Sync = new object();
    private IDictionary<string, ISchedulerWcfHostStarter> m_Hosts;
    private bool m_Disposed;

    public void Start()
    {
      lock (m_Sync)
      {
        if (m_Hosts != null)
        {
          return;
        }
        try
        {
          SchedulerServiceHost.Start(false);
          var certificateVersions = TransportSecurityStrategyFactory.CreateTransportSecurityStrategyFactory().GetLocalDataVaultServerTransportSecurityPolicy();
          m_Hosts = WcfHostStarterFactory.CreatePublicWcfHosts(certificateVersions);
        }
        catch (Exception ex)
        {
          s_Log.Error("Startup of the scheduler service failed.", ex);
          return;
        }
        foreach (var host in m_Hosts)
        {
          try
          {
            host.Value.Startup();
          }
          catch (Exception ex)
          {
            s_Log.Error(string.Format("Startup of the scheduler's WCF host '{0}' failed.", host.Key), ex);
          }
        }
      }
    }

    /// <summary>
    /// The time the service asks for beyond the usual stop time: none.
    /// </summary>
    public TimeSpan GetStopTimeout()
    {
      return TimeSpan.Zero;
    }

    public void Close()
    {
      lock (m_Sync)
      {
        if (m_Hosts != null)
        {
          foreach (var host in m_Hosts)
          {
            try
            {
              host.Value.ShutDown();
            }
            catch (Exception ex)
            {
              s_Log.Error(string.Format("Shutdown of the scheduler's WCF host '{0}' failed.", host.Key), ex);
            }
          }
          m_Hosts = null;
        }
        SchedulerServiceHost.Stop();
      }
    }

    public void Dispose()
    {
      if (!m_Disposed)
      {
        m_Disposed = true;
        Close();
      }
    }
  }
}
