using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Normally only one instance of each service type is created at any one time  (except the single VaultService
    /// which creates the number of hosted instances according to the elements defined in
    /// <see cref="SingleClientDataVaultServicesFragment" />.
    /// </summary>
    internal interface IDataServiceHostCreator
    {
        /// <summary>
        /// Create the hosting instance of the DataServerService.
        /// Typically done at application startup (<seealso cref="DataServerController.HostConfigureAndOpen" />).
        /// </summary>
        /// <returns>The <see cref="IDataServiceHost" /> instance</returns>
        IDataServiceHost CreateDataServerServiceHost(IDataVaultServerController controller, DataItemInfo serverInfo);

        /// <summary>
        /// Create the host object for the DataVaultService.
        /// </summary>
        /// <param name="configuration">The DataVault configuration, needed to "publish" the vault with appropriate
        /// endpoints into the discovery service.</param>
        IDataServiceHost CreateDataVaultServiceHost(IDataVaultServerController controller, DataItemInfo info, DataVaultConfiguration configuration);

        /// <summary>
        /// Create the host object for the LegacyDataSourceService.
        /// </summary>
        IDataServiceHost CreateLegacyDataSourceServiceHost(IDataVaultServerController controller, DataItemInfo info, DataVaultConfiguration configuration);
    }
}
