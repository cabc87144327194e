/*
 * Runs registered user management tasks on a thread with below-normal priority. StartUp creates
 * and starts the thread, and BackgroundLoop runs every task from a snapshot of the list, then
 * sleeps. A task whose ExecuteTask returns false is removed. ShutDown sets the end flag, waits for
 * the loop to finish and aborts the thread if it does not.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks
{
  internal class UserManagementBackgroundThread
  {
    private static ILog s_Log;

    private Thread m_BackgroundThread;
    private object m_SyncThreadControl = new object();
    private object m_SyncTaskList = new object();
    private List<IUserManagementBackgroundTask> m_Tasks = new List<IUserManagementBackgroundTask>();
    /// <summary>
    /// Both flags start true, so calling ShutDown before StartUp returns at once.
    /// </summary>
    private bool m_EndThread = true;
    private bool m_ThreadEnded = true;
    private int m_SleepTimeMS = 2000;
    private string m_ThreadName;
    /// <summary>
    /// This field is static, so a logger set through Log on any instance is used by all instances.
    /// </summary>
    private static ILog m_Log;

    public UserManagementBackgroundThread(string threadName)
    {
      m_ThreadName = threadName;
    }

    public ILog Log
    {
      get
      {
        if (m_Log != null) return m_Log;
        if (s_Log == null)
        {
          s_Log = LogManager.GetLogger(typeof(UserManagementBackgroundThread));
        }
        return s_Log;
      }
      set { m_Log = value; }
    }

    public void AddTask(IUserManagementBackgroundTask task)
    {
      if (task == null) return;
      lock (m_SyncTaskList)
      {
        // A task already in the list, as judged by Equals, is not added a second time.
        if(m_Tasks.Contains(task)) return;
        m_Tasks.Add(task);
      }
    }

    private void RemoveTask(IUserManagementBackgroundTask task)
    {
      if (task == null) return;
      lock (m_SyncTaskList)
      {
        m_Tasks.Remove(task);
      }
    }

    private void BackgroundLoop()
    {
      try
      {
        Log.Info("User management background thread starts working.");
        // The end flag is checked only between cycles, so after ShutDown the loop may still finish
        // a run and a full sleep.
        while(!m_EndThread)      
        {
          try
          {
            DoProcessTasks();
          }
          catch (ThreadAbortException exc)
          {
            Log.Warn("Thread aborted.", exc);
            throw;
          }
          catch (Exception exc)
          {
            Log.Error("Unexpected exception in UserManagementBackgroundThread.BackgroundLoop", exc);
          }
          Thread.Sleep(m_SleepTimeMS);
        }
      }
      finally
      {
        // Set in finally so that ShutDown sees the end even when an exception or an abort leaves
        // the loop.
        m_ThreadEnded = true;
      }
      Log.Info("User management background thread ended normally.");
    }

    private void DoProcessTasks()
    {
      if (m_Tasks == null) return;
      // Tasks run on a copy taken under the lock, so AddTask and RemoveTask can change the list
      // meanwhile, and a newly added task starts in the next cycle.
      var tasksCopy = CreateCopyOfTaskList();
      foreach (var task in tasksCopy)
      {
        DoProcessTask(task);
      }
    }

    private IEnumerable<IUserManagementBackgroundTask> CreateCopyOfTaskList()
    {
      lock (m_SyncTaskList)
      {
        if (m_Tasks == null) return new List<IUserManagementBackgroundTask>();
        return new List<IUserManagementBackgroundTask>(m_Tasks);
      }
    }

    private void DoProcessTask(IUserManagementBackgroundTask task)
    {
      if (task == null) return;
      bool retValue = task.ExecuteTask();
      if(!retValue)
      {
        // Returning false is the only way a task leaves the list.
        RemoveTask(task);
      }
    }

    public void StartUp()
    {
      StartUp(2000);
    }

    public void StartUp(int sleepTimeMS)
    {
      lock (this)
      {
        m_EndThread = false;
        m_ThreadEnded = false;
        m_BackgroundThread = new Thread(BackgroundLoop);
        if(!String.IsNullOrEmpty(m_ThreadName) && m_BackgroundThread.Name == null )
        {
          m_BackgroundThread.Name = m_ThreadName;
        }
        m_BackgroundThread.Priority = ThreadPriority.BelowNormal;
        m_BackgroundThread.Start();
        Log.Info("User management background thread started.");
        m_SleepTimeMS = sleepTimeMS;
      }
    }

    public void ShutDown()
    {
      lock (this)
      {
        if (m_EndThread || m_ThreadEnded) return;
        if (m_BackgroundThread == null) return;
        m_ThreadEnded = false;
        m_EndThread = true;
        // Waits up to 100 steps of 100 ms, about 10 seconds, for the loop to set m_ThreadEnded.
        int cnt = 100;
        while (!m_ThreadEnded && cnt > 0)
        {
          cnt--;
          Thread.Sleep(100);
        }
        if (!m_ThreadEnded)
        {
          // Forced end when the loop did not finish in time; BackgroundLoop's finally still runs
          // on the abort.
          m_BackgroundThread.Abort();
          m_ThreadEnded = true;
        }
        m_BackgroundThread = null;
        Log.Info("User management background thread stopped.");
      }
    }
  }
}
