/*
 * Creates sheet objects (injection and result charts, data charts, report formulas and report
 * tables), adds them to the shared m_SheetObjectCollection, and gives each one a renderer when the
 * sheet has a Renderer. When the parent asks for formula-change notifications, each new object's
 * incorrect formulas are reported at once. It also resizes and aligns the selected graphical
 * objects against the first selected one, and deletes single objects or clears the whole sheet,
 * cleaning up renderers, markers and subscriptions and sending deletion and status notifications.
 * The hook and unhook methods attach or detach the sheet renderer's, cell renderers' and parent's
 * events, and each hook method unhooks first so that repeated calls do not stack handlers.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.VisualStyles;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// Serializable description of the current spreadsheet
    /// </summary>
    internal partial class SheetDescription : ISheetDescription
    {
        /// <summary>
        /// Adds an Injection chart
        /// </summary>
        /// <param name="id">the id to use</param>
        /// <returns>the new <see cref="ResultChartObject"/></returns>
        private IResultChartObject AddInjectionChartObject(string id)
        {
            // Stays null when the sheet has no Renderer, so the chart is created and stored
            // without any graphical renderer attached.
            IGraphicalObjectRenderer graphicalRenderer = null;

            if (Renderer != null)
            {
                graphicalRenderer = Renderer.GraphicalObjectRenderer;
            }

            // The chart kind is fixed to InjectionChart here, whereas AddResultChartObject builds
            // its chart from a template.
            IResultChartObject graphObj = new ResultChartObject(id, ResultChartObject.ResultChartType.InjectionChart, Environment);

            // The object is stored in the collection before its renderer is assigned and before
            // any formula notification is sent.
            m_SheetObjectCollection.Add(graphObj);

            graphObj.Renderer = graphicalRenderer;

            // Formula checks run only when a parent exists and asks for them, so the parent learns
            // of broken formulas as soon as the object is created.
            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                // The soft cast plus null check handles both cases, whether or not the created
                // object implements IFormulaCheckObject.
                var formulaCheckObj = graphObj as IFormulaCheckObject;
                if (formulaCheckObj != null)
                {
                    NotifyFormulasChanged(graphObj, formulaCheckObj.GetIncorrectFormulas());
                }
            }

            return graphObj;
        }

        /// <summary>
        /// Adds a result chart object using the passed in <see cref="ResultChartingTemplate"/>.
        /// </summary>
        /// <param name="template">The result charting template to use.</param>
        /// <param name="id">the id to use</param>
        /// <returns>the new <see cref="ResultChartObject"/></returns>
        private IResultChartObject AddResultChartObject(ResultChartingTemplate template, string id)
        {
            IGraphicalObjectRenderer graphicalRenderer = null;

            if (Renderer != null)
            {
                graphicalRenderer = Renderer.GraphicalObjectRenderer;
            }

            // Same steps as AddInjectionChartObject, except that the chart's content comes from
            // the given template.
            IResultChartObject graphObj = new ResultChartObject(id, template, Environment);

            m_SheetObjectCollection.Add(graphObj);

            graphObj.Renderer = graphicalRenderer;

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                var formulaCheckObj = graphObj as IFormulaCheckObject;
                if (formulaCheckObj != null)
                {
                    NotifyFormulasChanged(graphObj, formulaCheckObj.GetIncorrectFormulas());
                }
            }

            return graphObj;
        }


        /// <summary>
        /// Adds a chart object
        /// </summary>
        /// <param name="chartTypeInfo"> the charttype and 3d mode to use</param>
        /// <param name="id">the id to use</param>
        /// <param name="dataRange">the charting range to use</param>
        /// <returns>the new <see cref="ChartObject"/></returns>
        private IChartObject AddChartObject(ChartType3DModePair chartTypeInfo, string id, CellRange dataRange)
        {
            // A data chart needs two renderers: the graphical one to draw it and the cell renderer
            // to read its data range.
            IGraphicalObjectRenderer graphicalRenderer = null;
            ICellRenderer cellRenderer = null;

            if (Renderer != null)
            {
                graphicalRenderer = Renderer.GraphicalObjectRenderer;
                cellRenderer = Renderer.CellRenderer;
            }

            IChartObject chartObj = new ChartObject(id, Environment);

            m_SheetObjectCollection.Add(chartObj);
            chartObj.Renderer = graphicalRenderer;
            // The range is defined only after the object is in the collection and has its
            // renderer; cellRenderer is null here when the sheet has no Renderer.
            chartObj.DefineChartingRange(dataRange, cellRenderer, chartTypeInfo);

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                var formulaCheckObj = chartObj as IFormulaCheckObject;
                if (formulaCheckObj != null)
                {
                    NotifyFormulasChanged(chartObj, formulaCheckObj.GetIncorrectFormulas());
                }
            }

            return chartObj;
        }

        /// <summary>
        /// Adds a report formula object
        /// </summary>
        /// <param name="reportFormula">The report formula to assign</param>
        /// <param name="cellPosition">The coordinates where to display the report formula</param>
        /// <param name="id">the id to use</param>
        /// <returns>the new <see cref="ReportFormulaObject"/></returns>
        private IReportFormulaObject AddReportFormulaObject(string reportFormula, CellRange cellPosition, string id)
        {
            // Only the Left and Top of cellPosition are kept, so the formula is anchored at the
            // top-left cell: for example, a position from (2,5) to (4,8) is reduced to a range
            // built from column 2 and row 5.
            CellRange range = new CellRange(cellPosition.Left, cellPosition.Top);

            ICellRangeRenderer cellRangeRenderer = null;
            if (Renderer != null)
            {
                // The range renderer is created over that reduced range, not over the full
                // cellPosition.
                cellRangeRenderer = m_SheetRenderer.CreateRangeRenderer(range);
            }

            // The object id is the id prefixed with "ReportFormula", so an id of "3" yields
            // "ReportFormula3".
            string sheetObjectId = "ReportFormula" + id;
            ReportFormulaObject formulaObject = new ReportFormulaObject(sheetObjectId, reportFormula, Environment);

            m_SheetObjectCollection.Add(formulaObject);
            formulaObject.Renderer = cellRangeRenderer;

            // Without a range renderer, the range has to be stored on the object directly so that
            // its position is still known.
            if (cellRangeRenderer == null)
            {
                formulaObject.Range = range;
            }

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                var formulaCheckObj = formulaObject as IFormulaCheckObject;
                if (formulaCheckObj != null)
                {
                    NotifyFormulasChanged(formulaObject, formulaCheckObj.GetIncorrectFormulas());
                }
            }

            return formulaObject;
        }

        /// <summary>
        /// Adds a report table at cellPosition. Outside legacy loading and with a renderer present,
        /// it first inserts rows, then sizes the object's Range from the table's column and row
        /// counts and subscribes to row and column changes of its range renderer.
        /// </summary>
        private IReportTableObject AddReportTableObject(string reportTableType, CellRange cellPosition, bool readFromLegacy, string id)
        {
            int numberOfRows = 0;
            if (!readFromLegacy && Renderer != null)
            {
                // Three rows are inserted for a new table; when reading from legacy data, or with
                // no renderer, no rows are inserted.
                numberOfRows = 3;
                if (numberOfRows > 0)
                {
                    // Shifts the cells down starting at cellPosition.Top and maps references to
                    // the moved cells: with Top 10, the inserted range covers rows 10 to 12 of
                    // column 0.
                    m_SheetRenderer.CellRenderer.InsertRange(ShiftType.DownwardShift, new CellRange(0, cellPosition.Top, 0, cellPosition.Top + numberOfRows - 1), FixupType.MapReferences);
                }
            }

            ICellRangeRenderer cellRangeRenderer = null;
            if (Renderer != null)
            {
                // Unlike the formula object, the table's range renderer covers the whole
                // cellPosition passed in.
                cellRangeRenderer = Renderer.CreateRangeRenderer(cellPosition);
            }

            // The id is the table type's name from ReportTableFactory followed by the given id.
            string sheetObjectId = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.ReportTableFactory.GetTableTypeName(reportTableType) + id;
            ReportTableObject tableObject = new ReportTableObject(sheetObjectId, reportTableType, Environment);

            m_SheetObjectCollection.Add(tableObject);

            tableObject.Renderer = cellRangeRenderer;
            // The range starts at the top-left of cellPosition and spans the table's size
            // inclusively: Left 1, Top 4 with 5 columns and 3 rows gives (1,4) to (5,6).
            tableObject.Range = new CellRange(cellPosition.Left, cellPosition.Top, cellPosition.Left + tableObject.Table.ReportTable.NumberOfColumns - 1, cellPosition.Top + tableObject.Table.ReportTable.NumberOfRows - 1);

            if (cellRangeRenderer != null)
            {
                // Row and column changes inside the table's range go to OnRowsColumnsChanged;
                // DeleteObject and UnhookEventHandler remove this subscription again.
                cellRangeRenderer.RowsColumnsChanged += OnRowsColumnsChanged;
            }

            if (m_Parent != null && m_Parent.RequiresFormulasChangedNotification)
            {
                var formulaCheckObj = tableObject as IFormulaCheckObject;
                if (formulaCheckObj != null)
                {
                    NotifyFormulasChanged(tableObject, formulaCheckObj.GetIncorrectFormulas());
                }
            }

            return tableObject;
        }

        /// <summary>
        /// Makes all the selected graphical objects the same size as the first selected graphical object
        /// </summary>
        private void MakeSameSize()
        {
            // With nothing selected there is no reference size, so nothing changes.
            if (FirstSelectedObject == null)
            {
                return;
            }

            // Height is matched first, then width; each call repeats the null check on its own.
            MakeSameHeight();
            MakeSameWidth();
        }

        /// <summary>
        /// Makes all the selected graphical objects the same height as the first selected graphical object
        /// </summary>
        private void MakeSameHeight()
        {
            if (FirstSelectedObject == null)
            {
                return;
            }

            // Each selected object other than the first keeps its Left, Top and Right; only its
            // Bottom moves.
            foreach (IGraphicalObject graphObj in SelectedGraphicalObjects)
            {
                if (graphObj != m_FirstSelectedObject)
                {
                    // Subtracting 1.0 treats Bottom as inclusive: with a reference Height of 4 and
                    // a Top of 10, the new Bottom is 13.
                    graphObj.CellCoordinates = new GraphicalObjectCellRange(graphObj.CellCoordinates.Left, graphObj.CellCoordinates.Top,
                        graphObj.CellCoordinates.Right, graphObj.CellCoordinates.Top + m_FirstSelectedObject.CellCoordinates.Height - 1.0);
                }
            }
        }

        /// <summary>
        /// Makes all the selected graphical objects the same width as the first selected graphical object
        /// </summary>
        private void MakeSameWidth()
        {
            if (FirstSelectedObject == null)
            {
                return;
            }

            // Each selected object other than the first keeps its Left, Top and Bottom; only its
            // Right moves.
            foreach (IGraphicalObject graphObj in SelectedGraphicalObjects)
            {
                if (graphObj != m_FirstSelectedObject)
                {
                    // Right becomes Left plus the reference Width minus 1.0: Left 3 with a
                    // reference Width of 5 gives Right 7.
                    graphObj.CellCoordinates = new GraphicalObjectCellRange(graphObj.CellCoordinates.Left, graphObj.CellCoordinates.Top,
                        graphObj.CellCoordinates.Left + m_FirstSelectedObject.CellCoordinates.Width - 1.0, graphObj.CellCoordinates.Bottom);
                }
            }
        }

        /// <summary>
        /// Arranges all the selected objects horizontally
        /// </summary>
        /// <param name="alignment">the alignment to use</param>
        private void ArrangeHorizontally(System.Windows.Forms.HorizontalAlignment alignment)
        {
            if (FirstSelectedObject == null)
            {
                return;
            }

            // The first selected object's coordinates are read once and serve as the reference for
            // every other selected object.
            GraphicalObjectCellRange cellCoordinates = m_FirstSelectedObject.CellCoordinates;
            // The reference's horizontal centre: Left 2 with Width 6 gives 5.
            double middle = cellCoordinates.Width / 2 + cellCoordinates.Left;
            foreach (IGraphicalObject graphObj in SelectedGraphicalObjects)
            {
                if (graphObj != m_FirstSelectedObject)
                {
                    if (alignment == System.Windows.Forms.HorizontalAlignment.Left)
                    {
                        // Left alignment moves the object to the reference's Left and keeps the
                        // object's own width.
                        graphObj.CellCoordinates = new GraphicalObjectCellRange(cellCoordinates.Left, graphObj.CellCoordinates.Top,
                            cellCoordinates.Left + graphObj.CellCoordinates.Width - 1.0, graphObj.CellCoordinates.Bottom);
                    }
                    else if (alignment == System.Windows.Forms.HorizontalAlignment.Right)
                    {
                        // Math.Max keeps Left at 0 or more. When the object is wider than the room
                        // left of the reference's Right edge, it starts at column 0 and ends at
                        // the reference's Right, so its width shrinks.
                        graphObj.CellCoordinates = new GraphicalObjectCellRange(Math.Max(0, cellCoordinates.Right - graphObj.CellCoordinates.Width + 1.0), graphObj.CellCoordinates.Top,
                cellCoordinates.Right, graphObj.CellCoordinates.Bottom);
                    }
                    else if (alignment == System.Windows.Forms.HorizontalAlignment.Center)
                    {
                        // Centring shifts the whole object by the gap between the two middles: an
                        // object at Left 1 with Width 2 has middle 2, and against a reference
                        // middle of 5 it moves right by 3.
                        double objectMiddle = graphObj.CellCoordinates.Width / 2 + graphObj.CellCoordinates.Left;

                        // Calculate the distance that the graphical object should be moved
                        var distance = middle - objectMiddle;

                        // The Left the object would get; this is checked against the sheet's left
                        // border before the move is applied.
                        var newLeft = graphObj.CellCoordinates.Left + distance;

                        // If relocating this graphical object is this object moved outside the left border
                        // then it must be placed to align with the left side
                        if (newLeft < 0)
                        {
                            // Adding the overshoot makes the new Left exactly 0: a planned Left of
                            // -1.5 increases the distance by 1.5.
                            distance += Math.Abs(newLeft);
                        }

                        // Left and Right move by the same distance, so the object's width does not
                        // change.
                        graphObj.CellCoordinates = new GraphicalObjectCellRange(graphObj.CellCoordinates.Left + distance, graphObj.CellCoordinates.Top,
                            graphObj.CellCoordinates.Right + distance, graphObj.CellCoordinates.Bottom);
                    }
                }
            }
        }

        /// <summary>
        /// Arranges all the selected objects vertically
        /// </summary>
        /// <param name="alignment">the alignment to use</param>
        private void ArrangeVertically(VerticalAlignment alignment)
        {
            if (FirstSelectedObject == null)
            {
                return;
            }

            // The first selected object is the reference for every other selected object.
            GraphicalObjectCellRange cellCoordinates = m_FirstSelectedObject.CellCoordinates;
            // The reference's vertical centre: Top 4 with Height 6 gives 7.
            double middle = cellCoordinates.Height / 2 + cellCoordinates.Top;
            foreach (IGraphicalObject graphObj in SelectedGraphicalObjects)
            {
                if (graphObj != m_FirstSelectedObject)
                {
                    if (alignment == VerticalAlignment.Top)
                    {
                        // Top alignment sets Top to the reference's Top and Bottom to that Top
                        // plus the object's Height: reference Top 3 with Height 4 gives Bottom 7.
                        graphObj.CellCoordinates = new GraphicalObjectCellRange(graphObj.CellCoordinates.Left, cellCoordinates.Top,
                            graphObj.CellCoordinates.Right, cellCoordinates.Top + graphObj.CellCoordinates.Height);
                    }
                    else if (alignment == VerticalAlignment.Bottom)
                    {
                        // Math.Max keeps Top at 0 or more, so an object taller than the room above
                        // the reference's Bottom starts at row 0.
                        graphObj.CellCoordinates = new GraphicalObjectCellRange(graphObj.CellCoordinates.Left, Math.Max(0, cellCoordinates.Bottom - graphObj.CellCoordinates.Height),
                            graphObj.CellCoordinates.Right, cellCoordinates.Bottom);
                    }
                    else if (alignment == VerticalAlignment.Center)
                    {
                        // Works like horizontal centring: the object moves by the gap between the
                        // reference's middle and its own.
                        double objectMiddle = graphObj.CellCoordinates.Height / 2 + graphObj.CellCoordinates.Top;

                        // Calculate the distance that the graphical object should be moved
                        var distance = middle - objectMiddle;

                        var newTop = graphObj.CellCoordinates.Top + distance;

                        // If relocating this graphical object is this object moved outside the top border
                        // then it must be placed to align with the top side
                        if (newTop < 0)
                        {
                            // The overshoot above row 0 is added back, so the object's Top lands
                            // exactly on 0.
                            distance += Math.Abs(newTop);
                        }

                        // Top and Bottom move by the same distance, so the object's height does
                        // not change.
                        graphObj.CellCoordinates = new GraphicalObjectCellRange(graphObj.CellCoordinates.Left, graphObj.CellCoordinates.Top + distance,
                            graphObj.CellCoordinates.Right, graphObj.CellCoordinates.Bottom + distance);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the sheet description
        /// </summary>
        /// <param name="clearRenderer">If true also clears the renderer</param>
        /// <param name="fireRangeClearedEvent">If true the RangeCleared event is fired</param>
        internal void Clear(bool clearRenderer, bool fireRangeClearedEvent)
        {
            // The enumerator is created again after each deletion rather than advanced, because
            // DeleteObject changes the collection being enumerated. Markers are removed only when
            // the renderer is cleared, and no per-object notification is sent.
            for (IEnumerator<ISheetObject> iter = SheetObjectCollection.GetEnumerator(); iter.MoveNext(); iter = SheetObjectCollection.GetEnumerator())
            {
                ISheetObject sheetObject = iter.Current;
                DeleteObject(sheetObject, clearRenderer, clearRenderer, false);
            }

            // Requires Renderer to be set when clearRenderer is true; every cell from the minimum
            // to the maximum row and column is cleared with ClearOption.AllBut, and RangeCleared
            // is raised only if requested.
            if (clearRenderer)
            {
                // Clear all the cell input
                m_SheetRenderer.ClearRange(new CellRange(Renderer.CellRenderer.MinimumColumn, Renderer.CellRenderer.MinimumRow, Renderer.CellRenderer.MaximumColumn, Renderer.CellRenderer.MaximumRow), ClearOption.AllBut, fireRangeClearedEvent);
            }
        }

        /// <summary>
        /// Deletes an autorepeated object
        /// </summary>
        /// <param name="sheetObject"></param>
        internal void DeleteAutorepeatedObject(ISheetObject sheetObject)
        {
            // Removes the object from the renderer but leaves the markers in place and sends no
            // notification.
            DeleteObject(sheetObject, true, false, false);
        }

        /// <summary>
        /// Deletes the specified object from the collection
        /// </summary>
        /// <param name="sheetObject">The object to delete</param>
        /// <param name="removeFromRenderer">If true the object is also removed from the renderer</param>
        /// <param name="removeMarkers">If true the markers are removed</param>
        /// <param name="sendNotification">if true sends notification after deletion</param>
        private void DeleteObject(ISheetObject sheetObject, bool removeFromRenderer, bool removeMarkers, bool sendNotification)
        {
            // Deleting an object whose Id is not in the collection throws an ArgumentException.
            if (!SheetObjectCollection.Contains(sheetObject.Id))
            {
                throw new ArgumentException(sheetObject.Id + " was not found in the collection");
            }

            IEnumerable<IFormulaLocation> formulas = null;

            var formulaCheckObj = sheetObject as IFormulaCheckObject;
            // Formula locations are gathered only when the parent wants deletion notices, and
            // before disposal; ToList materialises them so the later notification does not depend
            // on the disposed object.
            if (formulaCheckObj != null && m_Parent != null && m_Parent.RequiresFormulasDeletedNotification)
            {
                formulas = formulaCheckObj.GetFormulas().Select(s => s.Location).ToList();
            }


            if (sheetObject is IGraphicalObject)
            {
                IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;

                // The id is saved before removal and disposal, because the graphical renderer
                // removes objects by id.
                string oldId = graphicalObject.Id;
                m_SheetObjectCollection.Remove(graphicalObject);

                (graphicalObject as IDisposable).Dispose();

                if (Renderer != null)
                {
                    if (removeFromRenderer)
                    {
                        // Linking objects are highlighted again before the renderer drops the
                        // object.
                        HighlightLinkingObjects();
                        m_SheetRenderer.GraphicalObjectRenderer.RemoveObject(oldId, false);
                    }
                }

                // Restoring the chart range markers only makes sense after the graphical object is
                // gone.
                if (removeMarkers)
                {
                    // Restore the markers after the deletion of the graphic object
                    ChartRangeSelector.Restore();
                }
            }
            else if (sheetObject is ICellObject)
            {
                ICellObject cellObject = sheetObject as ICellObject;

                CellRange range = cellObject.Range;
                IReportTableObject tableObject = sheetObject as IReportTableObject;
                // The unhide and unsubscribe steps run only for report tables that have a
                // renderer.
                if (tableObject != null && tableObject.Table.ReportTable.Renderer != null)
                {
                    // The table's header rows, counted from the top of its range, are made visible
                    // again.
                    if (removeFromRenderer)
                    {
                        // Unhide rows
                        Renderer.UnhideRows(tableObject.Range.Top, tableObject.Table.ReportTable.NumberOfHeaderRows);
                    }

                    // Undoes the RowsColumnsChanged subscription made when the table was added or
                    // hooked.
                    tableObject.Table.ReportTable.Renderer.RowsColumnsChanged -= OnRowsColumnsChanged;
                }

                // Clear the range of the values in cells and attributes (e.g. autre repeat)
                CellRange clearRange = range;
                // Tables clear their extended range, which can go beyond the plain Range, so every
                // cell they touched is emptied.
                if (tableObject != null)
                {
                    clearRange = tableObject.GetExtendedRange();
                }

                // The range was read before removal and disposal, because it is still needed to
                // clear cells and reset markers.
                m_SheetObjectCollection.Remove(cellObject);

                (cellObject as IDisposable).Dispose();

                if (Renderer != null)
                {
                    if (removeFromRenderer)
                    {
                        Renderer.ClearRange(clearRange, ClearOption.AllBut, false);
                    }

                    if (removeMarkers)
                    {
                        // The markers are reset to Color.Empty over the object's own Range, not
                        // over the extended range.
                        Renderer.CellRenderer.SetMarkers(range, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.All, Color.Empty);
                    }
                }
            }
            else
            {
                (sheetObject as IParentAssignable).AssignParent(null, -1);

                (sheetObject as IDisposable).Dispose();
            }

            // Sent after removal, using the formula locations gathered before the object was
            // disposed.
            if (formulas != null)
            {
                NotifyFormulasDeleted(sheetObject, formulas);
            }

            // Clear and DeleteAutorepeatedObject pass false here, so they send no status event.
            if (sendNotification)
            {
                NotifyStatusChanged("SheetObjectRemoved");

                // The external-reference flag is recomputed only when a chart object is deleted.
                if (sheetObject is IChartObject)
                {
                    HasExternalReferences = CheckIfSheetHasExternalReferences();
                }
            }
        }

        /// <summary>
        /// Hooks the event handler
        /// </summary>
        private void HookEventHandler()
        {
            // Detaching first means calling this method again does not attach each handler twice.
            UnhookEventHandler();

            if (m_SheetRenderer != null)
            {
                // Removing this freshly created delegate in UnhookEventHandler still works,
                // because delegates with the same target and method compare equal.
                m_SheetRenderer.DoubleClick += new EventHandler<RowColumnEventArgs>(OnSheetRendererDoubleClick);
                m_SheetRenderer.GraphicalObjectRenderer.ObjectSelectionChanged += OnObjectSelectionChanged;
                m_SheetRenderer.GraphicalObjectRenderer.ObjectRemoved += OnObjectRemoved;
                m_SheetRenderer.GraphicalObjectRenderer.ObjectMouseUp += OnObjectMouseUp;
                m_SheetRenderer.GraphicalObjectRenderer.ObjectDoubleClicked += OnObjectDoubleClicked;
                m_SheetRenderer.RangeCleared += OnRangeCleared;
                m_SheetRenderer.RangeMoved += OnRangeMoved;
                m_SheetRenderer.RangeFilled += OnRangeFilled;
                m_SheetRenderer.CellRenderer.RowsColumnsChanged += OnRowsColumnsChanged;
                m_SheetRenderer.CellRenderer.EndEdit += OnEndEdit;
                m_SheetRenderer.CellRenderer.StartEdit += OnStartEdit;
                m_SheetRenderer.CellRenderer.MouseUp += OnCellRendererMouseUp;
                m_SheetRenderer.Workbook.SelectionChanged += OnCellSelectionChanged;
                m_SheetRenderer.SheetTabDblClick += OnSheetTabDblClick;

                // Cell objects with their own range renderer get the same RowsColumnsChanged
                // handler as the main cell renderer.
                foreach (ISheetObject sheetObject in SheetObjectCollection)
                {
                    ICellObject cellObject = sheetObject as ICellObject;
                    if (cellObject != null && cellObject.Renderer != null)
                    {
                        cellObject.Renderer.RowsColumnsChanged += OnRowsColumnsChanged;
                    }
                }
            }

            // The parent is hooked even when there is no sheet renderer.
            HookParentEventhandler();
        }

        /// <summary>
        /// Hooks the event handler for the parent if defined
        /// </summary>
        private void HookParentEventhandler()
        {
            // Detaching first keeps OnParentStatusChanged from being attached more than once.
            UnhookParentEventhandler();

            if (m_Parent != null)
            {
                m_Parent.StatusChanged += OnParentStatusChanged;
            }
        }

        /// <summary>
        /// UnHooks the event handler
        /// </summary>
        private void UnhookEventHandler()
        {
            // Mirrors HookEventHandler, so every handler attached there is detached here.
            if (m_SheetRenderer != null)
            {
                m_SheetRenderer.DoubleClick -= new EventHandler<RowColumnEventArgs>(OnSheetRendererDoubleClick);
                m_SheetRenderer.GraphicalObjectRenderer.ObjectSelectionChanged -= OnObjectSelectionChanged;
                m_SheetRenderer.GraphicalObjectRenderer.ObjectRemoved -= OnObjectRemoved;
                m_SheetRenderer.GraphicalObjectRenderer.ObjectMouseUp -= OnObjectMouseUp;
                m_SheetRenderer.GraphicalObjectRenderer.ObjectDoubleClicked -= OnObjectDoubleClicked;
                m_SheetRenderer.RangeCleared -= OnRangeCleared;
                m_SheetRenderer.RangeMoved -= OnRangeMoved;
                m_SheetRenderer.RangeFilled -= OnRangeFilled;
                m_SheetRenderer.CellRenderer.RowsColumnsChanged -= OnRowsColumnsChanged;
                m_SheetRenderer.CellRenderer.EndEdit -= OnEndEdit;
                m_SheetRenderer.CellRenderer.StartEdit -= OnStartEdit;
                m_SheetRenderer.CellRenderer.MouseUp -= OnCellRendererMouseUp;
                m_SheetRenderer.Workbook.SelectionChanged -= OnCellSelectionChanged;
                m_SheetRenderer.SheetTabDblClick -= OnSheetTabDblClick;
            }

            // This loop runs even without a sheet renderer and detaches each cell object
            // renderer's handler.
            foreach (ISheetObject sheetObject in SheetObjectCollection)
            {
                ICellObject cellObject = sheetObject as ICellObject;
                if (cellObject != null && cellObject.Renderer != null)
                {
                    cellObject.Renderer.RowsColumnsChanged -= OnRowsColumnsChanged;
                }
            }

            // Detaching the parent here means a call to HookEventHandler detaches everything
            // before it attaches again.
            UnhookParentEventhandler();
        }

        /// <summary>
        /// Unhooks the event hander for the parent if defined
        /// </summary>
        private void UnhookParentEventhandler()
        {
            // Nothing is detached when no parent is set.
            if (m_Parent != null)
            {
                m_Parent.StatusChanged -= OnParentStatusChanged;
            }
        }
    }
}
