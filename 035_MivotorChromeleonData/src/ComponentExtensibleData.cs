/*
 * Holds the extra per-component values of a processing method: CAS id, chemical formula, molecular
 * weight, charge, a reference-peak flag, a retention-standard ratio tolerance, and the reference
 * mass spectrum and mass trace extraction settings. Each scalar is wrapped in a typed value whose
 * type is looked up by field name in a field collection, falling back to ComponentDefaults. Values
 * are created on first read when absent, rebound to a peak identification list's field types by
 * ApplyParent, and checked against those types by IsValid. Some fields are persisted as
 * attribute-marked data members, while Charge, RequiresReferencePeak and
 * RetentionStandardRatioTolerance go through ReadFrom and WriteTo, which skip values equal to
 * their type default. IsDefault decides whether AddToHash contributes anything, and a formatted
 * writer emits display-named properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Implements additional Component properties (i.e. hidden Component properties)
    /// </summary>
    [GlobalizedType(BaseName = @"Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class ComponentExtensibleData : ExtensibleItemData, ICmSerializable, INotifyPropertyChanged, IHashable,
        ICmFormattedSerializable
    {
        #region Private Constant

        /// <summary>
        /// Root element name under which the whole object is written to XML in AddToHash, so
        /// changing it changes every hash produced from non-default data.
        /// </summary>
        private static readonly string s_HashWriterTag = @"ComponentExtensibleData";

        #endregion

        #region Constructor

        /// <summary>
        /// Create instance of ComponentExtentionData with default initValues.
        /// Used by serialization
        /// </summary>
        public ComponentExtensibleData()
        {
        }

        /// <summary>
        /// Builds each typed value from the type the given collection defines for its field name,
        /// with ComponentDefaults as the fallback source, passing false for the clone-types flag
        /// that ApplyParent exposes as cloneTypes. Mass trace settings are not set here and come
        /// into being empty on first read through MassTraceExtractionSettingsImpl.
        /// </summary>
        public ComponentExtensibleData(IComponent component, IFieldCollection fieldCollection)
        {
            CasId = new StringValue(ProcessingMethod.GetChromelType("CasId", @"CasId", fieldCollection,
                ComponentDefaults.Instance, false) as ITypeString);
            ChemicalFormula = new StringValue(ProcessingMethod.GetChromelType("ChemicalFormula", @"ChemicalFormula",
                fieldCollection,
                ComponentDefaults.Instance, false) as ITypeString);
            MolecularWeight = new NumericValue(ProcessingMethod.GetChromelType("MolecularWeight", @"MolecularWeight",
                fieldCollection,
                ComponentDefaults.Instance, false) as ITypeNumeric);
            ReferenceMassSpectrumSettingsImpl = new ReferenceMassSpectrumSettings(component);
            // Parent is also assigned explicitly, so MassSpectrumParent reports this component as
            // soon as construction ends.
            ReferenceMassSpectrumSettingsImpl.Parent = component;
            Charge = new NumericValue(ProcessingMethod.GetChromelType("Charge", @"Charge", fieldCollection,
                ComponentDefaults.Instance, false) as ITypeNumeric);
            RequiresReferencePeak = new NumericValue(ProcessingMethod.GetChromelType("RequiresReferencePeak",
                @"RequiresReferencePeak", fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            RetentionStandardRatioTolerance = new NumericValue(ProcessingMethod.GetChromelType(
                "RetentionStandardRatioTolerance", @"RetentionStandardRatioTolerance", fieldCollection,
                ComponentDefaults.Instance, false) as ITypeNumeric);
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public ComponentExtensibleData(ComponentExtensibleData other)
        {
            // A null source fails before any field of the new object is touched.
            if (other == null)
            {
                throw new ArgumentNullException(@"other");
            }

            // Version is a reference type, so it is cloned to keep the copy independent; a null
            // version, as on objects that were never deserialized, stays null.
            if (other.OriginalDataVaultSchemaVersion != null)
            {
                OriginalDataVaultSchemaVersion = (Version)other.OriginalDataVaultSchemaVersion.Clone();
            }

            // Reading through the properties rather than the fields means a source whose values
            // were never set still yields freshly created default values to clone, so none of
            // these calls sees a null instance.
            MolecularWeight = other.MolecularWeight.Clone() as NumericValue;
            CasId = other.CasId.Clone() as StringValue;
            ChemicalFormula = other.ChemicalFormula.Clone() as StringValue;
            // A new settings object is built rather than shared, so changes to the copy's
            // reference spectrum do not reach the source. Data read without these settings has
            // none, and neither has its copy.
            ReferenceMassSpectrumSettingsImpl = other.ReferenceMassSpectrumSettings == null ? null :
                new ReferenceMassSpectrumSettings(other.ReferenceMassSpectrumSettings as ReferenceMassSpectrumSettings);
            // These settings are rebuilt from the source's interface here; Clone() afterwards
            // replaces them with a Clone() of the source's own settings.
            MassTraceExtractionSettingsImpl = new MassTraceExtractionSettings(other.MassTraceExtractionSettings);
            Charge = other.Charge.Clone() as NumericValue;
            RequiresReferencePeak = other.RequiresReferencePeak.Clone() as NumericValue;
            RetentionStandardRatioTolerance = other.RetentionStandardRatioTolerance.Clone() as NumericValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes are forwarded to the Parent of the reference spectrum settings. Without
        /// such settings the getter returns null and the setter drops the assignment.
        /// </summary>
        internal IComponent MassSpectrumParent
        {
            get { return ReferenceMassSpectrumSettingsImpl == null ? null : ReferenceMassSpectrumSettingsImpl.Parent; }
            set
            {
                if (ReferenceMassSpectrumSettingsImpl != null)
                {
                    ReferenceMassSpectrumSettingsImpl.Parent = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebinds every typed value to the type the list's field collection defines for its field
        /// name, so each value follows the field definitions of the list it now belongs to. A null
        /// list gives a null collection, the same lookup the lazy getters use. The nested reference
        /// spectrum and mass trace settings rebind themselves from the same list. cloneTypes and
        /// checkValues are handed unchanged to every lookup and ChangeType call.
        /// </summary>
        internal void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            IFieldCollection fColl = list == null ? null : list.FieldCollection;
            MolecularWeight.ChangeType(
                ProcessingMethod.GetChromelType("MolecularWeight", @"MolecularWeight", fColl,
                    ComponentDefaults.Instance, cloneTypes), true, checkValues);
            CasId.ChangeType(ProcessingMethod.GetChromelType("CasId", @"CasId", fColl, ComponentDefaults.Instance,
                cloneTypes), true, checkValues);
            ChemicalFormula.ChangeType(
                ProcessingMethod.GetChromelType("ChemicalFormula", @"ChemicalFormula", fColl,
                    ComponentDefaults.Instance, cloneTypes), true, checkValues);
            // Reference settings can be null after reading data that lacked them, so they are
            // guarded, while MassTraceExtractionSettingsImpl is created on demand and needs no
            // check.
            if (ReferenceMassSpectrumSettingsImpl != null)
            {
                ReferenceMassSpectrumSettingsImpl.ApplyParent(list, cloneTypes, checkValues);
            }
            MassTraceExtractionSettingsImpl.ApplyParent(list, cloneTypes, checkValues);
            Charge.ChangeType(
                ProcessingMethod.GetChromelType("Charge", @"Charge", fColl, ComponentDefaults.Instance, cloneTypes),
                true, checkValues);
            RequiresReferencePeak.ChangeType(
                ProcessingMethod.GetChromelType("RequiresReferencePeak", @"RequiresReferencePeak", fColl,
                    ComponentDefaults.Instance, cloneTypes),
                true, checkValues);
            RetentionStandardRatioTolerance.ChangeType(
                ProcessingMethod.GetChromelType("RetentionStandardRatioTolerance", @"RetentionStandardRatioTolerance",
                    fColl, ComponentDefaults.Instance, cloneTypes), true, checkValues);
        }

        /// <summary>
        /// Validates the current value, formatted with the invariant culture, against the type the
        /// given collection defines rather than against the value's own ChromeleonType. A value
        /// accepted by its current type can therefore still fail here if the collection defines a
        /// different type. Using the invariant format for both writing and parsing keeps the
        /// decimal separator consistent, e.g. 18.015 is written and read with '.' in any UI
        /// culture.
        /// </summary>
        internal bool IsValidMolecularWeight(IFieldCollection fieldCollection)
        {
            IType iType = ProcessingMethod.GetChromelType("MolecularWeight", @"MolecularWeight", fieldCollection,
                ComponentDefaults.Instance, false);
            ParseResult result = iType.Validate(MolecularWeight.ToString(FormatInfo.InvariantCultureFormat),
                FormatInfo.InvariantCultureFormat);
            return result.Success;
        }

        /// <summary>
        /// Same check as the other IsValid methods; the if only spells out result.Success.
        /// </summary>
        internal bool IsValidCasId(IFieldCollection fieldCollection)
        {
            IType iType = ProcessingMethod.GetChromelType("CasId", @"CasId", fieldCollection, ComponentDefaults.Instance,
                false);
            ParseResult result = iType.Validate(CasId.ToString(FormatInfo.InvariantCultureFormat),
                FormatInfo.InvariantCultureFormat);
            if (!result.Success)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The formula is a string value and is validated against the string type looked up for
        /// ChemicalFormula.
        /// </summary>
        internal bool IsValidChemicalFormula(IFieldCollection fieldCollection)
        {
            IType iType = ProcessingMethod.GetChromelType("ChemicalFormula", @"ChemicalFormula", fieldCollection,
                ComponentDefaults.Instance, false);
            ParseResult result = iType.Validate(ChemicalFormula.ToString(FormatInfo.InvariantCultureFormat),
                FormatInfo.InvariantCultureFormat);
            return result.Success;
        }

        /// <summary>
        /// Charge is checked the same way, against the numeric type the collection defines for
        /// Charge.
        /// </summary>
        internal bool IsValidCharge(IFieldCollection fieldCollection)
        {
            IType iType = ProcessingMethod.GetChromelType("Charge", @"Charge", fieldCollection,
                ComponentDefaults.Instance, false);
            ParseResult result = iType.Validate(Charge.ToString(FormatInfo.InvariantCultureFormat),
                FormatInfo.InvariantCultureFormat);
            return result.Success;
        }

        /// <summary>
        /// The flag is stored as a number, so its validity follows the rules of its numeric type,
        /// not a boolean parse.
        /// </summary>
        internal bool IsValidRequiresReferencePeak(IFieldCollection fieldCollection)
        {
            IType iType = ProcessingMethod.GetChromelType("RequiresReferencePeak", @"RequiresReferencePeak",
                fieldCollection, ComponentDefaults.Instance, false);
            ParseResult result = iType.Validate(RequiresReferencePeak.ToString(FormatInfo.InvariantCultureFormat),
                FormatInfo.InvariantCultureFormat);
            return result.Success;
        }

        /// <summary>
        /// The tolerance is validated against its own looked-up numeric type, like the other
        /// numeric values.
        /// </summary>
        internal bool IsValidRetentionStandardRatioTolerance(IFieldCollection fieldCollection)
        {
            IType iType = ProcessingMethod.GetChromelType("RetentionStandardRatioTolerance",
                @"RetentionStandardRatioTolerance", fieldCollection, ComponentDefaults.Instance, false);
            ParseResult result =
                iType.Validate(RetentionStandardRatioTolerance.ToString(FormatInfo.InvariantCultureFormat),
                    FormatInfo.InvariantCultureFormat);
            return result.Success;
        }

        /// <summary>
        /// Checks every value against the list's field types, then asks both nested settings
        /// objects to validate themselves against the same list.
        /// </summary>
        internal bool IsValid(IPeakIdentificationList peakIdentificationList)
        {
            // A null list validates against a null collection, as ApplyParent does.
            IFieldCollection fieldCollection = peakIdentificationList == null
                ? null
                : peakIdentificationList.FieldCollection;

            // The && chain stops at the first failure in this order: molecular weight, CAS id,
            // formula, charge, reference-peak flag, ratio tolerance, mass trace settings,
            // reference spectrum settings. For example, an invalid CAS id returns false without
            // validating the formula or anything after it. Missing reference spectrum settings
            // count as valid.
            return IsValidMolecularWeight(fieldCollection)
                   && IsValidCasId(fieldCollection)
                   && IsValidChemicalFormula(fieldCollection)
                   && IsValidCharge(fieldCollection)
                   && IsValidRequiresReferencePeak(fieldCollection)
                   && IsValidRetentionStandardRatioTolerance(fieldCollection)
                   && MassTraceExtractionSettingsImpl.IsValid(peakIdentificationList)
                   && (ReferenceMassSpectrumSettingsImpl == null
                       || ReferenceMassSpectrumSettingsImpl.IsValid(peakIdentificationList));
        }

        #endregion

        #region Static Properties

        /// <summary>
        /// This is the collection with the Field(s).
        /// </summary>
        public static IFieldCollection DefaultFieldCollection
        {
            // Built once on first access and then returned to every caller. It holds seven fields,
            // one for each value except the reference spectrum settings.
            get
            {
                if (s_FieldCollection == null)
                {
                    // Descriptions and display names come from the globalized attributes on
                    // Component, not on this class, so the field texts match the component's own
                    // property texts.
                    var globalizedPropertyAttributeInfo = new GlobalizedPropertyAttributeInfo(typeof(Component));

                    // Each field name must match the name used in the type lookups elsewhere in
                    // this class, e.g. MolecularWeight, because those lookups find a field's type
                    // by that name; the field's types come from ComponentDefaults.CloneTypes for
                    // the same name.
                    s_FieldCollection = new FieldCollection();
                    s_FieldCollection.Add(new Field(@"MolecularWeight",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"MolecularWeight",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"MolecularWeight",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"MolecularWeight")));
                    s_FieldCollection.Add(new Field(@"CasId",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"CasId",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"CasId",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"CasId")));
                    s_FieldCollection.Add(new Field(@"ChemicalFormula",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"ChemicalFormula",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"ChemicalFormula",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"ChemicalFormula")));
                    s_FieldCollection.Add(new Field(@"MassTraceExtractionSettings",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"MassTraceExtractionSettings",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"MassTraceExtractionSettings",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"MassTraceExtractionSettings")));
                    s_FieldCollection.Add(new Field(@"Charge",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"Charge",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"Charge",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"Charge")));
                    s_FieldCollection.Add(new Field(@"RequiresReferencePeak",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"RequiresReferencePeak",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"RequiresReferencePeak",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"RequiresReferencePeak")));
                    s_FieldCollection.Add(new Field(@"RetentionStandardRatioTolerance",
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"RetentionStandardRatioTolerance",
                            GlobalizedPropertyAttributeType.Description),
                        globalizedPropertyAttributeInfo.GetPropertyAttributeValue(@"RetentionStandardRatioTolerance",
                            GlobalizedPropertyAttributeType.DisplayName),
                        ComponentDefaults.Instance.CloneTypes(@"RetentionStandardRatioTolerance")));
                }

                return s_FieldCollection;
            }
        }

        #endregion

        #region Clone()

        /// <summary>
        /// See base. Creates a deep copy.
        /// </summary>
        public override object Clone()
        {
            // The object initializer runs after the copy constructor, so the mass trace settings
            // built there are replaced by a Clone() of this instance's settings. Every other value
            // is the copy the constructor made.
            var clone = new ComponentExtensibleData(this)
            {
                MassTraceExtractionSettingsImpl = MassTraceExtractionSettingsImpl.Clone() as MassTraceExtractionSettings
            };

            return clone;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The version number of the DataVault file the object came from the chromelion
        /// data schema.  This is set on deserialization; new objects are null.
        /// </summary>
        public Version OriginalDataVaultSchemaVersion { get; set; }

        /// <summary>
        /// See <see cref="ExtensibleItemData.IsDefault" />.
        /// </summary>
        public override bool IsDefault
        {
            // True only when every scalar value equals its type default, the reference spectrum
            // settings are absent or match fresh settings for the same parent, and the mass trace
            // settings have a default extraction window and an empty trace list.
            get
            {
                // Checks the string values and the molecular weight first. For example, a CAS id
                // set to anything but its type default makes this test fail, and the property
                // returns false without looking further.
                if (CasId.Value == ((ITypeString)CasId.ChromeleonType).Default &&
                    ChemicalFormula.Value == ((ITypeString)ChemicalFormula.ChromeleonType).Default
                    && MolecularWeight.Value == ((ITypeNumeric)MolecularWeight.ChromeleonType).Default)
                {
                    // The reference comparison builds new settings for the same parent, so only
                    // the spectrum values can differ and the parent plays no part in the result.
                    if (Charge.Value == ((ITypeNumeric)Charge.ChromeleonType).Default &&
                        RequiresReferencePeak.Value ==
                        ((ITypeNumeric)RequiresReferencePeak.ChromeleonType).Default
                        && RetentionStandardRatioTolerance.Value ==
                        ((ITypeNumeric)RetentionStandardRatioTolerance.ChromeleonType).Default
                        && (ReferenceMassSpectrumSettingsImpl == null
                            || ReferenceSpectrumSettings.CompareReferenceSpectrumSettings(
                                ReferenceMassSpectrumSettingsImpl,
                                new ReferenceMassSpectrumSettings(ReferenceMassSpectrumSettings.Parent),
                                false, true)))
                    {
                        // Reached only when all other values are default. A window equal to a
                        // newly built one and no entries in MassTraceSettingsList complete the
                        // default state.
                        return MassTraceExtractionSettings != null &&
                               MassTraceExtractionWindowHelper.IsEqual(
                                   MassTraceExtractionSettings.ExtractionWindow, new MassTraceExtractionWindow())
                               && !MassTraceExtractionSettings.MassTraceSettingsList.Any();
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Hidden from binding and property browsing. Callers reach the settings only through this
        /// read-only interface, and replacement goes through the private
        /// ReferenceMassSpectrumSettingsImpl.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        [GlobalizedProperty(DisplayNameId = "ReferenceMassSpectrumSettings_ReferenceSpectrum_DisplayName",
            DescriptionId = "ReferenceMassSpectrumSettings_ReferenceSpectrum_Description",
            ShortNameId = "ReferenceMassSpectrumSettings_ReferenceSpectrum_ShortName")]
        public IReferenceSpectrumSettings ReferenceMassSpectrumSettings
        {
            get { return ReferenceMassSpectrumSettingsImpl; }
        }

        /// <summary>
        /// Wraps the serialized field. Unlike the other values it has no lazy default, so it can be
        /// null and every user checks for that.
        /// </summary>
        private ReferenceMassSpectrumSettings ReferenceMassSpectrumSettingsImpl
        {
            get { return m_ReferenceMassSpectrumSettings; }
            set { m_ReferenceMassSpectrumSettings = value; }
        }

        /// <summary>
        /// Molecular Weight
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_MolecularWeight_DisplayName",
            DescriptionId = "Component_MolecularWeight_Description",
            ShortNameId = "Component_MolecularWeight_ShortName")]
        public NumericValue MolecularWeight
        {
            get
            {
                // Created on first read with the type looked up from a null collection. This also
                // covers objects read from data that lacked this member; ApplyParent can later
                // rebind the type to a list's field definition.
                if (m_MolecularWeight == null)
                {
                    m_MolecularWeight = new NumericValue(ProcessingMethod.GetChromelType("MolecularWeight",
                        @"MolecularWeight", null,
                        ComponentDefaults.Instance, false)
                        as
                        ITypeNumeric);
                }

                return m_MolecularWeight;
            }
            // Private, so only the constructors replace the instance.
            private set { m_MolecularWeight = value; }
        }

        /// <summary>
        /// Cas Id
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_CasId_DisplayName", DescriptionId = "Component_CasId_Description",
            ShortNameId = "Component_CasId_ShortName")]
        public StringValue CasId
        {
            get
            {
                // Same lazy creation as MolecularWeight, with a string type.
                if (m_CasId == null)
                {
                    m_CasId = new StringValue(ProcessingMethod.GetChromelType("CasId", @"CasId", null,
                        ComponentDefaults.Instance, false) as ITypeString);
                }

                return m_CasId;
            }
            private set { m_CasId = value; }
        }

        /// <summary>
        /// Chemical Formula
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_ChemicalFormula_DisplayName",
            DescriptionId = "Component_ChemicalFormula_Description",
            ShortNameId = "Component_ChemicalFormula_ShortName")]
        public StringValue ChemicalFormula
        {
            get
            {
                // Same lazy creation with the string type for ChemicalFormula.
                if (m_ChemicalFormula == null)
                {
                    m_ChemicalFormula = new StringValue(ProcessingMethod.GetChromelType("ChemicalFormula",
                        @"ChemicalFormula", null,
                        ComponentDefaults.Instance, false)
                        as
                        ITypeString);
                }

                return m_ChemicalFormula;
            }
            private set { m_ChemicalFormula = value; }
        }

        /// <summary>
        /// Mass Trace Extraction Settings
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_MassTraceExtractionSettings_DisplayName",
            DescriptionId = "Component_MassTraceExtractionSettings_Description",
            ShortNameId = "Component_MassTraceExtractionSettings_ShortName")]
        [Bindable(true)]
        [BindingImplementationType(typeof(MassTraceExtractionSettings))]
        public IMassTraceExtractionSettings MassTraceExtractionSettings
        {
            // Never null, because the private getter creates empty settings when none exist.
            get { return MassTraceExtractionSettingsImpl; }
        }

        [Bindable(false)]
        private MassTraceExtractionSettings MassTraceExtractionSettingsImpl
        {
            get
            {
                if (m_MassTraceExtractionSettings == null)
                {
                    // Fully qualified because, inside this class, the name
                    // MassTraceExtractionSettings refers to the property, which hides the type of
                    // the same name.
                    m_MassTraceExtractionSettings =
                        global::Mivotor.Chromeleon.Data.MassTraceExtractionSettings.CreateEmptySettings();
                }

                return m_MassTraceExtractionSettings;
            }
            set { m_MassTraceExtractionSettings = value; }
        }

        /// <summary>
        /// Charge
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_Charge_DisplayName",
            DescriptionId = "Component_Charge_Description", ShortNameId = "Component_Charge_ShortName")]
        public NumericValue Charge
        {
            get
            {
                // Created lazily like the other scalars. Data without a Charge entry leaves the
                // field null, so this is where such objects get their value.
                if (m_Charge == null)
                {
                    m_Charge =
                        new NumericValue(
                            ProcessingMethod.GetChromelType("Charge", @"Charge", null, ComponentDefaults.Instance,
                                false) as ITypeNumeric);
                }

                return m_Charge;
            }
            private set { m_Charge = value; }
        }

        /// <summary>
        /// Requires Reference Peak
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_RequiresReferencePeak_DisplayName",
            ShortNameId = "Component_RequiresReferencePeak_ShortName")]
        public NumericValue RequiresReferencePeak
        {
            get
            {
                // Created lazily from the default type when ReadFrom found no entry and no
                // constructor set it.
                if (m_RequiresReferencePeak == null)
                {
                    m_RequiresReferencePeak = new NumericValue(ProcessingMethod.GetChromelType("RequiresReferencePeak",
                        @"RequiresReferencePeak",
                        null, ComponentDefaults.Instance, false) as ITypeNumeric);
                }

                return m_RequiresReferencePeak;
            }
            private set
            {
                // Assignment is skipped when the same instance is passed again, and no change
                // notification is raised either way.
                if (!ReferenceEquals(value, m_RequiresReferencePeak))
                {
                    m_RequiresReferencePeak = value;
                }
            }
        }

        /// <summary>
        /// Retention Standard Ratio Tolerance
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "Component_RatioTolerance_DisplayName",
            ShortNameId = "Component_RatioTolerance_ShortName")]
        public NumericValue RetentionStandardRatioTolerance
        {
            get
            {
                // Created lazily from the default type, as for the other scalar values.
                if (m_RetentionStandardRatioTolerance == null)
                {
                    m_RetentionStandardRatioTolerance =
                        new NumericValue(ProcessingMethod.GetChromelType("RetentionStandardRatioTolerance",
                            @"RetentionStandardRatioTolerance", null, ComponentDefaults.Instance, false) as ITypeNumeric);
                }

                return m_RetentionStandardRatioTolerance;
            }
            private set
            {
                // Same-instance assignments are skipped, as for RequiresReferencePeak.
                if (!ReferenceEquals(value, m_RetentionStandardRatioTolerance))
                {
                    m_RetentionStandardRatioTolerance = value;
                }
            }
        }

        /// <summary>
        /// Required for serialization only.
        /// </summary>
        [CmDataMember(MemberName = "OriginalDataVaultSchemaVersion")]
        private string SerializableDataVaultSchemaVersion
        {
            get
            {
                return OriginalDataVaultSchemaVersion == null
                    ? null
                    : OriginalDataVaultSchemaVersion.ToString(4);
            }
            // Parses the text back with new Version. Null stays null, so objects read from data
            // without a version keep a null OriginalDataVaultSchemaVersion, and malformed text
            // makes the Version constructor throw.
            set { OriginalDataVaultSchemaVersion = value == null ? null : new Version(value); }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Required for serialization only.
        /// </summary>
        [CmDataMember(MemberName = "ReferenceMassSpectrumSettings", IsRequired = false)] // Required for backwards compatibility
        private ReferenceMassSpectrumSettings m_ReferenceMassSpectrumSettings;

        /// <summary>
        /// Required for serialization only.
        /// </summary>
        [CmDataMember(MemberName = "MolecularWeight", IsRequired = false)] // Required for backwards compatibility
        private NumericValue m_MolecularWeight;

        /// <summary>
        /// Required for serialization only.
        /// </summary>
        [CmDataMember(MemberName = "CasId", IsRequired = false)] // Required for backwards compatibility
        private StringValue m_CasId;

        /// <summary>
        /// Required for serialization only.
        /// </summary>
        [CmDataMember(MemberName = "ChemicalFormula", IsRequired = false)] // Required for backwards compatibility
        private StringValue m_ChemicalFormula;

        /// <summary>
        /// Required for serialization only.
        /// </summary>
        [CmDataMember(MemberName = "MassTraceExtractionSettings", IsRequired = false)] // Required for backwards compatibility
        private MassTraceExtractionSettings m_MassTraceExtractionSettings;

        /// <summary>
        /// These three carry no data-member attribute. ReadFrom and WriteTo persist them by hand,
        /// and each is written only when it differs from its type default.
        /// </summary>
        private NumericValue m_Charge;
        private NumericValue m_RequiresReferencePeak;
        private NumericValue m_RetentionStandardRatioTolerance;

        /// <summary>
        /// Backing store for DefaultFieldCollection, filled on first access.
        /// </summary>
        private static FieldCollection s_FieldCollection;
        /// <summary>
        /// Cached result of GetKnownTypes.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Named by the CmDataContract attribute on the class. It lists the concrete types of the
        /// serialized members and builds that list only once.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Call from CmDataContract attribute
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(ReferenceMassSpectrumSettings),
                    typeof(NumericValue),
                    typeof(StringValue),
                    typeof(MassTraceExtractionSettings)
                };
            }

            return s_KnownTypeList;
        }

        /// <summary>
        /// See <see cref="ICmSerializable.ReadFrom" />.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Charge
            var chargeObj = source.ReadKnownObject<NumericValue>("Charge", false);
            // A null result leaves the field untouched, so a value that was omitted because it was
            // default comes back through the lazy getter, typed from the default source.
            if (chargeObj != null)
            {
                m_Charge = chargeObj;
            }

            // RequiresReferencePeak
            var requiresReferencePeakObj = source.ReadKnownObject<NumericValue>("RequiresReferencePeak", false);
            if (requiresReferencePeakObj != null)
            {
                m_RequiresReferencePeak = requiresReferencePeakObj;
            }

            // RetentionStandardRatioTolerance
            var retentionStandardRatioToleranceObj =
                source.ReadKnownObject<NumericValue>("RetentionStandardRatioTolerance", false);
            if (retentionStandardRatioToleranceObj != null)
            {
                m_RetentionStandardRatioTolerance = retentionStandardRatioToleranceObj;
            }
        }

        /// <summary>
        /// See <see cref="ICmSerializable.WriteTo" />.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            // Charge
            if (m_Charge != null && (m_Charge.Value != ((ITypeNumeric)Charge.ChromeleonType).Default))
            {
                // Reached only when the charge exists and differs from its type default; the type
                // is read through the Charge property, which returns m_Charge here because it is
                // not null.
                target.WriteObject("Charge", m_Charge);
            }

            // RequiresReferencePeak
            if (m_RequiresReferencePeak != null
                && (m_RequiresReferencePeak.Value != ((ITypeNumeric)RequiresReferencePeak.ChromeleonType).Default))
            {
                // Written under the same name that ReadFrom asks for, so a written flag is read
                // back into m_RequiresReferencePeak.
                target.WriteObject("RequiresReferencePeak", m_RequiresReferencePeak);
            }

            // RetentionStandardRatioTolerance
            if (m_RetentionStandardRatioTolerance != null &&
                (m_RetentionStandardRatioTolerance.Value !=
                 ((ITypeNumeric)RetentionStandardRatioTolerance.ChromeleonType).Default))
            {
                // A tolerance equal to its type default is omitted and reappears on reading
                // through the lazy getter.
                target.WriteObject("RetentionStandardRatioTolerance", m_RetentionStandardRatioTolerance);
            }
        }

        /// <summary>
        /// See <see cref="ICmFormattedSerializable.WriteTo" />.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Report labels are the display names from this instance's globalized attributes.
            // Values use each value's own ToString, not the invariant format used for validation.
            var globalizedPropertyAttributeInfo = new GlobalizedPropertyAttributeInfo(this);

            target.WriteProperty(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("MolecularWeight",
                    GlobalizedPropertyAttributeType.DisplayName),
                MolecularWeight.ToString());
            target.WriteProperty(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("CasId",
                    GlobalizedPropertyAttributeType.DisplayName),
                CasId.ToString());
            target.WriteProperty(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("ChemicalFormula",
                    GlobalizedPropertyAttributeType.DisplayName),
                ChemicalFormula.ToString());
            // Mass trace settings are written as a nested object rather than a single property
            // text.
            target.WriteObject(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("MassTraceExtractionSettings",
                    GlobalizedPropertyAttributeType.DisplayName),
                MassTraceExtractionSettings as ICmFormattedSerializable);
            target.WriteProperty(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("Charge",
                    GlobalizedPropertyAttributeType.DisplayName),
                Charge.ToString());
            // Written as bool text: "True" when there is no binding value or the number is
            // non-zero, and "False" only for a bound value of 0. For example, Value 1 gives
            // "True", and Value 0 with a binding value gives "False".
            target.WriteProperty(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("RequiresReferencePeak",
                    GlobalizedPropertyAttributeType.DisplayName),
                (RequiresReferencePeak.BindingValue == null || RequiresReferencePeak.Value != 0)
                    .ToString());
            target.WriteProperty(
                globalizedPropertyAttributeInfo.GetPropertyAttributeValue("RetentionStandardRatioTolerance",
                    GlobalizedPropertyAttributeType.DisplayName),
                RetentionStandardRatioTolerance.ToString());
        }

        #endregion

        #region IHashable

        /// <summary>
        /// Adds the serialized data to the hash unless all values are at their defaults.
        /// </summary>
        /// <param name="writer">The hash writer.</param>
        public void AddToHash(IHashWriter writer)
        {
            // Default data adds nothing, so a component whose values here are all default hashes
            // like one that has none. Otherwise the whole object is serialized to XML under
            // s_HashWriterTag and that text is hashed, so any change in what is serialized changes
            // the hash.
            if (!IsDefault)
            {
                var cw = new CmDataWriter();
                cw.Target.WriteObject(s_HashWriterTag, this);
                writer.WriteString(cw.XmlDocument.OuterXml);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Created on the first subscribe or unsubscribe through the PropertyChangeManager
        /// property.
        /// </summary>
        private PropertyChangeManager m_PropertyChangeManager;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept by the manager rather than in a plain delegate field, and they are
            // registered without a context.
            add { PropertyChangeManager.AddWithoutContext(value); }
            remove { PropertyChangeManager.Remove(value); }
        }

        private PropertyChangeManager PropertyChangeManager
        {
            get
            {
                if (m_PropertyChangeManager == null)
                {
                    m_PropertyChangeManager = new PropertyChangeManager();
                }

                return m_PropertyChangeManager;
            }
        }

        /// <summary>
        /// Raises PropertyChanged through the manager, with this object as the sender.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangeManager.RaiseEvent(propertyName, this);
        }

        #endregion
    }
}
