/*
 * Runs the detector's batch and run preflight checks and reports problems as audit messages. At
 * batch begin it checks the qualification and service due dates and the lamp counters, then takes
 * a snapshot of the lamp states and the four channel wavelengths into m_trackedProperties. Each
 * standalone program and each sample then advances that snapshot step by step, in batch order, so
 * every lamp check sees the state left by the entries before it. The snapshot is dropped at batch
 * end. At the end of each run's preflight, lamp-off steps that come after an acquisition start are
 * flagged, and the ready, lamp and mode checks run when acquisition is on.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;

// PLEASE DO NOT DELETE method declarations even when they are not used.
// This is required by the framework which provides default implementations.

namespace Mivotor.VWD3000
{
  internal partial class VWD3000_Main
  {

    internal void On_BatchPreflightBegin(BatchPreflightEventArgs args)
    {
      // The BatchPreflightBegin_<x> methods are evaluated by the framework filling
      // the PreflightItems collection with objects implementing the IPreflightItem interface.

      BatchPreflightBegin_Q(args);
      // Service is checked after qualification. Each routine returns early without affecting the
      // other, so a disabled or empty qualification date does not skip the service check.
      BatchPreflightBegin_S(args);
      if (Driver.Cfg.IsUVLampConfigured())
      {
        // Operation time counts upward, so the "up" variant warns once the time rises past the
        // warning or limit value. Each lamp is checked only when it is configured.
        BatchPreflightBegin_C_up(args, "UVLampOperationTime", m_prop_UVLampOperationTime, m_prop_UVLampOperationTimeWarning, m_prop_UVLampOperationTimeLimit, "UV lamp");
      }
      if (Driver.Cfg.IsVISLampConfigured())
      {
        BatchPreflightBegin_C_up(args, "VISLampOperationTime", m_prop_VISLampOperationTime, m_prop_VISLampOperationTimeWarning, m_prop_VISLampOperationTimeLimit, "VIS lamp");
      }
      if (Driver.Cfg.IsUVLampConfigured())
      {
        // Relative intensity falls as a lamp ages, so the "dn" variant warns once the value drops
        // below the warning or limit value.
        BatchPreflightBegin_C_dn(args, "UVRelIntensity", m_prop_UVRelIntensity, m_prop_UVRelIntensityWarning, m_prop_UVRelIntensityLimit, "UV lamp");
      }
      if (Driver.Cfg.IsVISLampConfigured())
      {
        BatchPreflightBegin_C_dn(args, "VISRelIntensity", m_prop_VISRelIntensity, m_prop_VISRelIntensityWarning, m_prop_VISRelIntensityLimit, "VIS lamp");
      }

      // initialize/update the property tracking data
      StartPropertyTracking();

      // tell the framework we want BatchPreflightUpdate calls
      args.BatchPreflight.UpdatesWanted = true;
    }


    /// <summary>
    /// Rebuilds the snapshot from the live property values. The batch-entry handlers then overwrite
    /// it entry by entry, so it must run before any of them.
    /// </summary>
    internal void StartPropertyTracking()
    {
      // initialize our structure holding info about certain properties
      m_trackedProperties = new TrackedProperties();
      m_trackedProperties.uvLampState = m_prop_UVLamp.Value;
      m_trackedProperties.visLampState = m_prop_VISLamp.Value;
      // There are four slots, indexed by channel number. A channel for which Channel returns null
      // keeps a null slot, and that null is passed on to CheckLamps unchanged.
      m_trackedProperties.twoDWavelength = new double?[4];
      for(uint chan=0; chan < 4; chan++)
      {
        var uvChannel = m_driver.Channel(chan);
        if(uvChannel != null) 
        {
          m_trackedProperties.twoDWavelength[chan] = uvChannel.Wavelength;
        }
      }
    }


    private void Device_OnBatchPreflightEmergencyProgram(BatchEntryPreflightEventArgs args)
    {
    }


    private void Device_OnBatchPreflightPowerFailureProgram(BatchEntryPreflightEventArgs args)
    {
    }


    /// <summary>
    /// Nothing is checked here. The program only advances the snapshot to the state it leaves
    /// behind, so later samples are checked against that state.
    /// </summary>
    private void Device_OnBatchPreflightStandAloneProgram(BatchEntryPreflightEventArgs args)
    {
      // This method is called for each stand alone program as it enters the batch (similar to 
      // OnBatchPreflightSample)

      if(m_trackedProperties != null)
      {
        // Find the lamp state at the end of the program
        int? lampState = GetPropertyStateAtPgmEnd( args.BatchEntryPreflight.RunContext, m_prop_UVLamp);
        // A null result means the program never assigns the lamp, so the earlier state carries
        // over.
        if (lampState != null) m_trackedProperties.uvLampState = (int) lampState;

        lampState = GetPropertyStateAtPgmEnd( args.BatchEntryPreflight.RunContext, m_prop_VISLamp);
        if (lampState != null) m_trackedProperties.visLampState = (int) lampState;

        // Find the 2D Channel wavelengths at the end of the program
        for(uint chan=0; chan < 4; chan++)
        {
          var uvChannel = m_driver.Channel(chan);
          if(uvChannel != null) 
          {
            double? wl = GetPropertyStateAtPgmEnd( args.BatchEntryPreflight.RunContext, uvChannel.PropWavelength);
            if (wl != null) m_trackedProperties.twoDWavelength[chan] = (double) wl;
          }
        }
      }
    }


    /// <summary>
    /// Walks the sample's steps in order and updates the snapshot as assignments are met. It calls
    /// CheckLamps after each relevant step so the check sees the state at that point. It relies on
    /// m_trackedProperties having been created at batch begin.
    /// </summary>
    private void Device_OnBatchPreflightSample(SamplePreflightEventArgs args)
    {
      // This method is called for each sample as it enters the batch

      bool[] wavelChanging = new bool[4]; 
      var rc = args.SamplePreflight.RunContext;

      foreach (IProgramStep step in rc.ProgramSteps)
      {
        // Check for Acquisition.
        var cmdStep = step as ICommandStep;
        // A step whose command is the acquisition-on command of one channel's device marks that
        // channel and triggers a check. Nothing happens here for property steps, because cmdStep
        // is null for them.
        for (uint chan=0; chan < 4; chan++)
        {
          VWD3000_UvChannel uvChannel = m_driver.Channel(chan);
          if(  uvChannel != null
            && cmdStep != null
            && cmdStep.Command == uvChannel.Device.AcquisitionOnCommand
            )
          {
            wavelChanging[chan] = true;
            CheckLamps(rc, m_trackedProperties.uvLampState, m_trackedProperties.visLampState, m_trackedProperties.twoDWavelength, wavelChanging);
          }
        }

        // Check for UV Lamp Type State Change
        IPropertyAssignmentStep pstep = step as IPropertyAssignmentStep;
        // Lamp assignments update the snapshot before CheckLamps runs, so the check uses the new
        // lamp state together with the wavelengths tracked so far.
        if(pstep != null && pstep.Value.Property == m_prop_UVLamp)
        {
          var val = pstep.Value as IIntPropertyValue;
          if(val != null)
          {
            if(val.Value == null)
            {
              // (can this ever happen?- in case it does cover it!)
              Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
            }
            else
            {
              m_trackedProperties.uvLampState = val.Value;
              CheckLamps(rc, m_trackedProperties.uvLampState, m_trackedProperties.visLampState, m_trackedProperties.twoDWavelength, wavelChanging);
            }
          }
        }

        // Check for VIS Lamp Type State Change
        if(pstep != null && pstep.Value.Property == m_prop_VISLamp)
        {
          var val = pstep.Value as IIntPropertyValue;
          if(val != null)
          {
            if(val.Value == null)
            {
              // (can this ever happen?- in case it does cover it!)
              Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
            }
            else
            {
              m_trackedProperties.visLampState = val.Value;
              CheckLamps(rc, m_trackedProperties.uvLampState, m_trackedProperties.visLampState, m_trackedProperties.twoDWavelength, wavelChanging);
            }
          }
        }

        // Check for Wavelength Change
        for (uint chan=0; chan < 4; chan++)
        {
          VWD3000_UvChannel uvChannel = m_driver.Channel(chan);
          // Only the channel whose wavelength property is assigned is updated. A null value leaves
          // the old wavelength and produces the same audit warning as for the lamps.
          if(uvChannel != null && pstep != null && pstep.Value.Property == uvChannel.PropWavelength)
          {
            var val = pstep.Value as IDoublePropertyValue;
            if(val != null)
            {
              if(val.Value == null)
              {
                // (can this ever happen?- in case it does cover it!)
                Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
              }
              else
              {
                m_trackedProperties.twoDWavelength[chan] = (double) val.Value;
                CheckLamps(rc, m_trackedProperties.uvLampState, m_trackedProperties.visLampState, m_trackedProperties.twoDWavelength, wavelChanging);
              }
            }
          }
        }
      }
    }


    /// <summary>
    /// Scans all steps and keeps the value of the last assignment to prop, so the final assignment
    /// wins. It returns null when no step assigns prop. An assignment whose value is null also
    /// resets the result to null, even if an earlier step set a value.
    /// </summary>
    private int? GetPropertyStateAtPgmEnd(IRunContext rc, IIntProperty prop)
    {
      int? intVal = null;

      foreach (IProgramStep step in rc.ProgramSteps)
      {
        // Check for State Changes.
        var pstep = step as IPropertyAssignmentStep;
        if(pstep != null && pstep.Value.Property == prop)
        {
          var val = pstep.Value as IIntPropertyValue;
          if(val != null)
          {
            intVal = val.Value;
          }
        }
      }
      return intVal;
    }


    /// <summary>
    /// Same scan as the int overload, for double properties such as channel wavelengths.
    /// </summary>
    private double? GetPropertyStateAtPgmEnd(IRunContext rc, IDoubleProperty prop)
    {
      double? dblVal = null;

      foreach (IProgramStep step in rc.ProgramSteps)
      {
        // Check for State Changes.
        var pstep = step as IPropertyAssignmentStep;
        if(pstep != null && pstep.Value.Property == prop)
        {
          var val = pstep.Value as IDoublePropertyValue;
          if(val != null)
          {
            dblVal = val.Value;
          }
        }
      }
      return dblVal;
    }


    private void On_BatchPreflightEnd(BatchPreflightEventArgs args)
    {
      // Clearing the snapshot makes the standalone-program handler skip its update until the next
      // batch begins.
      m_trackedProperties = null;
    }

    /// <summary>
    /// Day arithmetic for the qualification interval. Example with last = 100, interval = 30, grace
    /// = 5 and warning = 7: at now = 136 the grace period is past (136 &gt; 135), which is an
    /// error, or only a warning when overriding is allowed. At now = 132 it is overdue with 135 −
    /// 132 = 3 grace days left. At now = 125 it is inside the warning window (125 &gt; 123) with
    /// 130 − 125 = 5 days left. At now = 120 nothing is reported.
    /// </summary>
    internal void BatchPreflightBegin_Q(BatchPreflightEventArgs args)
    {
      if (Driver.Is670OrLess)
        return;

      // An empty last-qualification date stops the check before any date is parsed.
      if (string.IsNullOrEmpty(m_prop_LastQualificationDate.Value))
        return;

      int nowAsDays = NowAsDays();
      int lastAsDays = IsoAsDays(m_prop_LastQualificationDate.Value);
      // nextDate is worked out before the interval-zero test, so it is computed even when the
      // check is disabled.
      string nextDate = DaysAsString(lastAsDays + m_prop_QualificationInterval.Value);

      if (m_prop_QualificationInterval.Value == 0) { 
        // the interval for qualification is disabled ==> do nothing
        return;
      } else if (nowAsDays  > (lastAsDays + m_prop_QualificationInterval.Value + m_prop_QualificationGracePeriod.Value)) {
        // expired interval ==> audit warning or error
        if (BatchPreflight_MayOverrideQualification(args))
        {
          string conditionExceeded = string.Format(CultureInfo.CurrentCulture, Resources.predperf_qual_interval_expired_privilege, nextDate);
          Device.AuditMessage(AuditLevel.Warning, conditionExceeded);
        }
        else
        {
          string conditionExceeded = string.Format(CultureInfo.CurrentCulture, Resources.predperf_qual_interval_expired, nextDate);
          Device.AuditMessage(AuditLevel.Error, conditionExceeded);
        }
      } else if (nowAsDays > (lastAsDays + m_prop_QualificationInterval.Value)) {
        // overdue interval ==> audit warning message
        string overdue = string.Format(CultureInfo.CurrentCulture, Resources.predperf_qual_interval_grace, nextDate, lastAsDays + m_prop_QualificationInterval.Value + m_prop_QualificationGracePeriod.Value - nowAsDays);
        Device.AuditMessage(AuditLevel.Warning, overdue);
      } else if (nowAsDays > (lastAsDays + m_prop_QualificationInterval.Value - m_prop_QualificationWarningPeriod.Value)) {
        // within warning time ==> audit warning message      
        string warning = string.Format(CultureInfo.CurrentCulture, Resources.predperf_qual_interval_warn, (lastAsDays + m_prop_QualificationInterval.Value) - nowAsDays, nextDate);
        Device.AuditMessage(AuditLevel.Warning, warning);
      } 
    }


    /// <summary>
    /// Works like the qualification check but has no grace period, so passing last + interval is at
    /// once the expired warning. Example with last = 200, interval = 90 and warning = 14: now = 291
    /// is expired; now = 280 is past 276 and warns with 10 days left. Only warning-level messages
    /// are produced here.
    /// </summary>
    internal void BatchPreflightBegin_S(BatchPreflightEventArgs args)
    {
      if (Driver.Is670OrLess)
        return;

      if (string.IsNullOrEmpty(m_prop_LastServiceDate.Value))
        return;

      int nowAsDays = NowAsDays();
      int lastAsDays = IsoAsDays(m_prop_LastServiceDate.Value);
      string nextDate = DaysAsString(lastAsDays + m_prop_ServiceInterval.Value);

      if (m_prop_ServiceInterval.Value == 0)
      {
        // the interval for service is disabled ==> do nothing
        return;
      }
      else if (nowAsDays > (lastAsDays + m_prop_ServiceInterval.Value))
      {
        // expired interval ==> audit warning message
        string conditionExceeded = string.Format(CultureInfo.CurrentCulture, Resources.predperf_service_interval_expired, nextDate);
        Device.AuditMessage(AuditLevel.Warning, conditionExceeded);
      }
      else if (nowAsDays > (lastAsDays + m_prop_ServiceInterval.Value - m_prop_ServiceWarningPeriod.Value))
      {
        // within warning time ==> audit warning message      
        string warning = string.Format(CultureInfo.CurrentCulture, Resources.predperf_service_interval_warn, (lastAsDays + m_prop_ServiceInterval.Value) - nowAsDays, nextDate);
        Device.AuditMessage(AuditLevel.Warning, warning);
      }
    }




    /// <summary>
    /// The warning and limit properties may be double or int, or neither, which leaves the value
    /// null. An int value is widened to double so all three values can be compared.
    /// </summary>
    internal void BatchPreflightBegin_C_up(BatchPreflightEventArgs args, string name, IDoubleProperty propActual, IProperty propWarning, IProperty propLimit, string part)
    {
      if (Driver.Is670OrLess)
        return;

      double? _actual = null;
      if(propActual != null)
      {
        _actual = propActual.Value;
      }

      double? _warning = null;
      var dpw = propWarning as IDoubleProperty;
      if (dpw != null)
      {
        _warning = dpw.Value;
      }
      var intw = propWarning as IIntProperty;
      if(intw != null) 
      {
        int? int_Warning = intw.Value;
        _warning = int_Warning == null ? null : (double)int_Warning;
      }

      double? _limit = null;
      var dpl = propLimit as IDoubleProperty;
      if (dpl != null)
      {
        _limit = dpl.Value;
      }
      var intl = propLimit as IIntProperty;
      if(intl != null) 
      {
        int? int_Limit = intl.Value;
        _limit = int_Limit == null ? null : (double)int_Limit;
      }

      // Under lifted nullable rules, null != 0 is true, so this test only excludes a limit of
      // exactly zero, which turns the limit check off. When actual or limit is null, the
      // comparison inside is false and no message is made.
      if(  _limit != 0 || _limit == null)
      {
        if(_actual > _limit && _actual != null && _limit != null)
        {
          // Limit exceeded - audit warning message
          string condition = string.Format(CultureInfo.CurrentCulture, Resources.predperf_counter_limit, name, _actual, _limit, part);
          Device.AuditMessage(AuditLevel.Warning, condition);
          // Returning here means that exceeding the limit gives only the limit message, never the
          // weaker warning as well.
          return;
        }
      }

      // The warning is skipped when either the warning or the limit is zero, so a zero limit
      // silences both levels.
      if(_warning != 0 || _warning == null)
      {
        if(_limit != 0 || _limit == null)
        {
          if(_actual > _warning && _actual != null && _warning != null)
          {
            // Warning - audit warining message
            string warning = string.Format(CultureInfo.CurrentCulture, Resources.predperf_counter_warn, name, _actual, _limit, part);
            Device.AuditMessage(AuditLevel.Important, warning);
            return;
          }
        }
      }
    }


    /// <summary>
    /// Mirror of the "up" check with the comparisons reversed: values below the limit or the
    /// warning are reported.
    /// </summary>
    internal void BatchPreflightBegin_C_dn(BatchPreflightEventArgs args, string name, IDoubleProperty propActual, IProperty propWarning, IProperty propLimit, string part)
    {
      if (Driver.Is670OrLess)
        return;

      double? _actual = null;
      if(propActual != null)
      {
        _actual = propActual.Value;
      }

      // Average has not been determined yet 
      if(_actual == -1) return;

      double? _warning = null;
      var dpw = propWarning as IDoubleProperty;
      if (dpw != null)
      {
        _warning = dpw.Value;
      }
      var intw = propWarning as IIntProperty;
      if(intw != null) 
      {
        int? int_Warning = intw.Value;
        _warning = int_Warning == null ? null : (double)int_Warning;
      }

      double? _limit = null;
      var dpl = propLimit as IDoubleProperty;
      if (dpl != null)
      {
        _limit = dpl.Value;
      }
      var intl = propLimit as IIntProperty;
      if(intl != null) 
      {
        int? int_Limit = intl.Value;
        _limit = int_Limit == null ? null : (double)int_Limit;
      }

      if(  _limit != 0 || _limit == null)
      {
        // Example: with limit = 20 and warning = 30, actual = 15 gives the limit message and
        // actual = 25 gives only the warning.
        if(_actual < _limit && _actual != null && _limit != null)
        {
          // Limit exceeded - audit warning message
          string condition = string.Format(CultureInfo.CurrentCulture, Resources.predperf_counter_dn_limit, name, _actual, _limit, part);
          Device.AuditMessage(AuditLevel.Warning, condition);
          return;
        }
      }

      if(_warning != 0 || _warning == null)
      {
        if(_limit != 0 || _limit == null)
        {
          if(_actual < _warning && _actual != null && _warning != null)
          {
            // Warning - audit warining message
            string warning = string.Format(CultureInfo.CurrentCulture, Resources.predperf_counter_dn_warn, name, _actual, _limit, part);
            Device.AuditMessage(AuditLevel.Important, warning);
            return;
          }
        }
      }
    }


    /// <summary>
    /// The acquisition termination check runs for every preflight. The other checks run only when
    /// some acquisition is switched on. The lamp state check also needs a pre-execution check, and
    /// multi or single mode is chosen by how many acquisitions are on.
    /// </summary>
    internal void On_PreflightEnd(PreflightEventArgs e)
    {
      CheckPotentialAcqTermination(e);

      if(PreflightHasAnyAcqOn(e))
      {
        CheckDeviceReady(e);
        if(e.RunContext.IsPreExecCheck)
        {
          CheckLampState(e);
        }
        if(PreflightHasMultiAcqOn(e))
        {
          CheckMultiMode(e);
        }
        else
        {
          CheckSingleMode(e);
        }
      }
    }
    
    /// <summary>
    /// Flags steps that assign the value 0 to a lamp while acquisition is active, using a different
    /// message for samples than for other run contexts.
    /// </summary>
    private void CheckPotentialAcqTermination(PreflightEventArgs e)
    {
      var tracker = new PreflightTracker(e.RunContext);

      // check whether we have to terminate the acquisition
      bool haveAcq = tracker.PreconditionValue(m_prop_acqState) != 0 ? true : false;

      if(e.RunContext.IsSample)
      {
        // only inserted programs have acq on, so we must not terminate the existing acq on such samples
        haveAcq = false; 
      }

      // basically terminate the acq if there has been an Acq or we are in acq already... but only if we are still in ready check phase
      if(e.RunContext.IsReadyCheck && !e.RunContext.IsEmergency)
      {
        // Steps are scanned in order, and haveAcq only ever turns true. A lamp assignment that
        // comes before the first "AcqOn" command in a sample is therefore not flagged, while every
        // one after it is.
        foreach (IProgramStep step in e.RunContext.ProgramSteps)
        {
          var cmdinx = step as ICommandStep;
          if(cmdinx != null && cmdinx.Command.Name == "AcqOn")
          {
            haveAcq = true;
          }
          var pstep = step as IPropertyAssignmentStep;
          if(pstep != null && pstep.Property == m_prop_UVLamp)
          {
            IPropertyValue val = pstep.Value;
            var iVal = val as IIntPropertyValue;
            if(haveAcq)
			{
          
              if(iVal.Value == 0)
              {
                if(e.RunContext.IsSample)
                {
                  Device.AuditMessage(AuditLevel.Error, Resources.turn_off_UV_acquisition_pgm);
                }
                else
                {
                  Device.AuditMessage(AuditLevel.Error, Resources.turn_off_UV_acquisition);
                }
              }
            }
          }
          if(pstep != null && pstep.Property == m_prop_VISLamp)
          {
            IPropertyValue val = pstep.Value;
            var iVal = val as IIntPropertyValue;
            if(haveAcq)
			{
          
              if(iVal.Value == 0)
              {
                if(e.RunContext.IsSample)
                {
                  Device.AuditMessage(AuditLevel.Error, Resources.turn_off_VIS_acquisition_pgm);
                }
                else
                {
                  Device.AuditMessage(AuditLevel.Error, Resources.turn_off_VIS_acquisition);
                }
              }
            }
          }
        }
      }
    }
  }
}
