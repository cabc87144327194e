/*
 * Computes calibration curves for peak identifications. The public Calibrate creates a
 * CalibrationResult and hands it to the private Calibrate, which fills it in step by step. The
 * steps set the component whose calibration applies, its integration type and standard method, the
 * coordinate mapping, the standards and the reference inject volume. Then comes either the manual
 * function, or the collected points, their weights and the fitted function. Each step reads what
 * the earlier steps stored on the result, and any reason no curve can be made is raised as a
 * CalibrationException and turned into the result's error message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;
using Mivotor.Chromeleon.Evaluation.Calibration.Properties;
using Mivotor.Chromeleon.Evaluation.Calibration.StandardMethods;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.Calibration
{
    /// <summary>
    /// The calibration engine: fits the calibration curve of a peak identification through the
    /// standards its processing method selects for an injection, as the calibration settings of the
    /// identification say (curve, weights, origin, standard method, integration type).
    /// </summary>
    public static class CalibrationHelper
    {
        /// <summary>
        /// The calibration of the peak identification for the injection and the channel.
        /// </summary>
        /// <param name="processingMethod">The processing method of the injection.</param>
        /// <param name="injection">The injection whose amounts are wanted.</param>
        /// <param name="peakIdentification">The identification whose amounts are wanted.</param>
        /// <param name="channel">The channel of the chromatograms.</param>
        /// <param name="calibrationSettings">The standards; null: those the processing method selects for the injection.</param>
        /// <param name="ignoreSingleInjectionLock">Whether standards made after the injection was locked on its own take part too.</param>
        /// <returns>The calibration; where it failed, its <see cref="CalibrationResult.ErrorMessage"/> says why.</returns>
        public static CalibrationResult Calibrate(IProcessingMethod processingMethod, IInjection injection, IPeakIdentification peakIdentification, IChannel channel, IList<ICalibrationSetting> calibrationSettings, bool ignoreSingleInjectionLock)
        {
            // Null arguments throw at once; channel and calibrationSettings may be null.
            if (processingMethod == null)
                throw new ArgumentNullException(nameof(processingMethod));
            if (injection == null)
                throw new ArgumentNullException(nameof(injection));
            if (peakIdentification == null)
                throw new ArgumentNullException(nameof(peakIdentification));
            // With ignoreSingleInjectionLock the threshold is null, so standards are not limited
            // by the time of the lock.
            var threshold = ignoreSingleInjectionLock ? null : injection.GetTimeOfSingleInjectionLockOrNull();
            var result = new CalibrationResult(processingMethod, injection, peakIdentification, channel, threshold);
            // Only CalibrationException is caught and recorded through Fail; any other exception
            // leaves this method.
            try
            {
                Calibrate(result, calibrationSettings);
            }
            catch (CalibrationException e)
            {
                result.Fail(e.Message);
            }
            return result;
        }

        /// <summary>
        /// The inject volume the amounts of the standards refer to: the fixed one of the processing
        /// method, or that of the first standard (taking part for the component, if one is given).
        /// </summary>
        public static double? GetReferenceInjectVolume(IProcessingMethod processingMethod, IList<ICalibrationSetting> calibrationSettings, IComponent component)
        {
            if (processingMethod == null)
                throw new ArgumentNullException(nameof(processingMethod));
            var interpretation = processingMethod.AmountInterpretation;
            if (interpretation == null)
                return null;
            // With a fixed volume, the method's InjectVolume is returned even when it has no
            // value, and the standards are not consulted.
            if (interpretation.ReferenceInjectVolumeType == ReferenceInjectVolumeType.UseFixedVolume)
                return interpretation.InjectVolume;
            if (calibrationSettings == null)
                return null;
            foreach (var setting in calibrationSettings)
            {
                // With a component, a standard whose condition disables it for that component in
                // any channel is passed over; without a component, every standard counts.
                if (component != null && IsDisabled(setting.Condition, component, null))
                    continue;
                // The first standard in list order whose injection has a volume wins; the result
                // is null when none has one.
                double? volume = setting.Injection.InjectVolume.Value;
                if (volume.HasValue)
                    return volume;
            }
            return null;
        }

        /// <summary>
        /// The chromatograms in which the internal standard of the standard method is looked for:
        /// that of the standard method's channel in the chromatogram's injection, or the
        /// chromatogram itself. Empty if there is no internal standard or no such chromatogram.
        /// </summary>
        public static IChromatogram[] GetChromatogramsOfInternalStandardPeak(IStandardMethod standardMethod, IChromatogram chromatogram)
        {
            if (standardMethod == null || chromatogram == null || standardMethod.AssociatedISTDComponent == null)
                return new IChromatogram[0];
            // Only a channel named in the standard method redirects the search. If the injection,
            // the channel or the chromatogram can't be found, the result is an empty array, not
            // the chromatogram that was given.
            if (standardMethod.UseChannel && !string.IsNullOrEmpty(standardMethod.Channel.Value))
            {
                var injection = chromatogram.Injection;
                var channel = injection == null ? null : ChannelHelpers.TryGetChannel(injection, standardMethod.Channel.Value);
                var istdChromatogram = channel == null ? null : injection.TryGetChromatogram(channel);
                return istdChromatogram == null ? new IChromatogram[0] : new[] { istdChromatogram };
            }
            // Otherwise the internal standard is looked for in the chromatogram itself, so the
            // array never holds more than one element.
            return new[] { chromatogram };
        }

        /// <summary>
        /// The peaks of the internal standard of the standard method, one per chromatogram it is
        /// looked for in (null where the chromatogram has none).
        /// </summary>
        public static IPeak[] GetInternalStandardPeaks(IStandardMethod standardMethod, IChromatogram chromatogram)
        {
            // The result has one entry per chromatogram, null where the chromatogram has no peak
            // list.
            return GetChromatogramsOfInternalStandardPeak(standardMethod, chromatogram)
                .Select(c => c.Peaks == null ? null : c.Peaks.GetPeakOfComponent(standardMethod.AssociatedISTDComponent))
                .ToArray();
        }

        /// <summary>
        /// The amount of a calibration point under the coordinate mapping.
        /// </summary>
        public static double GetAmount(ICalibrationPoint point, CoordinateMapping coordinateMapping)
        {
            // With SwapXY, which is set when curve fitting is inverted, the amount is read from Y;
            // otherwise it is read from X.
            return coordinateMapping == CoordinateMapping.SwapXY ? point.Point.Y : point.Point.X;
        }

        public static string ToLocalizedString(CalibrationPointState state)
        {
            switch (state)
            {
                case CalibrationPointState.Disabled:
                    return CalibrationResources.PointStateDisabled;
                case CalibrationPointState.UseAlways:
                    return CalibrationResources.PointStateUseAlways;
                // Enabled and any state not listed here share the enabled text.
                default:
                    return CalibrationResources.PointStateEnabled;
            }
        }

        private static void Calibrate(CalibrationResult result, IList<ICalibrationSetting> settings)
        {
            // Sets the result's fields in this order because later steps read earlier ones.
            // CollectPoints needs the standard method, integration type, mapping and reference
            // volume, and Fit needs the used points with their weights.
            var method = result.ProcessingMethod;
            var component = GetCalibratedComponent(result.PeakIdentification);
            var calibrationType = component.CalibrationType;
            result.CalibratedComponent = component;
            result.IntegrationType = GetIntegrationType(component);
            result.StandardMethod = GetStandardMethod(component);
            result.CoordinateMapping = method.GlobalCalibrationSettings.CurveFitting == CurveFitting.Inverted ? CoordinateMapping.SwapXY : CoordinateMapping.Normal;
            // Without given standards, the ones the processing method's calibration generates for
            // the injection are used.
            if (settings == null)
                settings = method.Calibration.GenerateCalibrationSettings(result.Injection);
            result.ReferenceInjectVolume = GetReferenceInjectVolume(method, settings, component);
            // A manual calibration takes its curve from fixed coefficients and returns before
            // points are collected, so its point lists and weights stay unset.
            if (calibrationType.Mode == CalibrationComputeMode.Manual)
            {
                result.Function = GetManualFunction(component);
                return;
            }
            // Weights are set on the collected points before fitting; standard addition mode makes
            // Fit choose its own model regardless of the curve type.
            CollectPoints(result, settings, component);
            SetWeights(result, calibrationType.Weight);
            result.Function = Fit(result, component, method.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.StandardAddition);
        }

        /// <summary>
        /// The component whose standards calibrate the identification (following the references to
        /// the calibration of other components).
        /// </summary>
        private static IComponent GetCalibratedComponent(IPeakIdentification peakIdentification)
        {
            // Only components can be calibrated; any other identification fails with its name in
            // the message.
            var component = peakIdentification as IComponent;
            if (component == null)
                throw new CalibrationException(CalibrationResources.ErrNotAComponent, peakIdentification.Name.Value);
            // Follows references to other components until it reaches one that calibrates itself,
            // and the visited set stops a cycle. Example: A refers to B and B refers to A. A and B
            // are added, and the step back to A finds it already visited, so it fails naming the
            // original identification.
            var visited = new HashSet<IComponent>();
            while (component.CalibrationType.Mode == CalibrationComputeMode.UseCalibrationOfOtherComponent)
            {
                if (!visited.Add(component))
                    throw new CalibrationException(CalibrationResources.ErrCalibrationComponentLoop, peakIdentification.Name.Value);
                var other = component.CalibrationType.CalibrationComponent;
                if (other == null)
                    throw new CalibrationException(CalibrationResources.ErrNoCalibrationComponent, component.Name.Value);
                component = other;
            }
            // The component reached must calibrate automatically or manually; any other mode
            // fails.
            var mode = component.CalibrationType.Mode;
            if (mode != CalibrationComputeMode.Automatic && mode != CalibrationComputeMode.Manual)
                throw new CalibrationException(CalibrationResources.ErrNotCalibrated, component.Name.Value);
            return component;
        }

        private static IIntegrationType GetIntegrationType(IComponent component)
        {
            var integration = component.Integration;
            switch (integration.Type)
            {
                case IntegrationType.Area:
                    return new AreaIntegrationType();
                case IntegrationType.Height:
                    return new HeightIntegrationType();
                case IntegrationType.RelativeArea:
                    // The relative types wrap the plain area or height type together with the
                    // component's integration settings.
                    return new RelativeIntegrationType(new AreaIntegrationType(), integration);
                case IntegrationType.RelativeHeight:
                    return new RelativeIntegrationType(new HeightIntegrationType(), integration);
                // CE area and collected peak area share one integration type.
                case IntegrationType.CEArea:
                case IntegrationType.CollectedPeakArea:
                    return new CEAreaIntegrationType();
                default:
                    throw new CalibrationException(CalibrationResources.ErrUnsupportedIntegration, integration.Type);
            }
        }

        private static StandardMethodBase GetStandardMethod(IComponent component)
        {
            var standardMethod = component.StandardMethod;
            // Any type other than internal counts as external. An internal method needs its
            // internal standard component, or it fails.
            if (standardMethod.MethodType != StandardMethodType.Internal)
                return new ExternalStandardMethod();
            if (standardMethod.AssociatedISTDComponent == null)
                throw new CalibrationException(CalibrationResources.ErrMissingIstdComponent, component.Name.Value);
            return new InternalStandardMethod(standardMethod.AssociatedISTDComponent);
        }

        private static ModelFunction GetManualFunction(IComponent component)
        {
            var calibrationType = component.CalibrationType;
            double?[] given = { calibrationType.ManualC0.Value, calibrationType.ManualC1.Value, calibrationType.ManualC2.Value, calibrationType.ManualC3.Value };
            // The order is the index of the last coefficient given, and any gaps before it count
            // as 0. Example: C0 = 2 and C1 = 0.5 with C2 and C3 empty give order 1 and
            // coefficients 2, 0.5. Giving only C0 yields order 0 and fails, and so does giving
            // none.
            int order = Array.FindLastIndex(given, c => c.HasValue);
            if (order < 1)
                throw new CalibrationException(CalibrationResources.ErrNoManualCoefficients, component.Name.Value);
            var function = LinearModelFunction.FromCoefficients(given.Take(order + 1).Select(c => c ?? 0.0).ToArray(), calibrationType.BaseFunction);
            function.MinimumX = 0.0;
            function.MaximumX = 1.0;
            return function;
        }

        /// <summary>
        /// The points of the standards: one per standard with a peak and an amount (left out of the
        /// fit where its calibration condition says so), one per standard injection, one per level.
        /// </summary>
        private static void CollectPoints(CalibrationResult result, IList<ICalibrationSetting> settings, IComponent component)
        {
            var mapping = result.CoordinateMapping;
            // Without a creation channel the channel name is null, and IsDisabled then treats a
            // restriction for any channel as matching.
            string channelName = result.CreationChannel == null ? null : result.CreationChannel.ChannelName;
            var direct = new List<DirectCalibrationPoint>();
            foreach (var setting in settings)
            {
                // Each standard gets a source point tied to the component, the creation channel
                // and the lock threshold.
                var source = new CalibrationSourcePoint(component, setting.Injection, result.CreationChannel, result.DateTimeThreshold, result.StandardMethod.RequiresAssociatedIstdPeak);
                double amount, response;
                // A standard whose amount and response the standard method can't obtain yields no
                // point at all, not even a disabled one.
                if (!result.StandardMethod.TryGetPointValues(source, result.IntegrationType, result.ReferenceInjectVolume, out amount, out response))
                    continue;
                // Disabled points stay in the point lists but are left out of the used points
                // below.
                var state = IsDisabled(setting.Condition, component, channelName) ? CalibrationPointState.Disabled : CalibrationPointState.Enabled;
                direct.Add(new DirectCalibrationPoint(source, mapping, amount, response, state));
            }
            // The direct points of one injection form a group, and groups keep the order in which
            // their injections first appear.
            var groups = direct.GroupBy(point => point.Source.Injection)
                .Select(points => new GroupCalibrationPoint(points.ToList(), mapping)).ToList();
            // Groups whose injections share a concentration level form a level, with levels
            // compared ignoring case in the current culture. Injections without a level all fall
            // into one level keyed by the empty string. Points[0] always exists, because every
            // group holds at least one point.
            var levels = groups.GroupBy(point => point.Points[0].Source.Injection.ConcentrationLevel.Value ?? string.Empty, StringComparer.CurrentCultureIgnoreCase)
                .Select(points => new LevelCalibrationPoint(points.Key, points.Cast<ICalibrationPoint>().ToList(), mapping)).ToList();
            result.DirectPoints = direct.Cast<ICalibrationPoint>().ToList();
            result.GroupPoints = groups.Cast<ICalibrationPoint>().ToList();
            result.LevelPoints = levels.Cast<ICalibrationPoint>().ToList();
            // When all response values are averaged, the levels are fitted; otherwise the groups
            // are fitted, one per injection.
            result.UsedPointSet = component.CalibrationType.AverageAllResponseValues ? CalibrationPointSet.Levels : CalibrationPointSet.Groups;
            // Points in any state except Disabled are used, including UseAlways.
            var used = (result.UsedPointSet == CalibrationPointSet.Levels ? result.LevelPoints : result.GroupPoints)
                .Where(point => point.State != CalibrationPointState.Disabled).ToList();
            // The origin point is added only to the used points, not to any of the listed point
            // sets.
            if (component.CalibrationType.ZeroType == CalibrationZeroType.ComputeWithOrigin)
                used.Add(new OriginCalibrationPoint(mapping));
            result.UsedPoints = used;
        }

        /// <summary>
        /// Whether a calibration condition leaves a standard out of the calibration of the component
        /// in the channel (any channel where none is given).
        /// </summary>
        private static bool IsDisabled(ICalibrationCondition condition, IComponent component, string channelName)
        {
            // A missing or enabled condition keeps the standard, and Disable removes it for every
            // component. Any other state disables only the listed pairs of component and channel.
            if (condition == null || condition.State == CalibrationConditionState.Enabled)
                return false;
            if (condition.State == CalibrationConditionState.Disable)
                return true;
            foreach (var restriction in condition.DisabledChannelsPerComponent)
            {
                // Components are matched by CopiedId, not by reference. Example: a restriction for
                // this component that lists channel UV_1 disables it when channelName is uv_1,
                // since names are compared ignoring case, and also when channelName is null.
                bool ofComponent = restriction.Key.AllComponents || (restriction.Key.Component != null && restriction.Key.Component.CopiedId == component.CopiedId);
                bool ofChannel = channelName == null || restriction.Value.AllChannels
                    || restriction.Value.ChannelList.Any(name => string.Equals(name, channelName, StringComparison.OrdinalIgnoreCase));
                if (ofComponent && ofChannel)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The weights of all points as the calibration's weighting says, scaled so that the used
        /// points have a mean weight of 1. A point whose weight is infinite (amount or response 0)
        /// gets the greatest finite weight.
        /// </summary>
        private static void SetWeights(CalibrationResult result, CalibrationWeight weighting)
        {
            // All point lists are merged with Distinct, because the used points are drawn from the
            // group or level lists plus the origin point. This weights each point once; the
            // dictionary below would throw on a repeated key. Every point must be a
            // CalibrationPoint for the cast to succeed.
            var all = result.DirectPoints.Concat(result.GroupPoints).Concat(result.LevelPoints).Concat(result.UsedPoints).Distinct().Cast<CalibrationPoint>().ToList();
            var raw = all.ToDictionary(point => point, point => RawWeight(weighting, point));
            // Infinite and NaN weights are replaced by the greatest finite weight, or by 1 when no
            // weight is finite.
            var finite = raw.Values.Where(w => !double.IsInfinity(w) && !double.IsNaN(w)).ToList();
            double greatest = finite.Count > 0 ? finite.Max() : 1.0;
            Func<CalibrationPoint, double> weightOf = point => double.IsInfinity(raw[point]) || double.IsNaN(raw[point]) ? greatest : raw[point];
            double sum = result.UsedPoints.Cast<CalibrationPoint>().Sum(weightOf);
            // Scaling makes the used points' weights sum to their count. Example: weighting by
            // amount with used amounts 1, 2 and 4 gives raw weights 1, 0.5 and 0.25, which sum to
            // 1.75. The scale is 3 / 1.75, giving weights of about 1.71, 0.86 and 0.43. A sum of
            // zero, as when there are no used points, leaves the scale at 1.
            double scale = sum > 0 ? result.UsedPoints.Count / sum : 1.0;
            foreach (var point in all)
                point.Weight = weightOf(point) * scale;
        }

        /// <summary>
        /// Unweighted settings give 1. The others give the reciprocal of the amount or response, or
        /// of its square, so an amount or response of 0 gives infinity.
        /// </summary>
        private static double RawWeight(CalibrationWeight weighting, ICalibrationPoint point)
        {
            switch (weighting)
            {
                case CalibrationWeight.UnknownEnumValue:
                case CalibrationWeight.NoWeight:
                    return 1.0;
                case CalibrationWeight.Amount:
                    return 1.0 / Math.Abs(point.Amount);
                case CalibrationWeight.AmountQuadratic:
                    return 1.0 / (point.Amount * point.Amount);
                case CalibrationWeight.Response:
                    return 1.0 / Math.Abs(point.Response);
                case CalibrationWeight.ResponseQuadratic:
                    return 1.0 / (point.Response * point.Response);
                default:
                    throw new CalibrationException(CalibrationResources.ErrUnsupportedWeight, weighting);
            }
        }

        /// <summary>
        /// The curve through the used points.
        /// </summary>
        private static ModelFunction Fit(CalibrationResult result, IComponent component, bool standardAddition)
        {
            var calibrationType = component.CalibrationType;
            var used = result.UsedPoints;
            int needed;
            Func<ModelFunction> fit;
            if (standardAddition)
            {
                // Standard addition ignores the curve type and needs two distinct X values.
                needed = 2;
                fit = () => StandardAdditionModelFunction.Fit(used);
            }
            else
            {
                switch (calibrationType.CurveFitType)
                {
                    case CurveFitType.Linear:
                    case CurveFitType.Quadratic:
                    case CurveFitType.Cubic:
                    case CurveFitType.Polynomial:
                        // Polynomial takes its order from the settings, or 1 when that is empty.
                        // For the named curves the order is the enum's distance from Linear plus
                        // one, which gives 1, 2 and 3 only while Quadratic and Cubic directly
                        // follow Linear.
                        int order = calibrationType.CurveFitType == CurveFitType.Polynomial ? (int)(calibrationType.PolynomOrder.Value ?? 1)
                            : (int)calibrationType.CurveFitType - (int)CurveFitType.Linear + 1;
                        bool hasOffset = calibrationType.ZeroType != CalibrationZeroType.ForceThroughOrigin;
                        // Forcing the curve through the origin drops the offset term, so one fewer
                        // distinct point is needed. Example: a quadratic needs 3 with an offset
                        // and 2 through the origin.
                        needed = hasOffset ? order + 1 : order;
                        // The first used point whose Y value lies outside the base function's
                        // domain, so that the base gives NaN, aborts the calibration.
                        foreach (var point in used.Where(p => double.IsNaN(PolynomialModelFunction.Base(calibrationType.BaseFunction, p.Point.Y))))
                            throw new CalibrationException(CalibrationResources.ErrBaseFunctionDomain, calibrationType.BaseFunction, point.Point.Y);
                        // The fit is deferred so that the point count below is checked before any
                        // fitting runs.
                        fit = () => LinearModelFunction.Fit(used, order, hasOffset, calibrationType.BaseFunction);
                        break;
                    case CurveFitType.AverageCalibrationFactor:
                        needed = 1;
                        fit = () => AverageCalibrationFunction.Fit(used);
                        break;
                    case CurveFitType.Power:
                        needed = 2;
                        fit = () => PowerModelFunction.Fit(used);
                        break;
                    case CurveFitType.PointToPoint:
                        needed = 2;
                        fit = () => PointToPointModelFunction.Fit(used);
                        break;
                    default:
                        throw new CalibrationException(CalibrationResources.ErrUnsupportedCurve, calibrationType.CurveFitType);
                }
            }
            // Only distinct X values count, so replicate standards at one X add nothing; an added
            // origin point counts like any other point.
            int available = used.Select(point => point.Point.X).Distinct().Count();
            if (available < needed)
            {
                string curve = standardAddition ? CalibrationResources.CurveStandardAddition : calibrationType.CurveFitType.ToString();
                throw new CalibrationException(CalibrationResources.ErrTooFewStandards, curve, component.Name.Value, needed, available);
            }
            // A fit that yields no function is reported as failed.
            var function = fit();
            if (function == null)
                throw new CalibrationException(CalibrationResources.ErrFitFailed, component.Name.Value);
            // At least one used point exists here because the count check passed, so Min and Max
            // never run on an empty list. The function keeps the X range of the used points.
            function.MinimumX = used.Min(point => point.Point.X);
            function.MaximumX = used.Max(point => point.Point.X);
            return function;
        }

        /// <summary>
        /// Why a calibration gives no curve.
        /// </summary>
        private sealed class CalibrationException : Exception
        {
            /// <summary>
            /// Formats the resource text with the arguments in the current culture; this message
            /// becomes the result's error message.
            /// </summary>
            public CalibrationException(string format, params object[] arguments)
                : base(string.Format(CultureInfo.CurrentCulture, format, arguments))
            {
            }
        }
    }
}
