/*
 * Handles the detector's property setters, service and qualification commands, run broadcasts and
 * preflight checks, and translates each into device requests sent through TaskSend or findings
 * reported through Device.AuditMessage. Setters that write performance limits or counters first
 * check the user's privilege. Writes that need service mode are wrapped in ServiceEnable and
 * ServiceDisable. Preflight handlers read tracked property values from a PreflightTracker and walk
 * the program steps in order, while the diagnostics command blocks on progress flags that must be
 * cleared on another thread. Static helpers convert between seconds or days counted from
 * 1970-01-01 and text.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
        #region Properties

        /// <summary>
        /// Sends the limit in service mode as the second field of a WCnt request. The value is
        /// multiplied by 4 and truncated toward zero by the int cast, so 2.6 becomes 10.4 and is
        /// sent as "V,,10". Without the privilege nothing is sent and an error is audited.
        /// </summary>
        private void On_VISLampOperationTimeLimit(SetPropertyEventArgs e)
        {
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
            {
                ServiceEnable();
                TaskSend("WCnt", "V,," + (int)(DoubleFromDoubleEventArgs(e) * 4));
                ServiceDisable();
            }
            else
                this.Device.AuditMessage(AuditLevel.Error, Resources.privilege_performance_limits);
        }

        /// <summary>
        /// LILim carries four comma-separated fields in the order UV warning, UV limit, VIS
        /// warning, VIS limit. This handler and the three below each fill only their own field and
        /// leave the others empty, so a UV warning of 50 is sent as "50,,,".
        /// </summary>
        private void On_UVRelIntensityWarning(SetPropertyEventArgs e)
        {
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
                TaskSend("LILim", "" + Int32FromIntEventArgs(e) + ",,,");
            else
                this.Device.AuditMessage(AuditLevel.Error, Resources.privilege_performance_limits);
        }

        /// <summary>
        /// Fills the second LILim field, so a value of 20 is sent as ",20,,".
        /// </summary>
        private void On_UVRelIntensityLimit(SetPropertyEventArgs e)
        {
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
                TaskSend("LILim", ","+ Int32FromIntEventArgs(e) + ",,");
            else
                this.Device.AuditMessage(AuditLevel.Error, Resources.privilege_performance_limits);
        }
        
        /// <summary>
        /// Fills the third LILim field, so a value of 30 is sent as ",,30,".
        /// </summary>
        private void On_VISRelIntensityWarning(SetPropertyEventArgs e)
        {
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
                TaskSend("LILim", ",," + Int32FromIntEventArgs(e) + ",");
            else
                this.Device.AuditMessage(AuditLevel.Error, Resources.privilege_performance_limits);
        }

        /// <summary>
        /// Fills the fourth LILim field, so a value of 10 is sent as ",,,10".
        /// </summary>
        private void On_VISRelIntensityLimit(SetPropertyEventArgs e)
        {
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
                TaskSend("LILim", ",,," + Int32FromIntEventArgs(e));
            else
                this.Device.AuditMessage(AuditLevel.Error, Resources.privilege_performance_limits);
        }

        #endregion

        #region Commands

        /// <summary>
        /// On_WRDM compares the integer "Which" parameter against these values and maps 0, 1 and 2
        /// to the WSPT arguments T, A and L.
        /// </summary>
        private enum WSPTPaneID
        {
            Temperatures = 0,
            Repository = 1,
            Cells = 2
        };

        /// <summary>
        /// Sets the WRD progress flag, enables service mode and requests WRD D. It returns without
        /// disabling service mode; the only ServiceDisable on the diagnostics path is at the end of
        /// On_WRDM.
        /// </summary>
        internal void On_WRDD(CommandEventArgs e)
        {
            m_WRDInProgress = true;
            ServiceEnable();

            TaskSend("WRD", "D");
        }

        internal void On_WRDM(CommandEventArgs e)
        {
            IIntParameterValue whichDiags = e.ParameterValue(m_cmd_WRDM.FindParameter("Which")) as IIntParameterValue;

            // All three flags are raised before the first request is sent. The loops below can
            // only end once something other than this method clears the flags.
            m_WRDInProgress = true;
            m_WSPTInProgress = true;
            m_WUPInProgress = true;
            TaskSend("WRD", "M");

            // Blocks the calling thread, polling once a second, until m_WRDInProgress becomes
            // false. Only after that is the WSPT request sent.
            while (m_WRDInProgress)
                Thread.Sleep(1000);

            int pane = (int)whichDiags.Value;
            // A "Which" value outside 0 to 2 matches no case, so no WSPT request is sent, but the
            // wait on m_WSPTInProgress below still runs.
            switch (pane)
            {
                case (int)WSPTPaneID.Temperatures: TaskSend("WSPT", "T"); break;
                case (int)WSPTPaneID.Repository: TaskSend("WSPT", "A"); break;
                case (int)WSPTPaneID.Cells: TaskSend("WSPT", "L"); break;
            }
            while (m_WSPTInProgress)
                Thread.Sleep(1000);

            ServiceDisable();

            // WUP is requested only when the configuration needs the emulator. m_WUPInProgress
            // stays set either way.
            if (this.Driver.Cfg.NeedsEmulator)
                TaskSend("WUP");
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Converts a count of seconds since 1970-01-01 into text. Null gives an empty string.
        /// Values below the seconds between 1970 and 2000 (946684800) are returned raw with a
        /// power-on prefix, so 120 gives "at power on time 120". Larger values are turned into
        /// ticks at 10,000,000 per second and formatted with the sortable "s" pattern, so 946684860
        /// gives "2000-01-01T00:01:00".
        /// </summary>
        static string TimeStampAsIsoDateTime(long? timestamp)
        {
            if (!timestamp.HasValue)
                return "";

            DateTime epoch = new DateTime(1970, 1, 1);
            DateTime hardwareEpoch = new DateTime(2000, 1, 1);
            TimeSpan epochOffset = hardwareEpoch.Subtract(epoch);
            long offsetSeconds = (long)epochOffset.TotalSeconds;
            if (timestamp < offsetSeconds)
                return "at power on time " + timestamp.Value.ToString(CultureInfo.InvariantCulture);
            else
            {
                TimeSpan secondsSinceEpoch = new TimeSpan(timestamp.Value * 10000000);
                DateTime t = epoch.Add(secondsSinceEpoch);
                return t.ToString("s", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Counts whole days from 1970-01-01 to the current UTC time. TimeSpan.Days drops the
        /// partial day, so a time of 12:00 on 1970-01-02 gives 1.
        /// </summary>
        static int NowAsDays()
        {
            DateTime now = DateTime.UtcNow;
            DateTime epoch = new DateTime(1970, 1, 1);
            TimeSpan diff = now.Subtract(epoch);
            return diff.Days;
        }

        /// <summary>
        /// Parses the first three dash-separated parts as year, month and day and returns the day
        /// count from 1970-01-01, so "1970-01-11" gives 10. Input with fewer than three parts
        /// returns 0, and extra parts are ignored. Non-numeric parts make int.Parse throw, and an
        /// impossible date makes the DateTime constructor throw.
        /// </summary>
        static int IsoAsDays(string date) // yyyy-mm-dd
        {
            string[] s = date.Split('-');
            if (s.Length >= 3)
            {
                int year = int.Parse(s[0], CultureInfo.InvariantCulture);
                int month = int.Parse(s[1], CultureInfo.InvariantCulture);
                int day = int.Parse(s[2], CultureInfo.InvariantCulture);
                DateTime t = new DateTime(year, month, day);
                DateTime epoch = new DateTime(1970, 1, 1);
                TimeSpan diff = t - epoch;
                return diff.Days;
            }
            else
                return 0;
        }

        /// <summary>
        /// Inverse of IsoAsDays: 10 gives "1970-01-11" and null gives an empty string. Counts above
        /// 24836 return the resource text instead of a formatted date.
        /// </summary>
        static string DaysAsString(int? days)
        {
            if (!days.HasValue)
                return "";
            if (days.Value > 24836)
                return Resources.after_2038_01_01;
            DateTime epoch = new DateTime(1970, 1, 1);
            DateTime diff = epoch.AddDays(days.Value);
            return diff.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Queries the service state and then sends the service code. Callers pair this with
        /// ServiceDisable around the WCnt, WSvc and WQual writes, in that order.
        /// </summary>
        private void ServiceEnable()
        {
            TaskSend("Svc", "?");
            TaskSend("Svc", "9137");
        }

        private void ServiceDisable()
        {
            TaskSend("Svc", "0");
        }

        #endregion

        #region Preflights

        /// <summary>
        /// Only warns that counters will be reset. It never blocks the command, and On_ServiceDone
        /// has no privilege check of its own.
        /// </summary>
        private void OnPreflight_ServiceDone(CommandEventArgs e)
        {
            Device.AuditMessage(AuditLevel.Warning, Resources.reset_counter_values);
        }

        /// <summary>
        /// Only reports an error when the privilege is missing; nothing is audited when it is
        /// present.
        /// </summary>
        private void OnPreflight_ChangeQualificationInterval(SetPropertyEventArgs e)
        {
            if (!e.RunContext.UserInfo.MayChangeQualificationInterval)
                this.Device.AuditMessage(AuditLevel.Error, Resources.privilege_qualification_intervals);
        }

        /// <summary>
        /// Cross-checks the current configured limits. A value of 0 on either side turns the check
        /// off. A null value never triggers it, because a lifted comparison against null is false
        /// for &lt; and &gt;, while null != 0 is true. Intensity warnings must not lie below their
        /// limits, so a warning of 30 with a limit of 50 is an error. Operation-time warnings must
        /// not exceed their limits.
        /// </summary>
        private void On_PreflightSync(PreflightEventArgs e)
        {
            PreflightTracker configPreflights = new PreflightTracker(e.RunContext);

            int? uvRelIntensityWarning = configPreflights.CurrentValue(m_prop_UVRelIntensityWarning);
            int? uvRelIntensityLimit = configPreflights.CurrentValue(m_prop_UVRelIntensityLimit);
            if (((uvRelIntensityWarning != 0) && (uvRelIntensityLimit != 0))
                && (uvRelIntensityWarning < uvRelIntensityLimit))
                Device.AuditMessage(AuditLevel.Error, Resources.predperf_limits_dn);

            int? visRelIntensityWarning = configPreflights.CurrentValue(m_prop_VISRelIntensityWarning);
            int? visRelIntensityLimit = configPreflights.CurrentValue(m_prop_VISRelIntensityLimit);
            if (((visRelIntensityWarning != 0) && (visRelIntensityLimit != 0))
                && (visRelIntensityWarning < visRelIntensityLimit))
                Device.AuditMessage(AuditLevel.Error, Resources.predperf_limits_dn);

            double? uvLampOperationTimeWarning = configPreflights.CurrentValue(m_prop_UVLampOperationTimeWarning);
            double? uvLampOperationTimeLimit = configPreflights.CurrentValue(m_prop_UVLampOperationTimeLimit);
            if (((uvLampOperationTimeWarning != 0) && (uvLampOperationTimeLimit != 0))
                && (uvLampOperationTimeWarning > uvLampOperationTimeLimit))
                Device.AuditMessage(AuditLevel.Error, Resources.predperf_limits_up);

            double? visLampOperationTimeWarning = configPreflights.CurrentValue(m_prop_VISLampOperationTimeWarning);
            double? visLampOperationTimeLimit = configPreflights.CurrentValue(m_prop_VISLampOperationTimeLimit);
            if (((visLampOperationTimeWarning != 0) && (visLampOperationTimeLimit != 0))
                && (visLampOperationTimeWarning > visLampOperationTimeLimit))
                Device.AuditMessage(AuditLevel.Error, Resources.predperf_limits_up);

            // The scan range is checked only when both ends are known; for example, start 400 with
            // end 200 is reported as inverted.
            int? startWavelength = configPreflights.CurrentValue(m_prop_ScanStartWavelength);
            int? endWavelength = configPreflights.CurrentValue(m_prop_ScanEndWavelength);
            if ((startWavelength != null) && (endWavelength != null)
                && (startWavelength.Value > endWavelength.Value))
                Device.AuditMessage(AuditLevel.Error, Resources.scanRange_inverted);
        }

        private void OnPreflight_ChangePerformanceLimit(SetPropertyEventArgs e)
        {
            if (!e.RunContext.UserInfo.MayChangePerformanceLimit)
                Device.AuditMessage(AuditLevel.Error, Resources.privilege_performance_limits);
        }

        /// <summary>
        /// With the privilege, the user is only warned that counters will be reset; without it, an
        /// error blocks the command.
        /// </summary>
        private void OnPreflight_QualificationDone(CommandEventArgs e)
        {
            if (e.RunContext.UserInfo.MayApproveQualification)
                Device.AuditMessage(AuditLevel.Warning, Resources.reset_counter_values);
            else
                Device.AuditMessage(AuditLevel.Error, Resources.privilege_approve_qualification);
        }

        /// <summary>
        /// Writes today's day count from NowAsDays into the third WSvc field inside service mode;
        /// for day count 19000 the argument is ",,19000".
        /// </summary>
        private void On_ServiceDone(CommandEventArgs e)
        {
            ServiceEnable();
            TaskSend("WSvc", ",," + NowAsDays().ToString(CultureInfo.InvariantCulture));
            ServiceDisable();
        }

        /// <summary>
        /// Writes today's day count into the fourth WQual field and the user name, wrapped in
        /// double quotes, into the fifth. For example, day count 19000 and user "op" give
        /// ",,,19000,\"op\"".
        /// </summary>
        private void On_QualificationDone(CommandEventArgs e)
        {
            if (e.RunContext.UserInfo.MayApproveQualification)
            {
                ServiceEnable();
                TaskSend("WQual", ",,," + NowAsDays().ToString(CultureInfo.InvariantCulture) + ",\"" + e.RunContext.UserInfo.Name + "\"");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.Error, Resources.privilege_approve_qualification);
        }

        internal void OnBroadcast(BroadcastEventArgs args)
        {
            // Hold and Cont are sent only while acquisition is on. Any other broadcast is ignored.
            switch (args.Broadcast)
            {
                case Broadcast.SuspendedMode:
                case Broadcast.StopFlowExecuted:
                    if (m_prop_acqState.Value == (int)AcquisitionState.On)
                        TaskSend("Hold");
                    break;
                case Broadcast.RestartFlowExecuted:
                    if (m_prop_acqState.Value == (int)AcquisitionState.On)
                        TaskSend("Cont");
                    break;
            }
        }

        #endregion

        #region IDet

        /// <summary>
        /// Uses the tracked acquisition state at this point in the program. A null state is also
        /// not equal to Off, so it too raises the error.
        /// </summary>
        internal void OnPreflight_IDet(CommandEventArgs e)
        {
            PreflightTracker configPreflights = new PreflightTracker( e.RunContext );

            if (configPreflights.CurrentValue(m_prop_acqState) != (int)AcquisitionState.Off)
                this.Device.AuditMessage(AuditLevel.Error, Resources.Cannot_determine_lamp_intensities);
        }

        #endregion

        #region Scans

        /// <summary>
        /// The baseline scan gets only the lamp and calibration checks, without the baseline and
        /// range checks of OnPreflight_Scan.
        /// </summary>
        internal void OnPreflight_ScanBl(CommandEventArgs e) { OnPreflight_ScanX(e); }

        internal void OnPreflight_Scan(CommandEventArgs e)
        {
            OnPreflight_ScanX(e);
            // A stored baseline counts as available even when the program itself contains no
            // ScanBl.
            bool isB = (m_scanBL.Count > 0); // scanBL info ?= any baseline spectrum previously taken

            bool hasCommand_BLC = false;
            bool hasAssignment_ScanStartWavelength = false;
            bool hasAssignment_ScanEndWavelength = false;
            bool hasAssignment_ScanStepSize = false;
            bool wasBL = false;

            PreflightTracker configPreflights = new PreflightTracker( e.RunContext );
            int? scanStartWavelength = configPreflights.PreconditionValue( m_prop_ScanStartWavelength );
            int? scanEndWavelength = configPreflights.PreconditionValue( m_prop_ScanEndWavelength );
            double? scanStepSize = configPreflights.PreconditionValue( m_prop_ScanStepSize );

            // m_prop_52 and m_prop_53 seed the values a ScanBl step would use. The arithmetic and
            // the cast are lifted, so a null value stays null and leads to the early return below.
            int? startWavelength = (int?)(configPreflights.PreconditionValue(m_prop_52) * 10 / 10);
            int? endWavelength = (int?)(configPreflights.PreconditionValue(m_prop_53) * 10 / 10);
            double? stepSizeWavelength = configPreflights.PreconditionValue(m_prop_ScanStepSize);

            // Any unknown starting value stops the check with a warning instead of comparing
            // against unknowns.
            if (scanStartWavelength == null || scanEndWavelength == null || scanStepSize == null
                || startWavelength == null || endWavelength == null || stepSizeWavelength == null)
            {
                Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
                return;
            }

            // Walks the steps in program order. After the loop, the hasAssignment flags mean the
            // property was assigned after the last ScanBl, or anywhere if there was none. For
            // example, with the steps start=200, ScanBl, end=400, only the end flag is set, wasBL
            // is true and scanStartWavelength holds 200.
            foreach (IProgramStep step in e.RunContext.ProgramSteps)
            {
                ICommandStep cmd = step as ICommandStep;
                if (cmd != null)
                {
                    // A baseline scan captures the values assigned so far as the scan parameters
                    // and clears every flag, so only later steps count against it.
                    if (cmd.Command == m_cmd_ScanBl)
                    {
                        wasBL = true;
                        hasCommand_BLC = false;
                        hasAssignment_ScanStartWavelength = false;
                        hasAssignment_ScanEndWavelength = false;
                        hasAssignment_ScanStepSize = false;
                        scanStartWavelength = startWavelength;
                        scanEndWavelength = endWavelength;
                        scanStepSize = stepSizeWavelength;
                    }

                    // A BLC after the last ScanBl clears wasBL, so that baseline is no longer
                    // counted.
                    if ((cmd.Command == m_cmd_BLC))
                    {
                        wasBL = false;
                        hasCommand_BLC = true;
                    }
                }

                IPropertyAssignmentStep assign = step as IPropertyAssignmentStep;
                if (assign != null)
                {
                    if (assign.Property == m_prop_ScanStartWavelength)
                    {
                        hasAssignment_ScanStartWavelength = true;
                        IIntPropertyValue item = assign.Value as IIntPropertyValue;
                        // An assignment without a value makes the later comparisons meaningless,
                        // so the check stops with a warning.
                        if (item.Value == null)
                        {
                            Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
                            return;
                        }
                        startWavelength = item.Value;
                    }

                    if (assign.Property == m_prop_ScanEndWavelength)
                    {
                        hasAssignment_ScanEndWavelength = true;
                        IIntPropertyValue item = assign.Value as IIntPropertyValue;
                        if (item.Value == null)
                        {
                            Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
                            return;
                        }
                        endWavelength = (int)(item.Value);
                    }

                    if (assign.Property == m_prop_ScanStepSize)
                    {
                        hasAssignment_ScanStepSize = true;
                        IDoublePropertyValue item = assign.Value as IDoublePropertyValue;
                        if (item.Value == null)
                        {
                            Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.Cannot_perform_ready_check);
                            return;
                        }
                        stepSizeWavelength = (double)(item.Value);
                    }
                }
            }

            // In the semantic check, a BLC stops the check, and any parameter changed after the
            // baseline is reported without comparing values.
            if (e.RunContext.IsSemanticCheck)
            {
                if (hasCommand_BLC)
                {
                    Device.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.No_baseline_spectrum);
                    return;
                }

                if (hasAssignment_ScanStartWavelength)
                    Device.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.ScanStartWavelength_differs);

                if (hasAssignment_ScanEndWavelength)
                    Device.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.ScanEndWavelength_differs);

                if (hasAssignment_ScanStepSize)
                    Device.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.ScanStepSize_differs);
            }

            // Manual ready checks compare the baseline parameters with the current tracked values.
            // A missing baseline is an error here but only a warning for samples.
            if (e.RunContext.IsReadyCheck)
            {
                if (e.RunContext.IsManual)
                {
                    if (hasCommand_BLC)
                    {
                        Device.AuditMessage(AuditLevel.Error, Resources.No_baseline_spectrum);
                        return;
                    }
                    if(!isB && !wasBL)
                    {
                        Device.AuditMessage(AuditLevel.Error, Resources.No_baseline_spectrum);
                        return;
                    }
                    if (scanStartWavelength != configPreflights.CurrentValue(m_prop_ScanStartWavelength))
                        Device.AuditMessage(AuditLevel.Error, Resources.ScanStartWavelength_differs);
                    if (scanEndWavelength != configPreflights.CurrentValue(m_prop_ScanEndWavelength))
                        Device.AuditMessage(AuditLevel.Error, Resources.ScanEndWavelength_differs);
                    if (scanStepSize != configPreflights.CurrentValue(m_prop_ScanStepSize))
                        Device.AuditMessage(AuditLevel.Error, Resources.ScanStepSize_differs);
                }

                // Samples outside the pre-execution check use the flag-based test like the
                // semantic check. The pre-execution check compares values like the manual check.
                if (e.RunContext.IsSample)
                {
                    if (!e.RunContext.IsPreExecCheck)
                    {
                        if (hasCommand_BLC)
                        {
                            Device.AuditMessage(AuditLevel.Error, Resources.No_baseline_spectrum);
                            return;
                        }
                        if (!isB && !wasBL)
                        {
                            Device.AuditMessage(AuditLevel.Warning, Resources.No_baseline_spectrum);
                            return;
                        }
                        if (hasAssignment_ScanStartWavelength)
                            Device.AuditMessage(AuditLevel.Error, Resources.ScanStartWavelength_differs);
                        if (hasAssignment_ScanEndWavelength)
                            Device.AuditMessage(AuditLevel.Error, Resources.ScanEndWavelength_differs);
                        if (hasAssignment_ScanStepSize)
                        {
                            Device.AuditMessage(AuditLevel.Error, Resources.ScanStepSize_differs);
                            return;
                        }
                    }
                    else
                    {
                        if (hasCommand_BLC)
                        {
                            Device.AuditMessage(AuditLevel.Error, Resources.No_baseline_spectrum);
                            return;
                        }
                        if (!isB && !wasBL)
                        {
                            Device.AuditMessage(AuditLevel.Warning, Resources.No_baseline_spectrum);
                            return;
                        }
                        if (scanStartWavelength != configPreflights.CurrentValue(m_prop_ScanStartWavelength))
                            Device.AuditMessage(AuditLevel.Error, Resources.ScanStartWavelength_differs);
                        if (scanEndWavelength != configPreflights.CurrentValue(m_prop_ScanEndWavelength))
                            Device.AuditMessage(AuditLevel.Error, Resources.ScanEndWavelength_differs);
                        if (scanStepSize != configPreflights.CurrentValue(m_prop_ScanStepSize))
                            Device.AuditMessage(AuditLevel.Error, Resources.ScanStepSize_differs);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by Scan and ScanBl. A configured lamp whose tracked state is not On, including
        /// null, gives a warning. A grating or filter calibration that is not Okay, including null,
        /// gives an error.
        /// </summary>
        internal void OnPreflight_ScanX(CommandEventArgs e)
        {
            PreflightTracker configPreflights = new PreflightTracker(e.RunContext);
            if(Driver.Cfg.IsUVLampConfigured())
            {
                int? uvLamp = configPreflights.CurrentValue(m_prop_UVLamp);
                if (uvLamp != (int)UVLampState.On)
                    Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.UV_Lamp_off);
            }
            if (Driver.Cfg.IsVISLampConfigured())
            {
                int? visLamp = configPreflights.CurrentValue(m_prop_VISLamp);
                if (visLamp != (int)VISLampState.On)
                    Device.AuditMessage(AuditLevel.Warning, Mivotor.VWD3000.Properties.Resources.VIS_Lamp_off);
            }
            int? wvlCalibStatus = configPreflights.CurrentValue(m_prop_WvlCalibStatus);
            if (wvlCalibStatus != (int)WavelengthCalibrationQualification.Okay)
                Device.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.Cannot_scan_Grating);
            int? filterCalibStatus = configPreflights.CurrentValue(m_prop_FilterCalibration);
            if (filterCalibStatus != (int)WavelengthCalibrationQualification.Okay)
                Device.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.Cannot_scan_Filter);
            foreach (IProgramStep omnistep in e.RunContext.ProgramSteps)
            {
                ICommandStep step = omnistep as ICommandStep;
                if( step != null && step.Retention.HundredthSeconds < e.RetentionTime.HundredthSeconds ) // before
                {
                    if( step.Command.Name == "AcqOn" )
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one slot per channel index 0 to 3. An AcqOn step owned by the main, reference or
        /// measurement channel device of index k marks slot k, so an AcqOn owned by
        /// RefChannel(2).Device gives [false, false, true, false].
        /// </summary>
        internal bool[] PreflightHasAcqOn( PreflightEventArgs e )
        {
            bool[] hasAcqOn = new bool[4];
            foreach (IProgramStep omnistep in e.RunContext.ProgramSteps)
            {
                ICommandStep step = omnistep as ICommandStep;
                if (step != null && step.Command.Name == "AcqOn")
                {
                    for (uint k = 0; k < hasAcqOn.GetLength(0); k++)
                    {
                        if ((Driver.Channel(k) != null) && (step.Command.Owner.Equals(Driver.Channel(k).Device)))
                            hasAcqOn[k] = true;
                        if ((Driver.RefChannel(k) != null) && (step.Command.Owner.Equals(Driver.RefChannel(k).Device)))
                            hasAcqOn[k] = true;
                        if ((Driver.MeasmChannel(k) != null) && (step.Command.Owner.Equals(Driver.MeasmChannel(k).Device)))
                            hasAcqOn[k] = true;
                    }
                }
            }
            return hasAcqOn;
        }

        internal bool PreflightHasAnyAcqOn( PreflightEventArgs e )
        {
            bool[] hasAcqOn = PreflightHasAcqOn(e);
            return (hasAcqOn[0] || hasAcqOn[1] || hasAcqOn[2] || hasAcqOn[3]);
        }

        /// <summary>
        /// Slot 0 is left out, so this is true only when channels 1 to 3 acquire.
        /// </summary>
        internal bool PreflightHasMultiAcqOn(PreflightEventArgs e)
        {
            bool[] hasAcqOn = PreflightHasAcqOn(e);
            return (hasAcqOn[1] || hasAcqOn[2] || hasAcqOn[3]);
        }

        /// <summary>
        /// Each helper call rescans the program steps. With no AcqOn at all, nothing is sent. When
        /// AcqOn is used on channels 1 to 3 and the configuration is a VWD3400, multi mode is
        /// requested first and the channel mask follows; otherwise GMRM 0 is sent. m_pendingGMRM
        /// records the mode that was requested.
        /// </summary>
        internal void On_PreflightToRun( PreflightEventArgs e )
        {
            if (PreflightHasAnyAcqOn( e ))
            {
                if (PreflightHasMultiAcqOn(e) && Driver.Cfg.IsVWD3400())
                {
                    bool[] hasAcqOn = PreflightHasAcqOn(e);
                    // Bit k is set for each used channel, so hasAcqOn [true, false, true, false]
                    // gives 1 | 4 = 5, which is sent as ",,,,0x5".
                    int vwdsMask = ((hasAcqOn[0] ? (1 << 0) : 0) | (hasAcqOn[1] ? (1 << 1) : 0)
                        | (hasAcqOn[2] ? (1 << 2) : 0) | (hasAcqOn[3] ? (1 << 3) : 0));
                    TaskSend("GMRM", "M"); // GMP not transmitted to VWD3400, start multi measurement to set mask.
                    m_pendingGMRM = "M";
                    TaskSend("GMP", ",,,,0x" + vwdsMask.ToString("X", CultureInfo.InvariantCulture)); // tell which channels will be used.
                }
                else
                {
                    TaskSend("GMRM", "0");
                    m_pendingGMRM = "0";
                }
            }
        }

        #endregion

        #region Qualification approval

        /// <summary>
        /// Returns false as soon as the emergency program, the power-failure program or any batch
        /// entry runs for a user without the override privilege. Emergency and power-failure
        /// preflights that are not set are skipped, and an empty batch gives true.
        /// </summary>
        internal bool BatchPreflight_MayOverrideQualification(BatchPreflightEventArgs args)
        {
            if ((args.BatchPreflight.EmergencyProgramPreflight != null) && !args.BatchPreflight.EmergencyProgramPreflight.RunContext.UserInfo.MayOverrideQualification)
                return false;

            if ((args.BatchPreflight.PowerFailureProgramPreflight != null) && !args.BatchPreflight.PowerFailureProgramPreflight.RunContext.UserInfo.MayOverrideQualification)
                return false;

            foreach (IBatchEntryPreflight item in args.BatchPreflight.Entries)
            {
                if (!item.RunContext.UserInfo.MayOverrideQualification)
                    return false;
            }

            return true;
        }

        #endregion
    }
}
