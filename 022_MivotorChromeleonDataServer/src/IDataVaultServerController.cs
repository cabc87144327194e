using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// The data vault server controller interface is implemented by the <see cref="DataVaultServerController" />.
    /// Instances of <see cref="DataServiceHostController" /> (which manage the service instances) need to access the
    /// controller.
    /// </summary>
    internal interface IDataVaultServerController :
        IDataVaultServerServiceConfiguration,
        IDataVaultServerHostsExtensions,
        IDataVaultServerHostsDowntime,
        IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// The hosted instances of the service.
        /// </summary>
        List<IDataServiceHost> Hosts { get; }

        /// <summary>
        /// Collection containing the DataItemInfo containers of the Vaults and the Server. If such a DataItemInfo is present in the collection
        /// and the access level is acceptable no exclusive access is granted and the Database file backup of the vault can commence.
        /// </summary>
        ICollection<DataItemInfo> DataSourceInfos { get; }

        /// <summary>
        /// Called by the server application object after successfully initializing and granting exclusive database
        /// access (if failed the Database Service will be not hosted at all).
        /// </summary>
        void OpenAllHosts(string[] args);

        /// <summary>
        /// Called by the server application object after the message pump in the server thread is exiting to cleanly
        /// close all hosted service instances.
        /// </summary>
        void CloseAllHosts(ReasonForClosing reasonForClosing);
    }
}
