/*
 * Holds the names for the RawData pipe: messages that create, fill, close or abort signals and
 * spectral fields, begin and close audit trails and MS channels, and set home folder or
 * manual-injection data. It also holds the keys describing detectors, units, scaling, point
 * formats and extra metadata items. RawDataRecorderState below is a separate enum with four
 * recorder states. Each string equals its identifier and is a public const compiled into callers.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // RawDataMessages
  //
  public static class RawDataMessages
  {
    // The pipe-id of the pipe on which exec will send and receive commands.
    public const string PipeId = "RawData";

    // Messages at creation time of the data set
    public const string CreateSignal = "CreateSignal";
    // Message that contains the bulk of the information in raw binary form.
    public const string SignalData = "SignalData";
    /// <summary>
    /// Signals and spectral fields each have a create and a close name here, and an abort name
    /// further down (AbortSignalAcquisition, AbortSpectralFieldAcquisition). Audit trails and MS
    /// channels have only a begin and a close name.
    /// </summary>
    public const string CloseSignal = "CloseSignal";

    public const string CreateSpectralField = "CreateSpectralField";
    public const string AddSpectrum = "AddSpectrum";
    public const string CloseSpectralField = "CloseSpectralField";

    public const string BeginAuditTrail = "BeginAuditTrail";
    public const string CloseAuditTrail = "CloseAuditTrail";

    public const string BeginMSChannel = "BeginMSChannel";
    public const string CloseMSChannel = "CloseMSChannel";

    // General messages, error handling, logging
    public const string LogMessage = "LogMessage";

    public const string SetHomeFolder = "SetHomeFolder";
    public const string Url = "Url";

    public const string SetManualInjection = "SetManualInjection";

    public const string AbortSignalAcquisition = "AbortSignalAcquisition";
    public const string ErrorText = "ErrorText";

    public const string AbortSpectralFieldAcquisition = "AbortSpectralFieldAcquisition";

    public const string CreatePreconditionLog = "CreatePreconditionLog";

    // MSChannel acquisition
    public const string ExtractedOnlineData = "ExtractedOnlineData";
    /// <summary>
    /// OnlineExtract and InjectionUrl also appear in RawDataStorageCommandMessages, and
    /// InjectionUrl and ChannelName in OnlineDataMessages, all with the same text.
    /// </summary>
    public const string OnlineExtract = "OnlineExtract";
    public const string InjectionUrl = "InjectionUrl";
    public const string ChannelName = "ChannelName";

    public const string Name = "Name";
    public const string ManualAcquisition = "ManualAcquisition";
    public const string DetectorType = "DetectorType";
    public const string DetectorDevice = "DetectorDevice";
    public const string DriverId = "DriverId";

    public const string TimeUnit = "TimeUnit";
    public const string ScanUnit = "ScanUnit";
    public const string ScanQuantity = "ScanQuantity";
    public const string SignalUnit = "SignalUnit";
    public const string SignalQuantity = "SignalQuantity";
    public const string DetectorRangeMax = "DetectorRangeMax";
    public const string LegacyFactor = "LegacyFactor";
    public const string IsEvaluated = "IsEvaluated";
    public const string IsContinuous = "IsContinuous";
    public const string Label = "Label";
    public const string PointFormat = "PointFormat"; // one of: Int64, Int64Int64, DoubleDouble
    /// <summary>
    /// These three are the PointFormat values listed in the comment above, each spelled as its
    /// identifier.
    /// </summary>
    public const string Int64 = "Int64";
    public const string Int64Int64 = "Int64Int64";
    public const string DoubleDouble = "DoubleDouble";
    public const string StartTime = "StartTime";
    /// <summary>
    /// Scaling keys come as separate factor and divisor pairs (StepFactor/StepDivisor,
    /// ScanFactor/ScanDivisor, SignalFactor/SignalDivisor). TimeDivisor above has no factor key to
    /// pair with.
    /// </summary>
    public const string StepFactor = "StepFactor";
    public const string StepDivisor = "StepDivisor";
    public const string TimeDivisor = "TimeDivisor";
    public const string ScanAxisMin = "ScanAxisMin";
    public const string ScanFactor = "ScanFactor";
    public const string ScanDivisor = "ScanDivisor";
    public const string SignalFactor = "SignalFactor";
    public const string SignalDivisor = "SignalDivisor";
    public const string PointCount = "PointCount";
    public const string RawSpectraKind = "RawSpectraKind"; // one of: Uv, Mass, Unknown
    public const string CompleteSpectra = "CompleteSpectra";

    public const string IsTimeContinuous = "IsTimeContinuous";
    public const string DetectorSerialNumber = "DetectorSerialNumber";
    public const string RetentionTime = "RetentionTime";
    public const string IntegrationTime = "IntegrationTime";
    public const string ReferenceWavelength = "ReferenceWavelength";
    public const string ReferenceBandwidth = "ReferenceBandwidth";

    public const string Comment = "Comment";

    public const string AdditionalMetadataItemCount = "AdditionalMetadataItemCount";
    public const string Item = "Item";
    /// <summary>
    /// ShortName, StringValue, NumericValue, Digits and Unit follow Item in the list. Unit has the
    /// same text as DataThreadMessages.Unit.
    /// </summary>
    public const string ShortName = "ShortName";
    public const string StringValue = "StringValue";
    public const string NumericValue = "NumericValue";
    public const string Digits = "Digits";
    public const string Unit = "Unit";
  }

  //
  // RawDataRecorderState
  //
  public enum RawDataRecorderState
  {
    /// <summary>
    /// With no explicit numbers, C# gives Recording 0, Finished 1, Aborted 2 and FinishedAndSaved
    /// 3, so Recording is also the value of an unset field. Inserting a member above another
    /// renumbers the members after it.
    /// </summary>
    Recording,
    Finished,
    Aborted,
    FinishedAndSaved
  }
}
