using Mivotor.Chromeleon.InstrumentMethod.Implementation;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
  /// <summary>
  /// Class GradientSegment represents a piecewise gradient
  /// </summary>
  public class GradientSegment
  {
    #region public properties

    private double m_StartTime;

    /// <summary>
    /// The beginning time of this GradientSegment
    /// </summary>
    public double StartTime
    {
      get { return m_StartTime; }
      set { m_StartTime = value; }
    }

    private double m_StartValue;

    /// <summary>
    /// The beginning value of this GradientSegment
    /// </summary>
    public double StartValue
    {
      get { return m_StartValue; }
      set { m_StartValue = value; }
    }

    private double m_Duration;

    /// <summary>
    /// The duration of this GradientSegment
    /// </summary>
    public double Duration
    {
      get { return m_Duration; }
      set { m_Duration = value; }
    }

    /// <summary>
    /// The ending time of this GradientSegment
    /// 
    /// StartTime + Duration
    /// </summary>
    public double EndTime
    {
      // Derived rather than stored, so changing StartTime or Duration moves EndTime; for example
      // 2.0 + 3.5 gives 5.5.
      get { return this.StartTime + this.Duration; }
    }

    private double m_EndValue;

    /// <summary>
    /// The ending value of this GradientSegment
    /// </summary>
    public double EndValue
    {
      get { return m_EndValue; }
      set { m_EndValue = value; }
    }

    /// <summary>
    /// Curve defaults to 5 and the constructor leaves it unchanged.
    /// </summary>
    private double m_Curve = 5;

    /// <summary>
    /// The curve value (Quadratic Step paramater)
    /// </summary>
    public double Curve
    {
      get { return m_Curve; }
      set { m_Curve = value; }
    }
    #endregion

    #region constructors
    /// <summary>
    /// Constructs a GradientSegment
    /// </summary>
    /// <param name="startTime">startTime</param>
    /// <param name="startValue">startValue</param>
    public GradientSegment(double startTime, double startValue)
    {
      m_StartTime = startTime;
      m_Duration = 0;
      // A new segment is a point: zero duration and EndValue equal to StartValue until set.
      m_StartValue = m_EndValue = startValue;
    }
    #endregion

    #region public methods

    /// <summary>
    /// Calculates the value of this gradient for a given time.
    /// </summary>
    /// <param name="time">time</param>
    /// <returns>Interpolated value</returns>
    public double InterpolatedValue(double time)
    {
      // Equal start and end values give a flat segment, so the constant is returned without
      // interpolating; this also covers the zero-duration segment a new instance starts as.
      if (StartValue == EndValue)
        return StartValue;

      MivotorCurveInterpolation curveInterpolation = new MivotorCurveInterpolation();

      // Curve, StartTime, EndTime and the two values are passed on each call, so changes to any
      // property take effect on the next evaluation.
      return curveInterpolation.Interpolate(this.Curve, this.StartTime, this.EndTime, time, this.StartValue, this.EndValue).Value;
    }
    #endregion

    public override string ToString()
    {
      // Numbers use the current culture's format, so the decimal separator can differ between
      // machines.
      return "GradientSegment: StartTime=" + this.StartTime.ToString() + ", StartValue=" + this.StartValue.ToString() + ", Duration=" + this.Duration.ToString() + ", EndValue=" + this.EndValue.ToString() + ", Curve=" + this.Curve.ToString();
    }
  }

}
