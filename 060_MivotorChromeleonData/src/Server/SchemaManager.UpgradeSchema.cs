/*
 * Moves a database from one schema version to the next. UpgradeSchema picks the single registered
 * step whose OldVersion matches, runs it and writes the step's NewVersion into the data source
 * table. When the database can roll back schema changes and the step allows it, the step and the
 * version write share one transaction. CreateDatabaseSchema builds a fresh schema from the
 * reference schema in a fixed order: tables, keys, indexes, reference rows, then compatibility
 * rules. All SQL goes through CommandManager, whose ConnectionManager holds the transaction state
 * that ExecuteWithTransaction and SaveExecute check before deciding whether to start their own
 * transaction or join the pending one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;

using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Allows upgrading the database schema.
    /// </summary>
    internal partial class SchemaManager
    {
        public Version UpgradeSchema(Version oldVersion)
        {
            if (oldVersion == null)
                throw new ArgumentNullException("oldVersion");

            // This outer try only logs and rethrows. The null check above sits outside it, so
            // ArgumentNullException is not logged.
            try
            {
                UpgradeStep upgradeStep = null;
                // The whole list is scanned instead of taking the first match, so that two steps
                // registered for the same old version are reported rather than one being picked
                // silently.
                foreach (UpgradeStep i in UpgradeSteps)
                {
                    if (i.OldVersion == oldVersion)
                    {
                        if (upgradeStep == null)
                            upgradeStep = i;
                        else
                            throw new InvalidOperationException(
                                string.Format(CultureInfo.CurrentCulture, ErrorMessages.MoreThanOneUpgradeStep, oldVersion));
                    }
                }

                if (upgradeStep == null)
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotUpgradeFrom, oldVersion));

                Log.InfoFormat(@"[{0}] UpgradeSchema OldVersion=""{1}"" NewVersion=""{2}""",
                               ConnectionManager.ConnectionId, oldVersion, upgradeStep.NewVersion);

                try
                {
                    // The step's schema changes and the version write commit or roll back together
                    // only when both the database and the step permit a transaction around DDL.
                    if (DatabaseAttributes.CanRollbackSchemaChanges && upgradeStep.TransactionAllowed)
                    {
                        ConnectionManager.BeginTransaction();

                        try
                        {
                            upgradeStep.Execute();
                            // The version is written after Execute, so it only records an upgrade
                            // whose changes all succeeded inside this transaction.
                            SaveSchemaVersion(upgradeStep.NewVersion);
                        }
                        catch (Exception)
                        {
                            // The schema upgrade failed but because we are using transactions we
                            // can rollback all changes and end up in a well defined schema.
                            ConnectionManager.Rollback();
                            // Rethrown after rollback so that the catch below wraps it in
                            // SchemaUpdateFailedException.
                            throw;
                        }
                        ConnectionManager.Commit();
                    }
                    else
                    {
                        // Execute schema changes
                        upgradeStep.Execute();

                        // Here the step's changes already ran outside a transaction. If Execute
                        // throws, the version is not written, but changes it already made stay in
                        // place. Only the version write itself is transactional.
                        ConnectionManager.BeginTransaction();
                        try
                        {
                            SaveSchemaVersion(upgradeStep.NewVersion);
                        }
                        catch (Exception)
                        {
                            ConnectionManager.Rollback();
                            throw;
                        }
                        ConnectionManager.Commit();
                    }
                }
                catch (Exception exc)
                {
                    // Every failure of the step or of the version write is reported as
                    // SchemaUpdateFailedException naming both versions, with the original
                    // exception kept as the inner exception.
                    throw new SchemaUpdateFailedException(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.SchemaUpdateFailedEx,
                            upgradeStep.OldVersion, upgradeStep.NewVersion), exc);
                }

                return upgradeStep.NewVersion;
            }
            catch (Exception exc)
            {
                // Logs any failure, including a missing or duplicate step, with the connection id.
                // The bare throw then keeps the original stack trace.
                Log.Error(string.Format(@"[{0}] UpgradeSchema OldVersion=""{1}""", ConnectionManager.ConnectionId, oldVersion), exc);
                throw;
            }
        }

        /// <summary>
        /// True when at least one step matches. Duplicates are not detected here, so UpgradeSchema
        /// can still throw for a version this method accepts.
        /// </summary>
        public bool CanUpgrade(Version oldVersion)
        {
            if (oldVersion == null)
                throw new ArgumentNullException("oldVersion");

            return UpgradeSteps.Any(i => i.OldVersion == oldVersion);
        }

        /// <summary>
        /// Unlike UpgradeSchema, this reads SilentUpgradeSteps, treats a missing step as no work,
        /// writes no schema version and opens no transaction. Every failure, including a duplicate
        /// step, is logged as a warning and not thrown.
        /// </summary>
        [Obsolete]
        public void UpgradeSchemaSilently(Version currentVersion)
        {
            if (currentVersion == null)
                throw new ArgumentNullException("currentVersion");

            try
            {
                UpgradeStep upgradeSilently = null;
                foreach (UpgradeStep i in SilentUpgradeSteps)
                {
                    if (i.OldVersion == currentVersion)
                    {
                        if (upgradeSilently == null)
                            upgradeSilently = i;
                        else
                            throw new InvalidOperationException(
                                string.Format(CultureInfo.CurrentCulture, ErrorMessages.MoreThanOneUpgradeStep, currentVersion));
                    }
                }

                // When no silent step matches, nothing runs and nothing is logged.
                if (upgradeSilently != null)
                {
                    Log.InfoFormat(@"[{0}] UpgradeSchemaSilently CurrentVersion=""{1}""",
                                   ConnectionManager.ConnectionId, currentVersion);

                    upgradeSilently.Execute();
                }
            }
            catch (Exception exc)
            {
                Log.Warn(string.Format(@"[{0}] UpgradeSchemaSilently CurrentVersion=""{1}""",
                    ConnectionManager.ConnectionId, currentVersion), exc);
            }
        }

        private static ILog Log
        {
            get
            {
                return s_Log;
            }
        }

        private CommandManager CommandManager
        {
            get
            {
                return m_CommandManager;
            }
        }

        /// <summary>
        /// The connection comes from CommandManager, so transaction state seen here is the same
        /// state that CommandManager's commands run under.
        /// </summary>
        private ConnectionManager ConnectionManager
        {
            get
            {
                return CommandManager.ConnectionManager;
            }
        }

        private DatabaseAttributes DatabaseAttributes
        {
            get
            {
                return CommandManager.DatabaseAttributes;
            }
        }

        private SqlSyntaxHelper SyntaxHelper
        {
            get
            {
                return CommandManager.SyntaxHelper;
            }
        }

        private DatabaseTypeInformation TypeInformation
        {
            get
            {
                return CommandManager.TypeInformation;
            }
        }

        private CommandTypeConverters TypeConverters
        {
            get
            {
                return CommandManager.TypeConverters;
            }
        }

        private Schema PresentDatabaseSchema
        {
            get
            {
                return CommandManager.PresentDatabaseSchema;
            }
        }

        private IEnumerable<UpgradeStep> UpgradeSteps
        {
            get
            {
                return m_UpgradeSteps;
            }
        }

        private IEnumerable<UpgradeStep> SilentUpgradeSteps
        {
            get
            {
                return m_SilentUpgradeSteps;
            }
        }

        /// <summary>
        /// Writes the version string into the version column of every row of the data source table,
        /// which is why the WHERE clause is always true.
        /// </summary>
        private void SaveSchemaVersion(Version version)
        {
            // The doubled braces survive the first string.Format as {0}, leaving a placeholder
            // that CommandManager.Execute fills from the VERSION parameter. The formatted text is
            // "UPDATE <qualified table> SET <quoted column> = {0} WHERE 1 = 1".
            const string cmdTemplate = "UPDATE {0} SET {1} = {{0}} WHERE 1 = 1";
            string cmd = string.Format(cmdTemplate,
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.DataSourceTable),
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.DataSourceSchemaVersionColumn));
            List<CommandParameter> parameters = new List<CommandParameter>
            {
                new CommandParameter(CommandManager.TypeConverters, "VERSION", version.ToString())
            };

            CommandManager.Execute(cmd, parameters);

            // Handle upgrade over multiple subdivisions of version
            if (version >= SchemaVersions.VersionWithTypeVersion)
            {
                // Only for versions at or above SchemaVersions.VersionWithTypeVersion, the version
                // table row whose TYPE is the data source item type also gets the new version
                // string in its type-version column, using the long timeout.
                var searchCriteria = new Dictionary<DataColumn, object>
                {
                    {DatabaseSchema.VersionTypeColumn, (int) ItemTypeId.DataSource}
                };

                var newValues = new Dictionary<DataColumn, object>
                {
                    {DatabaseSchema.VersionTypeVersionColumn, version.ToString()}
                };

                CommandManager.Update(newValues, searchCriteria, LongSqlTimeout);
            }


        }

        /// <summary>
        /// Order matters. All tables exist before any foreign key is added, so a key can refer to a
        /// table that appears later in the reference schema. Primary and unique keys come before
        /// foreign keys, and rows are inserted only after all constraints exist.
        /// </summary>
        private void CreateDatabaseSchema()
        {
            DataSet refSchema = DatabaseSchema.ReferenceSchema.DataSet;

            // Create tables
            foreach (DataTable table in refSchema.Tables)
            {
                string cmdText = CreateTableCommandText(table);
                // DDL runs through ExecuteSchemaChange with no transaction of its own. Each table
                // is created and, where supported, has lock escalation disabled before the next
                // table.
                ExecuteSchemaChange(cmdText);

                if (DatabaseAttributes.CanDisableTableLockEscalation && DatabaseSchema.DisableLockEscalation(table))
                {
                    string cmd = DisableLockEscalationCommandText(table);
                    ExecuteSchemaChange(cmd);
                }
            }

            // Create primary keys
            foreach (DataTable table in refSchema.Tables)
            {
                // Tables without a primary key in the reference schema get no key statement.
                if (table.PrimaryKey.Length > 0)
                {
                    string cmdText = AddPrimaryKeyCommandText(table);
                    ExecuteSchemaChange(cmdText);

                    if (DatabaseAttributes.CanDisallowIndexPageLocks && DatabaseSchema.DisallowPrimaryKeyPageLocks(table))
                    {
                        string cmd = DisallowPrimaryKeyPageLocksCommandText(table);
                        ExecuteSchemaChange(cmd);
                    }
                }
            }

            // Create unique constraints
            foreach (DataTable table in refSchema.Tables)
            {
                foreach (Constraint constraint in table.Constraints)
                {
                    UniqueConstraint uniqueConstraint = constraint as UniqueConstraint;
                    // Primary keys are also UniqueConstraints in a DataSet, so they are skipped
                    // here because the loop above already created them.
                    if (uniqueConstraint != null && !uniqueConstraint.IsPrimaryKey)
                    {
                        string cmdText = CreateUniqueIndexCommandText(uniqueConstraint);
                        ExecuteSchemaChange(cmdText);

                        if (DatabaseAttributes.CanDisallowIndexPageLocks && DatabaseSchema.DisallowPageLocks(uniqueConstraint))
                        {
                            string cmd = DisallowPageLocksCommandText(uniqueConstraint);
                            ExecuteSchemaChange(cmd);
                        }
                    }
                }
            }

            // Create foreign keys
            foreach (DataTable table in refSchema.Tables)
            {
                foreach (Constraint constraint in table.Constraints)
                {
                    ForeignKeyConstraint foreignConstraint = constraint as ForeignKeyConstraint;
                    if (foreignConstraint != null)
                    {
                        string cmdText = AddForeignKeyCommandText(foreignConstraint);
                        ExecuteSchemaChange(cmdText);
                    }
                }
            }

            // Create exposed indices
            foreach (DataIndex index in DatabaseSchema.ReferenceSchema.Indices)
            {
                // An index is skipped only when it is flagged IgnoreForStandardDataVaults and the
                // connection is to a local standard data vault. In every other case it is created.
                if (index.IgnoreForStandardDataVaults == false
                    || ConnectionManager.IsLocalStandardDataVault == false)
                {
                    string cmdText = CreateIndexCommandText(index);
                    ExecuteSchemaChange(cmdText);

                    if (DatabaseAttributes.CanDisallowIndexPageLocks
                        && index.DisallowPageLocks)
                    {
                        string cmd = DisallowPageLocksCommandText(index);
                        ExecuteSchemaChange(cmd);
                    }
                }
            }

            // Insert reference values
            foreach (DataTable table in refSchema.Tables)
            {
                // Only tables with reference rows are filled. Each one gets its own transaction
                // unless a transaction is already pending, in which case all fills join it.
                if (table.Rows.Count > 0)
                    ExecuteWithTransaction(() => FillTable(table));
            }

            // Reload the schema cache before inserting the compatibility rules,
            // unless a transaction is pending; then the schema check is skipped.
            try
            {
                // With a transaction pending, the schema cache is not reloaded, and the field
                // tells the compatibility-rule insert to skip its schema check. The finally block
                // resets the field even when the insert throws.
                if (ConnectionManager.IsTransactionPending)
                {
                    m_SkipCompatibilityRulesSchemaCheck = true;
                }
                else
                {
                    // Reloading here lets the cached present schema see the tables just created.
                    CommandManager.ConnectionMetadata.ReloadSchema(ConnectionManager);
                }

                ExecuteWithTransaction(InsertCompatibilityRules);
            }
            finally
            {
                m_SkipCompatibilityRulesSchemaCheck = false;
            }

        }

        private void ExecuteWithTransaction(string commandText, int timeout = -1)
        {
            // The timeout is passed unchanged to CommandManager.Execute.
            ExecuteWithTransaction(() => CommandManager.Execute(commandText, timeout));
        }

        /// <summary>
        /// Joins a pending transaction by running the method directly, leaving commit or rollback
        /// to that transaction's owner, so an error propagates without rollback here. Otherwise it
        /// owns a new transaction: commit on success, or rollback, log and rethrow on failure.
        /// </summary>
        private void ExecuteWithTransaction(Action method)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            if (ConnectionManager.IsTransactionPending)
            {
                method();
                return;
            }

            ConnectionManager.BeginTransaction();
            try
            {
                method();
                ConnectionManager.Commit();
            }
            catch (Exception exc)
            {
                ConnectionManager.Rollback();
                Log.Error(string.Format(@"[{0}]", ConnectionManager.ConnectionId), exc);
                throw;
            }
        }

        /// <summary>
        /// Runs DDL directly on the connection without starting a transaction. A null command text
        /// is rejected before reaching CommandManager.
        /// </summary>
        private void ExecuteSchemaChange(string commandText, int timeout = -1)
        {
            if (commandText == null)
                throw new ArgumentNullException("commandText");

            CommandManager.Execute(commandText, timeout);
        }

        /// <summary>
        /// Uses the column's own default value as the fill for existing rows, formatted with the
        /// invariant culture: an int default of 5 becomes "5". A null or DBNull default means no
        /// fill.
        /// </summary>
        private void CreateColumnWithTransaction(DataColumn column)
        {
            string value = null;
            if (column.DefaultValue != null &&
                column.DefaultValue != DBNull.Value)
            {
                value = string.Format(CultureInfo.InvariantCulture, "{0}", column.DefaultValue);
            }
            CreateColumnWithTransaction(column, value);
        }

        private void CreateColumnWithTransaction(DataColumn column, string defaultValue)
        {
            CreateColumnWithTransaction(column, defaultValue, -1);
        }

        /// <summary>
        /// Works in three phases. The column is added nullable first when the database cannot add
        /// an uninitialized NOT NULL column. Existing rows are filled with the value in a
        /// transaction. The column is then altered to NOT NULL. The value is placed into the SQL
        /// text as is, so it must already be a valid SQL literal.
        /// </summary>
        private void CreateColumnWithTransaction(DataColumn column, string value, int timeout)
        {
            bool beginWithNullable = !DatabaseAttributes.CanAddUninitializedNotNullableColumn;
            ExecuteSchemaChange(AddColumnCommandText(column, beginWithNullable));

            if (null != value)
            {
                string cmd = string.Format("UPDATE {0} SET {1} = {2}",
                    SyntaxHelper.GetQuotedTableName(column.Table), SyntaxHelper.GetQuotedColumnName(column), value);
                ExecuteWithTransaction(cmd, timeout);
            }

            // The NOT NULL step runs only if the column began nullable and must end non-nullable.
            // String columns are left nullable on databases that store empty strings as null,
            // where empty values would become NULL. Example: an int NOT NULL column with value "5"
            // on such a database gets ADD nullable, UPDATE to 5, then ALTER to NOT NULL.
            if (beginWithNullable && !column.AllowDBNull
                && !(column.DataType == typeof(string) && DatabaseAttributes.HandlesEmptyStringAsNull))
            {
                ExecuteSchemaChange(AlterColumnCommandText(column, false));
            }
        }

        /// <summary>
        /// Existence is checked against the cached present schema. An existing column is left
        /// untouched, and a warning is logged that names the column's data set and table.
        /// </summary>
        private void CreateColumn(DataColumn column, string value = null)
        {
            DataTable table = column.Table;
            DataSet dataSet = table.DataSet;
            if (!ColumnExists(table.TableName, column.ColumnName))
            {
                // Existing rows are filled with the given SQL literal only; the column's default
                // value is not used.
                CreateColumnWithTransaction(column, value);
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
                               ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName,
                               column.ColumnName);
            }
        }

        private bool TableExists(string tableName)
        {
            // These lookups answer from the PresentDatabaseSchema held by CommandManager and issue
            // no query here.
            return PresentDatabaseSchema.ContainsTable(tableName);
        }

        private bool ColumnExists(string tableName, string columnName)
        {
            return PresentDatabaseSchema.ContainsColumn(tableName, columnName);
        }

        private DataColumn GetColumn(string tableName, string columnName)
        {
            return PresentDatabaseSchema.GetColumn(tableName, columnName);
        }

        private bool UniqueIndexExists(string tableName, string indexName)
        {
            return PresentDatabaseSchema.ContainsUniqueIndex(tableName, indexName);
        }

        private bool NonUniqueIndexExists(string tableName, string indexName)
        {
            return PresentDatabaseSchema.ContainsNonUniqueIndex(tableName, indexName);
        }

        // The table of the row is that of the key columns; the table argument names it for the reader.
        private bool InsertNonExistingRow(DataTable table, IDictionary<DataColumn, object> keyValues, Dictionary<DataColumn, object> otherValues) => InsertNewRow(keyValues, otherValues);

        /// <summary>
        /// These wrappers likewise ignore the table argument and forward to InsertNewRow.
        /// </summary>
        private bool AddIfNotPresent(DataTable table, IDictionary<DataColumn, object> keyValues, Dictionary<DataColumn, object> otherValues) => InsertNewRow(keyValues, otherValues);

        private bool UpgradeAddMissingRow(DataTable table, IDictionary<DataColumn, object> keyValues, Dictionary<DataColumn, object> otherValues) => InsertNewRow(keyValues, otherValues);

        private bool SaveNewRows(IDictionary<DataColumn, object> keyValues, Dictionary<DataColumn, object> otherValues) => InsertNewRow(keyValues, otherValues);

        private static DataTable AvailableItemTypesTableSpec => DatabaseSchema.ItemTypeTable;

        /// <summary>
        /// No timeout and no transaction. It behaves exactly like a direct CommandManager.Execute
        /// call.
        /// </summary>
        private void Execute(string commandText) => CommandManager.Execute(commandText);

        // Adds the column as the reference schema declares it and fills existing rows with its default value.
        private void AddColumnTo(DataTable table, DataColumn column) => CreateColumnWithTransaction(column);

        /// <summary>
        /// The reader is disposed when the callback returns, so the callback must consume all rows
        /// it needs before returning and must not keep the reader.
        /// </summary>
        private void ExecuteReader(string query, Action<IDataReader> read)
        {
            ConnectionManager.Open();
            using (IDbCommand command = ConnectionManager.CreateCommand())
            {
                command.CommandText = query;
                using (IDataReader reader = command.ExecuteReader())
                {
                    read(reader);
                }
            }
        }

        /// <summary>
        /// Counts rows matching all key values and inserts the keys merged with the other values
        /// only when the count is zero. Returns true if a row was inserted. A column present in
        /// both dictionaries makes the merge throw ArgumentException.
        /// </summary>
        private bool InsertNewRow(IDictionary<DataColumn, object> keyValues,
            Dictionary<DataColumn, object> otherValues)
        {
            int count = CommandManager.SelectScalar<int>(keyValues, "count(1)");
            if (count == 0)
            {
                Dictionary<DataColumn, object> allValues = new Dictionary<DataColumn, object>(keyValues);
                foreach (KeyValuePair<DataColumn, object> kvp in otherValues)
                    allValues.Add(kvp.Key, kvp.Value);

                CommandManager.Insert(allValues);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one INSERT text per table and runs it once per row. For columns A, B, C the text
        /// is "INSERT INTO &lt;table&gt; (A, B, C) VALUES ({0}, {1}, {2})", and placeholder i takes
        /// the value of column i.
        /// </summary>
        private void FillTable(DataTable table)
        {
            string columnNames = string.Empty;
            string valueNames = string.Empty;
            int index = 0;
            List<CommandParameter> parameters = new List<CommandParameter>();
            foreach (DataColumn column in table.Columns)
            {
                // An empty column list marks the first column, so separators are added before
                // every later column only.
                if (columnNames != string.Empty)
                {
                    columnNames += ", ";
                    valueNames += ", ";
                }
                columnNames += SyntaxHelper.GetQuotedColumnName(column);
                // The tripled braces format to a literal placeholder: index 2 yields "{2}".
                valueNames += string.Format(CultureInfo.InvariantCulture, "{{{0}}}", index);
                parameters.Add(new CommandParameter(TypeConverters, column.ColumnName, null, column.DataType));
                ++index;
            }

            string cmdText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})",
                SyntaxHelper.GetQuotedTableName(table), columnNames, valueNames);
            foreach (DataRow row in table.Rows)
            {
                // The parameters built in the header loop are discarded. Each row rebuilds the
                // list in column order, so the position of each parameter matches its placeholder.
                parameters.Clear();
                for (int i = 0; i < table.Columns.Count; ++i)
                {
                    DataColumn column = table.Columns[i];
                    parameters.Add(new CommandParameter(TypeConverters, column.ColumnName, row[i], column.DataType));
                }

                try
                {
                    CommandManager.Execute(cmdText, parameters);
                }
                catch (Exception exc)
                {
                    // A failing row stops the fill and reports the command text. Rows already
                    // inserted stay unless the surrounding transaction rolls back.
                    throw new DataException(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessages.CommandFailed, cmdText), exc);
                }
            }
        }

        private int LongSqlTimeout
        {
            get
            {
                // Scales the connection's command timeout. For example, a factor of 10 and a
                // timeout of 30 give 300.
                return LongSqlTimeoutFactor * ConnectionManager.CommandTimeout;
            }
        }

        // Tries to execute the SQL statement.
        [Obsolete("Use ExecuteWithTransaction or ExecuteSchemaChange instead.")]
        private void SaveExecute(string commandText)
        {
            // Routes the text through the Action overload, so the same rule on pending
            // transactions applies.
            SaveExecute(() => CommandManager.Execute(commandText));
        }

        // Tries to execute the method. If that fails logs the exception and continues gracefully.
        // Warning, only use this to modify columns, do not use this for INSERT, UPDATE or
        // DELETE statements because these are critical to the integrity of the database.
        [Obsolete("Use ExecuteWithTransaction or ExecuteSchemaChange instead.")]
        private void SaveExecute(Action method)
        {
            // Inside a pending transaction, exceptions propagate so that the transaction owner can
            // roll back. Outside one, they are logged as warnings and the caller continues. The
            // upgrade steps below wrap CreateColumnWithTransaction in this method, so their
            // failures depend on this rule too.
            if (method == null)
                throw new ArgumentNullException("method");

            if (ConnectionManager.IsTransactionPending)
            {
                method();
                return;
            }

            try
            {
                method();
            }
            catch (Exception exc)
            {
                Log.Warn(string.Format(@"[{0}]", ConnectionManager.ConnectionId), exc);
            }
        }

        [Obsolete("Use CreateColumnWithTransaction instead.")]
        private void CreateColumnOld(DataColumn column, string value)
        {
            // Same three phases as CreateColumnWithTransaction, but the fill UPDATE runs directly
            // instead of inside its own transaction.
            bool beginWithNullable = !DatabaseAttributes.CanAddUninitializedNotNullableColumn;
            CommandManager.Execute(AddColumnCommandText(column, beginWithNullable));

            if (null != value)
            {
                string cmd = string.Format("UPDATE {0} SET {1} = {2}",
                    SyntaxHelper.GetQuotedTableName(column.Table), SyntaxHelper.GetQuotedColumnName(column), value);

                CommandManager.Execute(cmd);
            }

            if (beginWithNullable && !column.AllowDBNull
                && !(column.DataType == typeof(string) && DatabaseAttributes.HandlesEmptyStringAsNull))
            {
                CommandManager.Execute(AlterColumnCommandText(column, false));
            }
        }

        // sets target column to contents of source
        // deletes source column
        [Obsolete]
        private void CopyColumn(DataColumn newColumn, DataColumn oldColumn, string upgradeStep)
        {
            // Existence of both columns is read before any change. The new column is always added
            // nullable and is made NOT NULL only at the end, after the old column's values are
            // copied and the old column is dropped. Each statement runs through SaveExecute, so
            // one failing statement does not stop the others outside a transaction.
            bool newColExists = ColumnExists(newColumn.Table.TableName, newColumn.ColumnName);
            bool oldColExists = ColumnExists(oldColumn.Table.TableName, oldColumn.ColumnName);

            if (!newColExists)
            {
                string cmd = AddColumnCommandText(newColumn, true);
                SaveExecute(cmd);
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
                               ConnectionManager.ConnectionId, upgradeStep, newColumn.Table.TableName,
                               newColumn.ColumnName);
            }

            if (oldColExists)
            {
                string cmd1 = CopyColumnCommandText(newColumn, oldColumn);
                SaveExecute(cmd1);

                string cmd2 = DropColumnCommandText(SyntaxHelper.GetQuotedTableName(oldColumn.Table), SyntaxHelper.GetQuotedColumnName(oldColumn));
                SaveExecute(cmd2);
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} does not exist.""",
                               ConnectionManager.ConnectionId, upgradeStep, oldColumn.Table.TableName,
                               oldColumn.ColumnName);
            }
            if (!newColumn.AllowDBNull)
            {
                string cmd = AlterColumnCommandText(newColumn, false);
                SaveExecute(cmd);
            }
        }

        /// <summary>
        /// Describes the new table in memory with a DataSet. CJ_VERSION and its VERSION_ID key are
        /// modeled only so that the foreign key has something to refer to; CJ_VERSION itself is not
        /// created.
        /// </summary>
        private void Upgrade_7_0_0_179__7_1_0_538()
        {
            DataSet refSchema = new DataSet("Upgrade_7_0_0_179__7_1_0_538");
            DataTable tableVersion = refSchema.AddTable("CJ_VERSION");
            DataColumn colId = tableVersion.AddColumn("VERSION_ID", typeof(Guid));
            tableVersion.SetPrimaryKey(colId);

            DataTable table = refSchema.AddTable("CJ_SYSTEM_SUITABILITY_TEST");
            DataColumn recordId = table.AddColumn("ID", typeof(Guid));
            table.AddColumn("NAME", typeof(string), false, 255);
            table.AddColumn("XML_DATA", typeof(string));
            table.SetPrimaryKey(recordId);

            ForeignKeyConstraint foreignKey = table.AddForeignKey("FK_SYSTEM_SUITABILITY_TEST_VERSION", colId, recordId);

            // The primary and foreign keys are added only together with a newly created table. An
            // existing table is left as it is, with only a warning.
            if (!TableExists(table.TableName))
            {
                SaveExecute(CreateTableCommandText(table));
                SaveExecute(AddPrimaryKeyCommandText(table));
                SaveExecute(AddForeignKeyCommandText(foreignKey));
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Table {2} already exists.""",
                               ConnectionManager.ConnectionId, refSchema.DataSetName, table.TableName);
            }
        }

        /// <summary>
        /// CT_COMPATIBILITY is created with two columns and no primary key when absent.
        /// </summary>
        private void Upgrade_7_1_0_538__7_1_0_539()
        {
            DataSet refSchema = new DataSet("Upgrade_7_1_0_538__7_1_0_539");
            DataTable table = refSchema.AddTable("CT_COMPATIBILITY");
            table.AddColumn("RULE_TYPE", typeof(int));
            table.AddColumn("RULE_DEFINITION", typeof(string));

            if (!TableExists(table.TableName))
            {
                SaveExecute(CreateTableCommandText(table));
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Table {2} already exists.""",
                               ConnectionManager.ConnectionId, refSchema.DataSetName, table.TableName);
            }
        }

        /// <summary>
        /// This update introduces the versioning of items in the cached items
        /// </summary>
        private void Upgrade_7_1_0_539__7_1_0_540()
        {
            DataSet refSchema = new DataSet("Upgrade_7_1_0_539__7_1_0_540");
            DataTable table = refSchema.AddTable("CJ_VERSION");
            DataColumn versionTypeVersionColumn = table.AddColumn("ITEM_TYPE_VERSION", typeof(string), false, 23);
            DataColumn versionTypeColumn = table.AddColumn("TYPE", typeof(int));

            // Runs only when the column is absent, so a repeat run only logs a warning and does
            // not reset existing values.
            if (!ColumnExists(table.TableName, versionTypeVersionColumn.ColumnName))
            {
                // Setting existing rows to a previous version
                string minimumVersion = string.Format("'{0}'", SchemaVersions.Version70Final);
                // The version is wrapped in quotes because CreateColumnWithTransaction puts the
                // value into the UPDATE unchanged. Every existing row first receives this earlier
                // version.
                SaveExecute(() => CreateColumnWithTransaction(versionTypeVersionColumn, minimumVersion));

                // Updating all non-cached item types that we know
                string typeNumbers = string.Empty;
                // Builds a comma-separated list of the numeric ids of known item types that are
                // not cache items. For example, ids 1 and 4 give "1, 4".
                foreach(var item in ItemTypeCollection.KnownTypes)
                {
                    if (!item.IsCacheItem)
                    {
                        if (typeNumbers.Length != 0)
                            typeNumbers += ", ";
                        typeNumbers += ((int)item.ItemTypeId).ToString(CultureInfo.InvariantCulture);
                    }
                }

                const string cmdTemplate = "UPDATE {0} SET {1} = '' WHERE {2} IN ({3})";
                string cmd = string.Format(cmdTemplate, table.TableName, versionTypeVersionColumn.ColumnName, versionTypeColumn.ColumnName, typeNumbers);
                // Rows of those non-cached types then have their type version reset to an empty
                // string, so only cached types keep the earlier version.
                SaveExecute(cmd);
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
                               ConnectionManager.ConnectionId, refSchema.DataSetName, table.TableName,
                               versionTypeVersionColumn.ColumnName);
            }
        }

        /// <summary>
        /// This update introduces support for matching spectral acquisitions with spectral detector types
        /// </summary>
        private void Upgrade_7_1_0_540__7_1_0_548()
        {
            DataSet refSchema = new DataSet("Upgrade_7_1_0_540__7_1_0_548");
            DataTable table = refSchema.AddTable("CJ_SPECTRAL_FIELD");
            DataColumn spectralFieldDetectorTypeColumn = table.AddColumn("DETECTOR_TYPE", typeof(int));

            // A missing column is added with the PDA detector type as the fill for existing rows.
            // An existing column still has its NULL rows patched to the same value and is then
            // made NOT NULL, so both paths end in the same state.
            if (!ColumnExists(table.TableName, spectralFieldDetectorTypeColumn.ColumnName))
            {
                // Old data came from PDA
                SaveExecute(() => CreateColumnWithTransaction(
                    spectralFieldDetectorTypeColumn, ((int)Mivotor.Chromeleon.RawData.DetectorType.Pda).ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                // The column name appears twice through placeholder {1}, once in SET and once in
                // the IS NULL test.
                string patchOldRecordsIfAny = string.Format("UPDATE {0} SET {1} = {2} WHERE {1} IS NULL", table.TableName, spectralFieldDetectorTypeColumn.ColumnName, (int)Mivotor.Chromeleon.RawData.DetectorType.Pda);
                SaveExecute(patchOldRecordsIfAny);

                string changeNullablility = AlterColumnCommandText(spectralFieldDetectorTypeColumn, false);
                SaveExecute(changeNullablility);
            }
        }

        /// <summary>
        /// This update introduces support for a preferred channel in saved item queries
        /// </summary>
        private void Upgrade_7_1_0_548__7_1_0_549()
        {
            DataSet refSchema = new DataSet("Upgrade_7_1_0_548__7_1_0_549");
            DataTable table = refSchema.AddTable("CJ_ITEM_QUERY");
            DataColumn itemQueryPrefChannelColumn = table.AddColumn("PREF_CHANNEL", typeof(string), false, 32);
            if (!ColumnExists(table.TableName, itemQueryPrefChannelColumn.ColumnName))
            {
                // The single-argument overload fills existing rows from the column's default
                // value, if it has one.
                SaveExecute(() => CreateColumnWithTransaction(itemQueryPrefChannelColumn));
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
                               ConnectionManager.ConnectionId, refSchema.DataSetName, table.TableName,
                               itemQueryPrefChannelColumn.ColumnName);
            }
        }

        /// <summary>
        /// This update introduces support for a preserving original sequence during update
        /// </summary>
        private void Upgrade_7_1_0_549__7_1_0_550()
        {
            var refSchema = new DataSet("Upgrade_7_1_0_549__7_1_0_550");
            var table = refSchema.AddTable("CJ_SEQUENCE");
            var sequenceOriginalProcedureColumn = table.AddColumn("ORIGINAL_PROCEDURE", typeof(string), false, 255);
            if (!ColumnExists(table.TableName, sequenceOriginalProcedureColumn.ColumnName))
            {
                // As in the previous step, the column is added only when missing, with existing
                // rows filled from its default value, if any.
                SaveExecute(() => CreateColumnWithTransaction(sequenceOriginalProcedureColumn));
            }
            else
            {
                Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
                               ConnectionManager.ConnectionId, refSchema.DataSetName, table.TableName,
                               sequenceOriginalProcedureColumn.ColumnName);
            }
        }
    }
}
