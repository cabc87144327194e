using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wintellect.PowerCollections;


using Mivotor.Common.Utilities;
using log4net;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Base for mappers of one data item type. It turns result rows into objects through column
    /// bindings and fills in fields, custom values and links from their storages.
    /// </summary>
    internal abstract class ItemMapper : IDatabaseSchemaVersionProvider
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(ItemMapper)));

        private readonly List<ColumnBinding> m_ColumnBindings = new List<ColumnBinding>();
        private readonly Type m_DataItemType;
        private readonly DbConnectionAdapter m_ConnectionAdapter;
        private readonly CommandManager m_CommandManager;
        private FieldDataMapper m_FieldDataMapper;

        protected ItemMapper(DbConnectionAdapter connectionAdapter, Type dataItemType)
        {
            if (connectionAdapter == null)
                throw new ArgumentNullException( "connectionAdapter" );

            if (dataItemType == null)
                throw new ArgumentNullException( "dataItemType" );

            m_ConnectionAdapter = connectionAdapter;
            m_DataItemType = dataItemType;

            // Every storage below shares this one command manager, and so shares its connection
            // handling.
            m_CommandManager = new CommandManager( m_ConnectionAdapter.ConnectionManager, m_ConnectionAdapter );

            LinkStorage = new ItemLinkStorage( m_CommandManager );
            FieldStorage = new FieldStorage( m_CommandManager );
            CustomValueStorage = new CustomValueStorage( m_CommandManager );
            CustomValueDataMapper = new CustomValueDataMapper();
        }

        public Type DataItemType
        {
            get
            {
                return m_DataItemType;
            }
        }

        public ItemTypeId TypeId
        {
            get
            {
                // DataItemType must be registered in ItemTypeCollection.KnownTypes for this lookup
                // to return a type id.
                return ItemTypeCollection.KnownTypes[DataItemType].ItemTypeId;
            }
        }

        protected DbConnectionAdapter ConnectionAdapter
        {
            get
            {
                return m_ConnectionAdapter;
            }
        }

        public virtual Version PresentSchemaVersion
        {
            get
            {
                // Overridable, but DataColumns reads the schema version from the adapter directly,
                // so an override does not change which columns are selected.
                return ConnectionAdapter.PresentSchemaVersion;
            }
        }

        protected CommandManager CommandManager
        {
            get
            {
                return m_CommandManager;
            }
        }

        protected DatabaseAttributes DatabaseAttributes
        {
            get
            {
                return ConnectionMetadata.DatabaseAttributes;
            }
        }

        protected SqlSyntaxHelper SyntaxHelper
        {
            get
            {
                return ConnectionMetadata.SyntaxHelper;
            }
        }

        protected DatabaseTypeInformation TypeInformation
        {
            get
            {
                return ConnectionMetadata.TypeInformation;
            }
        }

        protected Schema PresentDatabaseSchema
        {
            get
            {
                return ConnectionMetadata.PresentDatabaseSchema;
            }
        }

        protected ConnectionManager ConnectionManager
        {
            get
            {
                return ConnectionAdapter.ConnectionManager;
            }
        }

        protected ConnectionMetadata ConnectionMetadata
        {
            get
            {
                return ConnectionAdapter.Metadata;
            }
        }

        /// <summary>
        /// Gets the logging handler.
        /// </summary>
        /// <value>The s_ log.</value>
        protected static ILog Log
        {
            get
            {
                return s_Log;
            }
        }

        #region Handling Fields.

        /// <summary>
        /// Returns <c>true</c> if data provider supports fields, otherwise <c>false</c>.
        /// </summary>
        protected virtual bool HasFields
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the default set of field collections known by a data provider.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
        {
            var defaultFieldCollections = new List<KeyValuePair<string, IFieldCollection>>();
            return defaultFieldCollections;
        }

        /// <summary>
        /// Gets the field collections.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // This is an iterator, so the null check runs only when the result is enumerated, not
            // when the method is called.
            yield break;
        }

        /// <summary>
        /// Loads all fields associated with an item and copies them into an object.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="data">The data.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        protected void LoadFields(Guid itemId, object data, long versionTransactionNumber)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // Get current field collections.
            IDictionary<string, IFieldCollection> fieldCollections = new Dictionary<string, IFieldCollection>();
            fieldCollections.AddMany(GetFieldCollections(data));

            // Merge default field collections with data fields.
            foreach (var defaultFieldCollection in GetDefaultFieldCollections())
            {
                IFieldCollection f;
                // Defaults are merged only into collections that both the defaults and the object
                // expose. Default collections the object lacks are skipped.
                if (fieldCollections.TryGetValue(defaultFieldCollection.Key, out f))
                {
                    IFieldCollection defaults = defaultFieldCollection.Value;
                    foreach (IField defaultField in defaults)
                    {
                        // Only fields the object already declares get defaults; this never adds a
                        // new field to the collection.
                        if (f.Contains(defaultField.MappingName))
                        {
                            var field = f[defaultField.MappingName] as Field;
                            foreach (var typeDefinition in defaultField.TypeDefinitionCollection)
                            {
                                var defaultValue = typeDefinition.Value;
                                IType dataValue;
                                // An existing updatable value is updated in place, so references
                                // to it stay valid. Any other existing value is replaced by a
                                // clone.
                                if (field.TypeDefinitionCollectionInternal.TryGetValue(typeDefinition.Key, out dataValue))
                                {
                                    IUpdatableType updatable = dataValue as IUpdatableType;
                                    if (updatable != null)
                                        updatable.Update(defaultValue);
                                    else
                                        field.TypeDefinitionCollectionInternal[typeDefinition.Key] = (defaultValue as ICloneable).Clone() as IType;
                                }
                                else
                                    field.TypeDefinitionCollectionInternal.Add(typeDefinition.Key, (defaultValue as ICloneable).Clone() as IType);
                            }
                        }
                    }
                }
            }

            // Retrieve data from database.
            IDictionary<Guid, IDictionary<string, IList<FieldTransferData>>> db = FieldStorage.Load(new Guid[] {itemId}, versionTransactionNumber);
            IDictionary<string, IList<FieldTransferData>> fieldCollectionsToFieldTransferData;
            if (db.TryGetValue(itemId, out fieldCollectionsToFieldTransferData))
            {
                // Only collections the object exposes are filled. Stored collections with other
                // names are ignored.
                foreach (var src in fieldCollections)
                {
                    string name = src.Key;
                    IFieldCollection dst = src.Value;

                    IList<FieldTransferData> transferData;
                    if (fieldCollectionsToFieldTransferData.TryGetValue(name, out transferData))
                    {
                        foreach (FieldTransferData dataSrc in transferData)
                            FieldDataMapper.TransferToObject(dataSrc, dst, name);
                    }

                }
            }
        }

        protected ICustomFieldInfo LoadCustomFieldInfo(IDictionary<DataColumn,object> results,string typeCollection)
        {
            // Direct casts, so a DBNull or a differently typed value in these columns throws
            // InvalidCastException.
            var mappingName = (string)results[DatabaseSchema.TypeDefinitionMappingNameColumn];
            var shortName = (string)results[DatabaseSchema.TypeDefinitionShortNameColumn];
            var longName = (string)results[DatabaseSchema.TypeDefinitionLongNameColumn];
            var typeId = (ValueTypeId)results[DatabaseSchema.TypeDefinitionDataTypeColumn];

            return new CustomFieldInfo(mappingName, shortName, longName, typeId, typeCollection);
        }
        #endregion

        #region CustomValues

        /// <summary>
        /// Returns <c>true</c> if data provider supports custom values, otherwise <c>false</c>.
        /// </summary>
        protected virtual bool HasCustomValues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the custom filed value collections.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // This is an iterator, so the null check runs only when the result is enumerated.
            yield break;
        }

        /// <summary>
        /// Loads all custom values associated with an item and copies them into an object.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="data">The data.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        protected void LoadCustomValues(Guid itemId, object data, long versionTransactionNumber)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // When custom values are unsupported, nothing is loaded and the object is untouched.
            if (HasCustomValues)
            {
                // Retrieve data from database.
                var values = CustomValueStorage.Load(new Guid[] { itemId }, versionTransactionNumber);
                SetCustomValues(itemId, data, values);
            }
        }

        /// <summary>
        /// Loads all custom values associated with an item and copies them into an object. 
        /// Use paren/child relations instead of item ids.
        /// </summary>
        /// <param name="parentId">The item id.</param>
        /// <param name="dataMap">The data map.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        /// <param name="relation">Parent/child relation type.</param>
        protected void LoadCustomValues(Guid parentId, IDictionary<Guid, object> dataMap, long versionTransactionNumber, ParentChildRelationType relation)
        {
            if (dataMap == null)
                throw new ArgumentNullException("dataMap");

            if (HasCustomValues)
            {
                // Retrieve data from database.
                var values = CustomValueStorage.Load(TypeId, relation, parentId, versionTransactionNumber);
                // Entries of dataMap with no stored values are left unchanged by SetCustomValues.
                foreach (var kvp in dataMap)
                {
                    Guid itemId = kvp.Key;
                    object itemData = kvp.Value;
                    SetCustomValues(itemId, itemData, values);
                }
            }
        }

        /// <summary>
        /// Sets the custom values.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="itemData">The data.</param>
        /// <param name="values">The values.</param>
        private void SetCustomValues(Guid itemId, object itemData,
            IDictionary<Guid,
                IDictionary<string,
                    IList<CustomValueTransferData>>> values)
        {
            IDictionary<string, IList<CustomValueTransferData>> itemValues;
            // An item with no stored custom values is left as it is, and no collections are
            // requested for it.
            if (values.TryGetValue(itemId, out itemValues))
            {
                foreach (var kvp in GetCustomFieldValueCollections(itemData))
                {
                    string name = kvp.Key;
                    ICustomFieldValueCollection dst = kvp.Value;

                    IList<CustomValueTransferData> transferData;
                    // Stored collections whose names the object does not expose are ignored.
                    if (itemValues.TryGetValue(name, out transferData))
                    {
                        foreach (CustomValueTransferData dataSrc in transferData)
                            CustomValueDataMapper.TransferToObject(dataSrc, dst);
                    }
                }
            }
        }

        #endregion

        #region Handling Links

        /// <summary>
        /// Returns <c>true</c> if this instance contains link data, otherwise <c>false</c>.
        /// </summary>
        protected virtual bool IsLinkSource
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Loads all links of given list of item ids.
        /// </summary>
        /// <param name="itemIds">The item ids.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        protected IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> LoadLinks(IEnumerable<Guid> itemIds, long versionTransactionNumber)
        {
            if (itemIds == null)
                throw new ArgumentNullException("itemIds");

            return LinkStorage.Load(itemIds, versionTransactionNumber);
        }

        /// <summary>
        /// Loads all links of given parent list of item ids.
        /// </summary>
        /// <param name="parent">The item id of the parent.</param>
        /// <param name="relation">The type of the relation.</param>
        /// <param name="versionTransactionNumber">The version transaction number.</param>
        protected IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> LoadLinks(IDataItem parent, ParentChildRelationType relation, long versionTransactionNumber)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            return LinkStorage.Load(TypeId, relation, parent.Id, versionTransactionNumber);
        }
       
        private ItemLinkStorage LinkStorage { get; set; }

        #endregion

        #region Handling Data Items

        /// <summary>
        /// Gets a list of columns used by this item mapper
        /// </summary>
        protected virtual IEnumerable<DataColumn> DataColumns
        {
            get
            {
                // Only columns the present schema version uses are yielded, so statements never
                // reference columns missing from an older or newer database. Each enumeration
                // evaluates this again.
                foreach (var binding in ColumnBindings)
                {
                    foreach (var column in binding.GetColumns(ConnectionAdapter.PresentSchemaVersion))
                    {
                        if (!DatabaseSchema.IsUsedBySchema(column, ConnectionAdapter.PresentSchemaVersion))
                            continue;

                        yield return column;
                    }
                }
            }
        }

        internal List<ColumnBinding> ColumnBindings
        {
            get
            {
                return m_ColumnBindings;
            }
        }

        /// <summary>
        /// Stores all database results of one item into an object.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="resultRow">The result row.</param>
        protected virtual void SetItemData(object item, IDictionary<DataColumn, object> resultRow)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (resultRow == null)
                throw new ArgumentNullException("resultRow");

            // Bindings run in list order, so a later binding can overwrite what an earlier one
            // wrote to the same member.
            foreach (var binding in ColumnBindings)
            {
                // A null entry in the binding list is a configuration error and aborts the whole
                // row.
                if( binding == null)
                    throw new InvalidOperationException();

                // Bindings not marked for Select are used only by other statement types and must
                // not read from a query row.
                if((binding.StatementTypes & StatementTypes.Select) != 0 )
                    binding.DataRowToObject( resultRow, item );
            }
        }
        #endregion

        #region Mappers
        #region FieldDataMapper

        /// <summary>
        /// Creates the field data mapper.
        /// </summary>
        protected virtual FieldDataMapper CreateFieldDataMapper()
        {
            return new FieldDataMapper();
        }

        protected FieldDataMapper FieldDataMapper
        {
            get
            {
                // Created on first use rather than in the constructor, so a derived override of
                // CreateFieldDataMapper runs after the derived class is fully constructed.
                if (m_FieldDataMapper == null)
                    m_FieldDataMapper = CreateFieldDataMapper();

                return m_FieldDataMapper;
            }
        }

        #endregion

        #region FieldStorage

        /// <summary>
        /// Gets or sets the field storage.
        /// </summary>
        /// <value>The field storage.</value>
        protected FieldStorage FieldStorage { get; set; }

        #endregion

        #region CustomValues

        /// <summary>
        /// Gets or sets the CustomValue data mapper.
        /// </summary>
        /// <value>The CustomValue data mapper.</value>
        protected CustomValueDataMapper CustomValueDataMapper { get; set; }

        /// <summary>
        /// Gets or sets the custom value storage.
        /// </summary>
        /// <value>The custom value storage.</value>
        protected CustomValueStorage CustomValueStorage { get; set; }

        #endregion
        #endregion
    }
}
