using System;
using System.Threading;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;

using log4net;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Defines a worker for the remote redirect info removal.
    /// </summary>
    internal sealed class RemoveRemoteSequenceRedirectInfoWorker
    {
        #region private members
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(RemoveRemoteSequenceRedirectInfoWorker));

        /// <summary>
        /// The done event to signal the caller.
        /// </summary>
        private readonly ManualResetEvent m_DoneEvent;
        #endregion

        #region public members
        /// <summary>
        /// Gets the item for what remove is called.
        /// </summary>
        public TxpItemId TxpItemId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the remove was successful.
        /// </summary>
        public bool Succeed { get; private set; }

        /// <summary>
        /// Gets the error message, if any.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a retry is possible.
        /// </summary>
        public bool RetryPossible { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveRemoteSequenceRedirectInfoWorker"/> class.
        /// </summary>
        /// <param name="txpItemId">The TXP item id.</param>
        /// <param name="doneEvent">The resetEvent handle to signal the caller.</param>
        public RemoveRemoteSequenceRedirectInfoWorker(TxpItemId txpItemId, ManualResetEvent doneEvent)
        {
            // Stays in the "not started" state until the callback runs, so a caller that reads the
            // result without waiting sees a failure with retry allowed.
            this.TxpItemId = txpItemId;
            this.Succeed = false;
            this.Error = "Not started, yet.";
            this.RetryPossible = true;
            this.m_DoneEvent = doneEvent;
        }

        /// <summary>
        /// Called by the intrgrity check thread and executes the remote redirect info removal.
        /// </summary>
        /// <param name="threadContext">The thread context.</param>
        public void ThreadPoolCallback(object threadContext)
        {
            // Every path ends in the finally block so the done event is always set; a caller
            // blocked on the event would otherwise wait forever.
            try
            {
                s_Log.DebugFormat("RemoveRemoteSequenceRedirectInfoWorker Thread -  [{0}] started ... [{0}]", this.TxpItemId);
                int errorCode;
                string error;
                if (Send(this.TxpItemId, out error, out errorCode))
                {
                    this.Succeed = true;
                    this.Error = string.Empty;
                }
                else
                {
                    this.Error = error;
                    // Only positive codes from GetErrorCode allow a retry; -1 (unclassified or
                    // unevaluable) and 0 (no exception, just a false result) do not.
                    this.RetryPossible = errorCode > 0;
                }
                s_Log.DebugFormat("RemoveRemoteSequenceRedirectInfoWorker Thread -  [{0}] stopped ... ", this.TxpItemId);
            }
            catch (Exception ex)
            {
                // An exception that escapes Send is treated as permanent, so retry is turned off
                // here, unlike the failed-send branch.
                s_Log.Error(string.Format("RemoveRemoteSequenceRedirectInfoWorker Thread - [{0}] exception ...", this.TxpItemId), ex);
                this.Succeed = false;
                this.Error = ex.Message;
                this.RetryPossible = false;
            }
            finally
            {
                this.m_DoneEvent.Set();
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// The remote sequence info setter.
        /// </summary>
        /// <param name="txpItemId">The sequenceInfo item.</param>
        /// <param name="error">The error text.</param>
        /// <param name="errorCode">The error code if there is any.</param>
        /// <returns>True: if reported correctly.</returns>
        private static bool Send(TxpItemId txpItemId, out string error, out int errorCode)
        {
            // Defaults for the outcome where no exception is thrown but nothing is removed: code
            // 0, which the caller reads as no retry.
            error = string.Empty;
            errorCode = 0;

            try
            {
                IDataBaseAccess dataBaseAccess = new DataBaseAccess(txpItemId.XVaultItemUrl.GetDataVaultUrl(), new DataVaultServiceFacadeFactory());
                IXVaultRedirectInfoCheck info = new XVaultRedirectInfoCheck(dataBaseAccess);

                // The redirect info at the source vault is checked before removal; if the check
                // fails, the throw is caught below and gets an error code like any other failure.
                if (!info.CheckActiveRedirectInfo(txpItemId))
                {
                    throw new InvalidOperationException("Invalid redirect info found for " + txpItemId.XVaultItemUrl + " .");
                }

                // Determine the load balancer to remove the redirect info from.
                IDataVaultLoadBalancer dataVaultLoadBalancer = DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(txpItemId.RedirectedItemUrl.GetDataVaultUrl(), false);
                // Removal goes to the vault of the redirected item, not the vault the item was
                // moved from.
                ILoadBalancedTxpExecutionClient txpExecutionServiceClient = LoadBalancedTxpExecutionClient.Create(dataVaultLoadBalancer);

                // A null client falls through to return false with error code 0, so that case is
                // never retried.
                if (txpExecutionServiceClient != null)
                {
                    return txpExecutionServiceClient.RemoveRedirectInfo(txpItemId);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                errorCode = GetErrorCode(ex);
            }

            return false;
        }

        /// <summary>
        /// Get the error code. 
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The error code.</returns>
        private static int GetErrorCode(Exception exception)
        {
            // Maps an exception to a retry code: 1 to 4 are retryable cases and -1 means no retry.
            try
            {
                int errorCode = -1;

                ReplicationServiceClientException replicationServiceClientException = exception as ReplicationServiceClientException;
                if (replicationServiceClientException != null)
                {
                    // A client exception carries no code of its own; only its inner exception
                    // decides, and without one the result stays -1.
                    if (replicationServiceClientException.InnerException != null)
                    {
                        errorCode = GetErrorCode(replicationServiceClientException.InnerException);
                    }
                }
                else
                {
                    TemporaryException temporaryException = exception as TemporaryException;
                    if (temporaryException != null)
                    {
                        // Server error code 5 is mapped to 1, which the caller treats as
                        // retryable.
                        if (temporaryException.ErrorCode != null && temporaryException.ErrorCode == 5)
                        {
                            // Special case when the passed vault url parameter is not a redirected item.
                            return 1;
                        }
                    }

                    // The order matters because EndpointNotFoundException derives from
                    // CommunicationException; putting the broader check first would turn code 2
                    // into 3.
                    if (exception as EndpointNotFoundException != null)
                    {
                        return 2;
                    }
                    else if (exception as CommunicationException != null)
                    {
                        return 3;
                    }
                    else if (exception as TimeoutException != null)
                    {
                        return 4;
                    }
                }

                if (errorCode == -1)
                {
                    s_Log.Error("Retry not possible for exception type", exception);
                }

                return errorCode;
            }
            catch (Exception ex)
            {
                s_Log.Error("Could not evaluate errror code.", ex);
            }

            // An exception while classifying is logged and reported as not retryable.
            return -1;
        }
        #endregion
    }
}
