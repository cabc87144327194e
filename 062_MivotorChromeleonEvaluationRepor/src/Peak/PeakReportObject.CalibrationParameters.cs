/*
 * Answers peak report variables that read the peak's calibration: polynomial coefficients, values
 * of a chosen calibration point, point weights, interval limits around an amount, and error
 * statistics, plus the peak's UV, fluorescence and apex spectra. Most calibration readers start
 * from GetCalibration or GetCalibrationIfNotFromOtherComponent and pass lookup errors back as
 * error ReportValues, while some helpers throw FormulaEvaluationException instead. Point selection
 * maps the first argument to a mode string in GetCalibrationPointMode. GetCalibrationPoint then
 * either hands the current injection to a selector or scans the used points. Interval limits take
 * an evaluation amount from the first argument and a confidence level from the second argument or
 * the component's limits, and keep the limit only if it lies on the expected side of that amount.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    using Calibration;
    using Calibration.ModelFunctions;
    using Chromatogram;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.Utilities.Memoization;
    using Spectrum;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Utilities;

    /// <summary>
    /// Report parameter category for peaks
    /// </summary>
    public partial class PeakReportObject : ReportObjectBase
    {
        #region Calibration params

        /// <summary>
        /// Returns the coefficient of a linear calibration for the indicated index.
        /// </summary>
        /// <exception cref="FormulaEvaluationException">Indicates that either the linear calibration is not available or the index is invalid.</exception>
        /// <param name="calibration">Calibration result. Must supply a linear model function.</param>
        /// <param name="index">Index of the coefficient</param>
        /// <param name="indexIsPolynomOrder">Indicates whether the given index is the polynom order instead of the c0 corrected index.</param>
        /// <returns>The coefficient.</returns>
        private double GetCoefficientOfLinearCalibration(Calibration.CalibrationResult calibration, int index, bool indexIsPolynomOrder)
        {
            // A null calibration and an unsuccessful one both end in the same exception below;
            // only a successful result reaches its model function.
            if ((calibration != null) && calibration.IsSuccess)
            {
                // If the model function is neither linear nor standard-addition, coef keeps this
                // 0.0 and is returned as a value, not as an error.
                var coef = 0.0;

                LinearModelFunction linearFunction;
                StandardAdditionModelFunction extrapolationFunction;

                // Both supported model kinds offer the same two index schemes, and
                // indexIsPolynomOrder picks the scheme in each branch alike.
                if ((linearFunction = calibration.Function as LinearModelFunction) != null)
                {
                    if (indexIsPolynomOrder)
                        coef = linearFunction.GetCoefficientOfPolynomialTerm(index);
                    else
                        coef = linearFunction.GetCoefficientOfC0CorrectedIndex(index);
                }
                else if ((extrapolationFunction = calibration.Function as StandardAdditionModelFunction) != null)
                {
                    if (indexIsPolynomOrder)
                        coef = extrapolationFunction.GetCoefficientOfPolynomialTerm(index);
                    else
                        coef = extrapolationFunction.GetCoefficientOfC0CorrectedIndex(index);
                }

                return coef;
            }

            throw new FormulaEvaluationException(PeakVariableResources.ERR_CALIBRATION_NOT_AVAILABLE);
        }

        /// <summary>
        /// Returns the coefficient of a linear calibration for the indicated index.
        /// </summary>
        /// <param name="index">Index of the coefficient</param>
        /// <param name="indexIsPolynomOrder">Indicates whether the given index is the polynom order instead of the c0 corrected index.</param>
        /// <returns>The coefficient.</returns>
        private Errorable<double> GetCoefficientOfLinearCalibration(int index, bool indexIsPolynomOrder)
        {
            // Only a failed calibration lookup becomes an error value here; an exception thrown by
            // the overload for an unsuccessful calibration is not caught and propagates to the
            // caller.
            var calibrationResult = GetCalibration();
            if (calibrationResult.HasError)
                return new Errorable<double>(calibrationResult.Error);

            return new Errorable<double>(GetCoefficientOfLinearCalibration(calibrationResult.Value, index, indexIsPolynomOrder));
        }

        /// <summary>
        /// Determines the <see cref="ConfidenceLimit.LowerLimitAlpha"/> or <see cref="ConfidenceLimit.UpperLimitAlpha"/> of the given <paramref name="arg"/>
        /// and returns the corresponding probability.
        /// </summary>
        /// <param name="choices">Type containing <see cref="ChoiceAttribute"/>s</param>
        /// <param name="arg">Value to convert. If it is specified as AUTO the lowerConfidenceLimit is used.</param>
        /// <returns>The probability of the given <paramref name="arg"/>.</returns>
        /// <exception cref="FormulaEvaluationException">If the <paramref name="arg"/> value cannot be converted to probability</exception>
        private static double GetIntervalLimitAlpha(Type choices, ReportValue arg)
        {
            // The tag of the choice whose text matches the argument string is unboxed straight to
            // double, so the choice type's tags must be boxed doubles or the cast throws
            // InvalidCastException.
            var tag = Mivotor.Common.ReportFormula.Categories.ChoiceHelper.GetTagObject(choices, arg.StringValue);

            if (tag == null)
                throw ReportUtilities.InvalidParameterValueException(arg.StringValue);

            return (double)tag;
        }

        /// <summary>
        /// Gets either a <paramref name="calibrationPoint"/> the peak is associated to or an error.
        /// </summary>
        /// <param name="result">The calibration result containing the <paramref name="calibrationPoint"/>.</param>
        /// <param name="injection">The injection to get the <paramref name="calibrationPoint"/> for.</param>
        /// <returns>Either a <paramref name="calibrationPoint"/> or an error if the peak is not associated to <paramref name="calibrationPoint"/>.</returns>
        private static Errorable<ICalibrationPoint> GetDirectCalibrationPointOfInjection(CalibrationResult result, Data.IInjection injection)
        {
            // The first DirectCalibrationPoint that reports it belongs to the injection wins;
            // entries of other point types are skipped.
            foreach (var point in result.DirectPoints)
            {
                if (point is DirectCalibrationPoint directPoint && directPoint.IsPointOf(injection))
                    return new Errorable<ICalibrationPoint>(directPoint);
            }

            return Errorable<ICalibrationPoint>.CreateError(PeakVariableResources.ERR_MISSING_CALIBRATION_POINT);
        }

        /// <summary>
        /// Gets either a group calibration point or an error for the given injection.
        /// </summary>
        /// <param name="result">The calibration result containing the <paramref name="injection"/>.</param>
        /// <param name="injection">The injection to get the <paramref name="calibrationPoint"/> for.</param>
        /// <returns>Either a group calibration point or an error if the peak is not associated to a group calibration point or no group calibration point exists.</returns>
        private static Errorable<ICalibrationPoint> GetGroupCalibrationPointOfInjection(CalibrationResult result, Data.IInjection injection)
        {
            // A group point is found in two steps: first the injection's direct point, then the
            // first group whose Points contain it. A missing direct point and a direct point in no
            // group give the same missing-point error.
            var directPoint = GetDirectCalibrationPointOfInjection(result, injection);
            if (!directPoint.HasError && directPoint.Value is DirectCalibrationPoint point)
            {
                foreach (GroupCalibrationPoint g in result.GroupPoints)
                {
                    if (g.Points.Contains(point))
                        return new Errorable<ICalibrationPoint>(g);
                }
            }

            return Errorable<ICalibrationPoint>.CreateError(PeakVariableResources.ERR_MISSING_CALIBRATION_POINT);
        }

        /// <summary>
        /// Returns the point's weight scaled by Count divided by SumOfWeights of the used points.
        /// For example, if Count is 3 and SumOfWeights is 4, the factor is 0.75, so a point of
        /// weight 2 gets 1.5.
        /// </summary>
        private double ComputeCalibrationPointWeight(Calibration.CalibrationResult result, ICalibrationPoint point)
        {
            var pointSetStatistics = PointStatistics.Analyze(result.UsedPoints, false);
            // Each point gets the weight specified by IntegratedPeak.Weight
            // divided by the sum of all weights of points belonging to this
            // collection of points (result.UsedPoints)
            var totalWeight = pointSetStatistics.Count / pointSetStatistics.SumOfWeights;
            var weight = point.Weight;

            // With level point sets, the point's own weight is replaced by its level's weight,
            // split evenly among that level's points. A level of weight 1 with 4 points gives 0.25
            // before scaling. The point must belong to one of result.LevelPoints.
            if (result.UsedPointSet == CalibrationPointSet.Level)
            {
                var levelPoint = (LevelCalibrationPoint)result.LevelPoints.FirstOrDefault(l => ((LevelCalibrationPoint)l).Points.Contains(point));
                weight = levelPoint.Weight / levelPoint.Points.Count;
            }
            return totalWeight * weight;
        }

        private Errorable<Calibration.CalibrationResult> GetCalibrationIfNotFromOtherComponent(IReportVariableArguments arguments)
        {
            // In current calibration mode, check that the peak is associated to a calibration point or
            // belongs to a calibration component directly.
            if (IsCurrentCalibrationMode(arguments))
            {
                // These checks run only in current mode, that is with no argument or "current".
                // The peak must be identified, and a component that uses another component's
                // calibration is answered with the missing-point error.
                var id = PeakIdentification;

                if (id == null)
                    return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);

                if (id.CalibrationType.Mode == Data.CalibrationComputeMode.UseCalibrationOfOtherComponent)
                    return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_MISSING_CALIBRATION_POINT);
            }

            // Numeric and min/max modes skip the identification checks and go straight to the
            // calibration.
            return GetCalibration();
        }

        /// <summary>
        /// A value of a point of the calibration (the point of the current injection, of the points the
        /// calibration uses by number, or the one with the smallest or largest amount or response).
        /// </summary>
        private ReportValue ComputeGroupCalibrationPointVariable(IReportVariableArguments arguments, Func<CalibrationResult, ICalibrationPoint, ReportValue> compute)
        {
            var calibration = GetCalibrationIfNotFromOtherComponent(arguments);
            if (calibration.HasError)
                return new ReportValue(calibration.Error);

            var result = calibration.Value;
            // By default the injection's direct point is selected. With a groups point set, the
            // group that contains that direct point is selected instead.
            Func<CalibrationResult, Data.IInjection, Errorable<ICalibrationPoint>> selector = GetDirectCalibrationPointOfInjection;
            if (result.UsedPointSet == CalibrationPointSet.Groups)
                selector = GetGroupCalibrationPointOfInjection;

            var point = GetCalibrationPoint(result, arguments, result.UsedPoints, selector);
            if (point.HasError)
                return new ReportValue(point.Error);
            // GetCalibrationPoint returns an Errorable with neither value nor error when no point
            // qualifies, e.g. when every used point has zero weight in a min/max mode. That case
            // becomes the missing-point error here.
            if (!point.HasValue)
                return ReportUtilities.Error(PeakVariableResources.ERR_MISSING_CALIBRATION_POINT);
            return compute(result, point.Value);
        }

        private static bool IsCurrentCalibrationMode(IReportVariableArguments arguments)
        {
            // No arguments means current mode, matching the default of GetCalibrationPointMode.
            if (arguments.Count == 0)
                return true;

            var arg = arguments[0];

            // The match is case-insensitive, so "Current" also counts. A numeric first argument or
            // any other string is not current mode.
            return (arg.IsString && arg.StringValue.Equals("current", StringComparison.OrdinalIgnoreCase));
        }

        private static string GetCalibrationPointMode(IReportVariableArguments arguments)
        {
            if (arguments.Count == 0)
                return "current";

            var arg = arguments[0];

            // Any numeric argument maps to "number". Strings are lowercased invariantly, so "MaxY"
            // reaches the "maxy" case.
            return arg.IsNumeric ? "number" : arg.StringValue.ToLowerInvariant();
        }

        private Errorable<T> GetCalibrationPoint<T>(CalibrationResult result, IReportVariableArguments arguments, IList<ICalibrationPoint> points, Func<CalibrationResult, Data.IInjection, Errorable<T>> selector) where T : class, ICalibrationPoint
        {
            var mode = GetCalibrationPointMode(arguments);

            T resultPoint = null;

            switch (mode)
            {
                case "current":
                    // The selector's Errorable is returned as it comes, error included, and skips
                    // the null check below.
                    return selector(result, CurrentInjection);
                case "minx":
                    // Max modes negate the selected value so that one minimum search serves both
                    // directions. For amounts 2, 5 and 9 the negated values are -2, -5 and -9, and
                    // -9 picks the point with amount 9. The as-cast yields null for points that
                    // are not T, which ends as "no point found".
                    resultPoint = ValidCalibrationPointWithMinValue(points, l => l.Amount) as T;
                    break;
                case "maxx":
                    resultPoint = ValidCalibrationPointWithMinValue(points, l => -l.Amount) as T;
                    break;
                case "miny":
                    resultPoint = ValidCalibrationPointWithMinValue(points, l => l.Response) as T;
                    break;
                case "maxy":
                    resultPoint = ValidCalibrationPointWithMinValue(points, l => -l.Response) as T;
                    break;
                case "number":
                    // The argument is 1-based and truncated by the cast: 1 selects points[0], and
                    // 2.7 becomes 2 and selects points[1]. An out-of-range error reports 1 + i,
                    // the truncated argument, so 0 reports 0.
                    var i = (int)arguments[0].NumericValue - 1;
                    if (i >= 0 && i < points.Count)
                        resultPoint = points[i] as T;
                    else
                        return new Errorable<T>(ReportUtilities.InvalidParameterValueException(1 + i));
                    break;
                default:
                    return new Errorable<T>(ReportUtilities.InvalidParameterValueException(mode));
            }

            // A null from any search or cast means no point was found, which the empty Errorable
            // signals apart from a real error.
            if (resultPoint != null)
                return new Errorable<T>(resultPoint);

            // no point found
            return new Errorable<T>();
        }

        /// <summary>
        /// Both outputs start as null and stay null unless the chosen mode sets them. Only
        /// "computed" also sets a response, and GetIntervalLimit treats a null amount as not
        /// computable.
        /// </summary>
        private void GetIntervalLimitEvaluationPoint(CalibrationResult result, ReportValue arg, out double? amount, out double? response)
        {
            amount = null;
            response = null;

            if (arg.IsNumeric)
            {
                // A numeric argument is used as the amount directly and may be negative; the
                // negative check in GetIntervalLimit applies only to "computed".
                amount = arg.NumericValue;
            }
            else
            {
                var str = ReportUtilities.GetStringEnumArgument(arg);

                switch (str)
                {
                    case "smallest":
                        // "smallest" and "greatest" consider only level points with positive
                        // weight and take each amount through the coordinate mapping. If no level
                        // point qualifies, the amount stays null.
                        var min = double.PositiveInfinity;
                        foreach (var p in result.LevelPoints)
                        {
                            if (p.Weight > 0)
                            {
                                var amt = CalibrationHelper.GetAmount(p, result.CoordinateMapping);

                                if (amt < min)
                                {
                                    min = amt;
                                    amount = min;
                                }
                            }
                        }
                        break;
                    case "greatest":
                        var max = double.NegativeInfinity;
                        foreach (var p in result.LevelPoints)
                        {
                            if (p.Weight > 0)
                            {
                                var amt = CalibrationHelper.GetAmount(p, result.CoordinateMapping);

                                if (amt > max)
                                {
                                    max = amt;
                                    amount = max;
                                }
                            }
                        }
                        break;
                    case "average":
                        // "average" takes the mean of the level points from PointStatistics: MeanX
                        // under AreaTransform and MeanY for any other mapping.
                        var statistics = PointStatistics.Analyze(result.LevelPoints, true);
                        if (result.CoordinateMapping == CoordinateMapping.AreaTransform)
                            amount = statistics.MeanX;
                        else
                            amount = statistics.MeanY;
                        break;
                    case "reference":
                        var inj = CurrentInjection;
                        // "reference" is allowed only for Standard and Validation injections, and
                        // the enums are compared through their integer values. The error message
                        // names the Standard sample type through its description.
                        if ((int)inj.Type != (int)Data.SampleType.Standard && (int)inj.Type != (int)Data.SampleType.Validation)
                        {
                            var msg = string.Format(CultureInfo.CurrentCulture, PeakVariableResources.ERR_ONLY_FOR_CALIBRATION_STANDARD_OR_VALIDATION, Mivotor.Common.Utilities.EnumHelper.GetEnumDescription(Data.SampleType.Standard));
                            throw new FormulaEvaluationException(msg);
                        }
                        // The concentration is looked up by the injection's concentration level
                        // short name among the assigned component's values. The value must be an
                        // INumericValue or the cast throws.
                        var concentration = (Common.DataTypes.INumericValue)Peak.AssignedComponent.ConcentrationValues.GetByShortName((string)inj.ConcentrationLevel).Value;
                        amount = concentration.Value;
                        break;
                    case "computed":
                        // "computed" rebuilds a source point for the current injection from the
                        // calibration's component, channel, date threshold and ISTD requirement.
                        // From it come the amount through the standard method and the response
                        // through the integration type. The response is kept so GetIntervalLimit
                        // can use it instead of evaluating the curve at the amount.
                        var evalPoint = new CalibrationSourcePoint(result.CalibratedComponent, CurrentInjection, result.CreationChannel, result.DateTimeThreshold, result.StandardMethod.RequiresAssociatedIstdPeak);
                        amount = result.StandardMethod.GetAmount(result, evalPoint.Peak);
                        response = result.IntegrationType.GetResponse(evalPoint.Peak);
                        break;
                    default:
                        throw ReportUtilities.InvalidParameterValueException(arg.StringValue);
                }
            }
        }

        /// <summary>
        /// Every call gives the same result, whatever the peak.
        /// </summary>
        private bool HasAvgBaseline()
        {
            // returned value has little meaning since Baseline contains several different values.
            return false;
        }

        /// <summary>
        /// The first argument, the evaluation point, is required. An optional second argument names
        /// a probability choice or AUTO.
        /// </summary>
        private ReportValue GetIntervalLimit(IReportVariableArguments arguments, IntervalType intervalType, IntervalLimit bound)
        {
            if (arguments.Count == 0)
                return InvalidParameterCountError(1);

            var resultResult = GetCalibration();
            if (resultResult.HasError)
                return resultResult.ToReportValue();

            var result = resultResult.Value;

            if (!result.IsSuccess)
                return new ReportValue(new FormulaEvaluationException(PeakVariableResources.ERR_CALIBRATION_NOT_AVAILABLE));

            // A function that cannot evaluate interval limits and an evaluation point left null
            // both fall through to the final cannot-compute error.
            if (result.Function.CanEvaluateIntervalLimits)
            {
                double? evalPoint;
                double? responsePoint;
                var arg = arguments[0];
                GetIntervalLimitEvaluationPoint(result, arg, out evalPoint, out responsePoint);

                if (evalPoint.HasValue)
                {
                    // A negative amount from "computed" is rejected before any limit is evaluated;
                    // the argument is compared in upper case.
                    if (evalPoint.Value < 0 && arg.IsString && arg.StringValue.ToUpper().Equals("COMPUTED"))
                    {
                        var errorMsg = string.Format(PeakVariableResources.ERR_LIMIT_NOT_PLAUSIBLE_BECAUSE_OF_NEGATIVE_AMOUNT, evalPoint.Value);
                        return new ReportValue(new FormulaEvaluationException(errorMsg));
                    }

                    double confidenceLimit = 0;

                    // A missing second argument or AUTO uses the component's drawing limits. These
                    // are percentages and are divided by 100 below, so 95 becomes 0.95.
                    if (arguments.Count > 1 && !string.Equals("AUTO", arguments[1].StringValue.ToUpper()))
                    {
                        // confidenceLimit is the probability value from the combobox
                        confidenceLimit = GetIntervalLimitAlpha(typeof(ProbabilityLevelSingleSided), arguments[1]);
                    }
                    else
                    {
                        // use the drawing limit from "Limits" tab
                        if (bound == IntervalLimit.UpperLimit)
                            confidenceLimit = Peak.AssignedComponent.UpperConfidenceLimit.Value.Value;
                        else
                            confidenceLimit = Peak.AssignedComponent.LowerConfidenceLimit.Value.Value;
                        // divided by 100 becaue Chromeleon Argument list:%Rec expects a value between 0 and 1 
                        // and Peak Parameter doc say "a value between 0 and 1 is specified"
                        confidenceLimit /= 100;
                    }

                    double point = 0;
                    // Under AreaTransform the limit is found on the response axis at the amount
                    // and then converted to an amount. For other mappings the response at the
                    // point, or the stored computed response, is found first and the amount limit
                    // is evaluated there.
                    if (result.CoordinateMapping == CoordinateMapping.AreaTransform)
                    {
                        var responsePt = result.EvaluateResponseIntervalLimit(intervalType, evalPoint.Value, confidenceLimit, bound);
                        point = result.EvaluateAmount(responsePt);
                    }
                    else
                    {
                        var evaluationPt = responsePoint ?? result.EvaluateResponse(evalPoint.Value);
                        point = result.EvaluateAmountIntervalLimit(intervalType, evaluationPt, confidenceLimit, bound);
                    }

                    // An upper limit must not fall below the evaluation point and a lower limit
                    // must not rise above it. With an amount of 10, an upper limit of 12 is
                    // returned, while 9 gives the not-plausible error naming both numbers.
                    if ((point >= evalPoint && bound == IntervalLimit.UpperLimit) || (point <= evalPoint && bound == IntervalLimit.LowerLimit))
                        return new ReportValue(point);
                    else
                    {
                        var errorMsg = string.Format(PeakVariableResources.ERR_NOT_PLAUSIBLE_LIMIT, point, evalPoint.Value);
                        return new ReportValue(new FormulaEvaluationException(errorMsg));
                    }
                }
            }

            return new ReportValue(new FormulaEvaluationException(PeakVariableResources.ERR_CANT_COMPUTE_INTERVAL_LIMIT));
        }

        #endregion

        /// <summary>
        /// Lookup errors pass through, an unsuccessful calibration gives the not-available error,
        /// and only a successful one yields the statistics of its used points.
        /// </summary>
        private static Errorable<ErrorStatistics> GetErrorStatistics(Errorable<CalibrationResult> result)
        {
            if (result.HasError)
                return new Errorable<ErrorStatistics>(result.Error);
            else if (result.Value.IsSuccess)
                return new Errorable<ErrorStatistics>(result.Value.UsedPointsErrorStatistics);
            else
                return Errorable<ErrorStatistics>.CreateError(PeakVariableResources.ERR_CALIBRATION_NOT_AVAILABLE);
        }

        private static double GetReferenceSpectrumMatch(Data.IPeak peak)
        {
            // The apex spectrum is computed once per peak through EvaluationCache, the same cache
            // entry GetCm6Spectrum reads. Checks run in order: apex spectrum, assigned component,
            // then reference spectrum.
            var apexSpectrum = EvaluationCache.Get(peak, ComputePeakSpectrumAtApex);
            if (apexSpectrum == null)
                throw new FormulaEvaluationException(PeakVariableResources.ERR_MISSING_PEAK_APEX_SPECTRUM);

            var peakId = peak.AssignedComponent;
            if (peakId == null)
                throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_COMPONENT);

            var rs = peakId.ReferenceSpectrumSettings.ReferenceSpectrum;
            var cnd = peakId.ReferenceSpectrumSettings.SpectraMatchConditions;

            if (rs == null)
            {
                var msg = string.Format(PeakVariableResources.ERR_MISSING_REFERENCE_SPECTRUM, peakId.Name);
                throw new FormulaEvaluationException(msg);
            }

            // peakShift starts at 1.0 and is passed by reference, but the value written back is
            // not used.
            var peakShift = 1.0;
            return Evaluation.Spectrum.CompareSpectra.ComputeSpectraMatchFactor(apexSpectrum, rs, cnd, ref peakShift);
        }

        /// <summary>
        /// Returns the positive-weight point with the smallest selected value, or null for an empty
        /// list or no positive weights. The strict comparison keeps the earliest point on ties.
        /// Because the search starts at double.MaxValue, a point whose value is MaxValue, infinity
        /// or NaN is never chosen.
        /// </summary>
        private static Calibration.ICalibrationPoint ValidCalibrationPointWithMinValue(IEnumerable<Calibration.ICalibrationPoint> items, Func<Calibration.ICalibrationPoint, double> valueSelector)
        {
            Calibration.ICalibrationPoint nextPoint = null;
            var valueOfNextPoint = double.MaxValue;

            foreach (var p in items)
            {
                if (p.Weight > 0)
                {
                    var value = valueSelector(p);
                    if (value < valueOfNextPoint)
                    {
                        valueOfNextPoint = value;
                        nextPoint = p;
                    }
                }
            }

            return nextPoint;
        }

        private ReportValue CreateReportValue(double? value, string identifier)
        {
            // The report object itself is passed along with the identifier.
            return ReportUtilities.CreateReportValue(value, this, identifier);
        }

        private ReportValue GetCm6Spectrum(IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            // The cached apex spectrum is handed to the spectrum report object together with the
            // remaining arguments, without a null check here.
            var spectrum = EvaluationCache.Get(Peak, ComputePeakSpectrumAtApex);

            return SpectrumReportObject.CreateFromArgumentList(spectrum, arguments).ToReportValue();
        }

        private static Data.IEvaluatedSpectrum ComputePeakSpectrumAtApex(Data.IPeak peak)
        {
            // Builds a UV evaluator over the peak's chromatogram and reads the spectrum at the
            // apex time.
            var eval = new Evaluation.Spectrum.UVSpectrumEvaluator(peak.Chromatogram);
            return eval.GetPeakSpectrum(peak, peak.ApexPoint.X);
        }

        private ReportValue GetUVSpectrum(IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            // For imported data the spectrum is read as an additional value named "uvSpectrum",
            // combined with the first argument when one is given. The baseline and filter options
            // are not applied on this path.
            if (IsImportedData)
            {
                var name = "uvSpectrum";
                if (arguments.Count > 0)
                {
                    name = Brimerel.ImportFramework.BaseImportFramework.BaseImportSupport.BuildName(name, arguments[0].StringValue);
                }

                return CheckForAdditionalValue(name);
            }
            else
            {
                // Argument 0 selects optional baseline correction and argument 1 an optional
                // filter. The first error of either is returned before any evaluator is built.
                var withBaselineResult = ChromatogramReportObject.GetOptionalBaselineCorrection(arguments, 0);
                var filterResult = ChromatogramReportObject.GetOptionalFilter(arguments, 1);

                var error = GetFirstError(withBaselineResult, filterResult);
                if (error != null)
                    return error;

                var evaluator = GetSpectrumEvaluator(RawData.DetectorType.Absorbance, filterResult.Value);
                return ComputePeakSpectrum(evaluator, withBaselineResult);
            }
        }

        private ReportValue GetFlSpectrum(IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            if (IsImportedData)
            {
                var name = "flSpectrum";
                if (arguments.Count > 0)
                {
                    name = Brimerel.ImportFramework.BaseImportFramework.BaseImportSupport.BuildName(name, arguments[0].StringValue);
                }

                return CheckForAdditionalValue(name);
            }
            else
            {
                // The fluorescence path has no baseline option, so its filter is read from
                // argument 0.
                var filterResult = ChromatogramReportObject.GetOptionalFilter(arguments, 0);
                if (filterResult.HasError)
                    return filterResult.ToReportValue();

                Evaluation.Spectrum.ISpectrumEvaluator evaluator;

                // Building the fluorescence evaluator can throw SpectrumEvaluationException, whose
                // message is turned into an error value. The UV path has no such catch.
                try
                {
                    evaluator = GetSpectrumEvaluator(RawData.DetectorType.Fluorescence, filterResult.Value);
                }
                catch (Evaluation.Spectrum.SpectrumEvaluationException ex)
                {
                    return new ReportValue(new FormulaEvaluationException(ex.Message));
                }

                return ComputePeakSpectrum(evaluator);
            }
        }
    }
}
