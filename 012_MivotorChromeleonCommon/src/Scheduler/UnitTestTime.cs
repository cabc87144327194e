/*
 * Gives the scheduler a settable clock that keeps running: after Now is set, each read returns the
 * set value plus the real time elapsed since the set.
 */
using System;

namespace Mivotor.Chromeleon.Common.Scheduler
{
  /// <summary>
  /// Implementation of ISchedulerEngineTime for unit tests
  /// </summary>
  public class UnitTestTime : ISchedulerEngineTime
  {
    #region Constructors

    public UnitTestTime()
    {
      m_LastChange = DateTime.Now;
      m_CurrentDateTime = DateTime.Now;
    }

    #endregion Constructors

    #region Member Variables

    private DateTime m_CurrentDateTime;

    private DateTime m_LastChange;

    #endregion Member Variables

    #region ISchedulerEngineTime Members

    public DateTime Now
    {
      get
      {
        // Example: set Now to 08:00:00, read it 5 real seconds later, and it returns 08:00:05.
        var diff = DateTime.Now.Subtract(m_LastChange);

        return m_CurrentDateTime.Add(diff);
      }
      set
      {
        m_LastChange = DateTime.Now;

        m_CurrentDateTime = value;
      }
    }

    #endregion ISchedulerEngineTime Members
  }
}
