using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.FrameworkExtensions;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Rendering;
using Mivotor.Common.Plotting.Views.Gdi;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
    /// <summary>
    /// Kind of cell in the plot grid: a column header, a row header or a plot cell.
    /// </summary>
    internal enum CellType
    {
        ColumnHeader,
        RowHeader,
        Content
    }

    /// <summary>
    /// A plot that implements this interface can be updated up to an additional
    /// column- or row dimension in order to be shown in a <see cref="Mivotor.Common.PlotControls.GridUpdatablePlot">GridUpdatablePlot</see>.
    /// </summary>
    public interface IGridUpdatablePlot
    {
        /// <summary>
        /// Gets the instance of a <see cref="PlotViewer">PlotViewer</see>  up to an additional
        /// column- or row dimension to be updated.
        /// </summary>
        PlotViewer PlotViewer { get; }

        /// <summary>
        /// Gets the instance of a <see cref="Mivotor.Common.Plotting.Model.PlotModel">PlotModel</see> up to an additional
        /// column- or row dimension to be updated.
        /// </summary>
        PlotModel PlotModel { get; }

        /// <summary>
        /// Updates the plot up to an additional column- or row definition.
        /// </summary>
        /// <param name="columnDefinition">a valid column definition. If this parameter is null, no update is necessary to the plotviewers column dimensions. </param>
        /// <param name="rowDefinition">if valid row definition. If this parameter is null, no update is necessary to the plotviewers row dimensions.</param>
        void Update(KeyValuePair<Guid, string> columnDefinition, KeyValuePair<Guid, string> rowDefinition);
    }


    /// <summary>
    /// What a grid layout needs from its host: the table model, panel, plot pool, size limits, row
    /// and column definitions, scrollbars and progress display.
    /// </summary>
    internal interface ILayoutHost
    {
        /// <summary>
        /// Defines the layout of all plot viewers,cell containers and headers in a grid.
        /// </summary>
        TableModel TableModel { get; }

        /// <summary>
        /// Called to create the <see cref="TableModel"/> based on the currently selected column- and row-definitions.
        /// </summary>
        void BuildTableModel();

        /// <summary>
        /// Gets the underlying layout panel.
        /// </summary>
        CustomTableLayoutPanel TableLayoutPanel { get; }

        /// <summary>
        /// Gets the <see cref="PlotPool"/> that stores all plot- and placeholder controls that have
        /// to be shown in a grid.
        /// </summary>
        PlotPool PlotPool { get; }

        /// <summary>
        /// Gets the minimum size a <see cref="ContentTableCell"/> can have inside Layout
        /// </summary>
        Size MinimumCellSize { get; }

        /// <summary>
        /// Gets the maximum number of columns that should be displayed within the layout area.
        /// NOTE: If DataColumn- and DataRow-Header are switched off both are 1;
        /// </summary>
        int FixedVisibleContentColumnCount { get; }

        /// <summary>
        /// Gets the maximum number of rows that should be displayed within the layout area.
        /// NOTE: If DataColumn- and DataRow-Header are switched off both are 1;
        /// </summary>
        int FixedVisibleContentRowCount { get; }

        /// <summary>
        /// Gets the list of columnn definitions
        /// </summary>
        IList<KeyValuePair<Guid, string>> ColumnDefinitions { get; }

        /// <summary>
        /// Gets the list of row definitions
        /// </summary>
        IList<KeyValuePair<Guid, string>> RowDefinitions { get; }

        /// <summary>
        /// Gets if last row should be wraped if not enough columns are given.
        /// NOTE: If DataColumn- and DataRow-Header are switched off both are 1;
        /// </summary>
        bool WrapColumns { get; }

        /// <summary>
        /// Gets the vertical scrollbar
        /// </summary>
        VScrollBar VerticalScrollBar { get; }

        /// <summary>
        /// Gets the horizontal scrollbar
        /// </summary>
        HScrollBar HorizontalScrollBar { get; }

        /// <summary>
        /// Gets the instance of the <see cref="AutoProgressAnimator">AutoProgressAnimator</see>
        /// </summary>
        AutoProgressAnimator ProgressAnimator { get; }
    }

    /// <summary>
    /// Factory the grid calls each time it needs another plot instance, so every cell gets its own
    /// plot.
    /// </summary>
    public interface IPlotProvider
    {
        /// <summary>
        /// Called when a new instance of a <see cref="IGridUpdatablePlot">IGridUpdatablePlot</see> is needed.
        /// </summary>
        /// <returns>a valid instance of a <see cref="IGridUpdatablePlot">IGridUpdatablePlot</see></returns>
        IGridUpdatablePlot Create();
    }
}
