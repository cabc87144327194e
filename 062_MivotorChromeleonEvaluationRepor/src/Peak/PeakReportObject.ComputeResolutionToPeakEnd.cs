/*
 * Computes the report values for a single peak: resolution against a chosen reference peak,
 * retention deviation, time, index and window width, response factor, right width, purity RSDs,
 * library screening hits, skewness, signal-to-noise and start/end point details. Most methods
 * first return an error value when no peak is set. When the object holds imported data, most of
 * them build a lookup name from the identifier and its arguments with BaseImportSupport.BuildName
 * and return CheckForAdditionalValue of that name instead of computing. Otherwise the value is
 * taken from the peak, the current chromatogram or peak list, and is wrapped by CreateReportValue
 * with the identifier, or as a plain ReportValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Imported;
using Mivotor.Chromeleon.Evaluation.ReportCategories.LibrarySpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Brimerel.ImportFramework.BaseImportFramework;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	public partial class PeakReportObject : ReportObjectBase
	{
		#region Integration Group
		/// <summary>
		/// Argument 0 selects the formula ("usp", "ep" or "sm", default "ep"). Argument 1 selects
		/// how the reference peak is found (default "next"). For "fixed", argument 2 gives the
		/// reference peak's name.
		/// </summary>
		private ReportValue ComputeResolution(string identifier, IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			IPeak refPeak = null;
			string variant;

			variant = ReportUtilities.GetStringEnumArgument(arguments, 0, "ep");
			string mode = ReportUtilities.GetStringEnumArgument(arguments, 1, "next");

			// The imported lookup name carries the mode only when at least two arguments were
			// given, and the third argument only when three were given. With a single argument the
			// name is identifier plus variant, even though mode has defaulted to "next".
			if (this.IsImportedData)
			{
				string str;
				if (arguments.Count > 2)
					str = BaseImportSupport.BuildName(identifier, variant, mode, arguments[2].StringValue);
				else if (arguments.Count > 1)
					str = BaseImportSupport.BuildName(identifier, variant, mode);
				else
					str = BaseImportSupport.BuildName(identifier, variant);
				return this.CheckForAdditionalValue(str);
			}

			switch (mode)
			{
				case "next":
					refPeak = this.CurrentChromatogram.GetNextMainPeak(this.Peak);
					break;

				case "next_identified":
					// Takes the first peak, in CurrentPeaks order, whose apex is at or after this
					// apex, which is not this peak and which has an assigned component;
					// "previous_identified" takes the last such peak at or before the apex.
					refPeak = this.CurrentPeaks.FirstOrDefault(p => p.ApexPoint.X >= this.Peak.ApexPoint.X && p != this.Peak && p.AssignedComponent != null);
					break;

				case "previous":
					refPeak = this.CurrentChromatogram.GetPreviousMainPeak(this.Peak);
					break;

				case "previous_identified":
					refPeak = this.CurrentPeaks.LastOrDefault(p => p.ApexPoint.X <= this.Peak.ApexPoint.X && p != this.Peak && p.AssignedComponent != null);
					break;

				case "ref":
					refPeak = this.Peak.ReferencePeak;
					break;

				case "istd":
				{
					// Without an assigned component, refPeak stays null, so this case ends in the
					// missing-reference error below rather than an invalid-parameter error.
					if (this.Peak.AssignedComponent == null)
						break;

					IComponent component = this.Peak.AssignedComponent.StandardMethod.AssociatedISTDComponent;
					refPeak = this.CurrentPeaks.GetPeakOfComponent(component);
					break;
				}

				case "fixed":
				{
					// The reference peak is looked up by the name passed as the third argument.
					refPeak = this.CurrentPeaks.GetPeakByName(arguments[2].StringValue);
					break;
				}

				default:
					return ReportObjectBase.InvalidParameterValueError(mode);
			}

			// The mode is resolved before the variant, so a missing reference peak is reported
			// even when the variant is also invalid.
			if (refPeak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_MISSING_REFERENCE_PEAK_FOR_RESOLUTION);

			// T1 is the reference peak's apex time and T2 is this peak's. Only their absolute
			// difference is used, so reference peaks before and after this peak give the same
			// sign.
			double T1 = refPeak.ApexPoint.X;
			double T2 = this.Peak.ApexPoint.X;
			switch (variant)
			{
				case "usp":
				{
					// USP uses widths at fraction 0.0: 2·|T1−T2|/(w1+w2). For example, apexes 5.0
					// and 4.0 with widths 0.2 and 0.3 give 2·1.0/0.5 = 4.0. A missing width
					// becomes NaN, so the result is NaN rather than an error.
					double width1 = refPeak.GetWidth(0.0) ?? double.NaN;
					double width2 = this.Peak.GetWidth(0.0) ?? double.NaN;
					return this.CreateReportValue(2.0 * Math.Abs((T1 - T2) / (width1 + width2)), identifier);
				}
				case "ep":
				{
					// EP uses widths at half height: 1.18·|T1−T2|/(w1+w2). For example, ΔT = 1.0
					// with both widths 0.1 gives 1.18·1.0/0.2 = 5.9.
					double width1 = refPeak.GetWidth(0.5) ?? double.NaN;
					double width2 = this.Peak.GetWidth(0.5) ?? double.NaN;
					return this.CreateReportValue(1.18 * Math.Abs((T1 - T2) / (width1 + width2)), identifier);
				}
				case "sm":
				{
					double Aj1, Bj1, mu1;
					// Only the mu output of the moment computation is used, and its square root is
					// taken per peak. For example, mu values 0.01 and 0.04 give roots 0.1 + 0.2 =
					// 0.3. With ΔT = 1.2 that yields 1.2/(2·0.3) = 2.0.
					ComputeStatisticalMoments(refPeak, out Aj1, out Bj1, out mu1);
					double Aj2, Bj2, mu2;
					ComputeStatisticalMoments(this.Peak, out Aj2, out Bj2, out mu2);
					return this.CreateReportValue(Math.Abs((T1 - T2) / (2.0 * (Math.Sqrt(mu1) + Math.Sqrt(mu2)))), identifier);
				}
			}
			return ReportObjectBase.InvalidParameterValueError(variant);
		}

		/// <summary>
		/// Argument 0 is "abs" (default) or "rel". "abs" is detected apex time minus expected time.
		/// "rel" is that difference as a percentage of the expected time. For example, detected 5.1
		/// and expected 5.0 give 0.1 and 2.0. A missing expected time becomes NaN, so both results
		/// are NaN.
		/// </summary>
		private ReportValue ComputeRetentionDeviation(string identifier, IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			string variant = ReportUtilities.GetStringEnumArgument(arguments, 0, "abs");

			if (this.IsImportedData)
				return this.CheckForAdditionalValue(BaseImportSupport.BuildName(identifier, variant));

			double expRT = this.Peak.ExpectedTime ?? double.NaN;
			double detRT = this.Peak.ApexPoint.X;
			double abs = detRT - expRT;
			switch (variant)
			{
				case "abs":
					return CreateReportValue(abs, identifier);
				case "rel":
					return CreateReportValue(100.0 * abs / expRT, identifier);
			}

			return ReportObjectBase.InvalidParameterValueError(variant);
		}

		/// <summary>
		/// Argument 0 is "expected", "detected" (default) or "area_percent". Only "expected" can
		/// work without a peak, by falling back to the component's search window.
		/// </summary>
		private ReportValue ComputeRetentionTime(string identifier, IReportVariableArguments arguments)
		{
			string variant = ReportUtilities.GetStringEnumArgument(arguments, 0, "detected");

			switch (variant)
			{
				case "expected":
					if (this.Peak != null)
					{
						if (this.IsImportedData)
							return this.CheckForAdditionalValue(BaseImportSupport.BuildName(identifier, variant));

						return this.CreateReportValue(this.Peak.ExpectedTime, identifier);
					}

					if (this.CurrentChromatogram == null)
						return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);
					if (this.Component == null)
						return ReportUtilities.Error(PeakVariableResources.ERR_NO_COMPONENT);

					// The window is computed from the current chromatogram and the component. A
					// null result means no window could be derived, which is reported as an error.
					RetentionWindow w =
						SearchWindowEvaluator.ComputeWindow(this.CurrentChromatogram, this.Component);

					if (w != null)
						return CreateReportValue(w.Time, identifier);

					return ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_SEARCH_WINDOW_FOR_COMPONENT);

				case "detected":
					if (this.Peak != null)
						return new ReportValue(this.Peak.ApexPoint.X);
					return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

				case "area_percent":
				{
					if (this.Peak == null)
						return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

					if (this.IsImportedData)
						return this.CheckForAdditionalValue(BaseImportSupport.BuildName(identifier, variant));

					// The second argument is a numeric area percentage, passed on to
					// ComputeAreaRelativeRetentionTime together with the peak.
					double areaPercent = arguments[1].NumericValue;
					return CreateReportValue(ComputeAreaRelativeRetentionTime(this.Peak, areaPercent), identifier);
				}
			}

			return ReportObjectBase.InvalidParameterValueError(variant);
		}

		/// <summary>
		/// The imported-data check comes before the peak check, so imported values are looked up
		/// even when no peak is set. With a peak, its ExpectedWindow is reported. Without one, the
		/// half width of the component's computed search window is reported.
		/// </summary>
		private ReportValue ComputeRetentionWindowWidth(string identifier)
		{
			if (this.IsImportedData)
				return this.CheckForAdditionalValue(identifier);

			if (this.Peak != null)
				return this.CreateReportValue(this.Peak.ExpectedWindow, identifier);

			if (this.CurrentChromatogram == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_CHROMATOGRAM);
			if (this.Component == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_COMPONENT);

			RetentionWindow w =
				SearchWindowEvaluator.ComputeWindow(this.CurrentChromatogram, this.Component);

			if (w != null)
				return CreateReportValue(w.HalfWidth, identifier);

			return ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_SEARCH_WINDOW_FOR_COMPONENT);
		}

		/// <summary>
		/// Imported data is looked up under the fixed name "rf_value" rather than an identifier.
		/// </summary>
		private ReportValue ComputeRFValue()
		{
			if (this.IsImportedData)
				return CheckForAdditionalValue("rf_value");

			// A calibration error is passed through as the report value.
			Errorable<CalibrationResult> calibrationResult = this.GetCalibration();
			if (calibrationResult.HasError)
				return calibrationResult.ToReportValue();

			CalibrationResult calibration = calibrationResult.Value;
			// The value is the coefficient at index 1 of the linear calibration, inverted when the
			// mapping is XToConc. For example, a slope of 0.5 gives 2.0 under XToConc and 0.5
			// otherwise. Slopes with magnitude up to 1e-12 give 0, so there is no division by a
			// near-zero slope.
			double slope = this.GetCoefficientOfLinearCalibration(calibration, 1, true);
			if (Math.Abs(slope) > 1e-12)
			{
				if (calibration.CoordinateMapping == CoordinateMapping.XToConc)
					return new ReportValue(1 / slope);

				return new ReportValue(slope);
			}

			return new ReportValue(0);
		}

		private ReportValue ComputeRetentionIndex(string identifier, IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			int argCount = arguments.Count;
			if (this.IsImportedData)
			{
				string str = identifier;
				// For imported data, the name is built from the standards, mode and reference-peak
				// arguments, each with its default, plus the elution function when a fourth
				// argument exists. The computed path instead hands the full argument list to
				// RetentionIndexEvaluator.
				string standards = ReportUtilities.GetStringEnumArgument(arguments, 0, "CM6-NOARGS");
				string mode = ReportUtilities.GetStringEnumArgument(arguments, 1, "extr-incexp");
				var refPeakAlgorithm = ReportUtilities.GetStringEnumArgument(arguments, 2, "current");

				if (argCount > 3)
				{
					string elutionFunction = arguments[3].StringValue;
					str = BaseImportSupport.BuildName(str, standards, mode, refPeakAlgorithm, elutionFunction);
				}
				else
				{
					str = BaseImportSupport.BuildName(str, standards, mode, refPeakAlgorithm);
				}

				return this.CheckForAdditionalValue(str);
			}

			var retIdxEval = new RetentionIndexEvaluator(this.CurrentInjection, this.CurrentChromatogram, this.CustomFormulaSource, this.Query);
			return this.CreateReportValue(retIdxEval.GetRetentionIndex(this.Peak, arguments), identifier);
		}

		private ReportValue ComputeRightWidth(string identifier, IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			// Argument 0 is a percentage of height and defaults to 0. It is divided by 100 before
			// GetRightWidth, so 50 becomes 0.5. The imported name appends it only when positive,
			// formatted with the invariant culture so the decimal separator does not depend on
			// locale.
			double fraction = arguments.Count > 0 ? arguments[0].NumericValue : 0.0;
			if (this.IsImportedData)
			{
				string format = identifier;
				if (fraction > 0.0)
					format = BaseImportSupport.BuildName(format, fraction.ToString(System.Globalization.CultureInfo.InvariantCulture));
				return this.CheckForAdditionalValue(format);
			}

			return this.CreateReportValue(this.Peak.GetRightWidth(fraction / 100.0), identifier);
		}
		#endregion // Integration Group

		#region Spectrum Group
		private ReportValue ComputeRsdMatch(string identifier)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			if (this.IsImportedData)
				return this.CheckForAdditionalValue(identifier);

			PeakPurityResults results = GetPeakPurityResults();

			if (!results.Match_Rsd.HasValue)
				return ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_PEAK_PURITY_MATCH_RSD);

			// The purity RSD is scaled by 100 to report it as a percentage. ComputeRsdPpi below
			// does the same with the PPI RSD.
			return this.CreateReportValue(100.0 * (results.Match_Rsd.Value), identifier);
		}

		private ReportValue ComputeRsdPpi(string identifier)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			if (this.IsImportedData)
				return this.CheckForAdditionalValue(identifier);

			PeakPurityResults results = this.GetPeakPurityResults();

			if (!results.PPI_Rsd.HasValue)
				return ReportUtilities.Error(PeakVariableResources.ERR_CANT_COMPUTE_PPI_RSD);

			return this.CreateReportValue(100.0 * (results.PPI_Rsd.Value), identifier);
		}

		private ReportValue ComputeSignalValueAtPeakRetention()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(this.Peak.ApexPoint.Y);
		}

		private ReportValue ComputeBaselineValueAtPeakRetention()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			// The baseline is taken from the chromatogram at the apex time and evaluated at that
			// same time.
			var baseLine = this.CurrentChromatogram.GetBaseline(this.Peak.ApexPoint.X);
			return new ReportValue(baseLine.SignalValue(this.Peak.ApexPoint.X));
		}

		private ReportValue ComputeSlsHit(IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			// The hit index is one-based and truncated from the numeric argument. With 3 hits,
			// index 3 maps to hits[2], while 0 or 4 produce the no-hit error. For imported data,
			// the hit is wrapped together with its index and the injection and peak context.
			int hitIndex = (int)arguments[0].NumericValue;
			IList<ISpectralLibrarySearchHit> hits = GetSpectraLibraryScreeningHitList();

			if (hitIndex > 0 && hitIndex <= hits.Count)
			{
				if (this.IsImportedData)
				{
					var imported = new ImportedLibSrchHitRptObject(hits[hitIndex - 1], hitIndex,
						this.CurrentInjection, this.Peak, this.Query, this.CustomFormulaSource);
					return new ReportValue(imported);
				}

				var ret = new LibrarySearchHitReportObject(hits[hitIndex - 1], this.Query, this.CustomFormulaSource);
				return new ReportValue(ret);
			}

			return ReportUtilities.Error(PeakVariableResources.ERR_NO_SLS_HIT_FOR_INDEX);
		}

		private ReportValue ComputeSlsHits()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(GetSpectraLibraryScreeningHitList().Count);
		}

		private ReportValue ComputeMassSlsHit(IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			// Same one-based range check as ComputeSlsHit, against NumberOfHits. The hit is
			// wrapped with the mass tolerance read from the current injection.
			int hitIndex = (int)arguments[0].NumericValue;
			SearchHitCollection collection = GetMSLibraryScreeningHitList();

			if (hitIndex > 0 && hitIndex <= collection.NumberOfHits)
			{
				var ret = new MSSearchHitReportObject(collection.SearchHits[hitIndex - 1], MsHelper.GetMassTolerance(this.CurrentInjection));
				return new ReportValue(ret);
			}

			return ReportUtilities.Error(PeakVariableResources.ERR_NO_SLS_HIT_FOR_INDEX);
		}

		private ReportValue ComputeMassSlsHits()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(GetMSLibraryScreeningHitList().Count());
		}
		#endregion // Spectrum Group

		#region Signal To Noise Group
		private ReportValue ComputeSkewness(string identifier)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			if (this.IsImportedData)
				return this.CheckForAdditionalValue(identifier);

			// Skewness is (right + left)/(2·left), using widths at 10% height. For example, left
			// 0.1 and right 0.15 give 0.25/0.2 = 1.25, and a symmetric peak gives 1.0. A missing
			// width yields NaN.
			double Wx_01 = this.Peak.GetRightWidth(0.1) ?? double.NaN;
			double Wf_01 = this.Peak.GetLeftWidth(0.1) ?? double.NaN;
			return this.CreateReportValue((Wx_01 + Wf_01) / (2.0 * Wf_01), identifier);
		}

		private ReportValue ComputeSignalToNoiseRatio(string identifier, IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			if (this.IsImportedData)
			{
				// Each later assignment replaces the earlier one, so the name has one part per
				// argument given, up to three. The first part is argument 0 or "current". The
				// third part is numeric and formatted with the invariant culture.
				string str = BaseImportSupport.BuildName(identifier, arguments.Count > 0 ? ReportUtilities.GetStringEnumArgument(arguments[0]) : "current");
				if (arguments.Count > 1)
					str = BaseImportSupport.BuildName(identifier, arguments.Count > 0 ? ReportUtilities.GetStringEnumArgument(arguments[0]) : "current", arguments[1].StringValue);
				if (arguments.Count > 2)
					str = BaseImportSupport.BuildName(identifier, arguments.Count > 0 ? ReportUtilities.GetStringEnumArgument(arguments[0]) : "current", arguments[1].StringValue, arguments[2].NumericValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
				return this.CheckForAdditionalValue(str);
			}

			// The evaluator receives all arguments and only the estimated ratio is reported.
			var snrEvaluator = new SignalToNoiseRatioEvaluator(this.Peak, arguments);
			return this.CreateReportValue(snrEvaluator.Estimation.Ratio, identifier);
		}

		private ReportValue ComputeSignalToNoiseRatioIntermediateResults(string identifier, IReportVariableArguments arguments)
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			// There is no imported-data branch here. The whole estimation is wrapped in a report
			// object, so its intermediate values can be read individually.
			var snrEvaluator = new SignalToNoiseRatioEvaluator(this.Peak, arguments);
			return new ReportValue(new SignalToNoiseIntermediateResultsReportObject(snrEvaluator.Estimation));
		}
		#endregion // Signal To Noise Group

		#region Details Group
		private ReportValue ComputeDetectionCodeAtPeakStart()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			string code;
			// When HasAvgBaseline returns true, the code "Av" replaces the peak's own start
			// detection code.
			if (this.HasAvgBaseline())
				code = "Av";
			else
				code = this.Peak.AIAStartDetectionCode;

			return new ReportValue(code);
		}

		private ReportValue ComputeStartTime()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(this.Peak.StartPoint.X);
		}

		private ReportValue ComputeSignalValueAtPeakStart()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(this.Peak.StartPoint.Y);
		}

		private ReportValue ComputeBaselineValueAtPeakStart()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			double y = 0.0;
			// Rider peaks are evaluated on their own rider baseline. Other peaks use the
			// chromatogram baseline at the start time. Both branches overwrite the initial 0.0.
			if (this.Peak.IsRider)
			{
				var baseLine = this.Peak.RiderBaseline;
				y = baseLine.SignalValue(this.Peak.StartPoint.X);
			}
			else
			{
				var baseLine = this.CurrentChromatogram.GetBaseline(this.Peak.StartPoint.X);
				y = baseLine.SignalValue(this.Peak.StartPoint.X);
			}
			return new ReportValue(y);
		}

		private ReportValue ComputeStopTime()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(this.Peak.EndPoint.X);
		}

		private ReportValue ComputeSignalValueAtPeakEnd()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			return new ReportValue(this.Peak.EndPoint.Y);
		}

		private ReportValue ComputeBaselineValueAtPeakEnd()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			double y = 0.0;
			// Same baseline choice as at the peak start, evaluated at the end time.
			if (this.Peak.IsRider)
			{
				var baseLine = this.Peak.RiderBaseline;
				y = baseLine.SignalValue(this.Peak.EndPoint.X);
			}
			else
			{
				var baseLine = this.CurrentChromatogram.GetBaseline(this.Peak.EndPoint.X);
				y = baseLine.SignalValue(this.Peak.EndPoint.X);
			}
			return new ReportValue(y);
		}

		private ReportValue ComputeDetectionCodeAtPeakEnd()
		{
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			string code;
			// When HasAvgBaseline returns true, "Av" replaces the peak's own end detection code.
			if (this.HasAvgBaseline())
				code = "Av";
			else
				code = this.Peak.AIAEndDetectionCode;

			return new ReportValue(code);
		}
		#endregion //Details Group
	}
}
