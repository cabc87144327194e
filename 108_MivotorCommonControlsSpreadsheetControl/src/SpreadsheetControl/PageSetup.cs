/*
 * Exposes a sheet's print settings by reading and writing the engine sheet's F1PageSetup, reached
 * through P on every access, so this object keeps no copy of its own. Most properties pass
 * straight through. Header and footer sections are cut from and merged back into the engine's
 * single header or footer string. Numeric settings are clamped before they are stored. Page-break
 * edits change the engine's sorted sets of break positions, and each one ends by invalidating the
 * owning workbook. Update copies another IPageSetup into this one property by property, and
 * WriteTo lists a summary of the settings for the settings report.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using FormulaOneLib;
using Mivotor.Common.Serialization;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>The print settings of a <see cref="Sheet"/>, kept in the engine's sheet.</summary>
    internal sealed class PageSetup : IPageSetup, ICmFormattedSerializable
    {
        private readonly Sheet m_Sheet;

        public PageSetup(Sheet sheet)
        {
            m_Sheet = sheet;
        }

        /// <summary>
        /// Read on every call rather than cached, so it always reflects the engine sheet that
        /// m_Sheet currently wraps.
        /// </summary>
        private F1PageSetup P
        {
            get { return m_Sheet.Engine.PageSetup; }
        }

        public double LeftMargin { get { return P.LeftMargin; } set { P.LeftMargin = value; } }

        public double RightMargin { get { return P.RightMargin; } set { P.RightMargin = value; } }

        public double TopMargin { get { return P.TopMargin; } set { P.TopMargin = value; } }

        public double BottomMargin { get { return P.BottomMargin; } set { P.BottomMargin = value; } }

        public double HeaderMargin { get { return P.HeaderMargin; } set { P.HeaderMargin = value; } }

        public double FooterMargin { get { return P.FooterMargin; } set { P.FooterMargin = value; } }

        /// <summary>
        /// Returns one section of a combined header or footer string; the setters below use index 0
        /// for left, 1 for center and 2 for right.
        /// </summary>
        private string Part(string text, int index)
        {
            return HeaderFooterParser.Split(text)[index];
        }

        /// <summary>
        /// Replaces one section and rebuilds the whole string, so the other two sections are kept;
        /// for example, setting CenterHeader rewrites P.Header with its left and right parts
        /// unchanged. A null value is stored as an empty section.
        /// </summary>
        private static string With(string text, int index, string value)
        {
            string[] parts = HeaderFooterParser.Split(text);
            parts[index] = value ?? string.Empty;
            return HeaderFooterParser.MergeToHeaderFooter(parts[0], parts[1], parts[2]);
        }

        public string LeftHeader { get { return Part(P.Header, 0); } set { P.Header = With(P.Header, 0, value); } }

        public string CenterHeader { get { return Part(P.Header, 1); } set { P.Header = With(P.Header, 1, value); } }

        public string RightHeader { get { return Part(P.Header, 2); } set { P.Header = With(P.Header, 2, value); } }

        public string LeftFooter { get { return Part(P.Footer, 0); } set { P.Footer = With(P.Footer, 0, value); } }

        public string CenterFooter { get { return Part(P.Footer, 1); } set { P.Footer = With(P.Footer, 1, value); } }

        public string RightFooter { get { return Part(P.Footer, 2); } set { P.Footer = With(P.Footer, 2, value); } }

        public bool CenterHorizontally { get { return P.CenterHorizontally; } set { P.CenterHorizontally = value; } }

        public bool CenterVertically { get { return P.CenterVertically; } set { P.CenterVertically = value; } }

        public PageOrientation Orientation
        {
            get { return P.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait; }
            set { P.Landscape = value == PageOrientation.Landscape; }
        }

        public bool FitToPages { get { return P.FitToPages; } set { P.FitToPages = value; } }

        /// <summary>
        /// Clamped to at least one page, so 0 or a negative value is stored as 1; FitToPagesTall
        /// follows the same rule.
        /// </summary>
        public int FitToPagesWide { get { return P.FitToPagesWide; } set { P.FitToPagesWide = Math.Max(1, value); } }

        public int FitToPagesTall { get { return P.FitToPagesTall; } set { P.FitToPagesTall = Math.Max(1, value); } }

        /// <summary>
        /// Clamped to the range 10 to 400, so 5 is stored as 10 and 500 as 400.
        /// </summary>
        public int ScaleFactor { get { return P.ScaleFactor; } set { P.ScaleFactor = Math.Max(10, Math.Min(400, value)); } }

        public PageOrder PageOrder
        {
            get { return P.DownThenOver ? PageOrder.DownThenOver : PageOrder.OverThenDown; }
            set { P.DownThenOver = value == PageOrder.DownThenOver; }
        }

        public bool PrintGridlines { get { return P.PrintGridlines; } set { P.PrintGridlines = value; } }

        public bool PrintRowHeadings { get { return P.PrintRowHeadings; } set { P.PrintRowHeadings = value; } }

        public bool PrintColumnHeadings { get { return P.PrintColumnHeadings; } set { P.PrintColumnHeadings = value; } }

        public bool PrintBlackAndWhite { get { return P.PrintBlackAndWhite; } set { P.PrintBlackAndWhite = value; } }

        public CellRange PrintArea
        {
            get { return CellRange.Parse(P.PrintArea); }
            // A null range clears the print area by storing an empty address; otherwise the
            // range's Adress text is what the engine keeps, and the getter parses it back.
            set { P.PrintArea = value == null ? string.Empty : value.Adress; }
        }

        public CellRange PrintTitles
        {
            get { return CellRange.Parse(P.PrintTitles); }
            set { P.PrintTitles = value == null ? string.Empty : value.Adress; }
        }

        public bool ShowPageBreaks
        {
            get { return P.ShowPageBreaks; }
            set
            {
                P.ShowPageBreaks = value;
                // Invalidated here because the view draws page breaks, which the other
                // pass-through flags do not affect.
                m_Sheet.Owner.Invalidate();
            }
        }

        public IList<CellRange> RowPageBreaks
        {
            // Each stored break row becomes a range across every column of that row. The list is
            // newly built on each call, so adding to it does not add a break; use AddRowPageBreak
            // for that.
            get { return P.RowPageBreaks.Select(r => new CellRange(0, r, F1Sheet.MaxColumn, r)).ToList(); }
        }

        public IList<CellRange> ColumnPageBreaks
        {
            get { return P.ColumnPageBreaks.Select(c => new CellRange(c, 0, c, F1Sheet.MaxRow)).ToList(); }
        }

        /// <summary>
        /// Every page-break change ends here, so the workbook is invalidated once per call.
        /// </summary>
        private void Changed()
        {
            m_Sheet.Owner.Invalidate();
        }

        public void AddPageBreak(CellRange cell)
        {
            // Row 0 and column 0 are never stored as breaks, since a break there would come before
            // the first row or column. A cell in row 0 therefore adds only a column break, and the
            // cell (0, 0) adds nothing.
            if (cell.Top > 0)
                P.RowPageBreaks.Add(cell.Top);
            if (cell.Left > 0)
                P.ColumnPageBreaks.Add(cell.Left);
            Changed();
        }

        public void AddRowPageBreak(int row)
        {
            if (row > 0)
                P.RowPageBreaks.Add(row);
            Changed();
        }

        public void AddColumnPageBreak(int column)
        {
            if (column > 0)
                P.ColumnPageBreaks.Add(column);
            Changed();
        }

        public void RemovePageBreak(CellRange cell)
        {
            // Removes both the row break at the cell's top and the column break at its left,
            // whichever of them exists.
            P.RowPageBreaks.Remove(cell.Top);
            P.ColumnPageBreaks.Remove(cell.Left);
            Changed();
        }

        public void RemoveRowPageBreak(int row)
        {
            P.RowPageBreaks.Remove(row);
            Changed();
        }

        public void RemoveColumnPageBreak(int column)
        {
            P.ColumnPageBreaks.Remove(column);
            Changed();
        }

        public void RemoveAllPageBreaks()
        {
            P.RowPageBreaks.Clear();
            P.ColumnPageBreaks.Clear();
            Changed();
        }

        /// <summary>
        /// Shifts every break at or after first by count, as rows or columns are inserted (count
        /// &gt; 0) or deleted (count &lt; 0). Breaks in the deleted span [first, first - count) are
        /// dropped, and shifted breaks that would land at 0 or below are dropped too. Example:
        /// breaks {5, 8, 12}, first 6, count -3: 8 lies in the deleted span 6..8 and is dropped,
        /// while 12 moves to 9, giving {5, 9}. With count +2 the result would be {5, 10, 14}.
        /// </summary>
        private static void Move(SortedSet<int> breaks, int first, int count)
        {
            // The affected breaks are copied to a list and removed before the shifted values are
            // added, so a shifted value cannot collide with a break that has not moved yet.
            List<int> moved = breaks.Where(b => b >= first).ToList();
            foreach (int b in moved)
                breaks.Remove(b);
            foreach (int b in moved)
            {
                if (count < 0 && b < first - count)
                    continue;
                if (b + count > 0)
                    breaks.Add(b + count);
            }
        }

        public void MoveRowPageBreaks(int topRow, int numberOfRowsToMove)
        {
            Move(P.RowPageBreaks, topRow, numberOfRowsToMove);
            Changed();
        }

        public void MoveColumnPageBreaks(int leftCol, int numberofColumnsToMove)
        {
            Move(P.ColumnPageBreaks, leftCol, numberofColumnsToMove);
            Changed();
        }

        /// <summary>Print titles at or below the row move with it.</summary>
        public void MovePrintTitles(int topRow, int numberOfRowsToMove)
        {
            // Writing back through PrintTitles stores the shifted range's address in the engine.
            // Titles that start above topRow are left where they are.
            CellRange titles = PrintTitles;
            if (titles != null && titles.Top >= topRow)
                PrintTitles = titles.Shift(0, numberOfRowsToMove);
        }

        public void WriteDevMode()
        {
            // Only the orientation goes to the print engine here; margins and the other settings
            // do not.
            m_Sheet.Owner.PrintEngine.WriteOrientation(Orientation == PageOrientation.Landscape);
        }

        public void Update(IPageSetup pageSetup)
        {
            // Each property is read from the source and written through this class's own setter,
            // so clamps such as ScaleFactor's apply to the copied values. The workbook is
            // invalidated once, after all properties are copied.
            foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(typeof(IPageSetup)))
                property.SetValue(this, property.GetValue(pageSetup));
            Changed();
        }

        public PageSettings ReadPageSettings()
        {
            return m_Sheet.Owner.PrintEngine.PageSettingsOf(m_Sheet);
        }

        /// <summary>The print settings as the report of settings shows them.</summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty("Orientation", Orientation);
            // The four margins are joined into one value, for example "0.75, 0.75, 1, 1".
            target.WriteProperty("Margins (left, right, top, bottom)", string.Format("{0}, {1}, {2}, {3}", LeftMargin, RightMargin, TopMargin, BottomMargin));
            // Header and footer are written as the engine's combined strings, not split into
            // sections.
            target.WriteProperty("Header", P.Header);
            target.WriteProperty("Footer", P.Footer);
            // When fitting is on, the value is shown as wide by tall, for example "2 x 3".
            target.WriteValueOrNo("Fit to pages", FitToPages, FitToPagesWide + " x " + FitToPagesTall);
            target.WriteProperty("Scale", ScaleFactor);
            target.WriteProperty("Print area", P.PrintArea);
            target.WriteYesNo("Gridlines", PrintGridlines);
        }
    }
}
