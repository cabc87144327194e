/*
 * Schema upgrade steps that bring an existing database's tables forward, each run against the live
 * connection. Every method builds an in-memory DataSet of tables and columns that only describes
 * the target shape; helpers such as CreateColumn, AlterColumnCommandText and
 * AddForeignKeyCommandText read those descriptions to produce the SQL. The first five methods
 * check the live schema with ColumnExists before each change and log a warning instead when the
 * change is already there, so they can be run again on a partly upgraded database. Columns that
 * must end up NOT NULL are added as nullable, filled by an UPDATE, then altered to NOT NULL. The
 * last method moves transaction references from the numeric TRANSACTION_NO to the Guid
 * TRANSACTION_ID. It drops the number-based foreign keys, rebuilds CT_TRANSACTION's primary key
 * and index, adds id columns table by table, and finally seeds an identity and two transaction log
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

using Mivotor.Chromeleon.Data.Common;

using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    internal partial class SchemaManager
    {

        /// <summary>
        /// Adds the binary ITEM_HASH column to CT_OBJECT when the database lacks it, otherwise only
        /// logs a warning.
        /// </summary>
        private void Upgrade_7_1_0_780__7_1_0_785()
        {
            // The DataSet only holds the column description passed to CreateColumn, and its name
            // is the step label in the warning text.
            var dataSet = new DataSet("Upgrade_7_1_0_780__7_1_0_785");
            var table = dataSet.AddTable("CT_OBJECT");
            var itemHashColumn = table.AddColumn("ITEM_HASH", typeof(byte[]), true);

            // The existence check keeps a second run from issuing an ADD for a column that is
            // already present; that case falls through to the warning.
            if (!ColumnExists(table.TableName, itemHashColumn.ColumnName))
            {
                // Nullability is set inside the delegate, right before CreateColumn reads the
                // column definition, so the generated column accepts NULL.
                SaveExecute(() =>
                {
                    // must be allowed to not break old interface, and old clients won't remove
                    // item_hash if not provided
                    itemHashColumn.AllowDBNull = true;

                    CreateColumn(itemHashColumn);
                });

                // Returning here means the warning below is reached only when the column already
                // existed.
                return;
            }

            // Example message: [<connection id>] Upgrade_7_1_0_780__7_1_0_785 Warning="Column
            // CT_OBJECT.ITEM_HASH already exists."
            Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, itemHashColumn.ColumnName);
        }

        /// <summary>
        /// Adds four string columns to CJ_ELECTRONIC_SIGNATURE. Each column is checked and created
        /// on its own, so after a partial earlier run only the missing ones are added and the rest
        /// each log a warning.
        /// </summary>
        private void Upgrade_7_1_0_785__7_1_0_803()
        {
            var dataSet = new DataSet("Upgrade_7_1_0_785__7_1_0_803");

            var table = dataSet.AddTable("CJ_ELECTRONIC_SIGNATURE");
            // The three user name columns are declared with a length argument of 64;
            // ADDITIONAL_USERDATA is declared without one.
            var electronicSignatureSubmitUserNameColumn = table.AddColumn("SUBMIT_USERNAME", typeof(string), false, 64);
            var electronicSignatureReviewUserNameColumn = table.AddColumn("REVIEW_USERNAME", typeof(string), false, 64);
            var electronicSignatureApproveUserNameColumn = table.AddColumn("APPROVE_USERNAME  ", typeof(string), false, 64);
            var electronicSignatureAdditionalUserDataColumn = table.AddColumn("ADDITIONAL_USERDATA", typeof(string), false);

            if (!ColumnExists(table.TableName, electronicSignatureSubmitUserNameColumn.ColumnName))
            {
                // The second argument is the SQL text '', an empty-string literal for the
                // database, not a C# empty string; it goes to CreateColumn together with the
                // column description.
                SaveExecute(() => CreateColumn(electronicSignatureSubmitUserNameColumn, "''"));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, electronicSignatureSubmitUserNameColumn.ColumnName);
            }

            if (!ColumnExists(table.TableName, electronicSignatureReviewUserNameColumn.ColumnName))
            {
                SaveExecute(() => CreateColumn(electronicSignatureReviewUserNameColumn, "''"));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, electronicSignatureReviewUserNameColumn.ColumnName);
            }

            if (!ColumnExists(table.TableName, electronicSignatureApproveUserNameColumn.ColumnName))
            {
                SaveExecute(() => CreateColumn(electronicSignatureApproveUserNameColumn, "''"));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, electronicSignatureApproveUserNameColumn.ColumnName);
            }

            if (!ColumnExists(table.TableName, electronicSignatureAdditionalUserDataColumn.ColumnName))
            {
                SaveExecute(() => CreateColumn(electronicSignatureAdditionalUserDataColumn, "''"));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, electronicSignatureAdditionalUserDataColumn.ColumnName);
            }
        }

        /// <summary>
        /// Registers the DateTime value type, then reshapes time columns. CT_TRANSACTION and
        /// CJ_AUDITTRAIL each get a local-time column computed from the stored time plus the offset
        /// column, and the offset column is dropped afterwards. CJ_SAMPLE gets a UTC column and
        /// loses its offset column. CJ_LIBRARYSPECTRUM gets two UTC columns. Every piece is checked
        /// separately, so it can be repeated.
        /// </summary>
        private void UpgradeToUtcAndLocalTimes()
        {
            // keyValues name the row to look for by its data-type id; otherValues carry the
            // remaining columns for a new row. The name value is the enum member's name as
            // produced by ToString.
            var keyValues = new Dictionary<DataColumn, object>();
            var otherValues = new Dictionary<DataColumn, object>();

            keyValues.Add(DatabaseSchema.DataTypeDataTypeColumn, (int)ValueTypeId.DateTimeType);
            otherValues.Add(DatabaseSchema.DataTypeNameColumn, ValueTypeId.DateTimeType.ToString());

            bool newRowResult = false;

            // The lambda assigns the captured local so SaveNewRows' result survives the
            // transaction delegate; a false result is reported below as a value that already
            // exists.
            ExecuteWithTransaction(() => newRowResult = SaveNewRows(keyValues, otherValues));

            if (!newRowResult)
            {
                Log.WarnFormat("[{0}] UpgradeToUtcAndLocalTimes Warning=\"Value '{1}' ({2}.{3}) already exists.\"", ConnectionManager.ConnectionId, (int)ValueTypeId.DateTimeType, DatabaseSchema.DataTypeDataTypeColumn.Table.TableName, DatabaseSchema.DataTypeDataTypeColumn.ColumnName);
            }

            var dataSet = new DataSet("UpgradeToUtcAndLocalTimes");

            var table = dataSet.AddTable("CT_TRANSACTION");
            var startTimeColumn = table.AddColumn("START_TIME", typeof(DateTime));
            var startTimeLocalColumn = table.AddColumn("START_TIME_LOCAL", typeof(DateTime));
            var timeZoneOffsetColumn = table.AddColumn("TIMEZONE_OFFSET", typeof(int));

            // Three steps in fixed order: add the column as nullable, fill every row, then make it
            // NOT NULL. Adding it NOT NULL straight away to a table that has rows, with no
            // default, would fail.
            if (!ColumnExists(table.TableName, startTimeLocalColumn.ColumnName))
            {
                startTimeLocalColumn.AllowDBNull = true;
                CreateColumnWithTransaction(startTimeLocalColumn);

                // The dialect-specific format receives START_TIME as {0} and TIMEZONE_OFFSET as
                // {1}. If the offset is counted in minutes, as the format's name says, a row with
                // START_TIME 08:00 and offset 120 gets 10:00.
                var expression = string.Format(CommandManager.DatabaseAttributes.AddMinutesToDateTimeFormat, startTimeColumn.ColumnName, timeZoneOffsetColumn.ColumnName);
                // The UPDATE has no WHERE clause, so every existing row is filled. The column
                // object is formatted through DataColumn.ToString, which yields its ColumnName
                // because no expression is set.
                var commandText = string.Format("UPDATE {0} SET {1} = {2}", table.TableName, startTimeLocalColumn, expression);
                // The backfill must finish before the NOT NULL alter below, which would fail while
                // any row is still NULL.
                ExecuteWithTransaction(commandText);

                // The in-memory flag is flipped first because AlterColumnCommandText builds its
                // SQL from the column description.
                startTimeLocalColumn.AllowDBNull = false;
                ExecuteSchemaChange(AlterColumnCommandText(startTimeLocalColumn, false));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, startTimeLocalColumn.ColumnName);
            }

            // The offset column is dropped only after the backfill above has read it. On a second
            // run both the add and the drop are skipped with warnings, one saying "already exists"
            // and one saying "does not exist".
            if (ColumnExists(table.TableName, timeZoneOffsetColumn.ColumnName))
            {
                ExecuteSchemaChange(DropColumnCommandText(table.TableName, timeZoneOffsetColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, timeZoneOffsetColumn.ColumnName);
            }

            // CJ_SAMPLE gets a new UTC column without any backfill, so existing rows keep whatever
            // CreateColumnWithTransaction leaves in it; its offset column is then dropped.
            var sampleTable = dataSet.AddTable("CJ_SAMPLE");
            var injectTimeUtcColumn = sampleTable.AddColumn("INJECT_TIME_UTC", typeof(DateTime), true);
            var injectTimeTimeZoneOffsetColumn = sampleTable.AddColumn("INJECT_TIME_TIMEZONEOFFSET", typeof(int), true);

            if (!ColumnExists(sampleTable.TableName, injectTimeUtcColumn.ColumnName))
            {
                CreateColumnWithTransaction(injectTimeUtcColumn);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, sampleTable.TableName, injectTimeUtcColumn.ColumnName);
            }

            if (ColumnExists(sampleTable.TableName, injectTimeTimeZoneOffsetColumn.ColumnName))
            {
                ExecuteSchemaChange(DropColumnCommandText(sampleTable.TableName, injectTimeTimeZoneOffsetColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, sampleTable.TableName, injectTimeTimeZoneOffsetColumn.ColumnName);
            }

            // CJ_AUDITTRAIL follows the same add, fill, NOT NULL, then drop-offset sequence as
            // CT_TRANSACTION above, with AUDIT_DATE as the source column.
            var auditTrailTable = dataSet.AddTable("CJ_AUDITTRAIL");
            var auditDateColumn = auditTrailTable.AddColumn("AUDIT_DATE", typeof(DateTime));
            var auditDateLocalColumn = auditTrailTable.AddColumn("AUDIT_DATE_LOCAL", typeof(DateTime));
            var auditTrailTimeZoneOffsetColumn = auditTrailTable.AddColumn("TIMEZONE_OFFSET", typeof(int));

            if (!ColumnExists(auditTrailTable.TableName, auditDateLocalColumn.ColumnName))
            {
                auditDateLocalColumn.AllowDBNull = true;
                CreateColumnWithTransaction(auditDateLocalColumn);

                // {0} receives AUDIT_DATE and {1} this table's TIMEZONE_OFFSET, the same
                // placeholders as in the CT_TRANSACTION expression.
                var expression = string.Format(CommandManager.DatabaseAttributes.AddMinutesToDateTimeFormat, auditDateColumn.ColumnName, auditTrailTimeZoneOffsetColumn.ColumnName);
                var commandText = string.Format("UPDATE {0} SET {1} = {2}", auditTrailTable.TableName, auditDateLocalColumn, expression);
                ExecuteWithTransaction(commandText);

                auditDateLocalColumn.AllowDBNull = false;
                ExecuteSchemaChange(AlterColumnCommandText(auditDateLocalColumn, false));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, auditTrailTable.TableName, auditDateLocalColumn.ColumnName);
            }

            // As above, the drop must come after the UPDATE that reads the offset column.
            if (ColumnExists(auditTrailTable.TableName, auditTrailTimeZoneOffsetColumn.ColumnName))
            {
                ExecuteSchemaChange(DropColumnCommandText(auditTrailTable.TableName, auditTrailTimeZoneOffsetColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, auditTrailTable.TableName, auditTrailTimeZoneOffsetColumn.ColumnName);
            }

            // CJ_LIBRARYSPECTRUM only gains two UTC columns; nothing is backfilled or dropped
            // here.
            var librarySpectrumTable = dataSet.AddTable("CJ_LIBRARYSPECTRUM");
            var acquisitionDateUtcColumn = librarySpectrumTable.AddColumn("ACQUISITION_DATE_UTC", typeof(DateTime), true);
            var extractDateUtcColumn = librarySpectrumTable.AddColumn("EXTRACT_DATE_UTC", typeof(DateTime), true);

            if (!ColumnExists(librarySpectrumTable.TableName, acquisitionDateUtcColumn.ColumnName))
            {
                CreateColumnWithTransaction(acquisitionDateUtcColumn);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, librarySpectrumTable.TableName, acquisitionDateUtcColumn.ColumnName);
            }

            if (!ColumnExists(librarySpectrumTable.TableName, extractDateUtcColumn.ColumnName))
            {
                CreateColumnWithTransaction(extractDateUtcColumn);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, librarySpectrumTable.TableName, extractDateUtcColumn.ColumnName);
            }
        }

        /// <summary>
        /// Adds four optional spectrum columns to CJ_SPECTRUM, each checked and created
        /// independently, so a rerun adds only the missing ones.
        /// </summary>
        private void UpgradeAddMissingSpectrumColumns()
        {
            var dataSet = new DataSet("UpgradeAddMissingSpectrumColumns");

            var table = dataSet.AddTable("CJ_SPECTRUM");
            // The three double columns are created without an extra SQL argument.
            var integrationTimeColumn = table.AddColumn("INTEGRATION_TIME", typeof(double), true);
            var referenceAxisValueColumn = table.AddColumn("REFERENCE_SCAN_AXIS_VALUE", typeof(double), true);
            var referenceBandwidthColumn = table.AddColumn("REFERENCE_BANDWIDTH", typeof(double), true);
            var additionalMetadataColumn = table.AddColumn("ADDITIONAL_METADATA", typeof(string));

            if (!ColumnExists(table.TableName, integrationTimeColumn.ColumnName))
            {
                CreateColumnWithTransaction(integrationTimeColumn);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, integrationTimeColumn.ColumnName);
            }

            if (!ColumnExists(table.TableName, referenceAxisValueColumn.ColumnName))
            {
                CreateColumnWithTransaction(referenceAxisValueColumn);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, referenceAxisValueColumn.ColumnName);
            }

            if (!ColumnExists(table.TableName, referenceBandwidthColumn.ColumnName))
            {
                CreateColumnWithTransaction(referenceBandwidthColumn);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, referenceBandwidthColumn.ColumnName);
            }

            if (!ColumnExists(table.TableName, additionalMetadataColumn.ColumnName))
            {
                // Only the metadata string column is passed the SQL literal ''.
                CreateColumnWithTransaction(additionalMetadataColumn, "''");
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, additionalMetadataColumn.ColumnName);
            }
        }

        /// <summary>
        /// Adds LAST_REPORT_UPDATE_TXN_NO to CJ_ELECTRONICREPORT, fills it from the version rows,
        /// makes it NOT NULL and then links it by foreign key to CT_TRANSACTION.TRANSACTION_NO. All
        /// of this happens only when the column is new.
        /// </summary>
        private void UpgradeAddLastReportUpdateColumn()
        {
            // nameof gives the DataSet the method's own name, which then appears in the warning
            // text.
            var dataSet = new DataSet(nameof(UpgradeAddLastReportUpdateColumn));

            var transactionTable = dataSet.AddTable("CT_TRANSACTION");
            // The CT_TRANSACTION description exists only so the foreign key below has a referenced
            // column.
            var transactionNoColumn = transactionTable.AddColumn("TRANSACTION_NO", typeof(long));

            var electronicReportTable = dataSet.AddTable("CJ_ELECTRONICREPORT");
            var lastReportUpdateColumn = electronicReportTable.AddColumn("LAST_REPORT_UPDATE_TXN_NO", typeof(long), true);
            // The key is described here but created last. Creating it at the end means the filled,
            // non-null values are what get checked against CT_TRANSACTION.
            var foreignKeyColumn = electronicReportTable.AddForeignKey("FK_VERSION_LASTUPDATETXN_TXNNO", Rule.None, transactionNoColumn, lastReportUpdateColumn);

            if (!ColumnExists(electronicReportTable.TableName, lastReportUpdateColumn.ColumnName))
            {
                CreateColumnWithTransaction(lastReportUpdateColumn);

                // Correlated update. Placeholders: {0} report table, {2} target column, {3} the
                // version's create-transaction number, {1} version table, {4} version id, {5}
                // report id. Each report row takes the create number of the version row with the
                // same id. A report without such a version row would get NULL and block the NOT
                // NULL alter that follows.
                var commandText = string.Format("update {0} set {2} = (select {3} from {1} where {4} = {5})",
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ElectronicReportTable),
                    SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ElectronicReportLastUpdateTransactionNumberColumn),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionCreateTransactionNumberColumn),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionIdColumn),
                    SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.ElectronicReportIdColumn));
                // Qualified names for this statement come from DatabaseSchema, not from the local
                // DataSet, whose columns serve only the DDL helpers.
                ExecuteWithTransaction(commandText);

                lastReportUpdateColumn.AllowDBNull = false;
                // The alter must follow the update; the foreign key after it can then only see
                // filled values.
                ExecuteSchemaChange(AlterColumnCommandText(lastReportUpdateColumn, false));

                ExecuteSchemaChange(AddForeignKeyCommandText(foreignKeyColumn));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, electronicReportTable.TableName, lastReportUpdateColumn.ColumnName);
            }
        }

        /// <summary>
        /// Moves every transaction reference from TRANSACTION_NO to TRANSACTION_ID. First each
        /// table's number-based keys are described in memory and then dropped. Next
        /// CT_TRANSACTION's key moves to the id, with an index kept on the number. Then a Guid
        /// column with a new foreign key is added per referencing column. Finally seed rows are
        /// written. Unlike the earlier steps, nothing here checks the live schema first.
        /// </summary>
        private void UpgradeRefactorTransactionReferences()
        {
            var dataSet = new DataSet(nameof(UpgradeRefactorTransactionReferences));

            var transactionLogTable = dataSet.AddTable("CT_TRANSACTION");
            var transactionIdColumn = transactionLogTable.AddColumn("TRANSACTION_ID", typeof(Guid));
            var transactionNoColumn = transactionLogTable.AddColumn("TRANSACTION_NO", typeof(long));
            // The primary key set on the in-memory table is what AddPrimaryKeyCommandText reads
            // further down.
            transactionLogTable.SetPrimaryKey(new[] { transactionIdColumn });

            // This index is created once the primary key no longer covers TRANSACTION_NO.
            var transactionNoIndex = new DataIndex("IX_TRANSACTION_NO", transactionNoColumn);

            var objectTable = dataSet.AddTable("CT_OBJECT");
            var createTransactionIdColumn = objectTable.AddColumn("CREATE_TXN_ID", typeof(Guid));
            var lastUpdateTransactionIdColumn = objectTable.AddColumn("LAST_UPDATE_TXN_ID", typeof(Guid));
            var createTransactionNoColumn = objectTable.AddColumn("CREATE_TXN_NO", typeof(long));
            var lastUpdateTransactionNoColumn = objectTable.AddColumn("LAST_UPDATE_TXN_NO", typeof(long));
            // Every new foreign key in this method points at CT_TRANSACTION.TRANSACTION_ID; most
            // pass Rule.None explicitly.
            var createForeignKeyColumn = objectTable.AddForeignKey("FK_CREATETXN_TXNID", Rule.None, transactionIdColumn, createTransactionIdColumn);
            var lastUpdateForeignKeyColumn = objectTable.AddForeignKey("FK_LASTUPDATETXN_TXNID", Rule.None, transactionIdColumn, lastUpdateTransactionIdColumn);

            var versionTable = dataSet.AddTable("CJ_VERSION");
            var versionCreateTransactionIdColumn = versionTable.AddColumn("VERSION_CREATE_TXN_ID", typeof(Guid));
            var versionInvalidateTransactionIdColumn = versionTable.AddColumn("VERSION_INVALIDATE_TXN_ID", typeof(Guid));
            var versionCreateTransactionNoColumn = versionTable.AddColumn("VERSION_CREATE_TXN_NO", typeof(long));
            var versionInvalidateTransactionNoColumn = versionTable.AddColumn("VERSION_INVALIDATE_TXN_NO", typeof(long));
            var versionCreateForeignKeyColumn = versionTable.AddForeignKey("FK_VERSION_CREATETXN_TXNID", Rule.None, transactionIdColumn, versionCreateTransactionIdColumn);
            var versionInvalidateForeignKeyColumn = versionTable.AddForeignKey("FK_VERSION_INVALIDATETXN_TXNID", Rule.None, transactionIdColumn, versionInvalidateTransactionIdColumn);

            var logicalVersionTable = dataSet.AddTable("CJ_LOGICAL_VERSION");
            var logicalVersionCreateTransactionNoColumn = logicalVersionTable.AddColumn("VERSION_CREATE_TXN_NO", typeof(long));
            var logicalVersionInvalidateTransactionNoColumn = logicalVersionTable.AddColumn("VERSION_INVALIDATE_TXN_NO", typeof(long));
            var logicalVersionCreateTransactionIdColumn = logicalVersionTable.AddColumn("VERSION_CREATE_TXN_ID", typeof(Guid));
            var logicalVersionInvalidateTransactionIdColumn = logicalVersionTable.AddColumn("VERSION_INVALIDATE_TXN_ID", typeof(Guid));
            var logicalVersionCreateForeignKeyColumn = logicalVersionTable.AddForeignKey("FK_LOGVER_CREATETXN_TXNID", Rule.None, transactionIdColumn, logicalVersionCreateTransactionIdColumn);
            var logicalVersionInvalidateForeignKeyColumn = logicalVersionTable.AddForeignKey("FK_LOGVER_INVALIDATETXN_TXNID", Rule.None, transactionIdColumn, logicalVersionInvalidateTransactionIdColumn);

            // CR_ITEM_ORDER gets no columns; its table name is used only to drop its two
            // number-based foreign keys.
            var itemOrderTable = dataSet.AddTable("CR_ITEM_ORDER");

            var auditTrailTable = dataSet.AddTable("CR_ITEM_AUDITTRAIL");
            var auditTrailTransactionNoColumn = auditTrailTable.AddColumn("TRANSACTION_NO", typeof(long));
            var auditTrailTransactionIdColumn = auditTrailTable.AddColumn("TRANSACTION_ID", typeof(Guid));
            // This key uses the overload without a Rule argument, unlike the others.
            var auditTrailForeignKeyColumn = auditTrailTable.AddForeignKey("FK_AUDITTRAILTXN_TXNID", transactionIdColumn, auditTrailTransactionIdColumn);

            var electronicReportTable = dataSet.AddTable("CJ_ELECTRONICREPORT");
            var lastReportUpdateTransactionIdColumn = electronicReportTable.AddColumn("LAST_REPORT_UPDATE_TXN_ID", typeof(Guid));
            var lastReportUpdateTransactionNoColumn = electronicReportTable.AddColumn("LAST_REPORT_UPDATE_TXN_NO", typeof(long));
            var lastReportUpdateForeignKeyColumn = electronicReportTable.AddForeignKey("FK_VERSION_LASTUPDATETXN_TXNID", Rule.None, transactionIdColumn, lastReportUpdateTransactionIdColumn);

            var electronicSignatureTable = dataSet.AddTable("CJ_ELECTRONIC_SIGNATURE");
            var submitTransactionIdColumn = electronicSignatureTable.AddColumn("SUBMIT_TXN_ID", typeof(Guid), true);
            var reviewTransactionIdColumn = electronicSignatureTable.AddColumn("REVIEW_TXN_ID", typeof(Guid), true);
            var approveTransactionIdColumn = electronicSignatureTable.AddColumn("APPROVE_TXN_ID", typeof(Guid), true);
            var submitTransactionNoColumn = electronicSignatureTable.AddColumn("SUBMIT_TXN_NO", typeof(long), true);
            var reviewTransactionNoColumn = electronicSignatureTable.AddColumn("REVIEW_TXN_NO", typeof(long), true);
            var approveTransactionNoColumn = electronicSignatureTable.AddColumn("APPROVE_TXN_NO", typeof(long), true);
            var submitForeignKeyColumn = electronicSignatureTable.AddForeignKey("FK_SIGNATURE_SUBMIT_TXNID", Rule.None, transactionIdColumn, submitTransactionIdColumn);
            var reviewForeignKeyColumn = electronicSignatureTable.AddForeignKey("FK_SIGNATURE_REVIEW_TXNID", Rule.None, transactionIdColumn, reviewTransactionIdColumn);
            var approveForeignKeyColumn = electronicSignatureTable.AddForeignKey("FK_SIGNATURE_APPROVE_TXNID", Rule.None, transactionIdColumn, approveTransactionIdColumn);

            // All foreign keys that depend on TRANSACTION_NO must be gone before the primary key
            // drop below, which a database refuses while such keys reference it. CT_OBJECT loses
            // three here, including FK_LASTITEMUPDATETXN_TXNNO, which has no replacement in this
            // method.
            DropForeignKey(objectTable.TableName, "FK_LASTUPDATETXN_TXNNO");
            DropForeignKey(objectTable.TableName, "FK_CREATETXN_TXNNO");
            DropForeignKey(objectTable.TableName, "FK_LASTITEMUPDATETXN_TXNNO");

            DropForeignKey(versionTable.TableName, "FK_VERSION_CREATETXN_TXNNO");
            DropForeignKey(versionTable.TableName, "FK_VERSION_INVALIDATETXN_TXNNO");

            // DropForeignKey reports whether it dropped the key. Only when the first name is not
            // dropped, and only on SQL Server, a second constraint name for the same
            // logical-version key is tried.
            if (!DropForeignKey(logicalVersionTable.TableName, "FK_LOGVER_CREATETXN_TXNNO"))
            {
                if (DatabaseAttributes.DatabaseSystem == DatabaseSystem.SqlServer)
                {
                    DropForeignKey(logicalVersionTable.TableName, "FK_LOGICALVERSION_CREATETXN_TXNNO");
                }
            }

            // CR_ITEM_ORDER's two number-based keys are dropped and no id-based keys are created
            // for that table here.
            DropForeignKey(itemOrderTable.TableName, "FK_ORDER_VALIDTXN_TXNNO");
            DropForeignKey(itemOrderTable.TableName, "FK_ORDER_INVALIDTXN_TXNNO");

            DropForeignKey(auditTrailTable.TableName, "FK_AUDITTRAILTXN_TXNNO");

            DropForeignKey(electronicReportTable.TableName, "FK_VERSION_LASTUPDATETXN_TXNNO");

            DropForeignKey(electronicSignatureTable.TableName, "FK_SIGNATURE_SUBMIT_TXNNO");
            DropForeignKey(electronicSignatureTable.TableName, "FK_SIGNATURE_REVIEW_TXNNO");
            DropForeignKey(electronicSignatureTable.TableName, "FK_SIGNATURE_APPROVE_TXNNO");

            // The old primary key and the IX_TRANSACTION_ID index are removed before the new key
            // is added, since a table holds one primary key at a time.
            ExecuteSchemaChange(DropPrimaryKeyCommandText(transactionLogTable.TableName));
            ExecuteSchemaChange(DropIndexCommandText(transactionLogTable.TableName, "IX_TRANSACTION_ID"));

            // The new key is built from the in-memory key set on TRANSACTION_ID; the number index
            // follows.
            ExecuteSchemaChange(AddPrimaryKeyCommandText(transactionLogTable));
            ExecuteSchemaChange(CreateIndexCommandText(transactionNoIndex));

            // Replace existing transaction no columns with transaction id columns

            // tables: CT_OBJECT
            CreateTransactionIdColumn(lastUpdateTransactionIdColumn, lastUpdateTransactionNoColumn, lastUpdateForeignKeyColumn);

            // Each call receives the new Guid column, the number column it replaces and the
            // foreign key to create. The CT_OBJECT create number column is dropped right after,
            // while LAST_UPDATE_TXN_NO stays in place.
            CreateTransactionIdColumn(createTransactionIdColumn, createTransactionNoColumn, createForeignKeyColumn);
            DropTransactionNumberColumn(createTransactionNoColumn);

            // tables: CJ_VERSION
            CreateTransactionIdColumn(versionCreateTransactionIdColumn, versionCreateTransactionNoColumn, versionCreateForeignKeyColumn);
            // Both CJ_VERSION number columns stay in place after this method.
            CreateTransactionIdColumn(versionInvalidateTransactionIdColumn, versionInvalidateTransactionNoColumn, versionInvalidateForeignKeyColumn);

            // tables: CJ_LOGICAL_VERSION
            CreateTransactionIdColumn(logicalVersionCreateTransactionIdColumn, logicalVersionCreateTransactionNoColumn, logicalVersionCreateForeignKeyColumn);

            // intermediate step: make logical version not null
            logicalVersionInvalidateTransactionNoColumn.AllowDBNull = true;
            // The invalidate number column is created here through CreateColumn directly, not
            // CreateColumnWithTransaction. It has to exist and be filled before the NOT NULL alter
            // and before it serves as the source for the id column below.
            CreateColumn(logicalVersionInvalidateTransactionNoColumn);
            // The column is filled between creation and the NOT NULL alter, for the same reason as
            // the nullable-then-fill pattern above.
            FillLogicalVersionInvalidateTxnNoColumn();
            logicalVersionInvalidateTransactionNoColumn.AllowDBNull = false;
            ExecuteSchemaChange(AlterColumnCommandText(logicalVersionInvalidateTransactionNoColumn, false));
            // end intermediate step

            CreateTransactionIdColumn(logicalVersionInvalidateTransactionIdColumn, logicalVersionInvalidateTransactionNoColumn, logicalVersionInvalidateForeignKeyColumn);

            // tables: CR_ITEM_AUDITTRAIL
            CreateTransactionIdColumn(auditTrailTransactionIdColumn, auditTrailTransactionNoColumn, auditTrailForeignKeyColumn);

            // tables: CJ_ELECTRONICREPORT
            CreateTransactionIdColumn(lastReportUpdateTransactionIdColumn, lastReportUpdateTransactionNoColumn, lastReportUpdateForeignKeyColumn);
            // Only the report's number column is dropped; the audit trail and logical version
            // number columns remain.
            DropTransactionNumberColumn(lastReportUpdateTransactionNoColumn);

            // tables: CJ_ELECTRONIC_SIGNATURE
            CreateTransactionIdColumn(submitTransactionIdColumn, submitTransactionNoColumn, submitForeignKeyColumn);
            // Each signature role is converted and then loses its number column in turn, so the id
            // column is built while its source number is still there.
            DropTransactionNumberColumn(submitTransactionNoColumn);
            CreateTransactionIdColumn(reviewTransactionIdColumn, reviewTransactionNoColumn, reviewForeignKeyColumn);
            DropTransactionNumberColumn(reviewTransactionNoColumn);
            CreateTransactionIdColumn(approveTransactionIdColumn, approveTransactionNoColumn, approveForeignKeyColumn);
            DropTransactionNumberColumn(approveTransactionNoColumn);

            // Both storage objects run through the same CommandManager as the schema changes
            // above.
            var storage = new IdentityStorage(CommandManager);
            var transactionStorage = new TransactionLogStorage(CommandManager);

            // The identity has an empty Guid id, an empty name and the user type, and goes to
            // InsertMissing as a one-element array before the transaction rows are written.
            var identity = new IdentityData
            {
                Id = Guid.Empty,
                Name = string.Empty,
                Type = IdentityType.User
            };

            storage.InsertMissing(new[] { identity });
            // The two predefined TransactionLogStorage rows are written together.
            var data = new List<TransactionLogData>()
            {
                TransactionLogStorage.NullTransaction,
                TransactionLogStorage.FirstTransaction,
            };

            // The schema version constant is passed with the rows to the storage's Insert.
            transactionStorage.Insert(data, SchemaVersions.VersionWithLastReportUpdateColumn);
        }
    }
}
