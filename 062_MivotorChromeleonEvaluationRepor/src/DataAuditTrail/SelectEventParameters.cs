/*
 * Holds the single event-index parameter at position 0, limited to 1 through 1000; the constructor
 * sets 1 so a fresh container already matches the declared default.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail.DataAuditTrailVariableResources")]
	internal class SelectEventParameters : ParameterContainer
	{
		public SelectEventParameters()
		{
			Index = 1;
		}

		[Parameter(0, Default = 1)]
		[Numeric(1, 1000), GlobalizedProperty(DisplayNameId = "PARAMETER_EVENT_INDEX")]
		public int Index { get; set; }
	}
}
