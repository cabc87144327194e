/*
 * Holds a single output format option parameter at position 0.
 */
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
	internal class OutputFormatParameters : ParameterContainer
	{
		[Parameter(0)]
		public OutputFormatOption OutputFormatOption { get; set; }
	}
}
