using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// Provides access to Admin Console services.
  /// </summary>
  public static class AdminConsoleServices
  {
    private static object m_Lock = new object();
    private static Dictionary<Type, IAdminConsoleService> m_InstalledServices;

    /// <summary>
    /// Gets an <see cref="IAdminConsoleService"/> instance directly with specified type.
    /// </summary>
    /// <param name="serviceInstanceType">The service instance type to use.</param>
    /// <typeparam name="T">A <see cref="Type"/> of <see cref="IAdminConsoleService"/>.</typeparam>
    /// <returns>The <see cref="IAdminConsoleService"/> instance.</returns>
    public static T GetService<T>(Type serviceInstanceType) where T : IAdminConsoleService
    {
      if (serviceInstanceType == null)
        throw new ArgumentNullException("serviceInstanceType");

      // One lock covers lookup and creation, so each service type is created and started once.
      lock (m_Lock)
      {
        if (m_InstalledServices == null)
          m_InstalledServices = new Dictionary<Type, IAdminConsoleService>();
        else if (m_InstalledServices.ContainsKey(typeof(T)))
          return (T)m_InstalledServices[typeof(T)];

        // The instance type needs a public parameterless constructor and must be castable to T.
        T service = (T)Activator.CreateInstance(serviceInstanceType);
        service.StartUp();
        m_InstalledServices[typeof(T)] = service;
        return service;
      }
    }

    /// <summary>
    /// Gets an <see cref="IAdminConsoleService"/> instance.
    /// </summary>
    /// <typeparam name="T">A <see cref="Type"/> of <see cref="IAdminConsoleService"/>.</typeparam>
    /// <returns>The <see cref="IAdminConsoleService"/> instance.</returns>
    public static T GetService<T>() where T : IAdminConsoleService
    {
      return GetService<T>(typeof(T));
    }

    private static Dictionary<int, bool> s_UnlockAndClose;

    /// <summary>
    /// For internal use only.
    /// </summary>
    public static Dictionary<int, bool> UnlockAndClose
    {
      get
      {
        // Created lazily without a lock.
        if (s_UnlockAndClose == null)
          s_UnlockAndClose = new Dictionary<int, bool>();
        return s_UnlockAndClose;
      }
    }

    /// <summary>
    /// For internal use! 
    /// </summary>
    public static void ShutDown()
    {
      // Not taken under the lock; after shut down, the next GetService creates and starts fresh
      // instances.
      if (m_InstalledServices != null)
      {
        foreach (IAdminConsoleService service in m_InstalledServices.Values)
        {
          service.ShutDown();
        }
        m_InstalledServices = null;
      }
    }
  }
}
