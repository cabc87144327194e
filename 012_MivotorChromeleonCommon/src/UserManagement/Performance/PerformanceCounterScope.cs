using System;
using System.Diagnostics;

namespace Mivotor.Chromeleon.Common.UserManagement.Performance
{
  /// <summary>
  /// A scope class to count performance result. If leaving the scope without
  /// explicit finishing the scope it is counted as an error.
  /// </summary>
  public class PerformanceCounterScope : IDisposable
  {
    private string m_CounterId;
    private string m_ObjectId;
    private bool m_Disposed;
    private bool m_ScopeActive;
    /// <summary>
    /// Stays null when no counter handler was set at construction; then nothing is counted at all.
    /// </summary>
    private Stopwatch m_StopWatch;

    /// <summary>
    /// Constructor of PerformanceCounterScope
    /// </summary>
    /// <param name="counterId">The Id identifying this performance counter.
    /// Use UserManagementPerformanceCounterIds...</param>
    /// <param name="objectId">The Id identifying the counted object (e.g. userId, orgUnitId, accessGroupId)</param>
    public PerformanceCounterScope(string counterId, string objectId = null)
    {
      m_CounterId = counterId;
      m_ObjectId = objectId;
      m_Disposed = false;
      m_ScopeActive = true;

      // Only create a stopwatch if we have a counter handler
      if (UserManagementPerformanceCounters.AreCountersEnabled)
      {
        m_StopWatch = new Stopwatch();
        m_StopWatch.Start();
      }
    }

    private void CloseScope(bool success)
    {
      // Guards against counting twice; only the first close reports a value.
      if (!m_ScopeActive)
        return;
      m_ScopeActive = false;
      if (m_StopWatch == null)
        return;
      var measuredValue = m_StopWatch.ElapsedMilliseconds;
      var value = new PerformanceValue(m_CounterId, m_ObjectId, success, measuredValue);
      UserManagementPerformanceCounters.Count(value);
    }

    /// <summary>
    /// Dispose of this scope. If not already finished,
    /// the counter is counted as an error.
    /// </summary>
    public void Dispose()
    {
      if (m_Disposed)
        return;
      // A scope disposed without Finish, Success or Failed is counted as failed.
      if (m_ScopeActive)
        CloseScope(false);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// If a performance function counter is left unfinished explicitly, use this
    /// method to abdicate to finish tis performance counter scope.
    /// </summary>
    public void Abort()
    {
      // Clears the flag before CloseScope, so CloseScope returns at once and an aborted scope is
      // never counted.
      m_ScopeActive = false;
      CloseScope(false);
    }

    /// <summary>
    /// Finish the scope performance counter. Call once before leaving the scope.
    /// </summary>
    /// <param name="success">True, if the functions finished successfully.
    /// False if it finished with an error. Generally this value should be written
    /// in the finally clause of an exception handling.</param>
    public void Finish(bool success)
    {
      // Later calls after the first finish are ignored.
      if (!m_ScopeActive)
        return;
      CloseScope(success);
    }

    /// <summary>
    /// Convenience method to finish and count a successful call
    /// </summary>
    public void Success()
    {
      Finish(true);
    }

    /// <summary>
    /// Convenience method to finish and count an unsuccessful call
    /// </summary>
    public void Failed()
    {
      Finish(false);
    }
  }
}
