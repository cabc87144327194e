/*
 * Gathers raw-file statistics for a set of data items from the raw file server and sums them into
 * one result. GetRawDataStatistic first checks that the server supports the request. It then sends
 * the file identifications in chunks inside a raw file operation scope and hands each reply to
 * MapStatistic. MapStatistic matches each reported file back to its data item by item ID, so the
 * lookup built from the input keys must hold every ID the server returns. VersionHistoryEntry
 * pairs a logical and a physical version descriptor of one item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.ServiceModel;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;


using ErrorMessages = Mivotor.Chromeleon.Data.Common.ErrorMessages;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Abstract item adapter class with caching support.
    /// </summary>
    internal abstract partial class CacheItemMapper : ItemMapper, IItemAdapter
    {
        #region Nested Types

        /// <summary>
        /// Stores the logical and the physical version information of the data item.
        /// Uses for version history traversing.
        /// </summary>
        private class VersionHistoryEntry
        {
            #region Constructors

            /// <summary>
            /// Create the version history entry instance.
            /// </summary>
            /// <param name="logicalVersion">Logical version information.</param>
            /// <param name="physicalVersion">Physical version information.</param>
            public VersionHistoryEntry(LogicalDataItemVersionDescriptor logicalVersion,
                DataItemVersionDescriptor physicalVersion)
            {
                LogicalVersion = logicalVersion;
                // The physical version has a public setter and can be replaced after construction,
                // while the logical version can only be set here.
                PhysicalVersion = physicalVersion;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Logical version information.
            /// </summary>
            public LogicalDataItemVersionDescriptor LogicalVersion { get; private set; }

            /// <summary>
            /// Physical version information.
            /// </summary>
            public DataItemVersionDescriptor PhysicalVersion { get; set; }

            #endregion
        }

        #endregion

        #region IItemAdapter Members

        /// <summary>
        /// Gets data item statistic
        /// </summary>
        /// <param name="dataItem">Data item to get statistic</param>
        /// <param name="fileIdentifications">Files bytes stream identifications.</param>
        /// <returns>Data item statistic</returns>
        public IRawDataStatistic GetRawDataStatistic(IDataItem dataItem, IDictionary<IDataItem,
            FileIdentificationExtended> fileIdentifications)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            if (fileIdentifications == null)
            {
                throw new ArgumentNullException("fileIdentifications");
            }

            // Filled by the support check and used only in the error message when the server
            // cannot answer this request.
            System.Version requiredVersionNumber;
            bool serverSupportsGetRawDataStatistic =
                ServerSupportsGetRawDataStatistic(dataItem, out requiredVersionNumber);
            // Starts empty, so if no batch yields a usable reply the caller gets an empty
            // statistic rather than null.
            IRawDataStatistic totalRawDataStatistic = new RawDataStatistic();
            if (serverSupportsGetRawDataStatistic)
            {
                // Keyed by item ID so that server replies can be matched back to items;
                // ToDictionary throws if two keys share the same ID.
                var guidsToItem = fileIdentifications.Keys.ToDictionary(key => key.Id);

                // Serialize invocation to prevent a deadlock
                using (RawFileOperationScope rawFileOperation = new RawFileOperationScope())
                {
                    IRawFileClient rawFileClient = ConnectionAdapter.RawFileServerClient;
                    // statistic request are done in chunks
                    foreach (var subBatch in fileIdentifications.Values.GetChunks(2000))
                    {
                        // One server call per chunk of at most 2000 identifications, each chunk
                        // copied into a list before sending.
                        GetStatisticResult rawFileServiceStatistic = rawFileClient.GetStatistic(subBatch.ToList());
                        // A null reply or a reply without a file list is skipped, so that chunk
                        // adds nothing to the total.
                        if (rawFileServiceStatistic != null && rawFileServiceStatistic.FileInfoList != null)
                        {
                            IRawDataStatistic rawFileStatistic = MapStatistic(guidsToItem, rawFileServiceStatistic);
                            // Per-chunk results are folded into the running total through the
                            // addition operator on RawDataStatistic, which is why both sides are
                            // cast to the concrete class.
                            totalRawDataStatistic = (RawDataStatistic)totalRawDataStatistic + (RawDataStatistic)rawFileStatistic;
                        }
                    }
                }
            }
            else
            {
                // The whole request fails rather than returning a partial result; the message
                // carries the version reported by the check and the version that introduced raw
                // data statistics.
                throw new ActionNotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    ErrorMessages.CannotGetRawDataStatisticOfThisVersionOfDataSourceServer,
                        requiredVersionNumber, SchemaVersions.AssemblyVersionWithRawDataStatistic));
            }

            return totalRawDataStatistic;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Maps raw file service GetStatistic result to raw data statistic
        /// </summary>
        /// <param name="guidsToItem">guid to identifier dictionary</param>
        /// <param name="rawFileServiceStatistic">rawFileServiceStatistic result</param>
        /// <returns>mapped statistic</returns>
        private static IRawDataStatistic MapStatistic(IDictionary<Guid, IDataItem> guidsToItem,
            GetStatisticResult rawFileServiceStatistic)
        {
            var statisticFileList = rawFileServiceStatistic.FileInfoList.Select(rawFileInformation =>
            {
                // The dictionary indexer throws KeyNotFoundException if the server reports an item
                // ID that was not among the input keys.
                var dataItem = guidsToItem[rawFileInformation.WhichFile.ItemId];
                // Looked up by the item's runtime type to supply the class and interface types
                // stored on each file entry.
                var itemType = ItemTypeCollection.KnownTypes[dataItem.GetType()];

                return new RawDataStatisticFileInfo
                {
                    Exists = rawFileInformation.Exists,
                    ErrorCode = rawFileInformation.ErrorCode,
                    Size = rawFileInformation.Size,
                    FileId = rawFileInformation.WhichFile.FileId,
                    ClassType = itemType.ClassType,
                    InterfaceType = itemType.InterfaceType
                };

            }).ToList();

            // The total byte count and error count are taken from the server reply as given, not
            // recomputed from the mapped file list.
            var rawFileStatistic = new RawDataStatistic(rawFileServiceStatistic.TotalBytes,
                rawFileServiceStatistic.ErrorCount, statisticFileList);

            return rawFileStatistic;
        }
        #endregion
    }
}
