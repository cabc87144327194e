/*
 * Maps report definition versions onto database rows by extending the shared data item storage
 * with report-specific columns and values. The base class drives the statements and calls
 * GetVersionColumns and GetVersionValues for the same statement types and schema version. The two
 * methods must yield items in matching order so each value lands in its column. Whether the
 * compressed data column exists in the target schema decides both the column set and what the XML
 * column holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;
namespace Mivotor.Chromeleon.Data.Server
{
    internal class ReportDefinitionStorage : DataItemStorage
    {
        public ReportDefinitionStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
        }

        public override ItemTypeId ItemType => ItemTypeId.ReportDefinition;

        /// <summary>
        /// Supplies the report-specific transfer object, whose BlobData the value sequence below
        /// reads.
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData() => new ReportDefinitionTransferData();

        /// <summary>
        /// Yields the base columns first, then the XML column, then the compressed column only when
        /// the schema has it; GetVersionValues follows this same order.
        /// </summary>
        protected override IEnumerable<DataColumn> GetVersionColumns(StatementTypes statementTypes, Version schemaVersion)
        {
            foreach (var dataColumn in base.GetVersionColumns(statementTypes, schemaVersion))
            {
                yield return dataColumn;
            }

            yield return DatabaseSchema.ReportDefinitionXmlDataColumn;

            if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.ReportDefinitionCompDataColumn, schemaVersion))
            {
                yield return DatabaseSchema.ReportDefinitionCompDataColumn;
            }
        }

        protected override IEnumerable<object> GetVersionValues(VersionTransferData version, StatementTypes statementTypes, Version schemaVersion)
        {
            var reportDefinitionVersion = version as ReportDefinitionTransferData;

            foreach (var value in base.GetVersionValues(version, statementTypes, schemaVersion))
            {
                yield return value;
            }

            // From VersionWithCompressedColumns on, the XML text is stored empty; older versions,
            // or schemas without the CompData column, store the blob uncompressed into XML.
            if (version.TypeVersion >= SchemaVersions.VersionWithCompressedColumns
                && DatabaseSchema.IsUsedBySchema(DatabaseSchema.ReportDefinitionCompDataColumn, schemaVersion))
            {
                yield return string.Empty;
            }
            else
            {
                // The compressed blob is expanded into XML text here, so older rows or schemas can
                // still read the definition as plain XML.
                string xml = Mivotor.Chromeleon.Data.Utilities.XmlCompressor.Uncompress(reportDefinitionVersion.BlobData);
                yield return xml;
            }

            // Same schema check as in GetVersionColumns, keeping the value count equal to the
            // column count: without the column, only the base values plus the XML text are
            // yielded.
            if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.ReportDefinitionCompDataColumn, schemaVersion))
            {
                yield return reportDefinitionVersion.BlobData;
            }
        }
    }
}
