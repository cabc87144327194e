/*
 * Maps instrument method items between database columns and cached data objects. The constructor
 * registers the column-to-property bindings. LoadData fills the method blob on demand for the
 * "XmlData" category. SetPrefetchedData copies server, instrument and comment values from a result
 * row that was already fetched. GetOptionalPreFetchedDataColumns names the columns that
 * SetPrefetchedData later reads, so the two must change together, and both branch on the schema
 * version because older schemas lack the compressed column or the general comment column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    internal class InstrumentMethodMapper : CacheItemMapper
    {
        public InstrumentMethodMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IInstrumentMethod))
        {
            // Two columns are bound to the Title property, matching the two comment sources that
            // SetPrefetchedData chooses between by schema version.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.VersionCommentColumn, "Title"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.InstrumentMethodInstrumentColumn, "Instrument"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.InstrumentMethodServerColumn, "Server"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.InstrumentMethodTitleColumn, "Title"));
        }

        /// <summary>
        /// Only the "XmlData" category does anything; any other category returns without touching
        /// the item. The item must be a DataItem whose BaseData is an InstrumentMethodData, or the
        /// casts throw.
        /// </summary>
        public override void LoadData(IDataItem item, string category)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (category == null) throw new ArgumentNullException("category");

            switch (category)
            {
                case "XmlData":
                    {
                        InstrumentMethodData data = (InstrumentMethodData)((DataItem)item).BaseData;

                        // Schemas at or above VersionWithCompressedColumns have both an XML column
                        // and a compressed column, so both are fetched in one call; older schemas
                        // have only the XML column.
                        if (PresentSchemaVersion >= SchemaVersions.VersionWithCompressedColumns)
                        {
                            IDictionary<DataColumn, object> columns = LoadColumns(item,
                                DatabaseSchema.InstrumentMethodXmlDataColumn,
                                DatabaseSchema.InstrumentMethodCompDataColumn);

                            byte[] compressedMethod = columns[DatabaseSchema.InstrumentMethodCompDataColumn] as byte[];
                            string methodXml = columns[DatabaseSchema.InstrumentMethodXmlDataColumn] as string;

                            // Data stored under an older type version may still sit in the XML
                            // column, so the XML wins and is compressed here. The compressed bytes
                            // are used only if the XML is null or empty, and if both are empty
                            // BlobData is left as it was.
                            if (data.StoredTypeVersion < SchemaVersions.VersionWithCompressedColumns)
                            {
                                // XML Blob for backward compatibility.

                                if (!string.IsNullOrEmpty(methodXml))
                                {
                                    data.BlobData = XmlCompressor.Compress(methodXml);
                                }
                                else if (compressedMethod != null && compressedMethod.Length > 0)
                                {
                                    data.BlobData = compressedMethod;
                                }
                            }
                            else
                            {
                                // New storage logic with method lzma bytes column.
                                if (compressedMethod != null && compressedMethod.Length > 0)
                                {
                                    // Newer data ignores the XML column; a null or empty
                                    // compressed value leaves BlobData unchanged.
                                    data.BlobData = compressedMethod;
                                }
                            }
                        }
                        else
                        {
                            IDictionary<DataColumn, object> columns = LoadColumns(item,
                                DatabaseSchema.InstrumentMethodXmlDataColumn);

                            // A null XML value leaves BlobData unchanged; otherwise the string is
                            // compressed before it is stored, as in the older-type branch above.
                            if (columns[DatabaseSchema.InstrumentMethodXmlDataColumn] != null)
                            {
                                data.BlobData = XmlCompressor.Compress(
                                    (string)columns[DatabaseSchema.InstrumentMethodXmlDataColumn]);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Base values are applied first. The instrument fields are filled only when the
        /// InstrumentMethod has a prefetched-data object, and each column is checked for the string
        /// type before it is cast.
        /// </summary>
        public override void SetPrefetchedData(IDataItem item, IDictionary<DataColumn, object> resultRow)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (resultRow == null)
                throw new ArgumentNullException("resultRow");

            base.SetPrefetchedData(item, resultRow);

            InstrumentPreFetchedData data = ((InstrumentMethod)item).InstrumentPreFetchedData;

            if (data == null)
                return;

            CommandManager.CheckResultColumn(resultRow, DatabaseSchema.InstrumentMethodServerColumn, typeof(string));
            CommandManager.CheckResultColumn(resultRow, DatabaseSchema.InstrumentMethodInstrumentColumn, typeof(string));

            data.Server = (string)resultRow[DatabaseSchema.InstrumentMethodServerColumn];
            data.Instrument = (string)resultRow[DatabaseSchema.InstrumentMethodInstrumentColumn];

            string comment;
            // Newer schemas keep the comment in the general version comment column and older ones
            // in the method title column, the same condition under which
            // GetOptionalPreFetchedDataColumns requests the title column.
            if (ConnectionAdapter.PresentSchemaVersion >= SchemaVersions.VersionWithGeneralComment)
            {
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCommentColumn, typeof(string));
                comment = (string)resultRow[DatabaseSchema.VersionCommentColumn];
            }
            else
            {
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.InstrumentMethodTitleColumn, typeof(string));
                comment = (string)resultRow[DatabaseSchema.InstrumentMethodTitleColumn];
            }

            data.Comment = comment;
        }

        protected override IEnumerable<DataColumn> GetOptionalPreFetchedDataColumns()
        {
            foreach (DataColumn column in base.GetOptionalPreFetchedDataColumns())
            {
                yield return column;
            }

            yield return DatabaseSchema.InstrumentMethodServerColumn;

            yield return DatabaseSchema.InstrumentMethodInstrumentColumn;

            if (ConnectionAdapter.PresentSchemaVersion < SchemaVersions.VersionWithGeneralComment)
            {
                yield return DatabaseSchema.InstrumentMethodTitleColumn;
            }
        }
    }
}
