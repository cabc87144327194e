/*
 * A view model that combines IViewModel with a change command target and adds one operation that
 * applies a chart type and 3D mode pair to a trend plot.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
	public interface IApplyToTrendPlotViewModel : IViewModel, IObjectWithChangeCommandTarget
	{
		[SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
		void ApplyToTrendPlot(ChartType3DModePair chartTypeInfo);
	}
}
