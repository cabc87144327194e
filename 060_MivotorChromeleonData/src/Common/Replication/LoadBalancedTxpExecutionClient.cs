// Transaction package execution client that talks to the data vault's current load balancer and
// moves to another one when the current one cannot be reached; no file declared it (TxpServiceCache
// and 061's ReplicationFactory create it). The blacklist time is the one ReplicationHelper uses.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    public sealed class LoadBalancedTxpExecutionClient : ILoadBalancedTxpExecutionClient
    {
        /// <summary>
        /// 300000 ms is five minutes, the time passed to BlacklistLoadBalancer for a server that
        /// failed.
        /// </summary>
        private const int BlacklistTimeoutMilliseconds = 300000;

        private readonly IDataVaultLoadBalancer m_LoadBalancer;
        /// <summary>
        /// Takes a host name and returns a client. Create passes TxpExecutionServiceClient.Create,
        /// while the internal constructor accepts any factory. It is not null-checked, so a null
        /// factory fails only on the first call.
        /// </summary>
        private readonly Func<string, ITxpExecutionServiceClient> m_CreateClient;
        /// <summary>
        /// m_Client and m_ClientServer are always set and cleared together. m_ClientServer records
        /// the LoadBalancer instance that m_Client was built for.
        /// </summary>
        private ITxpExecutionServiceClient m_Client;
        private LoadBalancer m_ClientServer;

        internal LoadBalancedTxpExecutionClient(IDataVaultLoadBalancer loadBalancer, Func<string, ITxpExecutionServiceClient> createClient)
        {
            m_LoadBalancer = loadBalancer ?? throw new ArgumentNullException("loadBalancer");
            m_CreateClient = createClient;
            // With attempt starting at 0, this default allows one retry, so each call is tried at
            // most twice.
            MaxRetryCount = 1;
        }

        public static ILoadBalancedTxpExecutionClient Create(IDataVaultLoadBalancer loadBalancer)
        {
            return new LoadBalancedTxpExecutionClient(loadBalancer, TxpExecutionServiceClient.Create);
        }

        public int MaxRetryCount { get; set; }

        /// <summary>
        /// Only communication and timeout failures count as retryable. Any other exception leaves
        /// Call at once, and the current client is kept.
        /// </summary>
        public bool CouldBeResolvedByRetry(Exception exception)
        {
            return exception is CommunicationException || exception is TimeoutException;
        }

        /// <summary>
        /// Runs the call on the current load balancer; when it cannot be reached, that server is
        /// blacklisted and the call is repeated (at most MaxRetryCount times) on the next one.
        /// </summary>
        private T Call<T>(Func<ITxpExecutionServiceClient, T> call)
        {
            for (int attempt = 0; ; attempt++)
            {
                // Read anew on every attempt, so after a blacklisting the loop uses whichever
                // entry the load balancer now reports as current.
                LoadBalancer server = m_LoadBalancer.CurrentLoadBalancer;
                // ReferenceEquals means a new client is built only when a different LoadBalancer
                // object is returned, not when an equal one is.
                if (m_Client == null || !ReferenceEquals(server, m_ClientServer))
                {
                    DisposeClient();
                    // Client creation is outside the try, so an exception from the factory is
                    // never retried. It leaves m_Client null, and the next call tries again.
                    m_Client = m_CreateClient(server.HostName);
                    m_ClientServer = server;
                }

                try
                {
                    return call(m_Client);
                }
                catch (Exception ex) when (attempt < MaxRetryCount && CouldBeResolvedByRetry(ex))
                {
                    // The exception filter decides before unwinding. Once attempt reaches
                    // MaxRetryCount, or the error is not retryable, the exception propagates
                    // unchanged. With MaxRetryCount 1, attempt 0 times out and the server is
                    // blacklisted, attempt 1 runs on the new current entry, and any failure there
                    // is thrown. The flag passed is true only when the load balancer's Count is
                    // above one.
                    m_LoadBalancer.BlacklistLoadBalancer(server, m_LoadBalancer.Count > 1, BlacklistTimeoutMilliseconds);
                    // Dropping the client makes the next attempt build a fresh one, even if the
                    // same entry is still current.
                    DisposeClient();
                }
            }
        }

        private void Call(Action<ITxpExecutionServiceClient> call)
        {
            // Routes a void call through the generic retry loop; the true it returns is discarded.
            Call(client => { call(client); return true; });
        }

        private void DisposeClient()
        {
            (m_Client as IDisposable)?.Dispose();
            // Clearing both fields makes the null check in Call rebuild the client on its next
            // use.
            m_Client = null;
            m_ClientServer = null;
        }

        /// <summary>
        /// Releases only the current client, not the load balancer. A later call builds a new
        /// client again.
        /// </summary>
        public void Dispose()
        {
            DisposeClient();
        }

        /// <summary>
        /// Each operation is a one-line delegate through Call, so all of them get the same
        /// failover. A retried call is sent again in full, writes such as SaveTransactionPackage
        /// included.
        /// </summary>
        public ReplicationServerInfo GetServerInfo() => Call(c => c.GetServerInfo());

        public TxpExecutionServiceResult ExecuteTransmitTxpCommand(TransactionPackage txp) => Call(c => c.ExecuteTransmitTxpCommand(txp));

        public SaveTxpResult SaveTransactionPackage(TxpItemId txpItemId, TransactionPackage package) => Call(c => c.SaveTransactionPackage(txpItemId, package));

        public DataVaultProperties GetDataVaultProperties(Uri dataVaultUri) => Call(c => c.GetDataVaultProperties(dataVaultUri));

        public TxpExecutionServiceResult Download(TransactionPackage txp, Uri url, bool useBinary) => Call(c => c.Download(txp, url, useBinary));

        public WaitForTxpExecutionResult WaitForTxpExecution(TxpItemId txpItemId, Guid transactionPackage) => Call(c => c.WaitForTxpExecution(txpItemId, transactionPackage));

        public WaitForTxpExecutionResult WaitForTxpExecution(TxpItemId txpItemId, Guid transactionPackage, TimeSpan waitForTimeout) => Call(c => c.WaitForTxpExecution(txpItemId, transactionPackage, waitForTimeout));

        public bool RemoveRedirectInfo(TxpItemId txpItemId) => Call(c => c.RemoveRedirectInfo(txpItemId));

        public OperationStatusResponse GetOperationStatus(OperationTaskId taskIdentifier) => Call(c => c.GetOperationStatus(taskIdentifier));

        public OperationTaskId GetDownloadOperationId(DownloadOperationParams parameters) => Call(c => c.GetDownloadOperationId(parameters));

        public OperationTaskId GetUploadOperationId(UploadOperationParams parameters) => Call(c => c.GetUploadOperationId(parameters));

        public OperationTaskId SynchronizeRawData(SyncOperationParams parameters) => Call(c => c.SynchronizeRawData(parameters));

        public void CancelOperation(OperationTaskId operationTaskId) => Call(c => c.CancelOperation(operationTaskId));

        public bool RemoveOperation(OperationTaskId operationTaskId) => Call(c => c.RemoveOperation(operationTaskId));

        public bool IsValidTaskIdentifier(string taskIdentifier) => Call(c => c.IsValidTaskIdentifier(taskIdentifier));

        public Guid GetLastUploadedTxp(TxpItemId txpItemId) => Call(c => c.GetLastUploadedTxp(txpItemId));

        public IList<Guid> GetUploadedTxp(TxpItemId txpItemId) => Call(c => c.GetUploadedTxp(txpItemId));

        public ReplicateResult ReplicateTransactionPackages(TxpItemId txpItemId, IList<ReplicationPackage> packages) => Call(c => c.ReplicateTransactionPackages(txpItemId, packages));

        /// <summary>
        /// As with the other operations, a failure left after the retries reaches the caller as the
        /// original exception.
        /// </summary>
        public CleanUpTempDataResult CleanupTempData(TxpItemId txpItemId) => Call(c => c.CleanupTempData(txpItemId));
    }
}
