using System;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>
    /// Factory to create instances that are mostly replication related.
    /// </summary>
    public interface IReplicationFactory
    {
        /// <summary>
        /// Creates a <see cref="ISequenceEngine"/>
        /// </summary>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        ISequenceEngine CreateSequenceEngine(TxpItemId txpItemId);

        /// <summary>
        /// Creates an instance that allows access to the database of an x-vault.
        /// </summary>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        IDataBaseAccess CreateDataBaseAccess(Uri dataVaultUri);

        /// <summary>
        /// Creates an instance that allows execution of transaction packs which transmits redirected item commands from the x-vault to their respective x-vault if the x-vault service is capable to.
        /// </summary>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        ILoadBalancedTxpExecutionClient CreateLoadBalancedTxpExecutionClient(IDataVaultLoadBalancer dataVaultLoadBalancer);

        /// <summary>
        /// Creates an instance that allows to communicate with the x-vault service of an x-vault.
        /// </summary>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        ITxpExecutionServiceClient CreateTxpServiceClient(Uri dataVaultUri);

        /// <summary>
        /// Creates an instance that allows to communicate with the x-vault service of an x-vault.
        /// </summary>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        ITxpExecutionServiceClient CreateTxpServiceClient(string hostName);

        /// <summary>
        /// Creates an instance that allows to communicate with the x-vault service of the remote x-vault data vault.
        /// </summary>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        IRemoteSequenceClientWcfExecutor CreateRemoteSequenceClientWcfExecutor(TxpItemId txpItemId);

        /// <summary>
        /// Creates a client that can be used to access the raw file service of the given data vault URL.
        /// </summary>
        /// <param name="redirectedItemUrl">URL of the data vault to access.</param>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        IRawFileClient GetRemoteRawFileClient(Uri redirectedItemUrl);

        /// <summary>
        /// Creates a client that can be used to access the raw file service of the given data vault URL with the help of given load balancer object.
        /// </summary>
        /// <param name="dataVaultLoadBalancer">Load balancer object used to access the remote raw file service instance.</param>
        /// <param name="dataVaultUri">URL of the data vault to access</param>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        IRawFileClient GetRemoteRawFileClient(IDataVaultLoadBalancer dataVaultLoadBalancer, Uri dataVaultUri);

        /// <summary>
        /// Creates a client that can be used to access the raw file service of the local x-vault.
        /// </summary>
        /// <param name="dataVaultUri">URL of the data vault to access. Must be an URL from the local machine.</param>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        ILocalRawFileClient GetLocalRawFileClient(Uri dataVaultUri);

        /// <summary>
        /// Creates a client that can be used to access the raw file service of the local x-vault.
        /// with the help of give <see cref="IDataVaultServiceFacadeFactory"/> - instance
        /// </summary>
        /// <param name="dataVaultUri">URL of the data vault to access. Must be an URL from the local machine.</param>
        /// <param name="factory"><see cref="IDataVaultServiceFacadeFactory"/> - instance</param>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        ILocalRawFileClient GetLocalRawFileClient(Uri dataVaultUri, IDataVaultServiceFacadeFactory factory);

        /// <summary>
        /// Creates an instance that can be used to use the correct data vault URL for access to the server.
        /// </summary>
        /// <param name="dataVaultUri">URL of the data vault to access.</param>
        /// <remarks>
        /// It is up to the caller to dispose of the returned instance when it is no longer needed.
        /// </remarks>
        IDataVaultLoadBalancer GetDataVaultLoadBalancer(Uri dataVaultUri);

        /// <summary>
        /// Creates an instance that is able to create instances of <see cref="IDataVaultServiceFacade"/>.
        /// </summary>
        /// <remarks>
        /// This factory is supposed to replace direct access to the <see cref="DataVaultServiceFacadeFactory"/> class.
        /// </remarks>
        IDataVaultServiceFacadeFactory GetDataVaultServiceFacadeFactory();
    }
}
