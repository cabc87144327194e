using System;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation
{
    /// <summary>
    /// Interpolates a gradient of an instrument method between its start and end value along the
    /// gradient's curve: curve 5 is a straight line, curves 1 to 4 change fast at first and slowly
    /// towards the end, curves 6 to 9 slowly at first and fast towards the end (the share of the
    /// change reached at a share p of the time is p raised to 2 to the power (curve - 5) / 2).
    /// Written from its callers (020's gradient segments, 062's audit trail report).
    /// </summary>
    public class MivotorCurveInterpolation
    {
        public const double LinearCurve = 5d;
        public const double MinimumCurve = 1d;
        public const double MaximumCurve = 9d;

        /// <summary>
        /// The value at <paramref name="time"/> of a gradient from <paramref name="startValue"/> at
        /// <paramref name="startTime"/> to <paramref name="endValue"/> at <paramref name="endTime"/>;
        /// null when the time lies outside the gradient.
        /// </summary>
        /// <exception cref="ArgumentException">The curve lies outside 1 to 9, or the gradient ends
        /// before it starts.</exception>
        public double? Interpolate(double curve, double startTime, double endTime, double time, double startValue, double endValue)
        {
            if (double.IsNaN(curve) || curve < MinimumCurve || curve > MaximumCurve)
                throw new ArgumentOutOfRangeException(nameof(curve), curve, "The curve must lie between 1 and 9.");
            if (endTime < startTime)
                throw new ArgumentException("The gradient ends before it starts.", nameof(endTime));
            if (time < startTime || time > endTime)
                return null;
            if (endTime == startTime)
                return endValue;

            double share = (time - startTime) / (endTime - startTime);
            double exponent = Math.Pow(2d, (curve - LinearCurve) / 2d);
            return startValue + (endValue - startValue) * Math.Pow(share, exponent);
        }
    }
}
