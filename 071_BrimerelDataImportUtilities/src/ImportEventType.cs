namespace Brimerel.DataImport.Utilities
{
  /// <summary>
  /// Specifies the logging level of a log message for the DataImport wizard.
  /// </summary>
  /// <remarks>Values based on Mivotor.Data.LoggingLevel (scheduling log), values shifted by 1.</remarks>
  public enum ImportEventType
  {
    /// <summary>Task started and logged from caller.</summary>
    Started = 0,
    /// <summary>Task finished.</summary>
    Finished = 1,
    /// <summary>Error occurred during task execution.</summary>
    Error = 2,
    /// <summary>Warning occurred during task execution.</summary>
    Warning = 3,
    /// <summary>Informational message for the task execution.</summary>
    Information = 4
  }
}
