/*
 * Holds one peak identification entry: typed name, channel, comment, factor and group values,
 * integration and calibration settings, custom field values, an optional link to another item by
 * Guid, and a list of property names marked discrete. Each typed value gets its type from
 * ProcessingMethod.GetChromelType, using the field collection of the owning list, or none when
 * there is no list. Setting Parent first checks the current values with IsValid and then retypes
 * them in place through ApplyParent. HookEventNotifications subscribes to every IValue property of
 * IPeakIdentification and to the custom field collection, so OnPropertyChanged can forward inner
 * changes as nested events named after the owning property; it must run again whenever the value
 * objects are replaced, as Initialize, the copy constructor and ReadFrom do. The class also
 * provides structural comparison, XML round-tripping of single values, contract serialization, a
 * formatted export keyed by field short names, and hashing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    public abstract partial class PeakIdentification : SimpleItem, IPeakIdentification
    {
        #region constants

        /// <summary>
        /// These property name constants serve several roles at once: change-notification names,
        /// keys for ReadFrom and WriteTo, keys into the field collection, and lookup names for
        /// GetChromelType. Renaming one changes every one of those uses together.
        /// </summary>
        public const string PropertyChannel = "Channel";

        public const string PropertyComment = "Comment";

        public const string PropertyFactor = "Factor";

        public const string PropertyGroup = "Group";

        public const string PropertyName = "Name";

        public const string PropertyCalibration = "CalibrationType";

        /// <summary>
        /// The four ManualC names share the CalibrationType prefix before an underscore.
        /// IsDiscreteProperty therefore treats each of them as the CalibrationType property.
        /// </summary>
        public const string PropertyCalibrationManualC0 = "CalibrationType_ManualC0";

        public const string PropertyCalibrationManualC1 = "CalibrationType_ManualC1";

        public const string PropertyCalibrationManualC2 = "CalibrationType_ManualC2";

        public const string PropertyCalibrationManualC3 = "CalibrationType_ManualC3";

        public const string PropertyIntegration = "Integration";

        public const string PropertyParent = "Parent";

        public const string PropertyDiscreteProperties = "DiscreteProperties";

        public const string PropertyLinkedItem = "LinkedItem";

        public const string PropertyIsLinkedItem = "IsLinkedItem";

        public const string PropertyCustomFieldValues = "CustomFieldValues";

        // TypeNames for New
        internal const string TypePolynomOrder0 = "TypePolynomOrder0";

        internal const string TypePolynomOrder1 = "TypePolynomOrder1";

        internal const string TypePolynomOrder2 = "TypePolynomOrder2";

        internal const string TypePolynomOrder3 = "TypePolynomOrder3";

        internal const string TypePolynomOrderVariable = "TypePolynomOrderVariable";

        #endregion constants


        #region fields

        /// <summary>
        /// Initialize, the copy constructor and ReadFrom replace these typed values rather than
        /// mutate them. Each replacement must be followed by HookEventNotifications, so that the
        /// new objects forward their changes.
        /// </summary>
        [DataMember]
        private StringValue m_Channel;

        [DataMember]
        private StringValue m_Comment;

        [DataMember]
        private NumericValue m_Factor;

        [DataMember]
        private CustomFieldValueCollection m_CustomFieldValues = new CustomFieldValueCollection();
        
        /// <summary>
        /// Holds the names of properties marked discrete. AddToDiscreteProperties and the copy
        /// constructor keep it free of duplicates, the LinkedItem setter clears it on unlinking,
        /// and ComparePeakIdentification compares it in order.
        /// </summary>
        [DataMember]
        private IList<string> m_DiscreteProperties = new List<string>();

        [DataMember]
        private StringValue m_Group;

        [DataMember]
        private StringValue m_Name;

        [DataMember]
        private CalibrationType m_Calibration;

        [DataMember]
        private Integration m_Integration;

        /// <summary>
        /// IsLinkedItem treats Guid.Empty as not linked and any other Guid as linked.
        /// </summary>
        [DataMember]
        private Guid m_LinkedItem;

        /// <summary>
        /// The owning list is not marked as a data member and WriteTo does not write it. A copied
        /// or deserialized instance therefore has no parent until the Parent setter assigns one.
        /// </summary>
        private IPeakIdentificationList m_Parent = null;

        /// <summary>
        /// The copy constructor sets this to the Id of its source, and ValidateTempId compares
        /// against it. ReadFrom does not read it back.
        /// </summary>
        [DataMember]
        private Guid m_TempId = Guid.Empty;

        /// <summary>
        /// Pairs each subscribed value object with the name of the property it belongs to.
        /// OnPropertyChanged uses this to name the source of an inner change.
        /// </summary>
        protected List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

        /// <summary>
        /// Filled on the first call to GetKnownTypes and reused after that.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        #endregion fields

        #region methods

        /// <summary>
        /// ctor
        /// </summary>
        protected PeakIdentification()
        {
            // required for serialization
            Initialize(null);
        }

        /// <summary>
        /// ctor
        /// </summary>
        protected PeakIdentification(string name, IFieldCollection fieldCollection)
        {
            // Initialize must run first, because it creates m_Name, which the next line assigns.
            Initialize(fieldCollection);

            Name.Value = name;
        }

        /// <summary>
        /// Hands the identity values to the base class and starts with values typed without a field
        /// collection.
        /// </summary>
        internal PeakIdentification(Guid id, Guid copiedId, int relativeId)
            : base(id, copiedId, relativeId)
        {
            Initialize(null);
        }

        /// <summary>
        /// copy .ctor
        /// </summary>
        protected PeakIdentification(PeakIdentification other)
            : base(Guid.NewGuid(), other.CopiedId, other.RelativeId)
        {
            // TempId is used as index in FragmentCollection, when copying it two times only the first copy 
            // is stored inside the fragment collection. To avoid this we clone the other component not with help of
            // copy contstructor but by cloning every member.
            // By this we are independend of the inner workings of the serializer.

            m_TempId = other.Id;

            // Each typed value is cloned, so the copy and its source do not share value objects or
            // their change subscriptions.
            m_Name = other.Name.Clone() as StringValue;
            m_Channel = other.Channel.Clone() as StringValue;
            m_Comment = other.Comment.Clone() as StringValue;
            m_Factor = other.Factor.Clone() as NumericValue;
            m_Group = other.Group.Clone() as StringValue;

            // The copy keeps the same link as its source.
            m_LinkedItem = other.LinkedItem;

            foreach (string discreteProperty in other.DiscreteProperties)
            {
                // This check keeps the copied list free of duplicates.
                if (!m_DiscreteProperties.Contains(discreteProperty))
                {
                    m_DiscreteProperties.Add(discreteProperty);
                }
            }
            // Integration is copied through its own copy constructor.
            m_Integration = new Integration(other.Integration as Integration);
            // The calibration copy is given this new instance as its owner instead of the source.
            m_Calibration = new CalibrationType(other.CalibrationType as CalibrationType, this);

            foreach (ICustomFieldValue value in other.CustomFieldValues)
            {
                // Custom field values are cloned one by one into this instance's collection, which
                // starts empty.
                m_CustomFieldValues.Add(value.Clone() as ICustomFieldValue);
            }

            // The copy constructor does not call Initialize. Hooking is done here instead, after
            // every value object exists, so that all of them are covered.
            HookEventNotifications(typeof(IPeakIdentification));
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_Name_DisplayName",
                DescriptionId = "PeakIdentification_Name_Description",
                ShortNameId = "PeakIdentification_Name_ShortName")]
        public StringValue Name
        {
            get { return m_Name; }
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_Channel_DisplayName",
            DescriptionId = "PeakIdentification_Channel_Description",
            ShortNameId = "PeakIdentification_Channel_ShortName")]
        public StringValue Channel
        {
            get { return m_Channel; }
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_Comment_DisplayName",
            DescriptionId = "PeakIdentification_Comment_Description",
            ShortNameId = "PeakIdentification_Comment_ShortName")]
        public StringValue Comment
        {
            get { return m_Comment; }
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_Factor_DisplayName",
            DescriptionId = "PeakIdentification_Factor_Description",
            ShortNameId = "PeakIdentification_Factor_ShortName")]
        public NumericValue Factor
        {
            get { return m_Factor; }
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_Group_DisplayName",
            DescriptionId = "PeakIdentification_Group_Description",
            ShortNameId = "PeakIdentification_Group_ShortName")]
        public StringValue Group
        {
            get { return m_Group; }
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_Integration_DisplayName",
            DescriptionId = "PeakIdentification_Integration_Description",
            ShortNameId = "PeakIdentification_Integration_ShortName")]
        [BindingImplementationType(typeof(Integration))]
        public IIntegration Integration
        {
            get { return m_Integration; }
        }

        /// <summary>
        /// Calibration Type
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "PeakIdentification_CalibrationType_DisplayName",
            DescriptionId = "PeakIdentification_CalibrationType_Description",
            ShortNameId = "PeakIdentification_CalibrationType_ShortName")]
        [BindingImplementationType(typeof(CalibrationType))]
        public ICalibrationType CalibrationType
        {
            get { return m_Calibration; }
        }

        /// <summary>
        /// Returns true when the component is linked by a library
        /// </summary>
        public Boolean IsLinkedItem
        {
            get
            {
                // Any Guid other than Guid.Empty counts as a link.
                if (m_LinkedItem == Guid.Empty)
                {
                    return false;
                }

                return true;
            }
        }

        [Bindable(true)]
        public Guid LinkedItem
        {
            get { return m_LinkedItem; }

            set
            {
                // Setting Guid.Empty unlinks the item. It also clears every discrete marking and
                // raises a change event for that before the link itself changes.
                if (value == Guid.Empty)
                {
                    m_DiscreteProperties.Clear();
                    OnPropertyChanged(PropertyDiscreteProperties);
                }

                m_LinkedItem = value;

                // IsLinkedItem is derived from the link, so it gets its own change event. Both
                // events fire on every assignment, even when the value is unchanged.
                OnPropertyChanged(PropertyLinkedItem);
                OnPropertyChanged(PropertyIsLinkedItem);
            }
        }

        [GlobalizedProperty(DisplayNameId = "PeakIdentification_CustomFields_DisplayName",
           DescriptionId = "PeakIdentification_CustomFields_Description")]
        [Browsable(false)]
        public ICustomFieldValueCollection CustomFieldValues
        {
            get { return m_CustomFieldValues; }
        }

        [Browsable(false)]
        public virtual IPeakIdentificationList Parent
        {
            get { return m_Parent; }

            internal set
            {
                // Assigning the current parent again does nothing. This includes assigning null
                // when there is already no parent.
                if (!ReferenceEquals(value, m_Parent))
                {
                    bool cloneTypes = false;
                    IPeakIdentificationList newLayout = value;
                    bool checkValues;
                    // When detaching, the values are retyped against the old parent's field
                    // collection, with cloned types and value checks, instead of switching to
                    // lookups without a collection. Only m_Parent itself then becomes null.
                    if (m_Parent != null && newLayout == null)
                    {
                        /*
                         * Leider wird durch das setzen des Parents auf null
                         * nicht dasselbe erreicht wie durch das Umdeklarieren 
                         * des IFields.
                         * 
                         * Wenn z.B. von einem integerwert gechangt wird, kann
                         * der Integerwert durchaus trotzdem gültig sein, obwohl
                         * das Parent auf null gesetzt ist.
                         */
                        newLayout = m_Parent;
                        cloneTypes = true;

                        checkValues = true;
                    }
                    else if (!IsValid(newLayout))
                    {
                        // Attaching to a list requires every current value to pass that list's
                        // types. If any fails, the parent stays unchanged and this exception is
                        // thrown.
                        throw new ArgumentException(Resources.ParentViolation);
                    }
                    else
                    {
                        // The values have already passed IsValid, so ChangeType is told not to
                        // check them again.
                        checkValues = false;
                    }

                    // Retyping runs before m_Parent changes, so ApplyParent and anything it calls
                    // still see the old parent.
                    ApplyParent(newLayout, cloneTypes, checkValues);

                    m_Parent = value;
                }
            }
        }

        [Bindable(true)]
        public IEnumerable<string> DiscreteProperties
        {
            get { return m_DiscreteProperties; }
        }

        public void AddToDiscreteProperties(string propertyName)
        {
            // With a parent, the name must exist among the parent's item property descriptors.
            // Without a parent, any name other than Name is accepted.
            if (m_Parent != null)
            {
                PropertyDescriptor descriptor =
                    m_Parent.GetItemProperties(null)[propertyName];

                if (descriptor == null)
                {
                    throw new ArgumentException(propertyName +
                        " was not found in the property collection of the component");
                }
            }

            // Name is rejected even when it passes the descriptor check above.
            if (propertyName.Equals(PropertyName))
            {
                throw new ArgumentException(
                    "Name cannot be defined as discrete, it is always linked");
            }

            // A name that is already present is neither added again nor announced.
            if (!m_DiscreteProperties.Contains(propertyName))
            {
                m_DiscreteProperties.Add(propertyName);

                OnPropertyChanged(PropertyDiscreteProperties);
            }
        }

        /// <summary>
        /// Determines whether the specified property is a discrete property .
        /// </summary>
        /// <param name="propertyName">the property to check</param>
        /// <returns>
        ///               <c>true</c> if the specified property name is a discrete
        ///               property; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDiscreteProperty(string propertyName)
        {
            // Only the part before the first underscore is matched, so "CalibrationType_ManualC1"
            // is discrete whenever "CalibrationType" is. A name with no underscore, or one that
            // starts with an underscore (index 0), is matched whole.
            int index = propertyName.IndexOf("_");
            if (index > 0)
            {
                propertyName = propertyName.Substring(0, index);
            }

            return DiscreteProperties.Contains(propertyName);
        }

        public void RemoveFromDiscreteProperties(string propertyName)
        {
            // The same descriptor check as in AddToDiscreteProperties applies, but only when a
            // parent is set.
            if (m_Parent != null)
            {
                PropertyDescriptor descriptor =
                    m_Parent.GetItemProperties(null)[propertyName];

                if (descriptor == null)
                {
                    throw new ArgumentException(propertyName +
                        "was not found in the property collection of the component");
                }
            }

            // Channel is refused before any removal is attempted.
            if (propertyName.Equals(PropertyChannel))
            {
                throw new ArgumentException("Channel cannot be removed, because it is always defined as discrete");
            }

            // The change event below is raised whether or not the name was in the list.
            m_DiscreteProperties.Remove(propertyName);

            OnPropertyChanged(PropertyDiscreteProperties);
        }

        protected void Initialize(IFieldCollection fieldCollection)
        {
            // Each value takes its type from GetChromelType with the given field collection, which
            // is null for the parameterless and internal constructors. The type is not cloned (the
            // last argument is false).
            m_Name = new StringValue(ProcessingMethod.GetChromelType(PropertyName, PropertyName, fieldCollection,
                    PeakIdentificationDefaults.Instance, false) as ITypeString);

            m_Channel = new StringValue(ProcessingMethod.GetChromelType(PropertyChannel, PropertyChannel,
                    fieldCollection, PeakIdentificationDefaults.Instance, false) as ITypeString);
            // Every item created through Initialize starts with its channel set to "All_Channels".
            m_Channel.Value = "All_Channels";

            m_Comment = new StringValue(ProcessingMethod.GetChromelType(PropertyComment, PropertyComment,
                    fieldCollection, PeakIdentificationDefaults.Instance, false) as ITypeString);

            m_Factor = new NumericValue(ProcessingMethod.GetChromelType(PropertyFactor, PropertyFactor,
                    fieldCollection, PeakIdentificationDefaults.Instance, false) as ITypeNumeric);

            // Integration is not typed through the lookup and starts from its own parameterless
            // constructor.
            m_Integration = new Integration();

            // The calibration receives this instance as its owner together with the field
            // collection, so it can type its own values.
            m_Calibration = new CalibrationType(this, fieldCollection);

            m_Group = new StringValue(ProcessingMethod.GetChromelType(PropertyGroup, PropertyGroup,
                    fieldCollection, PeakIdentificationDefaults.Instance, false) as ITypeString);

            // Runs last, so the subscriptions cover the value objects just created.
            HookEventNotifications(typeof(IPeakIdentification));
        }

        /// <summary>
        /// UnhookEventNotifications
        /// </summary>
        protected void UnhookEventNotifications(Type currType)
        {
            if (m_CustomFieldValues != null)
            {
                m_CustomFieldValues.CustomFieldValueChanged -= OnPropertyChanged;
            }

            // Walks the same descriptor set as HookEventNotifications, so every subscription made
            // there can be undone. Values are read through the descriptors, which means the
            // objects currently held in the fields are the ones unsubscribed.
            PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(currType);

            foreach (PropertyDescriptor propertyDescriptor in propertyDescriptorCollection)
            {
                // GetInterface matches by interface name. Only properties whose declared type
                // implements an interface named like IValue are handled.
                if (propertyDescriptor.PropertyType.GetInterface(typeof(IValue).Name) == null)
                {
                    continue;
                }

                object currentValue = propertyDescriptor.GetValue(this);
                if (currentValue == null)
                {
                    continue;
                }

                // find the value in the property list...
                NotifyPropertyHelper helper = FindProperty(currentValue);
                if (helper != null)
                {
                    // Removing the helper lets a later HookEventNotifications register the same
                    // value again.
                    m_PropertyList.Remove(helper);
                }

                // unhook the notify property..
                INotifyPropertyChanged notifyProperty = currentValue as INotifyPropertyChanged;
                if (notifyProperty != null)
                {
                    notifyProperty.PropertyChanged -= OnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// HookEventNotifications
        /// </summary>
        protected void HookEventNotifications(Type currType)
        {
            // first unhook any current event handlers...
            UnhookEventNotifications(currType);
            // UnhookEventNotifications has just run, so this subscription and the ones below are
            // added once rather than stacked on repeated calls.
            m_CustomFieldValues.CustomFieldValueChanged += OnPropertyChanged;

            // recreate the full list...
            if (m_PropertyList == null)
            {
                m_PropertyList = new List<NotifyPropertyHelper>();
            }

            PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(currType);

            foreach (PropertyDescriptor propertyDescriptor in propertyDescriptorCollection)
            {
                if (propertyDescriptor.PropertyType.GetInterface(typeof(IValue).Name) == null)
                {
                    continue;
                }

                object currentValue = propertyDescriptor.GetValue(this);
                if (currentValue == null)
                {
                    continue;
                }

                // Don't recreate...
                NotifyPropertyHelper helper = FindProperty(currentValue);
                // A value that is already registered is skipped, so it is never subscribed twice.
                if (helper != null)
                    continue;

                // hook the notify property...
                INotifyPropertyChanged notifyProperty = currentValue as INotifyPropertyChanged;
                if (notifyProperty != null)
                {
                    // The descriptor name, such as "Factor", is stored rather than anything from
                    // the value itself. Events are therefore reported under the
                    // IPeakIdentification property name.
                    m_PropertyList.Add(
                        new NotifyPropertyHelper(notifyProperty, propertyDescriptor.Name));
                    notifyProperty.PropertyChanged += OnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// FindProperty
        /// </summary>
        protected NotifyPropertyHelper FindProperty(object value)
        {
            bool lockTaken = false;

            try
            {
                // Because of the lockTaken pattern, the finally block releases the monitor only
                // when it was actually acquired.
                Monitor.Enter(m_PropertyList, ref lockTaken);

                return m_PropertyList.Find(
                    (NotifyPropertyHelper helper) =>
                    {
                        // Matching is by reference, so two distinct value objects with equal
                        // contents are told apart.
                        return ReferenceEquals(helper.Property, value);
                    }
                );
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(m_PropertyList);
                }
            }
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        [ContextAwareHandler]
        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is looked up among the registered value objects first. Senders that are
            // not registered fall through to the custom field branch below.
            NotifyPropertyHelper helper =
                m_PropertyList.SingleOrDefault((h) => { return h.Property == sender; });
            if (helper != null)
            {
                // Original Event
                OnPropertyChanged(new NestedPropertyChangedEventArgs(helper.PropertyName, sender, e));

                // Added Event is necessary to inform UI Controls to update with mouse movement (Focus Change)
                if (e.PropertyName == "BindingValue")
                {
                    // A "BindingValue" change yields two events: the nested one, and a plain one
                    // under the owning property name. For example, a change inside the Factor
                    // value also reports "Factor".
                    OnPropertyChanged(helper.PropertyName);
                }

                return;
            }

            ICustomFieldValue param = sender as ICustomFieldValue;
            if (param != null)
            {
                // Original Event
                OnPropertyChanged(new NestedPropertyChangedEventArgs(param.CustomField.MappingName, sender, e));

                // Added Event is necessary to inform UI Controls to update with mouse movement (Focus Change)
                if (e.PropertyName == "BindingValue")
                {
                    // Custom field changes are reported under the field's MappingName, in the same
                    // two-event pattern.
                    OnPropertyChanged(param.CustomField.MappingName);
                }

                // A sender that is neither a registered value nor a custom field value is ignored.
                return;
            }
        }

        internal bool ValidateTempId(Guid id)
        {
            // Returns true only for the Id of the item this one was copied from. Items not created
            // by the copy constructor keep m_TempId at its initial value.
            if (id == m_TempId)
            {
                return true;
            }

            return false;
        }

        protected virtual void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            IFieldCollection fieldCollection = null;
            // A null list yields a null field collection, so the types come from the same lookup
            // that the parameterless constructor uses.
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }

            // Each value is retyped in place by ChangeType, with cloneTypes passed to the lookup
            // and checkValues passed to the value. The value objects themselves are not replaced,
            // so no rehooking is needed.
            m_Name.ChangeType(ProcessingMethod.GetChromelType(PropertyName, PropertyName, fieldCollection, PeakIdentificationDefaults.Instance, cloneTypes) as ITypeString, true, checkValues);
            m_Channel.ChangeType(ProcessingMethod.GetChromelType(PropertyChannel, PropertyChannel, fieldCollection, PeakIdentificationDefaults.Instance, cloneTypes) as ITypeString, true, checkValues);
            m_Comment.ChangeType(ProcessingMethod.GetChromelType(PropertyComment, PropertyComment, fieldCollection, PeakIdentificationDefaults.Instance, cloneTypes) as ITypeString, true, checkValues);
            m_Factor.ChangeType(ProcessingMethod.GetChromelType(PropertyFactor, PropertyFactor, fieldCollection, PeakIdentificationDefaults.Instance, cloneTypes) as ITypeNumeric, true, checkValues);
            m_Group.ChangeType(ProcessingMethod.GetChromelType(PropertyGroup, PropertyGroup, fieldCollection, PeakIdentificationDefaults.Instance, cloneTypes) as ITypeString, true, checkValues);
            // The calibration is retyped against the same list with the same flags.
            m_Calibration.ApplyParent(list, cloneTypes, checkValues);

            // Custom field values are aligned with the list last, after all built-in values have
            // been retyped.
            InitializeCustomFieldValues(list);
        }

        /// <summary>
        /// IsValid
        /// </summary>
        protected virtual bool IsValid(IPeakIdentificationList list)
        {
            IFieldCollection fieldCollection = null;
            if (list != null)
            {
                fieldCollection = list.FieldCollection;
            }

            IType type = null;
            ParseResult result = null;

            // Each value is rendered as an invariant-culture string and validated against the type
            // the list would assign, not against the value's current type. The first failing check
            // returns false, and later values are not examined.
            type = ProcessingMethod.GetChromelType(PropertyName, PropertyName, fieldCollection, PeakIdentificationDefaults.Instance,
                                  false);
            result = type.Validate(m_Name.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
            if (!result.Success)
            {
                return false;
            }

            type = ProcessingMethod.GetChromelType(PropertyChannel, PropertyChannel, fieldCollection,
                                  PeakIdentificationDefaults.Instance, false);
            result = type.Validate(m_Channel.ToString(FormatInfo.InvariantCultureFormat),
                                   FormatInfo.InvariantCultureFormat);
            if (!result.Success)
            {
                return false;
            }

            type = ProcessingMethod.GetChromelType(PropertyComment, PropertyComment, fieldCollection,
                                  PeakIdentificationDefaults.Instance, false);
            result = type.Validate(m_Comment.ToString(FormatInfo.InvariantCultureFormat),
                                   FormatInfo.InvariantCultureFormat);
            if (!result.Success)
            {
                return false;
            }

            type = ProcessingMethod.GetChromelType(PropertyFactor, PropertyFactor, fieldCollection,
                                  PeakIdentificationDefaults.Instance, false);
            result = type.Validate(m_Factor.ToString(FormatInfo.InvariantCultureFormat),
                                   FormatInfo.InvariantCultureFormat);
            if (!result.Success)
            {
                return false;
            }

            type = ProcessingMethod.GetChromelType(PropertyGroup, PropertyGroup, fieldCollection,
                                  PeakIdentificationDefaults.Instance, false);
            result = type.Validate(m_Group.ToString(FormatInfo.InvariantCultureFormat),
                                   FormatInfo.InvariantCultureFormat);
            if (!result.Success)
            {
                return false;
            }

            // The calibration performs its own check against the same list.
            if (!m_Calibration.IsValid(list))
            {
                return false;
            }

            if (list != null)
            {
                // A custom field is validated only if this item already holds a value for it and
                // the field has a TypeDefinition. Fields without a value here are skipped, so a
                // list with extra custom fields still passes.
                foreach (ICustomField field in list.CustomFieldCollection)
                {
                    if (!m_CustomFieldValues.ContainsMappingName(field.MappingName))
                    {
                        continue;
                    }

                    ICustomFieldValue val = m_CustomFieldValues[field.MappingName];

                    if (field.TypeDefinition != null)
                    {
                        result = field.TypeDefinition.Validate(val.Value.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
                        if (!result.Success)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the peak identification.
        /// </summary>
        /// <param name="peakIdentificationA">the peak identification A.</param>
        /// <param name="peakIdentificationB">the peak identification B.</param>
        /// <param name="compareParent">if set to <c>true</c> [compare parent].</param>
        /// <param name="compareDeep">if set to <c>true</c> comares also contents.</param>
        public static bool ComparePeakIdentification(IPeakIdentification peakIdentificationA, IPeakIdentification peakIdentificationB, bool compareParent, bool compareDeep)
        {
            if (peakIdentificationA == null)
            {
                throw new ArgumentNullException("peakIdentificationA");
            }
            if (peakIdentificationB == null)
            {
                throw new ArgumentNullException("peakIdentificationB");
            }

            // When compareParent is true, both parents must be the same reference, or both null.
            // When it is false, parents are ignored.
            if (!(compareParent) || (peakIdentificationA.Parent == peakIdentificationB.Parent))
            {
                // compareDeep is passed through to each value comparison, and compareParent is
                // also passed to the calibration comparison.
                if (
                    TypeSystemUtilities.CompareStringValue(peakIdentificationA.Name, peakIdentificationB.Name, compareDeep) &&
                    TypeSystemUtilities.CompareStringValue(peakIdentificationA.Channel, peakIdentificationB.Channel, compareDeep) &&
                    TypeSystemUtilities.CompareStringValue(peakIdentificationA.Comment, peakIdentificationB.Comment, compareDeep) &&
                    TypeSystemUtilities.CompareNumericValue(peakIdentificationA.Factor, peakIdentificationB.Factor, compareDeep) &&
                    TypeSystemUtilities.CompareStringValue(peakIdentificationA.Group, peakIdentificationB.Group, compareDeep) &&
                    Mivotor.Chromeleon.Data.Integration.CompareIntegration(peakIdentificationA.Integration as Integration, peakIdentificationB.Integration as Integration) &&
                    Mivotor.Chromeleon.Data.CalibrationType.CompareCalibrationType(peakIdentificationA.CalibrationType as CalibrationType, peakIdentificationB.CalibrationType as CalibrationType, compareParent, compareDeep))
                {
                    // Links are compared through their string forms. IsLinkedItem is then compared
                    // as well, along with the custom field collections.
                    if ((peakIdentificationA.LinkedItem.ToString().Equals(peakIdentificationB.LinkedItem.ToString()))
                        && (peakIdentificationA.IsLinkedItem.Equals(peakIdentificationB.IsLinkedItem)) &&
                        CustomFieldValueCollection.CompareCustomFieldValueCollection(peakIdentificationA.CustomFieldValues as CustomFieldValueCollection, peakIdentificationB.CustomFieldValues as CustomFieldValueCollection, compareDeep))
                    {
                        // Discrete properties are compared in order, so the same names in a
                        // different order count as different.
                        IEnumerator<string> enumA = peakIdentificationA.DiscreteProperties.GetEnumerator();
                        IEnumerator<string> enumB = peakIdentificationB.DiscreteProperties.GetEnumerator();

                        bool hasA;
                        bool hasB;
                        // The non-short-circuit & advances both enumerators every round. For
                        // example, with A holding Channel and Group and B holding only Channel,
                        // the second round gives hasA true and hasB false, so the loop stops and
                        // the result is false.
                        while ((hasA = enumA.MoveNext()) & (hasB = enumB.MoveNext()))
                        {
                            if (!enumA.Current.Equals(enumB.Current))
                            {
                                return false;
                            }
                        }
                        // Both sequences match only if both ran out in the same round.
                        return hasA == hasB;
                    }
                }
            }

            return false;
        }

        public static string SerializeValue(IValue value)
        {
            // The value is written under the element name "IValue", which DeserializeValue reads
            // back, and the resulting XML text is returned.
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject("IValue", value);
            return writer.XmlDocument.InnerXml;
        }

        public static IValue DeserializeValue(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external resources referenced by the text.
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            // The reader resolves types through GetKnownTypes, the same list the CmDataContract
            // attribute names.
            CmDataReader reader = new CmDataReader(doc, GetKnownTypes());
            return reader.Source.ReadKnownObject<IValue>("IValue", true);
        }

        protected static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built on the first call, and the same list instance is returned on every
            // later call.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();

                m_KnownTypeList.Add(typeof(NumericValue));
                m_KnownTypeList.Add(typeof(StringValue));
                m_KnownTypeList.Add(typeof(CalibrationType));
                m_KnownTypeList.Add(typeof(Integration));
                m_KnownTypeList.Add(typeof(CustomFieldValueCollection));
                m_KnownTypeList.Add(typeof(Guid));
            }

            return m_KnownTypeList;
        }

        /// <summary>
        /// see data contract
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            // The base class reads its own part first, mirroring the order in WriteTo.
            base.ReadFrom(source);

            // Unhooking must happen before the fields are replaced. It finds the old objects
            // through the properties, and once they are replaced those objects would keep their
            // subscriptions and helper entries.
            UnhookEventNotifications(typeof(IPeakIdentification));

            m_Name = source.ReadKnownObject<StringValue>(PropertyName, true);
            m_Channel = source.ReadKnownObject<StringValue>(PropertyChannel, true);
            m_Comment = source.ReadKnownObject<StringValue>(PropertyComment, true);
            m_Factor = source.ReadKnownObject<NumericValue>(PropertyFactor, true);
            m_Integration = source.ReadKnownObject<Integration>(PropertyIntegration, true);
            m_Calibration = source.ReadKnownObject<CalibrationType>(PropertyCalibration, true);
            // A deserialized calibration gets this instance assigned as its parent.
            m_Calibration.Parent = this;
            m_Group = source.ReadKnownObject<StringValue>(PropertyGroup, true);
            m_CustomFieldValues = source.ReadKnownObject<CustomFieldValueCollection>(PropertyCustomFieldValues, true);
            // The discrete list is read back as a List<string>, replacing the one created by the
            // field initializer.
            m_DiscreteProperties =
                source.ReadKnownObject<List<string>>(PropertyDiscreteProperties, true);
            m_LinkedItem = source.ReadKnownObject<Guid>(PropertyLinkedItem, true);

            // Rehooks, so the freshly read value objects forward their changes.
            HookEventNotifications(typeof(IPeakIdentification));
        }

        /// <summary>
        /// see data contract
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            // Writes the same keys that ReadFrom reads. Parent and m_TempId are not written.
            base.WriteTo(target);

            target.WriteObject(PropertyName, m_Name);
            target.WriteObject(PropertyChannel, m_Channel);
            target.WriteObject(PropertyComment, m_Comment);
            target.WriteObject(PropertyFactor, m_Factor);
            target.WriteObject(PropertyIntegration, m_Integration);
            target.WriteObject(PropertyCalibration, m_Calibration);
            target.WriteObject(PropertyGroup, m_Group);
            target.WriteObject(PropertyCustomFieldValues, m_CustomFieldValues);
            target.WriteObject(PropertyDiscreteProperties, m_DiscreteProperties);
            target.WriteObject(PropertyLinkedItem, m_LinkedItem);
        }

        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Requires Parent to be set, and its field collection must contain entries for each
            // property name used below.
            IFieldCollection fieldCollection = this.Parent.FieldCollection;

            // Each built-in value is written under the short name that the parent's field
            // collection defines for it.
            target.WriteProperty(fieldCollection[PropertyName].ShortName, this.Name.ToString());
            target.WriteProperty(fieldCollection[PropertyChannel].ShortName, this.Channel.ToString());
            target.WriteProperty(fieldCollection[PropertyComment].ShortName, this.Comment.ToString());
            target.WriteProperty(fieldCollection[PropertyFactor].ShortName, this.Factor.ToString());
            target.WriteProperty(fieldCollection[PropertyIntegration].ShortName, this.Integration.ToString());
            target.WriteProperty(fieldCollection[PropertyCalibration].ShortName, this.CalibrationType.ToString());
            target.WriteProperty(fieldCollection[PropertyGroup].ShortName, this.Group.ToString());

            foreach (ICustomFieldValue field in this.CustomFieldValues)
            {
                target.WriteProperty(field.CustomField.ShortName, field.Value.ToString(), field.CustomField.MappingName);
            }
        }

        /// <summary>
        /// <see cref="Mivotor.Chromeleon.Common.IHashable.AddToHash" />
        /// </summary>
        public override void AddToHash(IHashWriter writer)
        {
            // Raw UncheckedValue contents are written in a fixed order, so reordering these calls
            // changes the hash. Parent and m_TempId do not contribute to it.
            writer.WriteString(this.Name.UncheckedValue);
            writer.WriteString(this.Channel.UncheckedValue);
            writer.WriteString(this.Comment.UncheckedValue);
            writer.WriteString(this.Group.UncheckedValue);
            writer.WriteDouble(this.Factor.UncheckedValue);
            writer.WriteGuid(this.LinkedItem);
            writer.WriteUnsorted(this.DiscreteProperties);
            writer.WriteObject(this.Integration);
            writer.WriteObject(this.CalibrationType);
            writer.WriteObject(this.CustomFieldValues);
        }

        /// <summary>
        /// Each concrete subclass provides its own copy.
        /// </summary>
        public abstract object Clone();

        protected abstract bool GetLoadDataMode(IPeakIdentificationList list);


        #endregion methods
    }
}
