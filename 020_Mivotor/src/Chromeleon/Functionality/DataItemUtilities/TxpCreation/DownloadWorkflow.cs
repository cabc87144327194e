using System;
using System.Linq;
using System.Threading;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;

using log4net;

using Mivotor.Common.Serialization.ProtoBuf;
using Mivotor.Chromeleon.Data.Common.Replication;
using System.Transactions;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.DataTransfer;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.TxpCreation
{
  /// <summary>
  /// Prepares a download package. This involves the following steps:
  /// XVault requests the XVault to create the download package. It gets the sequence that needs
  /// to be downloaded and collects all the information about the sequence like path, timestamps, ...
  /// The XVault then makes a SOAP call to the IPC to the TxpExecutionService, which downloads
  /// the XSequence to the uniquely created temporary folder: the txp folder.
  /// </summary>
  internal class DownloadWorkflow
  {
  #region Fields

    /// <summary>
    /// Reference to the logger
    /// </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<DownloadWorkflow>());
    private static readonly bool s_IsDebugLoggingEnabled = s_Log.IsDebugEnabled;
    /// <summary>
    /// One hour, in milliseconds, that the worker thread may run before it is aborted.
    /// </summary>
    private const int THREAD_TIMEOUT = 3600000;

    /// <summary>
    /// Url to the sequence to be downloaded
    /// </summary>
    private readonly Uri m_SequenceUrl;
    /// <summary>
    /// Url to the controller where the sequence is located.
    /// </summary>
    private readonly Uri m_ControllerUrl;
    private readonly WanPerformanceLogger m_WanPerformanceLogger;

    /// <summary>
    /// Lets RaiseEventDownloadFinished guarantee that DownloadStarted was raised first, even when
    /// the workflow fails before Download runs.
    /// </summary>
    private bool m_DownloadStartedEventRaised;
    #endregion

  #region Events

    /// <summary>
    /// Occurs when [download started].
    /// </summary>
    public event EventHandler<EventArgs> DownloadStarted;

    /// <summary>
    /// Occurs when [download finished].
    /// </summary>
    public event EventHandler<EventArgs> DownloadFinished;

  #endregion

  #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadWorkflow"/> class.
    /// </summary>
    /// <param name="sequenceUrl">The sequence URL.</param>
    public DownloadWorkflow(Uri sequenceUrl, Uri controllerUrl)
    {
      m_SequenceUrl = sequenceUrl;
      m_ControllerUrl = controllerUrl;
      if (s_IsDebugLoggingEnabled)
        m_WanPerformanceLogger = new WanPerformanceLogger(s_Log);
    }

  #endregion

  #region Methods

    /// <summary>
    /// Downloads a sequence from the XVault (IPC) to the DataVault (Chromeleon 7).
    /// </summary>
    public void RunWorkerAsync()
    {
      // method must return right away, so we have to launch a task to check for the timeout
      Thread workerThread = new Thread(DownloadWorkflowThreadDoWork);
      workerThread.Start();
      // The monitor waits on the worker so the caller never blocks; on timeout it aborts the
      // worker and raises DownloadFinished itself, so listeners are still signalled.
      Thread monitoringThread = new Thread(() =>
        {
            if (!workerThread.Join(THREAD_TIMEOUT)) // the workerthread has not ended before the timeout; abort the worker thread
            {
                // Abort raises ThreadAbortException inside the worker, whose catch and finally
                // then run as well, so DownloadFinished can be raised by both threads.
                workerThread.Abort();
                s_Log.ErrorFormat("TXPDL - Thread creating download package for {0} exceeded time limit of {1}ms", this.m_SequenceUrl, THREAD_TIMEOUT);
                RaiseEventDownloadFinished();
            }
        }
        );
      monitoringThread.Start();
    }


    /// <summary>
    /// The download workflow thread.
    /// </summary>
    protected virtual void DownloadWorkflowThreadDoWork() {
      Sequence seq = null;
      string exceptionMessage = null;
      try
      {
        s_Log.Debug("TXPDL - Start DownloadWorkflowThreadDoWork");
        if (s_IsDebugLoggingEnabled)
            m_WanPerformanceLogger.InitialisePerformanceLogging(m_SequenceUrl, "Download workflow");

        TransactionPackage txp;
        using (ItemCache itemCache = new ItemCache()) {
            CacheScope cacheScope = new CacheScope(itemCache); // make an index to the cache
            // Any exception here, including the redirect check, skips Download and goes to the
            // outer catch, which sends an error package instead.
            try {

                // Load the sequence from the cache.
                seq = (Sequence)ItemCache.GetItem(m_SequenceUrl);
                Uri dataVaultServerUri = m_ControllerUrl.GetDataVaultServerUri();
                IDataSourceHost xVault = ItemCache.GetItem<IDataSourceHost>(dataVaultServerUri);

                //Check if the sequence of the controler already has a redirection 
               
                CheckForExistingRedirection(seq, out exceptionMessage);
               

                if (s_IsDebugLoggingEnabled)
                    m_WanPerformanceLogger.LogPerformance("TXPDL - Get sequence from item cache");

                ItemTransferMapping mapping = new ItemTransferMapping();
                // the default save command includes everything a client sends to the server when saving a sequence, down to the configuration level.
                SaveCommand saveCommand = mapping.CreateTransferData(seq,
                                                                     TransferDataOptions.Sequence | TransferDataOptions.IncludeDataStore,
                                                                     null, null);

                if (s_IsDebugLoggingEnabled)
                    m_WanPerformanceLogger.LogPerformance("TXPDL - Create save command");

                // we need the first transaction log entry to mark the transaction, so make sure we always have one
                if (null == saveCommand.CurrentTransactionLog)
                    saveCommand.CurrentTransactionLog = new TransactionLogData { Id = System.Guid.NewGuid() };
                // if deltas are supported we can remove the additional data. Still unsure if we need it anymore for server based acl checks though.
                txp = new TransactionPackage(m_SequenceUrl, seq.Id, saveCommand, true, false);

                // Add ACL information just in case the client folder uses non-inherited ACLs.
                // in that case the folder must be serialized and sent to the server. the remote
                // comparison service will take care of applying the ACLs in the DataVault (Chromel 7) container.
                IFolder parentFolder = seq.Parent as IFolder;
                if (parentFolder != null)
                    txp.ACLData = mapping.CreateAccessControlTransferData(parentFolder, true);

                if (s_IsDebugLoggingEnabled)
                    m_WanPerformanceLogger.LogPerformance("TXPDL - Create transaction package");

                // Add some additional bits of information about the existing
                // item we're going to be using for comparison on the other
                // side.
                txp.LastTransactionId = seq.LastUpdateLogEntry.Id;
                var dVaultDao = new DataBaseAccess(seq.Url.GetDataVaultUrl(), new DataVaultServiceFacadeFactory());
                // The last transaction id and number describe the current server state that the
                // receiving side compares the package against.
                txp.LastUpdateTransactionNumber = dVaultDao.GetLastItemUpdates(seq.Id).LastTransactionNumber;
                if (s_IsDebugLoggingEnabled)
                    m_WanPerformanceLogger.LogPerformance("TXPDL - Get last item update information");

                // Add some info about the data source on the server as well, so we can
                // be sure that the txp will be able to be handled on the desitination side.
                txp.OriginalDataVaultSchemaVersion = seq.DataSource.PresentSchemaVersion;
                txp.OriginalDataVaultServiceVersion = seq.Host.CurrentTypeVersion;
                txp.XVaultServiceVersion = xVault.CurrentTypeVersion;
                // technically, DataVaultProviderSettings is the setting the qserver had, now we have to supply the !running! dataVault settings!
                // make Chromeleon8 Id compatible by using the replicated data's settings instead of the qserver's settings
                var settings = new Chromeleon7DataVaultSettings((Chromeleon7DataVaultSettings) seq.DataSource.ConfiguredSettings);
                txp.OriginalDataVaultSettings = settings;
                
                s_Log.DebugFormat("TXPDL - The original Url used to locate the IPC XVault was: {0}", seq.InstrumentUri);
                s_Log.DebugFormat("TXPDL - The current Url used to locate the IPC XVault is: {0}", m_ControllerUrl);
            } finally {
                // The cache scope is disposed before Download runs, so the network call happens
                // without it.
                if (null != cacheScope)
                    cacheScope.Dispose();
            }
        }

        // This does the download, calling the txp service client.
        Download(txp);

        s_Log.Debug("TXPDL - End DownloadWorkflowThreadDoWork");
      }
      catch (Exception ex) {
        try {
          // something went wrong while creating/downloading the txp, notify txp execution service that download wont happen
          s_Log.ErrorFormat("TXPDL - Error creating or downloading the TXP '{0}'. Exception - {1}", m_SequenceUrl, ex);
          var executionServiceClient = TxpExecutionServiceClient.Create(m_ControllerUrl.DnsSafeHost);
          if (executionServiceClient != null) {
            var serializationException = ex as ProtoBufSerializationException;
            if (serializationException != null)
            {
              // Serialization failures get their own message; for other errors a message already
              // set by the redirect check is kept, and a generic one is used only when none is
              // set.
              exceptionMessage = string.Format(Resources.DownloadWorkflow_SerializationErrorReadingSequenc, m_SequenceUrl, serializationException.Message);
              s_Log.ErrorFormat("TXPDL - Serialization error reading the sequence '{0}'. Protobuf exception - {1}", m_SequenceUrl, serializationException.Message);
              s_Log.ErrorFormat("TXPDL - Original protobuf exception - {0}", serializationException.OriginalMessage);
            } else if (string.IsNullOrEmpty(exceptionMessage))
                exceptionMessage = string.Format(Resources.DownloadWorkflow_ErrorReadingSequence, m_SequenceUrl);
            // create empty objects for the txp so that the error gets down to the client
            var downloadPgSaveCmd = new SaveCommand() { CurrentTransactionLog = new TransactionLogData { Id = Guid.NewGuid() } };
            // An empty package carrying only the error text still goes through the normal Download
            // call, so the client gets the message instead of waiting. The sequence id is empty if
            // loading failed.
            var emptyTxp = new TransactionPackage(m_SequenceUrl, seq != null ? seq.Id : Guid.Empty, downloadPgSaveCmd, true, false) { ClientExceptionString = exceptionMessage };
            var txpExecutionServiceResult = executionServiceClient.Download(emptyTxp, m_SequenceUrl, true);

            if (txpExecutionServiceResult == null) s_Log.Error("TXPDL - Call to txpExecutionServiceClient.Download in exception handler returned null");
          } else
            s_Log.Error("TXPDL - Call to TxpExecutionServiceClient.Create in exception handler returned null");
        } catch (Exception ex2) {
          // at this point we should give up and let the client timeout
          s_Log.ErrorFormat("TXPDL - Failed to send the error message to the client. There's nothing more we can do here. The client will timeout.\n{0}", ex2.ToString());
        }
      } finally // make sure client gets signalled that the threads ended
      {
        // Raised on success, failure and abort alike; listeners have to read the result or error
        // from the package itself.
        RaiseEventDownloadFinished(); // no need to differentiate between success and failed sequence - client gets whatever he gets - either the txp or the error message
        if (s_IsDebugLoggingEnabled)
          m_WanPerformanceLogger.FinalizePerformanceLogging("TXPDL - Total create and send Txp duration");
      }
    }


    /// <summary>
    /// In case a sequence is already in a redirected folder, an exception should be throw since there is already a download running
    /// for that particular sequence.
    /// </summary>
    private static void CheckForExistingRedirection(Sequence seq, out string exceptionMessage) {
      IRedirectInfo redirectInfo;
      // The && binds tighter than ||, so a successful TryGetRedirectInfo that returns null info
      // reaches redirectInfo.OriginalUrl on the null reference.
      var redirectInfoExists = seq.TryGetRedirectInfo(out redirectInfo) && (redirectInfo != null && redirectInfo.RedirectUrl != null || redirectInfo.OriginalUrl != null);
      if (redirectInfoExists) {
        Uri sourceUrl = seq.InstrumentUri;
        if (sourceUrl != null && !string.IsNullOrEmpty(sourceUrl.ToString())) {
          exceptionMessage = string.Format(Resources.SequenceIsAlreadyQueuedOnInstrument, seq.Name,  sourceUrl);
        } else {
          exceptionMessage = string.Format(Resources.SequenceIsAlreadyQueued, seq.Name);
        }
        // The message is also kept in the out parameter, so the caller's catch can pass the same
        // text on to the client.
        throw new Exception(exceptionMessage);
      }
      exceptionMessage = null;
    }

    /// <summary>
    /// Download the transaction containing the sequence items from the IPC.
    /// </summary>
    /// <param name="txp">Transaction containing the sequence.</param>
    private void Download(TransactionPackage txp)
    {
      // Started is raised before the client is created, so it fires even when creation returns
      // null.
      RaiseEventDownloadStarted();
      var txpExecutionServiceClient = TxpExecutionServiceClient.Create(m_ControllerUrl.DnsSafeHost);
      if (txpExecutionServiceClient != null)
      {
        // Call TxpExecutionService, wich downloads the package as a TxpFile to the TxpFileFolder, uniquely the temporary txp folder.
        var txpExecutionServiceResult = txpExecutionServiceClient.Download(txp, m_SequenceUrl, true);

        if (txpExecutionServiceResult != null)
        {
          if (txpExecutionServiceResult.ResultType == OperationResultTypeEnum.Error )
          {
            // An error result is thrown so that the caller's catch sends an error package to the
            // client.
            throw new Exception(txpExecutionServiceResult.Error.Message);
          }
        }
        else
        {
            const string unexpectedError = "TXPDL - Call to txpExecutionServiceClient.Download returned null";
          s_Log.Error(unexpectedError);
          throw new Exception(Resources.DownloadWorkflow_UnexpectedError);
        }
      }
      else
      {
          const string unexpectedError = "TXPDL - Call to TxpExecutionServiceClient.Create returned null";
        // A null client here is only logged, not thrown, so the workflow then counts as finished
        // without the package having been sent.
        s_Log.Error(unexpectedError);
      }

      if (s_IsDebugLoggingEnabled)
        m_WanPerformanceLogger.LogPerformance("Download transaction package");
    }

    /// <summary>
    /// Raises the event download started.
    /// </summary>
    protected void RaiseEventDownloadStarted()
    {
      EventHandler<EventArgs> handler = DownloadStarted;
      if (handler != null)
      {
        s_Log.Debug("TXPDL - RaiseEventDownloadStarted");
        handler(this, new EventArgs());
      }
      m_DownloadStartedEventRaised = true;
    }

    /// <summary>
    /// Raises the event download finished.
    /// </summary>
    protected void RaiseEventDownloadFinished()
    {
      // Keeps the order Started then Finished for every run; the flag is not synchronized between
      // the worker and monitor threads.
      if (!m_DownloadStartedEventRaised)
      {
        RaiseEventDownloadStarted();
      }
      EventHandler<EventArgs> handler = DownloadFinished;
      if (handler != null)
      {
        s_Log.Debug("TXPDL - RaiseEventDownloadFinished");
        handler(this, new EventArgs());
      }
    }

    #endregion
  }
}
