/*
 * Holds the names for the ExecToRawDataStorage pipe, with their keys. They cover reloading an
 * injection, reserving and assigning MS raw file paths, disposing a raw file operation scope,
 * extracting online data, setting a recording channel count and completing an injection run. Each
 * value equals its identifier and is compiled into callers as a const.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // RawDataStorageCommandMessages
  //
  public static class RawDataStorageCommandMessages
  {
    // The pipe-id of the pipe on which exec will send and receive requests.
    public const string PipeId = "ExecToRawDataStorage";

    // Reload injection before updating the peak list in M4000 files.
    public const string ReloadInjection = "ReloadInjection";
    public const string InjectionUrl = "InjectionUrl";

    public const string ReserveMSRawFilePath = "ReserveMSRawFilePath";
    public const string Channel = "Channel";
    public const string QueueRunId = "QueueRunId";

    public const string DisposeRawFileOperationScope = "DisposeRawFileOperationScope";

    public const string OnlineExtract = "OnlineExtract";
    public const string ExtractOnlineData = "ExtractOnlineData";
    public const string Url = "Url";
    public const string TraceType = "TraceType";
    public const string ScanFilter = "ScanFilter";
    /// <summary>
    /// MinMass, MaxMass and PointsAfter are the extraction keys this class adds to the TraceType,
    /// ScanFilter and smoothing keys it shares with DataThreadMessages.
    /// </summary>
    public const string MinMass = "MinMass";
    public const string MaxMass = "MaxMass";
    public const string SmoothingType = "SmoothingType";
    public const string SmoothingRange = "SmoothingRange";
    public const string PointsAfter = "PointsAfter";

    public const string SetRecordingChannelCount = "SetRecordingChannelCount";
    public const string Count = "Count";

    public const string CompleteInjectionRun = "CompleteInjectionRun";
    public const string SavedAuditTrail = "SavedAuditTrail";

    // General messages, error handling, logging
    public const string LogMessage = "LogMessage";

    public const string AssignMSRawFilePath = "AssignMSRawFilePath";
  }
}
