using Mivotor.InstrumentServerInterfaces;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// The dispatcher needs a pipe that allows communication between the instrument server exec and the instrument server data processes.
  /// </summary>
  internal class ExecToDataThreadDispatcher : PipeMessageDispatcher
  {
    /// <summary>
    /// The max. buffer size proposal for the pipe.
    /// </summary>
    private const int PipeBufferSizeProposal = 262144;

    private const int MaxInjectionSaveRetryCount = 2;
    
    private static readonly log4net.ILog sm_Log = log4net.LogManager.GetLogger(Data.Common.LogNames.ShortName(typeof(ExecToDataThreadDispatcher)));

    private readonly InstrumentServerQueueCollection m_Queues;
    private readonly InstrumentDataCollection m_InstrumentDataCollection;
    private readonly LicenseRetriever m_LicenseRetriever;

    public ExecToDataThreadDispatcher(InstrumentServerQueueCollection queues)
      : this(queues, "ExecToDataThread")
    {
    }

    internal ExecToDataThreadDispatcher(InstrumentServerQueueCollection queues, string pipeId)
      : base(pipeId)
    {
      if (queues == null)
        throw new ArgumentNullException("queues");
      m_Queues = queues;
      m_Queues.ExecThreadDispatcher = this;
      m_InstrumentDataCollection = queues.InstrumentDataCollection;
      m_LicenseRetriever = new LicenseRetriever();
    }

    internal InstrumentServerQueueCollection Queues
    {
      get { return m_Queues; }
    }

    /// <summary>
    /// Gets the instrument data collection.
    /// </summary>
    /// <value>
    /// The instrument data collection.
    /// </value>
    internal InstrumentDataCollection InstrumentDataCollection
    {
      get
      {
        return m_InstrumentDataCollection;
      }
    }

    /// <summary>
    /// Gets the dispatcher that supports communication between the data thread and the preflight test process.
    /// </summary>
    public DataThreadToPreflightDispatcher DataToPreflightDispatcher
    {
      get { return m_Queues.DataToPreflightDispatcher; }
    }

    /// <summary>
    /// The value of the Command member used to log audit trail messages in <see cref="LogAuditTrailMessage"/>.
    /// </summary>
    protected internal override string LogAuditTrailMessageCommand
    {
      get { return "LogMessage"; }
    }

    /// <summary>
    /// Get the replication service proxy client.
    /// </summary>
    public IExtendedInstrumentsSchedulerClient ReplicationServiceClient
    {
      get
      {
        return m_InstrumentDataCollection.ReplicationServiceClient;
      }
    }

    internal LicenseRetriever LicenseRetriever { get { return m_LicenseRetriever; } }

    /// <summary>
    /// Creates a pipe.
    /// </summary>
    public void CreatePipe()
    {
      // The retry count constant is also passed to the pipe as its last argument.
      Pipe.Create(Bridge.PipeDirection.InOut, Bridge.PipeMode.Message, PipeBufferSizeProposal, MaxInjectionSaveRetryCount);
    }

    /// <summary>
    /// Closes the pipe and creates a new one.
    /// </summary>
    /// <param name="errorCode">The IO error code.</param>
    public override void ReconnectPipe(int errorCode)
    {
      ClosePipe();
      CreatePipe();
    }

    public override void DispatchMessages()
    {
      try
      {
        if (Pipe.IsOpen)
        {
          // Pending outgoing messages are sent first, then license info, then all queued incoming
          // messages until Receive returns null.
          SendWaitingMessages();
          if (m_LicenseRetriever.NewLicenseAvailable)
            SendLicenseInfo();
          Bridge.InstrumentServerMessage message;
          do
          {
            message = Pipe.Receive();
            if (message != null)
              Dispatch(message);
          } while (message != null);
        }
        else
        {
          CreatePipe();
        }
      }
      // IO error codes:
      catch (System.IO.PipeException ioException)
      {
        int errorCode = ioException.ErrorCode;
        switch (errorCode)
        {
          // Error 109 (broken pipe) is handled by closing and recreating the pipe; every other
          // pipe error is rethrown to the caller.
          case 109: // Broken pipe
            ReconnectPipe(ioException.ErrorCode);
            break;
          default:
            throw;
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        m_LicenseRetriever.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sends the request license answer.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception should not terminate the data thread.")]
    private void SendLicenseInfo()
    {
      try
      {
        var message = m_LicenseRetriever.GetLicenseInfoAsMessage();
        Send(message);
      }
      catch (Exception exception)
      {
        string msg = Resources.ErrorLicenseAccessFailed;
        InstrumentServerException instException = new InstrumentServerException(msg, exception);
        LogAbortError(string.Empty, instException);
      }
    }

    /// <summary>
    /// Dispatches the specified message.
    /// </summary>
    /// <param name="message">The message.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "Accessing & storing data items can lead to an unknown exception. " +
                      "But this should not terminate the data thread. " +
                      "Instead the error will be logged to the audit trail.")]
    internal void Dispatch(Bridge.InstrumentServerMessage message)
    {
      try
      {
        string command = message.Type;
        switch (command)
        {
          case "StartNextQueueItem":
            StartNextQueueItem(message);
            break;
          case "StartStartupMethod":
            StartStartupMethod(message);
            break;
          case "StartInjectionList":
            StartInjectionList(message);
            break;
          case "FinishQueueRun":
            FinishQueueRun(message);
            break;
          case "CancelQueueProcessing":
            CancelQueueProcessing(message);
            break;
          case "PauseQueueProcessing":
            PauseQueueProcessing(message);
            break;
          case "ResumeQueueProcessing":
            ResumeQueueProcessing(message);
            break;
          case "AbortQueueProcessing":
            AbortQueueProcessing(message);
            break;
          case "SetQueueState":
            SetQueueState(message);
            break;
          case "SaveInjection":
            SaveInjection(message);
            break;
          case "RunPostAcquisitionOperations":
            RunPostAcquisitionOperations(message);
            break;
          case "RequestLicense":
            RequestLicense(message);
            break;
          case "SetSystemInjections":
            SetSystemInjections(message);
            break;
          case "SetRunningInstrumentMethod":
            SetRunningInstrumentMethod(message);
            break;
          case "CheckConfigurationFile":
            CheckConfigurationFileAsync(message);
            break;
          case "BeginGradientUpdate":
            BeginGradientUpdate(message);
            break;
          case "AddGradientStep":
            AddGradientStep(message);
            break;
          case "FinishGradientUpdate":
            FinishGradientUpdate(message);
            break;
          default:
            // An unknown command is thrown here so that it is logged through the catch below, like
            // any handler failure.
            string error = string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnknownMessageFormat, message.Type, Pipe.Id, message);
            throw new InstrumentServerException(error);
        }
      }
      catch (Exception exception)
      {
        Trace.TraceError("Exception in ExecToDataThreadDispatcher.Dispatch:\r\n" + InstrumentServerException.AllErrorMessages(exception));
        // Every handler failure is logged and swallowed, so one bad message never stops the
        // dispatch loop.
        LogAbortError(message.Instrument, exception);
      }
    }

    /// <summary>
    /// Starts the next queue item.
    /// </summary>
    /// <param name="message">The message.</param>
    private void StartNextQueueItem(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      string runId = message.ParameterValue("QueueRunId");
      InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
      // Only a message with a payload carries logon data; without one, the user who started the
      // queue stays as it was.
      if (message.PayloadSize > 0)
        SetUserWhoStartedQueue(queue, message);
      queue.StartNextItem(runId);
    }


    /// <summary>
    /// Set the logon user object of the user who has started processing the queue.
    /// </summary>
    /// <param name="queue">The instrument server queue</param>
    /// <param name="message">The user message, which contains the relevant logon data</param>
    /// <exception cref="InstrumentServerException">
    /// Logon user message could not be deserialized.
    /// </exception>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "The exception is embedded in a new message.")]
    private static void SetUserWhoStartedQueue(InstrumentServerQueue queue, Bridge.InstrumentServerMessage message)
    {
      try
      {
        string payload = Utilities.UncompressString(message.Payload());
        LogonUserDataTransferObject dto = Utilities.DeserializeLogonUserDataTransferObject(payload);
        LogonUserData user = new LogonUserData(dto);
        queue.UserWhoStartedQueue = user;
      }
      catch (Exception exception)
      {
        // Any decode failure is wrapped, so the caller sees a single error type for bad logon
        // data.
        throw new InstrumentServerException(Resources.ErrorInvalidLogOnUserData, exception);
      }
    }

    /// <summary>
    /// Starts the startup method.
    /// </summary>
    /// <param name="message">The message.</param>
    private void StartStartupMethod(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      string runId = message.ParameterValue("QueueRunId");
      InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
      queue.StartStartupMethod(runId);
    }

    /// <summary>
    /// Starts the injection list.
    /// </summary>
    /// <param name="message">The message.</param>
    private void StartInjectionList(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      string runId = message.ParameterValue("QueueRunId");
      InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
      queue.StartInjectionList(runId);
    }

    /// <summary>
    /// Finishes the queue run.
    /// </summary>
    /// <param name="message">The message.</param>
    private void FinishQueueRun(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      InstrumentServerQueue iqueue = m_Queues.GetQueue(instrument);
      iqueue.FinishRun();
    }

    /// <summary>
    /// Stops the queue processing.
    /// </summary>
    /// <param name="message">The message.</param>
    private void CancelQueueProcessing(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      InstrumentServerQueue iqueue = m_Queues.GetQueue(instrument);
      iqueue.CancelProcessing();
    }

    /// <summary>
    /// Pauses the queue processing.
    /// </summary>
    /// <param name="message">The message.</param>
    private void PauseQueueProcessing(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      InstrumentServerQueue iqueue = m_Queues.GetQueue(instrument);
      iqueue.PauseProcessing();
    }

    /// <summary>
    /// Resumes the queue processing.
    /// </summary>
    /// <param name="message">The message.</param>
    private void ResumeQueueProcessing(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      InstrumentServerQueue iqueue = m_Queues.GetQueue(instrument);
      iqueue.ResumeProcessing();
    }

    /// <summary>
    /// Aborts the queue processing.
    /// </summary>
    /// <param name="message">The message.</param>
    private void AbortQueueProcessing(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      InstrumentServerQueue iqueue = m_Queues.GetQueue(instrument);
      iqueue.AbortProcessing();
    }

    /// <summary>
    /// Sets the instrument queue state.
    /// </summary>
    /// <param name="message">The message.</param>
    private void SetQueueState(Bridge.InstrumentServerMessage message)
    {
      string state = ExtractRequiredParameter(message, "State");

      string instrument = message.Instrument;
      InstrumentServerQueue queue = m_Queues.GetQueue(instrument);

      // The user is set before the state is checked, so it changes even when the state string is
      // then rejected.
      if (message.PayloadSize > 0)
        SetUserWhoStartedQueue(queue, message);

      switch (state)
      {
        case "Idle":
          queue.State = QueueState.Inactive;
          break;
        case "ExecutingWakeUp":
          queue.State = QueueState.ExecutingWakeUp;
          break;
        case "ExecutingSmartStartup":
          queue.State = QueueState.ExecutingSmartStartup;
          break;
        case "ExecutingSmartShutdown":
          queue.State = QueueState.ExecutingSmartShutdown;
          break;
        case "ExecutingSmartStandby":
          queue.State = QueueState.ExecutingSmartStandby;
          break;

        default:
          string error = string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnknownQueueStateFormat, state);
          throw new ArgumentOutOfRangeException("message", error);
      }
    }

    /// <summary>
    /// Saves the running injection data.
    /// </summary>
    /// <remarks>
    /// Might throw a concurrency exception, but not if called the first time. 
    /// In this case any injection data item would not exist because there has not been any change as yet.
    /// That means we have to retry. 
    /// The exception is therefore a sign to the caller.
    /// </remarks>
    /// <param name="message">The message.</param>
    /// <exception cref="InstrumentServerException">
    /// Thrown if the injection data could not be saved.
    /// </exception>
    /// <exception cref="ConcurrencyException">
    /// Throws a concurrency exception If an injection using the injection URL does not exist. On reload it could turn out that the injection exists.
    /// </exception>
    private void SaveInjection(Bridge.InstrumentServerMessage message)
    {
      string injectionUrlString = null;
      Uri injectionUrl;
      IInjection injection = null;
      InjectionStatus status;

      try
      {
        injectionUrlString = ExtractRequiredParameter(message, "Url");
        injectionUrl = new Uri(injectionUrlString);
        injection = SaveInjection(message, injectionUrl);
      }
      finally
      {
        // This runs even when saving threw, so a run event is still published. With no injection
        // the status comes from the message alone; in that case ExtractInjectionStatus must find a
        // known status, because it reads the null injection otherwise.
        status = injection != null ? (InjectionStatus)(int)injection.Status : ExtractInjectionStatus(message, null);
        // Only these three statuses map to published events; Running and Idle publish nothing.
        if (status == InjectionStatus.Finished || status == InjectionStatus.Interrupted || status == InjectionStatus.Preparing)
        {
          string guid = null;
          if (null != injection  && injection.ReplicateId != null)
            guid = injection.ReplicateId.Value;
          PublishInjectionRunEvent(message.Instrument, injectionUrlString, status, guid);
        }
      }

      if (injection != null)
      {
        // The chromatogram cache and the sync of a downloaded sequence are done only for persisted
        // injections that have ended, and only after a save that did not throw.
        if (status == InjectionStatus.Finished || status == InjectionStatus.Interrupted)
          if (!InstrumentDataItemUtilities.IsTransient(injectionUrl))
          {
            string instrument = message.Instrument;
            InstrumentServerQueue queue = m_Queues.GetQueue(instrument);
            ComputeChromatogramCache(injection, instrument);
            // The parent URL of the injection is passed, so the sync works on the containing
            // sequence.
            queue.SynchronizeIfDownloaded(injectionUrl.ParentUri());
          }
      }
    }

    /// <summary>
    /// Compute and save the chromatogram cache for a single injection.
    /// </summary>
    private void ComputeChromatogramCache(IInjection injection, string instrument)
    {
      var sequence = injection.Sequence;
      try
      {
        var auditMessage = string.Format(CultureInfo.CurrentCulture, 
                                         "Updated chromatogram cache for injection #{0} {1}.",
                                         injection.ContainingList.IndexOf(injection) + 1, injection.Url);
        // Write mode must be set before precomputing so the computed chromatograms are kept for
        // the cache.
        ChromatogramCacheManager.SetCacheMode(sequence, ChromatogramCacheMode.ReadWrite);
        ChromatogramCacheManager.PrecomputeCacheableChromatograms(injection);
        ChromatogramCacheManager.WriteUpdatedChromatogramsToCache(sequence);
        DataToPreflightDispatcher.LogAuditTrailMessage(instrument,
                                                       auditMessage,
                                                       unchecked((AuditLevel)0xFFFFFFC0));
      }
      catch(Exception exception)
      {
        // Cache failures are only logged; they must not make a saved injection look failed.
        sm_Log.Error("failed to write cache data", exception);
      }
      finally
      {
        // This always runs, even if writing failed, so the sequence never stays in write mode and
        // held chromatograms are released.
        ChromatogramCacheManager.ClearCacheMode(sequence);
        // release any chromatograms that were held back until the cache has been saved
        ChromatogramCacheManager.ReleaseChromatograms(sequence);
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "The exception is rethrown.")]
    private IInjection SaveInjection(Bridge.InstrumentServerMessage message, Uri injectionUrl)
    {
      IInjection injection = null;

      if (InstrumentDataItemUtilities.IsTransient(injectionUrl))
      {
        InstrumentData instrumentData = InstrumentDataCollection[message.Instrument];
        injection = instrumentData.GetTransientInjection(injectionUrl);
        if (injection != null)
          AssignProperties(injection, message);
      }
      else
      {
        bool executeAgain = true;
        // Runs once always; a retry happens only while executeAgain is set and retry stays within
        // MaxInjectionSaveRetryCount (2), so at most three attempts in all: the first plus two
        // reloads.
        for (int retry = 0; retry == 0 || executeAgain && retry <= MaxInjectionSaveRetryCount; retry++)
        {
          try
          {
            // executeAgain is false while the injection is fetched, so a failure in the lookup
            // itself is never retried and goes straight to HandleInjectionSaveError.
            executeAgain = false;
            injection = InstrumentDataItemUtilities.GetRunningInjection(injectionUrl, reloadInjection: false);
            // Only a failure while properties are assigned inside the cache transaction counts as
            // retryable.
            executeAgain = true;
            using (CacheTransactionScope cacheTransactionScope = new CacheTransactionScope())
            {
              AssignProperties(injection, message);
              cacheTransactionScope.Complete();
            }
            // Reached only when the transaction completed, which ends the loop.
            executeAgain = false;
          }
          catch (Exception exception)
          {
            var originalException = Utilities.SignificantException(exception);
            // A retry needs all three: the failure came from assigning properties, retries remain,
            // and the innermost significant exception is a ConcurrencyException. Anything else is
            // turned into an InstrumentServerException and leaves the loop by throwing.
            if (executeAgain && retry < MaxInjectionSaveRetryCount && originalException is ConcurrencyException)
            {
              string message1 = InstrumentServerException.AllErrorMessages(exception);
              if (!InstrumentData.ExecutingUnitTests)
              {
                sm_Log.Warn("Injection save error -> Reload attempt", exception);
              }
              string auditMessage = string.Format(CultureInfo.CurrentCulture,
                                                  "Trying reload after injection save error: {0}",
                                                  message1);
              LogAuditTrailMessage(message.Instrument, auditMessage, unchecked((AuditLevel)0xFFFFFFC0));
              // The subtree is reloaded so the next pass reads fresh items instead of the stale
              // cached injection that caused the conflict.
              ItemCache.Reload(injectionUrl, ItemReloadOptions.Recursive);
              // The injection is cleared so that if the reload is followed by a failing lookup,
              // the error handler does not report the stale item.
              injection = null;
            }
            else
            {
              HandleInjectionSaveError(exception, injectionUrl, injection);
            }
          }
        }
      }
      return injection;
    }

    /// <summary>
    /// Assignes the injection properties from an instrument server message.
    /// </summary>
    /// <param name="injection">The injection the properties are assigned to.</param>
    /// <param name="message">The instrument server message.</param>
    private static void AssignProperties(IInjection injection, InstrumentServerMessage message)
    {
      // Status
      InjectionStatus status = ExtractInjectionStatus(message, injection);
      // Status is written first; if the message has no known status, the injection's current
      // status is written back unchanged.
      injection.Status.Value = (double) status;

      // InjectTime
      DateTimeOffset? injectTime = message.ParameterValueAsDateTimeOffset(DataThreadMessages.InjectTime);
      if (injectTime.HasValue)
        injection.InjectTime.Value = (DateTimeOffset?)injectTime.Value;

      // Position
      string position = message.ParameterValue(DataThreadMessages.Position);
      AssignPosition(injection, position);

      // Volume
      double? volume = message.ParameterValueAsDouble(DataThreadMessages.InjectVolume);
      AssignVolume(injection, volume);

      string guid = message.ParameterValue(DataThreadMessages.RunId);
      // The run id is stored only for transient injections or when every vault involved has at
      // least the schema version that has the injection Guid column.
      if (guid != null)
      {
        var versionWithGuid = SchemaVersions.VersionWithInjectionGuid;
        var redirectInfo = injection.Sequence.RedirectInfo;
        if (InstrumentDataItemUtilities.IsTransient(injection.Url) ||
            InstrumentDataItemUtilities.VaultsHaveMinSchema(versionWithGuid, injection.DataSource, redirectInfo))
          injection.Guid.Value = guid;
      }
    }

    /// <summary>
    /// Assigns the position.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="position">The position.</param>
    private static void AssignPosition(IInjection injection, string position)
    {
      // A null or empty position leaves the stored position untouched.
      if (string.IsNullOrEmpty(position))
        return;

      try
      {
        injection.Position.Value = position;
      }
      catch (Exception exception)
      {
        string msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorInvalidPositionFormat, position);
        throw new ArgumentException(msg, exception);
      }
    }

    /// <summary>
    /// Assigns the volume.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="volume">The volume.</param>
    private static void AssignVolume(IInjection injection, double? volume)
    {
      // A missing volume leaves the stored volume untouched.
      if (!volume.HasValue)
        return;

      try
      {
        injection.InjectVolume.Value = volume.Value;
      }
      catch (Exception exception)
      {
        string str;
        // The rejected volume is formatted with units when the property type is numeric, and with
        // three decimals otherwise. For example, 12.5 becomes "12.500".
        var doubleMeasure = injection.InjectVolume.ChromeleonType as Common.DataTypes.ITypeNumeric;
        if (doubleMeasure != null)
        {
          Common.DataTypes.NumericFormatInfo numericFormat = new Common.DataTypes.NumericFormatInfo();
          numericFormat.LimitDigits = true;
          numericFormat.UseUnits = true;
          str = doubleMeasure.Format(volume, numericFormat);
        }
        else
        {
          str = volume.Value.ToString("F3", CultureInfo.CurrentCulture);
        }
        string msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorInvalidVolumeFormat, str);
        throw new ArgumentException(msg, exception);
      }
    }

    /// <summary>
    /// Handles the injection save error.
    /// </summary>
    /// <param name="exception">The exception.</param>
    /// <param name="injectionUrl">The injection's url if one could got by the exec process.</param>
    /// <param name="injection">The injection if it has been retrieved.</param>
    /// <exception cref="InstrumentServerException">
    /// </exception>
    private static void HandleInjectionSaveError(Exception exception, Uri injectionUrl, IInjection injection)
    {
      string urlString = injectionUrl == null ? string.Empty : injectionUrl.ToString();
      if (!InstrumentData.ExecutingUnitTests)
      {
        sm_Log.Error("Injection save error", exception);
      }

      string msg;

      // A missing URL, or an item that still exists, means saving failed. Otherwise the injection
      // was deleted while running, and that error is thrown without the inner exception.
      if (injectionUrl == null || ItemCache.Exists(injectionUrl))
      {
        if (injection == null)
        {
          msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSaveRunningInjectionFailedUrlFormat, urlString);
        }
        else
        {
          msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSaveRunningInjectionFailedFormat, injection.Name);
        }
        throw new InstrumentServerException(msg, exception);
      }

      msg = string.Format(CultureInfo.CurrentCulture, Resources.ErrorRunningInjectionDeletedFormat, urlString);
      throw new InstrumentServerException(msg);
    }

    /// <summary>
    /// Extracts the injection status from an instrument server message.
    /// </summary>
    /// <param name="message">The instrument server message.</param>
    /// <param name="injection">The injection whose status is used if the message holds no known status.</param>
    /// <returns>The injection status.</returns>
    private static InjectionStatus ExtractInjectionStatus(InstrumentServerMessage message, IInjection injection)
    {
      InjectionStatus injectionStatus;
      string status = message.ParameterValue("Status");
      switch (status)
      {
        case "Preparing":
          injectionStatus = InjectionStatus.Preparing;
          break;
        case "Running":
          injectionStatus = InjectionStatus.Running;
          break;
        case "Finished":
          injectionStatus = InjectionStatus.Finished;
          break;
        case "Interrupted":
          injectionStatus = InjectionStatus.Interrupted;
          break;
        case "Idle":
          injectionStatus = InjectionStatus.Idle;
          break;
        default:
          // Any other or missing status keeps the injection's own status; this reads injection, so
          // it needs a non-null injection.
          injectionStatus = (InjectionStatus)(int)injection.Status;
          break;
      }

      return injectionStatus;
    }
    
    private static void PublishInjectionRunEvent(string instrument, string injection, InjectionStatus status, string replicateId)
    {
      string name;
      switch (status)
      {
        case InjectionStatus.Preparing:
          name = "InjectionPreparationStarted";
          break;
        case InjectionStatus.Finished:
          name = "InjectionFinished";
          break;
        case InjectionStatus.Interrupted:
          name = "InjectionInterrupted";
          break;
        default:
          name = null;
          break;
      }
      if (name != null)
      {
        var eventProps = new EventProperties(name, instrument);
        eventProps.Injection = injection;
        eventProps.ReplicateId = replicateId;
        EventMessageDispatcher.Instance.Publish(eventProps);
      }
    }

    /// <summary>
    /// Evaluate pending system suitability tests and update custom fields.
    /// </summary>
    /// <param name="message">The message with injection parameters.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", 
      Justification="An exception cannot be thrown to the real time kernel.")]
    private void RunPostAcquisitionOperations(Bridge.InstrumentServerMessage message)
    {

      // Reload if there might have been an update of the sequence (SST or much less likely audits, even that is somewhat improbably).
      bool reloadSequence = false;
      
      string instrument = message.Instrument;
      // Built before the try block so that FinishInjectionRun is always sent, even when tests or
      // loading fail.
      var finishInjectionRunMessage = new InstrumentServerMessage("FinishInjectionRun", instrument);
      InstrumentServerQueue queue = null;

      try
      {
        string injectionUrlString = ExtractRequiredParameter(message, "Url");
        Uri injectionUrl = new Uri(injectionUrlString);
        bool isRunningTransientInjection = InstrumentDataItemUtilities.IsTransient(injectionUrl);

        queue = Queues.GetQueue(instrument);

        Injection injection;

        if (isRunningTransientInjection)
          injection = (Injection)queue.InstrumentData.GetTransientInjection(injectionUrl);
        else
          injection = (Injection)InstrumentDataItemUtilities.GetRunningInjection(injectionUrl, reloadInjection: true);

        ISequence sequence = injection.Sequence;
        try
        {
          if (!isRunningTransientInjection)
          {
            // Enable writing of chromatogram cache for finished injections
            ChromatogramCacheManager.SetCacheMode(sequence, ChromatogramCacheMode.ReadWrite);
          }

          // The static license info is set only for this evaluation and cleared in the finally
          // block, so other evaluations do not see a stale license.
          FormulaEvaluator.LicenseInfo = m_LicenseRetriever.LicenseInfo;
          FormulaEvaluator replacementEvaluator = new FormulaEvaluator();
          TestRunnerIRC pendingTestRunnerIRC = new TestRunnerIRC(replacementEvaluator, injection, queue);
          pendingTestRunnerIRC.RunAllTests();
          reloadSequence = pendingTestRunnerIRC.UpdateRequested;

          if (pendingTestRunnerIRC.PauseRequested)
          {
            // This cannot happen in the emulation mode, because on the client side this message is not sent 
            // to the instrument server if the instrument is set to emulation mode.
            LogAuditTrailMessage(instrument, Resources.MessagePauseAttempted, AuditLevel.Information);
            // A pause is requested only after the current injection, not at once.
            queue.RequestStop("PauseAfterCurrentInjection");
          }
          if (!isRunningTransientInjection)
            ChromatogramCacheManager.WriteUpdatedChromatogramsToCache(sequence);
        }
        finally
        {
          if (!isRunningTransientInjection)
            ChromatogramCacheManager.ClearCacheMode(sequence);
          FormulaEvaluator.LicenseInfo = null;
        }          
      }
      catch (Exception exception)
      {
        LogAbortError(instrument, exception);
      }
      finally
      {
        // queue stays null if the URL or the queue lookup failed, so the finish message then goes
        // straight back over this pipe.
        SequenceQueueItem sequenceQueueItem = (queue == null) ? null : queue.RunningItem;
      
        // If the tests updated the sequence, the running sequence is re-checked first and the
        // finish message is sent through the preflight dispatcher, so it follows that check.
        if (reloadSequence && sequenceQueueItem != null)
        {
          queue.ResetSequenceUpdateInformation();
          queue.CheckUpdateRunningSequence(sequenceQueueItem);
          queue.DataToPreflightDispatcher.Send(finishInjectionRunMessage);
        }
        else
        {
          Send(finishInjectionRunMessage);
        }
      }
    }

    /// <summary>
    /// Request a new license.
    /// </summary>
    /// <param name="message">The message.</param>
    private void RequestLicense(Bridge.InstrumentServerMessage message)
    {
      m_LicenseRetriever.RequestNewLicense(message);
    }

    /// <summary>
    /// Sets the system injections.
    /// </summary>
    /// <param name="message">The message.</param>
    private void SetSystemInjections(Bridge.InstrumentServerMessage message)
    {
      string instrumentName = message.Instrument;
      Uri injectionUrl;
      InstrumentStatusData instrumentStatusData = InstrumentStatusDataCollection.Instance[instrumentName];
      // Shifting moves the current injection's variables to PrevInjection, and to PrevStandard
      // when it was a standard. Injection is cleared so it can be set freshly below.
      if (message.ParameterValue("MoveInjectionToPreviousInjection", false))
      {
        CustomVariableContainer temp = instrumentStatusData.GetCustomVariables("Injection");
        if (temp != null)
        {
          // The current slot is cleared before the container is relabelled, so one container never
          // sits under two symbol paths.
          instrumentStatusData.SetCustomVariables("Injection", null);
          temp.SymbolPath = "System.PrevInjection.CustomVariables";
        }
        // A null temp clears PrevInjection as well.
        instrumentStatusData.SetCustomVariables("PrevInjection", temp);
        if (temp != null && temp.InjectionType == SampleType.Standard)
        {
          string symbolPath = "System.PrevStandard.CustomVariables";
          // PrevStandard gets its own copy under its own path, so relabelling one does not affect
          // the other.
          CustomVariableContainer tempSelf = new CustomVariableContainer(symbolPath, temp);
          instrumentStatusData.SetCustomVariables("PrevStandard", tempSelf);
        }
      }
      else if (message.ContainsParameter("PreviousInjection"))
      {
        string symbolPath = "System.PrevInjection.CustomVariables";
        injectionUrl = message.ParameterValueAsUri("PreviousInjection");
        IInjection cachedInjection = UpdateCustomVariables(instrumentName, instrumentStatusData, "PrevInjection", symbolPath, injectionUrl);
        if (cachedInjection != null && SampleType.Standard == (SampleType)(int)cachedInjection.Type)
        {
          symbolPath = "System.PrevStandard.CustomVariables";
          UpdateCustomVariables(instrumentName, instrumentStatusData, "PrevStandard", symbolPath, injectionUrl);
        }
      }

      if (message.ContainsParameter("Injection"))
      {
        injectionUrl = message.ParameterValueAsUri("Injection");
        UpdateCustomVariables(instrumentName, instrumentStatusData, "Injection", "System.Injection.CustomVariables", injectionUrl);
      }

      if (message.ContainsParameter("NextInjection"))
      {
        injectionUrl = message.ParameterValueAsUri("NextInjection");
        UpdateCustomVariables(instrumentName, instrumentStatusData, "NextInjection", "System.NextInjection.CustomVariables", injectionUrl);
      }
    }

    /// <summary>
    /// A missing URL, or an injection that is not found, clears the variables for deviceName, so
    /// stale values are never shown. The injection found is returned for the standard check.
    /// </summary>
    private IInjection UpdateCustomVariables(string instrumentName, InstrumentStatusData instrumentStatusData, string deviceName, string symbolPath, Uri injectionUrl)
    {
      IInjection injection = null;
      if (injectionUrl != null)
      {
        try
        {
          if (InstrumentDataItemUtilities.IsTransient(injectionUrl))
          {
            InstrumentData instrumentData = InstrumentDataCollection[instrumentName];
            injection = instrumentData.GetTransientInjection(injectionUrl);
          }
          else
          {
            injection = InstrumentDataItemUtilities.GetInjection(injectionUrl);
          }
        }
        catch (ItemNotFoundException exception)
        {
          sm_Log.Warn(exception.Message, exception);
        }
      }
      if (injection == null)
      {
        instrumentStatusData.SetCustomVariables(deviceName, null);
      }
      else
      {
        //// Do not pass injection to prevent usage of injection.
        CustomVariableContainer customVariables = new CustomVariableContainer(symbolPath, Common.Symbols.Interfaces.PropertySource.Custom, injection.Sequence.Injections.CustomFields, injection.CustomFieldValues, (SampleType)(int)injection.Type);
        instrumentStatusData.SetCustomVariables(deviceName, customVariables);
      }
      return injection;
    }
    
    /// <summary>
    /// Sets the running instrument method.
    /// </summary>
    /// <param name="message">The message.</param>
    private void SetRunningInstrumentMethod(Bridge.InstrumentServerMessage message)
    {
      string instrument = message.Instrument;
      string urlString = ExtractRequiredParameter(message, "Url");
      Uri url = new Uri(urlString);
      Uri remoteUrl = message.ParameterValueAsUri("RemoteUrl");
      IInstrumentMethod method = null;

      InstrumentData instrumentData = InstrumentDataCollection[instrument];
      instrumentData.LastStartedInstrumentMethodUrl = url;
      instrumentData.RemoteLocationOfLastStartedMethod = remoteUrl;

      if (InstrumentDataItemUtilities.IsTransient(url))
      {
        //// Transient SmartXBaseMethod occurs when starting the first sequence from the instrument server exec gui,
        //// for example after restarting the PC and the instrument server exec.
        //// IInjectionProgram kind is currently not supported.
        int? kind = message.ParameterValueAsInt("Kind");
        if (kind.HasValue)
        {
          ProgramKind programKind = ConvertEnum.ToManagedProgramKind(kind.Value);
          switch (programKind)
          {
            case ProgramKind.InjectionInstrumentMethod:
              method = instrumentData.GetTransientInjectionInstrumentMethod(url);
              break;
            case ProgramKind.SmartXInjectionInstrumentMethod:
            case ProgramKind.SmartXNoInjectionInstrumentMethod:
              // The cached transient SmartX base method is reused only while the queue is idle and
              // it has this same URL; otherwise a fresh transient method is fetched.
              if (Queues.GetQueue(instrument).IsRunning || instrumentData.TransientSmartXBaseMethod == null || instrumentData.TransientSmartXBaseMethod.Url != url)
              {
                method = instrumentData.GetTransientInjectionInstrumentMethod(url);
              }
              else
              {
                method = instrumentData.TransientSmartXBaseMethod;
              }
              break;
            case ProgramKind.WakeupInstrumentMethod:
            case ProgramKind.InitialStandbyInstrumentMethod:
              // Wakeup and initial standby keep the last started method, since it is assigned back
              // to itself below.
              method = instrumentData.LastStartedMethod;
              break;
            case ProgramKind.EmergencyMethod:
              InstrumentServerQueue queue = Queues.GetQueue(instrument);
              method = queue.EmergencyMethod.TransientMethod as IInstrumentMethod;
              break;
            default:
              // ignore
              break;
          }
        }

      }
      else
      {
        IDataItem item;
        InstrumentDataItemUtilities.TryGetItem(url, out item);
        method = item as IInstrumentMethod;
        // Falls back to the last started method when the vault has no item with this URL but the
        // URL matches.
        if (method == null && instrumentData.LastStartedMethod != null && instrumentData.LastStartedMethod.Url == url)
        {
          // remote instrument methods, which are put into emulation mode by replication do not exist in vault 
          // (for example as a result of changing them through EMWS). 
          // In this case the timetable fragment will be read immediately from the Lastest_Injection.
          method = instrumentData.LastStartedMethod;
        }
      }
      // Always assigned, so an unknown kind or an unresolved URL leaves null here.
      instrumentData.LastStartedMethod = method;
    }

    /// <summary>
    /// Checks whether the configuration was modified since the last check.
    /// </summary>
    /// <param name="command">The message.</param>
    /// <remarks>Modifications outside of Chromeleon won't be detected.
    /// The change was done after an audit trial record about a system exported 
    /// with a newer sw version was found. Two cases are known:
    /// - copy & paste of the instrument configuration file to the folder used by the instrument server.
    /// - copy & paste of the data folder from another instrument server.</remarks>
    /// <remarks>If a file is checked five times and the checksum is the 
    /// same then multiple audit messages with no modification are logged.
    /// Therefore only changes after the last export as reported by
    /// the audit trial are logged.</remarks>
    private static async void CheckConfigurationFileAsync(Bridge.InstrumentServerMessage command)
    {
      // async void: this runs in the background so the pipe thread is not blocked. Any failure is
      // caught inside and ends up in the audit trail.
      await Task.Run(() =>  VerifyConfigurationFileChecksumAsync(command.ParameterValue("FilePath"))).ConfigureAwait(false);
    }

    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "Several different, not all known exceptions " +
        "might be thrown by the user management and ComputeFileChecksum. " +
        "In general an error should be reported in the instrument audit " +
        "trail.")]
    private static async Task VerifyConfigurationFileChecksumAsync(string filePath)
    {
      string msgText = null;
      try
      {
        if (string.IsNullOrEmpty(filePath))
        {
          throw new ArgumentException(Resources.ErrorEmptyFilePath);
        }
        // Wait until the user mode has been initialized. Normally this is already the case or
        // will be initialized within a few micro seconds.
        // But if the user mode is disabled it can take up to 2 minutes.
        for (int waitCount = 0; LogonData.IsUserModeEnabled && !LogonData.InitialisedComputerDefaultOrgUnit && waitCount < 1319; waitCount++)
        {
          // Task.Delay is awaited rather than blocking, so the worker thread is freed while
          // waiting.
          await Task.Delay(91);
        }
        // Still uninitialised after the wait means a timeout, which is reported through the catch
        // below.
        if (LogonData.IsUserModeEnabled && !LogonData.InitialisedComputerDefaultOrgUnit)
        {
          throw new InstrumentServerException(Resources.ErrorInitialiseDefaultOrgUnitTimeout);
        }

        AdminAuditTrailRecord lastRecord = GetLastSaveConfigurationAuditTrailRecord();
        // With no earlier export record there is nothing to compare against, so nothing is logged.
        if (lastRecord != null)
        {
          sm_Log.DebugFormat("Last saved audit trail record at {0}, ClientHostName: {1}, Operation: {2}", lastRecord.TimeStamp, lastRecord.ClientHostName, lastRecord.Operation);
          if (File.Exists(filePath))
          {
            const string childTitle = "Checksum";
            byte[] actual = Utilities.ComputeFileChecksum(filePath);
            byte[] expected = lastRecord.GetAttachmentData(childTitle);
            // A record with no checksum attachment counts as a modification.
            if (expected == null || !expected.SequenceEqual(actual))
            {
              msgText = Resources.ErrorConfigurationModified;
              sm_Log.Warn(msgText);
            }
          }
          else
          {
            msgText = Resources.ErrorConfigurationRemoved;
            sm_Log.Warn(msgText);
          }
        }
      }
      catch (Exception exception)
      {
        sm_Log.Error("The verification of the instrument configuration checksum failed.", exception);
        msgText = string.Format(CultureInfo.CurrentCulture, Resources.ErrorVerifyConfigurationChecksumFailedFormat, InstrumentServerException.AllErrorMessages(exception));
      }

      // Only a modification, a removed file or a failure writes an instrument audit warning; a
      // matching checksum writes nothing.
      if (!string.IsNullOrEmpty(msgText))
      {
        await LogAuditTrailMessageAsync(instrument: string.Empty,
                                         messageText: msgText,
                                         level: AuditLevel.Warning,
                                         category: AuditTrailMessageCategory.Application);
      }
    }

    private static AdminAuditTrailRecord GetLastSaveConfigurationAuditTrailRecord()
    {
      AdminAuditTrailRecord result = null;
      AdminAuditTrailFilter filter = new AdminAuditTrailFilter();
      AdminAuditTrailRecords records;
      const string clientHostNameTag = "Server";
      AdminAuditTrailSlot slot = new AdminAuditTrailSlot("Instrument Configuration Manager", LogonData.ComputerDefaultOrgUnitId);
      // One record per read is enough here, because only the newest matching export is wanted.
      filter.LimitNumberOfRecords = 1; // reduces the time to read the audit trail from about 7 minutes to less than a second. 
      AdminAuditTrailCustomFieldCondition.Operator op = AdminAuditTrailCustomFieldCondition.Operator.EqualIgnoreCase;
      // It is possible to save all instrument server configuration files only on the machine where the instrument server runs,
      // therefore it is safe to search for records created with the local computer name only.
      AdminAuditTrailCustomFieldCondition condition1 = new AdminAuditTrailCustomFieldCondition(clientHostNameTag, false, op, Dns.GetHostName());
      filter.CustomFieldFilters.Add(condition1);
      AdminAuditTrailCustomFieldCondition condition2 = new AdminAuditTrailCustomFieldCondition("Action", true, op, "Exported");
      filter.CustomFieldFilters.Add(condition2);
      // The local audit trail is read first; the default source is tried only when that gives no
      // record.
      records = AdminAuditTrail.ReadRecords(slot, filter, "localhost");
      if (!records.Any())
      {
        records = AdminAuditTrail.ReadRecords(slot, filter);
      }
      if (records.Any())
        result = records.GetAllRecords().OrderBy(r => r.TimeStamp).Last();
      return result;
    }

    /// <summary>
    /// Begins a gradient update.
    /// </summary>
    /// <param name="message">The message describing the gradient update.</param>
    private void BeginGradientUpdate(InstrumentServerMessage message)
    {
      DeviceTimetables instrumentGradientTimetable = InstrumentDataCollection[message.Instrument].GradientTimetable;
      instrumentGradientTimetable.BeginUpdate();
    }

    /// <summary>
    /// Adds a step to the gradient update.
    /// </summary>
    /// <param name="message">The message describing the step to add.</param>
    private void AddGradientStep(InstrumentServerMessage message)
    {
      // Each step is converted to an audit trail message and collected until FinishGradientUpdate;
      // BeginGradientUpdate is expected to come before.
      var step = AuditTrailMessageConverter.ToAuditTrailMessage(message);
      DeviceTimetables instrumentGradientTimetable = InstrumentDataCollection[message.Instrument].GradientTimetable;
      instrumentGradientTimetable.NewSteps.Add(step);
    }

    /// <summary>
    /// Finishes the begun gradient update.
    /// </summary>
    /// <param name="message">The message for the finish gradient update.</param>
    private void FinishGradientUpdate(InstrumentServerMessage message)
    {
      string clientReference = message.ParameterValue("ChangeId");
      DeviceTimetables instrumentGradientTimetable = InstrumentDataCollection[message.Instrument].GradientTimetable;
      // The change id from the message is handed on as the client reference for this batch of
      // steps.
      instrumentGradientTimetable.FinishUpdate(clientReference);
    }
  }
}
