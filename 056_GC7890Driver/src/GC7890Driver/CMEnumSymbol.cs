/*
 * Exposes integer-backed status and setting symbols whose values come from named lists, mostly
 * enum names and values. CmEnumSymbol carries the shared flow. On a status poll it reads a value
 * through the subclass's ReadValueFromMethod under the reflection lock, converts it from driver to
 * symbol unit, and on change raises OnPropertyUpdated and updates the integer property. During
 * preflight it converts each matching method assignment back to driver units, hands it to
 * SendValueToMethod, then runs dependent callbacks. Subclasses supply only the two mapping
 * methods: a 0/1 boolean, a detector on/off switch whose "on" state depends on detector type, and
 * three status symbols that read a client enum as its number.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Helper;
using GC7890Toolbox;
using GC7890Driver.Properties;

namespace GC7890Driver
{
    /// <summary>Tells a listener the new value of an enum symbol's property.</summary>
    internal delegate void PropertyUpdated(IIntProperty property, int newValue);

    /// <summary>
    /// Base for integer symbols with named values; subclasses decide how a value is read from a
    /// status object and written into method data, while this class keeps locking, unit conversion
    /// and change detection in one place.
    /// </summary>
    internal abstract class CmEnumSymbol : CmIntSymbol
    {
        #region Constructors

        /// <summary>
        /// Takes the named list straight from enumType's names and values.
        /// </summary>
        public CmEnumSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString,
                         int Min, int Max, string sSymbolUnit, Type enumType)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString, Min, Max, sSymbolUnit, Enum.GetNames(enumType), Enum.GetValues(enumType))
        { }

        public CmEnumSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString,
                         int Min, int Max, string sSymbolUnit, Type enumType)
            : base(ddk, ParentStruct, StandardPropID, sDeviceName, sHelpString, Min, Max, sSymbolUnit, Enum.GetNames(enumType), Enum.GetValues(enumType))
        { }

        /// <summary>
        /// Variant for callers that pass the names and values arrays directly; both arrays go to
        /// the base unchanged.
        /// </summary>
        public CmEnumSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, 
                            int Min, int Max, string sSymbolUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString, 
			Min, Max, sSymbolUnit, sNamedNames, sNamedValues)
        { }

        public CmEnumSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString,
                            int Min, int Max, string sSymbolUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentStruct, StandardPropID, sDeviceName, sHelpString, 
			Min, Max, sSymbolUnit, sNamedNames, sNamedValues)
        { }

        #endregion

        #region Customize methods

        public override void CustomizeSymbol(AuditLevel level)
        {
            // This is an Int Property that internally handles Enums
            m_IntProperty.AuditLevel = level;
        }

        public override void CustomizeSymbol(bool bWritable)
        {
            // This is an Int Property that internally handles Enums
            m_IntProperty.Writeable = bWritable;
        }

        #endregion

        #region Enum events...

        /// <summary>
        /// Raised from UpdateSymbolValue only when a newly read value differs from w, with the
        /// value already converted to symbol units and cast to int; it fires before the integer
        /// property itself is updated.
        /// </summary>
        public event GC7890Driver.PropertyUpdated OnPropertyUpdated;

        #endregion

        #region UpdateSymbolValue and preflight methods

        /// <summary>
        /// Returns false only when the argument check fails; a null read, including one caused by
        /// an exception inside a subclass's reader, leaves the property untouched and still returns
        /// true.
        /// </summary>
        public override bool UpdateSymbolValue(Object GCStatusInformation)
        {
            int? propValue;

            // The argument check and the reflection read run under m_ReflectionStringAccessMutex,
            // so they cannot overlap with the preflight transfer or callback writes that take the
            // same lock.
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
	                 return false;

                // convert to symbol unit
                propValue = ReadValueFromMethod(GCStatusInformation);
            }

            // A null here means the subclass could not read or map the status, for example an
            // unmatched detector state, so neither the event nor the property update happens.
            if (propValue != null)
            {
                // cache old value
                if ((w == null) || (w.Value != propValue.Value))
                {
                    // w is overwritten before the event fires, so a later poll that reads the same
                    // value takes no action.
                    this.w = (propValue != null) ? propValue.GetValueOrDefault() : null;
                    double driverUnitValue = (double)Convert.ToDouble(propValue);
                    // Driver-to-symbol conversion, the reverse of the direction used in the
                    // preflight transfer below.
                    double symbolUnitValue = UnitConverter.ConvertValue(driverUnitValue, this.m_sDriverUnit, this.m_sSymbolUnit);

                    // Listeners receive the property and the converted value before the property
                    // itself is updated.
                    if (OnPropertyUpdated != null)
                        OnPropertyUpdated(this.m_IntProperty, (int)symbolUnitValue);

                    #region Difference Science

                    // The int cast truncates toward zero, so a converted 2.9 is published as 2 and
                    // -2.9 as -2.
                    m_IntProperty.Update((int)symbolUnitValue);

                    #endregion
                }
            }

            return true;
        }

        /// <summary>
        /// Walks every program step of the run, so when the property is assigned more than once
        /// each assignment is converted and sent in step order.
        /// </summary>
        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)     // called for every property in the method (copy from method to run)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                    return false;

                PreflightData TData = Data;

                foreach (IProgramStep ps in TData.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IPropertyAssignmentStep iProperty = ps as IPropertyAssignmentStep;

                    // Matches by reference against this symbol's own integer property; steps for
                    // any other property are skipped.
                    if (iProperty != null && iProperty.Property == m_IntProperty)
                    {
                        IIntPropertyValue iProperyValue = iProperty.Value as IIntPropertyValue;

                        int CDSValue = iProperyValue.Value.Value;

                        // Symbol-to-driver conversion, the opposite direction to
                        // UpdateSymbolValue.
                        double chromeleonValue = UnitConverter.ConvertValue(CDSValue, this.m_sSymbolUnit, this.m_sDriverUnit);
                        // Truncating cast, so a fractional conversion result is cut toward zero
                        // before it is sent.
                        int drivervalue = (int)chromeleonValue;

                        // The boolean result of SendValueToMethod is not checked; dependent
                        // callbacks run whether or not the assignment was written.
                        SendValueToMethod(TData, drivervalue);

                        // invokes callback functions to dependend devices
                        SetOldValueNullIfNeeded(drivervalue);
                        InvokeDependendPropertyCallbacks(TData, false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Lets another symbol push a value into this one during preflight: the value comes from
        /// InvocationValue, or, when that is null, from the sender's integer property in the run
        /// context.
        /// </summary>
        public override void OnPropertyCallback(BaseCmSymbol SenderSymbol, PreflightData Data, object InvocationValue, bool bIsRamp)
        {
            int value = 0;
            if (InvocationValue == null)
            {
                IIntProperty iValue = (SenderSymbol as CmIntSymbol).IntProperty;
                // If the run context holds no value for the sender's property, GetValueOrDefault
                // turns it into 0.
                int? temp = Preflighting.GetValue(Data.PreflightEventArguments.RunContext, iValue);
                value = temp.GetValueOrDefault();
            }
            else
            {
                // A non-null InvocationValue is unboxed directly, so it has to be a boxed int.
                value = (int)InvocationValue;
            }

            // audit value...
            string AuditString = String.Format("{0}={1}", m_IntProperty.Name, this.GetFriendlyName(value));
            // Records an audit line of the form Name=FriendlyName at MethodSetup level before the
            // value is written, e.g. a value of 1 is logged with the friendly name registered for
            // 1.
            m_ParentDevice.AuditMessage(AuditLevel.MethodSetup, AuditString);

            // convert chromeleon unit to driver unit and send to GC
            int driverValue = (int)UnitConverter.ConvertValue(value, this.m_sSymbolUnit, this.m_sDriverUnit);
            // Only the write into the method data takes the reflection lock; the audit and the
            // unit conversion above run outside it.
            lock (m_ReflectionStringAccessMutex)
            {
                SendValueToMethod(Data, driverValue);
            }
        }

        /// <summary>
        /// Returns null when the status cannot be read or mapped; UpdateSymbolValue then skips the
        /// update.
        /// </summary>
        protected abstract int? ReadValueFromMethod(object GCStatus);
        /// <summary>
        /// Receives the value already converted to driver units and truncated to int; returns
        /// whether the assignment was written.
        /// </summary>
        protected abstract bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits);

        #endregion
    }

    /// <summary>
    /// Two-state symbol with range 0 to 1 that maps a boolean in the status and method data to 0 or
    /// 1; enumType supplies the names for the two states.
    /// </summary>
    internal class CmBoolSymbol : CmEnumSymbol
    {
        #region Constructors
        public CmBoolSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, Type enumType)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString, 0, 1, null, enumType)
        { }

        public CmBoolSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, Type enumType)
            : base(ddk, ParentStruct, StandardPropID, sDeviceName, sHelpString, 0, 1, null, enumType) { }
        #endregion

        #region UpdateSymbolValue and preflight methods

        /// <summary>
        /// Any exception during reflection yields null, so a failed read leaves the symbol
        /// unchanged.
        /// </summary>
        protected override int? ReadValueFromMethod(object GCStatusInformation)
        {
            try
            {
                // lese value von method
                PropertyReflector<Boolean> Reflector = new PropertyReflector<Boolean>();
                // Reads the boolean at the path held in m_sReflectionPropertyUpdateQualifier from
                // the status object.
                Boolean Value = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
                return Value ? 1 : 0;
            }
            catch (System.Exception ex)
            { return null; }
        }

        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)     // called for every property in the method (copy from method to run)
        {
            try
            {
                // Only exactly 1 becomes true; 0 and any other number become false.
                bool Value = (NewValueInDriverUnits == 1);

                PropertyReflector<Boolean> Reflector = new PropertyReflector<Boolean>();
                // Returns the reflector's result, and false if anything throws.
                return Reflector.AssignPropertyValueByReflection(this.m_sReflectionPropertyAssignmentQualifier, Data, Value);
            }
            catch (System.Exception ex)
            { return false; }
        } 
        #endregion
    }

    /// <summary>
    /// CM Symbol for Detector state control to handle DIF auto zero control correctly
    /// </summary>
    internal class CmDetectorStateCtrlSymbol : CmEnumSymbol
    {
        #region Members

        /// <summary>
        /// Selects which detector-specific "on" state is used in both reading and writing.
        /// </summary>
        private Agilent.Analytical.WS7890.Client.DeviceTypeID m_DetectorType;

        #endregion

        #region Constructor

        /// <summary>
        /// Range is fixed at 0 to 1 with names and values from enumType; no standard property ID is
        /// assigned.
        /// </summary>
        public CmDetectorStateCtrlSymbol(IDDK ddk, IDevice ParentDevice, string sPropName, string sHelpString, Agilent.Analytical.WS7890.Client.DeviceTypeID typeID, Type enumType)
            : base(ddk, ParentDevice, null, sPropName, sHelpString, 0, 1, null, Enum.GetNames(enumType), Enum.GetValues(enumType))
        {
            m_DetectorType = typeID;
        }

        #endregion

        #region UpdateSymbolValue and preflight methods

        /// <summary>
        /// DetectorOff gives 0 for any detector type; FIDGetReadyZero gives 1 only for FID1 or
        /// FID2, and FIDGetReady gives 1 only for NCD or FPD2. Every other combination, including
        /// FIDGetReady on an FID, returns null and so leaves the symbol unchanged.
        /// </summary>
        protected override int? ReadValueFromMethod(object GCStatus)
        {
            try
            {
                // Work in states here
                PropertyReflector<Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState> Reflector = new PropertyReflector<Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState>();
                Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState Value = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatus);
                int? returnVal = null;
                if (Value == Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.DetectorOff)
                {
                    returnVal = 0; // "Off"
                }
                else if (Value == Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.FIDGetReadyZero && (m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.FID1 || m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.FID2))
                {
                    returnVal = 1; // "On & Zero";
                }
                else if (Value == Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.FIDGetReady && (m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.NCD || m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.FPD2))
                {
                    returnVal = 1; // "On";
                }
                return returnVal;
            }
            catch (System.Exception ex)
            { return null; }
        }

        /// <summary>
        /// Inverse mapping: 0 becomes DetectorOff for any type; 1 becomes FIDGetReadyZero on FID1
        /// or FID2 and FIDGetReady on NCD or FPD2.
        /// </summary>
        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)     // called for every property in the method (copy from method to run)
        {
            try
            {
                Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState state = Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.Unknown;
                if (NewValueInDriverUnits == 0)
                {
                    state = Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.DetectorOff;
                }
                else if (NewValueInDriverUnits == 1 && (m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.FID1 || m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.FID2))
                {
                    state = Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.FIDGetReadyZero;
                }
                else if (NewValueInDriverUnits == 1 && (m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.NCD || m_DetectorType == Agilent.Analytical.WS7890.Client.DeviceTypeID.FPD2))
                {
                    state = Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.FIDGetReady;
                }

                // Unknown marks a value and type pair with no mapping, such as 1 on another
                // detector type or any value above 1; nothing is written and false is returned.
                if (state != Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState.Unknown)
                {
                    PropertyReflector<Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState> Reflector = new PropertyReflector<Agilent.Analytical.WS7890.Client.MethodGCDetectorSetpointsState>();
                    return Reflector.AssignPropertyValueByReflection(this.m_sReflectionPropertyAssignmentQualifier, Data, state);
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            { return false; }
        }

        #endregion
    }

    /// <summary>
    /// CM Symbol to handle Temperature system status.
    /// </summary>
    internal class CmTemperatureStatusEnum : CmEnumSymbol
    {
        #region Constructor

        /// <summary>
        /// Range 0 to 4 with names and values from ThermalZoneStatus.
        /// </summary>
        public CmTemperatureStatusEnum(IDDK ddk, IDevice ParentDevice, string sPropName, string sHelpString)
            : base(ddk, ParentDevice, null, sPropName, sHelpString, 0, 4, null, Enum.GetNames(typeof(ThermalZoneStatus)),Enum.GetValues(typeof(ThermalZoneStatus)))
        { }

        #endregion

        #region UpdateSymbolValue and preflight methods

        protected override int? ReadValueFromMethod(object GCStatus)
        {
            try
            {
                // Work in states here
                PropertyReflector<Agilent.Analytical.WS7890.Client.ThermalZoneState> Reflector = new PropertyReflector<Agilent.Analytical.WS7890.Client.ThermalZoneState>();
                Agilent.Analytical.WS7890.Client.ThermalZoneState Value = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatus);
                // The client state is passed on as its number, so it matches a ThermalZoneStatus
                // name only where both enums use the same numbers.
                return (int)Value;
            }
            catch (System.Exception ex)
            { return null; }
        }

        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)     // called for every property in the method (copy from method to run)
        {
            // value never in run
            throw new Exception("Not implemented : Should be read-only");
        }

        #endregion
    }

    /// <summary>
    /// CM Symbol to handle Detector signal status.
    /// </summary>
    internal class CmSignalStatusEnum : CmEnumSymbol
    {
        #region Constructor

        /// <summary>
        /// Range 0 to 16 with names and values from DetectorSignalStatus.
        /// </summary>
        public CmSignalStatusEnum(IDDK ddk, IDevice ParentDevice, string sPropName, string sHelpString) 
            : base(ddk, ParentDevice, null, sPropName, sHelpString, 0, 16, null, Enum.GetNames(typeof(DetectorSignalStatus)), Enum.GetValues(typeof(DetectorSignalStatus)))
        { }

        #endregion

        #region UpdateSymbolValue and preflight methods

        protected override int? ReadValueFromMethod(object GCStatus)
        {
            try
            {
                // Work in states here
                PropertyReflector<Agilent.Analytical.WS7890.Client.DetectorSignalStatusEnum> Reflector = new PropertyReflector<Agilent.Analytical.WS7890.Client.DetectorSignalStatusEnum>();
                Agilent.Analytical.WS7890.Client.DetectorSignalStatusEnum Value = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatus);
                // Passed on as its number, so it lines up with a DetectorSignalStatus name only
                // where both enums use the same numbers.
                return (int)Value;
            }
            catch (System.Exception ex)
            { return null; }
        }

        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)     // called for every property in the method (copy from method to run)
        {
            // value never in run
            throw new Exception("Not implemented : Should be read-only");
        }

        #endregion
    }

    /// <summary>
    /// CM Symbol to handle Pneumatic system status.
    /// </summary>
    internal class CmPneumaticStatusEnum : CmEnumSymbol
    {
        #region Constructor

        /// <summary>
        /// Range 0 to 6 with names and values from PneumaticStatus.
        /// </summary>
        public CmPneumaticStatusEnum(IDDK ddk, IDevice ParentDevice, string sPropName, string sHelpString)
            : base(ddk, ParentDevice, null, sPropName, sHelpString, 0, 6, null, Enum.GetNames(typeof(PneumaticStatus)), Enum.GetValues(typeof(PneumaticStatus)))
        { }

        #endregion

        #region UpdateSymbolValue and preflight methods

        protected override int? ReadValueFromMethod(object GCStatus)
        {
            try
            {
                // Work in states here
                PropertyReflector<Agilent.Analytical.WS7890.Client.PneumaticState> Reflector = new PropertyReflector<Agilent.Analytical.WS7890.Client.PneumaticState>();
                Agilent.Analytical.WS7890.Client.PneumaticState Value = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatus);
                // Passed on as its number, so it lines up with a PneumaticStatus name only where
                // both enums use the same numbers.
                return (int)Value;
            }
            catch (System.Exception ex)
            { return null; }
        }

        protected override bool SendValueToMethod(PreflightData Data, int NewValueInDriverUnits)     // called for every property in the method (copy from method to run)
        {
            // value never in run
            throw new Exception("Not implemented : Should be read-only");
        }

        #endregion
    }
}
