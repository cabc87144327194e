namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // PreflightThreadMessages
  //
  // Pipe messages sent to the preflight thread in the Exec process.
  //
  public static class PreflightThreadMessages
  {
    // The pipe-id of the pipe on which the preflight thread of the
    // Exec process will send and receive commands.
    public const string DataToPreflightPipeId = "DataToPreflight";

    // The pipe-id of the pipe on which the preflight thread spawns
    // its own pipe and other threads send and receive commands.
    public const string DynamicPipeId = "DynamicPreflight";

    // Command to close the pipe and exit the thread.
    public const string ClosePipe = "ClosePipe";

    // Command to start a session with the vault identified in the LoginData
    public const string UserLogOn = "UserLogOn";

    // Command to start a ready check.
    public const string BeginReadyCheck = "BeginReadyCheck";

    // *Begin* response messages common to Ready Checks and start queue and method commands.
    public const string QueueItemCount = "QueueItemCount";
    /// <summary>
    /// Item counts reported in Begin responses.
    /// </summary>
    public const string FinishedItemCount = "FinishedItemCount";
    /// <summary>
    /// Whether the queue has a completion operation.
    /// </summary>
    public const string QueueHasCompletionOperation = "QueueHasCompletionOperation";


    // Command to finish a ready check by storing the results.
    public const string FinishReadyCheck = "FinishReadyCheck";

    // Command to finish a check and start a queue.
    public const string FinishCheckAndStartQueue = "FinishCheckAndStartQueue";

    // Command to force queue start even if checks fail.
    public const string ForceQueueStart = "ForceQueueStart";

    // Command to cancel a preflight run.
    public const string CancelPreflight = "CancelPreflight";

    // The response containing the result of the ready check.
    public const string ReadyCheckResponse = "ReadyCheckResponse";
    /// <summary>
    /// Flags in the ReadyCheckResponse.
    /// </summary>
    public const string ReadyCheckHasErrors = "ReadyCheckHasErrors";
    public const string ReadyCheckHasWarnings = "ReadyCheckHasWarnings";

    /// <summary>
    /// Response sent once the queue has started.
    /// </summary>
    public const string StartedQueue = "StartedQueue";
    public const string ContinueToNextInjection = "ContinueToNextInjection";

    /// <summary>
    /// The same string value is used as LogMessage in the other message classes.
    /// </summary>
    public const string LogMessage = "LogMessage";

    // Commands to add sequences to the check.
    public const string BeginSequenceStart = "BeginSequenceStart";
    /// <summary>
    /// Sequence messages run in order: Begin, then AddSequence for each sequence, then
    /// FinishSequence.
    /// </summary>
    public const string BeginSequenceUpdate = "BeginSequenceUpdate";
    public const string AddSequence = "AddSequence";
    public const string FinishSequence = "FinishSequence";

    /// <summary>
    /// Name is reused by AddInjection.
    /// </summary>
    public const string Name = "Name";
    public const string LocalUrl = "LocalUrl";
    public const string OriginalUrl = "OriginalUrl";
    // *End* response messages common to Ready Checks and start queue and method commands.

    public const string InjectionCount = "InjectionCount";
    /// <summary>
    /// Status fields of a sequence.
    /// </summary>
    public const string Locked = "Locked";
    public const string IsSigned = "IsSigned";

    /// <summary>
    /// Vault status fields.
    /// </summary>
    public const string VaultHasDowntime = "VaultHasDowntime";
    public const string LocalVaultIsLoadBalanced = "LocalVaultIsLoadBalanced";
    public const string SequenceInstrument = "SequenceInstrument";
    public const string IsRunning = "IsRunning";

    // Command to start a queue or add a run to a queue that is
    // already running and is not to be stopped otherwise.
    public const string StartSequence = "StartSequence";
    /// <summary>
    /// Updates a sequence that is already queued.
    /// </summary>
    public const string UpdateSequence = "UpdateSequence";

    /// <summary>
    /// Queue run id argument.
    /// </summary>
    public const string QueueRunId = "QueueRunId";

    // Commands to add custom injection variables to the check.

    public const string AddCustomInjectionVariables = "AddCustomInjectionVariables";

    /// <summary>
    /// Custom variable fields; CVType takes Numeric, String, DateTime or Unknown.
    /// </summary>
    public const string CVName = "CVName";
    public const string CVType = "CVType";
    public const string Numeric = "Numeric";
    public const string String = "String";
    public const string DateTime = "DateTime";
    public const string Unknown = "Unknown";
    public const string CVDigits = "CVDigits";
    public const string CVUnit = "CVUnit";
    public const string CVValue = "CVValue";
    public const string CVOffset = "CVOffset";

    // Commands to add injections to the check.
    public const string AddInjection = "AddInjection";
    /// <summary>
    /// Adds an injection that has already finished.
    /// </summary>
    public const string AddFinishedInjection = "AddFinishedInjection";

    /// <summary>
    /// Injection fields; the name uses the Name constant defined above.
    /// </summary>
    public const string Number = "Number";
    // Use "Name" already defined above.
    public const string Position = "Position";
    public const string InjectVolume = "InjectVolume";

    /// <summary>
    /// Further injection fields.
    /// </summary>
    public const string Id = "Id";
    public const string RunId = "RunId";
    public const string Type = "Type";
    public const string Status = "Status";
    public const string InstrumentMethod = "InstrumentMethod";
    public const string ProcessingMethod = "ProcessingMethod";
    public const string Comment = "Comment";
    public const string CalibrationLevel = "CalibrationLevel";
    public const string SpikeGroup = "SpikeGroup";
    public const string Weight = "Weight";
    public const string DilutionFactor = "DilutionFactor";
    public const string IstdAmount = "IstdAmount";
    public const string ReplicateId = "ReplicateId";
    public const string RunPostAcquisitionOperations = "RunPostAcquisitionOperations";
    public const string HasRawData = "HasRawData";
    public const string NumberOfReinjections = "NumberOfReinjections";
    public const string AutoDilutionRatio = "AutoDilutionRatio";

    // Commands to add a method to the check.
    public const string BeginQueueMethodCheck = "BeginQueueMethodCheck";
    /// <summary>
    /// Arguments for the method check.
    /// </summary>
    public const string DoPreExecutionCheck = "DoPreExecutionCheck";
    public const string Silent = "Silent";

    // Commands to add a method to the start queue or run method queue request.
    public const string BeginQueueMethodStart = "BeginQueueMethodStart";
    /// <summary>
    /// Start messages for queue methods.
    /// </summary>
    public const string StartQueueMethod = "StartQueueMethod";

    /// <summary>
    /// Adds an instrument method and its check result.
    /// </summary>
    public const string AddInstrumentMethod = "AddInstrumentMethod";
    public const string AddInstrumentMethodCheckResult = "AddInstrumentMethodCheckResult";

    /// <summary>
    /// SmartX base-method check and its Kind argument.
    /// </summary>
    public const string CheckSmartXBaseMethod = "CheckSmartXBaseMethod";
    public const string Kind = "Kind";

    // Arguments for "add" commands in general.
    public const string SequenceName = "SequenceName";
    /// <summary>
    /// Change time and the permission names that are checked.
    /// </summary>
    public const string LastChangeTime = "LastChangeTime";
    public const string MethodInstrument = "MethodInstrument";
    public const string ControlInstrument = "ControlInstrument";
    public const string QueueControl = "QueueControl";
    public const string ControlDuringQueueRun = "ControlDuringQueueRun";
    public const string ChangePerformanceLimit = "ChangePerformanceLimit";
    public const string ChangeQualificationInterval = "ChangeQualificationInterval";
    public const string OverrideQualification = "OverrideQualification";
    public const string ApproveQualification = "ApproveQualification";
    public const string ManualInjection = "ManualInjection";

    /// <summary>
    /// Emergency method commands.
    /// </summary>
    public const string SetEmergencyMethod = "SetEmergencyMethod";
    public const string SetEmergencyMethodResult = "SetEmergencyMethodResult";
    public const string RemoveEmergencyMethod = "RemoveEmergencyMethod";

    /// <summary>
    /// Method check and start commands.
    /// </summary>
    public const string CheckMethodSemantics = "CheckMethodSemantics";
    public const string ReadyCheckMethod = "ReadyCheckMethod";
    public const string CheckAndStartMethod = "CheckAndStartMethod";
    public const string ForceStartMethod = "ForceStartMethod";

    /// <summary>
    /// Third-party command and its recipient.
    /// </summary>
    public const string Online3rdPartyCommand = "Online3rdPartyCommand";
    public const string Online3rdPartyRecipient = "Online3rdPartyRecipient";

    /// <summary>
    /// SmartX start commands and results.
    /// </summary>
    public const string BeginSmartXStart = "BeginSmartXStart";
    public const string StartSmartX = "StartSmartX";
    public const string ForceSmartXStart = "ForceSmartXStart";
    public const string StartSmartXResult = "StartSmartXResult";
    public const string StartedSmartX = "StartedSmartX";

    /// <summary>
    /// Time range, timetables and third-party data.
    /// </summary>
    public const string StartTime = "StartTime";
    public const string EndTime = "EndTime";
    public const string Timetables = "Timetables";
    public const string ThirdPartyData = "ThirdPartyData";

    /// <summary>
    /// Instrument controller memory figures.
    /// </summary>
    public const string SetInstrumentControllerMemory = "SetInstrumentControllerMemory";
    public const string PrivateBytes = "PrivateBytes";
    public const string VirtualSize = "VirtualSize";

    /// <summary>
    /// Free space updates.
    /// </summary>
    public const string SetSystemFreeSpace = "SetSystemFreeSpace";
    public const string FreeSpace = "FreeSpace";

    public const string UpdateRawDataDriveFreeSpace = "UpdateRawDataDriveFreeSpace";

    /// <summary>
    /// Generic command response.
    /// </summary>
    public const string CommandResponse = "CommandResponse";

    /// <summary>
    /// The constant name differs from its string value, which is "HasErrors".
    /// </summary>
    public const string CommandHasErrors = "HasErrors";

    /// <summary>
    /// The constant name differs from its string value, which is "HasWarnings".
    /// </summary>
    public const string CommandHasWarnings = "HasWarnings";
  }
}
