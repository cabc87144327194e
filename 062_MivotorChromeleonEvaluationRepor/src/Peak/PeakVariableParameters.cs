/*
 * Parameter containers for peak report variables. Attributes on each property give its argument
 * position, default value and display-name resource. Each enum member carries a Choice keyword
 * (such as "abs" or "rel") that ChoiceConverter uses to map formula text to the enum value. Some
 * containers override GetHeaderFormula, GetUnitFormula or GetTitle so that column headers, units
 * and titles reflect the chosen options. Those methods return formula text, so literal strings are
 * wrapped in escaped double quotes.
 */
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class StandardAdditionParameters : ParameterContainer, ICustomizeTitle
	{ 
		#region Parameters

		/// <summary>
		/// First argument (position 0). When it holds its default, UseOffset, the argument is
		/// hidden, so it is only written out when set to DontUseOffset.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "PARAMETER_STDADD_USE_OFFSET"), Parameter(0, HiddenIfDefault = true, Default = StandardAdditionParameters.UseOffsetMode.UseOffset)]
		public UseOffsetMode UseOffset { get; set; }
		#endregion
		#region Choices

		/// <summary>
		/// Mode for calculations.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
		public enum UseOffsetMode
		{
			/// <summary>
			/// Subtract offset of regression curve.
			/// </summary>
			[Choice("UseOffset", "CHOICE_STANDARD_ADDITION_USE_OFFSET_ON", typeof(PeakVariableResources))]
			UseOffset,
			/// <summary>
			/// Don't subtract offset of regression curve.
			/// </summary>
			[Choice("DontUseOffset", "CHOICE_STANDARD_ADDITION_USE_OFFSET_OFF", typeof(PeakVariableResources))]
			DontUseOffset
		}
		#endregion
		#region Parameters

		/// <summary>
		/// Second argument (position 1), hidden when it holds its default, SubtractSpike.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "PARAMETER_STDADD_SPIKED_REFERENCE_AMOUNT_CORRECTION"), Parameter(1, HiddenIfDefault = true, Default = StandardAdditionParameters.SubtractSpikeMode.SubtractSpike)]
		public SubtractSpikeMode SpikedReferenceAmountCorrection { get; set; }
		#endregion
		#region Choices

		/// <summary>
		/// Mode for calculations.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
		public enum SubtractSpikeMode
		{

			/// <summary>
			/// Subtract the spiked amount from the initial peak amount.
			/// </summary>
			[Choice("SubtractSpike", "CHOICE_STANDARD_ADDITION_SUBCTRACT_SPIKE_ON", typeof(PeakVariableResources))]
			SubtractSpike,
			/// <summary>
			/// Don't subtract the spiked amount from the initial peak amount.
			/// </summary>
			[Choice("DontSubtractSpike", "CHOICE_STANDARD_ADDITION_SUBCTRACT_SPIKE_OFF", typeof(PeakVariableResources))]
			DontSubtractSpike
		}
		#endregion

		/// <summary>
		/// Builds the title by inserting the variable's name into the STANDARD_ADDITION_ONLY_FORMAT
		/// resource string.
		/// </summary>
		public string GetTitle(VariableCall call)
		{
			return string.Format(PeakVariableResources.STANDARD_ADDITION_ONLY_FORMAT, call.Variable.Name);
		}
	}


	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class RetentionDeviationParameters : ParameterContainer
	{
		/// <summary>
		/// Sets the same default in code as in the Parameter attribute, so a newly created instance
		/// matches an unparsed call.
		/// </summary>
		public RetentionDeviationParameters()
		{
			Mode = ModeEnum.Absolute;
		}

		#region Parameters

		[Parameter(0, Default = ModeEnum.Absolute)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
		public ModeEnum Mode { get; set; }
		#endregion
		#region Choices

		/// <summary>
		/// Mode for calculations.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{

			/// <summary>
			/// Calculate absolute values.
			/// </summary>
			[Choice("abs", "CHOICE_RETENTION_DEVIATION_ABSOLUTE", typeof(PeakVariableResources))]
			Absolute,
			/// <summary>
			/// Calculate relative differences.
			/// </summary>
			[Choice("rel", "CHOICE_RETENTION_DEVIATION_RELATIVE", typeof(PeakVariableResources))]
			Relative
		}
		#endregion
		#region Methods
		/// <summary>
		/// Picks the header resource for the current mode. The initial value is the formula for an
		/// empty string literal, which is only returned for a value outside the two defined
		/// members.
		/// </summary>
		public override string GetHeaderFormula(VariableCall call)
		{
			string res = "\"\"";
			switch (Mode)
			{
				case ModeEnum.Absolute:
					res = PeakVariableResources.RETENTION_DEVIATION_ABS_HEADER;
					break;
				case ModeEnum.Relative:
					res = PeakVariableResources.RETENTION_DEVIATION_REL_HEADER;
					break;
			}
			return res;
		}

		/// <summary>
		/// Unit text follows the mode: absolute deviations are in minutes and relative ones in
		/// percent. Each is returned as a quoted formula literal.
		/// </summary>
		public override string GetUnitFormula(VariableCall call)
		{
			string res = "\"\"";
			switch (Mode)
			{
				case ModeEnum.Absolute:
					res = "\"min\"";
					break;
				case ModeEnum.Relative:
					res = "\"%\"";
					break;
			}
			return res;
		}
		#endregion

	}

	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class AmountDeviationParameters : ParameterContainer
	{
		/// <summary>
		/// Sets Absolute as the starting mode, the same as the attribute default. This container
		/// keeps the base header and unit formulas.
		/// </summary>
		public AmountDeviationParameters()
		{
			Mode = ModeEnum.Absolute;
		}

		#region Parameters

		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE"), Parameter(0, Default = ModeEnum.Absolute)]
		public ModeEnum Mode { get; set; }
		#endregion
		#region Choices

		/// <summary>
		/// Mode for calculations.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{

			/// <summary>
			/// Calculate absolute values.
			/// </summary>
			[Choice("abs", "CHOICE_AMOUNT_DEVIATION_ABSOLUTE", typeof(PeakVariableResources))]
			Absolute,
			/// <summary>
			/// Calculate relative difference.
			/// </summary>
			[Choice("rel", "CHOICE_AMOUNT_DEVIATION_RELATIVE", typeof(PeakVariableResources))]
			Relative
		}
		#endregion
	}

	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class AsymmetryParameters : ParameterContainer
	{
		public AsymmetryParameters()
		{
			Mode = ModeEnum.EP;
		}

		#region Parameters

		/// <summary>
		/// Defaults to EP, both here and in the constructor.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "PARAMETER_ASYMMETRY_MODE"), Parameter(0, Default = ModeEnum.EP)]
		public ModeEnum Mode { get; set; }
		#endregion
		#region Choices

		/// <summary>
		/// Mode for asymmetry.
		/// </summary>
		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{

			/// <summary>
			/// European pharmacopoeia.
			/// </summary>
			[Choice("ep", "CHOICE_ASYMMETRY_EP", typeof(PeakVariableResources))]
			EP,
			[Choice("aia", "CHOICE_ASYMMETRY_AIA", typeof(PeakVariableResources))]
			AIA,

			/// <summary>
			/// Statistical Moments, per USP, <621>Chromatography
			/// </summary>
			[Choice("sm", "CHOICE_ASYMMETRY_SM", typeof(PeakVariableResources))]
			StatisticalMoments
		}
		#endregion

		/// <summary>
		/// Appends the chosen mode to the base header, so the columns for different asymmetry modes
		/// can be told apart.
		/// </summary>
		public override string GetHeaderFormula(VariableCall call)
		{
			return ChoiceHelper.ExtendHeaderFormula(base.GetHeaderFormula(call), Mode);
		}
	}


	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class CalibrationCoefficientParameters : ParameterContainer
	{

		#region Parameters

		/// <summary>
		/// Single integer argument at position 0, limited by Numeric(0, 7, 0).
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "PARAMETER_CALIBRATION_COEFFICIENT_EXPONENT"), Parameter(0), Numeric(0, 7, 0)]
		public int Exponent { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// Header is the literal "C" followed by the exponent and a space; for example, Exponent 2
		/// produces the formula "\"C2 \"", which displays as C2.
		/// </summary>
		public override string GetHeaderFormula(VariableCall call)
		{
			return "\"C" + Exponent + " \"";
		}
		#endregion
	}
}
