/*
 * A ribbon for report tables that exposes its tab items and the context menu items for the printer
 * layout.
 */
using System.Collections.Generic;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
	public interface IReportTableRibbon : IObjectWithChangeCommandTarget
	{
		IEnumerable<ToolStripTabItem> TabItems { get; }
		BarItems PrinterLayoutContextMenuItems { get; }
	}
}
