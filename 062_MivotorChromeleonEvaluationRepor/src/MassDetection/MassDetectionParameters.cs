/*
 * Holds the two mass detection parameters in the order ValidateMassDetectionParameters checks
 * them: the adduct at 0, defaulting to the injection-adducts sentinel, and the output format at 1.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
	/// <summary>
	/// Parameter container for mass detection report categories.
	/// </summary>
	internal class MassDetectionParameters : ParameterContainer
	{
		public MassDetectionParameters()
		{
			AdductValue = AdductParameters.UseInjectionAdductOptionValue;
		}
		[Parameter(0)]
		public string AdductValue { get; set; }

		[Parameter(1)]
		public OutputFormatOption OutputFormatOption { get; set; }
	}
}
