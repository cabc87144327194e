using Mivotor.Chromeleon.Data.Common.Replication.Client;

namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
    /// <summary>
    /// Indicates which method has been used to provide a data source.
    /// </summary>
    public enum DownloadOperationMode
    {
        /// <summary>
        /// A data source of type url was given to the method.
        /// </summary>
        /// <remarks>
        /// Use this mode with <see cref="ITxpExecutionServiceClient.Download"/>.
        /// </remarks>
        Url
    }
}
