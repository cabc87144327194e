/*
 * Keeps an abstract generic list of peak identification items together with its column definitions
 * (fields) and user-defined custom fields, so that items, columns and bound views stay in step.
 * Add, remove and rename events from the custom field collection update each item's custom values
 * and become property-descriptor list notifications. Item property changes are recorded by name
 * and attached to the next list notification, and that notification drives copying of values
 * between items that share a link Guid. On write, fields equal to the defaults are dropped and
 * items go into sub-targets named after the item type; on read, the saved fields get type
 * information back from the defaults. Hashing writes the items, then a reduced field collection
 * (rewritten for hash methods below ReferenceCopy when verifying), then the custom fields, in that
 * order.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;

using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Utilities;
using System.Collections;
using System.ComponentModel;

#endregion

namespace Mivotor.Chromeleon.Data
{
    ///<summary>
    /// Simpler version of Peak Library space. Can contain additional fields as well as metadata
    ///</summary>
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public abstract partial class PeakIdentificationList<T> : SimpleItemList<T>, ILinkedItemList<T>, IPeakIdentificationList
     where T : IPeakIdentification
    {

        /// <summary>
        /// Instance of field collection
        /// </summary>
        private FieldCollection m_FieldCollection = new FieldCollection();
        
        /// <summary>
        /// Instance of custom field collection
        /// </summary> 
        private CustomFieldCollection m_CustomFieldCollection = new CustomFieldCollection();

        /// <summary>
        /// FillFieldDefinition is abstract and is called here, so a derived override runs before
        /// the derived constructor body; it can use field initializers but not anything that body
        /// sets. The custom-field events are then wired to the collection created by the
        /// initializer.
        /// </summary>
        internal PeakIdentificationList()
        {
            FillFieldDefinition();
            HookEventNotifications();
        }

        /// <summary>
        /// Clones the other list's field and custom field collections in place of the initializer
        /// instances, but copies no items and does not call FillFieldDefinition. Hooking afterwards
        /// attaches the handlers to the cloned custom field collection, not to the source's.
        /// </summary>
        internal PeakIdentificationList(PeakIdentificationList<T> other)
        {
            m_FieldCollection = other.FieldCollection.Clone() as FieldCollection;
            m_CustomFieldCollection = other.CustomFieldCollection.Clone() as CustomFieldCollection;
            HookEventNotifications();
        }

        public IFieldCollection FieldCollection
        {
            get { return m_FieldCollection; }
        }

        /// <summary>
        /// Gets the field collection to save
        /// </summary>
        /// <returns>returns the target work field collection to save</returns>
        internal IFieldCollection GetFieldCollectionToSave()
        {
            // Builds a new collection instead of editing FieldCollection. ConcentrationLevel and
            // Retention fields go through the same reductions that AddToHash uses, so the saved
            // form matches the hashed form for those two fields, and every other field is added
            // unchanged.
            FieldCollection fields = new FieldCollection();
            foreach (IField field in this.FieldCollection)
            {
                if (field.MappingName == "ConcentrationLevel")
                {
                    AddConcentrationLevelToleranceForHashingOrSaving(fields, field);
                }
                else if (field.MappingName == "Retention")
                {
                    AddRetentionFieldForHashingOrSaving(fields, field);
                }
                else
                {
                    fields.Add(field);
                }
            }
            return fields;
        }

        public ICustomFieldCollection CustomFieldCollection
        {
            get { return m_CustomFieldCollection; }
        }

        #region Custom fields

        /// <summary>
        /// User added custom field
        /// </summary>
        /// <param name="sender"> Instance of custom field collection</param>
        /// <param name="e">Custom field collection event args</param>
        private void OnCustomFieldAdded(object sender, EventArgs e)
        {
            // If the sender is not a CustomFieldCollection, the handler does nothing, and no list
            // notification is raised either.
            CustomFieldCollection customFields = sender as CustomFieldCollection;
            if (customFields != null)
            {
                CustomFieldCollectionEventArgs cfcArgs = e as CustomFieldCollectionEventArgs;

                CustomFieldPropertyDescriptor customFieldPropertyDescriptor = cfcArgs.PropertyDescriptor;
                if (customFieldPropertyDescriptor.CustomField != null)
                {
                    //add any existing items with a custom field value
                    foreach (T item in this)
                    {
                        // Only items with no value for the new field's mapping name get a fresh
                        // CustomFieldValue, so a repeated add event creates no second value on an
                        // item.
                        if (!item.CustomFieldValues.ContainsMappingName(customFieldPropertyDescriptor.CustomField.MappingName))
                        {
                            CustomFieldValue customFieldValue = new CustomFieldValue(customFieldPropertyDescriptor.CustomField);
                            CustomFieldValueCollection cfvc = item.CustomFieldValues as CustomFieldValueCollection;
                            cfvc.Add(customFieldValue);
                        }
                    }
                }

                // PropertyDescriptorAdded lets bound views add a column for the new custom field;
                // it is raised even when the descriptor carries no CustomField.
                OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorAdded, cfcArgs.PropertyDescriptor));
            }
        }

        /// <summary>
        /// user changed custom field
        /// </summary>
        /// <param name="sender"> Instance of custom field collection</param>
        /// <param name="e">Custom field collection event args</param>
        private void OnCustomFieldRenamed(object sender, EventArgs e)
        {
            // Item values are not touched; only a PropertyDescriptorChanged notification is passed
            // on to bound views.
            CustomFieldCollectionEventArgs cfcArgs = e as CustomFieldCollectionEventArgs;

            OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, cfcArgs.PropertyDescriptor));
        }

        /// <summary>
        /// User removes custom field
        /// </summary>
        /// <param name="sender"> Instance of custom field collection</param>
        /// <param name="e">Custom field collection event args</param>
        private void OnCustomFieldRemoved(object sender, EventArgs e)
        {
            CustomFieldCollectionEventArgs cfcArgs = e as CustomFieldCollectionEventArgs;

            // Each item's value for the removed field is deleted by mapping name. An item with no
            // such value throws, and PropertyDescriptorDeleted is raised only after the loop has
            // finished for all items.
            foreach (T item in this)
            {
                CustomFieldValueCollection cfvc = item.CustomFieldValues as CustomFieldValueCollection;
                ICustomFieldValue cfValue = cfvc[cfcArgs.PropertyDescriptor.CustomField.MappingName];
                if (cfValue == null)
                {
                    throw new Exception("CustomField was not found");
                }
                cfvc.Remove(cfcArgs.PropertyDescriptor.CustomField.MappingName);
            }

            OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorDeleted, cfcArgs.PropertyDescriptor));
        }

        #endregion

        /// <summary>
        /// The null check skips null items. Each inserted item gets this handler so that its
        /// property changes can name the descriptor in later list notifications.
        /// </summary>
        private void CustomHookPropertyChanged(T item)
        {
            System.ComponentModel.INotifyPropertyChanged inpc = item;
            if (inpc != null)
                inpc.PropertyChanged += new PropertyChangedEventHandler(CustomPropertyChanged);
        }

        /// <summary>
        /// Unsubscribing with a new delegate instance works because delegate equality compares
        /// target and method.
        /// </summary>
        private void CustomUnHookPropertyChanged(T item)
        {
            System.ComponentModel.INotifyPropertyChanged inpc = item;
            if (inpc != null)
                inpc.PropertyChanged -= new PropertyChangedEventHandler(CustomPropertyChanged);
        }

        /// <summary>
        /// Name of the most recent item property change. It is held until OnListChanged attaches a
        /// matching descriptor and resets it to empty.
        /// </summary>
        private string m_TempPropertyName;

        [ContextAwareHandler]
        private void CustomPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nested change arguments are combined into one name by BuildNestedPropertyName; plain
            // ones use PropertyName as it is. Only the latest name is kept, so a second change
            // before the next list notification overwrites the first.
            NestedPropertyChangedEventArgs a = e as NestedPropertyChangedEventArgs;
            m_TempPropertyName = a != null ? BuildNestedPropertyName(a) : e.PropertyName;
        }

        /// <summary>
        /// Root item whose change is being copied to its linked items. It is set only around the
        /// UpdateLinkedItems call in OnListChanged.
        /// </summary>
        IPeakIdentification m_CurrentRootItem;

        # region List Operations

        protected override void InsertItem(int index, T item)
        {
            CustomHookPropertyChanged(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Unhooks only when the index is within Count; an out-of-range index is left for the
            // base removal to deal with.
            if (Count > index)
            {
                T item = this[index];
                CustomUnHookPropertyChanged(item);
            }

            base.RemoveItem(index);
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // Clearing the recorded root at the start of each notification lets the linked-item
            // check below pass for this event.
            m_CurrentRootItem = null;
            // A pending property name is used only when the event's NewIndex points at an
            // existing, non-null item; otherwise it stays pending for a later event.
            if (m_TempPropertyName != null && m_TempPropertyName.Length > 0)
            {
                if (e.NewIndex >= 0 && e.NewIndex < this.Count)
                {
                    T item = this[e.NewIndex];
                    if (item != null)
                    {
                        PropertyDescriptor pd = null;
                        // Looks the name up first among the item properties and then among the
                        // list type's own properties; if neither has it, the rebuilt arguments
                        // carry a null descriptor.
                        pd = GetItemProperties(null).Find(m_TempPropertyName, false);
                        if (null == pd)
                        {
                            pd = TypeDescriptor.GetProperties(GetType()).Find(m_TempPropertyName, false);
                        }

                        // The rebuilt arguments keep the change type and index but now carry the
                        // looked-up descriptor, so handlers can see which property changed.
                        e = new ListChangedEventArgs(e.ListChangedType, e.NewIndex, pd);
                        m_TempPropertyName = string.Empty;
                    }
                }
            }

            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                // An ItemChanged event with no descriptor returns here, so it is never passed to
                // base.OnListChanged.
                if (e.PropertyDescriptor == null)
                    return;

                T rootItem = Items[e.NewIndex];
                // Values are copied to linked items only for properties that are not discrete on
                // the root, only when the root is in a link group, and only when no root is
                // recorded. AddLinkedItem marks Channel discrete, so a Channel edit stays on its
                // item, while a Name edit reaches UpdateLinkedItems unless Name was also marked
                // discrete.
                if (!rootItem.IsDiscreteProperty(e.PropertyDescriptor.Name)
                    && m_CurrentRootItem == null
                    && rootItem.IsLinkedItem)
                {
                    m_CurrentRootItem = rootItem;
                    UpdateLinkedItems(e.PropertyDescriptor, rootItem);
                    m_CurrentRootItem = null;
                }
            }

            base.OnListChanged(e);
        }

        private bool m_GeneratingList;
        private bool m_UpdatingLinkedItems;
        protected bool GeneratingList
        {
            get { return m_GeneratingList; }
            set { m_GeneratingList = value; }
        }

        /// <summary>
        /// Adds linkedItem to rootItem's link group unless another member of that group already has
        /// an equal channel value; in that case nothing happens. The root's own channel is not
        /// compared, because GetLinkedItems leaves the root out.
        /// </summary>
        public void AddLinkedItem(T rootItem, T linkedItem)
        {
            IList<T> linkedItems = GetLinkedItems(rootItem);
            bool channelExists = false;
            foreach (T item in linkedItems)
            {
                if (item.Channel.Value.Equals(linkedItem.Channel.Value))
                {
                    channelExists = true;
                    break;
                }
            }

            if (!channelExists)
            {
                // A root that is not yet in a link group gets a new Guid here, which starts the
                // group.
                if (!rootItem.IsLinkedItem)
                {
                    rootItem.LinkedItem = Guid.NewGuid();
                }
                // Marking Channel discrete on both items stops OnListChanged from copying channel
                // edits between them.
                rootItem.AddToDiscreteProperties("Channel");
                linkedItem.AddToDiscreteProperties("Channel");
                Add(linkedItem);
                // The group Guid is copied after Add, so the item is already in the list when it
                // joins the group.
                linkedItem.LinkedItem = rootItem.LinkedItem;
            }
        }

        /// <summary>
        /// Collects the members of rootItem's link group in list order, leaving out rootItem itself
        /// as decided by Equals. The result is a new list, so changing it does not change this one.
        /// </summary>
        public List<T> GetLinkedItems(T rootItem)
        {
            List<T> linkedItems = new List<T>();

            foreach (T item in Items)
            {
                if (item.IsLinkedItem &&
                    item.LinkedItem == rootItem.LinkedItem &&
                    !item.Equals(rootItem))
                {
                    linkedItems.Add(item);
                }
            }
            return linkedItems;
        }

        #endregion

        #region Fields

        /// <summary>
        /// 原始字段，修改后hash时要改为原始字段对应原来的值
        /// </summary>
        protected abstract IFieldCollection OriginalDefaultFieldCollectionOfInstance { get; }
        /// <summary>
        /// SR1 Hotfix之后的字段集合。
        /// hash的时候需要手工指定这个集合.
        /// </summary>
        protected abstract ISet<string> ClassicFields72SR1OfInstance { get; }
        /// <summary>
        /// 是否为读取数据模式
        /// </summary>
        /// <remarks>注：如果是读取数据模式，会限制添加自定义列</remarks>
        protected abstract bool LoadDataMode { get; }

        /// <summary>
        /// 将成员属性字段赋值到fieldCollection中
        /// </summary>
        protected abstract void FillFieldDefinition();
        /// <summary>
        /// 将默认的成员属性字段赋值到fieldCollection中
        /// </summary>
        /// <param name="fieldCollection">目标字段列表</param>
        protected static void FillDefaultFieldDefinition(IFieldCollection fieldCollection)
        {
            // Adds the fixed default columns in this order: Name, Channel, Comment, Group, Factor,
            // Integration, four manual calibration coefficients, then CalibrationType. Defaults
            // and labels come from the globalization attributes of PeakIdentification properties,
            // and every field except Integration also gets type definitions cloned from
            // PeakIdentificationDefaults.Instance.
            GlobalizedPropertyAttributeInfo globalization = new GlobalizedPropertyAttributeInfo(typeof(PeakIdentification));


            //Name
            fieldCollection.Add(new Field("Name",
                                globalization.GetPropertyAttributeValue("Name", GlobalizedPropertyAttributeType.DefaultValue), 
                                globalization.GetPropertyAttributeValue("Name", GlobalizedPropertyAttributeType.Label), 
                                PeakIdentificationDefaults.Instance.CloneTypes("Name")));
            //Channel
            fieldCollection.Add(new Field("Channel",
                                globalization.GetPropertyAttributeValue("Channel", GlobalizedPropertyAttributeType.DefaultValue),
                                globalization.GetPropertyAttributeValue("Channel", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("Channel")));
            //Comment
            fieldCollection.Add(new Field("Comment",
                                globalization.GetPropertyAttributeValue("Comment", GlobalizedPropertyAttributeType.DefaultValue),
                                globalization.GetPropertyAttributeValue("Comment", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("Comment")));
            //Group
            fieldCollection.Add(new Field("Group",
                                globalization.GetPropertyAttributeValue("Group", GlobalizedPropertyAttributeType.DefaultValue),
                                globalization.GetPropertyAttributeValue("Group", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("Group")));
            //Factor
            fieldCollection.Add(new Field("Factor",
                                globalization.GetPropertyAttributeValue("Factor", GlobalizedPropertyAttributeType.DefaultValue),
                                globalization.GetPropertyAttributeValue("Factor", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("Factor")));
            //Integration
            fieldCollection.Add(new Field("Integration",
                                globalization.GetPropertyAttributeValue("Integration", GlobalizedPropertyAttributeType.DefaultValue),
                                globalization.GetPropertyAttributeValue("Integration", GlobalizedPropertyAttributeType.Label)));

            // The coefficient fields read their attribute values from the CalibrationType type,
            // using the name without the prefix: the field mapped as "CalibrationType_ManualC2"
            // takes the "ManualC2" default and label.
            GlobalizedPropertyAttributeInfo calibrationTypeGlobalization = new GlobalizedPropertyAttributeInfo(typeof(CalibrationType));
            //CalibrationType_ManualC0
            string calibrationPrefix = "CalibrationType_Manual";
            fieldCollection.Add(new Field(calibrationPrefix + "C0",
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC0", GlobalizedPropertyAttributeType.DefaultValue),
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC0", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("CalibrationType_ManualC0")));
            //CalibrationType_ManualC1
            fieldCollection.Add(new Field(calibrationPrefix + "C1",
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC1", GlobalizedPropertyAttributeType.DefaultValue),
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC1", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("CalibrationType_ManualC1")));
            //CalibrationType_ManualC2
            fieldCollection.Add(new Field(calibrationPrefix + "C2",
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC2", GlobalizedPropertyAttributeType.DefaultValue),
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC2", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("CalibrationType_ManualC2")));
            //CalibrationType_ManualC3
            fieldCollection.Add(new Field(calibrationPrefix + "C3",
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC3", GlobalizedPropertyAttributeType.DefaultValue),
                                calibrationTypeGlobalization.GetPropertyAttributeValue("ManualC3", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("CalibrationType_ManualC3")));

            //CalibrationType
            fieldCollection.Add(new Field("CalibrationType",
                                globalization.GetPropertyAttributeValue("CalibrationType", GlobalizedPropertyAttributeType.DefaultValue),
                                globalization.GetPropertyAttributeValue("CalibrationType", GlobalizedPropertyAttributeType.Label),
                                PeakIdentificationDefaults.Instance.CloneTypes("CalibrationType")));
        }

        /// <summary>
        /// 创建新item后，将Name属性添加一个唯一值
        /// </summary>
        /// <returns>唯一的名称</returns>
        protected string CreateUniqueName()
        {
            return PeakIdentificationListUtil.GenerateUniqueItemName(this);
        }

        private void HookEventNotifications()
        {
            // Unhooking first makes repeated calls leave one subscription per event, since
            // removing a handler that is not subscribed does nothing.
            UnhookEventNotifications();
            m_CustomFieldCollection.CustomFieldAdded += OnCustomFieldAdded;
            m_CustomFieldCollection.CustomFieldRemoved += OnCustomFieldRemoved;
            m_CustomFieldCollection.CustomFieldRenamed += OnCustomFieldRenamed;
        }

        private void UnhookEventNotifications()
        {
            // Works on whichever collection m_CustomFieldCollection refers to at the time of the
            // call.
            m_CustomFieldCollection.CustomFieldAdded -= OnCustomFieldAdded;
            m_CustomFieldCollection.CustomFieldRemoved -= OnCustomFieldRemoved;
            m_CustomFieldCollection.CustomFieldRenamed -= OnCustomFieldRenamed;
        }

        protected IList<T> GetItemsOfChannel(string channel)
        {
            // Applies the static channel filter to this list itself.
            return GetItemsOfChannel(this, channel);
        }

        /// <summary>
        /// 按通道过滤得到物质
        /// </summary>
        /// <param name="items">物质列表</param>
        /// <param name="channel">通道</param>
        /// <returns>本通道物质列表，如果当前通道无单独物质，则返回全部通道物质</returns>
        public static IList<T> GetItemsOfChannel(IList<T> items, string channel)
        {
            // Works in two passes. The first takes items whose channel equals the requested one,
            // ignoring case, and records their names; the second adds "All_Channels" items whose
            // names were not recorded. Example: A on "CH1", "a" on All_Channels and X on
            // All_Channels, queried with "ch1", give [A, X], because "a" matches "A" when case is
            // ignored.
            StringComparer stringComparer = StringComparer.InvariantCultureIgnoreCase;
            List<T> list = new List<T>();
            // 先存进来channel特有的
            HashSet<string> existedNames = new HashSet<string>(stringComparer);
            foreach (T item in items)
            {
                if (stringComparer.Equals(item.Channel.Value, channel))
                {
                    list.Add(item);
                    existedNames.Add((string)item.Name);
                }
            }

            // 这个通道没有的，再从all channels里找，并且不能有重复
            foreach (T item in items)
            {
                // A query for "All_Channels" itself collects every global item in the first pass;
                // the second pass then finds all their names recorded and adds nothing.
                if (stringComparer.Equals(item.Channel.Value, "All_Channels")) // 没有这个通道特有的，增加全局的
                {
                    if (!existedNames.Contains(item.Name.Value)) // 与这个通道特有的名称没有重复的
                    {
                        list.Add(item);
                    }
                }
            }

            return list;
        }

        #endregion

        #region Serialization

        private static IEnumerable<Type> GetKnownTypes()
        {
            // Built on the first call and then cached in the static list. The class attribute
            // refers to this method by the string "GetKnownTypes".
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(FieldCollection));
                m_KnownTypeList.Add(typeof(PeakIdentification));
                m_KnownTypeList.Add(typeof(CustomFieldCollection));
            }
            return m_KnownTypeList;
        }
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Overriden from ICmSerializable
        /// </summary>
        public virtual void ReadFrom(ICmSerializationSource source)
        {
            // WriteTo stores only fields that differ from the defaults, so the read collection
            // first gets type information from the instance's default collection, then from the
            // collection the constructor built, and only then replaces m_FieldCollection.
            FieldCollection fields = source.ReadKnownObject<FieldCollection>("FieldCollection", true);
            if (fields != null)
            {
                fields.AddComplementaryTypeInformation(OriginalDefaultFieldCollectionOfInstance, true);

                fields.AddComplementaryTypeInformation(m_FieldCollection, false);
            }
            m_FieldCollection = fields;
            m_CustomFieldCollection = source.ReadKnownObject<CustomFieldCollection>("CustomFieldCollection", true);

            // Custom field events stay unhooked while the peaks are added, and
            // HookEventNotifications then attaches them to the newly read collection.
            UnhookEventNotifications();

            foreach (ICmSerializationSource child in source.SubSources)
            {
                // Only sub-sources named after T's simple type name are read as peaks, which
                // matches the sub-target name WriteTo uses; any other sub-source is ignored. Each
                // peak is added through Add.
                if (child.Name == typeof(T).Name)
                {
                    IPeakIdentification peak = child.ReadKnownObject<IPeakIdentification>(string.Empty, true);
                    this.Add((T)peak);
                }
            }

            HookEventNotifications();
        }

        /// <summary>
        /// Overriden from ICmSerializable
        /// </summary>
        public virtual void WriteTo(ICmSerializationTarget target)
        {
            // drop default copy to save space
            FieldCollection fields = new FieldCollection();
            {
                // A field is written only if the default collection lacks its mapping name or
                // holds an unequal field under it. Example: an unchanged default Name field is
                // left out, a Name field that differs from the default is written, and a field
                // missing from the defaults is always written.
                foreach (IField field in this.FieldCollection)
                {
                    if (!OriginalDefaultFieldCollectionOfInstance.Contains(field.MappingName) || !field.Equals(OriginalDefaultFieldCollectionOfInstance[field.MappingName]))
                    {
                        fields.Add(field);
                    }
                }
            }
            target.WriteObject("FieldCollection", fields);
            target.WriteObject("CustomFieldCollection", this.CustomFieldCollection);
            // Each item gets its own sub-target named after T's simple type name, and ReadFrom
            // finds items by that name.
            foreach (T item in Items)
            {
                IPeakIdentification peak = item;
                target.AddSubTarget(typeof(T).Name).WriteObject(string.Empty, peak);
            }
        }

        /// <summary>
        /// Overriden from ICmFormattedSerializable
        /// </summary>
        public virtual void WriteTo(Mivotor.Common.Serialization.ICmFormattedSerializationTarget target)
        {
            // The formatted output holds only the items, each written under its name together with
            // its RelativeId; fields and custom fields are left out.
            foreach (T item in Items)
            {
                IPeakIdentification peak = item;
                target.WriteObject(peak.Name.ToString(), peak as ICmFormattedSerializable, peak.RelativeId.ToString());
            }
        }

        #endregion

        #region ICmExtensibleDataObject Members
        public Mivotor.Common.Serialization.CmExtensionDataObject ExtensionData { get; set; }
        #endregion

        #region compare
        /// <summary>
        /// Compares the listA and listB.
        /// </summary>
        /// <param name="listA">The list A.</param>
        /// <param name="listB">The list B.</param>
        public static bool ComparePeakIdentificationList(IPeakIdentificationList listA, IPeakIdentificationList listB)
        {
            // Both lists are required; a null list throws ArgumentNullException.
            if (listA == null)
                throw new ArgumentNullException("listA");
            if (listB == null)
                throw new ArgumentNullException("listB");

            // Items are compared by position, so the same items in another order make the lists
            // unequal. The field and custom field collections are compared only after all items
            // match.
            if (listA.Count != listB.Count)
                return false;
            for (int i = 0; i < listA.Count; i++)
            {
                IPeakIdentification pA = listA[i] as IPeakIdentification;
                IPeakIdentification pB = listB[i] as IPeakIdentification;

                if (!PeakIdentification.ComparePeakIdentification(pA, pB, false, true))
                    return false;
            }
            //最后比较field
            if (!Mivotor.Chromeleon.Data.FieldCollection.CompareFieldCollection(listA.FieldCollection, listB.FieldCollection))
                return false;
            //比较custom field
            if (!Mivotor.Chromeleon.Data.FieldCollection.CompareFieldCollection(listA.CustomFieldCollection, listB.CustomFieldCollection))
                return false;

            return true;
        }
        #endregion

        #region Hash
        /// <summary>
        /// AddToHash
        /// </summary>
        /// <param name="writer">hash writer</param>
        public override void AddToHash(IHashWriter writer)
        {
            // Mapping names of the four manual coefficient fields, which get special handling
            // under older hash methods when verifying.
            string[] manuals = new string[]{ 
                "CalibrationType_ManualC0",
                "CalibrationType_ManualC1",
                "CalibrationType_ManualC2",
                "CalibrationType_ManualC3"};

            //先写底层Item元素的信息
            base.AddToHash(writer);

            // The field part of the hash starts from the collection GetCollectionForHash builds
            // from the current fields, the defaults and the ClassicFields72SR1 set. Because the
            // base call writes the items first and the custom fields are written last, changing
            // this order changes the hash.
            IFieldCollection fieldCollection = Mivotor.Chromeleon.Data.FieldCollection.GetCollectionForHash(this.FieldCollection, OriginalDefaultFieldCollectionOfInstance, ClassicFields72SR1OfInstance);
            FieldCollection fields = new FieldCollection();
            foreach (IField field in fieldCollection)
            {
                // Lets derived classes leave out fields depending on the submit version; the base
                // version keeps all of them.
                if (!IsHashableField(field, writer.SubmitVersion)) continue;

                // Retention and ConcentrationLevel go through the same reductions as
                // GetFieldCollectionToSave, so type definitions that the helpers report as
                // unchanged do not enter the hash.
                if (field.MappingName == "Retention")
                {
                    AddRetentionFieldForHashingOrSaving(fields, field);
                }
                else if (field.MappingName == "ConcentrationLevel")
                {
                    AddConcentrationLevelToleranceForHashingOrSaving(fields, field);
                }
                else
                {
                    fields.Add(field);
                }
            }

            // When verifying, methods at or above ReferenceCopy hash the reduced fields directly,
            // while lower methods hash a rewritten copy.
            if (writer.IsVerifying)
            {
                if (writer.Method >= ItemHashMethod.ReferenceCopy)
                {
                    writer.WriteObject(fields);
                }
                else
                {
                    // Fields that need changes are cloned first, so hashing leaves the live field
                    // definitions unmodified.
                    FieldCollection tempFiledCollection = new FieldCollection();
                    foreach (IField field in fields)
                    {
                        if (field.MappingName == "Channel")
                        {
                            IField clonedField = field.Clone() as IField;
                            ITypeString typeChannel = clonedField.TypeDefinitionCollection["Channel"] as ITypeString;
                            if (typeChannel != null)
                            {
                                // In the Channel type definition, the discrete value named
                                // "All_Channels" is replaced by one with the same value and the
                                // name "All Channels".
                                var item = typeChannel.DiscreteValues.FirstOrDefault(d => d.Name.Equals("All_Channels"));
                                if (item != null)
                                {
                                    var newDiscreteValues = typeChannel.DiscreteValues as DiscreteValueCollection<string>;
                                    newDiscreteValues.Remove(item);
                                    newDiscreteValues.Add(new DiscreteValue<string>(item.Value, "All Channels"));
                                }
                            }
                            tempFiledCollection.Add(clonedField);
                        }
                        else if (manuals.Contains(field.MappingName))
                        {
                            IField clonedField = field.Clone() as IField;
                            // Manual coefficient fields are adjusted on the clone according to the
                            // submit version.
                            FixCalibrationManualHash(clonedField, writer.SubmitVersion);
                            tempFiledCollection.Add(clonedField);
                        }
                        else
                        {
                            tempFiledCollection.Add(field);
                        }
                    }
                    writer.WriteObject(tempFiledCollection);
                }
            }
            else
            {
                writer.WriteObject(fields);

                // A hash written outside verification declares that it needs at least the
                // ReferenceCopy method.
                writer.NeedAtLeast(ItemHashMethod.ReferenceCopy);
            }

            writer.WriteObject(CustomFieldCollection);

        }

        /// <summary>
        /// 增加ConcentrationLevel类型的计算项，仅当公差范围有改动时才保留公差定义
        /// </summary>
        /// <param name="fields">要保存的methodFile中的字段集合</param>
        /// <param name="field">ConcentrationLevel字段</param>
        private static void AddConcentrationLevelToleranceForHashingOrSaving(FieldCollection fields, IField field)
        {
            // If the ConcentrationLevel field's tolerance type definition is reported unchanged,
            // the field is replaced by a copy without it; if it has changed, the field is kept
            // whole.
            if (!ConcentrationLevel.IsToleranceTypeDefinitionChanged(field))
            {
                field = ConcentrationLevel.CloneWithoutTolerance(field);
            }

            fields.Add(field);
        }

        private static void AddRetentionFieldForHashingOrSaving(FieldCollection fields, IField field)
        {
            // Same pattern for Retention: the field is kept whole only when its retention type
            // definition has changed; otherwise a copy without that definition is added.
            fields.Add(Retention.RtsTypeDefChanged(field) ? field : Retention.CloneFieldWithoutRstTypeDefinition(field));
        }

        /// <summary>
        /// 手工校准的Param在71SR1MUa版本之前的hash值需要变
        /// </summary>
        /// <param name="clonedField"></param>
        /// <param name="submitVersion"></param>
        private static void FixCalibrationManualHash(IField clonedField, Version submitVersion)
        {
            // Example: a coefficient field with Digits 6 and a submit version below
            // Version71SR1MUa is hashed with Digits 3. Digits 4, or a version at or above that
            // constant, leaves it as it is, and a type definition that is not TypeNumeric is
            // skipped.
            TypeNumeric typeNumeric = clonedField.TypeDefinitionCollection[clonedField.MappingName] as TypeNumeric;
            if (typeNumeric != null && typeNumeric.Digits == 6 && submitVersion < Chromeleon.Data.Common.SchemaVersions.Version71SR1MUa)
            {
                typeNumeric.Digits = 3;
            }
        }

        #region Used in 7.2SR4
        /// <summary>
        /// 判断该列是否应该加入hash计算
        /// </summary>
        /// <param name="field"></param>
        /// <param name="submitVersion"></param>
        /// <returns></returns>
        protected virtual bool IsHashableField(IField field, Version submitVersion)
        {
            // The default accepts every field, so the hash includes all fields unless a derived
            // class overrides this.
            return true;
        }
        #endregion

        #endregion
    }
}
