/*
 * Runs a worker action over and over on a thread-pool timer, waiting m_Pause milliseconds (5000 by
 * default) after each run finishes. The timer is re-armed once per tick, so runs never overlap.
 * Worker exceptions are logged and the loop carries on. ShutDown only sets a flag; the next tick
 * to finish disposes the timer and signals Stopped, which is null until Start is called.
 */
using System;
using System.Threading;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
  public class RepeatingTask
  {
    private static readonly ILog s_Log = LogManager.GetLogger(typeof (RepeatingTask));

    public WaitHandle Stopped
    {
      get { return m_Stopped; }
    }

    private readonly Action m_Worker;
    private readonly long m_Pause = 5000;
    private Timer m_Timer;
    private volatile bool m_StopRequested;
    private ManualResetEvent m_Stopped;

    public RepeatingTask(Action worker)
    {
      m_Worker = worker;
    }

    public RepeatingTask(Action worker, long pause)
    {
      m_Worker = worker;
      m_Pause = pause;
    }

    public void Start()
    {
      // Created before the timer is armed, so the first tick always sees it.
      m_Stopped = new ManualResetEvent(false);
      // The timer is created disarmed, so m_Timer is assigned before OnTick can run and call
      // m_Timer.Change on it.
      m_Timer = new Timer(OnTick, null, Timeout.Infinite, int.MaxValue);
      m_Timer.Change(0, int.MaxValue);
    }

    public void ShutDown()
    {
      m_StopRequested = true;
    }

    private void OnTick(object state)
    {
      try
      {
        if (m_Worker != null)
        {
          m_Worker();
        }
      }
      catch (Exception x)
      {
        s_Log.Error(string.Empty, x);
      }
      finally
      {
        if (!m_StopRequested)
          m_Timer.Change(m_Pause, int.MaxValue);
        else
        {
          m_Timer.Dispose();
          m_Stopped.Set();
        }
      }
    }
  }
}
