/*
 * Response data pairing a data source URI with a flag that says whether it is mounted. The
 * property is QueryFileUri in code but is serialized as UriOfMountedDataSource, so the code name
 * and wire name differ.
 */
using System;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// Response object of CheckCm6DataSources.
    /// </summary>
    [CmDataContract]
    public class CheckCm6DataSourcesResponse
    {
        public CheckCm6DataSourcesResponse() { }

        /// <summary>
        /// Gets or sets the uri of the mounted data source.
        /// </summary>
        [CmDataMember(MemberName = "UriOfMountedDataSource")]
        public Uri QueryFileUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data source is mounted.
        /// </summary>
        [CmDataMember(MemberName = "IsMounted")]
        public bool IsMounted { get; set; }
    }
}
