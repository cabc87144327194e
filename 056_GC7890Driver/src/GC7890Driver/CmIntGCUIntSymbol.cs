/*
 * Wraps an integer instrument setting as a Chromeleon integer property, converting its range, unit
 * and named values from driver units to symbol units, and moves values across that unit boundary
 * in both directions. Three constructors build a new property through Init and then CreateSymbol.
 * A fourth adopts an existing IIntProperty instead: it copies the help text, limits and named
 * values and registers through AddToSymbolList without creating anything. Status polling reaches
 * UpdateSymbolValue, which reflects an unsigned reading out of the status object and publishes it
 * in symbol units. Preflight transfer and property callbacks go the other way, converting the
 * symbol value to driver units and writing it into the run data by reflection under
 * m_ReflectionStringAccessMutex.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using GC7890Helper;
using GC7890ConfigHelper;
using System.Collections.Generic;
using GC7890Toolbox;
using Agilent.Analytical.WS7890.Client;

namespace GC7890Driver
{
    class CmIntGCUIntSymbol : CmNumericSymbol
    {
        //members
        protected ITypeInt m_IntType;
        protected IIntProperty m_IntProperty;
        protected int m_Min;
        protected int m_Max;
        /// <summary>
        /// Entry i of m_sNamedValues holds the number for name i; CreateSymbol unboxes each value
        /// with an int cast, so arrays given to the building constructors must hold boxed ints.
        /// </summary>
        protected string[] m_sNamedNames;
        protected Array m_sNamedValues;

        #region Properties

        public IIntProperty IntProperty
        {
            get { return m_IntProperty; }
        }

        #endregion //Properties

        #region Constructors
        /// <summary>
        /// Constructor for a device relative symbol.
        /// </summary>
        /// <param name="sNamedNames">Array containing the names of named integers.</param>
        /// <param name="sNamedValues">Array containing the numerical values of named integers.</param>
        public CmIntGCUIntSymbol(Mivotor.Chromeleon.DDK.IDDK ddk, Mivotor.Chromeleon.Symbols.IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sSymbolUnit)
        {
            Init(sHelpString, Min, Max, sNamedNames, sNamedValues);
            // Init must run first, because CreateSymbol reads the converted limits and the named
            // values that Init stores.
            this.CreateSymbol();
        }

        /// <summary>
        /// Constructor for a struct relative symbol..
        /// </summary>
        /// <param name="sNamedNames">Array containing the names of named integers.</param>
        /// <param name="sNamedValues">Array containing the numerical values of named integers.</param>
        public CmIntGCUIntSymbol(Mivotor.Chromeleon.DDK.IDDK ddk, Mivotor.Chromeleon.Symbols.IStruct ParentStruct, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentStruct, StandardPropID, sDeviceName, sSymbolUnit)
        {
            Init(sHelpString, Min, Max, sNamedNames, sNamedValues);
            this.CreateSymbol();
        }
        /// <summary>
        /// Constructor for a device relative symbol using a driver unit override.
        /// </summary>
        /// <param name="sNamedNames">Array containing the names of named integers.</param>
        /// <param name="sNamedValues">Array containing the numerical values of named integers.</param>
        public CmIntGCUIntSymbol(Mivotor.Chromeleon.DDK.IDDK ddk, Mivotor.Chromeleon.Symbols.IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, int Min, int Max, string sSymbolUnit, string sDriverUnit, string[] sNamedNames, Array sNamedValues)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sSymbolUnit, sDriverUnit)
        {
            Init(sHelpString, Min, Max, sNamedNames, sNamedValues);
            this.CreateSymbol();
        }

        /// <summary>
        /// Constructor for an existing IIntProperty
        /// </summary>
        public CmIntGCUIntSymbol(IIntProperty ExistingIntProperty)
            : base(null, 
            ExistingIntProperty.Device,
            null,
            ExistingIntProperty.Name,
            new CmHelpers.UnitConversion().PhysUnitName(new CmHelpers.UnitConversion().PhysUnitFindLatin(ExistingIntProperty.DataType.Unit)))
        {
            m_IntProperty = ExistingIntProperty;
            m_sHelpString = ExistingIntProperty.HelpText;
            // A limit the existing type leaves unset widens to the full Int32 range, so a type
            // with only Maximum 100 gives m_Min = Int32.MinValue and m_Max = 100.
            m_Min = ExistingIntProperty.DataType.Minimum.HasValue ? ExistingIntProperty.DataType.Minimum.Value : Int32.MinValue;
            m_Max = ExistingIntProperty.DataType.Maximum.HasValue ? ExistingIntProperty.DataType.Maximum.Value : Int32.MaxValue;
            INamedIntList namedValues = ExistingIntProperty.DataType.NamedValues;
            if (namedValues != null)
            {
                // Names and values are copied into two parallel arrays in enumeration order, with
                // each value stored as its decimal text, so a named value 3 becomes "3".
                m_sNamedNames = new string[namedValues.Count];
                m_sNamedValues = new string[namedValues.Count];
                int i = 0;
                foreach (INamedInt namedValue in namedValues)
                {
                    m_sNamedNames[i] = namedValue.Name;
                    m_sNamedValues.SetValue(namedValue.Value.ToString(), i);
                    i++;
                }
            }
            m_ParentDevice = ExistingIntProperty.Device;
            m_ParentStruct = (IStruct)ExistingIntProperty.Owner;
            // Nothing is created here: the base received a null DDK and the property already
            // exists, so the symbol is only registered.
            this.AddToSymbolList();
        }
        #endregion //Constructors
        private void Init(string sHelpString, int Min, int Max, string[] sNamedNames, Array sNamedValues)
        {
            m_sHelpString = sHelpString;
            //convert min and max from driver unit to symbol unit
            m_Min = Convert.ToInt32(UnitConverter.ConvertValue(Min, this.m_sDriverUnit, this.m_sSymbolUnit));
            m_Max = Convert.ToInt32(UnitConverter.ConvertValue(Max, this.m_sDriverUnit, this.m_sSymbolUnit));
            m_sNamedNames = sNamedNames;
            m_sNamedValues = sNamedValues;
        }

        #region Overrides of BaseCmSymbol
        public override bool CreateSymbol()
        {
            if (this.m_DDK != null)
            {
                m_IntType = this.m_DDK.CreateInt(m_Min, m_Max);
                //set the unit if it has been specified
                if (!string.IsNullOrEmpty(this.m_sSymbolUnit))
                {
                    // The symbol unit is normalized by looking it up with PhysUnitFindLatin and
                    // turning the result back into a name with PhysUnitName.
                    m_IntType.Unit = new CmHelpers.UnitConversion().PhysUnitName(new CmHelpers.UnitConversion().PhysUnitFindLatin(this.m_sSymbolUnit));
                }
                //set the named values if available
                if (m_sNamedNames != null && m_sNamedValues != null)
                {
                    // The loop length comes from the names, so the values array needs at least as
                    // many entries as there are names.
                    for (int i = 0; i < m_sNamedNames.Length; i++)
                    {
                        m_IntType.AddNamedValue(m_sNamedNames[i], (int)m_sNamedValues.GetValue(i));
                    }
                }
                // A parent struct takes precedence over a parent device when both are set.
                if (this.m_ParentStruct != null)
                {
                    if (!this.m_StandardPropertyID.HasValue)
                        m_IntProperty = this.m_ParentStruct.CreateProperty(this.m_sDeviceName, this.m_sHelpString, this.m_IntType);
                    else
                    {
                        // CreateStandardProperty takes no help text, so the help text is assigned
                        // to the property afterwards.
                        m_IntProperty = this.m_ParentStruct.CreateStandardProperty(this.m_StandardPropertyID.Value, this.m_IntType);
                        m_IntProperty.HelpText = this.m_sHelpString;
                    }
                }
                else if (this.m_ParentDevice != null)
                {
                    if (!this.m_StandardPropertyID.HasValue)
                        m_IntProperty = this.m_ParentDevice.CreateProperty(this.m_sDeviceName, this.m_sHelpString, this.m_IntType);
                    else
                    {
                        m_IntProperty = this.m_ParentDevice.CreateStandardProperty(this.m_StandardPropertyID.Value, this.m_IntType);
                        m_IntProperty.HelpText = this.m_sHelpString;
                    }
                }
                m_IntProperty.AuditLevel = AuditLevel.VendorTrace; // Do not audit non-vendor-recordable parameters
                AddPropertySymbol(m_IntProperty);
                return base.CreateSymbol();
            }
            // Without a DDK nothing is created and the caller gets false.
            return false;
        }

        internal void InitialUpdate(int? newValue)
        {
            // The value is pushed as given, with no unit conversion, unlike UpdateSymbolValue,
            // which converts from driver unit to symbol unit.
            m_IntProperty.Update(newValue);
            w = (newValue != null) ? newValue : null;
        }

        public override void CustomizeSymbol(AuditLevel level)
        {
            m_IntProperty.AuditLevel = level;
        }

        public override void CustomizeSymbol(bool bWritable)
        {
            m_IntProperty.Writeable = bWritable;
        }

        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            uint? newValue;
            // Only the argument check and the reflection read run under the shared mutex; the
            // comparison and the property update below run outside it.
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                {
                    return false;
                }
                PropertyReflector<uint?> pr = new PropertyReflector<uint?>();
                newValue = pr.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }
            // The property is touched only when the reading differs from w, so a steady reading
            // causes no repeated updates or audit messages.
            if (this.w != newValue)
            {
                this.w = newValue;
                if (w != null)
                {
                    // The explicit int cast drops any fractional part of the converted value, so a
                    // converted 12.9 is published as 12.
                    int iResult = (int)UnitConverter.ConvertValue(this.w.Value, this.m_sDriverUnit, this.m_sSymbolUnit);
                    m_IntProperty.Update(iResult);
                }
                else // property not readble
                {
                    // A null reading clears the property value and logs an error that names the
                    // fully qualified symbol.
                    m_IntProperty.Update(null);
                    m_IntProperty.Device.AuditMessage(Mivotor.Chromeleon.Symbols.AuditLevel.Error, string.Format(Properties.Resources.MSG_PROPERTY_NOT_READABLE, Preflighting.BuildQualifiedSymbolName(m_IntProperty, m_ParentDevice)));
                }
            }
            return true;
        }

        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                {
                    return false;
                }
                // Once a Prerun or SingleSignOn broadcast step has been passed, broadcast stays
                // true for the rest of the scan.
                bool broadcast = false;
                foreach (IProgramStep step in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IBroadcastStep BStep = step as IBroadcastStep;
                    if (BStep != null)
                    {
                        if (BStep.Broadcast == Broadcast.Prerun || BStep.Broadcast == Broadcast.SingleSignOn)
                        {
                            broadcast = true;
                        }
                    }
                    IPropertyAssignmentStep PStep = step as IPropertyAssignmentStep;
                    if (PStep != null)
                    {
                        if (PStep.Property == this.m_IntProperty)
                        {
                            // For an EVENT symbol, an assignment found after such a broadcast ends
                            // the whole scan and is not transferred; assignments before the
                            // broadcast are transferred.
                            if (this.SemanticType == semanticType.EVENT)
                            {
                                if (broadcast == true)
                                {
                                    break;
                                }
                            }
                            IIntPropertyValue val = PStep.Value as IIntPropertyValue;
                            int tmpInt = val.Value.Value;
                            // The value goes from symbol unit to driver unit and is then cast to
                            // uint; every matching step before any break is assigned, in program
                            // order.
                            uint driverValue = (uint)UnitConverter.ConvertValue(tmpInt, this.m_sSymbolUnit, this.m_sDriverUnit);
                            PropertyReflector<uint> pr = new PropertyReflector<uint>();
                            AssignProperyValue<uint>(m_sReflectionPropertyAssignmentQualifier, Data, driverValue, pr,
                                m_IntProperty);
                            this.SetOldValueNullIfNeeded(driverValue);
                            // Dependent symbols are called back with the same preflight data after
                            // this symbol's value has been assigned.
                            this.InvokeDependendPropertyCallbacks(Data);
                        }
                    }

                }
            }
            return true;
        }

        public override void OnPropertyCallback(BaseCmSymbol SenderSymbol, PreflightData Data, object InvocationValue, bool bIsRamp)
        {
            base.OnPropertyCallback(SenderSymbol, Data, InvocationValue, bIsRamp);
            int newPropertyValue = 0;
            // With no invocation value, the value is read from the sender's property in the run
            // context, so the sender must then be a CmIntGCUIntSymbol, and a missing value becomes
            // 0.
            if (InvocationValue == null)
            {
                CmIntGCUIntSymbol cms = SenderSymbol as CmIntGCUIntSymbol;

                IIntProperty prop = cms.IntProperty;
                //read new value from property
                int? newValue = Preflighting.GetValue(Data.PreflightEventArguments.RunContext, prop);
                newPropertyValue = newValue.GetValueOrDefault();
            }
            else
                newPropertyValue = (int)InvocationValue;

            // The audit text joins the property name, the friendly name and the unit; a property
            // named Mode with value 1 named On and no unit gives "Mode=On".
            string auditLogData = string.Format("{0}={1}{2}", this.m_IntProperty.Name, GetFriendlyName(newPropertyValue), this.m_sSymbolUnit);

            m_ParentDevice.AuditMessage(AuditLevel.VendorTrace, auditLogData);

            // Here the converted value is written as an int, not as a uint as in the preflight
            // transfer.
            int iResult = (int)UnitConverter.ConvertValue(newPropertyValue, this.m_sSymbolUnit, this.m_sDriverUnit);
            PropertyReflector<int> pr = new PropertyReflector<int>();
            lock (m_ReflectionStringAccessMutex)
            {
                pr.AssignPropertyValueByReflection(m_sReflectionPropertyAssignmentQualifier, Data, iResult);
            }
        }
        protected override bool IsMyProperty(IProperty property)
        {
            return m_IntProperty == property;
        }

        protected override double GetValueInDriverUnits(IPropertyValue propertyValue)
        {
            IIntPropertyValue value = propertyValue as IIntPropertyValue;
            // Expects an integer property value whose Value is not null.
            return UnitConverter.ConvertValue(value.Value.Value, m_sSymbolUnit, m_sDriverUnit);
        }
        #endregion Overrides of BaseCmSymbol

        /// <summary>
        /// Returns the name of the first named value equal to Value, or else its decimal text; with
        /// Off=0 and On=1, the value 1 gives "On" and 7 gives "7".
        /// </summary>
        protected string GetFriendlyName(int Value)
        {
            if (m_IntProperty.DataType.NamedValues != null)
                foreach (INamedInt ni in m_IntProperty.DataType.NamedValues)
                {
                    if (ni.Value == Value)
                        return ni.Name;
                }
            return Value.ToString();
        }
    }
}
