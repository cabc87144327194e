/*
 * Uploads one serialized transaction package to the Network Vault in chunks, then waits for the
 * vault to execute it. The constructor only sets up lazy factories: the load balancer, the raw
 * file client and the execution service client are created on first use, the latter two from the
 * same load balancer. Transmit serializes the package with protobuf and sends each chunk as temp
 * file data at a running offset. GetTxpExecutedResult then asks the execution service to wait for
 * the transaction and, on success, removes the stored save result.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using log4net;
    using Mivotor.Chromeleon.Data.Common.Replication.Client;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
    using Mivotor.Chromeleon.Data.Common.RawFileService;
    using Mivotor.Common.Serialization.ProtoBuf;

    /// <summary>
    /// Sends a transaction package (TXP) to the Network Vault and keeps track of
    /// which file data chunks have already been sent.
    /// MaxChunkSize allows for testing the file transfer because it will send more smaller chunks.
    /// </summary>
    internal class NetworkVaultWcfTxpTransmitter
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(NetworkVaultWcfTxpTransmitter));
        private readonly Lazy<IRawFileClient> m_LazyRemoteRawFileClient;
        private readonly Lazy<IDataVaultLoadBalancer> m_LazyLoadBalancer;
        private readonly Lazy<ITxpExecutionServiceClient> m_LazyTxpServiceClient;
        /// <summary>
        /// Offset of the next byte to send within the serialized package; it advances across chunks
        /// and is never reset, so one instance sends its package once.
        /// </summary>
        private long m_Pos;
        private ITxpExecutionServiceClient TxpServiceClient
        {
            get { return m_LazyTxpServiceClient.Value; }
        }

        /// <summary>
        /// The default chunk size is 1 MiB (1024*1024*1); smaller values make Transmit send more,
        /// shorter chunks.
        /// </summary>
        public NetworkVaultWcfTxpTransmitter(IReplicationFactory factory,
            TransactionPackage networkVaultCompatibleTxp, int maxChunkSize = 1024*1024*1)
        {
            if (factory == null) throw new ArgumentNullException("factory");
            if (networkVaultCompatibleTxp == null) throw new ArgumentNullException("networkVaultCompatibleTxp");

            MaxChunkSize = maxChunkSize;
            Package = networkVaultCompatibleTxp;
            m_LazyLoadBalancer =
                new Lazy<IDataVaultLoadBalancer>(
                    () => factory.GetDataVaultLoadBalancer(networkVaultCompatibleTxp.SequenceUri.GetDataVaultUrl()));
            // PublicationOnly lets concurrent first reads each run the factory, keeping the first
            // value to finish; the other Lazy fields use the default thread-safe mode, which runs
            // their factory once.
            m_LazyRemoteRawFileClient =
                new Lazy<IRawFileClient>(
                    () =>
                        factory.GetRemoteRawFileClient(LoadBalancer,
                            networkVaultCompatibleTxp.SequenceUri.GetDataVaultUrl()), LazyThreadSafetyMode.PublicationOnly);
            m_LazyTxpServiceClient =
                new Lazy<ITxpExecutionServiceClient>(() => factory.CreateLoadBalancedTxpExecutionClient(LoadBalancer));
        }

        public bool IsTransmitted { get; private set; }
        private IDataVaultLoadBalancer LoadBalancer
        {
            get { return m_LazyLoadBalancer.Value; }
        }
        private int MaxChunkSize { get; set; }
        private TransactionPackage Package { get; set; }
        private IRawFileClient RemoteRawFileClient
        {
            get { return m_LazyRemoteRawFileClient.Value; }
        }

        /// <summary>
        /// Removes, through ReplicationHelper, the vault's temp data for the package's XVault
        /// sequence item under a fixed result id; it is called only after a successful execution.
        /// </summary>
        private void DeleteNetworkSaveResult()
        {
            s_Log.Debug("Deleting network save result");
            Guid resultId = Guid.Parse("C8349945-B05F-4961-977C-4B141694AAE2");

            ReplicationHelper.PerformRemoteRawFileClientCall(
                () =>
                    RemoteRawFileClient.RemoveTempData(Package.SequenceUri.GetDataVaultUrl().ItemName(),
                        Package.XVaultSequenceItemId, resultId), RemoteRawFileClient);
            s_Log.Debug("Network save result deleted");
        }

        /// <summary>
        /// Transmit the package to the Network Vault.
        /// </summary>
        /// <returns>True if the package has been transmitted, otherwise false.</returns>
        public bool Transmit()
        {
            s_Log.DebugFormat("Transmit called for txp id: {0}", Package.TransactionId);
            // A repeated call returns true without resending, so the offset is not advanced twice.
            if (IsTransmitted)
            {
                s_Log.WarnFormat("Package already transmitted: {0}", Package.TransactionId);
                return true;
            }

            // Serialize the Package into a byte array
            byte[] serializedPackage;
            using (MemoryStream stream = new MemoryStream())
            {
                ProtoBufImpl.Serialize(stream, Package);
                serializedPackage = stream.ToArray();
            }

            // Create an enumerator that give a list of length to read in ascending order
            long startPos = 0;  // don't change this as file must start at 0
            // Each chunk is copied from m_Pos, so the lengths must not add up to more than the
            // serialized length, or Array.Copy throws.
            List<long> chunkLengths = ReplicationHelper.GetFileDataChunkLengths(MaxChunkSize, serializedPackage.Length, startPos).ToList();
            // An empty list is only logged: nothing is sent, yet the package is still marked
            // transmitted and true is returned.
            if (chunkLengths.Count == 0)
            {
                s_Log.ErrorFormat("It seems we have an empty transaction package '{0}' to transmit",
                    Package.TransactionId);
            }

            foreach (long chunkLength in chunkLengths)
            {
                // Transfer the source file in chuncks between client and server
                byte[] tempData = new byte[chunkLength];

                // For example, with lengths 1048576 and 500, the first chunk copies from offset 0
                // and the second from offset 1048576, and that offset is passed along with each
                // chunk.
                Array.Copy(serializedPackage, m_Pos, tempData, 0, tempData.Length);

                // If this call throws, the exception leaves Transmit with IsTransmitted false and
                // m_Pos at the start of the failed chunk.
                ReplicationHelper.PerformRemoteRawFileClientCall(
                    () =>
                        RemoteRawFileClient.AddTempFileData(Package.SequenceUri.GetDataVaultUrl().ItemName(),
                            Package.XVaultSequenceItemId, Package.TransactionId, Package.TransactionId, m_Pos, tempData),
                    RemoteRawFileClient);
                m_Pos += tempData.Length;
            }
            // Transmit returns true on every path that does not throw; failures reach the caller
            // as exceptions.
            IsTransmitted = true;

            s_Log.DebugFormat("Transmitted txp id: {0}", Package.TransactionId);
            return true;
        }

        public WaitForTxpExecutionResult GetTxpExecutedResult()
        {
            s_Log.Debug("Waiting for txp execution...");
            WaitForTxpExecutionResult result;

            try
            {
                TxpItemId itemId =
                    new TxpItemId(Package.XVaultSequenceItemId, Package.XVaultSequenceUri, Package.SequenceUri,
                        Package.NetVaultSequenceItemId);
                result = TxpServiceClient.WaitForTxpExecution(itemId, Package.TransactionId);
                // The stored save result is removed only on Succeeded; any other state leaves it
                // in place.
                if (result.State == WaitForResultState.Succeeded)
                {
                    DeleteNetworkSaveResult();
                }
                s_Log.DebugFormat("Waiting for txp execution returned: {0}", result.State);
            }
            catch (Exception e)
            {
                // Every exception, including one from the deletion after a successful wait,
                // becomes an error result: TimeoutException maps to TimeoutReached, anything else
                // to UnknownError, and the message is copied into ErrorMessage.
                s_Log.Error("Waiting for txp execution failed", e);
                result = new WaitForTxpExecutionResult();
                if (e is TimeoutException)
                {
                    result.State = WaitForResultState.TimeoutReached;
                }
                else
                {
                    result.State = WaitForResultState.UnknownError;
                }
                result.ErrorMessage = e.Message;
            }

            return result;
        }
    }
}
