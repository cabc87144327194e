namespace Mivotor.Chromeleon.Data.Server.Replication
{
    using System;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Threading;

    using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
    using Mivotor.Chromeleon.Common.Services;
    using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Replication;
    using Mivotor.Chromeleon.Data.Common.TxpCreation.Client;
    using Mivotor.Chromeleon.Data.RawFileServer.Properties;

    using log4net;

    /// <summary>
    /// Defines a worker for the remote XVault sequence cache cleanup.
    /// </summary>
    internal sealed class RemoveXVaultSequenceWorker
    {
        #region private members
        /// <summary>
        /// The log.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(RemoveXVaultSequenceWorker));

        /// <summary>
        /// Max time a service should take to start before we consider it as a failure.
        /// </summary>
        private static readonly TimeSpan s_MaxServiceStartTime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Max time a service should take to stop before we consider it as a failure.
        /// </summary>
        private static readonly TimeSpan s_MaxServiceStopTime = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The done event to signal the caller.
        /// </summary>
        private readonly ManualResetEvent m_DoneEvent;
        #endregion

        #region public members
        /// <summary>
        /// The XVault cache cleanup type (successfull or failed download).
        /// </summary>
        public bool IsFailedDownload { get; private set; }

        /// <summary>
        /// Gets the item for what cleanup XVault cache is called.
        /// </summary>
        public TxpItemId TxpItemId { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the cache cleanup was successful.
        /// </summary>
        public bool Succeed { get; private set; }

        /// <summary>
        /// Gets the error message, if any.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveXVaultSequenceWorker"/> class.
        /// </summary>
        /// <param name="txpItemId">The TXP item id.</param>
        /// <param name="doneEvent">The resetEvent handle to signal the caller.</param>
        /// <param name="isFailedDownload">The XVault cache cleanup type (successfull or failed download).</param>
        public RemoveXVaultSequenceWorker(TxpItemId txpItemId, ManualResetEvent doneEvent, bool isFailedDownload)
        {
            // The item stays failed with a placeholder error until the callback has run.
            this.TxpItemId = txpItemId;
            this.Succeed = false;
            this.Error = "Not started, yet.";
            this.m_DoneEvent = doneEvent;
            this.IsFailedDownload = isFailedDownload;
        }

        /// <summary>
        /// Called by the intrgrity check thread and executes the remote sequence cache cleanup.
        /// </summary>
        /// <param name="threadContext">The thread context.</param>
        public void ThreadPoolCallback(object threadContext)
        {
            // The finally block sets the done event on every path so a waiting caller is always
            // released.
            try
            {
                s_Log.DebugFormat("RemoveXVaultSequenceWorker - thread [{0}] -[Failed Download Cleanup:{1}] started...", this.TxpItemId, this.IsFailedDownload);
                string error;
                if (Send(this.TxpItemId, out error, this.IsFailedDownload))
                {
                    this.Succeed = true;
                    this.Error = string.Empty;
                }
                else
                {
                    this.Succeed = false;
                    this.Error = error;
                }

                s_Log.DebugFormat("RemoveXVaultSequenceWorker - thread [{0}] result done...", this.TxpItemId);
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Format("RemoveXVaultSequenceWorker -thread [{0}] result done...", this.TxpItemId), ex);
                this.Succeed = false;
                this.Error = ex.Message;
            }
            finally
            {
                this.m_DoneEvent.Set();
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Requests the cleanup of the XVault sequence of this item.
        /// </summary>
        /// <param name="txpItemId">The TXP item id.</param>
        /// <param name="error">The error text.</param>
        /// <param name="isFailedDownload">The XVault cache cleanup type (successfull or failed download).</param>
        /// <returns>True: if reported correctly.</returns>
        private static bool Send(TxpItemId txpItemId, out string error, bool isFailedDownload)
        {
            try
            {
                // Checks run inside the try, so a null item or URL comes back as a false result
                // with an error message, not as an exception.
                if (txpItemId == null)
                {
                    throw new ArgumentNullException("txpItemId");
                }

                var xVaultSequenceUri = txpItemId.XVaultItemUrl;
                if (null == txpItemId.XVaultItemUrl)
                {
                    throw new InvalidOperationException("XVaultItemUrl must not be NULL.");
                }

                // The scheduler service must be running before the cleanup request; it is checked
                // again before each retry.
                AssureServiceIsRunning();
                TxpCreationServiceResult result = null;

                bool needToTryAgain = false;
                // The first attempt plus up to 3 retries on EndpointNotFoundException gives at
                // most 4 calls in total.
                var retries = 3;
                IDataVaultLoadBalancer dataVaultLoadBalancer = null;
                do
                {
                    try
                    {
                        // The load balancer is looked up once and reused on every retry.
                        if (dataVaultLoadBalancer == null)
                        {
                            dataVaultLoadBalancer =
                                DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(xVaultSequenceUri.GetDataVaultUrl(), false);
                        }

                        // Reset at the start of each attempt so that a successful call ends the
                        // loop.
                        needToTryAgain = false;
                        var txpCreationServiceClient = TxpCreationServiceClient.Create(dataVaultLoadBalancer);
                        if (isFailedDownload)
                        {
                            result = txpCreationServiceClient.CleanupXVaultSequence(xVaultSequenceUri, true);
                        }
                        else
                        {
                            result = txpCreationServiceClient.CleanupXVaultSequence(xVaultSequenceUri);
                        }
                    }
                    catch (EndpointNotFoundException)
                    {
                        // Once the retries run out, the exception is swallowed and the loop ends
                        // with result still null; VerifyResult then reports an unknown failure and
                        // Send returns false.
                        if (retries > 0)
                        {
                            s_Log.WarnFormat("Retry of XVault clean up. Left retries of 3: {0} - [{1}]", retries, txpItemId);
                            // A short pause plus a service check gives the scheduler endpoint time
                            // to come up before the next attempt.
                            Thread.Sleep(300);
                            AssureServiceIsRunning();
                            needToTryAgain = true;
                            retries--;
                        }
                    }
                }
                while (needToTryAgain);


                // evaluate result
                VerifyResult(out error, result, xVaultSequenceUri);
                // Returns false when VerifyResult reported an error; the error text is passed
                // back through the out parameter.
                return string.IsNullOrEmpty(error);
            }
            catch (Exception e)
            {
                error = e.Message;
                s_Log.Error("XVault sequence cleanup failed.", e);
            }

            return false;
        }

        /// <summary>
        /// Verify the result.
        /// </summary>
        /// <param name="error">The error text.</param>
        /// <param name="wcfResult">The WCF result.</param>
        /// <param name="xVaultSequenceUri">Uri of the XVault sequence.</param>
        private static void VerifyResult(out string error, TxpCreationServiceResult wcfResult, Uri xVaultSequenceUri)
        {
            error = string.Empty;
            // Success is only recognised by the result type; both "queued" and "done" count as
            // success and leave the error empty.
            if (wcfResult != null && wcfResult.ResultType == OperationResultTypeEnum.Done)
            {
                RemoveXVaultSequenceResult result = wcfResult.ResultHeader as RemoveXVaultSequenceResult;
                s_Log.Debug(result.IsQueued
                    ? string.Format("Cleanup of XVault sequence '{0}' is queued.", xVaultSequenceUri)
                    : string.Format("Cleanup of XVault sequence '{0}' is done.", xVaultSequenceUri));

                return;
            }
            else if (wcfResult != null && wcfResult.Error != null)
            {
                s_Log.ErrorFormat("Cleanup of XVault sequence '{0}' failed. Error :{1}", xVaultSequenceUri, wcfResult.Error.Message);
                error = wcfResult.Error.Message;
                return;
            }

            // A null result, or one with no recognised type and no error, is logged and
            // reported as an unknown error.
            error = string.Format("Cleanup of XVault sequence '{0}' failed. Error :unknown", xVaultSequenceUri);
            s_Log.Error(error);
        }

        /// <summary>
        /// Makes sure the scheduler service is running, starting or continuing it if needed. 
        /// </summary>
        /// <exception cref="InvalidOperationException">The scheduler service cannot be started.</exception>
        private static void AssureServiceIsRunning()
        {
            bool retry = false;
            // The loop runs once, and runs again only when the previous pass set retry, giving at
            // most 4 passes (startCount 0 to 3).
            for (int startCount = 0, maxRetries = 3; startCount == 0 || (retry && startCount <= maxRetries); startCount++)
            {
                retry = false;
                try
                {
                    const string serviceName = "ChromeleonSchedulerServer";
                    using (var service = ServiceControllerUtil.GetLocalServiceController(serviceName))
                    {
                        // The stopwatch is restarted before the second phase of a two-step wait,
                        // but its value is never read in this method.
                        var watch = Stopwatch.StartNew();
                        switch (service.Status)
                        {
                            case ServiceControllerStatus.Stopped:
                                service.Start();
                                service.WaitForStatus(ServiceControllerStatus.Running, s_MaxServiceStartTime);
                                break;
                            case ServiceControllerStatus.StartPending:
                            case ServiceControllerStatus.ContinuePending:
                                service.WaitForStatus(ServiceControllerStatus.Running, s_MaxServiceStartTime);
                                break;
                            case ServiceControllerStatus.StopPending:
                                // A stopping service has to reach Stopped before Start can be
                                // called; each wait has its own timeout.
                                service.WaitForStatus(ServiceControllerStatus.Stopped, s_MaxServiceStopTime);
                                watch.Reset();
                                watch.Start();
                                service.Start();
                                service.WaitForStatus(ServiceControllerStatus.Running, s_MaxServiceStartTime);
                                break;
                            case ServiceControllerStatus.PausePending:
                                // A pausing service is waited on until Paused, then continued.
                                service.WaitForStatus(ServiceControllerStatus.Paused, s_MaxServiceStopTime);
                                watch.Reset();
                                watch.Start();
                                service.Continue();
                                service.WaitForStatus(ServiceControllerStatus.Running, s_MaxServiceStartTime);
                                break;
                            case ServiceControllerStatus.Paused:
                                service.Continue();
                                service.WaitForStatus(ServiceControllerStatus.Running, s_MaxServiceStartTime);
                                break;
                            // The default case is placed before Running; case order has no effect
                            // in C#, so only statuses not listed here reach it.
                            default:
                                throw new NotImplementedException("Unknown service status: " + service.Status);
                            case ServiceControllerStatus.Running:
                                break;
                        }
                    }
                }
                catch (SchedulerClientException ex)
                {
                    string errorMsg = Resources.ErrorSchedulerServiceStartFailed;
                    // Only SchedulerClientException is retried, with a one-second pause; any other
                    // exception, including a WaitForStatus timeout, fails at once.
                    if (startCount < maxRetries)
                    {
                        retry = true;
                        s_Log.Warn(errorMsg, ex);
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        s_Log.Error(errorMsg, ex);
                        throw new InvalidOperationException(errorMsg, ex);
                    }
                }
                catch (Exception ex)
                {
                    string errorMsg = Resources.ErrorSchedulerServiceStartFailed;
                    s_Log.Error(errorMsg, ex);
                    throw new InvalidOperationException(errorMsg, ex);
                }
            }
        }
        #endregion
    }
}
