/*
 * Receives commands that arrive split into chunks, reassembles the bytes once the chunk marked
 * last arrives, and dispatches on the header type. Download requests start or queue a
 * DownloadWorkflow, redirect-info commands deserialize a TransactionPackage and save its redirect
 * info, and the two removal commands go to the XVault cleanup handler. The current header and
 * chunk list are kept per instance between calls, so a NewCommand must come before its
 * continuations. Download throttling uses static counters and a queue shared by all instances
 * under one lock, and the workflows' started and finished events drive it. ExecuteCommand returns
 * every failure as a fault result instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
using Mivotor.Chromeleon.Common.TxpCreation.Services;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;
using log4net;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.TxpCreation
{
  /// <summary>
  ///   The TxpCreationTaskInterpreter has the logic to determine what operations (commands) should be executed and it
  ///   executes them.
  /// </summary>
  public class TxpCreationTaskInterpreter : ITxpCreationTaskInterpreter
  {
    /// <summary>
    /// Serves both removal command types; each interpreter instance gets its own handler.
    /// </summary>
    private readonly IXVaultSequenceCleanupHandler m_IxVaultSequenceCleanupHandler = new XVaultSequenceCleanupHandler();

    /// <summary>
    /// Set after the first download request, so the environment variable is read at most once per
    /// process and later changes to it are ignored.
    /// </summary>
    private static bool s_RunOnce;
    /// <summary>
    /// Counts workflows that hold a start slot, from RunWorkerAsync until their DownloadStarted
    /// event. When the event fires, the slot either passes to the next queued workflow or is
    /// released. This count, not the downloading count, is what s_MaxConcurrentDownloadCreations
    /// limits.
    /// </summary>
    private static int s_CurrentlyProcessingRequestsCount;
    /// <summary>
    /// Counts workflows between DownloadStarted and DownloadFinished; no limit is placed on this
    /// number.
    /// </summary>
    private static int s_CurrentlyDownloadingRequestsCount;

    /// <summary>
    /// Defaults to the processor count and is replaced once by MAX_CONCURRENT_DOWNLOAD_CREATIONS
    /// when that variable parses as an integer.
    /// </summary>
    public static int s_MaxConcurrentDownloadCreations = Environment.ProcessorCount;
    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<TxpCreationTaskInterpreter>());

    private static readonly object s_Lock = new object();
    /// <summary>
    /// Holds workflows that found no free slot and releases them first in, first out, from the
    /// started and finished handlers.
    /// </summary>
    private static readonly Queue<DownloadWorkflow> s_CurrentlyQueuedRequests = new Queue<DownloadWorkflow>();

    /// <summary>
    /// Read under s_Lock so that callers never see a value in the middle of an update by one of the
    /// event handlers.
    /// </summary>
    public static int CurrentlyProcessingRequestsCount
    {
      get
      {
        lock (s_Lock)
        {
          return s_CurrentlyProcessingRequestsCount;
        }
      }
    }

    public static int CurrentlyDownloadingRequestsCount
    {
      get
      {
        lock (s_Lock)
        {
          return s_CurrentlyDownloadingRequestsCount;
        }
      }
    }

    public static int CurrentlyQueuedRequestsCount
    {
      get
      {
        lock (s_Lock)
        {
          return s_CurrentlyQueuedRequests.Count;
        }
      }
    }

    /// <summary>
    /// Held between calls: NewCommand sets it, and a continuation is rejected while it is still
    /// null.
    /// </summary>
    private CommandHeaderBase m_CurrentCommandHeader;
    private IList<Chunk> m_ReceivedChunks;

    /// <summary>
    ///   Execute the specified <paramref name="command"/>.
    /// </summary>
    /// <param name="command"> The command to execute. </param>
    public TxpCreationServiceResult
      ExecuteCommand(TxpCreationServiceCommand command)
    {
      var result = new TxpCreationServiceResult();

      try
      {
        if (command == null)
          throw new ArgumentNullException("command");

        switch (command.CommandType)
        {
          // Starts a new session: the header is replaced and any chunks collected for an
          // unfinished earlier command are dropped.
          case OperationTypeEnum.NewCommand:
            if (command.CommandHeader != null)
            {
              m_CurrentCommandHeader = command.CommandHeader;
            }
            else
            {
              throw new InvalidOperationException(string.Format("CommandHeader must be set for {0}", command.CommandType));
            }

            m_ReceivedChunks = new List<Chunk> { command.CommandData };
            break;

          case OperationTypeEnum.CommandContinuation:
            if (m_CurrentCommandHeader == null)
            { 
              throw new InvalidOperationException("Wrong command order. Init session with a command of " + OperationTypeEnum.NewCommand);
            }

            if (command.CommandData != null)
            {
              // Position 0 belongs to the first chunk, which only NewCommand carries, so a
              // continuation with position 0 is rejected.
              if (command.CommandData.Position == 0)
              {
                throw new InvalidOperationException("Chunk part does not match to command of " + OperationTypeEnum.CommandContinuation);
              }

              m_ReceivedChunks.Add(command.CommandData);
            }
            else
            {
              throw new InvalidOperationException("CommandData must be set for " + command.CommandType);
            }
            break;
        }

        // Execution waits for the chunk flagged IsLast; until then the empty result from the start
        // of the method is returned. A command sent in one chunk runs on its NewCommand call.
        if (m_ReceivedChunks !=null && m_ReceivedChunks.Count > 0 && m_ReceivedChunks.Last()!=null && m_ReceivedChunks.Last().IsLast)
        {
          var bytesReceived = ChunkUtil.CombineChunksToByteArray(m_ReceivedChunks);

          result = Execute(m_CurrentCommandHeader, bytesReceived);
        }
      }
      catch (Exception ex)
      {
        // Every exception, including the argument and order checks above, is logged and turned
        // into a fault carrying its message.
        s_Log.Error("error in execution", ex);
        result.SetToError(new TxpCreationServiceFault(ex.Message));
      }

      return result;
    }

    /// <summary>
    /// Chooses the handler by the runtime type of the header. A null header yields an empty result,
    /// and an unknown type throws NotImplementedException, which ExecuteCommand turns into a fault.
    /// </summary>
    private TxpCreationServiceResult Execute(CommandHeaderBase currentCommandHeader, byte[] bytesReceived)
    {
      if (currentCommandHeader != null)
      {
        var requestTxpCommand = currentCommandHeader as RequestTxpCommand;
        if (requestTxpCommand != null)
        {
          // Download requests take everything from the header; the reassembled bytes are not used.
          return ExecuteRequestTxpCommand(requestTxpCommand);
        }
          
        var setRedirectInfoCommand = currentCommandHeader as SetRedirectInfoCommand;
        if (setRedirectInfoCommand != null)
        {
          return ExecuteSetRedirectInfoCommand(setRedirectInfoCommand, bytesReceived);
        }

        var removeXVaultSequenceCommand = currentCommandHeader as RemoveXVaultSequenceCommand;
        if (removeXVaultSequenceCommand != null)
        {
          return m_IxVaultSequenceCleanupHandler.ExecuteRemoveXVaultSequenceCommand(removeXVaultSequenceCommand, bytesReceived);
        }

        var removeDownloadedXVaultSequenceCommand = currentCommandHeader as RemoveDownloadedXVaultSequenceCommand;
        if (removeDownloadedXVaultSequenceCommand != null)
        {
          return m_IxVaultSequenceCleanupHandler.ExecuteRemoveXVaultSequenceCommand(removeDownloadedXVaultSequenceCommand, bytesReceived);
        }

        throw new NotImplementedException(string.Format("Command of type {0} is not implemented.", currentCommandHeader.GetType()));
      }

      return new TxpCreationServiceResult();
    }

    private TxpCreationServiceResult ExecuteRequestTxpCommand(RequestTxpCommand command)
    {
      s_Log.Debug("TXPDL - Start ExecuteRequestTxpCommand");

      // Reads the configured limit before the first throttling decision in ProcessRequestTxp.
      SetMaxConcurrentDownloadsFromEnvironment();

      var result = new TxpCreationServiceResult();

      var sequenceUrl = command.SequenceUrl;
      var dtsUri = command.ControllerUrl;

      // Both URLs are required; otherwise no workflow is created and an error result is returned.
      if (sequenceUrl != null && dtsUri != null)
      {
        var requestTxpResult = new RequestTxpResult
          {
            IsUsingBinarySerializedChunks = command.IsUsingBinarySerializedChunks
          };

        var downloadWorkflow = new DownloadWorkflow(sequenceUrl, dtsUri);
        // Both handlers are attached before ProcessRequestTxp can start the worker, so the
        // workflow cannot raise its events before they are subscribed.
        downloadWorkflow.DownloadStarted += DownloadWorkflowOnDownloadStarted;
        downloadWorkflow.DownloadFinished += DownloadWorkflowOnDownloadFinished;
        // True means the request waits in the queue; false means its worker was started at once.
        requestTxpResult.IsQueued = ProcessRequestTxp(downloadWorkflow);

        result.SetFinalResultHeader(requestTxpResult, null);
      }
      else
      {
        result.SetToError(new TxpCreationServiceFault(Resources.TxpCreationTaskInterpreter_NoSequenceUrl_Error));
      }

      s_Log.DebugFormat("TXPDL - End ExecuteRequestTxpCommand. Returns {0}", result);
      return result;
    }

    private void SetMaxConcurrentDownloadsFromEnvironment()
    {
      if (!s_RunOnce)
      {
        int maxConcurrentDownloads;
        // TryParse fails when the variable is missing or not a number, which keeps the
        // processor-count default. A value of zero or less makes every request queue, because only
        // the events of workflows that are already running drain the queue.
        if (int.TryParse(Environment.GetEnvironmentVariable("MAX_CONCURRENT_DOWNLOAD_CREATIONS"), out maxConcurrentDownloads))
        {
          s_Log.DebugFormat("TXPDL - MAX_CONCURRENT_DOWNLOAD_CREATIONS environment variable found: {0}, using that.", maxConcurrentDownloads);
          s_MaxConcurrentDownloadCreations = maxConcurrentDownloads;
        }
        else
        {
          s_Log.DebugFormat("TXPDL - MAX_CONCURRENT_DOWNLOAD_CREATIONS environment variable NOT found, using Processor count: {0}", Environment.ProcessorCount);
        }

        s_RunOnce = true;

      }
    }

    /// <summary>
    ///   Processes the request to download a TXP.
    /// </summary>
    internal bool ProcessRequestTxp(DownloadWorkflow downloadWorkflow)
    {
      lock (s_Lock)
      {
        s_Log.Debug("TXPDL - ProcessRequestTxp");
        s_Log.DebugFormat("TXPDL - Current processing requests: {0}, downloading requests: {1}, queued requests: {2}",
          s_CurrentlyProcessingRequestsCount, s_CurrentlyDownloadingRequestsCount, s_CurrentlyQueuedRequests.Count);

        // With a limit of 2 and two workflows already holding slots, a third request is queued and
        // the method returns true. It starts later, when one of those two raises DownloadStarted.
        if (s_CurrentlyProcessingRequestsCount < s_MaxConcurrentDownloadCreations)
        {
          s_CurrentlyProcessingRequestsCount++;
          downloadWorkflow.RunWorkerAsync();

          return false; //Start downloading immediately
        }

        s_CurrentlyQueuedRequests.Enqueue(downloadWorkflow);
        return true; // Is queued
      }
    }

    internal void DownloadWorkflowOnDownloadStarted(object sender, EventArgs eventArgs)
    {
      lock (s_Lock)
      {
        s_Log.Debug("TXPDL - DownloadWorkflowOnDownloadStarted");
        s_Log.DebugFormat("TXPDL - Current processing requests: {0}, downloading requests: {1}, queued requests: {2}",
          s_CurrentlyProcessingRequestsCount, s_CurrentlyDownloadingRequestsCount, s_CurrentlyQueuedRequests.Count);

        ((DownloadWorkflow)sender).DownloadStarted -= DownloadWorkflowOnDownloadStarted;
        // The workflow has moved from preparation into downloading, so its start slot can now be
        // handed on.
        s_CurrentlyDownloadingRequestsCount++;

        // A queued workflow takes over the slot directly, so the processing count stays the same.
        // Only when nothing is waiting is the slot released.
        if (s_CurrentlyQueuedRequests.Count > 0)
        {
          var downloadWorkflow = s_CurrentlyQueuedRequests.Dequeue();
          downloadWorkflow.RunWorkerAsync();
        }
        else
        {
          s_CurrentlyProcessingRequestsCount--;
        }
      }
    }

    internal void DownloadWorkflowOnDownloadFinished(object sender, EventArgs e)
    {
      lock (s_Lock)
      {
        s_Log.Debug("TXPDL - DownloadWorkflowRunWorkerCompleted");
        s_Log.DebugFormat("TXPDL - Current processing requests: {0}, downloading requests: {1}, queued requests: {2}",
          s_CurrentlyProcessingRequestsCount, s_CurrentlyDownloadingRequestsCount, s_CurrentlyQueuedRequests.Count);

        ((DownloadWorkflow)sender).DownloadFinished -= DownloadWorkflowOnDownloadFinished;
        // The finishing workflow gave up its start slot earlier, at DownloadStarted, so here only
        // the downloading count drops.
        s_CurrentlyDownloadingRequestsCount--;

        // A second path for draining the queue, used when a slot became free while nothing was
        // waiting and requests have queued since then.
        if (s_CurrentlyQueuedRequests.Count > 0 && s_CurrentlyProcessingRequestsCount < s_MaxConcurrentDownloadCreations)
        {
          s_CurrentlyProcessingRequestsCount++;
          var downloadWorkflow = s_CurrentlyQueuedRequests.Dequeue();
          downloadWorkflow.RunWorkerAsync();
        }
      }
    }

    /// <summary>
    ///   Recreates the transaction package from the received bytes and
    ///   checks if the sequence redirect info is empty.
    ///   Inserts the suitable redirect info for the package.
    /// </summary>
    private TxpCreationServiceResult ExecuteSetRedirectInfoCommand(SetRedirectInfoCommand setRedirectInfoCommand, byte[] bytesReceived)
    {
      // Returned unchanged, without SetToDone, when the sequence already has redirect info.
      var result = new TxpCreationServiceResult();

      var txp = RecreateTxp(setRedirectInfoCommand, bytesReceived);

      if (txp != null)
      {
        s_Log.DebugFormat("[{0}] executing set redirect info command", txp.TransactionId);

        s_Log.DebugFormat("SetRedirectInfo - Check if the {0} sequence has been modified", txp.SequenceUri);
        IDataVaultServiceFacadeFactory dataVaultServiceFacadeFactory = new DataVaultServiceFacadeFactory();
        // Connects to the data vault that holds the sequence; it is disposed in the finally block.
        var dataBaseAccess = new DataBaseAccess(txp.SequenceUri.GetDataVaultUrl(), dataVaultServiceFacadeFactory);
        // These flags steer the catch block: an uncommitted save is rolled back, while committed
        // redirect info is removed by a separate compensating save.
        bool dataBaseChangesCommitted = false;
        bool redirectInfoChanged = false;
        try
        {
          INetworkVaultRedirectInfoCheck checker = new NetworkVaultRedirectInfoCheck(dataBaseAccess);
          // Redirect info is written only when the sequence has none yet.
          if (checker.CheckEmptyRedirectInfo(txp))
          {
            s_Log.DebugFormat("SetRedirectInfo - Set the replication info for the sequence {0}", txp.SequenceUri);

            s_Log.Debug("SetRedirectInfo - Start preparing save command on the replication server");
            txp.SaveCommand.SetCurrentTransaction(string.Empty, string.Empty);
            s_Log.Debug("SetRedirectInfo - Finish preparing save command on the replication server");

            s_Log.Debug("SetRedirectInfo - Start save on the replication server");
            dataBaseAccess.Save(txp.SaveCommand);
            s_Log.Debug("SetRedirectInfo - Finish save on the replication server");

            s_Log.Debug("SetRedirectInfo - Start commit on the replication server");
            dataBaseAccess.CommitSave();
            s_Log.Debug("SetRedirectInfo - Finish commit on the replication server");
            dataBaseChangesCommitted = true;
            redirectInfoChanged = true;

            // Once the link is confirmed, the flag is cleared so that a later failure does not
            // undo it. The compensating removal runs only if this check or SetToDone throws after
            // the commit.
            if (checker.CheckActiveRedirectInfo(txp))
            {
              s_Log.DebugFormat("Sequence {0} is now linked with {1}.", txp.SequenceUri, txp.XVaultSequenceUri);

              redirectInfoChanged = false;
            }

            result.SetToDone();
          }
        }
        catch (Exception e)
        {
          // After CommitSave there is no open transaction left to roll back.
          if (!dataBaseChangesCommitted)
          {
            dataBaseAccess.Rollback();
          }

          string errorMessage;
          // An ItemAlreadyChangedException means the sequence was modified elsewhere; it gets its
          // own user message, and every other failure shares a generic one.
          var itemAlreadyChangedException = e as ItemAlreadyChangedException;
          if (itemAlreadyChangedException != null)
          {
            errorMessage = string.Format(Resources.TxpCreationTaskInterpreter_SequenceModified_Error, txp.SequenceUri);
            s_Log.ErrorFormat("TXPDL - ItemAlreadyChangedException redirecting the downloaded sequence '{0}'.", txp.SequenceUri);
          }
          else
          {
            errorMessage = string.Format(Resources.TxpCreationTaskInterpreter_SettingRedirection_Error, txp.SequenceUri);
            s_Log.ErrorFormat("TXPDL - Error redirecting the downloaded sequence '{0}'. Exception - {1}", txp.SequenceUri, e);
          }

          result.SetToError(new TxpCreationServiceFault(errorMessage));

          if (redirectInfoChanged)
          {
            // Removes the committed redirect info again; failures in this removal are only logged
            // there.
            RollbackRedirectInfo(txp.SequenceUri);
          }
        }
        finally
        {
          dataBaseAccess.Dispose();
        }
      }
      else
      {
        // Thrown to ExecuteCommand, which reports it as a fault.
        throw new NullReferenceException("Transaction Log Record must be not NULL.");
      }

      s_Log.DebugFormat("[{0}] executed set redirect info command; Returning {1}", txp.TransactionId, result.ResultType);
      return result;
    }

    /// <summary>
    ///   Transforms the byte array of the received chunks
    ///   into a <see cref="TransactionPackage"/>.
    /// </summary>
    private static TransactionPackage RecreateTxp(CommandHeaderBase txpCommand, byte[] bytesReceived)
    {
      // The header's IsUsingBinarySerializedChunks flag chooses the format that
      // SerializationHelper reads.
      TransactionPackage txp;
      var stopWatch = new Stopwatch();

      try
      {
        s_Log.Debug("Recreating txp");

        stopWatch.Start();
        using (var stream = new MemoryStream(bytesReceived))
        {
          txp = SerializationHelper.ReadFromStream<TransactionPackage>(stream, txpCommand.IsUsingBinarySerializedChunks);
        }
        stopWatch.Stop();

        if (txp != null)
        {
          s_Log.DebugFormat("[{0}] txp recreated in {1} ms.", txp.TransactionId, stopWatch.ElapsedMilliseconds);
        }
      }
      catch (Exception ex)
      {
        stopWatch.Stop();
        // On failure the whole payload is logged as hex at debug level before the exception is
        // rethrown. The flag is joined straight onto the text, giving, for example, "TrueByte
        // array 0aff".
        var logOutput = txpCommand.IsUsingBinarySerializedChunks + "Byte array " + ByteArrayToString(bytesReceived);
        s_Log.Debug(logOutput);
        s_Log.Error(string.Empty, ex);
        throw;
      }

      return txp;
    }

    /// <summary>
    /// Writes two lowercase hex digits per byte, so { 0x0A, 0xFF } becomes "0aff". The builder is
    /// sized to exactly twice the byte count.
    /// </summary>
    private static string ByteArrayToString(byte[] ba)
    {
      var hex = new StringBuilder(ba.Length * 2);
      foreach (byte b in ba)
        hex.AppendFormat("{0:x2}", b);
      return hex.ToString();
    }

    /// <summary>
    /// Compensating step for ExecuteSetRedirectInfoCommand. It catches and logs every error, so the
    /// caller's fault result is returned even if this cleanup fails.
    /// </summary>
    private void RollbackRedirectInfo(Uri sequenceUri)
    {
      IDataVaultServiceFacadeFactory dataVaultServiceFacadeFactory = new DataVaultServiceFacadeFactory();
      IDataBaseAccess dataBaseAccess = null;

      try
      {
        // Makes sure a session exists before the data vault is accessed; it logs on as Scheduler
        // when nobody is logged on.
        EnsureSchedulerLogon();

        dataBaseAccess = new DataBaseAccess(sequenceUri.GetDataVaultUrl(), dataVaultServiceFacadeFactory);

        Guid sequenceItemId;
        var saveCommand = CreateRemoveRedirectInfoSaveCommand(out sequenceItemId, sequenceUri, dataBaseAccess);

        var saveResult = dataBaseAccess.Save(saveCommand);
        // A null save result counts as failure; the exception goes to the catch below and is only
        // logged, and CommitSave is skipped.
        if (saveResult == null)
        {
          throw new InvalidOperationException($"Rollback of setting redirect info failed for {sequenceUri}");
        }

        dataBaseAccess.CommitSave();
      }
      catch (Exception e)
      {
        s_Log.Error(e);
      }
      finally
      {
        // Still null when logon or the DataBaseAccess constructor threw.
        if(dataBaseAccess != null)
          dataBaseAccess.Dispose();
      }
    }

    // Logs on as Scheduler if nobody is logged on yet
    private static void EnsureSchedulerLogon()
    {
      if (LogonData.IsLoggedOn)
        return;

      try
      {
        s_Log.Debug("Trying to log in as Scheduler");
        LogonData.DoSchedulerLogon();
        s_Log.Debug("Scheduler is logged in.");
      }
      catch (Exception ex)
      {
        s_Log.Error("ERROR during Scheduler Logon", ex);
        // Rethrown so that RollbackRedirectInfo does not try the save without a session.
        throw;
      }
    }

    private SaveCommand CreateRemoveRedirectInfoSaveCommand(out Guid sequenceItemId, Uri sequenceUri, IDataBaseAccess dataBaseAccess)
    {
      var saveCommand = new SaveCommand();

      // Resolves the item id of the sequence; the caller also receives it through the out
      // parameter.
      sequenceItemId = dataBaseAccess.GetId(sequenceUri);

      // Marks the sequence item's redirect info as Deleted, with a null value and 0L, so that
      // saving the command removes the link set earlier.
      saveCommand.SetRedirectInfo(sequenceItemId, null, ItemOperation.Deleted, 0L);
      // The same empty transaction values that ExecuteSetRedirectInfoCommand uses for its save.
      saveCommand.SetCurrentTransaction(string.Empty, string.Empty);

      return saveCommand;
    }
  }
}
