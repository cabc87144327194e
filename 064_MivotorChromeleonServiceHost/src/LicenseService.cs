/*
 * Hosts the license server host on a fixed local net.tcp endpoint. A lock shared by all instances
 * serializes its creation, startup and shutdown.
 */
using Mivotor.Chromeleon.AdminServices.LicenseManagement;

namespace Mivotor.Chromeleon.ServiceHost
{
  class LicenseService : HostableService
  {
    private object m_LicensingServiceHost;

    // The license service is not thread safe!
    private static readonly object s_Syn = new object();

    public LicenseService()
    {
      ServiceName = "ChromeleonLicenseServer";
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
      LicenseServiceHost serviceHost = GetServiceHost();
      lock (s_Syn)
      {
        // The endpoint address is fixed; only this string decides the port and path the host is
        // given.
        serviceHost.StartUp("net.tcp://localhost:1325/Chromeleon/Licensing/V2");
      }
    }

    internal override void ShutdownImplementation(bool asService)
    {
      LicenseServiceHost serviceHost = GetServiceHost();
      lock (s_Syn)
      {
        serviceHost.ShutDown();
      }
    }

    /// <summary>
    /// Lazy creation under the static lock. Because the lock is static, two LicenseService objects
    /// also wait on each other.
    /// </summary>
    private LicenseServiceHost GetServiceHost()
    {
      LicenseServiceHost licenseServiceHost = (LicenseServiceHost) null;
      lock (s_Syn)
      {
        if (m_LicensingServiceHost == null)
          m_LicensingServiceHost = new LicenseServiceHost();
        licenseServiceHost = m_LicensingServiceHost as LicenseServiceHost;
      }
      return licenseServiceHost;
    }
  }
}
