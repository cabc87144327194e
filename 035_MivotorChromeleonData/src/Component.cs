/*
 * Models one peak-identification entry of a processing method: integration limits, retention and
 * window settings, concentration levels and tolerances, spectrum matching, and mass-trace data.
 * Simple values take their data types from the parent list's field collection through
 * ProcessingMethod.GetChromelType, falling back to ComponentDefaults. ApplyParent re-types these
 * values and matches the concentration entries against the list's concentration levels. Child
 * objects and extensible-data values are hooked so that their change events are forwarded through
 * OnPropertyChanged, and those hooks are removed before ReadFrom replaces the fields. The same
 * fields feed serialization, formatted output, hashing, validation and comparison, each walking
 * them in its own fixed order.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using System.Xml;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Common.Globalization;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Utilities;
    using Mivotor.Common.Utilities;

    /// <summary>Object model of peak component</summary>
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class Component : PeakIdentification, IComponent, ICloneable
    {
        #region Constant
        /// <summary>Left limit</summary>
        public const string PropertyLeftLimit = "LeftLimit";
        /// <summary>Right limit</summary>
        public const string PropertyRightLimit = "RightLimit";
        /// <summary>PreviousRetention</summary>
        public const string PropertyPreviousRetention = "PreviousRetention";
        /// <summary>Retention</summary>
        public const string PropertyRetention = "Retention";
        /// <summary>Window</summary>
        public const string PropertyWindow = "Window";

        /// <summary>Retention index</summary>
        public const string PropertyRetentionIndex = "RetentionIndex";

        /// <summary>Concentration unit</summary>
        public const string PropertyConcentrationUnit = "ConcentrationUnit";
        /// <summary>Concentration level</summary>
        internal const string PropertyConcentrationLevel = "ConcentrationLevel";
        /// <summary>Concentration values</summary>
        public const string PropertyConcentrationValues = "ConcentrationValues";
        /// <summary>Concentration tolerance values</summary>
        public const string PropertyConcentrationTolerances = "ConcentrationTolerances";

        /// <summary>Type of peak</summary>
        public const string PropertyComponentType = "ComponentType";

        /// <summary>Settings for method of standard</summary>
        public const string PropertyStandardMethod = "StandardMethod";

        /// <summary>Limit for confidence interval</summary>
        public const string PropertyUpperConfidenceLimit = "UpperConfidenceLimit";
        /// <summary>Limit for confidence interval</summary>
        public const string PropertyLowerConfidenceLimit = "LowerConfidenceLimit";

        /// <summary>
        /// ReferenceSpectrumSettings
        /// </summary>
        public const string PropertyReferenceSpectrumSettings = "ReferenceSpectrumSettings";

        /// <summary>Property Reference Spectrum name</summary>
        public const string PropertyReferenceSpectrumSettings_ReferenceSpectrum = "ReferenceSpectrumSettings_ReferenceSpectrum";

        /// <summary>Property Reference Spectrum Threshold</summary>
        public const string PropertyReferenceSpectrumSettings_Threshold = "ReferenceSpectrumSettings_SpectraMatchConditions_Threshold";

        /// <summary>Property Reference Spectrum WavelengthRange</summary>
        public const string PropertyReferenceSpectrumSettings_WavelengthRange = "ReferenceSpectrumSettings_SpectraMatchConditions_WavelengthRange";

        /// <summary>Property Reference Spectrum MatchCriterion</summary>
        public const string PropertyReferenceSpectrumSettings_MatchCriterion = "ReferenceSpectrumSettings_SpectraMatchConditions_MatchCriterion";

        /// <summary>Property Reference Spectrum SpectrumDerivative</summary>
        public const string PropertyReferenceSpectrumSettings_SpectrumDerivative = "ReferenceSpectrumSettings_SpectraMatchConditions_SpectrumDerivative";

        /// <summary>Reference Spectrum RelativeDeviation</summary>
        public const string PropertyReferenceSpectrumSettings_RelativeMaximumDeviation = "ReferenceSpectrumSettings_RelativeMaximumDeviation";

        /// <summary>Reference Spectrum CheckNumberOfRelativeExtrema</summary>
        public const string PropertyReferenceSpectrumSettings_CheckNumberOfRelativeExtrema = "ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema";

        /// <summary>Reference mass spectrum settings for component</summary>
        public const string PropertyReferenceMassSpectrumSettings = "ReferenceMassSpectrumSettings";

        /// <summary>Property Reference Mass Spectrum name</summary>
        public const string PropertyReferenceMassSpectrumSettings_ReferenceSpectrum = "ReferenceMassSpectrumSettings_ReferenceSpectrum";

        /// <summary>Molecular weight of compound</summary>
        public const string PropertyMolecularWeight = "MolecularWeight";
        /// <summary>Cas ID of compound</summary>
        public const string PropertyCasId = "CasId";
        /// <summary>Chemical formula of compound</summary>
        public const string PropertyChemicalFormula = "ChemicalFormula";

        /// <summary>Mass trace extraction settings</summary>
        public const string PropertyMassTraceExtractionSettings = "MassTraceExtractionSettings";

        /// <summary>Charge of analyte</summary>
        public const string PropertyCharge = "Charge";

        /// <summary>Property Mass trace extraction  settings</summary>
        public const string PropertyMassTraceExtractionSettings_ExtractionWindow = "PropertyMassTraceExtractionSettings_ExtractionWindow";

        /// <summary>Mass trace list </summary>
        public const string PropertyMassTraceExtractionSettings_MassTraceSettingsList = "PropertyMassTraceExtractionSettings_MassTraceSettingsList";

        /// <summary>
        /// Requires object standard
        /// </summary>
        public const string PropertyRequiresReferencePeak = "RequiresReferencePeak";

        /// <summary>
        /// Tolerance for ratio of object component.
        /// </summary>
        public const string PropertyRetentionStandardRatioTolerance = "RetentionStandardRatioTolerance";

        /// <summary>Number of injections for PreviousRetention</summary>
        internal const string TypePreviousRetentionNumberOfInjectionsForAverageValue = "PreviousRetention.NumberOfInjectionsForAverageValue";
        /// <summary>Absolute value for window width</summary>
        internal const string TypeWindowWidthAbsolute = "Window.Width.Absolute";
        /// <summary>Relative value for window width</summary>
        internal const string TypeWindowWidthRelative = "Window.Width.Relative";

        /// <summary>Concentration level type</summary>
        internal const string TypeConcentrationLevelValue = "ConcentrationLevelValue";
        /// <summary>Concentration level tolerance type</summary>
        internal const string TypeConcentrationLevelTolerance = "ConcentrationLevelTolerance";
        /// <summary>Concentration level name type</summary>
        internal const string TypeConcentrationLevelName = "ConcentrationLevelName";

        /// <summary><![CDATA[Type 'Absolute' for the retention]]></summary>
        public const string TypeRetentionTimeAbsolute = "Retention.Time.Absolute";
        /// <summary><![CDATA[Type 'Distance' for the retention]]></summary>
        public const string TypeRetentionTimeDistance = "Retention.Time.TimeDistance";
        /// <summary><![CDATA[Type 'Ratio' for the retention]]></summary>
        public const string TypeRetentionTimeRatio = "Retention.Time.TimeRatio";
        /// <summary><![CDATA[Type 'Standard' for the retention]]></summary>
        public const string TypeRetentionTimeStandard = "Retention.Time.RetentionTimeStandard";

        /// <summary>
        /// Key name in the same family as the other Type constants; nothing in this class reads it.
        /// </summary>
        internal const string TypeStandardMethodChannel = "StandardMethodChannel";

        /// <summary>Property id for additional data associated with the component</summary>
        public const string AdditionalDataId = "AdditionalData";
        #endregion Constant

        #region Private
        /// <summary>
        /// Enum wrapped in a serialization adapter so it can be written and read like the other
        /// value objects. Its initial Unknown is overwritten with Peak by InitializeComponent, so
        /// only the copy constructor and ReadFrom can leave it at another value.
        /// </summary>
        [DataMember]
        private EnumSerializationAdapter<ComponentType> m_ComponentType = new EnumSerializationAdapter<ComponentType>(ComponentType.Unknown);
        [DataMember]
        private NumericValue m_LeftLimit = null;
        [DataMember]
        private NumericValue m_RightLimit = null;
        [DataMember]
        private Retention m_Retention = null;
        [DataMember]
        private Window m_Window = null;
        [DataMember]
        private NumericValue m_RetentionIndex = null;
        /// <summary>
        /// Both concentration collections are created at field initialization and are not replaced
        /// by InitializeComponent, so they start empty. ApplyParent then fills them with one entry
        /// per concentration level, keyed by the level's mapping name.
        /// </summary>
        [DataMember]
        private CustomFieldValueCollection m_ConcentrationValues = new CustomFieldValueCollection();
        [DataMember]
        private CustomFieldValueCollection m_ConcentrationTolerances = new CustomFieldValueCollection();
        [DataMember]
        private PreviousRetention m_PreviousRetention = null;
        [DataMember]
        private StandardMethod m_StandardMethod = null;
        [DataMember]
        private StringValue m_ConcentrationUnit = null;
        [DataMember]
        private NumericValue m_UpperConfidenceLimit = null;
        [DataMember]
        private NumericValue m_LowerConfidenceLimit = null;
        [DataMember]
        private ReferenceSpectrumSettings m_ReferenceSpectrumSettings = null;

        /// <summary>
        /// Lock object used only by the static constructor around the check-then-register of the
        /// localization service.
        /// </summary>
        private static readonly object s_SynchRoot = new object();

        /// <summary>
        /// Optional extra data with no DataMember attribute; it is created lazily by ImportedData
        /// and is written by WriteTo only when it reports that database serialization is required.
        /// </summary>
        ComponentAdditionalData m_AdditionalData;
        #endregion

        /// <summary>
        /// Runs once per AppDomain before first use of Component. It registers the component
        /// localization service with the shared factory under the service's own identifier.
        /// </summary>
        static Component()
        {
            lock (s_SynchRoot)
            {
                // The ContainsKey test keeps an entry already registered under that identifier
                // instead of overwriting it.
                if (!LocalizationServiceFactory.Instance.ContainsKey(ComponentLocalizationService.Instance.Identifier))
                {
                    LocalizationServiceFactory.Instance[ComponentLocalizationService.Instance.Identifier] = ComponentLocalizationService.Instance;
                }
            }
        }


         #region Constructor

        /// <summary>
        /// Parameterless path: all typed values are built from ComponentDefaults alone, because the
        /// field collection passed on is null.
        /// </summary>
        private Component()
        {
            InitializeComponent(null);
        }

        /// <summary>
        /// The field collection supplies per-list type definitions; the base class receives it
        /// first, then InitializeComponent builds every owned value from it.
        /// </summary>
        internal Component(string name, IFieldCollection fieldCollection)
            : base(name, fieldCollection)
        {
            InitializeComponent(fieldCollection);
        }

        /// <summary>
        /// Identity-carrying constructor: ids go to the base, and values start from defaults, just
        /// as in the parameterless path.
        /// </summary>
        internal Component(Guid id, System.Guid copiedId, int relativeId)
            : base(id, copiedId, relativeId)
        {
            InitializeComponent(null);
        }

        /// <summary>
        /// Deep copy. Simple values are cloned, and structured children are rebuilt with this
        /// instance as their parent, so edits to the copy never reach the source. Event hooks are
        /// attached only after every child exists, because hooking needs the final objects.
        /// </summary>
        internal Component(Component other)
            : base(other)
        {
            m_ComponentType.Value = other.ComponentType;
            m_LeftLimit = other.LeftLimit.Clone() as NumericValue;
            m_RightLimit = other.RightLimit.Clone() as NumericValue;
            m_RetentionIndex = other.RetentionIndex.Clone() as NumericValue;
            // Reads the field directly rather than the ConcentrationUnit property, which could
            // return the processing method's normality unit instead of the stored unit.
            m_ConcentrationUnit = other.m_ConcentrationUnit.Clone() as StringValue;
            m_LowerConfidenceLimit = other.LowerConfidenceLimit.Clone() as NumericValue;
            m_UpperConfidenceLimit = other.UpperConfidenceLimit.Clone() as NumericValue;
            // The copy constructors of the child classes take the new owner, so back-references
            // point at the clone, not at the original component.
            m_Retention = new Retention(other.Retention as Retention, this);
            m_Window = new Window(other.Window as Window, this);
            m_PreviousRetention = new PreviousRetention(other.PreviousRetention as PreviousRetention, this);
            m_StandardMethod = new StandardMethod(other.StandardMethod as StandardMethod, this);
            m_ReferenceSpectrumSettings = new ReferenceSpectrumSettings(other.ReferenceSpectrumSettings as ReferenceSpectrumSettings, this);

            // Each concentration value is cloned one by one, so the two components never share
            // ICustomFieldValue instances.
            foreach (ICustomFieldValue value in other.ConcentrationValues)
            {
                m_ConcentrationValues.Add(value.Clone() as ICustomFieldValue);
            }

            // Tolerances are copied only when the source collection exists; otherwise the clone
            // keeps the empty collection from its field initializer.
            if (other.ConcentrationTolerances != null)
            {
                foreach (ICustomFieldValue value in other.ConcentrationTolerances)
                {
                    m_ConcentrationTolerances.Add(value.Clone() as ICustomFieldValue);
                }
            }

            // Hooking must follow the assignments above; hooking earlier would subscribe to null
            // or stale children.
            HookEventNotifications(typeof(IComponent));
            HookConcentrationPropertiesEventNotifications();

            // Reference spectrum settings are hooked by hand and registered in m_PropertyList
            // under their property name, as InitializeComponent and ReadFrom also do.
            m_ReferenceSpectrumSettings.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            m_PropertyList.Add(new NotifyPropertyHelper(m_ReferenceSpectrumSettings, PropertyReferenceSpectrumSettings));
            // The extensible data is cloned, then re-pointed at this instance; without that step
            // the clone's mass spectrum parent would still be the source component.
            var extensionData = other.ExtensibleData.Clone() as ComponentExtensibleData;
            extensionData.MassSpectrumParent = this;
            base.ExtensibleData = extensionData;

            // Additional data is copied only when present, so a source without it yields a clone
            // whose ImportedData getter returns null.
            if(other.ComponentAdditionalData != null)
            {
                m_AdditionalData = new ComponentAdditionalData(other.ComponentAdditionalData);
            }

        }

        #endregion

        #region Properties

        /// <summary><![CDATA[Gets left limit value of integrating area for peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_LeftLimit_DisplayName", DescriptionId = "Component_LeftLimit_Description", ShortNameId = "Component_LeftLimit_ShortName")]
        public NumericValue LeftLimit
        {
            get { return m_LeftLimit; }
        }

        /// <summary><![CDATA[Gets right limit value of integrating area for peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_RightLimit_DisplayName", DescriptionId = "Component_RightLimit_Description", ShortNameId = "Component_RightLimit_ShortName")]
        public NumericValue RightLimit
        {
            get { return m_RightLimit; }
        }

        /// <summary><![CDATA[Gets or sets type for this peak.]]></summary>
        [Bindable(true)]
        [GlobalizedProperty(DisplayNameId = "Component_ComponentType_DisplayName", DescriptionId = "Component_ComponentType_Description", ShortNameId = "Component_ComponentType_ShortName")]
        public ComponentType ComponentType
        {
            // The adapter holds the value; the setter always raises a change notification, even
            // when the new value equals the old one.
            get { return m_ComponentType.Value; }
            set 
            {
                m_ComponentType.Value = value; 
                RaisePropertyChange(PropertyComponentType);
            }
        }

        /// <summary><![CDATA[Gets retention for this peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_Retention_DisplayName", DescriptionId = "Component_Retention_Description", ShortNameId = "Component_Retention_ShortName")]
        [BindingImplementationType(typeof(Retention))]
        public IRetention Retention
        {
            get { return m_Retention; }
        }

        /// <summary><![CDATA[Gets window for this peak.]]></summary>
        [BindingImplementationType(typeof(Window))]
        [GlobalizedProperty(DisplayNameId = "Component_Window_DisplayName", DescriptionId = "Component_Window_Description", ShortNameId = "Component_Window_ShortName")]
        public IWindow Window
        {
            get { return m_Window; }
        }

        /// <summary>
        /// Gets retention index for this peak. This property is used for calibration method.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_RetentionIndex_DisplayName", DescriptionId = "Component_RetentionIndex_Description", ShortNameId = "Component_RetentionIndex_ShortName")]
        public NumericValue RetentionIndex
        {
            get { return m_RetentionIndex; }
        }

        /// <summary><![CDATA[Gets settings about previous retention for this peak.]]></summary>
        [BindingImplementationType(typeof(PreviousRetention))]
        [GlobalizedProperty(DisplayNameId = "Component_PreviousRetention_DisplayName", DescriptionId = "Component_PreviousRetention_Description", ShortNameId = "Component_PreviousRetention_ShortName")]
        public IPreviousRetention PreviousRetention
        {
            get { return m_PreviousRetention; }
        }

        /// <summary><![CDATA[Gets settings about method of standard for this peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_StandardMethod_DisplayName", DescriptionId = "Component_StandardMethod_Description", ShortNameId = "Component_StandardMethod_ShortName")]
        [BindingImplementationType(typeof(StandardMethod))]
        public IStandardMethod StandardMethod
        {
            get { return m_StandardMethod; }
        }

        /// <summary>
        /// Gets reference spectrum settings
        /// </summary>
        [BindingImplementationType(typeof(ReferenceSpectrumSettings))]
        [Bindable(true)]
        public IReferenceSpectrumSettings ReferenceSpectrumSettings
        {
            get { return m_ReferenceSpectrumSettings; }
        }

        /// <summary><![CDATA[Gets concentration unit for this peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_ConcentrationUnit_DisplayName", DescriptionId = "Component_ConcentrationUnit_Description", ShortNameId = "Component_ConcentrationUnit_ShortName")]
        public StringValue ConcentrationUnit
        {
            // Unit lookup with an override. If the owning processing method reports a non-empty
            // normality unit, that unit wins; otherwise the stored unit is returned. Example:
            // stored "mg/L" and normality unit "N" give "N"; a normality unit that is null or ""
            // gives "mg/L". It is also the stored unit when no processing method is found.
            get
            {
                IProcessingMethod compMethod = ComponentHelper.GetProcessingMethod(this);
                if(compMethod != null)
                {
                    StringValue normalityUnit = compMethod.GetNormalityUnit();
                    if(normalityUnit != null && !string.IsNullOrEmpty(normalityUnit.Value))
                    {
                        return normalityUnit;
                    }
                }

                return m_ConcentrationUnit;
            }
        }

        /// <summary>
        /// Gives direct access to the stored unit, bypassing the normality override applied by
        /// ConcentrationUnit.
        /// </summary>
        internal StringValue ConcentrationUnitDBBinder
        {
            get { return m_ConcentrationUnit; }
        }

        /// <summary><![CDATA[Gets lower confidence limit of concentration value for this peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_LowerConfidenceLimit_DisplayName", DescriptionId = "Component_LowerConfidenceLimit_Description", ShortNameId = "Component_LowerConfidenceLimit_ShortName")]
        public NumericValue LowerConfidenceLimit
        {
            get { return m_LowerConfidenceLimit; }
        }

        /// <summary><![CDATA[Gets upper confidence limit of concentration value for this peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_UpperConfidenceLimit_DisplayName", DescriptionId = "Component_UpperConfidenceLimit_Description", ShortNameId = "Component_UpperConfidenceLimit_ShortName")]
        public NumericValue UpperConfidenceLimit
        {
            get { return m_UpperConfidenceLimit; }
        }

        /// <summary><![CDATA[Gets concentration value associated with a level for this peak.]]></summary>
        [Browsable(false)]
        [GlobalizedProperty(DisplayNameId = "Component_ConcentrationValues_DisplayName", DescriptionId = "Component_ConcentrationValues_Description")]
        public ICustomFieldValueCollection ConcentrationValues
        {
            get { return m_ConcentrationValues; }
        }

        /// <summary><![CDATA[Gets concentration tolerance associated with a level for this peak.]]></summary>
        [GlobalizedProperty(DisplayNameId = "Component_ConcentrationTolerances_DisplayName", DescriptionId = "Component_ConcentrationTolerances_Description")]
        [Browsable(false)]
        public ICustomFieldValueCollection ConcentrationTolerances
        {
            get { return m_ConcentrationTolerances; }
        }

        /// <summary>
        /// Reference spectrum settings for a mass spectrum
        /// </summary>
        [Bindable(false)]
        public IReferenceSpectrumSettings ReferenceMassSpectrumSettings
        {
            // The properties from here to RetentionStandardRatioTolerance are not stored on
            // Component; each reads through ComponentExtensibleData and so follows whatever
            // extensible data is currently attached.
            get { return ComponentExtensibleData.ReferenceMassSpectrumSettings; }
        }

        /// <summary>
        /// Gets the molecular weight of the component.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_MolecularWeight_DisplayName", DescriptionId = "Component_MolecularWeight_Description", ShortNameId = "Component_MolecularWeight_ShortName")]
        public NumericValue MolecularWeight
        {
            get { return ComponentExtensibleData.MolecularWeight; }
        }

        /// <summary>
        /// Gets the cas ID of the component.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_CasId_DisplayName", DescriptionId = "Component_CasId_Description", ShortNameId = "Component_CasId_ShortName")]
        public StringValue CasId
        {
            get { return ComponentExtensibleData.CasId; }
        }

        /// <summary>
        /// Gets the chemical formula of the component.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_ChemicalFormula_DisplayName", DescriptionId = "Component_ChemicalFormula_Description", ShortNameId = "Component_ChemicalFormula_ShortName")]
        public StringValue ChemicalFormula
        {
            get { return ComponentExtensibleData.ChemicalFormula; }
        }

        /// <summary>
        /// Gets Mass trace extraction settings
        /// </summary>
        [Bindable(true)]
        [GlobalizedProperty(DisplayNameId = "Component_MassTraceExtractionSettings_DisplayName", DescriptionId = "Component_MassTraceExtractionSettings_Description", ShortNameId = "Component_MassTraceExtractionSettings_ShortName")]
        [BindingImplementationType(typeof(MassTraceExtractionSettings))]
        public IMassTraceExtractionSettings MassTraceExtractionSettings
        {
            get
            {
                return ComponentExtensibleData.MassTraceExtractionSettings;
            }
        }

        /// <summary>
        /// Gets the Charge of the analyte
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_Charge_DisplayName", DescriptionId = "Component_Charge_Description", ShortNameId = "Component_Charge_ShortName")]
        public NumericValue Charge
        {
            get { return ComponentExtensibleData.Charge; }
        }

        [GlobalizedProperty(DisplayNameId = "Component_RequiresReferencePeak_DisplayName", ShortNameId = "Component_RequiresReferencePeak_ShortName")]
        public NumericValue RequiresReferencePeak
        {
            get { return ComponentExtensibleData.RequiresReferencePeak; }
        }

        [GlobalizedProperty(DisplayNameId = "Component_RatioTolerance_DisplayName", ShortNameId = "Component_RatioTolerance_ShortName")]
        public NumericValue RetentionStandardRatioTolerance
        {
            get { return ComponentExtensibleData.RetentionStandardRatioTolerance; }
        }

        /// <summary>
        /// Gets or sets extra imported data as an XML, used by the data export task at the end of Run.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public string ImportedData
        {
            // Returns null rather than creating the holder, so reading never allocates additional
            // data.
            get
            {
                if (m_AdditionalData == null)
                {
                    return null;
                }
                return m_AdditionalData.ImportedData;
            }
            // Setting creates the holder on first use; once created it stays non-null, even when
            // null is assigned as the value.
            set
            {
                if (m_AdditionalData == null)
                {
                    m_AdditionalData = new ComponentAdditionalData();
                }
                m_AdditionalData.ImportedData = value;
            }
        }

        /// <summary>
        /// Gets the component extensible data.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public ComponentExtensibleData ComponentExtensibleData
        {
            // Never returns null. When the base ExtensibleData is missing or of another type, a
            // new empty instance is returned, but it is not stored, so changes made to that
            // instance are not kept on the component.
            get 
            { 
                ComponentExtensibleData extensibleData = ExtensibleData as ComponentExtensibleData;
                if(extensibleData == null)
                {
                    extensibleData = new ComponentExtensibleData();
                }

                return extensibleData;
            }
            // Assigns only when the reference differs, so setting the same instance again does not
            // reassign the base property.
            private set
            {
                if (value != ExtensibleData)
                {
                    ExtensibleData = value;
                }
            }
        }

        /// <summary>
        /// Gets the ComponentAdditionalData instance.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        internal ComponentAdditionalData ComponentAdditionalData
        {
            get { return m_AdditionalData; }
            // Reference comparison, so the same holder is never reassigned to itself.
            set
            {
                if (value != m_AdditionalData)
                {
                   m_AdditionalData = value;
                }
            }
        }
        #endregion
       
        #region Protected Methods

        /// <summary>
        /// Base hooks first. Each extensible-data value that is present gets OnPropertyChanged as a
        /// handler and usually a NotifyPropertyHelper entry under its property name.
        /// UnhookExtensibleDataEvents removes the same handlers and entries again.
        /// </summary>
        protected override void HookExtensibleDataEvents()
        {
            base.HookExtensibleDataEvents();
            if(ComponentExtensibleData != null)
            {
                if (ComponentExtensibleData.ChemicalFormula != null)
                {
                    ComponentExtensibleData.ChemicalFormula.PropertyChanged += OnPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.ChemicalFormula, PropertyChemicalFormula));
                }
                if (ComponentExtensibleData.CasId != null)
                {
                    ComponentExtensibleData.CasId.PropertyChanged += OnPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.CasId, PropertyCasId));
                }
                if (ComponentExtensibleData.MolecularWeight != null)
                {
                    ComponentExtensibleData.MolecularWeight.PropertyChanged += OnPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.MolecularWeight, PropertyMolecularWeight));
                }
                if (ComponentExtensibleData.MassTraceExtractionSettings != null)
                {
                    // Every mass trace setting is given the processing method that owns this
                    // component, looked up through ComponentHelper, before the settings object is
                    // hooked.
                    foreach (IMassTraceSettings setting in ComponentExtensibleData.MassTraceExtractionSettings.MassTraceSettingsList)
                    {
                        setting.ProcessingMethod = ComponentHelper.GetProcessingMethod(this);
                    }

                    // Mass trace changes go through a wrapper handler that re-raises them as
                    // nested BindingValue changes instead of forwarding them unchanged.
                    ComponentExtensibleData.MassTraceExtractionSettings.PropertyChanged += OnMassTraceExtractionPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.MassTraceExtractionSettings, PropertyMassTraceExtractionSettings));
                }
                if (ComponentExtensibleData.ReferenceMassSpectrumSettings != null)
                {
                    // The mass spectrum parent is reset here so the reference mass spectrum
                    // settings point at this component, as the copy constructor also ensures.
                    ComponentExtensibleData.MassSpectrumParent = this;
                    ComponentExtensibleData.ReferenceMassSpectrumSettings.PropertyChanged += OnPropertyChanged;
                }

                if (ComponentExtensibleData.Charge != null)
                {
                    ComponentExtensibleData.Charge.PropertyChanged += OnPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.Charge, PropertyCharge));
                }

                if(ComponentExtensibleData.RequiresReferencePeak != null)
                {
                    ComponentExtensibleData.RequiresReferencePeak.PropertyChanged += OnPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.RequiresReferencePeak, PropertyRequiresReferencePeak));
                }

                if(ComponentExtensibleData.RetentionStandardRatioTolerance != null)
                {
                    ComponentExtensibleData.RetentionStandardRatioTolerance.PropertyChanged += OnPropertyChanged;
                    m_PropertyList.Add(new NotifyPropertyHelper(ComponentExtensibleData.RetentionStandardRatioTolerance, PropertyRetentionStandardRatioTolerance));
                }
            }
        }

        /// <summary>
        /// Mirror of HookExtensibleDataEvents. Handlers are removed and m_PropertyList entries are
        /// dropped by reference equality with the current sub-value, so the same instances must
        /// still be attached as when they were hooked.
        /// </summary>
        protected override void UnhookExtensibleDataEvents()
        {
            base.UnhookExtensibleDataEvents();
            if (ComponentExtensibleData != null)
            {
                if (ComponentExtensibleData.ChemicalFormula != null)
                {
                    ComponentExtensibleData.ChemicalFormula.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.ChemicalFormula);
                }
                if (ComponentExtensibleData.CasId != null)
                {
                    ComponentExtensibleData.CasId.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.CasId);
                }
                if (ComponentExtensibleData.MolecularWeight != null)
                {
                    ComponentExtensibleData.MolecularWeight.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.MolecularWeight);
                }
                if (ComponentExtensibleData.MassTraceExtractionSettings != null)
                {
                    ComponentExtensibleData.MassTraceExtractionSettings.PropertyChanged -= OnMassTraceExtractionPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.MassTraceExtractionSettings);
                }
                if (ComponentExtensibleData.ReferenceMassSpectrumSettings != null)
                {
                    ComponentExtensibleData.ReferenceMassSpectrumSettings.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.ReferenceMassSpectrumSettings);
                }

                if (ComponentExtensibleData.Charge != null)
                {
                    ComponentExtensibleData.Charge.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.Charge);
                }

                if (ComponentExtensibleData.RequiresReferencePeak != null)
                {
                    ComponentExtensibleData.RequiresReferencePeak.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.RequiresReferencePeak);
                }

                if (ComponentExtensibleData.RetentionStandardRatioTolerance != null)
                {
                    ComponentExtensibleData.RetentionStandardRatioTolerance.PropertyChanged -= OnPropertyChanged;
                    m_PropertyList.RemoveAll(item => item.Property == ComponentExtensibleData.RetentionStandardRatioTolerance);
                }
            }
        }

        /// <summary>
        /// Unhooking first makes the call idempotent: calling it twice leaves exactly one
        /// subscription per collection instead of two.
        /// </summary>
        private void HookConcentrationPropertiesEventNotifications()
        {
            UnhookConcentrationPropertiesEventNotifications();
            m_ConcentrationValues.CustomFieldValueChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            m_ConcentrationTolerances.CustomFieldValueChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        private void UnhookConcentrationPropertiesEventNotifications()
        {
            // Removal works with new delegate instances because delegate equality compares the
            // target object and method, not the delegate reference.
            m_ConcentrationValues.CustomFieldValueChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            m_ConcentrationTolerances.CustomFieldValueChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
        }

        /// <summary>
        /// Builds every owned value from the field collection, which may be null; in that case
        /// GetChromelType falls back to ComponentDefaults. Each simple value is keyed by its own
        /// property name, and false is passed, unlike ApplyParent, which forwards its cloneTypes
        /// flag. Children receive this as their owner, extensible data is attached, and only then
        /// are events hooked.
        /// </summary>
        private void InitializeComponent(IFieldCollection fieldCollection)
        {
            m_ComponentType.Value = ComponentType.Peak;
            m_LeftLimit = new NumericValue(Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyLeftLimit, PropertyLeftLimit, fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            m_RightLimit = new NumericValue(Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyRightLimit, PropertyRightLimit, fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            m_RetentionIndex = new NumericValue(Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyRetentionIndex, PropertyRetentionIndex, fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            m_Retention = new Retention(this, fieldCollection);
            m_Window = new Window(this, fieldCollection);
            m_PreviousRetention = new PreviousRetention(this, fieldCollection);
            m_StandardMethod = new StandardMethod(this, fieldCollection);
            m_ConcentrationUnit = new StringValue(Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyConcentrationUnit, PropertyConcentrationUnit, fieldCollection, ComponentDefaults.Instance, false) as ITypeString);
            m_LowerConfidenceLimit = new NumericValue(Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyLowerConfidenceLimit, PropertyLowerConfidenceLimit, fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            m_UpperConfidenceLimit = new NumericValue(Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyUpperConfidenceLimit, PropertyUpperConfidenceLimit, fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            m_ReferenceSpectrumSettings = new ReferenceSpectrumSettings(this);
            m_ReferenceSpectrumSettings.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            m_PropertyList.Add(new NotifyPropertyHelper(m_ReferenceSpectrumSettings, PropertyReferenceSpectrumSettings));
            m_ComponentType.Value = ComponentType.Peak;

            ComponentExtensibleData = new ComponentExtensibleData(this, fieldCollection);

            HookEventNotifications(typeof(IComponent));

            HookConcentrationPropertiesEventNotifications();
        }

        /// <summary>
        /// Load-data mode is read from the processing method above the list; see IsInLoadDataMode.
        /// </summary>
        protected override bool GetLoadDataMode(IPeakIdentificationList list)
        {
            return IsInLoadDataMode(list);
        }

        #endregion

        #region Private

        // We set value for the key mapping name when the component is created, on the basis of the mapping names in the component list's concentration level collection . 
        // The mapping names may not in the right order (consistent with the order in the concentration level collection) because we use the min index which is not available. 
        // So we should override the components in ConcentrationValues and ConcentrationTolerances by the components in CustomFieldValueCollection with the correct index (from the 
        // componentlist's concentration level collection)        
        private void InitializeConcentrationProperties(IPeakIdentificationList list)
        {
            // Determines which list supplies the levels. A list that is not a component list,
            // combined with an existing Parent, is treated as the clone case and the parent is
            // used instead. With no usable component list the method returns without touching
            // either collection.
            IComponentList componentlist = list as IComponentList;
            bool isCloned = false;
            if (Parent != null && componentlist == null)//Clone case
            {
                isCloned = true;
                componentlist = Parent as IComponentList;
            }

            if (componentlist == null)
            {
                return;
            }

            // For each level, an existing value under the level's mapping name is re-typed and
            // re-linked to the level, and a missing one is created. Entries whose mapping name
            // matches no level are left as they are. Example: levels A and B with only A stored
            // leaves A re-typed and adds a new B.
            ConcentrationLevelCollection concentrationlevels = componentlist.ConcentrationLevelCollection as ConcentrationLevelCollection;
            foreach (ConcentrationLevel level in concentrationlevels)
            {
                if (ConcentrationValues.ContainsMappingName(level.MappingName))
                {
                    ConcentrationLevelValue levelvalue = ConcentrationValues.GetByMappingName(level.MappingName) as ConcentrationLevelValue;
                    NumericValue valueNumericValue = levelvalue.Value as NumericValue;
                    Chromeleon.Common.DataTypes.IType type = level.TypeDefinitionCollection[level.MappingName];
                    // In the clone case the type is cloned so the component does not share the
                    // type object held by the parent's level definitions.
                    if (isCloned)
                    {
                        type = type.Clone() as Chromeleon.Common.DataTypes.IType;
                    }
                    valueNumericValue.ChangeType(type, false);
                    levelvalue.CustomField = level;
                }
                else
                {
                    // New values take the level's type from its type collection under the level's
                    // own mapping name.
                    ConcentrationLevelValue newValue = new ConcentrationLevelValue(level, level.TypeDefinitionCollection[level.MappingName] as ITypeNumeric);
                    CustomFieldValueCollection concentrations = ConcentrationValues as CustomFieldValueCollection;
                    concentrations.Add(newValue);
                }

                if (m_ConcentrationTolerances.ContainsMappingName(level.MappingName))
                {
                    ConcentrationLevelToleranceValue toleranceValue = m_ConcentrationTolerances.GetByMappingName(level.MappingName) as ConcentrationLevelToleranceValue;
                    NumericValue valueNumericValue = toleranceValue.Value as NumericValue;
                    // Tolerance types are looked up in the level's type collection under the fixed
                    // key TypeConcentrationLevelTolerance, not under the mapping name.
                    Chromeleon.Common.DataTypes.IType type = level.TypeDefinitionCollection[TypeConcentrationLevelTolerance];
                    if (isCloned)
                    {
                        type = type.Clone() as Chromeleon.Common.DataTypes.IType;
                    }
                    valueNumericValue.ChangeType(type, false);
                    toleranceValue.CustomField = level;
                }
                else
                {
                    // New tolerance entries use the tolerance type of the whole level collection
                    // rather than a per-level entry.
                    var toleranceType = concentrationlevels.ToleranceType;
                    ConcentrationLevelToleranceValue newToleranceValue = new ConcentrationLevelToleranceValue(level, toleranceType);
                    CustomFieldValueCollection tolerances = ConcentrationTolerances as CustomFieldValueCollection;
                    tolerances.Add(newToleranceValue);
                }
            }
        }

        /// <summary>
        /// For RetentionTime = Reference, IsReferenceComponent must be support (==> only one reference component in the peak list)
        /// </summary>
        private void UpdateRetentionTimeReferenceComponent()
        {
            // relation between this.Retention.IsReferenceComponent and this.Retention.ReferenceComponent
            if (this.Retention.IsReferenceComponent == true)
            {
                // This component is the reference. Other components in the parent list that point
                // at it lose that link when they are on a different channel; same-channel links
                // are kept.
                foreach (Component pItem in Parent)
                {
                    if (pItem != this && pItem.Retention.ReferenceComponent == this)
                    {
                        if (!pItem.Channel.Equals(this.Channel))
                        {
                            pItem.Retention.ReferenceComponent = null;
                        }
                    }
                }
            }
            else
            {
                // This component is not the reference, so its own reference link is cleared only
                // when the referenced component is on another channel.
                if (this.Retention.ReferenceComponent != null)
                {
                    if (!this.Retention.ReferenceComponent.Channel.Equals(this.Channel))
                    {
                        this.Retention.ReferenceComponent = null;
                    }
                }
            }
        }


        #endregion

        #region Object Overrides
        /// <summary>
        /// Provides a string representation of the object.
        /// </summary>
        /// <returns>A string containing the name of the object.</returns>
        public override string ToString()
        {
            // Only the component name is shown, formatted with the current culture.
            return string.Format(CultureInfo.CurrentCulture, "{0}", Name.ToString());
        }
        #endregion

        #region ICloneable Members

        /// <summary>Copy the whole object structure</summary>
        public override object Clone()
        {
            // Delegates to the copy constructor, which rebuilds children with the clone as their
            // owner.
            return new Component(this);
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Apply parent list
        /// </summary>
        /// <param name="list">List which use to apply parent</param>
        /// <param name="cloneTypes">Applied parent list or not</param>
        /// <param name="checkValues">Check value inside</param>
        protected override void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            // The base runs first; the component's own values are then re-typed against the new
            // list's field collection.
            base.ApplyParent(list, cloneTypes, checkValues);

            // A null list leaves the field collection null, so GetChromelType supplies the types
            // from ComponentDefaults.
            IFieldCollection fieldCollection = null;
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }

            // Each simple value is re-typed under its property name. cloneTypes decides whether
            // GetChromelType clones the type, and checkValues is forwarded to ChangeType.
            m_LeftLimit.ChangeType(ProcessingMethod.GetChromelType(PropertyLeftLimit, PropertyLeftLimit, fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            m_RightLimit.ChangeType(ProcessingMethod.GetChromelType(PropertyRightLimit, PropertyRightLimit, fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            m_RetentionIndex.ChangeType(ProcessingMethod.GetChromelType(PropertyRetentionIndex, PropertyRetentionIndex, fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            m_ConcentrationUnit.ChangeType(ProcessingMethod.GetChromelType(PropertyConcentrationUnit, PropertyConcentrationUnit, fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            m_LowerConfidenceLimit.ChangeType(ProcessingMethod.GetChromelType(PropertyLowerConfidenceLimit, PropertyLowerConfidenceLimit, fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            m_UpperConfidenceLimit.ChangeType(ProcessingMethod.GetChromelType(PropertyUpperConfidenceLimit, PropertyUpperConfidenceLimit, fieldCollection, ComponentDefaults.Instance, cloneTypes), true, checkValues);
            // Structured children and the extensible data receive the same list and flags, so they
            // re-type themselves the same way.
            m_Retention.ApplyParentList(list, cloneTypes, checkValues);
            m_Window.ApplyParentList(list, cloneTypes, checkValues);
            m_PreviousRetention.ApplyParentList(list, cloneTypes, checkValues);
            m_StandardMethod.ApplyParentList(list, cloneTypes, checkValues);
            m_ReferenceSpectrumSettings.ApplyParent(list, cloneTypes, checkValues);
            ComponentExtensibleData.ApplyParent(list, cloneTypes, checkValues);
            // Runs last because it reads the list's concentration levels; a null list or one that
            // is not a component list leaves the concentration collections unchanged apart from
            // the clone case.
            InitializeConcentrationProperties(list);
        }

        /// <summary>
        /// Checks whether the object is valid for the given peak identification list
        /// </summary>
        /// <param name="peakIdentificationList">The peak identification list of which this object is a part</param>
        /// <returns><c>true</c> if the object is valid, otherwise <c>false</c>False.</returns>
        protected override bool IsValid(IPeakIdentificationList peakIdentificationList)
        {
            // During data loading every component counts as valid, and no check below runs.
            if (IsInLoadDataMode(peakIdentificationList))
            {
                return true;
            }

            // Checks stop at the first failure: base data, then limits and retention index, then
            // child objects, then concentration unit and levels, and finally extensible data.
            bool result = base.IsValid(peakIdentificationList);
            if (!result)
            {
                return false;
            }

            IType type;
            ParseResult parseResult;

            // Without a list the field collection stays null, so types come from defaults and the
            // concentration checks below are skipped.
            IFieldCollection fc = null;
            if (peakIdentificationList != null)
            {
                fc = peakIdentificationList.FieldCollection;
            }

            // Left Limit
            type = Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyLeftLimit, PropertyLeftLimit, fc, ComponentDefaults.Instance, false);
            // The value is round-tripped as invariant-culture text and checked against its type,
            // so validation does not depend on the user's locale.
            parseResult = type.Validate(m_LeftLimit.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!parseResult.Success)
            {
                return false;
            }

            // Right Limit
            type = Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyRightLimit, PropertyRightLimit, fc, ComponentDefaults.Instance, false);
            parseResult = type.Validate(m_RightLimit.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!parseResult.Success)
            {
                return false;
            }

            // Retention Index
            type = Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyRetentionIndex, PropertyRetentionIndex, fc, ComponentDefaults.Instance, false);
            parseResult = type.Validate(m_RetentionIndex.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!parseResult.Success)
            {
                return false;
            }

            if (!m_Retention.IsValid(peakIdentificationList))
            {
                return false;
            }

            if (!m_Window.IsValid(peakIdentificationList))
            {
                return false;
            }

            if (!m_PreviousRetention.IsValid(peakIdentificationList))
            {
                return false;
            }

            if (!m_StandardMethod.IsValid(peakIdentificationList))
            {
                return false;
            }

            if (!m_ReferenceSpectrumSettings.IsValid(peakIdentificationList))
            {
                return false;
            }

            // Concentration Unit
            type = Mivotor.Chromeleon.Data.ProcessingMethod.GetChromelType(PropertyConcentrationUnit, PropertyConcentrationUnit, fc, ComponentDefaults.Instance, false);
            parseResult = type.Validate(m_ConcentrationUnit.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!parseResult.Success)
            {
                return false;
            }

            // Concentration values
            if (peakIdentificationList != null)
            {
                IComponentList componentlist = peakIdentificationList as IComponentList;
                // Only levels with a stored value are checked. A level without a type definition
                // passes its value unchecked, and tolerances are checked only when the level
                // defines a numeric tolerance type.
                foreach (ConcentrationLevel level in componentlist.ConcentrationLevelCollection)
                {
                    if (m_ConcentrationValues.ContainsMappingName(level.MappingName))
                    {
                        // Checking the new value if it's valid
                        ICustomFieldValue value = m_ConcentrationValues[level.MappingName];
                        if (level.TypeDefinition != null)
                        {
                            parseResult = level.TypeDefinition.Validate(value.Value.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
                            if (!parseResult.Success)
                            {
                                return false;
                            }
                        }
                    }

                    if (m_ConcentrationTolerances.ContainsMappingName(level.MappingName))
                    {
                        // The tolerance type is again found under the fixed key
                        // TypeConcentrationLevelTolerance; a missing or non-numeric entry leaves
                        // the tolerance unchecked.
                        ITypeNumeric toleranceType = level.TypeDefinitionCollection[TypeConcentrationLevelTolerance] as ITypeNumeric;
                        if (toleranceType != null)
                        {
                            ICustomFieldValue toleranceValue = m_ConcentrationTolerances[level.MappingName];
                            String s = toleranceValue.Value.ToString(FormatInfo.InvariantCultureFormat);
                            parseResult = toleranceType.Validate(s, FormatInfo.InvariantCultureFormat);
                            if (!parseResult.Success)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            if (!ComponentExtensibleData.IsValid(peakIdentificationList))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region ISerializationReadable Members

        /// <summary>Read data from source</summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            // Event hooks are removed before the fields are replaced, so no handler stays attached
            // to the objects that are being discarded.
            base.ReadFrom(source);

            UnhookEventNotifications(typeof(IComponent));
            UnhookConcentrationPropertiesEventNotifications();

            // Each entry is read under the same property-name key that WriteTo uses for it.
            m_ComponentType = source.ReadKnownObject<EnumSerializationAdapter<ComponentType>>(PropertyComponentType, true);
            m_LeftLimit = source.ReadKnownObject<NumericValue>(PropertyLeftLimit, true);
            m_RightLimit = source.ReadKnownObject<NumericValue>(PropertyRightLimit, true);
            m_RetentionIndex = source.ReadKnownObject<NumericValue>(PropertyRetentionIndex, true);
            m_Retention = source.ReadKnownObject<Retention>(PropertyRetention, true);
            // Deserialized children do not know their owner, so each one gets this component as
            // parent right after it is read.
            m_Retention.Parent = this;
            m_Window = source.ReadKnownObject<Window>(PropertyWindow, true);
            m_Window.Parent = this;
            m_PreviousRetention = source.ReadKnownObject<PreviousRetention>(PropertyPreviousRetention, true);
            m_PreviousRetention.Parent = this;
            m_StandardMethod = source.ReadKnownObject<StandardMethod>(PropertyStandardMethod, true);
            m_StandardMethod.Parent = this;
            m_ConcentrationUnit = source.ReadKnownObject<StringValue>(PropertyConcentrationUnit, true);
            m_LowerConfidenceLimit = source.ReadKnownObject<NumericValue>(PropertyLowerConfidenceLimit, true);
            m_UpperConfidenceLimit = source.ReadKnownObject<NumericValue>(PropertyUpperConfidenceLimit, true);
            m_ConcentrationValues = source.ReadKnownObject<CustomFieldValueCollection>(PropertyConcentrationValues, true);
            // Tolerances are read optionally. When the entry is absent, the current collection is
            // kept, or a new empty one is used if the field is null.
            m_ConcentrationTolerances = source.ReadObject<CustomFieldValueCollection>(PropertyConcentrationTolerances, m_ConcentrationTolerances ?? new CustomFieldValueCollection());
            // The old reference spectrum settings are unsubscribed and their helper is removed
            // before the field is replaced; the new object is then given its parent, hooked and
            // registered.
            m_ReferenceSpectrumSettings.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            m_PropertyList.RemoveAll(item => item.Property == m_ReferenceSpectrumSettings);
            m_ReferenceSpectrumSettings = source.ReadKnownObject<ReferenceSpectrumSettings>(PropertyReferenceSpectrumSettings, true);
            m_ReferenceSpectrumSettings.Parent = this;
            m_ReferenceSpectrumSettings.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            m_PropertyList.Add(new NotifyPropertyHelper(m_ReferenceSpectrumSettings, PropertyReferenceSpectrumSettings));
            // Read with false where the other entries pass true, matching WriteTo, which writes
            // this entry only under a condition.
            m_AdditionalData = source.ReadKnownObject<ComponentAdditionalData>(AdditionalDataId, false);

            // Hooks are re-attached last, once all fields hold the newly read objects.
            HookEventNotifications(typeof(IComponent));
            HookConcentrationPropertiesEventNotifications();
        }
        #endregion

        #region ISerializationWritable Members

        /// <summary>Write property values to the serialization target</summary>
        /// <param name="target">Serialization task to write data</param>
        public override void WriteTo(ICmSerializationTarget target)
        {
            // Keys and order correspond to ReadFrom, so a change to either method must be made in
            // both.
            base.WriteTo(target);
            target.WriteObject(PropertyComponentType, m_ComponentType);
            target.WriteObject(PropertyLeftLimit, m_LeftLimit);
            target.WriteObject(PropertyRightLimit, m_RightLimit);
            target.WriteObject(PropertyRetentionIndex, m_RetentionIndex);
            target.WriteObject(PropertyRetention, m_Retention);
            target.WriteObject(PropertyWindow, m_Window);
            target.WriteObject(PropertyPreviousRetention, m_PreviousRetention);
            target.WriteObject(PropertyStandardMethod, m_StandardMethod);
            target.WriteObject(PropertyConcentrationUnit, m_ConcentrationUnit);
            target.WriteObject(PropertyLowerConfidenceLimit, m_LowerConfidenceLimit);
            target.WriteObject(PropertyUpperConfidenceLimit, m_UpperConfidenceLimit);
            target.WriteObject(PropertyConcentrationValues, m_ConcentrationValues);
            target.WriteObject(PropertyConcentrationTolerances, m_ConcentrationTolerances);
            target.WriteObject(PropertyReferenceSpectrumSettings, m_ReferenceSpectrumSettings);
            // Additional data is written only when it exists and reports that database
            // serialization is required.
            if (m_AdditionalData != null  && m_AdditionalData.IsSerializationToDatabaseRequired)
            {
                target.WriteObject(AdditionalDataId, m_AdditionalData);
            }
        }
        #endregion

        #region Value/entity Members

        /// <summary>Write property values to the formatted serialization target</summary>
        /// <param name="target">Serialization task to write data</param>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Human-readable output. Each value is labelled with the short name that the parent
            // list's field collection defines for its key, so Parent must be set.
            base.WriteTo(target);

            IFieldCollection fieldCollection = Parent.FieldCollection;

            target.WriteProperty(fieldCollection[PropertyComponentType].ShortName, ComponentType.ToLocalizedString());
            target.WriteProperty(fieldCollection[PropertyLeftLimit].ShortName, LeftLimit.ToString());
            target.WriteProperty(fieldCollection[PropertyRightLimit].ShortName, RightLimit.ToString());
            target.WriteProperty(fieldCollection[PropertyRetentionIndex].ShortName, RetentionIndex.ToString());
            target.WriteProperty(fieldCollection[PropertyRetention].ShortName, this.Retention.ToString());
            target.WriteProperty(fieldCollection[PropertyWindow].ShortName, this.Window.ToString());
            target.WriteProperty(fieldCollection[PropertyPreviousRetention].ShortName, this.PreviousRetention.ToString());
            target.WriteProperty(fieldCollection[PropertyStandardMethod].ShortName, this.StandardMethod.ToString());
            // Uses the ConcentrationUnit property, so the normality unit from the processing
            // method is written when one applies.
            target.WriteProperty(fieldCollection[PropertyConcentrationUnit].ShortName, ConcentrationUnit.ToString());
            target.WriteProperty(fieldCollection[PropertyLowerConfidenceLimit].ShortName, LowerConfidenceLimit.ToString());
            target.WriteProperty(fieldCollection[PropertyUpperConfidenceLimit].ShortName, UpperConfidenceLimit.ToString());

            target.WriteProperty(fieldCollection[PropertyReferenceSpectrumSettings_CheckNumberOfRelativeExtrema].ShortName,
                                 this.ReferenceSpectrumSettings.CheckNumberOfRelativeExtrema.ToString());
            target.WriteProperty(fieldCollection[PropertyReferenceSpectrumSettings_MatchCriterion].ShortName,
                                 this.ReferenceSpectrumSettings.SpectraMatchConditions.MatchCriterion.ToLocalizedString());
            target.WriteProperty(fieldCollection[PropertyReferenceSpectrumSettings_RelativeMaximumDeviation].ShortName,
                                 this.ReferenceSpectrumSettings.RelativeMaximumDeviation.ToString());
            target.WriteProperty(fieldCollection[PropertyReferenceSpectrumSettings_SpectrumDerivative].ShortName,
                                 this.ReferenceSpectrumSettings.SpectraMatchConditions.SpectrumDerivative.ToLocalizedString());
            target.WriteProperty(fieldCollection[PropertyReferenceSpectrumSettings_Threshold].ShortName,
                                 this.ReferenceSpectrumSettings.SpectraMatchConditions.Threshold.ToString());
            target.WriteProperty(fieldCollection[PropertyReferenceSpectrumSettings_WavelengthRange].ShortName,
                                 this.ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange.ToString());

            // The reference spectrum is written as the hash of its id text. With no reference
            // spectrum, the hash of an empty string is written.
            string referenceID = string.Empty;
            if (this.ReferenceSpectrumSettings.ReferenceSpectrum !=  null)
            {
                referenceID = this.ReferenceSpectrumSettings.ReferenceSpectrum.Id.ToString();
            }

            target.WriteHashValue(fieldCollection[PropertyReferenceSpectrumSettings_ReferenceSpectrum].ShortName, referenceID.GetHashCode());

            // Each concentration entry is labelled with a resource prefix plus the level's short
            // name, and carries the mapping name as an extra argument.
            foreach (ICustomFieldValue levelValue in ConcentrationValues)
            {
                target.WriteProperty(Properties.ProcessingMethodResources.ConcentrationLevel + " " + levelValue.CustomField.ShortName,
                                     levelValue.Value.ToString(), levelValue.CustomField.MappingName);
            }

            foreach (ICustomFieldValue levelValue in ConcentrationTolerances)
            {
                target.WriteProperty(Properties.ProcessingMethodResources.ConcentrationLevelTolerance + " " + levelValue.CustomField.ShortName,
                                     levelValue.Value.ToString(), levelValue.CustomField.MappingName);
            }

            target.WriteProperty(Properties.ProcessingMethodResources.Retention_IsReferenceComponent_DisplayName, m_Retention.IsReferenceComponent.ToString());

            // Extensible data adds its own properties after the component's values.
            this.ComponentExtensibleData.WriteTo(target);
        }
        #endregion

        #region IHashable Members

        /// <summary>
        /// Calculates the hash key for the object using the IHashWriter
        /// </summary>
        /// <param name="writer">The writer used to process object's raw data</param>
        public override void AddToHash(IHashWriter writer)
        {
            // Feeds the base data, then the raw unchecked values, then the child objects into the
            // hash writer. The order is fixed because it determines the hash.
            base.AddToHash(writer);

            writer.WriteDouble(LeftLimit.UncheckedValue);
            writer.WriteDouble(RightLimit.UncheckedValue);
            writer.WriteEnum(ComponentType);
            writer.WriteDouble(RetentionIndex.UncheckedValue);
            // Uses the ConcentrationUnit property, so an applicable normality unit is hashed
            // instead of the stored unit.
            writer.WriteString(ConcentrationUnit.UncheckedValue);
            writer.WriteDouble(LowerConfidenceLimit.UncheckedValue);
            writer.WriteDouble(UpperConfidenceLimit.UncheckedValue);

            writer.WriteObject(Retention);
            writer.WriteObject(Window);
            writer.WriteObject(PreviousRetention);
            writer.WriteObject(StandardMethod);
            writer.WriteObject(ReferenceSpectrumSettings);
            writer.WriteObject(ConcentrationValues);
            // Only tolerances with a non-empty binding value are hashed, and nothing is written
            // when none remain. Example: three levels with blank tolerances hash the same as a
            // component with no tolerances at all.
            if (ConcentrationTolerances != null)
            {
                CustomFieldValueCollection tolerances = new CustomFieldValueCollection();
                foreach (ICustomFieldValue value in ConcentrationTolerances)
                {
                    if (!string.IsNullOrEmpty(value.Value.BindingValue))
                    {
                        tolerances.Add(value);
                    }
                }

                if (tolerances.Any())
                {
                    writer.WriteObject(tolerances);
                }
            }
            this.ComponentExtensibleData.AddToHash(writer);

            // Additional data takes part in the hash only when present.
            if(m_AdditionalData != null)
            {
                m_AdditionalData.AddToHash(writer);
            }
        }
        #endregion

        /// <summary>Compare two components</summary>
        /// <param name="componentA">Component which want to compare</param>
        /// <param name="componentB">Component which want to compare</param>
        /// <param name="compareParent">Flag to define whether comparing with the parent obj</param>
        /// <param name="compareDeep">Flag to define whether comparing any child obj or not</param>
        public static bool CompareComponent(IComponent componentA, IComponent componentB, bool compareParent, bool compareDeep)
        {
            // Both arguments are required; a null on either side throws instead of returning
            // false.
            if (null == componentA)
            {
                throw new ArgumentNullException("componentA");
            }
            if (null == componentB)
            {
                throw new ArgumentNullException("componentB");
            }

            // Checks run in a fixed order and return false at the first difference, starting with
            // the shared peak-identification data.
            bool result = PeakIdentification.ComparePeakIdentification(componentA, componentB,
                                                                       compareParent, compareDeep);
            if (!result)
            {
                return false;
            }

            if (!TypeSystemUtilities.CompareNumericValue(componentA.LeftLimit, componentB.LeftLimit, compareDeep))
            {
                return false;
            }

            if (!TypeSystemUtilities.CompareNumericValue(componentA.RightLimit, componentB.RightLimit, compareDeep))
            {
                return false;
            }

            if (!TypeSystemUtilities.CompareNumericValue(componentA.RetentionIndex, componentB.RetentionIndex, compareDeep))
            {
                return false;
            }

            if (!Data.Retention.CompareRetention(componentA.Retention as Retention, componentB.Retention as Retention,
                                            compareParent, compareDeep))
            {
                return false;
            }

            if (!Data.Window.CompareWindow(componentA.Window as Window, componentB.Window as Window,
                                      compareParent, compareDeep))
            {
                return false;
            }

            if (!Data.PreviousRetention.ComparePreviousRetention(componentA.PreviousRetention as PreviousRetention, componentB.PreviousRetention as PreviousRetention,
                                                            compareParent, compareDeep))
            {
                return false;
            }

            if (!Data.StandardMethod.CompareStandardMethod(componentA.StandardMethod as StandardMethod, componentB.StandardMethod as StandardMethod,
                                                      compareParent, compareDeep))
            {
                return false;
            }

            // Compares through ConcentrationUnit, so normality-unit overrides take part in the
            // comparison.
            if (!TypeSystemUtilities.CompareStringValue(componentA.ConcentrationUnit, componentB.ConcentrationUnit, compareDeep))
            {
                return false;
            }

            if (!TypeSystemUtilities.CompareNumericValue(componentA.LowerConfidenceLimit,
                                                         componentB.LowerConfidenceLimit,
                                                         compareDeep))
            {
                return false;
            }

            if (!TypeSystemUtilities.CompareNumericValue(componentA.UpperConfidenceLimit,
                                                         componentB.UpperConfidenceLimit,
                                                         compareDeep))
            {
                return false;
            }

            if (!Data.ReferenceSpectrumSettings.CompareReferenceSpectrumSettings(componentA.ReferenceSpectrumSettings as ReferenceSpectrumSettings,
                                                                            componentB.ReferenceSpectrumSettings as ReferenceSpectrumSettings, compareParent, compareDeep))
            {
                return false;
            }

            if (!CustomFieldValueCollection.CompareCustomFieldValueCollection(
                componentA.ConcentrationValues as CustomFieldValueCollection,
                componentB.ConcentrationValues as CustomFieldValueCollection,
                compareDeep))
            {
                return false;
            }

            // Tolerances are always compared with true for the deep flag, whatever compareDeep is.
            if (!CustomFieldValueCollection.CompareCustomFieldValueCollection(
                componentA.ConcentrationTolerances as CustomFieldValueCollection,
                componentB.ConcentrationTolerances as CustomFieldValueCollection, true))
            {
                return false;
            }

            return true;
        }

        /// <summary>Deserialize component value</summary>
        /// <param name="xml">Value which want to deserialize</param>
        public static IValue DeserializeValue(string xml)
        {
            // Builds the known-type list from the base list plus this class's types; Contains
            // skips duplicates so each type appears once.
            IList<Type> knownTypes = new List<Type>();
            foreach (Type knownType in PeakIdentification.GetKnownTypes())
            {
                knownTypes.Add(knownType);
            }
            foreach (Type knownType in GetKnownTypes())
            {
                if (!knownTypes.Contains(knownType))
                {
                    knownTypes.Add(knownType);
                }
            }

            XmlDocument document = new XmlDocument();
            // A null resolver stops XmlDocument from resolving external resources while loading
            // the text.
            document.XmlResolver = null;
            document.LoadXml(xml);
            CmDataReader reader = new CmDataReader(document, knownTypes);
            // Reads the object stored under the "IValue" key using the combined known types.
            return reader.Source.ReadKnownObject<IValue>("IValue", true);
        }

        /// <summary>
        /// True only when the list is a ComponentList whose parent is a ProcessingMethod in
        /// load-data mode; every other case, including a null list, gives false.
        /// </summary>
        internal static bool IsInLoadDataMode(IPeakIdentificationList list)
        {
            var componentList = list as ComponentList;
            if(componentList != null)
            {
                ProcessingMethod processingMethod = componentList.Parent as ProcessingMethod;
                if(processingMethod != null)
                {
                    return processingMethod.LoadDataMode;
                }
            }

            return false;
        }

        /// <summary>
        /// Cache for GetKnownTypes, filled on the first call.
        /// </summary>
        private static List<Type> m_KnownTypeList;
        /// <summary> Returns list of KnownTypes for (de)serialization purpose.</summary>
        protected static IEnumerable<Type> GetKnownTypes()
        {
            // Built on the first call and then reused; the types listed are the concrete classes
            // this component stores or serializes.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>()
                {
                    typeof(NumericValue),
                    typeof(StringValue),
                    typeof(Retention),
                    typeof(Window),
                    typeof(PreviousRetention),
                    typeof(StandardMethod),
                    typeof(ConcentrationLevelValue),
                    typeof(ConcentrationLevelToleranceValue),
                    typeof(ReferenceSpectrumSettings),
                    typeof(ComponentExtensibleData),
                    typeof(ComponentAdditionalData)
                };
            }
            return m_KnownTypeList;
        }

        #region Change Contexts
        /// <summary>
        /// Re-raises a mass trace settings change as a nested change named BindingValue, carrying
        /// the original sender and event args.
        /// </summary>
        [ContextAwareHandler]
        private void OnMassTraceExtractionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(sender, new NestedPropertyChangedEventArgs("BindingValue", sender, e));
        }

        /// <summary>
        /// Internal entry point to OnPropertyChanged by name; the ComponentType setter uses it to
        /// announce its change.
        /// </summary>
        internal void RaisePropertyChange(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #endregion
    }
}
