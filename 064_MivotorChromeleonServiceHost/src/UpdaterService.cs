/*
 * Hosts the updater worker. Startup is queued on the thread pool, and stop runs synchronously,
 * asking for the worker's timeout as extra time in service mode.
 */
using System;
using System.Threading;
using Mivotor.Chromeleon.Updater.Service;

namespace Mivotor.Chromeleon.ServiceHost
{
  class UpdaterService : HostableService
  {
    private object m_ServiceHost;
    private readonly object m_Sync = new object();

    public UpdaterService()
    {
      ServiceName = "ChromeleonUpdaterService";
      CanStop = true;
      CanShutdown = true;
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
      UpdaterServiceWorker host = GetServiceHost();
      // The queued call means StartUpImplementation returns before StartService runs, and startup
      // errors stay on the pool thread.
      ThreadPool.QueueUserWorkItem(call => host.StartService());
    }

    internal override void ShutdownImplementation(bool asService)
    {
      UpdaterServiceWorker serviceHost = GetServiceHost();
      TimeSpan stopTimeout = serviceHost.GetStopTimeout();
      // For example, a 2-minute timeout requests 120000 ms. There is no request for a zero timeout
      // or in console mode.
      if (stopTimeout != TimeSpan.Zero)
        if (asService)
          RequestAdditionalTime((int)stopTimeout.TotalMilliseconds);
      serviceHost.StopService();
    }

    /// <summary>
    /// Creates the worker once under m_Sync and returns that same instance to start and stop.
    /// </summary>
    private UpdaterServiceWorker GetServiceHost()
    {
      UpdaterServiceWorker updaterServiceWorker;
      lock(m_Sync)
      {
        if (m_ServiceHost == null)
          m_ServiceHost = new UpdaterServiceWorker();
        updaterServiceWorker = m_ServiceHost as UpdaterServiceWorker;
      }
      return updaterServiceWorker;
    }
  }
}
