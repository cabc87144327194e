/*
 * Runs each task queued to it one at a time, in queue order, on a single background thread that
 * the constructor starts. QueueTask adds tasks to a blocking queue, and the thread's loop takes
 * from it. The optional create and dispose actions run on that thread, before the first task and
 * after the loop ends. Dispose cancels the pending take, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace Mivotor.Common.Utilities
{
  public class SequentialTaskScheduler : TaskScheduler, IDisposable
  {
    private readonly Thread m_Thread;
    private volatile bool m_Disposed;
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SequentialTaskScheduler));

    public SequentialTaskScheduler()
      : this(string.Empty)
    {
    }

    private readonly BlockingCollection<Task> m_TaskQueue = new BlockingCollection<Task>();
    private CancellationTokenSource m_Cancellation = new CancellationTokenSource();

    public SequentialTaskScheduler(string name, Action createContextAction = null, Action disposeContextAction = null)
    {
      this.CreateContextAction = createContextAction;
      this.DisposeContextAction = disposeContextAction;
      this.m_Thread
        = new Thread(Run)
              {
                IsBackground = true,
                Name = string.IsNullOrEmpty(name) ? "SequentialScheduler" : name
              };
      this.m_Thread.Start();
    }

    public Action CreateContextAction { get; private set; }

    public Action DisposeContextAction { get; private set; }

    private void Run()
    {
      var createContext = this.CreateContextAction;
      createContext?.Invoke();

      // The flag is checked only between tasks, so a task already running finishes before the
      // thread exits.
      while (this.m_Disposed == false)
      {
        try
        {
          // Take blocks until a task arrives or the token is canceled. Cancellation throws, and
          // the catch below leaves the loop.
          var task = this.m_TaskQueue.Take(this.m_Cancellation.Token);
          s_Logger.DebugFormat("Execute task: '{0}' on {1}", task.Id, Thread.CurrentThread.ManagedThreadId);
          TryExecuteTask(task);
        }
        catch (OperationCanceledException)
        {
          break;
        }
      }

      var disposeContext = this.DisposeContextAction;
      disposeContext?.Invoke();
    }

    protected override bool TryDequeue(Task task)
    {
      // A queued task is never pulled back out of the queue. It stays there until the thread takes
      // it.
      return false;
    }

    protected override IEnumerable<Task> GetScheduledTasks()
    {
      return this.m_TaskQueue;
    }

    protected override void QueueTask(Task task)
    {
      this.m_TaskQueue.Add(task);
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
      // Inlining is allowed only on the scheduler's own thread, so no task runs on a caller's
      // thread.
      return Thread.CurrentThread == this.m_Thread && TryExecuteTask(task);
    }

    #region IDisposable

    protected virtual void Dispose(bool disposing)
    {
      if (this.m_Disposed == false)
      {
        if (disposing)
        {
          // With disposing false only the flag is set, and the loop exits after its next Take
          // returns.
          this.m_Cancellation.Cancel();
        }

        this.m_Disposed = true;
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
