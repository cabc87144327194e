using System.Collections.Generic;



namespace Mivotor.Chromeleon.Common.UserManagement.Performance
{
  /// <summary>
  /// A class to count a value as performance counter. Fill in all meaningful values and call <see cref="UserManagementPerformanceCounters.Count(PerformanceValue)"/>
  /// </summary>
  public class PerformanceValue
  {
    private string m_CounterId;
    private string m_ObjectId;
    private bool m_Success;
    private double m_Value;
    private string m_Unit;
    /// <summary>
    /// Created on first read of MetaData, so an unread value carries no dictionary.
    /// </summary>
    private Dictionary<string, string> m_MetaData;

    public PerformanceValue()
    {}

    /// <summary>
    /// Constructor, all values and meta values can be set after this instance is created.
    /// </summary>
    /// <param name="counterId">The Id identifying this performance counter.
    /// Use UserManagementPerformanceCounterIds...</param>
    /// <param name="objectId">The Id identifying the counted object (e.g. userId, orgUnitId, accessGroupId)</param>
    public PerformanceValue(string counterId, string objectId = null)
    {
      m_CounterId = counterId;
      m_ObjectId = objectId;
    }

    /// <summary>
    /// Constructor, all values and meta values can be set after this instance is created.
    /// </summary>
    /// <param name="counterId">The Id identifying this performance counter.
    /// Use UserManagementPerformanceCounterIds...</param>
    /// <param name="objectId">The Id identifying the counted object (e.g. userId, orgUnitId, accessGroupId)</param>
    /// <param name="success">True, if the functions finished successfully.
    /// False if it finished with an error. Generally this value should be written
    /// in the finally clause of an exception handling.</param>
    /// <param name="value">A value to count (e.g. the elapsed time, the number of users...)</param>
    /// <param name="unit">The unit the value to count has (e.g. ms, default may change over releases...).</param>
    public PerformanceValue(string counterId, string objectId, bool success, double value, string unit = null)
    {
      m_CounterId = counterId;
      m_ObjectId = objectId;
      m_Success = success;
      m_Value = value;
      m_Unit = unit;
    }

    /// <summary>
    /// The Id identifying this performance counter.
    /// Use UserManagementPerformanceCounterIds...
    /// </summary>
    public string CounterId
    {
      get { return m_CounterId; }
      set { m_CounterId = value; }
    }

    /// <summary>
    /// The Id identifying the counted object (e.g. userId, orgUnitId, accessGroupId)
    /// </summary>
    public string ObjectId
    {
      get { return m_ObjectId; }
      set { m_ObjectId = value; }
    }

    /// <summary>
    /// True, if the functions finished successfully.
    /// False if it finished with an error. Generally this value should be written
    /// in the finally clause of an exception handling.
    /// </summary>
    public bool Success
    {
      get { return m_Success; }
      set { m_Success = value; }
    }

    /// <summary>
    /// A value to count (e.g. the elapsed time, the number of users...)
    /// </summary>
    public double Value
    {
      get { return m_Value; }
      set { m_Value = value; }
    }

    /// <summary>
    /// The unit of the value to count (e.g. ms...)
    /// </summary>
    public string Unit
    {
      get { return m_Unit; }
      set { m_Unit = value; }
    }

    /// <summary>
    /// The meta data given in key-value-pairs. A String-String dictionary for
    /// best performance and compatibility.
    /// </summary>
    public IDictionary<string, string> MetaData
    {
      get
      {
        if (m_MetaData == null)
          m_MetaData = new Dictionary<string, string>();
        return m_MetaData;
      }
      set
      {
        // Null clears the meta data; the next read returns a new empty dictionary.
        if (value == null)
        {
          m_MetaData = null;
          return;
        }
        // Copies the given dictionary, so later changes by the caller are not reflected.
        m_MetaData = new Dictionary<string, string>(value);
      }
    }
  }
}
