using System;
using System.Linq;

using Agilent.Analytical.WS7890.Client;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;

using GC7890Driver.Properties;
using GC7890Helper;
using GC7890Toolbox;
using CmHelpers;


namespace GC7890Driver
{
    /// <summary>
    /// Handles creation and updates of the Chromeleon representation of a double symbol
    /// </summary>
    internal class CmDoubleSymbol : CmNumericSymbol
    {
        protected IDoubleProperty m_DoubleProperty = null;        // Cm representation of this GC symbol
        protected ITypeDouble m_DoubleType = null;                // Cm type of this GC symbol
        protected double m_Min;                                   // min. value of symbol in SymbolUnit
        /// <summary>
        /// Limits are stored in the symbol unit. Init converts them from the driver unit before
        /// CreateSymbol builds the data-system type from them.
        /// </summary>
        protected double m_Max;                                   // max. value of symbol in SymbolUnit
        private int m_Digits;                                     // total digits of precision for symbol
        protected string[] m_sNamedNames = null;                  // named value names
        protected Array m_sNamedValues = null;                    // named value values
        protected CmRampTranslator m_RampObject = null;           // Handles programmable ramps
        protected string m_sReflectionMethodRampStepQualifier;    // fixed Ramp method related qualifier
        /// <summary>
        /// This is a bit mask matched against the run's instrument ID. For example, map 6 with
        /// instrument ID 1 gives 0, so the symbol is skipped, while map 0 accepts every instrument.
        /// </summary>
        protected readonly long m_InstrumentMap;                  // instruments at which symbol is allowed, 0 means all

        #region Debugging
        //===========================================================================
        protected bool? m_bDebugReflectionRampStep = false;
        #endregion


        #region Properties
        //===========================================================================
        internal CmRampTranslator RampTranslator { get { return m_RampObject; } }

        public IDoubleProperty DoubleProperty { get { return m_DoubleProperty; } }
        #endregion


        /// <summary>
        /// Constructor, which creates and initializes all members of the dataclass. It also creates the external representation of the symbol
        /// </summary>
        /// <param name="ddk">DDK of the driver.</param>
        /// <param name="ParentDevice">Cm device, where this symbol belongs to</param>
        /// <param name="sDeviceName">Name of this property in the external symbol</param>
        /// <param name="sHelpString">Helptext wich is shown in "More Info" of this property</param>
        /// <param name="Min">Minimum limit</param>
        /// <param name="Max">Maximum limit</param>
        /// <param name="Digits">Total digits</param>
        /// <param name="sSymbolUnit">Symbol unit considering this, string must be accepted by the UnitConverter class</param>
        /// <param name="sNamedNames">String array containing the names of the named values for this symbol</param>
        /// <param name="sNamedValues">Named value array containing the values of the named values in the array above</param>
        /// <param name="instrumentMap">Possible instruments at which symbol is allowed. 0 means: allowed at all instruments</param>
        public CmDoubleSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, double Min, double Max, int Digits, string sSymbolUnit, string[] sNamedNames, Array sNamedValues, long instrumentMap)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sSymbolUnit)
        {
            // Init must run before CreateSymbol because CreateSymbol reads the converted limits,
            // the digits and the named values set here.
            Init(sHelpString, Min, Max, Digits, sNamedNames, sNamedValues);

            m_InstrumentMap = instrumentMap;
            // CreateSymbol does nothing and returns false when ddk is null.
            CreateSymbol();           // create external symbol representation and add it to device
        }

        public CmDoubleSymbol(IDDK ddk, IStruct ParentStruct, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, double Min, double Max, int Digits, string sSymbolUnit, string[] sNamedNames, Array sNamedValues, long instrumentMap)
            : base(ddk, ParentStruct, StandardPropID, sDeviceName, sSymbolUnit)
        {
            Init(sHelpString, Min, Max, Digits, sNamedNames, sNamedValues);

            m_InstrumentMap = instrumentMap;
            CreateSymbol();           // create external symbol representation and add it to device
        }

        /// <summary>
        /// Constructor, which should be used, if you need a differing DriverUnit from your SymbolUnit
        /// </summary>
        /// <param name="ddk">DDK of the driver.</param>
        /// <param name="ParentDevice">Cm device, where this symbol belongs to</param>
        /// <param name="StandardPropID">Standard property, must be null, if not used</param>
        /// <param name="sDeviceName">Name of this property in the external symbol</param>
        /// <param name="sHelpString">Helptext wich is shown in "More Info" of this property</param>
        /// <param name="Min">Minimum limit</param>
        /// <param name="Max">Maximum limit</param>
        /// <param name="Digits">Total digits</param>
        /// <param name="sSymbolUnit">Symbol unit considering this, string must be accepted by the UnitConversion class</param>
        /// <param name="sDriverUnit">Driver unit considering this, string must be accepted by the UnitConversion class</param>
        /// <param name="sNamedNames">String array containing the names of the named values for this symbol</param>
        /// <param name="sNamedValues">Named value array containing the values of the named values in the array above</param>
        /// <param name="instrumentMap">Possible instruments at which symbol is allowed. 0 means: allowed at all instruments</param>
        public CmDoubleSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString, double Min, double Max, int Digits, string sSymbolUnit,
                              string sDriverUnit, string[] sNamedNames, Array sNamedValues, long instrumentMap)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sSymbolUnit, sDriverUnit)
        {
            Init(sHelpString, Min, Max, Digits, sNamedNames, sNamedValues);

            m_InstrumentMap = instrumentMap;
            CreateSymbol();    // create external symbol representation and add it to device
        }

        /// <summary>
        /// Constructor, which should be used, if another driver has already created the property
        /// </summary>
        /// <param name="ExistingDoubleProperty">The already existing property symbol</param>
        /// <param name="instrumentMap">Possible instruments at which symbol is allowed. 0 means: allowed at all instruments</param>
        public CmDoubleSymbol(IDoubleProperty ExistingDoubleProperty, long instrumentMap)
            : base(null, // ddk == null, because symbol already exists and we don't create it
                   ExistingDoubleProperty.Device,
                   null,
                   ExistingDoubleProperty.Name,
                   new CmHelpers.UnitConversion().PhysUnitLatin(
                       new CmHelpers.UnitConversion().PhysUnitFindName(ExistingDoubleProperty.DataType.Unit)
                   )
                  )
        {
            m_DoubleProperty = ExistingDoubleProperty;
            m_sHelpString = ExistingDoubleProperty.HelpText;
            // A missing limit on the existing type becomes the full double range, so no bound is
            // applied.
            m_Min = ExistingDoubleProperty.DataType.Minimum.HasValue ? ExistingDoubleProperty.DataType.Minimum.Value : double.MinValue;
            m_Max = ExistingDoubleProperty.DataType.Maximum.HasValue ? ExistingDoubleProperty.DataType.Maximum.Value : double.MaxValue;
            m_Digits = ExistingDoubleProperty.DataType.Digits;
            m_InstrumentMap = instrumentMap;

            INamedDoubleList namedValues = ExistingDoubleProperty.DataType.NamedValues;
            if (namedValues != null)
            {
                m_sNamedNames = new string[namedValues.Count];
                // Values are stored as strings here. This array only feeds the local copy and is
                // not passed through CreateSymbol, because this constructor never calls it.
                m_sNamedValues = new string[namedValues.Count];
                int i = 0;
                foreach (INamedDouble ND in namedValues)
                {
                    m_sNamedNames[i] = ND.Name;
                    m_sNamedValues.SetValue(ND.Value.ToString(), i);
                    ++i;
                }
            }

            m_ParentDevice = ExistingDoubleProperty.Device;
            // The owner is cast to IStruct, so an owner of another kind would throw here.
            m_ParentStruct = (IStruct)ExistingDoubleProperty.Owner;
            AddToSymbolList();
        }

        /// <summary>
        /// This call is needed to avoid duplicated code, because of the constructors
        /// </summary>
        /// <param name="sHelpString">Helptext wich is shown in "More Info" of this property</param>
        /// <param name="Min">Minimum limit</param>
        /// <param name="Max">Maximum limit</param>
        /// <param name="Digits">Total digits</param>
        private void Init(string sHelpString, double Min, double Max, int Digits, string[] sNamedNames, Array sNamedValues)
        {
            m_sHelpString = sHelpString;
            // Min and Max arrive in the driver unit and are kept in the symbol unit. When both
            // units are the same, the values pass through unchanged.
            m_Min = GC7890Toolbox.UnitConverter.ConvertValue(Min, m_sDriverUnit, m_sSymbolUnit);
            m_Max = GC7890Toolbox.UnitConverter.ConvertValue(Max, m_sDriverUnit, m_sSymbolUnit);
            m_Digits = Digits;
            m_sNamedNames = sNamedNames;
            m_sNamedValues = sNamedValues;
        }

        /// <summary>
        /// Creates external representation of this GC property
        /// </summary>
        /// <returns></returns>
        public override bool CreateSymbol()
        {
            if (m_DDK != null)
            {
                m_DoubleType = m_DDK.CreateDouble(m_Min, m_Max, m_Digits);
                // The unit is only set when a symbol unit is given. Looking up an empty string
                // would fail as well.
                if (!string.IsNullOrEmpty(m_sSymbolUnit)) //="" would fail too
                    m_DoubleType.Unit = new CmHelpers.UnitConversion().PhysUnitName(
                                           new CmHelpers.UnitConversion().PhysUnitFindLatin(m_sSymbolUnit));
                if (m_sNamedNames != null && m_sNamedValues != null)
                {
                    // Names and values are paired by index, so sNamedValues must hold at least as
                    // many entries as sNamedNames, each castable to int.
                    for (int i = 0; i < m_sNamedNames.Length; ++i)
                        m_DoubleType.AddNamedValue(m_sNamedNames[i], (int)m_sNamedValues.GetValue(i));
                }


                // A parent struct takes priority over the parent device. If neither is set,
                // m_DoubleProperty stays null and the next statement throws.
                if (m_ParentStruct != null)
                {
                    // A standard property takes its name from the standard ID, so only the help
                    // text is applied afterwards.
                    if (!m_StandardPropertyID.HasValue)
                    {
                        m_DoubleProperty = m_ParentStruct.CreateProperty(m_sDeviceName, m_sHelpString, m_DoubleType);
                    }
                    else
                    {
                        m_DoubleProperty = m_ParentStruct.CreateStandardProperty(m_StandardPropertyID.Value, m_DoubleType);
                        m_DoubleProperty.HelpText = m_sHelpString;
                    }
                }
                else if (m_ParentDevice != null)
                {
                    if (!m_StandardPropertyID.HasValue)
                    {
                        m_DoubleProperty = m_ParentDevice.CreateProperty(m_sDeviceName, m_sHelpString, m_DoubleType);
                    }
                    else
                    {
                        m_DoubleProperty = m_ParentDevice.CreateStandardProperty(m_StandardPropertyID.Value, m_DoubleType);
                        m_DoubleProperty.HelpText = m_sHelpString;
                    }
                }

                // New properties start at this internal audit level. CustomizeSymbol can change it
                // later.
                m_DoubleProperty.AuditLevel = (AuditLevel)(-16);   //Internal
                AddPropertySymbol(m_DoubleProperty);

                return base.CreateSymbol();
            }
            return false;
        }

        /// <summary>
        /// Initial update 
        /// </summary>
        internal void InitialUpdate(double? newValue)
        {
            // The cached value is set alongside the property so that the first status update sees
            // no change unless the instrument reports a different value.
            m_DoubleProperty.Update(newValue.HasValue
                ? GC7890Toolbox.UnitConverter.ConvertValue(newValue.Value, m_sDriverUnit, m_sSymbolUnit)
                : null);
            w = newValue;
        }

        /// <summary>
        /// Modifies any aspect of the symbol after it having created.
        /// </summary>
        /// <param name="level"></param>
        public override void CustomizeSymbol(AuditLevel level)
        {
            m_DoubleProperty.AuditLevel = level;
        }

        public override void CustomizeSymbol(bool bWritable)
        {
            m_DoubleProperty.Writeable = bWritable;
        }

        #region protected Methods
        //=======================================================================

        /// <summary>
        /// Creates the ramp translator for this symbol and adds the ramp attributes to the owner of the property
        /// </summary>
        /// <param name="property">Property to be ramped</param>
        /// <param name="maxRate">Maximum ramp rate in driver unit</param>
        /// <param name="maxRampNo">Maximum number of ramp steps</param>
        /// <param name="valueDigits">Digits of the ramp values</param>
        /// <param name="rateDigits">Digits of the ramp rates</param>
        public void InitializeRampHandling(IDoubleProperty property, double maxRate, int maxRampNo, int valueDigits, int rateDigits)
        {
            // The maximum rate is passed in the driver unit, but CmRampTranslator works in the
            // symbol unit.
            maxRate = GC7890Toolbox.UnitConverter.ConvertValue(maxRate, m_sDriverUnit, m_sSymbolUnit);
            m_RampObject = new CmRampTranslator(property, maxRate, maxRampNo, valueDigits, rateDigits);

            // The ramp attributes go onto the property's owner. If the owner is not an
            // IAttributeDefinition, null is passed.
            m_RampObject.AddRampAttributesTo(property.Owner as IAttributeDefinition); 
        }

        #endregion


        #region internal methods
        //=======================================================================

        /// <summary>
        /// Sets the reflection qualifier which is used for the ramp
        /// </summary>
        /// <param name="reflectionMethodRampStepQualifier">the method ramp property string of this symbol</param>
        internal void CustomizeRamp(string reflectionMethodRampStepQualifier)
        {
            // Reflection strings are read under this same lock during preflight and status
            // updates, so changes to them must also hold it.
            lock (m_ReflectionStringAccessMutex)
            {
                m_sReflectionMethodRampStepQualifier = reflectionMethodRampStepQualifier;
            }
        }
        #endregion

 
        #region virtual methods
        //=======================================================================

        /// <summary>
        /// Updates symbol value in Chromeleon
        /// </summary>
        /// <param name="GCStatusInformation">GC status information</param>
        /// <returns></returns>
        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            double? newVal;
            lock (m_ReflectionStringAccessMutex)
            {
                // Argument checks and the reflection read happen under the lock so the qualifier
                // cannot be cleared between them.
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                    return false;
                {
                    PropertyReflector<double?> _reflector = new PropertyReflector<double?>();
                    newVal = _reflector.GetPropertyValueByReflection(
                        m_sReflectionPropertyUpdateQualifier,
                        GCStatusInformation);
                }
            }
            // The property is only updated, and the audit written, when the instrument value
            // changes. A value that stays null is therefore reported once, not on every status
            // poll.
            if (w != newVal)
            {
                w = newVal;
                if (w.HasValue)
                {
                    {
                        // The instrument reports in the driver unit, and the property is shown in
                        // the symbol unit.
                        double dVal = GC7890Toolbox.UnitConverter.ConvertValue(
                            w.Value,
                            m_sDriverUnit,
                            m_sSymbolUnit);
                        m_DoubleProperty.Update(dVal);
                    }
                }
                else
                {
                    // A null from reflection means the instrument could not supply the value. The
                    // property is set to null and the audit trail records it as not readable.
                    m_DoubleProperty.Update(w);
                    m_DoubleProperty.Device.AuditMessage(
                        0,
                        string.Format(Properties.Resources.MSG_PROPERTY_NOT_READABLE, Preflighting.BuildQualifiedSymbolName(m_DoubleProperty, m_ParentDevice)));
                }
            }
            return true;
        }

        /// <summary>
        /// Preflight to run handling, if property assignment is anywhere used in run
        /// </summary>
        /// <param name="Data">Preflighting data</param>
        /// <returns></returns>
        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                    return false;

                bool bSchedule = false;
                // Steps are visited in program order. bSchedule becomes true once a Run or
                // StandardRun broadcast has been passed, so it applies only to assignments that
                // come after it.
                foreach (IProgramStep ProgStep in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IBroadcastStep _bs = ProgStep as IBroadcastStep;
                    if (_bs != null)
                    {
                        if (_bs.Broadcast == Broadcast.Run || _bs.Broadcast == Broadcast.StandardRun)
                            bSchedule = true;
                    }
                    IPropertyAssignmentStep PAStep = ProgStep as IPropertyAssignmentStep;
                    if (PAStep != null && PAStep.Property == m_DoubleProperty)
                    {
                        // For event symbols, the first assignment after the run broadcast ends the
                        // scan. Later assignments are left to the run itself and are not sent to
                        // the method.
                        if (SemanticType == semanticType.EVENT)
                        {
                            if (bSchedule)
                                break;
                        }

                        IDoublePropertyValue DPV = PAStep.Value as IDoublePropertyValue;
                        // The step value is assumed to be a non-null double. A different value
                        // type or a null value would throw here.
                        double dValue = DPV.Value.Value;
                        double dGCValue = GC7890Toolbox.UnitConverter.ConvertValue(dValue, m_sSymbolUnit, m_sDriverUnit);
                        PropertyReflector<double> _reflector = new PropertyReflector<double>();
                        this.AssignProperyValue<double>(
                            m_sReflectionPropertyAssignmentQualifier,
                            Data,
                            dGCValue,
                            _reflector,
                            m_DoubleProperty);
                        // Forced callback invocation for dependend methods/programs
                        SetOldValueNullIfNeeded(dGCValue);
                        InvokeDependendPropertyCallbacks(Data, false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Preflight to run handling, if symbol is ramp at any place in runtable
        /// </summary>
        /// <param name="Data">Preflighting data</param>
        /// <returns></returns>
        public virtual bool OnTransferPreflightToRun_RampStep(PreflightData Data)
        {
            lock (m_ReflectionStringAccessMutex)
            {
            if (!CheckArgsFor_OnTransferPreflightToRun_RampStep(Data))
                return false;

            // Only one symbol may program a given ramp qualifier per transfer. A second symbol
            // using the same qualifier is rejected.
            if (DeviceManager.GetDeviceManager.IsRampAlreadyUsed(m_sReflectionMethodRampStepQualifier))
                return false;

            // Each transfer starts from an empty ramp, so steps from an earlier preflight cannot
            // carry over.
            m_RampObject.ClearRamp();

            // The result is true when ramp steps were found. False means the method does not ramp
            // this property.
            bool bError = m_RampObject.SetUpRamp(Data.PreflightEventArguments);

            PropertyReflector<double> _reflectorDouble = new PropertyReflector<double>();

            if (!bError)
            {
                // no ramping
                RampSpec[] no_ramp = new RampSpec[1];
                no_ramp[0] = new RampSpec();
                no_ramp[0].Rate = 0.0;
                PropertyReflector<RampSpec[]> _reflectorRampSpecList = new PropertyReflector<RampSpec[]>();
                _reflectorRampSpecList.AssignPropertyValueByReflection(
                    GetRampString(),
                    Data,
                    no_ramp);

                _reflectorDouble.AssignPropertyValueByReflection(
                    GetInitialHoldTimeString(),
                    Data,
                    0.0);

                return false;
            }
            // The qualifier is registered only after a ramp has been found, so a symbol without
            // ramp steps does not block the qualifier for others.
            DeviceManager.GetDeviceManager.AddRampToTracker(m_sReflectionMethodRampStepQualifier);

            PropertyReflector<OnOffState> _reflector = new PropertyReflector<OnOffState>();
            PropertyReflector<RampSpec[]> _reflectorRampList = new PropertyReflector<RampSpec[]>();
            _reflectorDouble.AssignPropertyValueByReflection(
                GetInitialHoldTimeString(),
                Data,
                m_RampObject.InitialHoldTime);
        
            _reflectorDouble.AssignPropertyValueByReflection(
                GetInitialValueString(),
                Data,
                m_RampObject.InitialValue);

            // The initial value and each step's target and rate are converted from the symbol unit
            // into the driver unit.
            double dValue = GC7890Toolbox.UnitConverter.ConvertValue(
                m_RampObject.InitialValue, m_sSymbolUnit, m_sDriverUnit);
            _reflectorDouble.AssignPropertyValueByReflection(
                GetInitialValueString(),
                Data,
                dValue);

            _reflector.AssignPropertyValueByReflection(
                GetStateString(),
                Data,
                OnOffState.On);

            // The rate is written as an absolute value. The direction of the ramp follows from
            // comparing the next value with the previous one.
            RampSpec[] _rampList = new RampSpec[m_RampObject.RampCounts];
            for (int i = 0; i < m_RampObject.RampCounts; ++i)
            {
                _rampList[i] = new RampSpec();
                double dRate = GC7890Toolbox.UnitConverter.ConvertValue(
                    Math.Abs(m_RampObject.m_TargetRampList[i].Rate), m_sSymbolUnit, m_sDriverUnit);
                _rampList[i].Rate = dRate;
                double dNext = GC7890Toolbox.UnitConverter.ConvertValue(
                    m_RampObject.m_TargetRampList[i].NextValue, m_sSymbolUnit, m_sDriverUnit);
                _rampList[i].Next = dNext;
                // Hold times are passed unchanged, in minutes, like the program time used below.
                _rampList[i].HoldTime = m_RampObject.m_TargetRampList[i].HoldTime;
            }

            // The ramp may end before the program does. The gap is the program length minus the
            // ramp's total time; for example, a 20 min program with a 17 min ramp gives 3 min.
            double dCompensate = Data.PreflightEventArguments.RunContext.ProgramTime.Minutes - m_RampObject.TotalRunTime;

            // add the overlap hold time to the last ramp step
            if (dCompensate > 5e-323)
            {
                string Ex = string.Empty;
                if (m_DoubleProperty.Owner != null)
                {
                    // The audit message names the property as Owner.Name when it has an owner.
                    Ex = m_DoubleProperty.Owner.Name + "." + m_DoubleProperty.Name;
                }
                else
                    Ex = m_DoubleProperty.Name;
                if(m_DoubleProperty.Device != null)
                    m_DoubleProperty.Device.AuditMessage(
                       (AuditLevel)(-16),
                       string.Format(Properties.Resources.HID_ADDED_HOLD_TIME, Ex));

                _rampList[_rampList.Length - 1].HoldTime += dCompensate;
            }

            _reflectorRampList.AssignPropertyValueByReflection(
                GetRampString(),
                Data,
                _rampList);

            // Forced callback invocation for dependend methods/programs
            InvokeDependendPropertyCallbacks(Data, true);
            }
            return true;
        }

        /// <summary>
        /// Checks if Preflight data and its content are available
        /// </summary>
        /// <param name="Data">Preflight data</param>
        /// <returns>TRUE if data were not null</returns>
        public virtual bool CheckArgsFor_OnTransferPreflightToRun_RampStep(GC7890Helper.PreflightData Data)
        {
            // False here means the symbol takes no part in this ramp transfer. It is not treated
            // as an error.
            if (Data == null ||
                Data.PreflightEventArguments == null ||
                Data.GC_Method == null)
                return false;

            if (string.IsNullOrEmpty(m_sReflectionMethodRampStepQualifier))
                return false;

            // If the instrument bits do not overlap, the symbol is skipped, unless the map is 0,
            // which allows all instruments.
            if (((Data.PreflightEventArguments.RunContext.InstrumentID & m_InstrumentMap)) == 0
                 && m_InstrumentMap != 0)
                return false;

            return true;
        }


        //========================================================================
        //========================================================================


        /// <summary>
        /// Builds a reflection string to access the property 'InitialHoldTime' of the current symbol
        /// </summary>
        protected string GetInitialHoldTimeString()
        {
            // These paths are built by appending to the current qualifier, so they are only
            // meaningful after CustomizeRamp has set it.
            return m_sReflectionMethodRampStepQualifier + ".InitialHoldTime";
        }

        /// <summary>
        /// Builds a reflection string to access the property 'InitialValue' of the current symbol
        /// </summary>
        protected string GetInitialValueString()
        {
            return m_sReflectionMethodRampStepQualifier + ".InitialValue";
        }

        /// <summary>
        /// Builds a reflection string to access the property 'State' of the current symbol
        /// </summary>
        protected string GetStateString()
        {
            return m_sReflectionMethodRampStepQualifier + ".State";
        }

        /// <summary>
        /// Builds a reflection string to access the property 'Ramp' of the current symbol
        /// </summary>
        protected string GetRampString()
        {
            return m_sReflectionMethodRampStepQualifier + ".Ramp";
        }

        #endregion


        #region override PropertyAssignmentCallback
        //=======================================================================

        /// <summary>
        /// Callback for all property symbols that are updated by a property assignment of another property symbol
        /// </summary>
        /// <param name="SenderSymbol">The sender of this property symbol update</param>
        /// <param name="Data">Preflight data used for determination of the current state</param>
        /// <param name="InvocationValue">The driver unit value to be set. May be null, in order to get the current value to be set</param>
        /// <param name="bIsRamp">TRUE in case of a ramp of the value is going on</param>
        public override void OnPropertyCallback(BaseCmSymbol SenderSymbol, PreflightData Data, object InvocationValue, bool bIsRamp)
        {
            // A null InvocationValue means the value is taken from the sender's property in the
            // run context, so the sender must be a CmDoubleSymbol. A missing value becomes 0.
            base.OnPropertyCallback(SenderSymbol, Data, InvocationValue, bIsRamp);

            double dValue = 0.0;
            if (InvocationValue == null)
            {
                IDoubleProperty IDS = (SenderSymbol as CmDoubleSymbol).DoubleProperty;
                double? dN = Preflighting.GetValue(Data.PreflightEventArguments.RunContext, IDS);
                dValue = dN.GetValueOrDefault();
            }
            else
            {
                // A non-null InvocationValue must be a boxed double, otherwise the cast throws.
                dValue = (double)InvocationValue;
            }

            // The audit entry uses the named value where one matches, such as a name instead of a
            // number, followed by the symbol unit.
            string sMessage = string.Format("{0}={1}{2}", m_DoubleProperty.Name, GetFriendlyName(dValue), m_sSymbolUnit);
            m_ParentDevice.AuditMessage((AuditLevel)(-16), sMessage);

            double dGCValue = GC7890Toolbox.UnitConverter.ConvertValue(dValue, m_sSymbolUnit, m_sDriverUnit);
            GC7890Toolbox.PropertyReflector<double> _reflector = new PropertyReflector<double>();
            lock (m_ReflectionStringAccessMutex)
            {
                _reflector.AssignPropertyValueByReflection(
                    m_sReflectionPropertyAssignmentQualifier,
                    Data,
                    dGCValue);
            }
        }

        #endregion


        #region protected Methods
        //=======================================================================

        internal override void ClearAllReflectionStrings()
        {
            lock (m_ReflectionStringAccessMutex)
            {
                base.ClearAllReflectionStrings();
                // The ramp qualifier is cleared together with the base strings under the same
                // lock, so readers never see only part of the set cleared.
                m_sReflectionMethodRampStepQualifier = null;
            }
        }


        /// <summary>
        /// Checks for IProperty is part of this symbol
        /// </summary>
        /// <returns></returns>
        protected override bool IsMyProperty(IProperty property)
        {
            return (m_DoubleProperty == property);
        }

        /// <summary>
        /// Retrieves value in DriverUnit of passed IPropertyValue
        /// </summary>
        protected override double GetValueInDriverUnits(IPropertyValue propertyValue)
        {
            IDoublePropertyValue DPV = propertyValue as IDoublePropertyValue;
            // The value is assumed to be a non-null double, as in the property assignment.
            return GC7890Toolbox.UnitConverter.ConvertValue(DPV.Value.Value, m_sSymbolUnit, m_sDriverUnit);
        }

        /// <summary>
        /// Determines, if a double value has a friendly name 
        /// </summary>
        /// <param name="Value">value to be checked</param>
        /// <returns>friendly name or if not available a string representing the value</returns>
        protected string GetFriendlyName(double Value)
        {
            if (m_DoubleProperty.DataType.NamedValues != null)
            {
                foreach (INamedDouble IND in m_DoubleProperty.DataType.NamedValues)
                {
                    // Exact equality is used, so only values identical to a named value are
                    // replaced by its name.
                    if (IND.Value == Value)
                        return IND.Name;
                }
            }
            return Value.ToString();
        }
        #endregion // protected Methods

        /// <summary>
        /// It's some kind of a breakpoint, when some given properties are updated
        /// </summary>
        /// <param name="bPropertyUpdate">true - breakpoint when set/get on symbol/device</param>
        /// <param name="bPropertyAssignment">true - breakpoint when transfer to Preflight</param>
        /// <param name="bRampStep">true - breakpoint when transfer to Preflight and handling RampSteps</param>

        #region Debugging

        public void DebugBreak(bool? bPropertyUpdate, bool? bPropertyAssignment, bool? bRampStep)
        {
            DebugBreak(bPropertyUpdate, bPropertyAssignment);

            if (bRampStep != null)
            {
                m_bDebugReflectionRampStep = bRampStep.Value;
            }

        }
        /// <summary>
        /// In non-DEBUG builds, calls to this method are removed by the compiler.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        protected virtual void DebugBreakOnRampStep()
        {
            if (m_bDebugReflectionRampStep != null && m_bDebugReflectionRampStep.Value)
            {
                string t = m_sReflectionMethodRampStepQualifier;
            }
        }

        #endregion
    }
}
