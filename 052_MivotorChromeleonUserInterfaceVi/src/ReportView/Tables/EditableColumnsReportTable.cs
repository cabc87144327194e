/*
 * Keeps a report table's columns in step between per-column header objects, which hold formulas
 * for the header, unit, optional injection, channel and component rows and the body, and the
 * spreadsheet renderer that shows them. Change commands arrive through Execute. They update the
 * header objects, write values into the renderer where a row is spreadsheet-rendered, then render
 * once and raise a status change. Each description index maps to one or more spreadsheet column
 * indices through overridable members, and the base mapping is one-to-one. Cached body number
 * formats are re-read from the renderer after number-format events. Formulas are listed,
 * validated, located, selected and repaired for the formula manager, and column snapshots let
 * inserted columns get back their earlier cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    internal abstract class EditableColumnsReportTable : ReportTableBase
    {
        #region Fields

        #endregion Fields

        #region Constants

        /// <summary>
        /// These three formula texts are compared case-insensitively in EvaluateHeaderFormula. They
        /// are used only when normal evaluation returns an error, and then fall back to the current
        /// peak or channel name.
        /// </summary>
        public const string CPeakNameFormula = "peak.name";
        public const string CComponentNameFormula = "component.name";
        public const string CChannelNameFormula = "chm.channel";

        #endregion Constants

        #region Properties

        /// <summary>
        /// The setter ignores null and any selection equal to the current one. Only a real change
        /// stores the value and raises the "SelectedColumnIndexChanged" status, so listeners are
        /// not notified twice for the same selection.
        /// </summary>
        public ColumnSelection ColumnSelection
        {
            get
            {
                return m_ColumnSelection;
            }
            protected set
            {
                if (value != null && !m_ColumnSelection.Equals(value))
                {
                    m_ColumnSelection = value;
                    OnStatusChanged(new StatusChangedEventArgs("SelectedColumnIndexChanged"));
                }
            }
        }

        /// <summary>
        /// Reading returns the selection's SelectedColumnIndex as an int. Writing replaces the
        /// whole selection with a one-column selection, so a multi-column selection collapses to
        /// the given column.
        /// </summary>
        public int SelectedColumnIndex
        {
            get { return (int)ColumnSelection.SelectedColumnIndex; }
            set { ColumnSelection = new ColumnSelection((ColumnIndex)value); }
        }

        public IEnumerable<ColumnIndex> SelectedColumnsIndices
        {
            get { return ColumnSelection.Indices; }
        }

        internal abstract ReportTableColumnHeader GetColumnHeader(ColumnIndex columnIndex);

        internal abstract AdditionalHeaderRows GetAvailableAdditionalHeaderRows();

        internal abstract AdditionalHeaderRows GetVisibleAdditionalHeaderRows();

        internal abstract void SetVisibleAdditionalHeaderRows(AdditionalHeaderRows rows);

        /// <summary>
        /// Subclasses build the evaluation context from injection, chromatogram, peak and peak
        /// identification. RepairFormula and GetFormulas call it only when Context is non-null;
        /// otherwise validation runs with a null context.
        /// </summary>
        protected abstract IReportObject CreateReportContext(IInjection inj, IChromatogram chm, IPeak peak, IPeakIdentification peakIdentification);

        /// <summary>
        /// Yields 0 through NumberOfDescriptions - 1. The sequence is lazy, so each enumeration
        /// reads NumberOfDescriptions again and follows columns inserted or removed in between.
        /// </summary>
        private IEnumerable<DescriptionIndex> DescriptionIndices
        {
            get
            {
                return Enumerable.Range(0, NumberOfDescriptions).Select(i => new DescriptionIndex(i));
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Applies one property value to one described column. It returns true only when the header
        /// exists and the property type is handled; an unknown type returns false without
        /// notifying. Text properties go through SetColumnDescriptionAndSpreadsheet with the row
        /// that belongs to them. Format is applied to every spreadsheet column of the description,
        /// and FixedChannel changes only the header object. On success, formula listeners get all
        /// formulas of that header.
        /// </summary>
        private bool SetColumnProperty(ColumnPropertyData<string> data)
        {
            DescriptionIndex index = data.ColumnIndex;
            string value = data.Value;

            ReportTableColumnHeader columnHeader = GetColumnHeader(index);
            if (columnHeader != null)
            {
                switch (data.Type)
                {
                    case ColumnProperty.Body:
                        // For body formulas the row passed is NumberOfHeaderRows, the first body
                        // row directly under the header rows. Only that first body cell is written
                        // here.
                        SetColumnDescriptionAndSpreadsheet(
                            data,
                            c => c.AreBodyRowsRenderedBySpreadsheet,
                            (c, v) => c.SetFormula(v),
                            NumberOfHeaderRows);
                        break;
                    case ColumnProperty.Header:
                        SetColumnDescriptionAndSpreadsheet(
                            data,
                            c => c.IsHeaderRowRenderedBySpreadsheet,
                            (c, v) => c.SetHeaderFormula(v),
                            HeaderRow);
                        break;
                    case ColumnProperty.Unit:
                        SetColumnDescriptionAndSpreadsheet(
                            data,
                            c => c.IsUnitRowRenderedBySpreadsheet,
                            (c, v) => c.SetUnitFormula(v),
                            UnitRow);
                        break;
                    case ColumnProperty.Format:
                        // A description can span several spreadsheet columns, so the format goes
                        // to each of them and not just the first.
                        foreach (ColumnIndex columnIndex in GetColumnIndices(index))
                        {
                            SetBodyCellFormat(columnIndex.Value, value);
                        }
                        break;
                    case ColumnProperty.FixedChannel:
                        columnHeader.FixedChannelName = value;
                        break;
                    case ColumnProperty.InjectionHeader:
                        SetColumnDescriptionAndSpreadsheet(
                            data,
                            c => c.IsInjectionRowRenderedBySpreadsheet,
                            (c, v) => c.SetInjectionFormula(v),
                            InjectionRow);
                        break;
                    case ColumnProperty.ChannelHeader:
                        SetColumnDescriptionAndSpreadsheet(
                            data,
                            c => c.IsChannelRowRenderedBySpreadsheet,
                            (c, v) => c.SetChannelFormula(v),
                            ChannelRow);
                        break;
                    case ColumnProperty.ComponentHeader:
                        SetColumnDescriptionAndSpreadsheet(
                            data,
                            c => c.IsComponentRowRenderedBySpreadsheet,
                            (c, v) => c.SetComponentFormula(v),
                            ComponentRow);
                        break;
                    default:
                        return false;
                }
                NotifyFormulasChanged(columnHeader);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the value on the header through the given setter first, then mirrors it into the
        /// spreadsheet only if the header reports that row as spreadsheet-rendered. Only the first
        /// spreadsheet column of the description is written, and nothing is written if the
        /// description maps to no column.
        /// </summary>
        private void SetColumnDescriptionAndSpreadsheet(ColumnPropertyData<string> data,
            Predicate<ReportTableColumnHeader> isRenderedBySpreadsheet, Action<ReportTableColumnHeader, string> setColumnDescription,
            int rowIndex)
        {
            DescriptionIndex index = data.ColumnIndex;

            ReportTableColumnHeader columnHeader = GetColumnHeader(index);
            setColumnDescription(columnHeader, data.Value);
            if (isRenderedBySpreadsheet(columnHeader))
            {
                ColumnIndex? columnIndex = GetIndexOfFirstColumn(index);
                if (columnIndex.HasValue)
                {
                    // A spreadsheet formula is placed by selecting the target cell and assigning
                    // Entry, so the renderer takes it as typed input. This moves the renderer's
                    // selection as a side effect.
                    if (FormulaHelper.IsSpreadsheetFormula(data.Value))
                    {
                        Renderer.Selection = new CellRange(columnIndex.Value.Value, rowIndex);
                        Renderer.Entry = data.Value;
                    }
                    else
                    {
                        // Plain text is set as a cell value. Null is turned into an empty string,
                        // so clearing a property empties the cell.
                        Renderer.SetValue(rowIndex, columnIndex.Value.Value, data.Value ?? String.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a batch of property changes. The |= operator does not short-circuit, so every
        /// item is applied even after one has succeeded. Render and the settings-changed event
        /// happen once, and only if any item changed. Example: three items where only the first has
        /// a known type still give one render.
        /// </summary>
        private void SetColumnProperty(ChangeCommand<ColumnPropertyData<string>[]> command)
        {
            ColumnPropertyData<string>[] data = command.Value;

            bool hasChanged = false;
            foreach (ColumnPropertyData<string> item in data)
            {
                hasChanged |= SetColumnProperty(item);
            }

            if (hasChanged)
            {
                Render();
                RaiseSelectedColumnSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The casts assume each command id comes with the payload type shown. Any other id goes to
        /// the base class.
        /// </summary>
        public override void Execute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case "SetColumnFormula":
                    SetColumnProperty((ChangeCommand<ColumnPropertyData<string>[]>)command);
                    break;

                case "SetVisibleAdditionalHeaderRows":
                    AdditionalHeaderRows rows = ((ChangeCommand<AdditionalHeaderRows>)command).Value;
                    SetVisibleAdditionalHeaderRows(rows);
                    break;

                default:
                    base.Execute(command);
                    break;
            }
        }

        /// <summary>
        /// Both column commands are always allowed here; no further checks are made before Execute.
        /// </summary>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            switch (command.CommandId)
            {
                case "SetColumnFormula":
                case "SetVisibleAdditionalHeaderRows":
                    {
                        return MayExecuteResult.Ok;
                    }
                default:
                    return base.MayExecute(command);
            }
        }

        /// <summary>
        /// Answers status queries from the column UI. "ColumnHeader" accepts an int, ColumnIndex or
        /// DescriptionIndex parameter and gives null when it is out of range.
        /// "NumberOfSelectedColumns" counts the indices in the current selection. Unknown ids go to
        /// the base class.
        /// </summary>
        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                case "Table":

                    return this;

                case "ColumnSelection":

                    return ColumnSelection;

                case "ColumnHeader":

                    return GetColumnHeader(parameter);

                case "NumberOfSelectedColumns":

                    return ColumnSelection.Indices.Count();

                case "GetVisibleAdditionalHeaderRows":

                    return GetVisibleAdditionalHeaderRows();

                case "GetAvailableAdditionalHeaderRows":

                    return GetAvailableAdditionalHeaderRows();

                case "SupportsDataTrending":

                    return SupportsDataTrending();

                default:
                    return base.QueryStatus(statusId, parameter);
            }
        }

        /// <summary>
        /// Resolves a loosely typed index. An int counts as a spreadsheet ColumnIndex. Every kind
        /// is range-checked before the abstract or virtual lookup. Null or any other type gives
        /// null.
        /// </summary>
        private ReportTableColumnHeader GetColumnHeader(object index)
        {
            if (index is int)
            {
                if (!IsValidColumnIndex((ColumnIndex)(int)index)) return null;
                return GetColumnHeader((ColumnIndex)(int)index);
            }
            if (index is DescriptionIndex)
            {
                DescriptionIndex descriptionIndex = (DescriptionIndex)index;
                if (!IsValidDescriptionIndex(descriptionIndex)) return null;
                return GetColumnHeader(descriptionIndex);
            }
            if (index is ColumnIndex)
            {
                ColumnIndex columnIndex = (ColumnIndex)index;
                if (!IsValidColumnIndex(columnIndex)) return null;
                return GetColumnHeader(columnIndex);
            }

            return null;
        }

        /// <summary>
        /// Each time the table becomes visible, the selection is read again from the current sheet.
        /// Because the setter ignores null, the earlier selection stays when nothing is returned.
        /// </summary>
        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();

            if (Visible)
            {
                ColumnSelection = GetSelectedColumnsIfOnCurrentSheet();
            }
        }

        /// <summary>
        /// Refreshes each header's cached body number format from the first body row of the
        /// description's first spreadsheet column. It is skipped while IsDuringInitialize is set,
        /// so formats being applied during initialization are not read back half-done. An empty
        /// format is stored as Constants.GeneralFormat. Descriptions without a spreadsheet column
        /// keep their old cached value.
        /// </summary>
        protected void UpdateBodyNumberFormatCacheForAllColumns()
        {
            if (IsDuringInitialize)
            {
                return;
            }

            int rowIndex = NumberOfHeaderRows;

            foreach (DescriptionIndex columnIndex in DescriptionIndices)
            {
                ColumnIndex? index = GetIndexOfFirstColumn(columnIndex);
                if (index.HasValue)
                {
                    ReportTableColumnHeader col = GetColumnHeader(columnIndex);
                    string format = Renderer.GetFormat(rowIndex, index.Value.Value);
                    if (String.IsNullOrEmpty(format))
                    {
                        format = Constants.GeneralFormat;
                    }
                    col.CachedColumnInformation.BodyNumberFormat = format;
                }
            }
        }

        /// <summary>
        /// Writes every header's cached body format onto all its spreadsheet columns. The
        /// initialization flag is raised during the loop and put back to its earlier value in
        /// finally, so nested calls keep an outer initialization. Any NumberFormatChanged handling
        /// in between finds the cache update skipped and cannot overwrite the values still being
        /// applied.
        /// </summary>
        public override void ApplyInitFormat()
        {
            bool wasInitializing = IsDuringInitialize;
            IsDuringInitialize = true;
            try
            {
                for (int col = 0; col < NumberOfDescriptions; col++)
                {
                    ReportTableColumnHeader colData = GetColumnHeader(new DescriptionIndex(col));
                    if (colData != null)
                    {
                        foreach (int r in GetColumnIndices(new DescriptionIndex(col)))
                        {
                            SetBodyCellFormat(r, colData.CachedColumnInformation.BodyNumberFormat);
                        }
                    }
                }
            }
            finally
            {
                IsDuringInitialize = wasInitializing;
            }

            // Runs after the flag is restored so the cache reflects what the renderer actually
            // holds, for example General where an empty format was applied.
            UpdateBodyNumberFormatCacheForAllColumns();
        }

        /// <summary>
        /// Snapshots one column for a later RestoreFormat. An index past the end is clamped to the
        /// last column: with 4 columns, index 6 becomes 3, and with 0 columns it becomes 0. The
        /// stored selection is brought back for the snapshot and re-selected afterwards.
        /// </summary>
        internal object GetSavedState(ColumnIndex columnIndex)
        {
            CurrentSelection.TemporaryRestore();
            ColumnIndex validColumnIndex = columnIndex.Value >= NumberOfColumns
                ? new ColumnIndex(Math.Max(0, NumberOfColumns - 1))
                : columnIndex;

            SavedColumnState savedState = new SavedColumnState(this, validColumnIndex, DetectAdditionalFooterRows());
            CurrentSelection.ReSelect();
            return savedState;
        }

        /// <summary>
        /// Prefers the renderer's localized formula, adding a leading "="; for example "SUM(A1:A3)"
        /// becomes "=SUM(A1:A3)". Without one it falls back to the report formula text, and without
        /// both it returns null.
        /// </summary>
        protected string GetExcelFormula(ReportFormula cmFormula, int rowIndex, int colIndex)
        {
            string excelFormula = Renderer.GetFormulaLocalized(rowIndex, colIndex);
            if (!String.IsNullOrEmpty(excelFormula))
            {
                return "=" + excelFormula;
            }

            if (cmFormula != null)
            {
                return cmFormula.Formula;
            }

            return null;
        }

        /// <summary>
        /// Both caches are refreshed before the event is raised, so listeners read current formulas
        /// and formats. The event is raised even when nothing changed.
        /// </summary>
        protected override void UpdateCachedSpreadsheetColumnInformation()
        {
            UpdateExcelFormulaCacheForAllColumns();
            UpdateBodyNumberFormatCacheForAllColumns();
            RaiseSelectedColumnSettingsChangedEvent();
        }

        /// <summary>
        /// Only descriptions with at least one spreadsheet column are refreshed, and always from
        /// their first column.
        /// </summary>
        protected void UpdateExcelFormulaCacheForAllColumns()
        {
            foreach (DescriptionIndex index in DescriptionIndices)
            {
                ColumnIndex? columnIndex = GetIndexOfFirstColumn(index);
                if (columnIndex.HasValue)
                {
                    ReportTableColumnHeader col = GetColumnHeader(index);
                    UpdateExcelFormulaCache(col, columnIndex.Value);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses that cache spreadsheet formulas; the base version does nothing.
        /// </summary>
        protected virtual void UpdateExcelFormulaCache(ReportTableColumnHeader col, ColumnIndex colIndex)
        {
        }


        public ICustomFormulaSource GetCustomFormulaSource()
        {
            return GetCustomFormulaSource(Environment, false);
        }

        /// <summary>
        /// Returns null while the table is hidden, so callers must handle a missing item.
        /// </summary>
        public IInjectionQueryDataItem GetInjectionQueryDataItem()
        {
            if (Visible)
            {
                return GetInjectionQueryDataItem(Environment);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The stored selection is brought back while columns are written, and re-selected in
        /// finally even if writing throws.
        /// </summary>
        protected void WriteColumnsWithoutSelectionTo(ICmFormattedSerializationTarget target,
            IEnumerable<ReportTableColumnHeader> columns)
        {
            try
            {
                CurrentSelection.TemporaryRestore();
                target.WriteColumns(this, columns);
            }
            finally
            {
                CurrentSelection.ReSelect();
            }
        }

        /// <summary>
        /// Applies edited column data. For a valid description, the setter runs for each
        /// spreadsheet column, followed by that column's cached body format. An invalid index skips
        /// the setter but still sends the formula notification. Render and the settings event run
        /// once after all items.
        /// </summary>
        protected void EditColumns(ChangeCommand<ColumnData[]> command, Action<ColumnIndex, ReportTableColumnHeader> setter)
        {
            foreach (ColumnData columnData in command.Value)
            {
                DescriptionIndex columnIndex = columnData.DescriptionIndex;
                if (IsValidDescriptionIndex(columnIndex))
                {
                    foreach (ColumnIndex index in GetColumnIndices(columnIndex))
                    {
                        setter(index, columnData.Column);
                        SetBodyCellFormat(index.Value, columnData.Column.CachedColumnInformation.BodyNumberFormat);
                    }
                }
                NotifyFormulasChanged(columnData.Column);
            }

            Render();
            RaiseSelectedColumnSettingsChangedEvent();
        }

        /// <summary>
        /// Puts a saved column snapshot back into the given column. The body row count is set to
        /// the saved count before the cells are restored, so the saved height fits. Cells are
        /// written from row 0 down for the snapshot's height. The cached body format runs last, so
        /// it is the final format written to the body cells.
        /// </summary>
        protected void RestoreFormat(ColumnData columnData, ColumnIndex columnIndex)
        {
            SavedColumnState savedState = columnData.SavedState as SavedColumnState;
            if (savedState != null)
            {
                // If any column has been saved, restore it.
                CellRangeContent contents = savedState.Contents;
                int numberOfRows = contents.Range.Height;

                if (numberOfRows > 0)
                {
                    ChangeNumberOfBodyRows(savedState.NumberOfBodyRows);
                    CellRange range = new CellRange(columnIndex.Value, 0, columnIndex.Value, numberOfRows - 1);
                    Renderer.RestoreCellContents(contents, range);

                    if (RequiresFormulasChangedNotification)
                    {
                        // formulas may have to be updated.
                        CellRange rangeForNotification = new CellRange(
                            Renderer.RendererColumnToSheetColumn(range.Left),
                            Renderer.RendererRowToSheetRow(range.Top),
                            Renderer.RendererColumnToSheetColumn(range.Right),
                            Renderer.RendererRowToSheetRow(range.Bottom));
                        NotifyFormulasChanged(rangeForNotification);
                    }
                }
            }

            if (columnData.Column.CachedColumnInformation.BodyNumberFormat != null)
            {
                SetBodyCellFormat(columnIndex.Value, columnData.Column.CachedColumnInformation.BodyNumberFormat);
            }
        }

        /// <summary>
        /// Shifts cells right over rows 0 through bottom to open an empty column. Only when
        /// inserting at column 0 are that range's format and style saved before the shift and
        /// written back afterwards, so the new first column takes the old first column's look. At
        /// other positions nothing is copied.
        /// </summary>
        protected void InsertNewColumnInSpreadsheet(ColumnIndex columnIndex, int bottom)
        {
            CellRangeContent savedContents = null;
            CellRange range = new CellRange(columnIndex.Value, 0, columnIndex.Value, bottom);
            if (columnIndex == new ColumnIndex(0))
            {
                savedContents = Renderer.SaveCellContents(range, ContentOption.Format | ContentOption.Style, false);
            }
            Renderer.InsertRange(ShiftType.Right, range, FixupType.None);
            if (savedContents != null)
            {
                Renderer.RestoreCellContents(savedContents);
            }
        }

        /// <summary>
        /// Inserts described columns. insertAction adds the header first, so GetColumnIndices
        /// already returns the new positions when the spreadsheet space is opened. An invalid
        /// description index means append, at NumberOfDescriptions. Footer rows are counted once
        /// before the loop. Example: NumberOfRows 10 and 2 footer rows open rows 0 to 11. Each new
        /// spreadsheet column then gets the saved state and cached format.
        /// </summary>
        protected void InsertColumn(ChangeCommand<ColumnData[], ColumnSelection> command,
            Action<DescriptionIndex, ReportTableColumnHeader> insertAction)
        {
            // The column has not been added yet, so we have to restore the selection
            // before calling InsertNewColumnInSpreadsheet.
            CurrentSelection.Restore();
            int numberOfAdditionalFooterRows = DetectAdditionalFooterRows();

            foreach (ColumnData columnData in command.Value)
            {
                DescriptionIndex columnIndex = columnData.DescriptionIndex;
                if (!IsValidDescriptionIndex(columnIndex))
                {
                    columnIndex = new DescriptionIndex(NumberOfDescriptions);
                }

                insertAction(columnIndex, columnData.Column);

                // Receiver column: Add or insert columns.
                foreach (ColumnIndex index in GetColumnIndices(columnIndex))
                {
                    InsertNewColumnInSpreadsheet(index, numberOfAdditionalFooterRows + NumberOfRows - 1);
                    RestoreFormat(columnData, index);
                }

                NotifyFormulasChanged(columnData.Column);
            }

            // Rendering happens before selecting so the selection spans the inserted columns in
            // their final layout.
            Render();

            // Select inserted columns.
            ColumnSelection selection = AsColumnSelection(command.Value.Select(s => s.DescriptionIndex));
            SelectColumns(numberOfAdditionalFooterRows, selection);
            RaiseSelectedColumnSettingsChangedEvent();
        }

        /// <summary>
        /// With an ICellRangeRenderer, the selection ends at the last table or footer row (footers
        /// + NumberOfRows - 1). Any other renderer gets whole columns down to MaximumRow.
        /// </summary>
        protected void SelectColumns(int numberOfAdditionalFooterRows, ColumnSelection selection)
        {
            int bottom = Renderer is ICellRangeRenderer
                ? numberOfAdditionalFooterRows + NumberOfRows - 1
                : Renderer.MaximumRow;
            Renderer.Selection = selection.ToCellRange(0, bottom);
        }

        /// <summary>
        /// Selects the columns, then applies the matching formattable range between
        /// BeginFormatUpdate and FinishedFormatUpdate. The finish call sits in finally so the
        /// update bracket always closes.
        /// </summary>
        protected void SelectRelatedColumns(int numberOfAdditionalFooterRows, ColumnSelection selection)
        {
            SelectColumns(numberOfAdditionalFooterRows, selection);
            IFormattableCellRange cellRange = GetFormattableCellRange();
            try
            {
                BeginFormatUpdate();
                SelectFormattableCellRange(cellRange);
            }
            finally
            {
                FinishedFormatUpdate();
            }
        }

        /// <summary>
        /// Listens for number-format changes on both the table renderer and the sheet's cell
        /// renderer. When they are the same object it subscribes only once, so the handler does not
        /// run twice for one change.
        /// </summary>
        protected override void AddRendererEventHandlers()
        {
            base.AddRendererEventHandlers();

            if (Renderer != null)
            {
                ICellRenderer sheetRenderer = Renderer.Sheet.CellRenderer;
                if (sheetRenderer != Renderer)
                {
                    Renderer.NumberFormatChanged += Renderer_NumberFormatChanged;
                }
                sheetRenderer.NumberFormatChanged += Renderer_NumberFormatChanged;
            }
        }

        /// <summary>
        /// Mirrors AddRendererEventHandlers, unsubscribing the same renderers before the base
        /// removes its own handlers.
        /// </summary>
        protected override void RemoveRendererEventHandlers()
        {
            if (Renderer != null)
            {
                ICellRenderer sheetRenderer = Renderer.Sheet.CellRenderer;
                if (sheetRenderer != Renderer)
                {
                    Renderer.NumberFormatChanged -= Renderer_NumberFormatChanged;
                }
                sheetRenderer.NumberFormatChanged -= Renderer_NumberFormatChanged;
            }

            base.RemoveRendererEventHandlers();
        }

        /// <summary>
        /// Takes the cached formats, refreshes them from the renderer, and compares the two arrays
        /// in order. The settings event is raised only when at least one description's format
        /// changed, and the event arguments are not used.
        /// </summary>
        private void Renderer_NumberFormatChanged(object sender, CellRangeEventArgs e)
        {
            string[] format = GetCachedBodyNumberFormats();

            UpdateBodyNumberFormatCacheForAllColumns();

            if (!format.SequenceEqual(GetCachedBodyNumberFormats()))
            {
                RaiseSelectedColumnSettingsChangedEvent();
            }
        }

        /// <summary>
        /// One entry per description, in description order, so two snapshots line up element by
        /// element.
        /// </summary>
        private string[] GetCachedBodyNumberFormats()
        {
            return DescriptionIndices.Select(i => GetColumnHeader(i).CachedColumnInformation.BodyNumberFormat).ToArray();
        }

        protected void RaiseSelectedColumnSettingsChangedEvent()
        {
            OnStatusChanged(new StatusChangedEventArgs("SelectedColumnSettingsChanged"));
        }

        /// <summary>
        /// Tells whether a spreadsheet cell is driven by a column formula rather than by the
        /// spreadsheet. Header and unit rows are checked first. Injection, channel and component
        /// rows count only while visible. Body rows are those from NumberOfHeaderRows up to, but
        /// not including, NumberOfHeaderRows + NumberOfBodyRows; for example 3 header and 5 body
        /// rows give rows 3 to 7. Footer rows and invalid columns return false.
        /// </summary>
        public override bool IsChromeleonFormula(int rowIndex, int columnIdx)
        {
            if (IsValidColumnIndex((ColumnIndex)columnIdx))
            {
                ReportTableColumnHeader columnHeader = GetColumnHeader((ColumnIndex)columnIdx);
                if (rowIndex == HeaderRow)
                {
                    return !columnHeader.IsHeaderRowRenderedBySpreadsheet;
                }
                if (rowIndex == UnitRow)
                {
                    return !columnHeader.IsUnitRowRenderedBySpreadsheet;
                }
                if (rowIndex == ChannelRow && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Channel))
                {
                    return !columnHeader.IsChannelRowRenderedBySpreadsheet;
                }
                if (rowIndex == InjectionRow && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Injection))
                {
                    return !columnHeader.IsInjectionRowRenderedBySpreadsheet;
                }
                if (rowIndex == ComponentRow && IsAdditionalHeaderRowVisible(AdditionalHeaderRows.Component))
                {
                    return !columnHeader.IsComponentRowRenderedBySpreadsheet;
                }
                if (rowIndex >= NumberOfHeaderRows && rowIndex < NumberOfHeaderRows + NumberOfBodyRows)
                {
                    return !columnHeader.AreBodyRowsRenderedBySpreadsheet;
                }
            }
            return false;
        }

        /// <summary>
        /// Allows any existing column or the position one past the last, which means append.
        /// </summary>
        public bool IsValidInsertOrAppendPosition(ColumnIndex columnIndex)
        {
            return
                IsValidColumnIndex(columnIndex) ||
                columnIndex == new ColumnIndex(NumberOfColumns);
        }

        /// <summary>
        /// True without a renderer. The cheap estimate is tried first, and the row-by-row scan in
        /// GetMaximumNumberOfColumns runs only when the estimate finds no room.
        /// </summary>
        public bool IsFreeSpreadsheetColumnAvailable
        {
            get
            {
                int columns = NumberOfColumns;

                return Renderer == null ||
                       columns < EstimateLowerBoundMaximumNumberOfColumns() ||
                       columns < GetMaximumNumberOfColumns();
            }
        }

        /// <summary>
        /// Counts columns beyond the content, taking content as the larger of the sheet's last
        /// column and NumberOfColumns - 1. Example: NumberOfColumns 5, LastColumn 7, and
        /// MaximumColumn mapping to sheet column 20 give 13 columns beyond, and a result of 18.
        /// </summary>
        protected int EstimateLowerBoundMaximumNumberOfColumns()
        {
            ICellRenderer renderer = Renderer;
            if (renderer != null)
            {
                // Include columns in read reanges.
                int contentColumns = Math.Max(renderer.Sheet.LastColumn, NumberOfColumns - 1);

                int invisibleColumns = renderer.RendererColumnToSheetColumn(renderer.MaximumColumn) - contentColumns;

                // NumberOfColumns is at least the number of visible columns,
                // although NumberOfColumns may be less than the number of columns if columns have been inserted.
                return NumberOfColumns + invisibleColumns;
            }
            else
            {
                return NumberOfColumns;
            }
        }

        /// <summary>
        /// Scans every table and footer row for its last used column and keeps the maximum together
        /// with NumberOfColumns - 1. The columns from there to MaximumColumn are added to
        /// NumberOfColumns. Example: 5 columns, row maxima 4, 6 and 3, and MaximumColumn 20 give 14
        /// beyond, and a result of 19. The cost grows with the row count.
        /// </summary>
        protected int GetMaximumNumberOfColumns()
        {
            ICellRenderer renderer = Renderer;
            if (renderer != null)
            {
                int maxColumn = NumberOfColumns - 1;
                int rows = DetectAdditionalFooterRows() + NumberOfRows;
                for (int row = 0; row < rows; ++row)
                {
                    int lastColumn = renderer.GetLastColumnForRow(row);
                    maxColumn = Math.Max(maxColumn, lastColumn);
                }
                int totalNumberOfColumns = renderer.MaximumColumn - maxColumn;

                // NumberOfColumns is at least the number of visible columns,
                // although NumberOfColumns may be less than the number of columns if columns have been inserted.
                return NumberOfColumns + totalNumberOfColumns;
            }
            else
            {
                return NumberOfColumns;
            }
        }

        public bool IsValidColumnIndex(ColumnIndex index)
        {
            return base.IsValidColumnIndex(index.Value);
        }

        /// <summary>
        /// Expands each description to all of its spreadsheet columns, so a description spanning
        /// three columns adds three indices.
        /// </summary>
        internal ColumnSelection AsColumnSelection(IEnumerable<DescriptionIndex> descriptionIndices)
        {
            return new ColumnSelection(
                descriptionIndices.SelectMany(d => GetColumnIndices(d)));
        }

        /// <summary>
        /// Moves to the column after the last selected one. Nothing happens when that would pass
        /// the last column.
        /// </summary>
        public virtual void SelectNextColumn()
        {
            int maxColumn = (int)SelectedColumnsIndices.Last() + 1;
            if (IsValidColumnIndex((ColumnIndex)maxColumn))
            {
                int numberOfAdditionalFooterRows = DetectAdditionalFooterRows();
                ColumnSelection selection = new ColumnSelection((ColumnIndex)maxColumn);
                SelectRelatedColumns(numberOfAdditionalFooterRows, selection);
            }
        }

        /// <summary>
        /// Moves to the column before SelectedColumnIndex; at the first column the check fails and
        /// nothing happens.
        /// </summary>
        public virtual void SelectPreviousColumn()
        {
            if (IsValidColumnIndex((ColumnIndex)(SelectedColumnIndex - 1)))
            {
                int numberOfAdditionalFooterRows = DetectAdditionalFooterRows();
                ColumnSelection selection = new ColumnSelection((ColumnIndex)(SelectedColumnIndex - 1));
                SelectRelatedColumns(numberOfAdditionalFooterRows, selection);
            }
        }

        /// <summary>
        /// After the base selection, and only if the click was inside the table, the current column
        /// is selected. When its index is out of range, the last column (NumberOfColumns - 1) is
        /// selected instead.
        /// </summary>
        public override void SelectCurrentColumn()
        {
            base.SelectCurrentColumn();

            if (WasSelectionWithinTable)
            {
                int numberOfAdditionalFooterRows = DetectAdditionalFooterRows();

                ColumnSelection selection;
                if (IsValidColumnIndex((ColumnIndex)SelectedColumnIndex))
                {
                    selection = new ColumnSelection((ColumnIndex)SelectedColumnIndex);
                    SelectRelatedColumns(numberOfAdditionalFooterRows, selection);
                }
                else
                {
                    selection = new ColumnSelection((ColumnIndex)(NumberOfColumns - 1));
                    SelectRelatedColumns(numberOfAdditionalFooterRows, selection);
                }
            }
        }

        public virtual CellRange GetCurrentSelection()
        {
            return Renderer.Selection;
        }

        /// <summary>
        /// Evaluates a header-row formula in three steps. First a macro: if resolving changes the
        /// text, ignoring case, the resolved text is returned, so a macro that only changes letter
        /// case is not treated as resolved. Second, normal formula evaluation. Third, only on an
        /// error, "peak.name" and "component.name" fall back to the current peak name unless the
        /// component is fixed, and "chm.channel" falls back to the current channel name unless the
        /// channel is fixed. Example: "Chm.Channel" with an error and no fixed channel gives the
        /// current channel name.
        /// </summary>
        protected virtual ReportValue EvaluateHeaderFormula(ReportFormula formula,
            IReportObject context, bool fixedChannel, bool fixedComponent)
        {
            // 1. Try Macro
            IInjection inj = ParameterEditorControlUtilities.TryGetInjection(context);
            string evaluated = inj.TryResolveMacro(formula.Formula);
            if (!String.Equals(evaluated, formula.Formula, StringComparison.OrdinalIgnoreCase))
            {
                return new ReportValue(evaluated);
            }

            // 2. Try normal report formula
            ReportValue result = ComputeResult(formula, context);

            // 3. Try report name, channel name etc.
            if (result.IsError)
            {
                if ((String.Equals(formula.Formula, CPeakNameFormula, StringComparison.InvariantCultureIgnoreCase)
                     || String.Equals(formula.Formula, CComponentNameFormula, StringComparison.InvariantCultureIgnoreCase))
                    && !fixedComponent)
                {
                    return new ReportValue(ContextHelper.CurrentPeakName);
                }
                if (String.Equals(formula.Formula, CChannelNameFormula, StringComparison.InvariantCultureIgnoreCase) && !fixedChannel)
                {
                    return new ReportValue(ContextHelper.CurrentChannelName);
                }
            }
            return result;
        }

        /// <summary>
        /// Clicking the fixed header area (row -1) while a one-column-wide range is selected
        /// selects that whole table column. This happens only if the sheet has fixed rows and no
        /// end-edit is in progress.
        /// </summary>
        protected override void OnClick(int row, int column)
        {
            base.OnClick(row, column);

            if (!IsInEndEdit)
            {
                CellRange range = Renderer.Selection;
                if (Renderer.Sheet.ViewOptions.FixedRows != 0
                    && row == -1
                    && range.Width == 1)
                {
                    SelectCurrentColumn();
                }
            }
        }

        /// <summary>
        /// Counts the enum values whose bits are all present in rows, starting from -1. A
        /// zero-valued or composite member also matches whenever its bits are set. For instance, if
        /// the values were 0, 1, 2 and 4 and rows were 1|4, then 0, 1 and 4 would match, giving 2.
        /// </summary>
        protected int GetNumberOfAdditionalHeaderRows(AdditionalHeaderRows rows)
        {
            int count = -1;
            Array values = Enum.GetValues(typeof(AdditionalHeaderRows));
            foreach (AdditionalHeaderRows row in values)
            {
                if ((rows & row) == row)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the first spreadsheet column of a description, or null when it maps to none.
        /// Callers skip such descriptions.
        /// </summary>
        private ColumnIndex? GetIndexOfFirstColumn(DescriptionIndex index)
        {
            IEnumerator<ColumnIndex> e = GetColumnIndices(index).GetEnumerator();
            if (e.MoveNext())
            {
                return e.Current;
            }
            return null;
        }

        /// <summary>
        /// The base versions of NumberOfDescriptions, IsValidDescriptionIndex, GetColumnIndices,
        /// GetDescriptionIndex and GetColumnHeader(DescriptionIndex) all assume one spreadsheet
        /// column per description with equal index values.
        /// </summary>
        public virtual int NumberOfDescriptions
        {
            get { return NumberOfColumns; }
        }

        public virtual bool IsValidDescriptionIndex(DescriptionIndex index)
        {
            return IsValidColumnIndex((ColumnIndex)index.Value);
        }

        internal virtual IEnumerable<ColumnIndex> GetColumnIndices(DescriptionIndex index)
        {
            yield return new ColumnIndex(index.Value);
            yield break;
        }

        internal virtual DescriptionIndex GetDescriptionIndex(ColumnIndex index)
        {
            return new DescriptionIndex(index.Value);
        }

        internal virtual ReportTableColumnHeader GetColumnHeader(DescriptionIndex index)
        {
            return GetColumnHeader((ColumnIndex)index.Value);
        }

        #endregion Methods

        #region Formulas

        /// <summary>
        /// Column formulas that fail validation come first, followed by the base class's incorrect
        /// formulas.
        /// </summary>
        public override IEnumerable<IFormulaInfo> GetIncorrectFormulas()
        {
            List<IFormulaInfo> result = new List<IFormulaInfo>(GetFormulas(true));
            result.AddRange(base.GetIncorrectFormulas());
            return result;
        }

        /// <summary>
        /// All column formulas, whatever their validity, are listed before the base class's
        /// formulas.
        /// </summary>
        public override IEnumerable<IFormulaInfo> GetFormulas()
        {
            List<IFormulaInfo> result = new List<IFormulaInfo>(GetFormulas(false));
            result.AddRange(base.GetFormulas());
            return result;
        }

        /// <summary>
        /// Compares the sheet renderer's selection, in sheet coordinates, with each column
        /// formula's absolute range. A formula is included when the two intersect. The base class's
        /// selected formulas are added whether or not anything was selected here.
        /// </summary>
        public override IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            List<IFormulaInfo> result = new List<IFormulaInfo>();

            CellRange selected = Renderer.Sheet.CellRenderer.Selection;
            if (selected != null)
            {
                foreach (IFormulaInfo info in GetFormulas(false))
                {
                    ReportTableColumnFormulaLocation location = info.Location as ReportTableColumnFormulaLocation;
                    if (location != null)
                    {
                        CellRange range = GetAbsoluteCellRange(location);
                        if (range != null && range.Intersect(selected) != null)
                        {
                            result.Add(info);
                        }
                    }
                }
            }

            result.AddRange(base.GetSelectedFormulas());

            return result;
        }

        /// <summary>
        /// A column formula location becomes the sheet selection and is scrolled into view. Any
        /// other location goes to the base class.
        /// </summary>
        public override void SelectFormula(IFormulaLocation formulaLocation)
        {
            ReportTableColumnFormulaLocation columnFormulaLocation = formulaLocation as ReportTableColumnFormulaLocation;
            if (columnFormulaLocation != null)
            {
                Renderer.Sheet.CellRenderer.Selection = GetAbsoluteCellRange(columnFormulaLocation);
                Renderer.ShowActiveCell();
            }
            else
            {
                base.SelectFormula(formulaLocation);
            }
        }

        /// <summary>
        /// Replaces one section's formula on the column found by its id and returns fresh info for
        /// it. The info is built without filtering, so a non-null formula gives info even if it is
        /// still invalid. It returns null when the column is missing, and throws on an unknown
        /// section. After a successful repair it raises the settings event, signals that table
        /// properties changed, and renders.
        /// </summary>
        public override IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula)
        {
            ReportTableColumnFormulaLocation location = formulaLocation as ReportTableColumnFormulaLocation;
            IFormulaInfo result = null;
            ReportTableColumnHeader columnHeader = GetColumnHeader(GetDescriptionIndex(location.ColumnId));
            if (columnHeader == null) return result;
            IReportObject context = null;
            if (Context != null)
            {
                context = CreateReportContext(ContextHelper.CurrentSample, ContextHelper.CurrentChromatogram, ContextHelper.CurrentPeak, ContextHelper.CurrentPeakIdentification);
            }

            switch (location.Section)
            {
                case ReportTableColumnSection.Header:
                    columnHeader.SetHeaderFormula(formula);
                    result = CreateFormulaInfo(location.ColumnId, ReportTableColumnSection.Header,
                        columnHeader.HeaderFormula, columnHeader.GetHeaderFormula(), false, GetAbsoluteCellRange, context);
                    break;
                case ReportTableColumnSection.Injection:
                    columnHeader.SetInjectionFormula(formula);
                    result = CreateFormulaInfo(location.ColumnId, ReportTableColumnSection.Injection,
                        columnHeader.InjectionFormula, columnHeader.GetInjectionFormula(), false, GetAbsoluteCellRange, context);
                    break;
                case ReportTableColumnSection.Channel:
                    columnHeader.SetChannelFormula(formula);
                    result = CreateFormulaInfo(location.ColumnId, ReportTableColumnSection.Channel,
                        columnHeader.ChannelFormula, columnHeader.GetChannelFormula(), false, GetAbsoluteCellRange, context);
                    break;
                case ReportTableColumnSection.Component:
                    columnHeader.SetComponentFormula(formula);
                    result = CreateFormulaInfo(location.ColumnId, ReportTableColumnSection.Component,
                        columnHeader.ComponentFormula, columnHeader.GetComponentFormula(), false, GetAbsoluteCellRange, context);
                    break;
                case ReportTableColumnSection.Unit:
                    columnHeader.SetUnitFormula(formula);
                    result = CreateFormulaInfo(location.ColumnId, ReportTableColumnSection.Unit,
                        columnHeader.UnitFormula, columnHeader.GetUnitFormula(), false, GetAbsoluteCellRange, context);
                    break;
                case ReportTableColumnSection.Body:
                    columnHeader.SetFormula(formula);
                    result = CreateFormulaInfo(location.ColumnId, ReportTableColumnSection.Body,
                        columnHeader.Formula, columnHeader.GetFormula(), false, GetAbsoluteCellRange, context);
                    break;
                default:
                    throw new ArgumentException("Unknown column section");
            }

            if (result != null)
            {
                RaiseSelectedColumnSettingsChangedEvent();
                OnReportTablePropertiesChanged();
                Render();
            }
            return result;
        }

        public override IReportObject CurrentReportContext
        {
            get { return CreateReportContext(); }
        }

        /// <summary>
        /// Walks the descriptions in order and collects each header's formulas.
        /// </summary>
        private IEnumerable<IFormulaInfo> GetFormulas(bool onlyIncludeIncorrectFormulas)
        {
            List<IFormulaInfo> result = new List<IFormulaInfo>();
            for (int columnIndex = 0; columnIndex < NumberOfDescriptions; columnIndex++)
            {
                DescriptionIndex index = new DescriptionIndex(columnIndex);
                ReportTableColumnHeader col = GetColumnHeader(index);
                result.AddRange(GetFormulas(col, onlyIncludeIncorrectFormulas));
            }
            return result;
        }

        /// <summary>
        /// Lists one header's formulas in the order header, injection, channel, component, unit,
        /// body. Sections without a formula are skipped. The evaluation context is built once per
        /// call and shared by all six validations.
        /// </summary>
        private IEnumerable<IFormulaInfo> GetFormulas(ReportTableColumnHeader colHeader, bool onlyIncludeIncorrectFormulas)
        {
            List<IFormulaInfo> result = new List<IFormulaInfo>();

            IReportObject context = null;
            if (Context != null)
            {
                context = CreateReportContext(ContextHelper.CurrentSample, ContextHelper.CurrentChromatogram, ContextHelper.CurrentPeak, ContextHelper.CurrentPeakIdentification);
            }

            IFormulaInfo info = CreateFormulaInfo(colHeader.ColumnId, ReportTableColumnSection.Header,
                colHeader.HeaderFormula, colHeader.GetHeaderFormula(), onlyIncludeIncorrectFormulas, GetAbsoluteCellRange, context);
            if (info != null) result.Add(info);

            info = CreateFormulaInfo(colHeader.ColumnId, ReportTableColumnSection.Injection,
                colHeader.InjectionFormula, colHeader.GetInjectionFormula(), onlyIncludeIncorrectFormulas, GetAbsoluteCellRange, context);
            if (info != null) result.Add(info);

            info = CreateFormulaInfo(colHeader.ColumnId, ReportTableColumnSection.Channel,
                colHeader.ChannelFormula, colHeader.GetChannelFormula(), onlyIncludeIncorrectFormulas, GetAbsoluteCellRange, context);
            if (info != null) result.Add(info);

            info = CreateFormulaInfo(colHeader.ColumnId, ReportTableColumnSection.Component,
                colHeader.ComponentFormula, colHeader.GetComponentFormula(), onlyIncludeIncorrectFormulas, GetAbsoluteCellRange, context);
            if (info != null) result.Add(info);

            info = CreateFormulaInfo(colHeader.ColumnId, ReportTableColumnSection.Unit,
                colHeader.UnitFormula, colHeader.GetUnitFormula(), onlyIncludeIncorrectFormulas, GetAbsoluteCellRange, context);
            if (info != null) result.Add(info);

            info = CreateFormulaInfo(colHeader.ColumnId, ReportTableColumnSection.Body,
                colHeader.Formula, colHeader.GetFormula(), onlyIncludeIncorrectFormulas, GetAbsoluteCellRange, context);
            if (info != null) result.Add(info);

            return result;
        }

        /// <summary>
        /// Sends every formula of the header, valid or not, but only when listeners need change
        /// notifications.
        /// </summary>
        protected void NotifyFormulasChanged(ReportTableColumnHeader columnHeader)
        {
            if (RequiresFormulasChangedNotification)
            {
                NotifyFormulasChanged(GetFormulas(columnHeader, false));
            }
        }

        /// <summary>
        /// Takes the formulas from the sheet itself for the given sheet range.
        /// </summary>
        private void NotifyFormulasChanged(CellRange cellRange)
        {
            if (RequiresFormulasChangedNotification)
            {
                NotifyFormulasChanged(Renderer.Sheet.GetFormulas(cellRange));
            }
        }

        /// <summary>
        /// Only the locations are passed on, since deleted formulas need nothing else.
        /// </summary>
        protected void NotifyFormulasDeleted(ReportTableColumnHeader columnHeader)
        {
            if (RequiresFormulasDeletedNotification)
            {
                NotifyFormulasDeleted(GetFormulas(columnHeader, false).Select(s => s.Location));
            }
        }

        /// <summary>
        /// Gives null when there is no renderer or no formula object. Each formula is validated.
        /// When filtering, only formulas with an error are kept. The location stores the sheet,
        /// table, column id, section and a resolver function, so its cells can be looked up from
        /// the column id when needed instead of being fixed now.
        /// </summary>
        private IFormulaInfo CreateFormulaInfo(Guid columnId, ReportTableColumnSection section,
            ReportFormula formula, string formulaString, bool onlyIncludeIncorrectFormulas,
            Func<ReportTableColumnFormulaLocation, CellRange> getAbsoluteCellRange, IReportObject reportContext)
        {
            IFormulaInfo result = null;

            if (Renderer == null) return result;

            if (formula != null)
            {
                ReportFormulaError formulaError = formula.Validate(reportContext);
                if (formulaError != null || !onlyIncludeIncorrectFormulas)
                {
                    result = new ReportFormulaInfo(
                        formula.InvariantFormula,
                        new ReportTableColumnFormulaLocation(Renderer.Sheet, TableGuid, columnId, "report", section, getAbsoluteCellRange),
                        formulaError);
                }
            }
            return result;
        }

        /// <summary>
        /// Turns a formula location into sheet cells. An unknown column id gives index -1 and then
        /// null. Additional header rows that are not available have row number -1, and
        /// CreateAbsoluteCellRange returns null for them. Body formulas span every body row; for
        /// example 4 header and 10 body rows give rows 4 to 13.
        /// </summary>
        private CellRange GetAbsoluteCellRange(ReportTableColumnFormulaLocation location)
        {
            DescriptionIndex index = GetDescriptionIndex(location.ColumnId);
            if (index.Value < 0)
            {
                return null;
            }

            IEnumerable<ColumnIndex> colIndices = GetColumnIndices(index);

            switch (location.Section)
            {
                case ReportTableColumnSection.Header:
                    return CreateAbsoluteCellRange(colIndices, HeaderRowNumber);
                case ReportTableColumnSection.Unit:
                    return CreateAbsoluteCellRange(colIndices, UnitRowNumber);
                case ReportTableColumnSection.Injection:
                    return CreateAbsoluteCellRange(colIndices, InjectionRowNumber);
                case ReportTableColumnSection.Channel:
                    return CreateAbsoluteCellRange(colIndices, ChannelRowNumber);
                case ReportTableColumnSection.Component:
                    return CreateAbsoluteCellRange(colIndices, ComponentRowNumber);
                case ReportTableColumnSection.Body:
                    int headerRows = NumberOfHeaderRows;
                    int lastRow = headerRows + NumberOfBodyRows - 1;
                    return CreateAbsoluteCellRange(colIndices, headerRows, lastRow);
            }

            return null;
        }

        /// <summary>
        /// Linear search by ColumnId over all descriptions; -1 means not found.
        /// </summary>
        private DescriptionIndex GetDescriptionIndex(Guid columnId)
        {
            for (int i = 0; i < NumberOfDescriptions; i++)
            {
                DescriptionIndex index = new DescriptionIndex(i);
                ReportTableColumnHeader columnHeader = GetColumnHeader(index);
                if (columnHeader.ColumnId == columnId)
                {
                    return index;
                }
            }
            return new DescriptionIndex(-1);
        }

        private CellRange CreateAbsoluteCellRange(IEnumerable<ColumnIndex> colIndices, int row)
        {
            return CreateAbsoluteCellRange(colIndices, row, row);
        }

        /// <summary>
        /// Makes one single-column range per spreadsheet column, converted to sheet coordinates,
        /// and joins them into a multi-area range. It returns null for negative rows, no renderer,
        /// or no columns.
        /// </summary>
        private CellRange CreateAbsoluteCellRange(IEnumerable<ColumnIndex> colIndices, int row1, int row2)
        {
            if (row1 < 0 || row2 < 0) return null;
            if (Renderer == null) return null;

            IList<CellRange> ranges = new List<CellRange>();

            foreach (ColumnIndex colIndex in colIndices)
            {
                int col = Renderer.RendererColumnToSheetColumn(colIndex.Value);
                int top = Renderer.RendererRowToSheetRow(row1);
                int bottom = Renderer.RendererRowToSheetRow(row2);
                ranges.Add(new CellRange(col, top, col, bottom));
            }
            if (ranges.Count == 0) return null;
            return new CellRange(ranges);
        }

        /// <summary>
        /// Header is row 0 and unit row 1. The injection, channel and component rows follow in that
        /// order, each taking the next free number, and each is -1 when not available. Example:
        /// available Injection|Component give Injection 2, Channel -1, Component 3. These depend on
        /// available rows, not visible ones.
        /// </summary>
        protected virtual int HeaderRowNumber
        {
            get { return 0; }
        }

        protected virtual int UnitRowNumber
        {
            get { return HeaderRowNumber + 1; }
        }

        protected virtual int InjectionRowNumber
        {
            get
            {
                var rows = GetAvailableAdditionalHeaderRows();
                if ((rows & AdditionalHeaderRows.Injection) == AdditionalHeaderRows.Injection)
                {
                    return UnitRowNumber + 1;
                }
                return -1;
            }
        }

        protected virtual int ChannelRowNumber
        {
            get
            {
                var rows = GetAvailableAdditionalHeaderRows();
                if ((rows & AdditionalHeaderRows.Channel) == AdditionalHeaderRows.Channel)
                {
                    if (InjectionRowNumber != -1)
                    {
                        return InjectionRowNumber + 1;
                    }
                    return UnitRowNumber + 1;
                }
                return -1;
            }
        }

        protected virtual int ComponentRowNumber
        {
            get
            {
                var rows = GetAvailableAdditionalHeaderRows();
                if ((rows & AdditionalHeaderRows.Component) == AdditionalHeaderRows.Component)
                {
                    if (ChannelRowNumber != -1)
                    {
                        return ChannelRowNumber + 1;
                    }

                    if (InjectionRowNumber != -1)
                    {
                        return InjectionRowNumber + 1;
                    }

                    return UnitRowNumber + 1;
                }
                return -1;
            }
        }

        /// <summary>
        /// These settable row positions drive spreadsheet writes and IsChromeleonFormula. They are
        /// kept apart from the *RowNumber values used for formula locations.
        /// </summary>
        protected int HeaderRow { get; set; }

        protected int UnitRow { get; set; }

        protected int InjectionRow { get; set; }

        protected int ChannelRow { get; set; }

        protected int ComponentRow { get; set; }

        /// <summary>
        /// True when every bit of searchedRow is set in rows, so an empty searchedRow always
        /// matches.
        /// </summary>
        protected bool ContainsAdditionalHeaderRow(AdditionalHeaderRows rows, AdditionalHeaderRows searchedRow)
        {
            if ((rows & searchedRow) == searchedRow)
            {
                return true;
            }
            return false;
        }

        protected bool IsAdditionalHeaderRowVisible(AdditionalHeaderRows searchedRow)
        {
            AdditionalHeaderRows visibleRows = GetVisibleAdditionalHeaderRows();
            return ContainsAdditionalHeaderRow(visibleRows, searchedRow);
        }

        /// <summary>
        /// Null and spreadsheet formulas are returned unchanged. Any other text goes through
        /// StringHelper.Quote.
        /// </summary>
        protected static string QuoteIfNotNullOrSpreadsheetFormula(string text)
        {
            if (text == null || FormulaHelper.IsSpreadsheetFormula(text))
            {
                return text;
            }

            return StringHelper.Quote(text);
        }

        /// <summary>
        /// When the edited column belongs to a description spanning several spreadsheet columns,
        /// and the row is within table and footer rows, the formula is copied into each of those
        /// columns. It is first moved to the first column, then moved from there by each column's
        /// offset. Example: an edit in column 5 of columns 3, 4 and 5 shifts by -2, then by 0, 1
        /// and 2, so column 5 gets back its own formula. Returns true only when this copying
        /// happens.
        /// </summary>
        protected override bool SetSpreadsheetFormulaForExpandedColumns(int row, int column, string newValue)
        {
            base.SetSpreadsheetFormulaForExpandedColumns(row, column, newValue);
            if (column >= 0 && column < NumberOfColumns)
            {
                DescriptionIndex index = GetDescriptionIndex((ColumnIndex)column);
                ColumnIndex[] columnIndices = GetColumnIndices(index).ToArray();
                if (columnIndices.Length > 1)
                {
                    int numberOfAdditionalFooterRows = DetectAdditionalFooterRows();
                    if (row < NumberOfRows + numberOfAdditionalFooterRows)
                    {
                        int originalColumn = -1;
                        string lastSpreadsheetFormula = null;
                        foreach (ColumnIndex r in columnIndices)
                        {
                            if (lastSpreadsheetFormula == null)
                            {
                                originalColumn = r.Value;
                                lastSpreadsheetFormula = FormulaRelocator.Relocate(newValue, r.Value - column, 0);
                            }

                            SavedCellText savedCellText = new SavedCellText(
                                new CellRange(r.Value, row),
                                new string[] { FormulaRelocator.Relocate(lastSpreadsheetFormula, r.Value - originalColumn, 0) });
                            Renderer.RestoreCellText(savedCellText);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A report must keep at least one column, so with 3 columns a selection of 3 is refused.
        /// Otherwise the selection must be valid for this table.
        /// </summary>
        public override bool CanDeleteColumn(ColumnSelection selection)
        {
            if (selection.Indices.Count() > NumberOfColumns - 1)
            {
                // Reports must have at least one column.
                return false;
            }

            return selection.IsValidFor(this);
        }

        #endregion Formulas

        /// <summary>
        /// The selection starts with index -1, below every valid column position.
        /// </summary>
        private ColumnSelection m_ColumnSelection = new ColumnSelection((ColumnIndex)(-1));

        /// <summary>
        /// Snapshot of one whole column, covering table and footer rows with all content except
        /// formatted text. It also stores the body row count at save time, which RestoreFormat
        /// needs to resize before writing the cells back.
        /// </summary>
        private class SavedColumnState
        {
            private readonly CellRangeContent m_Contents;
            private readonly int m_NumberOfBodyRows;
            private readonly ColumnIndex m_SourceColumnIndex;

            public SavedColumnState(EditableColumnsReportTable table, ColumnIndex columnIndex, int numFooterRows)
            {
                // Save entire column.
                CellRange range = new CellRange(columnIndex.Value, 0, columnIndex.Value, table.NumberOfRows + numFooterRows - 1);
                m_Contents = table.Renderer.SaveCellContents(range,
                    ContentOption.All & ~ContentOption.FormattedText, true);
                m_NumberOfBodyRows = table.NumberOfBodyRows;
                m_SourceColumnIndex = columnIndex;
            }

            public CellRangeContent Contents
            {
                get { return m_Contents; }
            }

            public int NumberOfBodyRows
            {
                get { return m_NumberOfBodyRows; }
            }

            public ColumnIndex SourceColumnIndex
            {
                get { return m_SourceColumnIndex; }
            }
        }
    }
}
