/*
 * Hosts the user management service host, creating it lazily and starting and stopping it
 * synchronously on the caller's thread.
 */
using Mivotor.Chromeleon.AdminServices.UserManagement;

namespace Mivotor.Chromeleon.ServiceHost
{
  class UserManagementService : HostableService
  {
    private object m_UserServiceHost;
    private object m_sync = new object();

    public UserManagementService()
    {
      ServiceName = "ChromeleonUserServer";
    }

    internal override void StartUpImplementation(bool asService, string[] args)
    {
      CmUserServiceHost serviceHost = GetServiceHost();
      // Passes null to StartUp. Because the call is synchronous, its exceptions reach Main's
      // try/catch.
      serviceHost.StartUp(null);
    }

    internal override void ShutdownImplementation(bool asService)
    {
      CmUserServiceHost serviceHost = GetServiceHost();
      serviceHost.ShutDown();
    }

    /// <summary>
    /// Lazy creation under m_sync, so start and stop use the same host.
    /// </summary>
    private CmUserServiceHost GetServiceHost()
    {
      CmUserServiceHost cmUserServiceHost = (CmUserServiceHost) null;
      lock (m_sync)
      {
        if (m_UserServiceHost == null)
          m_UserServiceHost = new CmUserServiceHost();
        cmUserServiceHost = m_UserServiceHost as CmUserServiceHost;
      }
      return cmUserServiceHost;
    }
  }
}
