/*
 * Builds a read-only point list whose X values come from another list and whose Y values come from
 * a function of the point index. Count and the index searches are passed straight to the X list,
 * so Y never affects which index a time maps to. Each Y is computed again on every indexer access
 * and is never stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing
{
  /// <summary>
  /// A DataPointList with definition of X coordinates by an existing DataPointList and Y coordinates by a
  /// provided function.
  /// </summary>
  public class YFuncDataPointList : IDataPointList
  {
    private readonly IDataPointList m_XCoordinateProvider;
    /// <summary>
    /// Receives an index into the X list and returns the Y for that index.
    /// </summary>
    private readonly Func<int, double> m_YCoordinateProvider;

    public YFuncDataPointList(IDataPointList xCoordinateProvider, Func<int, double> yCoordinateProvider)
    {
      if (xCoordinateProvider == null)
      {
        throw new ArgumentNullException("xCoordinateProvider");
      }

      if (yCoordinateProvider == null)
      {
        throw new ArgumentNullException("yCoordinateProvider");
      }

      m_XCoordinateProvider = xCoordinateProvider;
      m_YCoordinateProvider = yCoordinateProvider;
    }

    protected virtual IEnumerator<DataPoint> GetEnumerator()
    {
      return new DataPointEnumerator(this);
    }

    #region IEnumerable Member

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
    {
      return GetEnumerator();
    }
    #endregion

    #region IDataPointList Member

    public int Count
    {
      get { return m_XCoordinateProvider.Count; }
    }
    public int IndexAtOrAfter(double x)
    {
      return m_XCoordinateProvider.IndexAtOrAfter(x);
    }
    public int IndexAtOrBefore(double x)
    {
      return m_XCoordinateProvider.IndexAtOrBefore(x);
    }

    public DataPoint this[int index]
    {
      get
      {
        // For example, if the X list holds (2.5, 7) at index 3 and the function returns 0.4 for 3,
        // the result is (2.5, 0.4).
        DataPoint dp = m_XCoordinateProvider[index];
        double y = m_YCoordinateProvider(index);
        return new DataPoint(dp.X, y);
      }
    }

    #endregion
  }
}
