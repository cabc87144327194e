/*
 * View model contract for a column's injection, holding the injection and its header as MultiValue
 * strings and listing the special injections that can be chosen.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
	[SuppressMessage("ReSharper", "UnusedMember.Global")]
	public interface IInjectionOfColumnViewModel
	{
		MultiValue<string> InjectionOfColumn { get; set; }
		MultiValue<string> InjectionHeader { get; set; }
		IEnumerable<SpecialItem> GetSpecialInjections();
	}
}
