/*
 * Checks a planned run before it starts and reports problems as audit messages at Information,
 * Warning or Error level. The checks cover the readiness of the device, lamp states against the
 * wavelengths being acquired, and DCR settings for single-channel and multi-channel acquisition.
 * The lamp and DCR checks walk the run context's program steps in order and keep a running copy of
 * the lamp, wavelength, channel-acquisition and DCR state. During a ready check that copy is
 * seeded from PreflightTracker precondition values, and it is re-evaluated after each step that
 * changes it. A separate static helper computes percentage transmission from summed samples
 * against a baseline.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;



namespace Mivotor.VWD3000
{
    /// <summary>
    /// This is the custom code part of the implementation for the device doobjectmodel 'VWD3000'.
    /// </summary>
    internal partial class VWD3000_Main
    {
        /// <summary>
        /// Returns true as soon as any command step's name ends in "_StartTest", and false when no
        /// step matches, including for a program with no steps. CheckDeviceReady uses it to skip
        /// all its checks for such programs.
        /// </summary>
        private static bool IsDiagnosticPGM(PreflightEventArgs e)
        {
            foreach (IProgramStep programStep in e.RunContext.ProgramSteps)
            {
                // Steps that are not commands, such as property assignments, give null here and
                // are passed over.
                ICommandStep commandStep = programStep as ICommandStep;
                if ((commandStep != null) && (commandStep.Command.Name.EndsWith("_StartTest")))
                {
                    return true;
                }
            }
            //
            return false;
        }

        /// <summary>
        /// Implements the event 'Preflight' defined in the doobjectmodel.
        /// This function will be called before starting any run in Chromeleon ("active controller mode").
        /// <param name="e">This object holds additional infos about the state of the Preflight.</param>
        /// </summary>
        private void CheckDeviceReady(PreflightEventArgs e)
        {
            //No check if PGM has _StartTest 
            if (IsDiagnosticPGM(e))
            {
                return;
            }

            // The device status checks below only make sense for a ready check, so any other
            // preflight ends here with no messages.
            if (e.RunContext.IsReadyCheck == false)
            {
                return;
            }

            // A lamp value of -2 is reported as a failed ignition. This is a warning only; the
            // method continues and reports every other condition as well.
            if ((m_prop_UVLamp.Value == -2) && (m_prop_UVLamp.Value != null))
            {
                Device.AuditMessage(AuditLevel.Warning, Resources.UV_Lamp_ignition_failed);
            }
            
            if ((m_prop_VISLamp.Value == -2) && (m_prop_VISLamp.Value != null))
            {
                Device.AuditMessage(AuditLevel.Warning, Resources.VIS_Lamp_ignition_failed);
            }
            
            // A calibration status of 2 is reported as a failed wavelength calibration. The filter
            // calibration below uses the same value.
            if ((m_prop_WvlCalibStatus.Value == 2) && (m_prop_WvlCalibStatus.Value != null))
            {
                Device.AuditMessage(AuditLevel.Warning, Resources.Wavelength_Calibration_failed);
            }
            
            if ((m_prop_FilterCalibration.Value == 2) && (m_prop_FilterCalibration.Value != null))
            {
                Device.AuditMessage(AuditLevel.Warning, Resources.Filter_Calibration_failed);
            }
            
            // A status bit that is set means the condition is fine, and a cleared bit triggers the
            // message. For example, a value of 0xFFFF gives no messages, and 0xFFFE gives only the
            // lamp house temperature message. Only a cleared 0x1000 bit is raised at Error level.
            if (m_statusBits != null)
            {

                if ((m_statusBits.Value & 0x0001) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Lamp_house_temperature_not_stable);
                }
                
                if ((m_statusBits.Value & 0x0002) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Flow_cell_temperature_not_stable);
                }
                
                if ((m_statusBits.Value & 0x0004) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Reference_channel_signal_not_stable);
                }
                
                if ((m_statusBits.Value & 0x0008) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Measurement_channel_signal_not_stable);
                }

                if ((m_statusBits.Value & 0x0100) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Low_lamp_intensity);
                }

                if ((m_statusBits.Value & 0x0200) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Unsuitable_flow_cell_position);
                }

                if ((m_statusBits.Value & 0x1000) == 0)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.Critical_module_failure);
                }

                if ((m_statusBits.Value & 0x4000) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Door_is_open);
                }

                if ((m_statusBits.Value & 0x8000) == 0)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.Leak_detected_2);
                }
            }

            // An error bit works the opposite way to the status bits: a set bit triggers the
            // message. For example, 0x0022 reports both the DAC and the motor messages. Each bit
            // is tested on its own, so several messages can come from one value.
            if (m_errorBits != null)
            {

                //FPGA:
                if ((m_errorBits.Value & 0x0001) == 0x0001)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorFGPA);
                }

                //DAC:
                if ((m_errorBits.Value & 0x0002) == 0x0002)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorDAC);
                }

                //I2C:
                if ((m_errorBits.Value & 0x0004) == 0x0004)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorI2C);
                }

                //ADC:
                if ((m_errorBits.Value & 0x0010) == 0x0010)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorADC);
                }

                //Motor:
                if ((m_errorBits.Value & 0x0020) == 0x0020)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorMotor);
                }

                //No Lamp:
                if ((m_errorBits.Value & 0x0040) == 0x0040)
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.warnNoLamp);
                }

                //Lamp Fan:
                if ((m_errorBits.Value & 0x0100) == 0x0100)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorLampHouseFan);
                }

                //Electronics Fan:
                if ((m_errorBits.Value & 0x0200) == 0x0200)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.errorElectronicsFan);
                }

                //No Flow Cell: 
                if ((m_errorBits.Value & 0x0400) == 0x0400)
                {
                    Device.AuditMessage(AuditLevel.Error, Resources.warnNoFlowCell);
                }
            }

        }
        
        /// <summary>
        /// Replays the program to catch a lamp that is off while an acquiring channel needs it. The
        /// lamp values and four wavelength slots start as null and all channels start as not
        /// acquiring. A ready check replaces the null values with the tracker's precondition
        /// values. Each AcqOn, AcqOff, wavelength assignment or lamp assignment updates that state
        /// and calls CheckLamps again, so each step is judged against the state at that point in
        /// the program.
        /// </summary>
        private void CheckLampState(PreflightEventArgs e)
        {
            // One slot per channel index 0 to 3. The slot index is passed to Driver.Channel,
            // RefChannel and MeasmChannel to find that channel.
            double?[] wavelengths = new double?[4];
            bool[] wavelengthsUsed = new bool[4];
            int? newUVLamp = null;
            int? newVISLamp = null;

            if (e.RunContext.IsReadyCheck == true)
            {
                // The tracker supplies the value each property will have when the run starts. That
                // value is used as the state before the first step.
                PreflightTracker tracker = new PreflightTracker(e.RunContext);
                newUVLamp = tracker.PreconditionValue(m_prop_UVLamp);
                newVISLamp = tracker.PreconditionValue(m_prop_VISLamp);
                
                uint i = 0;
                foreach (double? value in wavelengths)
                {
                    // A channel index with no channel keeps a null wavelength. CheckLamps ignores
                    // null wavelengths when it works out the range.
                    if (Driver.Channel(i) != null)
                    {
                        wavelengths[i] = tracker.PreconditionValue(Driver.Channel(i).PropWavelength);
                    }
                    i++;
                }
            }
            
            //Preflight (apply) will modify the current state as it goes.
            foreach (IProgramStep step in e.RunContext.ProgramSteps)
            {
                ICommandStep cs = step as ICommandStep;
                // A "_StartTest" step ends the replay at that point. Steps before it have already
                // been checked, and no step after it is looked at.
                if((cs != null) && cs.Command.Name.EndsWith("_StartTest") == true)
                {
                    return;
                }
                
                if(cs != null)
                {
                    // An AcqOn step owned by the main, reference or measurement channel device at
                    // an index marks that index as acquiring. The lamps are then re-checked
                    // against the wavelengths now in use.
                    if (cs.Command.Name == "AcqOn")
                    {
                        for (uint iChan = 0; iChan < wavelengthsUsed.GetLength(0); iChan++)
                        {
                            if (Driver.Channel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.Channel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = true;
                                }
                            }
                            if (Driver.RefChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.RefChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = true;
                                }
                            }
                            if (Driver.MeasmChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.MeasmChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = true;
                                }
                            }
                        }

                        CheckLamps(e.RunContext, newUVLamp, newVISLamp, wavelengths, wavelengthsUsed);
                    }

                    // AcqOff mirrors AcqOn: it clears the matching slot and re-checks. This can
                    // still raise a warning for the channels that remain active.
                    if (cs.Command.Name == "AcqOff")
                    {
                        for (uint iChan = 0; iChan < wavelengthsUsed.GetLength(0); iChan++)
                        {
                            if (Driver.Channel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.Channel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = false;
                                }
                            }
                            if (Driver.RefChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.RefChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = false;
                                }
                            }
                            if (Driver.MeasmChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.MeasmChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = false;
                                }
                            }
                        }

                        CheckLamps(e.RunContext, newUVLamp, newVISLamp, wavelengths, wavelengthsUsed);
                    }
                }

                // A command step gives null here, so the wavelength and lamp branches below only
                // act on property assignments.
                IPropertyAssignmentStep pas = step as IPropertyAssignmentStep;

                {
                    uint i = 0;
                    foreach (double? value in wavelengths)
                    {
                        if (pas != null)
                        {
                            if (Driver.Channel(i) != null)
                            {
                                // The property is matched by reference equality against each
                                // channel's wavelength property. The matching slot is updated and
                                // the lamps are re-checked with the new wavelength.
                                if (Driver.Channel(i).PropWavelength == pas.Property)
                                {

                                    IPropertyValue pv = pas.Value;
                                    var dpv = pv as IDoublePropertyValue;
                                    // A wavelength assignment without a value makes further
                                    // checking impossible. The method reports that once and stops
                                    // replaying the remaining steps.
                                    if (dpv.Value == null)
                                    {
                                        Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
                                        return;
                                    }

                                    wavelengths[i] = dpv.Value.Value;
                                    CheckLamps(e.RunContext, newUVLamp, newVISLamp, wavelengths, wavelengthsUsed);
                                }
                            }
                        }
                        i++;
                    }
                }

                // A lamp assignment replaces the tracked lamp value, and null is accepted here.
                // The lamps are then re-checked, so switching a lamp off while a channel needs it
                // is reported at this step.
                if (pas != null && pas.Property == m_prop_UVLamp)
                {
                    IPropertyValue pv = pas.Value;
                    var ipv = pv as IIntPropertyValue;
                    newUVLamp = ipv.Value;
                    CheckLamps(e.RunContext, newUVLamp, newVISLamp, wavelengths, wavelengthsUsed);
                }

                if (pas != null && pas.Property == m_prop_VISLamp)
                {
                    IPropertyValue pv = pas.Value;
                    var ipv = pv as IIntPropertyValue;
                    newVISLamp = ipv.Value;
                    CheckLamps(e.RunContext, newUVLamp, newVISLamp, wavelengths, wavelengthsUsed);
                }
            }
        }
        
        /// <summary>
        /// Chooses which lamp the acquiring wavelengths need and warns when a needed lamp has the
        /// value 0. The limits are 345 and 670. Examples: 254 and 280 need UV; 700 and 750 need
        /// VIS; 400 and 600 need either lamp; 400 and 700 need VIS; 254 and 500 need UV; 254 and
        /// 700 need both. A null lamp value never raises a lamp warning, and during a ready check
        /// it is reported as not checkable.
        /// </summary>
        private void CheckLamps(IRunContext rc, int? currentUvLamp, int? currentVisLamp, double?[] currentWvls, bool[] currentWvlsEnabled)
        {
            if ((currentUvLamp == null) && rc.IsReadyCheck)
            {
                Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
            }

            if ((currentVisLamp == null) && rc.IsReadyCheck)
            {
                Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
            }

            //Determine how may wavelengths are being used.
            uint numWvls = 0;
            // Counts the acquiring slots. With none, no lamp is needed and the method returns
            // after the null-lamp messages only.
            foreach (bool enabled in currentWvlsEnabled)
            {
                if (enabled == true)
                {
                    numWvls += 1;
                }
            }

            if (numWvls < 1)
            {
                return;
            }

            //Default allows any lamp state for the check.
            double minWvl = 900d;
            // Min starts high and max starts low, so the first non-null wavelength sets both. A
            // null wavelength in an acquiring slot is skipped and does not widen the range.
            double maxWvl = 190d;

            double? dblWvl;

            //Determine the wavelength range.
            {
                uint i = 0;
                foreach (bool enabled in currentWvlsEnabled)
                {
                    if (enabled == true)
                    {
                        dblWvl = currentWvls[i];
                        if (dblWvl != null)
                        {
                            minWvl = Math.Min(minWvl, dblWvl.Value);
                        }
                        if (dblWvl != null)
                        {
                            maxWvl = Math.Max(maxWvl, dblWvl.Value);
                        }
                    }
                    i++;
                }
            }

            //Detect lamp state inconsistancies.
            if (maxWvl < 345)
            {
                // Even the highest wavelength is below 345, so only the UV lamp being 0 is
                // reported.
                if ((currentUvLamp != null) && (currentUvLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.UV_lamp_should_be_on); //Cannot switch off UV lamp!
                }
            }
            else if (minWvl > 670)
            {
                if ((currentVisLamp != null) && (currentVisLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.VIS_lamp_should_be_on); //Cannot switch off VIS lamp!
                }
            }
            else if ((minWvl >= 345) && (maxWvl <= 670))
            {
                // The whole range lies within 345 to 670, so a warning is raised only when both
                // lamps are 0.
                if ((currentUvLamp != null) && (currentUvLamp.Value == 0) && (currentVisLamp != null) && (currentVisLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Any_lamp_should_be_on); //Cannot switch off both lamps!
                }
            }
            else if ((minWvl >= 345) && (maxWvl > 670))
            {
                // The range reaches above 670 but not below 345, so VIS being 0 is reported. If UV
                // is also 0, a second message reports both lamps off.
                if ((currentVisLamp != null) && (currentVisLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.VIS_lamp_should_be_on); //Cannot switch off VIS lamp!
                }
                if ((currentUvLamp != null) && (currentUvLamp.Value == 0) && (currentVisLamp != null) && (currentVisLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Any_lamp_should_be_on); //Cannot switch off both lamps!
                }
            }
            else if ((minWvl < 345) && (maxWvl <= 670))
            {
                // The range reaches below 345 but not above 670, so UV being 0 is reported. If VIS
                // is also 0, the both-lamps message is added.
                if ((currentUvLamp != null) && (currentUvLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.UV_lamp_should_be_on); //Cannot switch off UV lamp!
                }
                if ((currentUvLamp != null) && (currentUvLamp.Value == 0) && (currentVisLamp != null) && (currentVisLamp.Value == 0))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Any_lamp_should_be_on); //Cannot switch off both lamps!
                }
            }
            else
            {
                // The range spans below 345 and above 670, so either lamp being 0 raises the
                // both-lamps-needed warning.
                if (((currentUvLamp != null) && (currentUvLamp.Value == 0)) || ((currentVisLamp != null) && (currentVisLamp.Value == 0)))
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.Both_lamps_should_be_on); //Cannot switch off both lamps!
                }
            }
        }
        
        /// <summary>
        /// Replays the program in the same way as CheckLampState, but tracks DCR instead of lamp
        /// values. It calls CheckMultiDCR after each AcqOn, AcqOff, wavelength assignment or DCR
        /// assignment. Unlike the lamp check, it has no "_StartTest" early exit.
        /// </summary>
        private void CheckMultiMode(PreflightEventArgs e)
        {
            double?[] wavelengths = new double?[4];
            bool[] wavelengthsUsed = new bool[4];
            double? newDCR = null;

            if (e.RunContext.IsReadyCheck == true)
            {
                PreflightTracker tracker = new PreflightTracker(e.RunContext);
                // Outside a ready check, DCR stays null until the program assigns it. Any check
                // before that point reports that the ready check cannot be performed.
                newDCR = tracker.PreconditionValue(m_prop_DCR);

                uint i = 0;
                foreach (double? value in wavelengths)
                {
                    if (Driver.Channel(i) != null)
                    {
                        wavelengths[i] = tracker.PreconditionValue(Driver.Channel(i).PropWavelength);
                    }
                    i++;
                }
            }

            //Preflight (apply) will modify the current state as it goes.
            foreach (IProgramStep step in e.RunContext.ProgramSteps)
            {
                ICommandStep cs = step as ICommandStep;
                if (cs != null)
                {
                    // Acquisition slots are marked by the owner of the command in the same way as
                    // in CheckLampState. That keeps the two replays consistent about which
                    // channels are acquiring.
                    if (cs.Command.Name == "AcqOn")
                    {
                       
                        for (uint iChan = 0; iChan < wavelengthsUsed.GetLength(0); iChan++)
                        {
                            if (Driver.Channel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.Channel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = true;
                                }
                            }
                            if (Driver.RefChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.RefChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = true;
                                }
                            }
                            if (Driver.MeasmChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.MeasmChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = true;
                                }
                            }
                        }

                        CheckMultiDCR(newDCR, wavelengths, wavelengthsUsed);
                    }

                    if (cs.Command.Name == "AcqOff")
                    {
                        for (uint iChan = 0; iChan < wavelengthsUsed.GetLength(0); iChan++)
                        {
                            if (Driver.Channel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.Channel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = false;
                                }
                            }
                            if (Driver.RefChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.RefChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = false;
                                }
                            }
                            if (Driver.MeasmChannel(iChan) != null)
                            {
                                if (cs.Command.Owner.Equals(Driver.MeasmChannel(iChan).Device))
                                {
                                    wavelengthsUsed[iChan] = false;
                                }
                            }
                        }

                        CheckMultiDCR(newDCR, wavelengths, wavelengthsUsed);
                    }
                }

                IPropertyAssignmentStep pas = step as IPropertyAssignmentStep;

                {
                    uint i = 0;
                    foreach (double? value in wavelengths)
                    {
                        if (pas != null)
                        {
                            if (Driver.Channel(i) != null)
                            {
                                if (Driver.Channel(i).PropWavelength == pas.Property)
                                {
                                    
                                    IPropertyValue pv = pas.Value;
                                    var dpv = pv as IDoublePropertyValue;
                                    // A null wavelength value stops the whole replay after one
                                    // information message. Later DCR assignments are then not
                                    // checked.
                                    if (dpv.Value == null)
                                    {
                                        Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
                                        return;
                                    }

                                    wavelengths[i] = dpv.Value.Value;
                                    CheckMultiDCR(newDCR, wavelengths, wavelengthsUsed);
                                }
                            }
                        }
                        i++;
                    }
                }

                // A DCR assignment with a value replaces the tracked DCR and re-checks with the
                // current channels and wavelengths.
                if (pas != null && pas.Property == m_prop_DCR)
                {
                    IPropertyValue pv = pas.Value;
                    var dpv = pv as IDoublePropertyValue;
                    if (dpv.Value == null)
                    {
                        Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
                        return;
                    }
                    newDCR = dpv.Value.Value;
                    CheckMultiDCR(newDCR, wavelengths, wavelengthsUsed);
                }
            }
        }

        //Note that the proprety audit functions defined in the PGM are called only
        //when a run method is saved. In order to check the configuration while running
        //the VWD, we need to reimplement the audits here.

        private void CheckMultiDCR(double? currentDCR, double?[] currentWvls, bool[] currentWvlsEnabled)
        {
            // A null DCR cannot be compared with the recommendation, so it is reported and nothing
            // else is checked.
            if (currentDCR == null)
            {
                Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
                return;
            }

            //Determine how may wavelengths are being used.
            uint numWvls = 0;
            foreach (bool enabled in currentWvlsEnabled)
            {
                if (enabled == true)
                {
                    numWvls += 1;
                }
            }

            // The recommendation only applies when two or more channels acquire at once. With one
            // or none, the method returns without any message.
            if (numWvls < 2)
            {
                return;
            }

            //Default to full width (190-900nm)
            double minWvl = 900d;
            double maxWvl = 190d;

            double? dblWvl;

            //Determine the wavelength range.
            {
                uint i = 0;
                foreach (bool enabled in currentWvlsEnabled)
                {
                    if (enabled == true)
                    {
                        dblWvl = currentWvls[i];
                        if (dblWvl != null)
                        {
                            minWvl = Math.Min(minWvl, dblWvl.Value);
                        }
                        if (dblWvl != null)
                        {
                            maxWvl = Math.Max(maxWvl, dblWvl.Value);
                        }
                    }
                    i++;
                }
            }
            
            // This is the spread of the acquiring wavelengths. If no acquiring slot has a
            // wavelength, it stays at the starting values of 190 minus 900, which is negative.
            double wvlMinMax = maxWvl - minWvl;

            //Recommended Min Band Stops.
            double stepHeight;
            uint minBandStops;
            {
                // The allowed spread without extra cost grows with the channel count: 30 for 2
                // channels, 40 for 3 and 50 for 4. The unsigned subtraction stays positive because
                // there are at most four slots.
                double stepWidth = 50 - ((4 - numWvls) * 10);
                if (wvlMinMax <= stepWidth)
                {
                    minBandStops = numWvls * 100;
                }
                else
                {
                    // Beyond the free spread, each 2 units of spread add one band stop, plus 5 for
                    // each unused slot. For example, 2 channels at 254 and 354 give a spread of
                    // 100 and a width of 30, so the result is 200 + 35 + 10 = 245. The cast
                    // truncates any fraction.
                    minBandStops = (uint)((numWvls * 100) + ((wvlMinMax - stepWidth) / 2) + ((4 - numWvls) * 5));
                }

                // The recommended DCR is 1000 divided by the band stops, rounded down to one
                // decimal. For 245 band stops, 1000/245 is about 4.08, which gives 4.0. For 200
                // band stops the result is 5.0.
                double recDCR = 1 / ((minBandStops / 1000d));
                recDCR = Math.Floor(recDCR * 10.0) / 10.0;

                //Recommend the next instrument filter setting.
                {
                    // Picks the largest listed setting strictly below recDCR, or 0.2 at least. For
                    // example, 4.0 gives 2.5 because 4.0 is not above 4, and 5.0 gives 4. The
                    // value is only used in the message text.
                    stepHeight = 0.2;
                    if (recDCR > 0.5)
                    {
                        stepHeight = 0.5;
                    }
                    if (recDCR > 1)
                    {
                        stepHeight = 1;
                    }
                    if (recDCR > 2)
                    {
                        stepHeight = 2;
                    }
                    if (recDCR > 2.5)
                    {
                        stepHeight = 2.5;
                    }
                    if (recDCR > 4)
                    {
                        stepHeight = 4;
                    }
                    if (recDCR > 5)
                    {
                        stepHeight = 5;
                    }
                    

                    

                    // A warning is raised only when the tracked DCR is above the recommendation.
                    // The message formats the band stops, the recommended DCR and the step height
                    // with one decimal in the current culture.
                    if (currentDCR.Value > recDCR)
                    {
                        string msg = string.Format(CultureInfo.CurrentCulture, Resources.recommended_DCR_Multi, minBandStops, recDCR.ToString("##0.0", CultureInfo.CurrentCulture), stepHeight.ToString("##0.0", CultureInfo.CurrentCulture));
                        Device.AuditMessage(AuditLevel.Warning, msg);
                    }
                }

            }
        }

        /// <summary>
        /// Checks the DCR for single-channel use. The check runs at the first AcqOn with the DCR
        /// known at that point, and again at every DCR assignment once acquisition has started.
        /// AcqOff is not tracked, so later assignments are checked even after acquisition stops.
        /// DCR assignments before the first AcqOn are only remembered.
        /// </summary>
        private void CheckSingleMode(PreflightEventArgs e)
        {
            double? newDCR = null;
            if (e.RunContext.IsReadyCheck == true)
            {
                PreflightTracker tracker = new PreflightTracker(e.RunContext);
                newDCR = tracker.PreconditionValue(m_prop_DCR);
            }
            bool acqOn = false;

            foreach (IProgramStep step in e.RunContext.ProgramSteps)
            {
                ICommandStep cs = step as ICommandStep;
                if ((cs != null) && (cs.Command.Name == "AcqOn"))
                {
                    // Only the first AcqOn triggers a check. Repeated AcqOn steps would otherwise
                    // repeat the same message for an unchanged DCR.
                    if (acqOn == false)
                    {
                        CheckSingleDCR(newDCR);
                    }

                    acqOn = true;
                }
                
                IPropertyAssignmentStep pas = step as IPropertyAssignmentStep;

                if ((pas != null) && (pas.Property == m_prop_DCR))
                {
                    IPropertyValue pv = pas.Value;
                    var dpv = pv as IDoublePropertyValue;
                    // An assignment with no value ends the check with one information message,
                    // including when acquisition has not started yet.
                    if (dpv.Value == null)
                    {
                        Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
                        return;
                    }
                    newDCR = dpv.Value.Value;

                    if (acqOn == true)
                    {
                        CheckSingleDCR(newDCR);
                    }
                }
            }
        }

        private void CheckSingleDCR(double? currentDCR)
        {
            if (currentDCR == null)
            {
                Device.AuditMessage(AuditLevel.Information, Resources.Cannot_perform_ready_check);
                return;
            }

            // Information is raised when the DCR is not one of the listed settings. The
            // comparisons use exact double equality, so a value such as 2.50 entered as 2.5
            // matches but 2.4999 does not. When Cfg.IsVWD3100 returns true the list stops at 100.
            if (Driver.Cfg.IsVWD3100() == true)
            {
                if ((currentDCR != 0.2) && (currentDCR != 0.5) && (currentDCR != 1) && (currentDCR != 2) && (currentDCR != 2.5) && (currentDCR != 4) && (currentDCR != 5) && (currentDCR != 10) && (currentDCR != 20) && (currentDCR != 25) && (currentDCR != 50) && (currentDCR != 100))
                {
                    Device.AuditMessage(AuditLevel.Information, Resources.recommended_DCRs3100);
                }
            }
            else
            {
                // Otherwise 200 is also accepted. The message text depends on whether
                // Cfg.Allows200Hz is true.
                if ((currentDCR != 0.2) && (currentDCR != 0.5) && (currentDCR != 1) && (currentDCR != 2) && (currentDCR != 2.5) && (currentDCR != 4) && (currentDCR != 5) && (currentDCR != 10) && (currentDCR != 20) && (currentDCR != 25) && (currentDCR != 50) && (currentDCR != 100) && (currentDCR != 200))
                {
                    if (Driver.Cfg.Allows200Hz())
                    {
                        Device.AuditMessage(AuditLevel.Information, Resources.recommended_DCRs3400VQ);
                    }
                    else
                    {
                        Device.AuditMessage(AuditLevel.Information, Resources.recommended_DCRs3400);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the sample transmission as a percentage of the baseline transmission. Each side
        /// subtracts a per-sample offset from its sample sum before the two results are divided.
        /// </summary>
        internal static double CalculateTransmission(int intTime500us, uint dataSum, uint nofSamples, int intTime500usBL, uint dataSumBL, uint nofSamplesBL, int D1, int Delta)
        {

            // Integer division halves the integration time and drops any remainder, so 4 and 5
            // both give 2.
            int fact = intTime500us / 2;
            int factBL = intTime500usBL / 2;

            // The offset per sample grows by 0.01 times Delta for each step of fact above 1. For
            // example, D1 = 100, Delta = 50 and fact = 2 give 100.5.
            double ionisationShunt = (D1 + 0.01 * Delta * (fact - 1));
            double ionisationShuntBL = (D1 + 0.01 * Delta * (factBL - 1));

            // The unsigned sums are converted to double before the subtraction, so a sum below the
            // offset gives a negative value rather than wrapping round. Example with offsets of
            // 100.5 and 10 samples on each side: sample sum 10100 gives 9095 and baseline sum
            // 20100 gives 19095, so the result is about 47.63. A zero denominator gives infinity
            // or NaN rather than an exception.
            return 100.0 * (dataSum - ionisationShunt * nofSamples) / (dataSumBL - ionisationShuntBL * nofSamplesBL);
        }

    }
}
