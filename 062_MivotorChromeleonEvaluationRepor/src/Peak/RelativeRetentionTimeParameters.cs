/*
 * Configures a relative retention time peak variable. It holds the reference mode, a peak name for
 * Fixed mode, and whether the result is given as a percentage or as a plain number. The header
 * comes from the base and is extended with the peak name only in Fixed mode. The unit comes from
 * the base unless the number form is chosen, in which case it becomes an empty string literal.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class RelativeRetentionTimeParameters : ParameterContainer
	{
		#region Choices for Mode

		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{
			/// <summary>
			/// The two reference modes use different keywords: ReferenceCM7 is "reference" and
			/// ReferenceCM6 is "ref".
			/// </summary>
			[Choice("reference", "CHOICE_RELATIVE_RETENTION_TIME_REFERENCE", typeof(PeakVariableResources))]
			ReferenceCM7,
			[Choice("fixed", "CHOICE_RELATIVE_RETENTION_TIME_FIXED", typeof(PeakVariableResources))]
			Fixed,
			[Choice("ref", "CHOICE_RELATIVE_RETENTION_TIME_REFERENCE_CM6", typeof(PeakVariableResources))]
			ReferenceCM6
		}

		#endregion

		#region ComputeMode

		[TypeConverter(typeof(ChoiceConverter))]
		public enum ComputeModeEnum
		{
			[Choice("%", "CHOICE_RELATIVE_RETENTION_TIME_PERCENTAGE", typeof(PeakVariableResources))]
			Percentage,
			[Choice("", "CHOICE_RELATIVE_RETENTION_TIME_NUMBER", typeof(PeakVariableResources))]
			Number
		}

		#endregion

		#region Public Parameters

		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
		[Parameter(0, Default = ModeEnum.ReferenceCM6)]
		public ModeEnum Mode { get; set; }

		[Parameter(1)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_PEAK_NAME")]
		[Condition("Mode", ModeEnum.Fixed)]
		[ParameterEditor(typeof(PeakNameControl))]
		public string PeakName { get; set; }

		/// <summary>
		/// ComputeMode defaults to Percentage, is hidden at that value, and is edited with a
		/// checkbox control.
		/// </summary>
		[Parameter(2, Default = ComputeModeEnum.Percentage, HiddenIfDefault = true)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_RELATIVE_RETENTION_TIME_COMPUTE_MODE")]
		[ParameterEditor(typeof(ConvertToPercentageCheckBoxControl), Indent = -5)]
		public ComputeModeEnum ComputeMode { get; set; }
		#endregion

		public RelativeRetentionTimeParameters()
		{
			// A new instance starts at ReferenceCM7, which is not the ReferenceCM6 named as
			// Default on the Mode attribute.
			Mode = ModeEnum.ReferenceCM7;
			PeakName = string.Empty;
			ComputeMode = ComputeModeEnum.Percentage;
		}

		public override string GetHeaderFormula(VariableCall call)
		{
			string headerFormula = base.GetHeaderFormula(call);
			// In reference modes the base header is left unchanged, so only a fixed peak name adds
			// to it.
			if (Mode == ModeEnum.Fixed)
			{
				headerFormula = ChoiceHelper.ExtendHeaderFormula(headerFormula, PeakName);
			}
			return headerFormula;
		}

		public override string GetUnitFormula(VariableCall call)
		{
			// Only Number overrides the unit. It returns a formula made of two quote characters,
			// an empty string literal, so the unit is empty text. Percentage uses the base unit.
			switch (ComputeMode)
			{
				case ComputeModeEnum.Number:
					return "\"\"";
				default:
					return base.GetUnitFormula(call);
			}
		}
	}
}
