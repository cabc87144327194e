using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
	/// Storage implementation for data vault items.
	/// </summary>
    internal class DataVaultStorage : FolderStorage
    {
        public DataVaultStorage(
            CommandManager commandManager,
            GeneralStorages generalStorages,
            DataItemStorages itemStorages,
            SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            IdentityStorage = new IdentityStorage(commandManager);
            LogStorage = new TransactionLogStorage(commandManager);

            // Maps the data vault's own columns to its Properties so they are read and written
            // with the item row.
            ItemColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DataSourceFileRootPathColumn, "Properties.FileRootPath"));
            ItemColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DataSourceAuditTrailEnabledColumn, "Properties.AuditTrailEnabled"));
            ItemColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DataSourceVersioningEnabledColumn, "Properties.VersioningEnabled"));
            ItemColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DataSourceSaveCommentRequiredColumn, "Properties.SaveCommentRequired"));
            ItemColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DataSourceSchemaVersionColumn, "Properties.SchemaVersion"));
        }

        /// <summary>
        /// Prepares a new data vault: system records and placeholder rows must exist before the
        /// real vault rows pass the integrity checks.
        /// </summary>
        public override void PreInsertItems(IList<ItemTransferData> items, SaveOperationContext context, Version schemaVersion)
        {
            using (new PerformanceTimer("PreInsertItems", items.Count, ConnectionId, DataItemStorage.PerformanceLog))
            {
                // Create the required system records first that are needed for the data vault to pass the basic referential integrity checks
                IdentityStorage.InsertMissing(new IdentityData[] { IdentityStorage.NullUser });

                // The null, first and final transactions are inserted together so items can refer
                // to any of them.
                var transactionSet = new List<TransactionLogData> { TransactionLogStorage.NullTransaction, TransactionLogStorage.FirstTransaction, TransactionLogStorage.FinalTransaction };
                LogStorage.Insert(transactionSet, schemaVersion);

                // Insert initial items as place-holders only
                foreach (var item in items)
                {
                    // Each placeholder has an empty Id and only copies the transaction references
                    // of the real item, so those references are satisfied before the real insert.
                    var dataVaultPlaceHolder = new ItemTransferData
                            {
                            Id = Guid.Empty,
                            CreateTransactionLogId = item.CreateTransactionLogId,
                            LastUpdateTransactionLogId = item.LastUpdateTransactionLogId,
                            LastUpdateTransactionNumber = item.LastUpdateTransactionNumber
							};
                    // Inserted one at a time, so one placeholder row is written for each item.
                    CommonStorage.InsertItemsCommon(new ItemTransferData[] { dataVaultPlaceHolder }, context, schemaVersion);
                }
            }
        }

        public override void InsertItemsSpecial(IList<ItemTransferData> items, Dictionary<Guid, IList<VersionTransferData>> versions, Version schemaVersion)
        {
            // Vault rows and access lists are stored first, then each vault's contents, so
            // contained items find their vault.
            base.InsertItemsSpecial(items, versions, schemaVersion);

            // Insert contained items
            var dataVaults = items.Cast<LockableItemTransferData>().ToList();

            foreach (var dataVault in dataVaults)
            {
                // An empty string is passed as the starting path for the vault's top level
                // contents.
                InsertContainerData(dataVault, string.Empty);
            }
        }

        /// <summary>
        /// Returns the properties of the first data source row only, or null when the table holds
        /// no row.
        /// </summary>
        public DataVaultProperties ReadDataVaultProperties()
        {
            var dataSourceColumns = new List<DataColumn>() { DatabaseSchema.DataSourceIdColumn, DatabaseSchema.DataSourceFileRootPathColumn, DatabaseSchema.DataSourceAuditTrailEnabledColumn, DatabaseSchema.DataSourceVersioningEnabledColumn, DatabaseSchema.DataSourceSaveCommentRequiredColumn, DatabaseSchema.DataSourceSchemaVersionColumn };
            var selectValues = new Dictionary<DataColumn, object>();

            foreach (var result in CommandManager.Select(selectValues, dataSourceColumns))
            {
                var dataVaultProperties = new DataVaultProperties();

                // Column types are checked before the casts below so a schema mismatch is reported
                // instead of an invalid cast.
                CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceIdColumn, typeof(Guid));
				CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceFileRootPathColumn, typeof(string));
                CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceAuditTrailEnabledColumn, typeof(bool));
                CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceVersioningEnabledColumn, typeof(bool));
                CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceSaveCommentRequiredColumn, typeof(bool));
                CommandManager.CheckResultColumn(result, DatabaseSchema.DataSourceSchemaVersionColumn, typeof(string));

				dataVaultProperties.Id = (Guid)result[DatabaseSchema.DataSourceIdColumn];
                // The root path is read with "as", so a non string value gives null rather than an
                // exception.
                dataVaultProperties.FileRootPath = result[DatabaseSchema.DataSourceFileRootPathColumn] as string;
                dataVaultProperties.AuditTrailEnabled = (bool)result[DatabaseSchema.DataSourceAuditTrailEnabledColumn];
                dataVaultProperties.VersioningEnabled = (bool)result[DatabaseSchema.DataSourceVersioningEnabledColumn];
                dataVaultProperties.SaveCommentRequired = (bool)result[DatabaseSchema.DataSourceSaveCommentRequiredColumn];
                // The schema version is stored as text and parsed here; text Version cannot parse
                // makes this throw.
                dataVaultProperties.SchemaVersion = new Version((string)result[DatabaseSchema.DataSourceSchemaVersionColumn]);

                return dataVaultProperties;
            }

            return null;
        }

        public override void UpdateMoveRename(ItemTransferData item, VersionTransferData version, ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // Only rename and move are refused; other updates still go to the base.
            if (options.Rename || options.Move)
            {
                throw new InvalidOperationException("The rename and move operations are not supported for data vaults.");
            }

            base.UpdateMoveRename(item, version, options, context, schemaVersion);
        }
        public override IEnumerable<RawFileIdentity> DeleteItem(ItemTransferData item, VersionTransferData version, ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion, ApplicationHint applicationHint)
        {
            // Single vault deletion always throws, whatever the arguments.
            throw new InvalidOperationException("The delete operation is not supported for data vaults.");
        }
		
		public override ItemTypeId ItemType
        {
            get { return ItemTypeId.DataSource; }
        }
      
        protected override ItemTransferData CreateEmptyItemData()
        {
             return new DataVaultTransferData();
        }
      
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new VersionTransferData();
        }
      
        protected override IEnumerable<DataColumn> GetItemColumns(StatementTypes statementTypes, Version schemaVersion)
        {
            foreach (var columns in base.GetItemColumns(statementTypes, schemaVersion))
            {
                yield return columns;
            }

            // Adds the file server address column to every item statement; its value is supplied
            // last in GetItemValues.
            yield return DatabaseSchema.DataSourceFileServerAddressColumn;
       }
      
        protected override IEnumerable<Object> GetItemValues(ItemTransferData item, StatementTypes statementTypes, Version schemaVersion)
        {
            foreach (var obj in base.GetItemValues(item, statementTypes, schemaVersion))
            {
                yield return obj;
            }

            // Always writes an empty string for the file server address, kept in step with the
            // column added last in GetItemColumns.
            yield return String.Empty;
        }
      
        protected override bool HasFields
        {
            get { return true; }
        }

        private IdentityStorage IdentityStorage { get; set; }
        private TransactionLogStorage LogStorage { get; set; }
    }
}
