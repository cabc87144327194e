/*
 * Exposes a GC on/off valve with a State symbol and On and Off commands, each taking an optional
 * duration. State reads the valve's GC status and writes the method's initial state. In preflight,
 * every On or Off step becomes a state event at its retention time, plus a reverting event when a
 * positive duration is given. The semantic check reports any command whose step plus duration ends
 * after the program time, and the ready check restricts both commands to automatic mode.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Mivotor.Chromeleon.DDK;

using CmHelpers;
using System.Diagnostics;

using GC7890Client;
using GC7890Communication;
using Agilent.Analytical.WS7890.Client;
using GC7890ConfigHelper;
using GC7890Driver.Properties;

namespace GC7890Driver
{
        internal class Valve_OnOff_Device : ValveDevice
        {
            /// <summary>
            /// Parameter name shared by both commands; GetDuration and CheckDurationToLong look the
            /// parameter up by this name.
            /// </summary>
            private const string DURATION = "Duration";

            protected CmOnOffSymbol         m_State = null;
            protected ICommand              m_OnCmd = null;
            protected ICommand              m_OffCmd = null;

            internal Valve_OnOff_Device(IDDK ddk, ValveConfig valveConfig, DeviceManager DeviceMgr)
                : base(ddk, valveConfig, DeviceMgr)
            {
            }

            public override bool CreateCmSymbols(IDevice ParentDevice)
            {
                // If the base symbols fail, the state and commands are not created and false is
                // returned.
                if (!base.CreateCmSymbols(ParentDevice))
                    return false;

                try
                {
                    CreateState();
                    CreateOnCommand();
                    CreateOffCommand();
                    CreateType();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return false;
                }

                return true;
            }

            private void CreateState()
            {
                // Built from the settable state help text, whereas the gas sampling valve uses a
                // read-only variant.
                m_State = new CmOnOffSymbol(m_DDK,
                                                m_DdkDevicePointer,
                                                "State",
                                                ValveResources.HID_STATE);
                String CustomizeStr = String.Format("GC_Status.Valve[{0}]", Config.ExtendedConfiguration.Index);
                String initalStateCustomize = String.Format("GC_Method.GC.Valve[{0}].InitialState", Config.ExtendedConfiguration.Index);
                // Reads from GC_Status.Valve[Index] and binds the method's InitialState of the
                // same valve; for example, Index 0 gives "GC_Status.Valve[0]" and
                // "GC_Method.GC.Valve[0].InitialState".
                m_State.CustomizeSymbol(CustomizeStr, initalStateCustomize);
                m_State.CustomizeSymbol(true);

                // Event features
                m_State.SemanticType = BaseCmSymbol.semanticType.EVENT;
                // The event number is one-based, so Index 0 reports as valve 1.
                m_State.SetEventInformation(EventType.V_SWON, Config.ExtendedConfiguration.Index + 1);

                // Initial updaten
                m_State.InitialUpdate((int)BoolOnOff.BoolOffValue);
            }

            private void CreateOnCommand()
            {
                // Each command gets its own double type with two decimals in the configured
                // duration range, labelled in minutes.
                ITypeDouble durationParamType = m_DDK.CreateDouble(Config.ExtendedConfiguration.MinDuration, Config.ExtendedConfiguration.MaxDuration, 2);
                durationParamType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Minute);

                m_OnCmd = m_DdkDevicePointer.CreateCommand( "On", 
                                                            ValveResources.HID_ON_COMMAND);

                // Registered under DURATION so that it can be found by name later.
                m_OnCmd.AddParameter(DURATION, 
                                        ValveResources.HID_ON_DURATION_PARAMETER,
                                        durationParamType);
            }

            private void CreateOffCommand()
            {
                ITypeDouble durationParamType = m_DDK.CreateDouble(Config.ExtendedConfiguration.MinDuration, Config.ExtendedConfiguration.MaxDuration, 2);
                durationParamType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Minute);
                
                m_OffCmd = m_DdkDevicePointer.CreateCommand( "Off", 
                                                            ValveResources.HID_OFF_COMMAND);

                m_OffCmd.AddParameter(DURATION,
                                        ValveResources.HID_OFF_DURATION_PARAMETER,
                                        durationParamType);
            }

            internal override void PrepareMethod(GC7890Helper.PreflightData Data)
            {
                base.PrepareMethod(Data);

                // Each command step is tried against both commands, and at most one matches
                // because matching is by reference.
                foreach (IProgramStep eStep in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    ICommandStep commandStep = eStep as ICommandStep;
                    if (commandStep != null)
                    {
                        AddCommandToGCEvent(commandStep, m_OnCmd, true);
                        AddCommandToGCEvent(commandStep, m_OffCmd, false);
                    }
                }
            }

            public override void PreflightEndSemanticCheck(PreflightEventArgs args)
            {
                base.PreflightEndSemanticCheck(args);

                // Each command is checked separately, so there is at most one error per command.
                CheckDurationToLong(args, m_OnCmd);
                CheckDurationToLong(args, m_OffCmd);
            }

            public override void PreflightEndReadyCheck(PreflightEventArgs args)
            {
                base.PreflightEndReadyCheck(args);

                Preflighting.OnlySettableInAutomaticMode(m_DdkDevicePointer,
                                                         args,
                                                         m_OnCmd);

                Preflighting.OnlySettableInAutomaticMode(m_DdkDevicePointer,
                                                         args,
                                                         m_OffCmd);
            }

            #region Error Outputs
            #endregion

            #region utilities
            private void AddCommandToGCEvent(ICommandStep commandStep, ICommand command, bool state)
            {
                // Reference comparison: only steps of this exact command object produce events.
                if (commandStep.Command == command)
                {
                    double time = Preflighting.GetPositiveRetentionTime(commandStep.Retention);
                    // The switch event records 1.0 for On and 0.0 for Off.
                    m_State.AddGCEvent(time, Convert.ToDouble(state));

                    double duration = GetDuration(commandStep);
                    // A zero or missing duration adds no reverting event; for example, an On at
                    // 1.5 min with a stored duration of 120 gives the events (1.5, 1.0) and (3.5,
                    // 0.0).
                    if (duration > 0.0)
                    {
                        m_State.AddGCEvent(time + duration, Convert.ToDouble(!state));
                    }
                }
            }

            /// <summary>
            /// Scans all steps of the command and ORs their overruns together, so several
            /// overrunning steps still produce a single message.
            /// </summary>
            private void CheckDurationToLong(PreflightEventArgs args, ICommand cmd)
            {
                bool err = false;
                foreach (IProgramStep eStep in args.RunContext.ProgramSteps)
                {
                    ICommandStep commandStep = eStep as ICommandStep;
                    if (commandStep != null && commandStep.Command == cmd)
                    {
                        IDoubleParameterValue durationParameter = 
                            commandStep.ParameterValue(cmd.FindParameter(DURATION)) as IDoubleParameterValue;

                        // Steps without a double duration parameter value are skipped entirely.
                        if (durationParameter != null)
                        {
                            double time = Preflighting.GetPositiveRetentionTime(commandStep.Retention);
                            double duration = GetDuration(commandStep);

                            // A step at 9 min with a stored duration of 120 ends at 11, which is
                            // an error when ProgramTime.Minutes is 10; a step ending exactly at
                            // that value passes.
                            err |= ((time + duration) > args.RunContext.ProgramTime.Minutes);
                        }
                    }
                }

                if (err)
                {
                    // The message is formatted with the command's name.
                    m_DdkDevicePointer.AuditMessage(AuditLevel.Error,
                                                    string.Format(
                                                        ValveResources.ERR_DURATION_TO_LONG, 
                                                        cmd.Name));
                }
            }

            /// <summary>
            /// it return 0.0 if no durationparameter found
            /// </summary>
            private double GetDuration(ICommandStep commandStep)
            {
                // The default of 0.0 covers both a missing parameter value and a null value.
                double durationInMin = 0.0;
                IDoubleParameterValue durationParameter =
                    commandStep.ParameterValue(commandStep.Command.FindParameter(DURATION)) as IDoubleParameterValue;

                // For example, a stored 90 becomes 1.5 minutes, and a null value inside the
                // parameter becomes 0.0.
                if (durationParameter != null)
                {
                    // The Value is stored in seconds ! 
                    durationInMin = durationParameter.Value.GetValueOrDefault(0.0) / 60.0;
                }

                return durationInMin;
            }

            #endregion

        }
        
}
