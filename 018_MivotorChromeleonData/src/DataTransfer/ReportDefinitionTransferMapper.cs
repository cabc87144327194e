using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Contains logic to serialize and deserialize a report definition.
    /// </summary>
    internal class ReportDefinitionTransferMapper : ItemTransferMapper
    {
        #region construction

        /// <summary>
        /// Initializes a new instance of the ReportDefinitionTransferMapper class.
        /// </summary>
        public ReportDefinitionTransferMapper()
            : base(ItemTypeId.ReportDefinition) 
        { }

        #endregion

        #region protected overrides

        /// <summary>
        /// Gets the current type version.
        /// </summary>
        /// <param name="item">The item to get the version from.</param>
        /// <returns>The current type version.</returns>
        protected override Version SafeGetTypeVersion(DataItem item)
        {
            // The version is read without forcing the report definition's data to load.
            return GetTypeVersionWhenDataNotLoaded(item);
        }

        #endregion

        #region public overrides

        /// <summary>
        /// Creates and initializes a VersionTransferData object given an ItemData object.
        /// </summary>
        /// <param name="item">The ObjectDataItem we want to transfer.</param>
        /// <param name="versionInfo">The DataItemVersionInfo. (ignored)</param>
        /// <param name="fullData">True if all data should be transfered.</param>
        /// <returns>The VersionTransferData object.</returns>        
        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            // The null check has to come first because the as-cast below would otherwise hide a
            // null item until the BaseData access.
            if (item == null)
                throw new ArgumentNullException("item");

            DataItem dataItem = item as DataItem;
            // The base call builds the record from the item's common fields; the cast assumes
            // CreateEmptyVersionTransferData returned a ReportDefinitionTransferData.
            ReportDefinitionTransferData data = base.CreateVersionTransferData(item, versionInfo, fullData) as ReportDefinitionTransferData;
            // Without full data only the base fields are filled and BlobData stays unset.
            if(fullData)
            {
                // BaseData is cast without a check, so an item whose data is not
                // ReportDefinitionData fails here with a NullReferenceException.
                ReportDefinitionData reportDefinitionData = dataItem.BaseData as ReportDefinitionData;
                data.BlobData = reportDefinitionData.BlobData;
            }
            return data;
        }

        /// <summary>
        /// Creates an empty VersionTransferData object.
        /// </summary>
        /// <returns>The empty VersionTransferData.</returns>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new ReportDefinitionTransferData();
        }

        #endregion
    }
}
