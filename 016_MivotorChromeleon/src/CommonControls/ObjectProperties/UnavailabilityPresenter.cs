/*
 * Mediates between a downtime schedule editor view and an info model that connects to a data vault
 * and loads and saves its unavailability schedule. Load connects the model, and Initialize copies
 * the server schedule and time zone into the view and starts an undo history seeded with that
 * schedule. Each Apply method builds a new schedule from the current one with one part changed and
 * passes it to Assign, which records the change in the history, updates view and model, and
 * refreshes the edit mode. Save and Discard act only while the history can be undone, and both
 * re-run Initialize after refreshing the model, which resets the history.
 */
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.GenericUndoRedo.Mementos;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ContainedObjectsProperties = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
   public sealed class UnavailabilityPresenter
   {
      /// <summary>
      /// Created by the constructor rather than supplied, so each presenter works with its own
      /// UnavailabilityInfoModel.
      /// </summary>
      private Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IUnavailabilityInfoModel m_InfoModel;

      private readonly IUnavailabilityView m_View;

      /// <summary>
      /// The schedule as currently edited; replaced by Initialize and by each Assign, and the value
      /// Save hands to the model.
      /// </summary>
      private Common.DataVaultUnavailability.UnavailabilitySchedule m_UserDefinedUnavailability;

      public UnavailabilityPresenter(IUnavailabilityView dataVaultUnavailabilityView)
      {
         if (dataVaultUnavailabilityView == null) throw new System.ArgumentNullException("dataVaultUnavailabilityView");
         m_View = dataVaultUnavailabilityView;
         m_InfoModel =  new UnavailabilityInfoModel();
      }

      public System.TimeZoneInfo DataVaultServerTimeZone { get; private set; }

      /// <summary>
      /// True only once Initialize has created History and at least one Assign has been recorded
      /// since; before Load, or after a first Load that failed, it stays false.
      /// </summary>
      public bool NeedsSaving
      {
         get
         {
            if (History == null) return false;
            return History.CanUndo;
         }
      }

      /// <summary>
      /// Created only in Initialize and seeded with the loaded schedule, so each successful load,
      /// save or discard starts it with no undo steps.
      /// </summary>
      private UndoRedoHistory<Common.DataVaultUnavailability.UnavailabilitySchedule> History { get; set; }

      /// <summary>
      /// Maps the always-up reason to a formatted resource text; the three unsupported-vault
      /// reasons share one template filled with a vault-type name, and any reason not listed yields
      /// an empty string.
      /// </summary>
      public static string CreateSwitchOffWarningMessage(DowntimeModeParams downtimeModeParams)
      {
         string switchOffReasonMessage = string.Empty;
         switch (downtimeModeParams.MustBeMustBeAlwaysUpReason)
         {
            case MustBeAlwaysUpReason.Cm6LegacyNotSupported:
               switchOffReasonMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ContainedObjectsProperties.Resources.SwitchDowntimeOffUnsupportedDataVault, ContainedObjectsProperties.Resources.LegacyDataVault);
               break;
            case MustBeAlwaysUpReason.PreventDataLoss:
               switchOffReasonMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ContainedObjectsProperties.Resources.SwitchDowntimeOffDataAcquisition);
               break;
            case MustBeAlwaysUpReason.SqlExpressServerNotSupported:
               switchOffReasonMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ContainedObjectsProperties.Resources.SwitchDowntimeOffUnsupportedDataVault, ContainedObjectsProperties.Resources.SqlExpressBasedDataVault);
               break;
            case MustBeAlwaysUpReason.XVaultNotSupported:
               switchOffReasonMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, ContainedObjectsProperties.Resources.SwitchDowntimeOffUnsupportedDataVault, ContainedObjectsProperties.Resources.XVault);
               break;
         }
         return switchOffReasonMessage;
      }

      public void ApplyAlwaysUp()
      {
         // No selected days means no downtime; the days-free placeholder starts now and lasts 3
         // hours.
         var changedData = GetChangedNoSelectedDays();
         Assign(changedData, null);
      }

      public void ApplyDaily()
      {
         Common.DataVaultUnavailability.UnavailabilitySchedule changedData =
            GetChangedSelectedDays(Enum.GetValues(typeof(System.DayOfWeek)));
         Assign(changedData, null);
      }

      public void ApplyDuration(System.TimeSpan duration)
      {
         System.Exception exception = null;
         // The invalid value is still assigned below; the exception only reaches the view as an
         // error alongside the edit mode.
         if (duration <= System.TimeSpan.Zero)
         {
            exception = new System.Exception(ContainedObjectsProperties.Resources.UnavailabilityDurationMustBeGreaterThanZero);
         }
         var changedData = GetChangedDuration(duration);
         // With all seven days selected the downtime must fit within a day; for example 25 hours
         // has Days 1, so this error replaces any earlier one.
         if (changedData.Days.Count() == 7)
         {
            if (duration.Hours > 23 || duration.Days > 0)
            {
               exception = new System.Exception(ContainedObjectsProperties.Resources.UnavailabilityDurationMustNotExceed24Hours);
            }
         }
         Assign(changedData, exception);
      }

      public void ApplySelectedDays(IEnumerable<DayOfWeek> selectedDays)
      {
         Common.DataVaultUnavailability.UnavailabilitySchedule changedData = GetChangedSelectedDays(selectedDays);
         Assign(changedData, null);
      }

      public void ApplyStartTime(TimeSpan startTime)
      {
         var changedData = GetChangedStartTime(startTime);
         Assign(changedData, null);
      }

      public void ApplyEndTime(TimeSpan endTime)
      {
         var changedData = GetChangedEndTime(endTime);
         Assign(changedData, null);
      }

      public void Discard()
      {
         // Nothing has changed since the last load, so there is nothing to throw away.
         if (!NeedsSaving) return;
         m_InfoModel.Refresh();
         // True suppresses the switch-off warning and the question about editing during downtime.
         Initialize(true);
      }

      public void Load(System.Uri dataVaultUrl)
      {
         if (null == dataVaultUrl) throw new System.ArgumentNullException("dataVaultUrl");

         // Passing false lets Initialize show the switch-off warning or ask whether to edit while
         // the vault is down.
         m_InfoModel.Connect(dataVaultUrl);
         Initialize(false);
      }

      public void Save()
      {
         if (!NeedsSaving) return;

         // On success the model is refreshed and re-initialized, which replaces History and so
         // clears NeedsSaving.
         if (m_InfoModel.Save(m_UserDefinedUnavailability))
         {
            m_InfoModel.Refresh();
            Initialize(true);
         }
         else
         {
            // A model exception propagates to the caller; otherwise only a required switch-off
            // shows a warning, and in each failure case History is kept so the edits stay pending.
            if (m_InfoModel.Exception != null) throw m_InfoModel.Exception;

            var downtimeModeParams = GetDownTimeModeParams(m_UserDefinedUnavailability, m_InfoModel.MustBeSwitchedOff, m_InfoModel.ReadOnly, m_InfoModel.MustBeAlwaysUpReason);
            if (m_InfoModel.MustBeSwitchedOff)
            {
               string warningMessage = CreateSwitchOffWarningMessage(downtimeModeParams);
               m_View.PresentWarningToSwitchOffDowntime(warningMessage);
            }
         }
      }

      /// <summary>
      /// Serves both always-up and the fallback when the model holds no schedule; the start is the
      /// local time of day at the moment of the call.
      /// </summary>
      private static Common.DataVaultUnavailability.UnavailabilitySchedule GetChangedNoSelectedDays()
      {
         List<System.DayOfWeek> noDays = new List<System.DayOfWeek>();
         return new Mivotor.Chromeleon.Common.DataVaultUnavailability.UnavailabilitySchedule(noDays,
            System.DateTime.Now.TimeOfDay,
            new System.TimeSpan(3, 0, 0));
      }

      private static DowntimeModeParams GetDownTimeModeParams(Common.DataVaultUnavailability.UnavailabilitySchedule changedData, 
         bool mustBeSwitchedOff, bool isReadOnly, MustBeAlwaysUpReason mustBeAlwaysUpReason)
      {
         var downtimeModeParams = new DowntimeModeParams(isReadOnly, mustBeSwitchedOff, changedData, mustBeAlwaysUpReason);
         return downtimeModeParams;
      }

      private void Assign(Common.DataVaultUnavailability.UnavailabilitySchedule changedData, System.Exception exception)
      {
         // The memento takes the previous schedule, so it must be built before
         // m_UserDefinedUnavailability is overwritten; History exists only after Initialize, so
         // Apply methods need a prior Load.
         var alwaysUpDesired = new ChangeUnvailabilitySchedule(m_UserDefinedUnavailability, changedData);
         History.Do(alwaysUpDesired);

         m_UserDefinedUnavailability = changedData;
         m_View.SetDowntimeValues(changedData, DataVaultServerTimeZone);
         m_InfoModel.Assign(m_UserDefinedUnavailability);
         // Runs last so the mode is built from the model after it has received the new schedule.
         SetEditMode(exception);
      }

	  public void SetEditMode(System.Exception exception) 
	  {
		// Reads the schedule back from the model, not from m_UserDefinedUnavailability.
		var downtimeModeParams = GetDownTimeModeParams(m_InfoModel.Unavailability, m_InfoModel.MustBeSwitchedOff, 
			m_InfoModel.ReadOnly, m_InfoModel.MustBeAlwaysUpReason);
		// Without an exception the view gets no error call and the parameters carry none.
		if (exception != null)
		{
		  m_View.SetErrorMessage(exception);
		  downtimeModeParams.Exception = exception;
		}
		m_View.SetDowntimeMode(downtimeModeParams);
	  }

	  private bool CanBeEditDuringDowntime(Common.DataVaultUnavailability.UnavailabilitySchedule unavailabilitySchedule, bool isLoadingAfterSaving)
      {
         bool isCurrentlyDown = unavailabilitySchedule.IsCurrentlyDown(System.DateTime.Now);

         // Because of short-circuit order the user is asked only when the schedule is active now
         // and this is not a reload after saving.
         return !isCurrentlyDown || isLoadingAfterSaving || m_View.DoesUserWantToChangeDuringDowntime();
      }

      /// <summary>
      /// This and the following builders copy the current schedule and replace only one part of it.
      /// </summary>
      private Common.DataVaultUnavailability.UnavailabilitySchedule GetChangedDuration(TimeSpan duration)
      {
         return new Common.DataVaultUnavailability.UnavailabilitySchedule(m_UserDefinedUnavailability.Days, 
            m_UserDefinedUnavailability.StartTime, duration);
      }

      private Common.DataVaultUnavailability.UnavailabilitySchedule GetChangedSelectedDays(IEnumerable<DayOfWeek> selectedDays)
      {
         return new Common.DataVaultUnavailability.UnavailabilitySchedule(selectedDays, m_UserDefinedUnavailability.StartTime,
            m_UserDefinedUnavailability.Duration);
      }

      private Common.DataVaultUnavailability.UnavailabilitySchedule GetChangedSelectedDays(IEnumerable selectedDays)
      {
         // Cast throws InvalidCastException for any element that is not a DayOfWeek; ToList takes
         // a snapshot of the values.
         IList<DayOfWeek> changedSelectedDays = selectedDays.Cast<DayOfWeek>().ToList();
         return new Common.DataVaultUnavailability.UnavailabilitySchedule(changedSelectedDays, m_UserDefinedUnavailability.StartTime,
            m_UserDefinedUnavailability.Duration);

      }

      private Common.DataVaultUnavailability.UnavailabilitySchedule GetChangedStartTime(TimeSpan startTime)
      {
         return new Common.DataVaultUnavailability.UnavailabilitySchedule(m_UserDefinedUnavailability.Days, startTime, m_UserDefinedUnavailability.Duration);
      }

      private Common.DataVaultUnavailability.UnavailabilitySchedule GetChangedEndTime(TimeSpan endTime)
      {
         var startTime = m_UserDefinedUnavailability.StartTime;
         var duration = endTime - startTime;
         // An end before the start wraps past midnight. For example, start 22:00 and end 02:00
         // gives 4 hours. An end equal to the start becomes 00:00:01.
         if (duration < TimeSpan.Zero)
         {
            duration = duration + TimeSpan.FromDays(1);
         }
         if (duration <= TimeSpan.Zero)
         {
            duration = new TimeSpan(0, 0, 1);
         }
         return new Common.DataVaultUnavailability.UnavailabilitySchedule(m_UserDefinedUnavailability.Days, startTime, duration);
      }
     
      private void Initialize(bool isLoadingAfterSave)
      {
         // On error the view shows it and everything else, History included, is left as it was.
         if (m_InfoModel.Exception != null)
         {
            m_View.SetErrorMessage(m_InfoModel.Exception);
            return;
         }

         DataVaultServerTimeZone = m_InfoModel.TimeZone;
         // A missing server schedule falls back to the empty always-up placeholder.
         m_UserDefinedUnavailability = m_InfoModel.Unavailability ?? GetChangedNoSelectedDays();
         if (m_UserDefinedUnavailability == null) return;
         // A fresh history makes the loaded schedule the baseline, so NeedsSaving becomes false.
         History = new UndoRedoHistory<Common.DataVaultUnavailability.UnavailabilitySchedule>(m_UserDefinedUnavailability);

         m_View.SetDowntimeValues(m_UserDefinedUnavailability, DataVaultServerTimeZone);
         var downtimeModeParams = GetDownTimeModeParams(m_UserDefinedUnavailability, m_InfoModel.MustBeSwitchedOff, m_InfoModel.ReadOnly, m_InfoModel.MustBeAlwaysUpReason);
         if (m_InfoModel.MustBeSwitchedOff)
         {
            // After a save or discard the warning is not repeated.
            if (!isLoadingAfterSave)
            {
               string warningMessage = CreateSwitchOffWarningMessage(downtimeModeParams);
               m_View.PresentWarningToSwitchOffDowntime(warningMessage);
            }
         }
         else if (m_InfoModel.ReadOnly == false && !CanBeEditDuringDowntime(m_UserDefinedUnavailability, isLoadingAfterSave))
         {
            // A writable vault whose schedule is active now, with the user declining to edit, gets
            // parameters rebuilt as read-only, locking the editor; this check is skipped when a
            // switch-off is required.
            downtimeModeParams = GetDownTimeModeParams(m_UserDefinedUnavailability, m_InfoModel.MustBeSwitchedOff, true, m_InfoModel.MustBeAlwaysUpReason);
         }
         m_View.SetDowntimeMode(downtimeModeParams);
      }
   }
}
