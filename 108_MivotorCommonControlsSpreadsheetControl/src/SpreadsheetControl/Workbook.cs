/*
 * Wraps one engine book for a spreadsheet control and keeps a list of Sheet wrappers whose
 * positions match the engine's sheet indexes, so the engine's ActiveSheet indexes that list
 * directly. Attach swaps in a whole new book and rebuilds the wrappers; the constructor, the XML
 * reads and the blob reads all go through it. Inserting and deleting sheets changes the wrapper
 * list and the engine together and moves ActiveSheet so it stays on the same sheet. Changes raise
 * events, which the suppression helpers can hold back, and repaint the owning control through
 * Invalidate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml;
using FormulaOneLib;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>The workbook of a <see cref="FormulaOneSpreadsheet"/>: the wrapper over the engine's book.</summary>
    internal sealed class Workbook : IWorkbook, IDisposable
    {
        /// <summary>
        /// The sixteen colours the colour table is built from; the array is static, so every
        /// workbook shares it.
        /// </summary>
        private static readonly Color[] s_Palette =
        {
            Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Magenta, Color.Cyan,
            Color.Maroon, Color.Green, Color.Navy, Color.Olive, Color.Purple, Color.Teal, Color.Silver, Color.Gray,
        };

        /// <summary>
        /// Invariant: entry i wraps engine sheet i, so every insert or delete must change this list
        /// and the engine at the same index.
        /// </summary>
        private readonly List<Sheet> m_Sheets = new List<Sheet>();
        /// <summary>
        /// Sheets selected besides the current one. The list is cleared whenever the current sheet
        /// or the book changes, and it can still hold deleted sheets, which the SelectedSheets
        /// getter filters out.
        /// </summary>
        private readonly List<Sheet> m_SelectedSheets = new List<Sheet>();
        private readonly WorkbookColorTable m_ColorTable = new WorkbookColorTable(s_Palette);
        /// <summary>
        /// Set by Attach in the constructor, so it is never null afterwards.
        /// </summary>
        private F1Book m_Book;
        /// <summary>
        /// Created on first use by PrintEngine.
        /// </summary>
        private WorkbookPrintEngine m_PrintEngine;

        /// <summary>
        /// Control is set before Attach, because Attach ends in Invalidate, which repaints Control.
        /// Because m_Book is still null at this point, Attach raises no CurrentSheetChanged.
        /// </summary>
        public Workbook(FormulaOneSpreadsheet control)
        {
            Control = control;
            ShowSelections = true;
            IsVisible = true;
            AllowDelete = AllowDrop = AllowFillRange = AllowMoveRange = true;
            Attach(new F1Book());
        }

        internal FormulaOneSpreadsheet Control { get; private set; }

        internal F1Book Book
        {
            get { return m_Book; }
        }

        internal IList<Sheet> SheetList
        {
            get { return m_Sheets; }
        }

        /// <summary>
        /// Replaces the engine book and rebuilds everything derived from it. The new book's sheets
        /// get fresh wrappers, so Sheet objects taken from the old book no longer match anything in
        /// m_Sheets.
        /// </summary>
        private void Attach(F1Book book)
        {
            // -1 means there was no book before, which is true only during construction.
            int previous = m_Book == null ? -1 : m_Book.ActiveSheet;
            m_Book = book;
            m_Sheets.Clear();
            // Wrappers are made in engine order, which keeps the index invariant of m_Sheets.
            m_Sheets.AddRange(book.Sheets.Select(s => new Sheet(this, s)));
            m_SelectedSheets.Clear();
            // Reports the old book's active index as the previous one, even when the new book's
            // active index is the same number.
            if (previous != -1)
                OnCurrentSheetChanged(previous);
            Invalidate();
        }

        /// <summary>
        /// Does nothing while the workbook has no control, so the model can be used without any
        /// repainting.
        /// </summary>
        internal void Invalidate()
        {
            if (Control != null)
                Control.Invalidate();
        }

        public IEnumerable<ISheet> Sheets
        {
            // Returns a copy, so callers can insert or delete sheets while they enumerate it.
            get { return m_Sheets.ToList(); }
        }

        public int NumberOfSheets
        {
            get { return m_Sheets.Count; }
        }

        public ISheet CurrentSheet
        {
            // Null for an empty book. Otherwise the engine's active index must lie inside the
            // wrapper list.
            get { return m_Sheets.Count == 0 ? null : m_Sheets[m_Book.ActiveSheet]; }
        }

        public int CurrentSheetIndex
        {
            get { return m_Book.ActiveSheet; }
            set
            {
                // Out-of-range values throw. Setting the current index again returns early without
                // an event or a repaint.
                if (value < 0 || value >= m_Sheets.Count)
                    throw new ArgumentOutOfRangeException("value");
                if (value == m_Book.ActiveSheet)
                    return;
                int previous = m_Book.ActiveSheet;
                m_Book.ActiveSheet = value;
                // Order matters: the extra selection is dropped first, then the event carries the
                // old index, then the control repaints.
                m_SelectedSheets.Clear();
                OnCurrentSheetChanged(previous);
                Invalidate();
            }
        }

        /// <summary>
        /// The handler is copied before the null check, and the event is skipped while
        /// SuppressCurrentSheetChange.IsSuppressed reports true for this workbook.
        /// </summary>
        private void OnCurrentSheetChanged(int previous)
        {
            EventHandler<SheetIndexEventArgs> handler = CurrentSheetChanged;
            if (handler != null && !SuppressCurrentSheetChange.IsSuppressed(this))
                handler(this, new SheetIndexEventArgs(previous));
        }

        /// <summary>
        /// Raised by code outside this file. It is skipped while
        /// SuppressCurrentCellChange.IsSuppressed reports true.
        /// </summary>
        internal void OnSelectionChanged()
        {
            EventHandler handler = SelectionChanged;
            if (handler != null && !SuppressCurrentCellChange.IsSuppressed(this))
                handler(this, EventArgs.Empty);
        }

        public IEnumerable<ISheet> SelectedSheets
        {
            get
            {
                // Drops sheets no longer in the book and always adds the current sheet, then sorts
                // by SheetIndex. Example: sheets A, B, C with B current and stored {C, a deleted
                // X} gives [C], then [B, C], then sorted [B, C].
                var selected = m_SelectedSheets.Where(m_Sheets.Contains).ToList();
                if (CurrentSheet != null && !selected.Contains((Sheet)CurrentSheet))
                    selected.Insert(0, (Sheet)CurrentSheet);
                return selected.OrderBy(s => s.SheetIndex).ToList();
            }
            set
            {
                m_SelectedSheets.Clear();
                if (value != null)
                    m_SelectedSheets.AddRange(value.OfType<Sheet>().Where(m_Sheets.Contains).Distinct());
                Invalidate();
            }
        }

        public int NumberOfSelectedSheets
        {
            // Counts the current sheet too, so the count is at least 1 whenever the book has a
            // sheet.
            get { return SelectedSheets.Count(); }
        }

        public ISheet GetSheet(int index)
        {
            // An out-of-range index gives null here, while DeleteSheet and CurrentSheetIndex throw
            // on the same input.
            return index >= 0 && index < m_Sheets.Count ? m_Sheets[index] : null;
        }

        public ISheet GetSheet(string id)
        {
            // Exact, case-sensitive id match; the first match wins.
            return m_Sheets.FirstOrDefault(sheet => sheet.Id == id);
        }

        public ISheet GetSheetByName(string name)
        {
            // Names match case-insensitively, so "sheet1" finds "Sheet1"; the first match wins.
            return m_Sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public ISheet InsertSheet(int index)
        {
            // Clamps the index into 0..Count. With 4 sheets, -3 becomes 0 and 10 becomes 4, which
            // appends the sheet.
            index = Math.Max(0, Math.Min(index, m_Sheets.Count));
            F1Sheet inserted = m_Book.InsertSheet(index);
            var sheet = new Sheet(this, inserted);
            m_Sheets.Insert(index, sheet);
            // Keeps the same sheet active. With active 2 and an insert at 1, the old active sheet
            // moves to 3. Into an empty book the only sheet is at 0 and the index stays 0. No
            // CurrentSheetChanged is raised.
            if (index <= m_Book.ActiveSheet && m_Sheets.Count > 1)
                m_Book.ActiveSheet++;
            Invalidate();
            return sheet;
        }

        /// <summary>Deletes the sheet at the index; true when it was deleted.</summary>
        public bool DeleteSheet(int index)
        {
            // Out-of-range input throws; every other path returns true.
            if (index < 0 || index >= m_Sheets.Count)
                throw new ArgumentOutOfRangeException("index");
            int previous = m_Book.ActiveSheet;
            m_Sheets.RemoveAt(index);
            m_Book.DeleteSheet(index);
            // A deletion before the active sheet shifts it down: with active 3 and index 1
            // deleted, active becomes 2. The second test reads the engine's index after the
            // engine's own delete.
            if (index < previous && m_Book.ActiveSheet > 0)
                m_Book.ActiveSheet = previous - 1;
            // SheetRemoved always fires with the deleted index. CurrentSheetChanged fires only
            // when the deleted sheet was the current one, with that index as the previous one.
            EventHandler<SheetIndexEventArgs> removed = SheetRemoved;
            if (removed != null)
                removed(this, new SheetIndexEventArgs(index));
            if (index == previous)
                OnCurrentSheetChanged(previous);
            Invalidate();
            return true;
        }

        public string CreateUniqueSheetName(string name)
        {
            // Null or empty input falls back to "Sheet". A free name is returned as is; otherwise
            // " (2)", " (3)" and so on are tried, matched case-insensitively through
            // GetSheetByName.
            string baseName = string.IsNullOrEmpty(name) ? "Sheet" : name;
            if (GetSheetByName(baseName) == null)
                return baseName;
            for (int n = 2; ; n++)
            {
                string candidate = baseName + " (" + n + ")";
                // Trims the base by the overflow but keeps at least one character. If
                // MaxNameLength were 10, "Revenue Q1 (2)" is 14 long, so the base loses 4
                // characters and "Revenu (2)" results.
                if (candidate.Length > Sheet.MaxNameLength)
                    candidate = baseName.Substring(0, Math.Max(1, baseName.Length - (candidate.Length - Sheet.MaxNameLength))) + " (" + n + ")";
                if (GetSheetByName(candidate) == null)
                    return candidate;
            }
        }

        public string Title
        {
            get { return m_Book.Title; }
            // Null is stored as an empty title.
            set { m_Book.Title = value ?? string.Empty; }
        }

        public Mode Mode { get; set; }

        public bool ReadOnly { get; set; }

        public bool IsVisible
        {
            get { return m_IsVisible; }
            set
            {
                // Every set repaints, even when the value is unchanged.
                m_IsVisible = value;
                Invalidate();
            }
        }

        private bool m_IsVisible;

        public bool ShowFormulaBar { get; set; }

        public bool ShowSelections { get; set; }

        public bool AllowDelete { get; set; }

        public bool AllowDrop { get; set; }

        public bool AllowFillRange { get; set; }

        public bool AllowMoveRange { get; set; }

        public bool AllowExcelFormulas { get; set; }

        public bool AllowWorkbookDesigner { get; set; }

        public WorkbookColorTable ColorTable
        {
            get { return m_ColorTable; }
        }

        public WorkbookPrintEngine PrintEngine
        {
            // The print engine is made on the first read and kept for later reads.
            get { return m_PrintEngine ?? (m_PrintEngine = new WorkbookPrintEngine(this)); }
        }

        public bool DrawWatermark
        {
            get { return m_Book.DrawWatermark; }
            set
            {
                m_Book.DrawWatermark = value;
                Invalidate();
            }
        }

        public void SetWatermarkPicture(Image picture, int transparency)
        {
            // Stores a clone, so the caller keeps and may dispose its own image; Dispose later
            // disposes the clone. Null clears the picture. The transparency is kept only here, and
            // nothing is repainted.
            m_Book.Watermark = picture == null ? null : (Image)picture.Clone();
            WatermarkTransparency = transparency;
        }

        internal int WatermarkTransparency { get; private set; }

        /// <summary>
        /// The new book is read completely before Attach, so a read that throws leaves the current
        /// book and its wrappers in place.
        /// </summary>
        public void ReadFromXml(XmlNode node)
        {
            var book = new F1Book();
            book.ReadXml(node);
            Attach(book);
        }

        public XmlNode WriteToXml()
        {
            var document = new XmlDocument();
            // The engine's element becomes the root of a new document, and that root is returned.
            document.AppendChild(m_Book.WriteXml(document, null));
            return document.DocumentElement;
        }

        public string SpreadSheetData
        {
            // The getter serializes the whole book. The setter parses first, so malformed XML
            // throws in LoadXml before the book is touched.
            get { return WriteToXml().OuterXml; }
            set
            {
                var document = new XmlDocument();
                document.LoadXml(value);
                ReadFromXml(document.DocumentElement);
            }
        }

        public void ReadFromBlob(byte[] blob)
        {
            var book = new F1Book();
            // As with XML, the engine reads the bytes before the current book is replaced.
            book.ReadBytes(blob);
            Attach(book);
        }

        public byte[] WriteToBlob(IEnumerable<ISheet> sheets = null)
        {
            // Null is passed straight to the engine. Otherwise only this library's Sheet objects
            // are kept, as their engine sheets.
            return m_Book.WriteBytes(sheets == null ? null : sheets.OfType<Sheet>().Select(s => s.Engine));
        }

        public void Initialize(byte[] blob)
        {
            ReadFromBlob(blob);
        }

        public void RecalculateExcelFormulas()
        {
            Invalidate();
        }

        public event EventHandler<SheetIndexEventArgs> CurrentSheetChanged;

        public event EventHandler<SheetIndexEventArgs> SheetRemoved;

        public event EventHandler SelectionChanged;

        public event EventHandler<RowColumnEventArgs> RightClick;

        /// <summary>
        /// Unlike the other events, right-clicks are never suppressed.
        /// </summary>
        internal void OnRightClick(int row, int column)
        {
            EventHandler<RowColumnEventArgs> handler = RightClick;
            if (handler != null)
                handler(this, new RowColumnEventArgs(row, column));
        }

        public bool ShowSheetTabs { get; set; }

        public bool UseFormatPainterCursor
        {
            get { return m_UseFormatPainterCursor; }
            set
            {
                m_UseFormatPainterCursor = value;
                // Without a control the flag is only stored.
                if (Control != null)
                    Control.Cursor = value ? System.Windows.Forms.Cursors.Cross : System.Windows.Forms.Cursors.Default;
            }
        }

        private bool m_UseFormatPainterCursor;

        /// <summary>Disposes what the workbook holds: the book's watermark picture and the control it was made for (a
        /// renderer made without a window, as the batch report engine makes one, is held by nothing else).</summary>
        public void Dispose()
        {
            if (m_Book.Watermark != null)
                m_Book.Watermark.Dispose();
            if (Control != null)
                Control.Dispose();
        }
    }
}
