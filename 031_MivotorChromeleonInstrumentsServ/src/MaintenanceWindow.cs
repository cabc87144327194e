/*
 * Answers maintenance-window questions for the instruments server from the window settings cached
 * by DiscoveryAccess. Each member reads that cache anew, and the class keeps no state of its own.
 * With no cached settings, the checks report false and GetErrorMessage returns its template
 * unchanged; otherwise the XML is parsed into MaintenanceWindowSettings, whose start and end are
 * formatted into messages.
 */
using System;
using Mivotor.Chromeleon.Discovery.Client;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Instruments.Server
{
  class MaintenanceWindow
  {
    internal static bool IsUnderMaintenance
    {
      get
      {
        XElement maintenanceWindowSettings = DiscoveryAccess.GetMaintenanceWindowCachedSettings();
        // The state is taken from the raw XML through MaintenanceWindowService, not from parsed
        // settings, so no IsDefined check applies here.
        return null != maintenanceWindowSettings
            && MaintenanceState.UnderMaintenance == MaintenanceWindowService.GetState(maintenanceWindowSettings);
      }
    }

    /// <summary>
    /// Returns true only for a defined window whose enforcement option is StopAfterSequence, and
    /// only then overwrites errorMessage; otherwise the caller's value is left as it was.
    /// </summary>
    internal static bool IsStopAfterSequence(ref string errorMessage)
    {
       XElement maintenanceWindowSettings = DiscoveryAccess.GetMaintenanceWindowCachedSettings();
        if (maintenanceWindowSettings == null)
                return false;
        MaintenanceWindowSettings settings = MaintenanceWindowSettings.FromXml(maintenanceWindowSettings);
        if (settings != null && settings.IsDefined && settings.EnforcementOption == MaintenanceWindowEnforcementOption.StopAfterSequence)
        {
            errorMessage = MaintenanceWindowService.FormatMessageWithDates(Resources.ErrorMaintenanceWindowQueueStoppingAfterSequence, settings.Start, settings.End);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Follows the same pattern as IsStopAfterSequence, but for the StopAfterInjection option and
    /// its own message resource.
    /// </summary>
    internal static bool IsStopAfterInjection(ref string errorMessage)
    {
        XElement maintenanceWindowSettings = DiscoveryAccess.GetMaintenanceWindowCachedSettings();
        if (maintenanceWindowSettings == null)
            return false;
        MaintenanceWindowSettings settings = MaintenanceWindowSettings.FromXml(maintenanceWindowSettings);
        if(settings!=null && settings.IsDefined && settings.EnforcementOption == MaintenanceWindowEnforcementOption.StopAfterInjection)
        {
            errorMessage = MaintenanceWindowService.FormatMessageWithDates(Resources.ErrorMaintenanceWindowQueueStoppingAfterInjection, settings.Start, settings.End);
            return true;
        }
        return false;
    }

    internal static string GetErrorMessage(string template)
    {
      XElement maintenanceWindowSettings = DiscoveryAccess.GetMaintenanceWindowCachedSettings();
      if (maintenanceWindowSettings == null)
          return template;
      MaintenanceWindowSettings settings = MaintenanceWindowSettings.FromXml(maintenanceWindowSettings);
      // IsDefined is not tested here, so the dates of an undefined window are still formatted into
      // the template.
      if (settings == null)
          return template;
      return MaintenanceWindowService.FormatMessageWithDates(template, settings.Start, settings.End);
    }

    internal static bool IsStartWithinMaintenanceWindow(DateTimeOffset startTime)
    {
            XElement maintenanceWindowSettings = DiscoveryAccess.GetMaintenanceWindowCachedSettings();
            if (maintenanceWindowSettings == null)
                return false;
            MaintenanceWindowSettings settings = MaintenanceWindowSettings.FromXml(maintenanceWindowSettings);
            // Both bounds are inclusive: a start time equal to settings.Start or settings.End
            // counts as inside the window.
            return settings != null && settings.IsDefined && startTime >= settings.Start && startTime <= settings.End;
        }
  }
}
