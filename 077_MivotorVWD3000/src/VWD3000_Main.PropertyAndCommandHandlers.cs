/*
 * Turns property changes and commands from the host into text commands for the detector, each
 * queued through TaskSend as a command name plus a parameter string. Many device commands take
 * several comma-separated slots; each handler fills only its own slot and leaves the others empty,
 * for example ",,," + value for the fourth of four. Handlers that touch scanning or calibration
 * refuse while ScanInProgress and log an audit error. Long-running actions raise their InProgress
 * flag and call CalculateReady before queuing the command. The firmware-property commands share a
 * 21-entry buffer: clear it, fill entries by index, then submit them joined as one parameter
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Net.Sockets;
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
        private void On_24D(SetPropertyEventArgs e)
        {
            // Channel D fills only the fourth slot of Avrg.
            TaskSend("Avrg", ",,," + Int32FromIntEventArgs(e));
        }

        /// <summary>
        /// Only -1 and 0 to 3 send anything: -1 sends the text "T" and 0 to 3 are passed through as
        /// the same integer. Any other value is dropped without an error or audit message.
        /// </summary>
        private void On_25(SetPropertyEventArgs e)
        {
            switch (Int32FromIntEventArgs(e))
            {
                case -1:
                    TaskSend("ADCMode", "T");
                    break;
                case 0:
                    TaskSend("ADCMode", 0);
                    break;
                case 1:
                    TaskSend("ADCMode", 1);
                    break;
                case 2:
                    TaskSend("ADCMode", 2);
                    break;
                case 3:
                    TaskSend("ADCMode", 3);
                    break;
            }
        }

        /// <summary>
        /// Only 0 and 1 are sent; other values are ignored. For 1, m_LDInProgress is raised before
        /// the command is queued, so the flag is already set when the device answers.
        /// </summary>
        private void On_26(SetPropertyEventArgs e)
        {
            if (Int32FromIntEventArgs(e) == 0) TaskSend("LD", 0);
            if (Int32FromIntEventArgs(e) == 1)
            {
                m_LDInProgress = true;
                TaskSend("LD", 1);
            }
        }

        /// <summary>
        /// Same pattern as On_26: only 0 and 1 are sent, and 1 raises m_LVInProgress before
        /// queuing.
        /// </summary>
        private void On_27(SetPropertyEventArgs e)
        {
            if (Int32FromIntEventArgs(e) == 0) TaskSend("LV", 0);
            if (Int32FromIntEventArgs(e) == 1)
            {
                m_LVInProgress = true;
                TaskSend("LV", 1);
            }
        }

        /// <summary>
        /// Integer division truncates, so 1234 is sent as 123 and 9 as 0.
        /// </summary>
        private void On_42(SetPropertyEventArgs e)
        {
            TaskSend("GMCT", Int32FromIntEventArgs(e) / 10);
        }

        /// <summary>
        /// The local property is updated before sending, and only when no scan runs. The value
        /// times ten goes in the first of four Scan slots, so 200 becomes "2000,,,".
        /// </summary>
        private void On_ScanStartWavelength(SetPropertyEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_prop_ScanStartWavelength.Update(Int32FromIntEventArgs(e));

            TaskSend("Scan", string.Concat(Int32FromIntEventArgs(e) * 10, ",,,"));
        }

        /// <summary>
        /// Second Scan slot, also scaled by ten, so 600 becomes ",6000,,".
        /// </summary>
        private void On_ScanEndWavelength(SetPropertyEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_prop_ScanEndWavelength.Update(Int32FromIntEventArgs(e));

            TaskSend("Scan", string.Concat(",", Int32FromIntEventArgs(e) * 10, ",,"));
        }

        /// <summary>
        /// Third Scan slot. The value comes from the double argument through
        /// Int32FromDoubleEventArgs, and no local property is updated here.
        /// </summary>
        private void On_54(SetPropertyEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }
            TaskSend("Scan", string.Concat(",,", Int32FromDoubleEventArgs(e, 1), ","));
        }

        /// <summary>
        /// Fourth Scan slot, divided by ten with integer truncation, so 25 is sent as ",,,2".
        /// </summary>
        private void On_55(SetPropertyEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }
            TaskSend("Scan", string.Concat(",,,", Int32FromIntEventArgs(e) / 10));
        }

        /// <summary>
        /// Each preset speed sends a fixed pair for the third and fourth Scan slots and leaves the
        /// wavelength slots alone; for example 5 sends ",,10,20". 0 only logs a warning and sends
        /// nothing. Any other value is ignored without a message.
        /// </summary>
        private void On_ScanSpeed(SetPropertyEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }
            int scanSpeedSource = Int32FromIntEventArgs(e);
            switch (scanSpeedSource)
            {
                case 1:
                    TaskSend("Scan", ",,5,50");
                    break;
                case 5:
                    TaskSend("Scan", ",,10,20");
                    break;
                case 10:
                    TaskSend("Scan", ",,10,10");
                    break;
                case 33:
                    TaskSend("Scan", ",,10,3");
                    break;
                case 0:
                    Device.AuditMessage(AuditLevel.Warning, Resources.cannot_set_user_speed);
                    break;
            } 
        }

        /// <summary>
        /// Checks the value the speed property will have at this point of the run, as tracked by
        /// PreflightTracker, and not its current device value. An unknown value gives a
        /// normal-level notice. 0 gives the same warning On_ScanSpeed would give. Neither case
        /// stops the run here.
        /// </summary>
        private void OnPreflight_ScanSpeed(SetPropertyEventArgs e)
        {
            PreflightTracker pft = new PreflightTracker(e.RunContext);
            int? scanSpeed = pft.CurrentValue(m_prop_ScanSpeed);
            if (!scanSpeed.HasValue)
            {
                Device.AuditMessage(AuditLevel.Normal, Resources.Cannot_perform_ready_check);
            }
            else if (scanSpeed == 0)
            {
                Device.AuditMessage(AuditLevel.Warning, Resources.cannot_set_user_speed);
            }
        }

        private void On_StopScan(CommandEventArgs e)
        {
            TaskSend("Scan", "-");
        }

        /// <summary>
        /// 1000 is divided by the double and the result is truncated to an integer step, so 2.5
        /// sends 400 and 3 sends 333.
        /// </summary>
        private void On_DCR(SetPropertyEventArgs e)
        {
            TaskSend("Step", (int)(1000 / DoubleFromDoubleEventArgs(e)));
        }

        /// <summary>
        /// Sends the same Step command as On_DCR, but with the integer unchanged.
        /// </summary>
        private void On_66(SetPropertyEventArgs e)
        {
            TaskSend("Step", Int32FromIntEventArgs(e));
        }

        /// <summary>
        /// Integer division by 500 truncates, so 1999 is sent as 3.
        /// </summary>
        private void On_67(SetPropertyEventArgs e)
        {
            TaskSend("TInt", Int32FromIntEventArgs(e) / 500);
        }

        /// <summary>
        /// On_90 to On_93 pass their integer unchanged, each to its own Out command.
        /// </summary>
        private void On_90(SetPropertyEventArgs e)
        {
            TaskSend("Out1", Int32FromIntEventArgs(e));
        }

        private void On_91(SetPropertyEventArgs e)
        {
            TaskSend("Out2", Int32FromIntEventArgs(e));
        }

        private void On_92(SetPropertyEventArgs e)
        {
            TaskSend("Out3", Int32FromIntEventArgs(e));
        }

        private void On_93(SetPropertyEventArgs e)
        {
            TaskSend("Out4", Int32FromIntEventArgs(e));
        }

        /// <summary>
        /// Values 0 to 12 choose a fixed token for the first of two DACMode slots. The trailing
        /// comma leaves the second slot empty. Any other value throws ArgumentException before
        /// anything is sent.
        /// </summary>
        private void On_123(SetPropertyEventArgs e)
        {
            switch (Int32FromIntEventArgs(e))
            {
                case 0: TaskSend("DACMode", "rA,"); break;
                case 1: TaskSend("DACMode", "rB,"); break;
                case 2: TaskSend("DACMode", "rC,"); break;
                case 3: TaskSend("DACMode", "rD,"); break;
                case 4: TaskSend("DACMode", "mA,"); break;
                case 5: TaskSend("DACMode", "mB,"); break;
                case 6: TaskSend("DACMode", "mC,"); break;
                case 7: TaskSend("DACMode", "mD,"); break;
                case 8: TaskSend("DACMode", "AA,"); break;
                case 9: TaskSend("DACMode", "AB,"); break;
                case 10: TaskSend("DACMode", "AC,"); break;
                case 11: TaskSend("DACMode", "AD,"); break;
                case 12: TaskSend("DACMode", "D,"); break;
                default: throw new ArgumentException(Resources.ae_setDacMode_improperMode);
            }
        }

        /// <summary>
        /// Mirrors On_123 for the second DACMode slot, using the same 0 to 12 table and the same
        /// exception for other values.
        /// </summary>
        private void On_124(SetPropertyEventArgs e)
        {
            switch (Int32FromIntEventArgs(e))
            {
                case 0: TaskSend("DACMode", ",rA"); break;
                case 1: TaskSend("DACMode", ",rB"); break;
                case 2: TaskSend("DACMode", ",rC"); break;
                case 3: TaskSend("DACMode", ",rD"); break;
                case 4: TaskSend("DACMode", ",mA"); break;
                case 5: TaskSend("DACMode", ",mB"); break;
                case 6: TaskSend("DACMode", ",mC"); break;
                case 7: TaskSend("DACMode", ",mD"); break;
                case 8: TaskSend("DACMode", ",AA"); break;
                case 9: TaskSend("DACMode", ",AB"); break;
                case 10: TaskSend("DACMode", ",AC"); break;
                case 11: TaskSend("DACMode", ",AD"); break;
                case 12: TaskSend("DACMode", ",D"); break;
                default: throw new ArgumentException(Resources.ae_setDacMode_improperMode);
            }
        }

        /// <summary>
        /// First of two DACZO slots; On_126 fills the second.
        /// </summary>
        private void On_125(SetPropertyEventArgs e)
        {
            TaskSend("DACZO", string.Concat(Int32FromIntEventArgs(e), ","));
        }

        private void On_126(SetPropertyEventArgs e)
        {
            TaskSend("DACZO", string.Concat(",", Int32FromIntEventArgs(e)));
        }

        /// <summary>
        /// Values 0 to 5 choose a token for the first DACRes slot. Anything else throws
        /// ArgumentException.
        /// </summary>
        private void On_127(SetPropertyEventArgs e)
        {
            switch (Int32FromIntEventArgs(e))
            {
                case 0: TaskSend("DACRes", "m,"); break;
                case 1: TaskSend("DACRes", "h,"); break;
                case 2: TaskSend("DACRes", "l,"); break;
                case 3: TaskSend("DACRes", "M,"); break;
                case 4: TaskSend("DACRes", "H,"); break;
                case 5: TaskSend("DACRes", "L,"); break;
                default: throw new ArgumentException(Resources.ae_setDacRes_improperRes);
            }
        }

        /// <summary>
        /// Second DACRes slot, with the same table and exception as On_127.
        /// </summary>
        private void On_128(SetPropertyEventArgs e)
        {
            switch (Int32FromIntEventArgs(e))
            {
                case 0: TaskSend("DACRes", ",m"); break;
                case 1: TaskSend("DACRes", ",h"); break;
                case 2: TaskSend("DACRes", ",l"); break;
                case 3: TaskSend("DACRes", ",M"); break;
                case 4: TaskSend("DACRes", ",H"); break;
                case 5: TaskSend("DACRes", ",L"); break;
                default: throw new ArgumentException(Resources.ae_setDacRes_improperRes);
            }
        }

        /// <summary>
        /// The first FCtrl slot is always "E" and the value goes in the fifth slot. A converted
        /// value of 0 is sent as "-" rather than "0".
        /// </summary>
        private void On_137S(SetPropertyEventArgs e)
        {
            int chLowOut = Int32FromDoubleEventArgs(e, 1);
            if (chLowOut == 0) TaskSend("FCtrl", "E,,,,-");
            else TaskSend("FCtrl", string.Concat("E,,,,", chLowOut));
        }

        /// <summary>
        /// Same as On_137S, but with "L" in the first slot.
        /// </summary>
        private void On_139S(SetPropertyEventArgs e)
        {
            int chHighOut = Int32FromDoubleEventArgs(e, 1);
            if (chHighOut == 0) TaskSend("FCtrl", "L,,,,-");
            else TaskSend("FCtrl", string.Concat("L,,,,", chHighOut));
        }

        private void On_159(SetPropertyEventArgs e)
        {
            TaskSend("DDM", Int32FromIntEventArgs(e));
        }

        /// <summary>
        /// On_176, On_177 and On_218 fill the first, second and third RDDC slots.
        /// </summary>
        private void On_176(SetPropertyEventArgs e)
        {
            TaskSend("RDDC", string.Concat(Int32FromIntEventArgs(e), ",,"));
        }

        private void On_177(SetPropertyEventArgs e)
        {
            TaskSend("RDDC", string.Concat(",", Int32FromIntEventArgs(e), ","));
        }

        private void On_218(SetPropertyEventArgs e)
        {
            TaskSend("RDDC", string.Concat(",,", Int32FromIntEventArgs(e)));
        }

        /// <summary>
        /// First of two LPwrOn slots; On_VISAutoOn fills the second.
        /// </summary>
        private void On_UVAutoOn(SetPropertyEventArgs e)
        {
            TaskSend("LPwrOn", string.Concat(Int32FromIntEventArgs(e), ","));
        }

        private void On_VISAutoOn(SetPropertyEventArgs e)
        {
            TaskSend("LPwrOn", string.Concat(",", Int32FromIntEventArgs(e)));
        }

        /// <summary>
        /// The event must be a SetStringPropertyEventArgs. Otherwise arg is null and reading
        /// NewValue throws. The raw string goes in the first of five RdyChk slots.
        /// </summary>
        private void On_RdyChk_Mask(SetPropertyEventArgs e)
        {
            SetStringPropertyEventArgs arg = e as SetStringPropertyEventArgs;
            TaskSend("RdyChk", arg.NewValue + ",,,,");
        }

        /// <summary>
        /// Second of the five RdyChk slots.
        /// </summary>
        private void On_RdyChk_LampTempDelta(SetPropertyEventArgs e)
        {
            TaskSend("RdyChk", string.Concat(",", Int32FromDoubleEventArgs(e, 1), ",,,"));
        }

        /// <summary>
        /// Fourth RdyChk slot. The third slot is left empty by every handler here.
        /// </summary>
        private void On_RdyChk_Drift(SetPropertyEventArgs e)
        {
            TaskSend("RdyChk", string.Concat(",,,", Int32FromDoubleEventArgs(e, 1), ","));
        }

        /// <summary>
        /// Fifth RdyChk slot, taking the integer unchanged.
        /// </summary>
        private void On_RdyChk_EquilTime(SetPropertyEventArgs e)
        {
            TaskSend("RdyChk", string.Concat(",,,,", Int32FromIntEventArgs(e)));
        }

        /// <summary>
        /// Stores the name locally only; no device command is sent.
        /// </summary>
        private void On_DemoFileName(SetPropertyEventArgs e)
        {
            SetStringPropertyEventArgs arg = e as SetStringPropertyEventArgs;
            m_prop_demoFileName.Update(arg.NewValue);
        }

        /// <summary>
        /// Two commands are queued in order: the query first, then the code itself.
        /// </summary>
        private void On_ServiceCode(SetPropertyEventArgs e)
        {
            TaskSend("Svc", "?");
            TaskSend("Svc", Int32FromIntEventArgs(e));
        }

        /// <summary>
        /// Any value other than 1 counts as 0. The result is kept in m_last_acqState so it can be
        /// applied again through RestoreLastAcqOn.
        /// </summary>
        private void On_AcqState(SetPropertyEventArgs e)
        {
            if (Int32FromIntEventArgs(e) == 1)
            {
                m_last_acqState = 1;
            }
            else
            {
                m_last_acqState = 0;
            }
            RestoreLastAcqOn();
        }

        /// <summary>
        /// State 1 queues Run followed by Sync, in that order. Every other state queues Stop.
        /// </summary>
        private void RestoreLastAcqOn()
        {
            if (m_last_acqState == 1)
            {
                TaskSend("Run");
                TaskSend("Sync");
            }
            else TaskSend("Stop");
        }

        /// <summary>
        /// Updates only the local filter property; nothing is sent.
        /// </summary>
        private void On_Filter(SetPropertyEventArgs e)
        {
            m_prop_filter.Update(Int32FromIntEventArgs(e));
        }

        /// <summary>
        /// First of two TC slots, converted with 2 as the second argument of
        /// Int32FromDoubleEventArgs. On_TcFactor fills the second slot the same way.
        /// </summary>
        private void On_ResponseTime(SetPropertyEventArgs e)
        {
            TaskSend("TC", string.Concat(Int32FromDoubleEventArgs(e, 2), ","));
        }

        private void On_TcFactor(SetPropertyEventArgs e)
        {
            TaskSend("TC", string.Concat(",", Int32FromDoubleEventArgs(e, 2)));
        }

        /// <summary>
        /// Writes the value back to whichever property raised the event. Properties that are not
        /// double properties are skipped silently, and nothing is sent to the device.
        /// </summary>
        private void On_IIRCoefficient(SetPropertyEventArgs e)
        {
            IDoubleProperty prop = e.Property as IDoubleProperty;
            if (prop != null)
                prop.Update(DoubleFromDoubleEventArgs(e));
        }

        /// <summary>
        /// Parses free text typed by the user. A trailing "?" becomes a query, so "Avrg?" sends
        /// ("Avrg", "?"). Text containing "=" is split into name and value, so "GMCT=5" sends
        /// ("GMCT", "5"). Only the first two pieces are used, so "a=b=c" sends "b". Any other text
        /// is sent with an empty parameter.
        /// </summary>
        private void On_CmdString(CommandEventArgs e)
        {
            IStringParameterValue param = e.ParameterValue(m_cmd_CmdString.FindParameter("String")) as IStringParameterValue;
            string task = param.Value;
            if (task.EndsWith("?")) TaskSend(task.Remove(task.Length - 1, 1), "?");
            else if (task.Contains("="))
            {
                string[] strs = task.Split(new char[] { '=' });
                TaskSend(strs[0], strs[1]);
            }
            else TaskSend(task, "");
        }


        #region Firmware Property Command Support

        /// <summary>
        /// Resets all 21 buffer entries to empty strings, ready for a new set of BufferFWProperty
        /// calls.
        /// </summary>
        private void ClearFWPropertyBuffer_OnCommand(CommandEventArgs args)
        {
            ICommand _ = m_cmd_clearFWPropertyBuffer;
            for (int i = 0; i < 21; i++)
                m_firmwarePropertyBuffer[i] = string.Empty;
        }


        /// <summary>
        /// Stores one buffer entry at the given index. The index must lie within the buffer that
        /// Submit reads as 21 entries. The string, int and double values are checked in that order,
        /// so if several are present the last one applies. Strings are wrapped in double quotes.
        /// Doubles are rounded with Math.Round, which rounds halves to even, so 2.5 is stored as
        /// "2".
        /// </summary>
        private void BufferFWProperty_OnCommand(CommandEventArgs args)
        {
            ICommand _ = m_cmd_bufferFWProperty;
            IIntParameterValue paramIndex = args.ParameterValue(args.Command.FindParameter("index")) as IIntParameterValue;

            IStringParameterValue paramStrValue = args.ParameterValue(args.Command.FindParameter("strValue")) as IStringParameterValue;
            if (paramIndex != null && paramIndex.Value != null && paramIndex.Value.HasValue && paramStrValue != null)
                m_firmwarePropertyBuffer[paramIndex.Value.Value] = string.Format("\"{0}\"", paramStrValue.Value);

            IIntParameterValue paramIntValue = args.ParameterValue(args.Command.FindParameter("intValue")) as IIntParameterValue;
            if (paramIndex != null && paramIndex.Value != null && paramIndex.Value.HasValue && paramIntValue != null && paramIntValue.Value != null)
                m_firmwarePropertyBuffer[paramIndex.Value.Value] = string.Format("{0}", paramIntValue.Value.Value);

            IDoubleParameterValue paramDoubleValue = args.ParameterValue(args.Command.FindParameter("doubleValue")) as IDoubleParameterValue;
            if (paramIndex != null && paramIndex.Value != null && paramIndex.Value.HasValue && paramDoubleValue != null && paramDoubleValue.Value != null)
                m_firmwarePropertyBuffer[paramIndex.Value.Value] = string.Format("{0}", Math.Round(paramDoubleValue.Value.Value));
        }

        /// <summary>
        /// The token parameter is the command name. All 21 entries are joined with commas and
        /// trailing commas are trimmed, so only empty entries at the end drop out. For example,
        /// entry 0 = "5" and entry 2 = "7" give "5,,7". The buffer keeps its contents after
        /// submitting.
        /// </summary>
        private void Submit_OnCommand(CommandEventArgs args)
        {
            ICommand _ = m_cmd_submitFWProperty;
            IStringParameterValue paramValue = args.ParameterValue(args.Command.FindParameter("token")) as IStringParameterValue;
            if (paramValue != null)
            {
                // build a command string from the internal Firmware property buffer
                string strValue = string.Empty;
                for (int i = 0; i < 21; i++)
                {
                    if (i > 0) strValue += ",";
                    strValue += m_firmwarePropertyBuffer[i];
                }

                // Submit command string
                TaskSend(paramValue.Value, strValue.TrimEnd(new char[] { ',' }));
            }
        }
        #endregion



        // start diagnostic screen
        internal void StartDiag()
        {
            // The current scan wavelengths are saved before Diag is switched on, so StopDiag can
            // put them back afterwards.
            m_diag_InProgress = true;
            m_diag_ScanStartWavelength = m_prop_ScanStartWavelength.Value;
            m_diag_ScanEndWavelength = m_prop_ScanEndWavelength.Value;

            TaskSend("Diag", "1");
        }

        // end diagnostic screen
        internal void StopDiag()
        {
            // The flag is cleared first. "Diag 0" is queued only when a send queue exists.
            m_diag_InProgress = false;

            if (m_SendQueue != null)
                TaskSend("Diag", "0");

            // The saved wavelengths are restored in the local properties whether or not the Diag
            // command was sent. No Scan command goes to the device here.
            m_prop_ScanStartWavelength.Update(m_diag_ScanStartWavelength);
            m_prop_ScanEndWavelength.Update(m_diag_ScanEndWavelength);
        }


        /// <summary>
        /// On_DummyA to On_DummyD fill the first to fourth Dummy slots.
        /// </summary>
        private void On_DummyA(SetPropertyEventArgs e)
        {
            TaskSend("Dummy", string.Concat(Int32FromIntEventArgs(e), ",,,"));
        }

        private void On_DummyB(SetPropertyEventArgs e)
        {
            TaskSend("Dummy", string.Concat(",", Int32FromIntEventArgs(e), ",,"));
        }

        private void On_DummyC(SetPropertyEventArgs e)
        {
            TaskSend("Dummy", string.Concat(",,", Int32FromIntEventArgs(e), ","));
        }

        private void On_DummyD(SetPropertyEventArgs e)
        {
            TaskSend("Dummy", string.Concat(",,,", Int32FromIntEventArgs(e)));
        }

        /// <summary>
        /// A missing "At" parameter throws ArgumentException. The cast also needs the parameter
        /// value to be present. The value times ten is truncated, so 254.37 is sent as 2543. The
        /// flag is set and CalculateReady runs before the command is queued.
        /// </summary>
        private void On_Peak(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            IDoubleParameterValue param = e.ParameterValue(m_cmd_Peak.FindParameter("At")) as IDoubleParameterValue;
            if (param == null) throw new ArgumentException(Resources.ae_internalError_requiredParameterMissing);
            double value = (double)param.Value;

            m_PeakInProgress = true;
            CalculateReady();
            TaskSend("Peak", (int)(value * 10));
        }

        /// <summary>
        /// While an autozero is already running, the call returns silently, before the scan check
        /// and without any audit message.
        /// </summary>
        private void On_AZD(CommandEventArgs e)
        {
            if (AZInProgress) return;
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_AZDInProgress = true;
            CalculateReady();
            TaskSend("AZD", 1);
        }

        /// <summary>
        /// Same guards as On_AZD, but it raises m_AZTInProgress and sends AZT with the fixed value
        /// 1000.
        /// </summary>
        private void On_AZT(CommandEventArgs e)
        {
            if (AZInProgress) return;
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_AZTInProgress = true;
            CalculateReady();
            TaskSend("AZT", 1000);
        }

        /// <summary>
        /// Does the same as On_AZD: the same guards, the same flag and the same AZD command.
        /// </summary>
        private void On_Autozero(CommandEventArgs e)
        {
            if (AZInProgress) return;
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_AZDInProgress = true;
            CalculateReady();
            TaskSend("AZD", 1);
        }

        /// <summary>
        /// The BLC command is queued before m_scanBL and the counters are cleared locally.
        /// </summary>
        private void On_BLC(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            TaskSend("BLC");

            m_scanBL.Clear();
            ClearCounters();
        }

        /// <summary>
        /// Runs in this order: raise the flag, recompute readiness, clear the error fields, then
        /// queue FMCal.
        /// </summary>
        internal void On_FMCal(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_FMCalInProgress = true;
            CalculateReady();

            // FMCal calls actually may end with errors missed during setting CalculateReady
            // We don't need any further output on the Calib dialog, so set all OA conditions manually
            ErrorText = ""; ErrorCode = 0;

            TaskSend("FMCal");
        }

        internal void On_FMChk(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_FMChkInProgress = true;
            CalculateReady();

            // FMChk calls actually may end with errors missed during setting CalculateReady
            // We don't need any further output on the Calib dialog, so set all OA conditions manually
            ErrorText = ""; ErrorCode = 0;

            // string.Concat with a single argument simply yields "6".
            TaskSend("FMChk", string.Concat("6"));
        }

        internal void On_FMDark(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_FMDarkInProgress = true;
            CalculateReady();

            TaskSend("FMDark");
        }

        internal void On_FMTst(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_FMTstInProgress = true;
            CalculateReady();

            // FMTst does update the status message upon finishing, set all OA status manually to clear message
            ErrorText = ""; ErrorCode = 0;

            TaskSend("FMTst");
        }

        /// <summary>
        /// Unlike the calibration handlers above it, On_FMStd1, On_FMSO1, On_FMSO2 and On_FMUV have
        /// no scan guard. They only set their flag and recompute readiness before sending.
        /// </summary>
        internal void On_FMStd1(CommandEventArgs e)
        {
            m_FMStd1InProgress = true;
            CalculateReady();

            TaskSend("FMStd1");
        }

        internal void On_FMSO1(CommandEventArgs e)
        {
            m_FMSO1InProgress = true;
            CalculateReady();

            TaskSend("FMSO1");
        }

        internal void On_FMSO2(CommandEventArgs e)
        {
            m_FMSO2InProgress = true;
            CalculateReady();

            TaskSend("FMSO2");
        }

        internal void On_FMUV(CommandEventArgs e)
        {
            m_FMUVInProgress = true;
            CalculateReady();

            TaskSend("FMUV");
        }

        internal void On_GMCal(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_GMCalInProgress = true;
            CalculateReady();

            TaskSend("GMCal");
        }

        internal void On_GMI(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_GMIInProgress = true;
            CalculateReady();

            TaskSend("GMI");
        }

        internal void On_GMUC(CommandEventArgs e)
        {
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.Error, Resources.Not_while_Scan);
                return;
            }

            m_GMUCInProgress = true;
            CalculateReady();

            TaskSend("GMUC");
        }

        /// <summary>
        /// Sends GMFUC with "S" directly, with no scan guard, no progress flag and no readiness
        /// update.
        /// </summary>
        internal void On_GMUCStore(CommandEventArgs e)
        {
            TaskSend("GMFUC", string.Concat("S"));
        }

        /// <summary>
        /// Sends SFD with no parameter and no guard.
        /// </summary>
        private void On_SFD(CommandEventArgs e)
        {
            TaskSend("SFD");
        }

    }				
}
