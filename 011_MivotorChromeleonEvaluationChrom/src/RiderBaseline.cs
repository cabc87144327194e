/*
 * Models a rider baseline segment between a start point and an end point. For the Valley type it
 * is a straight line. For other types it is a power-law curve that meets both points with the
 * given start and end slopes, provided those slopes bracket the chord slope. SignalValue evaluates
 * the curve, and GetArea integrates it in closed form using the same branch choice. GetSubSegment,
 * ComputeIntersection and IsAbovePoint are built on SignalValue. The type setter rejects the
 * default value, so CreateExponential, GetSubSegment and WithOffset throw when the type is
 * default, while Clone does not.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.RawData;
using DataPoint = Mivotor.Chromeleon.RawData.DataPoint;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.DataPointTransformations;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
  [CmDataContract]
  class RiderBaseline : IRiderBaseline, IDataPointInterpolation, ICloneable, ICmFormattedSerializable, ICmExtensibleDataObject
  {
    //
    // Private Fields and Fields Properties
    //
    [CmDataMember(MemberName = "RiderBaselineType")]
    private EnumSerializationAdapter<RiderBaselineType>        m_BaselineType = new EnumSerializationAdapter<RiderBaselineType>();
    [CmDataMember(MemberName = "StartPoint")]
    private DataPoint  m_StartPoint;
    [CmDataMember(MemberName = "EndPoint")]
    private DataPoint  m_EndPoint;
    [CmDataMember(MemberName = "StartSlope")]
    private double  m_StartSlope;
    [CmDataMember(MemberName = "EndSlope")]
    private double  m_EndSlope;

    /// <summary>
    /// Assigning the default value throws ArgumentException, so a default type can only remain on
    /// an instance whose type was never assigned.
    /// </summary>
    public RiderBaselineType BaselineType
    {
      get {return m_BaselineType.Value;}
      set
      {
        if (value == default(RiderBaselineType))
        {
          throw new ArgumentException(Resources.ErrorUnknownRiderBaselineType, "value");
        }
        m_BaselineType.Value = value;
      }
    }

    public DataPoint StartPoint
    {
      get {return m_StartPoint;}
      set {m_StartPoint = value;}
    }

    public DataPoint EndPoint
    {
      get {return m_EndPoint;}
      set {m_EndPoint = value;}
    }

    public double StartSlope
    {
      get {return m_StartSlope;}
      set {m_StartSlope = value;}
    }

    public double EndSlope
    {
      get {return m_EndSlope;}
      set {m_EndSlope = value;}
    }

    /// <summary>
    /// True once the type is set or any end-point coordinate is non-zero beyond epsilon; slopes are
    /// not checked, so an instance with only slopes assigned still counts as uninitialized.
    /// </summary>
    internal bool IsInitialized
    {
      get
      {
        return BaselineType != default(RiderBaselineType)
          || !Accuracy.IsEpsilonZero(StartPoint.X)
          || !Accuracy.IsEpsilonZero(StartPoint.Y)
          || !Accuracy.IsEpsilonZero(EndPoint.X)
          || !Accuracy.IsEpsilonZero(EndPoint.Y);
      }
    }

    //
    // Public Constructors
    //
    public RiderBaseline()
    {
      // default rider initialization.
    }

    //
    // Private Constructors
    //
    private RiderBaseline(RiderBaseline source)
    {
      //
      // Ensure source is not null
      //
      if (source == null)
      {
        throw new ArgumentNullException("source");
      }

      //
      // Copy important values
      //
      m_BaselineType = (EnumSerializationAdapter<RiderBaselineType>)source.m_BaselineType.Clone();
      // DataPoint is a value type, so the points are copied by assignment; ExtensionData is not
      // carried over to the copy.
      m_EndPoint = source.EndPoint;
      m_EndSlope = source.EndSlope;
      m_StartPoint = source.StartPoint;
      m_StartSlope = source.StartSlope;
    }

    //
    // Public Constructors (Continued)
    //
    public RiderBaseline(DataPoint start, DataPoint end)
    {
      BaselineType = RiderBaselineType.Valley;
      StartPoint = start;
      EndPoint = end;
      // Both slopes are set to the chord slope, e.g. (1,2) to (3,6) gives 2. Equal start and end
      // times make this a division by zero, which yields infinity or NaN.
      StartSlope = EndSlope = (end.Y - start.Y) / (end.X - start.X);
    }

    /// <summary>
    /// Stores the values as given, without checking that the slopes bracket the chord; IsValid
    /// reports that for Exponential baselines.
    /// </summary>
    public RiderBaseline(
      RiderBaselineType type,
      DataPoint start,
      double startSlope,
      DataPoint end,
      double endSlope
    )
    {
      BaselineType = type;
      StartPoint = start;
      StartSlope = startSlope;
      EndPoint = end;
      EndSlope = endSlope;
    }

    //
    // Public Static Methods
    //
    public static RiderBaseline CreateExponential(
      DataPoint start,
      double startSlope,
      DataPoint end,
      double endSlope
    )
    {
      // The object initializer runs the property setters after the parameterless constructor, so
      // this matches the five-argument constructor called with Exponential.
      return new RiderBaseline
        {
          BaselineType = RiderBaselineType.Exponential,
          StartPoint = start,
          StartSlope = startSlope,
          EndPoint = end,
          EndSlope = endSlope,
        };
    }


    //
    // Public Methods
    //
    public double SignalValue(double time)
    {
      //
      // Returns the y-value of the rider baseline at the given time.
      //
      DataPoint start = StartPoint;
      double startTime = start.X;
      double startValue = start.Y;
      DataPoint end = EndPoint;
      double endTime = end.X;
      double endValue = end.Y;
      //
      double res;

      // Plain linear interpolation; times outside the segment are extrapolated along the same
      // line.
      if (BaselineType == RiderBaselineType.Valley)
      {
        res = startValue + (time - startTime) * (endValue - startValue) / (endTime - startTime);
      }
      else
      {
        double slopeStart = StartSlope;
        double slopeEnd = EndSlope;
        double proportionalSlope = (endValue - startValue) / (endTime - startTime);
        // Picks which end anchors the power term: the end whose slope has the smaller magnitude.
        // Either way the curve meets both end points.
        bool convexity = Math.Abs(slopeStart) < Math.Abs(slopeEnd);

        // The curve is used only when the start slope is below the chord slope and the end slope
        // is above it; otherwise, including equality, the result falls back to the chord.
        if (slopeStart < proportionalSlope && proportionalSlope < slopeEnd)
        {
          if (convexity)
          {
            // Start-anchored: y = y0 + dt·(s0 + (p − s0)·(dt/L)^e) with e = (s1 − p)/(p − s0),
            // reaching the end value with slope s1 at dt = L. Example: (0,0) to (2,2) with slopes
            // 0 and 3 gives p = 1, e = 2, factor 1, and a value of 0.25 at t = 1.
            double exponent = (slopeEnd - proportionalSlope) / (proportionalSlope - slopeStart);
            double factor = proportionalSlope - slopeStart;

            res = startValue + (time - startTime) * (
                slopeStart + factor * Math.Pow((time - startTime) / (endTime - startTime), exponent)
                );
          }
          else
          {
            // Mirror image anchored at the end point, measured back from the end time; at the
            // start time it returns the start value.
            double exponent = (slopeStart - proportionalSlope) / (proportionalSlope - slopeEnd);
            double factor = proportionalSlope - slopeEnd;

            res = endValue - (endTime - time) * (slopeEnd + factor * Math.Pow((endTime - time) / (endTime - startTime), exponent));
          }
        }
        else
        {
          res = startValue + (time - startTime) * (endValue - startValue) / (endTime - startTime);
        }
      }

      return res;
    }


    //
    // Public Methods (Continued)
    //
    public double GetArea(
      double startTime,
      double endTime
    )
    {
      // Get Start Point
      DataPoint start = StartPoint;
      double X1 = start.X;
      double Y1 = start.Y;

      // Get End Point
      DataPoint end = EndPoint;
      double X2 = end.X;
      double Y2 = end.Y;

      double area;

      // Trapezoid between the line values at the two bounds; a reversed range gives a negated
      // area.
      if (BaselineType == RiderBaselineType.Valley)
      {
        double proportionalSlope = (Y2 - Y1) / (X2 - X1);
        double v1 = Y1 + (startTime - X1) * proportionalSlope;
        double v2 = Y1 + (endTime - X1) * proportionalSlope;
        area = (endTime - startTime) * (v1 + v2) / 2.0;
      }
      else
      {
        double slopeStart = StartSlope;
        double slopeEnd = EndSlope;
        double proportionalSlope = (Y2 - Y1) / (X2 - X1);

        bool convexity = Math.Abs(slopeStart) < Math.Abs(slopeEnd);

        if (slopeStart < proportionalSlope && proportionalSlope < slopeEnd)
        {
          if (convexity)
          {
            double exponent = (slopeEnd - proportionalSlope) / (proportionalSlope - slopeStart);
            double factor = proportionalSlope - slopeStart;

            // Closed-form antiderivative F(dt) = y0·dt + s0·dt²/2 + f·dt^(e+2)/((e+2)·L^e), taken
            // between the bounds. With the SignalValue example, the range 0 to 2 gives 4·(0 + 1/4)
            // = 1.
            area = Y1 * (endTime - startTime) + ((endTime - X1) * (endTime - X1)) *
                ((slopeStart / 2) + (factor / (exponent + 2)) * Math.Pow((endTime - X1) / ((X2 - X1)), exponent))
                - (startTime - X1) *
                (startTime - X1) *
                ((slopeStart / 2) + (factor / (exponent + 2)) *
                Math.Pow((startTime - X1) / ((X2 - X1)), exponent));
          }
          else
          {
            double exponent = (slopeStart - proportionalSlope) / (proportionalSlope - slopeEnd);
            double factor = proportionalSlope - slopeEnd;

            // Antiderivative in u, the distance back from the end time. Since u shrinks as time
            // grows, the term at endTime is added and the term at startTime subtracted.
            area = Y2 * (endTime - startTime) + ((X2 - endTime) * (X2 - endTime)) *
                ((slopeEnd / 2) + (factor / (exponent + 2)) * Math.Pow((X2 - endTime) / ((X2 - X1)), exponent))
                - ((X2 - startTime) * (X2 - startTime)) *
                ((slopeEnd / 2) + (factor / (exponent + 2)) *
                Math.Pow((X2 - startTime) / ((X2 - X1)), exponent));
          }
        }
        else
        {
          // Same chord trapezoid as the Valley case.
          double score = (Y2 - Y1) / (X2 - X1);
          double v1 = Y1 + (startTime - X1) * score;
          double v2 = Y1 + (endTime - X1) * score;
          area = (endTime - startTime) * (v1 + v2) / 2.0;
        }
      }

      return area;
    }

    /// <summary>
    /// Passes this object as the curve and its own start and end times as the range to
    /// GetIntersection, with a tolerance of 1e-12.
    /// </summary>
    public DataPoint? ComputeIntersection(DataPoint dp1, DataPoint dp2)
    {
      return DataPointListUtilities.GetIntersection(this, m_StartPoint.X, m_EndPoint.X, dp1, dp2,
        1e-12);
    }

    /// <summary>
    /// Goes through the private constructor, which bypasses the type setter, so an instance with
    /// the default type can still be cloned.
    /// </summary>
    public object Clone()
    {
      return new RiderBaseline(this);
    }

    public bool IsAbovePoint(DataPoint point)
    {
      // A point lying on the baseline, or up to 1e-12 above it, still yields true.
      return SignalValue(point.X) > point.Y - 1e-12;
    }

    /// <summary>
    /// Returns a new baseline from startTime to endTime whose end points lie on this curve. A start
    /// not less than the end throws, and so does a default type, because the setter runs on the new
    /// instance.
    /// </summary>
    public RiderBaseline GetSubSegment(double startTime, double endTime)
    {
      if (Accuracy.GreaterOrEqual(startTime, endTime))
      {
        throw new ArgumentException(Resources.ErrorStartTimeMustBeLessOrEqualEndTime);
      }

      RiderBaseline res = new RiderBaseline();
      res.BaselineType = BaselineType;

      double valueStart = SignalValue(startTime);
      double valueEnd = SignalValue(endTime);
      res.StartPoint = new DataPoint(startTime, valueStart);
      res.EndPoint = new DataPoint(endTime, valueEnd);
      if (BaselineType == RiderBaselineType.Valley)
      {
        res.StartSlope = StartSlope;
        res.EndSlope = EndSlope;
      }
      else
      {
        // Slopes at the new ends come from a finite difference over ±1e-8, clamped to the original
        // range. At an original end point the difference becomes one-sided: startTime equal to
        // StartPoint.X gives startLeft = StartPoint.X and startRight = StartPoint.X + 1e-8.
        double delta = 0.00000001; // if these points are becoming relevant, we have problem.

        var start = StartPoint;

        double startLeft = Math.Max(start.X, startTime - delta);
        double startRight = Math.Min(EndPoint.X, startTime + delta);
        double endLeft = Math.Max(start.X, endTime - delta);
        double endRight = Math.Min(EndPoint.X, endTime + delta);
        res.StartSlope = (SignalValue(startRight) - SignalValue(startLeft)) / (startRight - startLeft);
        res.EndSlope = (SignalValue(endRight) - SignalValue(endLeft)) / (endRight - endLeft);
      }

      return res;
    }

    //
    // Public Methods (Continued)
    //
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    public void WriteTo(ICmFormattedSerializationTarget target)
    {
      // Writes the type, then the start time, then the end time, with each slope placed right
      // after its time for Exponential only; the Y values of the end points are not written.
      target.WriteProperty(
        Resources.XML_RIDER_BASELINE_TYPE_DISPLAY_NAME,
        BaselineType.ToString());

      target.WriteProperty(
        Resources.XML_RIDER_BASELINE_START_TIME_DISPLAY_NAME,
        ChromatogramHelper.ToRetentionTimeString(target, StartPoint.X));

      if (BaselineType == RiderBaselineType.Exponential)
      {
        target.WriteProperty(
          Resources.XML_RIDER_BASELINE_START_SLOPE_DISPLAY_NAME,
          ChromatogramHelper.ToSlopeValueString(target, StartSlope));
      }

      target.WriteProperty(
        Resources.XML_RIDER_BASELINE_END_TIME_DISPLAY_NAME,
        ChromatogramHelper.ToRetentionTimeString(target, EndPoint.X));

      if (BaselineType == RiderBaselineType.Exponential)
      {
        target.WriteProperty(
          Resources.XML_RIDER_BASELINE_END_SLOPE_DISPLAY_NAME,
          ChromatogramHelper.ToSlopeValueString(target, EndSlope));
      }
    }

    /// <summary>
    /// For Exponential the check allows equality, whereas SignalValue needs strict inequality to
    /// use the curve; other types are valid whenever the type is set.
    /// </summary>
    public bool IsValid
    {
      get
      {
        if (BaselineType == RiderBaselineType.Exponential)
        {
          // roughly validate that the curvature of the baseline segment is within
          // the slopes defined by the start- and the end-point of the segment.
          var line = new DataPointLine(StartPoint, EndPoint);
          var slope = line.Slope;
          return StartSlope <= slope && slope <= EndSlope;
        }
        return BaselineType != default(RiderBaselineType);
      }
    }

    /// <summary>
    /// Adds an offset on the x-scale (Time)
    /// </summary>
    /// <param name="offset">Time offset</param>
    public void AddTimeOffset(double offset)
    {
      // Mutates this instance, and its slopes are left as they are; WithOffset is the copying
      // variant that also shifts Y.
      StartPoint = ChromatogramHelper.AddTimeOffset(StartPoint, offset);
      EndPoint = ChromatogramHelper.AddTimeOffset(EndPoint, offset);
    }

    /// <summary>
    /// An explicit implementation, reachable only through the interface; Clone and WithOffset do
    /// not copy it.
    /// </summary>
    CmExtensionDataObject ICmExtensibleDataObject.ExtensionData {get; set;}

    public RiderBaseline WithOffset(double deltaX, double deltaY)
    {
      // Moving both points by the same deltaX and deltaY keeps the chord slope, so the slopes are
      // copied unchanged. This throws when the type is default.
      return new RiderBaseline { BaselineType = BaselineType, StartPoint = new DataPoint(StartPoint.X + deltaX, StartPoint.Y + deltaY), StartSlope = StartSlope, EndPoint = new DataPoint(EndPoint.X + deltaX, EndPoint.Y + deltaY), EndSlope = EndSlope };
    }
  }
}
