using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Plotting.Geometry;

namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// A point of a calibration: its place on the axes of the curve, its amount and response
    /// (whatever the axes), its weight in the fit and whether it takes part in the fit.
    /// </summary>
    public interface ICalibrationPoint
    {
        Point2D Point { get; }

        double Amount { get; }

        double Response { get; }

        double Weight { get; }

        CalibrationPointState State { get; }
    }

    /// <summary>
    /// The common part of the calibration points: the amount and response on the axes the
    /// coordinate mapping gives.
    /// </summary>
    public abstract class CalibrationPoint : ICalibrationPoint
    {
        private readonly CoordinateMapping m_Mapping;

        protected CalibrationPoint(CoordinateMapping mapping, double amount, double response, CalibrationPointState state)
        {
            m_Mapping = mapping;
            Amount = amount;
            Response = response;
            State = state;
            Weight = 1.0;
        }

        public Point2D Point
        {
            get { return m_Mapping == CoordinateMapping.SwapXY ? new Point2D(Response, Amount) : new Point2D(Amount, Response); }
        }

        public double Amount { get; private set; }

        public double Response { get; private set; }

        public double Weight { get; internal set; }

        public CalibrationPointState State { get; private set; }

        public override string ToString()
        {
            return string.Format("({0}; {1}) {2}", Point.X, Point.Y, State);
        }

        internal static CalibrationPointState StateOf(IEnumerable<ICalibrationPoint> points)
        {
            return points.Any(point => point.State != CalibrationPointState.Disabled) ? CalibrationPointState.Enabled : CalibrationPointState.Disabled;
        }

        /// <summary>
        /// The points of the group that take part (all of them when none does).
        /// </summary>
        internal static IList<T> Contributing<T>(IList<T> points) where T : ICalibrationPoint
        {
            var enabled = points.Where(point => point.State != CalibrationPointState.Disabled).ToList();
            return enabled.Count > 0 ? enabled : points;
        }
    }

    /// <summary>
    /// The point of one peak of a standard injection.
    /// </summary>
    public class DirectCalibrationPoint : CalibrationPoint
    {
        internal DirectCalibrationPoint(CalibrationSourcePoint source, CoordinateMapping mapping, double amount, double response, CalibrationPointState state)
            : base(mapping, amount, response, state)
        {
            Source = source;
        }

        /// <summary>
        /// The standard injection, its peak and the amount of the component in it.
        /// </summary>
        public CalibrationSourcePoint Source { get; private set; }

        public bool IsPointOf(IInjection injection)
        {
            return injection != null && Source.Injection == injection;
        }
    }

    /// <summary>
    /// The point of one standard injection: the mean of its peaks' points.
    /// </summary>
    public class GroupCalibrationPoint : CalibrationPoint
    {
        internal GroupCalibrationPoint(IList<DirectCalibrationPoint> points, CoordinateMapping mapping)
            : base(mapping, Contributing(points).Average(p => p.Amount), Contributing(points).Average(p => p.Response), StateOf(points.Cast<ICalibrationPoint>()))
        {
            Points = new ReadOnlyCollection<DirectCalibrationPoint>(points);
        }

        public IList<DirectCalibrationPoint> Points { get; private set; }
    }

    /// <summary>
    /// The point of one concentration level: the mean of its standards' points.
    /// </summary>
    public class LevelCalibrationPoint : CalibrationPoint
    {
        internal LevelCalibrationPoint(string level, IList<ICalibrationPoint> points, CoordinateMapping mapping)
            : base(mapping, Contributing(points).Average(p => p.Amount), Contributing(points).Average(p => p.Response), StateOf(points))
        {
            Level = level;
            Points = new ReadOnlyCollection<ICalibrationPoint>(points);
        }

        /// <summary>
        /// The short name of the concentration level.
        /// </summary>
        public string Level { get; private set; }

        public IList<ICalibrationPoint> Points { get; private set; }
    }

    /// <summary>
    /// The origin, which a curve computed with the origin takes as one more point.
    /// </summary>
    public class OriginCalibrationPoint : CalibrationPoint
    {
        internal OriginCalibrationPoint(CoordinateMapping mapping)
            : base(mapping, 0.0, 0.0, CalibrationPointState.UseAlways)
        {
        }
    }

    /// <summary>
    /// The points of a point set by their state.
    /// </summary>
    public class CalibrationPointsByState
    {
        private readonly IList<ICalibrationPoint> m_Points;

        internal CalibrationPointsByState(IList<ICalibrationPoint> points)
        {
            m_Points = points;
        }

        public IList<ICalibrationPoint> this[CalibrationPointState state]
        {
            get { return m_Points.Where(point => point.State == state).ToList(); }
        }
    }
}
