using System;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Instruments.Server
{
  /// <summary>
  /// This class buffers the raw online signal data of one <see cref="SignalRecorder">SignalRecorder</see> as
  /// an ordered list of <see cref="DataPoint">DataPoint</see> instances.  If the it does not contain all
  /// points of the signal source, then it contains the latest signal points up to a certain limit.
  /// </summary>
  internal class OnlineSignalBuffer
  {
    /// <summary>
    /// Lower bound on points kept after a flush when the buffer has an injection; older points are
    /// then only available from the signal file.
    /// </summary>
    public const int MinimumBufferSize = 2500;
    private readonly DataPointList m_Points;
    private bool m_ContainsAllPoints;
    private readonly SignalRecorder m_Recorder;

    /// <summary>
    /// Without an injection the buffer keeps six times as many points, 2500 * 6 = 15000.
    /// </summary>
    public const int MinBufferSizeWithoutStorage = MinimumBufferSize * 6;

    /// <summary>
    /// Creates a new buffer for the specified recorder.
    /// </summary>
    /// <param name="recorder">The recorder for which to create a buffer. Must not be <see langword="null"/>.</param>
    public OnlineSignalBuffer(SignalRecorder recorder)
    {
      if (recorder == null)
        throw new ArgumentNullException("recorder");

      m_Points = new DataPointList();
      // A new buffer has seen every point so far; this stays true until a flush trims the oldest
      // points.
      m_ContainsAllPoints = true;
      m_Recorder = recorder;

      // Register event handler after the m_Points instance is initialized, so that we do not have to worry about
      // a public member of this object being used before the object is fully initialized to be in a valid state.
      EventHandler<AppendedPointEventArgs> writerHandler = new System.EventHandler<Mivotor.Chromeleon.RawData.AppendedPointEventArgs>(this.OnAppendedPoint);
      m_Recorder.Writer.AppendedPoint += writerHandler;
      m_Recorder.Flushed += new EventHandler<EventArgs>(OnFlushed);
    }

    internal IDataPointList BufferedPoints
    {
      get { return m_Points; }
    }

    /// <summary>
    /// This is the start time of the first buffered points, not of the first point that is served when the client calls
    /// <see cref="GetPoints"/> without <c>startTime</c>.  If is expected for the client to then ask for points starting
    /// at <code>BufferedStartTime + online buffer tolerance</code>.  If will take this into account and return more points
    /// then.
    /// </summary>
    public double? BufferedStartTime
    {
      // X is the time of a point, so index 0 holds the oldest buffered time; null when nothing has
      // been appended yet.
      get { return (m_Points.Count == 0) ? null : m_Points[0].X; }
    }

    public double? BufferedEndTime
    {
      get { return (m_Points.Count == 0) ? null : m_Points[m_Points.Count - 1].X; }
    }

    public bool ContainsAllPoints
    {
      get { return m_ContainsAllPoints; }
    }

    public IInjection Injection
    {
      get { return m_Recorder.Injection; }
    }

    public ISignal Signal
    {
      get { return m_Recorder.Signal; }
    }

    /// <summary>
    /// Retrieves all or a subset of points.
    /// </summary>
    /// <param name="startTime">If not <see langword="null"/>, the start position in time from where on to return points.</param>
    /// <param name="maxPointCount">If not <see langword="null"/>, the maximum number of points to return.</param>
    /// <returns>
    /// The requested points. The live <code>BufferedPoints</code> list itself is never returned; a snapshot of it
    /// is returned instead.
    /// </returns>
    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification = "The 2nd signalPoints cast is done in a Debug.Assert.")]
    public IDataPointList GetPoints(double? startTime, int? maxPointCount)
    {
      bool pointsAreSignalReader = false;
      IDataPointList points = null;
      // The signal file is read only when points were trimmed and the request starts before the
      // buffer, or has no start time at all.
      if (!ContainsAllPoints && Signal != null && (!startTime.HasValue || BufferedStartTime == null || startTime.Value < BufferedStartTime.Value))
      {
        // There are points existing before the buffered points which are relevant for the request. We read the
        // signal file.

        ISignalReader signalPoints = Signal.SignalReader;
        points = GetPoints(signalPoints, startTime, maxPointCount);
        // A reference check tells whether the helper returned the reader itself, which must never
        // be changed by appending to it.
        pointsAreSignalReader = (points == signalPoints);
      }

      IDataPointList list;
      if (points != null && points.Count > 0)
      {
        double endTime = points[points.Count - 1].X;

        // When the file points already reach the last buffered time, nothing from the buffer needs
        // to be added.
        if (BufferedEndTime != null && endTime < BufferedEndTime.Value)
        {
          // We got some points from the file, but not up to the current time.
          // We get the remaining points from our buffer
          int i = BufferedPoints.IndexAtOrAfter(endTime);

          DataPointList mergedPoints = points as DataPointList;
          if (pointsAreSignalReader || mergedPoints == null)
            mergedPoints = new DataPointList(points);

          // Skip the buffered data points which overlap in time with the points from the file.
          while (i < BufferedPoints.Count && BufferedPoints[i].X <= endTime)
            ++i;

          // The point limit also applies to the merged total: with a limit of 100 and 80 file
          // points, at most 20 buffered points are added.
          for (; i < BufferedPoints.Count && (maxPointCount == null || mergedPoints.Count < maxPointCount.Value); ++i)
            mergedPoints.Add(BufferedPoints[i]);

          list = mergedPoints;
        }
        else
        {
          // We have the points we require and they are complete.
          list = points;
        }
      }
      else
        list = GetPoints(BufferedPoints, startTime, maxPointCount);

      // We need to copy the contents of BufferedPoints, as these are live buffered points.
      if (list == BufferedPoints)
        list = new DataPointList(BufferedPoints);

      return list;
    }

    /// <summary>
    /// Gets all or a subset of the specified points.
    /// </summary>
    /// <param name="sourcePoints">The source list of points. Must not be <see langword="null"/>.</param>
    /// <param name="startTime">If not <see langword="null"/>, the start position in time from where on to return points.</param>
    /// <param name="maxPointCount">If not <see langword="null"/>, the maximum number of points to return.</param>
    /// <returns>
    /// A new list or the source list, or <see langword="null"/> if <paramref name="startTime"/> lies after the last point.
    /// </returns>
    public static IDataPointList GetPoints(IDataPointList sourcePoints, double? startTime, int? maxPointCount)
    {
      if (sourcePoints == null)
        throw new ArgumentNullException("sourcePoints");

      // When there is no start time, or it lies at or before the first point, only the count limit
      // applies, and the source list is returned as is when it is within the limit.
      if (!startTime.HasValue || sourcePoints.Count == 0 || startTime.Value <= sourcePoints[0].X)
      {
        if (maxPointCount != null && maxPointCount.Value < sourcePoints.Count)
        {
          DataPointList list = new DataPointList(maxPointCount.Value);
          for (int i = 0; i < maxPointCount.Value; ++i)
            list.Add(sourcePoints[i]);

          return list;
        }
        else
          return sourcePoints;
      }

      int lastIndex = sourcePoints.Count - 1;
      double lastPointTime = sourcePoints[lastIndex].X;
      DataPointList result = null;
      // A start time after the last point leaves result null, which callers must handle.
      if (startTime.Value <= lastPointTime)
      {
        int firstIndex = sourcePoints.IndexAtOrAfter(startTime.Value);

        int resultPointCount;
        // With 10 points, firstIndex 4 and a limit of 3, the list is sized for min(6, 3) = 3
        // points.
        if (maxPointCount != null)
          resultPointCount = Math.Min(sourcePoints.Count - firstIndex, maxPointCount.Value);
        else
          resultPointCount = sourcePoints.Count - firstIndex;

        result = new DataPointList(resultPointCount);
        for (int i = firstIndex; i < sourcePoints.Count && (maxPointCount == null || result.Count < maxPointCount); ++i)
          result.Add(sourcePoints[i]);
      }

      return result;
    }

    public void Close()
    {
      // Detaches the handlers so the recorder no longer holds this buffer alive or fills it after
      // closing.
      m_Recorder.Flushed -= new EventHandler<EventArgs>(OnFlushed);

      if (m_Recorder.Writer != null)
        m_Recorder.Writer.AppendedPoint -= new EventHandler<Mivotor.Chromeleon.RawData.AppendedPointEventArgs>(this.OnAppendedPoint);
    }

    private void OnAppendedPoint(Object sender, AppendedPointEventArgs eventArgs)
    {
      m_Points.Add(eventArgs.Point);
    }

    /// <summary>
    /// Trimming happens only on flush, so the buffer can exceed its limit between flushes; after a
    /// flush the trimmed points are expected in the signal file.
    /// </summary>
    private void OnFlushed(object sender, EventArgs eventArgs)
    {
      int bufferLimit = (Injection != null) ? MinimumBufferSize : MinBufferSizeWithoutStorage;
      if (m_Points.Count > bufferLimit)
      {
        // Drops the oldest points so exactly bufferLimit remain: 3000 points with a limit of 2500
        // drops the first 500.
        m_Points.RemoveRange(0, m_Points.Count - bufferLimit);
        m_ContainsAllPoints = false;
      }
    }
  }
}
