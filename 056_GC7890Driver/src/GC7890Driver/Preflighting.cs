using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.ChromatogramGenerator;
using Mivotor.Chromeleon.Symbols;
using GC7890Driver.Properties;
using Agilent.Analytical.WS7890.Client;
using System.Text;

namespace GC7890Driver
{
    /// <summary>
    /// All preflighting routines of the driver have been moved into this static class.
    /// </summary>
    static internal class Preflighting
    {
        #region constraints of the GC module

        /// <summary>
        /// This routine checks the time constraints imposed by the GC module on a method.
        /// </summary>
        /// <param name="device">The GC device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        internal static void TimeConstraints(MainDevice device, PreflightEventArgs pgmContext)
        {
            // records exists with negativ retention time
            if (!Array.TrueForAll(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                                  step => step.Retention.Initial || step.Retention.Minutes >= 0))
                device.DdkDevicePointer.AuditMessage(AuditLevel.failure, MainResources.ERR_TIME_BELOW_ZERO);

            // records exists with no zero retention time
            if (!Array.Exists(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                              step => step.Retention.Initial ||
                                      step.Retention.Minutes == 0))
                device.DdkDevicePointer.AuditMessage(AuditLevel.failure, MainResources.ERR_NO_ZERO_TIME);

            // check the GC event initialzation
            bool hasInjectionStep = false;
            double? lastInjectCommandTime = null;
            foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignment = step as IPropertyAssignmentStep;
                IBroadcastStep broadCastStep = step as IBroadcastStep;
                // is this a injecto command
                if (IsInjectBroadcast(step))
                {
                    hasInjectionStep = true;
                    // warn if injection is not a zero time step
                    if (broadCastStep.Retention.Minutes != 0 &&  // ignore zero time because the risk of an early injection is small
                        broadCastStep.Retention.Minutes != lastInjectCommandTime)
                    {
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             string.Format(CultureInfo.CurrentCulture,
                                                                           MainResources.ERR_INJECT_COMMAND,
                                                                           broadCastStep.Retention.Minutes));

                        lastInjectCommandTime = broadCastStep.Retention.Minutes;
                    }
                }

                                                  
                // the GC jets the first settings after an injetion
                if (propertyAssignment != null && 
                    (BaseCmSymbol.HasBaseCmSymbol(propertyAssignment.Property) && 
                     BaseCmSymbol.GetBaseCmSymbol(propertyAssignment.Property).SemanticType != BaseCmSymbol.semanticType.EVENT ||
                      !BaseCmSymbol.HasBaseCmSymbol(propertyAssignment.Property)) &&
                    propertyAssignment.Property.Name != "Volume" &&
                    propertyAssignment.Property.Name != "Position")
                {
                    // error message when value is set after an injection
                    if (hasInjectionStep)
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             string.Format(CultureInfo.CurrentCulture,
                                                                           MainResources.ERR_ASSIGNMENT_AFTER_INJECT,
                                                                           BuildQualifiedSymbolName(propertyAssignment.Property, device.DdkDevicePointer)));
                    else if (propertyAssignment.Retention.Minutes > 0)
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             string.Format(CultureInfo.CurrentCulture,
                                                                           MainResources.ERR_ASSIGNMENT_AFTER_ZERO,
                                                                           BuildQualifiedSymbolName(propertyAssignment.Property, device.DdkDevicePointer)));

                }
            }

           
           
            {   // check the max samples time
                // The program length limit is taken from the oven's maximum equilibration time
                // setting.
                double maxPgmTime = device.DeviceManager.OvenDevice.Config.ExtendedConfiguration.MaxEquilibrationTime;     
                // An initial program time has no length to check, so it is skipped here and
                // handled by the sample check below.
                if (pgmContext.RunContext.ProgramTime.Minutes > maxPgmTime && !pgmContext.RunContext.ProgramTime.Initial)
                    device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                         string.Format(MainResources.ERR_PGM_TO_LONG, maxPgmTime));

                //warn if sample programs is to short
                if (pgmContext.RunContext.IsSample && pgmContext.RunContext.ProgramTime.Initial)
                {
                    device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                         MainResources.ERR_SAMPLE_PGM_TO_SHORT);
                }  

                //warn if shared sample programs is to short
                if (pgmContext.RunContext.IsSample &&
                    device.Config.ExtendedConfiguration.FrontInstrument != device.Config.ExtendedConfiguration.BackInstrument &&
                    pgmContext.RunContext.ProgramTime.Minutes < 0.02)
                {
                    device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                         string.Format(MainResources.ERR_SHARED_SAMPLE_PGM_TO_SHORT, 0.02));
                }

            }
        }

        /// <summary>
        /// This routine checks the constraints for the hold continue feature.
        /// </summary>
        /// <param name="device">The GC device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        internal static void HoldContinueConstraints(MainDevice device, PreflightEventArgs pgmContext)
        {
            double? holdTime = null;  
            int iHoldcount = 0;
            foreach(IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                IBroadcastStep broadCastStep = step as IBroadcastStep;
                // In a manual program the first hold is reported and the loop ends, so no further
                // hold checks run.
                if(broadCastStep != null && broadCastStep.Broadcast == Broadcast.Hold)
                {
                    if(pgmContext.RunContext.IsManual)
                    {
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             MainResources.ERR_MANUAL_HOLD_NOT_ALLOWED);
                        break;
                    }
                    // Non-zero holds are reported once per distinct time; zero time holds are only
                    // counted.
                    if(broadCastStep.Retention.Minutes != 0)
                    {
                        // only one hold is allowed 
                        if(broadCastStep.Retention.Minutes != holdTime)
                        {
                            device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                                 string.Format(MainResources.ERR_HOLD_NOT_ALLOWED,
                                                                               broadCastStep.Retention.Minutes));
                            holdTime = broadCastStep.Retention.Minutes;
                        }
                    }
                    else
                        iHoldcount++;
                }
            }
            // More than one zero time hold is reported once in total.
            if(iHoldcount > 1)
                device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                     MainResources.ERR_NO_ADDITIONAL_HOLD_ALLOWED);

            // continue is not allowed
            if(Array.Exists(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                            step => step is IBroadcastStep &&
                                    ((IBroadcastStep)step).Broadcast == Broadcast.Continue &&
                                    step.Retention.Minutes != 0 &&  //tolerate zero time continue comands
                                    !step.Retention.Initial))
                device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                     MainResources.ERR_CONTINUE_NOT_ALLOWD);
        }

        /// <summary>
        /// This routine checks the constraints for the stopping flow .
        /// </summary>
        /// <param name="device">The GC device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        internal static void FlowConstraints(MainDevice device, PreflightEventArgs pgmContext)
        {
            double? stopFlowTime = null;
            foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                IBroadcastStep broadCastStep = step as IBroadcastStep;
                // Zero time stop-flow commands are accepted; each distinct non-zero time is
                // reported once.
                if (broadCastStep != null && broadCastStep.Broadcast == Broadcast.StopFlow && broadCastStep.Retention.Minutes != 0)
                {
                    // only one stop flow is allowed 
                    if (broadCastStep.Retention.Minutes != stopFlowTime)
                    {
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             string.Format(MainResources.ERR_STOP_FLOW_NOT_ALLOWED,
                                                                           broadCastStep.Retention.Minutes));
                        stopFlowTime = broadCastStep.Retention.Minutes;
                    }
                }
            }
        }

        /// <summary>
        /// This routine checks the constraints for programming ramps.
        /// </summary>
        /// <param name="device">The GC device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        internal static void RampConstraints(MainDevice device, PreflightEventArgs pgmContext)
        {
            if (Array.Exists(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                             step => step is IRampStep &&
                                     pgmContext.RunContext.IsManual))
                device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                     MainResources.ERR_MANUAL_RAMPS_NOT_ALLOWED);
   
            // find ramps without step after injection
            if(HasInjectBroadcast(pgmContext))
            {
                bool gotInjectionStep = false;
                Dictionary<IProperty, uint> broadenRamp = new Dictionary<IProperty, uint>();
                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IRampStep rampStep = step as IRampStep;

                    // Once an inject or prepare broadcast is seen, every later step counts as
                    // after injection; the flag never resets.
                    gotInjectionStep = gotInjectionStep || IsInjectBroadcast(step);
                    if (rampStep != null && !gotInjectionStep)
                    {
                        double? startValue = ((IDoublePropertyValue)rampStep.StartValue).Value;
                        double? endValue = ((IDoublePropertyValue)rampStep.EndValue).Value;
                        // A ramp whose start and end are both set and equal is not a real rate
                        // change and is skipped; a ramp with only one end set is reported.
                        if (startValue != endValue || (startValue.HasValue != endValue.HasValue))
                        {
                            // Only the first real ramp per property before the injection is
                            // reported; later ones are just counted.
                            if (broadenRamp.ContainsKey(rampStep.StartValue.Property))
                                broadenRamp[rampStep.StartValue.Property]++;

                            else
                            {
                                device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                                     string.Format(CultureInfo.CurrentCulture,
                                                                                   MainResources.ERR_RATE_BEFORE_INJECT,
                                                                                   BuildQualifiedSymbolName(rampStep.StartValue.Property, device.DdkDevicePointer)));
                                broadenRamp.Add(rampStep.StartValue.Property, 1);
                            }
                        }
                    }
                }
            }

            {  // check for ramps without zero time after ramp
                // Only the first ramp of each property is kept, so its retention time decides
                // whether that property starts at zero time.
                Dictionary<IProperty, RetentionTime> firstRampSetting = new Dictionary<IProperty, RetentionTime>();

                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IRampStep rampStep = step as IRampStep;
                    if (rampStep != null && !firstRampSetting.ContainsKey(rampStep.StartValue.Property))
                    {
                        firstRampSetting.Add(rampStep.StartValue.Property, rampStep.Retention);
                    }
                }

                foreach (KeyValuePair<IProperty, RetentionTime> symbolTime in firstRampSetting)
                {
                    // A first ramp starting after minute 0 is reported, because the ramp has no
                    // zero time anchor before it.
                    if (symbolTime.Value.Minutes > 0)
                    {
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             string.Format(CultureInfo.CurrentCulture,
                                                                           MainResources.ERR_RAMP_WITHOUT_ZERO_TIME,
                                                                           BuildQualifiedSymbolName(symbolTime.Key, device.DdkDevicePointer)));
                    }
                }
            }
        }

        /// <summary>
        /// This routine checks the constraints for programming ramps.
        /// </summary>
        /// <param name="device">The device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="rampedSymbol">The corresponding dynamic symbol to the property.</param>
        internal static void RampConstraints(IDevice device, PreflightEventArgs pgmContext, CmDoubleSymbol rampedSymbol)
        {
            // initialize ramps and checking for syntactic errors

            CmRampTranslator ramp = new CmRampTranslator(rampedSymbol.RampTranslator);

            // Ramp count and rate are only checked when the translator could set up the ramp from
            // the program.
            if (ramp.SetUpRamp(pgmContext))
            {
                // check ramps numbers
                if (ramp.RampCounts > ramp.MaxRampNo)
                    device.AuditMessage(AuditLevel.failure,
                                        string.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_TO_MANY_RAMP_STEPS,
                                                      BuildQualifiedSymbolName(rampedSymbol.DoubleProperty, device),
                                                      ramp.MaxRampNo));

                // check ramps rates
                if (!ramp.CheckRampRate(pgmContext))
                    device.AuditMessage(AuditLevel.failure,
                                        string.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_RAMP_RATE_TO_HIGH,
                                                      BuildQualifiedSymbolName(rampedSymbol.DoubleProperty, device),
                                                      ramp.MaxRate,
                                                      rampedSymbol.DoubleProperty.DataType.Unit));
            }
        }

        #endregion

        #region generic property contraints

        /// <summary>
        /// This routine checks the constraints for the property assignments.
        /// </summary>
        /// <param name="device">The GC device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        internal static void PropertyAssignmentConstraints(MainDevice device, PreflightEventArgs pgmContext)
        {
            Dictionary<IProperty, uint> garage = new Dictionary<IProperty, uint>();  // just an empty box to store findings in

            // warn if the same property is assigned more than once
            foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignment = step as IPropertyAssignmentStep;
                if(propertyAssignment != null)
                {
                    if(garage.ContainsKey(propertyAssignment.Property))
                    {
                        // inform on the first problem
                        if (garage[propertyAssignment.Property] == 1)
                        {
                            // exception for GCEvents since they can be used more often with different qualifier
                            if (BaseCmSymbol.HasBaseCmSymbol(propertyAssignment.Property) &&
                                BaseCmSymbol.GetBaseCmSymbol(propertyAssignment.Property).SemanticType != BaseCmSymbol.semanticType.EVENT ||
                                !BaseCmSymbol.HasBaseCmSymbol(propertyAssignment.Property) )
                            {
                                device.DdkDevicePointer.AuditMessage(AuditLevel.warning,
                                                                     String.Format(CultureInfo.CurrentCulture,
                                                                                   MainResources.ERR_DUPLICATE_ASSIGNMENT,
                                                                                   BuildQualifiedSymbolName(propertyAssignment.Property, device.DdkDevicePointer)));
                            }
                        }
                        garage[propertyAssignment.Property]++;
                    }
                    else
                        garage.Add(propertyAssignment.Property, 1);
                }
            }

            // empty the storage
            garage.Clear();

            // finde all assignments with a null value
            foreach(IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignment = step as IPropertyAssignmentStep;
                if(propertyAssignment != null)
                {
                    IIntPropertyValue iProp = propertyAssignment.Value as IIntPropertyValue;
                    IDoublePropertyValue dProp = propertyAssignment.Value as IDoublePropertyValue;
                    IStringPropertyValue strProp = propertyAssignment.Value as IStringPropertyValue;

                    // not a null value
                    if ((iProp == null || iProp.Value != null) &&
                        (dProp == null || dProp.Value != null) &&
                        (strProp == null || !string.IsNullOrEmpty(strProp.Value)))
                        continue;

                    // A null assignment is reported once per property even if it occurs several
                    // times.
                    if (!garage.ContainsKey(propertyAssignment.Property))
                    {
                        device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                             String.Format(CultureInfo.CurrentCulture,
                                                                           MainResources.ERR_NULL_ASSIGNMENT,
                                                                           BuildQualifiedSymbolName(propertyAssignment.Property, device.DdkDevicePointer)));
                        garage.Add(propertyAssignment.Property, 1);
                    }
                    else
                        garage[propertyAssignment.Property]++;
                }
            }
        }

        /// <summary>
        /// This routine checks, if event assignments over more than on PGM lines are used correctly
        /// </summary>
        /// <param name="device">The GC device within the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        internal static void GCEventAssignmentConstraints(MainDevice device, PreflightEventArgs pgmContext)
        {
            Dictionary<IProperty, uint> garage = new Dictionary<IProperty, uint>();  // just an empty box to store findings in
            
            //check for event initializations in zero time
            bool bHasInitBroadcast = false;
            foreach(IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                IBroadcastStep iStep = step as IBroadcastStep;
                if(iStep != null)
                {
                    // stop looping when a broadcast command is detected
                    bHasInitBroadcast = bHasInitBroadcast || iStep.Broadcast == Broadcast.Prepare || iStep.Broadcast == Broadcast.InjectA;
                }
                // Only zero time steps before the first prepare or inject broadcast are treated as
                // event initialization.
                if (step.Retention.Minutes > 0 || bHasInitBroadcast)
                    break;
                IPropertyAssignmentStep propertyAssignment = step as IPropertyAssignmentStep;
                if (propertyAssignment != null)
                {
                    // warn if the same property is assigned more than once
                    if(garage.ContainsKey(propertyAssignment.Property))
                    {
                        // inform on the first problem
                        if (garage[propertyAssignment.Property] == 1)
                            device.DdkDevicePointer.AuditMessage(AuditLevel.warning,
                                                                    String.Format(CultureInfo.CurrentCulture, 
                                                                                MainResources.ERR_DUPLICATE_EVENT_INITIALIZATION,
                                                                                BuildQualifiedSymbolName(propertyAssignment.Property, device.DdkDevicePointer)));
                        garage[propertyAssignment.Property]++;
                    }
                    else if(BaseCmSymbol.HasBaseCmSymbol(propertyAssignment.Property) && 
                            BaseCmSymbol.GetBaseCmSymbol(propertyAssignment.Property).SemanticType == BaseCmSymbol.semanticType.EVENT)
                        garage.Add(propertyAssignment.Property, 1);
                }
            }

            { // check, if at manny Events are in the general groups   
                int countEventPropertyAssignments = 0;
                // The flag is reset because the second pass scans the whole program again from its
                // first step.
                bHasInitBroadcast = false;
                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IBroadcastStep iStep = step as IBroadcastStep;
                    if (iStep != null)
                    {
                        bHasInitBroadcast = bHasInitBroadcast || iStep.Broadcast == Broadcast.Prepare || iStep.Broadcast == Broadcast.InjectA;
                    }
                    IPropertyAssignmentStep propertyAssignment = step as IPropertyAssignmentStep;
                    if (propertyAssignment != null &&
                        BaseCmSymbol.HasBaseCmSymbol(propertyAssignment.Property) &&
                        BaseCmSymbol.GetBaseCmSymbol(propertyAssignment.Property).SemanticType == BaseCmSymbol.semanticType.EVENT)
                    {
                        // if a qualifier device is used, there is no limit
                        if (BaseCmSymbol.GetBaseCmSymbol(propertyAssignment.Property).HasAssignmentQualifierer)
                        {
                            // Events with a qualifier are only counted after a prepare or inject
                            // broadcast or after zero time; zero time initializations of them are
                            // free.
                            if (bHasInitBroadcast || propertyAssignment.Retention.Minutes > 0)
                                countEventPropertyAssignments++;
                        }
                        else
                            countEventPropertyAssignments++;
                    }
                }
                // The limit comes from the driver-wide GC event manager, not from the passed
                // device.
                int maxEvents = DeviceManager.GetDeviceManager.GCEventManager.MaxEvents;
                if (countEventPropertyAssignments > maxEvents)
                    device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                            String.Format(CultureInfo.CurrentCulture,
                                                                          Resources.ERR_TOO_MANY_GC_EVENTS,
                                                                          DeviceManager.GetDeviceManager.GCEventManager.MaxEvents));
            }
        }


        #endregion

        #region generic constraints

        /// <summary>
        /// Check if a the property is used in the method and will provide an error message if this is the case.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property in question.</param>
        internal static void NotPresentConstraints(IDevice device, PreflightEventArgs pgmContext, IProperty property)
        {
            if (IsUsed(pgmContext.RunContext, property))
                device.AuditMessage(AuditLevel.failure,
                                    String.Format(CultureInfo.CurrentCulture,
                                                  Resources.ERR_PROPERTY_NOT_ALLOWED, 
                                                  BuildQualifiedSymbolName(property, device)));
        }

        /// <summary>
        /// Check if the property and the control are used correctly in the method.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="onOffCrtl">An int property which determines if the setpoint is used.</param>
        /// <param name="setpoint">The setpoint in question.</param>
        internal static void ControlSetpointConstraints(IDevice device, PreflightEventArgs pgmContext, IIntProperty onOffCrtl, IProperty setpoint)
        {
            if (IsUsed(pgmContext.RunContext, setpoint))                 // check if the setpoint is used and
            {
                int? value = GetValue(pgmContext.RunContext, onOffCrtl);
                // The warning needs the program to set the control explicitly to 0; the current
                // instrument value is not consulted.
                if (value.HasValue && value == 0)                               // the control is switched off
                    device.AuditMessage(AuditLevel.warning,
                                        String.Format(CultureInfo.CurrentCulture, 
                                                  Resources.MSG_CTRL_OFF_BUT_ASSIGNED,
                                                  BuildQualifiedSymbolName(setpoint, device),
                                                  BuildQualifiedSymbolName(onOffCrtl, device)));
            }
        }

        /// <summary>
        /// Check if the properties are used exclusively in the method.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="properties">A list of properties, where only one is allowed to be used.</param>
        internal static void ExclusiveSetpointConstraint(IDevice device, PreflightEventArgs pgmContext, List<IProperty> properties)
        {
            List<IProperty> setProperties = properties.FindAll(property => IsUsed(pgmContext.RunContext, property));
            if (setProperties.Count > 1)           // check if more than one is used
            {
                StringBuilder msg = new StringBuilder();
                foreach (IProperty property in setProperties)
                    msg.Append(BuildQualifiedSymbolName(property, device) + CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                // The trailing list separator is trimmed so that the message does not end with
                // one.
                string propList = msg.ToString().TrimEnd(CultureInfo.CurrentCulture.TextInfo.ListSeparator.ToCharArray());
                device.AuditMessage(AuditLevel.failure,
                                    String.Format(GC7890Driver.Properties.Resources.ERR_USE_EXCLUSIVE,
                                                  propList));
            }
        }

        /// <summary>
        /// Check if there are at least a zero time setting in non ramped time program
        /// </summary>
        /// <param name="device">the Gc Module</param>
        /// <param name="pgmContext">the preflight eventargs</param>
        internal static void PreliminaryChecks(MainDevice device, PreflightEventArgs pgmContext)
        {
            // check if there are some zero time step if this is not a ramped program
            if (pgmContext.RunContext.ProgramTime.Minutes <= 0 && !pgmContext.RunContext.IsManual)
                device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                     MainResources.ERR_PGM_TO_SHORT);
        }

        /// <summary>
        /// Check if a property changes its values within a run or at the time of a run.
        /// </summary>
        /// <param name="device">The device in question</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property in question.</param>
        internal static void OnlySettableInManualMode(IDevice device, PreflightEventArgs pgmContext, IDoubleProperty property)
        {
            if (!pgmContext.RunContext.IsManual)
            {
                IProgramStep[] steps = ConvertPgmSteps(pgmContext.RunContext.ProgramSteps);
                Predicate<IProgramStep> valueDiffers = step => {
                                                                    IPropertyAssignmentStep stepLocalCopy = step as IPropertyAssignmentStep;
                                                                    if (stepLocalCopy != null && stepLocalCopy.Property == property)
                                                                    {
                                                                        IDoublePropertyValue dynValue = stepLocalCopy.Value as IDoublePropertyValue;
                                                                        // Differences under half a unit of the last
                                                                        // displayed digit are ignored; with Digits = 2 the
                                                                        // threshold is 0.005, so 10.004 versus 10.000 passes
                                                                        // and 10.005 fails. A null on either side counts as
                                                                        // 0.
                                                                        return Math.Abs(dynValue.Value.GetValueOrDefault() - property.Value.GetValueOrDefault()) >= Math.Pow(10, -property.DataType.Digits)*0.5;
                                                                    }
                                                                    return false;
                                                                };
                if (Array.Exists(steps, valueDiffers))
                    device.AuditMessage(AuditLevel.failure,
                                        String.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_VALUE_CHANGE_NOT_ALLOWED, 
                                                      BuildQualifiedSymbolName(property, device)));
            }
        }

        /// <summary>
        /// Check if a property changes its values within a run or at the time of a run.
        /// </summary>
        /// <param name="device">The device in question</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property in question.</param>
        internal static void OnlySettableInManualMode(IDevice device, PreflightEventArgs pgmContext, IIntProperty property)
        {
            if (!pgmContext.RunContext.IsManual)
            {
                IProgramStep[] steps = ConvertPgmSteps(pgmContext.RunContext.ProgramSteps);
                Predicate<IProgramStep> valueDiffers = step =>
                                                                    {
                                                                        IPropertyAssignmentStep stepLocalCopy = step as IPropertyAssignmentStep;
                                                                        if (stepLocalCopy != null && stepLocalCopy.Property == property)
                                                                        {
                                                                            IIntPropertyValue  dynValue = stepLocalCopy.Value as IIntPropertyValue;
                                                                            // Nullable comparison: an assigned null differs from
                                                                            // any current non-null value, and null equals null.
                                                                            return dynValue.Value != property.Value;
                                                                        }
                                                                        return false;
                                                                    };
                if (Array.Exists(steps, valueDiffers))
                    device.AuditMessage(AuditLevel.failure,
                                        String.Format(CultureInfo.CurrentCulture,
                                                      Resources.ERR_VALUE_CHANGE_NOT_ALLOWED,
                                                      BuildQualifiedSymbolName(property, device)));
            }
        }

        /// <summary>
        /// Check if an executed command only is used in autmatic mode.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="command">The command in question.</param>
        internal static void OnlySettableInAutomaticMode(IDevice device, PreflightEventArgs pgmContext, ICommand command)
        {
            if (pgmContext.RunContext.IsManual && IsUsed(pgmContext.RunContext, command))
                device.AuditMessage(AuditLevel.failure,
                                    String.Format(CultureInfo.CurrentCulture, 
                                                  Resources.ERR_MANUAL_CMD,
                                                  BuildQualifiedSymbolName(command, device)));
        }

        /// <summary>
        /// Determine if a property might be used in a certain mode.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property in question.</param>
        /// <param name="mode">The property which indidicates the mode.</param>
        /// <param name="validModesIndex">The index of the modes, where the property may be used .</param>
        internal static void SetOnlyInCertainModes(IDevice device, PreflightEventArgs pgmContext, IProperty property, IIntProperty mode, params Int32[] validModesIndex)
        {
            if (IsUsed(pgmContext.RunContext, property))
            {
                int? modeValue = GetValue(pgmContext.RunContext, mode);
                // If the program does not set the mode, the current mode value is used, and 0 when
                // that is null.
                if (!modeValue.HasValue)
                    modeValue = mode.Value ?? 0;
                INamedInt[] modes = new INamedInt[validModesIndex.Length];
                ITypeInt valueType = mode.ValueType as ITypeInt;
                for (int idx = 0; idx < modes.Length; idx++)
                {
                    // Every index in validModesIndex must match a named value of the mode type,
                    // otherwise GetNamedValueIndex throws.
                    modes[idx] = valueType.NamedValues[GetNamedValueIndex(valueType.NamedValues, validModesIndex[idx])];
                }
                if (!Array.Exists(modes, item => item.Value == modeValue.Value))
                {
                    StringBuilder messages = new StringBuilder();
                    foreach (INamedInt mod in modes)
                        messages.Append(mod.Name + CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    string modeList = messages.ToString().TrimEnd(CultureInfo.CurrentCulture.TextInfo.ListSeparator.ToCharArray());
                    device.AuditMessage(AuditLevel.warning,
                                        String.Format(CultureInfo.CurrentCulture, 
                                                      Resources.WARN_WRONG_MODE,
                                                      BuildQualifiedSymbolName(property, device),
                                                      mode.Name,
                                                      modeList));
                }
            }
        }

        internal static void CheckNotTheSameValue(IDevice device, PreflightEventArgs pgmContext, IIntProperty prop1, IIntProperty prop2)
        {
            // A value not assigned in the program falls back to the current property value, and to
            // 0 when that is null as well.
            int? valueProp1 = GetValue(pgmContext.RunContext, prop1);
            int? valueProp2 = GetValue(pgmContext.RunContext, prop2);
            if (!valueProp1.HasValue)
                valueProp1 = prop1.Value ?? 0;
            if (!valueProp2.HasValue)
                valueProp2 = prop2.Value ?? 0;


            // Equal values are accepted when both are 0 or both are 0x1B; any other shared value
            // is reported as a failure.
            if (valueProp1.Value == valueProp2.Value && valueProp1.Value != 0 && valueProp1.Value != 0x1B)
            {
                device.AuditMessage(AuditLevel.failure,
                                    String.Format(Resources.ERR_SAME_VALUES, 
                                           BuildQualifiedSymbolName(prop1, device), 
                                           BuildQualifiedSymbolName(prop2, device) ));
            }
            
        }
        
        internal static void CheckOnlySettableIfConnected(IDevice device, PreflightEventArgs pgmContext, IProperty property, bool connected)
        {
            if (!connected && IsUsed(pgmContext.RunContext, property))
            {
                device.AuditMessage(AuditLevel.failure,
                                    String.Format(Resources.ERR_ASSIGMENT_WITHOUT_INLET_CONNECTION,
                                           BuildQualifiedSymbolName(property, device)));
            }
        
        }

        /// <summary>
        /// Check if  a dependent value is within a range.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="dependent">The dependent value.</param>
        /// <param name="source">The property which contains the range information</param>
        /// <param name="main">The main device</param>
        /// <returns>True if the dependent properties value is withing the range, false otherwise.</returns>
        internal static bool CheckDependentRange(IDevice device, PreflightEventArgs pgmContext, IDoubleProperty dependent, IDoubleProperty source, IDevice main)
        {
            bool valueInRange = true;
            if (IsUsed(pgmContext.RunContext, dependent))
            {
                double? value = GetValue(pgmContext.RunContext, dependent);
                if (value.HasValue)
                {
                    // A missing minimum or maximum on the source becomes 0; with no maximum any
                    // positive value is out of range.
                    double min = source.DataType.Minimum ?? 0;
                    double max = source.DataType.Maximum ?? 0;
                    if ((value.Value < min) || (value.Value > max)) // value might not be higher than limit
                    {
                        device.AuditMessage(AuditLevel.failure,
                                            String.Format(CultureInfo.CurrentCulture, 
                                                          Resources.ERR_OUT_OF_RANGE,
                                                          BuildQualifiedSymbolName(dependent, device),
                                                          BuildQualifiedSymbolName(source, main), min, max, source.DataType.Unit));
                        valueInRange = false;
                    }
                }
            }
            return valueInRange;
        }

        /// <summary>
        /// Warn if a command is used while the controlling property is switched off.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property which switches the device on or off.</param>
        /// <param name="command">The command in question.</param>
        internal static void CheckSwitchedOnIfCommandPresent(IDevice device, PreflightEventArgs pgmContext, IIntProperty property, ICommand command)
        {
            // The current property value is used when the program does not set it, so a device
            // that is off now and not switched on by the program is warned about.
            if (IsUsed(pgmContext.RunContext, command) && GetPgmOrActualValue(pgmContext.RunContext, property) == 0)
            {
                device.AuditMessage(AuditLevel.warning,
                                    String.Format(CultureInfo.CurrentCulture,
                                                  GC7890Driver.Properties.DetectorResources.WARN_ACQON_BUT_DETECTOR_OFF,
                                                  BuildQualifiedSymbolName(property, device)));
            }
        }

        /// <summary>
        /// Check if  a dependent value is less than or equal to a trigger value and provide an error message otherwise.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="dependent">The dependent value.</param>
        /// <param name="limit">The trigger value.</param>
        /// <returns>True if the dependent value is less than or equal to the trigger value, false otherwise.</returns>
        internal static bool CheckEqualOrLower(IDevice device, PreflightEventArgs pgmContext, IDoubleProperty dependent, IDoubleProperty limit)
        {
            bool valueOK = true;
            
            // preflight requested
            if (IsUsed(pgmContext.RunContext, dependent))
            {
                
                // determine limit value
                double limitValue = GetPgmOrActualValue(pgmContext.RunContext, limit);

                // check program
                double? value = GetValue(pgmContext.RunContext, dependent);
                // Equality with the limit passes; only values strictly above it fail.
                if (value.HasValue && 
                    value.Value > limitValue )    // value might not be higher than limit
                {
                    device.AuditMessage(AuditLevel.failure,
                                        String.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_VALUE_RANGE,
                                                      BuildQualifiedSymbolName(dependent, device),
                                                      BuildQualifiedSymbolName(limit, device)));
                    valueOK = false;
                }
                List<double[]> positions = new List<double[]>();
                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IRampStep rampStep = step as IRampStep;
                    if (rampStep != null &&
                        rampStep.StartValue.Property == dependent)
                    {
                        IDoublePropertyValue startValue = rampStep.StartValue as IDoublePropertyValue;
                        IDoublePropertyValue endValue = rampStep.EndValue as IDoublePropertyValue;
                        // A null ramp value is read as 0 before comparing it with the limit.
                        if (!(startValue.Value.GetValueOrDefault() > limitValue) &&
                            !(endValue.Value.GetValueOrDefault() > limitValue))
                            continue;

                        valueOK = false;

                        // Consecutive failing ramps are merged into one time span when a ramp
                        // starts where the previous one ended, e.g. 0 to 5 min and 5 to 8 min are
                        // reported as one span 0 to 8.
                        if (positions.Count == 0)
                            positions.Add(new double[] { rampStep.Retention.Minutes, rampStep.Retention.Minutes + rampStep.Duration.Minutes });
                        else if (Math.Abs(positions[positions.Count-1][1] - rampStep.Retention.Minutes) < Double.Epsilon * 10)
                            positions[positions.Count-1][1] = rampStep.Retention.Minutes + rampStep.Duration.Minutes;
                        else
                            positions.Add(new double[] { rampStep.Retention.Minutes, rampStep.Retention.Minutes + rampStep.Duration.Minutes });
                    }
                }
                foreach (double[] span in positions)
                {
                    device.AuditMessage(AuditLevel.failure,
                                        string.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_RAMP_RANGE,
                                                      BuildQualifiedSymbolName(dependent, device),
                                                      BuildQualifiedSymbolName(limit, device),
                                                      span[0], span[1]));
                }
            }
            return valueOK;
        }

        /// <summary>
        /// Check if  a dependent value is higher than a limit and provide an error message otherwise.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="dependent">The dependent value.</param>
        /// <param name="limit">The limit.</param>
        /// <returns>True if the dependent value is higher than the limit, false otherwise.</returns>
        internal static bool CheckHigher(IDevice device, PreflightEventArgs pgmContext, IDoubleProperty dependent, IDoubleProperty limit)
        {
            bool valueOK = true;

            // preflight requested
            if (IsUsed(pgmContext.RunContext, dependent))
            {
                // determine limit value
                double limitValue = GetPgmOrActualValue(pgmContext.RunContext, limit);

                // check program
                double? value = GetValue(pgmContext.RunContext, dependent);
                // Equality with the limit fails this check; the value must be strictly greater.
                if (value.HasValue &&
                    value.Value <= limitValue)    // value might not be higher than limit
                {
                    device.AuditMessage(AuditLevel.failure,
                                        String.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_VALUE_NOT_HIGHER,
                                                      BuildQualifiedSymbolName(dependent, device),
                                                      BuildQualifiedSymbolName(limit, device)));
                    valueOK = false;
                }
                List<double[]> positions = new List<double[]>();
                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IRampStep rampStep = step as IRampStep;
                    if (rampStep != null &&
                        rampStep.StartValue.Property == dependent)
                    {
                        IDoublePropertyValue startValue = rampStep.StartValue as IDoublePropertyValue;
                        IDoublePropertyValue endValue = rampStep.EndValue as IDoublePropertyValue;
                        // Here a ramp fails if either end is at or below the limit, mirroring the
                        // strict "higher" rule of the single assignment check.
                        if (!(startValue.Value.GetValueOrDefault() <= limitValue) &&
                            !(endValue.Value.GetValueOrDefault() <= limitValue))
                            continue;

                        valueOK = false;

                        if (positions.Count == 0)
                            positions.Add(new double[] { rampStep.Retention.Minutes, rampStep.Retention.Minutes + rampStep.Duration.Minutes });
                        else if (Math.Abs(positions[positions.Count-1][1] - rampStep.Retention.Minutes) < Double.Epsilon * 10)
                            positions[positions.Count-1][1] = rampStep.Retention.Minutes + rampStep.Duration.Minutes;
                        else
                            positions.Add(new double[] { rampStep.Retention.Minutes, rampStep.Retention.Minutes + rampStep.Duration.Minutes });
                    }
                }
                foreach (double[] span in positions)
                {
                    device.AuditMessage(AuditLevel.failure,
                                        string.Format(CultureInfo.CurrentCulture, 
                                                      Resources.ERR_RAMP_NOT_HIGHER,
                                                      BuildQualifiedSymbolName(dependent, device),
                                                      BuildQualifiedSymbolName(limit, device),
                                                      span[0], span[1]));
                }
            }
            return valueOK;
        }

        /// <summary>
        /// Warn if a specific command is used instead of a symbol that should not be used.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="doNotUse">The symbol which should not be used.</param>
        /// <param name="useInstead">The symbol which should be used instead.</param>
        /// <param name="additionalMsg">An additional error message.</param>
        internal static void UseInstead(IDevice device, PreflightEventArgs pgmContext, IProperty doNotUse, IProperty useInstead, string additionalMsg)
        {
            if (IsUsed(pgmContext.RunContext, doNotUse))
                device.AuditMessage(AuditLevel.failure,
                                    String.Format(CultureInfo.CurrentCulture, 
                                                  Resources.ERR_DO_NOT_USE, 
                                                  additionalMsg, 
                                                  BuildQualifiedSymbolName(doNotUse, device),
                                                  BuildQualifiedSymbolName(useInstead, device)));
        }
        #endregion

        #region column infrarmation related contraints

        /// <summary>
        /// Check if a property influcences the oven behaviour and set to a value that damages a column in the oven.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property in question.</param>
        internal static void ProtectColumnContrains(IDevice device, PreflightEventArgs pgmContext, IDoubleProperty property, IIntProperty ovenTempCtrl, IDoubleProperty ovenTempNom)
        {
            if (OvenCouldBeHot(pgmContext.RunContext, ovenTempCtrl, ovenTempNom))
            {
                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IPropertyAssignmentStep propertyAssignment = step as IPropertyAssignmentStep;
                    if (propertyAssignment != null && 
                        propertyAssignment.Property == property)
                    {
                        IDoublePropertyValue propertyValue = propertyAssignment.Value as IDoublePropertyValue;
                        // The first zero assignment or zero ramp end gives one warning and ends
                        // the scan.
                        if ((propertyValue.Value.HasValue) && 
                            (propertyValue.Value.Value == 0))
                        {
                            device.AuditMessage(AuditLevel.warning,
                                                String.Format(GC7890Driver.Properties.ColumnResources.WARN_COLUMN_DAMAGE_PROPERTY_ZERO, BuildQualifiedSymbolName(property, device)));
                            break;
                        }
                    }
                    IRampStep ramp = step as IRampStep;
                    if (ramp != null)
                    {
                        IDoublePropertyValue startValue = ramp.StartValue as IDoublePropertyValue;
                        // The ramp start and end are checked separately; the loop ends at the
                        // first zero found in either.
                        if (startValue.Property == property && (startValue.Value.HasValue && startValue.Value == 0))
                        {
                            device.AuditMessage(AuditLevel.warning,
                                                String.Format(GC7890Driver.Properties.ColumnResources.WARN_COLUMN_DAMAGE_PROPERTY_ZERO, BuildQualifiedSymbolName(property, device)));
                            break;
                        }
                        IDoublePropertyValue endValue = ramp.EndValue as IDoublePropertyValue;
                        if (endValue.Property == property && (endValue.Value.HasValue && endValue.Value == 0))
                        {
                            device.AuditMessage(AuditLevel.warning,
                                                String.Format(GC7890Driver.Properties.ColumnResources.WARN_COLUMN_DAMAGE_PROPERTY_ZERO, BuildQualifiedSymbolName(property, device)));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if a property influcences the oven behaviour and set to a value that damages a column in the oven.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property in question.</param>
        internal static void ProtectColumnContrains(IDevice device, PreflightEventArgs pgmContext, IIntProperty property, IIntProperty ovenTempCtrl, IDoubleProperty ovenTempNom)
        {
            int? value = GetValue(pgmContext.RunContext, property);
            if (value.HasValue && 
                value.Value       == 0 &&
                OvenCouldBeHot(pgmContext.RunContext, ovenTempCtrl, ovenTempNom))
                device.AuditMessage(AuditLevel.warning,
                        String.Format(GC7890Driver.Properties.ColumnResources.WARN_COLUMN_DAMAGE_CTRL_OFF, property.Name));
        }

        /// <summary>
        /// Helper method to determine if the oven could be on.
        /// </summary>
        /// <param name="context">The run context.</param>
        /// <param name="ovenTempCtrl">The oven control.</param>
        /// <param name="ovenTempNom">The oven setpoint.</param>
        /// <returns>True if the oven might be turned, flase otherwise.</returns>
        private static bool OvenCouldBeHot(IRunContext context, IIntProperty ovenTempCtrl, IDoubleProperty ovenTempNom)
        {
            // The oven counts as possibly hot when its control is 1 in the program or currently,
            // or whenever the setpoint is programmed at all, whatever its value.
            return (GetPgmOrActualValue(context, ovenTempCtrl) == 1 ||
                    IsUsed(context, ovenTempNom)
                   ); 
        }

        /// <summary>
        /// This routine checks the temperature properties of the back inlet if a column needed to be protected. It provides a warning when a column might heat up without
        /// having any gas flow through it.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property which set a temperature to a heater.</param>
        /// <param name="columns">The list of columns which need temperature protection.</param>
        internal static void ProtectColumnContrainsOven(IDevice device, PreflightEventArgs pgmContext, IDoubleProperty property, List<ColumnDevice> columns)
        {
            if (IsUsed(pgmContext.RunContext, property))
            {
                List<IDevice> hottestColumns = new List<IDevice>();
                foreach (ColumnDevice column in columns)  // for all columns, which should be  protected ...
                {
                    // A column only needs a warning when its flow is off now and the program sets
                    // neither flow nor pressure for it.
                    if (column.ActualFlowIsOff() && !column.FlowOrPressureAreSet(pgmContext))
                        hottestColumns.Add(column.DdkDevicePointer);
                }
                foreach (IDevice column in hottestColumns)
                    device.AuditMessage(AuditLevel.warning,
                                     String.Format(GC7890Driver.Properties.OvenResources.WARN_COLUMN_DAMAGE_TEMP_SET, BuildQualifiedSymbolName(property, device), column.Name));
            }
        }

        /// <summary>
        /// This routine checks the temperature control property of the back inlet if a column needed to be protected. It provides a warning when a column might heat up without
        /// having any gas flow through it.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <param name="property">The property which controls the temperature of the back inlet.</param>
        /// <param name="columns">The list of columns which need temperature protection.</param>
        internal static void ProtectColumnContrainsOven(IDevice device, PreflightEventArgs pgmContext, IIntProperty property, List<ColumnDevice> columns)
        {
            int? value = GetValue(pgmContext.RunContext, property);
            // Only an explicit switch on to 1 in the program triggers the check; the current value
            // is not used here.
            if (value.HasValue && value == 1)
            {
                List<IDevice> hottestColumns = new List<IDevice>();
                foreach (ColumnDevice column in columns) // for all columns, which should be  protected ...
                {
                    if (column.ActualFlowIsOff() && !column.FlowOrPressureAreSet(pgmContext))
                        hottestColumns.Add(column.DdkDevicePointer);
                }
                foreach (IDevice column in hottestColumns)
                    device.AuditMessage(AuditLevel.warning,
                                        string.Format(CultureInfo.CurrentCulture, 
                                                      GC7890Driver.Properties.OvenResources.WARN_COLUMN_DAMAGE_TEMP_ON,
                                                      property.Name,
                                                      column.Name));
            }
        }
        #endregion 

        #region method download

        /// <summary>
        /// Implements all checks required before a method can be downloaded.
        /// </summary>
        /// <param name="device">The device in question.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <returns>True if the method may be downloaded, false otherwise.</returns>
        internal static bool IsReadyForMethodDownload(MainDevice device, PreflightEventArgs pgmContext)
        {
            bool ready = true;
            // An empty program can always be downloaded, whatever the GC state.
            if (!IsEmptyPGM(pgmContext))                       // if PGM is not empty and 
            {
                if (DownloadNotAllowed(device.DeviceManager.StatusManager, pgmContext))   // download is not allowed
                {
                    device.DdkDevicePointer.AuditMessage(AuditLevel.error,
                                                         MainResources.ERR_GC_NOT_IDLE);
                    ready = false;
                }
            }
            return ready;
        }

        /// <summary>
        /// Check if a program has a disconnect program and that the GC is at Stand By
        /// </summary>
        /// <param name="device">the device who want to do a preflight check</param>
        /// <param name="pgmContext">the given download preflight context</param>
        internal static void DisconnectCheck(MainDevice device, PreflightEventArgs pgmContext)
        {
            // A Disconnect command, or setting Connected to 0, both count as a disconnect step.
            bool PreflightDisconnectStep = Array.Exists(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                                    step =>
                                    {
                                        if(step is ICommandStep)
                                            return ((ICommandStep)step).Command.Name == "Disconnect";

                                        if(step is IPropertyAssignmentStep)
                                        {
                                            if (((IPropertyAssignmentStep)step).Property.Name == "Connected")
                                            {
                                                IIntPropertyValue value = ((IPropertyAssignmentStep)step).Value as IIntPropertyValue;
                                                if (value != null)
                                                    return value.Value != null && value.Value.Value == 0;
                                            }

                                            return false;
                                        }
                                        return false;
                                    });
            if (PreflightDisconnectStep && pgmContext.RunContext.IsManual)
            {
                // A manual disconnect needs both the GC and the ALS to be idle.
                if(device.DeviceManager.StatusManager.GetGCStatus().RunState != Agilent.Analytical.WS7890.Client.RunStateEnum.Idle || 
                   device.DeviceManager.StatusManager.GetGCStatus().ALS.RunState != ALSStatusRunState.Idle)
                    device.DdkDevicePointer.AuditMessage(AuditLevel.failure,
                                                         MainResources.ERR_MANUAL_DISCONNECT_NOT_ALLOWED);
            }
        }
        
        #endregion

        #region sample comparision

        /// <summary>
        /// Checks if a property can be shared between different runs if is switched off.
        /// </summary>
        /// <param name="property">The property which is shared.</param>
        /// <param name="context">The compare PGM program handler arguments.</param>
        /// <returns>True if the property can be shared, false otherwise.</returns>
        internal static bool CompareSharable(IIntProperty property, CompareProgramEventHandlerArgs context)
        {
           int? value1 = GetValue(context.RunContext(1), property);
           int? value2 = GetValue(context.RunContext(2), property);
           // Sharing is only allowed when both programs set the property explicitly to 1; if
           // either program leaves it unset the result is false, even when the other sets 1.
           return (value1 ?? 0) == 1 && value1 == value2;
        }

        /// <summary>
        /// Checks if the property sets described in the dictionary are equal and could be shared.
        /// </summary>
        /// <param name="symbols">Dictionary of symbols and their parameters</param>
        /// <param name="args">The compare PGM program handler arguments.</param>
        /// <returns>True if the part of the programs are equal,, false otherwise.</returns>
        internal static bool CompareSharable(Dictionary<ISymbol, IParameter[]> symbols, CompareProgramEventHandlerArgs args)
        {
            List<IProgramStep> steps1 = GetProgramSteps(symbols, args.RunContext(1));
            List<IProgramStep> steps2 = GetProgramSteps(symbols, args.RunContext(2));
            // Different step counts settle the comparison at once without sorting.
            bool equal = (steps1.Count == steps2.Count);
            if (equal)
            {
                // Sorting both lists with the same comparer lines up matching steps by retention,
                // then step kind, then property or command hash, so the pairwise walk compares
                // like with like regardless of the order the steps were written in.
                steps1.Sort(Sorter);
                steps2.Sort(Sorter);
                List<IProgramStep>.Enumerator enumeratorA = steps1.GetEnumerator();
                List<IProgramStep>.Enumerator enumeratorB = steps2.GetEnumerator();
                while (enumeratorA.MoveNext())
                {
                    // Both lists have the same count here, so enumeratorB always has an element
                    // when enumeratorA does.
                    enumeratorB.MoveNext();
                    equal = equal && IsEqual(symbols, enumeratorA.Current, enumeratorB.Current);
                    if (!equal)
                        break;
                }
            }
       
            return equal;
        }

        /// <summary>
        /// Compares the program step parameters 
        /// </summary>
        /// <param name="symbols"></param>
        /// <param name="stepA"></param>
        /// <param name="stepB"></param>
        /// <returns></returns>
        private static bool IsEqual(Dictionary<ISymbol, IParameter[]> symbols, IProgramStep stepA, IProgramStep stepB)
        {
            // Retention is compared in hundredths of seconds so that double rounding on minutes
            // cannot make equal times differ.
            bool isValueEqual = (stepA.Retention.HundredthSeconds == stepB.Retention.HundredthSeconds);
            // Steps of different runtime types are never equal, even at the same time.
            if (isValueEqual && stepA.GetType() == stepB.GetType())
            {
                IPropertyAssignmentStep srcStep01 = stepA as IPropertyAssignmentStep;
                IRampStep srcStep02 = stepA as IRampStep;
                ICommandStep srcStep03 = stepA as ICommandStep;

                if (srcStep01 != null)
                {
                    IPropertyAssignmentStep stepLocalCopy = stepB as IPropertyAssignmentStep;
                    if (srcStep01.Property == stepLocalCopy.Property)
                    {
                        isValueEqual = ValueEqual(srcStep01.Value, stepLocalCopy.Value);
                    }
                    else
                        isValueEqual = false;
                }
                else if (srcStep02 != null)
                {
                    IRampStep stepLocalCopy = stepB as IRampStep;

                    if (srcStep02.StartValue.Property == stepLocalCopy.StartValue.Property)
                    {
                        isValueEqual = (srcStep02.Duration.HundredthSeconds == stepLocalCopy.Duration.HundredthSeconds) &&
                                        ValueEqual(srcStep02.StartValue, stepLocalCopy.StartValue) &&
                                        ValueEqual(srcStep02.EndValue, stepLocalCopy.EndValue);
                    }
                    else
                        isValueEqual = false;
                }
                else if (srcStep03 != null)
                {
                    ICommandStep stepLocalCopy = stepB as ICommandStep;
                    if (srcStep03.Command == stepLocalCopy.Command)
                    {
                        isValueEqual = (((IProgramStep)srcStep03).Retention.HundredthSeconds == ((IProgramStep)stepLocalCopy).Retention.HundredthSeconds);

                        // The command is a key in the dictionary because GetProgramSteps only
                        // collects commands that are keys; a null parameter array means only
                        // command identity and time are compared.
                        IParameter[] parameters = symbols[srcStep03.Command];

                        if (parameters != null)
                        {
                            foreach (IParameter param in parameters)
                            {
                                isValueEqual = isValueEqual && ParameterEqual(srcStep03.ParameterValue(param), stepLocalCopy.ParameterValue(param));
                            }
                        }
                    }
                    else
                        isValueEqual = false;
                }
            }
            else
                isValueEqual = false;
            return isValueEqual;
        }

        /// <summary>
        /// Compares the parameterization of a command
        /// </summary>
        /// <param name="paramA">first parameter value</param>
        /// <param name="paramB">second parameter value</param>
        /// <returns>True if parameter vales are equal, false otherwise</returns>
        private static bool ParameterEqual(IParameterValue paramA, IParameterValue paramB)
        {
            bool isValueEqual;
            // Two missing parameter values count as equal; one missing and one present count as
            // different.
            if (paramA == null && paramB == null)
            {
                isValueEqual = true;
            }
            else if ((paramA == null && paramB != null) || (paramA != null && paramB == null))
            {
                isValueEqual = false;
            }
            else
            {
                IIntParameterValue paramValA = paramA as IIntParameterValue;
                // The type of paramA decides the comparison; if paramB is of another value type
                // the cast yields null.
                IDoubleParameterValue paramValB = paramA as IDoubleParameterValue;
                IStringParameterValue paramValC = paramA as IStringParameterValue;
                if (paramValA != null)
                {
                    IIntParameterValue paramLocalCopy = paramB as IIntParameterValue;
                    isValueEqual = paramValA.Value == paramLocalCopy.Value;
                }
                else if (paramValB != null)
                {
                    IDoubleParameterValue propertyLocalCopy = paramB as IDoubleParameterValue;
                    isValueEqual = paramValB.Value == propertyLocalCopy.Value;
                }
                else if (paramValC != null)
                {
                    IStringParameterValue propertyLocalCopy = paramB as IStringParameterValue;
                    isValueEqual = paramValC.Value == propertyLocalCopy.Value;
                }
                else
                    throw new Exception(String.Format("Comparision for {0} not implemented",paramA.GetType().ToString()));
            }
            return isValueEqual;
        }

        /// <summary>
        /// Compares the property values
        /// </summary>
        /// <param name="valueA">first property value</param>
        /// <param name="valueB">second property value</param>
        /// <returns>True if property vales are equal, false otherwise</returns>
        private static bool ValueEqual(IPropertyValue valueA, IPropertyValue valueB)
        {
            bool isValueEqual;
            IIntPropertyValue srcValue = valueA as IIntPropertyValue;
            // As in ParameterEqual, the kind of valueA selects the comparison and valueB is cast
            // to the same kind.
            IDoublePropertyValue dstValue = valueA as IDoublePropertyValue;
            IStringPropertyValue srcValueB = valueA as IStringPropertyValue;
            if (srcValue != null)
            {
                IIntPropertyValue valueLocalCopy = valueB as IIntPropertyValue;
                isValueEqual = srcValue.Value == valueLocalCopy.Value;
            }
            else if (dstValue != null)
            {
                IDoublePropertyValue valueLocalCopy = valueB as IDoublePropertyValue;
                // Doubles are compared exactly, so values differing only by rounding are treated
                // as different programs.
                isValueEqual = dstValue.Value == valueLocalCopy.Value;
            }
            else if (srcValueB != null)
            {
                IStringPropertyValue valueLocalCopy = valueB as IStringPropertyValue;
                isValueEqual = srcValueB.Value == valueLocalCopy.Value;
            }
            else
                throw new Exception(String.Format("Comparision for {0} not implemented", valueA.GetType().ToString()));
            return isValueEqual;
        }

        /// <summary>
        /// Retrieves all program steps which is set by a property stored in the symbol dictionary which are found in a particular PGM.
        /// </summary>
        /// <param name="symbols">Dictionary with symbol pointers and their parameters.</param>
        /// <param name="iRunContext">The context of a PGM run.</param>
        /// <returns>A list containing all program steps of the defined symbols and their parameters.</returns>
        private static List<IProgramStep> GetProgramSteps(Dictionary<ISymbol, IParameter[]> symbols, IRunContext iRunContext)
        {
            List<IProgramStep> steps = new List<IProgramStep>();
            foreach (IProgramStep step in iRunContext.ProgramSteps)
            {
                IPropertyAssignmentStep srcStep01 = step as IPropertyAssignmentStep;
                IRampStep srcStep02 = step as IRampStep;
                ICommandStep srcStep03 = step as ICommandStep;

                if (srcStep01 != null && symbols.ContainsKey(srcStep01.Property))
                {
                    steps.Add(step);
                }
                else if (srcStep02 != null  && symbols.ContainsKey(srcStep02.StartValue.Property))
                {
                    steps.Add(step);
                }
                else if (srcStep03 != null  && symbols.ContainsKey(srcStep03.Command))
                {
                    steps.Add(step);
                }
            }
            return steps;
        }

        /// <summary>
        /// A little comparison engine for properties assignments in a method, to indentify the kind of assignments according the retention time
        /// </summary>
        /// <param name="stepA">First step to compare with.</param>
        /// <param name="stepB">Second step to compare to the first step.</param>
        /// <returns>A value indicating the sort order of the two steps.</returns>
        static private int Sorter(IProgramStep stepA, IProgramStep stepB)
        {
            int resultSort;
            // Ties on retention fall back to step kind, then to the hash of the property or
            // command; two different symbols whose hashes happen to be equal keep an undefined
            // relative order.
            if (stepA.Retention.HundredthSeconds == stepB.Retention.HundredthSeconds)
            {
                if (stepA.GetType() == stepB.GetType())
                {
                    int propHashA = GetPropertyHashCode(stepA);
                    resultSort =  propHashA.CompareTo(GetPropertyHashCode(stepB));
                }
                else
                {
                    int typeA = ProgramStepOrder(stepA);
                    resultSort = typeA.CompareTo(ProgramStepOrder(stepB));
                }
            }
            else
                resultSort =  stepA.Retention.HundredthSeconds.CompareTo(stepB.Retention.HundredthSeconds);
            return resultSort;
        }

        /// <summary>
        /// The value is used to sort the program steps in the right order.
        /// </summary>
        /// <param name="step">The propgram step.</param>
        /// <returns></returns>
        private static int ProgramStepOrder(IProgramStep step)
        {
            // Any step kind other than assignment, ramp or command sorts after all of them;
            // assignments come first, so at equal time the order is assignment, ramp, command,
            // other.
            int order = 10;
            if (step is IPropertyAssignmentStep)
                order = -1;
            else if (step is IRampStep)
                order = 0;
            else if (step is ICommandStep)
                order = 1;
            return order;
        }

        /// <summary>
        /// Simpler solution for the moment. Xception for GCEvents gets lost!
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        private static int GetPropertyHashCode(IProgramStep step)
        {
            // A step that is none of the three kinds yields 0, so such steps compare equal to each
            // other within the same retention and type.
            int? HashCode = null;
            IPropertyAssignmentStep srcStep01 = step as IPropertyAssignmentStep;
            IRampStep srcStep02 = step as IRampStep;
            ICommandStep srcStep03 = step as ICommandStep;
            if (srcStep01 != null)
                HashCode = srcStep01.Property.GetHashCode();
            else if (srcStep02 != null)
                HashCode = srcStep02.StartValue.Property.GetHashCode();
            else if (srcStep03 != null)
                HashCode = srcStep03.Command.GetHashCode();
            return HashCode??0;
        }

        /// <summary>
        /// Checks if a command is used in a method.
        /// </summary>
        /// <param name="args">The compare PGM program handler arguments.</param>
        /// <param name="commands">A command list of all command which are relevant for method comparisons.</param>
        /// <returns>True if command is used at least in one method, false otherwise.</returns>
        static public bool IsUsedAtLeastInOnePGM(CompareProgramEventHandlerArgs args, List<ICommand> commands)
        {
            bool used = commands.Exists(item => IsUsed(args.RunContext(1), item));
            used = used || commands.Exists(item => IsUsed(args.RunContext(2), item));
            return used;
        }
        #endregion
     
        #region private helper methods

        /// <summary>
        /// Helper method to convert IProgrammSteps unto an array of IProgramsteps
        /// </summary>
        /// <param name="steps">The steps to convet.</param>
        /// <returns>The new array of IProgramsteps.</returns>
        private static IProgramStep[] ConvertPgmSteps(IProgramSteps steps)
        {
            IProgramStep[] progList = new IProgramStep[steps.Count];
            for (int i = 0; i < steps.Count; i++)
            {
                progList[i] = steps[i];
            }
            return progList;
        }

        /// <summary>
        /// A method which determines the position of a property below an owner.
        /// </summary>
        /// <param name="property">The property in question.</param>
        /// <param name="stopSymbol">The symbol which signals the end of the qualification chain.</param>
        /// <returns>The fully qualified Symbol, where property and its owner hierarchy are divided by ".".</returns>
        /// <example>A valid example of a fully qualified symbol name would be:
        ///          MainName.OwnerName.PropertyName</example>
        internal static string BuildQualifiedSymbolName(ISymbol property, ISymbol stopSymbol)
        {
            StringBuilder qualifiedName = new StringBuilder();
            qualifiedName.Append(property.Name);
            ISymbol owner = property.Owner;
            // At most 100 owners are added, which stops the loop on an owner chain that never
            // reaches null or the stop symbol.
            for (int numberOfOwners = 0;
                (owner != null) && (owner != stopSymbol) && (numberOfOwners < 100);   // limit the number of owners to a defined maximum
                owner = owner.Owner, numberOfOwners++ )
            {
                // Owners are inserted at the front, so the result reads from the outermost owner
                // down to the property.
                qualifiedName.Insert(0, owner.Name + ".");   // add owner division char and name to string
            }
            return qualifiedName.ToString();
        }

        /// <summary>
        /// Checks if a method contains no sample or just a connect/disconnect program. 
        /// </summary>
        /// <param name="pgmContext">The program to check.</param>
        /// <returns>True if it only contains a connect or disconnect command or property assignment, false otherwise.</returns>
        static internal bool IsOnlyConnectDisconnect(PreflightEventArgs pgmContext)
        {
            // An empty program returns false, because the flag starts false and no step sets it.
            bool isConnect = false;
            foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                // Any broadcast or ramp means the program is more than a connect or disconnect
                // program.
                if (step is IBroadcastStep || step is IRampStep)
                {
                    isConnect = false;
                    break;
                }
                else if (step is ICommandStep)
                {
                    if (((ICommandStep)step).Command.Name == "Connect" || ((ICommandStep)step).Command.Name == "Disconnect")
                    {
                        isConnect = true;
                    }
                    else
                    {
                        isConnect = false;
                        break;
                    }
                }
                else if (step is IPropertyAssignmentStep)
                {
                    if (((IPropertyAssignmentStep)step).Property.Name == "Connected")
                    {
                        isConnect = true;
                    }
                    else
                    {
                        isConnect = false;
                        break;
                    }
                }
            }
            return isConnect;
        }

        /// <summary>
        /// Checks if a PGM is empty.
        /// </summary>
        /// <param name="pgmContext">The program context of the program to check.</param>
        /// <returns>True if program is empty, false otherwise.</returns>
        static internal bool IsEmptyPGM(PreflightEventArgs pgmContext)
        {
            // Only broadcast, ramp, command or assignment steps count; a program holding only
            // other step kinds is treated as empty.
            return !Array.Exists(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                                 step => step is IBroadcastStep || 
                                         step is IRampStep || 
                                         step is ICommandStep ||
                                         (step as IPropertyAssignmentStep) != null);
        }

        /// <summary>
        /// Tests a program step if it is the Inject command.
        /// </summary>
        /// <param name="step">The step to test.</param>
        /// <returns>True if this is the inject command, false otherwise.</returns>
        static private bool IsInjectBroadcast(IProgramStep step)
        {
            bool isInject = false;
            IBroadcastStep curStep = step as IBroadcastStep;
            if (curStep != null)
                isInject = (curStep.Broadcast == Broadcast.InjectA) || 
                           (curStep.Broadcast == Broadcast.Prepare);  // inject is a bad name!
            return isInject;
        }

        /// <summary>
        /// Tests if a PGM contains an inject command
        /// </summary>
        /// <param name="pgmContext">The program context to test.</param>
        /// <returns>True if the PGM contains minimum one Inject command, false otherwise.</returns>
        static private bool HasInjectBroadcast(PreflightEventArgs pgmContext)
        {
            return Array.Exists(ConvertPgmSteps(pgmContext.RunContext.ProgramSteps),
                                step =>
                                {
                                    bool isInject = false;
                                    IBroadcastStep curStep = step as IBroadcastStep;
                                    if (curStep != null)
                                        isInject = (curStep.Broadcast == Broadcast.InjectA) || 
                                                   (curStep.Broadcast == Broadcast.Prepare); // inject is a bad name! 
                                    return isInject;
                                });
        }

        /// <summary>
        /// Retrieves a setting for a property in the pgm context given as argument.
        /// </summary>
        /// <param name="runContext">The context of the PGM to investigate.</param>
        /// <param name="property">The property to look for.</param>
        /// <returns>The value if property is found, null otherwise.</returns>
        static internal double? GetValue(IRunContext runContext, IDoubleProperty property)
        {
            // The last assignment in the program wins; a ramp alone gives null.
            double? val = null;
            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                IPropertyAssignmentStep propAssignment = step as IPropertyAssignmentStep;
                if (propAssignment != null &&
                    propAssignment.Property == property)
                {
                    IDoublePropertyValue value = propAssignment.Value as IDoublePropertyValue;
                    val = value.Value;
                }
            }
            return val;
        }

        /// <summary>
        /// Retrieves a the fist setting for an integer property in the pgm context given as argument.
        /// </summary>
        /// <param name="runContext">The context of the PGM to investigate.</param>
        /// <param name="property">The property to look for.</param>
        /// <returns></returns>
        static internal int? GetValue(IRunContext runContext, IIntProperty property)
        {
            // The last assignment wins here too, even though the summary speaks of the first.
            int? val = null;
            foreach (IProgramStep step in runContext.ProgramSteps)
            {
                IPropertyAssignmentStep propAssignment = step as IPropertyAssignmentStep;
                if (propAssignment != null &&
                    propAssignment.Property == property)
                {
                    IIntPropertyValue value = propAssignment.Value as IIntPropertyValue;
                    val = value.Value;
                }
            }
            return val;
        }

        /// <summary>
        /// Determines a setting for an integer property in the pgm context given as argument and returns the current value if it is not set.
        /// </summary>
        /// <param name="runContext">The context of the PGM to investigate.</param>
        /// <param name="property">The property in question.</param>
        /// <returns>Returns the value from a program, if the property is not set in the PGM it returns the cuttent value of the porperty.</returns>
        static internal int GetPgmOrActualValue(IRunContext runContext, IIntProperty property)
        {
            int? value = GetValue(runContext, property);
            // Order of fallbacks: program value, then current property value, then 0.
            return value ?? property.Value ?? 0;
        }

        /// <summary>
        /// Determines a setting for double property in the pgm context given as argument and returns the current value if it is not set.
        /// </summary>
        /// <param name="runContext">The context of the PGM to investigate.</param>
        /// <param name="property">The property in question.</param>
        /// <returns>Returns the value from a program, if the property is not set in the PGM it returns the cuttent value of the porperty.</returns>
        static internal double GetPgmOrActualValue(IRunContext runContext, IDoubleProperty property)
        {
            double? value = GetValue(runContext, property);
            return value ?? property.Value ?? 0;
        }

        /// <summary>
        /// Checks if a command parameter uses a special value in at the current context.
        /// </summary>
        /// <param name="pgmContext">The program to test.</param>
        /// <param name="command">The command which parameter value is in question.</param>
        /// <param name="parameter">The parameter in question.</param>
        /// <param name="desiredValue">The value in question.</param>
        /// <returns>True if the value is defined in the PGM, false otherwise.</returns>
        static internal bool IsCommandParameterValueAssigned(IRunContext pgmContext, ICommand command, string parameter, int desiredValue)
        {
            bool isSet = false;
            foreach (IProgramStep step in pgmContext.ProgramSteps)
            {
                ICommandStep cmdStep = step as ICommandStep;
                if (cmdStep != null && cmdStep.Command == command)
                {
                    IParameter param = cmdStep.Command.FindParameter(parameter);
                    if (param != null)
                    {
                        IParameterValue paramValue = cmdStep.ParameterValue(param);
                        if (paramValue != null)
                        {
                            IIntParameterValue ParameterCode = paramValue as IIntParameterValue;
                            if (ParameterCode != null)
                            {
                                // The last matching command step with a non-null integer value
                                // decides the result.
                                if (ParameterCode.Value != null)
                                    isSet = ParameterCode.Value == desiredValue;
                            }
                        }
                    }
                }
            }
            return isSet;
        }

        /// <summary>
        /// Checks if any program step in a PGM contains a assignment for a certain property.
        /// </summary>
        /// <param name="pgmContext">The program to test.</param>
        /// <param name="property">The property  in question.</param>
        /// <returns>True if the property is found, false otherwise.</returns>
        static internal bool IsUsed(IRunContext pgmContext, IProperty property)
        {
            return Array.Exists(ConvertPgmSteps(pgmContext.ProgramSteps),
                                step => {
                                            IPropertyAssignmentStep propAssignment = step as IPropertyAssignmentStep;
                                            IRampStep rampStep = step as IRampStep;
                                            // A ramp counts as a use of the property, keyed by its
                                            // start value's property.
                                            return ((propAssignment != null && propAssignment.Property == property) ||
                                                     (rampStep != null && rampStep.StartValue.Property == property));
                                        });
        }

        /// <summary>
        /// Check if a command exists in a method.
        /// </summary>
        /// <param name="pgmContext">The program to test.</param>
        /// <param name="command">The command in question</param>
        /// <returns>True if the command is found, false otherwise.</returns>
        static internal bool IsUsed(IRunContext pgmContext, ICommand command)
        {
            return Array.Exists(ConvertPgmSteps(pgmContext.ProgramSteps), item => IsUsed(item, command));
        }

        /// <summary>
        /// An overloaded method that tests a program step if uses a speciffic command.
        /// </summary>
        /// <param name="step">The program step to test.</param>
        /// <param name="command">The command.</param>
        /// <returns>True if the command is found, false otherwise.</returns>
        static internal bool IsUsed(IProgramStep step, ICommand command)
        {
            ICommandStep cmdStep = step as ICommandStep;
            return (cmdStep != null && cmdStep.Command == command);
        }

        /// <summary>
        /// Overlaoded method that checks if a PGM contain a certain broadcast command.
        /// </summary>
        /// <param name="pgmContext">The program context to investigate.</param>
        /// <param name="type">The broadcast command.</param>
        /// <returns>True if the broadcast command is found, false otherwise.</returns>
        static internal bool IsUsed(IRunContext pgmContext, Broadcast type)
        {
            return Array.Exists(ConvertPgmSteps(pgmContext.ProgramSteps),
                                     step =>
                                     {
                                         IBroadcastStep broadCastStep = step as IBroadcastStep;
                                         return (broadCastStep != null && broadCastStep.Broadcast == type);
                                     });
        }

        /// <summary>
        /// Helper method that generates a set of ramps from the program given as context and the property which should be ramped.
        /// </summary>
        /// <param name="pgmContext">The program to investigate.</param>
        /// <param name="property">The ramped property</param>
        /// <param name="ramp">A reference to a container that take the ramps which were found.</param>
        /// <returns>True if ramps are found, false otherwise.</returns>
        private static bool FillRamp(PreflightEventArgs pgmContext, IDoubleProperty property, Chromatogram ramp)
        {
            int rampCounts = 0;
            double? value = GetValue(pgmContext.RunContext, property);
            if (value.HasValue)
            {
                // A plain assignment is modelled as a flat ramp lasting the whole program, and any
                // ramps of the same property are then ignored.
                ramp.Add(new Ramp(TimeSpan.FromMinutes(pgmContext.RunContext.ProgramTime.Minutes),
                                  (double)value, (double)value));
                rampCounts++;
            }
            else
            {
                foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
                {
                    IRampStep rampStep = step as IRampStep;
                    if (rampStep != null && rampStep.StartValue.Property == property)
                    {
                        IDoublePropertyValue startValue = rampStep.StartValue as IDoublePropertyValue;
                        IDoublePropertyValue endValue = rampStep.EndValue as IDoublePropertyValue;
                        ramp.Add(new Ramp(TimeSpan.FromMinutes(rampStep.Duration.Minutes),
                                          startValue.Value.GetValueOrDefault(), endValue.Value.GetValueOrDefault()));
                        rampCounts++;
                    }
                }
            }

            return rampCounts > 0;
        }

        /// <summary>
        /// Generates a probe list just containing to programmed times of thype 0 and the ramp times.
        /// </summary>
        /// <param name="pgmContext">The progam context to investigate.</param>
        /// <param name="first">The first property which was ramped.</param>
        /// <param name="second">The second property which was ramped.</param>
        /// <returns>An array containing the program steps.</returns>
        private static double[] FindProbeTimes(PreflightEventArgs pgmContext, IDoubleProperty first, IDoubleProperty second)
        {
            List<double> probeList = new List<double>();
            // Zero time is always the first probe time.
            probeList.Add(0.0);
            foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
            {
                double? iTime = null;
                IRampStep rampStep = step as IRampStep;
                if (rampStep != null)
                {
                    if (rampStep.StartValue.Property == first || rampStep.StartValue.Property == second)
                        iTime = rampStep.Retention.Minutes;
                }
                if (iTime != null)
                    AddNotPreviouslySet(probeList, (double)iTime);
            }
            AddNotPreviouslySet(probeList, pgmContext.RunContext.ProgramTime.Minutes);
            return probeList.ToArray();
        }

        /// <summary>
        /// Checks if a time is already in a probelist. If not, it is added.
        /// </summary>
        /// <param name="list">The probelist</param>
        /// <param name="value">The new time.</param>
        private static void AddNotPreviouslySet(List<double> list, double value)
        {
            // Only the last entry is compared, so duplicates are removed only when they are
            // adjacent.
            if (list[list.Count - 1] != value)
                list.Add(value);
        }

        /// <summary>
        /// Helper routine that find the the index of a named list at the index value where value can be found.
        /// </summary>
        /// <param name="namedList">The nemes list to search.</param>
        /// <param name="searchValue">The value to look for.</param>
        /// <returns>An array of index values.</returns>
        private static int GetNamedValueIndex(INamedIntList namedList, int searchValue)
        {
            // The index counts the position in the list up to the matching value; an absent value
            // throws instead of returning a sentinel.
            int index = 0;
            bool found = false;
            foreach (INamedInt modeName in namedList)
            {
                if (modeName.Value == searchValue)
                {
                    found = true;
                    break;
                }
                index++;
            }
            if (!found)
                throw new Exception("GetNamedValueIndex: Index not found.");
            return index;
        }

        /// <summary>
        /// A helper routine that provides a wrapper for the retention time, ensuring that a value is at least 0 and could be converted to double.
        /// </summary>
        /// <param name="retention">The retention time object.</param>
        /// <returns>The true retention time.</returns>
        public static double GetPositiveRetentionTime(RetentionTime retention)
        {
            // Negative retention times are clamped to 0.
            return retention.Minutes >= 0 ? retention.Minutes : 0;
        }

        /// <summary>
        /// Helper method that provides true if download to GC is not allowed at this moment.
        /// </summary>
        /// <param name="status">The statusmanger of the driver.</param>
        /// <param name="pgmContext">The preflight event arguments.</param>
        /// <returns>True if download of a method is not allowed, false otherwise.</returns>
        public static bool DownloadNotAllowed(StatusManager status, PreflightEventArgs pgmContext)
        {
            // A manual method needs the GC to be idle; other methods may also be downloaded while
            // it is Ready.
            if (pgmContext.RunContext.IsManual)            // if Manual method 
                return status.GetGCStatus().RunState != RunStateEnum.Idle;  //check if GC is not idle
            else 
                return status.GetGCStatus().RunState != RunStateEnum.Idle &&      // check if GC is not Idle and
                       status.GetGCStatus().RunState != RunStateEnum.Ready;       // is not Ready
        }
        #endregion
    }
}
