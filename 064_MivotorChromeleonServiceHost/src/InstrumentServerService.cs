/*
 * Hosts the instrument server worker, which is created lazily once and then used for a synchronous
 * startup and a stop. Under the service control manager the stop can request the worker's own
 * timeout as extra time.
 */
using System;
using Mivotor.Chromeleon.Instruments.Server;

namespace Mivotor.Chromeleon.ServiceHost
{
  class InstrumentServerService : HostableService
  {
    private object m_InstrumentServerImpl;
    private object m_sync = new object();

    public InstrumentServerService()
    {
      ServiceName = "ChromeleonInstrumentServer";
      CanStop = true;
      CanShutdown = true;
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
      InstrumentServerServiceWorker serviceHost = GetServiceHost();
      // Runs on the caller's thread, so exceptions reach Main's per-service try/catch in console
      // mode.
      serviceHost.StartUp(asService);
    }

    internal override void ShutdownImplementation(bool asService)
    {
      InstrumentServerServiceWorker serviceHost = GetServiceHost();
      TimeSpan stopTimeout = serviceHost.GetStopTimeout();
      // For example, a 30-second timeout is requested as 30000 ms. There is no request in console
      // mode or for TimeSpan.Zero.
      if (asService && !(stopTimeout == TimeSpan.Zero))
        RequestAdditionalTime((int) stopTimeout.TotalMilliseconds);
      serviceHost.Stop();
    }

    /// <summary>
    /// Creates the worker under m_sync on first call and returns the same one afterwards.
    /// </summary>
    private InstrumentServerServiceWorker GetServiceHost()
    {
      InstrumentServerServiceWorker instrumentServerServiceWorker = (InstrumentServerServiceWorker) null;
      lock (m_sync)
      {
        if (m_InstrumentServerImpl == null)
          m_InstrumentServerImpl = new InstrumentServerServiceWorker();
        instrumentServerServiceWorker = m_InstrumentServerImpl as InstrumentServerServiceWorker;
      }
      return instrumentServerServiceWorker;
    }
  }
}
