/*
 * Maps the data source item to its database storage and keeps three lazily filled caches: the
 * schema version read from the database, the vault configuration settings, and whether the
 * spectral field table has a detector type column. Four data source columns are bound to
 * properties under Settings, so each loaded item first receives a clone of the cached settings and
 * only then is its row read by the base mapper. Schema creation and upgrades go through
 * SchemaManager, and connection metadata is reloaded afterwards so later schema checks see the
 * changed tables. The class also reads identification and mounting information, database size
 * figures, and reserves raw files through the raw file client.
 */
using System;
using System.Collections.Generic;

using System.Data;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;
using static Mivotor.Chromeleon.Data.Server.DatabaseSchema;
using RawFileService = Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// This class implements the mapping of a Chromeleon 6.90 data source
    /// on a SQL Server 2005 database.
    /// </summary>
    internal class DataSourceMapper : SecurableItemMapper
    {
        /// <summary>
        /// Null until PresentSchemaVersion first loads it from the database or
        /// SetPresentSchemaVersion assigns it.
        /// </summary>
        private Version m_PresentSchemaVersion;

        /// <summary>
        /// Filled on first read of Settings; items never get this instance itself, only clones of
        /// it.
        /// </summary>
        private Chromeleon7DataVaultSettingsAndConfiguration m_Settings;

        /// <summary>
        /// Null means not checked yet; UpdateSchema resets it after each upgrade step because an
        /// upgrade can change the spectral field table.
        /// </summary>
        private bool? m_SpectralFieldDetectorTypeSupport;
        //---------------------------------------------------------------------
        public DataSourceMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IDataSource))
        {
            // These bindings address properties below Settings, which is why LoadData must assign
            // the item's settings before calling the base load.
            ColumnBindings.Add(
                new SimpleColumnBinding(DataSourceFileRootPathColumn,
                                        "Settings.FileRootPath"));

            ColumnBindings.Add(new SimpleColumnBinding(
                DataSourceAuditTrailEnabledColumn,
                "Settings.ItemAuditTrailEnabled"));

            ColumnBindings.Add(new SimpleColumnBinding(
                DataSourceVersioningEnabledColumn,
                "Settings.VersioningEnabled"));

            // The column keeps its old name; the setting is the privileged actions switch.
            ColumnBindings.Add(new SimpleColumnBinding(
                DataSourceSaveCommentRequiredColumn,
                "Settings.PrivilegedActionsEnabled"));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// <c>SchemaVersion</c> of the present database (as obtained from the database).
        /// </summary>
        public override Version PresentSchemaVersion
        {
            get
            {
                // The database is queried only while the cache is empty, so later reads return the
                // stored value until SetPresentSchemaVersion replaces it.
                if (m_PresentSchemaVersion == null)
                {
                    // The database connection only: connecting fully reads the compatibility
                    // rules of this very schema version.
                    ConnectionAdapter.ConnectDatabase();
                    m_PresentSchemaVersion = DataSourceMapperHelper.LoadSchemaVersion(CommandManager);
                }

                return m_PresentSchemaVersion;
            }
        }

        //---------------------------------------------------------------------
        public void SetPresentSchemaVersion(Version version)
        {
            // UpdateSchema calls this after each upgrade step so the next CanUpgrade check sees
            // the new version; passing null makes the next read query the database again.
            m_PresentSchemaVersion = version;
        }

        //---------------------------------------------------------------------
        public Chromeleon7DataVaultSettingsAndConfiguration Settings
        {
            get
            {
                // Loaded for the id of the connected data source; LoadConfigurationSettings
                // connects before querying.
                if (m_Settings == null)
                {
                    m_Settings = LoadConfigurationSettings(ConnectionAdapter.DataSourceInfo.Id);
                }
                return m_Settings;
            }
            set
            {
                // Rejecting null keeps the cache filled, so the getter never silently reloads over
                // an explicitly assigned value.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                m_Settings = value;
            }
        }

        //---------------------------------------------------------------------
        public DatabaseSizeInfo GetDatabaseSizeInfo()
        {
            // All three size figures come from one DatabaseInformation object created after
            // connecting.
            ConnectionAdapter.Connect();
            DatabaseInformation databaseInformation = DatabaseInformation.CreateInformation(ConnectionManager, DatabaseAttributes);
            bool isLimited = databaseInformation.GetIsSizeLimitedEdition();
            long upperSizeLimit = databaseInformation.GetEditionDatabaseSizeLimit();
            long usedSize = databaseInformation.GetUsedDatabaseSize();
            DatabaseSizeInfo result = new DatabaseSizeInfo(isLimited, upperSizeLimit, usedSize);
            return result;
        }

        //---------------------------------------------------------------------
        public bool ConnectionContainsChromeleonSchema
        {
            // The schema counts as present when the version table exists; no other table is
            // checked.
            get { return PresentDatabaseSchema.ContainsTable(VersionTable.TableName); }
        }

        /// <summary>
        /// Returns information about the <b>DataVault</b> the current DataSource is located at. Parts
        /// of the information are obtained from the so called <b>Mounting Information</b>. This information
        /// is updated by Chromeleon (once) after mounting the database and is not changed during the
        /// whole connection life time.<para>&#160;</para>
        /// Parts of the information are obtained from the data source version itself. This information is
        /// constant also and will return always the same data central database.<para>&#160;</para>
        /// If the version of the central database doesn't support the <b>Mounting Information</b> feature,
        /// than the mounting information is dummy information: Id is <c>Guid.Empty</c>, Name the name of
        /// the DataSource.
        /// </summary>
        /// <returns>
        /// Returns an instance of the <see cref="Mivotor.Chromeleon.Data.Common.DataVaultInfo"/> class holding the
        /// requested data.
        /// </returns>
        //---------------------------------------------------------------------
        public DataVaultInfo GetDataSourceIdentification()
        {
            // The first version row whose type is DataSource supplies the item id, its name and
            // the schema version string.
            IList<DataColumn> columns1 = new List<DataColumn>();
            columns1.Add(ItemIdColumn);
            columns1.Add(VersionNameColumn);
            columns1.Add(DataSourceSchemaVersionColumn);

            IDictionary<DataColumn, object> filter = new Dictionary<DataColumn, object>();
            filter.Add(VersionTypeColumn, ItemTypeId.DataSource);

            // The casts below expect the row to hold a string name, a Guid id and a parseable
            // version string.
            IDictionary<DataColumn, object> result = CommandManager.SelectFirst(filter, columns1);

            string versionName = (string)result[VersionNameColumn];
            Guid itemId = (Guid)result[ItemIdColumn];
            // Remark: The following line needs always to be available!
            Version schemaVersion = new Version((string)result[DataSourceSchemaVersionColumn]);

            // These defaults are returned unchanged when the schema is older than the extension
            // data or the blob is not vault data: server id Guid.Empty and an empty server name.
            Guid mountInfoServerId = Guid.Empty;
            string mountInfoServerName = String.Empty;
            // For example, with a schema version below VersionWithSingleInjectionWorkflow the
            // second query is skipped and the defaults above are returned.
            if (schemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
            {
                // Load extensible information.

                IList<DataColumn> columns = new List<DataColumn>();
                columns.Add(VersionExtensionDataColumn);

                IDictionary<DataColumn, object> columnValueFilter = new Dictionary<DataColumn, object>();
                columnValueFilter.Add(VersionItemIdColumn, itemId);

                // The second query reads the extension blob of the same item, filtered by the id
                // from the first query.
                IDictionary<DataColumn, object> extensiveValues = CommandManager.SelectFirst(columnValueFilter, columns);
                byte[] extensionData = (byte[])extensiveValues[VersionExtensionDataColumn];
                ExtensibleItemData data = GetExtensibleDataFromBlob(extensionData);
                // Any other extensible data type gives null here and leaves the defaults in place.
                ExtensibleDataVaultData dataVaultData = data as ExtensibleDataVaultData;

                if (dataVaultData != null)
                {
                    mountInfoServerName = dataVaultData.MountInfo.ServerName;
                    mountInfoServerId = dataVaultData.MountInfo.ServerId;
                }
            }

            // Return new Mounting Information structure.
            return new DataVaultInfo(itemId, versionName, mountInfoServerId, mountInfoServerName);
        }

        //-----------------------------------------------------------------------
        public bool GetSpectralFieldDetectorTypeSupport()
        {
            // Connects on every call, even when the answer is already cached.
            ConnectionAdapter.Connect();

            if (!m_SpectralFieldDetectorTypeSupport.HasValue)
            {
                // Set to false before the lookup, so if ContainsColumn throws, later calls return
                // false without checking again.
                m_SpectralFieldDetectorTypeSupport = false;

                string tableName = SpectralFieldTable.TableName;
                string columnName = SpectralFieldDetectorTypeColumn.ColumnName;
                m_SpectralFieldDetectorTypeSupport = PresentDatabaseSchema.ContainsColumn(tableName, columnName);
            }
            return m_SpectralFieldDetectorTypeSupport.Value;
        }

        #region DataItemMapper Overrides

        //---------------------------------------------------------------------
        protected override bool HasFields
        {
            // Returning true makes the base mapper ask GetFieldCollections for the item's field
            // collections.
            get { return true; }
        }

        //---------------------------------------------------------------------
        protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
        {
            // This method is an iterator, so these argument checks run only when enumeration
            // starts, not when the method is called.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            DataSourceData dataSourceData = data as DataSourceData;
            if (dataSourceData == null)
            {
                throw new ArgumentException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        ErrorMessages.UnexpectedParameterType,
                        typeof(DataSourceData)));
            }

            // Exactly one collection is yielded: the global custom fields, under a fixed key.
            yield return new KeyValuePair<string, IFieldCollection>(
                "DataSource.GlobalCustomFieldCollection",
                dataSourceData.GlobalCustomFields);
        }

        //---------------------------------------------------------------------
        public override void LoadData(IDataItem item)
        {
            // The cast expects a DataSource; any other item type throws InvalidCastException.
            DataSourceData data = ((DataSource)item).Data;
            // Each loaded item gets its own clone of the cached settings, so changes made to one
            // item's settings do not reach the mapper's cache or other items. They are there
            // before the item's row is read: the row's columns are bound to settings properties.
            data.Settings = (DataVaultSettings)Settings.Clone();

            base.LoadData(item);

            // Product name and version come from the connection's database attributes, not from
            // the item's row.
            data.DatabaseProductName = DatabaseAttributes.ProductName;
            data.DatabaseProductVersion = DatabaseAttributes.ProductVersion;
        }

        //---------------------------------------------------------------------
        public override void FixCopiedIds(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Only the simple children's copied ids are fixed for a data source.
            FixSimpleChildrenCopiedIds(item);
        }

        #endregion

        #region DataItemMapper Overrides - Extensible Data

        //---------------------------------------------------------------------
        protected override Type ExtensibleDataUnknownType
        {
            // GetDataSourceIdentification expects extension blobs of this mapper to come back as
            // this type; other types fall back to default mounting information.
            get { return typeof(ExtensibleDataVaultData); }
        }

        #endregion

        private Chromeleon7DataVaultSettingsAndConfiguration LoadConfigurationSettings(Guid id)
        {
            ConnectionAdapter.Connect();
            // Connects first because the Settings getter may be the first use of the connection.
            return DataSourceMapperHelper.LoadConfigurationSettings(CommandManager, id);
        }

        public void CreateSchema()
        {
            SchemaManager schemaManager = new SchemaManager(CommandManager);
            schemaManager.CreateSchema();

            // Reloading after creation lets ConnectionContainsChromeleonSchema and other schema
            // checks see the new tables.
            ConnectionMetadata.ReloadSchema(ConnectionManager);
        }

        //---------------------------------------------------------------------

        public void UpdateSchema(ConnectionManager connectionManager)
        {
            try
            {
                CommandManager commandManager = CommandManager;

                // A supplied connection manager gets its own metadata and command manager for the
                // upgrade; without one, the mapper's own command manager is used.
                if (connectionManager != null)
                {
                    connectionManager.Open();
                    ConnectionMetadata connectionMetadata = new ConnectionMetadata(connectionManager);
                    commandManager = new CommandManager(connectionManager, connectionMetadata);
                }

                SchemaManager schemaManager = new SchemaManager(commandManager);

                // Each pass upgrades one step and stores the returned version, e.g. A to B, then B
                // to C, until CanUpgrade reports no further step.
                while (schemaManager.CanUpgrade(PresentSchemaVersion))
                {
                    Version version = schemaManager.UpgradeSchema(PresentSchemaVersion);
                    SetPresentSchemaVersion(version);
                    m_SpectralFieldDetectorTypeSupport = null;
                    if (connectionManager != null)
                    {
                        // This closes, clears the pool of and reopens the mapper's own
                        // ConnectionManager property, not the supplied connectionManager
                        // parameter.
                        ConnectionManager.Close();
                        ConnectionManager.ClearPool();
                        ConnectionManager.Open();
                    }

                    // Refreshes the metadata of the command manager doing the upgrade so the next
                    // step sees the tables created by this one.
                    commandManager.ConnectionMetadata.ReloadSchema(ConnectionManager);
                }

                // The mapper's own metadata is reloaded once all steps are done.
                ConnectionMetadata.ReloadSchema(ConnectionManager);
            }
            catch (Exception exception)
            {
                // A SchemaUpdateFailedException is rethrown unchanged; any other failure is
                // wrapped so callers only need to catch this one type.
                if (exception is SchemaUpdateFailedException)
                {
                    throw;
                }

                throw new SchemaUpdateFailedException(ErrorMessages.SchemaUpdateFailed, exception);
            }
            finally
            {
                // A supplied connection manager is disposed here, whether the upgrade succeeds or
                // fails.
                if (connectionManager != null)
                {
                    connectionManager.Dispose();
                }
            }
        }

        //---------------------------------------------------------------------
        public bool CanUpdateSchema()
        {
            CommandManager commandManager = CommandManager;
            SchemaManager schemaManager = new SchemaManager(commandManager);
            // Reading PresentSchemaVersion may connect to the database and load the version if it
            // is not cached yet.
            return schemaManager.CanUpgrade(PresentSchemaVersion);
        }

        public void UpdateSchemaSilently()
        {
            SchemaManager schemaManager = new SchemaManager(CommandManager);
            // Unlike UpdateSchema, this makes a single call and leaves the cached version and
            // metadata unchanged.
            schemaManager.UpgradeSchemaSilently(PresentSchemaVersion);
        }

        //---------------------------------------------------------------------
        public void ReserveRawFile(out string fileId, out string absolutePath)
        {
            // The operation scope is disposed as soon as the reservation returns.
            using (RawFileOperationScope rawFileOperationScope = new RawFileOperationScope())
            {
                RawFileService.IRawFileClient client = ConnectionAdapter.RawFileServerClient;
                string dataSourceName = ConnectionAdapter.DataSourceInfo.Name;
                // The file is reserved under the data source's name as an uncompressed Dx32 file;
                // its absolute path comes back through the out parameter.
                RawFileService.FileIdentification fileId2 = client.ReserveFile(dataSourceName, RawFileService.FileIdentification.FileType.Uncompressed, RawFileService.FileIdentification.FileTypeEx.Dx32, out absolutePath);
                fileId = fileId2.FileId;
            }
        }
    }
}
