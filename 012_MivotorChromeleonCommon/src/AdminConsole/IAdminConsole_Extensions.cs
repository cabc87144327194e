using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.Common.AdminConsole
{
  /// <summary>
  /// This class provides extensions methods for the IAdminConsole interface.
  /// </summary>
  public static class IAdminConsole_Extensions
  {
    /// <summary>
    /// Call the help manager to show a display request.
    /// </summary>
    /// <param name="adminConsole">The <see cref="IAdminConsole"/> instance.</param>
    /// <param name="control">The helping control.</param>
    /// <param name="topic">THe help topic.</param>
    public static void ShowHelp(this IAdminConsole adminConsole, Control control, HelpTopicId topic)
    {
      // An extension method can be called on a null reference, so this mimics the exception an
      // instance call would throw.
      if (adminConsole == null)
        throw new NullReferenceException();

      // Without a help manager, help requests are silently ignored.
      if (adminConsole.HelpManager == null)
      {
        return;
      }

      // An unknown topic falls back to the help index instead of a specific topic.
      if (topic == HelpTopicId.None)
      {
        adminConsole.HelpManager.DisplayIndex(control);
      }
      else
      {
        adminConsole.HelpManager.DisplayTopicId(control, topic);
      }
    }
  }
}
