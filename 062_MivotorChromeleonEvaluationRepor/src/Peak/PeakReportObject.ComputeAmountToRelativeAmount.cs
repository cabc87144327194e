/*
 * Computes the per-peak values of a peak report, among them amount deviation, areas, asymmetry,
 * calibration point counts and settings, concentration, limit of detection, k value, widths, peak
 * purity, statistical moments and relative amount. Most methods first check that a peak, or a peak
 * identification, is present and return an error value when it is not. For imported data they
 * build a lookup name from the identifier and arguments with BuildName, then read the stored value
 * through CheckForAdditionalValue. Otherwise they compute from Peak, Component,
 * PeakIdentification, GetCalibration or the current processing method and injection. Failed amount
 * or calibration results come back as report values through ToReportValue rather than as
 * exceptions.
 */
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;
using Mivotor.Common.Utilities.Memoization;
using Brimerel.ImportFramework.BaseImportFramework;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public partial class PeakReportObject : ReportObjectBase
    {
        #region Methods

        /// <summary>
        /// Returns the measured amount minus the expected amount, either as is ("abs", the default)
        /// or as a percentage of the expected amount ("rel"). For example, amount 10.5 and expected
        /// 10 give 0.5 for "abs" and 100 * 0.5 / 10 = 5 for "rel". The missing-peak check runs
        /// before the unidentified-peak check, so a null peak always reports the no-peak error.
        /// </summary>
        private ReportValue ComputeAmountDeviation(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (Component == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);

            // Read before the imported-data branch, because both paths use it.
            var type = ReportUtilities.GetStringEnumArgument(arguments, 0, "abs");
            if (IsImportedData)
            {
                // Imported values are stored under the identifier with the chosen "abs" or "rel"
                // as its argument.
                var variableName = BaseImportSupport.BuildName(identifier, type);
                return CheckForAdditionalValue(variableName);
            }

            // Any error from the amount is returned here, before the type argument is validated,
            // so a failed amount wins over an unrecognised type.
            var amount = GetAmount(Peak);
            if (amount.HasError)
                return amount.ToReportValue();
            var expected = GetExpectedAmount(Peak);
            var difference = amount.Value - expected;
            switch (type)
            {
                case "abs":
                    return CreateReportValue(difference, identifier);
                case "rel":
                    return CreateReportValue(100 * difference / expected, identifier);
                default:
                    return InvalidParameterValueError(type);
            }
        }

        /// <summary>
        /// With exactly two arguments the area is taken between the given start and end. With any
        /// other number of arguments the peak's full Area is returned and the arguments are
        /// ignored.
        /// </summary>
        private ReportValue ComputeArea(IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            if (arguments.Count == 2)
            {
                var start = arguments[0].NumericValue;
                var end = arguments[1].NumericValue;

                if (IsImportedData)
                {
                    // The bounds are formatted with the invariant culture so the stored name uses
                    // "." as decimal separator in every locale, e.g. "area" with 1.5 and 2 as its
                    // parts.
                    var name = BaseImportSupport.BuildName("area", start.ToString(CultureInfo.InvariantCulture), end.ToString(CultureInfo.InvariantCulture));
                    return CheckForAdditionalValue(name);
                }

                return new ReportValue(Peak.ComputeArea(start, end));
            }
            return new ReportValue(Peak.Area);
        }

        /// <summary>
        /// Divides the peak area by the X position of the apex, e.g. area 120 at apex X 4 gives 30.
        /// Any argument makes this an invalid parameter count error.
        /// </summary>
        private ReportValue ComputeCEArea(IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            return new ReportValue(Peak.Area/Peak.ApexPoint.X);
        }

        /// <summary>
        /// Reports whether the peak was manually assigned. There is no imported-data branch, so the
        /// value always comes from Peak.
        /// </summary>
        private ReportValue ComputeAssigned()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            return new ReportValue(Peak.ManuallyAssigned);
        }

        /// <summary>
        /// The first argument picks the method, with "ep" as the default. "ep" gives (right + left)
        /// / (2 * left) from the widths at level 0.05, so right 0.3 and left 0.2 give 0.5 / 0.4 =
        /// 1.25. "aia" gives right / left at level 0.1, so the same widths give 1.5. "sm" gives
        /// (first moment minus apex X) divided by the square root of the second central moment. A
        /// width the peak cannot supply becomes NaN, so the result is NaN rather than an error.
        /// </summary>
        private ReportValue ComputeAsymmetry(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            // Imported data uses the same default "ep", so the stored name is e.g. "asymmetry"
            // joined with "ep" when no argument is given.
            if (IsImportedData)
                return CheckForAdditionalValue(BaseImportSupport.BuildName("asymmetry", ReportUtilities.GetStringEnumArgument(arguments, 0, "ep")));

            switch (ReportUtilities.GetStringEnumArgument(arguments, 0, "ep"))
            {
                case "ep":
                    var rightWidth905 = Peak.GetRightWidth(0.05) ?? double.NaN;
                    var leftWidth905 = Peak.GetLeftWidth(0.05) ?? double.NaN;
                    return CreateReportValue((rightWidth905 + leftWidth905) / (2 * leftWidth905), identifier);
                case "aia":
                    var rightWidth910 = Peak.GetRightWidth(0.1) ?? double.NaN;
                    var leftWidth910 = Peak.GetLeftWidth(0.1) ?? double.NaN;
                    return CreateReportValue(rightWidth910 / leftWidth910, identifier);
                case "sm":
                    double area, x0, sigmaSq;
                    ComputeStatisticalMoments(Peak, out area, out x0, out sigmaSq);
                    return CreateReportValue((x0 - Peak.ApexPoint.X) / Math.Sqrt(sigmaSq), identifier);
                default:
                    return InvalidParameterValueError(arguments[0].StringValue);
            }
        }

        /// <summary>
        /// Counts calibration points in the Disabled state. The shared overload below does the
        /// argument handling.
        /// </summary>
        private ReportValue ComputeNumberOfDisabledCalibrationPoints(IReportVariableArguments arguments)
        {
            return ComputeNumberOfCalibrationPoints(arguments, CalibrationPointState.Disabled);
        }

        /// <summary>
        /// Counts calibration points in the Enabled state through the same shared overload as the
        /// disabled count.
        /// </summary>
        private ReportValue ComputeNumberOfCalibrationPoints(IReportVariableArguments arguments)
        {
            return ComputeNumberOfCalibrationPoints(arguments, CalibrationPointState.Enabled);
        }

        /// <summary>
        /// The optional argument chooses the point set and is compared case-insensitively.
        /// "effective" (the default) counts YPoints, and "standards" counts OriginalPoints, in both
        /// cases only points in the given state. More than one argument gives a parameter count
        /// error, and any other text gives an invalid value error.
        /// </summary>
        private ReportValue ComputeNumberOfCalibrationPoints(IReportVariableArguments arguments, CalibrationPointState state)
        {
            const string Standards = "standards";
            const string Effective = "effective";
            if (arguments.Count > 1)
                return InvalidParameterCountError(0, 1);

            var type = ReportUtilities.GetStringEnumArgument(arguments, 0, Effective);
            if (string.Equals(type, Effective, StringComparison.OrdinalIgnoreCase))
            {
                var calibration = GetCalibration();
                // The count selector is handed to ToReportValue on the calibration result, which
                // turns the selected value into the report value.
                return calibration.ToReportValue(ym => ym.YPoints[state].Count);
            }
            if (string.Equals(type, Standards, StringComparison.OrdinalIgnoreCase))
            {
                var calibration = GetCalibration();
                return calibration.ToReportValue(om => om.OriginalPoints[state].Count);
            }
            return InvalidParameterValueError(type);
        }

        /// <summary>
        /// For imported data the value is read from the method parameters category under a fixed
        /// key. That check comes before the identification check, so imported data never needs a
        /// peak identification.
        /// </summary>
        private ReportValue ComputeCalibrationType()
        {
            if (IsImportedData)
                return CheckForAdditionalValue(ImportCategory.MethodParameters, "calibration_type");

            if (PeakIdentification == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);
            return new ReportValue(PeakIdentification.CalibrationType.ToString());
        }

        /// <summary>
        /// Returns the weight of the identification's calibration type as a localized value. For
        /// imported data it reads the method parameter "calibration_weight" instead.
        /// </summary>
        private ReportValue ComputeCalibrationWeights()
        {
            if (IsImportedData)
                return CheckForAdditionalValue(ImportCategory.MethodParameters, "calibration_weight");

            if (PeakIdentification == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);
            return ToLocalizedReportValue(PeakIdentification.CalibrationType.Weight);
        }

        /// <summary>
        /// Takes the calibration mode from the processing method's global calibration settings, not
        /// from the peak identification, so a missing processing method is the only error here.
        /// </summary>
        private ReportValue ComputeCalibrationMode()
        {
            if (IsImportedData)
                return CheckForAdditionalValue(ImportCategory.MethodParameters, "calMode");

            if (CurrentProcessingMethod == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
            return ToLocalizedReportValue(CurrentProcessingMethod.GlobalCalibrationSettings.CalibrationMode);
        }

        /// <summary>
        /// Divides the amount by the injection volume of the current injection, e.g. amount 5 and
        /// volume 2 give 2.5. A missing volume is reported before the amount is computed. The
        /// arguments are passed on to GetAmount.
        /// </summary>
        private ReportValue ComputeConcentration(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (IsImportedData)
                return CheckForAdditionalValue(identifier);

            var injectionVolume = CurrentInjection.InjectVolume.Value;
            if (injectionVolume == null)
                return new ReportValue(ReportUtilities.MissingNumericValueException());
            var amount = GetAmount(Peak, arguments);
            if (amount.HasError)
                return amount.ToReportValue();

            return CreateReportValue(amount.Value/injectionVolume.Value, identifier);
        }

        /// <summary>
        /// Requires more than one calibration level and reports the correlation coefficient of the
        /// used points as a percentage, so 0.9987 is returned as 99.87.
        /// </summary>
        private ReportValue ComputeCorrelationCoefficient(string identifier)
        {
            if (IsImportedData)
                return CheckForAdditionalValue(ImportCategory.MethodParameters, identifier);

            var calibration = GetCalibration();
            if (calibration.HasError)
                return calibration.ToReportValue();
            if (calibration.Value.LevelPoints.Count <= 1)
                return ReportUtilities.Error(PeakVariableResources.ERR_MORE_THAN_ONE_LEVEL_IS_REQUIRED);
            var statistics = PointStatistics.Analyze<ICalibrationPoint>(calibration.Value.UsedPoints, false);
            return CreateReportValue(100 * statistics.CorrelationCoefficient, identifier);
        }

        /// <summary>
        /// Needs only the peak identification, so it works even when Peak is null.
        /// </summary>
        private ReportValue ComputeGroup()
        {
            if (PeakIdentification == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);
            return new ReportValue(PeakIdentification.Group.Value);
        }

        /// <summary>
        /// Sums the selector's value over the peaks returned by GetPeaks("group"). It fails only
        /// when both Peak and PeakIdentification are missing.
        /// </summary>
        private ReportValue ComputeSumOfGroup(Func<IPeak, double> valueSelector)
        {
            // The PeakIdentification is null when a peak sum reference is used
            if (Peak == null && PeakIdentification == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            // Since the PeakIdentification name and the peak's assigned 
            // compound are identical and the PeakIdentification cannot estimate the sum
            // of an arbitrary value, we here use the peak
            return new ReportValue(GetPeaks("group").Sum(valueSelector));
        }

        /// <summary>
        /// Returns the peak height directly, with no imported-data branch.
        /// </summary>
        private ReportValue ComputeHeight()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            return new ReportValue(Peak.Height);
        }

        /// <summary>
        /// Computes a limit of detection in two steps of prediction limits on the calibration. For
        /// imported data the lookup name gets up to two of the argument strings appended, and the
        /// value is read from the method parameters category.
        /// </summary>
        private ReportValue ComputeHubauxVoxLoD(string identifier, IReportVariableArguments arguments)
        {
            if (PeakIdentification == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);

            if (IsImportedData)
            {
                var name = identifier;
                if (arguments.Count > 1)
                    name = BaseImportSupport.BuildName(identifier, arguments[0].StringValue, arguments[1].StringValue);
                else if (arguments.Count > 0)
                    name = BaseImportSupport.BuildName(identifier, arguments[0].StringValue);

                return CheckForAdditionalValue(ImportCategory.MethodParameters, name);
            }

            // Standard addition calibration is rejected before the calibration is fetched, so this
            // error takes priority over calibration errors.
            if (CurrentProcessingMethod != null && CurrentProcessingMethod.GlobalCalibrationSettings.CalibrationMode == CalibrationMode.StandardAddition)
                return ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_HVLOD_FOR_STANDARD_ADDITION);

            var calibration = GetCalibration();
            if (calibration.HasError)
                return calibration.ToReportValue();

            // The first argument sets the upper alpha and the second the lower alpha, each
            // converted through GetIntervalLimitAlpha for a single-sided level. Without an
            // argument, the component's stored limit is divided by 100, so a stored 5 becomes
            // 0.05.
            var upperAlpha = 0.0;
            if (arguments.Count > 0)
                upperAlpha = GetIntervalLimitAlpha(typeof(ProbabilityLevelSingleSided), arguments[0]);
            else
                upperAlpha = Component.UpperConfidenceLimit.Value.Value / 100.0;

            var lowerAlpha = 0.0;
            if (arguments.Count > 1)
                lowerAlpha = GetIntervalLimitAlpha(typeof(ProbabilityLevelSingleSided), arguments[1]);
            else
                lowerAlpha = Component.LowerConfidenceLimit.Value.Value / 100.0;
            // The coordinate mapping decides which axis is the independent one, and therefore
            // which prediction limit is evaluated first and which value is reported.
            if (calibration.Value.CoordinateMapping == CoordinateMapping.Normal)
            {
                // Here we have y = f(x)
                // 1. compute the prediction limit ylod of y for y=0 (for 1-sided at given level 1-upperAlpha)
                // 2. compute the confidence limit xlod of x for ylod (for 1-sided at given level 1-lowerAlpha)
                var ylodRel = calibration.Value.EvaluateYPredictionLimit(0, upperAlpha, IntervalLimit.Upper);
                var xlod = calibration.Value.EvaluateXPredictionLimit(ylodRel, lowerAlpha, IntervalLimit.Lower);
                return CreateReportValue(xlod, identifier);
            }

            // Here we have x = f(y)
            // 1. compute the prediction limit xlod of x for y=0 (for 1-sided at given level 1-upperAlpha)
            // 2. compute the confidence limit ylod of y for xlod (for 1-sided at given level 1-lowerAlpha)
            var xlodRel = calibration.Value.EvaluateXPredictionLimit(0, upperAlpha, IntervalLimit.Lower);
            var ylod = calibration.Value.EvaluateYPredictionLimit(xlodRel, lowerAlpha, IntervalLimit.Upper);
            return CreateReportValue(ylod, identifier);
        }

        /// <summary>
        /// Returns (apex X minus dead time) divided by dead time, e.g. apex 6 and dead time 2 give
        /// (6 - 2) / 2 = 2. The dead time comes from the first argument when one is given,
        /// otherwise from the processing method's delay time settings.
        /// </summary>
        private ReportValue ComputeKValue(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            if (IsImportedData)
            {
                var name = identifier;
                if (arguments.Count > 0)
                    name = BaseImportSupport.BuildName(name, arguments[0].NumericValue.ToString(CultureInfo.InvariantCulture));

                return CheckForAdditionalValue(name);
            }

            double deadTime;
            if (arguments.Count > 0)
            {
                deadTime = arguments[0].NumericValue;
            }
            else
            {
                if (CurrentProcessingMethod == null)
                    return ReportUtilities.Error(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
                double? dt = (double)CurrentProcessingMethod.DelayTimeSettings.DeadTime;
                if (dt == null)
                    return new ReportValue(ReportUtilities.MissingNumericValueException());
                deadTime = dt.Value;
            }

            return CreateReportValue((Peak.ApexPoint.X - deadTime) / deadTime, identifier);
        }

        /// <summary>
        /// The level argument is in percent and defaults to 0. It is divided by 100 before
        /// GetLeftWidth, so 50 asks for the width at 0.5. For imported data the level is added to
        /// the name only when it is above 0, so an omitted level and 0 look up the same stored
        /// value.
        /// </summary>
        private ReportValue ComputeLeftWidth(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            var level = (arguments.Count > 0) ? arguments[0].NumericValue : 0.0;
            if (IsImportedData)
            {
                var name = identifier;
                if (level > 0)
                    name = BaseImportSupport.BuildName(name, level.ToString(CultureInfo.InvariantCulture));

                return CheckForAdditionalValue(name);
            }

            return CreateReportValue(Peak.GetLeftWidth(level / 100), identifier);
        }

        /// <summary>
        /// Reads the match from the peak purity results. If the results hold no match, it returns a
        /// specific error instead of a number.
        /// </summary>
        private ReportValue ComputeMatch()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (IsImportedData)
                return CheckForAdditionalValue("match");

            var ppResult = GetPeakPurityResults();
            return ppResult.Match == null
                ? ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_PEAK_PURITY_MATCH)
                : new ReportValue(ppResult.Match.Value);
        }

        /// <summary>
        /// Returns "*" for a manipulated peak and an empty string otherwise, giving a text flag
        /// rather than the boolean of ComputeManipulated.
        /// </summary>
        private ReportValue ComputeCm6Modified()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            return new ReportValue(Peak.Manipulated ? "*" : "");
        }

        private ReportValue ComputeManipulated()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            return new ReportValue(Peak.Manipulated);
        }

        /// <summary>
        /// "m0" gives the area, "m1" the first moment and "m2" the second central moment, all from
        /// the same ComputeStatisticalMoments call used by the "sm" asymmetry. For imported data
        /// the moment text is appended to the name, e.g. the identifier joined with "m1".
        /// </summary>
        private ReportValue ComputeStatisticalMoments(string identifier, IReportVariableArguments arguments)
        {
            // The last argument in this identifier is the moment (m0, m1 or m2)
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            var moment = ReportUtilities.GetStringEnumArgument(arguments[0]);
            if (IsImportedData)
            {
                var name = BaseImportSupport.BuildName(identifier, moment);
                return CheckForAdditionalValue(name);
            }

            double area, x0, sigmaSq;
            ComputeStatisticalMoments(Peak, out area, out x0, out sigmaSq);
            switch (moment)
            {
                case "m0":
                    return CreateReportValue(area, identifier);
                case "m1":
                    return CreateReportValue(x0, identifier);
                case "m2":
                    return CreateReportValue(sigmaSq, identifier);
                default:
                    return InvalidParameterValueError(moment);
            }
        }

        /// <summary>
        /// Prefers the peak's name and falls back to the identification's name, so an error comes
        /// only when both are missing.
        /// </summary>
        private ReportValue ComputeName()
        {
            if (Peak != null)
                return new ReportValue(Peak.Name);

            if (PeakIdentification == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);
            return new ReportValue(PeakIdentification.Name.Value);
        }

        /// <summary>
        /// Peak.Number is zero-based and -1 means the peak has no chromatogram. Other values are
        /// shifted by one for the report, so index 0 is shown as peak 1.
        /// </summary>
        private ReportValue ComputeNumber()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            var num = Peak.Number;
            if (num == -1)
                return new ReportValue(new FormulaEvaluationException(PeakVariableResources.ERR_PEAK_NOT_PART_OF_A_CHROMATOGRAM));
            return new ReportValue((num + 1));
        }

        /// <summary>
        /// Reads the peak purity index from the same purity results as ComputeMatch. A missing
        /// index gives its own error.
        /// </summary>
        private ReportValue ComputePpi()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (IsImportedData)
                return CheckForAdditionalValue("ppi");

            var ppResult = GetPeakPurityResults();
            return ppResult.PPI == null
                ? ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_PPI)
                : new ReportValue(ppResult.PPI.Value);
        }

        /// <summary>
        /// Generates calibration settings for the current injection from the processing method. It
        /// then passes the method and those settings to CalibrationHelper to get the reference
        /// injection volume.
        /// </summary>
        private ReportValue ComputeReferenceInjectVolume(string identifier)
        {
            if (IsImportedData)
                return CheckForAdditionalValue(ImportCategory.MethodParameters, identifier);

            var procMethod = CurrentProcessingMethod;
            if (procMethod == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
            var settings = procMethod.Calibration.GenerateCalibrationSettings(CurrentInjection);
            var refInjectVolume = CalibrationHelper.GetReferenceInjectVolume(procMethod, settings, null);
            return CreateReportValue(refInjectVolume, identifier);
        }

        private ReportValue ComputeRefMatch(string identifier)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (IsImportedData)
                return CheckForAdditionalValue(identifier);

            // The match is fetched through EvaluationCache keyed by the peak, with
            // GetReferenceSpectrumMatch supplying the value.
            var match = EvaluationCache.Get<IPeak, double>(Peak, p => GetReferenceSpectrumMatch(p));
            return CreateReportValue(match, identifier);
        }

        /// <summary>
        /// Returns this peak's amount as a percentage of the summed amounts of the peaks from
        /// GetPeaks(arguments), e.g. 2 against a sum of 8 gives 25.
        /// </summary>
        private ReportValue ComputeRelativeAmount(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);
            if (IsImportedData)
                return CheckForAdditionalValue(identifier);

            var area = GetAmount(Peak);
            if (area.HasError)
                return area.ToReportValue();

            var sum = 0.0;
            var countPeaks = 0;
            foreach (var p in GetPeaks(arguments))
            {
                var pi = p.AssignedPeakIdentification;
                // Only identified peaks whose calibration is not set to no calibration enter the sum, and
                // peaks whose amount fails are skipped rather than failing the result.
                var isIdentifiedPeak = pi != null && pi.CalibrationType.Mode != CalibrationComputeMode.NoCalibration;
                if (!isIdentifiedPeak)
                    continue;
                var itemWa = GetAmount(p);
                if (itemWa.HasError)
                    continue;
                sum += itemWa.Value;
                countPeaks += 1;
            }

            // When no peak qualified for the sum, NaN is reported instead of dividing by a zero
            // sum.
            return countPeaks > 0
                ? CreateReportValue(100 * area.Value / sum, identifier)
                : CreateReportValue(double.NaN, identifier);
        }
        #endregion Methods
    }
}
