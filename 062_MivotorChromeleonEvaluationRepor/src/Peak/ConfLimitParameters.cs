/*
 * Declares the confidence-limit options of a peak variable entirely through attributes and has no
 * parsing code of its own. Level and Fixed share argument position 0 as sub-indices 0 and 1, so a
 * fixed value is carried in the same argument as its level. Probability is argument 1, with Auto
 * as its default, and is hidden while it is left at that value.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Peak.PeakVariableResources")]
	internal class ConfLimitParameters : ParameterContainer
	{
		[TypeConverter(typeof(ChoiceConverter))]
		public enum LevelEnum
		{
			[Choice("smallest", "CHOICE_CONF_LIMIT_SMALLEST", typeof(PeakVariableResources))]
			Smallest,
			[Choice("greatest", "CHOICE_CONF_LIMIT_GREATEST", typeof(PeakVariableResources))]
			Greatest,
			[Choice("average", "CHOICE_CONF_LIMIT_AVERAGE", typeof(PeakVariableResources))]
			Average,
			[Choice("reference", "CHOICE_CONF_LIMIT_REFERENCE", typeof(PeakVariableResources))]
			Reference,
			[Choice("computed", "CHOICE_CONF_LIMIT_COMPUTED", typeof(PeakVariableResources))]
			Computed,
			[Choice("anyFixedValue", "CHOICE_CONF_LIMIT_ANY_FIXED_VALUE", typeof(PeakVariableResources))]
			AnyFixedValue,
		}
		#region Public Parameters

		[Parameter(0, SubIndex = 0)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_CONF_LIMIT_LEVEL")]
		public LevelEnum Level { get; set; }

		/// <summary>
		/// Fixed is tied by the Condition to Level = AnyFixedValue, and WriteOnParse is set on that
		/// condition. The Numeric attribute bounds it to 0–999.
		/// </summary>
		[Parameter(0, SubIndex = 1)]
		[Condition("Level", LevelEnum.AnyFixedValue, WriteOnParse = true)]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_CONF_LIMIT_FIXED")]
		[Numeric(0, 999, 3)]
		public double Fixed { get; set; }

		[Parameter(1, Default = ProbabilityLevelSingleSided.Auto, HiddenIfDefault = true)]
		[ParameterEditor(typeof(EnumComboBoxControl))]
		[GlobalizedProperty(DisplayNameId = "PARAMETER_CONF_LIMIT_PROBABILITY")]
		public ProbabilityLevelSingleSided Probability { get; set; }

		#endregion

		/// <summary>
		/// Level starts at Computed rather than at the first member, Smallest. Fixed stays at 0.0
		/// until it is parsed or assigned.
		/// </summary>
		public ConfLimitParameters()
		{
			Level = LevelEnum.Computed;
			Probability = ProbabilityLevelSingleSided.Auto;
		}
	}
}
