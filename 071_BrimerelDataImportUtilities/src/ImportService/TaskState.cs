namespace Brimerel.DataImport.Utilities.ImportService
{
  /// <summary>
  /// State of the import task.
  /// </summary>
  enum TaskState
  {
    /// <summary>New task pending execution.</summary>
    Pending = 0,
    /// <summary>Task in progress.</summary>
    InProgress = 1,
    /// <summary>Task finished.</summary>
    Finished = 2,
    /// <summary>Task finished with warnings.</summary>
    Warning = 3,
    /// <summary>Task finished with errors.</summary>
    Error = 4,
    /// <summary>Task has been cancelled.</summary>
    Cancelled = 5
  }
}
