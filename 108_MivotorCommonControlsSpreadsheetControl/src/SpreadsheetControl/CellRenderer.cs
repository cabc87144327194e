/*
 * Reads and changes the cells of a sheet's F1Sheet engine for the spreadsheet control, either for
 * the whole sheet or for one range of it. Every row and column passed in is translated to sheet
 * coordinates by adding the range's top and left edge. Reads go through Peek, which may find no
 * cell, and writes go through Cell, which yields one to change. Formats are translated between the
 * control's alignment, border and background types and the engine's, and every change ends with
 * Changed so the owning control repaints. Save and restore methods copy contents, texts, formats
 * and alignments out and back. OnSheetChanged keeps the range in step with inserted and deleted
 * rows and columns, and BeginEdit and CommitEdit route in-cell editing through events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using FormulaOneLib;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>
    /// The cells of a sheet (no range) or of a range of it. Rows and columns given to it count from the range's first
    /// cell; the range moves and grows with rows and columns inserted before or inside it and shrinks with deletions.
    /// </summary>
    internal sealed class CellRenderer : ICellRangeRenderer
    {
        private readonly Sheet m_Sheet;
        /// <summary>
        /// Null for a renderer over the whole sheet: offsets are then 0 and the maxima are the
        /// sheet limits.
        /// </summary>
        private CellRange m_Range;
        /// <summary>
        /// Markers keyed by their top-left cell in renderer coordinates, row in the upper 32 bits
        /// and column in the lower: row 3, column 5 gives 3 × 2^32 + 5 = 12884901893. One marker
        /// per cell; the last SetMarkers call wins.
        /// </summary>
        private readonly Dictionary<long, Tuple<MarkerType, Color>> m_Markers = new Dictionary<long, Tuple<MarkerType, Color>>();

        public CellRenderer(Sheet sheet, CellRange range)
        {
            m_Sheet = sheet;
            m_Range = range;
        }

        private F1Sheet Engine
        {
            get { return m_Sheet.Engine; }
        }

        public ISheet Sheet
        {
            get { return m_Sheet; }
        }

        /// <summary>The cells the renderer covers (a range renderer can be moved to other cells).</summary>
        public CellRange Range
        {
            // The whole-sheet renderer reports a range of all cells; the setter refuses null, so a
            // range renderer never turns into a whole-sheet renderer through it.
            get { return m_Range ?? new CellRange(0, 0, F1Sheet.MaxColumn, F1Sheet.MaxRow); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_Range = value;
            }
        }

        private int RowOffset
        {
            get { return m_Range == null ? 0 : m_Range.Top; }
        }

        private int ColumnOffset
        {
            get { return m_Range == null ? 0 : m_Range.Left; }
        }

        public int MinimumRow
        {
            get { return 0; }
        }

        public int MinimumColumn
        {
            get { return 0; }
        }

        public int MaximumRow
        {
            // Renderer rows run from 0 to the range height less one: a range over sheet rows 10 to
            // 19 has rows 0 to 9.
            get { return m_Range == null ? F1Sheet.MaxRow : m_Range.Height - 1; }
        }

        public int MaximumColumn
        {
            get { return m_Range == null ? F1Sheet.MaxColumn : m_Range.Width - 1; }
        }

        public int RendererRowToSheetRow(int row)
        {
            // With the range starting at sheet row 10, renderer row 2 is sheet row 12, and sheet
            // row 12 comes back as 2; sheet rows above the range give negative renderer rows,
            // which are not checked.
            return row + RowOffset;
        }

        public int RendererColumnToSheetColumn(int column)
        {
            return column + ColumnOffset;
        }

        public int SheetRowToRendererRow(int row)
        {
            return row - RowOffset;
        }

        public int SheetColumnToRendererColumn(int column)
        {
            return column - ColumnOffset;
        }

        private CellRange ToSheet(CellRange range)
        {
            // CellRange.Shift takes the column offset first, then the row offset.
            return range == null ? null : range.Shift(ColumnOffset, RowOffset);
        }

        private CellRange ToRenderer(CellRange range)
        {
            return range == null ? null : range.Shift(-ColumnOffset, -RowOffset);
        }

        /// <summary>
        /// Peek may return null for a cell that was never created; every reader here checks for
        /// that.
        /// </summary>
        private F1Cell Peek(int row, int column)
        {
            return Engine.Peek(row + RowOffset, column + ColumnOffset);
        }

        /// <summary>
        /// Cell yields a cell to write to; its result is used without a null check, both for writes
        /// and in CellsOf.
        /// </summary>
        private F1Cell Cell(int row, int column)
        {
            return Engine.Cell(row + RowOffset, column + ColumnOffset);
        }

        /// <summary>The cells of the range (renderer coordinates), each made when missing.</summary>
        private IEnumerable<F1Cell> CellsOf(CellRange range)
        {
            // A null range yields nothing. Enumeration is lazy and calls Cell for every address,
            // so even the read-only users of CellsOf create cells across the whole range.
            if (range == null)
                yield break;
            // ConvertToList splits the range into its parts, each walked row by row from left to
            // right.
            foreach (CellRange part in range.ConvertToList())
            {
                for (int row = part.Top; row <= part.Bottom; row++)
                {
                    for (int column = part.Left; column <= part.Right; column++)
                        yield return Cell(row, column);
                }
            }
        }

        private void Changed()
        {
            // Every change repaints the owning control through Invalidate; nothing is redrawn
            // before this call.
            m_Sheet.Owner.Invalidate();
        }

        public CellRange Selection
        {
            // With no selection on the sheet, the sheet's first cell is taken; the result is in
            // renderer coordinates and is never null.
            get { return ToRenderer(m_Sheet.Selection ?? new CellRange(0, 0)); }
            set
            {
                // The selection is stored in sheet coordinates, then the owner is told of it
                // before the repaint.
                m_Sheet.Selection = ToSheet(value);
                m_Sheet.Owner.OnSelectionChanged();
                Changed();
            }
        }

        private CellRange SelectionOrActive
        {
            get { return Selection; }
        }

        public bool IsActiveCellProtected
        {
            get
            {
                // The active cell is the selection's top-left. A cell counts as locked unless its
                // format says otherwise, so a missing or unformatted cell of a protected sheet is
                // protected; on an unprotected sheet no cell is.
                CellRange selection = Selection;
                F1Cell cell = Peek(selection.Top, selection.Left);
                return m_Sheet.Protected && (cell == null || !cell.HasFormat || cell.Format.Locked);
            }
        }

        public object GetValue(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            // Missing cells and cells without a value read as an empty string, not null.
            return cell == null || cell.Value == null ? string.Empty : cell.Value;
        }

        public string GetText(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            if (cell == null)
                return string.Empty;
            // With the engine's ShowFormulas on, cells holding a formula show it with a leading
            // '='; otherwise the engine's formatted text is returned.
            if (Engine.ShowFormulas && cell.Formula != null)
                return "=" + cell.Formula;
            return cell.FormattedText;
        }

        public string GetFormula(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            return cell == null || cell.Formula == null ? string.Empty : "=" + cell.Formula;
        }

        public string GetFormulaLocalized(int row, int column)
        {
            string formula = GetFormula(row, column);
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // Every comma in the formula is replaced with the culture's list separator, so with
            // ';' the text '=SUM(A1,B1)' becomes '=SUM(A1;B1)'; commas inside quoted text are
            // replaced too. Empty formulas and ',' cultures return the text unchanged.
            return separator == "," || formula.Length == 0 ? formula : formula.Replace(",", separator);
        }

        public void SetValue(int row, int column, object value)
        {
            F1Cell cell = Cell(row, column);
            string text = value as string;
            // A text counts as a formula only when it starts with '=' and has at least one more
            // character; the formula is stored without the '=' and the value is cleared. A lone
            // '=' is stored as text.
            if (text != null && text.Length > 1 && text[0] == '=')
            {
                cell.Formula = text.Substring(1);
                cell.Value = null;
            }
            else
            {
                // Any other value drops a formula the cell had and is stored in normalized form,
                // so numeric texts become numbers.
                cell.Formula = null;
                cell.Value = Normalize(value);
            }
            Changed();
        }

        public void SetFormula(int row, int column, string formula)
        {
            // A null or empty formula empties the cell; a missing leading '=' is added so SetValue
            // takes the text as a formula.
            if (string.IsNullOrEmpty(formula))
            {
                SetValue(row, column, null);
                return;
            }
            SetValue(row, column, formula[0] == '=' ? formula : "=" + formula);
        }

        public string GetEntry(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            if (cell == null)
                return string.Empty;
            if (cell.Formula != null)
                return "=" + cell.Formula;
            // Doubles use the round-trip format in the current culture, so storing the entry again
            // keeps the exact number: 0.1 shows as '0.1', or '0,1' where the decimal separator is
            // a comma.
            return cell.Value is double ? ((double)cell.Value).ToString("R", CultureInfo.CurrentCulture) : Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
        }

        /// <summary>Numbers become doubles, texts that read as numbers in the current culture too; empty texts clear.</summary>
        private static object Normalize(object value)
        {
            // Null and DBNull clear the cell; bools are kept as they are.
            if (value == null || value is DBNull)
                return null;
            if (value is bool)
                return value;
            if (value is string)
            {
                string text = (string)value;
                if (text.Length == 0)
                    return null;
                double number;
                // Texts are parsed with the current culture and float style: under a comma-decimal
                // culture '1,5' becomes 1.5, and texts that do not parse stay text. An empty text
                // clears the cell.
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                    return number;
                return text;
            }
            // Dates are stored as OLE Automation date numbers through ToOADate.
            if (value is DateTime)
                return ((DateTime)value).ToOADate();
            // Other convertible values, such as integers and decimals, become doubles through the
            // invariant culture, while a char is excluded and kept as text. Conversions that throw
            // a format or cast error fall through to the text form below.
            if (value is IConvertible && !(value is char))
            {
                try
                {
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }
            // Whatever is left is stored as its current-culture text.
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public string GetFormat(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            // Cells without a format report 'General'.
            return cell == null || !cell.HasFormat ? "General" : cell.Format.NumberFormat;
        }

        public void SetFormat(CellRange range, string format)
        {
            foreach (F1Cell cell in CellsOf(range))
                cell.Format.NumberFormat = string.IsNullOrEmpty(format) ? "General" : format;
            Changed();
            // Handlers get the range as passed, in renderer coordinates, after the repaint was
            // requested.
            EventHandler<CellRangeEventArgs> handler = NumberFormatChanged;
            if (handler != null)
                handler(this, new CellRangeEventArgs(range));
        }

        private static Font FontOf(F1CellFormat format)
        {
            // A new Font is built on every call, 10 point Arial when there is no format, and the
            // caller owns it.
            return format == null ? new Font("Arial", 10f) : new Font(format.FontName, format.FontSize, format.FontStyle);
        }

        public Font GetFont(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            return FontOf(cell == null || !cell.HasFormat ? null : cell.Format);
        }

        public Font GetFont(CellRange range)
        {
            // A range's font is that of its top-left cell only.
            return GetFont(range.Top, range.Left);
        }

        public void SetFont(CellRange range, Font font)
        {
            // A null font changes nothing; otherwise name, size in points and style are copied
            // into each cell's format.
            if (font == null)
                return;
            foreach (F1Cell cell in CellsOf(range))
            {
                cell.Format.FontName = font.Name;
                cell.Format.FontSize = font.SizeInPoints;
                cell.Format.FontStyle = font.Style;
            }
            Changed();
        }

        public Color GetFontColor(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            return cell == null || !cell.HasFormat ? Color.Black : cell.Format.FontColor;
        }

        public void SetFontColor(CellRange range, Color color)
        {
            foreach (F1Cell cell in CellsOf(range))
                cell.Format.FontColor = color;
            Changed();
        }

        private static F1HAlign ToEngine(CellHorizontalAlign align)
        {
            // CenterAcrossSelection maps to the engine's CenterAcrossCells; any value without a
            // case, such as Undefined, becomes General.
            switch (align)
            {
                case CellHorizontalAlign.Left: return F1HAlign.Left;
                case CellHorizontalAlign.Center: return F1HAlign.Center;
                case CellHorizontalAlign.Right: return F1HAlign.Right;
                case CellHorizontalAlign.CenterAcrossSelection: return F1HAlign.CenterAcrossCells;
                case CellHorizontalAlign.Distributed: return F1HAlign.Distributed;
                default: return F1HAlign.General;
            }
        }

        private static CellHorizontalAlign FromEngine(F1HAlign align)
        {
            // Engine values without a counterpart read back as General.
            switch (align)
            {
                case F1HAlign.Left: return CellHorizontalAlign.Left;
                case F1HAlign.Center: return CellHorizontalAlign.Center;
                case F1HAlign.Right: return CellHorizontalAlign.Right;
                case F1HAlign.CenterAcrossCells: return CellHorizontalAlign.CenterAcrossSelection;
                case F1HAlign.Distributed: return CellHorizontalAlign.Distributed;
                default: return CellHorizontalAlign.General;
            }
        }

        private static F1VAlign ToEngine(CellVerticalAlign align)
        {
            // Only Top, Center and Justify have their own engine value; every other alignment is
            // stored as Bottom, which is also what unknown engine values read back as.
            switch (align)
            {
                case CellVerticalAlign.Top: return F1VAlign.Top;
                case CellVerticalAlign.Center: return F1VAlign.Center;
                case CellVerticalAlign.Justify: return F1VAlign.Justify;
                default: return F1VAlign.Bottom;
            }
        }

        private static CellVerticalAlign FromEngine(F1VAlign align)
        {
            switch (align)
            {
                case F1VAlign.Top: return CellVerticalAlign.Top;
                case F1VAlign.Center: return CellVerticalAlign.Center;
                case F1VAlign.Justify: return CellVerticalAlign.Justify;
                default: return CellVerticalAlign.Bottom;
            }
        }

        public CellAlignment GetCellAlign(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            if (cell == null || !cell.HasFormat)
                return new CellAlignment(CellHorizontalAlign.General, CellVerticalAlign.Bottom, false);
            return new CellAlignment(FromEngine(cell.Format.HAlign), FromEngine(cell.Format.VAlign), cell.Format.WordWrap);
        }

        public void SetCellAlign(CellRange range, CellAlignment alignment)
        {
            foreach (F1Cell cell in CellsOf(range))
            {
                cell.Format.HAlign = ToEngine(alignment.HorizontalAlign);
                cell.Format.VAlign = ToEngine(alignment.VerticalAlign);
                cell.Format.WordWrap = alignment.WordWrap;
            }
            Changed();
        }

        public CellBackground GetCellBackground(int row, int column)
        {
            F1Cell cell = Peek(row, column);
            // Any fill pattern other than 0 is reported as a solid background, whatever the
            // pattern; no fill reads as white on white.
            if (cell == null || !cell.HasFormat || cell.Format.FillPattern == 0)
                return new CellBackground(CellBackgroundPattern.NoBackground, Color.White, Color.White);
            return new CellBackground(CellBackgroundPattern.SolidBackground, cell.Format.FillForeColor, cell.Format.FillBackColor);
        }

        public void SetCellBackground(CellRange range, CellBackground background)
        {
            foreach (F1Cell cell in CellsOf(range))
            {
                // The engine fill is 0 for no background and 1 for every other pattern; the colors
                // are stored in either case.
                cell.Format.FillPattern = background.Pattern == CellBackgroundPattern.NoBackground ? 0 : 1;
                cell.Format.FillForeColor = background.ForegroundColor;
                cell.Format.FillBackColor = background.BackgroundColor;
            }
            Changed();
        }

        private static F1Border ToEngine(CellBorderFormat format)
        {
            // A null format and the None style both mean no line.
            if (format == null || format.BorderStyle == CellBorderStyle.None)
                return new F1Border(F1LineStyle.None, Color.Empty);
            F1LineStyle style;
            // Dashed, Dotted and Double ignore the weight. All other styles become a plain line
            // whose thickness follows the weight, Thin when the weight is none of Thick, Medium or
            // Hairline.
            switch (format.BorderStyle)
            {
                case CellBorderStyle.Dashed: style = F1LineStyle.Dashed; break;
                case CellBorderStyle.Dotted: style = F1LineStyle.Dotted; break;
                case CellBorderStyle.Double: style = F1LineStyle.Double; break;
                default:
                    style = format.Weight == CellBorderWeight.Thick ? F1LineStyle.Thick : format.Weight == CellBorderWeight.Medium ? F1LineStyle.Medium
                        : format.Weight == CellBorderWeight.Hairline ? F1LineStyle.Hair : F1LineStyle.Thin;
                    break;
            }
            return new F1Border(style, format.Color);
        }

        private static CellBorderFormat FromEngine(F1Border border)
        {
            // The reverse mapping does not restore every input: Double reads back with Medium
            // weight, dashed and dotted lines with Thin, and the weighted line styles as Thin
            // style with the matching weight.
            switch (border.Style)
            {
                case F1LineStyle.None: return new CellBorderFormat(CellBorderStyle.None, CellBorderWeight.Thin, Color.Empty);
                case F1LineStyle.Dashed: return new CellBorderFormat(CellBorderStyle.Dashed, CellBorderWeight.Thin, border.Color);
                case F1LineStyle.Dotted: return new CellBorderFormat(CellBorderStyle.Dotted, CellBorderWeight.Thin, border.Color);
                case F1LineStyle.Double: return new CellBorderFormat(CellBorderStyle.Double, CellBorderWeight.Medium, border.Color);
                case F1LineStyle.Hair: return new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Hairline, border.Color);
                case F1LineStyle.Medium: return new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Medium, border.Color);
                case F1LineStyle.Thick: return new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Thick, border.Color);
                default: return new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Thin, border.Color);
            }
        }

        private F1Border BorderAt(int row, int column, Func<F1CellFormat, F1Border> side)
        {
            F1Cell cell = Peek(row, column);
            // Cells without a format have no border on any side.
            return cell == null || !cell.HasFormat ? new F1Border(F1LineStyle.None, Color.Empty) : side(cell.Format);
        }

        /// <summary>One border format when all cells along the side have it, else null.</summary>
        private CellBorderFormat Common(IEnumerable<F1Border> borders)
        {
            // Distinct compares CellBorderFormat values with their own equality. Exactly one
            // format means all cells agree, while disagreement or an empty list gives null.
            List<CellBorderFormat> formats = borders.Select(FromEngine).Distinct().ToList();
            return formats.Count == 1 ? formats[0] : null;
        }

        public CellBorders GetCellBorderFormat(CellRange range, CellBorder borders)
        {
            var result = new CellBorders();
            // Rows and columns are those of the range as passed, in renderer coordinates, and the
            // range is read as one rectangle.
            IEnumerable<int> rows = Enumerable.Range(range.Top, range.Height), columns = Enumerable.Range(range.Left, range.Width);
            if ((borders & CellBorder.Left) != 0)
                result.Left = Common(rows.Select(r => BorderAt(r, range.Left, f => f.Left)));
            if ((borders & CellBorder.Right) != 0)
                result.Right = Common(rows.Select(r => BorderAt(r, range.Right, f => f.Right)));
            if ((borders & CellBorder.Top) != 0)
                result.Top = Common(columns.Select(c => BorderAt(range.Top, c, f => f.Top)));
            if ((borders & CellBorder.Bottom) != 0)
                result.Bottom = Common(columns.Select(c => BorderAt(range.Bottom, c, f => f.Bottom)));
            if ((borders & CellBorder.InsideHorizontal) != 0 && range.Height > 1)
                result.InsideHorizontal = Common(rows.Skip(1).SelectMany(r => columns.Select(c => BorderAt(r, c, f => f.Top))));
            if ((borders & CellBorder.InsideVertical) != 0 && range.Width > 1)
                result.InsideVertical = Common(columns.Skip(1).SelectMany(c => rows.Select(r => BorderAt(r, c, f => f.Left))));
            return result;
        }

        public void SetCellBorderFormat(CellRange range, CellBorderFormat format, CellBorder borders)
        {
            // Converted once, the same border value is stored on every side it applies to.
            F1Border border = ToEngine(format);
            foreach (CellRange part in range.ConvertToList())
            {
                for (int row = part.Top; row <= part.Bottom; row++)
                {
                    for (int column = part.Left; column <= part.Right; column++)
                    {
                        F1CellFormat f = Cell(row, column).Format;
                        // An inner line is written on both cells that share it: with
                        // InsideVertical in a 3-column part, column 0 gets a right side, column 1
                        // both sides and column 2 a left side. Outer sides apply to each part of
                        // the range separately.
                        if ((borders & CellBorder.Left) != 0 && column == part.Left || (borders & CellBorder.InsideVertical) != 0 && column > part.Left)
                            f.Left = border;
                        if ((borders & CellBorder.Right) != 0 && column == part.Right || (borders & CellBorder.InsideVertical) != 0 && column < part.Right)
                            f.Right = border;
                        if ((borders & CellBorder.Top) != 0 && row == part.Top || (borders & CellBorder.InsideHorizontal) != 0 && row > part.Top)
                            f.Top = border;
                        if ((borders & CellBorder.Bottom) != 0 && row == part.Bottom || (borders & CellBorder.InsideHorizontal) != 0 && row < part.Bottom)
                            f.Bottom = border;
                    }
                }
            }
            Changed();
        }

        public void SetCellBorderFormat(CellBorderFormat format, CellBorder borders)
        {
            SetCellBorderFormat(Selection, format, borders);
        }

        public bool GetCellProtection()
        {
            // True only when every selected cell is locked, and also for an empty selection;
            // reading creates the selected cells through CellsOf.
            return CellsOf(Selection).All(c => c.Format.Locked);
        }

        public void SetCellProtection(bool locked)
        {
            foreach (F1Cell cell in CellsOf(Selection))
                cell.Format.Locked = locked;
        }

        public int GetLastColumnForRow(int row)
        {
            int sheetRow = row + RowOffset;
            // Engine.Cells holds (row, column, cell) triples. Only cells with a value or formula
            // count, and only inside the range's columns; DefaultIfEmpty makes the maximum −1 when
            // none is found.
            int last = Engine.Cells.Where(c => c.Item1 == sheetRow && (c.Item3.Value != null || c.Item3.Formula != null)
                    && (m_Range == null || c.Item2 >= m_Range.Left && c.Item2 <= m_Range.Right))
                .Select(c => c.Item2).DefaultIfEmpty(-1).Max();
            // The sheet column is turned back into a renderer column: with the range starting at
            // sheet column 2 and the last used one at 7, the result is 5.
            return last < 0 ? -1 : last - ColumnOffset;
        }

        public string Entry
        {
            get
            {
                // The entry is that of the selection's top-left cell; setting it goes through
                // SetValue, so formulas and numeric texts are recognized.
                CellRange selection = Selection;
                return GetEntry(selection.Top, selection.Left);
            }
            set
            {
                CellRange selection = Selection;
                SetValue(selection.Top, selection.Left, value);
            }
        }

        /// <summary>An entry is valid unless it is a formula whose parentheses or quotes do not close.</summary>
        public bool IsValidEntry(string entry)
        {
            // Anything that does not start with '=' is valid, as are null and empty entries.
            if (string.IsNullOrEmpty(entry) || entry[0] != '=')
                return true;
            int depth = 0;
            bool quoted = false;
            foreach (char c in entry)
            {
                // Double quotes toggle a quoted state in which parentheses are not counted, so
                // '="("' is valid. A ')' with no open '(' fails at once, and an unclosed '(' or
                // quote fails at the end: '=SUM(A1' leaves depth 1 and is invalid.
                if (c == '"')
                    quoted = !quoted;
                else if (!quoted && c == '(')
                    depth++;
                else if (!quoted && c == ')' && --depth < 0)
                    return false;
            }
            // A lone '=' is invalid.
            return depth == 0 && !quoted && entry.Length > 1;
        }

        private F1CellFormat ActiveFormat
        {
            get
            {
                CellRange selection = Selection;
                F1Cell cell = Peek(selection.Top, selection.Left);
                // A missing or unformatted cell yields a fresh format attached to no cell, so the
                // properties below read its defaults.
                return cell == null || !cell.HasFormat ? new F1CellFormat() : cell.Format;
            }
        }

        public Font Font
        {
            get { return FontOf(ActiveFormat); }
            set { SetFont(Selection, value); }
        }

        public Color FontColor
        {
            get { return ActiveFormat.FontColor; }
            set { SetFontColor(Selection, value); }
        }

        public Color BackColor
        {
            // No fill reads as Color.Empty. Setting Color.Empty removes the fill from the
            // selection, and any other color becomes a background of that color.
            get { return ActiveFormat.FillPattern == 0 ? Color.Empty : ActiveFormat.FillForeColor; }
            set { SetCellBackground(Selection, value.IsEmpty ? new CellBackground(CellBackgroundPattern.NoBackground, Color.White, Color.White) : new CellBackground(value)); }
        }

        public CellBackground Background
        {
            get
            {
                CellRange selection = Selection;
                return GetCellBackground(selection.Top, selection.Left);
            }
            set { SetCellBackground(Selection, value); }
        }

        public string NumberFormat
        {
            get { return ActiveFormat.NumberFormat; }
            set { SetFormat(Selection, value); }
        }

        public NumberFormatType NumberFormatType
        {
            get
            {
                // The checks run in order, so a format with both '%' and a currency sign is
                // Percent. '#,##0.00' and '0.00' trim to nothing and are Number, '@' is Special,
                // and everything else is Custom.
                string format = ActiveFormat.NumberFormat ?? "General";
                if (format.Equals("General", StringComparison.OrdinalIgnoreCase))
                    return NumberFormatType.General;
                if (format.Contains("%"))
                    return NumberFormatType.Percent;
                if (format.IndexOfAny(new[] { '$', '€', '£', '¥' }) >= 0)
                    return NumberFormatType.Currency;
                if (format.Trim('#', ',', '0', '.').Length == 0)
                    return NumberFormatType.Number;
                return format == "@" ? NumberFormatType.Special : NumberFormatType.Custom;
            }
            set
            {
                switch (value)
                {
                    // Types without a case here, such as Custom, leave the number format
                    // unchanged; Number keeps the current thousands-separator choice.
                    case NumberFormatType.General: NumberFormat = "General"; break;
                    case NumberFormatType.Number: NumberFormat = UseThousandsSeparator ? "#,##0.00" : "0.00"; break;
                    case NumberFormatType.Currency: NumberFormat = "$#,##0.00"; break;
                    case NumberFormatType.Percent: NumberFormat = "0.00%"; break;
                    case NumberFormatType.Special: NumberFormat = "@"; break;
                }
            }
        }

        public bool UseThousandsSeparator
        {
            // A thousands separator is recognized only by the '#,##' pattern in the active cell's
            // format.
            get { return (ActiveFormat.NumberFormat ?? string.Empty).Contains("#,##"); }
            set
            {
                string format = ActiveFormat.NumberFormat ?? "General";
                // The part from the decimal point on is kept and a trailing '%' is moved back to
                // the end: '0.00%' with a separator becomes '#,##0.00%', and 'General' becomes
                // '#,##0' or '0'. The new format goes to the whole selection.
                string decimals = format.Contains(".") ? format.Substring(format.IndexOf('.')) : string.Empty;
                if (format.Equals("General", StringComparison.OrdinalIgnoreCase))
                    decimals = string.Empty;
                NumberFormat = (value ? "#,##0" : "0") + decimals.TrimEnd('%') + (format.EndsWith("%", StringComparison.Ordinal) ? "%" : string.Empty);
            }
        }

        public CellHorizontalAlign HorizontalCellAlign
        {
            get
            {
                // A single alignment shared by the whole selection is returned; mixed alignments
                // or an empty selection give Undefined. Reading creates the selected cells.
                var aligns = CellsOf(Selection).Select(c => c.Format.HAlign).Distinct().ToList();
                return aligns.Count == 1 ? FromEngine(aligns[0]) : CellHorizontalAlign.Undefined;
            }
            set
            {
                foreach (F1Cell cell in CellsOf(Selection))
                    cell.Format.HAlign = ToEngine(value);
                Changed();
            }
        }

        public CellVerticalAlign VerticalCellAlign
        {
            // Unlike the horizontal alignment, this reads the active cell only.
            get { return FromEngine(ActiveFormat.VAlign); }
            set
            {
                foreach (F1Cell cell in CellsOf(Selection))
                    cell.Format.VAlign = ToEngine(value);
                Changed();
            }
        }

        public bool WordWrap
        {
            get { return ActiveFormat.WordWrap; }
            set
            {
                foreach (F1Cell cell in CellsOf(Selection))
                    cell.Format.WordWrap = value;
                Changed();
            }
        }

        /// <summary>One more or fewer decimal of each selected cell's number format ("General" counts as "0").</summary>
        private void ChangeDecimals(int step)
        {
            foreach (F1Cell cell in CellsOf(Selection))
            {
                // Empty and 'General' formats count as '0'. A trailing '%' is taken off, the
                // characters after the first '.' are counted as decimals, and the format is
                // rebuilt with one more or one fewer zero, never fewer than none.
                string format = cell.Format.NumberFormat;
                if (string.IsNullOrEmpty(format) || format.Equals("General", StringComparison.OrdinalIgnoreCase))
                    format = "0";
                string suffix = format.EndsWith("%", StringComparison.Ordinal) ? "%" : string.Empty;
                string body = format.TrimEnd('%');
                int dot = body.IndexOf('.');
                string integer = dot < 0 ? body : body.Substring(0, dot);
                int decimals = dot < 0 ? 0 : body.Length - dot - 1;
                decimals = Math.Max(0, decimals + step);
                // '0.00%' with +1 becomes '0.000%', '0.0' with −1 becomes '0', and '#,##0' with −1
                // stays '#,##0'. Everything after the point is rewritten as zeros, so '$#,##0.00'
                // with +1 becomes '$#,##0.000'.
                cell.Format.NumberFormat = integer + (decimals > 0 ? "." + new string('0', decimals) : string.Empty) + suffix;
            }
            Changed();
        }

        public void IncreaseDecimals()
        {
            ChangeDecimals(1);
        }

        public void DecreaseDecimals()
        {
            ChangeDecimals(-1);
        }

        public void IncreaseIndent()
        {
            foreach (F1Cell cell in CellsOf(Selection))
            {
                // The indent stops at 15, and a General-aligned cell is switched to Left
                // alignment.
                cell.Format.Indent = Math.Min(15, cell.Format.Indent + 1);
                if (cell.Format.HAlign == F1HAlign.General)
                    cell.Format.HAlign = F1HAlign.Left;
            }
            Changed();
        }

        public void DecreaseIndent()
        {
            foreach (F1Cell cell in CellsOf(Selection))
                cell.Format.Indent = Math.Max(0, cell.Format.Indent - 1);
            Changed();
        }

        public void ClearRange(CellRange range, ClearOption option)
        {
            foreach (CellRange part in range.ConvertToList())
            {
                for (int row = part.Top; row <= part.Bottom; row++)
                {
                    for (int column = part.Left; column <= part.Right; column++)
                    {
                        // Missing cells are skipped, so clearing never creates cells; a changed
                        // cell is put back into the engine at its sheet position.
                        F1Cell cell = Peek(row, column);
                        if (cell == null)
                            continue;
                        if ((option & ClearOption.Values) != 0)
                        {
                            cell.Value = null;
                            cell.Formula = null;
                        }
                        if ((option & ClearOption.Formats) != 0)
                            cell.Format = null;
                        Engine.Put(row + RowOffset, column + ColumnOffset, cell);
                    }
                }
                if ((option & ClearOption.Graphics) != 0)
                {
                    // Graphical objects are removed when their cell span lies inside the part,
                    // compared in sheet coordinates; the graphical object renderer is then told
                    // the ids of the removed objects.
                    CellRange sheetPart = ToSheet(part);
                    var removed = Engine.Objects.Where(o => new GraphicalObjectCellRange(o.Left, o.Top, o.Right, o.Bottom).IsIncludedBy(sheetPart)).ToList();
                    if (removed.Count > 0)
                    {
                        foreach (F1Object obj in removed)
                            Engine.Objects.Remove(obj);
                        ((GraphicalObjectRenderer)m_Sheet.GraphicalObjectRenderer).OnRemoved(removed.Select(o => o.Id).ToList());
                    }
                }
            }
            Changed();
        }

        public void CopyRange(CellRange source, CellRange target)
        {
            CopyRange(source, this, target);
        }

        /// <summary>Copies the cells of the source range of the source renderer into the target, repeating them to fill it.</summary>
        public void CopyRange(CellRange source, ICellRenderer sourceRenderer, CellRange target)
        {
            // A source renderer of another type is ignored and this renderer is read instead.
            // Source coordinates are in the source renderer's system, target ones in this
            // renderer's.
            var from = (sourceRenderer as CellRenderer) ?? this;
            // All source cells are copied out before any target cell is written, so a target
            // overlapping the source still receives the original cells.
            var copies = new F1Cell[source.Height, source.Width];
            for (int row = 0; row < source.Height; row++)
            {
                for (int column = 0; column < source.Width; column++)
                {
                    F1Cell cell = from.Peek(source.Top + row, source.Left + column);
                    copies[row, column] = cell == null ? null : cell.Clone();
                }
            }
            for (int row = 0; row < target.Height; row++)
            {
                for (int column = 0; column < target.Width; column++)
                {
                    // The source is tiled over the target by the modulo: a 2 × 2 source copied
                    // into a 5-row target puts source row 0 into target rows 0, 2 and 4. Each
                    // target cell gets its own clone, and missing source cells clear the target
                    // cell.
                    F1Cell copy = copies[row % source.Height, column % source.Width];
                    Engine.Put(target.Top + row + RowOffset, target.Left + column + ColumnOffset, copy == null ? null : copy.Clone());
                }
            }
            Changed();
        }

        public void MoveRange(CellRange source, CellRange target)
        {
            // The whole source is taken out and cleared before the target is written, so
            // overlapping moves keep every cell. Cells are moved, not cloned, and only the
            // source's size is written at the target.
            var cells = new F1Cell[source.Height, source.Width];
            for (int row = 0; row < source.Height; row++)
            {
                for (int column = 0; column < source.Width; column++)
                {
                    cells[row, column] = Peek(source.Top + row, source.Left + column);
                    Engine.Put(source.Top + row + RowOffset, source.Left + column + ColumnOffset, null);
                }
            }
            for (int row = 0; row < source.Height; row++)
            {
                for (int column = 0; column < source.Width; column++)
                    Engine.Put(target.Top + row + RowOffset, target.Left + column + ColumnOffset, cells[row, column]);
            }
            Changed();
        }

        /// <summary>Numbers before texts, texts by the current culture, empty cells last.</summary>
        public void Sort(System.Windows.Forms.SortOrder order)
        {
            // None leaves the rows as they are.
            if (order == System.Windows.Forms.SortOrder.None)
                return;
            CellRange selection = Selection;
            var rows = new List<F1Cell[]>();
            for (int row = selection.Top; row <= selection.Bottom; row++)
                rows.Add(Enumerable.Range(selection.Left, selection.Width).Select(c => Peek(row, c)).ToArray());
            // Rows are sorted by the value in their first selected column. Rows whose first cell
            // is missing or has no value keep their order and always go last, whatever the
            // direction.
            Func<F1Cell[], object> key = r => r[0] == null ? null : r[0].Value;
            // Numbers come first in numeric order, then all other values by their current-culture
            // text under current-culture comparison; a bool sorts as the text 'True' or 'False'.
            var sorted = rows.Where(r => key(r) != null).OrderBy(r => key(r) is double ? 0 : 1)
                .ThenBy(r => key(r) is double ? (double)key(r) : 0)
                .ThenBy(r => key(r) is double ? string.Empty : Convert.ToString(key(r), CultureInfo.CurrentCulture), StringComparer.CurrentCulture)
                .ToList();
            // Descending reverses the whole list of non-empty rows, so texts then come before
            // numbers.
            if (order == System.Windows.Forms.SortOrder.Descending)
                sorted.Reverse();
            sorted.AddRange(rows.Where(r => key(r) == null));
            for (int i = 0; i < sorted.Count; i++)
            {
                // Whole rows of the selection width are written back, missing cells as null, so
                // every cell moves with the key of its row.
                for (int column = 0; column < selection.Width; column++)
                    Engine.Put(selection.Top + i + RowOffset, selection.Left + column + ColumnOffset, sorted[i][column]);
            }
            Changed();
        }

        public void InsertRange(ShiftType shiftType, CellRange range, FixupType fixupType)
        {
            ChangeRange(shiftType, range, fixupType, true);
        }

        public void DeleteRange(ShiftType shiftType, CellRange range)
        {
            ChangeRange(shiftType, range, FixupType.None, false);
        }

        private void ChangeRange(ShiftType shiftType, CellRange range, FixupType fixupType, bool insert)
        {
            CellRange sheetRange = ToSheet(range);
            // Vertical and EntireRows shift rows, the other types columns; entire rows span all
            // columns and entire columns all rows.
            bool rows = shiftType == ShiftType.Vertical || shiftType == ShiftType.EntireRows;
            bool entire = shiftType == ShiftType.EntireRows || shiftType == ShiftType.EntireColumns;
            int left = entire && rows ? 0 : sheetRange.Left, right = entire && rows ? F1Sheet.MaxColumn : sheetRange.Right;
            int top = entire && !rows ? 0 : sheetRange.Top, bottom = entire && !rows ? F1Sheet.MaxRow : sheetRange.Bottom;
            // Inserting EntireRows over rows 5–6 of a whole-sheet renderer shifts columns 0 to
            // MaxColumn from row 5 down by 2; a Vertical shift moves only the range's own columns.
            int count = rows ? sheetRange.Height : sheetRange.Width;
            if (insert)
            {
                Engine.Shift(left, top, right, bottom, count, rows);
                // Format fix-up needs a row or column before the insertion, so it never runs at
                // row or column 0. Each inserted cell gets a new cell carrying only a clone of its
                // neighbour's format.
                if ((fixupType & FixupType.Format) != 0 && (rows ? top : left) > 0)
                {
                    // the inserted cells take the format of the row (column) before them
                    for (int i = 0; i < count; i++)
                    {
                        for (int j = rows ? left : top; j <= (rows ? Math.Min(right, F1Sheet.MaxColumn) : Math.Min(bottom, F1Sheet.MaxRow)); j++)
                        {
                            F1Cell before = rows ? Engine.Peek(top - 1, j) : Engine.Peek(j, left - 1);
                            if (before != null && before.HasFormat)
                                Engine.Put(rows ? top + i : j, rows ? j : left + i, new F1Cell { Format = before.Format.Clone() });
                        }
                    }
                }
            }
            else
            {
                Engine.Shift(left, top, right, bottom, -count, rows);
            }
            // Listeners get the inserted or deleted block in sheet coordinates: count rows from
            // top across left to right, or count columns from left across top to bottom.
            SheetChangedType type = rows ? (insert ? SheetChangedType.RowsInserted : SheetChangedType.RowsDeleted)
                : (insert ? SheetChangedType.ColumnsInserted : SheetChangedType.ColumnsDeleted);
            m_Sheet.OnRowsColumnsChanged(new SheetChangedEventArgs(type, new CellRange(left, top, rows ? right : left + count - 1, rows ? top + count - 1 : bottom)));
        }

        /// <summary>Follows rows or columns inserted or deleted on the sheet: the range moves, grows or shrinks.</summary>
        internal void OnSheetChanged(SheetChangedEventArgs e)
        {
            if (m_Range != null)
            {
                // Only a change spanning the range's full width (for rows) or full height (for
                // columns) can move or resize it; any other change is ignored and not passed on.
                bool rows = e.ChangedType.AffectsRows();
                bool across = rows ? e.Range.Left <= m_Range.Left && e.Range.Right >= m_Range.Right : e.Range.Top <= m_Range.Top && e.Range.Bottom >= m_Range.Bottom;
                if (!across)
                    return;
                // UpdateRange gives null when the range cannot follow the change; the range is
                // then kept and nothing is raised.
                CellRange updated = m_Range.UpdateRange(e);
                if (updated == null)
                    return;
                bool changed = !updated.Equals(m_Range);
                m_Range = updated;
                // A range renderer raises RowsColumnsChanged only when its range actually moved or
                // changed size; the whole-sheet renderer raises it for every change.
                if (!changed)
                    return;
            }
            EventHandler<SheetChangedEventArgs> handler = RowsColumnsChanged;
            if (handler != null)
                handler(this, e);
        }

        public void InsertAndFillRows(int row, int count, bool copyFormats)
        {
            if (count <= 0)
                return;
            // The new rows go directly below the given row, renderer rows row + 1 to row + count
            // across the range's width, with a Vertical shift, so cells below in those columns
            // move down.
            InsertRange(ShiftType.Vertical, new CellRange(0, row + 1, m_Range == null ? F1Sheet.MaxColumn : m_Range.Width - 1, row + count), FixupType.None);
            int width = m_Range == null ? F1Sheet.MaxColumn + 1 : m_Range.Width;
            // Each non-empty cell of the source row is cloned into every new row, without its
            // format unless copyFormats is set: row 4 with count 2 fills rows 5 and 6 with copies
            // of row 4.
            for (int i = 1; i <= count; i++)
            {
                for (int column = 0; column < width; column++)
                {
                    F1Cell source = Peek(row, column);
                    if (source == null)
                        continue;
                    F1Cell copy = source.Clone();
                    if (!copyFormats)
                        copy.Format = null;
                    Engine.Put(row + i + RowOffset, column + ColumnOffset, copy);
                }
            }
            Changed();
        }

        public CellRangeContent SaveCellContents(CellRange range, ContentOption option, bool relative)
        {
            // Cells are cloned, so later edits to the sheet leave the saved content unchanged;
            // missing cells stay null.
            var cells = new F1Cell[range.Height, range.Width];
            for (int row = 0; row < range.Height; row++)
            {
                for (int column = 0; column < range.Width; column++)
                {
                    F1Cell cell = Peek(range.Top + row, range.Left + column);
                    cells[row, column] = cell == null ? null : cell.Clone();
                }
            }
            double[] heights = null, widths = null;
            if ((option & ContentOption.CellMeasurement) != 0)
            {
                // Heights and widths are read at sheet positions, one per row and one per column
                // of the range.
                heights = Enumerable.Range(range.Top + RowOffset, range.Height).Select(Engine.RowHeight).ToArray();
                widths = Enumerable.Range(range.Left + ColumnOffset, range.Width).Select(Engine.ColumnWidth).ToArray();
            }
            List<F1Object> objects = null;
            if ((option & ContentOption.Pictures) != 0)
            {
                CellRange sheetRange = ToSheet(range);
                // Only graphical objects whose cell span lies wholly inside the range are saved,
                // as clones.
                objects = Engine.Objects.Where(o => new GraphicalObjectCellRange(o.Left, o.Top, o.Right, o.Bottom).IsIncludedBy(sheetRange)).Select(o => o.Clone()).ToList();
            }
            return new CellRangeContent(range, option, cells, heights, widths, objects);
        }

        public void RestoreCellContents(CellRangeContent content)
        {
            RestoreCellContents(content, content == null ? null : content.Range);
        }

        /// <summary>Puts saved contents back with their first cell at the target's first cell.</summary>
        public void RestoreCellContents(CellRangeContent content, CellRange target)
        {
            if (content == null)
                return;
            // A null target restores to the saved range. Only the target's top-left cell is used;
            // the size is always that of the saved range.
            target = target ?? content.Range;
            ContentOption option = content.Option;
            for (int row = 0; row < content.Range.Height; row++)
            {
                for (int column = 0; column < content.Range.Width; column++)
                {
                    F1Cell saved = content.Cells[row, column];
                    F1Cell cell = Cell(target.Top + row, target.Left + column);
                    // Each flag restores its part on its own: values for Values or FormattedText,
                    // formulas for Formula, and format groups through RestoreFormat. A missing
                    // saved cell restores an empty value, no formula and default format settings.
                    if ((option & (ContentOption.Values | ContentOption.FormattedText)) != 0)
                        cell.Value = saved == null ? null : saved.Value;
                    if ((option & ContentOption.Formula) != 0)
                        cell.Formula = saved == null ? null : saved.Formula;
                    if ((option & ContentOption.Format) != 0)
                        RestoreFormat(cell, saved == null || !saved.HasFormat ? new F1CellFormat() : saved.Format, option);
                    Engine.Put(target.Top + row + RowOffset, target.Left + column + ColumnOffset, cell);
                }
            }
            // Heights and widths were saved together, so a non-null height list means widths are
            // present too.
            if (content.RowHeights != null)
            {
                for (int i = 0; i < content.RowHeights.Length; i++)
                    Engine.RowHeights[target.Top + i + RowOffset] = content.RowHeights[i];
                for (int i = 0; i < content.ColumnWidths.Length; i++)
                    Engine.ColumnWidths[target.Left + i + ColumnOffset] = content.ColumnWidths[i];
            }
            foreach (F1Object saved in content.Objects)
            {
                F1Object obj = saved.Clone();
                // Objects move by the offset between the target and the saved first cell, added to
                // their coordinates. An object with the same Id is replaced, so restoring twice
                // leaves one copy.
                double dx = target.Left - content.Range.Left, dy = target.Top - content.Range.Top;
                obj.Left += dx; obj.Right += dx; obj.Top += dy; obj.Bottom += dy;
                Engine.Objects.RemoveAll(o => o.Id == obj.Id);
                Engine.Objects.Add(obj);
            }
            Changed();
        }

        /// <summary>
        /// Copies only the format groups selected by the option flags into the cell's existing
        /// format and leaves the others as they are.
        /// </summary>
        private static void RestoreFormat(F1Cell cell, F1CellFormat saved, ContentOption option)
        {
            F1CellFormat f = cell.Format;
            if ((option & ContentOption.NumberFormat) != 0)
                f.NumberFormat = saved.NumberFormat;
            if ((option & ContentOption.ColorsAndFonts) != 0)
            {
                f.FontName = saved.FontName;
                f.FontSize = saved.FontSize;
                f.FontStyle = saved.FontStyle;
                f.FontColor = saved.FontColor;
            }
            if ((option & ContentOption.CellAlignment) != 0)
            {
                f.HAlign = saved.HAlign;
                f.VAlign = saved.VAlign;
                f.WordWrap = saved.WordWrap;
            }
            if ((option & ContentOption.IndentLevel) != 0)
                f.Indent = saved.Indent;
            if ((option & ContentOption.Border) != 0)
            {
                f.Left = saved.Left;
                f.Top = saved.Top;
                f.Right = saved.Right;
                f.Bottom = saved.Bottom;
            }
            if ((option & ContentOption.CellBackground) != 0)
            {
                f.FillPattern = saved.FillPattern;
                f.FillForeColor = saved.FillForeColor;
                f.FillBackColor = saved.FillBackColor;
            }
            if ((option & ContentOption.Protection) != 0)
                f.Locked = saved.Locked;
        }

        public SavedCellText SaveCellText(CellRange range, bool relative)
        {
            var data = new List<string>();
            // Texts are stored row by row, left to right, in the same form GetEntry shows:
            // formulas with '=', doubles in round-trip form, and missing cells as empty strings.
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                for (int column = range.Left; column <= range.Right; column++)
                {
                    F1Cell cell = Peek(row, column);
                    if (cell == null)
                        data.Add(string.Empty);
                    else if (cell.Formula != null)
                        data.Add("=" + cell.Formula);
                    else
                        data.Add(cell.Value is double ? ((double)cell.Value).ToString("R", CultureInfo.CurrentCulture) : Convert.ToString(cell.Value, CultureInfo.CurrentCulture) ?? string.Empty);
                }
            }
            return new SavedCellText(range, data.ToArray());
        }

        public void RestoreCellText(SavedCellText text)
        {
            if (text == null)
                return;
            int i = 0;
            // Texts are written back in the same row-major order through SetValue, so they are
            // parsed again: numeric texts become numbers and empty texts clear the cell. Writing
            // stops when the texts run out.
            for (int row = text.Range.Top; row <= text.Range.Bottom; row++)
            {
                for (int column = text.Range.Left; column <= text.Range.Right && i < text.Data.Length; column++)
                    SetValue(row, column, text.Data[i++]);
            }
        }

        public SavedCellFormats SaveCellFormat(CellRange range, bool relative)
        {
            var formats = new F1CellFormat[range.Height, range.Width];
            for (int row = 0; row < range.Height; row++)
            {
                for (int column = 0; column < range.Width; column++)
                {
                    F1Cell cell = Peek(range.Top + row, range.Left + column);
                    // Unformatted or missing cells are saved as a fresh default format, so
                    // restoring them resets their formatting.
                    formats[row, column] = cell == null || !cell.HasFormat ? new F1CellFormat() : cell.Format.Clone();
                }
            }
            return new SavedCellFormats(range, formats);
        }

        public void RestoreCellFormat(SavedCellFormats formats, CellRange target)
        {
            if (formats == null)
                return;
            target = target ?? formats.Range;
            for (int row = 0; row < formats.Range.Height; row++)
            {
                for (int column = 0; column < formats.Range.Width; column++)
                    Cell(target.Top + row, target.Left + column).Format = formats.Formats[row, column].Clone();
            }
            Changed();
        }

        public SavedCellAlignments SaveCellAlignment(CellRange range, bool relative)
        {
            var alignments = new CellAlignment[range.Height, range.Width];
            for (int row = 0; row < range.Height; row++)
            {
                for (int column = 0; column < range.Width; column++)
                    alignments[row, column] = GetCellAlign(range.Top + row, range.Left + column);
            }
            return new SavedCellAlignments(range, alignments);
        }

        public void RestoreCellAlignment(SavedCellAlignments alignments, CellRange target)
        {
            if (alignments == null)
                return;
            target = target ?? alignments.Range;
            for (int row = 0; row < alignments.Range.Height; row++)
            {
                for (int column = 0; column < alignments.Range.Width; column++)
                    SetCellAlign(new CellRange(target.Left + column, target.Top + row), alignments.Alignments[row, column]);
            }
        }

        public CellRangeAttributes SaveCellAttributes(CellRange range, bool relative)
        {
            // Attributes keep the complete format of each cell, but restoring them applies only
            // fonts, font colors and backgrounds.
            return new CellRangeAttributes(range, SaveCellFormat(range, relative).Formats);
        }

        public void RestoreCellAttributes(CellRangeAttributes attributes)
        {
            RestoreCellAttributes(attributes, attributes == null ? null : attributes.Range);
        }

        /// <summary>Puts back the fonts, font colors and backgrounds of the saved cells.</summary>
        public void RestoreCellAttributes(CellRangeAttributes attributes, CellRange target)
        {
            if (attributes == null)
                return;
            target = target ?? attributes.Range;
            for (int row = 0; row < attributes.Range.Height; row++)
            {
                for (int column = 0; column < attributes.Range.Width; column++)
                {
                    F1CellFormat saved = attributes.Formats[row, column];
                    // Null entries are skipped, leaving those target cells unchanged.
                    if (saved == null)
                        continue;
                    RestoreFormat(Cell(target.Top + row, target.Left + column), saved, ContentOption.ColorsAndFonts | ContentOption.CellBackground);
                }
            }
            Changed();
        }

        /// <summary>The cells of the range are shown as selected: white text on the selection color.</summary>
        public void SetSelectionStyleCellAttributes(CellRange range)
        {
            // Uses the system highlight colors with a solid fill and overwrites the cells' own
            // font color and background; SaveCellAttributes and RestoreCellAttributes can bring
            // them back.
            foreach (F1Cell cell in CellsOf(range))
            {
                cell.Format.FontColor = SystemColors.HighlightText;
                cell.Format.FillPattern = 1;
                cell.Format.FillForeColor = cell.Format.FillBackColor = SystemColors.Highlight;
            }
            Changed();
        }

        public void SetMarkers(CellRange range, MarkerType markerType, Color color)
        {
            if (range == null)
                return;
            // Only the range's top-left cell forms the key, and its size is ignored. The column is
            // cast to uint, so a negative value cannot spill into the row bits.
            long key = ((long)range.Top << 32) | (uint)range.Left;
            // None removes the marker of that cell; any other type stores or replaces it with its
            // color.
            if (markerType == MarkerType.None)
                m_Markers.Remove(key);
            else
                m_Markers[key] = Tuple.Create(markerType, color);
            Changed();
        }

        /// <summary>The marked ranges (sheet coordinates) with their colors, for drawing.</summary>
        internal IEnumerable<Tuple<CellRange, Color>> Markers
        {
            get
            {
                // Keys are split back into row (upper 32 bits) and column (lower 32 bits) and
                // shifted by the current offsets, so markers follow the range when it moves;
                // ToList returns a snapshot.
                return m_Markers.Select(kv => Tuple.Create(new CellRange((int)(kv.Key & 0xFFFFFFFF) + ColumnOffset, (int)(kv.Key >> 32) + RowOffset), kv.Value.Item2)).ToList();
            }
        }

        public void ShowRange(CellRange range)
        {
            CellRange sheetRange = ToSheet(range);
            // The view scrolls only when the target is above the top row or more than 40 rows
            // below it, and the target then becomes the top row; columns work likewise with 15.
            // With TopRow 100, row 150 becomes the new top row, and row 120 causes no scroll.
            if (sheetRange.Top < Engine.TopRow || sheetRange.Top > Engine.TopRow + 40)
                Engine.TopRow = sheetRange.Top;
            if (sheetRange.Left < Engine.LeftColumn || sheetRange.Left > Engine.LeftColumn + 15)
                Engine.LeftColumn = sheetRange.Left;
            Changed();
        }

        public void ShowActiveCell()
        {
            ShowRange(Selection);
        }

        public void Dispose()
        {
            // Disposing only detaches the renderer from its sheet's RangeRenderers and leaves the
            // cells as they are.
            m_Sheet.RangeRenderers.Remove(this);
        }

        public event EventHandler<EditEventArgs> EndEdit;

        public event EventHandler<SheetChangedEventArgs> RowsColumnsChanged;

        public event EventHandler<CellRangeEventArgs> NumberFormatChanged;

        public event EventHandler<EditEventArgs> StartEdit;

        public event EventHandler<System.Windows.Forms.MouseEventArgs> MouseUp;

        /// <summary>Asks the handlers whether editing the active cell may start.</summary>
        internal bool BeginEdit(string entry)
        {
            // Handlers see the selection in sheet coordinates. Editing may start only when no
            // handler set Cancel to anything other than NoCancel.
            var e = new EditEventArgs(ToSheet(Selection), entry);
            EventHandler<EditEventArgs> handler = StartEdit;
            if (handler != null)
                handler(this, e);
            return e.Cancel == EditCancelOption.NoCancel;
        }

        internal void RaiseMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            EventHandler<System.Windows.Forms.MouseEventArgs> handler = MouseUp;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>Ends an edit of the control: handlers may refuse it; the entry is stored, then the after-edit action runs.</summary>
        internal bool CommitEdit(string entry)
        {
            var e = new EditEventArgs(ToSheet(Selection), entry);
            EventHandler<EditEventArgs> handler = EndEdit;
            if (handler != null)
                handler(this, e);
            // Only YesCancel refuses the edit. Handlers may replace EditString, which is stored
            // through Entry, so the usual formula and number parsing applies; AfterEditAction runs
            // only after the value is stored.
            if (e.Cancel == EditCancelOption.YesCancel)
                return false;
            Entry = e.EditString;
            if (e.AfterEditAction != null)
                e.AfterEditAction();
            return true;
        }
    }
}
