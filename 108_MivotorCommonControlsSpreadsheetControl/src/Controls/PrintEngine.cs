using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using FormulaOneLib;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Common.Controls
{
    /// <summary>Where the pages of the current sheet break: the first row and column of each page after the first.</summary>
    public class PageBreakInfo
    {
        public PageBreakInfo(IEnumerable<int> rowPageBreaks, IEnumerable<int> columnPageBreaks)
        {
            RowPageBreaks = rowPageBreaks.ToList();
            ColumnPageBreaks = columnPageBreaks.ToList();
        }

        public IList<int> RowPageBreaks { get; private set; }

        public IList<int> ColumnPageBreaks { get; private set; }
    }

    /// <summary>Prints the sheets of a workbook: its printer, the pages of a sheet, previews and print jobs.</summary>
    public class WorkbookPrintEngine
    {
        private readonly Workbook m_Workbook;
        private PrinterSettings m_PrinterSettings;
        private List<Tuple<Sheet, int>> m_Job;
        private string m_DriverPrinter;

        internal WorkbookPrintEngine(Workbook workbook)
        {
            m_Workbook = workbook;
        }

        private PrinterSettings Settings
        {
            get { return m_PrinterSettings ?? (m_PrinterSettings = new PrinterSettings()); }
        }

        /// <summary>The printer the workbook prints on (the default printer until set).</summary>
        public string PrinterName
        {
            get { return m_DriverPrinter ?? Settings.PrinterName; }
            set
            {
                m_DriverPrinter = PrintEngineUtilities.GetDriverPrintController(value) != null ? value : null;
                if (m_DriverPrinter == null)
                    Settings.PrinterName = value;
            }
        }

        public PrinterResolution PrinterResolution
        {
            get { return Settings.IsValid ? Settings.DefaultPageSettings.PrinterResolution : null; }
        }

        /// <summary>A copy of the printer settings.</summary>
        public PrinterSettings ReadPrinterSettings()
        {
            var copy = (PrinterSettings)Settings.Clone();
            copy.PrinterName = Settings.PrinterName; // Mono's Clone starts from the default printer
            return copy;
        }

        /// <summary>Takes over the printer and/or its page settings (paper size, source, orientation) as asked; false without settings.</summary>
        public bool WritePrinterSettings(PrinterSettings settings, OverwritePageSettings overwrite)
        {
            if (settings == null)
                return false;
            if (overwrite == OverwritePageSettings.Confirm || overwrite == OverwritePageSettings.All)
                Settings.PrinterName = settings.PrinterName;
            if ((overwrite & OverwritePageSettings.PageSettings) != 0 || (overwrite & OverwritePageSettings.OnlyPaperSizeAndPaperSource) != 0)
            {
                PageSettings source = settings.DefaultPageSettings;
                Settings.DefaultPageSettings.PaperSize = source.PaperSize;
                Settings.DefaultPageSettings.PaperSource = source.PaperSource;
                if ((overwrite & OverwritePageSettings.PageSettings) != 0)
                {
                    Settings.DefaultPageSettings.Landscape = source.Landscape;
                    foreach (Sheet sheet in m_Workbook.SheetList)
                        sheet.PageSetup.Orientation = source.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
                }
            }
            return true;
        }

        internal void WriteOrientation(bool landscape)
        {
            Settings.DefaultPageSettings.Landscape = landscape;
        }

        /// <summary>The page settings of the printer for the sheet's orientation and margins.</summary>
        internal PageSettings PageSettingsOf(Sheet sheet)
        {
            var settings = (PageSettings)Settings.DefaultPageSettings.Clone();
            F1PageSetup p = sheet.Engine.PageSetup;
            settings.Landscape = p.Landscape;
            settings.Margins = new Margins((int)(p.LeftMargin * 100), (int)(p.RightMargin * 100), (int)(p.TopMargin * 100), (int)(p.BottomMargin * 100));
            return settings;
        }

        /// <summary>The printable size of a page of the sheet in points (a letter page when no printer is there).</summary>
        private SizeF PrintableSize(Sheet sheet)
        {
            F1PageSetup p = sheet.Engine.PageSetup;
            float width = 850, height = 1100;
            try
            {
                if (Settings.IsValid)
                {
                    PaperSize paper = Settings.DefaultPageSettings.PaperSize;
                    width = paper.Width;
                    height = paper.Height;
                }
            }
            catch (InvalidPrinterException)
            {
            }
            if (p.Landscape)
            {
                float swap = width;
                width = height;
                height = swap;
            }
            float scale = p.FitToPages ? 1f : Math.Max(10, p.ScaleFactor) / 100f;
            return new SizeF((float)((width / 100.0 - p.LeftMargin - p.RightMargin) * 72 / scale),
                (float)((height / 100.0 - p.TopMargin - p.BottomMargin) * 72 / scale));
        }

        /// <summary>The printed cells of the sheet: its print area, else the used cells and objects.</summary>
        internal static CellRange PrintedRange(Sheet sheet)
        {
            CellRange area = sheet.PageSetup.PrintArea;
            if (area != null)
                return area;
            int lastRow, lastColumn;
            sheet.GetLastRowIncludingGraphicalObjects(out lastRow, out lastColumn);
            return lastRow < 0 || lastColumn < 0 ? null : new CellRange(0, 0, lastColumn, lastRow);
        }

        /// <summary>The pages of the sheet: the first row and column of each.</summary>
        private void Paginate(Sheet sheet, CellRange range, out List<int> rowStarts, out List<int> columnStarts)
        {
            SizeF size = PrintableSize(sheet);
            F1PageSetup p = sheet.Engine.PageSetup;
            rowStarts = F1Painter.Paginate(sheet.Engine, range.Top, range.Bottom, size.Height, p.RowPageBreaks, true);
            columnStarts = F1Painter.Paginate(sheet.Engine, range.Left, range.Right, size.Width, p.ColumnPageBreaks, false);
            if (p.FitToPages)
            {
                rowStarts = rowStarts.Take(Math.Max(1, p.FitToPagesTall)).ToList();
                columnStarts = columnStarts.Take(Math.Max(1, p.FitToPagesWide)).ToList();
            }
        }

        /// <summary>The number of pages the selected sheets print on.</summary>
        public int ComputeNumberOfPagesToPrint()
        {
            int pages = 0;
            foreach (Sheet sheet in m_Workbook.SelectedSheets.Cast<Sheet>())
                pages += Pages(sheet).Count;
            return pages;
        }

        private List<Rectangle> Pages(Sheet sheet)
        {
            var pages = new List<Rectangle>();
            CellRange range = PrintedRange(sheet);
            if (range == null)
                return pages;
            List<int> rows, columns;
            Paginate(sheet, range, out rows, out columns);
            bool downThenOver = sheet.PageSetup.PageOrder == PageOrder.DownThenOver;
            for (int outer = 0; outer < (downThenOver ? columns.Count : rows.Count); outer++)
            {
                for (int inner = 0; inner < (downThenOver ? rows.Count : columns.Count); inner++)
                {
                    int ci = downThenOver ? outer : inner, ri = downThenOver ? inner : outer;
                    int left = columns[ci], right = ci + 1 < columns.Count ? columns[ci + 1] - 1 : range.Right;
                    int top = rows[ri], bottom = ri + 1 < rows.Count ? rows[ri + 1] - 1 : range.Bottom;
                    pages.Add(Rectangle.FromLTRB(left, top, right, bottom));
                }
            }
            return pages;
        }

        /// <summary>
        /// Where the current sheet's pages break (at least after the first page, also on an empty sheet); with the
        /// print area, only inside it.
        /// </summary>
        public PageBreakInfo GetPageBreaksOfCurrentSheet(bool usePrintArea)
        {
            var sheet = (Sheet)m_Workbook.CurrentSheet;
            CellRange range = usePrintArea ? PrintedRange(sheet) : null;
            if (range == null)
            {
                int lastRow, lastColumn;
                sheet.GetLastRowIncludingGraphicalObjects(out lastRow, out lastColumn);
                range = new CellRange(0, 0, Math.Max(lastColumn, 0), Math.Max(lastRow, 0));
            }
            SizeF size = PrintableSize(sheet);
            // reach one page beyond the range so that the first page always ends somewhere
            int bottom = range.Bottom, right = range.Right;
            while (bottom < F1Sheet.MaxRow && F1Painter.Offset(sheet.Engine, range.Top, bottom + 1, true) <= size.Height)
                bottom++;
            while (right < F1Sheet.MaxColumn && F1Painter.Offset(sheet.Engine, range.Left, right + 1, false) <= size.Width)
                right++;
            F1PageSetup p = sheet.Engine.PageSetup;
            var rows = F1Painter.Paginate(sheet.Engine, range.Top, Math.Min(bottom + 1, F1Sheet.MaxRow), size.Height, p.RowPageBreaks, true).Skip(1);
            var columns = F1Painter.Paginate(sheet.Engine, range.Left, Math.Min(right + 1, F1Sheet.MaxColumn), size.Width, p.ColumnPageBreaks, false).Skip(1);
            return new PageBreakInfo(rows, columns);
        }

        /// <summary>Draws the page of the current sheet into the control; returns the number of pages drawn.</summary>
        public int PrintPreviewOfCurrentSheet(Control control, int page, out string errorMessage)
        {
            errorMessage = null;
            var sheet = (Sheet)m_Workbook.CurrentSheet;
            List<Rectangle> pages = sheet == null ? new List<Rectangle>() : Pages(sheet);
            if (page < 0 || page >= pages.Count)
            {
                errorMessage = pages.Count == 0 ? "The sheet prints no page." : string.Format("The sheet has no page {0}.", page + 1);
                return 0;
            }
            using (Graphics g = control.CreateGraphics())
            {
                g.Clear(Color.White);
                DrawPage(g, sheet, pages[page], new Rectangle(Point.Empty, control.ClientSize), page + 1, pages.Count);
            }
            return 1;
        }

        /// <summary>Draws a page into bounds given in device units (a printer's page bounds are in hundredths of an inch).</summary>
        private void DrawPage(Graphics g, Sheet sheet, Rectangle cells, Rectangle bounds, int pageNumber, int pageCount, bool hundredthsOfAnInch = false)
        {
            F1PageSetup p = sheet.Engine.PageSetup;
            float dpi = hundredthsOfAnInch ? 100 : g.DpiX;
            var area = Rectangle.FromLTRB(bounds.Left + (int)(p.LeftMargin * dpi), bounds.Top + (int)(p.TopMargin * dpi),
                bounds.Right - (int)(p.RightMargin * dpi), bounds.Bottom - (int)(p.BottomMargin * dpi));
            F1Painter.Draw(g, sheet.Engine, area, cells.Top, cells.Left, cells.Bottom, cells.Right,
                p.FitToPages ? 100 : p.ScaleFactor, p.PrintRowHeadings || p.PrintColumnHeadings, p.PrintGridlines, (r, c) => sheet.CellRenderer.GetText(r, c));
            using (var font = new Font("Arial", 8f))
            {
                DrawHeaderFooter(g, font, p.Header, bounds.Top + (int)(p.HeaderMargin * dpi), bounds, sheet, pageNumber, pageCount);
                DrawHeaderFooter(g, font, p.Footer, bounds.Bottom - (int)(p.FooterMargin * dpi) - font.Height, bounds, sheet, pageNumber, pageCount);
            }
            if (m_Workbook.DrawWatermark && m_Workbook.Book.Watermark != null)
                g.DrawImage(m_Workbook.Book.Watermark, area);
        }

        private void DrawHeaderFooter(Graphics g, Font font, string text, int y, Rectangle bounds, Sheet sheet, int pageNumber, int pageCount)
        {
            string[] parts = HeaderFooterParser.Split(text);
            var alignments = new[] { StringAlignment.Near, StringAlignment.Center, StringAlignment.Far };
            for (int i = 0; i < 3; i++)
            {
                string shown = HeaderFooterParser.Expand(parts[i], sheet.Name, m_Workbook.Title, pageNumber, pageCount);
                // Mono's printer graphics has no visible area of its own: text clipped to its rectangle would not show
                using (var format = new StringFormat { Alignment = alignments[i], FormatFlags = g.VisibleClipBounds.IsEmpty ? StringFormatFlags.NoClip : 0 })
                    g.DrawString(shown, font, Brushes.Black, new RectangleF(bounds.Left + 20, y, bounds.Width - 40, font.Height + 2), format);
            }
        }

        /// <summary>Collects the pages of the sheets printed until <see cref="EndPrintJob"/>, which prints them as one job.</summary>
        public void StartPrintJob()
        {
            m_Job = new List<Tuple<Sheet, int>>();
        }

        public void EndPrintJob()
        {
            List<Tuple<Sheet, int>> job = m_Job;
            m_Job = null;
            if (job != null && job.Count > 0)
                Print(job);
        }

        /// <summary>Prints the selected sheets (into the open print job, if any).</summary>
        public void PrintSelectedSheets()
        {
            var pages = new List<Tuple<Sheet, int>>();
            foreach (Sheet sheet in m_Workbook.SelectedSheets.Cast<Sheet>())
            {
                int count = Pages(sheet).Count;
                for (int i = 0; i < count; i++)
                    pages.Add(Tuple.Create(sheet, i));
            }
            if (m_Job != null)
                m_Job.AddRange(pages);
            else if (pages.Count > 0)
                Print(pages);
        }

        private void Print(List<Tuple<Sheet, int>> pages)
        {
            PrintController driver = PrintEngineUtilities.GetDriverPrintController(PrinterName);
            if (driver != null)
            {
                PrintOnDriver(driver, pages);
                return;
            }
            using (var document = new PrintDocument())
            {
                document.PrinterSettings = ReadPrinterSettings();
                document.DocumentName = string.IsNullOrEmpty(m_Workbook.Title) ? "Workbook" : m_Workbook.Title;
                int next = 0;
                document.QueryPageSettings += (sender, e) => e.PageSettings.Landscape = pages[next].Item1.Engine.PageSetup.Landscape;
                document.PrintPage += (sender, e) =>
                {
                    Sheet sheet = pages[next].Item1;
                    List<Rectangle> sheetPages = Pages(sheet);
                    DrawPage(e.Graphics, sheet, sheetPages[pages[next].Item2], e.PageBounds, pages[next].Item2 + 1, sheetPages.Count, true);
                    next++;
                    e.HasMorePages = next < pages.Count;
                };
                document.Print();
            }
        }

        /// <summary>Prints the pages on a printer a driver installed in this process (letter pages in hundredths of an inch).</summary>
        private void PrintOnDriver(PrintController driver, List<Tuple<Sheet, int>> pages)
        {
            using (var document = new PrintDocument { DocumentName = string.IsNullOrEmpty(m_Workbook.Title) ? "Workbook" : m_Workbook.Title })
            {
                var printArgs = new PrintEventArgs();
                driver.OnStartPrint(document, printArgs);
                try
                {
                    foreach (Tuple<Sheet, int> page in pages)
                    {
                        bool landscape = page.Item1.Engine.PageSetup.Landscape;
                        var pageBounds = new Rectangle(0, 0, landscape ? 1100 : 850, landscape ? 850 : 1100);
                        var pageArgs = new PrintPageEventArgs(null, pageBounds, pageBounds, null);
                        Graphics g = driver.OnStartPage(document, pageArgs);
                        List<Rectangle> sheetPages = Pages(page.Item1);
                        DrawPage(g, page.Item1, sheetPages[page.Item2],
                            new Rectangle(0, 0, (int)(pageBounds.Width * g.DpiX / 100), (int)(pageBounds.Height * g.DpiY / 100)), page.Item2 + 1, sheetPages.Count);
                        driver.OnEndPage(document, pageArgs);
                    }
                }
                finally
                {
                    driver.OnEndPrint(document, printArgs);
                }
            }
        }
    }
}
