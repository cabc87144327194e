using System.Collections.Generic;
using System.Data;

using DatabaseSchema = Mivotor.Chromeleon.Data.Server.DatabaseSchema;
using SchemaVersions = Mivotor.Chromeleon.Data.Common.SchemaVersions;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Class that encapsulates a set of database columns (table fields) that will be used to store and 
    /// retrieve data items of type <c>IReportDefinition</c>.
    /// </summary>
    internal class ReportDefinitionMapper : CacheItemMapper
    {
        /// <summary>
        /// Constructor that creates the mapper for report definitions.
        /// </summary>
        /// <param name="connectionAdapter">
        /// A non-null reference to an object that allows a connection to the Torrerix database to be opened.
        /// Valid values may originate from calls to <see cref="DbConnectionAdapter.CreateForClient"/> and
        /// <see cref="DbConnectionAdapter.CreateFromConnection"/>.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Raised when <paramref name="connectionAdapter"/> is null.
        /// </exception>
        public ReportDefinitionMapper(DbConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IReportDefinition))
        {
            // Only the XML column is bound, and only for SELECT; the compressed column is read on
            // demand in LoadData and this mapper never writes it.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ReportDefinitionXmlDataColumn,
                "XmlData", StatementTypes.SelectOnly));
        }

        public override void LoadData(IDataItem item, string category)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            if (category == null)
            {
                throw new System.ArgumentNullException("category");
            }

            // Only the "XmlData" category loads anything; other categories are ignored without an
            // error.
            switch (category)
            {
                case "XmlData":
                    {
                        //cast to internal type
                        ReportDefinitionData extData = (ReportDefinitionData)((DataItem)item).BaseData;

                        string xmlData = null;
                        byte[] compData = null;

                        // Older schemas lack the compressed column, so asking for it there would
                        // fail; it is only requested when the schema has it.
                        if (PresentSchemaVersion >= SchemaVersions.VersionWithCompressedColumns)
                        {	//first try compressed column
                            var columns = LoadColumns(item, DatabaseSchema.ReportDefinitionXmlDataColumn,
                                    DatabaseSchema.ReportDefinitionCompDataColumn);

                            compData = columns[DatabaseSchema.ReportDefinitionCompDataColumn] as byte[];
                            xmlData = columns[DatabaseSchema.ReportDefinitionXmlDataColumn] as string;

                            // Items stored before compressed columns existed may have current data
                            // only in the XML column, so XML wins when present, with the
                            // compressed bytes as a fallback.
                            if (extData.StoredTypeVersion < SchemaVersions.VersionWithCompressedColumns)
                            {	//Favor XML data
                                // Empty XML counts as absent, so an empty string is never
                                // compressed.
                                if (xmlData != null && xmlData != string.Empty)
                                {	//compress it and store it
                                    extData.BlobData = XmlCompressor.Compress(xmlData);
                                    return;
                                }
                                else if (compData != null && compData.Length > 0)
                                {
                                    extData.BlobData = compData;
                                    return;
                                }
                            }
                            else
                            {   //Favor Comp Data
                                // For newer items only the compressed bytes are used; if they are
                                // empty, BlobData stays unchanged even when XML exists.
                                if (compData != null && compData.Length > 0)
                                {
                                    extData.BlobData = compData;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            //we only have the XML data; compress it and be done with it.
                            IDictionary<DataColumn, object> columns = LoadColumns(item, DatabaseSchema.ReportDefinitionXmlDataColumn);
                            // A non-null value is cast to string, so any other column type throws
                            // InvalidCastException here.
                            if (columns[DatabaseSchema.ReportDefinitionXmlDataColumn] != null)
                            {
                                extData.BlobData = XmlCompressor.Compress((string)columns[DatabaseSchema.ReportDefinitionXmlDataColumn]);
                            }
                        }

                        return;
                    }
            }
        }

		/// <summary>
		/// Property that gets the <see cref="System.Type"/> that will be used to initialize an 
		/// extensible data object if the application is unable to determine the actual type of 
		/// the extensible data from the database.
		/// </summary>
		protected override System.Type ExtensibleDataUnknownType
		{
			get
			{
                // When the stored type can't be determined, the data is created as
                // CustomFormulasExtensibleItemData.
                return typeof(CustomFormulasExtensibleItemData);
            }
		}
    }
}
