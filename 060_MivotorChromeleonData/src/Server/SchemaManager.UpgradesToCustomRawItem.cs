/*
 * Holds upgrade steps of SchemaManager that add columns, indexes, a table, column defaults,
 * item-type rows and locking options to an existing database. Each step builds a DataSet in memory
 * that describes only the tables, columns, keys and indexes it touches. It hands those objects to
 * the command-text builders and to ExecuteSchemaChange or CreateColumnWithTransaction. Most steps
 * first look at the live database through ColumnExists, TableExists, GetColumn or the index
 * checks, and log a warning instead of failing when the target is already there, so running them
 * again changes nothing. Some steps expect earlier ones to have run: the default-value steps throw
 * if UpgradeInjectionGuid or UpgradeSampleIRC has not added their columns.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Mivotor.Chromeleon.Data.Common;

using log4net;


namespace Mivotor.Chromeleon.Data.Server
{
    partial class SchemaManager
    {
        void UpgradeFixApproveUserNameColumn()
        {
            // WORKAROUND NEEDED because of Oracle Data Provider for .NET
            // bug: https://stackoverflow.com/questions/6996399/changing-an-oracle-column-from-varchar-to-varchar2

            var dataSet = new DataSet(nameof(UpgradeFixApproveUserNameColumn));

            // The DataSet only describes the schema; its table and column objects give names and
            // types to the SQL helpers and are not filled with data.
            var table = dataSet.AddTable("CJ_ELECTRONIC_SIGNATURE");
            var column = table.AddColumn("APPROVE_USERNAME", typeof(string), length: 64);
            // Describes a second column on the same table whose name is APPROVE_USERNAME followed
            // by two trailing spaces, so the two are distinct names that ColumnExists can tell
            // apart.
            var wrongColumn = table.AddColumn("APPROVE_USERNAME  ", typeof(string), length: 64);

            // On every other database system the method does nothing.
            if (DatabaseAttributes.DatabaseSystem == DatabaseSystem.Oracle)
            {
                // The correctly named column is created first so the UPDATE below has a target;
                // the default literal is a quoted single space. Unlike most steps here, this call
                // is not guarded by ColumnExists.
                CreateColumnWithTransaction(column, defaultValue: "' '");
                if (ColumnExists(table.TableName, wrongColumn.ColumnName))
                {
                    // The UPDATE has no WHERE clause, so every row's value is copied from the
                    // trailing-space column into the new column.
                    var sql = string.Format(
                        "UPDATE {0} SET {1} = {2}",
                        SyntaxHelper.GetQualifiedTableName(table),
                        SyntaxHelper.GetQualifiedColumnName(column),
                        SyntaxHelper.GetQualifiedColumnName(wrongColumn));
                    ExecuteWithTransaction(sql);
                    // The drop comes only after the copy has run, so the values are moved before
                    // their source column disappears.
                    ExecuteSchemaChange(DropColumnCommandText(table.TableName, wrongColumn.ColumnName));
                }
                else
                    Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, wrongColumn.ColumnName);
            }
        }
    
        /// <summary>
        /// Each of the three nullable binary COMP_DATA columns is checked and created on its own,
        /// so if some exist and others do not, only the missing ones are added.
        /// </summary>
        void UpgradeAddCompressedColumns()
        {
            var dataSet = new DataSet(nameof(UpgradeAddCompressedColumns));

            var cjInstrumentMethod = dataSet.AddTable("CJ_INSTRUMENTMETHOD");
            var cjInstrumentMethodCompData = cjInstrumentMethod.AddColumn("COMP_DATA", typeof(byte[]), isNullable: true);

            var cjReportDefinition = dataSet.AddTable("CJ_REPORTDEFINITION");
            var cjReportDefinitionCompData = cjReportDefinition.AddColumn("COMP_DATA", typeof(byte[]), isNullable: true);

            var cjDataPresentationLayout = dataSet.AddTable("CJ_DATA_PRESENTATION_LAYOUT");
            var cjDataPresentationLayoutCompData = cjDataPresentationLayout.AddColumn("COMP_DATA", typeof(byte[]), isNullable: true);

            // No default literal is passed, since the column accepts NULL for existing rows.
            if (!ColumnExists(cjInstrumentMethod.TableName, cjInstrumentMethodCompData.ColumnName))
                CreateColumnWithTransaction(cjInstrumentMethodCompData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjInstrumentMethod.TableName, cjInstrumentMethodCompData.ColumnName);

            if (!ColumnExists(cjReportDefinition.TableName, cjReportDefinitionCompData.ColumnName))
                CreateColumnWithTransaction(cjReportDefinitionCompData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjReportDefinition.TableName, cjReportDefinitionCompData.ColumnName);

            if (!ColumnExists(cjDataPresentationLayout.TableName, cjDataPresentationLayoutCompData.ColumnName))
                CreateColumnWithTransaction(cjDataPresentationLayoutCompData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjDataPresentationLayout.TableName, cjDataPresentationLayoutCompData.ColumnName);

        }

        /// <summary>
        /// Adds two lock columns to CJ_SAMPLE with a foreign key to CT_TRANSACTION, and a nullable
        /// EXTENSION_DATA column to CJ_VERSION.
        /// </summary>
        void UpgradeSingleInjectionWorkflow()
        {
            var dataSet = new DataSet(nameof(UpgradeSingleInjectionWorkflow));

            var ctTransaction = dataSet.AddTable("CT_TRANSACTION");
            // CT_TRANSACTION is described only so its TRANSACTION_ID column can serve as the
            // parent side of the foreign key; the table itself is not created here.
            var ctTransactionId = ctTransaction.AddColumn("TRANSACTION_ID", typeof(Guid));

            var cjSample = dataSet.AddTable("CJ_SAMPLE");
            var cjSampleLockStatus = cjSample.AddColumn("LOCKED_STATUS", typeof(int));
            // The default of 0 is set on the DataColumn; no separate default literal is passed
            // when the column is created below.
            cjSampleLockStatus.DefaultValue = 0;
            var cjSampleLockTxnId = cjSample.AddColumn("LOCK_TXN_ID", typeof(Guid), isNullable: true);
            // The parent column comes first and the child column second, with Rule.None as the
            // referential rule.
            var cjSampleToTransactionFk = cjSample.AddForeignKey(
                "FK_SAMPLE_LOCK_TXNID",
                Rule.None,
                ctTransactionId,
                cjSampleLockTxnId);

            var cjVersion = dataSet.AddTable("CJ_VERSION");
            var cjVersionExtensionData = cjVersion.AddColumn("EXTENSION_DATA", typeof(byte[]), isNullable: true);

            if (!ColumnExists(cjSample.TableName, cjSampleLockStatus.ColumnName))
                CreateColumnWithTransaction(cjSampleLockStatus);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjSample.TableName, cjSampleLockStatus.ColumnName);

            if (!ColumnExists(cjSample.TableName, cjSampleLockTxnId.ColumnName))
            {
                // The column has to exist before the foreign key that references it can be added,
                // hence this order.
                CreateColumnWithTransaction(cjSampleLockTxnId);
                // The foreign key is added only when the column is created in this run; if
                // LOCK_TXN_ID already exists, no key is added.
                ExecuteSchemaChange(AddForeignKeyCommandText(cjSampleToTransactionFk));
            }
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjSample.TableName, cjSampleLockTxnId.ColumnName);

            if (!ColumnExists(cjVersion.TableName, cjVersionExtensionData.ColumnName))
                CreateColumnWithTransaction(cjVersionExtensionData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjVersion.TableName, cjVersionExtensionData.ColumnName);
        }

        /// <summary>
        /// Adds a non-unique index on CR_AUDITTRAIL_ITEM.ENTRY_ID unless an index of that name is
        /// already found.
        /// </summary>
        void UpgradeAddAuditTrailRelationIndex()
        {
            var dataSet = new DataSet(nameof(UpgradeAddAuditTrailRelationIndex));

            var crAuditTrailItem = dataSet.AddTable("CR_AUDITTRAIL_ITEM");
            var crAuditTrailItemId = crAuditTrailItem.AddColumn("ENTRY_ID", typeof(Guid));

            var newIndex = new DataIndex("IX_AUDITTRAIL_ITEM_ENTRY_ID", crAuditTrailItemId);

            if (!NonUniqueIndexExists(crAuditTrailItem.TableName, newIndex.IndexName))
                ExecuteSchemaChange(CreateIndexCommandText(newIndex));
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Index {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, crAuditTrailItem.TableName, newIndex.IndexName);
        }

        void UpgradeInjectionGuid()
        {
            var dataSet = new DataSet(nameof(UpgradeInjectionGuid));
            var table = dataSet.AddTable("CJ_SAMPLE");
            // The positional false and 255 match the isNullable and maxLength arguments that are
            // passed by name elsewhere in this class.
            var guidColumn = table.AddColumn("GUID", typeof(string), false, 255);
            // The column is non-nullable, so it is created with an empty string literal as its
            // default for existing rows. LongSqlTimeout is passed because adding the column has to
            // fill every existing sample row.
            if (!ColumnExists(table.TableName, guidColumn.ColumnName))
                CreateColumnWithTransaction(guidColumn, "''", LongSqlTimeout);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, table.TableName, guidColumn.ColumnName);
        }

        /// <summary>
        /// Registers the MSRawItem item type by inserting a row into the available item types
        /// table, keyed by the literal 33 and named after the type's interface.
        /// </summary>
        void UpgradeAddMSRawItem()
        {
            var itemInformation = ItemTypeCollection.KnownTypes[ItemTypeId.MSRawItem];

            var keyValues = new Dictionary<DataColumn, object>();

            // The key value is written as a literal and is not read from itemInformation; the
            // warning below repeats the same literal.
            keyValues.Add(DatabaseSchema.ItemTypeTypeColumn, 33);

            var otherValues = new Dictionary<DataColumn, object>();
            otherValues.Add(DatabaseSchema.ItemTypeNameColumn, itemInformation.InterfaceType.Name);

            bool newRowResult = false;
            // UpgradeAddMissingRow runs inside ExecuteWithTransaction through a lambda, which
            // writes its result to the captured local. A false result leads to the "already
            // exists" warning.
            ExecuteWithTransaction(() => newRowResult = UpgradeAddMissingRow(AvailableItemTypesTableSpec, keyValues, otherValues));

            if (!newRowResult)
            {
                Log.WarnFormat(
                    "[{0}] UpgradeAddMSRawTable Warning=\"Value '{1}' ({2}.{3}) already exists.\"",
                    ConnectionManager.ConnectionId, 33,
                    DatabaseSchema.ItemTypeTypeColumn.Table.TableName,
                    DatabaseSchema.ItemTypeTypeColumn.ColumnName);
            }
            return;
        }

        /// <summary>
        /// Adds four non-unique indexes on Guid columns of three tables. Each is checked by name on
        /// its own table, and each is created with LongSqlTimeout.
        /// </summary>
        void UpgradePreventDatebaseLocks()
        {
            var dataSet = new DataSet(nameof(UpgradePreventDatebaseLocks));

            var crItemOrder = dataSet.AddTable("CR_ITEM_ORDER");
            var crItemOrderParentId = crItemOrder.AddColumn("PARENT_ID", typeof(Guid));
            var crItemOrderChildId = crItemOrder.AddColumn("CHILD_ID", typeof(Guid));

            var crCustomValue = dataSet.AddTable("CR_CUSTOM_VALUE");
            var crCustomValueValueItemId = crCustomValue.AddColumn("VALUE_ITEM_ID", typeof(Guid));

            var cjCalibrationSetting = dataSet.AddTable("CJ_CALIBRATION_SETTING");
            var cjCalibrationSettingProcessingMethodId = cjCalibrationSetting.AddColumn("PROCESSING_METHOD_ID", typeof(Guid));

            var newIndex1 = new DataIndex("IX_ITEMORDER_PARENTID", crItemOrderParentId);
            var newIndex2 = new DataIndex("IX_ITEMORDER_CHILDID", crItemOrderChildId);
            var newIndex3 = new DataIndex("IX_CUSTOMVALUE_ITEMID", crCustomValueValueItemId);
            var newIndex4 = new DataIndex("IX_CALIB_METHODID", cjCalibrationSettingProcessingMethodId);

            // Each index is handled separately, so a run that stops partway still creates the
            // remaining indexes next time.
            if (!NonUniqueIndexExists(crItemOrder.TableName, newIndex1.IndexName))
                ExecuteSchemaChange(CreateIndexCommandText(newIndex1), LongSqlTimeout);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Index {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, crItemOrder.TableName, newIndex1.IndexName);

            if (!NonUniqueIndexExists(crItemOrder.TableName, newIndex2.IndexName))
                ExecuteSchemaChange(CreateIndexCommandText(newIndex2), LongSqlTimeout);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Index {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, crItemOrder.TableName, newIndex2.IndexName);

            if (!NonUniqueIndexExists(crCustomValue.TableName, newIndex3.IndexName))
                ExecuteSchemaChange(CreateIndexCommandText(newIndex3), LongSqlTimeout);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Index {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, crCustomValue.TableName, newIndex3.IndexName);

            if (!NonUniqueIndexExists(cjCalibrationSetting.TableName, newIndex4.IndexName))
                ExecuteSchemaChange(CreateIndexCommandText(newIndex4), LongSqlTimeout);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Index {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjCalibrationSetting.TableName, newIndex4.IndexName);
        }

        /// <summary>
        /// Adds a nullable binary ADDITIONAL_DATA column to CJ_PROCESSINGMETHOD if it is missing.
        /// </summary>
        void UpgradeProcessingMethodAdditionalData()
        {
            var dataSet = new DataSet(nameof(UpgradeProcessingMethodAdditionalData));

            var cjProcessingMethod = dataSet.AddTable("CJ_PROCESSINGMETHOD");
            var cjProcessingMethodAdditionalData = cjProcessingMethod.AddColumn("ADDITIONAL_DATA", typeof(byte[]), isNullable: true);

            if (!ColumnExists(cjProcessingMethod.TableName, cjProcessingMethodAdditionalData.ColumnName))
                CreateColumnWithTransaction(cjProcessingMethodAdditionalData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjProcessingMethod.TableName, cjProcessingMethodAdditionalData.ColumnName);
        }
        /// <summary>
        /// Makes sure CJ_SAMPLE.NUM_OF_REINJECTIONS exists with no NULL values. The DataSet name
        /// differs from the method name, and that name is what the log lines show.
        /// </summary>
        void UpgradeSampleIRC()
        {
            var dataSet = new DataSet("UpgradeSampleAdditionalData");

            var cjSample = dataSet.AddTable("CJ_SAMPLE");
            var cjSampleNumOfReinjetions = cjSample.AddColumn("NUM_OF_REINJECTIONS", typeof(int));

            // GetColumn is used instead of ColumnExists because the existing column's AllowDBNull
            // is needed; a null return means the column is absent.
            var newColumn = GetColumn(cjSample.TableName, cjSampleNumOfReinjetions.ColumnName);
            // A new column is created with the literal 0 as its default, so existing rows get 0
            // instead of NULL.
            if (newColumn == null)
                CreateColumnWithTransaction(cjSampleNumOfReinjetions, "0", LongSqlTimeout);
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjSample.TableName, cjSampleNumOfReinjetions.ColumnName);
                if (newColumn.AllowDBNull)  // because for pg_sql the NUM_OF_REINJECTIONS is wrongly converted in version 7.2
                {
                    // Every NULL is replaced with 0 first, because a column cannot be altered to
                    // reject NULL while NULL rows remain. Rows that already hold a value keep it.
                    string sql = string.Format("UPDATE {0} SET {1} = 0 WHERE {1} IS NULL", SyntaxHelper.GetQualifiedTableName(cjSample), SyntaxHelper.GetQualifiedColumnName(cjSampleNumOfReinjetions));
                    ExecuteWithTransaction(sql, LongSqlTimeout);
                    // This runs only after the backfill, with false as the second argument.
                    ExecuteSchemaChange(AlterColumnCommandText(cjSampleNumOfReinjetions, false));
                }
                return;
            }
        }
        /// <summary>
        /// Adds a nullable binary ADDITIONAL_DATA column to CJ_SIGNAL if it is missing.
        /// </summary>
        void UpgradeSignalAdditionalData()
        {
            var dataSet = new DataSet(nameof(UpgradeSignalAdditionalData));

            var cjSignal = dataSet.AddTable("CJ_SIGNAL");
            var cjSignalAdditionalData = cjSignal.AddColumn("ADDITIONAL_DATA", typeof(byte[]), isNullable: true);

            if (!ColumnExists(cjSignal.TableName, cjSignalAdditionalData.ColumnName))
                CreateColumnWithTransaction(cjSignalAdditionalData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjSignal.TableName, cjSignalAdditionalData.ColumnName);
        }
        /// <summary>
        /// Has no body, so running this step changes nothing in the database.
        /// </summary>
        void UpgradeSignalAdditionalDataAllow71()
        {
            //empty for downrev
        }
        /// <summary>
        /// Adds a nullable binary ADDITIONAL_ITEM_DATA column to CT_OBJECT if it is missing.
        /// </summary>
        void UpgradeItemUnversionedAdditionalData()
        {
            var dataSet = new DataSet(nameof(UpgradeItemUnversionedAdditionalData));

            var ctObject = dataSet.AddTable("CT_OBJECT");
            var ctObjectAdditionalItemData = ctObject.AddColumn("ADDITIONAL_ITEM_DATA", typeof(byte[]), isNullable: true);

            if (!ColumnExists(ctObject.TableName, ctObjectAdditionalItemData.ColumnName))
                CreateColumnWithTransaction(ctObjectAdditionalItemData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, ctObject.TableName, ctObjectAdditionalItemData.ColumnName);
        }
        /// <summary>
        /// Gives the existing CJ_SAMPLE.GUID column an empty-string default in the database. It
        /// requires the column that UpgradeInjectionGuid creates.
        /// </summary>
        void UpgradeInjectionGuidDefaultValue()
        {
            var dataSet = new DataSet(nameof(UpgradeInjectionGuidDefaultValue));

            var cjSample = dataSet.AddTable("CJ_SAMPLE");
            var cjSampleGuid = cjSample.AddColumn("GUID", typeof(string), isNullable: false, maxLength: 255);
            // The default is set on the DataColumn because AlterColumnDefaultCommandText builds
            // its statement from this column description.
            cjSampleGuid.DefaultValue = string.Empty;

            // This step only alters a default; a missing column is treated as an error, logged and
            // thrown, so the upgrade stops here.
            if (!ColumnExists(cjSample.TableName, cjSampleGuid.ColumnName))
            {
                var message = string.Format("[{0}] {1} Error=\"Column {2}.{3} does not exist.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjSample.TableName, cjSampleGuid.ColumnName);
                Log.Error(message);
                throw new InvalidOperationException(message);
            }

            var commandText = AlterColumnDefaultCommandText(cjSampleGuid);

            // Only DataException is swallowed; any other exception type from ExecuteSchemaChange
            // still propagates.
            try
            {
                // In case we already had a default constraint of a different name, adding another constraint will fail
                ExecuteSchemaChange(commandText);
            }
            catch (DataException)
            {
                // Don't inform the user about this
                // Worst case is the value not being explicitly written when new Samples are added
            }
        }
        /// <summary>
        /// Despite the method name, this acts on CJ_SAMPLE.NUM_OF_REINJECTIONS and gives it a
        /// default of 0. It requires the column that UpgradeSampleIRC creates.
        /// </summary>
        void UpgradeInjectionGuidDefaultValueAllow71()
        {
            var dataSet = new DataSet(nameof(UpgradeInjectionGuidDefaultValueAllow71));

            var cjSample = dataSet.AddTable("CJ_SAMPLE");
            var numOfReinjectionsColumn = cjSample.AddColumn("NUM_OF_REINJECTIONS", typeof(int));
            numOfReinjectionsColumn.DefaultValue = 0;

            // Same guard as the GUID default step: a missing column is logged as an error and
            // thrown.
            if (!ColumnExists(cjSample.TableName, numOfReinjectionsColumn.ColumnName))
            {
                var message = string.Format("[{0}] {1} Error=\"Column {2}.{3} does not exist.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, cjSample.TableName, numOfReinjectionsColumn.ColumnName);
                Log.Error(message);
                throw new InvalidOperationException(message);
            }

            var commandText = AlterColumnDefaultCommandText(numOfReinjectionsColumn);

            try
            {
                // In case we already had a default constraint of a different name, adding another constraint will fail
                ExecuteSchemaChange(commandText);
            }
            catch (DataException)
            {
                // Don't inform the user about this
                // Worst case is the value not being explicitly written when new Samples are added
            }
        }
        /// <summary>
        /// Rebuilds three unique indexes on CJ_VERSION. Where the database allows it, it then turns
        /// off table lock escalation and index page locks for CJ_VERSION, CJ_SPECTRUM and
        /// CR_AUDITTRAIL_ITEM.
        /// </summary>
        void UpgradeDisableLockEscalation()
        {
            var dataSet = new DataSet(nameof(UpgradeDisableLockEscalation));

            var cjVersion = dataSet.AddTable("CJ_VERSION");
            var cjVersionObjectId = cjVersion.AddColumn("VERSION_OBJECT_ID", typeof(Guid));
            var cjVersionCreateTxnNo = cjVersion.AddColumn("VERSION_CREATE_TXN_NO", typeof(long));
            var cjVersionInvalidateTxnNo = cjVersion.AddColumn("VERSION_INVALIDATE_TXN_NO", typeof(long));
            var cjVersionLastSiblingsTxnNo = cjVersion.AddColumn("VERSION_LAST_SIBLINGS_TXN_NO", typeof(long));
            var cjVersionUniqueName = cjVersion.AddColumn("UNIQUE_NAME", typeof(string), isNullable: false, maxLength: 128);
            var cjVersionType = cjVersion.AddColumn("TYPE", typeof(int));
            var cjVersionParentId = cjVersion.AddColumn("PARENT_ID", typeof(Guid));
            var cjVersionRelativeId = cjVersion.AddColumn("RELATIVE_ID", typeof(int));
            var cjVersionCopiedId = cjVersion.AddColumn("COPIED_ID", typeof(Guid));
            var cjVersionParentRelationType = cjVersion.AddColumn("PARENT_RELATION_TYPE", typeof(int));
            // Each of the three unique constraints starts with VERSION_LAST_SIBLINGS_TXN_NO,
            // followed by the parent id and the column that has to be unique among siblings. The
            // column order passed here is the order used for the index.
            var cjVersionUniqueNameTypeParentConstraint = cjVersion.AddUniqueConstraint(
                "IX_VERSION_NAME_TYPE_PARENT", 
                cjVersionLastSiblingsTxnNo, 
                cjVersionParentId, 
                cjVersionUniqueName, 
                cjVersionType,
                cjVersionParentRelationType);
            var cjVersionRelativeIdTypeParentConstraint = cjVersion.AddUniqueConstraint(
                "IX_VERSION_RELID_TYPE_PARENT", 
                cjVersionLastSiblingsTxnNo, 
                cjVersionParentId,
                cjVersionRelativeId, 
                cjVersionType,
                cjVersionParentRelationType);
            var cjVersionCopiedIdParentConstraint = cjVersion.AddUniqueConstraint(
                "IX_VERSION_COPIEDID_PARENT",
                cjVersionLastSiblingsTxnNo,
                cjVersionParentId,
                cjVersionCopiedId,
                cjVersionParentRelationType);
            // The two multi-column DataIndex objects are never created or dropped in this method;
            // they only supply names for the page-lock statements.
            var ix_versionObjectIdTxnNos = new DataIndex(
                "IX_VERSION_OBJID_TXNNOS", 
                new[] { cjVersionObjectId, cjVersionInvalidateTxnNo, cjVersionCreateTxnNo });
            var ix_versionParentTxnNosAndType = new DataIndex(
                "IX_VERSION_PARENT_TXNNOS_TYPE", 
                new[] { cjVersionParentId, cjVersionInvalidateTxnNo, cjVersionCreateTxnNo, cjVersionType });

            // CJ_SPECTRUM gets no columns because only its table name is needed, for the
            // lock-escalation and primary-key page-lock statements.
            var cjSpectrum = dataSet.AddTable("CJ_SPECTRUM");

            var crAuditTrailItem = dataSet.AddTable("CR_AUDITTRAIL_ITEM");
            var crAuditTrailItemId = crAuditTrailItem.AddColumn("ENTRY_ID", typeof(Guid));
            // This only names the existing index for the page-lock statement.
            // UpgradeAddAuditTrailRelationIndex checks for it as a non-unique index.
            var ix_auditTrailItemEntryId = new DataIndex(
                "IX_AUDITTRAIL_ITEM_ENTRY_ID",
                crAuditTrailItemId);

            // An index of the same name has to be dropped before it is created, or the create
            // would fail. Because of this, the create always runs and leaves the index with
            // exactly the columns listed above.
            if (UniqueIndexExists(cjVersion.TableName, cjVersionUniqueNameTypeParentConstraint.ConstraintName))
                ExecuteSchemaChange(DropIndexCommandText(cjVersion.TableName, cjVersionUniqueNameTypeParentConstraint.ConstraintName));
            ExecuteSchemaChange(CreateUniqueIndexCommandText(cjVersionUniqueNameTypeParentConstraint), LongSqlTimeout);
            
            if (UniqueIndexExists(cjVersion.TableName, cjVersionRelativeIdTypeParentConstraint.ConstraintName))
                ExecuteSchemaChange(DropIndexCommandText(cjVersion.TableName, cjVersionRelativeIdTypeParentConstraint.ConstraintName));
            // An index of this other name is dropped as well, so only the
            // IX_VERSION_RELID_TYPE_PARENT index created next is left for this column set.
            if (UniqueIndexExists(cjVersion.TableName, "IX_VERSION_RELATIVEID_TYPE_PARENT"))
                ExecuteSchemaChange(DropIndexCommandText(cjVersion.TableName, "IX_VERSION_RELATIVEID_TYPE_PARENT"));
            ExecuteSchemaChange(CreateUniqueIndexCommandText(cjVersionRelativeIdTypeParentConstraint), LongSqlTimeout);

            if (UniqueIndexExists(cjVersion.TableName, cjVersionCopiedIdParentConstraint.ConstraintName))
                ExecuteSchemaChange(DropIndexCommandText(cjVersion.TableName, cjVersionCopiedIdParentConstraint.ConstraintName));
            ExecuteSchemaChange(CreateUniqueIndexCommandText(cjVersionCopiedIdParentConstraint), LongSqlTimeout);

            // The ix_... indexes are intended to not be changed/dropped/created/modified.

            if (DatabaseAttributes.CanDisableTableLockEscalation)
            {
                // The three tables are handled only when DatabaseAttributes reports support, so on
                // other systems this block is skipped.
                ExecuteSchemaChange(DisableLockEscalationCommandText(cjVersion));
                ExecuteSchemaChange(DisableLockEscalationCommandText(cjSpectrum));
                ExecuteSchemaChange(DisableLockEscalationCommandText(crAuditTrailItem));
            }

            if (DatabaseAttributes.CanDisallowIndexPageLocks)
            {
                // Page locks are turned off for the primary keys, the three unique indexes just
                // rebuilt, and the existing indexes named above. These statements come after the
                // rebuild, so they apply to the new indexes.
                ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(cjVersion));
                ExecuteSchemaChange(DisallowPageLocksCommandText(cjVersionUniqueNameTypeParentConstraint));
                ExecuteSchemaChange(DisallowPageLocksCommandText(cjVersionRelativeIdTypeParentConstraint));
                ExecuteSchemaChange(DisallowPageLocksCommandText(cjVersionCopiedIdParentConstraint));
                ExecuteSchemaChange(DisallowPageLocksCommandText(ix_versionObjectIdTxnNos));
                ExecuteSchemaChange(DisallowPageLocksCommandText(ix_versionParentTxnNosAndType));
                ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(cjSpectrum));
                ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(crAuditTrailItem));
                ExecuteSchemaChange(DisallowPageLocksCommandText(ix_auditTrailItemEntryId));
            }
        }

        /// <summary>
        /// Alters CJ_VERSION.COMMENT to a 1024-character string. No existence check precedes the
        /// alteration, and no error from ExecuteSchemaChange is caught here.
        /// </summary>
        void UpgradeLongCommentColumn()
        {
            var dataSet = new DataSet(nameof(UpgradeLongCommentColumn));

            var cjVersion = dataSet.AddTable("CJ_VERSION");
            var cjVersionComment = cjVersion.AddColumn("COMMENT", typeof(string), isNullable: false, maxLength: 1024);

            // The second argument is true here, while UpgradeSampleIRC passes false.
            ExecuteSchemaChange(AlterColumnCommandText(cjVersionComment, true));
        }

        void UpgradeEnableRowVersioning()
        {
            // All logic for this step is in EnableRowVersioning.
            EnableRowVersioning();
        }

        /// <summary>
        /// Adds a nullable binary CACHE_DATA column to CT_OBJECT if it is missing.
        /// </summary>
        void UpgradeCacheDataColumn()
        {
            var dataSet = new DataSet(nameof(UpgradeCacheDataColumn));

            var ctObject = dataSet.AddTable("CT_OBJECT");
            var ctObjectCacheData = ctObject.AddColumn("CACHE_DATA", typeof(byte[]), isNullable: true);

            if (!ColumnExists(ctObject.TableName, ctObjectCacheData.ColumnName))
                CreateColumnWithTransaction(ctObjectCacheData);
            else
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", ConnectionManager.ConnectionId, dataSet.DataSetName, ctObject.TableName, ctObjectCacheData.ColumnName);
        }
        /// <summary>
        /// Creates the CJ_CUSTOM_RAW_ITEM table with its primary key and a foreign key to
        /// CJ_VERSION, then registers the CustomRawItem item type with the literal key 34.
        /// </summary>
        void UpgradeCustomRawItemTable()
        {
            var dataSet = new DataSet("UpgradeCustomRawItem");

            // add specific version
            var cjVersion = dataSet.AddTable("CJ_VERSION");
            var cjVersionId = cjVersion.AddColumn("VERSION_ID", typeof(Guid));
            // CJ_VERSION is described only to give the foreign key a parent key; the table is not
            // created or altered here.
            cjVersion.SetPrimaryKey(cjVersionId);

            // add raw data version
            var cjCustomRawItem = dataSet.AddTable("CJ_CUSTOM_RAW_ITEM");
            // ID is both this table's primary key and the child side of the foreign key. This ties
            // each custom raw item row to a CJ_VERSION row that has the same id.
            var cjCustomRawItemId = cjCustomRawItem.AddColumn("ID", typeof(Guid), isNullable: false);
            var cjCustomRawItemIdVersion = cjCustomRawItem.AddColumn("RAW_FILE_ID", typeof(string), isNullable: false, maxLength: 255);
            cjCustomRawItem.SetPrimaryKey(cjCustomRawItemId);

            // CJ_VERSION's primary key is passed as the parent columns and this table's primary
            // key as the child columns.
            var foreignKey = cjCustomRawItem.AddForeignKey("FK_CUSTOMRAWITEM_VERSION", cjVersion.PrimaryKey, cjCustomRawItem.PrimaryKey);

            // create the table
            if (!TableExists(cjCustomRawItem.TableName))
            {
                // The table is created first, then its primary key, then the foreign key that
                // references CJ_VERSION. Each runs as a separate schema change.
                ExecuteSchemaChange(CreateTableCommandText(cjCustomRawItem));
                ExecuteSchemaChange(AddPrimaryKeyCommandText(cjCustomRawItem));
                ExecuteSchemaChange(AddForeignKeyCommandText(foreignKey));

                // The item-type row is inserted only in the run that creates the table. If the
                // table already exists, the else branch runs and none of these statements, nor the
                // insert, are repeated.
                var keyValues = new Dictionary<DataColumn, object>();

                // hard-coded in server database
                keyValues.Add(DatabaseSchema.ItemTypeTypeColumn, 34);

                var itemInformation = ItemTypeCollection.KnownTypes[ItemTypeId.CustomRawItem];
                var otherValues = new Dictionary<DataColumn, object>();
                otherValues.Add(DatabaseSchema.ItemTypeNameColumn, itemInformation.InterfaceType.Name);

                bool newRowResult = false;
                // As in UpgradeAddMSRawItem, the lambda captures the insert result. False means a
                // row with key 34 was already present, and that case is only logged.
                ExecuteWithTransaction(() => newRowResult = UpgradeAddMissingRow(AvailableItemTypesTableSpec, keyValues, otherValues));

                if (!newRowResult)
                {
                    Log.WarnFormat(
                        "[{0}] UpgradeCustomRawItem Warning=\"Value '{1}' ({2}.{3}) already exists.\"",
                        ConnectionManager.ConnectionId, 34,
                        DatabaseSchema.ItemTypeTypeColumn.Table.TableName,
                        DatabaseSchema.ItemTypeTypeColumn.ColumnName);
                }
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Table {2} already exists.\"",
                    ConnectionManager.ConnectionId, dataSet.DataSetName, cjCustomRawItem.TableName);
            }
        }
    }
}
