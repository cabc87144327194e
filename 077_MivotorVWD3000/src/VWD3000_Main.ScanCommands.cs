/*
 * Runs the detector's three scan commands: a baseline scan that records a reference spectrum, and
 * absorption and holmium scans that must use the same wavelength range and step. Each handler
 * first checks that the four scan properties have values and that no scan is running. It then
 * resets the statistics with ClearCounters, fills this.Spec with a name, a retention time, the
 * range scaled by ten and a comment, points m_scanCur at the list to fill, and calls StartScan.
 * The baseline scan must run first: it stores m_scanStep and the range in Spec. The later scans
 * compare the current properties against these and stop with a warning on any difference.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;
using System.IO.Ports;

namespace Mivotor.VWD3000
{
    /// <summary>
    /// Implementation of the VWD3000 Driver.
    /// </summary>
    internal partial class VWD3000_Main
    {
        /// <summary>
        /// Starts a baseline scan. Both m_scanBL and m_scan are emptied, so any earlier sample
        /// spectrum is dropped along with the old baseline. The range and step stored here become
        /// the reference that On_Scan and On_ScanHo check against.
        /// </summary>
        internal void On_ScanBl(CommandEventArgs e)
        {
            // A missing value is thrown as an exception, while the range and busy checks below
            // only write an audit message and return.
            if (m_prop_ScanStartWavelength.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanEndWavelength.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStepSize.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStepDuration.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            // Equal start and end pass this check; only a start above the end is refused.
            if (m_prop_ScanStartWavelength.Value > m_prop_ScanEndWavelength.Value)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.scanRange_inverted);
                return;
            }
            if (this.ScanInProgress)
            {
                this.Device.AuditMessage(AuditLevel.Message, Resources.Not_while_Scan);
                return;
            }

            m_scanBL.Clear();
            m_scan.Clear();
            ClearCounters();

            this.Spec.Name = "baseline";
            // A command without a valid retention time stamps the spectrum at zero.
            if (e.RetentionTime.HundredthSeconds != RetentionTime.InvalidValue)
                this.Spec.Retention = e.RetentionTime;
            else this.Spec.Retention = new RetentionTime(0);
            // The cast truncates before scaling, so a start of 200 and an end of 400 are stored as
            // 2000 and 4000.
            this.Spec.WavelengthMinimum = (int)m_prop_ScanStartWavelength.Value * 10;
            this.Spec.WavelengthMaximum = (int)m_prop_ScanEndWavelength.Value * 10;
            // The step is converted to double, scaled and then truncated: 0.5 gives 5, while 0.25
            // gives 2.5 and so 2.
            m_scanStep=(int) ((double)m_prop_ScanStepSize.Value * 10);
            // The step size and duration are formatted with the invariant culture, so the decimal
            // separator in the comment does not depend on the host locale; each value is followed
            // by its unit.
            this.Spec.Comment = "ScanSpeed=" + SpeedToNamedValue() + " StepSize=" + ((double)m_prop_ScanStepSize.Value).ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepSize.DataType.Unit
             + " StepDuration=" + ((int)m_prop_ScanStepDuration.Value).ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepDuration.DataType.Unit;

            // m_scanCur is pointed at the baseline list before StartScan runs, so anything using
            // it during the run refers to m_scanBL.
            m_scanCur = m_scanBL;
            StartScan();
        }

        /// <summary>
        /// Maps the scan speed value to a label for the spectrum comment: 33 is Max, 10 Fast, 5
        /// Medium and 1 Slow, and any other value, such as 20, is reported as User.
        /// </summary>
        internal string SpeedToNamedValue()
        {
            if (m_prop_ScanSpeed.Value.Value == 33) return "Max";
            if (m_prop_ScanSpeed.Value.Value == 10) return "Fast";
            if (m_prop_ScanSpeed.Value.Value == 5) return "Medium";
            if (m_prop_ScanSpeed.Value.Value == 1) return "Slow";
            return "User";
        }

        /// <summary>
        /// Zeros every per-range statistic before a new scan. The Measm and Ref properties, their
        /// Max, Avg and Min companions and the holmium oxide ratio properties are updated to 0,
        /// while the _Num fields are plain counters set directly.
        /// </summary>
        internal void ClearCounters()
        {
            m_prop_190_210_Measm.Update(0);
            m_prop_210_250_Measm.Update(0);
            m_prop_250_300_Measm.Update(0);
            m_prop_300_600_Measm.Update(0);
            m_prop_190_210_Ref.Update(0);
            m_prop_210_250_Ref.Update(0);
            m_prop_250_300_Ref.Update(0);
            m_prop_300_600_Ref.Update(0);
            m_prop_400_500_Measm.Update(0);
            m_prop_500_900_Measm.Update(0);
            m_prop_400_500_Ref.Update(0);
            m_prop_500_900_Ref.Update(0);
            m_prop_190_210_Measm_Num = 0;
            m_prop_210_250_Measm_Num = 0;
            m_prop_250_300_Measm_Num = 0;
            m_prop_300_600_Measm_Num = 0;
            m_prop_190_210_Ref_Num = 0;
            m_prop_210_250_Ref_Num = 0;
            m_prop_250_300_Ref_Num = 0;
            m_prop_300_600_Ref_Num = 0;
            m_prop_400_500_Measm_Num = 0;
            m_prop_500_900_Measm_Num = 0;
            m_prop_400_500_Ref_Num = 0;
            m_prop_500_900_Ref_Num = 0;
            m_prop_190_210_Measm_Max.Update(0);
            m_prop_210_250_Measm_Max.Update(0);
            m_prop_250_300_Measm_Max.Update(0);
            m_prop_300_600_Measm_Max.Update(0);
            m_prop_190_210_Ref_Max.Update(0);
            m_prop_210_250_Ref_Max.Update(0);
            m_prop_250_300_Ref_Max.Update(0);
            m_prop_300_600_Ref_Max.Update(0);
            m_prop_400_500_Measm_Max.Update(0);
            m_prop_500_900_Measm_Max.Update(0);
            m_prop_400_500_Ref_Max.Update(0);
            m_prop_500_900_Ref_Max.Update(0);
            m_prop_190_210_Measm_Avg.Update(0);
            m_prop_210_250_Measm_Avg.Update(0);
            m_prop_250_300_Measm_Avg.Update(0);
            m_prop_300_600_Measm_Avg.Update(0);
            m_prop_190_210_Ref_Avg.Update(0);
            m_prop_210_250_Ref_Avg.Update(0);
            m_prop_250_300_Ref_Avg.Update(0);
            m_prop_300_600_Ref_Avg.Update(0);
            m_prop_400_500_Measm_Avg.Update(0);
            m_prop_500_900_Measm_Avg.Update(0);
            m_prop_400_500_Ref_Avg.Update(0);
            m_prop_500_900_Ref_Avg.Update(0);
            m_prop_190_210_Measm_Min.Update(0);
            m_prop_210_250_Measm_Min.Update(0);
            m_prop_250_300_Measm_Min.Update(0);
            m_prop_300_600_Measm_Min.Update(0);
            m_prop_190_210_Ref_Min.Update(0);
            m_prop_210_250_Ref_Min.Update(0);
            m_prop_250_300_Ref_Min.Update(0);
            m_prop_300_600_Ref_Min.Update(0);
            m_prop_400_500_Measm_Min.Update(0);
            m_prop_500_900_Measm_Min.Update(0);
            m_prop_400_500_Ref_Min.Update(0);
            m_prop_500_900_Ref_Min.Update(0);
            m_prop_HolmiumOxideRatioAverageM.Update(0);
            m_prop_HolmiumOxideRatioAverageR.Update(0);
            m_prop_HolmiumOxideRatioMaximumM.Update(0);
            m_prop_HolmiumOxideRatioMaximumR.Update(0);
        }


        /// <summary>
        /// Starts an absorption scan over the range of the stored baseline. Unlike On_ScanBl it
        /// empties only m_scan and keeps m_scanBL. It leaves m_scanStep unchanged, because the
        /// check below already requires the step to match it.
        /// </summary>
        internal void On_Scan(CommandEventArgs e)
        {
            if (m_prop_ScanStartWavelength.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanEndWavelength.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStepSize.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStepDuration.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStartWavelength.Value > m_prop_ScanEndWavelength.Value)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.scanRange_inverted);
                return;
            }
            if (this.ScanInProgress)
            {
                this.Device.AuditMessage(AuditLevel.Message, Resources.Not_while_Scan);
                return;
            }

            // Without a recorded baseline the scan is refused with a warning.
            if (m_scanBL.Count == 0)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.No_baseline_spectrum);
                return;
            }

            // Spec still holds the range written by the previous scan command, so changing the
            // start, end or step after the baseline stops the scan here. For example, a baseline
            // from 200 to 400 stored 2000 and 4000; a start changed to 210 gives 2100, which
            // differs.
            if(this.Spec.WavelengthMinimum != m_prop_ScanStartWavelength.Value * 10)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.ScanStartWavelength_differs);
                return;
            }

            if (this.Spec.WavelengthMaximum != m_prop_ScanEndWavelength.Value * 10)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.ScanEndWavelength_differs);
                return;
            }

            // The same scaling and truncation as in On_ScanBl is applied, so both sides use the
            // same values: a step of 0.5 must still give 5.
            if (m_scanStep != (int)(m_prop_ScanStepSize.Value * 10))
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.ScanStepSize_differs);
                return;
            }

            m_scan.Clear();
            ClearCounters();

            this.Spec.Name = "absorption";
            if (e.RetentionTime.HundredthSeconds != RetentionTime.InvalidValue)
                this.Spec.Retention = e.RetentionTime;
            else this.Spec.Retention = new RetentionTime(0);
            // These are rewritten with the same values just checked, so the next scan's
            // comparisons still see the baseline range.
            this.Spec.WavelengthMinimum = (int)m_prop_ScanStartWavelength.Value * 10;
            this.Spec.WavelengthMaximum = (int)m_prop_ScanEndWavelength.Value * 10;
            this.Spec.Comment = "ScanSpeed=" + SpeedToNamedValue() + " StepSize=" + ((double)m_prop_ScanStepSize.Value).ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepSize.DataType.Unit
                + " StepDuration=" + ((int)m_prop_ScanStepDuration.Value).ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepDuration.DataType.Unit;

            // New data goes to m_scan through m_scanCur, and the baseline list stays untouched.
            m_scanCur = m_scan;
            StartScan();
        }

        /// <summary>
        /// Starts the holmium scan with the same preconditions as On_Scan: no running scan, a
        /// baseline present, and a range and step equal to those stored. Apart from the spectrum
        /// name, the steps that follow match On_Scan.
        /// </summary>
        internal void On_ScanHo(CommandEventArgs e)
        {
            if (m_prop_ScanStartWavelength.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanEndWavelength.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStepSize.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (m_prop_ScanStepDuration.Value == null)
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            if (this.ScanInProgress)
            {
                this.Device.AuditMessage(AuditLevel.Message, Resources.Not_while_Scan);
                return;
            }
            if (m_scanBL.Count == 0)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.No_baseline_spectrum);
                return;
            }

            if (this.Spec.WavelengthMinimum != m_prop_ScanStartWavelength.Value * 10)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.ScanStartWavelength_differs);
                return;
            }

            if (this.Spec.WavelengthMaximum != m_prop_ScanEndWavelength.Value * 10)
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.ScanEndWavelength_differs);
                return;
            }

            if (m_scanStep != (int)(m_prop_ScanStepSize.Value * 10))
            {
                this.Device.AuditMessage(AuditLevel.Warning, Resources.ScanStepSize_differs);
                return;
            }

            // ClearCounters also zeros the holmium oxide ratio properties, so each holmium scan
            // begins with them at 0.
            m_scan.Clear();
            ClearCounters();

            this.Spec.Name = "holmium";
            if (e.RetentionTime.HundredthSeconds != RetentionTime.InvalidValue)
                this.Spec.Retention = e.RetentionTime;
            else this.Spec.Retention = new RetentionTime(0);
            this.Spec.WavelengthMinimum = (int)m_prop_ScanStartWavelength.Value * 10;
            this.Spec.WavelengthMaximum = (int)m_prop_ScanEndWavelength.Value * 10;
            this.Spec.Comment = "ScanSpeed=" + SpeedToNamedValue() + " StepSize=" + ((double)m_prop_ScanStepSize.Value).ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepSize.DataType.Unit
             + " StepDuration=" + ((int)m_prop_ScanStepDuration.Value).ToString(CultureInfo.InvariantCulture) + m_prop_ScanStepDuration.DataType.Unit;

            m_scanCur = m_scan;
            StartScan();
        }


        /// <summary>
        /// Marks the scan as running and sends the requests that begin it. m_ScanInProgress is set
        /// before CalculateReady is called, so that call runs with the flag already true.
        /// </summary>
        private void StartScan()
        {
            m_ScanInProgress = true;
            // Reset here so that only the branch below that saves a mode leaves a value in it.
            m_previousGMRM = null;
            CalculateReady();
            int? acqState = m_prop_acqState.Value;
            // When acqState is 1, only the GMRM S request is sent and no mode is saved. Otherwise
            // the current mode is saved first, and Run is sent after GMRM S.
            if (acqState == 1 && acqState != null)
            {
                TaskSend("GMRM", "S");
            }
            else
            {
                // A non-null m_pendingGMRM is saved in preference to m_GMRM.
                if (m_pendingGMRM != null)
                    m_previousGMRM = m_pendingGMRM;
                else
                    m_previousGMRM = m_GMRM;
                TaskSend("GMRM", "S");
                TaskSend("Run");
            }
        }
    }
}
