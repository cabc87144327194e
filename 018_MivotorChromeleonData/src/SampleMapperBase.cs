/*
 * Maps injection (sample) items to and from the database and answers property queries about them.
 * The constructor registers column bindings that pair sample table columns with data object
 * properties, and the load, link, custom field and transaction log overrides fill a SampleData
 * from result rows. Two iterators describe the item's position in its current or old parent list
 * as order records that share one pair of create and invalidate transaction numbers.
 * GetPropertyValues builds a SQL SELECT that joins sequence items and versions to injection items
 * and versions, adds extra joins chosen by the property identifier, keeps only rows still valid at
 * the current version and runs it through CommandManager. PresentSchemaVersion gates cache data,
 * the lock transaction column and several query paths, so the same mapper serves older and newer
 * vault schemas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Abstract base for sample mappers; derived classes supply the concrete data item type to the
    /// base mapper. ISupportPropertyQuery is implemented explicitly, so its query methods are
    /// reachable only through that interface.
    /// </summary>
    internal abstract class SampleMapperBase : CacheItemMapper, ISupportPropertyQuery
    {
        /// <summary>
        /// These aliases name the tables inside the SQL text built by GetPropertyValues. The select
        /// column is qualified with the same alias that a join declares, so changing one alias
        /// means changing both places.
        /// </summary>
        public const string InjectionItemJoinAlias              = "INJECTION_ITEM";
        public const string SequenceItemJoinAlias               = "SEQUENCE_ITEM";
        public const string InjectionVersionJoinAlias           = "INJECTION_VERSION";
        public const string SequenceVersionJoinAlias            = "SEQUENCE_VERSION";
        public const string LinkedItemProcessingMethodAlias     = "PMLINK";
        public const string LinkedItemInstrumentMethodAlias     = "IMLINK";
        /// <summary>
        /// Parameter names used for the current-version transaction number; each alias filtered by
        /// invalidation gets its own parameter.
        /// </summary>
        public const string SequenceInvalidationParameter       = "SEQUENCE_INVALIDATION";
        public const string InjectionInvalidationParameter      = "INJECTION_INVALIDATION";
        public const string InjectionOrderJoinAlias             = "INJECTION_ORDER";
        public const string InjectionOrderInvalidationParameter = "INJECTION_ORDER_INVALIDATION";
        public const string InjectionLockIdentityJoinAlias      = "LOCK_IDENTITY";
        public const string InjectionLockTransactionJoinAlias   = "LOCK_TRANSACTION";
        public const string AdditionalDataId                    = "AdditionalData";

        /// <summary>
        /// Property path handed to the inject time binding in place of a simple property name.
        /// </summary>
        private const string InjectTimePropertyForColumnBinding = "InjectTime.UncheckedValueEx";

        /// <summary>
        /// Each of these bindings is added to ColumnBindings in the constructor as well as stored
        /// here.
        /// </summary>
        private readonly SimpleColumnBinding m_StatusBinding;
        private readonly DateTimeOffsetBinding m_InjectTimeBinding;
        private readonly SimpleColumnBinding m_GuidBinding;
        private readonly SimpleColumnBinding m_NumReinjectsBinding;

        /// <summary>
        /// Registers one binding per sample column. Each SimpleColumnBinding pairs a DatabaseSchema
        /// column with a property name on the data object, so a new sample column needs a binding
        /// here to be read and written.
        /// </summary>
        protected SampleMapperBase(DbConnectionAdapter connectionAdapter, Type dataItemType) :
            base(connectionAdapter, dataItemType)
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ProcedureSampleCategoryColumn, "Category"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.VersionCommentColumn, "Comment"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleConcentrationLevelColumn, "ConcentrationLevel"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleSampleTypeColumn, "Type"));
            m_StatusBinding = new SimpleColumnBinding(DatabaseSchema.InjectionSampleStatusColumn, "Status");
            ColumnBindings.Add(m_StatusBinding);
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleSamplePositionColumn, "Position"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleInjectVolumeColumn, "InjectVolume"));
            // The inject time spans three columns (UTC time, local time and time zone offset) but
            // binds to one property path.
            m_InjectTimeBinding = new DateTimeOffsetBinding(DatabaseSchema.SampleInjectTimeUtcColumn, DatabaseSchema.SampleInjectTimeColumn, DatabaseSchema.SampleInjectTimeTimeZoneOffsetColumn, InjectTimePropertyForColumnBinding);
            ColumnBindings.Add(m_InjectTimeBinding);
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleSpikeGroupColumn, "SpikeGroup"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleWeightColumn, "Weight"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleDilutionFactorColumn, "DilutionFactor"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleIstdAmountColumn, "IstdAmount"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleIdentificationColumn, "Identification"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleReplicateIdColumn, "ReplicateId"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleLockedStatusColumn, "LockedStatusAdapter"));
            m_GuidBinding = new SimpleColumnBinding(DatabaseSchema.SampleGuidColumn,"Guid");
            ColumnBindings.Add(m_GuidBinding);
            m_NumReinjectsBinding = new SimpleColumnBinding(DatabaseSchema.SampleNumberOfReinjectionsColumn, "NumberOfReinjections");
            ColumnBindings.Add(m_NumReinjectsBinding);
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SampleCommentColumn, "Comment"));
        }

        /// <summary>
        /// Delegates to the base class's internal child loader without any sample-specific
        /// handling.
        /// </summary>
        public override void LoadChildrenData(IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation)
        {
            LoadChildrenDataInternal(parent, children, relation);
        }

        /// <summary>
        /// Requires a DataItem whose BaseData is a SampleData. LoadDataMode is switched on only for
        /// the duration of the base load, and the finally block resets it even when the base load
        /// throws, so the data object never stays in load mode.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }

            var di = item as DataItem;
            var data = di.BaseData as SampleData;
            try
            {
                data.LoadDataMode = true;
                base.LoadData(item);
            }
            finally
            {
                data.LoadDataMode = false;
            }
        }

        /// <summary>
        /// Loads one named category of data. Only "CacheData" is handled; any other non-null
        /// category returns without doing anything, while a null item or category throws.
        /// </summary>
        public override void LoadData(IDataItem item, string category)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }
            
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            switch (category)
            {
                case "CacheData":
                    LoadCacheData(item);
                    break;
            }
        }

        /// <summary>
        /// Fills the sample's cache data. On a schema with the cache data column, the single column
        /// is read for this item and its byte array becomes the strong reference. On an older
        /// schema, the reference is set to null, so the cache reads as empty instead of being left
        /// unloaded.
        /// </summary>
        private void LoadCacheData(IDataItem item)
        {
            var data = (SampleData)((DataItem)item).BaseData;
            if (PresentSchemaVersion >= SchemaVersions.VersionWithCacheData)
            {
                // LoadColumns reads just the named column for this item, and the value is cast to
                // a byte array.
                var results = LoadColumns(item, DatabaseSchema.CacheDataColumn);
                var cacheData = (byte[])results[DatabaseSchema.CacheDataColumn];
                data.CacheData.SetStrongReferenceTo(cacheData);               
            }
            else
            {
                data.CacheData.SetStrongReferenceTo(null);
            }
        }

        /// <summary>
        /// Delegates to the base class's internal grandchild loader.
        /// </summary>
        public override IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildren(IParentItem grandparent, IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation)
        {
            return LoadGrandchildrenInternal(grandparent, loadingParents, parentType, parentRelation);
        }

        /// <summary>
        /// Returning true makes the base mapper handle the collections yielded by
        /// GetCustomFieldValueCollections.
        /// </summary>
        protected override bool HasCustomValues
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Because this is an iterator, the null and type checks run only when the caller starts
        /// enumerating, not at the call itself.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            if (null == data)
            {
                throw new ArgumentNullException("data");
            }

            SampleData sampleData = data as SampleData;

            if (null == sampleData)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SampleData)));
            }

            // Yields a single pair. The key "Samples.CustomFieldCollection" is the same one the
            // ISupportPropertyQuery methods and the injcustfieldname query filter use, so they
            // must stay in step.
            yield return new KeyValuePair<string, ICustomFieldValueCollection>("Samples.CustomFieldCollection", sampleData.CustomFieldValues);
        }

        /// <summary>
        /// Marks samples as the source side of item links, which is what lets SetLinks receive
        /// processing and instrument method links.
        /// </summary>
        protected override bool IsLinkSource
        {
            get { return true; }
        }

        /// <summary>
        /// After the base stores the links, copies the target URL of the checked processing method
        /// and instrument method data links into the matching name properties. When a link is
        /// absent, the name property is left as it was.
        /// </summary>
        protected override void SetLinks(ItemData data, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, IDataSource dataSource)
        {
            base.SetLinks(data, links, dataSource);

            SampleData sampleData = data as SampleData;
            ItemLinkTransferData processingMethodLink = ItemLinkHelper.GetCheckedLink(links, LinkUsage.ProcessingMethod, LinkType.Data);

            if (processingMethodLink != null)
            {
                sampleData.ProcessingMethodName.UncheckedValue = processingMethodLink.TargetUrl;
            }

            ItemLinkTransferData instrumentMethodLink = ItemLinkHelper.GetCheckedLink(links, LinkUsage.InstrumentMethod, LinkType.Data);

            if (instrumentMethodLink != null)
            {
                sampleData.InstrumentMethodName.UncheckedValue = instrumentMethodLink.TargetUrl;
            }
        }
        
        /// <summary>
        /// Yields one order record per entry of the item's containing list, from index start to the
        /// end. Example: with five entries and start 3, records are produced for indices 3 and 4.
        /// Every record carries the item's own create and invalidate numbers. As with any iterator,
        /// the argument checks fire on the first MoveNext.
        /// </summary>
        public override IEnumerable<ItemOrderTransferData> GetContainingCollectionOrder(IDataItem item, int start)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }
            if (null == item.Parent)
            {
                throw new InvalidOperationException();
            }
            
            DataItem dataItem = item as DataItem;
           
            long createTransactionNumber = 0;
            // A CreationTransactionNumber of -1 means none is set, so the create number stays 0 in
            // that case and when VersionInfo is missing.
            if (dataItem.VersionInfo != null && dataItem.VersionInfo.CreationTransactionNumber != -1) // Create transaction # will be set in this case
            {
                createTransactionNumber = dataItem.VersionInfo.CreationTransactionNumber;
            }
            // Without VersionInfo, the invalidate number defaults to FinalTransactionNumber.
            long invalidateTransactionNumber = TransactionLogMapper.FinalTransactionNumber;
            if (dataItem.VersionInfo != null)
            {
                invalidateTransactionNumber = dataItem.VersionInfo.InvalidationTransactionNumber;
            }

            // The list is read lazily when enumeration reaches this point, so records reflect the
            // list as it is at that moment.
            var list = item.ContainingList;

            // When adding a new item, the sample item has not been added yet to the
            // list and would show as the last entry. Using start as basis.
            int last = start;
            for (int i = last; i < list.Count; i++)
            {
                var order = new ItemOrderTransferData
                {
                    Index = i,
                    ChildId = list[i].Id,
                    CreateTransactionNumber = createTransactionNumber,
                    InvalidateTransactionNumber = invalidateTransactionNumber
                };

                yield return order;
            }

            yield break;
        }

        /// <summary>
        /// Describes the item's former parent list from index 0 onward. The item must have a valid,
        /// non-null old parent, or InvalidOperationException is thrown on enumeration. Every record
        /// uses create number 0 and FinalTransactionNumber.
        /// </summary>
        public override IEnumerable<ItemOrderTransferData> GetOldContainingCollectionOrder(IDataItem item)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }

            DataItem dataItem = item as DataItem;
            if (!dataItem.OldParentIsValid)
            {
                throw new InvalidOperationException();
            }
            if (null == dataItem.OldParent)
            {
                throw new InvalidOperationException();
            }

            long createTransactionNumber = 0;
            long invalidateTransactionNumber = TransactionLogMapper.FinalTransactionNumber;

            // The old parent's children are cast to ChildCollection so the list can be selected by
            // item type and by the relation the item had with its old parent.
            var children = dataItem.OldParent.Children as ChildCollection;
            var list = children.GetList(item.GetType(), dataItem.OldParentRelation);

            for (int i = 0; i < list.Count; i++)
            {
                var order = new ItemOrderTransferData
                {
                    Index = i,
                    ChildId = list[i].Id,
                    CreateTransactionNumber = createTransactionNumber,
                    InvalidateTransactionNumber = invalidateTransactionNumber
                };

                yield return order;
            }

            yield break;
        }

        /// <summary>
        /// Copies the base columns into a new list, so the base sequence is not changed. On schemas
        /// with the single injection workflow, the lock transaction column is added so
        /// SetTransactionLogsFromResultSet can find it in result rows.
        /// </summary>
        protected override IEnumerable<System.Data.DataColumn> DataColumns
        {
            get
            {
                List<System.Data.DataColumn> columns = new List<System.Data.DataColumn>(base.DataColumns);
                if (PresentSchemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
                {
                    columns.Add(DatabaseSchema.SampleSingleInjectionLockTransactionColumn);
                }
                return columns;
            }
        }

        /// <summary>
        /// After the base transaction logs are set, the sample's lock log entry is resolved only
        /// when the row contains the lock column, which matches DataColumns adding that column only
        /// on newer schemas.
        /// </summary>
        protected override void SetTransactionLogsFromResultSet(IDictionary<System.Data.DataColumn, object> resultRow, ItemData data)
        {
            base.SetTransactionLogsFromResultSet(resultRow, data);            
            object value;
            if (resultRow.TryGetValue(DatabaseSchema.SampleSingleInjectionLockTransactionColumn, out value))
            {
                // The Guid type test already excludes null. A database null or any other non-Guid
                // value leaves the lock log entry null instead of calling LogMapper.Load.
                ITransactionLogEntry transactionLogEntry = value != null && value is Guid ? 
                                                            LogMapper.Load((Guid)value) : null;
                
                SampleData sampleData = data as SampleData;
                sampleData.SingleInjectionLockLogEntry = transactionLogEntry;  
            }
        }

        /// <summary>
        /// The base fills the data first; the type check afterwards rejects any object that is not
        /// a SampleData.
        /// </summary>
        protected override void SetItemData(object data, IDictionary<System.Data.DataColumn, object> resultRow)
        {
            base.SetItemData(data, resultRow);

            var sampleData = data as SampleData;

            if (null == sampleData)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SampleData)));
            }
        }

        /// <summary>
        /// Refuses to write an item when its sequence has any electronic signature status other
        /// than None, its type version includes cache data, and the vault schema predates cache
        /// data. In that case, a DataCompatibilityException naming the required schema version is
        /// thrown before the base checks run.
        /// </summary>
        protected override void CheckWriteCompatibilityWithSchemaVersion(IDataItem item)
        {
            ISequence sequence = item.Sequence;
            if ((null != sequence) && (sequence.ElectronicSignature.Status!=SignatureStatus.None) &&
                (item.CurrentTypeVersion >= SampleData.TypeVersionWithCacheData) &&
                ConnectionAdapter.PresentSchemaVersion < SchemaVersions.VersionWithCacheData)
            {
                throw new DataCompatibilityException(String.Format(CultureInfo.CurrentCulture,ErrorMessages.CannotStoreSignedChmCacheOnOldDataVault,SchemaVersions.VersionWithCacheData));
            }

            base.CheckWriteCompatibilityWithSchemaVersion(item);
        }

        public void WriteTo(ICmSerializationTarget target, SampleData sampleData)
        {
        }

        /// <summary>
        /// Both the unknown-type fallback and the default extensible data use
        /// ExtensibleInjectionData, so they agree on one type.
        /// </summary>
        protected override Type ExtensibleDataUnknownType
        {
            get { return typeof (ExtensibleInjectionData); }
        }

        protected override ExtensibleItemData CreateDefaultExtensibleData()
        {
            return new ExtensibleInjectionData();
        }

        /// <summary>
        /// Cache data is loaded on demand through LoadData(item, "CacheData") instead of with the
        /// main item data.
        /// </summary>
        protected override bool IsCacheDataLazilyLoaded
        {
            get
            {
                return true;
            }
        }

#region ISupportPropertyQuery Members

        /// <summary>
        /// Each ISupportPropertyQuery member forwards to the base helper with the sample custom
        /// field collection key.
        /// </summary>
        IEnumerable<ICustomFieldValueInfo> ISupportPropertyQuery.GetCustomFieldValueInfos(string shortName, ValueTypeId dataType)
        {
            return GetCustomFieldValueInfos(shortName, dataType, "Samples.CustomFieldCollection");
        }

        IEnumerable<ICustomFieldInfo> ISupportPropertyQuery.GetCustomFieldInfos()
        {
            return GetCustomFieldInfos("Samples.CustomFieldCollection");
        }

        IEnumerable<KeyValuePair<string, ValueTypeId>> ISupportPropertyQuery.GetCustomFields()
        {
            return GetCustomFields("Samples.CustomFieldCollection");
        }

        /// <summary>
        /// Returns the values of one queried property across all currently valid injections. Old
        /// schemas get fixed answers for lock and guid properties. Otherwise the SELECT is
        /// assembled in order: select list, sequence and injection joins, joins for the identifier,
        /// WHERE filter. The rows' column values are then collected, and injection numbers are
        /// shifted to one-based.
        /// </summary>
        IEnumerable<object> ISupportPropertyQuery.GetPropertyValues(ISqlQueryProperty property, bool distinct)
        {
            List<object> propertyValues = new List<object>();
            StringBuilder command = new StringBuilder();

            // If this is an old version vault and the query requested injected, then return no lock status and exit.
            if ((PresentSchemaVersion < SchemaVersions.VersionWithSingleInjectionWorkflow) &&
                    property.Identifier == "injlocked" )
            {
                // Old vaults have no injection lock column, so exactly one value, NoneAtAll, is
                // returned.
                propertyValues.Add(InjectionLockedStatus.NoneAtAll);
                return propertyValues;
            }
            
            // If this is an old version vault and the query requested injection lock dates, then just return an empty list
            // since injection lock user/dates only exist in the multi-injection workflow vault.
            if ((PresentSchemaVersion < SchemaVersions.VersionWithSingleInjectionWorkflow) &&
                    (property.Identifier == "injlockdate" ||
                     property.Identifier == "injlockuser"))
            {
                return propertyValues;
            }
            
            // If this is a really old version vault and the query requested a guid, then just return an empty guid since injection guids
            // are only stored in later vaults.
            if ((PresentSchemaVersion < SchemaVersions.VersionWithInjectionGuid) &&
                    property.Identifier == "guid")
            {
                // new Guid() is Guid.Empty, returned as the single value.
                propertyValues.Add(new Guid());
                return propertyValues;
            }

            // sourceJoin is the table alias that qualifies the selected column; each identifier
            // with its own join must select through that join's alias.
            string sourceJoin;
            
            switch (property.Identifier)
            {
                case "injinstmet":
                    sourceJoin = LinkedItemInstrumentMethodAlias;
                    break;
                case "injprocmet":
                    sourceJoin = LinkedItemProcessingMethodAlias;
                    break;
                case "injname":
                    sourceJoin = InjectionVersionJoinAlias;
                    break;
                case "injnumber":
                    sourceJoin = InjectionOrderJoinAlias;
                    break;
                case "injlockdate":
                    sourceJoin = InjectionLockTransactionJoinAlias;
                    break;
                case "injlockuser":
                    sourceJoin = InjectionLockIdentityJoinAlias;
                    break;
                default:
                    // For other identifiers, a column from the version table is read through the
                    // injection version alias, and any other column is left without an alias.
                    System.Data.DataTable propertyTable = property.GetColumn(PresentSchemaVersion).Table;
                    if (propertyTable == DatabaseSchema.VersionTable)
                    {
                        sourceJoin = InjectionVersionJoinAlias;
                    }
                    else
                    {
                        sourceJoin = string.Empty;
                    }
                    break;
            }

            // With distinct, duplicate values are removed by the database; otherwise one value
            // comes back per matching row.
            if (distinct)
            {
                command.AppendFormat(CultureInfo.InvariantCulture, "SELECT DISTINCT {0} FROM ",
                    SyntaxHelper.GetQualifiedColumnName(property.GetColumn(PresentSchemaVersion), sourceJoin));
            }
            else
            {
                command.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0} FROM ",
                    SyntaxHelper.GetQualifiedColumnName(property.GetColumn(PresentSchemaVersion), sourceJoin));
            }

            // offset marks the spot just after "FROM ". Later inserts of '(' there open a
            // parenthesis before the whole join chain, and each matching appended join closes it.
            // Example: for injlockuser, two '(' are inserted and two joins ending in ')' are
            // appended.
            int offset = command.Length;

            //
            // Join Sequence items to sequence versions (and then filter by invalidate transaction number).
            //

            string innerItemTableJoin = string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemTable), SequenceItemJoinAlias);

            // Sequence versions are paired with sequence rows by matching version id to sequence
            // id.
            string innerVersionToSequenceJoin = string.Format(CultureInfo.InvariantCulture, "({0} {1} INNER JOIN {2} ON {3} = {4})",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable), SequenceVersionJoinAlias,
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.SequenceTable),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SequenceIdColumn)
                );

            // Sequence items are then joined to those versions by item id, giving one row per
            // sequence item version.
            string versionToSequenceJoin = string.Format(CultureInfo.InvariantCulture, "({0} INNER JOIN {1} ON {2} = {3})",
                    innerItemTableJoin,
                    innerVersionToSequenceJoin, 
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemIdColumn, SequenceItemJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn, SequenceVersionJoinAlias)
                    );

            //
            // Join Injection items to injection versions, filtering them based on the invalidate transaction number.
            //

            string innerItemTableInjectionJoin = string.Format(CultureInfo.InvariantCulture, "{0} {1}",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemTable), InjectionItemJoinAlias);

            // Same pattern for injections: versions under the injection alias are joined to the
            // sample table by id.
            string innerVersionToInjectionJoin = string.Format(CultureInfo.InvariantCulture, "({0} {1} INNER JOIN {2} ON {3} = {4})",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable), InjectionVersionJoinAlias,
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.SampleTable),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, InjectionVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SampleIdColumn)
                );

            // Injection items are joined to their versions by item id; the outer join below links
            // each injection version's parent id to the sequence item id.
            string versionToInjectionJoin = string.Format(CultureInfo.InvariantCulture, "({0} INNER JOIN {1} ON {2} = {3})",
                    innerItemTableInjectionJoin,
                    innerVersionToInjectionJoin,
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemIdColumn, InjectionItemJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn, InjectionVersionJoinAlias)
                    );

            // Append the sequence to injection joins.

            command.AppendFormat(CultureInfo.InvariantCulture, "(({0}) INNER JOIN {1} ON {2} = {3}) ",
                    versionToSequenceJoin, 
                    versionToInjectionJoin,
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemIdColumn, SequenceItemJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionParentIdColumn, InjectionVersionJoinAlias)
                    );

            // If we are requesting injection number properties make sure to join these tables.

            if (property.Identifier == "injnumber")
            {
                // Joins the item order table on the injection item id; its rows are filtered by
                // their own invalidation number in the WHERE clause.
                command.AppendFormat(CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3}) ",
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemOrderTable), InjectionOrderJoinAlias,
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemOrderChildIdColumn, InjectionOrderJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemIdColumn, InjectionItemJoinAlias)                  
                    );
            }

            if (property.Identifier == "injprocmet")
            {
                // Joins only the link rows whose source is the injection version and whose usage
                // equals ProcessingMethod, which is written into the SQL as an integer literal.
                command.AppendFormat(CultureInfo.InvariantCulture, 
                    "INNER JOIN {0} {1} ON ({2} = {3} AND {4} = {5}) ", 
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable), 
                    LinkedItemProcessingMethodAlias,
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, LinkedItemProcessingMethodAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, InjectionVersionJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, LinkedItemProcessingMethodAlias),
                    (int)LinkUsage.ProcessingMethod );
            }

            if (property.Identifier == "injinstmet")
            {
                // Same as the processing method join, but for links whose usage is
                // InstrumentMethod.
                command.AppendFormat(CultureInfo.InvariantCulture,
                    "INNER JOIN {0} {1} ON ({2} = {3} AND {4} = {5}) ",
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LinkTable),
                    LinkedItemInstrumentMethodAlias,
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkSourceIdColumn, LinkedItemInstrumentMethodAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, InjectionVersionJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LinkLinkUsageColumn, LinkedItemInstrumentMethodAlias),
                    (int)LinkUsage.InstrumentMethod );
            }

            if (property.Identifier == "injlockdate" ||
                property.Identifier == "injlockuser")
            {
                    // We need to wrap this in order to make it work with some queries
                    command.Insert(offset, '(');
                    // Both lock properties need the transaction join: the lock date is read from
                    // it, and the lock user is reached through its user id. The sample lock column
                    // is left unqualified.
                    string joinTransaction = string.Format(CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
                        SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TransactionTable), 
                        InjectionLockTransactionJoinAlias,
                        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.SampleSingleInjectionLockTransactionColumn),
                        SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionIdColumn, InjectionLockTransactionJoinAlias)
                        );
                    command.Append(joinTransaction);

                if (property.Identifier == "injlockuser")
                {
                    // We need to wrap this in order to make it work with some queries
                    command.Insert(offset, '(');
                    // Appended after the transaction join because it refers to the transaction
                    // alias declared there.
                    string joinIdentity = string.Format(CultureInfo.InvariantCulture, "INNER JOIN {0} {1} ON ({2} = {3})) ",
                            SyntaxHelper.GetQualifiedTableName(DatabaseSchema.IdentityTable), 
                            InjectionLockIdentityJoinAlias,
                            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TransactionUserIdColumn, InjectionLockTransactionJoinAlias),
                            SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.IdentityIdColumn, InjectionLockIdentityJoinAlias)
                            );
                    command.Append(joinIdentity);
                }

            }

            // Counts whether a WHERE keyword has already been written; only the custom field name
            // query sets it.
            int whereNeeded = 0;

            if (property.Identifier == "injcustfieldname")
            {
                // Wraps the joins and adds the type definition table for the sequence version. It
                // keeps rows with a non-zero custom field value in the sample custom field
                // collection and already opens the WHERE clause.
                command.Insert(offset, '(');
                command.AppendFormat(CultureInfo.InvariantCulture, "INNER JOIN {0} ON {1} = {2}) WHERE {3} <> 0 AND {4} = '{5}' ",
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.TypeDefinitionTable),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn, SequenceVersionJoinAlias),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeItemIdColumn),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionCustomFieldColumn),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.TypeDefinitionTypeCollectionColumn),
                    "Samples.CustomFieldCollection"
                    );

                whereNeeded++;
            }

            // WHERE clause
            var startWhere = whereNeeded == 0 ? "WHERE " : "AND ";
            command.Append(startWhere);

            // The filter text refers to these parameters as {0}, {1} and {2}, so list order must
            // match. The order parameter is added only for injnumber, the only case that uses {2}.
            // Each parameter carries the current-version transaction number.
            var parameters = new List<CommandParameter>
            {
                CreateCurrentVersionTransactionNumberParameter(SequenceInvalidationParameter),
                CreateCurrentVersionTransactionNumberParameter(InjectionInvalidationParameter)
            };

            if (property.Identifier == "injnumber")
            {
                parameters.Add(CreateCurrentVersionTransactionNumberParameter(InjectionOrderInvalidationParameter));
            }

            // Keeps only sequence and injection versions whose invalidate number is greater than
            // the current-version transaction number. The doubled braces leave literal {0} and {1}
            // placeholders in the SQL.
            command.AppendFormat(CultureInfo.InvariantCulture, "({0} > {{0}} AND {1} > {{1}})",
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn, SequenceVersionJoinAlias),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn, InjectionVersionJoinAlias));

            if (property.Identifier == "injnumber")
            {
                // Applies the same validity rule to the item order rows joined for injection
                // numbers.
                command.AppendFormat(CultureInfo.InvariantCulture, " AND ({0} > {{2}})",
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, InjectionOrderJoinAlias));
            }

            string sqlCommand = command.ToString();
            
            // The single requested column tells Select which value to pull from each row.
            var columns = new List<System.Data.DataColumn>{property.GetColumn(PresentSchemaVersion)};
            
            IList<IDictionary<System.Data.DataColumn, object>> queryResults = CommandManager.Select(sqlCommand, parameters, columns, -1);
            
            foreach (IDictionary<System.Data.DataColumn, object> resultRow in queryResults)
            {
                // Values are collected in result row order, with duplicates kept unless distinct
                // was requested.
                propertyValues.Add(resultRow[property.GetColumn(PresentSchemaVersion)]);
            }

            // Only int and double values are shifted. Example: a stored index of 0 becomes 1, and
            // values of any other type are left unchanged.
            if (property.Identifier == "injnumber")
            {
                for (int i = 0; i < propertyValues.Count; i++ )
                {                    
                    if (propertyValues[i] is int)
                    {
                        propertyValues[i] = (int) (propertyValues[i]) + 1; // Add one, database is zero based collection.  ChUI expects one based!
                    }
                    if (propertyValues[i] is double)
                    {
                        propertyValues[i] = (double)(propertyValues[i]) + 1; // Add one, database is zero based collection.  ChUI expects one based!
                    }
                }
            }

            return propertyValues;
        }

        /// <summary>
        /// Builds a named parameter whose value is DataItem.CurrentVersionTransactionNumber,
        /// converted with the command manager's type converters.
        /// </summary>
        private CommandParameter CreateCurrentVersionTransactionNumberParameter(string parameterName)
        {
            CommandTypeConverters converters = CommandManager.TypeConverters;
            return new CommandParameter(converters, parameterName, DataItem.CurrentVersionTransactionNumber);
        }
#endregion
    }
}
