/*
 * Configures a relative height or area peak variable. Mode picks what the value is taken relative
 * to, PeakName names the peak for Fixed mode, and NormalizationFormula holds optional formula text
 * that is hidden while it is empty. The header starts from the call's default header and is left
 * unchanged for Total. For any other mode it is extended with the mode, or with the peak name when
 * the mode is Fixed.
 */
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class RelativeHeightAreaParameters : ParameterContainer
	{
		#region Choices for Mode

		[TypeConverter(typeof(ChoiceConverter))]
		public enum ModeEnum
		{
			[Choice("total", "CHOICE_RELATIVE_HEIGHT_AREA_TOTAL", typeof(PeakVariableResources))]
			Total,
			[Choice("identified", "CHOICE_RELATIVE_HEIGHT_AREA_AMOUNT_IDENTIFIED", typeof(PeakVariableResources))]
			Identified,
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

		string m_NormalizationFactor;
		[GlobalizedProperty(DisplayNameId = "PARAMETER_NORMALIZATION_FORMULA")]
		[Parameter(2, Default = "", HiddenIfDefault = true)]
		[ParameterEditor(typeof(NormalizationFormulaControl))]
		public string NormalizationFormula
		{
			get { return this.m_NormalizationFactor; }
			// The setter trims the value, so "  x " is stored as "x". Because Trim is called on
			// the value, assigning null throws a NullReferenceException.
			set { m_NormalizationFactor = value.Trim(); }
		}

		#endregion

		public RelativeHeightAreaParameters()
		{
			Mode = ModeEnum.Total;
			PeakName = string.Empty;
			// The formula is set through the property, so the backing field starts as an empty
			// string rather than null.
			NormalizationFormula = string.Empty;
		}

		public override string GetHeaderFormula(VariableCall call)
		{
			// The header starts from call.DefaultHeader directly, not from base.GetHeaderFormula
			// as RelativeAmountParameters does.
			string headerFormula = call.DefaultHeader;
			// For example, Total returns the plain header, Identified appends that choice, and
			// Fixed appends PeakName.
			if (Mode == ModeEnum.Total)
				return headerFormula;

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
