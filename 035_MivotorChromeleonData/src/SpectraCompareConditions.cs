/*
 * Holds the settings for comparing spectra: a match criterion, a spectrum derivative choice, a
 * wavelength range, and a flag saying whether that range is restricted. The class also keeps the
 * flag and the range consistent with each other. Constructors and ApplyParent resolve the range's
 * type definition from a component list's field collection or a processing method's global fields,
 * and use defaults when the parent is null. Change events relayed by the
 * PropertyEventNotificationHelper arrive in OnEventNotificationHelper_PropertyChanged, which
 * derives RestrictWavelengthRange from the range. The RestrictWavelengthRange setter, in turn, may
 * reset the range; m_HandlePropertyWavelengthRangeChangedEvent stops the two from feeding back
 * into each other. Serialization, formatted output, hashing and CompareSpectraCompareConditions
 * read the same values.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data {
    /// <summary>
    /// Represents the conditions for a Spectra compare.
    /// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[GlobalizedTypeAttribute(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	public class SpectraCompareConditions : ISpectraCompareConditions, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable, IHashable, ICmExtensibleDataObject {
        #region Constants

        /// <summary>
        /// Type name passed to GetChromelType together with a property name to look up the type
        /// definition of the wavelength range.
        /// </summary>
        internal const string TypeWavelengthRange = "TypeWavelengthRange";

		/// <summary>
		/// The name of the <see cref="WavelengthRange"/> property.
		/// </summary>
		public const string PropertyWavelengthRange = "WavelengthRange";
		/// <summary>
		/// The name of the <see cref="MatchCriterion"/> property.
		/// </summary>
		public const string PropertyMatchCriterion = "MatchCriterion";
		/// <summary>
		/// The name of the <see cref="SpectrumDerivative"/> property.
		/// </summary>
		public const string PropertySpectrumDerivative = "SpectrumDerivative";
		/// <summary>
		/// The name of the <see cref="RestrictWavelengthRange"/> property.
		/// </summary>
		public const string PropertyRestrictWavelengthRange = "RestrictWavelengthRange";

        /// <summary>
        /// Name looked up in both the discrete minimum and the discrete maximum values of the range
        /// type; a range whose two bounds both equal these entries is treated as unrestricted.
        /// </summary>
        internal const string DiscreteValueAuto = "Auto";
        #endregion Constants

        #region Fields

        /// <summary>
        /// Written through the data contract under the public property name, whereas the wavelength
        /// range is written by WriteTo and read by ReadFrom.
        /// </summary>
        [CmDataMember(MemberName = PropertyRestrictWavelengthRange)]
        private bool m_RestrictWavelengthRange = false;
		/// <summary>
		/// The protected parameterless constructor leaves this null; the public constructors and
		/// the copy constructor assign it, and ReadFrom replaces it with the deserialized instance.
		/// </summary>
		private NumericRange m_WavelengthRange;
		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "This protected field is part of an important API.")]
		protected Dictionary<string, IType> m_TypeDefinitionCollection;

		/// <summary>
		/// Backing delegate for the PropertyChanged event, which is exposed through explicit add
		/// and remove accessors.
		/// </summary>
		private event PropertyChangedEventHandler m_PropertyChanged;

        /// <summary>
        /// Starts as Relative and is serialized through the adapter, which wraps the enum value.
        /// </summary>
        [CmDataMember(MemberName = PropertyMatchCriterion)]
        private EnumSerializationAdapter<SpectraMatchCriterion> m_MatchCriterion = new EnumSerializationAdapter<SpectraMatchCriterion>(SpectraMatchCriterion.Relative);

		[CmDataMember(MemberName = PropertySpectrumDerivative)]
		private EnumSerializationAdapter<SpectrumDerivative> m_SpectrumDerivative = new EnumSerializationAdapter<SpectrumDerivative>(SpectrumDerivative.None);

        /// <summary>
        /// Created with this instance as its owner; every PropertyChanged it raises goes to
        /// OnEventNotificationHelper_PropertyChanged, which re-raises it to this object's
        /// subscribers.
        /// </summary>
        private PropertyEventNotificationHelper m_EventNotificationHelper;
        /// <summary>
        /// Only used to read LoadDataMode; the copy constructor does not copy it, so a copy reports
        /// LoadDataMode as false until ApplyParent sets a parent.
        /// </summary>
        private IProcessingMethod m_ProcessingMethod;

        /// <summary>
        /// Cleared while this class itself changes the range or its type, so the resulting range
        /// events do not recompute RestrictWavelengthRange; always restored in a finally block.
        /// </summary>
        private bool m_HandlePropertyWavelengthRangeChangedEvent = true;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only wires the helper; callers must create m_WavelengthRange and then call
        /// HookEventNotifications themselves, as the public constructors do.
        /// </summary>
        protected SpectraCompareConditions() {
			m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
			m_EventNotificationHelper.PropertyChanged += OnEventNotificationHelper_PropertyChanged;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectraCompareConditions"/> class with the specified <see cref="IComponentList"/>.
        /// </summary>
        /// <param name="componentList">The component list whose spectra compare condition type settings are to be used for the spectra compare conditions to be created. If <b>null</b>, default spectra compare condition type settings are used.</param>
        public SpectraCompareConditions(IComponentList componentList)
            : this() {
            // Without a component list the range type is looked up under the plain property name.
            // With one, a longer property name is used and the list's parent becomes the
            // processing method consulted for LoadDataMode.
            string wavelengthRangeProperty = PropertyWavelengthRange;
            IFieldCollection parentGlobalFields = null;
            if (componentList != null) {
				parentGlobalFields = componentList.FieldCollection;
				wavelengthRangeProperty = "ReferenceSpectrumSettings_SpectraMatchConditions_WavelengthRange";
                m_ProcessingMethod = componentList.Parent;
            }
			var wavelengthRangeType = ProcessingMethod.GetChromelType(wavelengthRangeProperty, TypeWavelengthRange, parentGlobalFields, SpectraCompareDefaults.Instance, false) as ITypeNumericRange;
			m_WavelengthRange = new NumericRange(wavelengthRangeType);
			// The range starts at the default bounds of its resolved type.
			m_WavelengthRange.SetRange(wavelengthRangeType.DefaultMinimum, wavelengthRangeType.DefaultMaximum);

			// Notifications are hooked only after the range has been created and given its
			// defaults.
			m_EventNotificationHelper.HookEventNotifications();
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SpectraCompareConditions"/> class with the specified <see cref="IProcessingMethod"/>.
        /// </summary>
        /// <param name="processingMethod">The processing method whose spectra compare condition type settings are to be used for the spectra compare conditions to be created. If <b>null</b>, default spectra compare condition type settings are used.</param>
        public SpectraCompareConditions(IProcessingMethod processingMethod)
            : this() {
            IFieldCollection parentGlobalFields = null;

            if (processingMethod != null) {
                parentGlobalFields = processingMethod.GlobalFields;
            }
            m_ProcessingMethod = processingMethod;

            var wavelengthRangeType = ProcessingMethod.GetChromelType(PropertyWavelengthRange, TypeWavelengthRange, parentGlobalFields, SpectraCompareDefaults.Instance, false) as ITypeNumericRange;
            m_WavelengthRange = new NumericRange(wavelengthRangeType);
            m_WavelengthRange.SetRange(wavelengthRangeType.DefaultMinimum, wavelengthRangeType.DefaultMaximum);

            m_EventNotificationHelper.HookEventNotifications();
        }

        /// <summary>
        /// The four values are assigned to fields directly, bypassing the setters, so no events
        /// fire and no Auto reset happens. The range is cloned so the two instances never share one
        /// NumericRange.
        /// </summary>
        internal SpectraCompareConditions(SpectraCompareConditions other) {
			m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
			m_EventNotificationHelper.PropertyChanged += OnEventNotificationHelper_PropertyChanged;

			m_MatchCriterion.Value = other.MatchCriterion;
			m_SpectrumDerivative.Value = other.SpectrumDerivative;
			m_WavelengthRange = other.m_WavelengthRange.Clone() as NumericRange;
			m_RestrictWavelengthRange = other.RestrictWavelengthRange;


			m_EventNotificationHelper.HookEventNotifications();
		}
		#endregion Constructors

		#region PublicProperties

		internal PropertyEventNotificationHelper EventNotificationHelper {
			get { return m_EventNotificationHelper; }
        }
        /// <summary>
        /// False when there is no processing method; otherwise forwards LoadDataMode of the parent,
        /// which must be the concrete ProcessingMethod class for the as-cast to yield an object.
        /// </summary>
        private bool LoadDataMode {
            get {
                if (m_ProcessingMethod == null) {
                    return false;
                }

                return (m_ProcessingMethod as ProcessingMethod).LoadDataMode;
            }
        }


		/// <summary>
		/// Gets or sets whether the the wavelength range search is relative to other components' wavelength, or is absolute,
		/// </summary>
		[GlobalizedProperty(ShortNameId = "SpectraCompareConditions_MatchCriterion_ShortName", DisplayNameId = "SpectraCompareConditions_MatchCriterion_DisplayName", DescriptionId = "SpectraCompareConditions_MatchCriterion_Description")]
		[Bindable(true)]
		public SpectraMatchCriterion MatchCriterion {
			get { return m_MatchCriterion.Value; }
			set {
				// An event is raised only when the value actually changes; assigning the current
				// value is silent.
				if (m_MatchCriterion.Value != value) {
					m_MatchCriterion.Value = value;
					NotifyPropertyChanged(new NoTypedValuePropertyChangedEventArgs(PropertyMatchCriterion));
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the wavelength range is restricted.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "SpectraCompareConditions_RestrictWavelengthRange_DisplayName", DescriptionId = "SpectraCompareConditions_RestrictWavelengthRange_Description", ShortNameId = "SpectraCompareConditions_RestrictWavelengthRange_ShortName")]
        [Bindable(true)]
        public bool RestrictWavelengthRange {
            get { return m_RestrictWavelengthRange; }
            // Setting the flag to false leaves the range untouched. Setting it to true outside
            // load mode, when both bounds exactly equal the Auto entries, moves the range to the
            // type defaults. Otherwise the range is kept as it is.
            set {
                if (m_RestrictWavelengthRange != value) {
                    m_RestrictWavelengthRange = value;
                    try {
                        // Suppressed so that a range change caused by the reset below is not
                        // turned back into a second RestrictWavelengthRange assignment.
                        m_HandlePropertyWavelengthRangeChangedEvent = false;
                        if (!LoadDataMode && m_RestrictWavelengthRange) {
                            var range = WavelengthRange.ChromeleonType as ITypeNumericRange;

                            var minDViMinimum = range.DiscreteMinimumValues.FindByName(DiscreteValueAuto);
                            var minDViMaximum = range.DiscreteMaximumValues.FindByName(DiscreteValueAuto);
                            // Exact equality on both bounds; if only one bound matches its Auto
                            // entry, the range is kept unchanged.
                            if (m_WavelengthRange.MinimumValue == minDViMinimum.Value && m_WavelengthRange.MaximumValue == minDViMaximum.Value) {
                                m_WavelengthRange.SetRange(range.DefaultMinimum, range.DefaultMaximum);
                            }
                        }
                        // Raised whether or not the range was reset, and while the guard flag is
                        // still cleared.
                        NotifyPropertyChanged(new NoTypedValuePropertyChangedEventArgs(PropertyRestrictWavelengthRange));
                    } finally {
                        m_HandlePropertyWavelengthRangeChangedEvent = true;
                    }
                }
            }
        }

		/// <summary>
		/// Gets or sets whether a mathematical derivation of the spectrum is used to determine the best match.
		/// </summary>
		[GlobalizedProperty(ShortNameId = "SpectraCompareConditions_SpectrumDerivative_ShortName", DisplayNameId = "SpectraCompareConditions_SpectrumDerivative_DisplayName", DescriptionId = "SpectraCompareConditions_SpectrumDerivative_Description")]
		[Bindable(true)]
		public SpectrumDerivative SpectrumDerivative {
			get { return m_SpectrumDerivative.Value; }
			set {
				if (m_SpectrumDerivative.Value != value) {
					m_SpectrumDerivative.Value = value;
					NotifyPropertyChanged(new NoTypedValuePropertyChangedEventArgs(PropertySpectrumDerivative));
				}
			}
		}

		/// <summary>
		/// Gets the restriction in nanometers that is imposed on the wavelength search range.
		/// </summary>
		/// <remarks>
		/// The spectrum must exceed this restriction only within this wavelength range. 
		/// Outside this range the spectrum may vary beyond this restriction 
		/// (for example, because of changed baseline conditions).
		/// </remarks>
		[GlobalizedProperty(ShortNameId = "SpectraCompareConditions_WavelengthRange_ShortName", DisplayNameId = "SpectraCompareConditions_WavelengthRange_DisplayName", DescriptionId = "SpectraCompareConditions_WavelengthRange_Description")]
		public NumericRange WavelengthRange {
			get { return m_WavelengthRange; }
		}

		#endregion PublicProperties

		#region Events
		/// <summary>
		/// Subscribers are stored in m_PropertyChanged and receive both this class's own
		/// notifications and the events forwarded from the helper.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged {
			add { m_PropertyChanged += value; }
			remove { m_PropertyChanged -= value; }
		}
		#endregion Events

		#region Methods

		private void NotifyPropertyChanged(string info) {
			if (m_PropertyChanged != null) {
				m_PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private void NotifyPropertyChanged(PropertyChangedEventArgs e) {
			if (m_PropertyChanged != null) {
				m_PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Every helper event is forwarded, whatever its property name. For WavelengthRange changes
		/// outside load mode, and only when not suppressed, the flag is derived from the range:
		/// both bounds at their Auto entries gives false, any other combination gives true. For
		/// example, a minimum at Auto with a different maximum gives true. A resulting
		/// RestrictWavelengthRange event is raised before the forwarded one.
		/// </summary>
		private void OnEventNotificationHelper_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName.Equals(PropertyWavelengthRange) && !LoadDataMode && m_HandlePropertyWavelengthRangeChangedEvent) {
                var range = WavelengthRange.ChromeleonType as ITypeNumericRange;

                var minDViMinimum = range.DiscreteMinimumValues.FindByName(DiscreteValueAuto);
                var minDViMaximum = range.DiscreteMaximumValues.FindByName(DiscreteValueAuto);

                if (WavelengthRange.MinimumValue == minDViMinimum.Value && WavelengthRange.MaximumValue == minDViMaximum.Value) {
                    RestrictWavelengthRange = false;
                } else {
                    RestrictWavelengthRange = true;
                }
            }
			NotifyPropertyChanged(e);
		}

		#region Save, Load & Check Validity

		/// <summary>
		/// Swaps the range to a type taken from the component list's field collection, using
		/// ComponentDefaults rather than the SpectraCompareDefaults used by the constructor. A null
		/// list keeps the previous processing method, unlike the other overload, which sets it to
		/// null.
		/// </summary>
		internal virtual void ApplyParent(IComponentList componentList, bool cloneTypes, bool checkValues) {
			var parentGlobalFields = default(IFieldCollection);
			if (componentList != null) {
				parentGlobalFields = componentList.FieldCollection;
				m_ProcessingMethod = componentList.Parent;
			}

			try {
				// Suppressed so that the type change does not recompute RestrictWavelengthRange.
				m_HandlePropertyWavelengthRangeChangedEvent = false;
				m_WavelengthRange.ChangeType(ProcessingMethod.GetChromelType("ReferenceSpectrumSettings_SpectraMatchConditions_WavelengthRange", TypeWavelengthRange, parentGlobalFields, ComponentDefaults.Instance, cloneTypes) as ITypeNumericRange, true, checkValues);
			} finally {
				m_HandlePropertyWavelengthRangeChangedEvent = true;
			}
		}

        /// <summary>
        /// There is no guard flag here, so a WavelengthRange change event raised during ChangeType
        /// goes through the derivation in OnEventNotificationHelper_PropertyChanged.
        /// </summary>
        internal virtual void ApplyParent(IProcessingMethod processingMethod, bool cloneTypes, bool checkValues) {
            IFieldCollection parentGlobalFields = null;

            if (processingMethod != null) {
                parentGlobalFields = processingMethod.GlobalFields;

            }
            m_ProcessingMethod = processingMethod;
            m_WavelengthRange.ChangeType(ProcessingMethod.GetChromelType(PropertyWavelengthRange, TypeWavelengthRange, parentGlobalFields, ComponentDefaults.Instance, cloneTypes) as ITypeNumericRange, true, checkValues);
        }

        /// <summary>
        /// Only the wavelength range is checked. The type is looked up afresh under the
        /// component-list property name, and the range is formatted with the invariant culture.
        /// That text must pass the type's Validate, whose Success is the result.
        /// </summary>
        internal virtual bool IsValid(IComponentList componentList) {
            IType type = null;
            ParseResult parseResult = null;
            IFieldCollection main = null;

            // 1. Wavelength Search Range
            if (componentList != null) {
                main = componentList.FieldCollection;
            }

            type = ProcessingMethod.GetChromelType("ReferenceSpectrumSettings_SpectraMatchConditions_WavelengthRange", TypeWavelengthRange, main, SpectraCompareDefaults.Instance, false);
            parseResult = type.Validate(m_WavelengthRange.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);

            if (!parseResult.Success) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same check as the component-list overload, but the type is resolved from the processing
        /// method's global fields under the plain property name.
        /// </summary>
        internal virtual bool IsValid(IProcessingMethod processingMethod) {
            IType type = null;
            ParseResult parseResult = null;
            IFieldCollection main = null;

            // 1. Wavelength Search Range
            if (processingMethod != null) {
                main = processingMethod.GlobalFields;
            }
            type = ProcessingMethod.GetChromelType(PropertyWavelengthRange, TypeWavelengthRange, main, SpectraCompareDefaults.Instance, false);
            parseResult = type.Validate(m_WavelengthRange.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);

            if (!parseResult.Success) {
                return false;
            }

            return true;
        }
        #endregion Save, Load & Check Validity
        #endregion Methods

        /// <summary>
        /// Both arguments must be non-null. The three scalar settings are compared first, and the
        /// range last, with compareDeep passed to TypeSystemUtilities.CompareNumericRange; any
        /// difference returns false.
        /// </summary>
        public static bool CompareSpectraCompareConditions(SpectraCompareConditions specCompareConditionsA, SpectraCompareConditions specCompareConditionsB, bool compareDeep) {
            if (specCompareConditionsA == null) { throw new ArgumentNullException("specCompareConditionsA"); }
            if (specCompareConditionsB == null) { throw new ArgumentNullException("specCompareConditionsB"); }

            if (specCompareConditionsA.MatchCriterion != specCompareConditionsB.MatchCriterion) {
                return false;
            }

            if (specCompareConditionsA.RestrictWavelengthRange != specCompareConditionsB.RestrictWavelengthRange) {
                return false;
            }

            if (specCompareConditionsA.SpectrumDerivative != specCompareConditionsB.SpectrumDerivative) {
                return false;
            }

            if (!TypeSystemUtilities.CompareNumericRange(specCompareConditionsA.WavelengthRange, specCompareConditionsB.WavelengthRange, compareDeep)) {
                return false;
            }

            return true;
        }

        #region ICmSerializable Members
        /// <summary>
        /// Built lazily on the first call of GetKnownTypes, the method named in the CmDataContract
        /// attribute, and then reused.
        /// </summary>
        private static List<Type> m_KnownTypeList = null;
        static IEnumerable<Type> GetKnownTypes() {
            if (m_KnownTypeList == null) {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericRange));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Only the range is read here; the other settings come through their data members.
        /// Notifications are unhooked before the range instance is replaced and hooked again
        /// afterwards, so the helper is attached to the new instance.
        /// </summary>
        public virtual void ReadFrom(ICmSerializationSource source) {
            m_EventNotificationHelper.UnhookEventNotifications();
            m_WavelengthRange = source.ReadKnownObject<NumericRange>(PropertyWavelengthRange, true);
            m_EventNotificationHelper.HookEventNotifications();
        }

        /// <summary>
        /// Counterpart of ReadFrom, written under the same property name.
        /// </summary>
        public virtual void WriteTo(ICmSerializationTarget target) {
            target.WriteObject(PropertyWavelengthRange, m_WavelengthRange);
        }
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion ICmSerializable

        #region ICmFormattedSerializable Members
        /// <summary>
        /// Writes one labelled line per setting for display. Each label is the localized display
        /// name from the property attributes, enum values use their localized strings, and the flag
        /// is formatted with CurrentUICulture.
        /// </summary>
        public virtual void WriteTo(ICmFormattedSerializationTarget target) {
            GlobalizedPropertyAttributeInfo info = new GlobalizedPropertyAttributeInfo(typeof(SpectraCompareConditions));

            target.WriteProperty(info.GetPropertyAttributeValue(PropertyMatchCriterion, GlobalizedPropertyAttributeType.DisplayName),
                MatchCriterion.ToLocalizedString());

            target.WriteProperty(info.GetPropertyAttributeValue(PropertyRestrictWavelengthRange, GlobalizedPropertyAttributeType.DisplayName),
                RestrictWavelengthRange.ToString(CultureInfo.CurrentUICulture));

            target.WriteProperty(info.GetPropertyAttributeValue(PropertySpectrumDerivative, GlobalizedPropertyAttributeType.DisplayName),
                SpectrumDerivative.ToLocalizedString());

            target.WriteProperty(info.GetPropertyAttributeValue(PropertyWavelengthRange, GlobalizedPropertyAttributeType.DisplayName),
                WavelengthRange.ToString());
        }
        #endregion ICmFormattedSerializable Members

        #region IHashable Members
        /// <summary>
        /// Writes the settings in a fixed order, and the range contributes only its two bounds, not
        /// its type. Reordering these calls changes every resulting hash.
        /// </summary>
        public virtual void AddToHash(IHashWriter writer) {
            writer.WriteEnum(MatchCriterion);
            writer.WriteBool(RestrictWavelengthRange);
            writer.WriteEnum(SpectrumDerivative);
            writer.WriteDouble(WavelengthRange.MinimumValue);
            writer.WriteDouble(WavelengthRange.MaximumValue);
        }
        #endregion IHashable Members
    }
}
