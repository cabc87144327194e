using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Result of the handshake
    /// </summary>
    [CmDataContract]
    public class HandShakeResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public HandShakeResult()
        { }

        /// <summary>
        /// Gets the <see cref="InstallDatasourceResult"/>.
        /// </summary>
        [CmDataMember]
        public InstallDatasourceResult InstallDatasourceResult { get; set; }

        /// <summary>
        /// Gets the <see cref="AccessTestResult"/>.
        /// </summary>
        [CmDataMember]
        public AccessTestResult AccessTestResult { get; set; }

        /// <summary>
        /// Gets or sets the server features.
        /// </summary>
        [CmDataMember]
        public List<string> ServerFeatures { get; set; }
    }
}
