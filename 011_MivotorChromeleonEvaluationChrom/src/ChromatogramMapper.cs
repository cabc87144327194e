/*
 * Chromatogram data items are mapped to and from database rows on top of CacheItemMapper, which
 * adds the modified-flags and XML data columns. When a row is loaded, its XML is stored on the
 * chromatogram data and, if not empty, parsed into the model. Writes of signed items are rejected
 * on databases whose schema predates cache data. Scalar loading falls back to stored versions when
 * no current row exists.
 */
using System.Linq;

#region Using directives

using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// This class implements the <see cref="ItemMapper"/> for <see cref="IChromatogram"/>.
    /// </summary>
    [SuppressMessage( "StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Derived class" )]
    internal class ChromatogramMapper : CacheItemMapper
    {
        /// <summary>
        /// Binds the modified-flags column to the ModifiedStatus member in addition to the base
        /// bindings.
        /// </summary>
        public ChromatogramMapper(DbConnectionAdapter connectionAdapter) : base(connectionAdapter, typeof(IChromatogram))
        {
            ColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ChromatogramModifiedFlagsColumn,
                "ModifiedStatus"));
        }

        protected override void SetItemData(object data, IDictionary<DataColumn, object> resultRow)
        {
            var chromatogramData = (ChromatogramData)data;
            ChromatogramModel chromatogramModel = chromatogramData.ChromatogramModel;
            var chromatogram = chromatogramData.Chromatogram;

            // Base columns are applied first; the XML is then read from the column that
            // DataColumns adds to the base set.
            base.SetItemData(data, resultRow);

            var xmlData = (string)resultRow[DatabaseSchema.ChromatogramXmlDataColumn];
            // The XML is recorded even when null or empty, but only non-empty XML is parsed; after
            // parsing, the signal reader and then the delay time are invalidated.
            chromatogramData.SetValidXmlData(xmlData);
            if (!string.IsNullOrEmpty(xmlData))
            {
                chromatogramModel.ReadFromXml(xmlData);
                chromatogramModel.InvalidateSignalReader();
                chromatogram.InvalidateDelayTime(true);
            }
        }

        protected override IEnumerable<DataColumn> DataColumns
        {
            get
            {
                return new List<DataColumn>(base.DataColumns)
                {
                    DatabaseSchema.ChromatogramXmlDataColumn,
                };
            }
        }

        protected override void CheckWriteCompatibilityWithSchemaVersion(IDataItem item)
        {
            var sequence = item.Sequence;
            // All three conditions must hold to throw: the item's sequence carries a signature,
            // the item's type version includes cache data, and the connected schema is older than
            // the cache-data schema. Items without a sequence go straight to the base check.
            if (sequence != null && sequence.ElectronicSignature.Status != SignatureStatus.None &&
                item.CurrentTypeVersion >= Chromatogram.TypeVersionWithCacheData &&
                ConnectionAdapter.PresentSchemaVersion < SchemaVersions.VersionWithCacheData)
            {
                throw new DataCompatibilityException(
                    string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotStoreSignedChmCacheOnOldDataVault,
                                  SchemaVersions.VersionWithCacheData));
            }

            base.CheckWriteCompatibilityWithSchemaVersion(item);
        }

        /// <summary>
        /// Loads the scalar data; if no current data row exists, the scalar data of a stored version is loaded instead.
        /// </summary>
        /// <param name="item">the instance to load the data for</param>
        protected override void LoadScalarData( IDataItem item )
        {
            try
            {
                base.LoadScalarData( item );
            }
            catch ( NoDataRowException )
            {
                // With no stored versions, the original NoDataRowException is rethrown. Otherwise,
                // e.g. with entries created at transactions 10 and 20, an item at
                // VersionTransactionNumber 5 loads version 10, the first entry, while one at 15
                // loads 20, the last entry.
                IList<DataItemVersionDescriptor> versionDescriptors = GetVersionDescriptions( item.Id );
                if ( versionDescriptors.Count > 0 )
                {
                    //check if the chromatogram was added before any version
                    long transNo = versionDescriptors[ 0 ].CreationTransactionNumber;
                    if ( transNo > item.VersionTransactionNumber )
                    {
                        LoadVersionScalarData( item, transNo );
                    }
                    else
                    {
                        LoadVersionScalarData( item, versionDescriptors.Last().CreationTransactionNumber );
                    }
                }
                else
                {
                    throw;
                }
            }

        }
    }
}
