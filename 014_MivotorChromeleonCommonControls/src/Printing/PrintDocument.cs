/*
 * Builds printouts on top of a spreadsheet workbook. PrintDocumentFactory, a single shared
 * instance, hands out PrintDocument objects; each document owns a FormulaOneSpreadsheet whose
 * workbook holds one worksheet per PrintSheet added, all sharing the document's orientation and
 * page headers. PrintSheet writes names, values, units, text, images, check marks and grid
 * contents into cells, and every write method takes the row to start at and returns the next free
 * row, so callers pass that number from one call to the next. Paging and printing are left to the
 * workbook's print engine, and Close or Dispose releases the spreadsheet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// Creates the print documents the views write their printouts into.
    /// </summary>
    public sealed class PrintDocumentFactory
    {
        /// <summary>
        /// Created once when the type is initialized; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly PrintDocumentFactory s_Instance = new PrintDocumentFactory();

        private PrintDocumentFactory()
        {
        }

        public static PrintDocumentFactory Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// A document whose pages carry <paramref name="leftHeader"/> and <paramref name="rightHeader"/>, printed in
        /// <paramref name="orientation"/> as the job <paramref name="printJobName"/>.
        /// </summary>
        public IPrintDocument CreatePrintDocument(string leftHeader, string rightHeader, PageOrientation orientation, string printJobName, IPrintDataContext context)
        {
            // Each call gives a new document owning its own spreadsheet, released by Close or
            // Dispose.
            return new PrintDocument(leftHeader, rightHeader, orientation, printJobName, context);
        }
    }

    /// <summary>
    /// A print document kept as a workbook (one sheet a print sheet) of the spreadsheet control, which paginates, previews
    /// and prints it.
    /// </summary>
    internal sealed class PrintDocument : IPrintDocument
    {
        /// <summary>
        /// Owned by this document and disposed in Close.
        /// </summary>
        private readonly FormulaOneSpreadsheet m_Spreadsheet = new FormulaOneSpreadsheet();
        private readonly List<PrintSheet> m_Sheets = new List<PrintSheet>();
        private readonly string m_LeftHeader;
        private readonly string m_RightHeader;
        /// <summary>
        /// False until the first AddSheet, which reuses the workbook's existing sheet instead of
        /// inserting one.
        /// </summary>
        private bool m_FirstSheetUsed;

        public PrintDocument(string leftHeader, string rightHeader, PageOrientation orientation, string printJobName, IPrintDataContext context)
        {
            m_LeftHeader = leftHeader;
            m_RightHeader = rightHeader;
            PageOrientation = orientation;
            Context = context;
            Workbook.Title = printJobName;
        }

        internal IWorkbook Workbook
        {
            get { return m_Spreadsheet.Workbook; }
        }

        public IPrintDataContext Context { get; private set; }

        public PrinterSettings PrinterSettings
        {
            // Read from and written to the workbook's print engine on each access, nothing is kept
            // here; a write overwrites all page settings as well.
            get { return Workbook.PrintEngine.ReadPrinterSettings(); }
            set { Workbook.PrintEngine.WritePrinterSettings(value, OverwritePageSettings.All); }
        }

        public PageOrientation PageOrientation { get; private set; }

        public IEnumerable<IPrintSheet> Sheets
        {
            get { return m_Sheets.Cast<IPrintSheet>(); }
        }

        public IPrintSheet this[string name]
        {
            // Matches the name given to AddSheet, not the unique name the workbook sheet received,
            // and returns null when none matches; with duplicate names the first added wins.
            get { return m_Sheets.FirstOrDefault(sheet => sheet.Name == name); }
        }

        public IPrintSheet AddSheet(string name)
        {
            // a new workbook holds one empty sheet: the first print sheet takes it
            ISheet sheet = m_FirstSheetUsed ? Workbook.InsertSheet(Workbook.NumberOfSheets) : Workbook.GetSheet(0);
            // Every later call appends a sheet after the last one, at index NumberOfSheets.
            m_FirstSheetUsed = true;
            // A null or empty name falls back to "Sheet" before CreateUniqueSheetName, while the
            // PrintSheet keeps the name exactly as passed.
            sheet.Name = Workbook.CreateUniqueSheetName(string.IsNullOrEmpty(name) ? "Sheet" : name);
            sheet.PageSetup.Orientation = PageOrientation;
            // Null headers are written as empty text.
            sheet.PageSetup.LeftHeader = m_LeftHeader ?? string.Empty;
            sheet.PageSetup.RightHeader = m_RightHeader ?? string.Empty;
            var printSheet = new PrintSheet(this, sheet, name);
            m_Sheets.Add(printSheet);
            return printSheet;
        }

        /// <summary>Selects every sheet of the document, so that printing and counting pages take all of them.</summary>
        internal void SelectAllSheets()
        {
            Workbook.SelectedSheets = Workbook.Sheets.ToList();
        }

        public void Close()
        {
            m_Spreadsheet.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// A sheet of a print document: names in the first column, values in the second (units in the third), other
    /// content from the row it is given.
    /// </summary>
    internal sealed class PrintSheet : IPrintSheet
    {
        /// <summary>
        /// Zero-based column indexes: names in column 0, values in 1, units in 2.
        /// </summary>
        private const int NameColumn = 0;
        private const int ValueColumn = 1;
        private const int UnitColumn = 2;

        public PrintSheet(IPrintDocument document, ISheet renderer, string name)
        {
            PrintDocument = document;
            Renderer = renderer;
            Name = name;
        }

        public string Name { get; private set; }

        public ISheet Renderer { get; private set; }

        public IPrintDocument PrintDocument { get; private set; }

        private ICellRenderer Cells
        {
            get { return Renderer.CellRenderer; }
        }

        public int WriteHeadline(string text, int row)
        {
            Cells.SetValue(row, NameColumn, text);
            Font font = Cells.GetFont(row, NameColumn);
            Cells.SetFont(new CellRange(NameColumn, row), new Font(font, FontStyle.Bold));
            // The headline is bolded with a copy of the cell's current font, and one empty row is
            // left below it: a headline at row 4 returns 6.
            return row + 2;
        }

        public int WriteProperty(string name, string value, int row)
        {
            // Name and value share the row; the name call's result is dropped and the value call
            // supplies the returned row, so row 5 gives 6.
            WritePropertyName(name, row);
            return WritePropertyValue(value, row);
        }

        public int WriteProperty(string name, string value, string unit, int row)
        {
            WritePropertyName(name, row);
            // The unit cell is written only for a non-empty unit.
            if (!string.IsNullOrEmpty(unit))
            {
                Cells.SetValue(row, UnitColumn, unit);
            }
            return WritePropertyValue(value, row);
        }

        public int WritePropertyYesNo(string name, bool value, int row)
        {
            return WriteProperty(name, value ? "Yes" : "No", row);
        }

        public int WritePropertyName(string propertyName, int row)
        {
            Cells.SetValue(row, NameColumn, propertyName);
            return row + 1;
        }

        public int WritePropertyValue(string propertyValue, int row)
        {
            Cells.SetValue(row, ValueColumn, propertyValue);
            return row + 1;
        }

        public int WritePropertyValue(string propertyValue, Color color, int row)
        {
            Cells.SetValue(row, ValueColumn, propertyValue);
            // Only the value cell's colour changes; CellRange takes the column first, then the
            // row.
            Cells.SetFontColor(new CellRange(ValueColumn, row), color);
            return row + 1;
        }

        public int WriteText(string text, int col, int row, Font font, Color color)
        {
            Cells.SetValue(row, col, text);
            var cell = new CellRange(col, row);
            // A null font keeps the cell's font, but the colour is always set.
            if (font != null)
            {
                Cells.SetFont(cell, font);
            }
            Cells.SetFontColor(cell, color);
            return row + 1;
        }

        public int WriteImage(Image image, GraphicalObjectCellRange cellRange)
        {
            IGraphicalObjectRenderer objects = Renderer.GraphicalObjectRenderer;
            string id = objects.CreatePicture(cellRange);
            objects.UpdatePicture(id, image);
            // Returns the row after the one holding the picture's bottom: a bottom of 7.4 rounds
            // up to 8 and gives 9, and a bottom of exactly 8 also gives 9.
            return (int)Math.Ceiling(cellRange.Bottom) + 1;
        }

        public int WriteCheckState(CheckState checkState, string text, int row)
        {
            // Checked gives "[x]", indeterminate "[-]" and any other state "[ ]", put before the
            // text in the name column.
            string mark = checkState == CheckState.Checked ? "[x]" : checkState == CheckState.Indeterminate ? "[-]" : "[ ]";
            Cells.SetValue(row, NameColumn, mark + " " + text);
            return row + 1;
        }

        public int WriteGridGroupingControl(GridGroupingControl grid, int row)
        {
            return WriteGridGroupingControl(grid, row, true);
        }

        /// <summary>
        /// Writes the grid's visible columns (a header row, then a row a record). Without units, a header's unit in
        /// brackets is left out.
        /// </summary>
        public int WriteGridGroupingControl(GridGroupingControl grid, int row, bool includeUnits)
        {
            return WriteGridGroupingControl(grid, row, includeUnits, false);
        }

        public int WriteGridGroupingControl(GridGroupingControl grid, int row, Syncfusion.GridHelperClasses.GroupingGridConverter.ConverterOptions options)
        {
            // Only the SelectedRowsOnly flag of the options is used; units are always kept in the
            // headers.
            return WriteGridGroupingControl(grid, row, true, (options & Syncfusion.GridHelperClasses.GroupingGridConverter.ConverterOptions.SelectedRowsOnly) != 0);
        }

        /// <summary>
        /// Writes the grid's visible columns (a header row, then a row a record, or a row a selected record).
        /// </summary>
        private int WriteGridGroupingControl(GridGroupingControl grid, int row, bool includeUnits, bool selectedRowsOnly)
        {
            // Null when every record is written; otherwise the selected row ranges each record's
            // position is tested against below.
            GridRangeInfoList selectedRows = selectedRowsOnly ? grid.TableModel.Selections.GetSelectedRows(true, false) : null;
            GridTableDescriptor descriptor = grid.TableDescriptor;
            // Descriptors are looked up by name in the visible columns' order, and a visible
            // column without a matching descriptor is dropped, so output column i is the i-th
            // remaining one.
            List<GridColumnDescriptor> columns = descriptor.VisibleColumns
                .Select(visible => descriptor.Columns.FirstOrDefault(column => column.Name == visible.Name))
                .Where(column => column != null)
                .ToList();
            for (int i = 0; i < columns.Count; i++)
            {
                string header = columns[i].HeaderText ?? columns[i].Name;
                // The unit is the part from the first " [" on; without units "Area [min]" becomes
                // "Area", while a header starting with " [" (index 0) is kept whole.
                int unitStart = header.IndexOf(" [", StringComparison.Ordinal);
                if (!includeUnits && unitStart > 0)
                {
                    header = header.Substring(0, unitStart);
                }
                Cells.SetValue(row, i, header);
            }
            if (columns.Count > 0)
            {
                // One bold font, copied from the first header cell, covers the header row from
                // column 0 to the last written column; an empty column list skips it.
                Cells.SetFont(new CellRange(0, row, columns.Count - 1, row), new Font(Cells.GetFont(row, 0), FontStyle.Bold));
            }
            row++;
            foreach (Record record in grid.Table.Records)
            {
                if (selectedRows != null)
                {
                    // A record counts as selected when its index among the table's display
                    // elements lies within some selected range's Top to Bottom.
                    int recordRow = grid.Table.DisplayElements.IndexOf(record);
                    if (!selectedRows.Any(range => range.Top <= recordRow && recordRow <= range.Bottom))
                    {
                        continue;
                    }
                }
                for (int i = 0; i < columns.Count; i++)
                {
                    object value = record.GetValue(columns[i].MappingName ?? columns[i].Name);
                    // Values are read by mapping name, falling back to the column name; null
                    // becomes empty text and anything else goes through Convert.ToString.
                    Cells.SetValue(row, i, value == null ? string.Empty : Convert.ToString(value));
                }
                row++;
            }
            // One empty row follows the table: a header at row 3 with two records fills rows 4 and
            // 5 and returns 7.
            return row + 1;
        }

        public int WriteObject(IPrintableObject printableObject, int row)
        {
            return printableObject.WriteTo(this, row);
        }

        public void AutoFitValueColumnWidth()
        {
            // Fits the name, value and unit column widths over every row up to LastRow, which
            // Math.Max keeps at zero or above.
            Renderer.AutoFitColumnWidth(new CellRange(NameColumn, 0, UnitColumn, Math.Max(Renderer.LastRow, 0)));
        }
    }
}
