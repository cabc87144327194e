using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;

using log4net;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// Owns the controller's main threads and drives the WCF service host; StartService and
  /// StopService may run repeatedly on the same instance, so each one resets the thread fields.
  /// </summary>
  public class InstrumentServerServiceWorker
  {
    // This class is based on the standard design pattern for applications with a Windows Service frontend.
    // For example, the public methods StartUp(), StartService(), StopService(), and Stop()
    // are closely based on the public methods OnStart(), OnCustomCommand(), and OnStop() provided
    // by the ServiceProcess.ServiceBase class, which are
    // part of the standard design pattern and typically used when writing Windows Service applications.

    private static readonly ILog    sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(InstrumentServerServiceWorker)));
    private const int               ServerStopTimeoutMs = 20000;
    private List<MainThread>        m_MainThreads;
    private DataAccessThread        m_DataAccessThread;
    private RawDataThread           m_RawDataThread;
    private static bool             sm_IsRunningAsService;
    private static bool             sm_IsTerminating;

    internal static bool IsRunningAsService
    {
      get { return sm_IsRunningAsService; }
    }
    internal static bool IsTerminating
    {
      get { return sm_IsTerminating;  }
    }


    public void StartUp(bool asService)
    {
      sm_IsRunningAsService = asService;
      StartService();
    }


    public void Stop()
    {
      StopService();
    }


    /// <summary>Launch the Debugger if a DEBUG environment variable exists or break into the debugger.</summary>
    /// <remarks>Placed here because there's no common location for diagnostic functions used by more than one assembly in Chromeleon 7.2.</remarks>
    [Conditional("DEBUG")]
    [DebuggerStepThrough]
    [DebuggerStepperBoundary]
    public static void BreakHere()
    {
      // A key used for launching the debugger - stored in the environment. Because we store the project in a subfolder of Chromeleon that
      // has a cryptic hash name, only manually set the key using Windows' System Properties when the project changes level. 
      const string debugkey = "DEBUG_INSTRUMENT_SERVER";

      if (Environment.GetEnvironmentVariable(debugkey) == null)
        return;

      // With no debugger attached, Launch offers to attach one; Break is used only when a debugger
      // is already attached.
      if (Debugger.IsAttached == false)
      {  
        Debugger.Launch();     // If we're not debugging when this is called, launch the debugger
        return;
      }

      Debugger.Break();       // If we're already debugging, stop the debugger at this location.
    }


    #region Start and Stop InstrumentServer Service

    public TimeSpan GetStopTimeout()
    {
      // This method is used to tell Service Control Manager how long we need.
      // After this timeout Service Control Manager kills the process.
      // In case no response was returned immediately,
      // Service Control Manager calls this method periodically
      // until a termination is indicated with OnStopCommand status SERVICE_STOPPED.
      return new TimeSpan(0, 0, 0, 0, ServerStopTimeoutMs + 1000);
    }


    public void StartService()
    {
      sm_IsTerminating = false;
      try
      {
        sm_Log.InfoFormat("Starting the Instrument Controller {0} at {1:HH:mm:ss zzz}.", 
          Brimerel.Chromeleon.ProductInfo.VersionString ?? string.Empty,
          DateTimeOffset.Now);
        // start of startup sequence of the Instrument Controller here
        InitialiseApplicationEventLog();

        // The list is reused when StartService runs again, so threads from an earlier start are
        // dropped before the new ones are added.
        if (m_MainThreads == null)
        {
          m_MainThreads = new List<MainThread>(2);
        }
        else
        {
          m_MainThreads.Clear();
        }
        m_RawDataThread = new RawDataThread(this);
        m_MainThreads.Add(m_RawDataThread);
        m_DataAccessThread = new DataAccessThread();
        m_MainThreads.Add(m_DataAccessThread);
        m_MainThreads.Add(new EventPublisherThread());

        DiscoveryUpdater.InstrumentDataRetriever = () =>
        {
          // The retriever can be called from the discovery code at any time, even before the data
          // access thread has initialised or after shutdown has set it to null, so every condition
          // is checked on each call.
          if (m_DataAccessThread != null && m_DataAccessThread.IsInitialised && m_DataAccessThread.InstrumentDataCollection != null)
          {
            sm_Log.Info(Resources.CouldRetrieveAclData);
            return m_DataAccessThread.InstrumentDataCollection.SafeToList(true);
          }

          sm_Log.Warn(Resources.CouldNotRetrieveAclData);
          // Throwing, instead of returning an empty list, tells the caller that no ACL data is
          // available, which is different from a list that happens to be empty.
          throw new InvalidOperationException();
        };

        WcfServiceHost.StartService();
      }
      catch (Exception exception)
      {
        string commonStartupExceptionMessage = InstrumentServerException.AllErrorMessages(exception);
        string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorServerStartFailedFormat, commonStartupExceptionMessage);
        sm_Log.Fatal(message, exception);
        InstrumentControllerUtilities.CreateEventLogEntry(message, EventLogEntryType.Error);
        // Threads that were already created are asked to stop without being waited for; the fields
        // are then nulled so a later StopService does not try to stop them again.
        RequestMainThreadsStop();

        m_MainThreads = null;
        m_DataAccessThread = null;
        m_RawDataThread = null;
        throw new InstrumentServerException(message);
      }
    }


    public void StopService()
    {
      // Set first so that code reading IsTerminating sees the shutdown before the endpoints and
      // threads go down.
      sm_IsTerminating = true;
      try
      {
        sm_Log.Info("The Instrument Controller is terminating.");

        // MayStopInstrumentController is set to false before the endpoints close, so the raw data
        // thread does not stop the controller on its own during an ordinary shutdown.
        if (m_RawDataThread != null)
        {
          // allow service to stop because of service shutdown
          m_RawDataThread.MayStopInstrumentController = false;
        }

        if (m_DataAccessThread != null)
        {
          m_DataAccessThread.AbortRunningQueuesDueToShutdown = true;
          // stop all still running queues to release resources as fast as possible; otherwise application shutdown could be delayed
        }

        // stop serving clients
        WcfServiceHost.StopService();

        // shut-down threads of this service
        if (m_MainThreads !=  null && m_MainThreads.Count > 0)
        {
          StopMainThreads();
        }
      }
      catch (Exception exception)      
      {
        sm_Log.Error(exception.Message, exception);
        RequestMainThreadsStop();

        m_MainThreads = null;
        m_DataAccessThread = null;
        m_RawDataThread = null;
        // The fields are reset before rethrowing so the worker stays usable for a later
        // StartService.
        throw;
      }
      finally
      {
        if (sm_IsRunningAsService == false)
        {
          System.Console.WriteLine(Resources.StopService_StoppedInstrumentController);
        }
        // Always cleared, whether the stop succeeded or failed; StartUp sets it again on the next
        // start.
        sm_IsRunningAsService = false;
      }
    }


    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="An error when initialising the application event log should be handled gracefully.")]
    private static void InitialiseApplicationEventLog()
    {
      try
      {
        // Checking or creating an event source usually needs administrative rights; a failure is
        // only logged, so startup continues without the event log source.
        if (! EventLog.SourceExists("ChromeleonInstrumentServer"))
        {
          EventLog.CreateEventSource("ChromeleonInstrumentServer", null);
        }      
      }
      catch (Exception exception)
      {
        sm_Log.Error(exception.Message, exception);
        Trace.TraceError("InitialiseApplicationEventLog exception:\r\n" + exception.Message);
      }      
    }


    private void RequestMainThreadsStop()
    {
      if (m_MainThreads == null)
      {
        return;
      }

      foreach (var thread in m_MainThreads)
      {
        thread.RequestStop();      
      }
    }


    private void StopMainThreads()
    {
      Stopwatch sw = new Stopwatch();
      sw.Start();

      RequestMainThreadsStop();

      if (m_MainThreads != null)
      {
        // Polls every 50 ms until every thread has ended or 20 s have passed; threads still
        // running after that are aborted below.
        while (m_MainThreads.Any(thread => thread.IsAlive)  &&  sw.ElapsedMilliseconds <= ServerStopTimeoutMs)
        {
          Thread.Sleep(50);
        }
      }
            
      sw.Stop();
      Trace.TraceInformation("Stopping the Instrument Controller main threads took {0:F3} s", sw.ElapsedMilliseconds / 1000.0);

      if (m_MainThreads != null)
      {
        // Abort the threads that are still alive now.
        foreach (var thread in m_MainThreads.Where(thread => thread.IsAlive))
        {
          // Join after Abort waits until the thread has really ended, so Clear never drops a
          // thread that is still running.
          thread.Abort();
          thread.Join();
        }
        m_MainThreads.Clear();
      }
      
      m_DataAccessThread = null;
      m_RawDataThread = null;
    }
    
    #endregion
  }
}
