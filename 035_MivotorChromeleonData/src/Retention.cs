using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Holds the expected retention time of a component, either absolute, relative to a reference
    /// component, or derived from a retention time standard injection. While an edit is open, reads
    /// and writes go to m_Backup.
    /// </summary>
    [KnownType(typeof(NumericValue))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [DataContract(Namespace = "http://schemas.example/namespaces/chromeleon")]
    public class Retention : IRetention, IValue, INotifyPropertyChanged, IComparable, IEditableObject,
        IUpdatableObject, ICmSerializable, IHashable
    {
        #region Fields

        [DataMember]
        private NumericValue m_Time;

        /// <summary>
        /// This field is just for keeping compatibility with the 6.8 sdk.
        /// It should not be used to store any data!
        /// </summary>
        [DataMember]
        [CmDataMember(MemberName = "FormatInfo")]
        private FormatInfo m_FormatInfo = new NumericFormatInfo();

        [CmDataMember(MemberName = "Interpretation")]
        private EnumSerializationAdapter<RetentionInterpretation> m_Interpretation =
            new EnumSerializationAdapter<RetentionInterpretation>(RetentionInterpretation.Absolute);

        [DataMember]
        [CmDataMember(MemberName = "IsReferenceComponent")]
        private bool m_IsReferenceComponent;

        /// <summary>
        /// Only m_ReferenceComponentCopiedId is persisted; this object reference is rebuilt from
        /// it.
        /// </summary>
        private IComponent m_ReferenceComponent;
        private Guid? m_ReferenceComponentCopiedId = null;

        [DataMember]
        [CmDataMember(MemberName = "ReadOnly")]
        private bool m_ReadOnly;

        private IComponent m_Parent;

        private Retention m_Backup;
        private bool m_Editing;
        private bool m_Updating;
        private GenericChromeleonType<Retention> m_ChromelType;

        // The prefix for interpresetation mode retention result string output
        private static readonly string s_RetentionTimeStandardModeIdentifer = @"(R)";
        private static readonly string s_RatioUnit = "[%]";

        /// <summary>
        /// Notify the whole collection that some changes have happened.
        /// </summary>
        private event PropertyChangedEventHandler m_PropertyChanged;

        private PropertyEventNotificationHelper m_EventNotificationHelper;

        /// <summary>
        /// These cache the last standard-mode result together with the inputs it was computed from.
        /// </summary>
        private double? m_ComputedRetentionStandardTime;
        private double m_ComputedRetentionStandardAreaRatio;
        private double m_ComputedRetentionStandardRatioTolerance;
        private IInjection m_DefaultRetentionStandard;

        /// <summary>
        /// While false, BindingValue notifications are suppressed so that a compound change can
        /// raise a single one at its end.
        /// </summary>
        private bool m_FireNotifyBindingValueChangedEvent = true;
        #endregion

        #region Attributes

        /// <summary> The reference component separator; simply a '@'.</summary>
        private const string ReferenceComponentSeparator = "@";

        /// <summary>Serialization attribute for the m_Interpretation field.</summary>
        public const string PropertyInterpretation = "Interpretation";
        public const string PropertyReferenceComponent = "ReferenceComponent";
        public const string PropertyIsReferenceComponent = "IsReferenceComponent";
        public const string PropertyTime = "Time";
        public const string PropertyBindingValue = "BindingValue";
        #endregion

        #region Constructors

        #region Public

        /// <summary>Creates a Retention>.</summary>
        public Retention(IComponent parent)
            : this(parent, null)
        {
        }

        #endregion

        #region Internal

        internal Retention(IComponent parent, IFieldCollection fieldCollection)
            : this()
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            // Use the parent's IFieldCollection.
            if (parent.Parent != null)
            {
                // The field collection of the parent's component table overrides the argument.
                fieldCollection = parent.Parent.FieldCollection;
            }

            m_Parent = parent;
            m_Time = new NumericValue(ProcessingMethod.GetChromelType("Retention", "Retention.Time.Absolute", fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric);
            m_EventNotificationHelper.HookEventNotifications();
        }

        internal Retention(Retention other, IComponent parent)
            : this()
        {
            // Values are read through the properties, so cloning an object in the middle of an
            // edit copies the pending values. Only the reference's copied id is taken; the
            // component itself is resolved later by ApplyParentList. The standard-mode cache
            // starts empty.
            m_Time = other.Time.Clone() as NumericValue;
            m_Interpretation.Value = other.Interpretation;
            m_IsReferenceComponent = other.IsReferenceComponent;
            m_ReadOnly = other.ReadOnly;
            m_FormatInfo = other.m_FormatInfo.Clone() as FormatInfo;
            m_ReferenceComponentCopiedId = other.m_ReferenceComponentCopiedId;
            m_Parent = parent;
            m_EventNotificationHelper.HookEventNotifications();
        }

        #endregion

        #region Private

        /// <summary>Initializes a new instance of the <see cref="Retention"/> class.</summary>
        private Retention()
        {
            // The helper relays PropertyChanged from hooked members such as m_Time through
            // OnEventNotificationHelper_PropertyChanged.
            m_ChromelType = new GenericChromeleonType<Retention>(this, true, false);
            m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
            m_EventNotificationHelper.PropertyChanged +=
                OnEventNotificationHelper_PropertyChanged;
        }

        #endregion

        #endregion

        #region Properties

        #region public

        /// <summary>
        /// The uninterpreted value of the retention time slot.
        /// See <see cref="Interpretation"/> for details.
        /// </summary>
        ///
        /// <value>The time.</value>
        public NumericValue Time
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.Time;
                }
                return m_Time;
            }
        }

        /// <summary>
        /// The absolute retention in min.
        /// Depending on the interpretation, this be computed out of the relative time
        /// In the case of absolute time, this returns just the absolute time.
        /// </summary>
        ///
        /// <value>The absolute retention time.</value>
        public double? AbsoluteRetentionTime
        {
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
                Justification = "In the TimeStandard case newValue must be " +
                "disposed explicitly because the value is overwritten and the compiler cannot automaticaly find " +
                "out that Dispose was called.")]

            get
            {
                if (m_Editing)
                {
                    return m_Backup.AbsoluteRetentionTimeInternal;
                }

                return AbsoluteRetentionTimeInternal;
            }
        }

        /// <summary>
        /// The absolute retention in min. Depending on the interpretation, this be computed out of the relative time
        /// In the case of absolute time, this returns just the absolute time.
        /// </summary>
        ///
        /// <value>The absolute retention time.</value>
        private double? AbsoluteRetentionTimeInternal
        {
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
                Justification = "The newValue must be" +
                "disposed explicitly because the value is overwritten and the compiler cannot automatically find" +
                " out that Dispose() was called.")]

            get
            {
                switch (m_Interpretation.Value)
                {
                    case RetentionInterpretation.Absolute:
                        return m_Time.Value;
                    case RetentionInterpretation.TimeDistance:
                        double? newValue = null;
                        IRetention parentRetention = null;
                        // Both relative modes return null when there is no reference component,
                        // when it has lost its reference flag, or when either time is empty.
                        if (m_ReferenceComponent == null)
                        {
                            return newValue;
                        }
                        // There is a slight chance that the reference component cannot be found because the
                        // actual file of the reference component cannot be found. If so, it will be replaced
                        // by a place holder. The place holder is not a component but a dumb version of the
                        // reference component with default settings.
                        parentRetention = m_ReferenceComponent.Retention;
                        if (!parentRetention.IsReferenceComponent)
                        {
                            return newValue;
                        }
                        if (m_Time.Value != null && parentRetention.Time.Value != null)
                        {
                            // The time distance is stored in the relative time member.
                            newValue = parentRetention.Time.Value.Value + m_Time.Value.Value;
                        }
                        return newValue;
                    case RetentionInterpretation.TimeRatio:
                        double? value = null;
                        IRetention parentRetention4Ratio = null;
                        if (m_ReferenceComponent == null)
                        {
                            return value;
                        }
                        // There is a slight chance that the reference component cannot be found because the
                        // actual file of the reference component cannot be found. If so, it will be replaced
                        // by a place holder. The place holder is not a component but a dumb version of the
                        // reference component with default settings.
                        parentRetention4Ratio = m_ReferenceComponent.Retention;
                        if (!parentRetention4Ratio.IsReferenceComponent)
                        {
                            return value;
                        }
                        if (m_Time.Value != null && parentRetention4Ratio.Time.Value != null)
                        {
                            // The stored value is a percentage of the reference time, for example
                            // 4.0 min * 150 / 100 = 6.0 min.
                            value = parentRetention4Ratio.Time.Value.Value * m_Time.Value.Value / 100;
                        }
                        return value;
                    // The time standard mode requires some extra computation
                    case RetentionInterpretation.RetentionTimeStandard:
                        // Read preview retention time of the entry which was specified in the "Previous Entry" column
                        if (RetentionTimeStandardHelper.IsGuid(Parent.Name))
                        {
                            return GetAbsoluteRetentionTimeFromActualParent();
                        }

                        // Get the injection that is defined to be the Retention Time Standard.
                        var retentionTimeStandard = GetDefaultRetentionTimeStandard();
                        if (ComputeRetentionStandardTimeRequired(retentionTimeStandard))
                        {
                            // Perform the computation
                            m_ComputedRetentionStandardTime =
                                ComputeRetentionStandardTime(retentionTimeStandard);
                        }
                        return m_ComputedRetentionStandardTime;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The interpretation of the retention time slot.
        /// </summary>
        ///
        /// <value>The interpretation.</value>
        [Bindable(true)]
        public RetentionInterpretation Interpretation
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.Interpretation;
                }

                return m_Interpretation.Value;
            }

            set
            {
                if (m_Editing)
                {
                    m_Backup.Interpretation = value;
                    return;
                }

                if (value != m_Interpretation.Value)
                {
                    bool original = m_FireNotifyBindingValueChangedEvent;
                    try
                    {
                        m_FireNotifyBindingValueChangedEvent = false;
                        IComponent refComponent = null;
                        IFieldCollection fieldCollection = null;
                        if (m_Parent != null && m_Parent.Parent != null)
                        {
                            fieldCollection = m_Parent.Parent.FieldCollection;
                        }
                        // When time is accepted while the data is loaded, the work with it
                        // is not required because it will be set with "hard" assignment
                        if (!LoadDataMode)
                        {
                            if (value != RetentionInterpretation.Absolute && IsReferenceComponent)
                            {
                                // A reference component must stay absolute.
                                throw new ArgumentException(Resources.ReferenceComponentAndInvalidTimeInterpretation);
                            }
                            // Switching to Absolute drops any reference and its copied id.
                            if (value == RetentionInterpretation.Absolute && ReferenceComponent != null)
                            {
                                UnhookReferenceComponentEventNotification();
                                m_ReferenceComponent = null;
                                m_ReferenceComponentCopiedId = null;
                                NotifyPropertyChanged(PropertyReferenceComponent);
                            }

                            if (value == RetentionInterpretation.TimeDistance ||
                                value == RetentionInterpretation.TimeRatio)
                            {
                                // If there is no reference component, then
                                switch (ReferenceComponent)
                                {
                                    case null:
                                        {
                                            if (m_Parent == null)
                                            {
                                                throw new ArgumentException(
                                                    string.Format(CultureInfo.CurrentCulture,
                                                    Resources.MissingParent, "retention time", "component"));
                                            }
                                            if (m_Parent.Parent == null)
                                            {
                                                throw new ArgumentException(
                                                    string.Format(CultureInfo.CurrentCulture,
                                                    Resources.MissingParent, "retention time", "component table"));
                                            }
                                            // When no reference is set, the first available one is
                                            // chosen. The parent and its table are required for
                                            // that search.
                                            IList<IComponent> components = GetAvailableReferenceComponents();
                                            if (components.Count > 0)
                                            {
                                                refComponent = components[0];
                                            }
                                            else
                                            {
                                                throw new InvalidOperationException(Resources.NoReferenceComponentAvailable);
                                            }
                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                        }
                        // The interpretation must be stored before the reference is assigned
                        // below, because the ReferenceComponent setter rejects any reference while
                        // the interpretation is still Absolute.
                        m_Interpretation.Value = value;
                        if (refComponent != null)
                        {
                            ReferenceComponent = refComponent;
                        }

                        // The old value is cloned before m_Time is replaced, because the
                        // replacement drops the previous instance.
                        NumericValue oldTime = m_Time.Clone() as NumericValue;
                        if (value == RetentionInterpretation.Absolute)
                        {
                            m_EventNotificationHelper.UnhookEventNotification(m_Time);
                            m_Time = new NumericValue(ProcessingMethod.GetChromelType("Retention",
                                "Retention.Time.Absolute", fieldCollection, ComponentDefaults.Instance, false)
                                as ITypeNumeric);
                            m_EventNotificationHelper.HookEventNotification(PropertyTime, m_Time);
                        }
                        else if (value == RetentionInterpretation.TimeDistance)
                        {
                            m_EventNotificationHelper.UnhookEventNotification(m_Time);
                            m_Time = new NumericValue(ProcessingMethod.GetChromelType("Retention",
                                "Retention.Time.TimeDistance", fieldCollection, ComponentDefaults.Instance, false)
                                as ITypeNumeric);
                            m_EventNotificationHelper.HookEventNotification(PropertyTime, m_Time);
                        }
                        else if (value == RetentionInterpretation.TimeRatio)
                        {
                            m_EventNotificationHelper.UnhookEventNotification(m_Time);
                            m_Time = new NumericValue(ProcessingMethod.GetChromelType("Retention",
                                "Retention.Time.TimeRatio", fieldCollection, ComponentDefaults.Instance, false)
                                as ITypeNumeric);
                            m_EventNotificationHelper.HookEventNotification(PropertyTime, m_Time);
                        }
                        else if (value == RetentionInterpretation.RetentionTimeStandard)
                        {
                            m_EventNotificationHelper.UnhookEventNotification(m_Time);
                            m_Time = new NumericValue(ProcessingMethod.
                                GetChromelType("Retention",
                                               "Retention.Time.RetentionTimeStandard", fieldCollection,
                                               ComponentDefaults.
                                                   Instance, false) as ITypeNumeric);
                            m_EventNotificationHelper.HookEventNotification(PropertyTime, m_Time);
                        }

                        if (((value == RetentionInterpretation.TimeDistance) ||
                            value == RetentionInterpretation.TimeRatio) ||
                            value == RetentionInterpretation.RetentionTimeStandard)
                        {
                            // Relative and standard modes disallow a null time (see
                            // AllowNullValue), so an empty value is filled with the type's
                            // default.
                            if (!Time.Value.HasValue)
                            {
                                ITypeNumeric numericType = m_Time.ChromeleonType as ITypeNumeric;
                                m_Time.Value = numericType.Default;
                            }
                        }

                        // If the previous value is valid text for the new type, the number is
                        // carried over. Otherwise the new type's default (relative modes) or its
                        // initial value stays.
                        if (m_Time.Validate(oldTime.ToString()).Success)
                        {
                            m_Time.Value = oldTime.Value;
                        }

                        NotifyPropertyChanged(PropertyInterpretation);

                        // The flag is restored before the final notification so that this single
                        // BindingValue event goes out. The finally block only restores it when an
                        // exception skipped this line.
                        m_FireNotifyBindingValueChangedEvent = original;

                        NotifyPropertyChanged(PropertyBindingValue);
                    }
                    finally
                    {
                        m_FireNotifyBindingValueChangedEvent = original;
                    }

                }
            }
        }

        [Browsable(false)]
        public IComponent ReferenceComponent
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.ReferenceComponent;
                }

                return m_ReferenceComponent;
            }

            set
            {
                if (m_Editing)
                {
                    m_Backup.ReferenceComponent = value;
                    return;
                }

                if (value != m_ReferenceComponent)
                {
                    bool original = m_FireNotifyBindingValueChangedEvent;

                    try
                    {
                        // We are going to notify later
                        m_FireNotifyBindingValueChangedEvent = false;
                        // When reference component is accepted while the data is loaded, the details of reference component at changing
                        // its time interpretation will also be loaded from file and the formal check of this action probably will
                        // declare this as time by some referecence component, so the whole load will be completed unsuccessfully with the exception
                        // From the other hand, the work with time interpretations can be don eafterwards instead
                        if (!LoadDataMode)
                        {
                            if (value != null)
                            {
                                if (m_Parent == null)
                                {
                                    throw new ArgumentException(
                                        string.Format(CultureInfo.CurrentCulture,
                                        Resources.MissingParent, "retention time", "component"));
                                }
                                if (m_Parent.Parent == null)
                                {
                                    throw new ArgumentException(
                                        string.Format(CultureInfo.CurrentCulture,
                                        Resources.MissingParent, "retention time", "component table"));
                                }
                                // A reference component cannot itself point at another reference
                                // component.
                                if (IsReferenceComponent)
                                {
                                    throw new ArgumentException(
                                        "A reference component cannot be " +
                                        "associated with another reference component");
                                }
                                // Only components in the same table with the reference flag set,
                                // on the same channel or on "All_Channels", are accepted.
                                if (!GetAvailableReferenceComponents().Contains(value))
                                {
                                    throw new ArgumentException(
                                        string.Format(CultureInfo.CurrentCulture, Resources.ReferenceComponentNotFound,
                                         value.Name));
                                }
                            }
                            // An absolute interpretation cannot take a reference. Callers must
                            // switch to a relative mode first.
                            if (Interpretation == RetentionInterpretation.Absolute && value != null)
                            {
                                throw new ArgumentException(
                                    "The interpretation is absolute time, so it cannot be " +
                                    "associated with a reference component");
                            }
                        }
                        // The old reference is unhooked before reassignment, so its name changes
                        // no longer raise BindingValue here.
                        UnhookReferenceComponentEventNotification();
                        m_ReferenceComponent = value;
                        HookReferenceComponentEventNotification();
                        if (value == null)
                        {
                            // Clearing the reference re-enters the Interpretation setter. That
                            // replaces m_Time with an absolute-typed value. Because
                            // m_ReferenceComponent is already null, the reference-drop branch
                            // there does not run again.
                            Interpretation = RetentionInterpretation.Absolute;
                            m_ReferenceComponentCopiedId = null;
                        }
                        else
                        {
                            // The copied id is what gets persisted and re-resolved by
                            // ApplyParentList; the component object itself is not.
                            m_ReferenceComponentCopiedId = value.CopiedId;
                        }
                        NotifyPropertyChanged(PropertyReferenceComponent);

                        m_FireNotifyBindingValueChangedEvent = original;

                        NotifyPropertyChanged(PropertyBindingValue);
                    }
                    finally
                    {
                        m_FireNotifyBindingValueChangedEvent = original;
                    }
                }
            }
        }
        /// <summary>The identifies this component as the reference component.</summary>
        ///
        /// <value>true if this instance is reference component, otherwise false.</value>
        [Bindable(true)]
        public bool IsReferenceComponent
        {
            get
            {
                if (m_Editing)
                {
                    return m_Backup.IsReferenceComponent;
                }

                return m_IsReferenceComponent;
            }
            set
            {
                if (m_Editing)
                {
                    m_Backup.IsReferenceComponent = value;
                    return;
                }
                if (value != m_IsReferenceComponent)
                {
                    bool original = m_FireNotifyBindingValueChangedEvent;
                    try
                    {
                        m_FireNotifyBindingValueChangedEvent = false;
                        // First check whether another component is using this as a reference component
                        // but not during data load, because this does not require processing when the file is loaded
                        // and, on the other hand, can abort the load on the detection og inconsistent time settings of the components
                        if (!LoadDataMode)
                        {
                            if (!value && m_Parent != null && m_Parent.Parent != null)
                            {
                                foreach (IComponent referringComponent in m_Parent.Parent)
                                {
                                    // Clearing the flag is refused while another component in the
                                    // table still uses this one as its reference. The component
                                    // itself is skipped.
                                    if (referringComponent.Retention.ReferenceComponent == Parent && referringComponent != Parent)
                                    {
                                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                                            ProcessingMethodResources.Retention_ErrorSetIsReferenceComponent,
                                            referringComponent.Name.ToString()));
                                    }
                                }
                            }
                        }

                        m_IsReferenceComponent = value;
                        if (value)
                        {
                            // Becoming a reference component forces Absolute. Through the
                            // Interpretation setter this also drops this component's own
                            // reference.
                            Interpretation = RetentionInterpretation.Absolute;
                        }
                        // Don't set the reference component to null when setting the component to be a reference component.
                        // Another component may be using this component as it's reference component
                        NotifyPropertyChanged(PropertyIsReferenceComponent);

                        m_FireNotifyBindingValueChangedEvent = original;

                        NotifyPropertyChanged(PropertyBindingValue);
                    }
                    finally
                    {
                        m_FireNotifyBindingValueChangedEvent = original;
                    }
                }
            }
        }

        /// <summary>Gets the parent.</summary>
        [Browsable(false)]
        public IComponent Parent
        {
            get
            {
                return m_Parent;
            }
            internal set
            {
                // Assigning the same instance does nothing. A new parent re-applies its table's
                // types without cloning them and with value checks.
                if (!ReferenceEquals(value, m_Parent))
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    m_Parent = value;
                    if (value != null && value.Parent != null)
                    {
                        ApplyParentList(value.Parent, false, true);
                    }
                }
            }
        }

        #endregion

        #region internal

        internal Guid? ReferenceComponentId
        {
            get
            {
                return m_ReferenceComponentCopiedId;
            }
        }

        /// <summary>
        /// When the application is started, the data can be initiated as an empty structure
        /// which is set or changed during connecting to the server and loading the data from
        /// the file.
        /// <para>It helps to avoid heavy data computation while this initial setting is processed
        /// and after the supplementary information becomes available.</para>
        /// </summary>
        private bool LoadDataMode
        {
            get
            {
                // When the data objects are read from the file,  the LoadDataMode
                // flag is set on making the Retention structure which is then applied to the retention structures
                // of the compounds
                // Make sure that the checking stops on finding the processing method or some its dependency.
                return m_Updating || (Parent != null && Parent.Parent != null &&
                    ((ComponentList)Parent.Parent).Parent != null &&
                    ((ProcessingMethod)((ComponentList)Parent.Parent).Parent).LoadDataMode);
            }
        }

        #endregion

        #region private static

        private static ITypeNumeric DefaultRtsTypeDef
        {
            get
            {
                IType timeStandardType =
                    ComponentDefaults.Instance.FieldTypes["Retention"]["Retention.Time.RetentionTimeStandard"];
                ITypeNumeric timeStandardTypeNumeric = timeStandardType as ITypeNumeric;
                return timeStandardTypeNumeric;
            }
        }

        #endregion

        #endregion

        #region Public methods

        /// <summary>Clones this retention.</summary>
        public Retention Clone()
        {
            // The clone keeps the same parent component.
            return new Retention(this, Parent);
        }

        #region protected

        /// <summary>Registers the event for reference component for notifications.</summary>
        private void HookReferenceComponentEventNotification()
        {
            if (m_ReferenceComponent != null)
            {
                m_ReferenceComponent.PropertyChanged +=
                    OnReferenceComponent_PropertyChanged;
            }
        }

        /// <summary>Unregisters the event for the reference component.</summary>
        private void UnhookReferenceComponentEventNotification()
        {
            if (m_ReferenceComponent != null)
            {
                m_ReferenceComponent.PropertyChanged -=
                    OnReferenceComponent_PropertyChanged;
            }
        }

        #endregion

        /// <summary>
        /// Gets all components in the component table that can be used as a reference
        /// component (have the IsReferenceComponent flag set to true)
        /// </summary>
        /// <returns></returns>
        public IList<IComponent> GetAvailableReferenceComponents()
        {
            IList<IComponent> result = new List<IComponent>();
            // m_Parent is dereferenced here, so it must be non-null.
            if (m_Parent.Parent == null)
            {
                return result;
            }

            // Add all reference components into result -> ref components from other channels but with 'All_Channels'
            foreach (IComponent c in m_Parent.Parent)
            {
                // The component itself is excluded. A candidate must have the reference flag and
                // either share this component's channel or be on "All_Channels".
                if ((c != m_Parent) && (c.Retention.IsReferenceComponent))
                {
                    if ((c.Channel.Value.Equals(m_Parent.Channel.Value)) ||
                        (c.Channel.Value.Equals("All_Channels")))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        #region Parsing/Validation

        /// <summary>Tries to parse a text into a retention time.</summary>
        ///
        /// <param name="text">The text to parse.</param>
        /// <param name="result">
        /// If this method succeeds, this contains the parsed result. Otherwise it contains a
        /// partially (maybe 0) parsed value that may or may not have meaning.
        /// </param>
        /// <param name="formatInfo">Information describing the format.</param>
        ///
        /// <returns>The parse result.</returns>
        private ParseResult TryParse(string text, out object result, FormatInfo formatInfo)
        {
            // Creating the scratch object throws ArgumentNullException when this retention has no
            // parent.
            Retention retTime = new Retention(m_Parent);
            // The scratch retention copies the reference flag so its setters apply the same
            // checks. For a reference component, text with an '@' clause ends in the
            // ArgumentException from the Interpretation setter rather than in a failed
            // ParseResult.
            retTime.IsReferenceComponent = IsReferenceComponent;
            IComponent componentAtClause = null;
            // result stays null on every failure path. It is set only once parsing has succeeded.
            result = null;

            IFieldCollection fieldCollection = null;
            if (m_Parent != null && m_Parent.Parent != null)
            {
                // For a newly created component the parent does not yet has Component Table as parent
                // because it was not yet added to it
                fieldCollection = m_Parent.Parent.FieldCollection;
            }

            // Parse the text representation of the retention, any statements like "cmpname @ 3.4 (R) [min]" are checked
            // as to whether the component was named in the "@" clause refers to a valid component in the method.
            text = text.Trim();

            // Cover empty string for nonempty time. Good for removing a reference component in GUI component table view.
            if (text.Length == 0)
            {
                // Empty or blank text is accepted and yields an empty time. When applied through
                // Update it also clears the reference.
                retTime.Time.Value = null;
                result = retTime;
                return new ParseResult(ParseError.NoError, string.Empty);
            }

            // Retention Time Standard mode result string. eg: (R) 12.21 [%]
            if (text.StartsWith(s_RetentionTimeStandardModeIdentifer, StringComparison.InvariantCultureIgnoreCase))
            {
                return ParseRetentionTimeStandardFormat(retTime, text, formatInfo, out result);
            }

            // Force all text to lower case for raw processing.
            text = text.ToLower(CultureInfo.CurrentCulture);

            int substringStartIndex, substringEndIndex;
            if (text.Contains(ReferenceComponentSeparator))
            {
                if (m_Parent.Parent == null)
                {
                    return new ParseResult(ParseError.OtherError, "Component has no parent");
                }

                // The text before the '@' is an optional component name.
                // If specified, we can check if the component exists.
                // If it does, we have a reference to that component and to an absolute time.
                int rcsIndex = text.IndexOf(ReferenceComponentSeparator);
                substringStartIndex = rcsIndex + 1;
                string firstSubstring = text.Substring(0, rcsIndex).Trim();
                IList<IComponent> availableRefComponents = GetAvailableReferenceComponents();
                foreach (IComponent possibleReferenceComponent in availableRefComponents)
                {
                    if (firstSubstring.Equals(possibleReferenceComponent.Name.Value, StringComparison.InvariantCultureIgnoreCase))
                    {

                        componentAtClause = possibleReferenceComponent;
                        break;
                    }
                }

                if (componentAtClause == null)
                {
                    return new ParseResult(ParseError.NonNumericError,
                        string.Format(CultureInfo.CurrentCulture,
                       Resources.ReferenceComponentNotFound, string.Empty));
                }

                ITypeNumeric relativeTimeNumericType =
                    ProcessingMethod.GetChromelType("Retention",
                                                    "Retention.Time.TimeDistance",
                                                    fieldCollection,
                                                    ComponentDefaults.
                                                        Instance, false) as ITypeNumeric;

                ITypeNumeric relativeTimeRatioNumericType =
                    ProcessingMethod.GetChromelType("Retention",
                                                    "Retention.Time.TimeRatio",
                                                    fieldCollection,
                                                    ComponentDefaults.
                                                        Instance, false) as ITypeNumeric;

                int indexOfLBracket = text.IndexOf("[");
                int indexOfRBracket = text.IndexOf("]");

                if (indexOfLBracket == -1 || indexOfRBracket == -1)
                {
                    return new ParseResult(ParseError.NonNumericError,
                                                 Resources.InvalidRetentionTimeUnit);
                }

                substringEndIndex = indexOfLBracket;

                string unit = text.Substring(indexOfLBracket + 1,
                    indexOfRBracket - indexOfLBracket - 1);

                // The bracketed unit selects the mode: the distance type's default unit means
                // TimeDistance, and the ratio type's default unit means TimeRatio. Any other unit
                // is rejected.
                if (unit.Equals(relativeTimeNumericType.DefaultUnit, StringComparison.InvariantCultureIgnoreCase))
                {
                    // On the scratch object, switching to a relative mode first picks the first
                    // available reference component. It cannot throw for lack of one, since
                    // componentAtClause came from that same list. The named component then
                    // replaces it.
                    retTime.Interpretation = RetentionInterpretation.TimeDistance;
                }
                else if (unit.Equals(relativeTimeRatioNumericType.DefaultUnit, StringComparison.InvariantCultureIgnoreCase))
                {
                    retTime.Interpretation = RetentionInterpretation.TimeRatio;
                }
                else
                {
                    return new ParseResult(ParseError.NonNumericError, Resources.InvalidRetentionTimeUnit);
                }

                retTime.ReferenceComponent = componentAtClause;
            }
            else
            {
                substringStartIndex = 0;
                substringEndIndex = text.Length;
            }

            // The retention time part.
            string retentionTimeText = text.Substring(substringStartIndex,
                substringEndIndex - substringStartIndex);

            ITypeNumeric timeType = retTime.Time.ChromeleonType as ITypeNumeric;

            double? newValue;
            ParseResult r = timeType.TryParse(retentionTimeText, out newValue, formatInfo,
                AllowNullValue);
            if (!r.Success)
            {
                return r;
            }

            retTime.Time.Value = newValue;

            // A reference clause must carry a number; an empty time is rejected even where the
            // type would accept null.
            if ((retTime.Time.Value == null) && (componentAtClause != null))
            {
                // there is a component reference, but this extra bit of time was zero. this is disallowed
                return new ParseResult(ParseError.NonNumericError,
                       Resources.WrongRetentionTimeValue);
            }

            result = retTime;

            return r;
        }

        #endregion

        /// <summary>
        /// Converts an absolute retention time into the time of the current interpretation.
        /// </summary>
        /// <returns></returns>
        public double? GetRelativeRetentionTime(double absTime)
        {
            if (m_Editing)
            {
                return m_Backup.GetRelativeRetentionTime(absTime);
            }

            switch (m_Interpretation.Value)
            {
                case RetentionInterpretation.Absolute:
                    return absTime;
                case RetentionInterpretation.TimeDistance:
                    double? newValue = null;
                    IRetention parentRetention = null;
                    if (m_ReferenceComponent == null)
                    {
                        return newValue;
                    }
                    // There is a slight  chance that the reference component cannot be found because the
                    // actual file of the reference component cannot be found. If so, it will be replaced
                    // by a place holder. The place holder is not a component but a dumb version of the
                    // reference component with default settings.
                    parentRetention = m_ReferenceComponent.Retention;
                    if (!parentRetention.IsReferenceComponent)
                    {
                        return newValue;
                    }
                    if (parentRetention.Time.Value != null)
                    {
                        // Convert the absolute relative time to td
                        newValue = absTime - parentRetention.Time.Value.Value;
                    }
                    return newValue;
                case RetentionInterpretation.TimeRatio:
                    double? value = null;
                    IRetention parentRetention4Ratio = null;
                    if (m_ReferenceComponent == null)
                    {
                        return value;
                    }
                    // There is a slight  chance that the reference component cannot be found because the
                    // actual file of the reference component cannot be found. If so, it will be replaced
                    // by a place holder. The place holder is not a component but a dumb version of the
                    // reference component with default settings.
                    parentRetention4Ratio = m_ReferenceComponent.Retention;
                    if (!parentRetention4Ratio.IsReferenceComponent)
                    {
                        return value;
                    }
                    if (parentRetention4Ratio.Time.Value != null)
                    {
                        // 0.0 cannot be used as a divider.
                        if (parentRetention4Ratio.Time.Value.Value != 0.0)
                        {
                            // Convert the absolute relative time to RT%
                            value = absTime * 100 / parentRetention4Ratio.Time.Value.Value;
                        }
                        else
                        {
                            // A zero reference time yields 0 instead of dividing by zero.
                            value = 0;
                        }
                    }
                    return value;
                case RetentionInterpretation.RetentionTimeStandard:
                    // A standard-mode time has no relative form computed from an absolute time, so
                    // the result is null.
                    return null;
                default:
                    return null;
            }
        }
        #region Internal methods

        /// <summary>Applies the parent list def to this Retention.</summary>
        ///
        /// <param name="list">The list.</param>
        internal void ApplyParentList(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            IFieldCollection fieldCollection = null;
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }

            IComponentList componentList = list as IComponentList;
            if (componentList != null)
            {
                // Without a copied id nothing can be resolved, so the reference is dropped and
                // only the relative modes fall back to Absolute. The fields are set directly, so
                // no notifications are raised and m_Time is not swapped; its type is changed below
                // instead.
                if (m_ReferenceComponentCopiedId.HasValue == false)
                {
                    m_ReferenceComponent = null;
                    if (Interpretation != RetentionInterpretation.Absolute
                        && Interpretation != RetentionInterpretation.RetentionTimeStandard)
                    {
                        m_Interpretation.Value = RetentionInterpretation.Absolute;
                    }
                }
                else
                {
                    // Reference components are matched by CopiedId and never by object identity.
                    // This is what lets a copied or loaded table re-point to its own components.
                    foreach (IComponent component in componentList)
                    {
                        if (component.CopiedId == m_ReferenceComponentCopiedId.Value)
                        {
                            UnhookReferenceComponentEventNotification();
                            m_ReferenceComponent = component;
                            HookReferenceComponentEventNotification();
                            break;
                        }
                    }

                    if (m_ReferenceComponent == null)
                    {
                        m_ReferenceComponentCopiedId = null;
                        // set Parent component type to Absolute if there was no compatible reference was found.
                        if (Interpretation != RetentionInterpretation.Absolute)
                        {
                            m_Interpretation.Value = RetentionInterpretation.Absolute;
                        }
                    }
                }
            }

            if (Interpretation == RetentionInterpretation.Absolute)
            {
                m_Time.ChangeType(ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.Absolute", fieldCollection,
                    ComponentDefaults.Instance, cloneTypes), true, checkValues);
            }
            else if (Interpretation == RetentionInterpretation.TimeDistance)
            {
                m_Time.ChangeType(ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.TimeDistance", fieldCollection,
                    ComponentDefaults.Instance, cloneTypes), true, checkValues);
            }
            else if (Interpretation == RetentionInterpretation.TimeRatio)
            {
                m_Time.ChangeType(ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.TimeRatio", fieldCollection,
                    ComponentDefaults.Instance, cloneTypes), true, checkValues);
            }
            else if (Interpretation == RetentionInterpretation.RetentionTimeStandard)
            {
                m_Time.ChangeType(ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.RetentionTimeStandard", fieldCollection,
                    ComponentDefaults.Instance, cloneTypes), true, checkValues);
            }
        }

        /// <summary>
        /// Tells whether this Retention is valid for the specified parent list.
        /// </summary>
        ///
        /// <param name="list">The list.</param>
        ///
        /// <returns>true if valid, false if not.</returns>
        internal bool IsValid(IPeakIdentificationList list)
        {
            // DTS 7135 -- data is loaded and empty field types where recieved
            if (Component.IsInLoadDataMode(list))
            {
                // During load the field types may still be empty, so every value counts as valid.
                return true;
            }

            IFieldCollection fieldCollection = null;
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }

            ParseResult result = null;
            IType type = null;
            if (Interpretation == RetentionInterpretation.Absolute)
            {
                type = ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.Absolute", fieldCollection,
                    ComponentDefaults.Instance, false);
            }
            else if (Interpretation == RetentionInterpretation.TimeDistance)
            {
                type = ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.TimeDistance", fieldCollection,
                    ComponentDefaults.Instance, false);
            }
            else if (Interpretation == RetentionInterpretation.TimeRatio)
            {
                type = ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.TimeRatio", fieldCollection,
                    ComponentDefaults.Instance, false);
            }
            else if (Interpretation == RetentionInterpretation.RetentionTimeStandard)
            {
                type = ProcessingMethod.GetChromelType("Retention",
                    "Retention.Time.RetentionTimeStandard", fieldCollection,
                    ComponentDefaults.Instance, false);
            }
            if (type == null)
            {
                // An interpretation without a type definition counts as invalid.
                return false;
            }
            // Validation uses the invariant culture, so the result does not depend on the current
            // UI culture.
            result = type.Validate(m_Time.ToString(FormatInfo.InvariantCultureFormat),
                                   FormatInfo.InvariantCultureFormat, AllowNullValue);
            if (!result.Success)
            {
                return false;
            }

            return true;
        }

        private IInjection GetDefaultRetentionTimeStandard()
        {
            if (Parent == null)
            {
                return null;
            }

            var compList = Parent.Parent as IComponentList;
            if (compList == null)
            {
                return null;
            }

            var procMethod = compList.Parent;
            if (procMethod == null)
            {
                return null;
            }


            var seq = procMethod.Parent as ISequence;
            if (seq == null)
            {
                return null;
            }


            var injectionList = seq.Injections;
            if (injectionList == null)
            {
                return null;
            }

            // The first injection in sequence order that uses this processing method and has a
            // valid standard status is chosen. Any missing link in the chain yields null.
            var injection = injectionList.FirstOrDefault<IInjection>(
                       inj => inj.ProcessingMethod == procMethod && RetentionTimeStandardHelper.GetRetentionTimeStandardStatus(inj) == RetentionTimeStandardStatus.Valid);
            if (injection == null)
            {
                return null;
            }

            return injection;
        }

        private double? ComputeRetentionStandardTime(IInjection retentionTimeStandard)
        {
            if (retentionTimeStandard == null) { return null; }
            ISignal retentionTimeStandardSignal = null;
            // A named channel selects the signal with that name, ignoring case. An empty channel
            // or "All_Channels" takes the first evaluated signal.
            if (!string.IsNullOrEmpty(Parent.Channel.Value) && Parent.Channel.Value != "All_Channels")
            {
                retentionTimeStandardSignal = retentionTimeStandard.Signals.FirstOrDefault<ISignal>(
                    item => string.Equals(item.Name, (string)Parent.Channel, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                retentionTimeStandardSignal = retentionTimeStandard.Signals.
                     FirstOrDefault<ISignal>(item => item.Metadata.IsEvaluated);
            }

            var calcRtInCurRts = retentionTimeStandardSignal == null || retentionTimeStandardSignal.Chromatogram == null ? null : RetentionTimeStandardHelper.GetExpectedRetentionTime(retentionTimeStandardSignal.Chromatogram.Peaks, Parent);
            // The cache keys are stored only on success. On a null result
            // m_ComputedRetentionStandardTime is set to null, so the next read recomputes.
            if (calcRtInCurRts != null && Parent != null)
            {
                m_ComputedRetentionStandardAreaRatio = (double)m_Time;
                m_ComputedRetentionStandardRatioTolerance = (double)Parent.RetentionStandardRatioTolerance;
                m_DefaultRetentionStandard = retentionTimeStandard;
            }

            return calcRtInCurRts;
        }

        /// <summary>
        /// Checks whether the computation has to be performed again. This is the case when one
        /// of the settings for the retention time has changed.
        /// </summary>
        /// <returns>True if the computation has to be performed.</returns>
        private bool ComputeRetentionStandardTimeRequired(IInjection defaultRetentionTimeStandard)
        {
            // The cached time is reused only while the stored ratio equals m_Time, the stored
            // tolerance equals the parent's tolerance, and the same injection instance is the
            // standard. Changing the ratio from 12.2 to 12.3, for example, forces a recomputation
            // on the next read.
            return
                // Compute only if there is no value
                !m_ComputedRetentionStandardTime.HasValue ||
                // or relative area ratio differs
                !m_ComputedRetentionStandardAreaRatio.EpsilonEquals((double)m_Time)
                // or the time expectancy tolerance differs
                || !m_ComputedRetentionStandardRatioTolerance.EpsilonEquals((double)Parent.RetentionStandardRatioTolerance)
                // or a new rt-standard injection was selected   
                || !(ReferenceEquals(m_DefaultRetentionStandard, defaultRetentionTimeStandard));
        }

        /// <summary>
        /// Analyses string with retention time standard format for being comliant for chromeleon-specific syntax
        /// and performed the real parsing on succesfull result.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private ParseResult ParseRetentionTimeStandardFormat(IRetention retTime, string text, FormatInfo formatInfo, out object result)
        {
            // This check throws ParseException instead of returning a failed result, so Validate
            // and TryParse can throw on "(R)" text.
            AssurePreviousRetentionNotUsed();
            result = null;

            // e.g ( R ) 123 [ % ]
            Match match = Regex.Match(text, @"^\(R\)(\s*[0-9]*\.?[0-9]*\s*)\[%\]$", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // Specific extraction
                string retTimeGroup = match.Groups[1].Value;
                // The interpretation is set before parsing so that retTime.Time carries the
                // standard-mode type used by TryParse below.
                retTime.Interpretation = RetentionInterpretation.RetentionTimeStandard;

                // Try to parse retention time
                double? newValue;
                ITypeNumeric timeType = retTime.Time.ChromeleonType as ITypeNumeric;
                // Null is not allowed in standard mode.
                ParseResult r = timeType.TryParse(retTimeGroup, out newValue, formatInfo,
                    false);
                if (!r.Success)
                {
                    return r;
                }

                // Parsing succesful - get computed relative time from rts (Evaluated channel)
                retTime.Time.Value = newValue;

                retTime.Interpretation = RetentionInterpretation.RetentionTimeStandard;
                result = retTime;
                return r;
            }

            return new ParseResult(ParseError.NonNumericError,
                                   string.Format(CultureInfo.CurrentCulture,
                                                 Resources.InvalidRetentionTimeStandardFormat,
                                                 s_RetentionTimeStandardModeIdentifer, @"[%]"));
        }

        /// <summary>
        /// Asserts that the "Previous Entry" column is not used in the parent component list.
        /// </summary>
        private void AssurePreviousRetentionNotUsed()
        {
            // Prevent "previous entries" for use with retention time standards entries
            if (Parent != null && RetentionTimeStandardHelper.IsGuid(Parent.Name) == false)
            {
                var parentCompList = Parent.Parent as IComponentList;
                if (RetentionTimeStandardHelper.IsPreviousRetentionUsed(parentCompList))
                {
                    throw new ParseException(new ParseResult(ParseError.OtherError,
                        ProcessingMethodResources.PreviousRetentionInUse_RetentionStandardNotAllowed));
                }
            }
        }

        /// <summary>
        /// Do a search in the sibling components(parent's parent) for same retention time ( references )
        /// and return its absolute retention time instead of doing a RT-Standard calculation. 
        /// </summary>
        /// <returns></returns>
        private double? GetAbsoluteRetentionTimeFromActualParent()
        {
            if (Parent == null)
            {
                // A missing parent or list yields 0, while no matching sibling yields null.
                return 0;
            }
            var compList = Parent.Parent as ComponentList;
            if (compList == null)
            {
                return 0;
            }

            // The first sibling in standard mode, not itself named by a GUID, whose stored ratio
            // is epsilon-equal to this one supplies the time.
            var spottedComponent = compList.FirstOrDefault(item =>
                   !RetentionTimeStandardHelper.IsGuid(item.Name) &&
                   item.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard &&
                   item.Retention.Time.Value.Value.EpsilonEquals((double)m_Time));

            if (spottedComponent != null && spottedComponent.Retention.AbsoluteRetentionTime != null)
            {

                return spottedComponent.Retention.AbsoluteRetentionTime.Value;
            }
            return null;
        }


        #region object overrides

        /// <summary>Converts the value of this instance to its equivalent string representation.</summary>
        ///
        /// <returns>The string representation of the value of this instance.</returns>
        public override string ToString()
        {
            return ToString(DefaultFormatInfo);
        }

        /// <summary>Sets or returns a string with the same format as in <see cref="ToString"/></summary>
        ///
        /// <value>A string with the same format as in <see cref="ToString()"/></value>
        [Bindable(true)]
        public string BindingValue
        {
            get
            {
                return ToString();
            }
            set
            {
                // Throws ParseException on text that cannot be parsed.
                Parse(value, DefaultFormatInfo);
            }
        }

        #endregion

        #endregion

        #endregion

        #region IRetention members

        /// <summary>
        /// Transforms a text representation into a retention time. Throws an exception if
        /// the string could not be parsed.
        /// <para>
        ///   The allowed text formats are:
        /// </para>
        /// <list>
        /// <item>nototime</item>
        /// <item>6.89 [min], without the reference name clause, if the interpretation is time.</item>
        /// <item>Trough @ 6.88 [min] interpreted as a time distance.</item>
        /// <item>Trough @ 87.3 [RT%] interpreted as a relative time ratio.</item>
        /// </list>
        /// A valid time is non negative (e.g 'min', 'RT%') as
        /// the time distance from reference to component. Whiteout trailing zero doubles only.
        /// <para>The units may be localized.</para>
        /// </summary>
        /// <param name="text">The string to parse.</param>
        /// <param name="formatInfo">Information describing the format to expect for parsing.</param>
        public void Parse(string text, FormatInfo formatInfo)
        {
            // The parsed scratch object is applied through Update, so the whole result is copied
            // in one step with a single notification.
            object refComponent = null;
            ParseResult result = TryParse(text, out refComponent, formatInfo);
            if (!result.Success)
            {
                throw new ParseException(result);
            }
            ((IUpdatableObject)this).Update(refComponent);
        }

        /// <summary>
        /// Transforms a text representation into a retention time. Throws an exception if
        /// the string could not be parsed.
        /// <para>
        ///   The allowed text formats are:
        /// </para>
        /// <list>
        /// <item>nototime</item>
        /// <item>6.89 [min], without the reference name clause, if the interpretation is time.</item>
        /// <item>Trough @ 6.88 [min] interpreted as a time distance.</item>
        /// <item>Trough @ 87.3 [RT%] interpreted as a relative time ratio.</item>
        /// </list>
        /// A valid time is non negative (e.g 'min', 'RT%') as
        /// the time distance from reference to component. Whiteout trailing zero doubles only.
        /// <para>The units may be localized.</para>
        /// </summary>
        /// <param name="text">The string to parse.</param>
        public void Parse(string text)
        {
            Parse(text, m_FormatInfo);
        }

        /// <summary>Gets or sets a value indicating whether the value is only readable.</summary>
        ///
        /// <value>true if data is read only, false if not.</value>
        public bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }
            set
            {
                m_ReadOnly = value;
            }
        }



        /// <summary>
        /// Gets value indicating whether null(missing) values are allowed for the 
        /// time value.
        /// </summary>
        public bool AllowNullValue
        {
            get
            {
                // Currently, only interpretation of type Absolute allows empty values
                if (Interpretation == RetentionInterpretation.Absolute)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A format used to convert the retention parameter into a string representation
        /// i.e. by <see cref="IType.ToString(FormatInfo)"/> methods.
        /// </summary>
        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        public FormatInfo DefaultFormatInfo
        {
            set
            {
                m_FormatInfo = value;
            }
            get
            {
                return m_FormatInfo;
            }
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation
        /// using the specified format.
        /// </summary>
        ///
        /// <param name="formatInfo">Information describing the format to use.</param>
        ///
        /// <returns>
        /// The string representation of the value of this instance as specified by format.
        /// </returns>
        public string ToString(FormatInfo formatInfo)
        {
            if (formatInfo == null)
            {
                throw new ArgumentNullException("formatInfo");
            }

            StringBuilder stringBuilder = new StringBuilder();

            // Retention Time Standard mode string output
            if (Interpretation == RetentionInterpretation.RetentionTimeStandard)
            {
                stringBuilder.Append(s_RetentionTimeStandardModeIdentifer);
                stringBuilder.Append(" ");
                // The time added without unit. The unit is defined via s_RatioUnit.
                NumericFormatInfo newFormatInfo = formatInfo.Clone() as NumericFormatInfo;
                // Standard mode prints the number without units and appends "[%]" itself, giving
                // for example "(R) 12.21 [%]". formatInfo must be a NumericFormatInfo, or the
                // clone is null and this line throws.
                newFormatInfo.UseUnits = false;
                stringBuilder.Append(Time.ToString(newFormatInfo));
                stringBuilder.Append(" ");
                stringBuilder.Append(s_RatioUnit);
            }
            else if (ReferenceComponent != null)
            {
                // Reference form: "Name @ 6.88 [min]". Units are forced on so that TryParse can
                // tell distance from ratio by the unit.
                stringBuilder.Append(ReferenceComponent.Name.ToString(formatInfo));
                stringBuilder.Append(" ");
                stringBuilder.Append(ReferenceComponentSeparator);
                stringBuilder.Append(" ");
                NumericFormatInfo newFormatInfo = formatInfo.Clone() as NumericFormatInfo;
                newFormatInfo.UseUnits = true;
                stringBuilder.Append(Time.ToString(newFormatInfo));
            }
            else
            {
                stringBuilder.Append(Time.ToString(formatInfo));
            }

            return stringBuilder.ToString();
        }

        /// <summary>Determines if a text is a valid string retention for this datatype.</summary>
        ///
        /// <param name="text">The text.</param>
        ///
        /// <returns>The parse result.</returns>
        public ParseResult Validate(string text)
        {
            object refComponent = null;
            return TryParse(text, out refComponent, DefaultFormatInfo);
        }

        /// <summary>
        /// Gets the Chromeleon type associated with this data type.
        /// </summary>
        public IType ChromeleonType
        {
            get
            {
                return m_ChromelType;
            }
        }

        #endregion

        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        ///
        /// <exception cref="ArgumentNullException">The given object is null.</exception>
        /// <exception cref="ArgumentException">The given object is not a retention time.</exception>
        ///
        /// <param name="obj">
        /// An object to compare to this one.
        /// </param>
        ///
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return
        /// value has the following meanings:-1 This object is earlier than "assert:other"; 0
        /// This object is equal to "assert:other" or both are null; 1 This object is later
        /// than "assert:other".
        /// </returns>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            Retention retTime = obj as Retention;
            if (retTime == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    Resources.InvalidIValue, obj.GetType().ToString()));
            }

            double? myAbsoluteTime = AbsoluteRetentionTime;
            double? otherAbsoluteTime = retTime.AbsoluteRetentionTime;

            // The null is less than all values of the retention time slot. The null means often
            // that there is no peak so peak cannot be found.
            if (myAbsoluteTime == otherAbsoluteTime)
            {
                return 0;
            }

            // A null absolute time sorts after every non-null time. Comparing null with 3.0
            // returns 1, and comparing 3.0 with null returns -1.
            if (myAbsoluteTime == null && otherAbsoluteTime != null)
            {
                return 1;
            }
            if (myAbsoluteTime != null && otherAbsoluteTime == null)
            {
                return -1;
            }

            if (myAbsoluteTime < otherAbsoluteTime)
            {
                return -1;
            }

            return 1;
        }

        #region INotifyPropertyChanged implementation

        /// <summary>Event queue for all listeners interested in PropertyChanged events.</summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // While editing, handlers are attached to or removed from this object, as outside an
            // edit.
            add
            {
                m_PropertyChanged += value;
            }
            remove
            {
                m_PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        ///
        /// <param name="info">The prop name.</param>
        private void NotifyPropertyChanged(string info)
        {
            if (this.m_PropertyChanged != null)
            {
                // BindingValue is held back while the flag is false; every other property name is
                // always forwarded.
                if (info != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent)
                {
                    this.m_PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        ///
        /// <param name="e">The event arguments.</param>
        private void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.m_PropertyChanged != null)
            {
                if (e.PropertyName != PropertyBindingValue || m_FireNotifyBindingValueChangedEvent)
                {
                    this.m_PropertyChanged(this, e);
                }
            }
        }

        #endregion

        #region Static methods

        /// <summary>Compares two retentions.</summary>
        ///
        /// <exception cref="ArgumentNullException">
        /// An exception is thrown when one of the arguments is null;
        /// </exception>
        ///
        /// <param name="retentionA">First retention.</param>
        /// <param name="retentionB">Second retention.</param>
        /// <param name="compareParent">
        /// Compares retentions that have different parent components if false, otherwise
        /// returns false.
        /// </param>
        /// <param name="compareDeep">Specifies whether to compare deep.</param>
        ///
        /// <returns>
        /// true if the given retentions are equal, false if they are not.
        /// </returns>
        public static bool CompareRetention(Retention retentionA, Retention retentionB,
            bool compareParent, bool compareDeep)
        {
            if (retentionA == null)
            {
                throw new ArgumentNullException("retentionA");
            }

            if (retentionB == null)
            {
                throw new ArgumentNullException("retentionB");
            }

            if ((compareParent == true) && (retentionA.Parent != retentionB.Parent))
            {
                return false;
            }

            // References are compared by copied id, so two retentions in different tables pointing
            // at components with the same copied id count as equal.
            if (retentionA.m_ReferenceComponentCopiedId != retentionB.m_ReferenceComponentCopiedId)
            {
                return false;
            }

            if ((retentionA.Interpretation != retentionB.Interpretation) ||
                (retentionA.IsReferenceComponent != retentionB.IsReferenceComponent) ||
                (retentionA.ReadOnly != retentionB.ReadOnly) ||
                (!TypeSystemUtilities.CompareNumericValue(retentionA.Time, retentionB.Time, compareDeep)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true if <param name="field"/> contains a retention time standard type defintion that differs from the default one
        /// </summary>
        internal static bool RtsTypeDefChanged(IField field)
        {
            if (!field.TypeDefinitionCollection.ContainsKey("Retention.Time.RetentionTimeStandard"))
            {
                // Field does not contains any type definition - no need to modify it
                return false;
            }

            // Try to cast to numeric + ignore change if
            ITypeNumeric oldType = field.TypeDefinitionCollection["Retention.Time.RetentionTimeStandard"] as ITypeNumeric;
            // Returns false when the stored standard-mode type equals the default from
            // ComponentDefaults.
            if (DefaultRtsTypeDef.Equals(oldType))
            {
                return false;
            }

            // Dirty mapping detected
            return true;
        }

        /// <summary>
        /// Returns clone of field without RTS type defintion.
        /// </summary>
        internal static IField CloneFieldWithoutRstTypeDefinition(IField field)
        {
            // Make filtered clone of original type definition (filter on RstTypeDef)
            Dictionary<string, IType> newTypeDefs =
                field.TypeDefinitionCollection.Where(item => item.Key != "Retention.Time.RetentionTimeStandard")
                .ToDictionary(item => item.Key, item => item.Value);
            // Load new field
            IField newField = new Field(field.MappingName,
                                                field.ShortName,
                                                field.LongName,
                                                newTypeDefs);
            return newField;
        }
        #endregion

        #region IEditableObject Members

        /// <summary> Begins an edit on an object.</summary>
        public void BeginEdit()
        {
            // EditCom simulation
            if (!m_Editing)
            {
                // A repeated BeginEdit is ignored, so nested edits share one backup. The backup
                // gets the same parent and a copy of the current values.
                m_Backup = new Retention(Parent);
                ((IUpdatableObject)m_Backup).Update(this);
                m_Editing = true;
            }
        }

        /// <summary>Discards changes since the last <see cref="BeginEdit"/> call.</summary>
        public void CancelEdit()
        {
            m_Editing = false;
            // m_Editing is already false here, so Time resolves to m_Time and not to the backup's
            // value.
            Time.CancelEdit();
            m_Backup = null;
        }

        /// <summary>Pushes changes since the last <see cref="BeginEdit"/> call into the underlying object.</summary>
        public void EndEdit()
        {
            if (m_Editing)
            {
                // The flag is cleared before Update, so the setters act on this object instead of
                // forwarding into m_Backup.
                m_Editing = false;
                Time.EndEdit();
                ((IUpdatableObject)this).Update(m_Backup);
            }
        }
        #endregion

        #region IUpdatableObject Members

        void IUpdatableObject.Update(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            Retention retentionValue = value as Retention;
            if (retentionValue == null)
            {
                throw new ArgumentException(Resources.InvalidIValue);
            }

            // assign parent if necessary
            if (retentionValue.Parent == null && Parent != null)
            {
                retentionValue.Parent = Parent;
            }

            try
            {
                m_FireNotifyBindingValueChangedEvent = false;
                m_Updating = true;
                // Update runs with m_Updating set, so LoadDataMode is true and the cross-component
                // checks in the setters are skipped. Time is assigned after Interpretation because
                // changing the interpretation replaces m_Time with a fresh value of the new type.
                // The reference component comes last because assigning null forces Absolute.
                IsReferenceComponent = retentionValue.IsReferenceComponent;
                Interpretation = retentionValue.Interpretation;
                Time.Value = retentionValue.Time.Value;
                ReferenceComponent = retentionValue.ReferenceComponent;
            }
            finally
            {
                // The finally block always sends exactly one BindingValue notification, even when
                // a setter threw part way through.
                m_FireNotifyBindingValueChangedEvent = true;
                m_Updating = false;
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }
        #endregion

        private static List<Type> m_KnownTypeList;

        private static IEnumerable<Type> GetKnownTypes()
        {
            // The CmDataContract attribute names this method in a string, so a rename must be made
            // in both places.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(NumericValue));
                m_KnownTypeList.Add(typeof(NumericFormatInfo));
            }

            return m_KnownTypeList;
        }

        #region ICmSerializable Members

        /// <summary>
        /// Called in response to a read operation.
        /// </summary>
        /// <param name="source"></param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // m_Time is replaced here, so notifications are unhooked from the old instance first
            // and hooked to the new one at the end.
            m_EventNotificationHelper.UnhookEventNotifications();
            m_Time = source.ReadKnownObject<NumericValue>(PropertyTime, true);

            // for legacy reasons, the reference component is written with its id
            string legacyReferenceComponent
                = source.ReadKnownObject<string>(
                Retention.PropertyReferenceComponent, true);

            Guid copiedId;
            // The Guid entry takes precedence. The legacy integer relative id is used only when no
            // Guid was written.
            if (source.ReadGuid(ReferenceComponentCopiedIdID, out copiedId, false))
            {
                m_ReferenceComponentCopiedId = copiedId;
            }
            else if (!string.IsNullOrEmpty(legacyReferenceComponent))
            {
                // Convert.ToInt32 throws FormatException or OverflowException if the legacy text
                // is not an integer in range.
                int legacyReferenceComponentIdID =
                    Convert.ToInt32(legacyReferenceComponent);
                m_ReferenceComponentCopiedId =
                    Data.Common.CopiedIdConversions.RelativeId2CopiedId(legacyReferenceComponentIdID);
            }

            m_EventNotificationHelper.HookEventNotifications();
        }

        private const string ReferenceComponentCopiedIdID = "ReferenceComponentCopiedId";

        /// <summary>
        /// Called in response to a write operation.
        /// </summary>
        /// <param name="target"></param>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(PropertyTime, m_Time);
            // for legacy reasons, the reference component is written with its id
            string legacyReferenceComponent = string.Empty;
            if (ReferenceComponent != null)
            {
                legacyReferenceComponent =
                      Convert.ToString(ReferenceComponent.RelativeId);
                // Both the legacy relative id and the Guid are written, so readers of either form
                // can resolve the reference.
                target.WriteGuid(ReferenceComponentCopiedIdID, ReferenceComponent.CopiedId);
            }
            // With no reference an empty legacy string is written, which ReadFrom treats as "no
            // legacy reference".
            target.WriteString(Retention.PropertyReferenceComponent, legacyReferenceComponent);
        }

        #endregion

        #region IHashable Members

        /// <summary>
        /// Adds data to a running hash for detecting changes
        /// </summary>
        /// <param name="writer"></param>
        public void AddToHash(IHashWriter writer)
        {
            // The hash covers every persisted setting, including the unchecked raw time and the
            // copied id of the reference.
            writer.WriteDouble(Time.UncheckedValue);
            writer.WriteEnum(Interpretation);
            writer.WriteBool(IsReferenceComponent);
            writer.WriteBool(ReadOnly);
            writer.WriteObject(DefaultFormatInfo);
            writer.WriteGuid(m_ReferenceComponentCopiedId);
        }

        #endregion

        #region protected

        /// <summary>
        /// Handles the name change events of the reference component.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Property change information.</param>
        private void OnReferenceComponent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Name is the only thing the component table displays for a reference component. So notify of binding changes if the reference component name changes.
            if ("Name".Equals(e.PropertyName))
            {
                // The display text includes the reference component's name, so a rename must
                // refresh BindingValue.
                NotifyPropertyChanged(PropertyBindingValue);
            }
        }

        #endregion

        private void OnEventNotificationHelper_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e);
        }
    }
}
