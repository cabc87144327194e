/*
 * Computes peak-level report values: apex spectra from a spectrum evaluator or from MS raw data,
 * relative area or height with an optional normalization formula, peak purity ratio figures, and
 * mass-trace confirmation of the current component. The confirmation members share one path:
 * ComponentTraces is built from Component, a channel is chosen by trace number, CurrentInjection
 * turns the channel into a chromatogram, and PeakHelper finds the peak assigned to Component in
 * it. The confirmation ratio divides the confirmation peak's response by the quantification peak's
 * response, using the integration type from PeakIdentification. A trace then passes if that ratio
 * lies in its configured window and both apex times lie within the coelution tolerance. For
 * imported data, several values are looked up by name through CheckForAdditionalValue instead of
 * being calculated.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using CalibrationHelper = Mivotor.Chromeleon.Evaluation.Calibration.CalibrationHelper;
using IQuery = Mivotor.Chromeleon.Data.IInjectionQueryDataItem;
using MethodChannel = Mivotor.Chromeleon.Data.IChannel;
using MethodChromatogram = Mivotor.Chromeleon.Data.IChromatogram;
using MethodComponent = Mivotor.Chromeleon.Data.IComponent;
using MethodIntegrationType = Mivotor.Chromeleon.Data.IntegrationType;
using MsNoiseReductionMode = Mivotor.Chromeleon.Data.MsNoiseReductionMode;
using MsNoiseReductionSettings = Mivotor.Chromeleon.Data.IMsNoiseReduction;
using Parameters = Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrometryReportObject;
using PeakIntegrationType = Mivotor.Chromeleon.Evaluation.Calibration.IntegrationTypes;
using WindowInterpretation = Mivotor.Chromeleon.Data.WindowInterpretation;



namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public partial class PeakReportObject : ReportObjectBase
    {
        #region Custom Methods

        /// <summary>
        /// Takes the spectrum at the peak apex time (Peak.ApexPoint.X) and passes the background
        /// subtraction choice to the evaluator; Peak must be set, since its apex is read without a
        /// check.
        /// </summary>
        private ReportValue ComputePeakSpectrum(ISpectrumEvaluator evaluator, bool useBackgroundSubtraction)
        {
            var spectrum = evaluator.GetPeakSpectrum(Peak, Peak.ApexPoint.X, useBackgroundSubtraction);
            var reportObject = new SpectrumReportObject(spectrum);
            return new ReportValue(reportObject);
        }

        /// <summary>
        /// Same as the overload above, but without a background subtraction flag, so the evaluator
        /// decides.
        /// </summary>
        private ReportValue ComputePeakSpectrum(ISpectrumEvaluator evaluator)
        {
            var spectrum = evaluator.GetPeakSpectrum(Peak, Peak.ApexPoint.X);
            var reportObject = new SpectrumReportObject(spectrum);
            return new ReportValue(reportObject);
        }

        /// <summary>
        /// Virtual, so derived report objects can supply their own evaluator; the default asks the
        /// SpectrumEvaluator factory for one bound to CurrentChromatogram.
        /// </summary>
        protected internal virtual ISpectrumEvaluator GetSpectrumEvaluator(DetectorType detectorType,
            ISpectrumFilter filter)
        {
            return SpectrumEvaluator.GetSpectrumEvaluator(CurrentChromatogram, detectorType, filter);
        }

        /// <summary>
        /// Returns 100 times this peak's selected value over the sum of that value across
        /// GetPeaks(arguments); e.g. with areas 5, 10 and 5 in the set and this peak at 5, the
        /// result is 100*5/20 = 25. Argument 0 selects the basis (default "total"), and an optional
        /// later argument gives a normalization formula that scales every value before summing.
        /// </summary>
        private ReportValue ComputeRelativeHeightOrArea(IReportVariableArguments arguments, string identifier, Func<Data.IPeak, double> valueSelector)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            // default: Calculate the relative area/height on datapoints basis.
            string stringBasis = ReportUtilities.GetStringEnumArgument(arguments, 0, "total");

            // Imported results are not recalculated; the stored value is looked up by a name
            // combined from the identifier and the basis string.
            if (IsImportedData)
                return CheckForAdditionalValue(Brimerel.ImportFramework.BaseImportFramework.BaseImportSupport.BuildName(identifier, stringBasis));

            // With the "fixed" basis the normalization formula is read from position 2, otherwise
            // from position 1; e.g. ("total", "rf") reads "rf" from position 1.
            int normalizationStringIndex = stringBasis == "fixed" ? 2 : 1;

            var peaks = GetPeaks(arguments);

            double peakValue;
            double basisValue;
            // Normalization is used only when the argument list reaches the formula position.
            if (normalizationStringIndex < arguments.Count)
            {
                string normalizationFormulaArgument = ReportUtilities.GetStringArgument(arguments,
                    normalizationStringIndex, normalizationStringIndex);
                ReportFormula normalizationFormula = GetNormalizationFactorFormula(normalizationFormulaArgument);

                // This peak falls back to NaN when its factor is not numeric, so the whole result
                // becomes NaN, while peaks in the basis fall back to 0 and simply drop out of the
                // sum.
                peakValue = valueSelector(Peak)*
                            GetNormalizationFactor(Peak, normalizationFormula, double.NaN, Query, CustomFormulaSource);
                basisValue = peaks.Sum(p => valueSelector(p)*GetNormalizationFactor(p, normalizationFormula, 0.0, Query, CustomFormulaSource));
            }
            else
            {
                peakValue = valueSelector(Peak);
                basisValue = peaks.Sum(p => valueSelector(p));
            }

            return CreateReportValue(100*peakValue/basisValue, identifier);
        }

        /// <summary>
        /// "rf", in any letter case, is expanded to the component response factor formula; any
        /// other text is parsed as a formula with the invariant parser localization.
        /// </summary>
        private static ReportFormula GetNormalizationFactorFormula(string argument)
        {
            string formulaString = argument;
            if (argument.Equals("rf", StringComparison.OrdinalIgnoreCase))
                formulaString = "component.response_factor";

            return new ReportFormula(ReportFormula.InvariantParserLocalization, formulaString);
        }

        /// <summary>
        /// Evaluates the formula against a PeakReportContext built for the given peak, so formula
        /// terms resolve against that peak rather than the current one; a null peak or a
        /// non-numeric result returns defaultValue.
        /// </summary>
        private static double GetNormalizationFactor(Data.IPeak peak, ReportFormula formula, double defaultValue, IQuery query, Data.ICustomFormulaSource customFormulaSource)
        {
            var result = defaultValue;

            if (peak != null)
            {
                // Rebuild the report context so it contains a PeakReportContext.
                ReportContext.PeakReportContext peakContext = new PeakReportContext(peak, query, customFormulaSource);

                ReportValue normalizationValue = formula.ComputeResult(peakContext);

                if (normalizationValue.IsNumeric)
                    result = normalizationValue.NumericValue;
            }

            return result;
        }

        /// <summary>
        /// Reports the mean ratio from the peak purity results, or a can't-compute error when no
        /// ratio was produced.
        /// </summary>
        private ReportValue ComputePeakRatioMeanValue()
        {
            if (IsImportedData)
                return CheckForAdditionalValue("ratio");

            PeakPurityResults peakPurityResults = GetPeakPurityResults();
            return peakPurityResults.Ratio == null
                ? ReportUtilities.CantComputeError("ratio")
                : new ReportValue(peakPurityResults.Ratio.Value);
        }

        /// <summary>
        /// Gives the relative standard deviation in percent: Ratio_Rsd / Ratio * 100, e.g. 0.02 /
        /// 0.5 * 100 = 4. A missing or non-positive mean ratio yields a can't-compute error instead
        /// of a division.
        /// </summary>
        private ReportValue ComputeRsdPeakRatio()
        {
            if (IsImportedData)
                return CheckForAdditionalValue("rsd_ratio");

            PeakPurityResults peakPurityResults = GetPeakPurityResults();
            return peakPurityResults.Ratio_Rsd != null && peakPurityResults.Ratio != null && peakPurityResults.Ratio > 0
                ? new ReportValue(peakPurityResults.Ratio_Rsd.Value/peakPurityResults.Ratio.Value*100.0)
                : ReportUtilities.CantComputeError("rsd_ratio");
        }

        /// <summary>
        /// Builds the mass spectrum at the peak apex from the first MS raw item of the current
        /// injection, with an optional baseline correction and an optional noise reduction. No
        /// injection, no MS raw items or no spectrum all leave value null, which becomes the
        /// no-mass-spectrum error at the end.
        /// </summary>
        private ReportValue GetMassSpectrum(IReportVariableArguments arguments)
        {
            if (Peak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            ReportValue value = null;
            if (CurrentInjection != null && CurrentInjection.MSRawItems.Count > 0)
            {
                // Backwards compatibility: Convert objectoriented arguments into string array.
                string[] parameterArguments = Parameters.ToParameterArguments(arguments);
                var parameters = new PeakMassSpectrumParameters();
                // Parsing with the invariant localization makes numeric arguments independent of
                // the UI culture.
                parameters.Parse(parameterArguments, ReportFormula.InvariantParserLocalization);

                IMSRawItem msRawItem = CurrentInjection.MSRawItems.FirstOrDefault();
                if (msRawItem != null)
                {
                    var evaluator = new MassSpectrumEvaluator(msRawItem, CurrentChromatogram,
                        new MassSpectrumFilter(parameters.SpectrumFilter));

                    // Baseline correction is requested only when the parsed mode equals
                    // BaselineCorrection.
                    var spectrum =
                        evaluator.GetPeakSpectrum(Peak, Peak.ApexPoint.X,
                            parameters.BaselineCorrection ==
                            UVSpectrumParameters.BaselineCorrectionMode.BaselineCorrection);

                    if (spectrum != null)
                    {
                        IMassSpectrum massSpectrum = spectrum as IMassSpectrum;

                        // Noise reduction runs only when settings were given and the chosen
                        // settings have a mode other than None; it then uses the averaging filter.
                        if (parameters.NoiseReductionSettings != null)
                        {
                            MsNoiseReductionSettings noiseReduction = null;
                            // With UseProcessingMethod the settings come from the injection's
                            // processing method; if there is no processing method or no MS
                            // settings, noiseReduction stays null and the spectrum is left
                            // unchanged.
                            if (parameters.NoiseReductionSettings.UseProcessingMethod)
                            {
                                var processingMethod = CurrentInjection.TryGetProcessingMethod();

                                if (processingMethod != null && processingMethod.MsSettings != null)
                                    noiseReduction = processingMethod.MsSettings.NoiseReduction;
                            }
                            else
                                noiseReduction = parameters.NoiseReductionSettings.NoiseReduction;

                            if (noiseReduction != null && noiseReduction.Mode != MsNoiseReductionMode.None)
                            {
                                massSpectrum = MassSpectrumUtilities.ReduceNoise(massSpectrum, noiseReduction, NoiseReductionMethod.AveragingFilter);
                            }
                        }

                        value = new ReportValue(new MassSpectrum.MassSpectrumReportObject(massSpectrum, CurrentInjection));
                    }
                }
            }

            return value ?? ReportUtilities.Error(MassSpectrum.MassSpectrumResources.ERR_NO_MASS_SPECCTRUM);
        }

        /// <summary>
        /// Returns the confirmation ratio in percent; e.g. a quantification peak area of 100 and a
        /// confirmation peak area of 40 under Area integration give 40/100*100 = 40. The
        /// quantification channel is the traces' own quantification channel, or the first channel
        /// when none is set, and the confirmation channel comes from the trace argument. Every
        /// missing link returns its own error value.
        /// </summary>
        private ReportValue ComputePeakConfirmationRatioReportValue(IReportVariableArguments arguments)
        {
            if (Component == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_COMPONENT);

            ComponentTraces traces = ComponentTraces.CreateComponentMassTraces(Component);

            if (traces == null || traces.Channels.Count == 0)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_TRACES);

            MethodChannel quantificationMassTraceChannel = traces.QuantificationChannel;
            if (quantificationMassTraceChannel == null)
                quantificationMassTraceChannel = traces.Channels.ElementAtOrDefault(0);

            MethodChannel confirmationMassTraceChannel = TryGetConfirmationChannel(arguments, traces);

            if (confirmationMassTraceChannel == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_CONFIRMATION_TRACE);

            MethodChromatogram quantificationChromatogram = CurrentInjection.TryGetChromatogram(quantificationMassTraceChannel);
            MethodChromatogram confirmationChromatogram = CurrentInjection.TryGetChromatogram(confirmationMassTraceChannel);

            if (quantificationChromatogram == null || confirmationChromatogram == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);

            Data.IPeak quantificationPeak = PeakHelper.TryFindAssignedPeak(Component, quantificationChromatogram.Peaks);
            Data.IPeak confirmationPeak = PeakHelper.TryFindAssignedPeak(Component, confirmationChromatogram.Peaks);

            if (quantificationPeak == null || confirmationPeak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_ASSIGNED_PEAK);

            double ratioResult = 0;
            // A DivideByZeroException raised while computing the ratio is turned into a
            // division-by-zero error value instead of being propagated.
            try
            {
                ratioResult = CalculateConfirmationRatio(quantificationPeak, confirmationPeak);
            }
            catch (DivideByZeroException)
            {
                return ReportUtilities.Error(PeakVariableResources.ERR_DIVISIONBYZERO);
            }
            // NaN is what CalculateConfirmationRatio returns for integration types it does not
            // handle, so it is reported as an unknown evaluation type.
            if (double.IsNaN(ratioResult))
                return ReportUtilities.Error(PeakVariableResources.ERR_UNKNOWN_EVALUATIONTYPE);

            ratioResult *= 100;

            return new ReportValue(ratioResult);
        }

        /// <summary>
        /// Maps any error from the confirmation check to the "not confirmed" text, so this variable
        /// yields either the confirmed or the not-confirmed text and never an error value.
        /// </summary>
        private ReportValue ComputePeakConfirmationResult(IReportVariableArguments arguments)
        {
            var value = this.ComputePeakConfirmationResultReportValue(arguments);

            if (value.IsError)
                return new ReportValue(PeakVariableResources.PeakConfirmationResult_NotConfirmed);

            return value;
        }

        /// <summary>
        /// With no argument, every confirmation trace must pass; a numeric argument checks one
        /// trace by its number; any other argument is answered with "not confirmed".
        /// </summary>
        private ReportValue ComputePeakConfirmationResultReportValue(IReportVariableArguments arguments)
        {
            if (Component == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_COMPONENT);

            ComponentTraces traces = ComponentTraces.CreateComponentMassTraces(Component);

            if (traces == null || traces.Channels.Count == 0)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_TRACES);

            if (arguments.Count == 0)
                return this.ConfirmAllTraces(traces);

            // The cast truncates toward zero, so a trace number of 2.7 is treated as 2.
            if (arguments[0].IsNumeric)
                return this.ConfirmTrace(traces, (int)arguments[0].NumericValue);
            else
                return new ReportValue(PeakVariableResources.PeakConfirmationResult_NotConfirmed);
        }

        /// <summary>
        /// Returns true for confirmed, false for not confirmed and null when the result can't be
        /// determined. Here the quantification peak always comes from channel 0, and traceIndex
        /// must be at least 1. If the ratio check is disabled, finding both peaks is enough;
        /// otherwise the ratio must lie in the window and the apex times must agree within the
        /// coelution tolerance. A missing chromatogram, peak or trace settings gives null.
        /// </summary>
        private bool? PerformConfirmation(ComponentTraces traces, int traceIndex)
        {
            if (traces.Channels.Count < 2 || traceIndex < 1)
                return null;

            // Starts as false, and stays false when the ratio lies outside the window or the
            // apexes are too far apart.
            bool? result = false;

            MethodChannel quantificationMassTraceChannel = traces.Channels.FirstOrDefault();
            MethodChannel confirmationMassTraceChannel = traces.Channels.ElementAtOrDefault(traceIndex);

            MethodChromatogram quantificationChromatogram = CurrentInjection.TryGetChromatogram(quantificationMassTraceChannel);

            if (quantificationChromatogram == null)
                return null;

            Data.IPeak quantificationPeak = PeakHelper.TryFindAssignedPeak(Component, quantificationChromatogram.Peaks);

            if (quantificationPeak == null)
                return null;

            if (confirmationMassTraceChannel != null)
            {
                MethodChromatogram confirmationChromatogram = CurrentInjection.TryGetChromatogram(confirmationMassTraceChannel);
                if (confirmationChromatogram != null)
                {
                    Data.IPeak confirmationPeak = PeakHelper.TryFindAssignedPeak(Component, confirmationChromatogram.Peaks);
                    if (confirmationPeak != null)
                    {
                        // The trace settings are looked up by the same index that selected the
                        // confirmation channel.
                        IMassTraceSettings traceSettings = MsHelper.TryGetMassTraceSettingsByTraceNumber(Component.MassTraceExtractionSettings, traceIndex);

                        if (traceSettings == null)
                            result = null;
                        else if (traceSettings.PeakRatio.Enabled)
                        {
                            var ratio = this.CalculateConfirmationRatio(quantificationPeak, confirmationPeak);
                            var isInRatio = this.IsRatioWithinTolerance(ratio, traceSettings);

                            if (!isInRatio.HasValue)
                                result = null;
                            else if (isInRatio == true)
                            {
                                // E.g. apexes at 5.20 and 5.23 give a difference of 0.03 in
                                // absolute value, which passes with a tolerance of 0.05.
                                var difference = quantificationPeak.ApexPoint.X - confirmationPeak.ApexPoint.X;
                                var peakTimeTolerance = traceSettings.PeakRatio.IonCoelution.Value.Value;

                                if (Math.Abs(difference) <= peakTimeTolerance)
                                    result = true;
                            }
                            /*else we do not change the value as this mass trace is not confirmed. This does not
                             * mean the component is not confirmed, but just this particular trace*/
                        }
                        else
                            result = true;
                    }
                }
                else
                    result = null;
            }
            else
                result = null;

            return result;
        }

        /// <summary>
        /// Turns the user-facing trace number into the channel index PerformConfirmation expects.
        /// When there is no quantification channel the number is reduced by one; e.g. trace 2
        /// becomes index 1, while with a quantification channel trace 1 stays index 1.
        /// </summary>
        private ReportValue ConfirmTrace(ComponentTraces traces, int traceNo)
        {
            int traceIndex = traceNo;
            if (traces.QuantificationChannel == null)
            {
                traceIndex--;
            }

            var result = this.PerformConfirmation(traces, traceIndex);

            // An undetermined result is an error value here, which ComputePeakConfirmationResult
            // later shows as "not confirmed".
            if (!result.HasValue)
                return ReportUtilities.Error(PeakVariableResources.PeakConfirmationResult_CantComputeResult);

            if (result.Value)
                return new ReportValue(PeakVariableResources.PeakConfirmationResult_Confirmed);
            else
                return new ReportValue(PeakVariableResources.PeakConfirmationResult_NotConfirmed);
        }

        /// <summary>
        /// Checks channel indices 1 to Count-1 in order and stops at the first undetermined trace
        /// (error) or the first failing trace (not confirmed); e.g. with three channels, indices 1
        /// and 2 must both pass. Fewer than two channels leave nothing to confirm and give an
        /// error.
        /// </summary>
        private ReportValue ConfirmAllTraces(ComponentTraces traces)
        {
            int traceCount = traces.Channels.Count;

            if (traceCount < 2)
                return ReportUtilities.Error(PeakVariableResources.PeakConfirmationResult_CantComputeResult);

            for (int traceIndex = 1; traceIndex < traceCount; traceIndex++)
            {
                bool? result = this.PerformConfirmation(traces, traceIndex);

                if (!result.HasValue)
                    return ReportUtilities.Error(PeakVariableResources.PeakConfirmationResult_CantComputeResult);

                if (!result.Value)
                    return new ReportValue(PeakVariableResources.PeakConfirmationResult_NotConfirmed);
            }

            return new ReportValue(PeakVariableResources.PeakConfirmationResult_Confirmed);
        }

        /// <summary>
        /// Target and WindowWidth are percentages, and the borders are divided by 100 to compare
        /// with the fractional ratio; both borders are inclusive. With target 40 and width 10, an
        /// absolute window gives 0.30 to 0.50. A relative window takes 10 % of 40 = 4 and gives
        /// 0.36 to 0.44. A NaN ratio or missing settings give null.
        /// </summary>
        private bool? IsRatioWithinTolerance(double ratio, IMassTraceSettings traceSettings)
        {
            if (double.IsNaN(ratio))
                return null;

            if (traceSettings == null)
                return null;

            IPeakRatio peakRatioSettings = traceSettings.PeakRatio;
            double lowerBorder = 0.0;
            double upperBorder = 0.0;

            if (peakRatioSettings.WindowType == WindowInterpretation.Absolute)
            {
                lowerBorder = ((double)peakRatioSettings.Target - (double)peakRatioSettings.WindowWidth) / 100.0;
                upperBorder = ((double)peakRatioSettings.Target + (double)peakRatioSettings.WindowWidth) / 100.0;
            }
            else
            {
                double widthDifference = ((double)peakRatioSettings.Target * (double)peakRatioSettings.WindowWidth) / 100.0;
                lowerBorder = ((double)peakRatioSettings.Target - widthDifference) / 100.0;
                upperBorder = ((double)peakRatioSettings.Target + widthDifference) / 100.0;
            }

            if (ratio >= lowerBorder && ratio <= upperBorder)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A numeric argument n selects channel n when a quantification channel exists and channel
        /// n-1 otherwise; a number outside the list, or a non-numeric argument, gives null.
        /// </summary>
        private MethodChannel TryGetConfirmationChannel(IReportVariableArguments arguments, ComponentTraces traces)
        {
            MethodChannel requestedMassTraceChannel = null;

            if (arguments.Count == 0)
            {
                // The second trace (index 1) always is the first confirmation trace.
                requestedMassTraceChannel = traces.Channels.ElementAtOrDefault(1);
            }
            else if (arguments[0].IsNumeric)
            {
                MethodChannel quantificationMassTraceChannel = traces.QuantificationChannel;
                if (quantificationMassTraceChannel == null)
                {
                    requestedMassTraceChannel = traces.Channels.ElementAtOrDefault((int) arguments[0].NumericValue - 1);
                }
                else
                {
                    requestedMassTraceChannel = traces.Channels.ElementAtOrDefault((int) arguments[0].NumericValue);
                }
            }

            return requestedMassTraceChannel;
        }

        /// <summary>
        /// The ratio is confirmation response over quantification response, chosen by the current
        /// integration type. Area and Height divide directly. CEArea first divides each area by its
        /// apex time; e.g. 100 at 5 min gives 20 and 60 at 6 min gives 10, so the ratio is 10/20 =
        /// 0.5. Relative types go through CalculateRelativeRatio, and any other type returns NaN.
        /// </summary>
        private double CalculateConfirmationRatio(Data.IPeak peak, Data.IPeak confirmationPeak)
        {
            if (peak == null)
                throw new ArgumentNullException(nameof(peak));
            if (confirmationPeak == null)
                throw new ArgumentNullException(nameof(confirmationPeak));

            switch (PeakIdentification.Integration.Type)
            {
                case MethodIntegrationType.Area:
                    return confirmationPeak.Area/peak.Area;
                case MethodIntegrationType.Height:
                    return confirmationPeak.Height/peak.Height;
                case MethodIntegrationType.CEArea:
                    double value = peak.Area/peak.ApexPoint.X;
                    double value2 = confirmationPeak.Area/confirmationPeak.ApexPoint.X;
                    return value2/value;
                case MethodIntegrationType.RelativeArea:
                    return CalculateRelativeRatio(peak, confirmationPeak, new PeakIntegrationType.AreaIntegrationType());
                case MethodIntegrationType.RelativeHeight:
                    return CalculateRelativeRatio(peak, confirmationPeak, new PeakIntegrationType.HeightIntegrationType());
                default:
                    return double.NaN;
            }
        }

        /// <summary>
        /// Wraps the base area or height type in a relative integration type with the current
        /// integration settings, then divides the confirmation response by the quantification
        /// response.
        /// </summary>
        private double CalculateRelativeRatio(Data.IPeak peak, Data.IPeak confirmationPeak, PeakIntegrationType.IIntegrationType integrationType)
        {
            var relativeType = new PeakIntegrationType.RelativeIntegrationType(integrationType, PeakIdentification.Integration);
            double response = relativeType.GetResponse(peak);
            double second = relativeType.GetResponse(confirmationPeak);
            return second/response;
        }

        /// <summary>
        /// Returns the component's assigned peak in the confirmation chromatogram as a new peak
        /// report object that shares this object's query and custom formula source.
        /// </summary>
        private ReportValue GetConfirmationPeak(IReportVariableArguments arguments)
        {
            MethodChromatogram confirmationChromatogram = this.GetConfirmationChromatogram(arguments);
            if (confirmationChromatogram == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);

            Data.IPeak confirmationPeak = PeakHelper.TryFindAssignedPeak(Component, confirmationChromatogram.Peaks);

            if (confirmationPeak == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

            return new ReportValue(new PeakReportObject(confirmationPeak, this.Query, this.CustomFormulaSource));
        }

        /// <summary>
        /// Returns the confirmation chromatogram chosen by the trace argument, wrapped as a
        /// chromatogram report object.
        /// </summary>
        private ReportValue GetConfirmationChm(IReportVariableArguments arguments)
        {
            MethodChromatogram confirmationChromatogram = this.GetConfirmationChromatogram(arguments);
            if (confirmationChromatogram == null)
                return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);

            return new ReportValue(new ChromatogramReportObject(confirmationChromatogram, this.Query, this.CustomFormulaSource));
        }

        /// <summary>
        /// Returns null when there is no component, no mass traces, no channel for the argument, or
        /// no chromatogram for that channel in the current injection.
        /// </summary>
        private IChromatogram GetConfirmationChromatogram(IReportVariableArguments arguments)
        {
            if (Component == null)
                return null;

            ComponentTraces traces = ComponentTraces.CreateComponentMassTraces(Component);

            if (traces == null || traces.Channels.Count == 0)
                return null;

            MethodChannel trace = this.TryGetConfirmationChannel(arguments, traces);

            if (trace == null)
                return null;

            return CurrentInjection.TryGetChromatogram(trace);
        }

        /// <summary>
        /// Wraps the result of GetIstdChromatogram in a chromatogram report object with this
        /// object's query and custom formula source.
        /// </summary>
        private ReportValue GetIstdChromatogramReportValue()
        {
            MethodChromatogram istdChromatogram = this.GetIstdChromatogram();

            return new ReportValue(new ChromatogramReportObject(istdChromatogram, this.Query, this.CustomFormulaSource));
        }

        /// <summary>
        /// Finds the peak assigned to the internal standard component in the internal standard
        /// chromatogram. A missing component, ISTD component, chromatogram or peak list gives a
        /// can't-compute error.
        /// </summary>
        private ReportValue GetIstdPeakReportValue()
        {
            if (Component == null)
                return ReportUtilities.CantComputeError("istdPeak");

            MethodChromatogram istdChromatogram = this.GetIstdChromatogram();
            MethodComponent istdComponent = Component.StandardMethod.AssociatedISTDComponent;

            if (istdComponent == null || istdChromatogram == null || istdChromatogram.Peaks == null)
                return ReportUtilities.CantComputeError("istdPeak");

            Data.IPeak istdPeak = PeakHelper.TryFindAssignedPeak(istdComponent, istdChromatogram.Peaks);
            return new ReportValue(new PeakReportObject(istdPeak, this.Query, this.CustomFormulaSource));
        }

        /// <summary>
        /// The internal standard chromatogram is used only when the calibration helper returns
        /// exactly one for the component's standard method and this peak's chromatogram; zero or
        /// several give null.
        /// </summary>
        private MethodChromatogram GetIstdChromatogram()
        {
            if (Component == null || Peak == null)
                return null;

            MethodChromatogram[] chromatograms = CalibrationHelper.GetChromatogramsOfInternalStandardPeak(Component.StandardMethod, Peak.Chromatogram);
            if (chromatograms.Length != 1)
                return null;

            return chromatograms[0];
        }

        #endregion
    }
}
