/*
 * Models one detection setting of a processing method as typed values (retention time, channel,
 * sample type, parameter value) whose types come from the parent list's field collection through
 * ProcessingMethod.GetChromelType with DetectionDefaults. The generic base owns these values,
 * forwards their change events as nested property changes, and validates, hashes and serializes
 * them; DetectionSetting adds ParameterName, which picks the type used for ParameterValue.
 * Construction first builds the values through the virtual InitializeDetectionSetting and then
 * subscribes to them. Assigning Parent validates against the new list and then retypes the values
 * through ApplyParent. ReadFrom unsubscribes, replaces and resubscribes the values, so every
 * hooked instance is the current one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base for detection settings held in a list of type T; the KnownTypes attribute names the
    /// private static GetKnownTypes method below, so that method must keep its name.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof (PropertiesDeluxeTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public abstract class DetectionSettingBase<T> : SimpleItem, IDetectionSettingBase
        where T : IDetectionSettingListBase
    {
        /// <summary>
        /// Property names used both for change notifications and as field keys passed to
        /// GetChromelType and to the field collection indexer, so renaming one changes which type
        /// is looked up.
        /// </summary>
        public const string PropertyParameterValue = "ParameterValue";
        public const string PropertyRetentionTime = "RetentionTime";
        public const string PropertySampleType = "SampleType";
        public const string PropertyChannel = "Channel";
        public const string PropertyParent = "Parent";
        /// <summary>
        /// Names of the serialized members; ReadFrom and WriteTo must use the same names for stored
        /// data to round-trip.
        /// </summary>
        private const string SerializationNameRetentionTime = "RetentionTime";
        private const string SerializationNameChannel = "Channel";
        private const string SerializationNameSampleType = "SampleType";
        private const string SerializationNameParameterValue = "ParameterValue";

        /// <summary>
        /// Pairs each subscribed value object with the outer property name used when forwarding its
        /// change events; lookups are by reference, so each instance appears at most once.
        /// </summary>
        private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

        // NumericValue
        private NumericValue m_RetentionTime;

        // StringValue
        private StringValue m_Channel;

        // NumericValue
        private NumericValue m_SampleType;

        // NumericValue
        private NumericValue m_ParameterValue;

        /// <summary>
        /// Null until the internal Parent setter assigns a list.
        /// </summary>
        private T m_Parent;

        #region Object Initialization

        /// <summary>
        /// Registers the detection and sample-type localization services on first use. A static
        /// constructor runs once per closed generic type, so the ContainsKey checks keep a second
        /// instantiation from replacing an entry that is already registered.
        /// </summary>
        static DetectionSettingBase()
        {
            if (!LocalizationServiceFactory.Instance.ContainsKey(DetectionLocalizationService.Instance.Identifier))
                LocalizationServiceFactory.Instance[DetectionLocalizationService.Instance.Identifier] =
                    DetectionLocalizationService.Instance;
            if (!LocalizationServiceFactory.Instance.ContainsKey(SampleTypeLocalizationService.Instance.Identifier))
                LocalizationServiceFactory.Instance[SampleTypeLocalizationService.Instance.Identifier] =
                    SampleTypeLocalizationService.Instance;
        }

        /// <summary>
        /// Cache filled lazily by GetKnownTypes.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// InitializeDetectionSetting is virtual, so in a DetectionSetting it runs the override,
        /// which also creates ParameterValue; subscribing afterwards covers all four values.
        /// </summary>
        protected DetectionSettingBase(IFieldCollection fieldCollection)
        {
            InitializeDetectionSetting(fieldCollection);
            HookUpEventNotifications();
        }

        /// <summary>
        /// A null field collection is passed on to GetChromelType for each value.
        /// </summary>
        protected DetectionSettingBase()
        {
            InitializeDetectionSetting(null);
            HookUpEventNotifications();
        }

        /// <summary>
        /// Copy constructor: the copy gets a new Guid but keeps the source's CopiedId and
        /// RelativeId. Parent is not copied.
        /// </summary>
        protected DetectionSettingBase(IDetectionSettingBase other) : base(Guid.NewGuid(), other.CopiedId, other.RelativeId)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            // Values are cloned so the copy does not share value objects, or their change events,
            // with the source; InitializeDetectionSetting is not called on this path.
            m_RetentionTime = other.RetentionTime.Clone() as NumericValue;
            m_Channel = other.Channel.Clone() as StringValue;
            m_SampleType = other.SampleType.Clone() as NumericValue;
            m_ParameterValue = other.ParameterValue.Clone() as NumericValue;
            HookUpEventNotifications();
        }

        protected DetectionSettingBase(Guid id, Guid copiedId, int relativeId) : base(id, copiedId, relativeId)
        {
            InitializeDetectionSetting(null);
            HookUpEventNotifications();
        }

        #endregion

        public abstract bool IsValid(IDetectionSettingListBase list);

        public abstract object Clone();

        public abstract void WriteTo(ICmFormattedSerializationTarget target);

        /// <summary>
        /// Gets or sets the parent of this  <see cref="DetectionSetting"/>.
        /// </summary>
        /// <value>The parent of this <see cref="DetectionSetting"/>.</value>
        [Browsable(false)]
        public T Parent
        {
            get { return m_Parent; }

            // Only code in this assembly can reparent a setting; assigning the same reference does
            // nothing.
            internal set
            {
                if (!ReferenceEquals(value, m_Parent))
                {
                    bool cloneTypes = false;
                    var chromelParent = value;

                    // Detaching: with no new list to validate against, the old parent is used to
                    // retype the values and cloneTypes is passed as true; otherwise the new list
                    // must pass IsValid or an ArgumentException is thrown before anything changes.
                    if (m_Parent != null && value == null)
                    {
                        chromelParent = m_Parent;
                        cloneTypes = true;
                    }
                    else if (!IsValid(chromelParent))
                    {
                        throw new ArgumentException(Resources.ParentViolation);
                    }

                    // Values are retyped before m_Parent is updated, so if ApplyParent throws, the
                    // setting keeps its previous parent.
                    ApplyParent(chromelParent, cloneTypes);

                    m_Parent = value; //update parent to new value (may be null too)
                }
            }
        }

        /// <summary>
        /// The value of the <see cref="DetectionSetting"/>'s RetentionTime property.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "DetectionSettingBase_RetentionTime_DisplayName",
            DescriptionId = "DetectionSettingBase_RetentionTime_Description",
            ShortNameId = "DetectionSettingBase_RetentionTime_ShortName")]
        [BindingImplementationType(typeof(NumericValue))]
        public INumericValue RetentionTime
        {
            get { return m_RetentionTime; }

            // The value must be a NumericValue, since the cast throws otherwise. The old instance
            // is unsubscribed before the swap so it stops forwarding events, the new one is hooked
            // under the same name, and then a change for the whole property is raised.
            set
            {
                if (!ReferenceEquals(m_RetentionTime, value))
                {
                    if (value == null)
                        throw new ArgumentNullException();

                    UnHookEventNotification(m_RetentionTime);
                    m_RetentionTime = (NumericValue) value;
                    HookUpEventNotification(m_RetentionTime, PropertyRetentionTime);
                    OnPropertyChanged(PropertyRetentionTime);
                }
            }
        }

        /// <summary>
        /// The value of the <see cref="DetectionSetting"/>'s Channel property.
        /// </summary>
        [BindingImplementationType(typeof(StringValue))]
        [GlobalizedProperty(DisplayNameId = "DetectionSettingBase_Channel_DisplayName",
            DescriptionId = "DetectionSettingBase_Channel_Description",
            ShortNameId = "DetectionSettingBase_Channel_ShortName")]
        public IStringValue Channel
        {
            // Read-only; the value object itself may still change, and those changes reach
            // listeners through PropertyValueChanged.
            get { return m_Channel; }
        }

        /// <summary>
        /// The value of the <see cref="DetectionSetting"/>'s SampleType property.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "DetectionSettingBase_SampleType_DisplayName",
            DescriptionId = "DetectionSettingBase_SampleType_Description",
            ShortNameId = "DetectionSettingBase_SampleType_ShortName")]
        [BindingImplementationType(typeof(NumericValue))]
        public INumericValue SampleType
        {
            get { return m_SampleType; }
        }

        /// <summary>
        /// The value of the <see cref="DetectionSetting"/>'s ParameterValue property.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "DetectionSettingBase_ParameterValue_DisplayName",
            DescriptionId = "DetectionSettingBase_ParameterValue_Description",
            ShortNameId = "DetectionSettingBase_ParameterValue_ShortName")]
        [BindingImplementationType(typeof(NumericValue))]
        public INumericValue ParameterValue
        {
            get { return m_ParameterValue; }

            // Same swap sequence as RetentionTime: null throws, the old instance is unhooked, the
            // new one hooked, then PropertyChanged is raised. DetectionSetting.ParameterName
            // relies on this setter to install a freshly typed value.
            set
            {
                if (!ReferenceEquals(m_ParameterValue, value))
                {
                    if (value == null)
                        throw new ArgumentNullException();

                    UnHookEventNotification(m_ParameterValue);
                    m_ParameterValue = (NumericValue) value;
                    HookUpEventNotification(m_ParameterValue, PropertyParameterValue);
                    OnPropertyChanged(PropertyParameterValue);
                }
            }
        }

        /// <summary>
        /// True only when the list exists, its Parent is a ProcessingMethod, and that method's
        /// LoadDataMode is set; a null list or any other parent gives false.
        /// </summary>
        internal static bool IsInLoadDataMode(IDetectionSettingListBase list)
        {
            if (list != null)
            {
                ProcessingMethod chromelMethod = list.Parent as ProcessingMethod;
                if (chromelMethod != null)
                    return chromelMethod.LoadDataMode;
            }

            return false;
        }

        /// <summary>
        /// What to do when applying a parent.
        /// </summary>
        protected virtual void ApplyParent(IDetectionSettingListBase list, bool cloneTypes)
        {
            // Retypes the existing value objects in place instead of replacing them, so
            // subscriptions and m_PropertyList entries stay valid. ParameterValue is not handled
            // here; DetectionSetting retypes it in its override.
            m_RetentionTime.ChangeType(
                ProcessingMethod.GetChromelType(PropertyRetentionTime, PropertyRetentionTime, list.FieldCollection,
                    DetectionDefaults.Instance, cloneTypes), true, false);
            m_Channel.ChangeType(
                ProcessingMethod.GetChromelType(PropertyChannel, PropertyChannel, list.FieldCollection,
                    DetectionDefaults.Instance, cloneTypes), true, false);
            m_SampleType.ChangeType(
                ProcessingMethod.GetChromelType(PropertySampleType, PropertySampleType, list.FieldCollection,
                    DetectionDefaults.Instance, cloneTypes), true, false);
        }

        /// <summary>
        /// Initialize all properties of the DetectionSetting.
        /// </summary>
        protected virtual void InitializeDetectionSetting(IFieldCollection fieldCollection)
        {
            // Creates new value objects typed from the field collection, or from whatever
            // GetChromelType returns for a null collection. These fields are assigned directly and
            // no change events are raised, since nothing is subscribed yet during construction.
            IType chromelType = null;

            chromelType = ProcessingMethod.GetChromelType(PropertyRetentionTime, PropertyRetentionTime, fieldCollection,
                DetectionDefaults.Instance, false);
            m_RetentionTime = new NumericValue(chromelType as ITypeNumeric);

            chromelType = ProcessingMethod.GetChromelType(PropertyChannel, PropertyChannel, fieldCollection,
                DetectionDefaults.Instance, false);
            m_Channel = new StringValue(chromelType as ITypeString);

            chromelType = ProcessingMethod.GetChromelType(PropertySampleType, PropertySampleType, fieldCollection,
                DetectionDefaults.Instance, false);
            m_SampleType = new NumericValue(chromelType as ITypeNumeric);
        }


        /// <summary>
        /// Subscribes all four values; ones that are null or already hooked are skipped by
        /// HookUpEventNotification.
        /// </summary>
        private void HookUpEventNotifications()
        {
            HookUpEventNotification(m_ParameterValue, PropertyParameterValue);
            HookUpEventNotification(m_RetentionTime, PropertyRetentionTime);
            HookUpEventNotification(m_Channel, PropertyChannel);
            HookUpEventNotification(m_SampleType, PropertySampleType);
        }

        /// <summary>
        /// The reference lookup makes repeated calls with the same instance harmless: for example,
        /// after the ParameterValue setter runs inside InitializeDetectionSetting, the later
        /// HookUpEventNotifications call finds that instance already listed and does not subscribe
        /// twice.
        /// </summary>
        protected void HookUpEventNotification(INotifyPropertyChanged property, string propertyName)
        {
            if (property != null)
            {
                if (m_PropertyList.SingleOrDefault(helper => ReferenceEquals(helper.Property, property)) == null)
                {
                    m_PropertyList.Add(new NotifyPropertyHelper(property, propertyName));
                    property.PropertyChanged += PropertyValueChanged;
                }
            }
        }

        /// <summary>
        /// Used by ReadFrom before the fields are replaced, so the old instances stop raising
        /// nested changes on this setting.
        /// </summary>
        private void UnHookEventNotifications()
        {
            UnHookEventNotification(m_ParameterValue);
            UnHookEventNotification(m_RetentionTime);
            UnHookEventNotification(m_Channel);
            UnHookEventNotification(m_SampleType);
        }

        /// <summary>
        /// Removes the bookkeeping entry if present and unsubscribes either way; removing a handler
        /// that was never added is a no-op for C# events.
        /// </summary>
        protected void UnHookEventNotification(INotifyPropertyChanged property)
        {
            if (property != null)
            {
                var helper = m_PropertyList.SingleOrDefault(h => ReferenceEquals(h.Property, property));
                if (helper != null && m_PropertyList.Contains(helper))
                    m_PropertyList.Remove(helper);

                property.PropertyChanged -= PropertyValueChanged;
            }
        }

        /// <summary>
        /// Checks Channel and SampleType against the types the list's field collection defines, or
        /// against a null collection when no list is given; the first failure returns false.
        /// </summary>
        protected bool IsValid(IDetectionSettingListBase list, IDefaultTypes defaults)
        {
            IFieldCollection fieldCollection = list != null ? list.FieldCollection : null;

            //chromel enforces these property's values to be either in the range or empty ""
            if (!IsValid(PropertyChannel, fieldCollection, defaults, m_Channel))
            {
                return false;
            }
            if (!IsValid(PropertySampleType, fieldCollection, defaults, m_SampleType))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up the type with the field name used both as key and as parameter name, then
        /// defers to the type-based check.
        /// </summary>
        private static bool IsValid(string fieldName, IFieldCollection fieldCollection, IDefaultTypes defaults,
            IValue value)
        {
            IType chromelType = ProcessingMethod.GetChromelType(fieldName, fieldName, fieldCollection, defaults, false);

            return IsValid(chromelType, value);
        }

        /// <summary>
        /// Validation works on text: the value is formatted with formatInfo, which defaults to the
        /// invariant culture, and the type parses that string back, so the check depends on the
        /// value's ToString output.
        /// </summary>
        protected static bool IsValid(IType type, IValue value, FormatInfo formatInfo = null,
            bool allowNullValue = false)
        {
            if (formatInfo == null)
                formatInfo = FormatInfo.InvariantCultureFormat;

            ParseResult result = type.Validate(value.ToString(formatInfo), formatInfo, allowNullValue);
            return result.Success;
        }

        /// <summary>
        /// Finds which hooked value raised the event and re-raises it as a
        /// NestedPropertyChangedEventArgs carrying this setting's property name plus the inner
        /// event. Events from unknown senders are ignored.
        /// </summary>
        protected void PropertyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            var property = m_PropertyList.SingleOrDefault(helper => helper.Property == sender);
            if (property != null)
                OnPropertyChanged(new NestedPropertyChangedEventArgs(property.PropertyName, sender, e));
        }

        /// <summary>
        /// Hash input order is base data, retention time, channel, sample type, parameter value;
        /// reordering these writes changes every resulting hash. Unchecked values are written, so a
        /// value that would fail validation is still hashed.
        /// </summary>
        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteDouble(m_RetentionTime.UncheckedValue);
            writer.WriteString(m_Channel.UncheckedValue);
            writer.WriteDouble(m_SampleType.UncheckedValue);
            writer.WriteDouble(m_ParameterValue.UncheckedValue);
        }

        /// <summary>
        /// Built on first call and reused afterwards; lists the concrete value types the serializer
        /// must recognise.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof (NumericValue));
                m_KnownTypeList.Add(typeof (StringValue));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Base data is read first, as WriteTo writes it first. The old value objects are unhooked
        /// before being replaced and the newly read ones are hooked afterwards, otherwise discarded
        /// objects would keep forwarding events and the new ones would forward none.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            UnHookEventNotifications();
            m_RetentionTime = source.ReadKnownObject<NumericValue>(SerializationNameRetentionTime, true);
            m_Channel = source.ReadKnownObject<StringValue>(SerializationNameChannel, true);
            m_SampleType = source.ReadKnownObject<NumericValue>(SerializationNameSampleType, true);
            m_ParameterValue = source.ReadKnownObject<NumericValue>(SerializationNameParameterValue, true);
            HookUpEventNotifications();
        }

        /// <summary>
        /// Write order and member names mirror ReadFrom.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteObject(SerializationNameRetentionTime, m_RetentionTime);
            target.WriteObject(SerializationNameChannel, m_Channel);
            target.WriteObject(SerializationNameSampleType, m_SampleType);
            target.WriteObject(SerializationNameParameterValue, m_ParameterValue);
        }

        /// <summary>
        /// Writes the value's ToString text under the field's ShortName.
        /// </summary>
        protected static void WriteFormattedFieldProperty(ICmFormattedSerializationTarget target, IField field,
            object value)
        {
            target.WriteProperty(field.ShortName, value.ToString());
        }

        /// <summary>
        /// ParameterValue is labelled with the ShortName from its GlobalizedProperty attribute on
        /// this base type, not with a field from the collection.
        /// </summary>
        protected static void WriteFormattedParameterProperty(ICmFormattedSerializationTarget target, IValue value)
        {
            var globalizedAttribute = new GlobalizedPropertyAttributeInfo(typeof (DetectionSettingBase<T>));
            target.WriteProperty(
                globalizedAttribute.GetPropertyAttributeValue(PropertyParameterValue,
                    GlobalizedPropertyAttributeType.ShortName), value.ToString());
        }
    }

    /// <summary>
    /// Concrete detection setting held in an IDetectionSettingList. It adds a ParameterName enum
    /// that chooses the type for ParameterValue, and fills in the abstract validation, cloning and
    /// formatted-output members.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [TypeConverter(typeof (PropertiesDeluxeTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public sealed class DetectionSetting : DetectionSettingBase<IDetectionSettingList>, IDetectionSetting
    {
        public const string PropertyParameterName = "ParameterName";

        /// <summary>
        /// Separate cache from the base class's, read through this class's own KnownTypes
        /// attribute.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Serialized through an adapter under the member name ParameterName. As a field
        /// initializer it runs before the base constructor, so it is already set when the base
        /// calls the overridden InitializeDetectionSetting.
        /// </summary>
        [CmDataMember(MemberName = PropertyParameterName)]
        private EnumSerializationAdapter<DetectionParameterName> m_ParameterName =
            new EnumSerializationAdapter<DetectionParameterName>();

        #region Object Initialization

        public DetectionSetting()
        {
        }

        internal DetectionSetting(IFieldCollection fieldCollection) : base(fieldCollection)
        {
        }

        /// <summary>
        /// The base copy constructor clones the four values; only the enum is copied here, so the
        /// copied ParameterValue keeps its cloned type.
        /// </summary>
        public DetectionSetting(DetectionSetting other) : base(other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            m_ParameterName.Value = other.ParameterName;
        }

        internal DetectionSetting(Guid id, Guid copiedId, int relativeId) : base(id, copiedId, relativeId)
        {
        }

        #endregion

        /// <summary>
        /// The value of the <see cref="DetectionSetting"/>'s ParameterName property.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "DetectionSetting_ParameterName_DisplayName",
            DescriptionId = "DetectionSetting_ParameterName_Description",
            ShortNameId = "DetectionSetting_ParameterName_ShortName")]
        [Bindable(true)]
        public DetectionParameterName ParameterName
        {
            get { return m_ParameterName.Value; }

            // The enum is stored first because the following lookup reads ParameterName. None
            // gives an unconstrained TypeNumeric; any other name looks up the type keyed by
            // ParameterValue and that name in the parent's field collection, or in a null
            // collection when there is no parent.
            set
            {
                if (m_ParameterName.Value != value)
                {
                    IType chromelType = null;
                    IFieldCollection fieldCollection = null;

                    m_ParameterName.Value = value;
                    if (Parent != null)
                        fieldCollection = Parent.FieldCollection;
                    if (ParameterName == DetectionParameterName.None)
                    {
                        chromelType = new TypeNumeric();
                    }
                    else
                    {
                        chromelType = ProcessingMethod.GetChromelType(PropertyParameterValue,
                            ParameterName.ToString(), fieldCollection, DetectionDefaults.Instance, false);
                    }

                    // Always installs a new empty value, so any previous parameter value is
                    // dropped. Listeners see a ParameterValue change and then a ParameterName
                    // change.
                    ParameterValue = new NumericValue(chromelType as ITypeNumeric);
                    OnPropertyChanged(PropertyParameterName);
                }
            }
        }

        /// <summary>
        /// Built once on first call and reused; lists the concrete value types the serializer must
        /// recognise for this class.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof (NumericValue));
                m_KnownTypeList.Add(typeof (StringValue));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Uses the copy constructor, so the clone has a new Guid and no Parent.
        /// </summary>
        public override object Clone()
        {
            return new DetectionSetting(this);
        }

        /// <summary>
        /// Initialize all properties of the DetectionSetting.
        /// </summary>
        protected override void InitializeDetectionSetting(IFieldCollection fieldCollection)
        {
            // Runs during base construction: the base creates the three values, then ParameterName
            // is reset to the enum default and ParameterValue is created with the type for that
            // name. Going through the ParameterValue setter here also hooks the value early, which
            // HookUpEventNotifications then skips.
            base.InitializeDetectionSetting(fieldCollection);
            IType chromelType = null;

            m_ParameterName.Value = default(DetectionParameterName);
            chromelType = ProcessingMethod.GetChromelType(PropertyParameterValue, ParameterName.ToString(),
                fieldCollection, DetectionDefaults.Instance, false);
            ParameterValue = new NumericValue(chromelType as ITypeNumeric);
        }

        /// <summary>
        /// Retypes ParameterValue in place after the base values. None uses TypeNumeric(true, true)
        /// rather than the parameterless TypeNumeric used by the ParameterName setter.
        /// </summary>
        protected override void ApplyParent(IDetectionSettingListBase list, bool cloneTypes)
        {
            base.ApplyParent(list, cloneTypes);
            if (ParameterName == DetectionParameterName.None)
            {
                (ParameterValue as NumericValue).ChangeType(new TypeNumeric(true, true), true, false);
            }
            else
                (ParameterValue as NumericValue).ChangeType(
                    ProcessingMethod.GetChromelType(PropertyParameterValue, ParameterName.ToString(),
                        list.FieldCollection, DetectionDefaults.Instance, cloneTypes), true, false);
        }

        /// <summary>
        /// Load-data mode accepts any state. Otherwise Channel and SampleType must pass the base
        /// checks, then RetentionTime, and then, unless ParameterName is None, ParameterValue
        /// against the type for its name; the first failure returns false.
        /// </summary>
        public override bool IsValid(IDetectionSettingListBase list)
        {
            if (IsInLoadDataMode(list))
            {
                return true;
            }
            if (IsValid(list, DetectionDefaults.Instance))
            {
                IFieldCollection fieldCollection = null;
                IType chromelType = null;

                if (list != null)
                    fieldCollection = list.FieldCollection;

                //chromel enforces these property's values to be either in the range or empty ""
                chromelType = ProcessingMethod.GetChromelType(PropertyRetentionTime, PropertyRetentionTime,
                    fieldCollection, DetectionDefaults.Instance, false);
                if (!IsValid(chromelType, RetentionTime))
                {
                    return false;
                }

                if (ParameterName != DetectionParameterName.None)
                {
                    chromelType = ProcessingMethod.GetChromelType(PropertyParameterValue, ParameterName.ToString(),
                        fieldCollection, DetectionDefaults.Instance, false);
                    // A clone of the invariant format is changed so that setting UseNames to false
                    // does not alter the shared InvariantCultureFormat instance. ParameterValue is
                    // then validated from its text form without names.
                    FormatInfo settings = FormatInfo.InvariantCultureFormat.Clone() as FormatInfo;
                    settings.UseNames = false;
                    if (!IsValid(chromelType, ParameterValue, settings))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Parent must be set, since field labels come from its field collection. Writes retention
        /// time, channel, sample type, the localized parameter name, and then the parameter value.
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            IFieldCollection collection = Parent.FieldCollection;
            WriteFormattedFieldProperty(target, collection[PropertyRetentionTime], RetentionTime);
            WriteFormattedFieldProperty(target, collection[PropertyChannel], Channel);
            WriteFormattedFieldProperty(target, collection[PropertySampleType], SampleType);
            WriteFormattedFieldProperty(target, collection[PropertyParameterName], ParameterName.ToLocalizedString());
            WriteFormattedParameterProperty(target, ParameterValue);
        }

        /// <summary>
        /// The enum is appended after the base values, so the hash also changes when only the
        /// parameter name differs.
        /// </summary>
        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            writer.WriteEnum(ParameterName);
        }
    }
}
