/*
 * Computes peak report variables for PeakReportObject: theoretical plates, peak type, width, link
 * count, retention relative to a reference peak, and calibration error statistics, along with the
 * area-percentage retention time and statistical moments that some of these use. Each Compute
 * method first checks that there is a current peak. It then either reads a stored value, under a
 * name built from the identifier and its arguments, when the data is imported, or computes the
 * value from the peak's signal samples and baseline. The numeric helpers integrate the
 * baseline-corrected signal between the peak's start and end with the trapezoid rule. Name lookups
 * find a peak first by peak name, then through processing-method components and their channels or
 * mass traces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;
using Mivotor.Common.Utilities.Memoization;
using Brimerel.ImportFramework.BaseImportFramework;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>
    /// Report object for peak variables.
    /// </summary>
    public partial class PeakReportObject : ReportObjectBase
    {
        /// <summary>
        /// Argument 0 selects the method and defaults to "ep". The width-based methods return
        /// round(factor × (apex time ÷ width)²), using the width at half height for "ep" and "jp"
        /// and GetWidth(0) for "usp". Example for "ep": apex 5.0 and half-height width 0.1 give 50²
        /// × 5.54 = 13850. A missing width becomes NaN, so the result is NaN rather than an error.
        /// </summary>
        private ReportValue ComputeTheoreticalPlates(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            string plateCalculationMethod = arguments.GetStringEnumArgument(0, "ep");
            if (IsImportedData)
            { 
                // Imported data has no signal to compute from, so the value is looked up under a
                // name that combines the identifier and the method string.
                return CheckForAdditionalValue(BaseImportSupport.BuildName(identifier, plateCalculationMethod));
            }

            switch (plateCalculationMethod)
            {
                case "ep":
                    {
                        const double factor = 5.54;
                        DataPoint apexPoint = Peak.ApexPoint;
                        double x = apexPoint.X;
                        double? nullable = Peak.GetWidth(0.5);
                        double? plateNumber = nullable.HasValue ? new double?(x / nullable.GetValueOrDefault()) : new double?();
                        return CreateReportValue(Math.Round(factor * GetSquared(plateNumber ?? double.NaN)), identifier);
                    }
                case "usp":
                    {
                        const double factor = 16;
                        DataPoint apexPoint = Peak.ApexPoint;
                        double x = apexPoint.X;
                        // GetWidth takes a fraction of the peak height (ComputeWidth passes
                        // percent ÷ 100), so 0 asks for the width at zero height.
                        double? nullable = Peak.GetWidth(0);
                        double? plateNumber = nullable.HasValue ? new double?(x / nullable.GetValueOrDefault()) : new double?();
                        return CreateReportValue(Math.Round(factor * GetSquared(plateNumber ?? double.NaN)), identifier);
                    }
                case "jp":
                    {
                        const double factor = 5.55;
                        DataPoint apexPoint = Peak.ApexPoint;
                        double x = apexPoint.X;
                        double? nullable = Peak.GetWidth(0.5);
                        double? plateNumber = nullable.HasValue ? new double?(x / nullable.GetValueOrDefault()) : new double?();
                        return CreateReportValue(Math.Round(factor * GetSquared(plateNumber ?? double.NaN)), identifier);
                    }
                case "sm":
                    {
                        // "sm" divides the squared apex time by the peak's time variance from
                        // ComputeStatisticalMoments; for example, apex 5.0 with variance 0.01
                        // gives 2500. The zero and first moments are not used here.
                        double zeroMoment, firstMoment, secondMoment;
                        ComputeStatisticalMoments(Peak, out zeroMoment, out firstMoment, out secondMoment);
                        return CreateReportValue(Math.Round(GetSquared(Peak.ApexPoint.X) / secondMoment), identifier);
                    }
                default:
                    return InvalidParameterValueError(plateCalculationMethod);
            }
        }

        /// <summary>
        /// Returns the peak's type code. Only when HasAvgBaseline is true is the code trimmed and
        /// given the suffix "Av"; otherwise it is returned unchanged and untrimmed.
        /// </summary>
        private ReportValue ComputeType()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            var peakType = Peak.TypeCode;
            if (HasAvgBaseline())
            {
                peakType = peakType.Trim() + "Av";
            }
            return new ReportValue(peakType);
        }


        /// <summary>
        /// Argument 0 is a height percentage that defaults to 0. It is divided by 100 for GetWidth,
        /// so 50 asks for the width at half height.
        /// </summary>
        private ReportValue ComputeWidth(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            double heightPercentage = arguments.Count > 0 ? arguments[0].NumericValue : 0;

            if (IsImportedData)
            {
                // The percentage is formatted with the invariant culture, so the lookup name for a
                // value such as 50.5 uses a period whatever the current culture is.
                return CheckForAdditionalValue(BaseImportSupport.BuildName(identifier,
                    heightPercentage.ToString(CultureInfo.InvariantCulture)));
            }
            return CreateReportValue(Peak.GetWidth(heightPercentage / 100), identifier);
        }


        /// <summary>
        /// This getter and the two after it pass the current peak to EvaluationCache.Get, together
        /// with the function that produces the result for that peak.
        /// </summary>
        private IList<ISpectralLibrarySearchHit> GetSpectraLibraryScreeningHitList()
        {
            return EvaluationCache.Get(Peak, p => LibrarySearch.GetSpectralLibraryScreeningHitList(p));
        }

        private SearchHitCollection GetMSLibraryScreeningHitList()
        {
            return EvaluationCache.Get(Peak, p => NistMSSearch.GetMSLibraryScreeningHitList(p));
        }

        private PeakPurityResults GetPeakPurityResults()
        {
            return EvaluationCache.Get(Peak, p => PeakPurityEvaluator.CalculatePeakPurityResults(p));
        }

        /// <summary>
        /// Counts the peak's CandidateComponentCopiedIds. A count of zero is reported as a no-links
        /// error instead of the value 0.
        /// </summary>
        private ReportValue ComputeLinkCount()
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            int linkCount = Peak.CandidateComponentCopiedIds.Count;
            if (linkCount == 0)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_LINKS);
            
            return new ReportValue(linkCount);
        }

        /// <summary>
        /// Returns the current peak's apex time divided by a reference peak's apex time, scaled by
        /// 100 in "%" mode (the default) or by 1 in "" mode. For example, apex 6.0 against
        /// reference apex 4.0 gives 150 or 1.5. Argument 0 chooses how the reference is found and
        /// defaults to "ref"; the mode argument follows it.
        /// </summary>
        private ReportValue ComputeRelativeRetentionTime(string identifier, IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            var target = arguments.GetStringEnumArgument(0, "ref");

            if (IsImportedData)
            {
                string name = BaseImportSupport.BuildName(identifier, target);
                if (arguments.Count > 1)
                { 
                    // An optional second argument, such as a peak name, becomes part of the
                    // stored-value name.
                    name = BaseImportSupport.BuildName(identifier, target, arguments[1].StringValue);
                }
                return CheckForAdditionalValue(name);
            }
            IPeak referencePeak = null;
            // Counts the arguments the target selection consumes, so the mode is read from the
            // next index: index 1 normally, or index 2 after "fixed" has taken the peak name.
            int parametersUsed = 1;
            switch (target)
            {
                // "reference" only takes a reference peak that is already set. When none is set,
                // referencePeak stays null and the component-based search below runs.
                case "reference":
                    if (Peak.ReferencePeak != null)
                    {
                        referencePeak = Peak.ReferencePeak;
                    }
                    break;

                // When there is no reference peak, "ref" falls back to the peak itself if the peak
                // is identified, which yields exactly 100 (or 1). An unidentified peak is an
                // error. Either way, referencePeak is non-null after this case.
                case "ref":
                    referencePeak = Peak.ReferencePeak;
                    if (referencePeak == null)
                    {
                        if (Peak.AssignedComponent == null)
                            return ReportUtilities.Error(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);

                        referencePeak = Peak;
                    }

                    break;

                // "fixed" names the reference peak in argument 1. TryGetPeakOfName throws if the
                // name matches neither a peak nor a component.
                case "fixed":
                    if (arguments.Count < 2)
                        return InvalidParameterCountError(2);

                    string peakName = arguments[1].StringValue;
                    referencePeak = TryGetPeakOfName(peakName);
                    if (referencePeak == null)
                    {
                        return ReportUtilities.Error(string.Format(PeakVariableResources.ERR_MISSING_PEAK_WITH_NAME,
                                                                   peakName));
                    }

                    parametersUsed++;
                    break;

                default:
                    return InvalidParameterValueError(target);
            }


            // Only the "reference" target can reach this search. A peak whose own component is
            // marked as a reference component serves as its own reference.
            if (referencePeak == null)
            {
                if (Peak.AssignedComponent != null && Peak.AssignedComponent.Retention.IsReferenceComponent)
                {
                    referencePeak = Peak;
                }
                else
                {
                    IChromatogram chromatogram = Peak.Chromatogram;
                    IProcessingMethod procMethod = chromatogram.ProcessingMethod;
                    // On a component-trace chromatogram, reference components that have mass
                    // traces are preferred, and the first in PeakIdentificationComparer order is
                    // taken. Its peak is looked up on the trace type that GetTraceType returns for
                    // the current chromatogram.
                    if (ChannelHelpers.IsComponentTrace(CurrentChromatogram.Signal))
                    {
                        var referenceComponent = procMethod.Components.Where(c => c.Retention.IsReferenceComponent && ComponentTraces.HasAnyComponentMassTracesSpecified(c)).OrderBy(x => x, PeakIdentificationComparer.Instance).FirstOrDefault();

                        if (referenceComponent != null)
                        {
                            referencePeak = TryGetPeakForComponentTrace(referenceComponent, GetTraceType(CurrentChromatogram));
                        }
                        else
                        {
                            // Without such a component, the first reference component of any kind
                            // is used, and its peak is looked up on its regular channel.
                            referenceComponent = procMethod.Components.Where(c => c.Retention.IsReferenceComponent).OrderBy(x => x, PeakIdentificationComparer.Instance).FirstOrDefault();
                            if (referenceComponent == null)
                            {
                                return ReportUtilities.Error(PeakVariableResources.ERR_MISSING_REFERENCE_COMPONENT);
                            }

                            referencePeak = TryGetPeakForComponentRegularChannel(referenceComponent);
                        }

                        if (referencePeak == null)
                        {
                            return ReportUtilities.Error(PeakVariableResources.ERR_MISSING_PEAK_FOR_REFERENCE_COMPONENT,
                                                         referenceComponent.Name);
                        }
                    }
                    else
                    {
                        // On a regular chromatogram, a reference component defined for this
                        // channel is preferred. Only if there is none is the first reference
                        // component from any channel taken.
                        var referenceComponent = procMethod.Components.GetComponentsOfChannel(chromatogram.Name).Where(c => c.Retention.IsReferenceComponent).OrderBy(x => x, PeakIdentificationComparer.Instance).FirstOrDefault();
                        if (referenceComponent == null)
                        {
                            // if no reference component is defined for this channel, use the first one defined
                            referenceComponent = procMethod.Components.Where(c => c.Retention.IsReferenceComponent).OrderBy(x => x, PeakIdentificationComparer.Instance).FirstOrDefault();
                        }

                        if (referenceComponent == null)
                        {
                            return ReportUtilities.Error(PeakVariableResources.ERR_MISSING_REFERENCE_COMPONENT);
                        }

                        // Components on the "MS_Quantitation" channel are resolved through trace 0
                        // rather than through a chromatogram's peak list.
                        if (IdEquals(referenceComponent.Channel.Value, "MS_Quantitation"))
                        {
                            referencePeak = TryGetPeakForComponentTrace(referenceComponent, 0);
                        }
                        else
                        {
                            Mivotor.Chromeleon.Data.IChromatogram myChromatogram = CurrentChromatogram;
                            // If the component is not defined for the current channel, the
                            // chromatogram of its own channel in the current injection is searched
                            // instead. If that channel cannot be found, the current chromatogram
                            // is kept.
                            if (!IsDefinedForChannel(referenceComponent, CurrentChromatogram.Name))
                            {
                                //check if reference component is defined for PDA Spectrum channel
                                var channel = ChannelHelpers.TryGetChannel(CurrentInjection, referenceComponent.Channel.Value);
                                if (channel != null)
                                {
                                    myChromatogram = CurrentInjection.TryGetChromatogram(channel);
                                }
                            }

                            if (myChromatogram != null)
                            {
                                referencePeak = myChromatogram.Peaks.GetPeakOfComponent(referenceComponent);
                            }
                        }

                        if (referencePeak == null)
                        {
                            return ReportUtilities.Error(PeakVariableResources.ERR_MISSING_PEAK_FOR_REFERENCE_COMPONENT,
                                                         referenceComponent.Name);
                        }
                    }
                }
            }
            // An omitted mode defaults to "%", so an explicit empty string is the only way to get
            // the plain ratio.
            var mode = arguments.GetStringEnumArgument(parametersUsed, "%");
            double factor;
            switch (mode)
            {
                case "%":
                    factor = 100;
                    break;

                case "":
                    factor = 1;
                    break;

                default:
                    return InvalidParameterValueError(mode);
            }

            return CreateReportValue(factor * Peak.ApexPoint.X / referencePeak.ApexPoint.X, identifier);
        }

        /// <summary>
        /// For imported data, both "rQuadrat" and "coeffOfDet" map to the single stored name
        /// "coeffOfDet" in the calibration category; other identifiers are looked up as given.
        /// Otherwise, an error from GetErrorStatistics is returned as the report value, and f is
        /// applied only to valid statistics.
        /// </summary>
        private ReportValue GetCalibrationErrorStatistic(string identifier, Func<ErrorStatistics, double> f)
        {
            if (IsImportedData)
            {
                switch (identifier)
                {
                    case "rQuadrat":
                    case "coeffOfDet":
                        return CheckForAdditionalValue(ImportCategory.Calibration, "coeffOfDet");
                    default:
                        return CheckForAdditionalValue(ImportCategory.Calibration, identifier);
                }
            }

            var errorStatistics = GetErrorStatistics(GetCalibration());
            if (errorStatistics.HasError)
                return errorStatistics.ToReportValue();
            
            return CreateReportValue(f(errorStatistics.Value), identifier);
        }

        /// <summary>
        /// Variant for statistics that an AverageCalibrationFunction answers directly. A
        /// calibration error is returned first. An average function then goes to acfCase, and any
        /// other function goes through GetErrorStatistics and normalCase. Imported data is looked
        /// up under the identifier with no renaming.
        /// </summary>
        private ReportValue GetCalibrationErrorStatistic(
            string identifier, Func<ErrorStatistics, double> normalCase, Func<AverageCalibrationFunction, double> acfCase)
        {
            if (IsImportedData)
            { 
                return CheckForAdditionalValue(ImportCategory.Calibration, identifier);
            }
            
            var calibration = GetCalibration();
            if (calibration.HasError)
                return calibration.ToReportValue();

            var acf = calibration.Value.Function as AverageCalibrationFunction;
            if (acf == null)
            {
                var errorStatistics = GetErrorStatistics(calibration);
                if (errorStatistics.HasError)
                    return errorStatistics.ToReportValue();

                return CreateReportValue(normalCase(errorStatistics.Value), identifier);
            }

            return CreateReportValue(acfCase(acf), identifier);
        }

        private static double GetSquared(double value)
        {
            return value * value;
        }

        /// <summary>
        /// Computes the time where the percentAreaMoment value crosses the desired Area percentage value.
        /// Returns the estimated retention time where the area under the peak is the specified percentage.
        /// </summary>
        private static double ComputePercentAreaMoment(double t1, double u1, double t2, double u2, double areaSum, double pcArea)
        {
            // The segment must move forward in time, and the target must not already be passed,
            // within a 1e-16 tolerance. A NaN time also fails the first test.
            if (!(t2 > t1) || !(areaSum - 1e-16 <= pcArea))
                throw new FormulaEvaluationException(PeakVariableResources.ERR_CANT_COMPUTE_AREA_RELATIVE_RETENTION_TIME);

            double h = t2 - t1;
            double a = (u2 - u1) / h;
            double b = a / 2;
            double c = u1;
            double area = areaSum - pcArea;

            // A flat segment makes the equation linear, giving z = −area ÷ c. If the height c is
            // also about zero, no crossing can be located and the method falls through to the
            // throw.
            if (Math.Abs(b) < 1e-16)
            {
                if (Math.Abs(c) > 1e-16)
                {
                    double z = -area / c;
                    return t1 + z;
                }
            }
            else
            {
                double z = c * c - 4 * b * area;

                // A slightly negative discriminant within the tolerance is treated as zero, a
                // double root, so rounding noise does not cause a failure.
                if (z >= -1e-16)
                {
                    z = z < 0 ? 0 : Math.Sqrt(z);

                    double z1 = -(c + z) / (2 * b);
                    double z2 = -(c - z) / (2 * b);

                    // z1 is tried first. Each root must lie within the segment, with 1e-16 allowed
                    // at both ends.
                    if (z1 >= -1e-16 && z1 <= h + 1e-16)
                        return t1 + z1;
                    if (z2 >= -1e-16 && z2 <= h + 1e-16)
                        return t1 + z2;
                }
            }
            throw new FormulaEvaluationException(PeakVariableResources.ERR_CANT_COMPUTE_AREA_RELATIVE_RETENTION_TIME);
        }

        /// <summary>
        /// Computes the area relative retention time of the peak for the specified percentage value.
        /// </summary>
        private static double ComputeAreaRelativeRetentionTime(IPeak peak, double percent)
        {
            IChromatogram chrom = peak.Chromatogram;
            // Rider peaks use their own baseline; other peaks use the chromatogram baseline valid
            // at the apex time.
            IDataPointInterpolation baseline = peak.IsRider ? peak.RiderBaseline : chrom.GetBaseline(peak.ApexPoint.X);
            ISignalReader signal = peak.Chromatogram.SignalReader;

            // The walk covers indices from the first sample at or after the start to the last
            // sample at or before the end.
            int startIndex = signal.IndexAtOrAfter(peak.StartPoint.X);
            int endIndex = signal.IndexAtOrBefore(peak.EndPoint.X);

            int step;
            double x, y, areaSum, area;
            int indexFrom, indexTo;
            DataPoint startPoint;

            if (percent <= 50)
            {
                step = +1;
                area = peak.Area * percent / 100;
                indexFrom = startIndex;
                indexTo = endIndex;
                DataPoint dp1 = peak.StartPoint;
                x = dp1.X;
                DataPoint dp2 = peak.StartPoint;
                y = dp2.Y - baseline.SignalValue(x);
                // startPoint holds the opposite boundary, which replaces the sample at the final
                // index, so the walk ends exactly at that boundary.
                startPoint = peak.EndPoint;
            }
            else
            {
                step = -1;
                area = peak.Area * (100 - percent) / 100;
                indexFrom = endIndex;
                indexTo = startIndex;
                DataPoint dp1 = peak.EndPoint;
                x = dp1.X;
                y = peak.EndPoint.Y - baseline.SignalValue(x);
                startPoint = peak.StartPoint;
            }

            areaSum = 0;
            // At least two indices must lie in the walking direction. Otherwise nothing is
            // integrated and the method throws.
            if ((indexTo - indexFrom) * step > 0)
            {
                for (; indexFrom != indexTo + step; indexFrom += step)
                {
                    DataPoint dp = indexFrom == indexTo ? startPoint : signal[indexFrom];
                    double u1 = dp.X;
                    double u2 = dp.Y - baseline.SignalValue(u1);
                    // Abs keeps the widths positive when walking backward.
                    double h = Math.Abs(u1 - x);
                    double prevSum = areaSum;
                    areaSum += h * (u2 + y) / 2;
                    // Zero-width steps, such as a sample lying on the boundary, are skipped for
                    // the crossing test because they would fail the t2 > t1 precondition.
                    if (h > 0 && areaSum >= area)
                        return step * ComputePercentAreaMoment(step * x, y, step * u1, u2, prevSum, area);
                    y = u2;
                    x = u1;
                }
            }
            // Reaching this point means the trapezoid sum never reached the target share of
            // peak.Area.
            throw new FormulaEvaluationException(PeakVariableResources.ERR_CANT_COMPUTE_AREA_RELATIVE_RETENTION_TIME);

        }


        /// <summary>
        /// Integrates y, y·t and y·t² over the peak with the trapezoid rule, where y is the
        /// baseline-corrected signal. It then normalizes them: zeroMoment is the area, firstMoment
        /// the mean time and secondMoment the variance around that mean. Example: raw sums 2, 10
        /// and 51 give a mean of 10 ÷ 2 = 5 and a variance of (51 − 10² ÷ 2) ÷ 2 = 0.5. A zero area
        /// makes the divisions yield NaN or infinity rather than an exception.
        /// </summary>
        private static void ComputeStatisticalMoments(IPeak peak, out double zeroMoment, out double firstMoment, out double secondMoment)
        {
            IChromatogram chrom = peak.Chromatogram;
            IDataPointInterpolation baseline = peak.IsRider ? peak.RiderBaseline : chrom.GetBaseline(peak.ApexPoint.X);

            zeroMoment = 0;
            firstMoment = 0;
            secondMoment = 0;

            ISignalReader signal = peak.Chromatogram.SignalReader;

            int startIndex = signal.IndexAtOrAfter(peak.StartPoint.X);
            // The end index uses IndexAtOrAfter, and the loop replaces that index with
            // peak.EndPoint, so the integration stops exactly at the peak end.
            int endIndex = signal.IndexAtOrAfter(peak.EndPoint.X);

            DataPoint dp = peak.StartPoint;
            double x = dp.X;
            double y = peak.StartPoint.Y - baseline.SignalValue(x);

            for (int index = startIndex; index <= endIndex; index++)
            {
                DataPoint dp1 = (index < endIndex) ? signal[index] : peak.EndPoint;
                double u = dp1.X;
                double v = dp1.Y - baseline.SignalValue(u);
                double h = u - x;

                zeroMoment += h * (v + y) / 2;
                firstMoment += h * (v * u + y * x) / 2;
                secondMoment += h * (v * u * u + y * x * x) / 2;

                y = v;
                x = u;
            }

            // The order matters: secondMoment uses the unnormalized firstMoment, so firstMoment is
            // divided only afterwards.
            secondMoment = (secondMoment - firstMoment * firstMoment / zeroMoment) / zeroMoment;
            firstMoment = firstMoment / zeroMoment;
        }

        /// <summary>
        /// Argument 0 selects the peaks and defaults to "total". "fixed" requires a peak name in
        /// argument 1 and resolves it with TryGetPeakOfName; any other value goes to the
        /// GetPeaks(string) overload.
        /// </summary>
        IList<IPeak> GetPeaks(IReportVariableArguments arguments)
        {
            string whichPeaks = arguments.GetStringEnumArgument(0, "total");
            IList<IPeak> peaks;
            if (whichPeaks == "fixed")
            {
                if (CurrentChromatogram == null)
                    throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_CHROMATOGRAM);

                if (arguments.Count < 2)
                    throw ReportUtilities.InvalidParameterCountException(2);

                string peakName = arguments[1].StringValue;
                IPeak peak = TryGetPeakOfName(peakName);
                // It is valid not to find a peak with the specified name - in this case
                // we have to return an empty peak list and not fail.
                peaks = new List<IPeak>();
                if (peak != null)
                    peaks.Add(peak);
            }
            else
                peaks = GetPeaks(whichPeaks);

            // Any selection that yields no peaks, including a "fixed" name that matched no peak,
            // ends with a missing-peaks exception, so callers never receive an empty list.
            if (peaks.Count == 0)
                throw new FormulaEvaluationException(PeakVariableResources.ERR_MISSING_PEAKS);

            return peaks;
        }


        /// <summary>
        /// Try to extract a peak of specified name from current chromatogram.
        /// </summary>
        /// <param name="searchedName">Name of peak to extract.</param>
        /// <returns>The peak found or null otherwise.</returns>
        /// <exception cref="FormulaEvaluationException">In case of unresolved component name or other error condition.</exception>
        private IPeak TryGetPeakOfName(string searchedName)
        {
            if (CurrentChromatogram == null)
                throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_CHROMATOGRAM);

            if (CurrentProcessingMethod == null)
                throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_PROCESSING_METHOD);

            // An exact peak-name match on the current chromatogram takes precedence over any
            // component lookup.
            IPeak peak = CurrentChromatogram.Peaks.GetPeakByName(searchedName);
            if (peak != null)
                return peak;

            // Component names match case-insensitively under the invariant culture. Several
            // components can share a name, and GetFirstComponent picks one of them below.
            var components = new List<IComponent>(CurrentProcessingMethod.Components.Where(
                c => string.Equals(c.Name.Value, searchedName, StringComparison.InvariantCultureIgnoreCase)));

            if (components.Count == 0)
            {
                throw new FormulaEvaluationException(string.Format(
                    PeakVariableResources.ERR_NO_COMPONENT_WITH_NAME, searchedName));
            }

            if (ChannelHelpers.IsComponentTrace(CurrentChromatogram.Signal))
            {
                // Component traces

                IComponent component = GetFirstComponent(components);
                // On a component-trace chromatogram, a component with mass traces is resolved on
                // the trace type of the current chromatogram; otherwise it is resolved on its
                // regular channel.
                if (ComponentTraces.HasAnyComponentMassTracesSpecified(component))
                {
                    int bestTr = GetTraceType(CurrentChromatogram);
                    return TryGetPeakForComponentTrace(component, bestTr);
                }
                return TryGetPeakForComponentRegularChannel(component);
            }
            else
            {
                // Regular chromatogram
                string currentChannel = CurrentChromatogram.Channel.ChannelName;
                // If a matching component is defined for this channel but no peak by that name was
                // found above, the component has no peak here. Null is returned instead of
                // searching other channels.
                if (components.Any(c => IsDefinedForChannel(c, currentChannel)))
                    return null;

                IComponent refComponent = GetFirstComponent(components);
                // Otherwise, the first matching component is resolved on its own channel, using
                // trace 0 for "MS_Quantitation" components.
                if (IdEquals(refComponent.Channel.Value, "MS_Quantitation"))
                {
                    peak = TryGetPeakForComponentTrace(refComponent, 0);
                    return peak;
                }
                return TryGetPeakForComponentRegularChannel(refComponent);
            }
        }


    }
}
