/*
 * Holds the reference base for a relative-amount peak variable. Mode chooses total, group, ISTD,
 * reference or a fixed named peak, and PeakName names that peak. Argument handling is described by
 * attributes for the ParameterContainer base. The class itself only adjusts the header, which it
 * builds from the base header.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class RelativeAmountParameters : ParameterContainer
	{
		#region Choices for Mode

		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{
			/// <summary>
			/// The keyword "total" is paired with the resource id for identified peaks.
			/// </summary>
			[Choice("total", "CHOICE_RELATIVE_HEIGHT_AREA_AMOUNT_IDENTIFIED", typeof(PeakVariableResources))]
			Total,
			[Choice("group", "CHOICE_RELATIVE_HEIGHT_AREA_AMOUNT_GROUP", typeof(PeakVariableResources))]
			Group,
			[Choice("istd", "CHOICE_RELATIVE_HEIGHT_AREA_AMOUNT_ISTD", typeof(PeakVariableResources))]
			Istd,
			[Choice("ref", "CHOICE_RELATIVE_HEIGHT_AREA_AMOUNT_REFERENCE", typeof(PeakVariableResources))]
			Reference,
			[Choice("fixed", "CHOICE_RELATIVE_HEIGHT_AREA_AMOUNT_FIXED", typeof(PeakVariableResources))]
			Fixed
		}

		#endregion

		#region Public Parameters

		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_MODE")]
		[Parameter(0, Default = ModeEnum.Total)]
		public ModeEnum Mode { get; set; }

		[Parameter(1)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_COMMON_PEAK_NAME")]
		[Condition("Mode", ModeEnum.Fixed)]
		[ParameterEditor(typeof(PeakNameControl))]
		public string PeakName { get; set; }

		#endregion

		public RelativeAmountParameters()
		{
			// PeakName is not set here, so it stays null until it is parsed or assigned.
			Mode = ModeEnum.Total;
		}

		public override string GetHeaderFormula(VariableCall call)
		{
			string headerFormula = base.GetHeaderFormula(call);
			// A non-fixed mode passes the enum value to ExtendHeaderFormula, while Fixed passes
			// the PeakName string, so a fixed reference is labelled by its peak. Total is also
			// extended here, unlike in RelativeHeightAreaParameters.
			if (Mode != ModeEnum.Fixed)
			{
				headerFormula = ChoiceHelper.ExtendHeaderFormula(headerFormula, Mode);
			}
			else
			{
				headerFormula = ChoiceHelper.ExtendHeaderFormula(headerFormula, PeakName);
			}
			return headerFormula;
		}
	}
}
