namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Part of the public interface of <see cref="IDataVaultServerHostsController" />
    /// </summary>
    internal interface IDataVaultServerHostsExtensions : IDataVaultServerHostsDowntime,
        IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// Gets the name of this host to be used when logging
        /// </summary>
        string HostName { get; }

        /// <summary>
        /// Gets the base address which the selected endpoint is using and where its host is listening.
        /// </summary>
        /// <returns>The base address the WCF backend is using.</returns>
        string GetBaseAddress();
    }
}
