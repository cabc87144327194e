using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// Implements one sheet of a batch report (report sheet).
    /// </summary>
    internal partial class SheetDescription :
        ISheetDescription,
        IChangeCommandTarget,
        ICM6Deserializable,
        ICloneable,
        ICmSerializable,
        IDisposable,
        IEnvironmentObject,
        ICmFormattedSerializable,
        IFormulaCheckObject,
        IFormulaSupportObject,
        IRequiresSpreadsheetSerializationPreparation
    {
        #region Status and CommandInvoaction

        /// <summary>
        /// Queries the status information by a given id.
        /// </summary>
        public object QueryStatus(string statusId, object parameter)
        {
            if (m_Disposed)
            {
                // report sheet has already been disposed
                throw new ObjectDisposedException(m_SheetName,
                    string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT,
                    "SheetDescription.QueryStatus"));
            }

            // The renderer is cleared during cleanup, so queries that arrive after the view is
            // gone return null instead of failing.
            if (Renderer == null)
            {
                // View is no longer valid (might have been disposed)
                return null;
            }

            if (statusId.Equals("SheetIsRowSelected"))
            {
                return IsRowSelected(m_SheetRenderer.CellRenderer.Selection);
            }
            else if (statusId.Equals("SheetIsColumnSelected"))
            {
                return IsColumnSelected(m_SheetRenderer.CellRenderer.Selection);
            }
            else if (statusId.Equals("SheetIsSheetSelected"))
            {
                return IsWholeSheetSelected(m_SheetRenderer.CellRenderer.Selection);
            }
            else if (statusId.Equals("SheetCurrentRowHeight"))
            {
                // The parameter must be a boxed int row index; any other type throws
                // InvalidCastException.
                return m_SheetRenderer.GetRowHeight((int)parameter);
            }
            else if (statusId.Equals("SheetCurrentColumnWidth"))
            {
                // The parameter must be a boxed int column index.
                return m_SheetRenderer.GetColumnWidth((int)parameter);
            }
            else if (statusId.Equals("SheetCurrentDefaultColumnWidth"))
            {
                CellRange cell = m_SheetRenderer.CellRenderer.Selection;
                // The default width is taken for the leftmost selected column only; a null
                // selection throws here.
                return m_SheetRenderer.GetDefaultColumnWidth(cell.Left);
            }
            else if (statusId.Equals("SheetSheetName"))
            {
                return this.Name;
            }
            else if (statusId.Equals("SheetCurrentSelection"))
            {
                return Renderer.CellRenderer.Selection;
            }
            else if (statusId.Equals("SheetCurrentSelection_Optimized"))
            {
                CellRange preselect = Renderer.CellRenderer.Selection;
                if (IsRowSelected(preselect) || IsColumnSelected(preselect))
                {
                    // A whole-row or whole-column selection reaches the maximum row or column, so
                    // it is clipped to the last used column and row to avoid handling the full
                    // sheet.
                    return new CellRange(preselect.Left, preselect.Top,
                        Math.Min(preselect.Right, Renderer.LastColumn), Math.Min(preselect.Bottom, Renderer.LastRow));
                }
                else
                {
                    return preselect;
                }
            }
            else if (statusId.Equals("SheetFirstSelectedGraphicalObjectId"))
            {
                if (FirstSelectedObject != null)
                {
                    return FirstSelectedObject.Id;
                }
                else
                {
                    // An empty string, not null, signals that no graphical object is selected.
                    return string.Empty;
                }
            }
            else if (statusId.Equals("SheetCurrentCellRangeAttributes"))
            {
                CellRange cellRange = Renderer.CellRenderer.Selection;
                if (cellRange == null)
                {
                    return null;
                }
                return Renderer.CellRenderer.SaveCellAttributes(cellRange, true);
            }
            else if (statusId.Equals("SheetCellRangeContent"))
            {
                // The parameter must be a Tuple of ClearOption and CellRange; any other type
                // leaves param null and the next line throws NullReferenceException.
                Tuple<ClearOption, CellRange> param = parameter as Tuple<ClearOption, CellRange>;
                ClearOption clearOption = param.Item1;
                CellRange cellRange = param.Item2;

                // CopyAll is the fallback for any ClearOption that is not listed below.
                ContentOption contentOption = ContentOption.CopyAll;
                if (clearOption == ClearOption.Attributes)
                {
                    contentOption = ContentOption.Formats;
                }

                if (clearOption == ClearOption.Content)
                {
                    contentOption = ContentOption.Values;
                }

                if (clearOption == ClearOption.All)
                {
                    contentOption = ContentOption.CopyAll;
                }

                return Renderer.CellRenderer.SaveCellContents(cellRange, contentOption, true);
            }
            else if (statusId.Equals("SheetNumberOfOverlyingReportTableRows"))
            {
                CellRange cellRange = parameter as CellRange;
                return GetNumberOfReportTableRowsAboveRow(cellRange, false);
            }
            else if (statusId.Equals("SheetExternalLinkSourceNotificationMessage"))
            {
                return m_ExternalLinkSourceNotificationMessage;
            }
            else if (statusId.Equals("SheetExternalLinkTargetsNotificationMessage"))
            {
                return m_ExternalLinkTargetsNotificationMessage;
            }
            else if (statusId.Equals("PageLayoutCurrentPrintArea"))
            {
                return Renderer.PageSetup.PrintArea;
            }
            else if (statusId.Equals("PageLayoutCurrentPrintTitles"))
            {
                return Renderer.PageSetup.PrintTitles;
            }
            else if (statusId.Equals("PageLayoutCurrentMargins"))
            {
                MarginsCommandValue commandValue = new MarginsCommandValue(m_SheetRenderer.PageSetup.LeftMargin,
                                                                         m_SheetRenderer.PageSetup.TopMargin,
                                                                         m_SheetRenderer.PageSetup.RightMargin,
                                                                         m_SheetRenderer.PageSetup.BottomMargin,
                                                                         m_SheetRenderer.PageSetup.HeaderMargin,
                                                                         m_SheetRenderer.PageSetup.FooterMargin);
                return commandValue;
            }
            else if (statusId.Equals("PageLayoutCurrentOrientation"))
            {
                return m_SheetRenderer.PageSetup.Orientation;
            }
            else if (statusId.Equals("PageLayoutShowPageBreaks"))
            {
                return m_SheetRenderer.PageSetup.ShowPageBreaks;
            }
            else if (statusId.EndsWith("PageLayoutCurrentPrintScaling", StringComparison.Ordinal))
            {
                // Without fit-to-pages the page counts are reported as 0, 0 and only the scale
                // factor counts.
                if (Renderer.PageSetup.FitToPages == false)
                {
                    return new PrintScalingValue(0, 0, m_SheetRenderer.PageSetup.ScaleFactor);
                }
                else
                {
                    return new PrintScalingValue(m_SheetRenderer.PageSetup.FitToPagesWide,
                                                 m_SheetRenderer.PageSetup.FitToPagesTall,
                                                 m_SheetRenderer.PageSetup.ScaleFactor);
                }
            }
            else if (statusId.Equals("PageLayoutCurrentPrintGridlines"))
            {
                return m_SheetRenderer.PageSetup.PrintGridlines;
            }
            else if (statusId.Equals("PageLayoutCurrentPrintHeadings"))
            {
                // Headings count as printed only when both row and column headings are on; one of
                // them alone reports false.
                return m_SheetRenderer.PageSetup.PrintRowHeadings && m_SheetRenderer.PageSetup.PrintColumnHeadings;
            }
            else if (statusId.Equals("PageLayoutPaperSize"))
            {
                return null;
            }
            else if (statusId.Equals("PageLayoutCurrentPageSetup"))
            {
                return m_SheetRenderer.PageSetup;
            }
            else if (statusId.Equals("PageLayoutRowPageBreaks"))
            {
                return m_SheetRenderer.PageSetup.RowPageBreaks;
            }
            else if (statusId.StartsWith("AutorepeatArea", StringComparison.Ordinal))
            {
                // Every id beginning with AutorepeatArea goes to the auto-repeat area description,
                // which answers it.
                return ((IChangeCommandTarget)this.AutoRepeatAreaDescription).QueryStatus(statusId, parameter);
            }
            else if (statusId.Equals("ViewOptionsCurrentViewGridlines"))
            {
                return m_SheetRenderer.ViewOptions.DisplayGridlines;
            }
            else if (statusId.Equals("ViewOptionsCurrentViewHeadings"))
            {
                // Headings count as shown only when both row and column headings are shown.
                return m_SheetRenderer.ViewOptions.DisplayRowHeadings && m_SheetRenderer.ViewOptions.DisplayColumnHeadings;
            }
            else if (statusId.Equals("ViewOptionsCurrentViewScaleFactor"))
            {
                return m_SheetRenderer.ViewOptions.ViewScale;
            }
            else if (statusId.Equals("SheetIsProtected"))
            {
                return Protected;
            }
            else if (statusId.Equals("SheetCellsLocked"))
            {
                return Renderer.CellRenderer.IsActiveCellProtected;
            }
            else if (statusId.Equals("SheetGraphicalObjectsLocked"))
            {
                // With no graphical objects selected, this reports true.
                bool allLocked = true;
                foreach (IGraphicalObject sheetObj in SelectedGraphicalObjects)
                {
                    if (sheetObj.Locked == false)
                    {
                        allLocked = false;
                        break;
                    }
                }

                return allLocked;
            }
            else if (statusId.StartsWith("Format", StringComparison.Ordinal) && m_SheetRenderer.CellRenderer.Selection != null)
            {
                return CellFormatHelper.QueryStatus(statusId, m_SheetRenderer.CellRenderer);
            }
            else if (statusId.Equals("SheetSelectionContainsReportFormulaOrTable"))
            {
                return SelectedSheetObjects.Any(obj => obj is IReportFormulaObject || obj is IReportTableObject);
            }
            // Unknown status ids give null rather than throwing, so callers must treat null as not
            // supported.
            return null;
        }

        /// <summary>
        /// Adjusts the range to the report tables that are located at the top of
        /// this range.
        /// </summary>
        /// <param name="range">The range to adjust.</param>
        /// <param name="numOfOverlyingTableRows">The number of rows of the report tables
        /// the range might intersect with or not (this is needed for reverting to the
        /// state the range has when a command was executed).</param>
        /// <returns>The adjusted range as described above.</returns>
        private CellRange AdjustCellRangeWithOverlyingReportTableRows(CellRange range, int? numOfOverlyingTableRows)
        {
            // Without a recorded row count there is nothing to compare against, so the range is
            // returned unchanged.
            if (numOfOverlyingTableRows.HasValue)
            {
                int? curNumberOfOverlyingTableRows = GetNumberOfReportTableRowsAboveRow(range, false);
                // If the current count cannot be determined, the range is left as is rather than
                // moved by a guessed amount.
                if (curNumberOfOverlyingTableRows.HasValue)
                {
                    if (curNumberOfOverlyingTableRows != numOfOverlyingTableRows)
                    {
                        // A positive difference means the table rows above have shrunk since the
                        // command was recorded, so the range moves up; e.g. recorded 10, now 7
                        // gives a shift of 3 and Top 20 becomes 17.
                        int numOfRowsTableAreaMovedDown =
                            numOfOverlyingTableRows.Value - curNumberOfOverlyingTableRows.Value;
                        // Both Top and Bottom move by the same amount so the range keeps its
                        // height; a negative difference moves it down.
                        return new CellRange(range.Left, range.Top - numOfRowsTableAreaMovedDown,
                            range.Right, range.Bottom - numOfRowsTableAreaMovedDown);
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Adjusts the sheet object to the report tables that are located at the top
        /// of it.
        /// </summary>
        /// <param name="sheetObject">The sheet object to adjust.</param>
        /// <param name="numOfOverlyingTableRows">The number of rows of the report tables
        /// the sheet object might intersect with or not (this is needed for reverting to the
        /// state the graphical object has when a command was executed).</param>
        /// <param name="ignoreIntersection">Forces the calculation that evaluates which will
        /// be the report table rows above a possibly moved sheet object to ignore any intersection.</param>
        private void AdjustSheetObjectWithOverlyingReportTableRows(ISheetObject sheetObject,
            int? numOfOverlyingTableRows,
            bool ignoreIntersection = false)
        {
            // A null count means the command recorded no table context, so the object stays where
            // it is.
            if (!numOfOverlyingTableRows.HasValue)
            {
                return;
            }

            // if sheet object is a graphical object...
            IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
            if (graphicalObject != null)
            {
                GraphicalObjectCellRange cellCoordinates = graphicalObject.CellCoordinates;
                // Only the top-left cell of the graphical object decides which table rows lie
                // above it, and intersection is never ignored for graphical objects.
                int? curNumOfOverlyingTableRows =
                    GetNumberOfReportTableRowsAboveRow(
                        new CellRange((int)cellCoordinates.Left, (int)cellCoordinates.Top), false);
                if (curNumOfOverlyingTableRows.HasValue)
                {
                    // Recorded 4 rows above and now 6 gives -2, and Move(0, 2) moves the object
                    // down by two rows.
                    int numOfRowsSheetObjectMovedDown = numOfOverlyingTableRows.Value - curNumOfOverlyingTableRows.Value;
                    if (numOfRowsSheetObjectMovedDown != 0)
                    {
                        graphicalObject.Move(0, -numOfRowsSheetObjectMovedDown);
                    }
                }
            }

            // if sheet object is a cell object...
            ICellObject cellObject = sheetObject as ICellObject;
            // An object may be both graphical and a cell object; each check runs independently, so
            // such an object would be moved twice.
            if (cellObject != null)
            {
                CellRange range = cellObject.Range;
                // Only cell objects honour ignoreIntersection, because a moved cell object may
                // overlap the table it was computed against.
                int? curNumOfOverlyingTableRows = GetNumberOfReportTableRowsAboveRow(range, ignoreIntersection);
                if (curNumOfOverlyingTableRows.HasValue)
                {
                    int numOfRowsSheetObjectMovedDown = numOfOverlyingTableRows.Value - curNumOfOverlyingTableRows.Value;
                    if (numOfRowsSheetObjectMovedDown != 0)
                    {
                        cellObject.Move(0, -numOfRowsSheetObjectMovedDown);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts a possibly passed cell range from the command.
        /// </summary>
        /// <param name="command">The command (range wrapper).</param>
        /// <returns>Returned the managed cell range if a valid range was passed
        /// as a command parameter, otherwise the current range is returned.</returns>
        private CellRange GetCurrentSelectionFromCommand(IChangeCommand command)
        {
            ICellRangeChangeCommand cellRangeCommand = command as ICellRangeChangeCommand;
            if (cellRangeCommand != null)
            {
                // A command that carries a null range falls back to the current view selection,
                // as do commands that are not range commands.
                if (cellRangeCommand.Range == null)
                {
                    return Renderer.CellRenderer.Selection;
                }
                else
                {
                    // the command contains a range -> use it
                    CellRange curSelectionRange = cellRangeCommand.Range;
                    // The stored range is shifted by any change in report table rows above it, so
                    // undo and redo hit the same cells after tables have grown or shrunk.
                    return AdjustCellRangeWithOverlyingReportTableRows(curSelectionRange,
                        cellRangeCommand.NumberOfOverlyingReportTableRows);
                }
            }

            return Renderer.CellRenderer.Selection;
        }

        /// <summary>
        /// Notification event
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged
        {
            add { m_StatusChanged += value; }
            remove { m_StatusChanged -= value; }
        }
        #endregion

        #region IChangeCommandTarget Members

        #region Command helpers
        /// <summary>
        /// Sets the height of a rows.
        /// </summary>
        /// <param name="range">Cell range containing the columns.</param>
        /// <param name="rowHeights">Row heights.</param>
        private void SetRowHeights(CellRange range, IList<double> rowHeights)
        {
            int idx = 0;
            // Row heights are applied in order from the top row; rows beyond the list length keep
            // their height, and extra list entries are ignored.
            for (int x = range.Top; x <= range.Bottom; x++)
            {
                if (idx < rowHeights.Count)
                {
                    double rowHeight = rowHeights[idx];
                    // Column 0 in the range only names the row whose height is set.
                    Renderer.SetRowHeight(new CellRange(0, x), rowHeight);
                }
                idx++;
            }
        }

        /// <summary>
        /// Sets the width of a column.
        /// </summary>
        /// <param name="range">Cell range containing the columns.</param>
        /// <param name="colWidths">Column width.</param>
        /// <param name="defaultWidth">If true, reset the column width to default.</param>
        private void SetColumnWidths(CellRange range, IList<double> colWidths, bool defaultWidth)
        {
            int idx = 0;
            // Widths are applied in order from the left column; columns past the list end keep
            // their width.
            for (int y = range.Left; y <= range.Right; y++)
            {
                if (idx < colWidths.Count)
                {
                    double colWidth = colWidths[idx];
                    Renderer.SetColumnWidth(new CellRange(y, 0), colWidth, defaultWidth);
                }
                idx++;
            }
        }

        /// <summary>
        /// Gets the cell range of the selected graphical objects.
        /// </summary>
        /// <returns>A collection of GraphicalObjectCoordinatesCommandValue objects.</returns>
        private IList<GraphicalObjectCellRangeCommandValue> GetCellRangeOfSelectedGraphicalObjects()
        {
            IList<GraphicalObjectCellRangeCommandValue> commandValues =
                        new List<GraphicalObjectCellRangeCommandValue>();
            foreach (IGraphicalObject graphicalObject in SelectedGraphicalObjects)
            {
                commandValues.Add(new GraphicalObjectCellRangeCommandValue(graphicalObject.Id,
                    graphicalObject.CellCoordinates));
            }

            return commandValues;
        }
        #endregion
        #endregion

        #region Backward Compatibility
        /// <summary>
        /// Reads CM6 xml.
        /// </summary>
        /// <param name="node">Xml Node.</param>
        public void ReadXml(XmlNode node)
        {
            // CM6 base object description
            if (node.Attributes["SheetId"] != null)
            {
                // SheetId is optional in CM6 XML, but SheetName, PrintArea and PrintTitles are
                // read without checks, so a missing attribute throws NullReferenceException.
                m_Id = Convert.ToString(node.Attributes["SheetId"].Value, CultureInfo.InvariantCulture);
            }
            m_SheetName = Convert.ToString(node.Attributes["SheetName"].Value, CultureInfo.InvariantCulture);

            // CM6 print and print titles area
            string printArea = Convert.ToString(node.Attributes["PrintArea"].Value, CultureInfo.InvariantCulture);
            string printTitles = Convert.ToString(node.Attributes["PrintTitles"].Value, CultureInfo.InvariantCulture);
            // An empty print area or print titles string leaves the stored CM6 range unchanged.
            if (!string.IsNullOrEmpty(printArea))
            {
                m_CM6PrintArea = new CellRange(printArea);
            }
            if (!string.IsNullOrEmpty(printTitles))
            {
                m_CM6PrintTitles = new CellRange(printTitles);
            }

            IList<string> plotTypes = CM6PlotTypes.GetAllTypes();

            // AutoRepeat area
            XmlNode autoRepeatAreaNode = node.SelectSingleNode("AutoRepeatAreaDescription");
            ((ICM6Deserializable)this.AutoRepeatAreaDescription).ReadXml(autoRepeatAreaNode);

            // CM6 Objects
            XmlNodeList objNodes = node.SelectNodes("Objects/Object");
            foreach (XmlNode objNode in objNodes)
            {
                string objType = objNode.Attributes["Type"].Value;

                // plots
                if (plotTypes.Contains(objType))
                {
                    string name = objNode.Attributes["F1Name"].Value;

                    IPlotObject plot;
                    // TrendPlot becomes a result chart; all other plot types are converted through
                    // the legacy plot type mapping.
                    if (objType.Equals("TrendPlot"))
                    {
                        // result charts
                        plot = AddInjectionChartObject(name);
                    }
                    else
                    {
                        plot = AddPlotObject(PrinterLayoutPlotFactory.ConvertFromLegacyPlotType(objType), name);
                    }

                    ((ICM6Deserializable)plot).ReadXml(objNode);
                }
                // report tables
                else if (objType.Equals("Table"))
                {
                    // Report Type (legacy ID)
                    string legacyId = objNode.Attributes["ReportType"].Value;
                    // Left column (X pos)
                    int xPos = Convert.ToInt32(objNode.Attributes["LeftColumn"].Value, CultureInfo.InvariantCulture);
                    // Upper Row (Y pos)
                    int yPos = Convert.ToInt32(objNode.Attributes["UpperRow"].Value, CultureInfo.InvariantCulture);

                    // get report ID from legacy ID
                    string tableId = ReportTableFactory.Instance.Cm6TableIdToTableId(legacyId);
                    // Tables whose legacy type has no current equivalent are skipped.
                    if (!string.IsNullOrEmpty(tableId))
                    {
                        try
                        {
                            // create the report table
                            string sheetObjId;
                            if (objNode.Attributes["Id"] != null)
                            {
                                // Make sure to also include the Sheet ID to prevent duplicate
                                // definitions at the report designer runtime.
                                // The deserialization of SheetDescription will invoke this method
                                // which has no reference to an existing storage ID. Report tables
                                // on the other hand needs to retrieve unique ids when reading explicit
                                // AppDS definitions in the design mode!
                                sheetObjId = objNode.Attributes["Id"].Value + "_" + m_Id;
                            }
                            else
                            {
                                // Without a stored Id a fresh GUID is used, so each load gives
                                // such a table a different id.
                                sheetObjId = Guid.NewGuid().ToString();
                            }
                            // CM6 stores positions as 1-based columns and rows, while CellRange is
                            // 0-based, so LeftColumn=3, UpperRow=5 becomes CellRange(2, 4).
                            var reportTable = AddReportTableObject(tableId, new CellRange(xPos - 1, yPos - 1), true, sheetObjId);
                            ((ICM6Deserializable)reportTable).ReadXml(objNode);
                        }
                        catch
                        {
                        }
                    }
                }
                // report fields
                else if (objType.Equals("Field"))
                {
                    // Object ID
                    string sheetObjId;
                    if (objNode.Attributes["Id"] != null)
                    {
                        sheetObjId = objNode.Attributes["Id"].Value;
                        // Make sure to also include the Sheet ID to prevent duplicate
                        // definitions at the report designer runtime.
                        // The deserialization of SheetDescription will invoke this method
                        // which has no reference to an existing storage ID. Report tables
                        // on the other hand needs to retrieve unique ids when reading explicit
                        // AppDS definitions in the design mode.
                        sheetObjId = sheetObjId + "_" + m_Id;
                    }
                    else
                    {
                        // Fields without a stored Id likewise get a new GUID on every load.
                        sheetObjId = Guid.NewGuid().ToString();
                    }

                    // Formula
                    string formula = objNode.Attributes["Formula"].Value;
                    // Left column (X pos)
                    int xPos = Convert.ToInt32(objNode.Attributes["Column"].Value, CultureInfo.InvariantCulture);
                    // Upper Row (Y pos)
                    int yPos = Convert.ToInt32(objNode.Attributes["Row"].Value, CultureInfo.InvariantCulture);

                    // create the report formula
                    IReportFormulaObject reportFormula = AddReportFormulaObject(formula, new CellRange(xPos - 1, yPos - 1), sheetObjId);
                    ((ICM6Deserializable)reportFormula).ReadXml(objNode);
                }
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Determines whether the selection is a whole row selection.
        /// </summary>
        /// <param name="selection">The selection.</param>
        /// <returns>True if selecion is a row selection, otherwise false.</returns>
        internal bool IsRowSelected(CellRange selection)
        {
            if (selection == null)
            {
                return false;
            }

            // A row selection is recognised only by spanning from column 0 to the maximum column;
            // the rows it covers do not matter.
            if ((selection.Left == 0) && (selection.Right == Renderer.CellRenderer.MaximumColumn))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the selection is a whole column selection.
        /// </summary>
        /// <param name="selection">The selection.</param>
        /// <returns>True if selecion is a column selection, otherwise false.</returns>
        internal bool IsColumnSelected(CellRange selection)
        {
            if (selection == null)
            {
                return false;
            }

            // A column selection is recognised only by spanning from row 0 to the maximum row.
            if ((selection.Top == 0) && (selection.Bottom == Renderer.CellRenderer.MaximumRow))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the whole sheet is selected.
        /// </summary>
        /// <param name="selection">The selection.</param>
        /// <returns>True if selecion is the whole sheet, otherwise false.</returns>
        internal bool IsWholeSheetSelected(CellRange selection)
        {
            if (selection == null)
            {
                return false;
            }

            // Sub-ranges must be absent, so a multi-area selection that reaches the sheet bounds
            // does not count as selecting the whole sheet.
            if ((selection.Left == Renderer.CellRenderer.MinimumColumn) && (selection.Top == Renderer.CellRenderer.MinimumRow) &&
                (selection.Right == Renderer.CellRenderer.MaximumColumn) && (selection.Bottom == Renderer.CellRenderer.MaximumRow)
                && (selection.NumberOfSubRanges == 0))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region ICmSerializable
        /// <summary>
        /// Returns the list of known types that
        /// can exist inside a SheetDescription.
        /// </summary>
        /// <returns>The list of known types.</returns>
        internal static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built once and shared; the null check has no lock, so concurrent first
            // calls may each build a list, and the last assignment wins.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof (CellRange),
                    typeof (PlotObject),
                    typeof (ReportFormulaObject),
                    typeof (ReportTableObject),
                    typeof (ImageObject),
                    typeof (ShapeObject),
                    typeof (ChartObject),
                    typeof (ResultChartObject),
                    typeof (AutoRepeatAreaDescription),
                    typeof (BatchReportSettings.Setup),
                    typeof (SheetSetup)
                };
            }
            return s_KnownTypeList;
        }

        /// <summary>
        /// Reads sheet name, print area and sheet objects.
        /// </summary>
        /// <param name="source">The serialization source object</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // remove everything from deserializing before
            // Note: SheetDescriptions can never be cleared externally! Only the
            // BatchReportSettings instance can be cleared. Therefore not effort
            // needs to be put into preprocessing sheet corresponding objects!
            Clear(false, false);

            // Deserialize sheet name exclusively, in case that the
            // source is a sheet object that is used by clipboard operations.
            if (source.Conditions.GetDefinedValue("ClipboardSerializationCondition") == null)
            {
                // A clipboard source keeps the current sheet name so that pasted content does not
                // rename the target sheet.
                source.ReadString("SheetName", out m_SheetName, true);
            }

            // SheetObjectCollection
            IEnumerable<ICmSerializationSource> subSources = source.SubSources;
            foreach (ICmSerializationSource subSource in subSources)
            {
                if (subSource.Name.Equals("SheetObject"))
                {
                    ISheetObject sheetObject = subSource.ReadKnownObject<ISheetObject>(string.Empty, true);

                    // Note: Clone objects for clipboard before actually
                    // inserting it into the SheetObjectCollection to ensure that only
                    // deep copies will ever get inserted into the any sheet! In case
                    // these sheet objects become referenced by different sheets this
                    // solution will prevent the cases in which these sheet objects are
                    // shared amongst the corresponding sheets, which would result in error-
                    // prone behavior. In addition no errors will occur if the for XML source
                    // which was used to deserialize the sheet objects will get cleared immediately
                    // after the deserialization has been done by another thread.
                    if (source.Conditions.GetDefinedValue("ClipboardSerializationCondition") != null)
                    {
                        // The clipboard path inserts a copy, so the deserialized instance itself
                        // never enters the collection.
                        this.InsertSheetObject(sheetObject, InsertObjectOperationType.MakeCopyOperation);
                    }
                    else if (source.Conditions.GetDefinedValue(DeserializationCondition_GenerateNewSheetObjectIds) != null)
                    {
                        // This path assumes every sheet object is a SheetObject; any other
                        // implementation would cause a NullReferenceException on the next line.
                        SheetObject sheetObjectImpl = sheetObject as SheetObject;
                        sheetObjectImpl.Id = Guid.NewGuid().ToString();
                        m_SheetObjectCollection.Add(sheetObject);
                    }
                    else
                    {
                        m_SheetObjectCollection.Add(sheetObject);
                    }
                }
            }

            // AutorepeatArea
            if (m_AutoRepeatAreaDescription != null)
            {
                // The handler is detached from the old description before it is replaced, so the
                // old object no longer raises events on this sheet.
                m_AutoRepeatAreaDescription.StatusChanged -= new EventHandler<StatusChangedEventArgs>(this.OnAutoRepeatAreaDescriptionStatusChanged);
            }

            m_AutoRepeatAreaDescription = new AutoRepeatAreaDescription(this);
            m_AutoRepeatAreaDescription.StatusChanged += new EventHandler<StatusChangedEventArgs>(this.OnAutoRepeatAreaDescriptionStatusChanged);

            // The new description is hooked up before reading, so status changes raised while
            // reading also reach this sheet.
            source.ReadObject<AutoRepeatAreaDescription>("AutoRepeatAreaDescription", m_AutoRepeatAreaDescription, true);

            if (source.Conditions.GetDefinedValue("ClipboardSerializationCondition") != null)
            {
                if (Renderer != null)
                {
                    source.ReadObject<ISheet>("Sheet", Renderer, true);
                }

                if (Parent != null)
                {
                    // Setups are looked up by the current sheet name, which the clipboard path
                    // left unchanged, so they apply to this sheet.
                    source.ReadObject<ISheetSetup>("PrintSheetSetup", Parent.PrintSettings.SheetSetupCollection[Name], true);
                    source.ReadObject<ISheetSetup>("ExcelSheetSetup", Parent.ExportSettings.ExcelResultParameters.SheetSetupCollection[Name], true);
                    source.ReadObject<ISheetSetup>("TextSheetSetup", Parent.ExportSettings.TextResultParameters.SheetSetupCollection[Name], true);
                    source.ReadObject<ISheetSetup>("PDFSheetSetup", ((IResultExportParameters)Parent.ExportSettings.PDFResultParameters).SheetSetupCollection[Name], true);
                }
            }
        }

        /// <summary>
        /// Writes sheet name, print area and sheet objects.
        /// </summary>
        /// <param name="target">The serialization target object</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("SheetName", Name);

            // save SheetObjects
            foreach (ISheetObject sheetObject in this.SheetObjectCollection)
            {
                ICmSerializationTarget sheetObjectTarget = target.AddSubTarget("SheetObject");

                sheetObjectTarget.WriteObject(string.Empty, sheetObject);
            }

            // save AutoRepeat area
            target.WriteObject("AutoRepeatAreaDescription", this.m_AutoRepeatAreaDescription);

            // View state and per-sheet print and export setups are written only for clipboard
            // copies, mirroring what ReadFrom restores under the same condition.
            if (target.Conditions.GetDefinedValue("ClipboardSerializationCondition") != null)
            {
                if (Renderer != null)
                {
                    target.WriteObject("Sheet", Renderer);
                }

                if (Parent != null)
                {
                    target.WriteObject("PrintSheetSetup", Parent.PrintSettings.SheetSetupCollection[Name]);
                    target.WriteObject("ExcelSheetSetup", Parent.ExportSettings.ExcelResultParameters.SheetSetupCollection[Name]);
                    target.WriteObject("TextSheetSetup", Parent.ExportSettings.TextResultParameters.SheetSetupCollection[Name]);
                    target.WriteObject("PDFSheetSetup", ((IResultExportParameters)Parent.ExportSettings.PDFResultParameters).SheetSetupCollection[Name]);
                }
            }
        }
        #endregion

        #region Object Members
        /// <summary>
        /// IDisposable implementation
        /// </summary>
        void IDisposable.Dispose()
        {
            // Locking on the instance together with the flag makes cleanup run only once even if
            // Dispose is called at the same time from several threads.
            lock (this)
            {
                if (m_Disposed == false)
                {
                    CleanUp();
                    // The flag is set after CleanUp, so an exception during cleanup leaves the
                    // object not yet marked as disposed.
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Clean up allocations.
        /// </summary>
        private void CleanUp()
        {
            // The renderer is cleared first, so status queries during the rest of cleanup return
            // null.
            Renderer = null;

            UnhookEventHandler();

            UnhookParentEventhandler();

            Clear(false, false);

            // This assumes the auto-repeat area description exists; a null description throws
            // here.
            m_AutoRepeatAreaDescription.StatusChanged -= new EventHandler<StatusChangedEventArgs>(this.OnAutoRepeatAreaDescriptionStatusChanged);
        }

        /// <summary>
        /// ToString implementation.
        /// </summary>
        /// <returns>A string representation of this object.</returns>
        public override string ToString()
        {
            return this.Name;
        }
        #endregion

        #region IReportObject Members

        /// <summary>
        /// IReportObject implementation that forwards the request to its corresponding parent.
        /// </summary>
        public Mivotor.Common.ReportFormula.IReportObject CurrentReportContext
        {
            get
            {
                if (this.Parent == null)
                {
                    // Null is returned after the parent is detached, so callers must handle a
                    // missing report context.
                    return null; // parent reference might be cleared already
                }

                return this.Parent.CurrentReportContext;
            }
        }
        #endregion
    }
}
