/*
 * Holds the privilege ids as string constants, one per privileged action, each value spelled
 * exactly like its constant name, with the list kept in alphabetical order. Being const, the
 * values are compiled into every assembly that uses them, so a changed value only reaches a caller
 * once that caller is rebuilt.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
  /// <summary>
  /// The privilege ids the data layer checks, as the privileged actions (<see cref="PrivilegedActions"/>) name
  /// them; each is stored in the user database and must not change.
  /// </summary>
  public static class PrivilegeIDs
  {
    /// <summary>
    /// The ids are plain names compared as text. Nothing here checks that a constant is used or
    /// that the values are unique, so a new id needs its own distinct value.
    /// </summary>
    public const string AddNewInjection = "AddNewInjection";
    public const string AddSpectrum = "AddSpectrum";
    public const string CopyElectronicReport = "CopyElectronicReport";
    public const string CopyFolder = "CopyFolder";
    public const string CopyInjection = "CopyInjection";
    public const string CopyInstrumentAuditTrail = "CopyInstrumentAuditTrail";
    public const string CopyInstrumentMethod = "CopyInstrumentMethod";
    public const string CopyProcessingMethod = "CopyProcessingMethod";
    public const string CopyQuery = "CopyQuery";
    public const string CopyReportTemplate = "CopyReportTemplate";
    public const string CopySequence = "CopySequence";
    public const string CopySpectralLibrary = "CopySpectralLibrary";
    public const string CopyViewSettings = "CopyViewSettings";
    public const string CreateEWorkflow = "CreateEWorkflow";
    public const string CreateElectronicReport = "CreateElectronicReport";
    public const string CreateFolder = "CreateFolder";
    public const string CreateInstrumentMethod = "CreateInstrumentMethod";
    public const string CreateProcessingMethod = "CreateProcessingMethod";
    public const string CreateQuery = "CreateQuery";
    public const string CreateReportTemplate = "CreateReportTemplate";
    public const string CreateSequence = "CreateSequence";
    public const string CreateSpectralLibrary = "CreateSpectralLibrary";
    public const string CreateViewSettings = "CreateViewSettings";
    public const string DeleteEWorkflow = "DeleteEWorkflow";
    public const string DeleteElectronicReport = "DeleteElectronicReport";
    public const string DeleteFinishedInjection = "DeleteFinishedInjection";
    public const string DeleteFolder = "DeleteFolder";
    public const string DeleteInstrumentAuditTrail = "DeleteInstrumentAuditTrail";
    public const string DeleteInstrumentMethod = "DeleteInstrumentMethod";
    /// <summary>
    /// Deleting a locked sequence has its own id, separate from DeleteSequence.
    /// </summary>
    public const string DeleteLockedSequence = "DeleteLockedSequence";
    public const string DeletePeakManipulations = "DeletePeakManipulations";
    public const string DeleteProcessingMethod = "DeleteProcessingMethod";
    public const string DeleteQuery = "DeleteQuery";
    public const string DeleteReportTemplate = "DeleteReportTemplate";
    public const string DeleteSequence = "DeleteSequence";
    public const string DeleteSpectralLibrary = "DeleteSpectralLibrary";
    public const string DeleteSpectrum = "DeleteSpectrum";
    public const string DeleteViewSettings = "DeleteViewSettings";
    /// <summary>
    /// The EWorkflow ids cover importing from a file and sending to a file, as well as create,
    /// delete, modify and rename. No copy or move id exists for them.
    /// </summary>
    public const string ImportEWorkflowFromFile = "ImportEWorkflowFromFile";
    /// <summary>
    /// Inserting between finished injections is an id of its own, apart from AddNewInjection and
    /// the ids for deleting and modifying finished injections.
    /// </summary>
    public const string InsertInjectionBetweenFinished = "InsertInjectionBetweenFinished";
    public const string LockFolder = "LockFolder";
    /// <summary>
    /// Locking and unlocking are separate ids: LockSequence and UnlockSequence here, and LockFolder
    /// and UnlockFolder beside them.
    /// </summary>
    public const string LockSequence = "LockSequence";
    public const string ManipulatePeaks = "ManipulatePeaks";
    public const string ModifyEWorkflow = "ModifyEWorkflow";
    public const string ModifyFinishedInjection = "ModifyFinishedInjection";
    public const string ModifyInstrumentMethod = "ModifyInstrumentMethod";
    public const string ModifyProcessingMethod = "ModifyProcessingMethod";
    public const string ModifyQuery = "ModifyQuery";
    public const string ModifyReportTemplate = "ModifyReportTemplate";
    public const string ModifySequence = "ModifySequence";
    public const string ModifySpectralLibrary = "ModifySpectralLibrary";
    public const string ModifyViewSettings = "ModifyViewSettings";
    public const string MoveElectronicReport = "MoveElectronicReport";
    public const string MoveFolder = "MoveFolder";
    public const string MoveInstrumentAuditTrail = "MoveInstrumentAuditTrail";
    public const string MoveInstrumentMethod = "MoveInstrumentMethod";
    public const string MoveProcessingMethod = "MoveProcessingMethod";
    public const string MoveQuery = "MoveQuery";
    public const string MoveReportTemplate = "MoveReportTemplate";
    public const string MoveSequence = "MoveSequence";
    public const string MoveSpectralLibrary = "MoveSpectralLibrary";
    public const string MoveViewSettings = "MoveViewSettings";
    public const string RenameEWorkflow = "RenameEWorkflow";
    public const string RenameFolder = "RenameFolder";
    public const string RenameInstrumentAuditTrail = "RenameInstrumentAuditTrail";
    public const string RenameInstrumentMethod = "RenameInstrumentMethod";
    public const string RenameProcessingMethod = "RenameProcessingMethod";
    public const string RenameQuery = "RenameQuery";
    public const string RenameReportTemplate = "RenameReportTemplate";
    public const string RenameSequence = "RenameSequence";
    /// <summary>
    /// Renaming a sequence that has raw data is an id distinct from RenameSequence.
    /// </summary>
    public const string RenameSequenceWithRawData = "RenameSequenceWithRawData";
    public const string RenameSpectralLibrary = "RenameSpectralLibrary";
    public const string RenameViewSettings = "RenameViewSettings";
    public const string SendEWorkflowToFile = "SendEWorkflowToFile";
    public const string UnlockFolder = "UnlockFolder";
    public const string UnlockSequence = "UnlockSequence";
  }
}
