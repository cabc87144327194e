/*
 * Answers report formula variables for a single mass spectrum, optionally paired with the
 * injection it came from. GetValue maps the variable name case-insensitively to a canonical
 * identifier and sends it either to a direct property read or to a Compute method. The Compute
 * methods share one argument pattern: a value type string, then a positive ordinal or a list of
 * masses. GetDataPoints turns that type and ordinal into the n highest points. Bad arguments come
 * back as Errorable error values, and "n.a." is returned when the spectrum has too few points or
 * no scan. The injection is only used for mass precision and mass tolerance and may be null.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using BrimerelFisher.CommonCore.Data;
using System.Globalization;
using Mivotor.Chromeleon.Data.Utilities;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    public class MassSpectrumReportObject : ReportObjectBase
    {

        public IMassSpectrum MassSpectrum { get; private set; }
        /// <summary>
        /// May be null. The precision and tolerance helpers below handle that case or pass it on.
        /// </summary>
        public IInjection Injection { get; private set; }

        public MassSpectrumReportObject(IMassSpectrum massSpectrum, IInjection injection)
        {
            MassSpectrum = massSpectrum;
            Injection = injection;
        }

        public override IReportObjectDescription Description
        {
            get { return MassSpectrumReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Every variable needs a spectrum, so a null spectrum returns an error before any
        /// identifier is looked at. Unknown identifiers fall through to UnknownVariableError.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (MassSpectrum == null)
            {
                return ReportUtilities.Error(MassSpectrumResources.ERR_NO_MASS_SPECCTRUM);
            }

            var spectrumAbstractCategory = MassSpectrumReportCategory.NeutralInstance as MassSpectrumReportCategory;
            // The category returns the canonical spelling, so the case labels below must match it
            // exactly, for example "TIC" and "baselineCorrected".
            switch (spectrumAbstractCategory.GetIdCaseInsensitively(identifier))
            {
                case "intensity":
                    return ComputeIntensity(arguments);
                case "mass_count":
                    return new ReportValue(MassSpectrum.Count);
                case "mass":
                    return ComputeMass(arguments);
                case "mass_range":
                    // The result is text, not a number. With the default precision and an axis of
                    // 50 to 1500 it reads "50.0000 ... 1500.0000" in the current culture.
                    string format = GetMassRangePrecisionFormat();

                    double massRangeMin = MassSpectrum.ScanAxis.Min;
                    return new ReportValue(massRangeMin.ToString(format, CultureInfo.CurrentCulture) + " ... " + MassSpectrum.ScanAxis.Max.ToString(format, CultureInfo.CurrentCulture));
                case "mass_max":
                    return new ReportValue(MassSpectrum.ScanAxis.Max);
                case "mass_min":
                    return new ReportValue(MassSpectrum.ScanAxis.Min);
                case "rel_intensity":
                    return ComputeRelativeIntensity(arguments);
                case "resolution":
                    // Without a scan header there is no resolution or scan type to report, so the
                    // text "n.a." is returned instead of an error.
                    return MassSpectrum.Scan != null ? new ReportValue(MassSpectrum.Scan.MassResolution) : new ReportValue("n.a.");
                case "type":
                    return MassSpectrum.Scan != null ? new ReportValue(MassSpectrum.Scan.ScanType) : new ReportValue("n.a.");
                case "TIC":
                    return ComputeTotalIonCurrent(arguments);
                case "baselineCorrected":
                    return SpectrumReportObject.GetBaselineCorrected(MassSpectrum as IEvaluatedSpectrum);
                case "baselineCorrectionInfo":
                    return SpectrumReportObject.GetBaselineCorrectionInfo(arguments, MassSpectrum as IEvaluatedSpectrum);
                case "saturated":
                    bool containsSaturatedPeaks = false;
                    // Each link of the scan chain can be null. A missing one means false, not an
                    // error.
                    if (MassSpectrum.Scan != null && MassSpectrum.Scan.SegmentedScan != null && MassSpectrum.Scan.SegmentedScan.Flags != null)
                    {
                        containsSaturatedPeaks = MassSpectrum.Scan.SegmentedScan.Flags.Contains(PeakOptions.Saturated);
                    }
                    return new ReportValue(containsSaturatedPeaks);
            }
            return UnknownVariableError(spectrumAbstractCategory.ObjectName, identifier);
        }

        /// <summary>
        /// Builds a fixed-point format string for the mass range text. It never uses fewer decimals
        /// than the default.
        /// </summary>
        private string GetMassRangePrecisionFormat()
        {
            // Defaults to 4 decimal places unless the processing method asks for more
            const string DEFAULT_FORMAT_STRING = "0.0000";
            // The default string "0.0000" has length 6 and its dot at index 1, so this gives 6 - 1
            // - 1 = 4 decimals.
            var massPrecision = DEFAULT_FORMAT_STRING.Length - DEFAULT_FORMAT_STRING.IndexOf('.') - 1;
            if ((Injection != null) && (Injection.ProcessingMethod != null))
            {
                // A processing method asking for 6 gives "F6", while one asking for 2 still gives
                // "F4" because of Math.Max.
                massPrecision = Math.Max(massPrecision, Injection.ProcessingMethod.GetMassPrecision());
            }

            return string.Format("F{0}", massPrecision);
        }

        /// <summary>
        /// With no arguments this is the TIC of the whole scan. With arguments it is the sum of
        /// TICs over the (min, max) mass ranges they give.
        /// </summary>
        private ReportValue ComputeTotalIonCurrent(IReportVariableArguments arguments)
        {
            if (arguments.Count == 0)
            {
                double tic;
                
                // The stored scan statistics are preferred. Otherwise the TIC is computed over the
                // full scan axis, from Min to Max.
                if (MassSpectrum.Scan != null &&
                    MassSpectrum.Scan.ScanStatistics != null)
                {
                    // Use the scan statistics of the massspectrum if possible
                    // as they already contain the TIC
                    tic = MassSpectrum.Scan.ScanStatistics.TIC;
                }
                else
                {
                    // We do not know where the TIC comes from, so we have to calculate it ourselves
                    tic = MassSpectrumUtilities.CalculateTic(MassSpectrum, MassSpectrum.ScanAxis.Min, MassSpectrum.ScanAxis.Max);
                }

                return new ReportValue(tic);
            }
            else
            {
                // Sum the values of all pairs <min> <max>
                List<double> listOfTics = new List<double>();
                // Arguments are read as pairs: 100, 200, 300, 400 gives TIC(100..200) +
                // TIC(300..400).
                for (int i = 0; i < arguments.Count; i += 2)
                {
                    // A pair with a non-numeric member is skipped, and so is a trailing unpaired
                    // value; neither raises an error.
                    if (arguments[i].IsNumeric && ((i + 1) < arguments.Count) && arguments[i + 1].IsNumeric)
                    {
                        var min = arguments[i].NumericValue;
                        var max = arguments[i + 1].NumericValue;
                        listOfTics.Add(MassSpectrumUtilities.CalculateTic(MassSpectrum, min, max));
                    }
                }

                // If no pair was valid the list is empty and the sum is 0.
                return new ReportValue(listOfTics.Sum());
            }
        }
        
        /// <summary>
        /// Works like ComputeIntensity but scales the result to percent of the base peak intensity.
        /// </summary>
        private ReportValue ComputeRelativeIntensity(IReportVariableArguments arguments)
        {
            if (arguments.Count < 2)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterCountException(2));
            }

            if (!arguments[0].IsString)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.StringExpectedException(0));
            }

            if (!arguments[1].IsNumeric)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.NumericExpectedException(1));
            }

            ComputeValueType valueType;
            if (!ChoiceHelper.TryParse(arguments[0].StringValue, out valueType))
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }

            // The ordinal is truncated toward zero, so 2.9 becomes 2. For the Mass type this check
            // also applies to the first mass, so a first mass below 1 is rejected.
            int valueOrdinal = (int)arguments[1].NumericValue;
            if (valueOrdinal < 1)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(valueOrdinal));
            }

            switch (valueType)
            {
                case ComputeValueType.MassIndex:
                case ComputeValueType.Intensity:
                    var dataPoints = GetDataPoints(valueType, valueOrdinal);
                    // When the spectrum has fewer points than the ordinal asks for, the answer is
                    // "n.a.". Otherwise the last returned point is the one for the ordinal.
                    if (dataPoints.Count() == valueOrdinal)
                    {
                        var intensity = dataPoints.Last().Y;
                        // For example, an intensity of 500 with a base peak of 2000 gives 25.
                        return new ReportValue(intensity / MassSpectrum.BasePeakIntensity * 100);
                    }

                    return new ReportValue("n.a.");
                case ComputeValueType.Mass:
                    List<double> massPositions = new List<double>();
                    // Start with index 1 because the first parameter designates the type of search, i.e. Mass or Intensity
                    for (int index = 1; index < arguments.Count; ++index)
                    { 
                        // Every argument after the type is read as a mass. Only the first one was
                        // checked for being numeric.
                        massPositions.Add(arguments[index].NumericValue);
                    }

                    // Each mass is looked up within the injection's mass tolerance, the hits are
                    // summed, and the sum is expressed as a percent of the base peak. Masses 100
                    // and 101 with intensities 300 and 200 and a base peak of 1000 give 50.
                    double intensitySum1 = massPositions.Sum((mass) => MassSpectrumUtilities.Intensity(MassSpectrum, mass, MsHelper.GetMassTolerance(Injection)));
                    return new ReportValue(intensitySum1 / MassSpectrum.BasePeakIntensity * 100);
                default:
                    return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }
        }

        /// <summary>
        /// Returns the mass (X) of the n-th highest point by intensity or by mass. Exactly two
        /// arguments are allowed.
        /// </summary>
        private ReportValue ComputeMass(IReportVariableArguments arguments)
        {
            if (arguments.Count != 2)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterCountException(2));
            }

            if (!arguments[0].IsString)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.StringExpectedException(0));
            }

            if (!arguments[1].IsNumeric)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.NumericExpectedException(1));
            }

            ComputeValueType valueType;
            if (!ChoiceHelper.TryParse(arguments[0].StringValue, out valueType))
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }

            int valueOrdinal = (int)arguments[1].NumericValue;
            if (valueOrdinal < 1)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(valueOrdinal));
            }

            switch (valueType)
            {
                case ComputeValueType.MassIndex:
                case ComputeValueType.Intensity:
                    var dataPoints = GetDataPoints(valueType, valueOrdinal);
                    if (dataPoints.Count() != valueOrdinal)
                    {
                        return new ReportValue("n.a.");
                    }

                    return new ReportValue(dataPoints.Last().X);
                // Mass is a valid value type but has no meaning here, so it reaches the default
                // branch and is reported as an invalid parameter value.
                default:
                    return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }
        }

        /// <summary>
        /// Returns the raw intensity of the n-th highest point, or for the Mass type the summed
        /// intensity at the given masses.
        /// </summary>
        private ReportValue ComputeIntensity(IReportVariableArguments arguments)
        {
            // Expected (ValueType, ValueParameter)
            if (arguments.Count < 2)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterCountException(2));
            }

            if (!arguments[0].IsString)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.StringExpectedException(0));
            }

            if (!arguments[1].IsNumeric)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.NumericExpectedException(1));
            }

            ComputeValueType valueType;
            if (!ChoiceHelper.TryParse(arguments[0].StringValue, out valueType))
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }

            int valueOrdinal = (int)arguments[1].NumericValue;
            if (valueOrdinal < 1)
            {
                return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(valueOrdinal));
            }

            switch (valueType)
            {
                case ComputeValueType.MassIndex:
                case ComputeValueType.Intensity:
                    var dataPoints = GetDataPoints(valueType, valueOrdinal);
                    if (dataPoints.Count() != valueOrdinal)
                    {
                        return new ReportValue("n.a.");
                    }

                    return new ReportValue(dataPoints.Last().Y);
                case ComputeValueType.Mass:
                    List<double> massPositions = new List<double>();
                    // Start with index 1 because the first parameter designates the type of search, i.e. Mass or Intensity
                    for (int index = 1; index < arguments.Count; ++index)
                    {
                        massPositions.Add(arguments[index].NumericValue);
                    }

                    // The same tolerance lookup as in the relative variant, without the base peak
                    // scaling.
                    return new ReportValue(massPositions.Sum((mass) => MassSpectrumUtilities.Intensity(MassSpectrum, mass, MsHelper.GetMassTolerance(Injection))));
                default:
                    return new Errorable<MassSpectrumReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }
        }

        /// <summary>
        /// Chooses the ranking used for the ordinal: highest intensity or highest mass, with n
        /// points requested. Callers read the last returned point as the n-th.
        /// </summary>
        private IEnumerable<DataPoint> GetDataPoints(ComputeValueType valueType, int valueOrdinal)
        {
            switch (valueType)
            {
                case ComputeValueType.Intensity:
                    return MassSpectrumUtilities.HighestIntensityDataPoints(MassSpectrum, valueOrdinal);
                case ComputeValueType.MassIndex:
                    return MassSpectrumUtilities.HighestMassDataPoints(MassSpectrum, valueOrdinal);
            }
            // Any other type yields no points, so callers' count check fails and returns "n.a.".
            return Enumerable.Empty<DataPoint>();
        }
    }
}
