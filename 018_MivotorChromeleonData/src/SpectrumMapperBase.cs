/*
 * Shared base for spectrum mappers. It binds the common spectrum columns (retention time, axis
 * ranges and units, detector and reference values) to item properties. When item data is set, it
 * reads the binary point data and the optional metadata XML. DataColumns decides which columns are
 * fetched and SetItemData reads them, so the schema check in DataColumns decides whether the
 * metadata column appears in the result row. Subclasses pass their item type to the constructor
 * and add further bindings.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.RawData;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    internal abstract class SpectrumMapperBase : CacheItemMapper
    {
        // In case of huge spectral data the binary might even be compressed, which would require to introduce a second column.
        protected SpectrumMapperBase(DbConnectionAdapter connectionAdapter, Type dataItemType) : base(connectionAdapter, dataItemType)
        {
            // Most spectrum bindings are limited to Select and Insert; only the comment bindings
            // use the default statement types.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumRetentionTimeColumn, "RetentionTime", StatementTypes.Select | StatementTypes.Insert));
            // The Comment property is bound twice: to the general version comment column here and
            // to SpectrumCommentColumn at the end of this list.
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.VersionCommentColumn, "Comment"));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumTimeUnitColumn, "TimeUnit", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisMinColumn, "ScanAxis.Min", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisMaxColumn, "ScanAxis.Max", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisUnitColumn, "ScanAxis.Unit", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumXAxisQuantityColumn, "ScanAxis.Quantity", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumStepMinColumn, "StepMin", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumStepMaxColumn, "StepMax", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisMinColumn, "SignalAxis.Min", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisMaxColumn, "SignalAxis.Max", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisUnitColumn, "SignalAxis.Unit", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumSignalAxisQuantityColumn, "SignalAxis.Quantity", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumDetectorDeviceColumn, "DetectorDevice", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumIntegrationTimeColumn, "IntegrationTime", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumReferenceScanAxisValueColumn, "ReferenceScanAxisValue", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumReferenceBandwidthColumn, "ReferenceBandwidth", StatementTypes.Select | StatementTypes.Insert));
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.SpectrumCommentColumn, "Comment"));
        }

        /// <summary>
        /// Key under which the metadata dictionary is read from the additional-metadata XML.
        /// </summary>
        private const string AdditionalMetadataKey = "AdditionalMetadata";

        /// <summary>
        /// The data must be a SpectrumData, or the cast throws. Base values are set before the
        /// metadata and points.
        /// </summary>
        protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
        {
            var spectrumData = (SpectrumData)data;

            base.SetItemData(data, resultRow);

            // The metadata column exists in the row only when DataColumns added it, which happens
            // for schemas at or above VersionWithAdditionalSpectrumColumns. Null or empty XML
            // leaves AdditionalMetadata untouched.
            if (resultRow.ContainsKey(DatabaseSchema.SpectrumAdditionalMetadataColumn))
            {
                string xmlString = (string)resultRow[DatabaseSchema.SpectrumAdditionalMetadataColumn];

                if (!string.IsNullOrEmpty(xmlString))
                {
                    // read the meta data into the data object
                    XmlDocument metaDataXml = new XmlDocument();
                    // Malformed XML makes LoadXml throw an XmlException, which is not caught here.
                    metaDataXml.LoadXml(xmlString);

                    // Known types for reading: MetadataItem is the concrete type listed for the
                    // IMetadataItem values.
                    var kt = new List<Type>
                    {
                        typeof (MetadataItem),
                    };

                    CmDataReader streamReader = new CmDataReader(metaDataXml, kt);

                    // The data object's AdditionalMetadata dictionary is passed as the target of
                    // the read.
                    streamReader.Source.ReadObject<IDictionary<string, IMetadataItem>>(AdditionalMetadataKey, spectrumData.AdditionalMetadata, true);
                }
            }
            
            // This column is read without a ContainsKey check because DataColumns always includes
            // it. The bytes are wrapped in a MemoryStream and parsed into a SpectrumPointList.
            var binaryData = (byte[])resultRow[DatabaseSchema.SpectrumSpectrumDataColumn];

            MemoryStream memoryStream = new MemoryStream(binaryData);

            SpectrumPointList datapoints = new SpectrumPointList(memoryStream);

            spectrumData.Points = datapoints;
        }

        protected override IEnumerable<DataColumn> DataColumns
        {
            get
            {
                var columns = new List<DataColumn>(base.DataColumns);

                columns.Add(DatabaseSchema.SpectrumSpectrumDataColumn);

                // Older schemas lack the additional metadata column, so it is not requested there.
                if (PresentSchemaVersion >= SchemaVersions.VersionWithAdditionalSpectrumColumns)
                {
                    columns.Add(DatabaseSchema.SpectrumAdditionalMetadataColumn);
                }
                
                return columns;
            }
        }
    }
}
