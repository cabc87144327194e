/*
 * Serves the import service for child processes as one shared instance with concurrent calls
 * allowed, so calls from several children can run at once on the same object. Tasks are fixed at
 * construction and looked up by Guid. Log messages and progress go out as events to whatever
 * subscribes, while SequenceImported writes directly to the worker.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;

namespace Brimerel.DataImport.Utilities.ImportService
{
  /// <summary>
  /// The importer's side of <see cref="IImportService"/>: hands each child process its task and
  /// passes the logs, progress and imported sequences it reports on to the background worker.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
  internal class ImportService : IImportService
  {
    private readonly ReadOnlyCollection<ImportTask> m_Tasks;
    private readonly ServiceBackgroundWorker m_Worker;

    public ImportService(ReadOnlyCollection<ImportTask> tasks, ServiceBackgroundWorker worker)
    {
      m_Tasks = tasks;
      m_Worker = worker;
    }

    public event EventHandler<LogEventArgs> LogEntryReceived;

    public event EventHandler<ProgressUpdateEventArgs> ProgressUpdateReceived;

    public ImportTask GetTask(Guid guid)
    {
      // An unknown Guid gets a new default ImportTask instead of null.
      return m_Tasks.FirstOrDefault(task => task.Guid == guid) ?? new ImportTask();
    }

    public void LogError(Guid guid, string message)
    {
      OnLogEntryReceived(new LogEventArgs(guid, message, LogEventArgs.EventSeverity.Error));
    }

    public void LogWarning(Guid guid, string message)
    {
      OnLogEntryReceived(new LogEventArgs(guid, message, LogEventArgs.EventSeverity.Warning));
    }

    public void LogInfo(Guid guid, string message)
    {
      OnLogEntryReceived(new LogEventArgs(guid, message, LogEventArgs.EventSeverity.Info));
    }

    public void UpdateProgress(Guid guid, int progress)
    {
      // The handler is copied to a local first, so an unsubscribe between the null check and the
      // call cannot leave it null.
      var handler = ProgressUpdateReceived;
      if (handler != null)
        handler(this, new ProgressUpdateEventArgs(guid, progress));
    }

    public void SequenceImported(Uri sequence)
    {
      // Each call overwrites the previous value, so after concurrent reports the last write wins.
      m_Worker.LastSuccessfulSequence = sequence;
    }

    private void OnLogEntryReceived(LogEventArgs e)
    {
      var handler = LogEntryReceived;
      if (handler != null)
        handler(this, e);
    }
  }
}
