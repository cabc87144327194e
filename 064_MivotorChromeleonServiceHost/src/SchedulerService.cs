/*
 * Hosts the scheduler service host. The host is created lazily, started on the thread pool, closed
 * synchronously on stop and disposed with this service.
 */
using System.Threading;
using System;
using Mivotor.Chromeleon.AdminServices.Scheduler;

namespace Mivotor.Chromeleon.ServiceHost
{
  class SchedulerService : HostableService
  {
    /// <summary>
    /// Created on first GetServiceHost call and read back with an as-cast.
    /// </summary>
    private object m_ServiceHost;
    private readonly object m_Sync = new object();

    public SchedulerService()
    {
      ServiceName = "ChromeleonSchedulerServer";
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
      CmSchedulerServiceHost host = GetServiceHost();
      // Start runs later on a pool thread, so StartUpImplementation returns at once and Start's
      // exceptions do not reach the caller.
      ThreadPool.QueueUserWorkItem(call => host.Start());
    }

    internal override void ShutdownImplementation(bool asService)
    {
      CmSchedulerServiceHost serviceHost = GetServiceHost();
      TimeSpan stopTimeout = serviceHost.GetStopTimeout();
      // Extra time is requested only under the service control manager and only for a non-zero
      // timeout.
      if (stopTimeout != TimeSpan.Zero)
        if (asService)
          RequestAdditionalTime((int)stopTimeout.TotalMilliseconds);
      serviceHost.Close();
    }

    /// <summary>
    /// When disposing, the host is disposed before the base ServiceBase resources are released.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        var serviceHost = GetServiceHost();
        serviceHost.Dispose();
      }

      base.Dispose(disposing);
    }

    private CmSchedulerServiceHost GetServiceHost()
    {
      CmSchedulerServiceHost schedulerServiceHost;
      lock(m_Sync)
      {
        if (m_ServiceHost == null)
          m_ServiceHost = new CmSchedulerServiceHost();
        schedulerServiceHost = m_ServiceHost as CmSchedulerServiceHost;
      }
      return schedulerServiceHost;
    }
  }
}
