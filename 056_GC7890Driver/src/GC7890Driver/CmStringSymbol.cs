/*
 * Exposes a string instrument value as a Chromeleon string property of fixed maximum length, with
 * no unit handling. The constructor stores the help text and length, then calls CreateSymbol,
 * which builds the string type through the DDK and attaches it to the parent struct or, failing
 * that, the parent device. Status polling reaches UpdateSymbolValue, which reflects the current
 * text out of the status object and updates the property only on change. Preflight transfer goes
 * the other way: it copies each matching assignment into the run data by reflection and then calls
 * dependent symbols.
 */
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Helper;
using GC7890ConfigHelper;
using GC7890Toolbox;
using Agilent.Analytical.WS7890.Client;


namespace GC7890Driver
{
    class CmStringSymbol : BaseCmSymbol
    {
        protected IStringProperty m_StringProperty;
        protected int m_StringLength;

        #region Properties
        public IStringProperty StringProperty
        {
            get { return m_StringProperty; }
        }
        #endregion //Properties

        #region Constructors
        public CmStringSymbol(Mivotor.Chromeleon.DDK.IDDK ddk, Mivotor.Chromeleon.Symbols.IDevice ParentDevice, string sDeviceName, string sHelpString, int stringLength)
            : base(ddk, ParentDevice, null, sDeviceName)
        {
            m_sHelpString = sHelpString;
            // Both fields are set before CreateSymbol, which reads them.
            m_StringLength = stringLength;
            this.CreateSymbol();
        }
        #endregion //Constructors
        #region Overrides of BaseCmSymbol
        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            string newValue;
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                {
                    return false;
                }
                PropertyReflector<string> pr = new PropertyReflector<string>();
                newValue = pr.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }
            // Strings compare by value here, and null and empty count as different, so a change
            // between them still updates the property.
            if (this.m_StringProperty.Value != newValue)
            {
                this.m_StringProperty.Update(newValue);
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
                bool broadcast = false;
                foreach (IProgramStep step in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IBroadcastStep BStep = step as IBroadcastStep;
                    if (BStep != null)
                    {
                        // Only an Inject broadcast sets the flag here, whereas the integer symbol
                        // reacts to Prerun and SingleSignOn.
                        if (BStep.Broadcast == Broadcast.Inject)
                        {
                            broadcast = true;
                        }
                    }
                    IPropertyAssignmentStep PStep = step as IPropertyAssignmentStep;
                    if (PStep != null)
                    {
                        if (PStep.Property == this.m_StringProperty)
                        {
                            // An EVENT symbol stops scanning once an inject broadcast step has
                            // been passed.
                            if (this.SemanticType == semanticType.EVENT)
                            {
                                if (broadcast == true)
                                {
                                    break;
                                }
                            }
                            IStringPropertyValue val = PStep.Value as IStringPropertyValue;
                            // The text is passed through unchanged, since strings need no unit
                            // conversion.
                            string tmpString = val.Value;
                            PropertyReflector<string> pr = new PropertyReflector<string>();
                            AssignProperyValue<string>(m_sReflectionPropertyAssignmentQualifier, Data, tmpString, pr,
                                m_StringProperty);
                            this.InvokeDependendPropertyCallbacks(Data);
                        }
                    }
                }
            }
            return true;
        }

        protected override bool IsMyProperty(IProperty property)
        {
            return m_StringProperty == property;
        }

        protected override double GetValueInDriverUnits(IPropertyValue propertyValue)
        {
            // Strings have no numeric driver value, so 0 is returned for any input.
            return 0;
        }
        #endregion Overrides of BaseCmSymbol
        public override bool CreateSymbol()
        {
            if (this.m_DDK != null)
            {
                // m_StringLength sets the maximum length of the created string type.
                ITypeString stype = this.m_DDK.CreateString(this.m_StringLength);
                if (this.m_ParentStruct != null)
                {
                    if (!this.m_StandardPropertyID.HasValue)
                        m_StringProperty = this.m_ParentStruct.CreateProperty(this.m_sDeviceName, this.m_sHelpString, stype);
                    else
                    {
                        // CreateStandardProperty takes no help text, so the help text is assigned
                        // afterwards.
                        m_StringProperty = this.m_ParentStruct.CreateStandardProperty(this.m_StandardPropertyID.Value, stype);
                        m_StringProperty.HelpText = this.m_sHelpString;
                    }
                }
                else if (this.m_ParentDevice != null)
                {
                    if (!this.m_StandardPropertyID.HasValue)
                        m_StringProperty = this.m_ParentDevice.CreateProperty(this.m_sDeviceName, this.m_sHelpString, stype);
                    else
                    {
                        m_StringProperty = this.m_ParentDevice.CreateStandardProperty(this.m_StandardPropertyID.Value, stype);
                        m_StringProperty.HelpText = this.m_sHelpString;
                    }
                }
                m_StringProperty.AuditLevel = AuditLevel.VendorTrace; // Do not audit non-vendor-recordable parameters
                this.AddPropertySymbol(m_StringProperty);
                return base.CreateSymbol();
            }
            // Without a DDK no property is created and false is returned.
            return false;
        }
    }
}
