/*
 * Holds one adduct parameter, defaulting to the sentinel that MassDetectionParameterHelper
 * compares case-insensitively to mean using the injection's own adducts.
 */
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
	internal class AdductParameters : ParameterContainer
	{
		public static readonly string UseInjectionAdductOptionValue = "InjectionAdducts";

		public AdductParameters()
		{
			AdductValue = UseInjectionAdductOptionValue;
		}

		[Parameter(0)]
		public string AdductValue { get; set; }
	}
}
