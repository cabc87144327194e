/*
 * Runs a list of import tasks one after another, each in a child process of an executable, while a
 * WCF service host on a TCP address takes log and progress callbacks from those children. OnDoWork
 * opens the host at a per-run URI and passes that URI, the task and session ids and this process
 * id to each child as arguments. It then polls the child until it exits or cancellation is
 * requested, and maps the exit code to a task state. m_CompleteTasks and m_TotalTasks are shared
 * with SetProgress, which adds the partial percentage a child reports to the count of finished
 * tasks. Log entries and state changes go out through this class's own events, on whichever thread
 * raises them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace Brimerel.DataImport.Utilities.ImportService
{
  /// <summary>
  /// Runs each import task in its own child process of the given executable, one at a time.
  /// Children report logs and progress back through a service hosted here.
  /// </summary>
  internal class ServiceBackgroundWorker : BackgroundWorker
  {
    private static readonly string s_Host = Dns.GetHostName();
    private readonly string m_ExecutablePath;
    private readonly Uri m_BaseUri;
    // Mono's named-pipe transport has no duplex session channels, so the children reach the
    // service over TCP on this machine, at a port that was free when the importer started.
    internal static readonly Binding Binding = new NetTcpBinding(SecurityMode.None);
    /// <summary>
    /// Static initializers run in textual order, so Binding must stay above this line and the
    /// scheme and host must stay above s_BaseUriString, or they would still be null when read.
    /// </summary>
    private static readonly string s_Scheme = Binding.Scheme;
    private readonly Binding m_Binding;
    /// <summary>
    /// FreePort runs once, when the type is initialized, so every worker in the process shares this
    /// port.
    /// </summary>
    private static readonly string s_BaseUriString = string.Format("{0}://{1}:{2}/", s_Scheme, s_Host, FreePort());
    internal static readonly Uri BaseUri = new Uri(s_BaseUriString);
    private readonly System.Collections.ObjectModel.ReadOnlyCollection<ImportTask> m_Tasks;
    private int m_CompleteTasks;
    private int m_TotalTasks;
    
    public ServiceBackgroundWorker(System.Collections.ObjectModel.ReadOnlyCollection<ImportTask> tasks, string executablePath)
    {
      m_ExecutablePath = executablePath;
      m_BaseUri = BaseUri;
      m_Binding = Binding;
      m_Tasks = tasks;
      WorkerSupportsCancellation = true;
      WorkerReportsProgress = true;
      DoWork += OnDoWork;
    }

    /// <summary>
    /// Defaults the child executable to the entry assembly, so the children run the same program.
    /// </summary>
    public ServiceBackgroundWorker(System.Collections.ObjectModel.ReadOnlyCollection<ImportTask> tasks)
      : this(tasks, Assembly.GetEntryAssembly().Location)
    {
    }

    private static int FreePort()
    {
      // Port 0 lets the OS choose a free port on loopback. The listener is stopped at once so the
      // service can bind that port later.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    internal Uri LastSuccessfulSequence { get; set; }

    private void OnDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
    {
      Guid sessionGuid = Guid.NewGuid();
      Uri serviceUri = new Uri(m_BaseUri, sessionGuid.ToString());
      ImportService service = new ImportService(m_Tasks, this);
      service.LogEntryReceived += OnLogEntryReceived;
      service.ProgressUpdateReceived += OnProgressUpdateReceived;
      
      using (ServiceHost serviceHost = new ServiceHost(service))
      {
        serviceHost.AddServiceEndpoint(typeof(IImportService), m_Binding, serviceUri);
        serviceHost.Open();
        
        // Set before any SetProgress call, since SetProgress divides by it.
        m_TotalTasks = m_Tasks.Count;
        m_CompleteTasks = 0;

        foreach (ImportTask importTask in m_Tasks)
        {
          // Once cancellation is requested, each remaining task is marked Cancelled instead of
          // started, so it still gets a final state event.
          if (CancellationPending)
          {
            MarkCancelled(importTask);
            continue;
          }

          // Stays Error unless the exit code is 0 or Warning.
          var finalTaskState = TaskState.Error;
          
          OnTaskStateChanged(importTask.Guid, TaskState.InProgress);

          var arguments = new ImportArguments(importTask.Guid, sessionGuid)
                          {
                            ProcessId = Process.GetCurrentProcess().Id,
                            ServiceUri = serviceUri
                          };

          ProcessStartInfo startInfo;

          try
          {
            startInfo = new ProcessStartInfo(m_ExecutablePath, arguments.ToString())
            {
              WorkingDirectory = Path.GetDirectoryName(m_ExecutablePath)
            };
          }
          catch (UnauthorizedAccessException unauthorizedAccess)
          {
            var logEntry = string.Format(Properties.Resources.UnableToAccessTemporaryFolder, unauthorizedAccess.Message);
            OnLogEntryReceived(this, new LogEventArgs(importTask.Guid, logEntry, LogEventArgs.EventSeverity.Error));
            OnTaskStateChanged(importTask.Guid, finalTaskState);

            // Rethrowing ends DoWork; BackgroundWorker hands the exception to RunWorkerCompleted,
            // and later tasks get no state change.
            throw;
          }
          catch (Exception exception)
          {
            OnLogEntryReceived(this, new LogEventArgs(importTask.Guid, exception.Message, LogEventArgs.EventSeverity.Error));
            OnTaskStateChanged(importTask.Guid, finalTaskState);

            throw;
          }
          
          var process = Process.Start(startInfo);

          // Polls every 100 ms instead of blocking on exit, so a cancel request can kill the
          // child.
          while(process != null && ! process.HasExited)
          {
            if (CancellationPending)
            {
              process.Kill();

              MarkCancelled(importTask);
              break;
            }
            else
            {
              Thread.Sleep(100);
            }
          }

          // A cancelled run skips exit-code handling and is not counted as complete.
          if (CancellationPending)
            continue;

          var exitCode = (ImportExitCode) process.ExitCode;

          if (exitCode == 0)
          {
            finalTaskState = TaskState.Finished;
          }
          else if (exitCode == ImportExitCode.Warning)
          {
            finalTaskState = TaskState.Warning;  
          }

          // Counted whether the task finished, warned or failed, so progress tracks tasks that
          // have ended.
          m_CompleteTasks++;
          
          SetProgress();

          OnTaskStateChanged(importTask.Guid, finalTaskState);
        }

        // Reports the final whole-task percentage with no partial share.
        SetProgress();
      }

      // Detached after the host is disposed, so late callbacks no longer reach this worker's
      // events.
      service.LogEntryReceived -= OnLogEntryReceived;
      service.ProgressUpdateReceived -= OnProgressUpdateReceived;
    }

    private void OnProgressUpdateReceived(object sender, ProgressUpdateEventArgs progressUpdateEventArgs)
    {
      SetProgress(progressUpdateEventArgs.Progress);
    }

    /// <summary>
    /// Example: 2 of 4 tasks done and a child reporting 50 gives (2 + 0.5) / 4 * 100 = 62.5,
    /// reported as 62. Dividing by 100.0 keeps the division from being integer division.
    /// </summary>
    private void SetProgress(int partialPercent = 0)
    {
      var completeTasks = m_CompleteTasks + partialPercent / 100.0;
      double percent = completeTasks / m_TotalTasks * 100;
      
      ReportProgress((int)percent);
    }

    private void MarkCancelled(ImportTask task)
    {
      OnLogEntryReceived(this, new LogEventArgs(task.Guid, Properties.Resources.ImportCancelled, LogEventArgs.EventSeverity.Info));
      OnTaskStateChanged(task.Guid, TaskState.Cancelled);
    }

    private void OnLogEntryReceived(object sender, LogEventArgs logEventArgs)
    {
      // Copies the delegate first so an unsubscribe between the null check and the call cannot
      // make it null.
      EventHandler<LogEventArgs> handler = LogEventReceived;

      if (handler != null)
        handler(sender, logEventArgs);
    }

    public event EventHandler<LogEventArgs> LogEventReceived;

    public event EventHandler<TaskStateChangedEventArgs> TaskStateChanged;

    private void OnTaskStateChanged(Guid guid, TaskState state)
    {
      var eventHandler = TaskStateChanged;
      if (eventHandler != null)
        eventHandler(this, new TaskStateChangedEventArgs(guid, state));
    }
  }

  /// <summary>
  /// Carries a task's GUID and its new state; both are set only by the constructor.
  /// </summary>
  internal class TaskStateChangedEventArgs : EventArgs
  {
    public TaskStateChangedEventArgs(Guid guid, TaskState state)
    {
      Guid = guid;
      State = state;
    }

    public Guid Guid { get; private set; }

    public TaskState State { get; private set; }
  }
}
