/*
 * Bridges GC status data and run-time method assignments to instrument symbols for a GC. Each
 * symbol reads a GC value through a PropertyReflector using its update qualifier string, turns it
 * into a symbol value, and updates its property only when the value has changed. Going the other
 * way, preflight handlers and callbacks take values from the run's program steps, convert them
 * back, and write them into the PreflightData through the assignment qualifier. Reflection access
 * is guarded by the shared m_ReflectionStringAccessMutex. The inject volume symbol also depends on
 * a syringe symbol and an injector device, and the ready symbol checks every injector in the
 * device manager.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Agilent.Analytical.WS7890.Client;

using GC7890Client;
using GC7890Toolbox;
using GC7890Helper;
using GC7890Driver.Properties;
using GC7890Communication;
using GC7890Sequencer;
using GC7890ConfigHelper;

namespace GC7890Driver
{
    /// <summary>
    /// The GC holds an integer percentage of the syringe volume for a single injection. This symbol
    /// shows the total volume, which is the per-injection volume times the inject count. Example,
    /// ignoring unit conversion: syringe 10, GC value 5 gives 0.5 per injection, and with 2
    /// injections the symbol shows 1.0.
    /// </summary>
    internal class CmInjectVolumeSymbol : CmDoubleSymbol
    {
        /// <summary>
        /// Used as the syringe size whenever the syringe property has no value. It is also the
        /// starting value of m_OldSyringe.
        /// </summary>
        const double DUMMY_SYRINGE_SIZE = 42;

        /// <summary>
        /// Total Inject Volume that is specified in the Method
        /// </summary>
        private double m_TotalInjectVolume = 0;

        /// <summary>
        /// Setting this marks a pending assignment, so the next preflight transfer writes the value
        /// to the GC even when the symbol is not a normal method parameter.
        /// </summary>
        internal double TotalDesiredValue
        {
            get { return m_TotalInjectVolume; }
            set { 
                m_TotalInjectVolume = value;
                m_DoAssignment = true;
            }
        }

        /// <summary>
        /// Holds the inject count used by the last published update. It starts at 0, so a first
        /// update with a nonzero count is treated as a change.
        /// </summary>
        private int m_OldInjectCount = 0;
        /// <summary>
        /// Must be assigned before any update, conversion or preflight, because all of them read
        /// m_Syringe.DoubleProperty without a null check.
        /// </summary>
        private CmDoubleSymbol m_Syringe;
        private bool m_DoAssignment = false;

        private NumberOfStops m_NumberOfStops;
        /// <summary>
        /// When true, the inject count is fixed at 1 and the desired total is reread from the
        /// program at every preflight. When false, both come from the injector device and from
        /// assignments.
        /// </summary>
        private bool m_UseAsNormalMethodParameter;
        private InjectorDevice m_InjectorDevice;

        internal CmDoubleSymbol Syringe
        {
            get { return m_Syringe; }
            set { m_Syringe = value; }
        }

        /// <summary>
        /// Forces m_TotalInjectVolume to be initialised on the first detected change. Connected
        /// sets it back to true.
        /// </summary>
        bool m_firstUpdate = true;
        private double m_OldSyringe = DUMMY_SYRINGE_SIZE;

        /// <summary>
        /// Wraps an existing property. The limits, digits and unit therefore come from that
        /// property rather than from this constructor.
        /// </summary>
        public CmInjectVolumeSymbol(IDoubleProperty ExistingDoubleProperty, long instrumentMap, NumberOfStops numberOfStops, bool useAsNormalMethodParameter, InjectorDevice injectorDevice)
            : base(ExistingDoubleProperty, instrumentMap)
        {
            m_NumberOfStops = numberOfStops;
            m_UseAsNormalMethodParameter = useAsNormalMethodParameter;
            m_InjectorDevice = injectorDevice;
        }

        private enum ConvertDirection { FROM_GC, TO_GC }

        /// <summary>
        /// The allowed range runs from the inject volume minimum to half of the syringe maximum.
        /// Digits and unit are taken from the inject volume property.
        /// </summary>
        public CmInjectVolumeSymbol(IDDK ddk, IDevice ParentDevice, string sDeviceName, string sHelpString, IDoubleProperty injectVolumeSymbol, IDoubleProperty syringeSymbol, long instrumentMap, NumberOfStops numberOfStops, bool useAsNormalMethodParameter, InjectorDevice injectorDevice)
            : base(ddk, ParentDevice, null, sDeviceName, sHelpString, injectVolumeSymbol.DataType.Minimum.Value, syringeSymbol.DataType.Maximum.Value/2.0, 
            injectVolumeSymbol.DataType.Digits, injectVolumeSymbol.DataType.Unit,
            null, null, instrumentMap)
        {
            m_NumberOfStops = numberOfStops;
            m_UseAsNormalMethodParameter = useAsNormalMethodParameter;
            m_InjectorDevice = injectorDevice;
        }

        /// <summary>
        /// Returns true without reading anything when no update qualifier is set. A new value is
        /// computed only when the GC value, the syringe size or the inject count differs from the
        /// last published one.
        /// </summary>
        public override bool UpdateSymbolValue(Object GCStatusInformation)
        {
            if (string.IsNullOrEmpty(m_sReflectionPropertyUpdateQualifier))
            {
                return true;
            }

            int gcStatusValue;
            lock (m_ReflectionStringAccessMutex)
            {
                PropertyReflector<int> pr = new PropertyReflector<int>();
                gcStatusValue = pr.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            // A null m_oOldValue means nothing has been published since construction or since
            // Connected.
            bool hasValueChanged = ((m_oOldValue == null) || (((int)m_oOldValue) != gcStatusValue));

            bool _oldSyringe_different = m_OldSyringe != m_Syringe.DoubleProperty.Value.GetValueOrDefault(DUMMY_SYRINGE_SIZE);
            int injectCount = 1;
            if (!m_UseAsNormalMethodParameter)
            {
                // In injector mode, the count comes from the injector device rather than from the
                // method.
                injectCount = m_InjectorDevice.GetInjectCountUsed();
            }
            bool injCount_different = m_OldInjectCount != injectCount;
            if (hasValueChanged || _oldSyringe_different || injCount_different)
            {
                // All three stored values are refreshed together, so the next call compares
                // against the state that was actually published.
                m_OldSyringe = m_Syringe.DoubleProperty.Value.GetValueOrDefault(DUMMY_SYRINGE_SIZE);
                m_oOldValue = gcStatusValue;
                m_OldInjectCount = injectCount;
                double convValue = ConvertRelative( gcStatusValue, ConvertDirection.FROM_GC );
                convValue = UnitConverter.ConvertValue(convValue, m_sDriverUnit, m_sSymbolUnit);
                // The displayed property always gets the total. The desired total is replaced only
                // on the first update or when the syringe or count changes, so a change in the GC
                // value alone leaves a pending desired total untouched.
                m_DoubleProperty.Update(convValue * m_OldInjectCount);        // initialize editor field

                if (m_firstUpdate || _oldSyringe_different || injCount_different)
                {
                    m_TotalInjectVolume  = convValue * m_OldInjectCount;
                }
                m_firstUpdate = false;
            }
            return true;
        }

        /// <summary>
        /// The whole transfer runs under the reflection mutex. In a manual run, this property's
        /// assignment step supplies the desired total, and the method fails if no such step exists.
        /// The value is then snapped, reported if it was changed, and written to the GC as a
        /// per-injection percentage.
        /// </summary>
        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                {
                    return false;
                }

                if (Data.PreflightEventArguments.RunContext.IsManual)
                {
                    bool found = false;
                    foreach (IProgramStep step in Data.PreflightEventArguments.RunContext.ProgramSteps)
                    {
                        // Only the first assignment step for this property is used, because the
                        // loop breaks after it.
                        if (((step is IPropertyAssignmentStep) && (((IPropertyAssignmentStep)step).Property == m_DoubleProperty)))
                        {
                            found = true;
                            IDoublePropertyValue toolboxValue = ((IPropertyAssignmentStep)step).Value as IDoublePropertyValue;
                            this.TotalDesiredValue = toolboxValue.Value.Value;

                            break;
                        }
                    }

                    if (!found)
                    {
                        return false;
                    }
                }

                // Without a pending assignment, a non-normal symbol writes nothing but still
                // returns true.
                if (m_DoAssignment || m_UseAsNormalMethodParameter)
                {
                    if (m_UseAsNormalMethodParameter)
                    {
                        TotalDesiredValue = Preflighting.GetPgmOrActualValue(Data.PreflightEventArguments.RunContext, m_DoubleProperty);
                    }

                    // Clearing the flag before writing means one assignment is sent once, even if
                    // a later preflight comes along.
                    m_DoAssignment = false;

                    int injectCount = 1;
                    if (!m_UseAsNormalMethodParameter)
                    {
                        injectCount = m_InjectorDevice.GetInjectCount( Data.PreflightEventArguments.RunContext );
                    }

                    // The syringe volume comes from the program or the actual value, not from the
                    // cached m_OldSyringe.
                    double syringeVolume = Preflighting.GetPgmOrActualValue(Data.PreflightEventArguments.RunContext, m_Syringe.DoubleProperty);
                    // The returned volume is what gets sent. It is compared with the request using
                    // an absolute tolerance of 1e-10, so it ignores only floating-point noise.
                    double numNearestAccuracy = InjectorDevice.NearestPossibleVolume(TotalDesiredValue, injectCount, syringeVolume, m_NumberOfStops);

                    if (Math.Abs(numNearestAccuracy - TotalDesiredValue) > 1.0e-10)
                    {
                        // The two warning texts differ by mode. The normal-parameter message takes
                        // the property name before the two volumes.
                        if (m_UseAsNormalMethodParameter)
                        {
                            m_ParentDevice.AuditMessage(AuditLevel.Warning, string.Format(Resources.MSG_OTHER_VALUE, m_DoubleProperty.Name, numNearestAccuracy, TotalDesiredValue));
                        }
                        else
                        {
                            m_ParentDevice.AuditMessage(AuditLevel.Warning, string.Format(InjectorResources.MSG_USED_OTHER_VOLUME, TotalDesiredValue, numNearestAccuracy));
                        }
                    }
                    m_DoubleProperty.Update(numNearestAccuracy); // set actual value

                    // Keeps the desired total equal to the volume actually sent, so a later
                    // comparison starts from the snapped value.
                    m_TotalInjectVolume = numNearestAccuracy;
                    // Example: a total of 1.0 with 2 injections and a syringe of 10 gives 0.5 per
                    // injection. TO_GC turns that into 5 percent, which is written as the integer
                    // 5. Convert.ToInt32 rounds to the nearest integer, and halves go to the even
                    // number, so 2.5 becomes 2.
                    double MethodValue = UnitConverter.ConvertValue(numNearestAccuracy / injectCount, m_sSymbolUnit, m_sDriverUnit);
                    MethodValue = ConvertRelative(MethodValue, ConvertDirection.TO_GC);
                    PropertyReflector<int> pr = new PropertyReflector<int>();
                    pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, Convert.ToInt32(MethodValue));
                    SetOldValueNullIfNeeded(MethodValue);
                }
                return true;
            }
        }

        // converts relative values when syringe changes (looks odd, but I want to keep the converting code in this class)
        private double ConvertRelative(double input, ConvertDirection dir)
        {
            // Both directions use the current syringe property, or the fallback size if it has
            // none. Example: FROM_GC with 25 and a syringe of 10 gives 2.5, and TO_GC with 2.5
            // gives 25 again.
            double syringeVolume = m_Syringe.DoubleProperty.Value.GetValueOrDefault(DUMMY_SYRINGE_SIZE);

            switch (dir)
            {
                case ConvertDirection.FROM_GC:
                    return (input / 100.0) * syringeVolume;

                case ConvertDirection.TO_GC:
                    return (input / syringeVolume) * 100.0;
            }
            return double.NaN;
               // 0.45 / 0.5 = 90%
               // 1.0 * 10uL = 10uL
        }

        /// <summary>
        /// Called after a connection. Clearing the old value and setting m_firstUpdate make the
        /// next status update republish the volume and reinitialise the desired total.
        /// </summary>
        internal void Connected()
        {
            m_firstUpdate = true;
            m_oOldValue = null;
        }
    }

    /// <summary>
    /// A 0/1 symbol named False/True that combines several GC status fields into one readiness
    /// flag.
    /// </summary>
    internal class CmReadySymbol : CmIntSymbol
    {
        /// <summary>
        /// Null until the first update, so the first computed value is always published.
        /// </summary>
        private bool? m_OldValue = null;

        public CmReadySymbol(IDDK ddk, IDevice ParentDevice)
            : base(ddk, ParentDevice, StandardPropertyID.Ready, "Ready", Resources.HID_READY, 0, 1, null, new string[] { "False", "True" }, new int[] { 0, 1 })
        {
        }

        /// <summary>
        /// Ready means all three hold: the readiness is MethodReady or MethodReadyWithFault, the GC
        /// run state is Ready or End, and the autosampler is idle or no injector has an installed
        /// extended configuration. The status object must be a Transaction_HandleGCStatusRequest,
        /// because its GC_Status is read directly.
        /// </summary>
        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            Readiness innerValue;
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                {
                    return false;
                }

                PropertyReflector<Readiness> pr = new PropertyReflector<Readiness>();
                innerValue = pr.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            bool newValue = ((innerValue == Readiness.MethodReady) || (innerValue == Readiness.MethodReadyWithFault));
            var status = GCStatusInformation as Transaction_HandleGCStatusRequest;
            newValue = newValue && (status.GC_Status.RunState == RunStateEnum.Ready
                                    || status.GC_Status.RunState == RunStateEnum.End);

            // Stays true when no injector in the list reports an installed extended configuration,
            // including when the list is empty. In that case the ALS run state is ignored.
            var noALS = true;
            foreach (var inj in DeviceManager.GetDeviceManager.InjectorDeviceList)
            {
                var cfg = inj.Config;
                if (cfg.ExtendedConfiguration.Installed)
                {
                    noALS = false;
                }
            }

            newValue = newValue && (status.GC_Status.ALS.RunState == ALSStatusRunState.Idle
                                    || noALS);

            // Updates the property only when the flag changes, which avoids repeated updates with
            // the same value.
            if (m_OldValue == null || m_OldValue.Value != newValue)
            {
                m_OldValue = newValue;
                m_IntProperty.Update(Convert.ToInt32(newValue));
            }

            return true;
        }
    }

    /// <summary>
    /// A 0/1 symbol named Off/On. GC7890Converter maps between its integer value and the GC
    /// OnOffState in both directions.
    /// </summary>
    internal class CmOnOffSymbol : CmIntSymbol
    {
        public CmOnOffSymbol(IIntProperty ExistingIntProperty)
            : base(ExistingIntProperty)
        {
        }

        public CmOnOffSymbol(IDDK ddk, IDevice ParentDevice, string sDeviceName, string sHelpString)
            : base(ddk, ParentDevice, null, sDeviceName, sHelpString, 0, 1, null, new string[] { "Off", "On" }, new int[] { 0, 1 })
        {
        }

        /// <summary>
        /// Fails if the argument check fails. Otherwise it converts the GC state to the 0/1 symbol
        /// value and updates the property only when that value changed.
        /// </summary>
        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            OnOffState innerValue;
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                {
                    return false;
                }

                PropertyReflector<OnOffState> pr = new PropertyReflector<OnOffState>();
                innerValue = pr.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            int newValue = GC7890Client.GC7890Converter.Get_CmOnOff_FromOnOffState(innerValue);

            if ((m_oOldValue == null) || (((int)m_oOldValue) != newValue))
            {
                m_oOldValue = Convert.ToDouble(newValue);
                m_IntProperty.Update(newValue);
            }

            return true;
        }

        /// <summary>
        /// Walks the program steps in order and remembers whether a ramp-start broadcast has
        /// appeared. Every assignment step for this property is written to the GC in turn, unless
        /// the symbol is an EVENT and a ramp started earlier, in which case the walk stops.
        /// </summary>
        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
        {
            if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
            {
                return false;
            }
            bool bIsRamp = false;
            // here we have to check, whether this is a one and only method parameter switch or a switch in a ramp row
            foreach (IProgramStep step in Data.PreflightEventArguments.RunContext.ProgramSteps)
            {
                // check, whether we are in a Ramp
                if (step is IBroadcastStep)
                {
                    // Either an absolute or a relative ramp counts. Once bIsRamp is set, it stays
                    // true for all later steps.
                    if (((IBroadcastStep)step).Broadcast == Broadcast.StartPropertyRampWithAbsoluteValues ||
                        ((IBroadcastStep)step).Broadcast == Broadcast.StartPropertyRampWithRelativeValues)
                    {
                        bIsRamp = true;
                    }
                }
                // now look for the respective PropertyAssignmentStep
                if ((step is IPropertyAssignmentStep) && (((IPropertyAssignmentStep)step).Property == m_IntProperty))
                {
                    // For EVENT symbols inside a ramp, the value is not written here; the loop
                    // stops instead.
                    if (SemanticType == semanticType.EVENT)
                    {
                        if (bIsRamp)
                        {
                            break;
                        }
                    }
                    IIntPropertyValue toolboxValue = ((IPropertyAssignmentStep)step).Value as IIntPropertyValue;
                    int toolboxValueAsInt = toolboxValue.Value.Value;
                    OnOffState newValue = GC7890Converter.Get_OnOffState_FromCmOnOff(toolboxValueAsInt);
                    PropertyReflector<OnOffState> pr = new PropertyReflector<OnOffState>();
                    pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, newValue);
                    SetOldValueNullIfNeeded(((int)newValue) - 1);

                    // see, whether we have a dependend Property, if so this Symbols callback will be called
                    InvokeDependendPropertyCallbacks(Data, false);
                }
            }
            return true;
        }

        /// <summary>
        /// Callback for a dependent symbol. With no invocation value, it copies the sender's
        /// program value, and the sender must be a CmOnOffSymbol. The value is logged as a command
        /// audit and then written to the GC.
        /// </summary>
        public override void OnPropertyCallback(BaseCmSymbol SenderSymbol, PreflightData Data, Object InvocationValue, bool bIsRamp)
        {
            int nIntermediateValue = 0;
            if (InvocationValue == null)
            {
                // very simple effect, just set our own value accordingly
                IIntProperty valueProperty = (SenderSymbol as CmOnOffSymbol).IntProperty;
                // GetValueOrDefault turns a missing program value into 0.
                int? nullableValue = Preflighting.GetValue(Data.PreflightEventArguments.RunContext, valueProperty);
                nIntermediateValue = nullableValue.GetValueOrDefault();
            }
            else
            {
                nIntermediateValue = (int)InvocationValue;
            }

            // GetFriendlyName supplies the symbol's display name for the value in the audit text.
            string s = m_IntProperty.Name + "="
                + GetFriendlyName(nIntermediateValue);
            m_ParentDevice.AuditMessage(AuditLevel.Command, s);

            // set it to GC
            OnOffState intermediateValueOnOff = GC7890Client.GC7890Converter.Get_OnOffState_FromCmOnOff(nIntermediateValue);

            PropertyReflector<OnOffState> pr = new PropertyReflector<OnOffState>();
            lock (m_ReflectionStringAccessMutex)
            {
                pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, intermediateValueOnOff);
            }
        }

        /// <summary>
        /// Callback that expects a boxed OnOffState. A null value is ignored without any audit or
        /// write.
        /// </summary>
        public void OnPropertyCallback_OnOff(BaseCmSymbol SenderSymbol, PreflightData Data, Object InvocationValue, bool bIsRamp)
        {
            if (InvocationValue == null)
            {
                return;
            }
            // the given value is or only one event or ramp --> easy
            OnOffState value = (OnOffState)InvocationValue;

            {
                string s = m_IntProperty.Name + "="
                    + (value==OnOffState.On ? "On" : "Off");
                // The audit text shows On only for OnOffState.On and Off for every other state.
                m_ParentDevice.AuditMessage(AuditLevel.Command, s);
            }

            PropertyReflector<OnOffState> pr = new PropertyReflector<OnOffState>();
            lock (m_ReflectionStringAccessMutex)
            {
                pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, value);
            }
        }
    }

    /// <summary>
    /// Enum symbol for a gas type. Its minimum, maximum, names and values all come from the
    /// supplied list of gas IDs through GC7890GasIdEnumHelper.
    /// </summary>
    internal class CmGasTypeSymbol: CmEnumSymbol
    {
        public CmGasTypeSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID,
            string sDeviceName, string sHelpString, List<GasID> gasIDList)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString,
            GC7890Client.GC7890GasIdEnumHelper.GetMinValue(gasIDList), GC7890Client.GC7890GasIdEnumHelper.GetMaxValue(gasIDList),
            null, GC7890Client.GC7890GasIdEnumHelper.GetFriendlyNames(gasIDList), GC7890Client.GC7890GasIdEnumHelper.GetValues(gasIDList))
        {

        }

        /// <summary>
        /// Any failure while reading by reflection gives null instead of an exception.
        /// </summary>
        protected override int? ReadValueFromMethod(Object GCStatus)
        {
            try
            {
                PropertyReflector<GasID> pr = new PropertyReflector<GasID>();
                GasID innerValue = pr.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatus);
                return (int)innerValue;
            }
            catch (Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Casts the driver integer directly to GasID. Any exception during the write turns into a
        /// false result.
        /// </summary>
        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)
        {
            try
            {
                GasID newMethodValue = (GasID)NewValueInDriverUnits;
                PropertyReflector<GasID> pr = new PropertyReflector<GasID>();
                return pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, newMethodValue);
            }
            catch (Exception )
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Enum symbol for a pneumatic connection. The caller supplies the range and the names and
    /// values, and the unit is an empty string.
    /// </summary>
    internal class CmPneumaticConnectionSymbol : CmEnumSymbol
    {
        public CmPneumaticConnectionSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID,
            string sDeviceName, string sHelpString, int Min, int Max, string[] sNamedNames, int[] NamedValues)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString,
            Min, Max,
            string.Empty, sNamedNames, NamedValues)
        {

        }

        /// <summary>
        /// Reads the GC enum as an integer, and returns null if the read throws.
        /// </summary>
        protected override int? ReadValueFromMethod(Object GCStatus)
        {
            try
            {
                PropertyReflector<PneumaticConnectionEnum> pr = new PropertyReflector<PneumaticConnectionEnum>();
                PneumaticConnectionEnum innerValue = pr.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatus);
                return (int)innerValue;
            }
            catch (Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Casts the integer straight to PneumaticConnectionEnum. A false result means the write
        /// failed or threw.
        /// </summary>
        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)
        {
            try
            {
                PneumaticConnectionEnum newMethodValue = (PneumaticConnectionEnum)NewValueInDriverUnits;
                PropertyReflector<PneumaticConnectionEnum> pr = new PropertyReflector<PneumaticConnectionEnum>();
                return pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, newMethodValue);
            }
            catch (Exception )
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Reduces the GC's four flow modes to two control modes, pressure and flow. Ramp variants are
    /// chosen only through the callback.
    /// </summary>
    internal class CmColumnFlowModeSymbol : CmEnumSymbol
    {
        /// <summary>
        /// PressureCtrl is 0 and FlowCtrl is 1, and these are the integers the symbol exchanges.
        /// </summary>
        public enum ControlMode : int { PressureCtrl = 0, FlowCtrl }

        /// <summary>
        /// Display names and values are taken directly from enumType, so that enum defines what the
        /// user can pick.
        /// </summary>
        public CmColumnFlowModeSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID,
            string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, Type enumType)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString,
            Min, Max,
            sSymbolUnit, Enum.GetNames(enumType), Enum.GetValues(enumType))
        {

        }

        /// <summary>
        /// Constant and programmed pressure both read as PressureCtrl, and constant and programmed
        /// flow both read as FlowCtrl. None and any other value also read as PressureCtrl, and a
        /// failed read gives null.
        /// </summary>
        protected override int? ReadValueFromMethod(Object GCStatus)
        {
            try
            {
                PropertyReflector<ColumnFlowModeEnum> pr = new PropertyReflector<ColumnFlowModeEnum>();
                ColumnFlowModeEnum innerValue = pr.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatus);

                switch (innerValue)
                {
                    case ColumnFlowModeEnum.Constant_pressure:
                    case ColumnFlowModeEnum.Programmed_pressure:
                        return (int)ControlMode.PressureCtrl;
                    case ColumnFlowModeEnum.Constant_flow:
                    case ColumnFlowModeEnum.Programmed_FLOW:
                        return (int)ControlMode.FlowCtrl;
                    case ColumnFlowModeEnum.None:
                    default:
                        return (int)ControlMode.PressureCtrl; // default when no first communication is made, but dont care anyways
                }
            }
            catch (Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// In a manual run, 0 is written as constant pressure and any other value as constant flow.
        /// In other runs nothing is written and the call reports success, because the mode is set
        /// through the callback.
        /// </summary>
        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)
        {
            try
            {
                if (Data.PreflightEventArguments.RunContext.IsManual)
                {
                    ColumnFlowModeEnum newMethodValue = NewValueInDriverUnits == (int)ControlMode.PressureCtrl ? ColumnFlowModeEnum.Constant_pressure : ColumnFlowModeEnum.Constant_flow;
                    PropertyReflector<ColumnFlowModeEnum> pr = new PropertyReflector<ColumnFlowModeEnum>();
                    return pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, newMethodValue);
                }
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// this one is a special callback, which only accepts ON, because it places the module directly into Program-/Pressure/FlowRamp
        /// </summary>
        /// <param name="SenderSymbol"></param>
        /// <param name="Data"></param>
        /// <param name="InvocationValue"></param>
        /// <param name="bIsRamp"></param>
        public void OnPropertyCallback_SwitchToFlowOrPressureCtrl(BaseCmSymbol SenderSymbol, PreflightData Data, Object InvocationValue, bool bIsRamp)
        {
            // A null invocation value is ignored, so nothing is audited or written.
            if (InvocationValue == null)
            {
                return;
            }
            // the given value is or only one event or ramp --> easy
            ControlMode value = (ControlMode)InvocationValue;

            // The mode and the ramp flag together pick the GC mode. For example, FlowCtrl inside a
            // ramp becomes Programmed_FLOW, and PressureCtrl outside a ramp becomes
            // Constant_pressure.
            ColumnFlowModeEnum newMethodValue;
            if (value == ControlMode.PressureCtrl)
            {
                if (bIsRamp)
                {
                    newMethodValue = ColumnFlowModeEnum.Programmed_pressure;
                }
                else
                {
                    newMethodValue = ColumnFlowModeEnum.Constant_pressure;
                }
            }
            else
            {
                if (bIsRamp)
                {
                    newMethodValue = ColumnFlowModeEnum.Programmed_FLOW;
                }
                else
                {
                    newMethodValue = ColumnFlowModeEnum.Constant_flow;
                }
            }

            {
                // The audit shows the control mode name, not the GC mode that is actually written.
                string s = m_IntProperty.Name + "="
                    + value.ToString();
                m_ParentDevice.AuditMessage(AuditLevel.Command, s);
            }

            // Unlike the other callbacks in this document, this write does not take the reflection
            // mutex.
            PropertyReflector<ColumnFlowModeEnum> pr = new PropertyReflector<ColumnFlowModeEnum>();
            pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, newMethodValue);
        }
    }
}
