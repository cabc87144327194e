using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The host object for the vaults. The implementation is <see cref="SingleClientDfsDataVaultServiceHost" /> and <see cref="DataVaultServiceHost" />
    /// </summary>
    internal interface IDataVaultServiceHost : IDataServiceHost
    {
        /// <summary>
        /// The configuration of the data vault host.
        /// </summary>
        DataVaultConfiguration Configuration { get; }

        /// <summary>
        /// Unpublishes the service in discovery. Use this method before closing the data service e.g. for a renaming.
        /// </summary>
        void Unpublish();
    }
}
