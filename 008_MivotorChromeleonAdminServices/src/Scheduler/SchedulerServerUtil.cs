using System;
using System.Globalization;

namespace Mivotor.Chromeleon.AdminServices.Scheduler
{
  /// <summary>
  /// Information about the scheduler server's process for its log and audit trail.
  /// </summary>
  internal static class SchedulerServerUtil
  {
    /// <summary>
    /// The user account the scheduler server runs under.
    /// </summary>
    public static string GetUserAccountSettings()
    {
      return string.Format(CultureInfo.InvariantCulture, "The scheduler service runs under the user account {0}\\{1}.",
        Environment.UserDomainName, Environment.UserName);
    }
  }
}
