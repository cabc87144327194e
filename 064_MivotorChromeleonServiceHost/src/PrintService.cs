/*
 * Hosts the print service host. Startup is queued on the thread pool, while stop runs
 * synchronously and may ask the service control manager for extra time.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.PrintService.Server;
using System;
using System.Threading;

namespace Mivotor.Chromeleon.ServiceHost
{
  class PrintService : HostableService
  {
    private PrintServiceHost m_ServiceHost;
    private readonly object m_Sync = new object();

    public PrintService()
    {
      ServiceName = "ChromeleonPrintService";
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
      var host = GetServiceHost();
      // StartUpImplementation returns before StartService runs, so its exceptions never reach the
      // caller's try/catch.
      ThreadPool.QueueUserWorkItem(call => host.StartService());
    }

    internal override void ShutdownImplementation(bool asService)
    {
      PrintServiceHost host = GetServiceHost();
      TimeSpan stopTimeout = host.GetStopTimeout();
      // Extra time is asked for only with a non-zero timeout and only in service mode.
      if (stopTimeout != TimeSpan.Zero)
        if (asService)
          RequestAdditionalTime((int)stopTimeout.TotalMilliseconds);
      host.StopService();
    }

    private PrintServiceHost GetServiceHost()
    {
      PrintServiceHost printServiceHost;
      lock(m_Sync)
      {
        if (m_ServiceHost == null)
          m_ServiceHost = new PrintServiceHost();
        printServiceHost = m_ServiceHost;
      }
      return printServiceHost;
    }
  }
}
