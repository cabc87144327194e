/*
 * Defines the concrete list of detection settings held by a processing method and supplies the
 * pieces DetectionSettingListBase leaves abstract. Lazily built, lock-guarded static field
 * collections act as templates. OriginalDefaultFieldCollection stays as the reference for
 * serialization and hashing, and DefaultFieldCollection is a clone of it that each new list copies
 * into its own FieldCollection. ApplyParentUpdate, called by the base on insert and remove, keeps
 * parent links in step with membership. Settings are created by AddNewCore or CreateNew and
 * written per item by the formatted WriteTo.
 */
namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data.Properties;
    using Mivotor.Chromeleon.Data.Utilities;
    using Mivotor.Common.Globalization;
    using Mivotor.Common.Serialization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// The serializer resolves known types through the private static GetKnownTypes below, which
    /// names DetectionSetting.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class DetectionSettingList :
        DetectionSettingListBase<IDetectionSetting>,
        IDetectionSettingList, ICmFormattedSerializable
    {
        internal const string FieldCollectionName = "DetectionSettings.FieldCollection";

        public DetectionSettingList()
            : base()
        {
        }

        public DetectionSettingList(IProcessingMethod processingMethod)
            : base(processingMethod)
        {
        }

        /// <summary>
        /// Creates a copy of the detection settings list.
        /// </summary>
        /// <param name="other">List to be copied.</param>
        /// <param name="method">Processing method containing copy this object.</param>
        internal DetectionSettingList(DetectionSettingList other, IProcessingMethod method)
            : base(other, method)
        {
        }

        /// <summary>
        /// The base ReadFrom calls this after a stored field collection replaces the instance one.
        /// For each default field also present by mapping name, it copies the default's long and
        /// short names onto the stored field, so display names follow the current defaults rather
        /// than what was saved. Stored fields with no default counterpart, or not of type Field,
        /// keep their names, and a null collection is skipped.
        /// </summary>
        protected override void ApplyFieldLocalization()
        {
            if (this.FieldCollection != null)
            {
                foreach (var originalField in DefaultFieldCollection)
                {
                    if (this.FieldCollection.Contains(originalField.MappingName))
                    {
                        var field = (this.FieldCollection[originalField.MappingName] as Field);
                        if (field != null)
                        {
                            field.LongName = originalField.LongName;
                            field.ShortName = originalField.ShortName;
                        }
                    }
                }
            }
        }

        protected override PropertyDescriptorCollection GetProperties()
        {
            // Binding descriptors come from the concrete DetectionSetting type, not from the item
            // interface.
            return TypeDescriptor.GetProperties(typeof(DetectionSetting));
        }

        /// <summary>
        /// The base constructors call this before this class's constructor body runs, so it may
        /// rely only on static state. Each default field is cloned so that edits to this list's
        /// fields do not reach the shared DefaultFieldCollection.
        /// </summary>
        protected override void FillFieldDefinition()
        {
            IField tmpField;
            foreach (var field in DefaultFieldCollection)
            {
                tmpField = field.Clone() as IField;
                this.FieldCollection.Add(tmpField);
            }
        }
        /// <summary>
        /// Going through Add lets the base InsertItem hook change notification and make this list
        /// the setting's parent before the setting is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var newSetting = new DetectionSetting();
            Add(newSetting);
            return newSetting;
        }

        /// <summary>
        /// Keeps each setting owned by at most one list. Removal clears the parent. Insertion
        /// claims an unowned setting, leaves one already owned by this list alone, and throws
        /// NotSupportedException when the parent is another list.
        /// </summary>
        protected override void ApplyParentUpdate(IDetectionSetting item, bool removeParentRelation)
        {
            if (removeParentRelation)
            {
                (item as DetectionSetting).Parent = null;
            }
            else
            {
                if (item.Parent != this)
                {
                    if (item.Parent == null)
                    {
                        (item as DetectionSetting).Parent = this;
                    }
                    else
                    {
                        throw new NotSupportedException(Resources.ItemBelongsToAnotherList);
                    }
                }
            }
        }

        /// <summary>
        /// One lock shared by all three lazily built static properties below.
        /// </summary>
        private static object s_SynchRoot = new object();
        private static readonly DetectionSettingComparer s_Comparer = new DetectionSettingComparer();

        private static FieldCollection s_OriginalFieldCollection;

        public static IFieldCollection OriginalDefaultFieldCollection
        {
            get
            {
                lock (s_SynchRoot)
                {
                    // Built once: first RetentionTime, Channel and SampleType from
                    // FillDefaultFieldDefinition, then ParameterName with attribute-based names
                    // and no type definition, then ParameterValue with resource names and types
                    // cloned from the detection defaults.
                    if (s_OriginalFieldCollection == null)
                    {
                        var propAttributes = new GlobalizedPropertyAttributeInfo(typeof(DetectionSetting));
                        s_OriginalFieldCollection = new FieldCollection();
                        FillDefaultFieldDefinition(s_OriginalFieldCollection, DetectionDefaults.Instance);
                    
                        s_OriginalFieldCollection.Add(new Field("ParameterName",
                                                        propAttributes.GetPropertyAttributeValue("ParameterName", GlobalizedPropertyAttributeType.ShortName),
                                                        propAttributes.GetPropertyAttributeValue("ParameterName", GlobalizedPropertyAttributeType.LongName)));

                        var definition = DetectionDefaults.Instance.CloneTypes("ParameterValue");
                        s_OriginalFieldCollection.Add(new Field("ParameterValue",
                                                        Resources.ParameterValueShortName,
                                                        Resources.ParameterValueLongName, definition));
                    }

                    return s_OriginalFieldCollection;
                }
            }
        }

        private static FieldCollection s_FieldCollection;

        public static IFieldCollection DefaultFieldCollection
        {
            get
            {
                lock (s_SynchRoot)
                {
                    if (s_FieldCollection == null)
                    {
                        // A separate clone of the original, so templates are taken from a
                        // different instance than the one used as the comparison reference.
                        s_FieldCollection = OriginalDefaultFieldCollection.Clone() as FieldCollection;
                    }

                    return s_FieldCollection;
                }
            }
        }

        private static ISet<String> s_ClassicFields;
        public static ISet<String> ClassicFields72SR1
        {
            get
            {
                lock (s_SynchRoot)
                {
                    // The field-name set the base passes to FieldCollection.GetCollectionForHash
                    // in AddToHash.
                    if (s_ClassicFields == null)
                    {
                        s_ClassicFields = new HashSet<string> { "RetentionTime",
                                                                  "Channel",
                                                                  "SampleType",
                                                                  "ParameterName",
                                                                  "ParameterValue"};
                    }

                    return s_ClassicFields;
                }
            }
        }

        /// <summary>
        /// Lets the generic base reach this type's static collections from instance code such as
        /// ReadFrom, WriteTo and AddToHash.
        /// </summary>
        protected override IFieldCollection OriginalDefaultFieldCollectionOfInstance
        {
            get
            {
                return OriginalDefaultFieldCollection;
            }
        }

        protected override ISet<string> ClassicFields72SR1OfInstance
        {
            get
            {
                return ClassicFields72SR1;
            }
        }

        /// <summary>
        /// Returns the name for this list.
        /// </summary>
        public override string GetListName(PropertyDescriptor[] listAccessors)
        {
            // The name is fixed and ignores listAccessors.
            return "Detection Parameters";
        }

        #region KnownTypes
        private static List<Type> m_KnownTypeList = null;
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(DetectionSetting));
            }
            return m_KnownTypeList;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Writes one object per setting in list order, named by its localized parameter name and
        /// keyed by its RelativeId as text.
        /// </summary>
        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (var setting in this.Items)
            {
                target.WriteObject(setting.ParameterName.ToLocalizedString(), setting as ICmFormattedSerializable, setting.RelativeId.ToString());
            }
        }

        #endregion

        public IDetectionSetting CreateNew()
        {
            // Unlike AddNewCore, this builds the setting from this list's FieldCollection and
            // neither adds it to the list nor gives it a parent.
            return new DetectionSetting(this.FieldCollection);
        }
    }
}
