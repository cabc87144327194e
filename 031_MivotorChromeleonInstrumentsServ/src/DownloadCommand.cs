/*
 * Runs a long-term command that has a scheduler download a data item into a controller vault
 * location, polls that task, and then either runs the subclass's main action or its failure
 * handling. Begin makes sure the target folder exists, picks a free target location from subclass
 * proposals and submits the download task. ContinueExecutionIfPossible is then called repeatedly,
 * polling until the status is Done, Failed or DownloadingCancelled. Dispose deletes the downloaded
 * copy unless it is being kept, and removes the scheduler task except after a cancellation.
 * Subclasses supply the target folder, the location proposals and the steps after success or
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Server.Properties;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// The code expects this order: construct, call Begin once, call ContinueExecutionIfPossible
  /// until IsFinished, then Dispose. Polling reads m_TaskId, which only StartDownload sets.
  /// </summary>
  internal abstract class DownloadCommand : ILongTermCommand, IDisposable
  {
    #region Fields

    private Uri                                  m_OriginalDataItemUrl;
    /// <summary>
    /// Filled lazily through the TargetFolder getter, which asks the subclass to set it.
    /// </summary>
    private Uri                                  m_TargetFolder;
    /// <summary>
    /// Stays null until InitialiseTargetLocation accepts a proposal. While it is non-null, Dispose
    /// may delete the item at this location.
    /// </summary>
    private Uri                                  m_ControllerVaultDataItemUrl;

    private readonly InstrumentServerQueue       m_Queue;
    private readonly LogonUserData               m_UserData;
    private readonly string                      m_ResponsePipeId;
    private readonly string                      m_ResponseMessageType;
    private readonly bool                        m_IsWanImprovedCmClient;

    /// <summary>
    /// A non-empty value means the download was started. RemoveSchedulerTask and the cancelled path
    /// in Dispose reset it to null.
    /// </summary>
    private string                               m_TaskId;

    /// <summary>
    /// Holds the status from the last poll. It is UnknownEnumValue until the scheduler reports,
    /// which keeps ContinueExecutionIfPossible polling.
    /// </summary>
    private InstrumentsItemSubStatus             m_DownloadStatus;
    private string                               m_ErrorDetail;

    private bool                                 m_IsFinished;

    /// <summary>
    /// Defaults to true, so even a successful download is deleted in Dispose unless a subclass
    /// clears this flag.
    /// </summary>
    private bool                                 m_RemoveSuccessfulDownloadInDispose;

    #endregion

    /// <summary>
    /// All checks run before any field is assigned. The two response strings must be non-empty, and
    /// isWanImprovedCmClient is stored without checks.
    /// </summary>
    protected DownloadCommand( Uri originalDataItem, InstrumentServerQueue queue, LogonUserData userData, string responsePipeId, string responseMessageType, bool isWanImprovedCmClient )
    {
      //... check parameters
      if ( originalDataItem.IsNull() )
        throw new ArgumentNullException( "originalDataItem" );
      if ( queue.IsNull() )
        throw new ArgumentNullException( "queue" );
      if ( userData.IsNull() )
        throw new ArgumentNullException( "userData" );
      if ( responsePipeId.IsNullOrEmpty() )
        throw new StringArgumentNullOrEmptyException( "responsePipeId" );
      if ( responseMessageType.IsNullOrEmpty() )
        throw new StringArgumentNullOrEmptyException( "responseMessageType" );

      //... initialise fields
      m_OriginalDataItemUrl = originalDataItem;
      m_Queue = queue;
      m_UserData = userData;
      m_ResponsePipeId = responsePipeId;
      m_ResponseMessageType = responseMessageType;

      m_DownloadStatus = InstrumentsItemSubStatus.UnknownEnumValue;
      m_RemoveSuccessfulDownloadInDispose = true;

      m_IsWanImprovedCmClient = isWanImprovedCmClient;
    }

    #region Command Implementation Requirements

    public abstract bool IsReadyCheckCommand { get; }

    /// <summary>
    /// Must assign TargetFolder through its protected setter. Otherwise the getter calls this again
    /// on every access and returns null.
    /// </summary>
    protected abstract void InitialiseTargetFolder();
    /// <summary>
    /// Receives indices counting up from 0, one per attempt, until a proposal is accepted.
    /// </summary>
    protected abstract Uri TargetLocationProposal( int index );
    protected abstract void ExecuteMainCommandAfterDownload();
    /// <summary>
    /// Runs both when polling reports Failed or DownloadingCancelled and when polling throws.
    /// </summary>
    protected abstract void TerminateAfterFailedDownload();

    #endregion

    #region Command Properties and Data

    public Uri OriginalDataItemUrl
    {
      get { return m_OriginalDataItemUrl; }
      protected set { m_OriginalDataItemUrl = value; }
    }

    public Uri TargetFolder
    {
      get
      {
        if ( m_TargetFolder.IsNull() )
        {
          InitialiseTargetFolder();
        }

        return m_TargetFolder;
      }
      protected set { m_TargetFolder = value; }
    }

    public Uri ControllerVaultDataItemUrl
    {
      get { return m_ControllerVaultDataItemUrl; }
      protected set { m_ControllerVaultDataItemUrl = value; }
    }

    /// <summary>
    /// Used as the download destination in StartDownload. By default it is the chosen vault
    /// location.
    /// </summary>
    public virtual Uri TargetLocation
    {
      get { return ControllerVaultDataItemUrl; }
    }

    public InstrumentServerQueue Queue
    {
      get { return m_Queue; }
    }

    public string InstrumentName
    {
      get { return m_Queue.InstrumentName; }
    }

    internal IInstrumentsSchedulerClient WanImprovedSchedulerClient
    {
      get { return m_Queue.WanImprovedSchedulerClient; }
    }

    internal bool ExecutingUnitTests
    {
      get { return WanImprovedSchedulerClient.UnitTest; }
    }

    #endregion
    public LogonUserData UserData
    {
      get { return m_UserData; }
    }

    public string TaskId
    {
      get { return m_TaskId; }
    }

    /// <summary>
    /// Becomes true once Begin has stored a task id, and false again after the task is removed.
    /// </summary>
    public bool StartedDownload
    {
      get { return !string.IsNullOrEmpty( m_TaskId ); }
    }

    public InstrumentsItemSubStatus DownloadStatus
    {
      get { return m_DownloadStatus; }
    }

    public string ErrorDetail
    {
      get { return m_ErrorDetail; }
    }

    protected bool RemoveSuccessfulDownloadInDispose { get { return m_RemoveSuccessfulDownloadInDispose; } set { m_RemoveSuccessfulDownloadInDispose = value; } }

    /// <summary>
    /// Cleanup runs only for a download that was started. Because RemoveSchedulerTask clears the
    /// task id, a second Dispose returns early.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      //... do nothing if download hasn't been started
      if ( !StartedDownload )
      {
        return;
      }


      //... delete the destination object in the controller vault
      if ( ControllerVaultDataItemUrl.IsNotNull()
        && ( m_DownloadStatus != InstrumentsItemSubStatus.Done || RemoveSuccessfulDownloadInDispose ) )
      {
        //... then delete the destination object in the controller vault
        try
        {
          InstrumentDataItemUtilities.DeleteDownloadedMethod( ControllerVaultDataItemUrl, OriginalDataItemUrl );
        }
        catch ( InstrumentServerException ex )
        {
          m_Queue.LogAuditTrailMessage( ex.AllMessages, AuditLevel.Warning );
        }
      }

      if ( m_DownloadStatus == InstrumentsItemSubStatus.DownloadingCancelled )
      {
        //... if the scheduler task was cancelled, do nothing, since 
        //    
        //    * the user may check the error message of failed (!) tasks
        //      -> the cancelled status indicates user action
        //    * the scheduler tasks have to be emptied at logon time
        //      to allow the repetition of an operation like package instrument
        //    * if the cancelled status indicates a failure, the scheduler 
        //      prevents to retry the operation with 
        //      InstrumentsSchedulerService.DoTaskAgain
        m_TaskId = null;
        return;
      }

      //... delete the scheduler task
      RemoveSchedulerTask();
    }

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    #region ILongTermCommand

    public bool IsFinished
    {
      get { return m_IsFinished; }
    }

    public string ResponsePipeId
    {
      get { return m_ResponsePipeId; }
    }

    public string ResponseMessageType
    {
      get { return m_ResponseMessageType; }
    }

    private bool IsWanImprovedCmClient
    {
      get { return m_IsWanImprovedCmClient; }
    }

    /// <summary>
    /// The target folder must exist before location proposals are checked against ItemCache.
    /// StartDownload needs the chosen location as its destination.
    /// </summary>
    public void Begin()
    {
      InitialiseAndCreateTargetFolder();
      InitialiseTargetLocation();
      StartDownload();
    }

    public void ContinueExecutionIfPossible()
    {
      //... if the command was already processed once (and has finished then)
      //    we must not start it again 
      //    -> could happen e.g. after Error was detected during pre-action executions
      if ( IsFinished )
      {
        return;
      }

      //... process download
      try
      {
        // Terminal statuses are not polled again, so repeated calls do not query the scheduler
        // after the outcome is known.
        if ( m_DownloadStatus != InstrumentsItemSubStatus.Done
          && m_DownloadStatus != InstrumentsItemSubStatus.Failed
          && m_DownloadStatus != InstrumentsItemSubStatus.DownloadingCancelled )
        {
          UpdateDownloadStatus();
        }
      }
      catch ( Exception ex )
      {
        //... in case of a failure also terminate the download
        m_ErrorDetail = InstrumentServerException.AllErrorMessages( ex );
        TerminateAfterFailedDownload();

        throw;
      }

      //... continue execution or terminate if necessary
      switch ( m_DownloadStatus )
      {
        // m_IsFinished is set only after ExecuteMainCommandAfterDownload returns. If that throws,
        // the next call finds status Done, skips polling and runs it again.
        case InstrumentsItemSubStatus.Done:
          //... download was successful, proceed
          ExecuteMainCommandAfterDownload();

          //... mark the command as finished
          m_IsFinished = true;
          break;

        case InstrumentsItemSubStatus.Failed:
        case InstrumentsItemSubStatus.DownloadingCancelled:
          //... mark the command as finished
          m_IsFinished = true;
          TerminateAfterFailedDownload();
          break;

        default:
          //... continue download -> do nothing
          break;
      }
    }

    protected virtual void InitialiseTargetLocation()
    {
      // The loop does not run if a location is already set. Under unit tests index 0 is accepted
      // at once. Otherwise the first proposal not in ItemCache wins, and if all 1,000,000
      // proposals exist the location stays null.
      for ( var i = 0; m_ControllerVaultDataItemUrl.IsNull() && i < 1000000; ++i )
      {
        Uri  proposedLocation = TargetLocationProposal( i );
        //... accept the proposal if
        //    - unit tests are executing
        //    - OR it is still not there
        if (  ExecutingUnitTests || !ItemCache.Exists( proposedLocation ) )
        {
          m_ControllerVaultDataItemUrl = proposedLocation;
        }
      }
    }

    protected virtual void StartDownload()
    {
      // The driver list is built only for WAN-improved clients and is null otherwise.
      var  downloadParams = new DownloadParams( OriginalDataItemUrl, TargetLocation )
                            {
                              Mode = DownloadMode.Url,
                              InstrumentName = InstrumentName,
                              IsWanImprovedChromeleonClient = IsWanImprovedCmClient,
                              InstrumentDriverIdList = IsWanImprovedCmClient ? GetCurrentInstrumentDriverIdList() : null
                            };

      // Hook that lets subclasses adjust the parameters before the task is submitted. The base
      // version does nothing.
      UpdateTaskParametersBeforeStart( downloadParams );

      m_TaskId =  WanImprovedSchedulerClient.Download( downloadParams );
      // Resetting to UnknownEnumValue makes the next ContinueExecutionIfPossible call poll the new
      // task.
      m_DownloadStatus =  InstrumentsItemSubStatus.UnknownEnumValue;
    }

    /// <summary>
    /// Builds the symbol table of the queue's instrument, walks all sub-devices recursively and
    /// collects each non-empty driver id. Any exception yields null, the same value the non-WAN
    /// path sends.
    /// </summary>
    protected virtual List<string> GetCurrentInstrumentDriverIdList()
    {
      try
      {
        var controllerSymbols = InstrumentMethodCompiler.CreateSymbolTable( Queue.Instrument );

        IEnumerable<IDevice>  allDevices = DeviceHelper.GetAllSubDevicesRecursive( controllerSymbols.XmlSymbolTable.RootSymbol );
        return
          allDevices
            .Select( device => DeviceHelper.GetDriverID( device ) )
            .Where( driverId => !driverId.IsNullOrEmpty() )
            .ToList();
      }
      catch ( Exception )
      {
        //... symbol exceptions
        //... return no driver list
        return null;
      }
    }

    protected virtual void UpdateTaskParametersBeforeStart( DownloadParams parameters )
    {
    }

    /// <summary>
    /// Stores the polled status and fills m_ErrorDetail for the failure cases. It returns the raw
    /// response so overrides can inspect it.
    /// </summary>
    protected virtual TaskStatusResponse UpdateDownloadStatus()
    {
      var  statusRequest = WanImprovedSchedulerClient.GetTaskStatus( m_TaskId );
      m_DownloadStatus = statusRequest.TaskStatus;

      switch ( m_DownloadStatus )
      {
        case InstrumentsItemSubStatus.Failed:
          m_ErrorDetail = statusRequest.ErrorMessage;
          break;

        case InstrumentsItemSubStatus.DownloadingCancelled:
          // A cancelled task whose target item exists in the vault is treated as Done. For
          // example, with the vault item present the status becomes Done and the main command
          // runs, while a missing item keeps the status cancelled with the vanished-task message.
          if ( ControllerVaultDataItemUrl.IsNotNull() && ItemCache.Exists( ControllerVaultDataItemUrl ) )
            m_DownloadStatus = InstrumentsItemSubStatus.Done;
          else
            m_ErrorDetail = Resources.ErrorSchedulerTaskVanished;
          break;

      }

      return statusRequest;
    }

    #endregion

    #region Helper Methods

    private void InitialiseAndCreateTargetFolder()
    {
      // The cache is reloaded first so a stale cache entry cannot hide a missing folder or report
      // an existing one as absent.
      ItemCache.Reload( TargetFolder, ItemReloadOptions.None );
      if ( !ItemCache.Exists( TargetFolder ) )
      {
        var  message = Resources.ErrorCreateDownloadFolderFailed;
        InstrumentDataItemUtilities.CreateFolder( TargetFolder, message );
      }
    }

    /// <summary>
    /// Asks the scheduler to drop the task for this instrument and then clears the id, so
    /// StartedDownload turns false.
    /// </summary>
    private void RemoveSchedulerTask()
    {
      var  param = new RemoveTaskParams();
      param.TaskIdentifier = m_TaskId;
      param.InstrumentName = InstrumentName;
      WanImprovedSchedulerClient.RemoveTask( param );
      m_TaskId = null;
    }

    #endregion

  }
}
