/*
 * Contract the unavailability presenter uses to drive its editor: it pushes the server time zone,
 * schedule values, errors and edit mode, shows switch-off warnings, and asks the user whether to
 * edit during active downtime.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
   public interface IUnavailabilityView
   {
      void SetServerTimeZoneInfo(System.TimeZoneInfo dataVaultServerTimeZoneInfo);

      void SetErrorMessage(System.Exception innerException);

      void SetDowntimeMode(DowntimeModeParams downtimeModeParams);

      void SetDowntimeValues(Common.DataVaultUnavailability.UnavailabilitySchedule unavailabilitySchedule, System.TimeZoneInfo dataVaultServerTimeZoneInfo);

      void PresentWarningToSwitchOffDowntime(string warningMessage);

      /// <summary>
      /// The presenter asks this only when the loaded schedule is active right now and the load is
      /// not a reload after saving or discarding.
      /// </summary>
      bool DoesUserWantToChangeDuringDowntime();

      void SetServerTimeToolTip(System.TimeZoneInfo dataVaultServerTimeZoneInfo, System.DateTime downTimeFromServer, 
		 System.TimeSpan downTimeToServer, IEnumerable<System.DayOfWeek> unavailabilityScheduleDays);
   }
}
