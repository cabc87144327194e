/*
 * Background task that saves dirty user management data from the XML user module or the proxy
 * module, depending on which constructor was used.
 */
using System;
using Mivotor.Chromeleon.AdminServices.UserManagement.Proxy;
using Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks
{
  internal class SaveUserManagementDataBackgroundTask : IUserManagementBackgroundTask
  {
    private XmlCmUserModule m_Module;
    private ProxyModule m_Proxy;

    public SaveUserManagementDataBackgroundTask(XmlCmUserModule module)
    {
      m_Module = module;
    }

    public SaveUserManagementDataBackgroundTask(ProxyModule module)
    {
      m_Proxy = module;
    }
    

    /// <summary>
    /// Save errors are logged and swallowed, and the result is always true, so
    /// UserManagementBackgroundThread never drops this task and runs it again every cycle.
    /// </summary>
    public bool ExecuteTask()
    {
      if (m_Module != null)
      {
        try
        {
          m_Module.DoSaveDirtyData();
        }
        catch (Exception exc)
        {
          XmlCmUserModule.Log.Error("Error saving data.", exc);
        }
      }

      if (m_Proxy != null)
      {
        try
        {
          if (m_Module != null)
          {
            m_Module.DoSaveDirtyData();
          }
          m_Proxy.DoSaveDirtyData();
        }
        catch (Exception exc)
        {
          ProxyModule.Log.Error("Error saving data.", exc);
        }
      }
            
      return true;
    }

  }
}
