using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// This class provides extension methods for the IAdminConsolePlugin interface.
  /// </summary>
  public static class IAdminConsolePlugin_Extensions
  {
    /// <summary>
    /// Determine the plugin path of a plugin.
    /// </summary>
    /// <param name="plugin">The <see cref="IAdminConsolePlugin"/> instance.</param>
    /// <returns>The plugin path.</returns>
    public static IAdminConsolePlugin[] GetPluginPath(this IAdminConsolePlugin plugin)
    {
      // An extension method can be called on a null reference, so this mimics the exception an
      // instance call would throw.
      if (plugin == null)
        throw new NullReferenceException();

      List<IAdminConsolePlugin> path = new List<IAdminConsolePlugin>();

      // Walks up through Parent links; a cycle in the parent chain would never end.
      while (plugin != null)
      {
        path.Add(plugin);
        plugin = plugin.Parent;
      }

      // Collected leaf first, so reversing gives root first; for a leaf C under B under root A the
      // result is [A, B, C].
      path.Reverse();

      return path.ToArray();
    }
  }
}
