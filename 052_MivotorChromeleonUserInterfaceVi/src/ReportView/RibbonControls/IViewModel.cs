/*
 * Base view model contract with events for status changes and for changes of the command target.
 */
using System;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
	public interface IViewModel : IObjectWithChangeCommandTarget
	{
		event EventHandler<StatusChangedEventArgs> StatusChanged;
		event EventHandler CommandTargetChanged;
	}
}
