/*
 * Upgrades a database schema step by step: each step builds an in-memory DataSet that only
 * describes table and column names, feeds those descriptions to command-text builders, and runs
 * the resulting SQL. Every change is guarded by a ColumnExists or TableExists check, and a warning
 * naming the step is logged when the check fails, so a rerun passes over work that is already
 * done. The 550→551 step moves per-item title, comment or description columns into
 * CJ_VERSION.COMMENT, and the 551→554 step adds a time-zone offset for sample inject times. Two
 * methods chain the steps in ascending version order, and the 560→632 step creates the electronic
 * report tables and registers their item types.
 */
namespace Mivotor.Chromeleon.Data.Server
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Transactions;

    using Mivotor.Chromeleon.Data.Common;


    internal partial class SchemaManager
    {
        /// <summary>
        /// For each of nine item tables, copies one text column into CJ_VERSION.COMMENT for the
        /// version rows of that item's type, then drops the source column. This works only because
        /// CJ_VERSION.COMMENT is added or confirmed first.
        /// </summary>
        private void Upgrade_7_1_0_550__7_1_0_551()
        {
            // No rows are ever loaded into this DataSet. It only gives names to the builders, and
            // its name labels every warning this step logs.
            var dataSet = new DataSet("Upgrade_7_1_0_550__7_1_0_551");

            // VERSION_ID and TYPE are the only CJ_VERSION columns the copies need. VERSION_ID is
            // matched against each item table's ID, and TYPE limits each copy to one kind of item.
            var versionDataTable = dataSet.AddTable("CJ_VERSION");
            var versionIdColumn = versionDataTable.AddColumn("VERSION_ID", typeof(Guid));
            var versionTypeColumn = versionDataTable.AddColumn("TYPE", typeof(int));
            var versionCommentColumn = versionDataTable.AddColumn("COMMENT", typeof(string), false, 255);
            // If the column is already there, the step only warns and goes on, so the copies below
            // still target the existing COMMENT column.
            if (!this.ColumnExists(versionDataTable.TableName, versionCommentColumn.ColumnName))
            {
                this.SaveExecute(
                    () =>
                    this.Execute(this.AddColumnCommandText(versionDataTable.TableName, versionCommentColumn.ColumnName))
                    );
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", this.ConnectionManager.ConnectionId, dataSet.DataSetName, versionDataTable.TableName, versionCommentColumn.ColumnName);
            }

            // The CJ_SEQUENCE block sets the pattern that every later block repeats with a
            // different table, source column and item type.
            var sequenceDataTable = dataSet.AddTable("CJ_SEQUENCE");
            var sequeceIdColumn = sequenceDataTable.AddColumn("ID", typeof(Guid));
            var sequenceTitleColumn = sequenceDataTable.AddColumn("TITLE", typeof(string), false, 255);
            // Expands to "UPDATE CJ_VERSION SET COMMENT = (SELECT TITLE FROM CJ_SEQUENCE WHERE
            // CJ_SEQUENCE.ID = CJ_VERSION.VERSION_ID) WHERE TYPE = n", where n is the integer
            // value of ItemTypeId.Sequence. InvariantCulture keeps that number free of
            // culture-specific formatting.
            string updateSequenceText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, sequenceTitleColumn.ColumnName, sequenceDataTable.TableName,
                sequeceIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.Sequence);
            // The copy is guarded by the source column and not the target, because the drop below
            // removes that column. On a rerun both the copy and the drop are then skipped, instead
            // of failing on a column that no longer exists.
            if (this.ColumnExists(sequenceDataTable.TableName, sequenceTitleColumn.ColumnName))
            {
                // The copy must run before the drop, or the values would be lost. A matching
                // CJ_VERSION row with no CJ_SEQUENCE row of the same ID gets NULL, since an empty
                // scalar subquery yields NULL.
                this.SaveExecute(updateSequenceText);
                this.SaveExecute(this.DropColumnCommandText(sequenceDataTable.TableName, sequenceTitleColumn.ColumnName));
            }
            else
            {
                // A missing source column is only logged, so the remaining tables are still
                // migrated.
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    sequenceDataTable.TableName,
                    sequenceTitleColumn.ColumnName);
            }

            // Same copy-then-drop pattern, but the source column here is CJ_SAMPLE.COMMENT,
            // filtered by the Injection item type.
            var sampleDataTable = dataSet.AddTable("CJ_SAMPLE");
            var sampleIdColumn = sampleDataTable.AddColumn("ID", typeof(Guid));
            var sampleCommentColumn = sampleDataTable.AddColumn("COMMENT", typeof(string), false, 255);
            string updateSampleText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, sampleCommentColumn.ColumnName, sampleDataTable.TableName,
                sampleIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.Injection);
            if (this.ColumnExists(sampleDataTable.TableName, sampleCommentColumn.ColumnName))
            {
                this.SaveExecute(updateSampleText);
                this.SaveExecute(this.DropColumnCommandText(sampleDataTable.TableName, sampleCommentColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    sampleDataTable.TableName,
                    sampleCommentColumn.ColumnName);
            }

            // Same pattern for CJ_PROCESSINGMETHOD.TITLE, limited to version rows of the
            // ProcessingMethod type.
            var processingMethodDataTable = dataSet.AddTable("CJ_PROCESSINGMETHOD");
            var processingMethodIdColumn = processingMethodDataTable.AddColumn("ID", typeof(Guid));
            var processingMethodTitleColumn = processingMethodDataTable.AddColumn("TITLE", typeof(string), false, 255);
            string updateProcessingMethodText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, processingMethodTitleColumn.ColumnName, processingMethodDataTable.TableName,
                processingMethodIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.ProcessingMethod);
            if (this.ColumnExists(processingMethodDataTable.TableName, processingMethodTitleColumn.ColumnName))
            {
                this.SaveExecute(updateProcessingMethodText);
                this.SaveExecute(this.DropColumnCommandText(processingMethodDataTable.TableName, processingMethodTitleColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    processingMethodDataTable.TableName,
                    processingMethodTitleColumn.ColumnName);
            }

            // Same pattern for CJ_INSTRUMENTMETHOD.TITLE, limited to the InstrumentMethod type.
            var instrumentMethodDataTable = dataSet.AddTable("CJ_INSTRUMENTMETHOD");
            var instrumentMethodIdColumn = instrumentMethodDataTable.AddColumn("ID", typeof(Guid));
            var instrumentMethodTitleColumn = instrumentMethodDataTable.AddColumn("TITLE", typeof(string), false, 255);
            string updateInstrumentMethodText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, instrumentMethodTitleColumn.ColumnName, instrumentMethodDataTable.TableName,
                instrumentMethodIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.InstrumentMethod);
            if (this.ColumnExists(instrumentMethodDataTable.TableName, instrumentMethodTitleColumn.ColumnName))
            {
                this.SaveExecute(updateInstrumentMethodText);
                this.SaveExecute(this.DropColumnCommandText(instrumentMethodDataTable.TableName, instrumentMethodTitleColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    instrumentMethodDataTable.TableName,
                    instrumentMethodTitleColumn.ColumnName);
            }

            // Same pattern for the table named CJ_SPECTRALIBRARY, limited to the SpectraLibrary
            // type.
            var spectralLibraryDataTable = dataSet.AddTable("CJ_SPECTRALIBRARY");
            var spectralLibraryIdColumn = spectralLibraryDataTable.AddColumn("ID", typeof(Guid));
            var spectralLibraryTitleColumn = spectralLibraryDataTable.AddColumn("TITLE", typeof(string), false, 255);
            string updateSpectralLibraryText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, spectralLibraryTitleColumn.ColumnName, spectralLibraryDataTable.TableName,
                spectralLibraryIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.SpectraLibrary);
            if (this.ColumnExists(spectralLibraryDataTable.TableName, spectralLibraryTitleColumn.ColumnName))
            {
                this.SaveExecute(updateSpectralLibraryText);
                this.SaveExecute(this.DropColumnCommandText(spectralLibraryDataTable.TableName, spectralLibraryTitleColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    spectralLibraryDataTable.TableName,
                    spectralLibraryTitleColumn.ColumnName);
            }

            var spectrumDataTable = dataSet.AddTable("CJ_SPECTRUM");
            var spectrumIdColumn = spectrumDataTable.AddColumn("ID", typeof(Guid));
            var spectrumCommentColumn = spectrumDataTable.AddColumn("COMMENT", typeof(string), false, 255);
            // This text uses IN with two values, because CJ_SPECTRUM rows serve both the
            // ReferenceSpectrum and LibrarySpectrum version types. Both kinds therefore receive
            // CJ_SPECTRUM.COMMENT in one statement, before that column is dropped.
            string updateSpectrumText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} in ({7}, {8})",
                versionDataTable.TableName, versionCommentColumn.ColumnName, spectrumCommentColumn.ColumnName, spectrumDataTable.TableName,
                spectrumIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.ReferenceSpectrum, (int)ItemTypeId.LibrarySpectrum);
            if (this.ColumnExists(spectrumDataTable.TableName, spectrumCommentColumn.ColumnName))
            {
                this.SaveExecute(updateSpectrumText);
                this.SaveExecute(this.DropColumnCommandText(spectrumDataTable.TableName, spectrumCommentColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    spectrumDataTable.TableName,
                    spectrumCommentColumn.ColumnName);
            }

            // Here the source is a DESCRIPTION column instead of TITLE or COMMENT, but it still
            // lands in CJ_VERSION.COMMENT.
            var procedureDataTable = dataSet.AddTable("CJ_PROCEDURE");
            var procedureIdColumn = procedureDataTable.AddColumn("ID", typeof(Guid));
            var procedureDescriptionColumn = procedureDataTable.AddColumn("DESCRIPTION", typeof(string), false, 255);
            string updateProcedureText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, procedureDescriptionColumn.ColumnName, procedureDataTable.TableName,
                procedureIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.Procedure);
            if (this.ColumnExists(procedureDataTable.TableName, procedureDescriptionColumn.ColumnName))
            {
                this.SaveExecute(updateProcedureText);
                this.SaveExecute(this.DropColumnCommandText(procedureDataTable.TableName, procedureDescriptionColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    procedureDataTable.TableName,
                    procedureDescriptionColumn.ColumnName);
            }

            // Same DESCRIPTION-based copy for CJ_SEQUENCE_DEFINITION, limited to the
            // SequenceDefinition type.
            var sequenceDefinitionDataTable = dataSet.AddTable("CJ_SEQUENCE_DEFINITION");
            var sequenceDefinitionIdColumn = sequenceDefinitionDataTable.AddColumn("ID", typeof(Guid));
            var sequenceDefinitionDescriptionColumn = sequenceDefinitionDataTable.AddColumn("DESCRIPTION", typeof(string), false, 255);
            string updateSequenceDefinitionText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} = {7}",
                versionDataTable.TableName, versionCommentColumn.ColumnName, sequenceDefinitionDescriptionColumn.ColumnName, sequenceDefinitionDataTable.TableName,
                sequenceDefinitionIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.SequenceDefinition);
            if (this.ColumnExists(sequenceDefinitionDataTable.TableName, sequenceDefinitionDescriptionColumn.ColumnName))
            {
                this.SaveExecute(updateSequenceDefinitionText);
                this.SaveExecute(this.DropColumnCommandText(sequenceDefinitionDataTable.TableName, sequenceDefinitionDescriptionColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    sequenceDefinitionDataTable.TableName,
                    sequenceDefinitionDescriptionColumn.ColumnName);
            }

            var peakIdentificationDataTable = dataSet.AddTable("CJ_PEAKIDENTIFICATION");
            var peakIdentificationIdColumn = peakIdentificationDataTable.AddColumn("ID", typeof(Guid));
            var peakIdentificationCommentColumn = peakIdentificationDataTable.AddColumn("COMMENT", typeof(string), false, 255);
            // Like the spectrum block, two types share one table: Component and
            // UnidentifiedPeakGroup versions both read CJ_PEAKIDENTIFICATION.COMMENT.
            string updatePeakIdentificationText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = (SELECT {2} FROM {3} WHERE {3}.{4} = {0}.{5}) WHERE {6} in ({7}, {8})",
                versionDataTable.TableName, versionCommentColumn.ColumnName, peakIdentificationCommentColumn.ColumnName, peakIdentificationDataTable.TableName,
                peakIdentificationIdColumn.ColumnName, versionIdColumn.ColumnName, versionTypeColumn.ColumnName, (int)ItemTypeId.Component, (int)ItemTypeId.UnidentifiedPeakGroup);
            // This is the last copy-and-drop. After it, none of the nine source columns remain on
            // any table where they existed.
            if (this.ColumnExists(peakIdentificationDataTable.TableName, peakIdentificationCommentColumn.ColumnName))
            {
                this.SaveExecute(updatePeakIdentificationText);
                this.SaveExecute(this.DropColumnCommandText(peakIdentificationDataTable.TableName, peakIdentificationCommentColumn.ColumnName));
            }
            else
            {
                Log.WarnFormat(
                    "[{0}] {1} Warning=\"Column {2}.{3} does not exist.\"",
                    this.ConnectionManager.ConnectionId,
                    dataSet.DataSetName,
                    peakIdentificationDataTable.TableName,
                    peakIdentificationCommentColumn.ColumnName);
            }
        }

        /// <summary>
        /// Adds INJECT_TIME_TIMEZONEOFFSET to CJ_SAMPLE and fills it for samples that already carry
        /// an inject time.
        /// </summary>
        private void Upgrade_7_1_0_551__7_1_0_554()
        {
            var dataSet = new DataSet("Upgrade_7_1_0_551__7_1_0_554");

            var sampleDataTable = dataSet.AddTable("CJ_SAMPLE");
            // INJECT_TIME is described here only so its name can appear in the WHERE clause below.
            // This step never changes that column.
            var sampleInjectTimeColumn = sampleDataTable.AddColumn("INJECT_TIME", typeof(DateTime), true);
            var sampleInjectTimeTimeZoneOffsetColumn = sampleDataTable.AddColumn("INJECT_TIME_TIMEZONEOFFSET", typeof(int), true);
            // Expands to "UPDATE CJ_SAMPLE SET INJECT_TIME_TIMEZONEOFFSET= 0 WHERE INJECT_TIME IS
            // NOT NULL". Existing inject times thus get an offset of 0, and rows without an inject
            // time are left untouched.
            string migrateSampleInjectTimeText = string.Format(
                CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1}= {2} WHERE {3} IS NOT NULL",
                sampleDataTable.TableName, sampleInjectTimeTimeZoneOffsetColumn.ColumnName, 0, sampleInjectTimeColumn.ColumnName);
            // The guard covers both the add and the fill. The fill runs only right after the
            // column is created, so offsets written later are never reset to 0 by a rerun.
            if (!this.ColumnExists(sampleDataTable.TableName, sampleInjectTimeTimeZoneOffsetColumn.ColumnName))
            {
                // The column has to exist before the UPDATE that names it, so the add comes first.
                this.SaveExecute(() => this.Execute(
                        this.AddColumnCommandText(
                            sampleDataTable.TableName,
                            sampleInjectTimeTimeZoneOffsetColumn.ColumnName,
                            false)));
                this.SaveExecute(migrateSampleInjectTimeText);
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", this.ConnectionManager.ConnectionId, dataSet.DataSetName, sampleDataTable.TableName, sampleInjectTimeTimeZoneOffsetColumn.ColumnName);
            }
        }

        private void Upgrade_7_1_0_538__7_1_0_560()
        {
            this.SilentUpgrade_7_0_0_179();
            this.Upgrade_7_1_0_538__7_1_0_539();
            this.Upgrade_7_1_0_539__7_1_0_540();
            this.Upgrade_7_1_0_540__7_1_0_548();
            this.Upgrade_7_1_0_548__7_1_0_549();
            this.Upgrade_7_1_0_549__7_1_0_550();
            this.Upgrade_7_1_0_550__7_1_0_551();
            this.Upgrade_7_1_0_551__7_1_0_554();
        }

        private void Upgrade_7_0_0_179__7_1_0_560()
        {
            this.SilentUpgrade_7_0_0_179();
            this.Upgrade_7_0_0_179__7_1_0_538();
            this.Upgrade_7_1_0_538__7_1_0_539();
            this.Upgrade_7_1_0_539__7_1_0_540();
            this.Upgrade_7_1_0_540__7_1_0_548();
            this.Upgrade_7_1_0_548__7_1_0_549();
            this.Upgrade_7_1_0_549__7_1_0_550();
            this.Upgrade_7_1_0_550__7_1_0_551();
            this.Upgrade_7_1_0_551__7_1_0_554();
        }

        /// <summary>
        /// Adds CT_OBJECT.CHILD_INFO, then creates CJ_ELECTRONICREPORT and
        /// CJ_ELECTRONICINJECTIONREPORT, each tied by foreign key to CJ_VERSION. Each new item type
        /// is registered only when its table is newly created.
        /// </summary>
        private void Upgrade_7_1_0_560__7_1_0_632()
        {
            var dataSet = new DataSet("Upgrade_7_1_0_560__7_1_0_632");

            DataTable ctObjectDataTable = dataSet.AddTable("CT_OBJECT");
            // This call passes true where the CJ_VERSION and item-table columns in the 550→551
            // step passed false, and the same true reaches AddColumnCommandText below.
            DataColumn childInfoColumn = ctObjectDataTable.AddColumn("CHILD_INFO", typeof(string), true);

            // CJ_VERSION gets an in-memory primary key only so that its key columns can be handed
            // to AddForeignKey. No constraint is created on CJ_VERSION itself.
            DataTable versionDataTable = dataSet.AddTable("CJ_VERSION");
            DataColumn versionVersionIdColumn = versionDataTable.AddColumn("VERSION_ID", typeof(Guid));
            versionDataTable.SetPrimaryKey(versionVersionIdColumn);

            DataTable electronicReportDataTable = dataSet.AddTable("CJ_ELECTRONICREPORT");
            DataColumn electronicReportIdColumn = electronicReportDataTable.AddColumn("ID", typeof(Guid));
            electronicReportDataTable.AddColumn("XML_DATA", typeof(string));
            electronicReportDataTable.SetPrimaryKey(electronicReportIdColumn);
            // Links the report table's ID key to CJ_VERSION's VERSION_ID key, so each electronic
            // report row's ID is tied to a CJ_VERSION key.
            var fkElectronicReportVersion = electronicReportDataTable.AddForeignKey(
                "FK_ELECTRONICREPORT_VERSION",
                versionDataTable.PrimaryKey,
                electronicReportDataTable.PrimaryKey);


            // The injection report adds SPREADSHEET bytes and an integer REL_INJECTION_ID to the
            // XML data, and uses a foreign key of the same shape to CJ_VERSION.
            DataTable electronicInjectionReportDataTable = dataSet.AddTable("CJ_ELECTRONICINJECTIONREPORT");
            DataColumn electronicInjectionReportIdColumn = electronicInjectionReportDataTable.AddColumn("ID", typeof(Guid));
            electronicInjectionReportDataTable.AddColumn("XML_DATA", typeof(string));
            electronicInjectionReportDataTable.AddColumn("SPREADSHEET", typeof(byte[]));
            electronicInjectionReportDataTable.AddColumn("REL_INJECTION_ID", typeof(int));
            electronicInjectionReportDataTable.SetPrimaryKey(electronicInjectionReportIdColumn);
            var fkElectronicInjectionReportVersion = electronicInjectionReportDataTable.AddForeignKey(
                "FK_ELECTRONICINJREPORT_VERSION",
                versionDataTable.PrimaryKey,
                electronicInjectionReportDataTable.PrimaryKey);

            // Independent of the table creation below, so a column that already exists only logs a
            // warning and does not stop the new tables.
            if (!this.ColumnExists(ctObjectDataTable.TableName, childInfoColumn.ColumnName))
            {
                this.SaveExecute(() => this.Execute(this.AddColumnCommandText(ctObjectDataTable.TableName, childInfoColumn.ColumnName, true)));
            }
            else
            {
                Log.WarnFormat("[{0}] {1} Warning=\"Column {2}.{3} already exists.\"", this.ConnectionManager.ConnectionId, dataSet.DataSetName, ctObjectDataTable.TableName, childInfoColumn.ColumnName);
            }

            // Creating the table, then its primary key, then the foreign key is required: the
            // foreign key needs the table and its key to exist first. If the table already exists,
            // all three are skipped, and so is the type registration.
            if (!this.TableExists(electronicReportDataTable.TableName))
            {
                this.SaveExecute(this.CreateTableCommandText(electronicReportDataTable));
                this.SaveExecute(this.AddPrimaryKeyCommandText(electronicReportDataTable));
                this.SaveExecute(this.AddForeignKeyCommandText(fkElectronicReportVersion));

                // The dictionaries map schema columns to values: the TYPE number goes in keyValues
                // and the interface name in otherValues. The tables and columns come from
                // DatabaseSchema rather than this step's DataSet.
                var keyValues = new Dictionary<DataColumn, object>();
                var otherValues = new Dictionary<DataColumn, object>();

                // KnownTypes is indexed by the enum. Only the short Name of the item type's
                // interface type is stored.
                ItemType itemType = ItemTypeCollection.KnownTypes[ItemTypeId.ElectronicReport];
                keyValues.Add(DatabaseSchema.ItemTypeTypeColumn, (int)ItemTypeId.ElectronicReport);
                otherValues.Add(DatabaseSchema.ItemTypeNameColumn, itemType.InterfaceType.Name);

                bool newRowResult = false;
                // newRowResult is set inside the lambda and starts as false. If
                // InsertNonExistingRow reports no new row, the value is treated as already present
                // and only a warning is logged.
                this.ExecuteWithTransaction(() => newRowResult = this.InsertNonExistingRow(DatabaseSchema.ItemTypeTable, keyValues, otherValues));
                if (!newRowResult)
                {
                    // This message hard-codes the step name instead of reading
                    // dataSet.DataSetName, but both hold the same text.
                    Log.WarnFormat(
                        "[{0}] Upgrade_7_1_0_560__7_1_0_632 Warning=\"Value '{1}' ({2}.{3}) already exists.\"",
                        this.ConnectionManager.ConnectionId,
                        (int)ItemTypeId.ElectronicReport,
                        DatabaseSchema.ItemTypeTypeColumn.Table.TableName,
                        DatabaseSchema.ItemTypeTypeColumn.ColumnName);
                }
            }
            else
            {
                // Because registration sits inside the creation branch, an existing table means
                // ElectronicReport is not registered by this step even if its item type row is
                // missing.
                Log.WarnFormat("[{0}] {1} Warning=\"Table {2} already exists.\"", this.ConnectionManager.ConnectionId, dataSet.DataSetName, electronicReportDataTable.TableName);
            }

            // This repeats the report-table sequence for the injection report: create the table,
            // add the primary key and foreign key, then register the ElectronicInjectionReport
            // type.
            if (!this.TableExists(electronicInjectionReportDataTable.TableName))
            {
                this.SaveExecute(this.CreateTableCommandText(electronicInjectionReportDataTable));
                this.SaveExecute(this.AddPrimaryKeyCommandText(electronicInjectionReportDataTable));
                this.SaveExecute(this.AddForeignKeyCommandText(fkElectronicInjectionReportVersion));

                var keyValues = new Dictionary<DataColumn, object>();
                var otherValues = new Dictionary<DataColumn, object>();

                // The lookup uses ElectronicInjectionReport, so this row gets its own TYPE value,
                // separate from the ElectronicReport row inserted above.
                ItemType itemType = ItemTypeCollection.KnownTypes[ItemTypeId.ElectronicInjectionReport];
                keyValues.Add(DatabaseSchema.ItemTypeTypeColumn, (int)ItemTypeId.ElectronicInjectionReport);
                otherValues.Add(DatabaseSchema.ItemTypeNameColumn, itemType.InterfaceType.Name);

                bool newRowResult = false;
                // This runs in its own ExecuteWithTransaction call, separate from the
                // ElectronicReport registration above.
                this.ExecuteWithTransaction(() => newRowResult = this.InsertNonExistingRow(DatabaseSchema.ItemTypeTable, keyValues, otherValues));
                if (!newRowResult)
                {
                    Log.WarnFormat(
                        "[{0}] Upgrade_7_1_0_560__7_1_0_632 Warning=\"Value '{1}' ({2}.{3}) already exists.\"",
                        this.ConnectionManager.ConnectionId,
                        (int)ItemTypeId.ElectronicInjectionReport,
                        DatabaseSchema.ItemTypeTypeColumn.Table.TableName,
                        DatabaseSchema.ItemTypeTypeColumn.ColumnName);
                }
            }
            else
            {
                // As with the first table, an existing CJ_ELECTRONICINJECTIONREPORT skips its key
                // creation and type registration and only logs this warning.
                Log.WarnFormat("[{0}] {1} Warning=\"Table {2} already exists.\"", this.ConnectionManager.ConnectionId, dataSet.DataSetName, electronicInjectionReportDataTable.TableName);
            }
        }
    }
}
