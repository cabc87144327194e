using System;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;

namespace Mivotor.Chromeleon.Data.Common.TxpCreation.Client
{
    /// <summary>
    /// Requests transaction packages for x-vault sequences and deletes their temporary data on the
    /// server. The overload with isFailedDownload tells the server whether the download failed or
    /// succeeded.
    /// </summary>
    public interface ITxpCreationServiceClient
    {
        /// <summary>
        /// Requests to create a Transaction Package for the Sequence specified by xVaultSequenceUri. 
        /// </summary>
        /// <param name="sequenceUri">The Sequence item Uri</param>
        /// <param name="controllerUri">The Controller item Uri</param>
        TxpCreationServiceResult RequestTxp(Uri sequenceUri, Uri controllerUri);

        /// <summary>
        /// Deletes data for the xVaultSequence specified by xVaultSequenceURI from the servers temporary folder on the x-Vault server.
        /// </summary>
        TxpCreationServiceResult CleanupXVaultSequence(Uri xVaultSequenceUri);

        /// <summary>
        /// Deletes data for the xVaultSequence specified by xVaultSequenceURI from the servers temporary folder on the x-Vault server.
        /// </summary>
        /// <param name="xVaultSequenceUri">The xVaultSequence Uri</param>
        /// <param name="isFailedDownload">Indicate the xVaultSequence dowloading failed(true) or successful(false)</param>
        TxpCreationServiceResult CleanupXVaultSequence(Uri xVaultSequenceUri, bool isFailedDownload);

        /// <summary>
        /// The load balancer this client currently uses to reach the server.
        /// </summary>
        LoadBalancer LoadBalancerInUse { get; }
    }
}
