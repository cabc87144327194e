/*
 * Exposes one chromatographic peak to a report formula engine as a set of named variables; a
 * peakless component can instead be wrapped as a chromatogram plus a peak identification. GetValue
 * maps the requested identifier onto a canonical id through the peak category's shared instance,
 * then switches on it and hands off to a per-variable compute method, usually passing along the
 * caller's original identifier and the formula arguments. The peak identification is looked up
 * lazily from the peak and cached in a pair of fields; the peakless constructors fill that cache
 * up front. For amounts from imported results, the value is read from data attached to the peak,
 * or from the imported calibration result, rather than computed, and "n.a." is returned when
 * neither has a usable value.
 */
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Imported;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Common.ReportFormula;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.ResultsObjectModel;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	/// <summary>
	/// Class that wraps Peak for use in reports
	/// </summary>
	public partial class PeakReportObject : ReportObjectBase
	{
		/// <summary>
		/// Stays null for objects built by the chromatogram constructors, and for a null peak
		/// passed to the first constructor; ComputeAmount and CheckForAdditionalValue both test it
		/// before use.
		/// </summary>
		protected IPeak m_Peak;
		/// <summary>
		/// Taken from the peak in the first constructor, or passed in directly by the others.
		/// CurrentInjection, CurrentPeaks, CurrentProcessingMethod and IsImportedData all derive
		/// from it and handle it being null.
		/// </summary>
		protected IChromatogram m_Chromatogram;
		protected IPeakIdentification m_PeakIdentification;
		/// <summary>
		/// True once m_PeakIdentification holds its final value, even if that value is null, so the
		/// peak's AssignedPeakIdentification is read at most once per object.
		/// </summary>
		protected bool m_CachedPeakIdentificationAvailable;
		/// <summary>
		/// Handed to PeakReportContext when the "evaluate" variable is computed, along with the
		/// peak and Query.
		/// </summary>
		protected readonly ICustomFormulaSource CustomFormulaSource;
		/// <summary>
		/// Null when the three-argument peakless constructor is used, because it forwards null for
		/// the query.
		/// </summary>
		protected readonly IInjectionQueryDataItem Query;

		/// <summary>
		/// Gets the peak this reportvariable is based on
		/// </summary>
		public IPeak Peak
		{
			get { return m_Peak; }
		}

		//the Peakidentification this peak-object has been assigned to
		// AdjustedGroup as assinged peakidentification could be more time consuming if
		// there is complex peak assignment scenario evolved
		protected IPeakIdentification PeakIdentification
		{
			get
			{
				// With a null Peak and an unset flag nothing is cached and null is returned on
				// every call. The peakless constructors set the flag, so their supplied
				// identification is returned without touching Peak.
				if (Peak != null && !m_CachedPeakIdentificationAvailable)
				{
					m_PeakIdentification = Peak.AssignedPeakIdentification;
					// The flag is set even when the assigned identification is null, so a missing
					// assignment is cached too and not looked up again.
					m_CachedPeakIdentificationAvailable = true;
				}

				return m_PeakIdentification;
			}
		}

		//the component this peak-object has been assigned to

		protected IComponent Component
		{
			get
			{
				// Any identification that does not implement IComponent yields null, so callers
				// must expect null even when the peak is assigned.
				if (PeakIdentification is IComponent)
					return PeakIdentification as IComponent;
				else
					return null;
			}
		}

		/// <summary>
		/// The chromatogram containing this peak.
		/// </summary>
		public IChromatogram CurrentChromatogram
		{
			get { return m_Chromatogram; }
		}

		/// <summary>
		/// The parent injection of the chromatogram containing this peak.
		/// </summary>
		public IInjection CurrentInjection
		{
			// Null-propagates: without a chromatogram there is no injection.
			get { return CurrentChromatogram == null ? null : CurrentChromatogram.Injection; }
		}

		/// <summary>
		/// The peaks of the chromatogram containing this peak.
		/// </summary>
		public IPeakList CurrentPeaks
		{
			get
			{
				// Falls back to the shared empty list instead of null, so callers can enumerate
				// peaks without a null check.
				return CurrentChromatogram == null ? PeakListHelper.EmptyPeakList : CurrentChromatogram.Peaks;
			}
		}

		/// <summary>
		/// The processing method to be used for the chromatogram containing this peak.
		/// </summary>
		public IProcessingMethod CurrentProcessingMethod
		{
			get { return CurrentChromatogram == null ? null : CurrentChromatogram.ProcessingMethod; }
		}

		/// <summary>
		/// Create using a IPeak object.
		/// </summary>
		public PeakReportObject(IPeak peak, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			m_Peak = peak;
			// A null peak leaves the chromatogram null as well, so the Current* properties return
			// null or the empty list.
			if (m_Peak != null)
				m_Chromatogram = m_Peak.Chromatogram;

			// The identification cache flag is left false here, so PeakIdentification reads it
			// from the peak on first access.
			CustomFormulaSource = customFormulaSource;
			Query = query;
		}


		//for creation for peakless components
		public PeakReportObject(IChromatogram chromatogram, IPeakIdentification peakIdentification, ICustomFormulaSource customFormulaSource)
			: this(chromatogram, peakIdentification, null, customFormulaSource)
		{
		}

		/// <summary>
		/// Peakless form: m_Peak stays null, so peak-based variables such as "amount" report
		/// ERR_NO_PEAK instead of a value.
		/// </summary>
		public PeakReportObject(IChromatogram chromatogram, IPeakIdentification peakIdentification, IInjectionQueryDataItem query,
			ICustomFormulaSource customFormulaSource)
		{
			m_PeakIdentification = peakIdentification;
			// Marks the cache as filled so the PeakIdentification getter returns the supplied
			// value, even null, and never consults Peak, which is null here.
			m_CachedPeakIdentificationAvailable = true;
			m_Chromatogram = chromatogram;
			CustomFormulaSource = customFormulaSource;
			Query = query;
		}

		#region ReportObjectBase Overrides

		/// <summary>
		/// Returns a description of the ReportElement.
		/// </summary>
		public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description
		{
			// Every instance reports the same shared category description.
			get { return PeakReportCategory.NeutralInstance; }
		}

		/// <summary>
		/// Returns the "name" if no other was given
		/// </summary>
		public override ReportValue GetDefaultValue()
		{
			// The default value is the "name" variable evaluated with empty arguments.
			return GetValue("name", ReportVariableArguments.Empty);
		}

		/// <summary>
		/// Gets the values
		/// </summary>
		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			// The switch compares canonical ids, while the compute methods still receive the
			// caller's original spelling. Any id that matches no case reaches the default branch,
			// which reports the original identifier as unknown.
			string id = ((PeakReportCategory)PeakReportCategory.NeutralInstance).GetIdCaseInsensitively(identifier);
			switch (id)
			{
			#region amount
				case "amount":
				{
					return ComputeAmount(identifier, arguments);
				}
			#endregion

			#region amount_deviation
				case "amount_deviation":
				{
					return ComputeAmountDeviation(identifier, arguments);
				}
			#endregion

			#region area
				case "area":
				{
					return ComputeArea(arguments);
				}
			#endregion

			#region ceArea
				case "ceArea":				// charge equated area
				{
					return ComputeCEArea(arguments);
				}
			#endregion

			#region assigned
				case "assigned":
				{
					return ComputeAssigned();
				}
			#endregion

			#region asymmetry
				case "asymmetry":
				{
					return ComputeAsymmetry(identifier, arguments);
				}
			#endregion

			#region calCoefficient
				case "calCoefficient":
				{
				   // The first argument's numeric value is cast to int to pick the coefficient;
				   // the cast truncates toward zero, so 2.7 selects coefficient 2. The flag here
				   // is false, whereas offset, slope, curve and cubic pass true.
				   Errorable<double> result = GetCoefficientOfLinearCalibration((int)arguments[0].NumericValue, false);
					return result.ToReportValue(identifier);
				}
			#endregion

			#region calibration_type
				case "calibration_type":
				{
					return ComputeCalibrationType();
				}
			#endregion

			#region calibration_weight
				case "calibration_weight":
				{
					return ComputeCalibrationWeights();
				}
			#endregion

			#region calMode
				case "calMode":
				{
					return ComputeCalibrationMode();
				}
			#endregion

			#region calPointDev


				case "calPointDist":
					// Residual of a calibration point: measured Y minus the curve's value at that
					// X. For a point (2, 10) where the curve gives 9.5, the result is 0.5.
					return ComputeGroupCalibrationPointVariable(arguments, (res, pt) => new ReportValue(pt.Point.Y - res.EvaluateY(pt.Point.X)));

			#endregion

			#region calPointFX
				case "calPointFX":
					// The fitted value at the point's X, without the measured Y.
					return ComputeGroupCalibrationPointVariable(arguments, (res, pt) => new ReportValue(res.EvaluateY(pt.Point.X)));
			#endregion

			#region calPointStatus
				case "calPointStatus":
					// Reports the point's state as a localized string rather than as a raw enum
					// value.
					return ComputeGroupCalibrationPointVariable(arguments, (res, pt) => new ReportValue(CalibrationHelper.ToLocalizedString(pt.State)));
			#endregion

			#region calPointWeight
				case "calPointWeight":
				{
					return ComputeGroupCalibrationPointVariable(arguments, (res, pt) => new ReportValue(ComputeCalibrationPointWeight(res, pt)));
				}
			#endregion

			#region calPointX
				case "calPointX":
					// calPointX and calPointY report the raw point coordinates, unlike calPointFX,
					// which evaluates the curve.
					return ComputeGroupCalibrationPointVariable(arguments, (res, pt) => new ReportValue(pt.Point.X));
			#endregion

			#region calPointY
				case "calPointY":
					return ComputeGroupCalibrationPointVariable(arguments, (res, pt) => new ReportValue(pt.Point.Y));
			#endregion

			#region concentration
				case "concentration":
				{
					return ComputeConcentration(identifier, arguments);
				}
			#endregion

			#region confUpperLimit
				case "confUpperLimit":
				{
					// The four interval limits share GetIntervalLimit and differ only in interval
					// type and in which bound is taken.
					return GetIntervalLimit(arguments, IntervalType.Confidence, IntervalLimit.Upper);
				}
			#endregion

			#region confLowerLimit
				case "confLowerLimit":
				{
					return GetIntervalLimit(arguments, IntervalType.Confidence, IntervalLimit.Lower);
				}
			#endregion

			#region predUpperLimit
				case "predUpperLimit":
				{
					return GetIntervalLimit(arguments, IntervalType.Prediction, IntervalLimit.Upper);
				}
			#endregion

			#region predLowerLimit
				case "predLowerLimit":
				{
					return GetIntervalLimit(arguments, IntervalType.Prediction, IntervalLimit.Lower);
				}
			#endregion

			#region correlation_coefficient
				case "correlation_coefficient":
				{
					return ComputeCorrelationCoefficient(identifier);
				}
			#endregion

			#region cubic
				case "cubic":
				{
				   // Fixed coefficient indices: offset 0, slope 1, curve 2, cubic 3, each with the
				   // flag set to true.
				   Errorable<double> result = GetCoefficientOfLinearCalibration(3, true);
					return result.ToReportValue(identifier);
				}
			#endregion

			#region curve
				case "curve":
				{
				   Errorable<double> result = GetCoefficientOfLinearCalibration(2, true);
					return result.ToReportValue(identifier);
				}
			#endregion

			#region evaluate
				case "evaluate":
				{
					// A fresh context is built on every evaluation from the peak, the query and
					// the formula source; for peakless objects Peak is null.
					var reportContext = new PeakReportContext(Peak, Query, CustomFormulaSource);
					return ComputeEvaluate(arguments, reportContext);
				}
			#endregion

			#region flSpectrum
				case "flSpectrum":
				{
					return GetFlSpectrum(arguments);
				}
			#endregion

			#region group
				case "group":
				{
					return ComputeGroup();
				}
			#endregion

			#region groupAmount
				case "groupAmount":
				{
				   Errorable<double> result = GetGroupAmount(arguments);
					return result.ToReportValue(identifier);
				}
			#endregion

			#region groupArea
				case "groupArea":
				{
					// groupArea and groupHeight share ComputeSumOfGroup and differ only in the
					// per-peak selector.
					return ComputeSumOfGroup(delegate(IPeak p) { return p.Area; });
				}
			#endregion

			#region groupHeight
				case "groupHeight":
				{
					return ComputeSumOfGroup(delegate(IPeak p) { return p.Height; });
				}
			#endregion

			#region height
				case "height":
				{
					return ComputeHeight();
				}
			#endregion

			#region hvlod
				case "hvlod":
				{
					return ComputeHubauxVoxLoD(identifier, arguments);
				}
			#endregion

			#region kValue
				case "kValue":
				{
					return ComputeKValue(identifier, arguments);
				}
			#endregion

			#region left_width
				case "left_width":
				{
					return ComputeLeftWidth(identifier, arguments);
				}
			#endregion

			#region linkCount
				case "linkCount":
				{
					return ComputeLinkCount();
				}
			#endregion

			#region match
				case "match":
				{
					return ComputeMatch();
				}
			#endregion

			#region modified
				case "modified":
				{
					return ComputeCm6Modified();
				}
			#endregion

			#region manipulated
				case "manipulated":
				{
					return ComputeManipulated();
				}
			#endregion

			#region moment
				case "moment":
				{
					return this.ComputeStatisticalMoments(identifier, arguments);
				}
			#endregion

			#region name
				case "name":
				{
					return ComputeName();
				}
			#endregion

			#region nCalDisabled
				case "nCalDisabled":
				{
					return ComputeNumberOfDisabledCalibrationPoints(arguments);
				}
			#endregion

			#region nCalpoints
				case "nCalpoints":
				{
					return ComputeNumberOfCalibrationPoints(arguments);
				}
			#endregion

			#region number
				case "number":
				{
					return ComputeNumber();
				}
			#endregion

			#region offset
				case "offset":
				{
				   Errorable<double> result = GetCoefficientOfLinearCalibration(0, true);
					return result.ToReportValue(identifier);
				}
			#endregion

			#region ppi
				case "ppi":
				{
					return ComputePpi();
				}
			#endregion
			#region reference_inject_volume
				case "reference_inject_volume":
				{
					return ComputeReferenceInjectVolume(identifier);
				}
			#endregion

			#region refMatch
				case "refMatch":
				{
					return ComputeRefMatch(identifier);
				}
			#endregion

			#region rel_retention_time
				case "rel_retention_time":
				{
					return ComputeRelativeRetentionTime(identifier, arguments);
				}
			#endregion

			#region rel_area
				case "rel_area":
				{
					// rel_area, rel_ce_area and rel_height share ComputeRelativeHeightOrArea and
					// differ only in the per-peak quantity supplied.
					return ComputeRelativeHeightOrArea(arguments, identifier, (IPeak peak) => peak.Area);
				}
			#endregion

			#region rel_ce_area
				case "rel_ce_area":
				{
					// Area divided by the apex X value; a peak with area 12 and apex at 4
					// contributes 3.
					return ComputeRelativeHeightOrArea(arguments, identifier, (IPeak peak) => peak.Area/peak.ApexPoint.X);
				}
			#endregion

			#region rel_amount
				case "rel_amount":
				{
					return ComputeRelativeAmount(identifier, arguments);
				}
			#endregion

			#region rel_height
				case "rel_height":
				{
					return ComputeRelativeHeightOrArea(arguments, identifier, (IPeak peak) => peak.Height);
				}
			#endregion

			#region rel_standard_deviation
				case "rel_standard_deviation":
				{
					// Two selectors are given, one for ErrorStatistics and one for
					// AverageCalibrationFunction; both are scaled to percent, so 0.025 becomes
					// 2.5.
					return GetCalibrationErrorStatistic(identifier,
						(ErrorStatistics statistics) => statistics.RelativeStandardDeviation * 100.0,
						(AverageCalibrationFunction acf) => acf.RelativeStandardDeviation * 100.0);
				}
			#endregion

			#region resolution
				case "resolution":
				{
					return ComputeResolution(identifier, arguments);
				}
			#endregion

			#region retention_deviation
				case "retention_deviation":
				{
					return ComputeRetentionDeviation(identifier, arguments);
				}
			#endregion

			#region retention_time
				case "retention_time":
				{
					return ComputeRetentionTime(identifier, arguments);
				}
			#endregion

			#region retention_window
				case "retention_window":
				{
					return ComputeRetentionWindowWidth(identifier);
				}
			#endregion

			#region rf_value
				case "rf_value":
				{
					return ComputeRFValue();
				}
			#endregion

			#region ri
				case "ri":
				{
					return ComputeRetentionIndex(identifier, arguments);
				}
			#endregion

			#region right_width
				case "right_width":
				{
					return ComputeRightWidth(identifier, arguments);
				}
			#endregion

			#region rQuadrat
				// Both ids resolve to the same computation, R squared in percent (0.98 becomes
				// 98).
				case "rQuadrat":
				case "coeffOfDet":
				{
					// Only the ErrorStatistics selector is supplied here, with no
					// AverageCalibrationFunction counterpart as rel_standard_deviation has.
					return GetCalibrationErrorStatistic(identifier,
						(ErrorStatistics statistics) => 100.0 * statistics.RSquared);
				}
			#endregion

			#region rQuadratAdj
				case "rQuadratAdj":
				case "coeffOfDetAdj":
				{
					return GetCalibrationErrorStatistic(identifier,
						(ErrorStatistics statistics) => 100.0 * statistics.AdjustedRSquared);
				}
			#endregion

			#region rsd_match
				case "rsd_match":
				{
					return ComputeRsdMatch(identifier);
				}
			#endregion

			#region rsd_ppi
				case "rsd_ppi":
				{
					return ComputeRsdPpi(identifier);
				}
			#endregion

			#region slope
				case "slope":
				{
				   Errorable<double> result = GetCoefficientOfLinearCalibration(1, true);
					return result.ToReportValue(identifier);
				}
			#endregion

			#region sig_value
				case "sig_value":
				{
					return ComputeSignalValueAtPeakRetention();
				}
			#endregion

			#region sig_value_baseline
				case "sig_value_baseline":
				{
					return ComputeBaselineValueAtPeakRetention();
				}
			#endregion

			#region hitSpec
				case "hitSpec":
				{
					return ComputeSlsHit(arguments);
				}
			#endregion

			#region nSlsHits
				case "nSlsHits":
				{
					return ComputeSlsHits();
				}
			#endregion

			#region hitMassSpec
				case "hitMassSpec":
				{
					return ComputeMassSlsHit(arguments);
				}
			#endregion

			#region nMSlsHits
				case "nMSlsHits":
				{
					return ComputeMassSlsHits();
				}
			#endregion

			#region skewness
				case "skewness":
				{
					return ComputeSkewness(identifier);
				}
			#endregion

			#region sn
				case "sn":
				{
					return ComputeSignalToNoiseRatio(identifier, arguments);
				}
			#endregion

			#region sn_intermediate
				case "sn_intermediate":
				{
					return ComputeSignalToNoiseRatioIntermediateResults(identifier, arguments);
				}
			#endregion

			#region standard_deviation
				case "standard_deviation":
				{
					// Standard deviation is reported unscaled from either source.
					return GetCalibrationErrorStatistic(identifier,
						(ErrorStatistics statistics) => statistics.StandardDeviation,
						(AverageCalibrationFunction acf) => acf.StandardDeviation);
				}
			#endregion

			#region start_detection_code
				case "start_detection_code":
				{
					return ComputeDetectionCodeAtPeakStart();
				}
			#endregion

			#region start_time
				case "start_time":
				{
					return ComputeStartTime();
				}
			#endregion

			#region spectrum
				case "spectrum":
				{
					return GetCm6Spectrum(arguments);
				}
			#endregion

			#region uvSpectrum
				case "uvSpectrum":
				{
					return GetUVSpectrum(arguments);
				}
			#endregion

			#region start_value
				case "start_value":
				{
					return ComputeSignalValueAtPeakStart();
				}
			#endregion

			#region start_value_baseline
				case "start_value_baseline":
				{
					return ComputeBaselineValueAtPeakStart();
				}
			#endregion

			#region stop_time
				case "stop_time":
				{
					return ComputeStopTime();
				}
			#endregion

			#region stop_value
				case "stop_value":
				{
					return ComputeSignalValueAtPeakEnd();
				}
			#endregion

			#region stop_value_baseline
				case "stop_value_baseline":
				{
					return ComputeBaselineValueAtPeakEnd();
				}
			#endregion

			#region stop_detection_code
				case "stop_detection_code":
				{
					return ComputeDetectionCodeAtPeakEnd();
				}
			#endregion

			#region theoretical_plates
				case "theoretical_plates":
				{
					return ComputeTheoreticalPlates(identifier, arguments);
				}
			#endregion

			#region type
				case "type":
				{
					return ComputeType();
				}
			#endregion

			#region variance
				case "variance":
				{
					return GetCalibrationErrorStatistic(identifier,
						(ErrorStatistics statistic) => statistic.Variance,
						(AverageCalibrationFunction acf) => acf.Variance);
				}
			#endregion

			#region variance_coefficient
				case "variance_coefficient":
				{
					// The ErrorStatistics value is multiplied by 100, while the
					// AverageCalibrationFunction value is passed as it stands.
					return GetCalibrationErrorStatistic(identifier,
						(ErrorStatistics statistic) => 100.0 * statistic.VarianceCoefficient,
						(AverageCalibrationFunction acf) => acf.VarianceCoefficient);
				}
			#endregion

			#region width
				case "width":
				{
					return ComputeWidth(identifier, arguments);
				}
			#endregion

			#region ratio
				case "ratio":
				{
					return ComputePeakRatioMeanValue();
				}
			#endregion

			#region rsd_ratio
				case "rsd_ratio":
				{
					return ComputeRsdPeakRatio();
				}
			#endregion 
			#region mspec
				case "mspec":
				{
					return GetMassSpectrum(arguments);
				}
			#endregion

			#region confirmationRatio

				case "confirmationRatio":
				{
					return ComputePeakConfirmationRatioReportValue(arguments);
				}

			#endregion

			#region confirmationResult

				case "confirmationResult":
				{
					return ComputePeakConfirmationResult(arguments);
				}

			#endregion

			#region confirmationPeak

				case "confirmationPeak":
				{
					return GetConfirmationPeak(arguments);
				}

			#endregion


			#region confirmationChm

				case "confirmationChm":
				{
					return GetConfirmationChm(arguments);
				}

			#endregion

			#region istdPeak

				case "istdPeak":
					{
						return GetIstdPeakReportValue();
					}

			#endregion

			#region istdChm

				case "istdChm":
					{
						return GetIstdChromatogramReportValue();
					}

			#endregion


			#region peakToValleyRatio

				case "peakToValleyRatio":
					{
						return ComputePeakToValleyRatio(arguments);
					}
			#endregion



			#region compScoring

				case "compScoring":
					{
						return GetCompositeScoringReportValue(arguments);
					}
			#endregion

			#region tentative identification

				case "tentativeId":
					{
						return GetTentativeIdentificationReportValue(arguments);
					}
			#endregion


			#region LevelToleranceLowAmount

				case "levelToleranceLowAmount":
					{
						// The low and high amount tolerances share one method and differ only in
						// the boolean, with true selecting the low bound.
						return ComputeLevelToleranceAmount(m_Peak, true);
					}
			#endregion

			#region LevelToleranceHighAmount
				case "levelToleranceHighAmount":
					{
						return ComputeLevelToleranceAmount(m_Peak, false);
					}
			#endregion

			#region LevelToleranceLowResponse
				case "levelToleranceLowResponse":
				{
					// Unlike the amount variants, the response tolerances take only the low/high
					// flag.
					return ComputeLevelToleranceResponse(true);
				}
			#endregion

			#region LevelToleranceHighResponse
				case "levelToleranceHighResponse":
				{
					return ComputeLevelToleranceResponse(false);
				}
			#endregion

			#region LevelCheck
				case "levelCheck":
				{
					return ComputeLevelCheck();
				}
			#endregion

				default:
				{
					// Reached for any unmatched id; the error names the peak category and echoes
					// the identifier as the caller wrote it.
					return ReportObjectBase.UnknownVariableError(PeakVariableResources.NAME_PEAK_CATEGORY, identifier);
				}
			}
		}

		/// <summary>
		/// Convenience overload that looks the variable up in the PeakResult category.
		/// </summary>
		private ReportValue CheckForAdditionalValue(string variable)
		{
			return CheckForAdditionalValue(ImportCategory.PeakResult, variable);
		}

		private ReportValue CheckForAdditionalValue(ImportCategory category, string variable)
		{
			// Attached values are consulted only when a peak exists; a peak that does not
			// implement ISupportAdditionalValues yields null through the null-conditional call.
			if (m_Peak != null)
			{
				object val = (m_Peak as ISupportAdditionalValues)?.GetAdditionalValue(category, variable);
				ReportValue res;
				// A null value, or one that cannot be converted to a ReportValue, falls through to
				// the calibration lookup and then to "n.a.".
				if ((val != null) && ImportedCategoryHelper.CreateReportValueFromObject(val, out res))
					return res;
			}
			// Reads the PeakIdentification property, so the identification is lazily loaded here
			// and the backing field is populated before the imported calibration lookup.
			if (category == ImportCategory.Calibration && PeakIdentification != null)
			{
				return GetImportedCalibrationGroupValue(variable);
			}
			// A plain "n.a." text value is returned rather than an error when nothing is found.
			return new ReportValue("n.a.");
		}

		protected ReportValue GetImportedCalibrationGroupValue(string variable)
		{
			// Reads the backing field rather than the property, so it relies on PeakIdentification
			// having been read first; on the path from CheckForAdditionalValue that has already
			// happened.
			var calResult = ImportedResultsHelper.GetCalibrationResult(CurrentInjection, m_PeakIdentification, CurrentChromatogram);

			// A missing calibration result and a value that cannot be converted both end in
			// "n.a.".
			if (calResult != null)
			{
				object val = calResult.AdditionalData.GetValue(ImportCategory.Calibration, variable);
				ReportValue resReport;
				if (ImportedCategoryHelper.CreateReportValueFromObject(val, out resReport))
				{
					return resReport;
				}
			}
			return new ReportValue("n.a.");
		}

		private bool IsImportedData
		{
			get
			{
				// GetType is compared exactly, so subclasses of Chromatogram never count as
				// imported. The null check comes first, and evaluation short-circuits before the
				// ImportType comparison.
				return CurrentChromatogram != null && CurrentChromatogram.GetType() == typeof(global::Mivotor.Chromeleon.Evaluation.Chromatogram.Chromatogram) &&
					   CurrentChromatogram.UsesImportedResults &&
					   CurrentChromatogram.ImportType != "Chromeleon 6";
			}
		}
		#region protected functions for variable computation

		private ReportValue ComputeAmount(string identifier, IReportVariableArguments arguments)
		{
			// Peakless objects report ERR_NO_PEAK for amount, since there is no peak to compute
			// from.
			if (this.Peak == null)
				return ReportUtilities.Error(PeakVariableResources.ERR_NO_PEAK);

			if (IsImportedData)
			{
				// The lookup uses the identifier as the caller spelled it, not the canonical id,
				// and searches only the PeakResult category.
				return CheckForAdditionalValue(identifier);
			}

			// For native data, the amount is computed from the peak and the formula arguments,
			// then converted with the caller's identifier.
			return this.GetAmount((Peak), arguments).ToReportValue(identifier);
		}
		#endregion

		#endregion
	}
}
