/*
 * Provides the generic base for detection-setting lists: ownership-aware insertion and removal,
 * in-place sorting, filtering by sample type and channel, data binding over a cached descriptor
 * list, serialization and hashing. Derived classes supply the field templates, the binding
 * properties, localization of loaded fields and the parent update, while this class owns each
 * instance's FieldCollection. Change notification runs in two steps: a setting's PropertyChanged
 * handler stores the changed property's name, and the next OnListChanged turns that name into a
 * descriptor on the outgoing event. WriteTo stores only fields that differ from the original
 * defaults, and ReadFrom merges default type information back in.
 */
namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public abstract class DetectionSettingListBase<T> :
        SimpleItemList<T>,
        IDetectionSettingListBase, ITypedList, ICmSerializable, IHashable, ICmExtensibleDataObject
        where T : class, IDetectionSettingBase
    {
        /// <summary>
        /// The copy constructor and ReadFrom replace this collection outright, and after a ReadFrom
        /// with no stored collection it is null.
        /// </summary>
        private FieldCollection m_FieldCollection = new FieldCollection();
        private IProcessingMethod m_ProcessingMethod;

        /// <summary>
        /// A static constructor runs once for each closed generic type, so the ContainsKey checks
        /// stop a second run from replacing services already registered under the same identifiers.
        /// </summary>
        static DetectionSettingListBase()
        {
            if (!LocalizationServiceFactory.Instance.ContainsKey(DetectionLocalizationService.Instance.Identifier))
            {
                LocalizationServiceFactory.Instance[DetectionLocalizationService.Instance.Identifier] = DetectionLocalizationService.Instance;
            }

            if (!LocalizationServiceFactory.Instance.ContainsKey(SampleTypeLocalizationService.Instance.Identifier))
            {
                LocalizationServiceFactory.Instance[SampleTypeLocalizationService.Instance.Identifier] = SampleTypeLocalizationService.Instance;
            }
        }

        /// <summary>
        /// Gets the collection of fields.
        /// </summary>
        [Browsable(false)]
        public IFieldCollection FieldCollection
        {
            get
            {
                return this.m_FieldCollection;
            }
        }

        /// <summary>
        /// Gets and sets the collection parent
        /// </summary>
        [Browsable(false)]
        public IProcessingMethod Parent
        {
            get
            {
                return this.m_ProcessingMethod;
            }

            set
            {
                this.m_ProcessingMethod = value;
            }
        }

        /// <summary>
        /// ReadFrom calls this once the stored field collection is in place.
        /// </summary>
        protected abstract void ApplyFieldLocalization();

        protected abstract void FillFieldDefinition();

        /// <summary>
        /// FillFieldDefinition is virtual and runs here, before the derived constructor body,
        /// adding default fields to the collection created by the field initializer.
        /// </summary>
        internal DetectionSettingListBase()
        {
            this.FillFieldDefinition();
        }

        internal DetectionSettingListBase(IProcessingMethod processingMethod)
        {
            this.m_ProcessingMethod = processingMethod;
            this.FillFieldDefinition();
        }

        /// <summary>
        /// Creates a copy of the detection settings list.
        /// </summary>
        /// <param name="other">List to be copied.</param>
        /// <param name="method">Processing method containing copy this object.</param>
        internal DetectionSettingListBase(DetectionSettingListBase<T> other, IProcessingMethod method)
        {
            // Copies the sort flag and direction but not the sort property, and clones the
            // source's field collection instead of filling defaults. Only items implementing
            // ICloneable are copied. Each clone goes through Add, so InsertItem hooks it, skips it
            // if its Id is already present, and makes this list its parent.
            m_ProcessingMethod = method;
            m_IsSorted = other.m_IsSorted;
            m_SortDirection = other.m_SortDirection;
            m_FieldCollection = other.FieldCollection.Clone() as FieldCollection;

            foreach (var item in other)
            {
                var cloneable = item as ICloneable;
                if (cloneable != null)
                {
                    var clone = cloneable.Clone() as T;
                    Add(clone);
                }
            }
        }

        /// <summary>
        /// Subscribes CustomPropertyChanged so that an edit inside a setting records its property
        /// name for the next OnListChanged. Items that do not implement INotifyPropertyChanged stay
        /// unhooked.
        /// </summary>
        private void CustomHookPropertyChanged(T item)
        {
            var inpcItem = item as System.ComponentModel.INotifyPropertyChanged;
            if (inpcItem != null)
            {
                inpcItem.PropertyChanged += this.CustomPropertyChanged;
            }
        }

        /// <summary>
        /// Runs on removal, so a removed setting no longer writes into this list's pending property
        /// name.
        /// </summary>
        private void CustomUnHookPropertyChanged(T item)
        {
            var inpcItem = item as System.ComponentModel.INotifyPropertyChanged;
            if (inpcItem != null)
            {
                inpcItem.PropertyChanged -= this.CustomPropertyChanged;
            }
        }

        /// <summary>
        /// Materializes Filter into a new list, so the result stays fixed when this list changes
        /// later.
        /// </summary>
        public virtual IList<T> ReduceList(SampleType sampleType, string channelName)
        {
            IEnumerable<T> list = Filter(sampleType, channelName);
            return new List<T>(list.Select(setting => setting));
        }

        /// <summary>
        /// Both tests must pass. A sample type of -1 matches every requested type. A defined
        /// SampleType value, truncated to int, must equal the requested one, and a missing or
        /// undefined value never matches. Example: a stored 2.0, if 2 is defined, matches a request
        /// for sample type 2 and fails for 3.
        /// </summary>
        private static bool IsMatched(T setting, SampleType sampleType, string channelName)
        {
            bool sampleTypeMatched = false;
            if (setting.SampleType.Value.HasValue)
            {
                if (setting.SampleType.Value.Value == -1d)
                {
                    sampleTypeMatched = true;
                }
                else if (Enum.IsDefined(typeof(SampleType), (int)setting.SampleType.Value.Value))
                {
                    sampleTypeMatched = (int)setting.SampleType.Value.Value == (int)sampleType;
                }
            }

            // A null channelName accepts every setting, and a setting channel of All_Channels
            // accepts every name. Otherwise names compare ignoring case, so "uv_vis_1" matches a
            // request for "UV_VIS_1".
            bool channelMatched;
            if (channelName != null)
            {
                if (string.Equals(setting.Channel.Value, "All_Channels", StringComparison.InvariantCultureIgnoreCase))
                {
                    channelMatched = true;
                }
                else
                {
                    channelMatched = string.Equals(setting.Channel.Value, channelName, StringComparison.InvariantCultureIgnoreCase);
                }
            }
            else
            {
                channelMatched = true;
            }

            return channelMatched ? sampleTypeMatched : false;
        }

        /// <summary>
        /// Deferred: matching runs each time the result is enumerated, against the list as it is
        /// then. Results come in ascending RetentionTime.Value order, and because OrderBy is
        /// stable, equal times keep list order.
        /// </summary>
        public IEnumerable<T> Filter(SampleType sampleType, string channelName)
        {
            var settingList = this.Where(s => IsMatched(s, sampleType, channelName));
            return settingList.OrderBy(setting => setting.RetentionTime.Value);
        }

        #region Custom binding support
        /// <summary>
        /// Cached descriptors for binding. m_CreateProperties marks the cache stale, and
        /// m_TempPropertyName holds the name of the last property changed inside an item until
        /// OnListChanged uses it.
        /// </summary>
        List<PropertyDescriptor> m_PropertyCollection = new List<PropertyDescriptor>();
        string m_TempPropertyName = string.Empty;
        bool m_CreateProperties = true;

        /// <summary>
        /// Builds the cache from the derived GetProperties through FillPropertyList with an empty
        /// prefix, then marks it current.
        /// </summary>
        private void CreatePropertyCollection()
        {
            m_PropertyCollection.Clear();
            PropertyDescriptorCollection properties = GetProperties();
            FillPropertyList(m_PropertyCollection, properties, string.Empty);
            m_CreateProperties = false;
        }
        #endregion

        #region Field definition methods

        /// <summary>
        /// Adds RetentionTime, Channel and SampleType in that order, with display names from
        /// DetectionSetting's globalized attributes. Types are cloned from defaultTypes rather than
        /// taken directly.
        /// </summary>
        protected static void FillDefaultFieldDefinition(IFieldCollection fieldCollection, IDefaultTypes defaultTypes)
        {
            Type detectionType = typeof(DetectionSetting);
            GlobalizedPropertyAttributeInfo propAttributes = new GlobalizedPropertyAttributeInfo(detectionType);

            // Retention Time
            var types = defaultTypes.CloneTypes("RetentionTime");
            fieldCollection.Add(new Field("RetentionTime",
                                          propAttributes.GetPropertyAttributeValue("RetentionTime", GlobalizedPropertyAttributeType.ShortName),
                                          propAttributes.GetPropertyAttributeValue("RetentionTime", GlobalizedPropertyAttributeType.LongName),
                                          types));

            // Channel                                         
            var channelType = defaultTypes.FieldTypes["Channel"]["Channel"].Clone() as IType;
            fieldCollection.Add(new Field("Channel",
                                          propAttributes.GetPropertyAttributeValue("Channel", GlobalizedPropertyAttributeType.ShortName),
                                          propAttributes.GetPropertyAttributeValue("Channel", GlobalizedPropertyAttributeType.LongName),
                                          channelType));
            // Sample Type
            var tmpType = defaultTypes.FieldTypes["SampleType"]["SampleType"].Clone() as IType;
            fieldCollection.Add(new Field("SampleType",
                                          propAttributes.GetPropertyAttributeValue("SampleType", GlobalizedPropertyAttributeType.ShortName),
                                          propAttributes.GetPropertyAttributeValue("SampleType", GlobalizedPropertyAttributeType.LongName),
                                          tmpType));
        }

        /// <summary>
        /// Applies DetectionDiscreteNameFix to every type definition of whichever of Channel,
        /// SampleType and ParameterValue are present. A null collection, possible after ReadFrom,
        /// is skipped.
        /// </summary>
        internal void FixLocalizationIssue()
        {
            if (m_FieldCollection == null)
            {
                return;
            }

            if (m_FieldCollection.Contains("Channel"))
            {
                foreach (var type in this.m_FieldCollection["Channel"].TypeDefinitionCollection.Values)
                {
                    TypeSystemUtilities.FixLocalization(type, ProcessingMethodUtilities.DetectionDiscreteNameFix);
                }
            }

            if (m_FieldCollection.Contains("SampleType"))
            {
                foreach (var type in this.m_FieldCollection["SampleType"].TypeDefinitionCollection.Values)
                {
                    TypeSystemUtilities.FixLocalization(type, ProcessingMethodUtilities.DetectionDiscreteNameFix);
                }
            }

            if (m_FieldCollection.Contains("ParameterValue"))
            {
                foreach (var type in this.m_FieldCollection["ParameterValue"].TypeDefinitionCollection.Values)
                {
                    TypeSystemUtilities.FixLocalization(type, ProcessingMethodUtilities.DetectionDiscreteNameFix);
                }
            }
        }

        #endregion

        #region Sorting implementation

        /// <summary>
        /// Serialized under the member name IsSorted. The sort direction is handled in WriteTo and
        /// ReadFrom, and the sort property is not persisted.
        /// </summary>
        [CmDataMember(MemberName = "IsSorted")]
        bool m_IsSorted;
        ListSortDirection m_SortDirection;
        PropertyDescriptor m_SortProperty;

        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }

        protected override bool IsSortedCore
        {
            get
            {
                return m_IsSorted;
            }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return m_SortDirection;
            }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_SortProperty; }
        }

        protected override void RemoveSortCore()
        {
            m_SortProperty = null;
            m_IsSorted = false;
        }

        /// <summary>
        /// Sorts in place only when the underlying storage is a List&lt;T&gt;. Otherwise the list
        /// reports itself unsorted, though direction and property are still recorded. A Reset event
        /// with index -1 is raised in both cases so bound views reload every row.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            m_SortDirection = direction;
            m_SortProperty = property;

            var itemsAsList = this.Items as List<T>;
            if (itemsAsList != null)
            {
                var comparer = new ItemComparer<T>(property, direction);
                itemsAsList.Sort(comparer);
                m_IsSorted = true;
            }
            else
            {
                m_IsSorted = false;
            }

            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Every change marks the descriptor cache stale. Suppose the event carries no descriptor,
        /// a name is pending and the index is in range. The name is then looked up among item
        /// properties, which rebuilds the cache, then among the list type's own properties. The
        /// event is reissued with the result, which may still be null, and the pending name is
        /// cleared only on this path.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            m_CreateProperties = true;
            if (e.PropertyDescriptor == null && m_TempPropertyName != null && m_TempPropertyName.Length > 0 &&
                e.NewIndex >= 0 && e.NewIndex < this.Count)
            {
                T item = this[e.NewIndex];
                if (item != null)
                {
                    PropertyDescriptor pd = null;
                    pd = GetItemProperties(null).Find(m_TempPropertyName, false);
                    if (pd == null)
                    {
                        pd = TypeDescriptor.GetProperties(GetType()).Find(m_TempPropertyName, false);
                    }
                    e = new ListChangedEventArgs(e.ListChangedType, e.NewIndex, pd);
                    m_TempPropertyName = string.Empty;
                }
            }

            base.OnListChanged(e);
        }

        /// <summary>
        /// A setting whose Id is already present is ignored without error, so adding the same
        /// setting twice leaves one entry. The handler is attached, the item inserted and the
        /// parent set, in that order.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            bool exists = Items.Any(setting => setting.Id == item.Id);

            // If setting is already in the list ignore it.            
            if (!exists)
            {
                CustomHookPropertyChanged(item);

                base.InsertItem(index, item);
                ApplyParentUpdate(item, removeParentRelation: false);
            }
        }

        protected abstract void ApplyParentUpdate(T item, bool removeParentRelation);

        /// <summary>
        /// Unhooking and clearing the parent happen only for an index inside the list. The base
        /// removal is called in every case.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            if (this.Count > index)
            {
                var removedItem = this[index];
                CustomUnHookPropertyChanged(removedItem);

                ApplyParentUpdate(removedItem, removeParentRelation: true);
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// listAccessors is ignored. Each call rebuilds a stale cache first and returns a new
        /// collection over it. An empty cache throws InvalidOperationException.
        /// </summary>
        public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            if (m_CreateProperties)
            {
                CreatePropertyCollection();
            }

            if (m_PropertyCollection.Count > 0)
            {
                return new PropertyDescriptorCollection(m_PropertyCollection.ToArray());
            }
            else
            {
                throw new InvalidOperationException("Failed to create the properties");
            }
        }

        #endregion

        /// <summary>
        /// Only records the name; for a nested change this is the composite name from
        /// BuildNestedPropertyName. A later change overwrites a name that OnListChanged has not yet
        /// used.
        /// </summary>
        private void CustomPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var nested = e as NestedPropertyChangedEventArgs;
            m_TempPropertyName = (nested != null) ? BuildNestedPropertyName(nested) : e.PropertyName;
        }

        #region KnownTypes
        private static List<Type> m_KnownTypeList = null;
        /// <summary>
        /// Names FieldCollection and the item type T for the serializer.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(FieldCollection));
                m_KnownTypeList.Add(typeof(T));
            }
            return m_KnownTypeList;
        }
        #endregion

        #region Serialization

        private static readonly string s_TagSortDirection = "SortDirection";

        private static readonly string s_TagFieldCollection = "FieldCollection";

        private static readonly string s_TagDetectionSetting = "DetectionSetting";

        public virtual void ReadFrom(ICmSerializationSource source)
        {
            string sortDirAsString;
            source.ReadString(s_TagSortDirection, out sortDirAsString, true);
            // Enum.Parse turns stored text such as "Descending" back into a ListSortDirection and
            // throws for an unrecognised name.
            m_SortDirection = (ListSortDirection)Enum.Parse(typeof(ListSortDirection), sortDirAsString);

            var loadedFieldCollection = source.ReadKnownObject<FieldCollection>(s_TagFieldCollection, true);
            // The loaded collection takes type information from the original defaults and from the
            // current collection. This must happen before the assignment below discards the
            // current collection. If nothing was stored, m_FieldCollection becomes null.
            if (loadedFieldCollection != null)
            {
                loadedFieldCollection.AddComplementaryTypeInformation(this.OriginalDefaultFieldCollectionOfInstance, true);
                loadedFieldCollection.AddComplementaryTypeInformation(this.m_FieldCollection, false);
            }

            m_FieldCollection = loadedFieldCollection;
            // Runs after the assignment, so loaded fields get display names from the current
            // defaults.
            this.ApplyFieldLocalization();

            // Only sub-sources named DetectionSetting are read. Each goes through Add, so it is
            // appended to existing items, deduplicated by Id, hooked and parented.
            var detectionSettings = source.SubSources;
            foreach (var setting in detectionSettings)
            {
                if (setting.Name == s_TagDetectionSetting)
                {
                    var detectionSetting = setting.ReadKnownObject<T>(string.Empty, true);
                    this.Add(detectionSetting);
                }
            }
        }

        public virtual void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(s_TagSortDirection, m_SortDirection.ToString());

            // Built as a new collection so the live one is not altered; a field is compared first
            // by mapping name, then by Field equality.
            var saveFieldCollection = new FieldCollection();
            foreach (var field in m_FieldCollection)
            {
                // Only serialize fields that don't have the same definition as the default.
                if (!this.OriginalDefaultFieldCollectionOfInstance.Contains(field.MappingName) || (!field.Equals(this.OriginalDefaultFieldCollectionOfInstance[field.MappingName])))
                {
                    saveFieldCollection.Add(field);
                }
            }

            target.WriteObject(s_TagFieldCollection, saveFieldCollection);

            // One sub-target per setting, under the same tag ReadFrom filters on.
            foreach (T setting in Items)
            {
                var tar = target.AddSubTarget(s_TagDetectionSetting);
                tar.WriteObject(string.Empty, setting);
            }
        }

        protected abstract System.ComponentModel.PropertyDescriptorCollection GetProperties();

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        /// <summary>
        /// Gives this class the derived type's static reference collection for WriteTo, ReadFrom
        /// and AddToHash.
        /// </summary>
        protected abstract IFieldCollection OriginalDefaultFieldCollectionOfInstance { get; }

        protected abstract ISet<string> ClassicFields72SR1OfInstance { get; }

        /// <summary>
        /// Hashes the base content, then the field collection that
        /// FieldCollection.GetCollectionForHash derives from this list's fields, the original
        /// defaults and the derived field-name set.
        /// </summary>
        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            var fieldCollectionToHash = Mivotor.Chromeleon.Data.FieldCollection.GetCollectionForHash(this.FieldCollection, OriginalDefaultFieldCollectionOfInstance, ClassicFields72SR1OfInstance);
            writer.WriteObject(fieldCollectionToHash);
        }
    }
}
