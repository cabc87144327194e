/*
 * Binds an integer Chromeleon property to one value of the GC driver, converting between the
 * driver's unit and the unit shown in Chromeleon. Three constructors run Init and then
 * CreateSymbol, which builds a bounded integer type with unit and named values, creates the
 * property on the parent struct or device and registers it; the fourth wraps a property that
 * already exists and only registers it. UpdateSymbolValue reads the status value by reflection and
 * pushes it into the property, converting driver unit to symbol unit.
 * OnTransferPreflightToRun_PropertyAssignment and OnPropertyCallback go the other way, converting
 * assigned values to the driver unit and writing them by reflection into the preflight data.
 */
using System;
using System.Collections.Generic;
using GC7890Helper;
using CmHelpers;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Toolbox;
using GC7890Driver.Properties;
using Mivotor.Chromeleon;


namespace GC7890Driver
{
    class CmIntSymbol : CmNumericSymbol
    {
        protected ITypeInt m_IntType;
        public IIntProperty IntProperty { get { return m_IntProperty; } }
        protected IIntProperty m_IntProperty;
        /// <summary>
        /// Range bounds in symbol units; the wrapping constructor turns a missing bound into
        /// Int32.MinValue or Int32.MaxValue.
        /// </summary>
        protected int m_Min;
        protected int m_Max;
        /// <summary>
        /// Parallel arrays: the name at index i labels the value at index i, and CreateSymbol
        /// unboxes each value as int.
        /// </summary>
        protected String[] m_sNamedNames;
        protected Array m_sNamedValues;

        public CmIntSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, string[] sNamedNames, Array sNamedValues)
          : base(ddk, ParentDevice, StandardPropID, sDeviceName, sSymbolUnit)
        {
            // Init must run before CreateSymbol, which reads the converted bounds, help text and
            // named values that Init sets.
            Init(sHelpString, Min, Max, sNamedNames, sNamedValues);
            CreateSymbol();
        }

        public CmIntSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentStruct, StandardPropID, sDeviceName, sSymbolUnit)
        {
            Init(sHelpString, Min, Max, sNamedNames, sNamedValues);
            CreateSymbol();
        }

        public CmIntSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, string sDriverUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sSymbolUnit, sDriverUnit)
        {
            Init(sHelpString, Min, Max, sNamedNames, sNamedValues);
            CreateSymbol();
        }

        /// <summary>
        /// Wraps an existing property: the base gets no DDK and a unit name derived from the
        /// property's data type, and the symbol is registered through AddToSymbolList without
        /// calling CreateSymbol.
        /// </summary>
        public CmIntSymbol(IIntProperty ExistingIntProperty)
            : base(null, ExistingIntProperty.Device, null, ExistingIntProperty.Name, new UnitConversion().PhysUnitName(new UnitConversion().PhysUnitFindLatin(ExistingIntProperty.DataType.Unit)))
        {
            m_IntProperty = ExistingIntProperty;
            m_sHelpString = ExistingIntProperty.HelpText;
            m_Min = ExistingIntProperty.DataType.Minimum == null ? Int32.MinValue : (int)ExistingIntProperty.DataType.Minimum;
            m_Max = ExistingIntProperty.DataType.Maximum == null ? Int32.MaxValue : (int)ExistingIntProperty.DataType.Maximum;

            INamedIntList NamedValues = ExistingIntProperty.DataType.NamedValues;
            if (NamedValues != null)
            {
                m_sNamedNames = new String[NamedValues.Count];
                // On this path the values are kept as decimal strings of the named integers, not
                // as boxed ints.
                m_sNamedValues = new String[NamedValues.Count];

                int i = 0;
                foreach (INamedInt NamedInt in NamedValues)
                {
                    m_sNamedNames[i] = NamedInt.Name;
                    m_sNamedValues.SetValue(NamedInt.Value.ToString(), i);
                    i += 1;
                }
            }
            m_ParentDevice = ExistingIntProperty.Device;
            // The explicit cast throws InvalidCastException when Owner is neither null nor an
            // IStruct.
            m_ParentStruct = (IStruct)ExistingIntProperty.Owner;
            AddToSymbolList();
        }

        private void Init(string sHelpString, int Min, int Max, string[] sNamedNames, Array sNamedValues)
        {
            m_sHelpString = sHelpString;
            // Min and Max arrive in driver units; Convert.ToInt32 rounds a fractional converted
            // result to the nearest integer, ties to even, so 2.5 becomes 2.
            m_Min = Convert.ToInt32(UnitConverter.ConvertValue(Min, m_sDriverUnit, m_sSymbolUnit));
            m_Max = Convert.ToInt32(UnitConverter.ConvertValue(Max, m_sDriverUnit, m_sSymbolUnit));
            m_sNamedNames = sNamedNames;
            m_sNamedValues = sNamedValues;
        }

        public override bool CreateSymbol()
        {
            // Without a DDK, as with the wrapping constructor, no type or property is created and
            // false is returned.
            if (m_DDK != null)
            {
                // Create an integer type
                m_IntType = m_DDK.CreateInt(m_Min, m_Max);
                if (!String.IsNullOrEmpty(m_sSymbolUnit)) m_IntType.Unit = new UnitConversion().PhysUnitName(new UnitConversion().PhysUnitFindLatin(m_sSymbolUnit));

                //and add named values to it
                if (m_sNamedNames != null && m_sNamedValues != null)
                {
                    // The loop runs over the names, so the values array needs at least as many
                    // entries, and each entry must be a boxed int or the cast throws.
                    for (int i = 0; i < m_sNamedNames.Length; i++) m_IntType.AddNamedValue(m_sNamedNames[i], (int)m_sNamedValues.GetValue(i));
                }


                // Create an integer property ...
                if (m_ParentStruct != null)
                {
                    if (m_StandardPropertyID == null) m_IntProperty = m_ParentStruct.CreateProperty(m_sDeviceName, m_sHelpString, m_IntType);
                    else
                    {
                        m_IntProperty = m_ParentStruct.CreateStandardProperty((StandardPropertyID)m_StandardPropertyID, m_IntType);
                        m_IntProperty.HelpText = m_sHelpString; //property will become user editable status and prop will become invisble so set helptext manually
                    }
                }
                else if (m_ParentDevice != null)
                {
                    if (m_StandardPropertyID == null) m_IntProperty = m_ParentDevice.CreateProperty(m_sDeviceName, m_sHelpString, m_IntType);
                    else
                    {
                        m_IntProperty = m_ParentDevice.CreateStandardProperty((StandardPropertyID)m_StandardPropertyID, m_IntType);
                        m_IntProperty.HelpText = m_sHelpString;
                    }
                }

                // Make the property auditable...
                m_IntProperty.AuditLevel = AuditLevel.Always;

                AddPropertySymbol(m_IntProperty);

                return base.CreateSymbol();
            }
            else
                return false;
        }

        /// <summary>
        /// Sets the property's first value: a driver value is converted to the symbol unit and cast
        /// to int, truncating toward zero, while null passes through. w receives the raw driver
        /// value, the same form UpdateSymbolValue compares against, so an equal later reading sends
        /// no Update.
        /// </summary>
        internal void InitialUpdate(int? newValue)
        {
            if (newValue != null)
                m_IntProperty.Update((int)UnitConverter.ConvertValue((double)newValue, m_sDriverUnit, m_sSymbolUnit));
            else
                m_IntProperty.Update(newValue);
            w = newValue;
        }

        public override void CustomizeSymbol(AuditLevel level)
        {
            m_IntProperty.AuditLevel = level;
        }

        public override void CustomizeSymbol(bool bWritable)
        {
            m_IntProperty.Writeable = bWritable;
        }

        public override bool UpdateSymbolValue(Object GCStatusInformation)
        {
            int? newCandidate;
            // The lock covers only the argument check and the reflective read through
            // m_sReflectionPropertyUpdateQualifier; the comparison and Update run outside it.
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                    return false;

                // first read current value
                PropertyReflector<int?> AccessPropertyReflector = new PropertyReflector<int?>();
                newCandidate = AccessPropertyReflector.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            // ... then send Update if property has changed
            if ((w != newCandidate) || ((w == null) != (newCandidate == null)))
            {
                w = newCandidate;
                if (w != null)
                {
                    // The cast truncates toward zero, so a converted 12.7 is published as 12.
                    int iFinalValue = (int)UnitConverter.ConvertValue((double)w, m_sDriverUnit, m_sSymbolUnit);
                    m_IntProperty.Update(iFinalValue);
                }
                else
                {
                    // A null reading clears the property and writes an audit message naming the
                    // symbol at AuditLevel.All.
                    m_IntProperty.Update(newCandidate);
                    m_IntProperty.Device.AuditMessage(AuditLevel.All, String.Format(Resources.MSG_PROPERTY_NOT_READABLE, Preflighting.BuildQualifiedSymbolName(m_IntProperty, m_ParentDevice)));
                }
            }
            // True whether or not a value changed; false only when the argument check fails.
            return true;
        }

        /// <summary>
        /// Walks the run's program steps in order and applies each assignment to this property,
        /// converting it from symbol to driver unit and writing it by reflection into Data. A
        /// RunStarting or RunResuming broadcast sets bEvent, after which an EVENT symbol stops at
        /// its next assignment.
        /// </summary>
        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                    return false;

                bool bEvent = false;

                foreach (IProgramStep Step in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IBroadcastStep BroadcastStep = Step as IBroadcastStep;
                    if (BroadcastStep != null)
                    {
                        if (BroadcastStep.Broadcast == Broadcast.RunStarting || 
                            BroadcastStep.Broadcast == Broadcast.RunResuming)
                        {
                            bEvent = true;
                        }
                    }
                    IPropertyAssignmentStep PropertyStep = Step as IPropertyAssignmentStep;

                    if (PropertyStep == null)
                        continue;

                    if (PropertyStep.Property != m_IntProperty)
                        continue;

                    // Example: with steps "assign 3", "RunStarting", "assign 7", an EVENT symbol
                    // applies 3 and stops at 7, while any other symbol applies both in turn.
                    if (SemanticType == semanticType.EVENT )
                    {
                        if (bEvent)
                        {
                            break;
                        }
                    }

                    // OK, we found an assignement for this property, now execute it
                    IIntPropertyValue Value = PropertyStep.Value as IIntPropertyValue;

                    // The step's value must be an IIntPropertyValue holding a number; a null
                    // number makes this line throw.
                    int PropValueFixUnitFinal = Value.Value.Value;
                    int IntValueConvertedToDriver = (int)UnitConverter.ConvertValue(PropValueFixUnitFinal, m_sSymbolUnit, m_sDriverUnit);

                    PropertyReflector<int> AccessPropertyReflector = new PropertyReflector<int>();
                    AssignProperyValue(m_sReflectionPropertyAssignmentQualifier, Data, IntValueConvertedToDriver, AccessPropertyReflector, m_IntProperty);
                    SetOldValueNullIfNeeded(IntValueConvertedToDriver);
                    InvokeDependendPropertyCallbacks(Data, false);
                }
                return true;
            }
        }

        /// <summary>
        /// Applies a value pushed by another symbol: InvocationValue is used when given, otherwise
        /// the sender's current value is read from the run context, with no value becoming 0. The
        /// value is logged to the run log and then written, converted to the driver unit, by
        /// reflection into Data.
        /// </summary>
        public override void OnPropertyCallback(BaseCmSymbol SenderSymbol, PreflightData Data, Object InvocationValue, bool bIsRamp)
        {
            base.OnPropertyCallback(SenderSymbol, Data, InvocationValue, bIsRamp);

            int Value = 0;
            if (InvocationValue == null)
            {
                // The sender must be a CmIntSymbol on this path; for any other type the as-cast
                // yields null and the member access throws.
                IIntProperty IntProperty = (SenderSymbol as CmIntSymbol).IntProperty;
                int? PropertyValue = Preflighting.GetValue(Data.PreflightEventArguments.RunContext, IntProperty);
                Value = PropertyValue.GetValueOrDefault();
            }
            else
            {
                Value = (int)InvocationValue;
            }     

            // Example: property "Speed", unit "rpm", value 30 with no named value gives
            // "Speed=30rpm"; a matching named value replaces the number.
            String sMsg = String.Format("{0}={1}{2}", m_IntProperty.Name, GetFriendlyName(Value), m_sSymbolUnit);
            m_ParentDevice.AuditMessage(AuditLevel.RunLog, sMsg);
            int DriverValueConverted = (int)UnitConverter.ConvertValue(Value, m_sSymbolUnit, m_sDriverUnit);

            PropertyReflector<int> AccessPropertyReflector = new PropertyReflector<int>();
            lock (m_ReflectionStringAccessMutex)
            {
                AccessPropertyReflector.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, DriverValueConverted);
            }
        }

        protected override bool IsMyProperty(IProperty property)
        {
            return (m_IntProperty == property);
        }

        /// <summary>
        /// Converts an assigned integer from symbol to driver unit and keeps the result as double,
        /// without the int cast used elsewhere; a value that is not an IIntPropertyValue makes
        /// IntValue null and the access throws.
        /// </summary>
        protected override double GetValueInDriverUnits(IPropertyValue propertyValue)
        {
            IIntPropertyValue IntValue = propertyValue as IIntPropertyValue;
            double ValueConv = UnitConverter.ConvertValue(IntValue.Value.Value, m_sSymbolUnit, m_sDriverUnit);
            return ValueConv;
        }

        /// <summary>
        /// Returns the name of the first named value equal to Value in the property's own data
        /// type, not in m_sNamedNames; with Off=0 and On=1, 1 gives "On" and 7 gives "7".
        /// </summary>
        protected string GetFriendlyName(int Value)
        {
            String sFriendlyValue = null;
            if (m_IntProperty.DataType.NamedValues != null)
            {
                foreach (INamedInt NamedValue in m_IntProperty.DataType.NamedValues)
                {
                    if (NamedValue.Value == Value)
                    {
                        sFriendlyValue = NamedValue.Name;
                        break;
                    }
                }
            }

            if (sFriendlyValue == null) return Value.ToString();

            return sFriendlyValue;
        }
    } // class CmIntSymbol
} //file scope namepsace GC7890Driver
