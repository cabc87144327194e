/*
 * Wraps one engine sheet (F1Sheet) for a workbook. Names, view options, row and column sizes,
 * hidden rows and columns, and page setup are all read and written on the engine. Most changes
 * then call Owner.Invalidate and, for some operations, raise one of the sheet's events. Cell text
 * and clearing go through a whole-sheet CellRenderer. Range renderers created by callers are kept
 * in a list so they can follow inserted or deleted rows and columns through OnRowsColumnsChanged.
 * Formulas that reference other sheets or workbooks are found with one regex, which is used to
 * test, list or strip them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using FormulaOneLib;
using Mivotor.Common.Serialization;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>A sheet of a <see cref="Workbook"/>: the wrapper over the engine's sheet.</summary>
    internal sealed class Sheet : ISheet, ISheetViewOptions, ICmFormattedSerializable
    {
        /// <summary>
        /// The longest name TryRenaming accepts.
        /// </summary>
        internal const int MaxNameLength = 31;
        /// <summary>
        /// Characters TryRenaming refuses anywhere in a name; a leading or trailing apostrophe is
        /// refused separately.
        /// </summary>
        private static readonly char[] s_InvalidNameCharacters = { ':', '\\', '/', '?', '*', '[', ']' };
        // A reference to another sheet: Name!A1, 'Some name'!A1:B2, or to another workbook: [Book]Name!A1
        private static readonly Regex s_ExternalReference = new Regex(@"(\[[^\]]+\])?('([^']|'')+'|[A-Za-z_][\w\.]*)!\$?[A-Za-z]{1,3}\$?\d+", RegexOptions.Compiled);

        /// <summary>
        /// Renderers from CreateRangeRenderer, kept so OnRowsColumnsChanged can tell them about
        /// structural changes.
        /// </summary>
        private readonly List<CellRenderer> m_RangeRenderers = new List<CellRenderer>();
        private readonly CellRenderer m_CellRenderer;
        private readonly GraphicalObjectRenderer m_GraphicalObjectRenderer;
        private readonly PageSetup m_PageSetup;

        public Sheet(Workbook workbook, F1Sheet engine)
        {
            Owner = workbook;
            Engine = engine;
            // The whole-sheet renderer is built with a null range, unlike the range renderers.
            m_CellRenderer = new CellRenderer(this, null);
            m_GraphicalObjectRenderer = new GraphicalObjectRenderer(this);
            m_PageSetup = new PageSetup(this);
        }

        internal Workbook Owner { get; private set; }

        internal F1Sheet Engine { get; private set; }

        internal IList<CellRenderer> RangeRenderers
        {
            get { return m_RangeRenderers; }
        }

        /// <summary>The selection in sheet coordinates.</summary>
        internal CellRange Selection { get; set; }

        public string Id
        {
            get { return Engine.Id; }
        }

        /// <summary>The sheet's name; a name TryRenaming refuses throws ArgumentException with its reason.</summary>
        public string Name
        {
            get { return Engine.Name; }
            set
            {
                string errorMessage;
                if (!TryRenaming(value, out errorMessage))
                    throw new ArgumentException(errorMessage, "value");
            }
        }

        public int SheetIndex
        {
            // The sheet's position in the workbook's list; IndexOf gives -1 if the sheet is not in
            // it.
            get { return Owner.SheetList.IndexOf(this); }
        }

        public IWorkbook Workbook
        {
            get { return Owner; }
        }

        public ICellRenderer CellRenderer
        {
            get { return m_CellRenderer; }
        }

        public IGraphicalObjectRenderer GraphicalObjectRenderer
        {
            get { return m_GraphicalObjectRenderer; }
        }

        public IPageSetup PageSetup
        {
            get { return m_PageSetup; }
        }

        public ISheetViewOptions ViewOptions
        {
            get { return this; }
        }

        public int LastColumn
        {
            get { return Engine.LastColumn; }
        }

        public int LastRow
        {
            get { return Engine.LastRow; }
        }

        public bool Protected
        {
            get { return Engine.Protected; }
            set { Engine.Protected = value; }
        }

        public bool ShowFormulas
        {
            get { return Engine.ShowFormulas; }
            set
            {
                Engine.ShowFormulas = value;
                Owner.Invalidate();
            }
        }

        public int TopRow
        {
            get { return Engine.TopRow; }
            set
            {
                // Clamped to the sheet, so -5 becomes 0 and a value past F1Sheet.MaxRow becomes
                // MaxRow; LeftColumn does the same with MaxColumn.
                Engine.TopRow = Math.Max(0, Math.Min(value, F1Sheet.MaxRow));
                Owner.Invalidate();
            }
        }

        public int LeftColumn
        {
            get { return Engine.LeftColumn; }
            set
            {
                Engine.LeftColumn = Math.Max(0, Math.Min(value, F1Sheet.MaxColumn));
                Owner.Invalidate();
            }
        }

        /// <summary>
        /// Checks run in order, and only the first failure is reported. Empty or whitespace-only
        /// names fail first, then names longer than 31 characters, then names with "Q1/Q2"-style
        /// forbidden characters or edge apostrophes, then duplicates. Duplicates are compared
        /// without case but skip this sheet, so renaming "Sales" to "SALES" succeeds while "sales"
        /// fails if another sheet is named "Sales". On failure the engine name is not changed.
        /// </summary>
        public bool TryRenaming(string name, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrWhiteSpace(name))
                errorMessage = "A sheet name cannot be empty.";
            else if (name.Length > MaxNameLength)
                errorMessage = string.Format("A sheet name cannot be longer than {0} characters.", MaxNameLength);
            else if (name.IndexOfAny(s_InvalidNameCharacters) >= 0 || name.StartsWith("'", StringComparison.Ordinal) || name.EndsWith("'", StringComparison.Ordinal))
                errorMessage = "A sheet name cannot hold : \\ / ? * [ ] or begin or end with an apostrophe.";
            else if (Owner.SheetList.Any(s => s != this && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
                errorMessage = string.Format("The workbook already has a sheet named '{0}'.", name);
            if (errorMessage != null)
                return false;
            Engine.Name = name;
            Owner.Invalidate();
            return true;
        }

        public ICellRangeRenderer CreateRangeRenderer(CellRange range)
        {
            if (range == null)
                throw new ArgumentNullException("range");
            // The range is copied into a new CellRange, so later changes to the caller's object do
            // not move the renderer.
            var renderer = new CellRenderer(this, new CellRange(range.Left, range.Top, range.Right, range.Bottom));
            m_RangeRenderers.Add(renderer);
            return renderer;
        }

        public double GetRowHeight(int row)
        {
            return Engine.RowHeight(row);
        }

        public double GetColumnWidth(int column)
        {
            return Engine.ColumnWidth(column);
        }

        /// <summary>
        /// The column argument is not used; every column reports the sheet-wide default width.
        /// </summary>
        public double GetDefaultColumnWidth(int column)
        {
            return Engine.DefaultColumnWidth;
        }

        public void SetRowHeight(CellRange range, double height)
        {
            // Every row of every part from ConvertToList gets the same height. Invalidation comes
            // first, then RowHeightChanged is raised with the caller's whole range.
            foreach (CellRange part in range.ConvertToList())
            {
                for (int row = part.Top; row <= part.Bottom; row++)
                    Engine.RowHeights[row] = height;
            }
            Owner.Invalidate();
            EventHandler<RowHeightChangedEventArgs> handler = RowHeightChanged;
            if (handler != null)
                handler(this, new RowHeightChangedEventArgs(range));
        }

        public void SetColumnWidth(CellRange range, double width, bool defaultWidth)
        {
            foreach (CellRange part in range.ConvertToList())
            {
                for (int column = part.Left; column <= part.Right; column++)
                {
                    // A default-width call removes each column's own width so it falls back to the
                    // default, and then sets the sheet-wide DefaultColumnWidth once. That changes
                    // the width of every column without its own width, not only the columns in the
                    // range.
                    if (defaultWidth)
                        Engine.ColumnWidths.Remove(column);
                    else
                        Engine.ColumnWidths[column] = width;
                }
            }
            if (defaultWidth)
                Engine.DefaultColumnWidth = width;
            Owner.Invalidate();
        }

        /// <summary>Each row of the range gets the height of its highest font (wrapped texts count their lines).</summary>
        public void AutoFitRowHeight(CellRange range)
        {
            // Heights are worked out for all rows before any is written.
            var heights = new Dictionary<int, double>();
            foreach (CellRange part in range.ConvertToList())
            {
                for (int row = part.Top; row <= part.Bottom; row++)
                {
                    // Rows without formatted cells get the standard height; unformatted cells
                    // never raise it.
                    double height = F1Sheet.StandardRowHeight;
                    foreach (var cell in Engine.Cells.Where(c => c.Item1 == row && c.Item3.HasFormat))
                    {
                        // A wrapped cell's line count is its text length divided by its column
                        // width, rounded up, with both at least 1. Example: 45 characters in a
                        // column 20 wide gives ceil(2.25) = 3 lines, and at font size 10 the row
                        // height is 10 × 1.275 × 3 = 38.25.
                        int lines = cell.Item3.Format.WordWrap ? Math.Max(1, (int)Math.Ceiling(cell.Item3.FormattedText.Length / Math.Max(1.0, Engine.ColumnWidth(cell.Item2)))) : 1;
                        height = Math.Max(height, cell.Item3.Format.FontSize * 1.275 * lines);
                    }
                    heights[row] = height;
                }
            }
            foreach (var kv in heights)
                Engine.RowHeights[kv.Key] = kv.Value;
            Owner.Invalidate();
            EventHandler<RowHeightChangedEventArgs> handler = RowHeightChanged;
            if (handler != null)
                handler(this, new RowHeightChangedEventArgs(range));
        }

        /// <summary>Each column of the range gets the width of its longest shown text.</summary>
        public void AutoFitColumnWidth(CellRange range)
        {
            foreach (CellRange part in range.ConvertToList())
            {
                for (int column = part.Left; column <= part.Right; column++)
                {
                    int col = column;
                    // Only cells in this part's rows count. Text length is scaled by font size
                    // over 10, or by 1 for unformatted cells, and an empty column uses the default
                    // width. Example: "Revenue" (7 characters) at size 12 gives 8.4, stored as 9.4
                    // after the added 1.
                    double width = Engine.Cells.Where(c => c.Item2 == col && c.Item1 >= part.Top && c.Item1 <= part.Bottom)
                        .Select(c => c.Item3.FormattedText.Length * (c.Item3.HasFormat ? c.Item3.Format.FontSize / 10.0 : 1.0))
                        .DefaultIfEmpty(Engine.DefaultColumnWidth).Max();
                    Engine.ColumnWidths[column] = Math.Max(1, width + 1);
                }
            }
            Owner.Invalidate();
        }

        public bool HideRows(int firstRow, int count)
        {
            return SetRowsHidden(firstRow, count, true);
        }

        public bool UnhideRows(int firstRow, int count)
        {
            return SetRowsHidden(firstRow, count, false);
        }

        /// <summary>
        /// A count of 0 or less changes nothing and returns false. The sheet is invalidated and
        /// RowsVisibilityChanged is raised only when at least one row actually changed state; the
        /// event carries the new visibility (!hidden) and the requested span.
        /// </summary>
        private bool SetRowsHidden(int firstRow, int count, bool hidden)
        {
            bool changed = false;
            for (int row = firstRow; row < firstRow + count; row++)
                changed |= hidden ? Engine.HiddenRows.Add(row) : Engine.HiddenRows.Remove(row);
            if (!changed)
                return false;
            Owner.Invalidate();
            EventHandler<RowsVisibilityChangedEventArgs> handler = RowsVisibilityChanged;
            if (handler != null)
                handler(this, new RowsVisibilityChangedEventArgs(firstRow, count, !hidden));
            return true;
        }

        /// <summary>
        /// Unlike rows, the column methods invalidate even when nothing changed and raise no event;
        /// they only report whether any column changed.
        /// </summary>
        public bool HideColumns(int firstColumn, int count)
        {
            bool changed = false;
            for (int column = firstColumn; column < firstColumn + count; column++)
                changed |= Engine.HiddenColumns.Add(column);
            Owner.Invalidate();
            return changed;
        }

        public bool UnhideColumns(int firstColumn, int count)
        {
            bool changed = false;
            for (int column = firstColumn; column < firstColumn + count; column++)
                changed |= Engine.HiddenColumns.Remove(column);
            Owner.Invalidate();
            return changed;
        }

        public bool IsHiddenRow(int row)
        {
            return Engine.HiddenRows.Contains(row);
        }

        public bool IsHiddenColumn(int column)
        {
            return Engine.HiddenColumns.Contains(column);
        }

        public void Clear(ClearOption option)
        {
            // Covers the whole sheet and raises no RangeCleared event.
            ClearRange(new CellRange(0, 0, F1Sheet.MaxColumn, F1Sheet.MaxRow), option, false);
        }

        public void ClearRange(CellRange range, ClearOption option)
        {
            ClearRange(range, option, false);
        }

        public void ClearRange(CellRange range, ClearOption option, bool raiseEvent)
        {
            // The contents are saved before clearing so RangeCleared handlers receive what was
            // removed; without raiseEvent no snapshot is taken.
            CellRangeContent before = raiseEvent ? m_CellRenderer.SaveCellContents(range, ContentOption.All, false) : null;
            m_CellRenderer.ClearRange(range, option);
            if (raiseEvent)
            {
                EventHandler<RangeClearedEventArgs> handler = RangeCleared;
                if (handler != null)
                    handler(this, new RangeClearedEventArgs(range, option, before));
            }
        }

        public bool IsCellRangeProtected(CellRange range)
        {
            // An unprotected sheet or a null range is never protected. Otherwise the range counts
            // as protected as soon as one cell is missing, has no format, or is locked, so only
            // cells explicitly formatted as unlocked can be edited.
            if (!Protected || range == null)
                return false;
            foreach (CellRange part in range.ConvertToList())
            {
                for (int row = part.Top; row <= part.Bottom; row++)
                {
                    for (int column = part.Left; column <= part.Right; column++)
                    {
                        F1Cell cell = Engine.Peek(row, column);
                        if (cell == null || !cell.HasFormat || cell.Format.Locked)
                            return true;
                    }
                }
            }
            return false;
        }

        public void GetLastRowIncludingGraphicalObjects(out int lastRow, out int lastColumn)
        {
            lastRow = Engine.LastRow;
            lastColumn = Engine.LastColumn;
            foreach (F1Object obj in Engine.Objects)
            {
                // Object edges are taken as fractional row and column positions: an object whose
                // Bottom is 4.2 reaches row ceil(4.2) - 1 = 4.
                lastRow = Math.Max(lastRow, (int)Math.Ceiling(obj.Bottom) - 1);
                lastColumn = Math.Max(lastColumn, (int)Math.Ceiling(obj.Right) - 1);
            }
        }

        public bool IsExternalReference(string entry)
        {
            // Only formula entries count: "=Sheet2!A1" is true, while "Sheet2!A1" without a
            // leading "=" is false. Leading whitespace before "=" is ignored.
            return !string.IsNullOrEmpty(entry) && entry.TrimStart().StartsWith("=", StringComparison.Ordinal) && s_ExternalReference.IsMatch(entry);
        }

        private IEnumerable<Tuple<int, int, F1Cell>> ExternalFormulaCells(CellRange excluded)
        {
            // The regex matches any Name!cell text, so a formula that names this sheet itself is
            // included too; cells inside excluded are skipped.
            return Engine.Cells.Where(c => c.Item3.Formula != null && s_ExternalReference.IsMatch(c.Item3.Formula)
                && (excluded == null || !excluded.Contains(c.Item1, c.Item2)));
        }

        public bool HasExternalReferences()
        {
            return ExternalFormulaCells(null).Any();
        }

        public bool HasExternalReferencesExcludingRange(CellRange range)
        {
            return ExternalFormulaCells(range).Any();
        }

        public IEnumerable<ISheet> GetReferencedSheets()
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var cell in ExternalFormulaCells(null))
            {
                foreach (Match match in s_ExternalReference.Matches(cell.Item3.Formula))
                {
                    // Matches with a workbook part refer to another file and are not listed.
                    if (match.Groups[1].Success)
                        continue; // another workbook
                    // The quotes are stripped and doubled apostrophes unescaped, so 'Bob''s data'
                    // becomes Bob's data, compared without case against the workbook's sheet
                    // names.
                    names.Add(match.Groups[2].Value.Trim('\'').Replace("''", "'"));
                }
            }
            return Owner.SheetList.Where(s => s != this && names.Contains(s.Name)).Cast<ISheet>().ToList();
        }

        public void ReplaceExternalReferences()
        {
            // The matching cells are collected first, so the regex filter is not run again on
            // cells whose formulas have already been cleared.
            foreach (var cell in ExternalFormulaCells(null).ToList())
                cell.Item3.Formula = null;
            Owner.Invalidate();
        }

        public void ResolveExcelFormulas()
        {
            // Clears every formula on the sheet, not only those that reference other sheets.
            foreach (var cell in Engine.Cells.Where(c => c.Item3.Formula != null).ToList())
                cell.Item3.Formula = null;
            Owner.Invalidate();
        }

        public void Copy()
        {
            // Without a selection, CellRange(0, 0) is copied. Columns are joined with tabs and
            // rows with CRLF.
            CellRange selection = Selection ?? new CellRange(0, 0);
            var text = new System.Text.StringBuilder();
            for (int row = selection.Top; row <= selection.Bottom; row++)
            {
                if (row > selection.Top)
                    text.Append("\r\n");
                for (int column = selection.Left; column <= selection.Right; column++)
                {
                    if (column > selection.Left)
                        text.Append('\t');
                    text.Append(m_CellRenderer.GetText(row, column));
                }
            }
            // Clipboard.SetText throws on an empty string, so an empty result is copied as a
            // single space.
            System.Windows.Forms.Clipboard.SetText(text.Length == 0 ? " " : text.ToString());
        }

        internal void RaiseClick(int row, int column, bool right, bool twice)
        {
            // A single right click also goes to the workbook before the sheet's own RightClick
            // event is raised.
            if (right && !twice)
                Owner.OnRightClick(row, column);
            EventHandler<RowColumnEventArgs> handler = right ? (twice ? RightDoubleClick : RightClick) : (twice ? DoubleClick : Click);
            if (handler != null)
                handler(this, new RowColumnEventArgs(row, column));
        }

        internal void RaiseSheetTabDoubleClick()
        {
            EventHandler handler = SheetTabDblClick;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>Tells the sheet's renderers that rows or columns were inserted or deleted.</summary>
        internal void OnRowsColumnsChanged(SheetChangedEventArgs e)
        {
            // The list is copied first so a handler that adds or removes range renderers cannot
            // break the loop. Range renderers are updated before the whole-sheet renderer.
            foreach (CellRenderer renderer in m_RangeRenderers.ToList())
                renderer.OnSheetChanged(e);
            m_CellRenderer.OnSheetChanged(e);
            Owner.Invalidate();
        }

        bool ISheetViewOptions.DisplayColumnHeadings
        {
            get { return Engine.ShowColumnHeadings; }
            set { Engine.ShowColumnHeadings = value; Owner.Invalidate(); }
        }

        bool ISheetViewOptions.DisplayRowHeadings
        {
            get { return Engine.ShowRowHeadings; }
            set { Engine.ShowRowHeadings = value; Owner.Invalidate(); }
        }

        bool ISheetViewOptions.DisplayGridlines
        {
            get { return Engine.ShowGridlines; }
            set { Engine.ShowGridlines = value; Owner.Invalidate(); }
        }

        int ISheetViewOptions.ViewScale
        {
            get { return Engine.ViewScale; }
            // Clamped to 10 to 400, the same range as the page scale factor.
            set { Engine.ViewScale = Math.Max(10, Math.Min(400, value)); Owner.Invalidate(); }
        }

        int ISheetViewOptions.FixedRows
        {
            get { return Engine.FixedRows; }
            // Negative values are stored as 0; FixedColumns follows the same rule.
            set { Engine.FixedRows = Math.Max(0, value); Owner.Invalidate(); }
        }

        int ISheetViewOptions.FixedColumns
        {
            get { return Engine.FixedColumns; }
            set { Engine.FixedColumns = Math.Max(0, value); Owner.Invalidate(); }
        }

        /// <summary>The view options as the report of settings shows them.</summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo("Gridlines", Engine.ShowGridlines);
            target.WriteYesNo("Row headings", Engine.ShowRowHeadings);
            target.WriteYesNo("Column headings", Engine.ShowColumnHeadings);
            // The report labels the view scale as "Zoom".
            target.WriteProperty("Zoom", Engine.ViewScale);
            target.WriteProperty("Fixed rows", Engine.FixedRows);
            target.WriteProperty("Fixed columns", Engine.FixedColumns);
        }

        public event EventHandler<RowColumnEventArgs> Click;

        public event EventHandler<RowColumnEventArgs> DoubleClick;

        public event EventHandler<RowColumnEventArgs> RightClick;

        public event EventHandler<RowColumnEventArgs> RightDoubleClick;

        public event EventHandler SheetTabDblClick;

        public event EventHandler<RangeClearedEventArgs> RangeCleared;

        public event EventHandler<RangeFilledEventArgs> RangeFilled;

        public event EventHandler<RangeMovedEventArgs> RangeMoved;

        public event EventHandler<RowHeightChangedEventArgs> RowHeightChanged;

        public event EventHandler<RowsVisibilityChangedEventArgs> RowsVisibilityChanged;
    }
}
