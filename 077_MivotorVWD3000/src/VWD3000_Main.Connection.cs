using System;
using System.Globalization;
using System.Collections;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
        // Connects the driver to the device and sends initialization commands.
        public void Connect()
        {
            // Initialize driver fields.
            m_showCMF = true;

            // This replaces the queue, so any commands still pending from an earlier connection
            // are discarded rather than sent. The send thread drains it while commands are queued.
            m_SendQueue = Queue.Synchronized(new Queue());

            m_prop_acqState.Update(0);
            m_last_acqState = 0;

            m_prop_serviceCode.Update(0);
            // The filter starts at 1 while the other state starts at 0. The IIR coefficients are
            // cleared until the instrument reports its own.
            m_prop_filter.Update(1);

            foreach (IDoubleProperty prop in m_prop_iirCoefficientsA)
            {
                prop.Update(0.0);
            }
            foreach (IDoubleProperty prop in m_prop_iirCoefficientsB)
            {
                prop.Update(0.0);
            }

            // Null leaves the scan wavelengths without a value until a Scan reply provides them.
            m_prop_ScanStartWavelength.Update(null);
            m_prop_ScanEndWavelength.Update(null);
 
            // Query instrument for identification settings, status, and configuration
            // information that is required ASAP.
            DateTime starttime = new DateTime(1970, 1, 1);
            DateTime endtime = DateTime.Now;
            // ToFileTimeUtc counts 100-nanosecond ticks, and because starttime has unspecified
            // kind it is taken as UTC while DateTime.Now is converted from local time, so the
            // difference is UTC time since the Unix epoch. Dividing by 1e7 turns ticks into whole
            // seconds. For example, 15,000,000,000,000,000 ticks give 1,500,000,000 seconds.
            long elapsedTicks = endtime.ToFileTimeUtc() - starttime.ToFileTimeUtc();
            // The double quotient is truncated toward zero by the cast, so fractions of a second
            // are dropped. The value fits in a uint as long as the seconds count stays below
            // 4,294,967,296.
            uint unixtime = (uint)(elapsedTicks / 1e7);

            // The clock is sent first so that the instrument has its time before it answers any of
            // the queries queued below. The invariant culture keeps the digits free of group
            // separators.
            TaskSend("Clock", unixtime.ToString(CultureInfo.InvariantCulture));

            // FV is queried only when the emulator is configured. FMS and GMS below are queried
            // only when it is not.
            if (Driver.Cfg.NeedsEmulator)
            {
                this.TaskSend("FV", "?");
            }
            this.TaskSend("BV", "?");
            this.TaskSend("GV", "?");
            this.TaskSend("SN", "?");
            this.TaskSend("HV", "?");
            this.TaskSend("Ss", "?");

            this.TaskSend("DDM", "?");
            this.TaskSend("DB", "?");
            this.TaskSend("DC", "?");

            this.TaskSend("LD", "?");
            this.TaskSend("LV", "?");
            this.TaskSend("LI", "?");
            this.TaskSend("LILim", "?");
            this.TaskSend("Leak", "?");
            this.TaskSend("Door", "?");
            this.TaskSend("LCov", "?");

            this.TaskSend("RDDC", "?");    // Error history for Dark current test.
            this.TaskSend("AZD", "?");     // Error, status of last diode array zero.
            this.TaskSend("AZT", "?");     // Error, status of last temperature zero.

            this.TaskSend("TInt", "?");    // Photometric integration time.
            this.TaskSend("Avrg", "?");    // Current filter used as driver response to Scan command.

            this.TaskSend("GMRM", "?");    // Is reference mode set to on or off.

            if (Driver.Cfg.IsVWD3400())
            {
                this.TaskSend("GMMC", "?");
                this.TaskSend("GMCT", "?");
            }

            this.TaskSend("Scan", "?");    // Timing for linear scans.

            this.TaskSend("GMP", "?");    // Global measurement parameters.

            if (!Driver.Cfg.NeedsEmulator)
            {
                this.TaskSend("FMS", "?");     // Fixed Mode retained value.
                this.TaskSend("GMS", "?");     // Grating Mode Status.
            }

            this.TaskSend("Out1", "?");    // Analog output setup.
            this.TaskSend("Out2", "?");
            this.TaskSend("Out3", "?");
            this.TaskSend("Out4", "?");

            // This is the only command in this block that sets a value instead of querying one. It
            // runs before the In1 to In4 queries, so their replies reflect the new setting.
            this.TaskSend("In", "0xF,0xF");  // Control analog input for HPLC compliance.
            this.TaskSend("In1", "?");     // Analog input setup.
            this.TaskSend("In2", "?");
            this.TaskSend("In3", "?");
            this.TaskSend("In4", "?");

            if (Driver.Cfg.IsDACBoardConfigured())
            {
                this.TaskSend("DACMode", "?");
                this.TaskSend("DACRes", "?");
                this.TaskSend("DACZO", "?");
            }

            this.TaskSend("Dummy", "?");     // Dummy mode of the Ideal Function Execution (emulation) program.

            this.TaskSend("FCtrl", "?E");    // FctControl Events
            this.TaskSend("FCtrl", "?L");    // FctControl Lamp

            this.TaskSend("ADCMode", "?");

            this.TaskSend("WGD", "?O");
            // Lamp-specific queries are sent only for lamps that are configured. The WCnt queries
            // below are sent for every lamp regardless.
            if (Driver.Cfg.IsUVLampConfigured())
            {
                this.TaskSend("WGD", "?U");
            }
            if (Driver.Cfg.IsVISLampConfigured())
            {
                this.TaskSend("WGD", "?V");
            }

            this.TaskSend("WID", "?f");
            this.TaskSend("WID", "?F");
            this.TaskSend("WID", "?M");
            this.TaskSend("WID", "?O");
            if (Driver.Cfg.IsUVLampConfigured())
            {
                this.TaskSend("WID", "?U");
            }
            if (Driver.Cfg.IsVISLampConfigured())
            {
                this.TaskSend("WID", "?V");
            }

            this.TaskSend("RdyChk", "?");  // Device specific flags indicating readiness to start operations
            this.TaskSend("LPwrOn", "?");
            this.TaskSend("WQual", "?");
            this.TaskSend("WSvc", "?");
            if (Driver.Cfg.NeedsEmulator)
            {
                this.TaskSend("WUCh", "?");  // Power status of the UV source channels.
            }

            this.TaskSend("WCnt", "?S");     // Total count of the S-D2 lamp.
            this.TaskSend("WCnt", "?U");     // Total count of the UV lamp.
            this.TaskSend("WCnt", "?V");     // Total count of the VIS lamp.
            this.TaskSend("WCnt", "?O");     // Turret Life of the Oxygen lamp.
            this.TaskSend("WCnt", "?F");     // Turret Life of the VIS filter wheel.
            this.TaskSend("WCnt", "?M");     // Turret Life of the Monochromator.

            this.TaskSend("TC", "?");		// Get the configured VWD type and count.

            this.TaskSend("MfgID", "?");

            this.TaskSend("WMS", "?");

            // FVWD4 comes after the identity and version queries, so its reply is parsed after
            // theirs, and the version check in its reply handler depends on that.
            this.TaskSend("FVWD4");

            // This write is queued after the RdyChk query, so the queried value is read before it
            // is overwritten.
            this.TaskSend("RdyChk", "0x9C70,,,,");
            
            // Initialize inProgress system.
            m_AZDInProgress = false;
            m_AZTInProgress = false;
            m_FMCalInProgress = false;
            m_FMChkInProgress = false;
            m_FMDarkInProgress = false;
            m_FMTstInProgress = false;
            m_FMStd1InProgress = false;
            m_FMSO1InProgress = false;
            m_FMSO2InProgress = false;
            m_FTestInProgress = false;
            m_FMUVInProgress = false;
            m_GMCalInProgress = false;
            m_GMChkInProgress = false;
            m_GMUCInProgress = false;
            m_GMTstInProgress = false;
            m_IDetInProgress = false;
            m_ScanInProgress = false;

            m_FMIInProgress = false;
            m_GMIInProgress = false;
            m_LDInProgress = false;
            m_LVInProgress = false;
            m_PeakInProgress = false;
            m_StopInProgress = false;

            m_ResetInProgress = false;
            m_RDSDCInProgress = false;
            m_ADCTestInProgress = false;

            m_WRDInProgress = false;
            m_WSPTInProgress = false;
            m_WUPInProgress = false;
        }

        // Disconnects driver from device.
        public void Disconnect()
        {
            // A null queue means the driver is not connected, so a second Disconnect does nothing.
            if (m_SendQueue != null)
            {
                // Stop is queued before draining the queue, so it goes out along with any commands
                // that are still pending.
                TaskSend("Stop");
                // The loop blocks the caller and polls once per second until the queue is empty.
                // It has no upper bound on how long it waits.
                while (m_SendQueue.Count > 0)
                {
                    ProcessSendQueue();
                    System.Threading.Thread.Sleep(1000);
                }
                // Clearing the queue here marks the driver as disconnected for the check above.
                m_SendQueue = null;
            }
        }

        // Parses the responses to commands and updates the corresponding properties.
        public void OnTextModeResponse(string response)
        {
            try
            {
                // An empty response makes response[0] throw IndexOutOfRangeException. That
                // exception is caught by the general handler below and audited as an unknown
                // response.
                if (response[0] == '>')
                {
                    string strippedResponse = response.Remove(0, 1);    // Removes the '>' from the beginning of the response.
                    ParseResponse(strippedResponse);
                }
                else if (response[0] == '<')
                {
                    string strippedResponse = response.Remove(0, 1);    // Removes the '<' from the beginning of the response.
                    ParseResponse(strippedResponse);
                }
                else
                {
                    // A reply must start with '>' or '<'. Both are parsed the same way once the
                    // prefix is removed.
                    throw new FormatException();
                }
            }
            catch (ConfigurationErrorException)
            {
                throw;
            }
            catch (NotSupportedException)
            {
                throw;
            }
            catch
            {
                string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.unknown_response, response);
                Device.AuditMessage(AuditLevel.ErrorCaption | AuditLevel.Notification, message);
            }
        }

        internal void ParseResponse(string response)
        {
            // Only trailing '\n' characters are removed. A trailing '\r' stays part of the value
            // and would then fail the exact string comparisons below.
            response = response.TrimEnd(new char[] { '\n' });

            // A leading '#' routes the reply to the numeric parser, with the '#' removed. All
            // other replies are treated as tag/value text.
            if (response[0] == '#')
            {
                response = response.Remove(0, 1);
                ParseNumericPropertyUpdate(response);
            }
            else
            {
                ParseAlphaPropertyUpdate(response);
            }
        }

        internal void ParseAlphaPropertyUpdate(string response)
        {
            string delim = "=!";
            // The split happens at the first '=' or '!' only, so any further '=' or '!' stays in
            // the value. For an input of "AZD!E12", tag is "AZD" and value is "E12". For an input
            // of "SN=AB=1", value is "AB=1".
            string[] split = response.Split(delim.ToCharArray(), 2);
            string tag = split[0];
            // When the reply has no separator, value stays null and the tag switch below receives
            // null. Cases that compare value then throw FormatException, and the Parse_ methods
            // get null.
            string value = null;

            if (split.GetLength(0) == 2)
            {
                value = split[1];
                    
                // This checks that the separator was '!' and was followed by 'E', which marks an
                // error reply. A '!' followed by anything else falls through to the normal tag
                // switch with value still starting after the '!'.
                if (response.StartsWith(tag + "!E"))
                {
                    // Remove(0, 1) drops the leading 'E', so ParseError gets only the text after
                    // "!E". For example, "E12" becomes "12".
                    ParseError(value.Remove(0, 1), tag);

                    // Each error clears the busy flag of the operation it belongs to, so the
                    // instrument is not reported busy forever after a failed command. Tags with no
                    // case here are only passed to ParseError.
                    switch (tag)
                    {
                        case "ADCTest":
                            m_ADCTestInProgress = false;
                            break;
                        case "AZD":
                            m_AZDInProgress = false;
                            break;
                        case "AZT":
                            m_AZTInProgress = false;
                            break;
                        case "FMCal":
                            m_FMCalInProgress = false;
                            // Calibration, initialization and dark-equate errors also clear the
                            // reset flag, because a reset is not finished once any of these steps
                            // has failed.
                            m_ResetInProgress = false;
                            break;
                        case "FMChk":
                            m_FMChkInProgress = false;
                            break;
                        case "FMDark":
                            m_FMDarkInProgress = false;
                            break;
                        case "FMI":
                            m_FMIInProgress = false;
                            m_ResetInProgress = false;
                            break;
                       case "FMTst":
                            m_FMTstInProgress = false;
                            break;
                        case "FMStd1":
                            m_FMStd1InProgress = false;
                            break;
                        case "FMSO1":
                            m_FMSO1InProgress = false;
                            break;
                        case "FMSO2":
                            m_FMSO2InProgress = false;
                            break;
                        case "FTest":
                            m_FTestInProgress = false;
                            break;
                        case "FMUV":
                            m_FMUVInProgress = false;
                            break;
                        case "GMCal":
                            m_GMCalInProgress = false;
                            m_ResetInProgress = false;
                            break;
                        case "GMChk":
                            m_GMChkInProgress = false;
                            break;
                        case "GMI":
                            m_GMIInProgress = false;
                            m_ResetInProgress = false;
                            break;
                        case "GMTst":
                            m_GMTstInProgress = false;
                            // After a failed wavelength test, the validation status returns to the
                            // reset state instead of keeping an earlier pass or fail.
                            m_prop_WvlValStatus.Update(0);   // Res(0), Fail(1), Pass(2)
                            break;
                        case "GMUC":
                            m_GMUCInProgress = false;
                            break;
                        case "IDet":
                            m_IDetInProgress = false;
                            m_ResetInProgress = false;
                            break;
                        case "LD":
                            m_LDInProgress = false;
                            break;
                        case "LV":
                            m_LVInProgress = false;
                            break;
                        case "Peak":
                            m_PeakInProgress = false;
                            break;
                        case "Stop":
                            m_StopInProgress = false;
                            break;
                        case "RDSDC":
                            m_RDSDCInProgress = false;
                            break;
                        case "WRD":
                            m_WRDInProgress = false;
                            break;
                        case "WSPT":
                            m_WSPTInProgress = false;
                            break;
                        case "WUP":
                            m_WUPInProgress = false;
                            break;
                    }
                    // Readiness is recomputed after the flags have changed. The return skips the
                    // normal tag switch, so an error reply never updates properties.
                    this.CalculateReady();

                    return;
                }
            }

            switch (tag)
            {
                // Custom commands for the VWD3000 (grouped to match the order in the manual):

                case "Avrg":
                    this.Parse_Avrg(value);             // Response to the "Scan" command.
                    break;
                
                case "ADCMode":
                    this.Parse_25(value);               // ADCMode
                    break;

                case "ADCTest":
                    this.Parse_ADCTest(value);          // Response to the "ADCTest" command.
                    break;

                case "AZD":
                    this.Parse_AZD(value);              // Response to the "AZD" command.
                    break;

                case "AZT":
                    this.Parse_AZT(value);              // Response to the "AZT" command.
                    break;

                case "BLC":                             // Response to the "BLC" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    break;

                case "BV":
                    m_prop_2.Update(value);             // Backup Version Property.
                    break;

                case "DACZO":
                    this.Parse_DACZO(value);            // Zero Offset for the DAC Board, set on Connect and when product configuration is loaded.
                    break;

                case "DACMode":
                    this.Parse_DACMode(value);          // Get or set the current D/A output signal and zero offset voltage.
                    break;

                case "DACRes":
                    this.Parse_DACRes(value);           // Get or set the digital to analog conversion resolution.
                    break;

                case "DB":
                    m_prop_11.Update(ParseInt32(value));   // Diode Array Temperature
                    break;

                case "DC":
                    m_prop_12.Update(ParseInt32(value));   // Optics Compartment Temperature
                    break;

                case "DCE":                             // Response to the "DCE" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    break;

                case "DDM":                             // Digital display mode
                    m_prop_159.Update(ParseInt32(value));
                    break;

                case "Door":                            // Response to the "Door" command.
                    this.Parse_146(value);
                    break;

                case "Dummy":                           // Response to the "Dummy" command.
                    this.Parse_Dummy(value);
                    break;

                case "ELog":
                    this.Parse_ELog(value);             // Error Log
                    break;

                case "FCtrl":                           // FCtrl, Device Responds to this on request and periodically on changes to FCtrl.
                    this.Parse_FCtrl(value);
                    break;
                
                case "FMI":                             // Update the Filter Mode Values.
                    // "." means the update was accepted and is still running, and "OK" means it
                    // has finished. Any other value is rejected. The same pattern applies to GMI
                    // and Peak.
                    if (value == ".")                   // An FMP was sent to update the Filter Mode Values.
                    {
                        m_FMIInProgress = true;
                        m_prop_33.Update(0);
                    }
                    else if (value == "OK")
                    {
                        m_FMIInProgress = false;
                        m_prop_33.Update(1);
                    }
                    else
                    {
                        throw new FormatException();
                    }
                    this.CalculateReady();
                    break;

                case "FV":
                    this.Parse_1(value);                // Firmware Version
                    break;

                case "FVWD4":                           // Response to the "FVWD4" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    // The firmware version check uses whatever m_prop_1 holds when the FVWD4 reply
                    // arrives. An OK from firmware below the threshold aborts through
                    // NotSupportedException, which OnTextModeResponse rethrows to its caller
                    // instead of auditing it. The check is skipped when the emulator is
                    // configured.
                    if (!Driver.Cfg.NeedsEmulator && VersionStrToInt(m_prop_1.Value) < 2001500)
                    {
                        throw new NotSupportedException();
                    }
                    break;

                case "FMAuto":
                    this.Parse_FMAuto(value);           // Filter Mode Auto
                    break;

                case "FMCal":
                    this.Parse_FMCal(value);            // Filter Mode Calibrate
                    break;
                case "FMChk":
                    this.Parse_FMChk(value);            // Filter Mode Check
                    break;

                case "FMDark":
                    this.Parse_FMDark(value);           // Filter Mode Dark
                    break;

                case "FMTst":
                    this.Parse_FMTst(value);            // Filter Mode Test
                    break;

                case "FMStd1":
                    this.Parse_FMStd1(value);             // Filter Mode Standard One
                    break;

                case "FMSO1":
                    this.Parse_FMSO1(value);             // Filter Mode Sample Only One
                    break;

                case "FMSO2":
                    this.Parse_FMSO2(value);             // Filter Mode Sample Only Two
                    break;

                case "FTest":
                    this.Parse_FTest(value);            // Filter Mode Test
                    break;

                case "FMUV":
                    this.Parse_FMUV(value);             // Filter Mode update retained value.
                    break;

                case "GMCal":
                    this.Parse_GMCal(value);            // Grating Mode Calibrate
                    break;
                
                case "GMChk":
                    this.Parse_GMChk(value);            // Grating Mode Check
                    break;

                 case "GMTst":
                    this.Parse_GMTst(value);            // Grating Mode Test
                    break;

                case "GMFUC":                           // Response to the "GMFUC" command.
                    if (value == "OK") { }
                    else
                    {
                        throw new FormatException();
                    }
                    break;

                case "GMUC":
                    this.Parse_GMUC(value);             // Grating Mode update retained value.
                    break;

                case "IDet":
                    this.Parse_IDet(value);             // Integrate Dark Equate
                    break;

                case "GMP":
                    this.Parse_GMP(value);                  // Grating Mode Parameters
                    break;

                case "FCap":
                    this.Parse_Feature_Capabilities(value);   // Feature Capabilities
                    break;

                case "FMS":
                    this.Parse_FMS(value);              // Filter Mode Status Retained Value
                    break;

                case "GMI":
                    if (value == ".")       // An FMP was sent to update the retained Grating Mode Values.
                    {
                        m_GMIInProgress = true;
                        m_prop_36.Update(0);

                    }
                    else if (value == "OK")
                    {
                        m_GMIInProgress = false;
                        m_prop_36.Update(1);
                    }
                    else
                    {
                        throw new FormatException();
                    }
                    this.CalculateReady();
                    break;

                case "GMS":
                    this.Parse_GMS(value);              // Grating Mode Status
                    break;

                case "GMCP":
                    this.Parse_61(value);               // Physics of the grating mode, ADC compensated.
                    break;

                case "GMRM":                            // Response to the "GMRM" command.
                    this.Parse_GMRM(value);
                    break;

                case "GMMC":                            // Response to the "GMMC" command.
                    this.Parse_GMMC(value);
                    break;

                case "GMCT":                            // Response to the "GMCT" command.
                    this.Parse_GMCT(value);
                    break;

                case "GV":
                    m_prop_3.Update(value);             // Get Firmware Version
                    break;

                case "HV":                              // Response to the "HV" command.
                    this.Parse_9(value);                   // Hardware Version
                    break;

                case "In1":
                    this.Parse_In1(value);              // Analog Input Setup
                    break;

                case "In2":
                    this.Parse_In2(value);              // Analog Input Setup
                    break;

                case "In3":
                    this.Parse_In3(value);              // Analog Input Setup
                    break;

                case "In4":
                    this.Parse_In4(value);              // Analog Input Setup
                    break;

                case "LCov":                            // Response to the "LCov" command.
                    this.Parse_147(value);
                    break;

                case "LD":                              // Response to the "LD" command.
                    this.Parse_26(value);
                    break;

                case "LI":                              // Response to the "LI" command.
                    this.Parse_LI(value);
                    break;

                case "LILim":                           // Response to the "LILim" command.
                    this.Parse_LILim(value);
                    break;

                case "LPwrOn":                          // Lamps On LED
                    this.Parse_LPwrOn(value);
                    break;

                case "LV":                              // Response to the "LV" command.
                    this.Parse_27(value);
                    break;

                case "Leak":                            // Response to the "Leak' command.
                    this.Parse_145(value);
                    break;

                case "LkMode":
                    this.Parse_LkMode(value);           // Response to an LkMode command.
                    break;
                
                case "MfgID":                           // Response to the "MfgID" command.
                    this.Parse_MfgID(value);
                    break;

                case "Out1":
                    this.Parse_Out1(value);             // Analog Output Setup
                    break;

                case "Out2":
                    this.Parse_Out2(value);             // Analog Output Setup
                    break;

                case "Out3":
                    this.Parse_Out3(value);             // Analog Output Setup
                    break;

                case "Out4":
                    this.Parse_Out4(value);             // Analog Output Setup
                    break;

                case "Peak":
                    if (value == ".")
                    {
                        m_PeakInProgress = true;
                    }
                    else if (value == "OK")
                    {
                        m_PeakInProgress = false;
                    }
                    else
                    {
                        throw new FormatException();
                    }
                    this.CalculateReady();
                    break;

                case "Run":                             // Response to the "Run" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    // After a successful Run, device termination is delayed for up to 20 units of
                    // TerminationTimeout. Only an OK or "-" reply to Stop lifts that delay.
                    m_prop_acqState.Update(1);      // Idle
                    Device.DelayTermination = true;
                    Device.TerminationTimeout = 20;
                    break;

                case "RDDC":                            // Response to the "RDDC" command.
                    this.Parse_RDDC(value);
                    break;

                case "RDSDC":                          // Response to the "RDSDC" command.
                    this.Parse_RDSDC(value);
                    break;

                case "RdyChk":
                    this.Parse_RdyChk(value);           // Device specific flags indicating readiness to start operations.
                    break;

                case "SFD":                             // Response to the "SFD" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    break;

                case "SN":
                    Parse_SN(value);                    // Serial Number
                    break;

                case "SOTL":
                    Parse_SOTL(value);                  // Survey of the Last,  Ss, Scanning, GM or FM products.
                    break;

                case "Scan":
                    Parse_Scan(value);                  // Response to the "Scan" command.
                    break;

                case "Ss":
                    this.Parse_13(value);               // System status.
                    break;

                case "Step":
                    this.Parse_66(value);
                    break;
                
                case "Stop":                            // Response to the "Stop" command.                
                    if (value == "OK")
                    {
                        m_prop_acqState.Update(0);  // Ready
                        m_StopInProgress = false;
                        Device.DelayTermination = false;
                    }
                    else if (value == "-")          // Indicates the Stop request was not needed, because device is Ready.
                    {
                        m_prop_acqState.Update(0);  // Ready
                        m_StopInProgress = false;
                        Device.DelayTermination = false;
                    }
                    else if (value == ".")          // Indicates the Stop request is accepted, because device is not Ready.
                    {
                        // A "." reply leaves DelayTermination set, because the device is still
                        // stopping. The final OK reply clears it.
                        m_prop_acqState.Update(2);  // Stopping ...
                        m_StopInProgress = true;
                    }
                    else
                    {
                        throw new FormatException();
                    }
                    this.CalculateReady();
                    break;

                case "Svc":                             // Service mode active.
                    // Only these two exact codes turn service mode on. Any other value, including
                    // an empty one, turns it off.
                    if (value == "9137" || value == "87794")
                    {
                        m_prop_serviceCode.Update(1);
                    }
                    else
                    {
                        m_prop_serviceCode.Update(0);
                    }
                    break;

                case "Sync":                            // Response to the "Sync" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    break;

                case "TC":
                    Parse_TC(value);                    // Response to the "TC" command.
                    break;

                case "TInt":
                    Parse_TInt(value);                  // Photometric integration time.
                    break;

                case "US":                              // Response to the "US" command.
                    if (value != "OK")
                    {
                        throw new FormatException();
                    }
                    break;

                case "WCnt":
                    this.Parse_WCnt(value);             // Counts for lamps and the filter wheel and monochromator turrets.
                    break;

                case "WGD":
                    this.Parse_WGD(value);              // Selected wavelength.
                    break;

                case "WID":
                    this.Parse_WID(value);              // Response to the "WID" command.
                    break;

                case "WMS":
                    this.Parse_WMS(value);              // Response to the "WMS" command.
                    break;

                 case "WQual":
                    this.Parse_WQual(value);            // Lamp on, Issues with the lambda filter or absorption filter
                    break;

                 case "WRD":                            // Response to the "WRD" command.
                    this.Parse_WRD(value);
                    break;

                case "WSPT":                            // Response to the "WSPT" command.
                    this.Parse_WSPT(value);
                    break;

                case "WSvc":                            // Lamps disabled, Undefined configurations
                    this.Parse_WSvc(value);
                    break;

                case "WUCh":                            // Response to the "WUCh" command.
                    this.Parse_242(value);
                    break;

                 case "WUP":                            // Response to the "WUP" command.
                    this.Parse_WUP(value);
                    break;

                // All other known responses for the VWD3000 are acknowledged and ignored.

                case "Clock":
                case "Cont":
                case "Diag":
                case "Hold":
                case "In":
                    break;

                default:
                    throw new System.FormatException();
            }
        }       //  internal void ParseAlphaPropertyUpdate(string response)

    }       //  internal class VWD3000_Main
}       //  namespace Mivotor.VWD3000
