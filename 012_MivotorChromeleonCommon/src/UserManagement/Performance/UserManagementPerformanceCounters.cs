using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Performance
{
  /// <summary>
  /// The class to setup and call user management functions performance counters.
  /// </summary>
  public static class UserManagementPerformanceCounters
  {
    /// <summary>
    /// One handler shared by the whole process; null disables all counting.
    /// </summary>
    private static IPerformanceCountHandler m_Handler;

    /// <summary>
    /// Set the handler that should count performance counters.
    /// </summary>
    public static IPerformanceCountHandler Handler
    {
      get { return m_Handler; }
      set { m_Handler = value; }
    }

    /// <summary>
    /// True if there is a <see cref="IPerformanceCountHandler"/>.
    /// (As creating the performance counter does need some time, you should check this flag before creating any instance
    /// of <see cref="PerformanceCounterScope"/> or <see cref="PerformanceValue"/> instances.)
    /// </summary>
    public static Boolean AreCountersEnabled
    {
      get { return m_Handler != null; }
    }

    /// <summary>
    /// Call the handler to save the performance data.
    /// </summary>
    /// <param name="value">The performance counters value.</param>
    public static void Count(PerformanceValue value)
    {
      // Without a handler the value is dropped silently.
      if (AreCountersEnabled)
        m_Handler.Count(value);
    }

    /// <summary>
    /// Call the handler to save the performance data.
    /// </summary>
    /// <param name="counterId">The performance counter id. Use UserManagementPerformanceCounterIds.</param>
    /// <param name="objectId">The id of the data object (user, orgUnit) for statistic evaluation.</param>
    /// <param name="success">True, if the operation was successful.</param>
    /// <param name="measuredValue">The measured value (e.g. elapsed time, number of users,...)./</param>
    /// <param name="unit">The unit of the measured value. E.g. Milliseconds...</param>
    /// <param name="metaData">Optional meta data of the performance value.</param>
    public static void Count(string counterId, string objectId, bool success, Double measuredValue, string unit = null, Dictionary<string, string> metaData = null)
    {
      if (AreCountersEnabled)
      {
        var value = new PerformanceValue();
        value.CounterId = counterId;
        value.ObjectId = objectId;
        value.Success = success;
        value.Value = measuredValue;
        value.Unit = unit;
        // The setter copies the dictionary, so the caller may reuse it afterwards.
        value.MetaData = metaData;
        m_Handler.Count(value);
      }
    }
  }
}
