/*
 * Each method in this part of SchemaManager applies one schema upgrade step. It builds an
 * in-memory DataSet that models only the tables, columns, constraints and indexes the step
 * touches, probes the live database with TableExists, ColumnExists and the index-exists checks,
 * and passes command text generated from that model to ExecuteSchemaChange or
 * CreateColumnWithTransaction. Several steps log a warning instead of creating an object that is
 * already present, so a rerun skips the creation. Eight of the twelve upgrade steps end by running
 * UpdateCompatibilityRules through ExecuteWithTransaction, which deletes the stored compatibility
 * rules and inserts the current set. Features the database lacks, as reported by
 * DatabaseAttributes, are skipped.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	using System;
	using System.Globalization;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlClient;
	using log4net;
	using Mivotor.Chromeleon.Data.Common;

	internal partial class SchemaManager
	{
		#region Methods

		#region Upgrade

		/// <summary>
		/// Creates CR_REPLICATION_TRANSACTION with TRANSACTION_ID as its primary key and a foreign
		/// key tied to CT_TRANSACTION.TRANSACTION_ID, unless the table already exists. Unlike the
		/// later steps, it does not refresh the compatibility rules.
		/// </summary>
		private void UpgradeWanReplicationV1()
		{
			DataSet schemaChange = new DataSet("UpgradeWanReplication");

			DataTable transactionTable = schemaChange.AddTable("CT_TRANSACTION");
			// CT_TRANSACTION is modeled with only this column. It exists so the foreign key model
			// has a parent column to point at, and no statement is issued for this table.
			DataColumn transactionIdColumn = transactionTable.AddColumn("TRANSACTION_ID", typeof(Guid));

			DataTable replicationTransactionTable = schemaChange.AddTable("CR_REPLICATION_TRANSACTION");

			DataColumn repTransactionIdColumn = replicationTransactionTable.AddColumn("TRANSACTION_ID", typeof(Guid));
			// Adding the column to the table model means it travels with
			// replicationTransactionTable into CreateTableCommandText, even though the variable is
			// not read again.
			DataColumn sourceItemIdColumn = replicationTransactionTable.AddColumn("SOURCE_ITEM_ID", typeof(Guid));

			// TRANSACTION_ID is both the primary key and the column the foreign key is built on,
			// so the table holds at most one row per transaction id.
			replicationTransactionTable.SetPrimaryKey(repTransactionIdColumn);

			ForeignKeyConstraint trafoIdRefsTransactionTable = replicationTransactionTable.AddForeignKey(
				"FK_REPLICATION_TRANSACTION", transactionIdColumn, repTransactionIdColumn);

			// Only the table's existence is checked. If it exists, none of the three statements
			// run, even when its key or foreign key is absent.
			if (TableExists(replicationTransactionTable.TableName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Table {2} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName, replicationTransactionTable.TableName);
			}
			else
			{
				// The key and foreign key statements address the table, so creating the table has
				// to come first in this sequence.
				ExecuteSchemaChange(CreateTableCommandText(replicationTransactionTable));
				ExecuteSchemaChange(AddPrimaryKeyCommandText(replicationTransactionTable));
				ExecuteSchemaChange(AddForeignKeyCommandText(trafoIdRefsTransactionTable));
			}
		}

		/// <summary>
		/// Adds ORDER_NO to CR_REPLICATION_TRANSACTION and replaces the non-unique index
		/// IX_REPLICATION_SOURCE_ITEM with the unique index IX_REPLICATION_ORDER over
		/// (SOURCE_ITEM_ID, ORDER_NO). The row delete above runs on every call, including reruns
		/// where the column and index already exist.
		/// </summary>
		private void UpgradeWanReplication()
		{
			DataSet schemaChange = new DataSet("UpgradeWanReplication");

			DataTable replicationTransactionTable = schemaChange.AddTable("CR_REPLICATION_TRANSACTION");
			DataColumn sourceItemIdColumn = replicationTransactionTable.AddColumn("SOURCE_ITEM_ID", typeof(Guid));
			DataColumn orderNoColumn = replicationTransactionTable.AddColumn("ORDER_NO", typeof(int));
			// This constraint model is only used for its name in the existence check and to
			// generate the CREATE UNIQUE INDEX text.
			UniqueConstraint repOrderUniqueConstraint = replicationTransactionTable.AddUniqueConstraint(
				"IX_REPLICATION_ORDER", sourceItemIdColumn, orderNoColumn);

			//remove all existing rows
			CommandManager.Execute(string.Format(CultureInfo.InvariantCulture,
				"DELETE FROM {0}", SyntaxHelper.GetQuotedTableName(replicationTransactionTable)));

			// The rows were deleted first because old rows all receive the same value in the new
			// column. Two old rows with the same SOURCE_ITEM_ID would then collide in the unique
			// index created below.
			if (ColumnExists(replicationTransactionTable.TableName, orderNoColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId,
					schemaChange.DataSetName, replicationTransactionTable.TableName, orderNoColumn.ColumnName);
			}
			else
			{
				// This call passes only the column, while the other column additions in this file
				// also pass null and LongSqlTimeout.
				CreateColumnWithTransaction(orderNoColumn);
			}

			// The old index is dropped silently when present. No message is logged when it is
			// missing.
			if (NonUniqueIndexExists(replicationTransactionTable.TableName, "IX_REPLICATION_SOURCE_ITEM"))
			{
				ExecuteSchemaChange(DropIndexCommandText(replicationTransactionTable.TableName, "IX_REPLICATION_SOURCE_ITEM"));
			}

			// An existing unique index of that name is kept as it is, and its columns are not
			// compared with the model.
			if (UniqueIndexExists(replicationTransactionTable.TableName, repOrderUniqueConstraint.ConstraintName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Index {2}.{3} already exists.""",
					ConnectionManager.ConnectionId,
					schemaChange.DataSetName, replicationTransactionTable.TableName, repOrderUniqueConstraint.ConstraintName);
			}
			else
			{
				ExecuteSchemaChange(CreateUniqueIndexCommandText(repOrderUniqueConstraint));
			}
		}

		/// <summary>
		/// Alters existing text columns to new lengths: PATH on CJ_CONTAINER to 450, and the seven
		/// URL and path columns on the other five tables to 1023. It then refreshes the
		/// compatibility rules. No existence checks are made, so every listed table and column must
		/// already exist.
		/// </summary>
		private void UpgradeLongUrls()
		{
			DataSet schemaChange = new DataSet("UpgradeLongUrls");

			DataTable containerTable = schemaChange.AddTable("CJ_CONTAINER");
			// Only this model passes true as the third AddColumn argument. The seven others pass
			// false.
			DataColumn pathColumn = containerTable.AddColumn("PATH", typeof(string), true, 450);

			DataTable sequenceTable = schemaChange.AddTable("CJ_SEQUENCE");
			DataColumn sequenceRedirectUrlColumn = sequenceTable.AddColumn("REDIRECT_URL", typeof(string), false, 1023);
			DataColumn sequenceOriginalUrlColumn = sequenceTable.AddColumn("ORIGINAL_URL", typeof(string), false, 1023);

			DataTable sequenceDefinitionTable = schemaChange.AddTable("CJ_SEQUENCE_DEFINITION");
			DataColumn preferredReportDefinitionColumn = sequenceDefinitionTable.AddColumn(
				"PREFERRED_REPORT_DEFINITION", typeof(string), false, 1023);
			DataColumn preferredLayoutColumn = sequenceDefinitionTable.AddColumn(
				"PREFERRED_DATA_PRESENT_LAYOUT", typeof(string), false, 1023);

			DataTable associatedFileTable = schemaChange.AddTable("CJ_ASSOCIATED_FILE");
			DataColumn shortcutPathColumn = associatedFileTable.AddColumn("SHORTCUT_PATH", typeof(string), false, 1023);

			DataTable linkedItemTable = schemaChange.AddTable("CR_LINKED_ITEM");
			DataColumn targetUrlColumn = linkedItemTable.AddColumn("TARGET_URL", typeof(string), false, 1023);

			DataTable librarySpectrumTable = schemaChange.AddTable("CJ_LIBRARYSPECTRUM");
			DataColumn originalSampleUrlColumn = librarySpectrumTable.AddColumn(
				"ORIGINAL_SAMPLE_URL", typeof(string), false, 1023);

			//Unchanged nullability / defaults cannot be specified by the MSSE CE DBMS
			bool omitNotNull = !this.DatabaseAttributes.CanAlterToUnchangedNullability;

			// All eight ALTER statements receive the same omitNotNull flag.
			// CreateTransactionIdColumn passes false to the same helper when it turns a column to
			// non-null.
			ExecuteSchemaChange(AlterColumnCommandText(pathColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(sequenceRedirectUrlColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(sequenceOriginalUrlColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(preferredReportDefinitionColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(preferredLayoutColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(shortcutPathColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(targetUrlColumn, omitNotNull));
			ExecuteSchemaChange(AlterColumnCommandText(originalSampleUrlColumn, omitNotNull));

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Adds a byte[] DETAILS column to CR_ITEM_AUDITTRAIL when it is missing, then refreshes
		/// the compatibility rules whether or not the column was added.
		/// </summary>
		private void UpgradeAuditTrailDetails()
		{
			DataSet schemaChange = new DataSet("UpgradeAuditTrailDetails");

			DataTable auditTrailTable = schemaChange.AddTable("CR_ITEM_AUDITTRAIL");

			DataColumn detailsColumn = auditTrailTable.AddColumn(
				"DETAILS", typeof(byte[]), true);

			if (ColumnExists(auditTrailTable.TableName, detailsColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					auditTrailTable.TableName, detailsColumn.ColumnName);
			}
			else
			{
				// The middle argument is null here and in every other three-argument
				// CreateColumnWithTransaction call in this file. The third argument raises the
				// timeout to LongSqlTimeout.
				CreateColumnWithTransaction(detailsColumn, null, LongSqlTimeout);
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Adds the bool DEFERRED column to CR_REPLICATION_TRANSACTION when missing, in the same
		/// shape as UpgradeAuditTrailDetails.
		/// </summary>
		private void UpgradeDeferredReplication()
		{
			DataSet schemaChange = new DataSet("UpgradeDeferredReplication");

			DataTable replicationTransactionTable = schemaChange.AddTable("CR_REPLICATION_TRANSACTION");

			DataColumn deferredColumn = replicationTransactionTable.AddColumn(
				"DEFERRED", typeof(bool), true);

			if (ColumnExists(replicationTransactionTable.TableName, deferredColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					replicationTransactionTable.TableName, deferredColumn.ColumnName);
			}
			else
			{
				CreateColumnWithTransaction(deferredColumn, null, LongSqlTimeout);
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Drops two temporary indexes on CJ_TYPE_DEFINITION when present. It then creates
		/// IX_TYPE_COLL_SHORT_TYPE on that table and IX_CUSTUMVALUE_MAPPING on CR_CUSTOM_VALUE,
		/// unless either already exists or is skipped for a local standard data vault.
		/// </summary>
		private void UpgradeImprovedInjectionQueryIndexes()
		{
			DataSet schemaChange = new DataSet("UpgradeImprovedInjectionQueryIndexes");

			//TypeDefinitions
			DataTable typeDefinitionTable = schemaChange.AddTable("CJ_TYPE_DEFINITION");

			DataColumn collectionColumn = typeDefinitionTable.AddColumn(
				"TYPE_COLLECTION", typeof(string), false, 80);
			DataColumn objectColumn = typeDefinitionTable.AddColumn(
				"MAPPING_NAME", typeof(string), false, 80);
			DataColumn shortNameColumn = typeDefinitionTable.AddColumn(
				"SHORT_NAME", typeof(string), false, 64);
			DataColumn dataTypeColumn = typeDefinitionTable.AddColumn(
				"DATA_TYPE", typeof(int));

			// Key columns are TYPE_COLLECTION, SHORT_NAME and DATA_TYPE, in that order.
			// MAPPING_NAME is given in the second column array.
			DataIndex typeDefinitionShortNameIndex = new DataIndex("IX_TYPE_COLL_SHORT_TYPE",
				new DataColumn[] { collectionColumn, shortNameColumn, dataTypeColumn },
				new DataColumn[] { objectColumn }, false, true, true);

			//CustomValues
			DataTable customValueTable = schemaChange.AddTable("CR_CUSTOM_VALUE");

			DataColumn custMappingNameColumn = customValueTable.AddColumn(
				"MAPPING_NAME", typeof(string), false, 80);
			DataColumn custStringValueColumn = customValueTable.AddColumn(
				"STRING_VALUE", typeof(string), false, 255);
			DataColumn custNumericValueColumn = customValueTable.AddColumn(
				"NUMERIC_VALUE", typeof(double), true);

			// Keyed on MAPPING_NAME, with STRING_VALUE and NUMERIC_VALUE in the second array. The
			// name is spelled IX_CUSTUMVALUE_MAPPING, and the existence check below uses that
			// exact spelling.
			DataIndex customValueCovering = new DataIndex("IX_CUSTUMVALUE_MAPPING",
				new DataColumn[] { custMappingNameColumn },
				new DataColumn[] { custStringValueColumn, custNumericValueColumn },
				false, true, true);

			//remove temporary custom value indexes
			if (NonUniqueIndexExists(typeDefinitionTable.TableName, "IX_TMP_TYPE_COLLECTION"))
			{
				// The temporary indexes are removed before the permanent ones are created. Each
				// drop is logged at info level, and a missing temporary index is passed over
				// silently.
				ExecuteSchemaChange(DropIndexCommandText(typeDefinitionTable.TableName, "IX_TMP_TYPE_COLLECTION"));
				Log.InfoFormat(
					@"[{0}] {1} Info=""Temporary index {3} on {2} dropped.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					typeDefinitionTable.TableName, "IX_TMP_TYPE_COLLECTION");
			}
			if (NonUniqueIndexExists(typeDefinitionTable.TableName, "IX_TMP_TYPE_SHORTTYPEMAPLONG"))
			{
				ExecuteSchemaChange(DropIndexCommandText(typeDefinitionTable.TableName, "IX_TMP_TYPE_SHORTTYPEMAPLONG"));
				Log.InfoFormat(
					@"[{0}] {1} Info=""Temporary index {3} on {2} dropped.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					typeDefinitionTable.TableName, "IX_TMP_TYPE_SHORTTYPEMAPLONG");
			}

			//add missing indexes on type definitions
			if (NonUniqueIndexExists(typeDefinitionTable.TableName, typeDefinitionShortNameIndex.IndexName))
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					typeDefinitionTable.TableName, typeDefinitionShortNameIndex.IndexName);
			}
			else if (!typeDefinitionShortNameIndex.IgnoreForStandardDataVaults
				|| !ConnectionManager.IsLocalStandardDataVault)
			{
				// Reached only when the index is missing and either it is not flagged
				// IgnoreForStandardDataVaults or the connection is not a local standard data
				// vault. In the remaining case nothing is created or logged. The timeout is
				// doubled, so a LongSqlTimeout of 600 gives 1200.
				ExecuteSchemaChange(CreateIndexCommandText(typeDefinitionShortNameIndex),
					LongSqlTimeout * 2);
			}

			//add missing indexes on custom values
			if (NonUniqueIndexExists(customValueTable.TableName, customValueCovering.IndexName))
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customValueTable.TableName, customValueCovering.IndexName);
			}
			else if (!customValueCovering.IgnoreForStandardDataVaults
				|| !ConnectionManager.IsLocalStandardDataVault)
			{
				// This creation gets five times LongSqlTimeout, for example 3000 for a
				// LongSqlTimeout of 600, compared with twice for the type definition index.
				ExecuteSchemaChange(CreateIndexCommandText(customValueCovering),
					LongSqlTimeout * 5);
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Drops three temporary indexes on CR_CUSTOM_VALUE when present. It then adds
		/// single-column indexes on STRING_VALUE and NUMERIC_VALUE under the same existence and
		/// standard-data-vault rules as UpgradeImprovedInjectionQueryIndexes, each with five times
		/// LongSqlTimeout.
		/// </summary>
		private void UpgradeImprovedInjectionQueryIndexesV2()
		{
			DataSet schemaChange = new DataSet("UpgradeImprovedInjectionQueryIndexesV2");

			//CustomValues
			DataTable customValueTable = schemaChange.AddTable("CR_CUSTOM_VALUE");

			DataColumn custStringValueColumn = customValueTable.AddColumn(
				"STRING_VALUE", typeof(string), false, 255);
			DataColumn custNumericValueColumn = customValueTable.AddColumn(
				"NUMERIC_VALUE", typeof(double), true);

			// This uses the single-column DataIndex constructor, with the second boolean false
			// where the covering index above passed true.
			DataIndex customValueIndexString = new DataIndex("IX_CUSTOMVALUE_STRVAL",
				custStringValueColumn, false, false, true);
			DataIndex customValueIndexNumeric = new DataIndex("IX_CUSTOMVALUE_NUMVAL",
				custNumericValueColumn, false, false, true);

			//remove temporary custom value indexes
			if (NonUniqueIndexExists(customValueTable.TableName, "IX_TMP_CUSTVAL_STRING"))
			{
				ExecuteSchemaChange(DropIndexCommandText(customValueTable.TableName, "IX_TMP_CUSTVAL_STRING"));
				Log.InfoFormat(
					@"[{0}] {1} Info=""Temporary index {3} on {2} dropped.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customValueTable.TableName, "IX_TMP_CUSTVAL_STRING");
			}
			if (NonUniqueIndexExists(customValueTable.TableName, "IX_TMP_CUSTVAL_STRVAL"))
			{
				ExecuteSchemaChange(DropIndexCommandText(customValueTable.TableName, "IX_TMP_CUSTVAL_STRVAL"));
				Log.InfoFormat(
					@"[{0}] {1} Info=""Temporary index {3} on {2} dropped.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customValueTable.TableName, "IX_TMP_CUSTVAL_STRVAL");
			}
			if (NonUniqueIndexExists(customValueTable.TableName, "IX_TMP_CUSTVAL_NUMVAL"))
			{
				ExecuteSchemaChange(DropIndexCommandText(customValueTable.TableName, "IX_TMP_CUSTVAL_NUMVAL"));
				Log.InfoFormat(
					@"[{0}] {1} Info=""Temporary index {3} on {2} dropped.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customValueTable.TableName, "IX_TMP_CUSTVAL_NUMVAL");
			}

			//add missing indexes on custom values
			if (NonUniqueIndexExists(customValueTable.TableName, customValueIndexString.IndexName))
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customValueTable.TableName, customValueIndexString.IndexName);
			}
			else if (!customValueIndexString.IgnoreForStandardDataVaults
				|| !ConnectionManager.IsLocalStandardDataVault)
			{
				ExecuteSchemaChange(CreateIndexCommandText(customValueIndexString),
					LongSqlTimeout * 5);
			}

			//add missing indexes on custom values
			if (NonUniqueIndexExists(customValueTable.TableName, customValueIndexNumeric.IndexName))
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customValueTable.TableName, customValueIndexNumeric.IndexName);
			}
			else if (!customValueIndexNumeric.IgnoreForStandardDataVaults
				|| !ConnectionManager.IsLocalStandardDataVault)
			{
				ExecuteSchemaChange(CreateIndexCommandText(customValueIndexNumeric),
					LongSqlTimeout * 5);
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Adds a nullable-modeled byte[] RAW_FILE_HASH column to CJ_SIGNAL, CJ_AUDITTRAIL,
		/// CJ_SPECTRAL_FIELD and CJ_CUSTOM_RAW_ITEM. Each table is checked on its own, so a rerun
		/// adds only the columns still missing. Log lines carry the DataSet name UpgradeRawDataHash
		/// rather than the method name.
		/// </summary>
		private void UpgradeRawFileHashing()
		{
			DataSet schemaChange = new DataSet("UpgradeRawDataHash");

			//trace hash
			DataTable signalTable = schemaChange.AddTable("CJ_SIGNAL");
			DataColumn rawFileHashColumn = signalTable.AddColumn(
				"RAW_FILE_HASH", typeof(byte[]), true);

			if (ColumnExists(signalTable.TableName, rawFileHashColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					signalTable.TableName, rawFileHashColumn.ColumnName);
			}
			else
			{
				CreateColumnWithTransaction(rawFileHashColumn, null, LongSqlTimeout);
			}

			//audit trail hash
			DataTable auditTrailTable = schemaChange.AddTable("CJ_AUDITTRAIL");
			DataColumn rawAuditTrailHashColumn = auditTrailTable.AddColumn(
				"RAW_FILE_HASH", typeof(byte[]), true);

			if (ColumnExists(auditTrailTable.TableName, rawAuditTrailHashColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					auditTrailTable.TableName, rawAuditTrailHashColumn.ColumnName);
			}
			else
			{
				CreateColumnWithTransaction(rawAuditTrailHashColumn, null, LongSqlTimeout);
			}

			//spectral field hash
			DataTable spectralTable = schemaChange.AddTable("CJ_SPECTRAL_FIELD");
			DataColumn rawSpecFieldHashColumn = spectralTable.AddColumn(
				"RAW_FILE_HASH", typeof(byte[]), true);

			if (ColumnExists(spectralTable.TableName, rawSpecFieldHashColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					spectralTable.TableName, rawSpecFieldHashColumn.ColumnName);
			}
			else
			{
				CreateColumnWithTransaction(rawSpecFieldHashColumn, null, LongSqlTimeout);
			}

			//custom raw item hash
			DataTable customTable = schemaChange.AddTable("CJ_CUSTOM_RAW_ITEM");
			DataColumn rawCustomHashColumn = customTable.AddColumn(
				"RAW_FILE_HASH", typeof(byte[]), true);

			if (ColumnExists(customTable.TableName, rawCustomHashColumn.ColumnName))
			{
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					customTable.TableName, rawCustomHashColumn.ColumnName);
			}
			else
			{
				CreateColumnWithTransaction(rawCustomHashColumn, null, LongSqlTimeout);
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Rebuilds three unique indexes on CJ_VERSION, each led by PARENT_ID and
		/// VERSION_LAST_SIBLINGS_TXN_NO. Each index is dropped when present (a warning is logged
		/// when absent), then created again with five times LongSqlTimeout, and page locks are
		/// disallowed on it where supported. Unlike the other steps, creation is unconditional.
		/// </summary>
		private void UpgradeVersionIndexes()
		{
			DataSet schemaChange = new DataSet("UpgradeVersionIndexes");
			DataTable versionTable = schemaChange.AddTable("CJ_VERSION");

			DataColumn parentIdColumn = versionTable.AddColumn(
				"PARENT_ID", typeof(Guid));
			DataColumn lastSiblingColumn = versionTable.AddColumn(
				"VERSION_LAST_SIBLINGS_TXN_NO", typeof(long));
			DataColumn versionNameColumn = versionTable.AddColumn(
				"UNIQUE_NAME", typeof(string), false, 128);
			DataColumn relativeIdColumn = versionTable.AddColumn(
				"RELATIVE_ID", typeof(int));
			DataColumn copieddIdColumn = versionTable.AddColumn(
				"COPIED_ID", typeof(Guid));
			DataColumn versionTypeColumn = versionTable.AddColumn(
				"TYPE", typeof(int));
			DataColumn parentRelTypeColumn = versionTable.AddColumn(
				"PARENT_RELATION_TYPE", typeof(int));

			// Columns are, in order: PARENT_ID, VERSION_LAST_SIBLINGS_TXN_NO, UNIQUE_NAME, TYPE
			// and PARENT_RELATION_TYPE. The second constraint swaps UNIQUE_NAME for RELATIVE_ID.
			// The third uses COPIED_ID and leaves out TYPE.
			UniqueConstraint nameUniqueConstraint = versionTable.AddUniqueConstraint(
				"IX_VERSION_NAME_TYPE_PARENT", parentIdColumn, lastSiblingColumn,
				versionNameColumn, versionTypeColumn, parentRelTypeColumn);

			UniqueConstraint nameExecSeqUniqueConstraint = versionTable.AddUniqueConstraint(
				"IX_VERSION_RELID_TYPE_PARENT", parentIdColumn, lastSiblingColumn,
				relativeIdColumn, versionTypeColumn, parentRelTypeColumn);

			UniqueConstraint copiedIdUniqueConstraint = versionTable.AddUniqueConstraint(
				"IX_VERSION_COPIEDID_PARENT", parentIdColumn, lastSiblingColumn,
				copieddIdColumn, parentRelTypeColumn);

			// The drop must precede the create because both use the same index name. A missing
			// index only produces a warning, and the create below still runs.
			if (UniqueIndexExists(versionTable.TableName, nameUniqueConstraint.ConstraintName))
			{
				ExecuteSchemaChange(DropIndexCommandText(versionTable.TableName,
					nameUniqueConstraint.ConstraintName));
			}
			else
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} does not exist.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					versionTable.TableName, nameUniqueConstraint.ConstraintName);
			}
			// create the index with a generous timeout
			ExecuteSchemaChange(CreateUniqueIndexCommandText(nameUniqueConstraint),
				LongSqlTimeout * 5);
			// The page-lock statement addresses the index just created, so it has to follow the
			// create.
			if (DatabaseAttributes.CanDisallowIndexPageLocks)
			{
				ExecuteSchemaChange(DisallowPageLocksCommandText(nameUniqueConstraint));
			}

			// The same drop, create and page-lock sequence is repeated for the relative-id index.
			if (UniqueIndexExists(versionTable.TableName,
				nameExecSeqUniqueConstraint.ConstraintName))
			{
				ExecuteSchemaChange(DropIndexCommandText(versionTable.TableName,
					nameExecSeqUniqueConstraint.ConstraintName));
			}
			else
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} does not exist.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					versionTable.TableName, nameExecSeqUniqueConstraint.ConstraintName);
			}
			// see comment above
			ExecuteSchemaChange(CreateUniqueIndexCommandText(nameExecSeqUniqueConstraint),
				LongSqlTimeout * 5);
			if (DatabaseAttributes.CanDisallowIndexPageLocks)
			{
				ExecuteSchemaChange(DisallowPageLocksCommandText(nameExecSeqUniqueConstraint));
			}

			// This is the third repetition, for the copied-id index.
			if (UniqueIndexExists(versionTable.TableName, copiedIdUniqueConstraint.ConstraintName))
			{
				ExecuteSchemaChange(DropIndexCommandText(versionTable.TableName,
					copiedIdUniqueConstraint.ConstraintName));
			}
			else
			{
				Log.WarnFormat(
					@"[{0}] {1} Warning=""Index {3} on {2} does not exist.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					versionTable.TableName, copiedIdUniqueConstraint.ConstraintName);
			}
			// see comment above
			ExecuteSchemaChange(CreateUniqueIndexCommandText(copiedIdUniqueConstraint),
				LongSqlTimeout * 5);
			if (DatabaseAttributes.CanDisallowIndexPageLocks)
			{
				ExecuteSchemaChange(DisallowPageLocksCommandText(copiedIdUniqueConstraint));
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Disables lock escalation on CR_LINKED_ITEM when DatabaseAttributes reports support. The
		/// compatibility rules are refreshed in both cases.
		/// </summary>
		private void UpgradeDisabledLockEscalationOnLinkTable()
		{
			DataSet schemaChange = new DataSet("UpgradeDisabledLockEscalationOnLinkTable");
			DataTable linkedItemTable = schemaChange.AddTable("CR_LINKED_ITEM");

			if (DatabaseAttributes.CanDisableTableLockEscalation)
			{
				ExecuteSchemaChange(DisableLockEscalationCommandText(linkedItemTable));
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Disallows page locks on the primary keys of CT_OBJECT (held in the variable
		/// transactionTable), CJ_CHROMATOGRAM, CJ_SAMPLE and CR_LINKED_ITEM when supported. It then
		/// refreshes the compatibility rules either way. No existence checks are made.
		/// </summary>
		private void UpgradeDisabledPageLocks()
		{
			DataSet schemaChange = new DataSet("UpgradeDisabledPageLocks");
			DataTable transactionTable = schemaChange.AddTable("CT_OBJECT");
			DataTable chromatogramTable = schemaChange.AddTable("CJ_CHROMATOGRAM");
			DataTable sampleTable = schemaChange.AddTable("CJ_SAMPLE");
			DataTable linkTable = schemaChange.AddTable("CR_LINKED_ITEM");

			if (DatabaseAttributes.CanDisallowIndexPageLocks)
			{
				ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(transactionTable));
				ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(chromatogramTable));
				ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(sampleTable));
				ExecuteSchemaChange(DisallowPrimaryKeyPageLocksCommandText(linkTable));
			}

			//DataVault version compatibility rules have changed
			ExecuteWithTransaction(UpdateCompatibilityRules);
		}

		/// <summary>
		/// Changes data only: it makes sure two LinkUsage rows exist. Neither schema nor
		/// compatibility rules are touched.
		/// </summary>
		private void SilentUpgrade_7_0_0_179()
		{
			InsertMissingLinkUsage(LinkUsage.QueryPreferredReportDefinition);
			InsertMissingLinkUsage(LinkUsage.QueryPreferredDataPresentationLayout);
		}

		#endregion Upgrade

		#region CompatibilityRules

		/// <summary>
		/// Inserts VersionCompatibilityRules.Current through a new mapper on the shared
		/// CommandManager, passing m_SkipCompatibilityRulesSchemaCheck along.
		/// </summary>
		private void InsertCompatibilityRules()
		{
			var compMapper = new VersionCompatibilityMapper(CommandManager);
			compMapper.Insert(VersionCompatibilityRules.Current, m_SkipCompatibilityRulesSchemaCheck);
		}

		/// <summary>
		/// Removes every stored rule through DeleteAll, leaving the rule set empty until
		/// InsertCompatibilityRules runs.
		/// </summary>
		private void DeleteCompatibilityRules()
		{
			var compMapper = new VersionCompatibilityMapper(CommandManager);
			compMapper.DeleteAll();
		}

		/// <summary>
		/// Delete runs before insert, so the stored set ends up exactly the current rules rather
		/// than old and new mixed. The upgrade steps hand this method to ExecuteWithTransaction as
		/// a delegate.
		/// </summary>
		private void UpdateCompatibilityRules()
		{
			DeleteCompatibilityRules();
			InsertCompatibilityRules();
		}

		#endregion CompatibilityRules

		#region Miscellaneous

		/// <summary>
		/// Inserts a link-usage row for the given enum value only when a COUNT query finds none, so
		/// repeated calls add no duplicates. The doubled braces leave a literal {0} placeholder in
		/// the SQL, giving "SELECT COUNT(1) FROM &lt;quoted link-usage table&gt; WHERE
		/// &lt;column&gt; = {0}" for CommandManager to fill from the LINKUSAGE parameter.
		/// </summary>
		private void InsertMissingLinkUsage(LinkUsage linkUsage)
		{
			string statement = string.Format("SELECT COUNT(1) FROM {0} WHERE {1} = {{0}}",
				SyntaxHelper.GetQuotedTableName(DatabaseSchema.LinkUsageTable),
				DatabaseSchema.LinkUsageLinkUsageColumn);

			// The enum is stored as its integer value, and the same value is used both for the
			// lookup and for the inserted row.
			int value = (int)linkUsage;
			var parameters = new List<CommandParameter> {
				new CommandParameter(TypeConverters, "LINKUSAGE", value,
					DatabaseSchema.LinkUsageLinkUsageColumn.DataType)
			};

			int count = CommandManager.SelectScalar<int>(statement, parameters, 0);
			// Any count other than zero, including more than one, skips the insert.
			if (count == 0)
			{
				// The description is the enum member's name: for
				// LinkUsage.QueryPreferredReportDefinition it is "QueryPreferredReportDefinition".
				// Both keys are columns of the link-usage table.
				Dictionary<DataColumn, object> values = new Dictionary<DataColumn, object> {
					{ DatabaseSchema.LinkUsageLinkUsageColumn, value },
					{ DatabaseSchema.LinkUsageDescriptionColumn, linkUsage.ToString() }
				};
				CommandManager.Insert(values);
			}
		}

		/// <summary>
		/// Adds newIdColumn to its table and fills it by looking up, in CT_TRANSACTION, the
		/// TRANSACTION_ID whose TRANSACTION_NO equals the row's oldNumberColumn. It then restores
		/// non-null and adds idForeignKey. The column's DataSet must also model CT_TRANSACTION with
		/// TRANSACTION_ID and TRANSACTION_NO, since the lookups below index it by name.
		/// </summary>
		private void CreateTransactionIdColumn(DataColumn newIdColumn, DataColumn oldNumberColumn,
			ForeignKeyConstraint idForeignKey)
		{
			DataTable table = newIdColumn.Table;
			DataSet schemaChange = table.DataSet;
			DataTable transactionTable = schemaChange.Tables["CT_TRANSACTION"];
			DataColumn transactionId = transactionTable.Columns["TRANSACTION_ID"];
			DataColumn transactionNumber = transactionTable.Columns["TRANSACTION_NO"];

			if (!ColumnExists(table.TableName, newIdColumn.ColumnName))
			{
				//add target as possibly null
				bool columnAllowsNull = newIdColumn.AllowDBNull;
				// The column is first created as nullable because existing rows have no value for
				// it until the UPDATE runs. The original setting is kept in columnAllowsNull and
				// reapplied afterwards.
				newIdColumn.AllowDBNull = true;
				CreateColumnWithTransaction(newIdColumn);

				//copy values from transaction to source table which point at given transaction
				string statement = string.Format(CultureInfo.InvariantCulture,
					"update {0} set {2} = (select {3} from {1} where {4} = {5})",
					SyntaxHelper.GetQualifiedTableName(table),
					SyntaxHelper.GetQualifiedTableName(transactionTable),
					SyntaxHelper.GetQualifiedColumnName(newIdColumn),
					SyntaxHelper.GetQualifiedColumnName(transactionId),
					SyntaxHelper.GetQualifiedColumnName(transactionNumber),
					SyntaxHelper.GetQualifiedColumnName(oldNumberColumn));

				// The previous timeout is saved so the finally block restores it. The 0 set for
				// this UPDATE then does not carry over to later commands, even when the update
				// throws.
				int commandTimeout = ConnectionManager.CommandTimeout;
				try
				{
					ConnectionManager.CommandTimeout = 0;

					//as rollback results in unacceptable timeouts/roll back, we need to commit!
					ExecuteWithTransaction(statement);
				}
				finally
				{
					ConnectionManager.CommandTimeout = commandTimeout;
				}

				//remove possibly null and create foreign key as non-transactional schema change
				if (!columnAllowsNull)
				{
					// Both the model and the database column are switched back to non-null, and
					// only when the model originally disallowed nulls.
					newIdColumn.AllowDBNull = false;
					ExecuteSchemaChange(AlterColumnCommandText(newIdColumn, false));
				}
				// The foreign key is added last, after the column has been filled, so the
				// constraint applies to the copied values.
				ExecuteSchemaChange(AddForeignKeyCommandText(idForeignKey));
			}
			else
			{
				// When the column already exists, the fill, the nullability change and the foreign
				// key are all skipped, and only a warning is logged.
				Log.WarnFormat(@"[{0}] {1} Warning=""Column {2}.{3} already exists.""",
					ConnectionManager.ConnectionId, schemaChange.DataSetName,
					table.TableName, newIdColumn.ColumnName);
			}
		}

		#endregion Miscellaneous

		#endregion Methods
	}
}
