/*
 * Lets peaks of a time range that no component identifies be quantified as groups, each with a
 * start and end time. A group takes the types of its times from the field collection of its owning
 * list, or from a default type in minutes when it has no list. It checks its times against those
 * types and requires the start not to be after the end. All checks are skipped while the owning
 * processing method is in load data mode. Event notifications are unhooked before the time
 * instances are replaced and hooked again afterwards. The list sets and clears each group's Parent
 * as groups are added and removed. It finds load data mode through its component table's parent
 * processing method and provides shared default fields that are built once under a lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The peaks of a time range that no component identifies, quantified together (with the
    /// calibration of a component or a response factor).
    /// </summary>
    [CmDataContract(KnownTypes = "GetGroupKnownTypes")]
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
    public class UnidentifiedPeakGroup : PeakIdentification, IUnidentifiedPeakGroup
    {
        /// <summary>
        /// These names serve as serialization keys, as field names in the list's field collection
        /// and as keys of the globalized names.
        /// </summary>
        public const string PropertyStartTime = "StartTime";
        public const string PropertyEndTime = "EndTime";

        private NumericValue m_StartTime;
        private NumericValue m_EndTime;

        /// <summary>A group (for reading stored data).</summary>
        public UnidentifiedPeakGroup()
        {
            // Every constructor except the copy constructor creates both times with the default
            // types.
            CreateTimes();
        }

        internal UnidentifiedPeakGroup(string name, IFieldCollection fieldCollection)
            : base(name, fieldCollection)
        {
            CreateTimes();
        }

        internal UnidentifiedPeakGroup(Guid id, Guid copiedId, int relativeId)
            : base(id, copiedId, relativeId)
        {
            CreateTimes();
        }

        internal UnidentifiedPeakGroup(UnidentifiedPeakGroup other)
            : base(other)
        {
            // The times are cloned, so a copy never shares its time values with the original.
            m_StartTime = other.m_StartTime.Clone() as NumericValue;
            m_EndTime = other.m_EndTime.Clone() as NumericValue;
            // Hooks only after both times are set, so notifications attach to the copied
            // instances.
            HookEventNotifications(typeof(IUnidentifiedPeakGroup));
        }

        [GlobalizedProperty(DisplayNameId = "UnidentifiedPeakGroup_StartTime_DisplayName",
            DescriptionId = "UnidentifiedPeakGroup_StartTime_Description",
            ShortNameId = "UnidentifiedPeakGroup_StartTime_ShortName")]
        public NumericValue StartTime
        {
            get { return m_StartTime; }
        }

        [GlobalizedProperty(DisplayNameId = "UnidentifiedPeakGroup_EndTime_DisplayName",
            DescriptionId = "UnidentifiedPeakGroup_EndTime_Description",
            ShortNameId = "UnidentifiedPeakGroup_EndTime_ShortName")]
        public NumericValue EndTime
        {
            get { return m_EndTime; }
        }

        public override string ToString()
        {
            // A group is shown by its name alone, without its times.
            return Name.ToString();
        }

        public override object Clone()
        {
            return new UnidentifiedPeakGroup(this);
        }

        protected override bool GetLoadDataMode(IPeakIdentificationList list)
        {
            var groups = list as UnidentifiedPeakGroupList;
            // Load data mode holds only when the list is an UnidentifiedPeakGroupList whose
            // component list's parent is a ProcessingMethod in that mode; any missing link gives
            // false.
            var processingMethod = groups == null || groups.ComponentList == null ? null : groups.ComponentList.Parent as ProcessingMethod;
            return processingMethod != null && processingMethod.LoadDataMode;
        }

        protected override void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
        {
            // The base part is applied first, then the times take the types of the new list's
            // fields, cloned when cloneTypes is set.
            base.ApplyParent(list, cloneTypes, checkValues);
            // Without a list, both times get the default type in minutes.
            IFieldCollection fieldCollection = list == null ? null : list.FieldCollection;
            m_StartTime.ChangeType(GetTimeType(PropertyStartTime, fieldCollection, cloneTypes), true, checkValues);
            m_EndTime.ChangeType(GetTimeType(PropertyEndTime, fieldCollection, cloneTypes), true, checkValues);
        }

        /// <summary>The times must fit their types and the group must not end before it starts.</summary>
        protected override bool IsValid(IPeakIdentificationList list)
        {
            // While loading, every group counts as valid, so stored data is accepted as it stands.
            if (GetLoadDataMode(list))
            {
                return true;
            }
            if (!base.IsValid(list))
            {
                return false;
            }
            IFieldCollection fieldCollection = list == null ? null : list.FieldCollection;
            // Each time is checked as its invariant-culture text against the type of its field.
            if (!IsTimeValid(m_StartTime, GetTimeType(PropertyStartTime, fieldCollection, false))
                || !IsTimeValid(m_EndTime, GetTimeType(PropertyEndTime, fieldCollection, false)))
            {
                return false;
            }
            // A missing time passes; with both set, start must not exceed end, so 2.5 to 1.0 fails
            // while 1.0 to 1.0 passes.
            return !m_StartTime.Value.HasValue || !m_EndTime.Value.HasValue || m_StartTime.Value <= m_EndTime.Value;
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            // Unhooks after the base read and before the times are replaced, so the old instances
            // stop notifying.
            UnhookEventNotifications(typeof(IUnidentifiedPeakGroup));
            // Unlike BaselineNoiseRange, the result is not combined with the current value, so
            // whatever the read gives replaces both times.
            m_StartTime = source.ReadKnownObject<NumericValue>(PropertyStartTime, true);
            m_EndTime = source.ReadKnownObject<NumericValue>(PropertyEndTime, true);
            // Hooks the newly read times.
            HookEventNotifications(typeof(IUnidentifiedPeakGroup));
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteObject(PropertyStartTime, m_StartTime);
            target.WriteObject(PropertyEndTime, m_EndTime);
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            var info = new GlobalizedPropertyAttributeInfo(typeof(UnidentifiedPeakGroup));
            // Each time is labelled with its globalized short name and written as its text.
            target.WriteProperty(info.GetPropertyAttributeValue(PropertyStartTime, GlobalizedPropertyAttributeType.ShortName), StartTime.ToString());
            target.WriteProperty(info.GetPropertyAttributeValue(PropertyEndTime, GlobalizedPropertyAttributeType.ShortName), EndTime.ToString());
        }

        public override void AddToHash(IHashWriter writer)
        {
            base.AddToHash(writer);
            // The times are hashed after the base data in a fixed order, start before end, so
            // equal groups give equal hashes.
            writer.WriteDouble(StartTime.Value);
            writer.WriteDouble(EndTime.Value);
        }

        private void CreateTimes()
        {
            UnhookEventNotifications(typeof(IUnidentifiedPeakGroup));
            // Both times default to 0; the end time does not start at 1 as in BaselineNoiseRange.
            m_StartTime = new NumericValue(GetTimeType(PropertyStartTime, null, false) as ITypeNumeric) { UncheckedValue = 0 };
            m_EndTime = new NumericValue(GetTimeType(PropertyEndTime, null, false) as ITypeNumeric) { UncheckedValue = 0 };
            HookEventNotifications(typeof(IUnidentifiedPeakGroup));
        }

        /// <summary>The type of a time of the group: from the list's field, else a time in minutes.</summary>
        private static IType GetTimeType(string propertyName, IFieldCollection fieldCollection, bool cloneType)
        {
            if (fieldCollection != null && fieldCollection.Contains(propertyName))
            {
                // The field keeps the type under the same property name in its
                // TypeDefinitionCollection.
                IType type = fieldCollection[propertyName].TypeDefinitionCollection[propertyName];
                // A clone lets the group change its type without changing the type held by the
                // field.
                return cloneType ? (IType)type.Clone() : type;
            }
            // A new default type is created on each call, ranging from 0 to RetentionTimeMaxValue
            // in "min".
            return new TypeNumeric(new Range<double>(0, DetectionDefaultsBase.RetentionTimeMaxValue), 0, 3, "min");
        }

        private static bool IsTimeValid(NumericValue time, IType type)
        {
            // Going through invariant text applies the type's own parsing and range checks to the
            // current value.
            return type.Validate(time.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat).Success;
        }

        private static IEnumerable<Type> GetGroupKnownTypes()
        {
            // Types allowed when a group is read back through its data contract.
            return new[] { typeof(NumericValue), typeof(StringValue), typeof(CalibrationType), typeof(Integration) };
        }
    }

    /// <summary>
    /// The unidentified peak groups of a processing method; their calibration may refer to the
    /// components of the method's component table.
    /// </summary>
    [CmDataContract(KnownTypes = "GetGroupListKnownTypes")]
    public class UnidentifiedPeakGroupList : PeakIdentificationList<IUnidentifiedPeakGroup>, IUnidentifiedPeakGroupList
    {
        /// <summary>
        /// One lock guards both lazily built statics.
        /// </summary>
        private static readonly object s_SyncRoot = new object();
        private static FieldCollection s_OriginalFieldCollection;
        private static ISet<string> s_ClassicFields;

        /// <summary>
        /// Gives the list access to the processing method that decides load data mode.
        /// </summary>
        private IComponentList m_ComponentList;

        internal UnidentifiedPeakGroupList()
        {
        }

        public UnidentifiedPeakGroupList(IComponentList componentList)
        {
            m_ComponentList = componentList;
        }

        /// <summary>A copy of the groups for the processing method, referring to its component table.</summary>
        internal UnidentifiedPeakGroupList(UnidentifiedPeakGroupList other, IProcessingMethod processingMethod)
            : base(other)
        {
            // The copy refers to the given method's component table, not to the table of the
            // source list.
            m_ComponentList = processingMethod == null ? null : processingMethod.Components;
            if (other == null)
            {
                return;
            }
            // GeneratingList stays set only while the clones are added; the finally resets it even
            // when a clone throws.
            GeneratingList = true;
            try
            {
                foreach (IUnidentifiedPeakGroup group in other)
                {
                    Add((IUnidentifiedPeakGroup)group.Clone());
                }
            }
            finally
            {
                GeneratingList = false;
            }
        }

        /// <summary>The built-in fields: those of every peak identification, start and end time.</summary>
        public static IFieldCollection OriginalDefaultFieldCollection
        {
            get
            {
                lock (s_SyncRoot)
                {
                    if (s_OriginalFieldCollection == null)
                    {
                        var fields = new FieldCollection();
                        // Fields common to every peak identification come first, then the start
                        // and end times.
                        FillDefaultFieldDefinition(fields);
                        var globalization = new GlobalizedPropertyAttributeInfo(typeof(UnidentifiedPeakGroup));
                        foreach (string time in new[] { UnidentifiedPeakGroup.PropertyStartTime, UnidentifiedPeakGroup.PropertyEndTime })
                        {
                            // Each time field gets its globalized short and long names and a type
                            // from 0 to RetentionTimeMaxValue in "min".
                            fields.Add(new Field(time,
                                globalization.GetPropertyAttributeValue(time, GlobalizedPropertyAttributeType.ShortName),
                                globalization.GetPropertyAttributeValue(time, GlobalizedPropertyAttributeType.LongName),
                                new TypeNumeric(new Range<double>(0, DetectionDefaultsBase.RetentionTimeMaxValue), 0, 3, "min")));
                        }
                        s_OriginalFieldCollection = fields;
                    }
                    return s_OriginalFieldCollection;
                }
            }
        }

        public static ISet<string> ClassicFields72SR1
        {
            get
            {
                lock (s_SyncRoot)
                {
                    // Built once on first access, inside the lock.
                    return s_ClassicFields ?? (s_ClassicFields = new HashSet<string>(
                        new[] { "Name", "Channel", "Comment", "Group", "Factor", "Integration", "CalibrationType", UnidentifiedPeakGroup.PropertyStartTime, UnidentifiedPeakGroup.PropertyEndTime }));
                }
            }
        }

        [Browsable(false)]
        public IComponentList ComponentList
        {
            get { return m_ComponentList; }
            internal set { m_ComponentList = value; }
        }

        protected override IFieldCollection OriginalDefaultFieldCollectionOfInstance
        {
            get { return OriginalDefaultFieldCollection; }
        }

        protected override ISet<string> ClassicFields72SR1OfInstance
        {
            get { return ClassicFields72SR1; }
        }

        protected override bool LoadDataMode
        {
            get
            {
                // The list is in load data mode only when its component table's parent is a
                // ProcessingMethod in that mode.
                var processingMethod = m_ComponentList == null ? null : m_ComponentList.Parent as ProcessingMethod;
                return processingMethod != null && processingMethod.LoadDataMode;
            }
        }

        public IList<IUnidentifiedPeakGroup> GetUnidentifiedPeakGroupsOfChannel(string name)
        {
            return GetItemsOfChannel(name);
        }

        /// <summary>Adds a new group with the types of the list's fields, under the name (a unique one where none is given).</summary>
        public IUnidentifiedPeakGroup CreateUnidentifiedPeakGroup(string name)
        {
            // A null or empty name gets a unique generated name, and the group takes the types of
            // this list's fields.
            var group = new UnidentifiedPeakGroup(string.IsNullOrEmpty(name) ? CreateUniqueName() : name, FieldCollection);
            // Adding goes through InsertItem, which sets the group's Parent.
            Add(group);
            return group;
        }

        protected override void FillFieldDefinition()
        {
            foreach (IField field in OriginalDefaultFieldCollection)
            {
                // Each field is cloned, so this list can change its fields without changing the
                // shared defaults.
                FieldCollection.Add(field.Clone() as IField);
            }
        }

        protected override void InsertItem(int index, IUnidentifiedPeakGroup item)
        {
            var group = item as UnidentifiedPeakGroup;
            if (group != null)
            {
                // Only concrete UnidentifiedPeakGroup items get the list as Parent.
                group.Parent = this;
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is fetched before removal, because the index no longer points to it
            // afterwards; an index past the end gives null here, leaving the base method to handle
            // it.
            IUnidentifiedPeakGroup item = index < Count ? this[index] : null;
            base.RemoveItem(index);
            var group = item as UnidentifiedPeakGroup;
            if (group != null)
            {
                // Parent is cleared only after the base removal has succeeded.
                group.Parent = null;
            }
        }

        protected override object AddNewCore()
        {
            // Items added through data binding get a generated unique name.
            return CreateUnidentifiedPeakGroup(null);
        }

        private static IEnumerable<Type> GetGroupListKnownTypes()
        {
            // Types allowed when the list and its fields are read back through the data contract.
            return new[] { typeof(UnidentifiedPeakGroup), typeof(FieldCollection), typeof(CustomFieldCollection) };
        }
    }
}
