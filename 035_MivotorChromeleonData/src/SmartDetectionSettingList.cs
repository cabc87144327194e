using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using ProcessingMethodResources = Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Manages a list of <see cref="SmartDetectionSetting"/>s.
    /// </summary>
    [TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
    [GlobalizedType(BaseName = ("Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources"))]
    public class SmartDetectionSettingList : DetectionSettingListBase<ISmartDetectionSetting>, ISmartDetectionSettingList
    {
        /// <summary>
        /// The field collection name of the default field collection.
        /// </summary>
        internal const string FieldCollectionName = "SmartDetectionSettings.FieldCollection";

        /// <summary>
        /// The serialization id of the supported algorithm version.
        /// </summary>
        private const string SupportedAlgorithmVersionSerializationId = "SupportedAlgorithmVersion";

        /// <summary>
        /// The serialization id of the detection settings.
        /// </summary>
        private const string SettingsSerializationId = "Settings";

        /// <summary>
        /// The original field collection supported by the SmartDetectionParameters of 7.2.0 through 7.2.5.
        /// </summary>
        private static FieldCollection s_OriginalFieldCollection;

        /// <summary>
        /// The original field collection supported by the SmartDetectionParameters of 7.2.0 SR3.
        /// </summary>
        private static FieldCollection s_Original72Sr3FieldCollection;

        /// <summary>
        /// The current field collection supported by the current smart detection parameters.
        /// </summary>
        private static FieldCollection s_FieldCollection;

        /// <summary>
        /// The set of field names that were available in Chromeleon 7.2 SR1.
        /// The set limits the possible values of the field collection of a list of smart detection parameters
        /// if it is set to contain these fields only.
        /// </summary>
        private static ISet<string> s_ClassicFields;

        /// <summary>
        /// Gets the list of known type.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// The algorithm version supported by this object.
        /// </summary>
        private Version m_SupportedAlgorithmVersion = KnownAlgorithmVersions.Initial;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="SmartDetectionSettingList"/>.
        /// </summary>
        public SmartDetectionSettingList()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SmartDetectionSettingList"/>.
        /// </summary>
        /// <param name="processingMethod">The processing method this detection setting list is added to.</param>
        public SmartDetectionSettingList(IProcessingMethod processingMethod)
            : base(processingMethod)
        {
        }

        /// <summary>
        /// Initialize a new instance of <see cref="SmartDetectionSettingList"/>.
        /// </summary>
        /// <param name="other"> The other.</param>
        /// <param name="method"> The method.</param>
        internal SmartDetectionSettingList(SmartDetectionSettingList other, IProcessingMethod method)
            : base(other, method)
        {
            // The version is copied so the copy keeps the same field set and serialization format
            // as the source list.
            m_SupportedAlgorithmVersion = other.SupportedAlgorithmVersion;
        }
        #endregion

        #region IDataItemList Implementation

        /// <inheritdoc />
        protected override void ApplyFieldLocalization()
        {
            // Nothing to localize until the field collection exists.
            if (FieldCollection == null)
            {
                return;
            }

            // Only fields present in both the default and the instance collection get the
            // default's localized texts; extra or removed fields are left alone.
            foreach (IField field in DefaultFieldCollection)
            {
                if (!FieldCollection.Contains(field.MappingName))
                {
                    continue;
                }

                var internalField = FieldCollection[field.MappingName] as Field;
                // Fields of another IField implementation cannot take new names and are skipped.
                if (internalField == null)
                {
                    continue;
                }

                // Update the localized texts.
                internalField.LongName  = field.LongName;
                internalField.ShortName = field.ShortName;
            }
        }

        protected override PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(typeof(SmartDetectionSetting));
        }

        /// <summary>
        /// Fills the internal field collection definition with the default values.
        /// </summary>
        protected override void FillFieldDefinition()
        {
            foreach (IField field in DefaultFieldCollection)
            {
                // Each default field is cloned so edits to this list's fields never reach the
                // shared static default collection.
                IField clonedField = field.Clone() as IField;
                FieldCollection.Add(clonedField);
            }
        }

        /// <inheritdoc />
        protected override object AddNewCore()
        {
            var setting = new SmartDetectionSetting();
            Add(setting);

            return setting;
        }

        /// <inheritdoc />
        protected override void ApplyParentUpdate(ISmartDetectionSetting item, bool removeParentRelation)
        {
            // Removing an item only clears its parent; adding sets it, and an item already owned
            // by another list is refused.
            if (removeParentRelation)
            {
                ((SmartDetectionSetting)item).Parent = null;
            }
            else
            {
                if (!ReferenceEquals(item.Parent, this))
                {
                    if (item.Parent == null)
                    {
                        ((SmartDetectionSetting)item).Parent = this;
                    }
                    else
                    {
                        // An item may belong to one list only.
                        throw new NotSupportedException(Resources.ItemBelongsToAnotherList);
                    }
                }
            }
        }
        #endregion

        #region IListAccessorNamer Members

        public override string GetListName(PropertyDescriptor[] listAccessors)
        {
            return ProcessingMethodResources.CobraDetectionParameters;
        }
        #endregion

        #region Static Extends

        /// <summary>
        /// Gets the default field collection.
        /// </summary>
        public static IFieldCollection OriginalDefaultFieldCollection
        {
            get
            {
                lock (s_SynchRoot)
                {
                    if (s_OriginalFieldCollection == null)
                    {
                        // Built once under the lock from the original defaults and then shared by
                        // all lists.
                        s_OriginalFieldCollection = CreateDefaultFieldCollection(SmartDetectionDefaults.OriginalInstance);
                    }

                    return s_OriginalFieldCollection;
                }
            }
        }

        /// <summary>
        /// Gets the default field collection supported by the 7.2.0 SmartDetectionParameters including SR0 to SR3.
        /// </summary>
        private static IFieldCollection Original72Sr3FieldCollection
        {
            get
            {
                lock (s_SynchRoot)
                {
                    if (s_Original72Sr3FieldCollection == null)
                    {
                        // Built once from the current defaults, which may add the
                        // NumericRangeParameterValue field.
                        s_Original72Sr3FieldCollection = CreateDefaultFieldCollection(SmartDetectionDefaults.Instance);
                    }

                    return s_Original72Sr3FieldCollection;
                }
            }
        }

        private static FieldCollection CreateDefaultFieldCollection(SmartDetectionDefaults defaults)
        {
            var attributes = new GlobalizedPropertyAttributeInfo(typeof(SmartDetectionSetting));

            var collection = new FieldCollection();

            // Add the defined fields.
            DetectionSettingListBase<ISmartDetectionSetting>.FillDefaultFieldDefinition(collection, defaults);

            // Add the other fields in order to ease the code.
            collection.Add(new Field(
                               "ParameterName",
                               attributes.GetPropertyAttributeValue("ParameterName", GlobalizedPropertyAttributeType.ShortName),
                               attributes.GetPropertyAttributeValue("ParameterName", GlobalizedPropertyAttributeType.LongName)));
            // ParameterValue takes its type definitions from the defaults, so each parameter name
            // gets its own value type.
            collection.Add(new Field(
                               "ParameterValue",
                               Resources.ParameterValueShortName,
                               Resources.ParameterValueLongName,
                               defaults.CloneTypes("ParameterValue")));

            // NumericRangeParameterValue is added only when the defaults define it, which keeps
            // the original collection without it.
            if (defaults.FieldTypes.ContainsKey("NumericRangeParameterValue"))
            {
                collection.Add(new Field(
                    "NumericRangeParameterValue",
                    Resources.ParameterValueShortName,
                    Resources.ParameterValueLongName,
                    defaults.CloneTypes("NumericRangeParameterValue")));
            }

            return collection;
        }

        /// <summary>
        /// Gets the default field collection.
        /// </summary>
        public static IFieldCollection DefaultFieldCollection
        {
            get
            {
                // This lazy initialization is thread safe!
                lock (s_SynchRoot)
                {
                    // DefaultFieldCollection is always an internal field collection. It cannot be renamed.
                    if (s_FieldCollection == null)
                    {
                        // Starts as a clone of the original collection, so changes to it never
                        // reach OriginalDefaultFieldCollection.
                        s_FieldCollection = OriginalDefaultFieldCollection.Clone() as FieldCollection;
                    }

                    return s_FieldCollection;
                }
            }
        }

        /// <summary>
        /// Gets the set of field names that were available in Chromeleon 7.2 SR1.
        /// The set limits the possible values of the field collection of a list of smart detection parameters if it
        /// is set to contain these fields only.
        /// </summary>
        public static ISet<string> ClassicFields72SR1
        {
            get
            {
                lock (s_SynchRoot)
                {
                    if (s_ClassicFields == null)
                    {
                        // Built once under the lock and returned as the same mutable set to every
                        // caller.
                        s_ClassicFields = new HashSet<string>
                        {
                            "RetentionTime",
                            "Channel",
                            "SampleType",
                            "ParameterName",
                            "ParameterValue"
                        };
                    }

                    return s_ClassicFields;
                }
            }
        }
        #endregion

        #region Implements SmartDetectionSettingListBase<T>
        /// <inheritdoc />
        protected override IFieldCollection OriginalDefaultFieldCollectionOfInstance
        {
            get
            {
                // Lists at the initial version use the original fields; any other version uses the
                // 7.2 SR3 fields.
                return m_SupportedAlgorithmVersion == KnownAlgorithmVersions.Initial
                           ? OriginalDefaultFieldCollection
                           : Original72Sr3FieldCollection;
            }
        }

        /// <inheritdoc />
        protected override ISet<string> ClassicFields72SR1OfInstance
        {
            get { return ClassicFields72SR1; }
        }

        #endregion

        #region Implements ISmartDetectionSettingList

        /// <inheritdoc />
        public Version SupportedAlgorithmVersion
        {
            get { return m_SupportedAlgorithmVersion; }
        }

        /// <summary>
        /// Gets the enumeration of the known types.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Filled lazily and without the lock; it holds only the SmartDetectionSetting type.
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();

                // Add the know types.
                m_KnownTypeList.Add(typeof(SmartDetectionSetting));
            }

            return m_KnownTypeList;
        }
        #endregion

        #region Implements the ICmFormattedSerializable

        /// <inheritdoc />
        public override void ReadFrom(ICmSerializationSource source)
        {
            string supportedAlgorithmVersion;
            // A missing version entry means data written in the initial format.
            if (source.ReadString(SupportedAlgorithmVersionSerializationId, out supportedAlgorithmVersion, false))
            {
                // Version.Parse throws on a malformed stored version string.
                m_SupportedAlgorithmVersion = Version.Parse(supportedAlgorithmVersion);
            }
            else
            {
                m_SupportedAlgorithmVersion = KnownAlgorithmVersions.Initial;
            }

            // Newer versions store the settings as nested XML under the Settings entry instead of
            // directly in the source.
            if (m_SupportedAlgorithmVersion > KnownAlgorithmVersions.Initial)
            {
                // There is a separate source to write the settings.
                // All version greater the legacy version require a designated format writing.

                // Read the detection settings another time, this time with the designated format reading.
                string settingsXml;
                source.ReadXmlData(SettingsSerializationId, out settingsXml, false);

                var settingsXmlDocument = new XmlDocument();
                // A null resolver stops external entities and DTDs from being fetched while
                // loading the stored XML.
                settingsXmlDocument.XmlResolver = null;
                settingsXmlDocument.LoadXml(settingsXml);
                // m_KnownTypeList is filled by GetKnownTypes before it is passed to the reader.
                GetKnownTypes();
                var settingsReader = new CmDataReader(settingsXmlDocument, m_KnownTypeList);
                base.ReadFrom(settingsReader.Source);
            }
            else
            {
                // All _content_ of the SmartDetectionParameters written by 7.2 RTM
                // has always been read by 7.2 RTM in the such manner. This means,
                // it must be similar to the SmartDetectionParameters written by 7.1.
                base.ReadFrom(source);
            }
        }

        /// <inheritdoc />
        public override void WriteTo(ICmSerializationTarget target)
        {
            // The initial version writes no version entry, which ReadFrom treats as the initial
            // format, so both sides stay symmetric.
            if (m_SupportedAlgorithmVersion != KnownAlgorithmVersions.Initial)
            {
                // Write the supported algorithm version to be reparsed to restore it.
                target.WriteString(SupportedAlgorithmVersionSerializationId, m_SupportedAlgorithmVersion.ToString());

                // Write the settings themselves.
                var dataWriter = new CmDataWriter();
                // Settings are written to a separate document and embedded as XML, the counterpart
                // of the nested read in ReadFrom.
                base.WriteTo(dataWriter.Target);

                var settingsXmlReader = new XmlNodeReader(dataWriter.XmlDocument);
                target.WriteXmlData(SettingsSerializationId, settingsXmlReader);
            }
            else
            {
                // All _content_ of the SmartDetectionParameters written by 7.2 RTM
                // has always been read by 7.2 RTM in the such manner. This means,
                // it must be similar to the SmartDetectionParameters written by 7.1.
                base.WriteTo(target);
            }
        }
        #endregion

        #region Implements the FormattedSerializable

        /// <inheritdoc />
        public virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (var setting in Items)
            {
                // Each setting is written under its localized parameter name, with its relative id
                // as the key.
                target.WriteObject(setting.ParameterName.ToLocalizedString(), setting as ICmFormattedSerializable, setting.RelativeId.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Create a new smart detection setting.
        /// </summary>
        /// <returns>The new smart detection setting</returns>
        public ISmartDetectionSetting CreateNew()
        {
            // The new setting uses this list's field collection, so it sees the fields of the
            // current algorithm version.
            return new SmartDetectionSetting(FieldCollection);
        }

        /// <summary>
        /// Gets the first initial detection setting from this list for the giventype.
        /// </summary>
        /// <param name="name">The  parameter name to look for. </param>
        /// <returns>The first initial detection setting for the given parameter name of <see langword="null"/>, not found.</returns>
        public ISmartDetectionSetting GetFirstInitialDetectionSetting(SmartDetectionParameterName name)
        {
            // Returns null when no setting with that name applies to all chromatograms.
            return this.FirstOrDefault(setting => setting.ParameterName == name && SmartDetectionSetting.IsInitialForAllChromatograms(setting));
        }

        /// <summary>Initializes the list of smart detection settings to use additional fields and parameters of the specified algorithm version.</summary>
        /// <remarks><para>Setting <paramref name="algorithmVersion"/> enables all fields required to set parameters up until that known version. If the version is greater than the minimum required version by the parameters currently contained in this list then additional parameters are added.</para>
        ///          <para>Moreover, the default fields of 7.2.0 through 7.2.5 are substituted in case custom fields has been set up, e.g. in questionable data files, etc.</para><para>These additional fields and parameters are not serialized with the smart detection settings in case this smart detection setting list otherwise requires a lower minimum algorithm version.</para></remarks>
        /// <param name="algorithmVersion">The algorithm version to be used.</param>
        internal void InitializeFieldsForAlgorithmVersion(Version algorithmVersion)
        {
            // Upgrading only adds missing fields and types, so calling it again at the same
            // version changes nothing.
            if (algorithmVersion >= KnownAlgorithmVersions.Smart72SR3)
            {
                // From version 7.2 RTM to 7.2 SR3 additional fields has been added.
                if (m_SupportedAlgorithmVersion < KnownAlgorithmVersions.Smart72SR3)
                {
                    // Note, the candidate smart detection settings allows for RetentionTime, ParameterValue and NumericRangeParameterValue.
                    // The parameters 7.2 SR3 added are the three the defaults give from that version on.
                    UpgradeFromDefaults("RetentionTime", SmartDetectionParameterName.ConsiderVoidPeak);
                    // Each parameter name gets its types in both RetentionTime and ParameterValue,
                    // since candidate settings may set either.
                    UpgradeFromDefaults("ParameterValue", SmartDetectionParameterName.ConsiderVoidPeak);
                    UpgradeFromDefaults("RetentionTime", SmartDetectionParameterName.CobraSmoothingWidth);
                    UpgradeFromDefaults("ParameterValue", SmartDetectionParameterName.CobraSmoothingWidth);
                    UpgradeFromDefaults("RetentionTime", SmartDetectionParameterName.BaselineNoiseTimeWindow);
                    UpgradeFromDefaults("ParameterValue", SmartDetectionParameterName.BaselineNoiseTimeWindow);

                    // Upgrade the NumericRangeParameterValue - it exists in 7.2 SR3 and later only.
                    UpgradeFromDefaults("NumericRangeParameterValue", SmartDetectionParameterName.BaselineNoiseTimeWindow);

                    // The version is raised only after all fields are in place, so readers see the
                    // SR3 format together with its fields.
                    m_SupportedAlgorithmVersion = KnownAlgorithmVersions.Smart72SR3;
                }
            }
            else if (m_SupportedAlgorithmVersion >= KnownAlgorithmVersions.Smart72SR3)
            {
                // The fields defined by 7.2.SR3 has to be removed case we downgrade the supported algorithm version
                // in order to guarantee forward compatability - data written in 7.2 sr0 thru 7.2 sr3 must
                // not contain minimum and maximum values because 7.2 RTM does not support this.
                FieldCollection.Remove("NumericRangeParameterValue");

                // RetentionTime is cast to Field and indexed, so it must exist here; a missing
                // field or another IField type would throw.
                IDictionary<string, IType> retentionTimeTypeDefinitionCollection =
                    ((Field)FieldCollection["RetentionTime"]).TypeDefinitionCollectionInternal;
                retentionTimeTypeDefinitionCollection.Remove(SmartDetectionParameterName.CobraSmoothingWidth.ToString());
                retentionTimeTypeDefinitionCollection.Remove(SmartDetectionParameterName.ConsiderVoidPeak.ToString());
                retentionTimeTypeDefinitionCollection.Remove(SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString());

                IDictionary<string, IType> parameterValueTypeDefinitionCollection =
                    ((Field)FieldCollection["ParameterValue"]).TypeDefinitionCollectionInternal;
                parameterValueTypeDefinitionCollection.Remove(SmartDetectionParameterName.CobraSmoothingWidth.ToString());
                parameterValueTypeDefinitionCollection.Remove(SmartDetectionParameterName.ConsiderVoidPeak.ToString());
                parameterValueTypeDefinitionCollection.Remove(SmartDetectionParameterName.BaselineNoiseTimeWindow.ToString());

                // Resetting to the initial version makes WriteTo fall back to the legacy format
                // without the version entry.
                m_SupportedAlgorithmVersion = KnownAlgorithmVersions.Initial;
            }
        }

        /// <summary>
        /// Upgrades the field rows from the original default value defintions.
        /// </summary>
        /// <param name="fieldName">Name of the field to be fixed up.</param>
        /// <param name="parameterName">The parameter to to be upgraded.</param>
        private void UpgradeFromDefaults(string fieldName, SmartDetectionParameterName parameterName)
        {
            Field retentionTimeField;
            // A missing field is created from the current defaults, with all of their type
            // definitions.
            if (!FieldCollection.Contains(fieldName))
            {
                var retentionTimeTypeDefinitionCollection = SmartDetectionDefaults.Instance.CloneTypes(fieldName);

                FieldCollection.Add(retentionTimeField = new Field(
                                        fieldName,
                                        Resources.ParameterValueShortName,
                                        Resources.ParameterValueLongName,
                                        retentionTimeTypeDefinitionCollection));
            }
            else
            {
                retentionTimeField = (Field)FieldCollection[fieldName];
            }

            string mappingName = parameterName.ToString();
            // Only a missing type for the parameter is added; existing, possibly customized, types
            // are kept.
            if (!retentionTimeField.TypeDefinitionCollection.ContainsKey(mappingName))
            {
                // The default type is cloned so the shared defaults are never changed through this
                // list.
                retentionTimeField.TypeDefinitionCollectionInternal.Add(
                    mappingName,
                    ((SmartDetectionDefaults.Instance.FieldTypes[fieldName])[mappingName]).Clone()
                    as Chromeleon.Common.DataTypes.IType);
            }
        }

        /// <summary>
        /// Finds the next index where the setting can be stored in order to preserve the invariant that
        /// the list is always sorted by retention time.
        /// </summary>
        /// <param name="setting">The detection setting to be added to the list.</param>
        /// <param name="preferredIndex">The preferred index.</param>
        /// <returns>The next index where the setting can be stored.</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="setting"/> is null.</exception>
        public int FindInsertPosition(ISmartDetectionSetting setting, int preferredIndex)
        {
            if (setting == null)
            {
                throw new ArgumentNullException("setting");
            }

            // Find the first index where the retention time is not negative.
            int listCount = 0;
            // Settings with a negative retention time sit at the front, and listCount becomes the
            // index where non-negative or empty ones start.
            while (listCount < Count && this[listCount].RetentionTime.Value < 0 && this[listCount].RetentionTime.Value.HasValue)
            {
                listCount++;
            }

            int indexBackward;
            int indexForward;
            int returnValue;

            // A negative setting goes after the end of its parameter group within the negative
            // block, or at the block's end if it has no group.
            if (setting.RetentionTime.Value < 0 && setting.RetentionTime.Value.HasValue)
            {
                indexBackward = 0;

                // Find the start of the group.
                while (indexBackward < listCount && this[indexBackward].ParameterName != setting.ParameterName)
                {
                    indexBackward++;
                }

                // Lower bound: one past the first member of the group, so the setting is never
                // placed before that first member.
                indexForward = Math.Min(listCount, indexBackward + 1);

                // Find the end of the group.
                while (indexBackward < listCount && this[indexBackward].ParameterName == setting.ParameterName)
                {
                    indexBackward++;
                }

                // Found the end of the group.
                indexBackward = Math.Min(listCount, indexBackward);

                returnValue = indexBackward;
            }
            else
            {
                // Non-negative or empty settings may go anywhere from the end of the negative
                // block to the end of the list.
                indexForward  = listCount;
                indexBackward = Count;
                returnValue   = indexForward;
            }

            // The preferred index is clamped into the allowed range; e.g. with a negative block of
            // 3 and Count 5, a preferred 1 gives 3 and 7 gives 5.
            if (preferredIndex < indexForward)
            {
                return returnValue;
            }

            if (preferredIndex > indexBackward)
            {
                return indexBackward;
            }

            return preferredIndex;
        }

        /// <summary>
        /// Shared lock for the lazy static field collections and the classic field set.
        /// </summary>
        private static readonly object s_SynchRoot = new object();
    }
}
