/*
 * Holds the fixed strings for the pipe named by PipeId: command names plus the keys and keyword
 * values listed after them, in blank-line groups. Each one is a public const, so its text is
 * compiled into every caller, and other assemblies see a changed value only after they are
 * rebuilt. Every value spells its own identifier except ThreeDDataAcquisition. Many strings have
 * the same text as constants in the other message classes, so either class produces identical
 * messages for them.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // DataThreadMessages
  //
  public static class DataThreadMessages
  {
    // The pipe-id of the pipe on which exec will send and receive
    // commands defined below.
    public const string PipeId = "ExecToDataThread";

    /// <summary>
    /// Renaming a C# identifier here leaves the string used in messages unchanged. Editing a
    /// literal changes it for every caller once they are rebuilt.
    /// </summary>
    public const string StartNextQueueItem = "StartNextQueueItem";
    public const string StartStartupMethod = "StartStartupMethod";
    public const string StartInjectionList = "StartInjectionList";
    public const string QueueRunId = "QueueRunId";

    public const string FinishQueueRun = "FinishQueueRun";

    public const string CancelQueueProcessing = "CancelQueueProcessing";
    public const string PauseQueueProcessing = "PauseQueueProcessing";
    public const string ResumeQueueProcessing = "ResumeQueueProcessing";
    public const string AbortQueueProcessing = "AbortQueueProcessing";
    public const string SetQueueState = "SetQueueState";

    public const string State = "State";
    public const string ExecutingWakeUp = "ExecutingWakeUp";
    public const string ExecutingSmartStartup = "ExecutingSmartStartup";
    public const string ExecutingSmartShutdown = "ExecutingSmartShutdown";
    public const string ExecutingSmartStandby = "ExecutingSmartStandby";

    public const string SaveInjection = "SaveInjection";
    public const string Url = "Url";
    public const string Status = "Status";
    public const string Idle = "Idle";
    public const string Preparing = "Preparing";
    public const string Running = "Running";
    public const string Finished = "Finished";
    public const string Interrupted = "Interrupted";
    public const string InjectTime = "InjectTime";
    public const string Position = "Position";
    public const string InjectVolume = "InjectVolume";
    public const string RunId = "RunId";
    public const string RunPostAcquisitionOperations = "RunPostAcquisitionOperations";

    public const string FinishInjectionRun = "FinishInjectionRun";

    /// <summary>
    /// OnlineExtract, TraceType, ScanFilter, SmoothingType and SmoothingRange below have the same
    /// text as the like-named constants in RawDataStorageCommandMessages. StartOnlineExtract
    /// matches WcfRequestMessages.StartOnlineExtract.
    /// </summary>
    public const string StartOnlineExtract = "StartOnlineExtract";
    public const string OnlineExtract = "OnlineExtract";
    public const string TraceType = "TraceType";
    public const string ScanFilter = "ScanFilter";
    public const string SmoothingType = "SmoothingType";
    public const string SmoothingRange = "SmoothingRange";
    public const string Unit = "Unit";
    public const string Evaluate = "Evaluate";
    public const string Persist = "Persist";
    public const string CheckConfigurationFile = "CheckConfigurationFile";
    public const string FilePath = "FilePath";

    public const string SetSystemInjections = "SetSystemInjections";

    public const string Injection = "Injection";
    public const string NextInjection = "NextInjection";
    public const string PreviousInjection = "PreviousInjection";
    public const string MoveInjectionToPreviousInjection =
      "MoveInjectionToPreviousInjection";

    public const string BeginGradientUpdate = "BeginGradientUpdate";
    public const string AddGradientStep = "AddGradientStep";
    public const string FinishGradientUpdate = "FinishGradientUpdate";

    public const string ChangeId = "ChangeId";

    public const string RequestLicense = "RequestLicense";

    public const string SetRunningInstrumentMethod = "SetRunningInstrumentMethod";
    public const string Kind = "Kind";
    public const string RemoteUrl = "RemoteUrl";

    /// <summary>
    /// TakeControl, ReleaseControl and UserName have the same text as their WcfRequestMessages
    /// namesakes. UserLogOn matches PreflightThreadMessages.UserLogOn.
    /// </summary>
    public const string TakeControl = "TakeControl";
    public const string UserLogOn = "UserLogOn";
    public const string UserName = "UserName";
    public const string UserId = "UserId";
    public const string ReleaseControl = "ReleaseControl";

    /// <summary>
    /// These stop and resume texts are not the ones WcfRequestMessages uses. That class has
    /// StopQueueImmediately where this one has StopImmediately, so strings from one set will not
    /// equal strings from the other.
    /// </summary>
    public const string StopQueue = "StopQueue";
    public const string StopCommand = "StopCommand";
    public const string StopImmediately = "StopImmediately";
    public const string StopAfterCurrentInjection = "StopAfterCurrentInjection";
    public const string StopAfterCurrentSequence = "StopAfterCurrentSequence";
    public const string PauseAfterCurrentInjection = "PauseAfterCurrentInjection";
    public const string ResumeQueue = "ResumeQueue";
    public const string FinishQueueProcessing = "FinishQueueProcessing";

    public const string SetLicenseFeatures = "SetLicenseFeatures";

    public const string LicenseIsValid = "LicenseIsValid";
    public const string InvalidLicenseReason = "InvalidLicenseReason";
    public const string LicenseMode = "LicenseMode";
    public const string SerialNumber = "SerialNumber";

    public const string InstrumentController = "InstrumentController";
    public const string InstrumentClass1 = "InstrumentClass1";
    public const string InstrumentClass2 = "InstrumentClass2";
    public const string InstrumentClass3 = "InstrumentClass3";

    /// <summary>
    /// This is the one constant in the class whose text differs from its identifier. A C#
    /// identifier cannot start with a digit, so the name spells the digit out while the value
    /// begins with 3.
    /// </summary>
    public const string ThreeDDataAcquisition = "3DDataAcquisition";
    public const string FractionCollection = "FractionCollection";
    public const string ICControlSE = "ICControlSE";
    public const string Ics2X00GradientGeneration = "Ics2X00GradientGeneration";
    public const string DdkDeveloper = "DdkDeveloper";
    public const string QuadrupoleGcMs = "QuadrupoleGcMs";
    public const string LcMs = "LcMs";

    /// <summary>
    /// These five strings have the same text as the same-named constants in WcfRequestMessages.
    /// </summary>
    public const string SetDxControlOperationMode = "SetDxControlOperationMode";
    public const string NewDxControlOperationMode = "NewDxControlOperationMode";
    public const string PauseQueueRunAfterEachInjection =
      "PauseQueueRunAfterEachInjection";
    public const string Pause = "Pause";
    public const string ContinueToNextStage = "ContinueToNextStage";

    /// <summary>
    /// LogMessage has this exact text in EventMessages, PreflightThreadMessages, RawDataMessages
    /// and RawDataStorageCommandMessages as well.
    /// </summary>
    public const string LogMessage = "LogMessage";
  }
}
