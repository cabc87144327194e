using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
	/// <summary>
	/// Provides UV settings properties as report variables.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1121:UseBuiltInTypeAlias", Justification = "Reviewed.")]
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Reviewed.")]
	public class UVSettingsReportObject : ReportObjectBase
	{
		#region Constructor

		/// <summary>
        /// Initializes a new instance of the <see cref="UVSettingsReportObject"/> class.
		/// </summary>
		/// <param name="settings">
		///   The <see cref="IUVSettings"/> to be used. May be <c>null</c>.
		/// </param>
		/// <param name="injection">
		///   The <see cref="IInjection"/> used to determine the wavelength limits.
		/// </param>
		public UVSettingsReportObject(
			IUVSettings settings,
			IInjection injection)
		{
			UVSettings = settings;
			Injection = injection;
		}

		#endregion

		#region Public properties
		#region UVSettings

        /// <summary>
        /// Gets the UV settings.
        /// </summary>
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "The base logic already expects implementors "
			+ "to throw FormulaEvaluationException within GetValue().")]
		public IUVSettings UVSettings
		{
			get;
			private set;
		}
		#endregion

		#region Injection

        /// <summary>
        /// Gets the injection (if any).
        /// </summary>
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "The base logic already expects implementors "
			+ "to throw FormulaEvaluationException within GetValue().")]
		public IInjection Injection
		{
			get;
			private set;
		}
		#endregion

		#region IReportObject members
		#region Description

        /// <summary>
        /// Gets the report object description.
        /// </summary>
		public override IReportObjectDescription Description
		{
			get
			{
				return UVSettingsReportCategory.NeutralInstance;
			}
		}
		#endregion
		#endregion
		#endregion

		#region Methods
		#region GetValue

        /// <summary>
        /// Gets the current report value for the specified identification and parameters.
        /// </summary>
        /// <param name="identifier">The identification.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// The new report value.
        /// </returns>
		public override ReportValue GetValue(
			string identifier,
			IReportVariableArguments arguments)
		{
			// Every variable of this category reads UVSettings, so a missing settings object is
			// reported once here as a formula error value instead of a null dereference in each
			// Compute method.
			if (UVSettings == null)
			{
                return new ReportValue(new FormulaEvaluationException(
                    UVSettingsVariableResources.ERR_NO_UV_SETTINGS));
			}

			UVSettingsReportCategory category =
				UVSettingsReportCategory.NeutralInstance;

			// The identifier is mapped to its canonical id from the category description, so the
			// lowercase case labels below must match the ids that category declares.
			string id = category.GetIdCaseInsensitively(identifier);

			switch (id)
			{
				case "peak_spectrum_bunch":
					return ComputePeakSpectrumBunch();

				case "left_region_bunch":
					return ComputeLeftRegionBunch();

				case "right_region_bunch":
					return ComputeRightRegionBunch();

				case "baseline_correction":
					return ComputeBackgroundSubtraction();

				case "derivative":
					return ComputeDerivative();

				case "fixed_blcorrection_range_min":
					return ComputeFixedSubtractionRangeMin(arguments);

				case "fixed_blcorrection_range_max":
					return ComputeFixedSubtractionRangeMax(arguments);

				case "match":
					return ComputeMatch();

				case "threshold":
					return ComputeThreshold();

				case "wavelength_max":
					return ComputeWavelengthMax(arguments);

				case "wavelength_min":
					return ComputeWavelengthMin(arguments);

				// An identifier the category does not know yields an error value naming this
				// category rather than throwing.
				default:
					return UnknownVariableError(
						UVSettingsVariableResources.NAME_UV_SPECTRA_SETTINGS_CATEGORY, identifier);
			}
		}
		#endregion

		#region ComputeThreshold

        /// <summary>
        /// Computes the threshold.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeThreshold()
		{
			// The purity threshold comes from the compare defaults, not from the top-level
			// settings, so it follows whatever defaults the settings object carries.
			return UVSettings.UVSpectraCompareDefaults.PeakPurityLimit.ToReportValue();
		}
		#endregion

		#region ComputeMatch

        /// <summary>
        /// Computes the match condition.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeMatch()
		{
			// Enum-valued settings are returned as localized text, so formulas comparing against
			// these values depend on the current UI language.
			return new ReportValue(
				ToLocalizedString(UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.MatchCriterion));
		}
		#endregion

		#region ComputeFixedSubtractionRangeMin

        /// <summary>
        /// Computes the fixed subtraction range minimum.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeFixedSubtractionRangeMin(
			IReportVariableArguments arguments)
		{
			// An argument error from GetFixedSubtractionRange passes through ToReportValue
			// unchanged; the selector only runs on a valid range.
			return
				GetFixedSubtractionRange(arguments)
				.ToReportValue(
					range => range.MinimumValue);
		}
		#endregion

		#region ComputeFixedSubtractionRangeMax

        /// <summary>
        /// Computes the fixed subtraction range maximum.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeFixedSubtractionRangeMax(
			IReportVariableArguments arguments)
		{
			return
				GetFixedSubtractionRange(arguments)
				.ToReportValue(
					range => range.MaximumValue);
		}
		#endregion

		#region GetFixedSubtractionRange

        /// <summary>
        /// Gets the fixed subtraction range selected by the argument.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
		/// <returns>
		/// The range or the error.
		/// </returns>
		private Errorable<INumericRange> GetFixedSubtractionRange(
			IReportVariableArguments arguments)
		{
			// Exactly one argument is required, selecting which fixed range to read; zero or two
			// arguments give a parameter-count error.
			if (arguments.Count != 1)
			{
				return ReportUtilities.InvalidParameterCountException(1);
			}

			ReportValue argument = arguments[0];
			if (!argument.IsString)
			{
				return ReportUtilities.StringExpectedException(0);
			}

			// Matching is case-insensitive, so "1ST" and "1st" both select FirstRange, but the
			// error message keeps the text as the user typed it.
			string value = argument.StringValue.ToLowerInvariant();
			switch (value)
			{
				case "1st":
					return new Errorable<INumericRange>(UVSettings.FirstRange);
				case "2nd":
					return new Errorable<INumericRange>(UVSettings.SecondRange);
			}

			// Any other string, including an empty one, is reported as an invalid parameter value.
			return ReportUtilities.InvalidParameterValueException(argument.StringValue);
		}
		#endregion

		#region ComputeDerivative

        /// <summary>
        /// Computes the derivative.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeDerivative()
		{
			return new ReportValue(
				ToLocalizedString(UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions.SpectrumDerivative));
		}
		#endregion

		#region ComputeBackgroundSubtraction

        /// <summary>
        /// Computes the background subtraction.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeBackgroundSubtraction()
		{
			// This backs the "baseline_correction" variable; the settings property has a different
			// name than the report variable.
			return new ReportValue(ToLocalizedString(UVSettings.BackgroundSubtractionMode));
		}
		#endregion

		#region ComputeRightRegionBunch

        /// <summary>
        /// Computes the right region bunch setting.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeRightRegionBunch()
		{
			return UVSettings.RightRegionBunch.ToReportValue();
		}
		#endregion

		#region ComputeLeftRegionBunch

        /// <summary>
        /// Computes the left region bunch setting.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputeLeftRegionBunch()
		{
			return UVSettings.LeftRegionBunch.ToReportValue();
		}
		#endregion

		#region ComputePeakSpectrumBunch

        /// <summary>
        /// Computes the peak spectrum bunch setting.
        /// </summary>
        /// <returns>The new report value.</returns>
		private ReportValue ComputePeakSpectrumBunch()
		{
			return UVSettings.PeakSpectrumBunch.ToReportValue();
		}
		#endregion

		#region ComputeWavelengthMin

		/// <summary>
		/// Calculates the wavelength min.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>
		/// The new report value.
		/// </returns>
		private ReportValue ComputeWavelengthMin(IReportVariableArguments arguments)
		{
			// The wavelength limits share their logic with spectra library screening; Injection
			// may be null here, and the first selector reads the configured range while the second
			// reads the injection's axis.
			return SpectraLibraryScreeningReportObject.ComputeWavelengthLimit(Injection,
				UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions,
				arguments,
				range => range.MinimumValue,
				axis => axis.Min);
		}
		#endregion

		#region ComputeWavelengthMax

		/// <summary>
		/// Calculates the wavelength max.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>
		/// The new report value.
		/// </returns>
		private ReportValue ComputeWavelengthMax(
			IReportVariableArguments arguments)
		{
			// Same shared computation as the minimum, with the maximum selectors swapped in.
			return SpectraLibraryScreeningReportObject.ComputeWavelengthLimit(Injection,
				UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions,
				arguments,
				range => range.MaximumValue,
				axis => axis.Max);
		}
		#endregion

		#endregion
	}
}
