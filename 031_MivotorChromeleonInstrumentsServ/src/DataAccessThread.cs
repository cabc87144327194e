namespace Mivotor.Chromeleon.Instruments.Server
{
  using Mivotor.InstrumentServerInterfaces;
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using log4net;

  /// <summary>
  /// DataAccessThread
  /// </summary>
  internal class DataAccessThread : MainThread
  {
    /// <summary>
    /// Name for the data access thread.
    /// </summary>
    private const string ThreadName = "Data Access Thread";

    /// <summary>
    /// InstrumentServerQueueCollection
    /// </summary>
    private InstrumentServerQueueCollection m_Queues;

    /// <summary>
    /// InstrumentDataCollection
    /// </summary>
    private InstrumentDataCollection m_InstrumentDataCollection;

    /// <summary>
    /// PipeMessageDispatcher collection.
    /// </summary>
    private System.Collections.Generic.List<PipeMessageDispatcher> m_Dispatchers;

    /// <summary>
    /// The preflight thread pipe name.
    /// </summary>
    private string m_PreflightThreadPipeId;

    /// <summary>
    /// The execute thread pipe name.
    /// </summary>
    private string m_ExecThreadPipeId;

    /// <summary>
    /// The WCF request pipe name.
    /// </summary>
    private string m_WcfRequestPipeId;

    /// <summary>
    /// The dynamic pipe name.
    /// </summary>
    private string m_DynamicPipeId;

    /// <summary>
    /// System drive free space indicator.
    /// </summary>
    private long m_SystemDriveFreeSpace;

    /// <summary>
    /// Tick count of the last system drive free space check.
    /// </summary>
    private int m_LastDriveFreeSpaceCheck;
    /// <summary>
    /// Pause between loop passes so the thread polls its pipes and schedules without spinning a
    /// core; it is also the upper bound on how long a stop request waits before the loop sees it.
    /// </summary>
    private const int ExecuteSleepDuration = 12;
    /// <summary>
    /// Used both as the preflight pipe connect wait in Initialise and as the pause before a crashed
    /// thread rethrows.
    /// </summary>
    private const int InitialPipeConnectTimeout = 1000;
    private bool m_AbortRunningQueuesDueToShutdown;
    /// <summary>
    /// Drive free space is polled at most once per this interval, so a kernel update can lag a real
    /// change by up to about 5 seconds plus one loop pass.
    /// </summary>
    private static readonly TimeSpan DriveFreeSpaceCheckInterval = TimeSpan.FromSeconds(5.0);
    private int m_LastMemoryUpdate = 0;
    /// <summary>
    /// Memory figures are sent at most once per this interval; one message covers the whole
    /// controller.
    /// </summary>
    private static readonly TimeSpan MemoryUpdateInterval = TimeSpan.FromSeconds(15.0);
    private static log4net.ILog sm_Log = LogManager.GetLogger(Data.Common.LogNames.ShortName(typeof(DataAccessThread)));

    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAccessThread" /> class.
    /// </summary>
    public DataAccessThread() :
        this("DataToPreflight", "ExecToDataThread", "WcfRequest", "DynamicDataThread")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAccessThread" /> class.
    /// </summary>
    /// <param name="preflightThreadPipeId">The preflight thread pipe identifier.</param>
    /// <param name="execThreadPipeId">The execute thread pipe identifier.</param>
    /// <param name="wcfRequestPipeId">The WCF request pipe identifier.</param>
    /// <param name="dynamicPipeId">The dynamic pipe identifier</param>
    /// <exception cref="ArgumentNullException">
    /// preflightThreadPipeId, execThreadPipeId, and wcfRequestPipeId cannot be null or empty.</exception>
    internal DataAccessThread(
      string preflightThreadPipeId, string execThreadPipeId, string wcfRequestPipeId, string dynamicPipeId)
      : base(ThreadName)
    {
      if (string.IsNullOrEmpty(preflightThreadPipeId))
      {
        throw new Data.Exceptions.StringArgumentNullOrEmptyException("preflightThreadPipeId");
      }

      if (string.IsNullOrEmpty(execThreadPipeId))
      {
        throw new Data.Exceptions.StringArgumentNullOrEmptyException("execThreadPipeId");
      }

      if (string.IsNullOrEmpty(wcfRequestPipeId))
      {
        throw new Data.Exceptions.StringArgumentNullOrEmptyException("wcfRequestPipeId");
      }

      if (string.IsNullOrEmpty(dynamicPipeId))
      {
        throw new Data.Exceptions.StringArgumentNullOrEmptyException("dynamicPipeId");
      }

      m_Dispatchers = new System.Collections.Generic.List<PipeMessageDispatcher>();
      m_PreflightThreadPipeId = preflightThreadPipeId;
      m_ExecThreadPipeId = execThreadPipeId;
      m_WcfRequestPipeId = wcfRequestPipeId;
      m_DynamicPipeId = dynamicPipeId;

      // Initialize properties sent to the real time kernel.
      m_SystemDriveFreeSpace = -1;
      // Starting the drive timer now delays the first free space message by one interval, which is
      // roughly 5 seconds after construction.
      m_LastDriveFreeSpaceCheck = Environment.TickCount;
      // Backdating by one full interval makes the first loop pass send memory figures at once; for
      // example a tick count of 100000 becomes 85000, so the difference of 15000 already meets the
      // threshold.
      m_LastMemoryUpdate = Environment.TickCount - Convert.ToInt32(MemoryUpdateInterval.TotalMilliseconds);

      // The thread starts only after every pipe id is stored, because Initialise reads those
      // fields on the new thread.
      this.Thread.Start();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the data thread-to-Preflight thread dispatcher.
    /// </summary>
    /// <value>
    /// The data thread-to-Preflight thread dispatcher.
    /// </value>
    private DataThreadToPreflightDispatcher DataToPreflightDispatcher
    {
      get
      {
        // Valid only after Initialise has built m_Queues; before that this throws a
        // NullReferenceException.
        return m_Queues.DataToPreflightDispatcher;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating if running preflight and execution queues
    /// should abort the running items due to the instrument controller is shut down.
    /// </summary>
    internal bool AbortRunningQueuesDueToShutdown
    {
      get
      {
        return m_AbortRunningQueuesDueToShutdown;
      }

      set
      {
        m_AbortRunningQueuesDueToShutdown = value;
      }
    }

    /// <summary>
    /// Gets the instrument data collection.  This property is used by unit tests.
    /// </summary>
    /// <value>The instrument data collection.</value>
    internal InstrumentDataCollection InstrumentDataCollection
    {
      get
      {
        return m_InstrumentDataCollection;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Executes this instance.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "An unexpected exception should not abort the thread.")]
    protected override void Execute()
    {
      try
      {
        try
        {
          Initialise();
          while (!this.StopThread)
          {
            try
            {
              // Once per method, when the first preflight queue stop,
              // both preflight and execution queues should abort
              // because of the instrument controller user logs off.
              if (this.AbortRunningQueuesDueToShutdown)
              {
                // The flag is cleared before the abort so a request arriving during the abort is
                // handled on the next pass rather than lost.
                this.AbortRunningQueuesDueToShutdown = false;
                m_Queues.AbortRunningQueuesDueToShutdown();
              }

              // Handle messages sent via named pipes
              foreach (PipeMessageDispatcher dispatcher in m_Dispatchers)
              {
                dispatcher.DispatchMessages();
              }

              // Runs after the dispatchers so any message that was just received is handled before
              // the periodic kernel updates are sent.
              ExecuteScheduledOperations();

              foreach (InstrumentServerQueue queue in m_Queues)
              {
                queue.ExecuteScheduledOperations();
              }
            }
            catch (Exception exception)
            {
              // Continue running if there is an exception so that remoting messages work.
              // The exception is logged directly rather than thrown to WCF clients since
              // this exception is not specifically applicable to WCF clients.
              LogAbortError(exception);
            }

            // Skip the sleep once a stop was requested so shutdown is not delayed.
            if (!this.StopThread)
            {
              System.Threading.Thread.Sleep(DataAccessThread.ExecuteSleepDuration);
            }
          }
        }
        catch (System.Threading.ThreadAbortException threadAbortException)
        {
          // The flag makes Terminate skip cancelling sequences, since further work on an aborting
          // thread is unreliable.
          this.ThreadHasTerminated = true;
          LogAbortError(threadAbortException);
        }
        catch (Exception exception)
        {
          // Don't log an audit trail message here because it will prevent
          // recovery of the data thread to initialise the system queue
          // after a controller crash.
          string message = Properties.Resources.ErrorAbortedDataAccessThread;
          InstrumentServerException instrumentServerException = new InstrumentServerException(message, exception);
          LogAbortError(instrumentServerException);

          // Only a live thread pauses and rethrows; otherwise the exception is swallowed and the
          // finally block still terminates.
          if (this.IsAlive)
          {
            // This ensures the thread is terminated and all resource are released before any restart attempts.
            System.Threading.Thread.Sleep(DataAccessThread.InitialPipeConnectTimeout);

            // This will cause the thread to terminate.  This will detect the crash  and restart it.
            throw;
          }
        }
      }
      finally
      {
        // Always runs, so sequences are cancelled and pipes, item cache and data collection are
        // released on every exit path.
        Terminate();
      }
    }

    /// <summary>
    /// Sends a system drive free space message to the real time kernel.
    /// </summary>
    private void SendSystemDriveFreeSpaceToRealTimeKernel()
    {
      const string MessageType = "SetSystemFreeSpace";
      Bridge.InstrumentServerMessage message = new Bridge.InstrumentServerMessage(MessageType);

      // A value of -1 means the space has not been measured yet; it is replaced on the first
      // check.
      message.SetParameter("FreeSpace", m_SystemDriveFreeSpace);

      // This could be sent instead to each instrument but since it only applies to the RTK,
      // it is simplest to send to only one instrument.
      this.DataToPreflightDispatcher.Send(message);
    }

    /// <summary>
    /// Sends instrument controller memory properties to the real time kernel.
    /// </summary>
    private void SendMemoryPropertiesToRealTimeKernel()
    {
      // Send a single message every x seconds instead of one message per instrument every y seconds.
      const string MessageType = "SetInstrumentControllerMemory";
      Bridge.InstrumentServerMessage message = new Bridge.InstrumentServerMessage(MessageType);

      // The Process handle is disposed after reading the two sizes.
      using (Process currentProcess = Process.GetCurrentProcess())
      {
        message.SetParameter("PrivateBytes", currentProcess.PrivateMemorySize64);
        message.SetParameter("VirtualSize", currentProcess.VirtualMemorySize64);
        this.DataToPreflightDispatcher.Send(message);
      }
    }

    #region Helper Methods

    /// <summary>
    /// Initialises this data thread object.
    /// </summary>
    private void Initialise()
    {
      // The controller logon happens first because the scheduler and data collection created next
      // are assumed to need it.
      Common.UserManagement.Logon.LogonData.DoInstrumentControllerLogon(true);

      InstrumentsControllerExtendedSchedulerClient scheduler = new InstrumentsControllerExtendedSchedulerClient();
      m_InstrumentDataCollection = new InstrumentDataCollection(scheduler);
      m_Queues = new InstrumentServerQueueCollection(m_InstrumentDataCollection);

      ExecToDataThreadDispatcher execDispatcher = new ExecToDataThreadDispatcher(m_Queues, m_ExecThreadPipeId);
      // The scheduler reports back through the exec dispatcher, so it must be wired before any
      // scheduled work runs.
      scheduler.Dispatcher = execDispatcher;

      WcfRequestDispatcher wcfRequestDispatcher = new WcfRequestDispatcher(m_Queues, m_WcfRequestPipeId);
      DataThreadToPreflightDispatcher preflightDispatcher = new DataThreadToPreflightDispatcher(
        m_Queues, m_PreflightThreadPipeId);
      // Preflight replies for WCF clients are routed through this request dispatcher, so it has to
      // be set before the preflight pipe starts dispatching.
      preflightDispatcher.WcfRequestDispatcher = wcfRequestDispatcher;

      m_Dispatchers.Add(execDispatcher);
      // Two dispatchers share the same dynamic pipe id, presumably so two pipe instances can be
      // served.
      m_Dispatchers.Add(new DynamicDataThreadDispatcher(execDispatcher, m_DynamicPipeId));
      m_Dispatchers.Add(new DynamicDataThreadDispatcher(execDispatcher, m_DynamicPipeId));
      m_Dispatchers.Add(wcfRequestDispatcher);
      // Dispatchers are polled in this order on every loop pass.
      m_Dispatchers.Add(preflightDispatcher);

      // Free the pipe ids after the dispatchers where constructed because they are used then.
      m_ExecThreadPipeId = null;
      // The ids are no longer needed, so clearing them here keeps them out of any later use.
      m_WcfRequestPipeId = null;
      m_PreflightThreadPipeId = null;
      m_DynamicPipeId = null;

      InstrumentDataItemUtilities.CreateItemCache(InstrumentData.ExecutingUnitTests);
      // Server-side pipes are created before the preflight client connects, and the item cache
      // must exist before any message can be dispatched.
      execDispatcher.CreatePipe();
      wcfRequestDispatcher.CreatePipe();
      // Waits up to InitialPipeConnectTimeout milliseconds for the connection; a false result is
      // not fatal because DispatchMessages retries on each pass.
      preflightDispatcher.ConnectPipe(InitialPipeConnectTimeout);
      IsInitialised = true;
    }

    /// <summary>
    /// Executes operations that should be executed on a regular schedule.
    /// This includes sending free space and memory properties to the real time kernel.
    /// </summary>
    private void ExecuteScheduledOperations()
    {
      // Subtracting TickCount values stays correct when the counter wraps after about 24.9 days,
      // because the int difference is still the elapsed time.
      if ((Environment.TickCount - m_LastDriveFreeSpaceCheck) >= DriveFreeSpaceCheckInterval.TotalMilliseconds)
      {
        // The system drive status information is the same across all queues, real time connections, and instruments.
        long systemDriveFreeSpace = InstrumentControllerUtilities.SystemDriveFreeSpace();
        // The timer resets whether or not the value changed, so the drive is read at most once per
        // interval.
        m_LastDriveFreeSpaceCheck = Environment.TickCount;

        // The message is sent only when the value changes, which keeps repeated identical values
        // off the pipe.
        if (systemDriveFreeSpace != m_SystemDriveFreeSpace)
        {
          m_SystemDriveFreeSpace = systemDriveFreeSpace;
          SendSystemDriveFreeSpaceToRealTimeKernel();
        }

        // The InstrumentServerQueue.RawDataDriveFreeSpace is read directly by WCF clients.
        var runningQueues = m_Queues.Where(q => q.IsRunning);
        foreach (InstrumentServerQueue queue in runningQueues)
        {
          queue.SendRawDataDriveFreeSpaceToRealTimeKernel();
        }
      }

      if ((Environment.TickCount - m_LastMemoryUpdate) >= MemoryUpdateInterval.TotalMilliseconds)
      {
        SendMemoryPropertiesToRealTimeKernel();
        // The timestamp is taken after sending, so a slow send pushes the next update later rather
        // than sooner.
        m_LastMemoryUpdate = Environment.TickCount;
      }
    }

    /// <summary>
    /// Terminates the main thread method.
    /// </summary>
    private void Terminate()
    {
      try
      {
        // Skipped after a thread abort, since cancelling sequences then could fail in the middle
        // of the work.
        if (!this.ThreadHasTerminated)
        {
          CancelRunningSequences();
        }
      }
      catch (System.Threading.ThreadAbortException threadAbortException)
      {
        this.ThreadHasTerminated = true;

        // The abort exception is explicitly *not* thrown here because it could
        // cause the instrument controller service, which already terminating,
        // to crash in a bad way. 
        sm_Log.Error(threadAbortException.Message, threadAbortException);
      }
      catch (Exception exception)
      {
        LogAbortError(exception);
        throw;
      }
      finally
      {
        // Cleanup runs even if cancelling failed or the exception is rethrown.
        PerformCleanup();
        sm_Log.Debug("Terminated the data access thread.");
      }
    }

    /// <summary>
    /// Performs the clean-up of the data thread application object.
    /// </summary>
    protected override void PerformCleanup()
    {
      try
      {
        // Null after a previous cleanup, so a second call does not dispose twice.
        if (m_InstrumentDataCollection != null)
        {
          m_InstrumentDataCollection.Dispose();
          m_InstrumentDataCollection = null;
        }

        foreach (PipeMessageDispatcher dispatcher in m_Dispatchers)
        {
          dispatcher.Dispose();
        }

        // Clearing the list keeps LogAbortError from reaching disposed dispatchers later on.
        m_Dispatchers.Clear();

        InstrumentData.ClearStaticMembers();

        // ItemCache.Current is shared static state; it is reset to null so a restarted thread can
        // create a new one.
        if (Data.ItemCache.Current != null)
        {
          Data.ItemCache.Current.Dispose();
          Data.ItemCache.Current = null;
        }
      }
      catch (System.Threading.ThreadAbortException threadAbortException)
      {
        this.ThreadHasTerminated = true;

        // The abort exception is explicitly *not* thrown here because it could
        // cause the instrument controller service, which already terminating,
        // to crash in a bad way. 
        sm_Log.Error(threadAbortException.Message, threadAbortException);
      }
      catch (Exception exception)
      {
        LogAbortError(exception);
        throw;
      }
    }

    /// <summary>
    /// Logs the abort error.
    /// </summary>
    /// <param name="exception">The exception.</param>
    private void LogAbortError(Exception exception)
    {
      // Always logged locally; forwarding to the exec dispatcher happens only while the thread is
      // alive.
      sm_Log.Error(exception.Message, exception);

      // Don't block the thread while sending an error dialog message.
      if (this.IsAlive)
      {
        foreach (PipeMessageDispatcher dispatcher in m_Dispatchers)
        {
          ExecToDataThreadDispatcher execDispatcher = dispatcher as ExecToDataThreadDispatcher;
          if (execDispatcher != null)
          {
            // An empty instrument name marks the error as thread-wide rather than tied to one
            // instrument.
            string instrumentName = string.Empty;
            execDispatcher.LogAbortError(instrumentName, exception);
            // Only the first exec dispatcher receives the error, so the user sees one report.
            break;
          }
        }
      }
    }

    /// <summary>
    /// Cancels the running sequences.
    /// </summary>
    [SuppressMessage(
      "Microsoft.Design",
      "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "There should not be an unhandled exception during thread termination.")]
    private void CancelRunningSequences()
    {
      // Each queue is reset in its own try block so one failing queue does not stop the others
      // from being cancelled.
      foreach (InstrumentServerQueue queue in m_Queues)
      {
        try
        {
          // Do not delete the queue item.  That causes an audit trail message which is exposed through WCF.  The
          // user may still need to cancel the sequence through Chromeleon and could come back to the current client.
          queue.ResetRunningItems(SequenceQueueItemState.Canceled, true);
        }
        catch (System.Threading.ThreadAbortException threadAbortException)
        {
          this.ThreadHasTerminated = true;
          LogAbortError(threadAbortException);
        }
        catch (Exception exception)
        {
          LogAbortError(exception);
        }
      }
    }

    #endregion

    #endregion
  }
}
