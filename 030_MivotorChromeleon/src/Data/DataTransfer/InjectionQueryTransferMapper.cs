using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Contains logic to serialize an injection query for a transfer: its query XML and preferred
    /// channel, and its preferred report definition and data presentation layout as links (018's
    /// DataTransferMapping creates it by name from the assembly of the injection query items).
    /// </summary>
    internal class InjectionQueryTransferMapper : ItemTransferMapper
    {
        /// <summary>
        /// Initializes a new instance of the InjectionQueryTransferMapper class.
        /// </summary>
        internal InjectionQueryTransferMapper()
            : base(ItemTypeId.InjectionQuery)
        {
        }

        /// <summary>
        /// Creates and initializes a VersionTransferData object given an injection query.
        /// </summary>
        /// <param name="item">The injection query to transfer.</param>
        /// <param name="versionInfo">The version info that corresponds to the data.</param>
        /// <param name="fullData">True if all data should be transferred.</param>
        /// <returns>The InjectionQueryTransferData object.</returns>
        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var data = base.CreateVersionTransferData(item, versionInfo, fullData) as InjectionQueryTransferData;

            if (fullData)
            {
                // The base call has loaded the versioned data, the query XML among it.
                var queryData = ((DataItem)item).BaseData as InjectionQueryDataItemData;
                data.XmlData = queryData.XmlData;
                data.PreferredChannel = queryData.PreferredChannel;
            }

            return data;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new InjectionQueryTransferData();
        }

        /// <summary>
        /// Returns whether the item of this transfer mapper is a link source.
        /// </summary>
        protected override bool IsLinkSource
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the links of the injection query: its preferred report definition and data
        /// presentation layout, by name or by absolute URL, as its item mapper reads them back.
        /// </summary>
        /// <param name="data">The injection query data.</param>
        /// <returns>The dictionary with links.</returns>
        protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ItemData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            IDictionary<LinkUsage, IList<ItemLinkTransferData>> result = base.GetLinks(data);
            var queryData = data as InjectionQueryDataItemData;

            if (!string.IsNullOrEmpty(queryData.PreferredReportDefinitionName))
            {
                ItemLinkHelper.AddLink(result, LinkUsage.QueryPreferredReportDefinition, queryData.PreferredReportDefinitionName);
            }

            if (!string.IsNullOrEmpty(queryData.PreferredDataPresentationLayoutName))
            {
                ItemLinkHelper.AddLink(result, LinkUsage.QueryPreferredDataPresentationLayout, queryData.PreferredDataPresentationLayoutName);
            }

            return result;
        }
    }
}
