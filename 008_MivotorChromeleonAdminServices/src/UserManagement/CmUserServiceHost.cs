using System;
using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement
{
  /// <summary>
  /// The user service of this computer: the XML user module on the user database of this computer, served to the
  /// clients through the user service endpoint (<see cref="ICmUserService"/>), whose transport is secured by the
  /// licence certificate. One instance a computer (its lock file).
  /// </summary>
  public class CmUserServiceHost : CommonServiceHost
  {
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(CmUserServiceHost));

    /// <summary>
    /// Lock file name
    /// </summary>
    private const string LockFile = "CmUserServiceHost";

    private ICmUserModule m_Module;
    private UserManagementWcfEndpoint m_Endpoint;

    /// <summary>
    /// Starts the module and opens the endpoint on <paramref name="address"/>; without an address, on the user
    /// service's address of this computer (<see cref="UserManagerConst.CMUSER_LOCAL_ADDRESS_V2"/>).
    /// </summary>
    public void StartUp(string address)
    {
      s_Logger.Info("CmUserServiceHost: starting up");
      if (string.IsNullOrEmpty(address))
      {
        address = UserManagerConst.CMUSER_LOCAL_ADDRESS_V2;
      }

      GetLock(LockFile);

      m_Module = new XmlCmUserModule();
      m_Module.StartUp();
      CmUserServiceImplementation.Module = m_Module;

      m_Endpoint = new UserManagementWcfEndpoint(address, typeof(ICmUserService), LicenseUtilities.Certificate);
      s_Logger.Info("CmUserServiceHost: started");
    }

    /// <summary>
    /// Closes the endpoint and shuts the module down (it saves what changed); also after a start that failed.
    /// </summary>
    public void ShutDown()
    {
      s_Logger.Info("CmUserServiceHost: shutdown started");
      if (m_Endpoint != null)
      {
        m_Endpoint.Close();
        m_Endpoint = null;
      }

      if (m_Module != null)
      {
        CmUserServiceImplementation.Module = null;
        m_Module.ShutDown();
        m_Module = null;
      }

      ReleaseLock();
      s_Logger.Info("CmUserServiceHost: shutdown finished");
    }
  }
}
