/*
 * View model contract for a column's fixed component, holding the component and component header
 * as MultiValue strings, a flag for whether a component is required, and the available component
 * names.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
	[SuppressMessage("ReSharper", "UnusedMember.Global")]
	public interface IFixedComponentOfColumnViewModel
	{
		MultiValue<string> FixedComponentOfColumn { get; set; }
		MultiValue<string> ComponentHeader { get; set; }
		bool ColumnRequiresComponent { get; }
		IEnumerable<string> GetAvailableComponents();
	}
}
