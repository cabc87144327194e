/*
 * Tracks operations that download a sequence from an instrument controller. A request registers a
 * Download and starts a thread that asks a load-balanced TxP creation service for a transaction
 * package, retrying across balancers when a call fails. When the package comes back through
 * Execute, Finalize either fails the download with the package's client exception or hands it to a
 * DownloadTxpThread worker. Status polls through GetOperationStatus report each download, fail
 * requests outstanding longer than a timeout, and drop finished entries from the list. The list
 * and every status field are read and written under the static s_Lock, which all engine instances
 * share.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using log4net;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.TxpCreation.Client;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Implements both the request side and the Execute callback, so the same download list follows
    /// a download from its request to the arrival of its package.
    /// </summary>
    class DownloadTxpEngine : IDownloadTxpEngine, ITxpExecutor
    {
        #region Private Statics

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DownloadTxpEngine));
        private static readonly bool s_IsDebugLoggingEnabled = s_Log.IsDebugEnabled;
        /// <summary>
        /// Static, so one lock covers the download lists of every engine instance and the status
        /// fields of each Download; any new access to those must take it too.
        /// </summary>
        internal static readonly object s_Lock = new object();
        /// <summary>
        /// In milliseconds: 300000 ms is five minutes. SetTimeoutFromEnvironment may replace it
        /// once per process from REQUEST_TXP_TIMEOUT.
        /// </summary>
        private static int s_RequestTxPTimeout = 300000; //five minutes
        /// <summary>
        /// Static flag that makes SetTimeoutFromEnvironment read the environment only once per
        /// process; it is only read and set under s_Lock.
        /// </summary>
        private static bool s_RunOnce;
        #endregion

        private readonly IReplicationFactory m_Factory;
        private readonly Downloads m_ListOfDownloads = new Downloads();

        public DownloadTxpEngine(IReplicationFactory factory)
        {
            // A failed scheduler logon is logged and rethrown, so the engine is never built
            // without a logon.
            if (!LogonData.IsLoggedOn)
            {
                try
                {
                    LogonData.DoSchedulerLogon();
                }
                catch (Exception logonException)
                {
                    s_Log.Error("TXPDL Error - Download logon failed.", logonException);
                    throw;
                }
            }

            m_Factory = factory;
        }

        /// <summary>
        /// Looks the download up under the lock, then works outside it. A missing download, a
        /// missing controller URL or a missing package leaves the result as it was first created.
        /// </summary>
        private TxpExecutionResult Finalize(OperationTaskId taskId)
        {
            var result = new TxpExecutionResult();

            Download download;
            lock (s_Lock)
            {
                download = m_ListOfDownloads[taskId];
            }
            if (download != null && download.ControllerUrl != null)
            {
                try
                {
                    if (download.Txp != null)
                    {
                        //If the TxP fails to execute in the TxPE, then the Transaction package will have a (ALILimsClientException) in its Exception property.  In this case, we
                        //  Abort the operation as the error was outside of Data Vault's control
                        if (download.Txp.ClientExceptionString != null)
                        {
                            // Written under the lock because GetOperationStatus reads and removes
                            // these fields from other threads; IsComplete makes the next poll drop
                            // the entry.
                            lock (s_Lock)
                            {
                                download.Status.OperationStatus = OperationStatus.Failed;
                                download.Status.ErrorMessage = download.Txp.ClientExceptionString;
                                download.IsComplete = true;
                            }
                            result.ErrorMessage = download.Txp.ClientExceptionString;
                            result.Success = false;
                            return result;
                        }

                        // The worker runs asynchronously, so the returned result only shows that
                        // the handoff did not throw, not that the download succeeded.
                        var dl = new DownloadTxpThread(m_Factory);
                        dl.RunWorkerAsync(download);
                    }
                }
                catch (Exception e)
                {
                    s_Log.Error(string.Format("TXPDL Error - Failed to Finalize download of '{0}'. {1}", download.RemoteUrl, download.TaskId), e);
                    result.ErrorMessage = e.ToString();
                    result.Success = false;
                }

            }
            return result;
        }

        /// <summary>
        /// At most one download per remote item can be in the list. A duplicate request is failed
        /// on the caller's status object and is never added, so polls for its task id see
        /// UnknownOperation.
        /// </summary>
        public void DownloadRequestOfInstrumentController(DownloadOperationTaskStatus downloadOperationTaskStatus)
        {
            DownloadOperationParams downloadOperationParams = downloadOperationTaskStatus.DownloadOperationParams;
            if (s_IsDebugLoggingEnabled)
            {
                s_Log.DebugFormat("TXPDL - Start DownloadRequestOfInstrumentController. {0} {1}", downloadOperationParams.RemoteItem.ItemName(), downloadOperationTaskStatus.Taskid);
            }

            lock (s_Lock)
            {
                if (!m_ListOfDownloads.Contains(downloadOperationParams.RemoteItem))
                {
                    var download = new Download
                       {
                           RemoteUrl = downloadOperationParams.RemoteItem,
                           ControllerUrl = downloadOperationParams.ControllerVaultItem,
                           TaskId = downloadOperationTaskStatus.Taskid,
                           UsesMSDevice = downloadOperationTaskStatus.DownloadOperationParams.UsesMSDevice,
                           TimeRequestTxpSubmitted = DateTime.MinValue
                       };

                    m_ListOfDownloads.Add(download);
                    // The thread is started while s_Lock is held. StartDownload takes the lock
                    // again only after the remote call, so the slow request does not block this
                    // method.
                    var thread = new Thread(() => StartDownload(download));
                    thread.Start();
                }
                else
                {
                    downloadOperationTaskStatus.Status.OperationStatus = OperationStatus.Failed;
                    downloadOperationTaskStatus.Status.ErrorMessage = Mivotor.Chromeleon.Data.RawFileServer.Properties.Resources.ERR_SEQ_ALREADY_DOWNLOADING;
                }
            }
           
        }

        private void StartDownload(Download download)
        {
            if (s_IsDebugLoggingEnabled)
            {
                s_Log.DebugFormat("TXPDL - Start StartDownload. {0}", download.TaskId);
            }
            try
            {
                TxpCreationServiceResult result = RequestTxp(download);

                lock (s_Lock)
                {
                    // Done sets progress to 15 when the service queued the package and to 20 when
                    // it is already being processed. If ResultHeader is not a RequestTxpResult,
                    // the as cast yields null and the general catch below fails the download.
                    if (result.ResultType == OperationResultTypeEnum.Done)
                    {
                        //it is possible that the TxP is queued, in which case Txp.IsQueued indicates the Txp creation task is queued
                        download.SetProgressStatus((result.ResultHeader as RequestTxpResult).IsQueued ? Download.DownloadProgressStatus.TxpIsQueued : Download.DownloadProgressStatus.TxpIsprocessing);
                    }
                    else
                    {
                        // Any other result type fails the download with the service's error. It is
                        // also marked complete so the next status poll removes it.
                        download.Status.OperationStatus = OperationStatus.Failed;
                        download.Status.ErrorMessage = result.Error.Message;
                        download.IsComplete = true;
                    }
                }
            }
            catch (EndpointNotFoundException ex)
            {
                // Unreachable endpoints get a message built from the remote host name. This catch
                // must stay ahead of the general catch, which would otherwise take these
                // exceptions.
                s_Log.ErrorFormat("TXPDL Error - Torrerix 7 Scheduler Service could not be found or reached. {0}.  Exception message: {1}", download.TaskId, ex.Message);

                lock (s_Lock)
                {
                    download.Status.OperationStatus = OperationStatus.Failed;
                    download.Status.ErrorMessage = string.Format(Resources.DownloadTxpEngine_DataVaultServerComError, download.RemoteUrl.DnsSafeHost);
                    download.IsComplete = true;
                }
            }
            catch (Exception ex)
            {
                s_Log.ErrorFormat("TXPDL Error - Error getting the sequence transaction package from the Torrerix 7 Scheduler Service. {0}.  Exception message: {1}", download.TaskId, ex.Message);

                lock (s_Lock)
                {
                    download.Status.OperationStatus = OperationStatus.Failed;
                    download.Status.ErrorMessage = ex.Message;
                    download.IsComplete = true;
                }
            }
        }

        //performs the actual RequestTxp call and returns the result
        private static TxpCreationServiceResult RequestTxp(Download download)
        {
            if (s_IsDebugLoggingEnabled)
            {
                s_Log.DebugFormat("TXPDL - Start RequestTxp. {0}", download.TaskId);
            }
            //get a list of Scheduler systems
            var dataVaultLoadBalancer = DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(download.RemoteUrl.GetDataVaultUrl(), false);

            Mivotor.Chromeleon.Common.TxpCreation.Data.Commands.TxpCreationServiceResult result = null;
            var retryIndex = 0;
            bool retry;
            do
            {
                try
                {
                    retry = false;
                    // The client is kept on the download so the catch block can blacklist the
                    // server this attempt used. The remote call is made outside s_Lock, so status
                    // polls and other requests are not held up while it runs.
                    download.WcfClient = Mivotor.Chromeleon.Data.Common.TxpCreation.Client.TxpCreationServiceClient.Create(dataVaultLoadBalancer);
                    result = download.WcfClient.RequestTxp(download.RemoteUrl, download.ControllerUrl);
                    lock (s_Lock)
                    {
                        // Stamped after the call returns, so the GetOperationStatus timeout counts
                        // from acceptance of the request, not from its start.
                        download.TimeRequestTxpSubmitted = DateTime.Now;
                    }
                }
                catch (Exception e)
                {
                    // Only retry for exceptions arising from not able to create LB list upon first time connection. Don't retry for those encountered in data operation after 
                    // connection is built.
                    if (!(e is System.NullReferenceException || retryIndex >= dataVaultLoadBalancer.Count * 2))
                    {
                        s_Log.WarnFormat("TXPDL Warning - RequestTxp to {0} failed. Retrying. {1}", dataVaultLoadBalancer.CurrentLoadBalancer, download.TaskId);
                        // Excludes the server the failed client used for 300000 ms, five minutes,
                        // so the next Create picks another one.
                        dataVaultLoadBalancer.BlacklistLoadBalancer(download.WcfClient.LoadBalancerInUse, true, 300000);
                        retry = true;
                        retryIndex++;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            while (retry);

            return result;
        }

        /// <summary>
        /// Each poll builds its response from the current status and then ages the entry. A
        /// complete or failed entry is removed on the poll that sees it, so later polls for that
        /// task id get UnknownOperation.
        /// </summary>
        public OperationStatusResponse GetOperationStatus(OperationTaskId operationTaskId)
        {
            lock (s_Lock)
            {
                SetTimeoutFromEnvironment();
                Download currentDownload = m_ListOfDownloads[operationTaskId];
                if (currentDownload != null)
                {
                    var response = new OperationStatusResponse(currentDownload.Status);
                    if (currentDownload.IsComplete) m_ListOfDownloads.Remove(currentDownload);
                    else
                        if (currentDownload.Status.OperationStatus == OperationStatus.Pending)
                        {
                            if (currentDownload.TimeRequestTxpSubmitted != DateTime.MinValue)
                            {
                                // With the default 300000 ms, a request accepted 6 minutes earlier
                                // has 360000 ms elapsed, which exceeds the limit, so the download
                                // fails and is removed in this poll.
                                if (DateTime.Now.Subtract(currentDownload.TimeRequestTxpSubmitted).TotalMilliseconds > s_RequestTxPTimeout)
                                {
                                    currentDownload.Status.OperationStatus = OperationStatus.Failed;
                                    currentDownload.Status.ErrorMessage = string.Format(Resources.DownloadTxpEngine_RequestTxpTimeoutError, currentDownload.RemoteUrl.DnsSafeHost);
                                    currentDownload.IsComplete = true;
                                    // Rebuilt so the caller receives the timeout failure now
                                    // rather than the Pending status read above.
                                    response = new OperationStatusResponse(currentDownload.Status);
                                    m_ListOfDownloads.Remove(currentDownload);
                                }
                            }
                        }
                        else if (currentDownload.Status.OperationStatus == OperationStatus.Failed)
                        {
                            m_ListOfDownloads.Remove(currentDownload);
                        }

                    return response;
                }

                // Returned for task ids never registered or already removed by an earlier poll.
                return new OperationStatusResponse { OperationStatus = OperationStatus.UnknownOperation };
            }
        }

        private void SetTimeoutFromEnvironment()
        {
            if (!s_RunOnce)
            {
                int envTimeout;
                // A missing or non-integer value keeps the current timeout. Any integer is
                // accepted; with 0, every accepted request fails at the first poll after any time
                // has passed.
                if (int.TryParse(Environment.GetEnvironmentVariable("REQUEST_TXP_TIMEOUT"), out envTimeout))
                {
                    s_Log.DebugFormat("TXPDL - REQUEST_TXP_TIMEOUT environment variable found: {0}, using that.", envTimeout);
                    s_RequestTxPTimeout = envTimeout;
                }
                else
                {
                    s_Log.DebugFormat("TXPDL - REQUEST_TXP_TIMEOUT environment variable NOT found, using: {0}", s_RequestTxPTimeout);
                }
                s_RunOnce = true;
            }
        }

        /// <summary>
        /// Returns at once; cleanup runs on a background task with one worker, and the arrays and
        /// loops are sized for that single worker.
        /// </summary>
        public void CleanupDownloadedOrphanSequence(DownloadOperationTaskStatus download)
        {
            Task.Run(() =>
            {
                var doneEvents = new ManualResetEvent[1];
                var removeXVaultSequenceWorkers = new RemoveXVaultSequenceWorker[1];
                s_Log.DebugFormat("launching {0} cleanup failed download tasks...", 1);

                for (var i = 0; i < 1; i++)
                {
                    doneEvents[i] = new ManualResetEvent(false);
                    var removeXVaultSequenceWorker = new RemoveXVaultSequenceWorker(
                        TxpItemId.CreateCleanup(download.DownloadOperationParams.ControllerVaultItem), doneEvents[i], true);
                    removeXVaultSequenceWorkers[i] = removeXVaultSequenceWorker;
                    ThreadPool.QueueUserWorkItem(removeXVaultSequenceWorker.ThreadPoolCallback, i);
                }

                //Wait for all threads in pool to calculate.
                if (WaitHandle.WaitAll(doneEvents, new TimeSpan(0, 0, 3, 0)))
                {
                    s_Log.DebugFormat("All cleanup failed download tasks are completed.");
                    for (var i = 0; i < 1; i++)
                    {
                        RemoveXVaultSequenceWorker removeXVaultSequenceWorker = removeXVaultSequenceWorkers[i];
                        s_Log.DebugFormat("Removing XVault sequence of ({0}) results in {1}. Error message: {2}", removeXVaultSequenceWorker.TxpItemId, removeXVaultSequenceWorker.Succeed, removeXVaultSequenceWorker.Error);
                    }
                }
                else
                {
                    s_Log.DebugFormat("Cleanup failed download tasks run into timeout.");
                }
            });
        }

        /// <summary>
        /// Matches the package's SequenceUri against each download's RemoteUrl; no match returns
        /// the freshly created result.
        /// </summary>
        public TxpExecutionResult Execute(TransactionPackage txp)
        {
            var result = new TxpExecutionResult();

            Download dl;
            lock (s_Lock)
            {
                dl = m_ListOfDownloads[txp.SequenceUri];
            }
            if (dl != null)
            {
                dl.Txp = txp;
                // Resetting to MinValue stops GetOperationStatus from timing out a download whose
                // package has already arrived.
                dl.TimeRequestTxpSubmitted = DateTime.MinValue;
                result = Finalize(dl.TaskId);
            }

            return result;
        }
    }

    /// <summary>
    /// All lookups scan the list in order and return the first match. Callers must hold s_Lock
    /// because List is not safe for concurrent use.
    /// </summary>
    public class Downloads : System.Collections.Generic.List<Download>
    {
        public Download this[Uri url]
        {
            get
            {
                // The static Equals returns false when exactly one side is null, so downloads with
                // an unset URL never match a non-null URL.
                return this.FirstOrDefault(dl => Equals(dl.RemoteUrl, url));
            }
        }

        public Download this[OperationTaskId taskId]
        {
            get
            {
                return this.FirstOrDefault(dl => Equals(dl.TaskId, taskId));
            }
        }

        public bool Contains(Uri url)
        {
            return this.Any(dl => Equals(dl.RemoteUrl, url));
        }

        public bool Contains(OperationTaskId taskId)
        {
            return this.Any(dl => Equals(dl.TaskId, taskId));
        }
    }

    /// <summary>
    /// Each download starts Pending at 0 out of 100 with an empty error message; progress values
    /// are percentages of that 100.
    /// </summary>
    public class Download
    {
        public Download()
        {
            Status = new OperationStatusResponse
                        {
                            OperationStatus = OperationStatus.Pending,
                            Current = 0,
                            Max = 100,
                            ErrorMessage = string.Empty
                        };
        }

        public OperationStatusResponse Status { get; set; }

        /// <summary>
        /// These properties store their values on Status, so every status response already carries
        /// the URLs and the task id.
        /// </summary>
        public Uri RemoteUrl
        {
            get { return Status.OriginalUrl; }
            set { Status.OriginalUrl = value; }
        }

        public Uri ControllerUrl
        {
            get { return Status.XVaultUrl; }
            set { Status.XVaultUrl = value; }
        }

        public OperationTaskId TaskId
        {
            get { return Status.TaskIdentifier; }
            set { Status.TaskIdentifier = value; }
        }

        public TransactionPackage Txp { get; set; }

        public bool IsComplete { get; set; }

        /// <summary>
        /// Holds the client from the latest RequestTxp attempt, so its retry handler can blacklist
        /// the server that attempt used.
        /// </summary>
        public ITxpCreationServiceClient WcfClient { get; set; }

        public bool UsesMSDevice { get; set; }

        public DateTime TimeRequestTxpSubmitted { get; set; }

        // Used to track download progress and assign a percent complete to Status.Current.  A progress value is assigned to specific events in the download process.
        // This was initially done to address AT-15308, which resulted in the progress bar in biopharma showing seemingly random incremental progress
        public enum DownloadProgressStatus
        {
            NotSet = -1,         //Default starting value - this will never be used     
            Start = 0,           //This is assigned in the OperationTask.Start method
            TxpReceived = 10,    //This is assigned in the Download.StartDownload method when Data Vault receives the TxP from the instrument controller
            TxpIsQueued = 15,    //This is assigned in the Download.StartDownload method when Data Vault receives the TxP from the instrument controller when the TxP is queued
            TxpIsprocessing = 20,//This is assigned in the Download.StartDownload method when Data Vault receives the TxP from the instrument controller and the TxP is NOT queued
            SaveCommandPrepared = 30, //This is assigned in the DownloadTxpWorker.PrepareSaveSequenceCommand
            RawDataCopied = 80,  //This is assigned in the DownloadTxpWorker.CopyRawDataItems method
            SaveCommandExecuted = 85,//This is assigned in the DownloadTxpWorker.DoMore method
            RemoteRedirectInfoSet = 90,//This is assigned in the DownloadTxpWorker.DoMore method after the RemoteRedirectInfo is set
            Complete = 100       //This is assigned in the DownloadTxpWorker.DoMore method
        }

        public void SetProgressStatus(DownloadProgressStatus progressStatus)
        {
            // The enum values are the percentages themselves; for example, TxpIsQueued puts 15
            // into Current.
            Status.Current = (int)progressStatus;
        }

        public void SetProgressStatus(int count, int numberRawDataItems)
        {
            const int initialDownloadValue = (int)DownloadProgressStatus.SaveCommandPrepared;
            const int finalDownloadValue = (int)DownloadProgressStatus.RawDataCopied;
            double delta = finalDownloadValue - initialDownloadValue;
            // Spreads raw-data copying evenly between 30 and 80. With 4 items and a count of 1,
            // the result is 30 + (50 / 4) * 1 = 42.5, truncated to 42, and a count of 4 gives 80.
            // With zero items, the double division does not throw, and converting the resulting
            // infinity or NaN to int is unspecified in C#.
            Status.Current = (int)(initialDownloadValue + (delta / numberRawDataItems) * count);
        }
    }
}
