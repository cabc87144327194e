using System.ComponentModel;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	/// <summary>
	/// The single-sided probability of a confidence or prediction limit. Each choice's tag is the probability
	/// itself; "auto" takes the component's limit and has none.
	/// </summary>
	[TypeConverter(typeof(ChoiceConverter))]
	public enum ProbabilityLevelSingleSided
	{
		[Choice("auto", "CHOICE_PROBABILITY_AUTO", typeof(PeakVariableResources))]
		Auto,

		[Choice("90%", "CHOICE_PROBABILITY_90", typeof(PeakVariableResources), Tag = 0.90)]
		Probability90,

		[Choice("95%", "CHOICE_PROBABILITY_95", typeof(PeakVariableResources), Tag = 0.95)]
		Probability95,

		[Choice("97.5%", "CHOICE_PROBABILITY_975", typeof(PeakVariableResources), Tag = 0.975)]
		Probability975,

		[Choice("99%", "CHOICE_PROBABILITY_99", typeof(PeakVariableResources), Tag = 0.99)]
		Probability99,

		[Choice("99.9%", "CHOICE_PROBABILITY_999", typeof(PeakVariableResources), Tag = 0.999)]
		Probability999
	}
}
