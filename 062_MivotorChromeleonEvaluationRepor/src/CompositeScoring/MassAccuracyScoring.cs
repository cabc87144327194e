using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ChromeleonData = Mivotor.Chromeleon.Data;
using ReportData = Mivotor.Common.ReportFormula.Categories;
using BrimerelFisher.CommonCore.Data.Business;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    /// <summary>
    /// Scores a component by checking every confirming mass trace against its theoretical mass.
    /// Each failed trace adds one message to ErrorDescriptions.
    /// </summary>
    internal class MassAccuracyScoring : IScoring
    {
        #region Fields

        /// <summary>
        /// This list is never cleared in this class, so messages from earlier Confirm calls on the
        /// same instance stay, and they make later calls return false.
        /// </summary>
        private readonly List<string> m_ErrorDescriptions = new List<string>();

        #endregion

        #region Properties

        public IEnumerable<string> ErrorDescriptions
        {
            get { return m_ErrorDescriptions; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when no error message has been collected. Null arguments throw.
        /// Missing injection, processing method, mass traces or a bad unit parameter add one
        /// message and stop at once.
        /// </summary>
        public bool Confirm(IChromatogram chromatogram, IComponent component, IEnumerable<IValue> parameters)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // get injection
            IInjection injection = chromatogram.Injection;
            if (injection == null)
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoInjection);
                return false;
            }

            // get processing method
            IProcessingMethod processingMethod = ComponentHelper.GetProcessingMethod(component);
            if (processingMethod == null)
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoProcessingMethod);
                return false;
            }

            // get the mass traces of the component
            ComponentTraces componentTraces = ComponentTraces.CreateComponentMassTraces(component);
            // A null result and an empty channel list are both treated as "no mass traces".
            if (componentTraces == null || componentTraces.Channels.Count == 0)
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoMassTraces);
                return false;
            }

            // get the IMSRawItem
            IMSRawItem rawItem = injection.MSRawItems.First();

            // get the mass tolerance
            IMassTolerance massTolerance = processingMethod.MsSettings.MassTolerance;

            // get the mass accuracy unit parameter
            string unitValue = CompositeScoringExtensions.GetMassAccuracyUnit(parameters).Value;
            MassToleranceUnit massToleranceUnit;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings. An unparsable
            // unit stops the whole check before any trace is looked at.
            if (!Enum.TryParse(unitValue, out massToleranceUnit))
            {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorInvalidMassUnit);
                return false;
            }

            // get the mass accuracy threshold parameter
            double threshold = CompositeScoringExtensions.GetMassAccuracyThreshold(parameters).Value.GetValueOrDefault();

            // get the component's mass trace settings list
            var massTraceSettingsList = component.MassTraceExtractionSettings.MassTraceSettingsList;

            // start with the first confirming trace
            int firstConfirmingIndex = componentTraces.QuantificationChannel == null ? 0 : 1;
            // When a quantification channel exists it sits at channel 0, so the loop starts at 1
            // and only confirming traces are checked. Without one, every channel counts as
            // confirming.
            for (int i = firstConfirmingIndex; i < componentTraces.Channels.Count; i++)
            {
                IChannel channel = componentTraces.Channels[i];
                IMassTraceSettings traceSettings = massTraceSettingsList.FirstOrDefault(item => item.Id == channel.TraceId);
                if (traceSettings == null)
                {
                    // A channel with no matching trace settings is skipped and adds no error, so
                    // it cannot make the result fail.
                    continue;
                }

                // An empty string means this trace passed. Any branch below that finds a problem
                // replaces it.
                string errorDescription = string.Empty;

                // get the theoretical mass (TargetMass) of the mass trace
                // we use the first MassRange here because we only have one at this point (single-ion acquisition only)
                IMsMassRange productMassRange = traceSettings.SignalExtraction.ProductMassRanges.FirstOrDefault();
                if (productMassRange == null)
                {
                    errorDescription = string.Format(CultureInfo.CurrentCulture,
                        CompositeScoringResources.FormatMissingTheoreticalMassError,
                        componentTraces.GetConfirmingTraceNumber(i));
                }
                else
                {
                    // get the confirmation peak
                    IPeak confirmationPeak = CompositeScoringExtensions.GetConfirmationPeak(injection, componentTraces, i, out errorDescription);
                    // When no peak is found, GetConfirmationPeak supplies the message through its
                    // out parameter, so no extra error is built here.
                    if (confirmationPeak != null)
                    {
                        // calculate the mass accuracy between the apex position of the measured mass trace peak and the theoretical mass of the component
                        // use tolerant mass for a wide enough mass spec window, do not use tolerant mass for actual threshold comparison
                        double theoreticalMass = productMassRange.Low;
                        // The threshold parameter is turned into an absolute mass window around
                        // the theoretical mass, in the parsed unit. A missing threshold reads as
                        // 0.
                        double toleranceMass = ProcessingMethodExtensions.GetToleranceMass(theoreticalMass, threshold, massToleranceUnit);
                        double? massAccuracy = CalculateMassAccuracy(rawItem, confirmationPeak, theoreticalMass, massTolerance,
                            traceSettings.SignalExtraction.AutoFilter);
                        // A deviation that cannot be measured (null) counts as a failure, just
                        // like one above the tolerance mass.
                        if (!massAccuracy.HasValue || Math.Abs(massAccuracy.Value) > toleranceMass)
                        {
                            errorDescription = string.Format(CultureInfo.CurrentCulture,
                                CompositeScoringResources.FormatMassAccuracyError,
                                componentTraces.GetConfirmingTraceNumber(i));
                        }
                    }
                }

                // Collecting per trace instead of returning early lets every failing confirming
                // trace be reported in one pass.
                if (!string.IsNullOrEmpty(errorDescription))
                {
                    m_ErrorDescriptions.Add(errorDescription);
                }
            }

            // check if for all confirmation peaks the criteria are met
            return !m_ErrorDescriptions.Any();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Returns the signed deviation in mass units between the most intense centroid inside the
        /// tolerant range at the peak apex and the theoretical mass. Returns null when no spectrum
        /// is available or the scan axis does not fully cover the tolerant range.
        /// </summary>
        private static double? CalculateMassAccuracy(IMSRawItem rawItem, IPeak peak, double theoreticalMass, IMassTolerance massTolerance,
            string autoFilter)
        {
            double? massAccuracy = null;

            // we create a mass spectrum evaluator from the peak's chromatogram and the measured mass spectrum
            MassSpectrumEvaluator massSpectrumEvaluator = new MassSpectrumEvaluator(rawItem, peak.Chromatogram,
                new MassSpectrumFilter(autoFilter));

            // get the measured mass: the point of maximum intensity in the mass spectrum collected at the peak's apex position
            IMassSpectrum peakSpectrum = massSpectrumEvaluator.GetPeakSpectrum(peak, peak.ApexPoint.X) as IMassSpectrum;
            // The cast yields null for non-mass spectra, and the result then stays null.
            if (peakSpectrum != null)
            {
                // get the tolerant mass range
                IMsMassRange tolerantMassRange = massTolerance.GetTolerantMassRange(theoreticalMass);

                // check if the peak spectrum contains the tolerant mass range, do not calculate mass accuracy otherwise
                // spectrum has the target mass:
                // - not in scan range
                // - not in data point range
                // - no data points (after all possible filtering)
                if (peakSpectrum.ScanAxis.Min.EpsilonLessOrEqual(tolerantMassRange.Low)
                    && peakSpectrum.ScanAxis.Max.EpsilonGreaterOrEqual(tolerantMassRange.High))
                {
                    // The scan axis covering the range is not enough. The actual data points are
                    // checked again in the overload, after filtering and centroiding.
                    massAccuracy = CalculateMassAccuracy(peakSpectrum, theoreticalMass, tolerantMassRange);
                }
            }

            return massAccuracy;
        }

        /// <summary>
        /// Returns null when there are no centroid points or when the tolerant range lies wholly
        /// outside the data point span. Partial overlap is enough.
        /// </summary>
        private static double? CalculateMassAccuracy(IMassSpectrum spectrum, double theoreticalMass, IMsMassRange tolerantMassRange)
        {
            double? massAccuracy = null;

            // Centroiding gives one point per mass peak, so the maximum-intensity search below
            // picks a peak position and not a profile sample.
            IDataPointList centroidDataPoints = ToCentroidDataPoints(spectrum);
            // An empty or missing point list gives null, which callers treat as "n.a." or as a
            // failure.
            if (centroidDataPoints != null && centroidDataPoints.Count > 0)
            {
                // get the real data point range of the centroid mass spectrum
                double dataPointMin = centroidDataPoints.First().X;
                // First and last are taken as the span, so the list is expected to be sorted by
                // mass.
                double dataPointMax = centroidDataPoints.Last().X;

                // proceed only if the tolerant mass range overlaps the data point range of the mass spec
                bool lowInDataPointRange = tolerantMassRange.Low.EpsilonGreaterOrEqual(dataPointMin) && 
                                           tolerantMassRange.Low.EpsilonLessOrEqual(dataPointMax);
                bool highInDataPointRange = tolerantMassRange.High.EpsilonGreaterOrEqual(dataPointMin) && 
                                            tolerantMassRange.High.EpsilonLessOrEqual(dataPointMax);
                // Either end inside the data span, or the whole span inside the range, is enough.
                // The clamping below then limits the search to the overlap.
                if (lowInDataPointRange || highInDataPointRange ||
                    (tolerantMassRange.Low.EpsilonLessOrEqual(dataPointMin) && tolerantMassRange.High.EpsilonGreaterOrEqual(dataPointMax)))
                {
                    // find the data points that fall into the tolerant mass range
                    double low = Math.Max(tolerantMassRange.Low, dataPointMin);
                    // Clamping to the data span keeps both index lookups inside the list.
                    int lowIndex = centroidDataPoints.IndexAtOrAfter(low);
                    double high = Math.Min(tolerantMassRange.High, dataPointMax);
                    int highIndex = centroidDataPoints.IndexAtOrBefore(high);
                    
                    // may happen if no data point falls into the tolerant mass range
                    if (highIndex < lowIndex)
                    {
                        highIndex = lowIndex - 1;
                    }

                    // get the data point with maximum intensity in the given mass range
                    IEnumerable<Mivotor.Chromeleon.RawData.DataPoint> maxDataPoints = centroidDataPoints.Skip(lowIndex).Take(highIndex - lowIndex + 1)
                        .OrderByDescending(point => point.Y);

                    // calculate the deviation from the theoretical mass
                    if (maxDataPoints.Any())
                    {
                        // This is a signed difference. For example, measured 500.0025 against
                        // theoretical 500.0000 gives +0.0025, and 499.9975 gives -0.0025.
                        massAccuracy = maxDataPoints.First().X - theoreticalMass;
                    }
                }
            }

            return massAccuracy;
        }

        /// <summary>
        /// Converts a given mass spectrum to a centroid mass spectrum.
        /// </summary>
        private static IDataPointList ToCentroidDataPoints(IMassSpectrum spectrum)
        {
            // Spectra that are already centroid are returned unchanged. Profile spectra use the
            // scan's stored centroid stream first and are centroided on the fly only when none is
            // stored.
            if (!spectrum.IsCentroid)
            {
                CentroidStream centroidStream = null;
                if (spectrum.Scan.HasCentroidStream)
                {
                    centroidStream = spectrum.Scan.CentroidScan;
                }
                else
                {
                    Scan centroidScan = Scan.ToCentroid(spectrum.Scan);
                    if (centroidScan != null)
                    {
                        centroidStream = centroidScan.CentroidScan;
                    }
                }

                // Masses and intensities are paired by index, so they must be non-empty and of
                // equal length. Otherwise the original spectrum is used instead.
                if (centroidStream != null && centroidStream.Masses != null && centroidStream.Intensities != null && 
                    centroidStream.Masses.Length > 0 && centroidStream.Masses.Length == centroidStream.Intensities.Length)
                {
                    var data = new DataPointList(centroidStream.Masses.Length);
                    for (int i = 0; i < centroidStream.Masses.Length; i++)
                    {
                        // convert the centroid stream values to raw data points
                        Mivotor.Chromeleon.RawData.DataPoint point = new Mivotor.Chromeleon.RawData.DataPoint(centroidStream.Masses[i],
                            centroidStream.Intensities[i]);
                        data.Add(point);
                    }
                    return data;
                }
            }
            // Reached for centroid input and whenever conversion gave nothing usable, so callers
            // may still receive profile points.
            return spectrum;
        }

        #endregion

        #region Mass Accuracy Implementation

        /// <summary>
        /// The parameter ID.
        /// </summary>
        public const string MassAccuracyId = "massAccuracy";

        /// <summary>
        /// Creates the report variable description for mass accuracy.
        /// </summary>
        /// <param name="isPeptide">Flag indicating whether or not the description is for peptides.</param>
        /// <returns>The report variable description.</returns>
        public static ReportData.IReportVariableDescription CreateMassAccuracy(bool isPeptide)
        {
            // Peptides index confirming isotopes and other components index confirming peaks. Both
            // take the index argument built with true.
            var massAccuracyArguments = isPeptide ? ConfirmingPeakIndexParameter.Isotope.Create(true) : ConfirmingPeakIndexParameter.Peak.Create(true);
            var massAccuracy = new ReportData.ReportVariableDescription(MassAccuracyId, CompositeScoringResources.MassAccuracy,
                CompositeScoringResources.MassAccuracy_Header, ReportValue.ValueType.Both, "\"ppm\"", "0.00",
                massAccuracyArguments, 385);
            return massAccuracy;
        }

        /// <summary>
        /// Computes the mass accuracy of a given confirming peak of a given component.
        /// </summary>
        /// <param name="arguments">The report formula arguments containing the confirming peak index as first parameter if specified.</param>
        /// <param name="chromatogram">The chromatogram.</param>
        /// <param name="component">The component.</param>
        /// <returns>The report value for mass accuracy.</returns>
        public static ReportValue Compute(IReportVariableArguments arguments, IChromatogram chromatogram, IComponent component)
        {
            // validate arguments
            if (component == null)
            {
                // Failures here return error report values instead of throwing, so a report cell
                // shows the reason.
                return ReportUtilities.Error(CompositeScoringResources.ErrorNoComponent);
            }
            if (chromatogram == null)
            {
                return ReportUtilities.Error(CompositeScoringResources.ErrorNoChromatogram);
            }
            IInjection injection = chromatogram.Injection;
            if (injection == null)
            {
                return ReportUtilities.Error(CompositeScoringResources.ErrorNoInjection);
            }
            IProcessingMethod processingMethod = ComponentHelper.GetProcessingMethod(component);
            if (processingMethod == null)
            {
                return ReportUtilities.Error(CompositeScoringResources.ErrorNoProcessingMethod);
            }
            ComponentTraces traces = ComponentTraces.CreateComponentMassTraces(component);
            if (traces == null || traces.Channels.Count == 0)
            {
                return ReportUtilities.Error(CompositeScoringResources.ErrorNoMassTraces);
            }

            // compute mass accuracy
            if (arguments.Count == 0)
            {
                // With no argument the quantification peak is reported. With an argument the
                // report uses the confirming peak at that 1-based index.
                return ComputeQuantitationPeakMassAccuracy(component, injection, processingMethod, traces);
            }
            return ComputeConfirmingPeakMassAccuracy(arguments, component, injection, processingMethod, traces);
        }

        /// <summary>
        /// Reports the quantification peak's deviation in ppm. "n.a." means no quan peak settings
        /// or a deviation that cannot be measured. An error text means the mass or peak is missing.
        /// </summary>
        private static ReportValue ComputeQuantitationPeakMassAccuracy(IComponent component, IInjection injection,
            IProcessingMethod processingMethod, ComponentTraces traces)
        {
            // get the component's mass trace extraction settings and its quan peak settings
            IMassTraceExtractionSettings massTraceExtractionSettings = component.MassTraceExtractionSettings;
            IMassTraceSettings massTraceSettings = massTraceExtractionSettings.QuanPeak;
            if (massTraceSettings == null)
            {
                // "n.a." is a plain value, not an error, so a component without a quan peak does
                // not show as failed.
                return new ReportValue("n.a.");
            }

            // get the theoretical mass (TargetMass) of the quan peak's mass trace
            // we use the first MassRange here because we only have one at this point (single-ion acquisition only)
            IMsMassRange productMassRange = massTraceSettings.SignalExtraction.ProductMassRanges.FirstOrDefault();
            if (productMassRange == null)
            {
                return new ReportValue(CompositeScoringResources.ErrorMissingTheoreticalMass);
            }
            double theoreticalMass = productMassRange.Low;

            // get IMSRawItem
            IMSRawItem rawItem = injection.MSRawItems.First();

            // get the mass tolerance
            IMassTolerance massTolerance = processingMethod.MsSettings.MassTolerance;

            // get the quantification peak
            string errorDescription;
            IPeak peak = CompositeScoringExtensions.GetQuantificationPeak(injection, traces, out errorDescription);
            // Success is judged by the error text, not by the peak being non-null.
            if (!string.IsNullOrEmpty(errorDescription))
            {
                return new ReportValue(errorDescription);
            }

            // calculate the mass accuracy between the apex position of the measured peak and the theoretical mass of the component
            double? massAccuracy = CalculateMassAccuracy(rawItem, peak, theoreticalMass, massTolerance, massTraceSettings.SignalExtraction.AutoFilter);
            if (!massAccuracy.HasValue)
            {
                return new ReportValue("n.a.");
            }
            // calculate the mass accuracy in parts-per-million
            return new ReportValue(massAccuracy.Value / (theoreticalMass / 1e6));
        }

        /// <summary>
        /// Same ppm result as for the quantification peak, but for the confirming trace chosen by
        /// the argument.
        /// </summary>
        private static ReportValue ComputeConfirmingPeakMassAccuracy(IReportVariableArguments arguments, IComponent component, 
            IInjection injection, IProcessingMethod processingMethod, ComponentTraces traces)
        {
            // get the confirming peak index parameter
            ReportValue errorReportValue;
            // The argument is 1-based. Subtracting 1 and clamping at 0 makes 0 and 1 both select
            // the first confirming peak, and negative values do the same.
            int confirmingIndex = Math.Max(ConfirmingPeakIndexParameter.GetValue(arguments, out errorReportValue) - 1, 0);
            if (errorReportValue != null)
            {
                return errorReportValue; // bad parameter
            }

            // calculate the channel index for the confirming peak
            int channelIndex = traces.QuantificationChannel == null ? confirmingIndex : confirmingIndex + 1;
            if (channelIndex >= traces.Channels.Count)
            {
                // An index past the last channel is reported as "n.a.", not as an error.
                return new ReportValue("n.a."); // the confirming peak is not available
            }

            // get the component's mass trace settings list
            IChannel channel = traces.Channels[channelIndex];
            IMassTraceExtractionSettings massTraceExtractionSettings = component.MassTraceExtractionSettings;
            var massTraceSettingsList = massTraceExtractionSettings.MassTraceSettingsList;
            IMassTraceSettings massTraceSettings = massTraceSettingsList.FirstOrDefault(item => item.Id == channel.TraceId);
            if (massTraceSettings == null)
            {
                return new ReportValue("n.a.");
            }

            // get the theoretical mass (TargetMass) of the confirming peak's mass trace
            // we use the first MassRange here because we only have one at this point (single-ion acquisition only)
            IMsMassRange productMassRange = massTraceSettings.SignalExtraction.ProductMassRanges.FirstOrDefault();
            if (productMassRange == null)
            {
                // The trace number here is derived from the channel index, so it matches the
                // numbering used in the Confirm messages.
                string errorDescription = string.Format(CultureInfo.CurrentCulture,
                    CompositeScoringResources.FormatMissingTheoreticalMassError,
                    traces.GetConfirmingTraceNumber(channelIndex));
                return new ReportValue(errorDescription);
            }
            double theoreticalMass = productMassRange.Low;

            // get IMSRawItem
            IMSRawItem rawItem = injection.MSRawItems.First();

            // get the mass tolerance
            IMassTolerance massTolerance = processingMethod.MsSettings.MassTolerance;

            // get the confirming peak
            string errorDescription2;
            IPeak confirmationPeak = CompositeScoringExtensions.GetConfirmationPeak(injection, traces, channelIndex, out errorDescription2);
            // As for the quantification peak, the error text decides. A peak returned together
            // with a message is not used.
            if (!string.IsNullOrEmpty(errorDescription2))
            {
                return new ReportValue(errorDescription2);
            }

            // calculate the mass accuracy between the apex position of the measured peak and the theoretical mass of the component
            double? massAccuracy = massAccuracy = CalculateMassAccuracy(rawItem, confirmationPeak, theoreticalMass, massTolerance,
                massTraceSettings.SignalExtraction.AutoFilter);
            if (!massAccuracy.HasValue)
            {
                return new ReportValue("n.a.");
            }
            // calculate the mass accuracy in parts-per-million
            return new ReportValue(massAccuracy.Value / (theoreticalMass / 1e6));
        }
        #endregion
    }
}
