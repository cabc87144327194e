using System.Collections.Generic;

using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View
{
    /// <summary>A chart on a report sheet that draws the values of cell ranges (its variables).</summary>
    public interface IPrinterLayoutPresentationChart : IPrinterLayoutPresentationPlot
    {
        /// <summary>The cells of the sheet the chart lies on (null when it lies on none).</summary>
        void AssignCellRenderer(ICellRenderer cellRenderer);

        /// <summary>The variables on the old sheet go to the new one (a copied sheet).</summary>
        void UpdateSheetReferences(ISheet oldSheet, ISheet newSheet);

        /// <summary>Makes a variable of each column of the range (named by its first cell when that holds text).</summary>
        void DefineChartingRange(CellRange range, ICellRenderer cellRenderer, ChartType3DModePair chartTypeInfo);

        CellRange GetChartingRange();

        void SelectChartingRange(ChartRangeSelector chartRangeSelector);

        IList<SheetChartingVariable> ChartingVariables { get; }
    }
}
