/*
 * Replicates one transaction package into the data vault of its XVault sequence URI by pairing a
 * raw file executor with a database transaction executor. Execute applies raw files first, then
 * runs the database transaction, commits the raw file transaction, commits the database and
 * finally removes temporary raw data. Any exception rolls back whichever parts were opened and
 * becomes a failed result instead of being rethrown. Callers therefore read success from the
 * returned result.
 */
using System;

using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Executes the XVault replication via XVault service instane -> is in the processes of getting deprecated
    /// in favor of <see cref="NetworkTxpExecutor"/>
    /// </summary>
    internal class XVaultServiceTxpExecutor : ITxpExecutor
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(XVaultServiceTxpExecutor));

        public XVaultServiceTxpExecutor(IDataVaultServiceFacadeFactory dataVaultServiceFacadeFactory,
                                        IReplicationFactory replicationFactory)
        {
            if (dataVaultServiceFacadeFactory == null)
            {
                throw new ArgumentNullException("dataVaultServiceFacadeFactory");
            }
            if (replicationFactory == null)
			{
				throw new ArgumentNullException("replicationFactory");
			}

	        ReplicationFactory = replicationFactory;
            DataVaultServiceFacadeFactory = dataVaultServiceFacadeFactory;
        }

        private IReplicationFactory ReplicationFactory { get; set; }
        private IDataVaultServiceFacadeFactory DataVaultServiceFacadeFactory { get; set; }

        public TxpExecutionResult Execute(TransactionPackage txp)
        {
            if (txp == null)
            {
                throw new ArgumentNullException("txp");
            }

            // These stay null until built, so the catch block can tell how far execution got
            // before the failure.
            TxpExecutionResult result = null;
            XVaultTxpExecutor commitExecutor = null;
            XVaultRawFileExecutor rawFileExecutor = null;

            var rawFileTransaction = Guid.Empty;
            try
            {
                var targetDataVaultUrl = txp.XVaultSequenceUri.GetDataVaultUrl();

                var rawFileClient = ReplicationFactory.GetLocalRawFileClient(targetDataVaultUrl);
                var dataBaseAccess = new DataBaseAccess(targetDataVaultUrl, DataVaultServiceFacadeFactory);
                commitExecutor = new XVaultTxpExecutor(targetDataVaultUrl,
                                                       DataVaultServiceFacadeFactory,
                                                       ReplicationFactory);
                // Maps source item ids to target item ids, so the raw file executor can find the
                // raw files already stored on the target for updated items.
                var idMap = dataBaseAccess.GetSourceItemIdTargetItemIdMap(txp);
                rawFileExecutor = new XVaultRawFileExecutor(txp,
                                                            rawFileClient,
                                                            dataBaseAccess,
                                                            idMap);

                // Opens and fills a raw file transaction before the database work. The returned id
                // stays Guid.Empty when no raw file needed applying.
                rawFileTransaction = rawFileExecutor.InsertOrUpdate();

                result = commitExecutor.Execute(txp);

                // Raw file data is committed before the database transaction is committed.
                if (rawFileTransaction != Guid.Empty)
                {
                    rawFileExecutor.Commit(rawFileTransaction);
                }

                commitExecutor.Commit();
                // Cleanup logs and swallows its own errors, so leftover temp data never fails an
                // otherwise committed package.
                rawFileExecutor.Cleanup();
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Format("Failed to execute transaction package: {0}",
                                          txp.TransactionId),
                            ex);
                try
                {
                    // Only a raw file transaction that was actually opened is rolled back, and
                    // Rollback also logs and swallows its own failures.
                    if (rawFileExecutor != null && rawFileTransaction != Guid.Empty)
                    {
                        rawFileExecutor.Rollback(rawFileTransaction);
                    }

                    // A missing result means the failure came before or inside the database
                    // execution. The new failed result is marked as already rolled back, so no
                    // database rollback is attempted here.
                    if (result == null)
                    {
                        result = new TxpExecutionResult
                        {
                            ErrorMessage = ex.Message,
                            DatabaseTransactionInstanceId = null,
                            SaveResult = null,
                            Success = false,
                            TransactionIsAlreadyRollbacked = true
                        };
                    }
                    else
                    {
                        // A failed result keeps its own error; only one still reading as successful
                        // is turned into a failure.
                        if (result.Success)
                        {
                            result.Success = false;
                            result.ErrorMessage = ex.Message;
                        }
                        // if rollback went wrong it stands that the transaction cannot be processed
                        if (!result.TransactionIsAlreadyRollbacked && commitExecutor != null)
                        {
                            commitExecutor.Rollback();
                            result.TransactionIsAlreadyRollbacked = true;
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // Failures during rollback are only logged, so Execute still returns the
                    // failed result.
                    s_Log.Error(string.Format("Failed to rollback transaction: {0}", txp.TransactionId), ex1);
                }
            }

            return result;
        }
    }
}
