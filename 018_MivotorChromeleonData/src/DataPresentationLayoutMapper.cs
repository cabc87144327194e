/*
 * Loads a data presentation layout's XML payload into its item data as a compressed blob. It
 * handles older schemas that store the XML only as text and newer ones that also have a compressed
 * column. The constructor registers the text column, and LoadData fills BlobData when the
 * "XmlData" category is requested.
 */
using System;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
    internal class DataPresentationLayoutMapper : CacheItemMapper
    {
        public DataPresentationLayoutMapper(DbConnectionAdapter connectionAdapter) : base(connectionAdapter, typeof(IDataPresentationLayout))
        {
            // The XML text column is bound for receive statements only; the compressed column is
            // not bound here and is read explicitly in LoadData.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.DataPresentationLayoutXmlDataColumn, "XmlData", StatementTypes.Receive));
        }

        public override void LoadData(IDataItem item, string category)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (category == null)
                throw new ArgumentNullException("category");
            // Only the "XmlData" category is handled; any other category returns without loading
            // anything.
            switch (category)
            {
                case "XmlData":
                    {
                        DataPresentationLayoutData data = (DataPresentationLayoutData)(item as DataItem).BaseData;

                        // On a schema with compressed columns, both the text and the compressed
                        // column are read in one call.
                        if (PresentSchemaVersion >= SchemaVersions.VersionWithCompressedColumns)
                        {
                            var rawData = LoadColumns(item, DatabaseSchema.DataPresentationLayoutXmlDataColumn, DatabaseSchema.DataPresentationLayoutCompDataColumn);

                            var explicitDataString = rawData[DatabaseSchema.DataPresentationLayoutXmlDataColumn] as string;
                            var explicitDataBlob = rawData[DatabaseSchema.DataPresentationLayoutCompDataColumn] as byte[];

                            // An item stored under an older type version may still hold its XML as
                            // text, so non-empty text wins and is compressed, with a non-empty
                            // blob as fallback. Newer items only consult the blob and leave
                            // BlobData unchanged when it is null or empty.
                            if (data.StoredTypeVersion < SchemaVersions.VersionWithCompressedColumns)
                            {
                                if (!String.IsNullOrEmpty(explicitDataString))
                                    data.BlobData = XmlCompressor.Compress(explicitDataString);
                                else if (explicitDataBlob != null && explicitDataBlob.Length > 0)
                                    data.BlobData = explicitDataBlob;
                            }
                            else
                            {
                                if (explicitDataBlob != null && explicitDataBlob.Length > 0)
                                    data.BlobData = explicitDataBlob;
                            }
                        }
                        else
                        {
                            // Older schemas have only the text column; a null value leaves
                            // BlobData as it was.
                            var rawData = LoadColumns(item, DatabaseSchema.DataPresentationLayoutXmlDataColumn);

                            if (rawData[DatabaseSchema.DataPresentationLayoutXmlDataColumn] != null)
                            {
                                data.BlobData = XmlCompressor.Compress((string)rawData[DatabaseSchema.DataPresentationLayoutXmlDataColumn]);
                            }
                        }
                        return;
                    }
            }
        }



        /// <summary>
        /// Reports CustomFormulasExtensibleItemData as the type used for extensible data of unknown
        /// type in this mapper.
        /// </summary>
        protected override Type ExtensibleDataUnknownType
        {
            get
            {
                return typeof(CustomFormulasExtensibleItemData);
            }
        }
    }
}
