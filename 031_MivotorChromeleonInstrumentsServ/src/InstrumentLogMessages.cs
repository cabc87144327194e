/*
 * Holds the string names for the audit trail and ready-check messages sent to exec, plus the keys
 * for their fields. The keys cover timing, source, text, property changes, gradients, triggers,
 * trays, fractions and peak detector details. Each value is a public const equal to its
 * identifier, so callers hold a compiled copy and see a changed value only after they are rebuilt.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
  //
  // InstrumentLogMessages
  //
  public static class InstrumentLogMessages
  {
    // Messages sent on the pipe to exec
    public const string AuditTrailMessage = "AuditTrailMessage";
    public const string ReadyCheckResult = "ReadyCheckResult";
    public const string Id = "Id";
    // UTC time in the format YYYY-MM-DDTHH:MM:SS (optional milli/nanoseconds .mmm[nnnnnn])
    public const string Timestamp = "Timestamp";
    /// <summary>
    /// RetentionTime has the same text as RawDataMessages.RetentionTime.
    /// </summary>
    public const string RetentionTime = "RetentionTime";
    public const string Device = "Device";
    public const string SourceUri = "SourceUri";
    public const string SourcePositionId = "SourcePositionId";
    public const string Message = "Message";
    public const string Category = "Category";
    public const string IsOverlapped = "IsOverlapped";
    public const string Level = "Level"; // one of: notice, warn, error

    public const string TargetInjection = "TargetInjection";
    public const string LogOnlyToInjection = "LogOnlyToInjection";

    public const string PropertyName = "PropertyName";
    public const string PropertyType = "PropertyType"; // one of: boolean, integer, real, string, value list item, IdMap or IdSet
    public const string PropertyValue = "PropertyValue";
    public const string PropertyUnit = "PropertyUnit";

    public const string GradientEndValue = "GradientEndValue";
    public const string GradientDuration = "GradientDuration";

    public const string TriggerName = "TriggerName";

    public const string InjectionTrayDescription = "InjectionTrayDescription";

    public const string FractionTrayDescription = "FractionTrayDescription";
    /// <summary>
    /// FractionID spells ID in capitals, unlike the Id key above, so the two are different strings
    /// whenever case is significant.
    /// </summary>
    public const string FractionID = "FractionID";
    public const string FractionPosition = "FractionPosition";
    public const string FractionVolume = "FractionVolume";
    public const string MaximumVolume = "MaximumVolume";
    public const string FractionStartTime = "FractionStartTime";
    public const string FractionEndTime = "FractionEndTime";
    public const string FractionStartReason = "FractionStartReason";
    public const string FractionEndReason = "FractionEndReason";

    public const string PeakDetectorInfos = "PeakDetectorInfos";
  }
}
