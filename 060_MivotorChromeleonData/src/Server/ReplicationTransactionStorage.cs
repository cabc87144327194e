/*
 * Stores and reads per-item replication transaction rows through a CommandManager, which also
 * supplies the metadata, type converters, SQL syntax helper and database attributes exposed by the
 * private properties at the end. Every public method first rejects a null schema version and any
 * version below the WAN-replication version. Each then either calls the CommandManager's
 * column-dictionary Insert, Select, Update and Delete helpers or builds SQL text with the syntax
 * helper and passes parameters separately. Rows for one item are kept in sequence by an order
 * number that Insert sets to the item's current maximum plus one. The deferred column is written
 * or read only when SchemaSupportsDeferring accepts the schema version; otherwise reads report
 * deferred as false and writes leave it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Storage (repository) for replicated transactions within the Chromeleon Data Vault.
    /// </summary>
    internal class ReplicationTransactionStorage
    {
        #region Construct

        /// <summary>
        /// Rejects a null manager up front, because every private property below dereferences
        /// CommandManager and would fail later with a less useful error.
        /// </summary>
        public ReplicationTransactionStorage(CommandManager commandManager)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException(nameof(commandManager));
            }

            CommandManager = commandManager;
        }

        #endregion

        #region Public

        /// <summary>
        /// Inserts a new replicated transaction marker.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="transactionId">Replicated transaction id.</param>
        /// <param name="schemaVersion">Schema version.</param>
        public void Insert(Guid itemId, Guid transactionId, bool deferred, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            // Only Insert refuses an empty item id; the read, delete and update methods pass
            // Guid.Empty straight into their filters.
            if (itemId == Guid.Empty)
            {
                throw new ArgumentException("The id of a replicated item cannot be empty.");
            }

            // Version objects compare component by component, so any schema older than the
            // WAN-replication version is refused before the table is touched.
            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            // Figure out order number
            int orderNo = GetLatestOrderNo(itemId) + 1;

            // Insert a new transaction
            var values = new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.ReplicationSourceItemIdColumn, itemId },
                { DatabaseSchema.ReplicationTransactionIdColumn, transactionId },
                { DatabaseSchema.ReplicationOrderNoColumn, orderNo }
            };

            // orderNo is GetLatestOrderNo plus one, so an item with no rows gets 1 and an item
            // whose rows are numbered 1 to 3 gets 4. On schemas without deferring support the
            // deferred argument is ignored and the column is simply not included.
            if (SchemaSupportsDeferring(schemaVersion))
            {
                values.Add(DatabaseSchema.ReplicationDeferredColumn, deferred);
            }

            CommandManager.Insert(values);
        }

        /// <summary>
        /// Determines whether the specified replicated transaction exists in this data vault.
        /// </summary>
        /// <param name="txnId">Transaction id.</param>
        /// <param name="schemaVersion">Schema version.</param>
        /// <returns>True if the specified transaction exists; False otherwise.</returns>
        public bool TransactionExists(Guid txnId, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            // The filter is on transaction id alone, not scoped to an item, so a match under any
            // item counts.
            var expr = new[]
                       {
                           new ColumnEqualsValueExpression(
                               Metadata,
                               DatabaseSchema.ReplicationTransactionIdColumn,
                               txnId,
                               0)
                       };

            // No ordering is requested because only the presence of a row matters; an empty list
            // means the id is absent.
            IList<Guid> selection = CommandManager.SelectVector<Guid>(
                expr,
                DatabaseSchema.ReplicationTransactionIdColumn,
                new OrderColumn[0]);

            return selection.Count > 0;
        }

        /// <summary>
        /// Gets the list of all replicated transactions for a given item.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="schemaVersion">Schema version.</param>
        /// <returns>List of transaction.</returns>
        public IList<ReplicationTransactionInfo> GetTransactions(Guid itemId, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            // Computed once so that the selected columns and the row-reading loop agree on whether
            // the deferred column is present.
            bool deferringSupported = SchemaSupportsDeferring(schemaVersion);

            var expr = new[]
                       {
                           new ColumnEqualsValueExpression(
                               Metadata,
                               DatabaseSchema.ReplicationSourceItemIdColumn,
                               itemId,
                               0)
                       };

            // Ascending order number returns the transactions in the sequence Insert numbered
            // them.
            var orderBy = new[] { new OrderColumn(DatabaseSchema.ReplicationOrderNoColumn, SortDirection.Ascending) };

            var selectColumns = new List<DataColumn> { DatabaseSchema.ReplicationTransactionIdColumn };
            if (deferringSupported)
            {
                selectColumns.Add(DatabaseSchema.ReplicationDeferredColumn);
            }

            var result = new List<ReplicationTransactionInfo>();

            IEnumerable<IDictionary<DataColumn, object>> data = CommandManager.Select(expr, selectColumns, orderBy);
            foreach (IDictionary<DataColumn, object> row in data)
            {
                // Transaction Id
                CommandManager.CheckResultColumn(row, DatabaseSchema.ReplicationTransactionIdColumn, typeof(Guid));
                var txnId = (Guid)row[DatabaseSchema.ReplicationTransactionIdColumn];

                // Deferred
                bool txnDeferred = false;
                if (deferringSupported)
                {
                    // The extra true argument goes with the deferred column only; the next lines
                    // accept a null value there, which becomes false.
                    CommandManager.CheckResultColumn(row, DatabaseSchema.ReplicationDeferredColumn, typeof(bool), true);

                    object deferred = row[DatabaseSchema.ReplicationDeferredColumn];
                    // A null deferred value yields false, so rows written before the column was
                    // filled still read as not deferred.
                    txnDeferred = deferred != null && (bool)row[DatabaseSchema.ReplicationDeferredColumn];
                }

                // Add the entry
                var info = new ReplicationTransactionInfo { TransactionId = txnId, Deferred = txnDeferred };
                result.Add(info);
            }

            return result;
        }

        /// <summary>
        /// Gets the list of all more replicated transactions for a given item given the last known
        /// transcation Id
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="lastKnownTransactionId">Last known Transaction Id</param>
        /// <param name="schemaVersion">Schema version.</param>
        /// <returns>List of transaction.</returns>
        public IList<ReplicationTransactionInfo> GetMoreRecentTransactions(
                Guid itemId,
                Guid lastKnownTransactionId,
                Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            bool deferringSupported = SchemaSupportsDeferring(schemaVersion);

            // Same column choice as GetTransactions, because the same row-reading loop follows.
            var selectColumns = new List<DataColumn> { DatabaseSchema.ReplicationTransactionIdColumn };
            if (deferringSupported)
            {
                selectColumns.Add(DatabaseSchema.ReplicationDeferredColumn);
            }

            // build comma separated string of columns to select for last repication
            string cols = "";
            // Builds the select list with every column prefixed by the REPL2 alias; with two
            // columns the result is "REPL2.<txn id>, REPL2.<deferred>" in quoted form.
            foreach (DataColumn dc in selectColumns)
            {
                if (cols != "")
                {
                    cols += ", ";
                }
                cols += string.Format("{0}.{1}", "REPL2", SyntaxHelper.GetQuotedColumnName(dc));
            }

            // SQL for getting the repl txns based on the last known txn Id.
            // Use a self join to get the set of txns after the given id for the given item
            const string TransactionSql =
                "SELECT {6} FROM {0} {4} " +
                "JOIN {0} {5} ON {4}.{1} <= {5}.{1} " +
                "WHERE {4}.{2} = {{0}} AND {5}.{3} = {{1}} " +
                "ORDER BY {5}.{1}";

            // Placeholders map as {0} table, {1} order number, {2} transaction id, {3} source item
            // id, {4} and {5} the aliases REPL1 and REPL2, {6} the select list. The doubled braces
            // survive this formatting as {0} and {1}, which stay as parameter markers. REPL1 is
            // the row carrying the last known id, and REPL2 is every row of the item whose order
            // number is at least REPL1's. For example, with order numbers 1 to 4 and the last
            // known id at 2, the rows come back as 2, 3 and 4.
            string sql = string.Format(
                    CultureInfo.InvariantCulture,
                    TransactionSql,
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ReplicationTransactionTable),
                    SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ReplicationOrderNoColumn),
                    SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ReplicationTransactionIdColumn),
                    SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ReplicationSourceItemIdColumn),
                    "REPL1",
                    "REPL2",
                    cols);

            // Parameter order must match the markers: the transaction id fills {0} in the REPL1
            // filter and the item id fills {1} in the REPL2 filter.
            var parms = new List<CommandParameter>
                            {
                                new CommandParameter(TypeConverters, "TXN_ID", lastKnownTransactionId),
                                new CommandParameter(TypeConverters, "ITEM_ID", itemId)
                            };

            var result = new List<ReplicationTransactionInfo>();

            IEnumerable<IDictionary<DataColumn, object>> data = CommandManager.Select(sql, parms, selectColumns);
            foreach (IDictionary<DataColumn, object> row in data)
            {
                // Transaction Id
                CommandManager.CheckResultColumn(row, DatabaseSchema.ReplicationTransactionIdColumn, typeof(Guid));
                var txnId = (Guid)row[DatabaseSchema.ReplicationTransactionIdColumn];

                // Deferred
                bool txnDeferred = false;
                if (deferringSupported)
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.ReplicationDeferredColumn, typeof(bool), true);

                    object deferred = row[DatabaseSchema.ReplicationDeferredColumn];
                    txnDeferred = deferred != null && (bool)row[DatabaseSchema.ReplicationDeferredColumn];
                }

                // Add the entry
                var info = new ReplicationTransactionInfo { TransactionId = txnId, Deferred = txnDeferred };
                result.Add(info);
            }

            // the last known transaction should have been found since it has been saved in the remote vault
            if (result.Count == 0)
            {
                // An empty result means no row has the last known id or none of the item's rows
                // follow it. Otherwise, because the join uses <= and sorts ascending, the row
                // equal to the last known one is first; removing it leaves 3 and 4 in the example
                // above.
                throw new InvalidOperationException("The last known transaction id was not found.");
            }
            //  the first transaction should be the same as the last known transaction so we will skip it
            result.RemoveAt(0);

            return result;
        }

        /// <summary>
        /// Gets the last replicated transaction for a given item.
        /// </summary>
        /// <param name="itemId">Item id.</param>
        /// <param name="schemaVersion">Schema version.</param>
        /// <returns>Last transaction.</returns>
        public Guid GetLastTransaction(Guid itemId, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            // The template starts at the column list without the SELECT keyword, leaving that and
            // the row limit to TopRowsFormat. Descending order puts the highest order number
            // first.
            const string sqlTemplate = "{2} FROM {0} WHERE {1} = {{0}} ORDER BY {3} DESC";

            string sql = string.Format(
                CultureInfo.InvariantCulture,
                sqlTemplate,
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ReplicationTransactionTable),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ReplicationSourceItemIdColumn),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ReplicationTransactionIdColumn),
                SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ReplicationOrderNoColumn));

            // Wraps the query with the database's top-rows format and a count of 1, so only the
            // newest transaction is returned.
            sql = string.Format(CultureInfo.InvariantCulture, Attributes.TopRowsFormat, sql, 1);

            var parms = new List<CommandParameter> { new CommandParameter(TypeConverters, "ITEM_ID", itemId) };

            // Guid.Empty is passed as the default, so an item without replicated transactions
            // yields Guid.Empty.
            Guid result = CommandManager.SelectScalar(sql, parms, Guid.Empty);

            return result;
        }

        /// <summary>
        /// Removes all replicated transactions for a given item.
        /// <param name="itemId">Item id.</param>
        /// <param name="schemaVersion">Schema version.</param>
        /// </summary>
        public void DeleteTransactions(Guid itemId, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            // The key is the source item id, so every transaction row of the item is removed,
            // whatever its order number.
            var keys = new[] { new KeyValuePair<DataColumn, object>(DatabaseSchema.ReplicationSourceItemIdColumn, itemId) };

            CommandManager.Delete(keys);
        }

        /// <summary>
        /// Sets the deferred flag of the transaction with this id. The deferred column is written
        /// only when this schema version supports deferring.
        /// </summary>
        public void UpdateTransaction(Guid txnId, bool deferred, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException(nameof(schemaVersion));
            }

            if (schemaVersion < SchemaVersions.VersionWithWanReplication)
            {
                throw new DataCompatibilityException(ErrorMessages.ReplicationNotSupportedByDataVault);
            }

            // On schemas without the deferred column the call returns without any change and
            // without an error.
            if (!SchemaSupportsDeferring(schemaVersion))
            {
                return;
            }

            var columnValuesToSet = new Dictionary<DataColumn, object> { { DatabaseSchema.ReplicationDeferredColumn, deferred } };

            // The filter uses the transaction id alone, so every row with that id is updated,
            // whatever item it belongs to.
            var filter = new Dictionary<DataColumn, object> { { DatabaseSchema.ReplicationTransactionIdColumn, txnId } };

            CommandManager.Update(columnValuesToSet, filter);
        }

        #endregion

        #region Private

        /// <summary>
        /// Returns the highest order number stored for the item, which Insert increments for the
        /// next row.
        /// </summary>
        private int GetLatestOrderNo(Guid itemId)
        {
            const string sqlTemplate = "SELECT MAX({1}) FROM {0} WHERE {2} = {{0}}";

            string sql = string.Format(
                    CultureInfo.InvariantCulture,
                    sqlTemplate,
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ReplicationTransactionTable),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ReplicationOrderNoColumn),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ReplicationSourceItemIdColumn));

            var parms = new List<CommandParameter> { new CommandParameter(TypeConverters, "ITEM_ID", itemId) };

            // MAX over no rows has no value; 0 is passed as the default here, which is what lets
            // Insert number an item's first row 1.
            int result = CommandManager.SelectScalar(sql, parms, 0);

            return result;
        }

        /// <summary>
        /// Accepts two ranges: anything at or above VersionWithDeferredReplication73, or a version
        /// below Version73Base that is at or above VersionWithDeferredReplication. A version at or
        /// above Version73Base but below VersionWithDeferredReplication73 is rejected, as is
        /// anything below VersionWithDeferredReplication.
        /// </summary>
        private static bool SchemaSupportsDeferring(Version schemaVersion)
        {
            return schemaVersion >= SchemaVersions.VersionWithDeferredReplication73 ||
                   (schemaVersion < SchemaVersions.Version73Base && schemaVersion >= SchemaVersions.VersionWithDeferredReplication);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set once by the constructor; the remaining properties read through it on every access
        /// rather than caching their own copies.
        /// </summary>
        private CommandManager CommandManager { get; set; }

        private ConnectionMetadata Metadata => CommandManager.ConnectionMetadata;

        private CommandTypeConverters TypeConverters => CommandManager.TypeConverters;

        private SqlSyntaxHelper SyntaxHelper => CommandManager.SyntaxHelper;

        /// <summary>
        /// Used only by GetLastTransaction to obtain the database-specific top-rows format.
        /// </summary>
        private DatabaseAttributes Attributes=> CommandManager.ConnectionMetadata.DatabaseAttributes;

        #endregion
    }
}
