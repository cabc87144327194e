using System;
using System.ServiceModel;

namespace Brimerel.DataImport.Utilities.ImportService
{
  /// <summary>
  /// Service interface to query import tasks and update the GUI.
  /// </summary>
  [ServiceContract]
  interface IImportService
  {
    /// <summary>
    /// Gets an import task by its Guid.
    /// </summary>
    /// <param name="guid">Unique id of the task.</param>
    /// <returns>ImportTask with matching Guid. Empty ImportTask default otherwise.</returns>
    [OperationContract]
    ImportTask GetTask(Guid guid);

    /// <summary>
    /// Sets the current task to failed state with error message.
    /// </summary>
    /// <param name="guid">Unique id of the task.</param>
    /// <param name="message">Error message of the task.</param>
    [OperationContract]
    void LogError(Guid guid, string message);

    /// <summary>
    /// Sets the current task to failed state with warning message.
    /// </summary>
    /// <param name="guid">Unique id of the task.</param>
    /// <param name="message">Warning message of the task.</param>
    [OperationContract]
    void LogWarning(Guid guid, string message);

    /// <summary>
    /// Logs an info message to ImportConsole.log for the current task.
    /// </summary>
    /// <param name="guid">Unique id of the task.</param>
    /// <param name="message">Info message of the task.</param>
    [OperationContract]
    void LogInfo(Guid guid, string message);

    /// <summary>
    /// Updates the progress of the current task.
    /// </summary>
    /// <param name="guid">Unique id of the task.</param>
    /// <param name="progress">Current progress.</param>
    [OperationContract]
    void UpdateProgress(Guid guid, int progress);

    /// <summary>
    /// Sets a newly imported sequence in the history manager.
    /// </summary>
    /// <param name="sequence">URI of the new sequence</param>
    [OperationContract]
    void SequenceImported(Uri sequence);
  }
}
