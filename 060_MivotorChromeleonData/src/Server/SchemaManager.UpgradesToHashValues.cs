/*
 * Upgrades an existing database in steps. The steps add columns, a table, keys, indexes and an
 * item-type row, and they move or derive values in rows already stored. Each method first builds
 * an in-memory DataSet that only describes the tables, columns, keys and constraints it needs,
 * then hands those definitions to helpers such as AddColumnTo, CopyColumn and the ...CommandText
 * builders, running commands through SaveExecute. Most steps first ask the live database through
 * ColumnExists or TableExists, and when the object is already there they log a warning tagged with
 * ConnectionManager.ConnectionId and the DataSet name instead of making the change. Inside a
 * method the order matters: a column is added before rows are filled from it, foreign keys come
 * after their table and primary key, and the CJ_CALIBRATION_SETTING key is rebuilt only after its
 * new columns hold values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;

using Mivotor.Chromeleon.Data.Common;

using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    internal partial class SchemaManager
    {
        /// <summary>
        /// Declares an old and a new column for each of CJ_PROCESSINGMETHOD, CJ_SEQUENCE_DEFINITION
        /// and CJ_COMPONENT and hands every pair to CopyColumn along with the DataSet name. Unlike
        /// the later steps, this method makes no ColumnExists check of its own, so whatever happens
        /// when a column is missing or already copied depends entirely on CopyColumn.
        /// </summary>
        private void Upgrade_7_1_0_632__7_1_0_634()
        {
            // The DataSet is never filled with rows; it only carries column definitions, and its
            // name travels with every CopyColumn call below.
            var smartMethodsSchema = new DataSet("Upgrade_7_1_0_632__7_1_0_634");
            // Each old column is declared with the same CLR type as its replacement; for example,
            // SCREENING_SEARCH_ALL_SPECLIBS and SCREENING_SEARCH_IN_ALL_SPECTRA_LIBRARIES are both
            // bool, so each pair passed to CopyColumn matches by type.
            var processingMethodTable = smartMethodsSchema.AddTable("CJ_PROCESSINGMETHOD");
            var oldSearchAllSpecLibsColumn = processingMethodTable.AddColumn("SCREENING_SEARCH_ALL_SPECLIBS", typeof(bool));
            var oldRestrictWavelenColumn = processingMethodTable.AddColumn("SCREENING_RESTRICT_WAVELENGTH", typeof(bool));
            var oldMinPeakWidthColumn = processingMethodTable.AddColumn("SMARTDET_MINIMUM_PEAK_WIDTH", typeof(double));
            var oldConsiderVoidPeakColumn = processingMethodTable.AddColumn("SMARTDET_CONSIDER_VOID_PEAK", typeof(double));
            var oldNoiseStartTimeColumn = processingMethodTable.AddColumn("SMARTDET_BASELINE_NOISE_START", typeof(double));
            var oldNoiseEndTimeColumn = processingMethodTable.AddColumn("SMARTDET_BASELINE_NOISE_END", typeof(double));
            var oldNoiseAutoColumn = processingMethodTable.AddColumn("SMARTDET_BASELINE_NOISE_AUTO", typeof(bool));
            var newSearchAllSpecLibsColumn = processingMethodTable.AddColumn("SCREENING_SEARCH_IN_ALL_SPECTRA_LIBRARIES", typeof(bool));
            var newRestrictWavelenColumn = processingMethodTable.AddColumn("SCREENING_RESTRICT_WAVELENGTH_RANGE", typeof(bool));
            var newMinPeakWidthColumn = processingMethodTable.AddColumn("SMARTDETECTION_MINIMUM_PEAK_WIDTH", typeof(double));
            var newConsiderVoidPeakColumn = processingMethodTable.AddColumn("SMARTDETECTION_CONSIDER_VOID_PEAK", typeof(double));
            var newNoiseStartTimeColumn = processingMethodTable.AddColumn("SMARTDETECTION_BASELINE_NOISE_START_TIME", typeof(double));
            var newNoiseEndTimeColumn = processingMethodTable.AddColumn("SMARTDETECTION_BASELINE_NOISE_END_TIME", typeof(double));
            var newNoiseAutoColumn = processingMethodTable.AddColumn("SMARTDETECTION_BASELINE_NOISE_AUTO_RANGE", typeof(bool));
            // Pairs are matched purely by which variables are passed, old first and new second, in
            // the same order the columns were declared; swapping arguments or mixing variables
            // here would send one setting's values into another column.
            CopyColumn(oldSearchAllSpecLibsColumn, newSearchAllSpecLibsColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldRestrictWavelenColumn, newRestrictWavelenColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldMinPeakWidthColumn, newMinPeakWidthColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldConsiderVoidPeakColumn, newConsiderVoidPeakColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldNoiseStartTimeColumn, newNoiseStartTimeColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldNoiseEndTimeColumn, newNoiseEndTimeColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldNoiseAutoColumn, newNoiseAutoColumn, smartMethodsSchema.DataSetName);

            var sequenceTable = smartMethodsSchema.AddTable("CJ_SEQUENCE_DEFINITION");
            // Old and new layout columns are declared with identical extra arguments (false, 255),
            // so both sides of the copy are described as the same string column and only the name
            // differs.
            var oldLayoutColumn = sequenceTable.AddColumn("PREFERRED_DATA_PRESENT_LAYOUT", typeof(string), false, 255);
            var newLayoutColumn = sequenceTable.AddColumn("PREFERRED_DATA_PRESENTATION_LAYOUT", typeof(string), false, 255);
            CopyColumn(oldLayoutColumn, newLayoutColumn, smartMethodsSchema.DataSetName);

            // The same pattern repeats for nine CJ_COMPONENT columns, mixing int, bool and double
            // types; each int goes to an int, each bool to a bool and each double to a double.
            var componentTable = smartMethodsSchema.AddTable("CJ_COMPONENT");
            var oldNumberOfSamplesColumn = componentTable.AddColumn("NUMBER_OF_SAMPLES_FOR_AVG_VAL", typeof(int));
            var oldCriterionColumn = componentTable.AddColumn("REFSPEC_CRITERION", typeof(int));
            var oldRestrictWavelenRangeColumn = componentTable.AddColumn("REFSPEC_RESTRICT_WAVELEN_RNG", typeof(bool));
            var oldDerivativeColumn = componentTable.AddColumn("REFSPEC_DERIVATIVE", typeof(int));
            var oldMinColumn = componentTable.AddColumn("REFSPEC_WAVELENGTH_RANGE_MIN", typeof(double));
            var oldMaxColumn = componentTable.AddColumn("REFSPEC_WAVELENGTH_RANGE_MAX", typeof(double));
            var oldThresholdColumn = componentTable.AddColumn("REFSPEC_THRESHOLD", typeof(double));
            var oldRelExtremaColumn = componentTable.AddColumn("REFSPEC_RELATIVE_EXTREMA", typeof(double));
            var oldMaxDeviationColumn = componentTable.AddColumn("REFSPEC_MAXIMUM_DEVIATION", typeof(double));
            var newNumberOfSamplesColumn = componentTable.AddColumn("NUMBER_OF_SAMPLES_FOR_AVERAGE_VALUE", typeof(int));
            var newCriterionColumn = componentTable.AddColumn("REFERENCESPECTRUM_CRITERION", typeof(int));
            var newRestrictWavelenRangeColumn = componentTable.AddColumn("REFERENCESPECTRUM_RESTRICT_WAVELENGTH_RANGE", typeof(bool));
            var newDerivativeColumn = componentTable.AddColumn("REFERENCESPECTRUM_DERIVATIVE", typeof(int));
            var newMinColumn = componentTable.AddColumn("REFERENCESPECTRUM_WAVELENGTH_RANGE_MIN", typeof(double));
            var newMaxColumn = componentTable.AddColumn("REFERENCESPECTRUM_WAVELENGTH_RANGE_MAX", typeof(double));
            var newThresholdColumn = componentTable.AddColumn("REFERENCESPECTRUM_THRESHOLD", typeof(double));
            var newRelExtremaColumn = componentTable.AddColumn("REFERENCESPECTRUM_RELATIVE_EXTREMA", typeof(double));
            var newMaxDeviationColumn = componentTable.AddColumn("REFERENCESPECTRUM_MAXIMUM_DEVIATION", typeof(double));
            // Nine CopyColumn calls, one per declared pair; adding a column pair above without a
            // matching call here would leave the new column without copied values.
            CopyColumn(oldNumberOfSamplesColumn, newNumberOfSamplesColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldCriterionColumn, newCriterionColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldRestrictWavelenRangeColumn, newRestrictWavelenRangeColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldDerivativeColumn, newDerivativeColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldMinColumn, newMinColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldMaxColumn, newMaxColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldThresholdColumn, newThresholdColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldRelExtremaColumn, newRelExtremaColumn, smartMethodsSchema.DataSetName);
            CopyColumn(oldMaxDeviationColumn, newMaxDeviationColumn, smartMethodsSchema.DataSetName);
        }
        /// <summary>
        /// Adds DESIGNATED_SIGNATURE_STATES to CJ_SEQUENCE and CJ_SEQUENCE_DEFINITION and fills
        /// both from existing data, then creates CJ_ELECTRONIC_SIGNATURE with its primary key and
        /// four foreign keys. The sequence block must run first because the definition block reads
        /// the values the sequence block just wrote.
        /// </summary>
        private void Upgrade_7_1_0_634__7_1_0_657()
        {
            var schema = new DataSet("Upgrade_7_1_0_634__7_1_0_657");

            // Version 7.2 release candidate schema
            // + Add column CJ_SEQUENCE.DESIGNATED_SIGNATURE_STATES
            var sequenceTable = schema.AddTable("CJ_SEQUENCE");
            var sequenceDesignatedSignatureStatesColumn = sequenceTable.AddColumn("DESIGNATED_SIGNATURE_STATES", typeof(int));

            // + Add column CJ_SEQUENCE_DEFINITION.DESIGNATED_SIGNATURE_STATES
            var sequenceDefinitionTable = schema.AddTable("CJ_SEQUENCE_DEFINITION");
            var sequenceDefinitionDesignatedSignatureStatesColumn = sequenceDefinitionTable.AddColumn("DESIGNATED_SIGNATURE_STATES", typeof(int));

            // + Add column CT_TRANSACTION.TRANSACTION_NO
            // Old schema does not have this column
            var transactionTable = schema.AddTable("CT_TRANSACTION");
            // TRANSACTION_NO and VERSION_ID are declared only so the foreign keys below have a
            // parent side; no command in this method adds either column to its table.
            var transactionNoColumn = transactionTable.AddColumn("TRANSACTION_NO", typeof(long));

            // + Add column CJ_VERSION.VERSION_ID
            // Old schema does not have this column
            var versionTable = schema.AddTable("CJ_VERSION");
            var versionIdColumn = versionTable.AddColumn("VERSION_ID", typeof(Guid));
            // Making VERSION_ID the primary key lets versionTable.PrimaryKey serve as the parent
            // columns of FK_SIGNATURE_VERSION.
            versionTable.SetPrimaryKey(versionIdColumn);

            // + Add table CJ_ELECTRONIC_SIGNATURE
            var electronicSignatureTable = schema.AddTable("CJ_ELECTRONIC_SIGNATURE");
            var electronicSignatureItemVersionIdColumn = electronicSignatureTable.AddColumn("ITEM_VERSION_ID", typeof(Guid));
            electronicSignatureTable.AddColumn("SIGNATURE_STATUS", typeof(int));
            // Each of the three transaction-number columns later gets its own foreign key to
            // CT_TRANSACTION.TRANSACTION_NO, so one signature row can point to up to three
            // transactions.
            var electronicSignatureSubmitTxnNoColumn = electronicSignatureTable.AddColumn("SUBMIT_TXN_NO", typeof(long), true);
            var electronicSignatureReviewTxnNoColumn = electronicSignatureTable.AddColumn("REVIEW_TXN_NO", typeof(long), true);
            var electronicSignatureApproveTxnNoColumn = electronicSignatureTable.AddColumn("APPROVE_TXN_NO", typeof(long), true);
            electronicSignatureTable.AddColumn("SIGNED_HASH", typeof(byte[]), true);
            // ITEM_VERSION_ID alone is the key, so the table holds at most one signature row per
            // item version.
            electronicSignatureTable.SetPrimaryKey(electronicSignatureItemVersionIdColumn);

            // Links the signature key to CJ_VERSION's key; this overload takes no Rule argument,
            // unlike the three transaction keys below.
            var electronicSignatureToVersionForeignKey = electronicSignatureTable.AddForeignKey(
                "FK_SIGNATURE_VERSION",
                versionTable.PrimaryKey,
                electronicSignatureTable.PrimaryKey);

            // Rule.None is passed explicitly for each transaction foreign key; the key's command
            // text is only produced and run when the table itself is created further down.
            var electronicSignatureSubmitForeignKey = electronicSignatureTable.AddForeignKey(
                "FK_SIGNATURE_SUBMIT_TXNNO",
                Rule.None,
                transactionNoColumn,
                electronicSignatureSubmitTxnNoColumn);

            var electronicSignatureReviewForeignKey = electronicSignatureTable.AddForeignKey(
                "FK_SIGNATURE_REVIEW_TXNNO",
                Rule.None,
                transactionNoColumn,
                electronicSignatureReviewTxnNoColumn);

            var electronicSignatureApproveForeignKey = electronicSignatureTable.AddForeignKey(
                "FK_SIGNATURE_APPROVE_TXNNO",
                Rule.None,
                transactionNoColumn,
                electronicSignatureApproveTxnNoColumn);

            // When the column already exists, both the add and the data copy are skipped, so a
            // repeated run does not recopy STATUS values over ones already in place.
            if (ColumnExists(sequenceTable.TableName, sequenceDesignatedSignatureStatesColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    sequenceTable.TableName,
                    sequenceDesignatedSignatureStatesColumn.ColumnName);
            }
            else
            {
                // Adding the column and copying data share one SaveExecute delegate; the column
                // has to exist before the per-row updates inside the reader can run.
                SaveExecute(() =>
                {
                    // 0 = Default
                    AddColumnTo(sequenceTable, sequenceDesignatedSignatureStatesColumn);

                    // Only sequences with a nonzero STATUS that also join to CT_ITEM_MODIFICATION
                    // are returned; a sequence with several modification rows comes back once per
                    // row and gets the same update each time, while sequences without such rows
                    // keep the column's initial value.
                    var oldString = String.Format("select SEQ.ID, SEQ.STATUS from CJ_SEQUENCE SEQ, CT_ITEM_MODIFICATION MOD where SEQ.ID = MOD.ITEM_ID and SEQ.STATUS <> {0}", 0);

                    ExecuteReader(oldString, delegate (IDataReader reader)
                    {
                        while (reader.Read())
                        {
                            // The unboxing casts require the provider to return a Guid and an int;
                            // any other runtime type throws InvalidCastException and ends the
                            // delegate.
                            var id = (Guid)reader["ID"];
                            var status = (int)reader["STATUS"];
                            // Example: a row with STATUS 3 and ID {a guid} yields "update
                            // CJ_SEQUENCE set DESIGNATED_SIGNATURE_STATES = 3 where ID =
                            // '<guid>'", the ID formatted with "D" as 32 hex digits in hyphenated
                            // groups.
                            var newString = String.Format(
                                "update CJ_SEQUENCE set DESIGNATED_SIGNATURE_STATES = {0} where ID = '{1}'",
                                status,
                                id.ToString("D"));
                            // Each row is updated by its own command, issued while the reader from
                            // ExecuteReader is still being iterated.
                            SaveExecute(newString);
                        }
                    });
                });
            }

            // Checked independently of the sequence column, so a database where only one of the
            // two columns exists still gets the other one.
            if (ColumnExists(sequenceDefinitionTable.TableName, sequenceDefinitionDesignatedSignatureStatesColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    sequenceDefinitionTable.TableName,
                    sequenceDefinitionDesignatedSignatureStatesColumn.ColumnName);
            }
            else
            {
                SaveExecute(() =>
                {
                    // 0 = None
                    AddColumnTo(sequenceDefinitionTable, sequenceDefinitionDesignatedSignatureStatesColumn);

                    // Migrate the definition designated states from Sequences.
                    var oldString = String.Format("select ID, DESIGNATED_SIGNATURE_STATES from CJ_SEQUENCE where DESIGNATED_SIGNATURE_STATES <> {0}", 0);

                    // Reads the CJ_SEQUENCE column filled above (or already present before this
                    // run) and skips rows holding 0, so definitions for such sequences keep the
                    // new column's initial value.
                    ExecuteReader(oldString, delegate (IDataReader reader)
                    {
                        while (reader.Read())
                        {
                            var id = (Guid)reader["ID"];
                            var flags = (int)reader["DESIGNATED_SIGNATURE_STATES"];
                            // Matches on CJ_SEQUENCE_DEFINITION.ITEM_ID equal to the sequence ID;
                            // for example, flags 5 for a sequence sets 5 on every definition row
                            // whose ITEM_ID is that sequence's ID.
                            var newString = String.Format(
                                "update CJ_SEQUENCE_DEFINITION set DESIGNATED_SIGNATURE_STATES = {0} where ITEM_ID = '{1}'",
                                flags,
                                id.ToString("D"));
                            SaveExecute(newString);
                        }
                    });
                });
            }

            // Add table CJ_ELECTRONIC_SIGNATURE
            if (!TableExists(electronicSignatureTable.TableName))
            {
                // Order is required: the table must exist before its primary key, and the primary
                // key must exist before FK_SIGNATURE_VERSION can refer to this table's key
                // columns.
                SaveExecute(CreateTableCommandText(electronicSignatureTable));
                SaveExecute(AddPrimaryKeyCommandText(electronicSignatureTable));

                // All four foreign keys are only added together with a new table; if the table
                // already exists, none of its keys are checked or added.
                SaveExecute(AddForeignKeyCommandText(electronicSignatureToVersionForeignKey));
                SaveExecute(AddForeignKeyCommandText(electronicSignatureSubmitForeignKey));
                SaveExecute(AddForeignKeyCommandText(electronicSignatureReviewForeignKey));
                SaveExecute(AddForeignKeyCommandText(electronicSignatureApproveForeignKey));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Table {2} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    electronicSignatureTable.TableName);
            }
        }

        /// <summary>
        /// Adds four re-direct columns to CJ_SEQUENCE, each behind its own existence check, so a
        /// database that already has some of them still receives the missing ones. The only foreign
        /// key, FK_SEQUENCE_REDIRECT_USER, is tied to adding REDIRECT_USER.
        /// </summary>
        private void Upgrade_7_1_0_657__7_1_0_686()
        {
            var schema = new DataSet("Upgrade_7_1_0_657__7_1_0_686");

            // + Add column CT_IDENTITY.IDENTITY_ID
            var identityTable = schema.AddTable("CT_IDENTITY");
            // IDENTITY_ID is declared only as the parent column of the foreign key below; this
            // method never adds it to CT_IDENTITY.
            var identityIdColumn = identityTable.AddColumn("IDENTITY_ID", typeof(Guid));

            // + CJ_SEQUENCE: Add columns for re-direct
            var sequenceTable = schema.AddTable("CJ_SEQUENCE");
            var sequenceRedirectUrlColumn = sequenceTable.AddColumn("REDIRECT_URL", typeof(string), false, 255);
            var sequenceOriginalUrlColumn = sequenceTable.AddColumn("ORIGINAL_URL", typeof(string), false, 255);
            var sequenceRedirectUserColumn = sequenceTable.AddColumn("REDIRECT_USER", typeof(Guid), true);
            // ORIGINAL_DATAVAULT_INFO is declared with the flag argument but no length, unlike the
            // two URL columns with their 255 limit.
            var sequenceOriginalDataVaultInfoColumn = sequenceTable.AddColumn("ORIGINAL_DATAVAULT_INFO", typeof(string), false);

            var sequenceToIdentityForeignKey = sequenceTable.AddForeignKey(
                "FK_SEQUENCE_REDIRECT_USER",
                identityIdColumn,
                sequenceRedirectUserColumn);

            if (ColumnExists(sequenceTable.TableName, sequenceRedirectUrlColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    sequenceTable.TableName,
                    sequenceRedirectUrlColumn.ColumnName);
            }
            else
            {
                SaveExecute(() =>
                    AddColumnTo(sequenceTable, sequenceRedirectUrlColumn));
            }

            if (ColumnExists(sequenceTable.TableName, sequenceOriginalUrlColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    sequenceTable.TableName,
                    sequenceOriginalUrlColumn.ColumnName);
            }
            else
            {
                SaveExecute(() =>
                    AddColumnTo(sequenceTable, sequenceOriginalUrlColumn));
            }

            if (ColumnExists(sequenceTable.TableName, sequenceRedirectUserColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    sequenceTable.TableName,
                    sequenceRedirectUserColumn.ColumnName);
            }
            else
            {
                // The column is added inside a SaveExecute delegate, and the foreign key runs as a
                // separate command after it, since the key needs the column to exist.
                SaveExecute(() =>
                    AddColumnTo(sequenceTable, sequenceRedirectUserColumn));
                // The key is created only when REDIRECT_USER is newly added; if the column already
                // existed, the key is neither checked nor added.
                SaveExecute(AddForeignKeyCommandText(sequenceToIdentityForeignKey));
            }

            if (ColumnExists(sequenceTable.TableName, sequenceOriginalDataVaultInfoColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    sequenceTable.TableName,
                    sequenceOriginalDataVaultInfoColumn.ColumnName);
            }
            else
            {
                SaveExecute(() =>
                    AddColumnTo(sequenceTable, sequenceOriginalDataVaultInfoColumn));
            }
        }

        /// <summary>
        /// Inserts the SystemSuitabilityTest entry into DatabaseSchema.ItemTypeTable when no row
        /// with its type value is present, and logs a warning when AddIfNotPresent reports that
        /// nothing was added.
        /// </summary>
        private void Upgrade_7_1_0_686__7_1_0_753()
        {
            // The row's name is the simple Type.Name of the known type's interface, without
            // namespace, taken from ItemTypeCollection.KnownTypes.
            var newItemType = ItemTypeCollection.KnownTypes[ItemTypeId.SystemSuitabilityTest];
            // The key is the enum member cast to Int32, so the stored type value is the enum's
            // numeric value, and the warning below prints the same number.
            var keyValues = new Dictionary<DataColumn, Object> { { DatabaseSchema.ItemTypeTypeColumn, (Int32)ItemTypeId.SystemSuitabilityTest } };
            var otherValues = new Dictionary<DataColumn, Object> { { DatabaseSchema.ItemTypeNameColumn, newItemType.InterfaceType.Name } };
            // Captured by the delegate and read after ExecuteWithTransaction returns; it stays
            // false unless AddIfNotPresent runs and returns true.
            var newRowResult = false;

            ExecuteWithTransaction(
                delegate
            {
                newRowResult = AddIfNotPresent(DatabaseSchema.ItemTypeTable, keyValues, otherValues);
            });

            // A false result covers an existing row and also any path where the delegate did not
            // set the flag, and both lead to the same warning.
            if (!newRowResult)
            {
                Log.WarnFormat(
                    "[{0}] Upgrade_7_1_0_686__7_1_0_753 Warning=\"Value '{1}' ({2}.{3}) already exists.\"",
                    ConnectionManager.ConnectionId,
                    (Int32)ItemTypeId.SystemSuitabilityTest,
                    DatabaseSchema.ItemTypeTypeColumn.Table.TableName,
                    DatabaseSchema.ItemTypeTypeColumn.ColumnName);
            }
        }

        /// <summary>
        /// Adds COPIED_ID to CJ_VERSION and two copied-id columns to CJ_CALIBRATION_SETTING,
        /// filling them by joining settings to version rows. It deletes settings whose injection
        /// copied id could not be found, then replaces the settings table's primary key and adds a
        /// unique index over the old integer ids. Each column is guarded separately, and the key
        /// rebuild happens only if at least one settings column was newly added.
        /// </summary>
        private void Upgrade_7_1_0_753__7_1_0_761()
        {
            var schema = new DataSet("Upgrade_7_1_0_753__7_1_0_761");

            // + CJ_VERSION: Add COPIED_ID, boundary version options
            var versionTable = schema.AddTable("CJ_VERSION");
            var versionCopiedIdColumn = versionTable.AddColumn("COPIED_ID", typeof(Guid));
            var versionObjectIdColumn = versionTable.AddColumn("VERSION_OBJECT_ID", typeof(Guid));
            var versionParentIdColumn = versionTable.AddColumn("PARENT_ID", typeof(Guid));
            var versionParentRelationTypeColumn = versionTable.AddColumn("PARENT_RELATION_TYPE", typeof(Int32));
            var versionLastSiblingsTxnNoColumn = versionTable.AddColumn("VERSION_LAST_SIBLINGS_TXN_NO", typeof(Int64));
            // This constraint exists only in memory until CreateUniqueIndexCommandText turns it
            // into a unique index after COPIED_ID is filled.
            var newCopiedIdUniqueConstraint = versionTable.AddUniqueConstraint(
                "IX_VERSION_COPIEDID_PARENT",
                versionCopiedIdColumn,
                versionParentIdColumn,
                versionParentRelationTypeColumn,
                versionLastSiblingsTxnNoColumn);

            // + CJ_CALIBRATION_SETTING: Add INJECTION_COPIED_ID and DISABLED_COMPONENT_COPIED_ID
            var calibrationSettingTable = schema.AddTable("CJ_CALIBRATION_SETTING");
            var calibrationSettingInjectionIdColumn = calibrationSettingTable.AddColumn("INJECTION_ID", typeof(Int32));
            var calibrationSettingInjectionCopiedIdColumn = calibrationSettingTable.AddColumn("INJECTION_COPIED_ID", typeof(Guid));
            var calibrationSettingDisabledComponentIdColumn = calibrationSettingTable.AddColumn("DISABLED_COMPONENT_ID", typeof(Int32));
            var calibrationSettingDisabledComponentCopiedIdColumn = calibrationSettingTable.AddColumn("DISABLED_COMPONENT_COPIED_ID", typeof(Guid));
            var calibrationSettingDisabledChannelColumn = calibrationSettingTable.AddColumn("DISABLED_CHANNEL", typeof(string), false, 255);
            var calibrationSettingProcessingMethodIdColumn = calibrationSettingTable.AddColumn("PROCESSING_METHOD_ID", typeof(Guid));
            // The new key is built from the two copied-id columns, the channel and the processing
            // method; it replaces the table's current key only inside the isPrimaryKeyChanged
            // block.
            calibrationSettingTable.SetPrimaryKey(calibrationSettingInjectionCopiedIdColumn, calibrationSettingDisabledComponentCopiedIdColumn, calibrationSettingDisabledChannelColumn, calibrationSettingProcessingMethodIdColumn);
            // The older integer ids keep their uniqueness through this index, created together
            // with the new primary key.
            var newCalibrationSettingUC = calibrationSettingTable.AddUniqueConstraint(
                "IX_CALIB_INJ_COMP_CHL_PM",
                calibrationSettingInjectionIdColumn,
                calibrationSettingDisabledComponentIdColumn,
                calibrationSettingDisabledChannelColumn,
                calibrationSettingProcessingMethodIdColumn);

            var emptyGuidValue = String.Format("'{0}'", Guid.Empty.ToString("D"));

            if (ColumnExists(versionTable.TableName, versionCopiedIdColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    versionTable.TableName,
                    versionCopiedIdColumn.ColumnName);
            }
            else
            {
                // The column is added, then seeded, then indexed; creating the unique index before
                // the update would have it checked against unfilled values.
                SaveExecute(() =>
                    AddColumnTo(versionTable, versionCopiedIdColumn));
                // Produces "update CJ_VERSION set COPIED_ID = VERSION_OBJECT_ID", so every
                // existing version starts with its own object id as its copied id.
                var updateStatement1 = String.Format(
                    "update {0} set {1} = {2}",
                    versionTable.TableName,
                    versionCopiedIdColumn.ColumnName,
                    versionObjectIdColumn.ColumnName);
                SaveExecute(updateStatement1);
                var newCopiedIdUniqueIndexSql = CreateUniqueIndexCommandText(newCopiedIdUniqueConstraint);
                // Creating a unique index fails if existing rows repeat the combination of
                // COPIED_ID, PARENT_ID, PARENT_RELATION_TYPE and VERSION_LAST_SIBLINGS_TXN_NO.
                SaveExecute(newCopiedIdUniqueIndexSql);
            }

            // Set by either calibration column block; if both columns are added, the key is still
            // dropped and rebuilt only once.
            var isPrimaryKeyChanged = false;
            if (ColumnExists(calibrationSettingTable.TableName, calibrationSettingInjectionCopiedIdColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    calibrationSettingTable.TableName,
                    calibrationSettingInjectionCopiedIdColumn.ColumnName);
            }
            else
            {
                // The four statements that follow run in order C, B, A1, A2. Each one only touches
                // rows whose INJECTION_COPIED_ID still holds the zero GUID they test for, so a row
                // an earlier statement filled with another id is not changed by a later one.
                SaveExecute(() =>
                    AddColumnTo(calibrationSettingTable, calibrationSettingInjectionCopiedIdColumn));

                // Evolved version C
                const string updateStatementC1 = @"update CJ_CALIBRATION_SETTING set
INJECTION_COPIED_ID = injver.COPIED_ID
from CJ_CALIBRATION_SETTING
join CJ_VERSION pmver
    on PROCESSING_METHOD_ID = pmver.VERSION_ID
    and pmver.VERSION_INVALIDATE_TXN_NO = 2524556159999999999
join CJ_PROCESSINGMETHOD pm
    on pmver.VERSION_ID = pm.ID
join CJ_VERSION seqver
    on seqver.VERSION_OBJECT_ID = pmver.PARENT_ID
    and seqver.TYPE = 4
    and seqver.VERSION_INVALIDATE_TXN_NO = 2524556159999999999
join CJ_VERSION injver
    on seqver.VERSION_OBJECT_ID = injver.PARENT_ID
    and injver.TYPE = 5
    and injver.VERSION_INVALIDATE_TXN_NO = 2524556159999999999
where injver.RELATIVE_ID = INJECTION_ID
and pm.CALIBRATION_MODE <> 0 and INJECTION_COPIED_ID = '00000000-0000-0000-0000-000000000000'";
                // For settings whose processing method has CALIBRATION_MODE other than 0, follows
                // the method version's PARENT_ID to a TYPE 4 version, then to TYPE 5 versions
                // under it with RELATIVE_ID equal to INJECTION_ID. All three version rows must
                // carry the fixed VERSION_INVALIDATE_TXN_NO value written in the statement.
                SaveExecute(updateStatementC1);

                // Evolved version B
                const string updateStatementB1 = @"update CJ_CALIBRATION_SETTING set
INJECTION_COPIED_ID = injver.COPIED_ID
from CJ_CALIBRATION_SETTING
join CJ_VERSION pmver
    on PROCESSING_METHOD_ID = pmver.VERSION_ID
join CJ_PROCESSINGMETHOD pm
    on pmver.VERSION_ID = pm.ID
join CJ_VERSION seqver
    on seqver.VERSION_OBJECT_ID = pmver.PARENT_ID
    and seqver.TYPE = 4
    and seqver.VERSION_CREATE_TXN_NO <= pmver.VERSION_CREATE_TXN_NO
    and seqver.VERSION_INVALIDATE_TXN_NO > pmver.VERSION_CREATE_TXN_NO
join CJ_VERSION injver
    on seqver.VERSION_OBJECT_ID = injver.PARENT_ID
    and injver.TYPE = 5
    and injver.VERSION_CREATE_TXN_NO <= pmver.VERSION_CREATE_TXN_NO
    and injver.VERSION_INVALIDATE_TXN_NO > pmver.VERSION_CREATE_TXN_NO
where injver.RELATIVE_ID = INJECTION_ID
and pm.CALIBRATION_MODE <> 0 and INJECTION_COPIED_ID = '00000000-0000-0000-0000-000000000000'";
                // Same path as C, but instead of the fixed invalidate value it picks versions
                // whose create/invalidate range contains the method version's create number.
                // Example: method version created at 100 matches an injection version created at
                // 90 and invalidated at 120, but not one created at 130.
                SaveExecute(updateStatementB1);

                // Evolved version A
                const string updateStatementA1 = @"update CJ_CALIBRATION_SETTING set
INJECTION_COPIED_ID = injver.COPIED_ID
from CJ_CALIBRATION_SETTING
join CJ_VERSION pmver
    on PROCESSING_METHOD_ID = pmver.VERSION_ID
    and pmver.VERSION_INVALIDATE_TXN_NO = 2524556159999999999
join CJ_PROCESSINGMETHOD pm
    on pmver.VERSION_ID = pm.ID
join CJ_VERSION injver
    on pmver.VERSION_OBJECT_ID = injver.PARENT_ID
    and injver.VERSION_INVALIDATE_TXN_NO = 2524556159999999999
    and injver.TYPE = 5
where injver.RELATIVE_ID = INJECTION_ID
and pm.CALIBRATION_MODE = 0 and INJECTION_COPIED_ID = '00000000-0000-0000-0000-000000000000'";
                // For CALIBRATION_MODE 0 there is no TYPE 4 step: TYPE 5 versions are looked up
                // directly under the processing method's VERSION_OBJECT_ID, using the fixed
                // invalidate value.
                SaveExecute(updateStatementA1);

                const string updateStatementA2 = @"update CJ_CALIBRATION_SETTING set
INJECTION_COPIED_ID = injver.COPIED_ID
from CJ_CALIBRATION_SETTING
join CJ_VERSION pmver
    on PROCESSING_METHOD_ID = pmver.VERSION_ID
join CJ_PROCESSINGMETHOD pm
    on pmver.VERSION_ID = pm.ID
join CJ_VERSION injver
    on pmver.VERSION_OBJECT_ID = injver.PARENT_ID
    and injver.VERSION_CREATE_TXN_NO <= pmver.VERSION_CREATE_TXN_NO
    and injver.VERSION_INVALIDATE_TXN_NO > pmver.VERSION_CREATE_TXN_NO
    and injver.TYPE = 5
where injver.RELATIVE_ID = INJECTION_ID
and pm.CALIBRATION_MODE = 0 and INJECTION_COPIED_ID = '00000000-0000-0000-0000-000000000000'";
                // Range-based fallback for CALIBRATION_MODE 0, applying the same create/invalidate
                // test as B to rows A1 left unset.
                SaveExecute(updateStatementA2);

                //delete CJ_CALIBRATION_SETTING with no copied id
                const string updateStatementA3 = @"delete from CJ_CALIBRATION_SETTING where INJECTION_COPIED_ID = '00000000-0000-0000-0000-000000000000'";
                // Every setting none of the four statements could resolve is removed, so all
                // remaining rows carry a matched injection copied id when the primary key that
                // includes this column is built.
                SaveExecute(updateStatementA3);

                isPrimaryKeyChanged = true;
            }

            if (ColumnExists(calibrationSettingTable.TableName, calibrationSettingDisabledComponentCopiedIdColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    calibrationSettingTable.TableName,
                    calibrationSettingDisabledComponentCopiedIdColumn.ColumnName);
            }
            else
            {
                // Added and filled independently of the injection column; the copy uses the same
                // range test as B and A2, with TYPE 9 versions under the processing method's
                // object.
                SaveExecute(() =>
                    AddColumnTo(calibrationSettingTable, calibrationSettingDisabledComponentCopiedIdColumn));

                // Only rows with a nonzero DISABLED_COMPONENT_ID are filled; example: id 7 takes
                // COPIED_ID from the TYPE 9 version whose RELATIVE_ID is 7. Rows with 0 keep their
                // initial value and, unlike unmatched injections, are not deleted.
                const string updateStatement6 = @"update CJ_CALIBRATION_SETTING set
DISABLED_COMPONENT_COPIED_ID = compver.COPIED_ID
from CJ_CALIBRATION_SETTING
join CJ_VERSION pmver
    on PROCESSING_METHOD_ID = pmver.VERSION_ID
join CJ_VERSION compver
    on pmver.VERSION_OBJECT_ID = compver.PARENT_ID
    and compver.VERSION_CREATE_TXN_NO <= pmver.VERSION_CREATE_TXN_NO
    and compver.VERSION_INVALIDATE_TXN_NO > pmver.VERSION_CREATE_TXN_NO
    and compver.TYPE = 9
where DISABLED_COMPONENT_ID <> 0 and DISABLED_COMPONENT_COPIED_ID = '00000000-0000-0000-0000-000000000000'
and compver.RELATIVE_ID = DISABLED_COMPONENT_ID";
                SaveExecute(updateStatement6);

                isPrimaryKeyChanged = true;
            }

            // Command texts are built first, then run in order: drop the old key, add the
            // four-column key, add the unique index; adding the new key before the drop would
            // leave the table with two primary keys, which SQL does not allow.
            if (isPrimaryKeyChanged)
            {
                var dropPrimaryKeyCommandText = DropPrimaryKeyCommandText(calibrationSettingTable.TableName);
                var addPrimaryKeyCommandText = AddPrimaryKeyCommandText(calibrationSettingTable);
                var newCalibrationSettingUniqueIndexSql = CreateUniqueIndexCommandText(newCalibrationSettingUC);
                SaveExecute(dropPrimaryKeyCommandText);
                SaveExecute(addPrimaryKeyCommandText);
                SaveExecute(newCalibrationSettingUniqueIndexSql);
            }
        }

        /// <summary>
        /// Adds DATA_HASH and ITEM_HASH to CJ_VERSION and VERSION_HASH to CJ_LOGICAL_VERSION as
        /// byte[] columns with the flag argument set to true. Each column has its own existence
        /// check and warning, and no hash values are computed or written here.
        /// </summary>
        private void Upgrade_7_1_0_761__7_1_0_780()
        {
            var schema = new DataSet("Upgrade_7_1_0_761__7_1_0_780");

            var versionTable = schema.AddTable("CJ_VERSION");
            var versionDataHashColumn = versionTable.AddColumn("DATA_HASH", typeof(byte[]), true);
            var versionItemHashColumn = versionTable.AddColumn("ITEM_HASH", typeof(byte[]), true);

            var logicalVersionTable = schema.AddTable("CJ_LOGICAL_VERSION");
            var logicalVersionHashColumn = logicalVersionTable.AddColumn("VERSION_HASH", typeof(byte[]), true);

            if (ColumnExists(versionTable.TableName, versionDataHashColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    versionTable.TableName,
                    versionDataHashColumn.ColumnName);
            }
            else
            {
                // Each add runs in its own SaveExecute delegate, so one column already being
                // present does not stop the other two from being added.
                SaveExecute(() => { AddColumnTo(versionTable, versionDataHashColumn); });
            }

            if (ColumnExists(versionTable.TableName, versionItemHashColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    versionTable.TableName,
                    versionItemHashColumn.ColumnName);
            }
            else
            {
                SaveExecute(() => { AddColumnTo(versionTable, versionItemHashColumn); });
            }

            if (ColumnExists(logicalVersionTable.TableName, logicalVersionHashColumn.ColumnName))
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} already exists.\"",
                    ConnectionManager.ConnectionId,
                    schema.DataSetName,
                    logicalVersionTable.TableName,
                    logicalVersionHashColumn.ColumnName);
            }
            else
            {
                SaveExecute(() => { AddColumnTo(logicalVersionTable, logicalVersionHashColumn); });
            }
        }
    }
}
