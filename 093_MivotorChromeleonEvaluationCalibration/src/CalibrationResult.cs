using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;
using Mivotor.Chromeleon.Evaluation.Calibration.StandardMethods;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// The calibration of a peak identification for an injection and a channel: the points of the
    /// standards, the curve through them and what turns responses into amounts; or why there is
    /// none (<see cref="IsSuccess"/>, <see cref="ErrorMessage"/>).
    /// </summary>
    public class CalibrationResult
    {
        private static readonly IList<ICalibrationPoint> s_NoPoints = new ReadOnlyCollection<ICalibrationPoint>(new ICalibrationPoint[0]);
        private ErrorStatistics m_ErrorStatistics;

        internal CalibrationResult(IProcessingMethod method, IInjection injection, IPeakIdentification peakIdentification, IChannel channel, DateTimeOffset? dateTimeThreshold)
        {
            ProcessingMethod = method;
            Injection = injection;
            PeakIdentification = peakIdentification;
            CreationChannel = channel;
            DateTimeThreshold = dateTimeThreshold;
            DirectPoints = GroupPoints = LevelPoints = UsedPoints = s_NoPoints;
            UsedPointSet = CalibrationPointSet.Groups;
            IsSuccess = true;
        }

        public bool IsSuccess { get; private set; }

        public string ErrorMessage { get; private set; }

        public IProcessingMethod ProcessingMethod { get; private set; }

        /// <summary>
        /// The injection the calibration was made for.
        /// </summary>
        public IInjection Injection { get; private set; }

        /// <summary>
        /// The peak identification the calibration was made for.
        /// </summary>
        public IPeakIdentification PeakIdentification { get; private set; }

        /// <summary>
        /// The component whose standards give the curve (another one where the identification
        /// takes another component's calibration).
        /// </summary>
        public IComponent CalibratedComponent { get; internal set; }

        public IChannel CreationChannel { get; private set; }

        /// <summary>
        /// Standards made later than this do not take part (null: no limit).
        /// </summary>
        public DateTimeOffset? DateTimeThreshold { get; private set; }

        /// <summary>
        /// The calibration curve.
        /// </summary>
        public ModelFunction Function { get; set; }

        public StandardMethodBase StandardMethod { get; internal set; }

        public IIntegrationType IntegrationType { get; internal set; }

        public CoordinateMapping CoordinateMapping { get; internal set; }

        /// <summary>
        /// The inject volume the amounts of the standards refer to (null if not known).
        /// </summary>
        public double? ReferenceInjectVolume { get; internal set; }

        /// <summary>
        /// A point per peak of each standard.
        /// </summary>
        public IList<ICalibrationPoint> DirectPoints { get; internal set; }

        /// <summary>
        /// A point per standard injection.
        /// </summary>
        public IList<ICalibrationPoint> GroupPoints { get; internal set; }

        /// <summary>
        /// A point per concentration level.
        /// </summary>
        public IList<ICalibrationPoint> LevelPoints { get; internal set; }

        /// <summary>
        /// The points the curve was fitted through.
        /// </summary>
        public IList<ICalibrationPoint> UsedPoints { get; internal set; }

        /// <summary>
        /// The point set the used points are taken from.
        /// </summary>
        public CalibrationPointSet UsedPointSet { get; internal set; }

        /// <summary>
        /// The points of the used point set by their state.
        /// </summary>
        public CalibrationPointsByState YPoints
        {
            get { return new CalibrationPointsByState(UsedPointSet == CalibrationPointSet.Levels ? LevelPoints : UsedPointSet == CalibrationPointSet.Direct ? DirectPoints : GroupPoints); }
        }

        /// <summary>
        /// The points of the standards by their state.
        /// </summary>
        public CalibrationPointsByState OriginalPoints
        {
            get { return new CalibrationPointsByState(DirectPoints); }
        }

        /// <summary>
        /// How well the curve fits the used points.
        /// </summary>
        public ErrorStatistics UsedPointsErrorStatistics
        {
            get
            {
                if (m_ErrorStatistics == null && IsSuccess && Function != null && UsedPoints.Count > 0)
                    m_ErrorStatistics = ErrorStatistics.Compute(UsedPoints, Function);
                return m_ErrorStatistics;
            }
        }

        /// <summary>
        /// The value of the curve at <paramref name="x"/>.
        /// </summary>
        public double EvaluateY(double x)
        {
            return Function.Evaluate(x);
        }

        /// <summary>
        /// The amount (on the curve) the response gives.
        /// </summary>
        public double EvaluateAmount(double response)
        {
            return CoordinateMapping == CoordinateMapping.SwapXY ? Function.Evaluate(response) : Function.EvaluateInverse(response);
        }

        /// <summary>
        /// The response the amount (on the curve) gives.
        /// </summary>
        public double EvaluateResponse(double amount)
        {
            return CoordinateMapping == CoordinateMapping.SwapXY ? Function.EvaluateInverse(amount) : Function.Evaluate(amount);
        }

        /// <summary>
        /// The prediction limit of Y at <paramref name="x"/>.
        /// </summary>
        public double EvaluateYPredictionLimit(double x, double probability, IntervalLimit limit)
        {
            return Function.EvaluateLimit(x, IntervalType.Prediction, probability, limit);
        }

        /// <summary>
        /// The X at which the prediction limit of Y of the given side takes the value <paramref name="y"/>.
        /// </summary>
        public double EvaluateXPredictionLimit(double y, double probability, IntervalLimit limit)
        {
            if (!Function.CanEvaluateIntervalLimits)
                return double.NaN;
            return Function.Solve(x => Function.EvaluateLimit(x, IntervalType.Prediction, probability, limit), y);
        }

        /// <summary>
        /// The limit of the interval of the response at the amount.
        /// </summary>
        public double EvaluateResponseIntervalLimit(IntervalType type, double amount, double probability, IntervalLimit limit)
        {
            return CoordinateMapping == CoordinateMapping.SwapXY
                ? InverseLimit(type, amount, probability, limit)
                : Function.EvaluateLimit(amount, type, probability, limit);
        }

        /// <summary>
        /// The limit of the interval of the amount at the response.
        /// </summary>
        public double EvaluateAmountIntervalLimit(IntervalType type, double response, double probability, IntervalLimit limit)
        {
            return CoordinateMapping == CoordinateMapping.SwapXY
                ? Function.EvaluateLimit(response, type, probability, limit)
                : InverseLimit(type, response, probability, limit);
        }

        /// <summary>
        /// Whether the identification is one of the peak group the calibration evaluates: a
        /// calibrated identification of the same group.
        /// </summary>
        public bool IsInEvaluatedPeakGroup(IPeakIdentification peakIdentification)
        {
            if (peakIdentification == null)
                return false;
            if (ReferenceEquals(peakIdentification, PeakIdentification))
                return true;
            string group = PeakIdentification.Group.Value;
            return !string.IsNullOrEmpty(group)
                && string.Equals(group, peakIdentification.Group.Value, StringComparison.InvariantCultureIgnoreCase)
                && peakIdentification.CalibrationType.Mode != CalibrationComputeMode.NoCalibration;
        }

        /// <summary>
        /// The points the validation samples among the injections give on this calibration.
        /// </summary>
        public CalibrationValidation GetValidation(IEnumerable<IInjection> injections)
        {
            var points = new List<ICalibrationPoint>();
            if (IsSuccess && CalibratedComponent != null && StandardMethod != null)
            {
                foreach (var injection in injections.Where(injection => injection.Is(SampleType.Validation)))
                {
                    var source = new CalibrationSourcePoint(CalibratedComponent, injection, CreationChannel, DateTimeThreshold, StandardMethod.RequiresAssociatedIstdPeak);
                    double amount, response;
                    if (StandardMethod.TryGetPointValues(source, IntegrationType, ReferenceInjectVolume, out amount, out response))
                        points.Add(new DirectCalibrationPoint(source, CoordinateMapping, amount, response, CalibrationPointState.Enabled));
                }
            }
            return new CalibrationValidation(points);
        }

        internal void Fail(string message)
        {
            IsSuccess = false;
            ErrorMessage = message;
            Function = null;
        }

        /// <summary>
        /// Where a limit band of the curve reaches <paramref name="y"/>: the upper limit is the
        /// greater X of the two bands, the lower limit the smaller.
        /// </summary>
        private double InverseLimit(IntervalType type, double y, double probability, IntervalLimit limit)
        {
            if (!Function.CanEvaluateIntervalLimits)
                return double.NaN;
            double atLower = Function.Solve(x => Function.EvaluateLimit(x, type, probability, IntervalLimit.Lower), y);
            double atUpper = Function.Solve(x => Function.EvaluateLimit(x, type, probability, IntervalLimit.Upper), y);
            if (double.IsNaN(atLower) || double.IsNaN(atUpper))
                return double.NaN;
            return limit == IntervalLimit.Upper ? Math.Max(atLower, atUpper) : Math.Min(atLower, atUpper);
        }
    }

    /// <summary>
    /// The points of validation samples on a calibration.
    /// </summary>
    public class CalibrationValidation
    {
        internal CalibrationValidation(IList<ICalibrationPoint> points)
        {
            UsedPoints = new ReadOnlyCollection<ICalibrationPoint>(points);
        }

        public IList<ICalibrationPoint> UsedPoints { get; private set; }
    }
}
