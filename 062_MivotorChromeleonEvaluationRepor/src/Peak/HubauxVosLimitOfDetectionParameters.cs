/*
 * Declares two one-sided probability levels, for the upper and lower prediction limits, as
 * arguments 0 and 1 of a peak variable. The class has no code beyond attributes. Both levels
 * default to Auto, are hidden while left at it, and are edited with the same enum combo box.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class HubauxVosLimitOfDetectionParameters : ParameterContainer
	{
		[Parameter(0, Default = ProbabilityLevelSingleSided.Auto, HiddenIfDefault = true)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_HVLOD_UPPER_PREDICTION_LIMIT")]
		[ParameterEditor(typeof(EnumComboBoxControl))]
		public ProbabilityLevelSingleSided UpperPredictionLimit { get; set; }

		[Parameter(1, Default = ProbabilityLevelSingleSided.Auto, HiddenIfDefault = true)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_HVLOD_LOWER_PREDICTION_LIMIT")]
		[ParameterEditor(typeof(EnumComboBoxControl))]
		public ProbabilityLevelSingleSided LowerPredictionLimit { get; set; }
	}
}
