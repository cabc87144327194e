/*
 * Holds the names exchanged on the WcfRequest pipe, with their keys and result names. They cover
 * log-on and control requests, sequence queue editing, queue checks, starts, stops and resumes,
 * transient data, DX control modes, gradients and third-party commands. Most results are the
 * request text with Result appended. Every value is a public const compiled into callers, and each
 * equals its identifier except the two cancel-upload names.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  // 
  // WcfRequestMessages
  //
  public static class WcfRequestMessages
  {
    // The pipe-id of the pipe on which WCF will send and receive requests.
    public const string PipeId = "WcfRequest";

    /// <summary>
    /// ErrorMessage has the same text as OnlineDataMessages.ErrorMessage.
    /// </summary>
    public const string Success = "Success";
    public const string ErrorMessage = "ErrorMessage";

    // LogOn/LogOff messages are also used by log-in via role file.
    public const string LogOn = "LogOn";
    public const string User = "User";
    public const string UserName = "UserName";
    public const string LogOnResult = "LogOnResult";
    public const string AccessDeniedError = "AccessDeniedError";

    public const string ControlMissing = "ControlMissing";

    public const string TakeControl = "TakeControl";
    public const string TakeControlResult = "TakeControlResult";

    public const string DifferentUserHasControl = "DifferentUserHasControl";
    public const string TakeOverControl = "TakeOverControl";
    public const string TakeOverControlResult = "TakeOverControlResult";

    public const string ReleaseControl = "ReleaseControl";
    public const string ReleaseControlResult = "ReleaseControlResult";

    public const string AccessControlList = "AccessControlList";

    /// <summary>
    /// The queue-item requests below are each followed by a result name formed by appending Result,
    /// for example AddSequenceQueueItem and AddSequenceQueueItemResult. Index, ETag, CurrentIndex
    /// and NewIndex are listed with the remove and move entries.
    /// </summary>
    public const string AddSequenceQueueItem = "AddSequenceQueueItem";
    public const string Url = "Url";
    public const string Equilibrate = "Equilibrate";
    public const string Destination = "Destination";
    public const string StartTime = "StartTime";
    public const string AddSequenceQueueItemResult = "AddSequenceQueueItemResult";

    public const string RemoveSequenceQueueItem = "RemoveSequenceQueueItem";
    public const string Index = "Index";
    public const string ETag = "ETag";
    public const string RemoveSequenceQueueItemResult = "RemoveSequenceQueueItemResult";

    public const string MoveSequenceQueueItem = "MoveSequenceQueueItem";
    public const string CurrentIndex = "CurrentIndex";
    public const string NewIndex = "NewIndex";
    public const string MoveSequenceQueueItemResult = "MoveSequenceQueueItemResult";

    public const string UpdateSequenceQueueItem = "UpdateSequenceQueueItem";
    public const string UpdateSequenceQueueItemResult = "UpdateSequenceQueueItemResult";

    public const string ResetSequenceQueueItemState = "ResetSequenceQueueItemState";
    public const string ResetSequenceQueueItemStateResult = "ResetSequenceQueueItemStateResult";

    public const string SetQueueCompletionOperation = "SetQueueCompletionOperation";
    /// <summary>
    /// This result breaks the append-Result pattern. The request is SetQueueCompletionOperation but
    /// the result text is SetCompletionOperationResult, so a name built from the request would not
    /// match it.
    /// </summary>
    public const string SetCompletionOperationResult = "SetCompletionOperationResult";

    public const string GetSequenceQueue = "GetSequenceQueue";
    public const string SequenceQueueItem = "SequenceQueueItem";
    public const string SequenceQueueRecentItem = "SequenceQueueRecentItem";
    public const string State = "State";
    public const string CompletionOperation = "CompletionOperation";
    public const string GetSequenceQueueResult = "GetSequenceQueueResult";

    public const string GetSequenceData = "GetSequenceData";
    public const string GetSequenceDataResult = "GetSequenceDataResult";
    public const string SequenceDataId = "SequenceDataId";

    public const string CheckAndSetEmergencyMethod = "CheckAndSetEmergencyMethod";
    public const string EmergencyMethod = "EmergencyMethod";
    public const string EmergencyMethodLocalUrl = "EmergencyMethodLocalUrl";

    public const string CheckSequenceQueue = "CheckSequenceQueue";

    public const string CheckAndStartSequenceQueue = "CheckAndStartSequenceQueue";
    public const string ForceSequenceQueueStart = "ForceSequenceQueueStart";

    /// <summary>
    /// The DX mode, pause and continue-to-stage names have the same text as the same-named
    /// constants in DataThreadMessages.
    /// </summary>
    public const string SetDxControlOperationMode = "SetDxControlOperationMode";
    public const string NewDxControlOperationMode = "NewDxControlOperationMode";
    public const string SetDxControlOperationModeResult = "SetDxControlOperationModeResult";

    public const string PauseQueueRunAfterEachInjection = "PauseQueueRunAfterEachInjection";
    public const string Pause = "Pause";
    public const string PauseQueueRunAfterEachInjectionResult = "PauseQueueRunAfterEachInjectionResult";

    public const string ContinueToNextStage = "ContinueToNextStage";
    public const string ContinueToNextStageResult = "ContinueToNextStageResult";

    /// <summary>
    /// ContinueToNextInjection has the same text as
    /// PreflightThreadMessages.ContinueToNextInjection.
    /// </summary>
    public const string ContinueToNextInjection = "ContinueToNextInjection";
    public const string ContinueToNextInjectionResult = "ContinueToNextInjectionResult";

    public const string SetTransientSequence = "SetTransientSequence";
    public const string SetTransientSequenceResult = "SetTransientSequenceResult";

    public const string SetTransientInstrumentMethod = "SetTransientInstrumentMethod";
    /// <summary>
    /// Kind has the same text as the Kind constants in DataThreadMessages and
    /// PreflightThreadMessages.
    /// </summary>
    public const string Kind = "Kind";
    public const string SetTransientInstrumentMethodResult = "SetTransientInstrumentMethodResult";

    public const string SetTransientInjections = "SetTransientInjections";
    /// <summary>
    /// DataId and Count are listed with SetTransientInjections. Count has the same text as
    /// RawDataStorageCommandMessages.Count.
    /// </summary>
    public const string DataId = "DataId";
    public const string Count = "Count";
    public const string SetTransientInjectionsResult = "SetTransientInjectionsResult";

    public const string StartOnlineExtract = "StartOnlineExtract";

    /// <summary>
    /// Four requests here, three stops and a pause, are listed alongside two result names,
    /// StopQueueResult and ResumeQueueResult. Their texts keep the Queue word, which the
    /// DataThreadMessages stop names leave out.
    /// </summary>
    public const string StopQueueImmediately = "StopQueueImmediately";
    public const string StopQueueAfterCurrentInjection = "StopQueueAfterCurrentInjection";
    public const string StopQueueAfterCurrentSequence = "StopQueueAfterCurrentSequence";
    public const string PauseQueueAfterCurrentInjection = "PauseQueueAfterCurrentInjection";
    public const string ResumeQueue = "ResumeQueue";
    public const string StopQueueResult = "StopQueueResult";
    public const string ResumeQueueResult = "ResumeQueueResult";

    /// <summary>
    /// The access check reverses the word order between request and result:
    /// CheckAccessForMethodCommand against MethodCommandAccessCheckResult.
    /// </summary>
    public const string CheckAccessForMethodCommand = "CheckAccessForMethodCommand";
    public const string MethodCommandAccessCheckResult = "MethodCommandAccessCheckResult";

    /// <summary>
    /// These texts differ from the PreflightThreadMessages names StartSmartX and ForceSmartXStart.
    /// </summary>
    public const string CheckAndStartSmartXMethod = "CheckAndStartSmartXMethod";
    public const string ForceSmartXMethodStart = "ForceSmartXMethodStart";

    public const string Operation = "Operation";

    // Flag sent on LogOn events by WAN improved clients.
    public const string IsWanImprovedClient = "IsWanImprovedClient";

    // Messages for cancelling the upload of a sequence queue item.
    public const string CancelUploadSequenceQueueItem = "CancelUploadCommand";
    /// <summary>
    /// The identifiers say SequenceQueueItem, but the texts are CancelUploadCommand and
    /// CancelUploadCommandResult. Search by the string, not the name, when tracing these messages.
    /// </summary>
    public const string CancelUploadSequenceQueueItemResult = "CancelUploadCommandResult";

    // 3rd Party control responses
    public const string GetGradientTimetable = "GetGradientTimetable";
    /// <summary>
    /// DataThreadMessages builds gradients with AddGradientStep, which is a different text from
    /// GradientStep.
    /// </summary>
    public const string GradientStep = "GradientStep";
    public const string GetGradientTimetableResult = "GetGradientTimetableResult";

    public const string Online3rdPartyCommand = "Online3rdPartyCommand";

    public const string Online3rdPartyRecipient = "Online3rdPartyRecipient";

    /// <summary>
    /// Online3rdPartyCommand and Online3rdPartyRecipient also appear in PreflightThreadMessages
    /// with identical text. Online3rdPartyNeedsControl appears only in this class.
    /// </summary>
    public const string Online3rdPartyNeedsControl = "Online3rdPartyNeedsControl";
  }
}
