/*
 * Answers queries by scanning the sheet's object collection: which objects link to a given link
 * source, and which formulas are signature or report-time-operator formulas. It renders objects
 * chosen by RenderOptions flags. Clipboard copy and paste go through the shared CopyPasteHelper.
 * It inserts a result chart built from report-table charting data and records an undo command for
 * it. GetReferencedSheets builds its list once, keeps it in m_ReferencedSheets and returns that
 * same list on later calls.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Base;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.Utilities.Memoization;
using ReportFormulaInfo = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects.ReportFormulaInfo;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal partial class SheetDescription : ISheetDescription
    {
        #region Frame

        /// <summary>
        /// Gets a list of SheetObjects with a LinkTargetObject for a given LinkSource.
        /// </summary>
        /// <param name="linkSource">The LinkSource for filtering the SheetObject list.</param>
        /// <returns>A list of SheetObjects with a LinkTargetObject for a given LinkSource.</returns>
        public IEnumerable<ISheetObject> GetLinkedSheetObjects(ILinkSource linkSource)
        {
            // A new list is built on each call, so callers get an empty list, never null, when
            // nothing matches.
            var linkedSheetObjects = new List<ISheetObject>();

            foreach (var sheetObject in SheetObjectCollection)
            {
                if (sheetObject.LinkTargetObject != null)
                {
                    var settings = sheetObject.LinkTargetObject.LinkSettingsCollection;
                    // An object is added at most once even if several of its link settings name
                    // this source, because the check only asks whether any setting matches.
                    if (settings.FirstOrDefault(l => l.LinkedSourceId == linkSource.Id) != null)
                    {
                        linkedSheetObjects.Add(sheetObject);
                    }
                }
            }

            return linkedSheetObjects;
        }
        #endregion

		/// <summary>
		/// Objects that are not IReportFormulaObject, or whose signature flag is false, are
		/// skipped. Each match is then cast to ICellObject for its range, so every signature
		/// formula object must also be a cell object, or the cast throws InvalidCastException.
		/// </summary>
		public IEnumerable<SignatureReportFormulaInfo> SignatureReportFormulas
        {
            get
            {
                IList<SignatureReportFormulaInfo> sheetObjects = new List<SignatureReportFormulaInfo>();
                foreach (var sheetObject in SheetObjectCollection)
                {
                    var formulaObject = sheetObject as IReportFormulaObject;
                    if (formulaObject != null && formulaObject.IsSignatureFormula)
                    {
                        sheetObjects.Add(new SignatureReportFormulaInfo(Name, ((ICellObject)formulaObject).Range, formulaObject.Formula));
                    }
                }
                return sheetObjects;
            }
        }

        /// <summary>
        /// Builds its list the same way as SignatureReportFormulas, but selects formulas flagged as
        /// report-time operators.
        /// </summary>
        public IEnumerable<ReportFormulaInfo> ReportTimeOperatorFormulas
        {
            get
            {
                var reportTimeOperatorInfo = new List<ReportFormulaInfo>();
                foreach (var sheetObject in SheetObjectCollection)
                {
                    var formula = sheetObject as IReportFormulaObject;
                    if (formula != null && formula.IsReportTimeOperatorFormula)
                    {
                        reportTimeOperatorInfo.Add(new ReportFormulaInfo(Name, ((ICellObject)formula).Range, formula.Formula));
                    }
                }
                return reportTimeOperatorInfo;
            }
        }

        /// <summary>
        /// Renders the sheet contents.
        /// </summary>
        /// <param name="options">Determines which objects will be rendered.</param>
        public void Render(RenderOptions options)
        {
            // The parent's formula-display setting is copied before the loop, so every object
            // rendered in this pass uses the same setting.
            Renderer.ShowFormulas = Parent.ShowFormulas;

            // One EvaluationCacheScope stays open for the whole loop and is disposed before
            // external references are checked.
            using (var cachingScope = new EvaluationCacheScope())
            {
                foreach (var sheetObject in SheetObjectCollection)
                {
                    var render = false;
                    // Each check needs its own flag fully set. An object is rendered if either
                    // check matches, so with only RenderGraphicalObjects set, cell objects are
                    // skipped.
                    if (sheetObject is IGraphicalObject && (options & RenderOptions.RenderGraphicalObjects) == RenderOptions.RenderGraphicalObjects)
                    {
                        render = true;
                    }
                    if (sheetObject is ICellObject && (options & RenderOptions.RenderCellObjects) == RenderOptions.RenderCellObjects)
                    {
                        render = true;
                    }
                    if (render)
                    {
                        // The RenderOnlyIfChanged flag only chooses between the two render calls;
                        // it does not affect which objects are selected.
                        if ((options & RenderOptions.RenderOnlyIfChanged) == RenderOptions.RenderOnlyIfChanged)
                        {
                            // Render only if render relevant properties have changed
                            sheetObject.RenderIfChanged();
                        }
                        else
                        {
                            sheetObject.Render();
                        }
                    }
                }
            }

            // HasExternalReferences is recomputed after every render, except in Designer mode,
            // where it keeps its previous value.
            if (Renderer.Workbook.Mode != Mode.Designer)
            {
                HasExternalReferences = CheckIfSheetHasExternalReferences();
            }
        }

        public IAutoRepeatAreaDescription AutoRepeatAreaDescription => m_AutoRepeatAreaDescription;

        /// <summary>
        /// Copies data to the clipboard.
        /// </summary>
        /// <param name="cellRange">The range of cells to copy to the clipboard.</param>
        public void CopyToClipboard(CellRange cellRange)
        {
            // The chart range selection is restored before copying, the same step
            // RemoveChartRangeSelection performs.
            ChartRangeSelector.Restore();
            CopyPasteHelper.Instance.CopySheetObjectsToClipboard(this, cellRange);                     
        }

        /// <summary>
        /// Inserts data from the clipboard to the worksheet.
        /// </summary>
        /// <param name="cellRange">The range of cells to insert clipboard data.</param>
        public IList<ISheetObject> PasteFromClipboard(CellRange cellRange)
        {
            // cellRange is passed by ref, so the helper may adjust it, but the adjusted range
            // stays local. A null result becomes an empty list, so callers never receive null.
            var pastedSheetObjects = CopyPasteHelper.Instance.PasteFromClipboard(PasteOption.All, this, ref cellRange);
            return pastedSheetObjects ?? new List<ISheetObject>();
        }

        /// <summary>
        /// Removes a currently displayed format indicating a range of cells included in a chart.
        /// </summary>
        public void RemoveChartRangeSelection()
        {
            ChartRangeSelector.Restore();
        }

        public void ApplyReportTableChartingData(ReportTableChartingData data)
        {
            var selection = Renderer.CellRenderer.Selection;
            // Without a current cell selection, no chart, undo command or modified flag is
            // created.
            if (selection != null)
            {
                PlotObject newPlot;
                // An IntegrationTable becomes a PeakChart and every other table type an
                // InjectionChart. Each chart gets a fresh GUID string as its first id.
                if (data.TableType == ReportTableChartingData.ReportTableType.IntegrationTable)
                {
                    var id = Guid.NewGuid();
                    newPlot = new ResultChartObject(id.ToString(), ResultChartObject.ResultChartType.PeakChart, Environment);
                }
                else
                {
                    newPlot = new ResultChartObject(Guid.NewGuid().ToString(), ResultChartObject.ResultChartType.InjectionChart, Environment);
                }

                // Both coordinates are shifted by one. For example, a selection with Left 2 and
                // Top 5 gives the cell range (3, 6).
                var topLeftCellRange = new CellRange(selection.Left + 1, selection.Top + 1);
                // The command carries the charting data as its new value and null as its old
                // value. Executing it on the plot applies the data before the plot is placed.
                var changeCommand = new ChangeCommand<ReportTableChartingData>("ApplyReportTableChartingData", "ApplyReportTableChartingData", "ApplyReportTableChartingData", "ApplyReportTableChartingData", data, null);

                newPlot.Execute(changeCommand);

                // Add default width and height when a plot is created.
                var newId = m_SheetRenderer.GraphicalObjectRenderer.CreatePicture(new GraphicalObjectCellRange(topLeftCellRange.Left, topLeftCellRange.Top, topLeftCellRange.Left + 3, topLeftCellRange.Top + 12));
                // The GUID id is replaced by the id the renderer returned, so the collection entry
                // and the rendered picture share one id.
                newPlot.Id = newId;
                m_SheetObjectCollection.Add(newPlot);
                // The renderer must be assigned before Render. Selection and the status
                // notification follow, so listeners see the new plot as selected.
                newPlot.Renderer = Renderer.GraphicalObjectRenderer;
                newPlot.Render();
                newPlot.Select(SelectionType.Set);
                NotifyStatusChanged("GraphicalObjectSelectionChanged");

                var newValue = new SheetObjectCommandValue(newPlot);
                // The same SheetObjectCommandValue is used as both old and new value, while the
                // paired insert and remove names let undo and redo remove or re-insert the plot.
                var command = new CellRangeChangeCommand<object>(
                    this,
                    topLeftCellRange,
                    GetNumberOfReportTableRowsAboveRow(topLeftCellRange, false),
                    "SheetInsertPlot",
                    "SheetRemovePlot",
                    "SheetInsertPlot",
                    "SheetRemovePlot",
                    newValue,
                    newValue);

                // The sheet is marked modified and the command is pushed onto the undo stack only
                // after the plot has been fully added and rendered.
                IsModified = true;
                AddCommandToUndoStack(command);
            }
        }

        #region Referenced Sheets

        /// <summary>
        /// Creates an enumeration that contains all sheets that are referenced within the current sheet.
        /// </summary>
        /// <returns>Returns an IEnumerable interface that contains all referenced sheets.</returns>
        public IEnumerable<ISheetDescription> GetReferencedSheets()
        {
            // Returns null, not an empty list, when no renderer exists, so callers must handle
            // both cases.
            if (Renderer == null)
            {
                return null;
            }

            // Once built, the cached list is returned as is; this method never clears or refreshes
            // it, even if references change later.
            if (m_ReferencedSheets != null)
            {
                return m_ReferencedSheets;
            }

            m_ReferencedSheets = new List<ISheetDescription>();
            var sheets = Renderer.GetReferencedSheets();
            foreach (var sheet in sheets)
            {
                // Each sheet the renderer reports is looked up in the parent's collection by its
                // SheetIndex. This loop does no duplicate check.
                m_ReferencedSheets.Add(Parent.SheetCollection[sheet.SheetIndex]);
            }

            // Sheets referenced by general charts are added only if they are not already in the
            // list, so a sheet found by both routes appears once.
            foreach (var sheet in GetExternalSheetsReferencedByGeneralCharts(false))
            {
                if (!m_ReferencedSheets.Contains(sheet))
                {
                    m_ReferencedSheets.Add(sheet);
                }
            }

            return m_ReferencedSheets;
        }

        #endregion
    }
}
