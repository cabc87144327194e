/*
 * Shows one printed page of one workbook sheet at a time in a white panel, and prints the whole
 * document through a new PrintEngine on request. Turning pages moves the sheet and page indexes
 * and invalidates the panel; the panel's Paint handler then draws the chosen page through the
 * workbook's print engine and puts any error it reports in the status label. Counting a sheet's
 * pages selects that sheet on the workbook, and drawing sets its current sheet, so both leave the
 * workbook pointed at the sheet they worked on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// Shows the pages of a print document, sheet by sheet, and prints it on request.
    /// </summary>
    public class PrintPreviewForm : Form
    {
        private readonly PrintDocument m_Document;
        private readonly Panel m_Page;
        private readonly Label m_Status;
        private readonly Button m_Previous;
        private readonly Button m_Next;
        private int m_SheetIndex;
        private int m_PageIndex;

        public PrintPreviewForm(IPrintDocument document)
        {
            // The given document must be a PrintDocument, since the cast throws for any other
            // IPrintDocument implementation.
            m_Document = (PrintDocument)document;
            Text = string.IsNullOrEmpty(m_Document.Workbook.Title) ? "Print Preview" : m_Document.Workbook.Title;
            ClientSize = new Size(620, 820);
            StartPosition = FormStartPosition.CenterParent;

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false };
            m_Previous = new Button { Text = "Previous", AutoSize = true };
            m_Next = new Button { Text = "Next", AutoSize = true };
            var print = new Button { Text = "Print", AutoSize = true };
            var close = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
            m_Status = new Label { AutoSize = true, Padding = new Padding(0, 8, 0, 0) };
            m_Previous.Click += (sender, e) => Turn(-1);
            m_Next.Click += (sender, e) => Turn(1);
            print.Click += (sender, e) => new PrintEngine().Print(m_Document);
            bar.Controls.AddRange(new Control[] { m_Previous, m_Next, print, close, m_Status });
            m_Page = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
            m_Page.Paint += (sender, e) => DrawPage();
            Controls.Add(m_Page);
            // The bar is added after the page panel so it docks first and takes the top; the page
            // panel then fills what is left.
            Controls.Add(bar);
            CancelButton = close;
            UpdateStatus(null);
        }

        /// <summary>The sheet and page shown (both from 0).</summary>
        public int SheetIndex
        {
            get { return m_SheetIndex; }
        }

        public int PageIndex
        {
            get { return m_PageIndex; }
        }

        /// <summary>Goes one page on or back, on to the next or back to the previous sheet at a sheet's end.</summary>
        public void Turn(int direction)
        {
            // Example: on sheet 1, page 0, Turn(-1) gives page -1, so it moves to sheet 0 and, if
            // that sheet has 3 pages, to its page 2. On the first page of sheet 0 it returns
            // without change, as it does past the last page of the last sheet.
            int sheets = m_Document.Workbook.NumberOfSheets;
            int page = m_PageIndex + direction;
            int sheet = m_SheetIndex;
            if (page < 0)
            {
                if (sheet == 0)
                {
                    return;
                }
                sheet--;
                page = PageCount(sheet) - 1;
            }
            else if (page >= PageCount(sheet))
            {
                if (sheet + 1 >= sheets)
                {
                    return;
                }
                sheet++;
                page = 0;
            }
            m_SheetIndex = sheet;
            // Backing into a sheet with no pages gives PageCount - 1 = -1; the clamp shows its
            // page 0 instead.
            m_PageIndex = Math.Max(page, 0);
            // Invalidate only queues the repaint, so the status set below is replaced by
            // DrawPage's once the panel paints, showing the engine's error there if it reports
            // one.
            m_Page.Invalidate();
            UpdateStatus(null);
        }

        private int PageCount(int sheetIndex)
        {
            // Selects only the given sheet on the workbook so the engine counts that sheet's pages
            // alone; the selection stays on the workbook afterwards.
            m_Document.Workbook.SelectedSheets = new[] { m_Document.Workbook.GetSheet(sheetIndex) };
            return m_Document.Workbook.PrintEngine.ComputeNumberOfPagesToPrint();
        }

        private void DrawPage()
        {
            m_Document.Workbook.CurrentSheetIndex = m_SheetIndex;
            string error;
            m_Document.Workbook.PrintEngine.PrintPreviewOfCurrentSheet(m_Page, m_PageIndex, out error);
            UpdateStatus(error);
        }

        private void UpdateStatus(string error)
        {
            // Indexes are kept from 0 but shown from 1, so sheet 0, page 2 reads "Sheet 1, page
            // 3".
            m_Status.Text = error ?? string.Format("Sheet {0}, page {1}", m_SheetIndex + 1, m_PageIndex + 1);
        }
    }
}
