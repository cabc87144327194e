/*
 * Starts and stops the discovery server's static WCF host for both service and console mode,
 * without any per-instance state.
 */
using Mivotor.Chromeleon.Discovery.Server;

namespace Mivotor.Chromeleon.ServiceHost
{
  class DiscoveryServerService : HostableService
  {
    public DiscoveryServerService()
    {
      ServiceName = "ChromeleonDiscoveryServer";
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
        WcfServiceHost.StartService();
   }

    internal override void ShutdownImplementation(bool asService)
    {
        WcfServiceHost.StopService();
   }
  }
}
