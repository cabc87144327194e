using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Xml;
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Common.Controls
{
    /// <summary>A workbook of the spreadsheet control: its sheets, the current one, how it is kept and printed.</summary>
    public interface IWorkbook
    {
        IEnumerable<ISheet> Sheets { get; }

        int NumberOfSheets { get; }

        ISheet CurrentSheet { get; }

        /// <summary>The index of the current sheet; setting it makes that sheet current.</summary>
        int CurrentSheetIndex { get; set; }

        /// <summary>The sheets selected together (the current one at least).</summary>
        IEnumerable<ISheet> SelectedSheets { get; set; }

        int NumberOfSelectedSheets { get; }

        ISheet GetSheet(int index);

        /// <summary>The sheet of the id, null when there is none.</summary>
        ISheet GetSheet(string id);

        /// <summary>The sheet of the name, null when there is none.</summary>
        ISheet GetSheetByName(string name);

        ISheet InsertSheet(int index);

        bool DeleteSheet(int index);

        /// <summary>A sheet name like the given one that no sheet has yet.</summary>
        string CreateUniqueSheetName(string name);

        string Title { get; set; }

        Mode Mode { get; set; }

        bool ReadOnly { get; set; }

        bool IsVisible { get; set; }

        bool ShowFormulaBar { get; set; }

        bool ShowSelections { get; set; }

        bool AllowDelete { get; set; }

        bool AllowDrop { get; set; }

        bool AllowFillRange { get; set; }

        bool AllowMoveRange { get; set; }

        bool AllowExcelFormulas { get; set; }

        bool AllowWorkbookDesigner { get; set; }

        WorkbookColorTable ColorTable { get; }

        WorkbookPrintEngine PrintEngine { get; }

        bool DrawWatermark { get; set; }

        void SetWatermarkPicture(Image picture, int transparency);

        /// <summary>Replaces the workbook by the one kept in the XML.</summary>
        void ReadFromXml(XmlNode node);

        XmlNode WriteToXml();

        /// <summary>The workbook as text (its XML).</summary>
        string SpreadSheetData { get; set; }

        void ReadFromBlob(byte[] blob);

        /// <summary>The workbook, or only the given sheets of it, as bytes.</summary>
        byte[] WriteToBlob(IEnumerable<ISheet> sheets = null);

        /// <summary>Replaces the workbook by the one kept in the bytes.</summary>
        void Initialize(byte[] blob);

        /// <summary>Spreadsheet formulas keep their values here (the engine evaluates none); report formulas are evaluated by their owners.</summary>
        void RecalculateExcelFormulas();

        event EventHandler<SheetIndexEventArgs> CurrentSheetChanged;

        event EventHandler<SheetIndexEventArgs> SheetRemoved;

        event EventHandler SelectionChanged;

        /// <summary>A cell of the current sheet was clicked with the right button.</summary>
        event EventHandler<RowColumnEventArgs> RightClick;

        bool ShowSheetTabs { get; set; }

        /// <summary>Whether the control shows the format painter's cursor.</summary>
        bool UseFormatPainterCursor { get; set; }
    }

    /// <summary>A sheet of a spreadsheet workbook.</summary>
    public interface ISheet
    {
        /// <summary>The sheet's identifier (it stays when the sheet is renamed).</summary>
        string Id { get; }

        string Name { get; set; }

        int SheetIndex { get; }

        IWorkbook Workbook { get; }

        /// <summary>The cells of the sheet.</summary>
        ICellRenderer CellRenderer { get; }

        IGraphicalObjectRenderer GraphicalObjectRenderer { get; }

        IPageSetup PageSetup { get; }

        ISheetViewOptions ViewOptions { get; }

        /// <summary>The index of the last used column, negative on an empty sheet.</summary>
        int LastColumn { get; }

        /// <summary>The index of the last used row, negative on an empty sheet.</summary>
        int LastRow { get; }

        /// <summary>Whether the sheet's protection is on.</summary>
        bool Protected { get; set; }

        bool ShowFormulas { get; set; }

        int TopRow { get; set; }

        int LeftColumn { get; set; }

        bool TryRenaming(string name, out string errorMessage);

        ICellRangeRenderer CreateRangeRenderer(CellRange range);

        double GetRowHeight(int row);

        double GetColumnWidth(int column);

        double GetDefaultColumnWidth(int column);

        void SetRowHeight(CellRange range, double height);

        void SetColumnWidth(CellRange range, double width, bool defaultWidth);

        void AutoFitRowHeight(CellRange range);

        void AutoFitColumnWidth(CellRange range);

        bool HideRows(int firstRow, int count);

        bool UnhideRows(int firstRow, int count);

        bool HideColumns(int firstColumn, int count);

        bool UnhideColumns(int firstColumn, int count);

        bool IsHiddenRow(int row);

        bool IsHiddenColumn(int column);

        void Clear(ClearOption option);

        void ClearRange(CellRange range, ClearOption option);

        void ClearRange(CellRange range, ClearOption option, bool raiseEvent);

        bool IsCellRangeProtected(CellRange range);

        void GetLastRowIncludingGraphicalObjects(out int lastRow, out int lastColumn);

        /// <summary>Whether the entry is a formula that names another sheet or workbook.</summary>
        bool IsExternalReference(string entry);

        bool HasExternalReferences();

        bool HasExternalReferencesExcludingRange(CellRange range);

        /// <summary>The other sheets of the workbook the sheet's formulas name.</summary>
        IEnumerable<ISheet> GetReferencedSheets();

        /// <summary>Formulas naming other sheets or workbooks are replaced by their values.</summary>
        void ReplaceExternalReferences();

        /// <summary>Spreadsheet formulas are replaced by their values.</summary>
        void ResolveExcelFormulas();

        event EventHandler<RowColumnEventArgs> Click;

        event EventHandler<RowColumnEventArgs> DoubleClick;

        event EventHandler<RowColumnEventArgs> RightClick;

        event EventHandler<RowColumnEventArgs> RightDoubleClick;

        event EventHandler SheetTabDblClick;

        event EventHandler<RangeClearedEventArgs> RangeCleared;

        event EventHandler<RangeFilledEventArgs> RangeFilled;

        event EventHandler<RangeMovedEventArgs> RangeMoved;

        event EventHandler<RowHeightChangedEventArgs> RowHeightChanged;

        event EventHandler<RowsVisibilityChangedEventArgs> RowsVisibilityChanged;

        /// <summary>Copies the selected cells to the clipboard (their texts, tab separated).</summary>
        void Copy();
    }

    /// <summary>
    /// The cells of a sheet, or of a range of it: rows and columns are counted from the renderer's first cell
    /// (<see cref="RendererRowToSheetRow"/>); the properties without a cell work on the selection.
    /// </summary>
    public interface ICellRenderer
    {
        ISheet Sheet { get; }

        CellRange Selection { get; set; }

        /// <summary>Whether the active cell of the selection is protected.</summary>
        bool IsActiveCellProtected { get; }

        int MinimumRow { get; }

        int MaximumRow { get; }

        int MinimumColumn { get; }

        int MaximumColumn { get; }

        int RendererRowToSheetRow(int row);

        int RendererColumnToSheetColumn(int column);

        int SheetRowToRendererRow(int row);

        int SheetColumnToRendererColumn(int column);

        object GetValue(int row, int column);

        string GetText(int row, int column);

        /// <summary>The formula of the cell as it was entered (with '='), empty when it holds none.</summary>
        string GetFormula(int row, int column);

        /// <summary>The formula of the cell as the user reads it, empty when it holds none.</summary>
        string GetFormulaLocalized(int row, int column);

        /// <summary>Sets a value; a string starting with '=' is kept as a formula.</summary>
        void SetValue(int row, int column, object value);

        /// <summary>Sets the cell's formula (with or without the leading '=').</summary>
        void SetFormula(int row, int column, string formula);

        /// <summary>The entry of the cell: its formula, or its value as text.</summary>
        string GetEntry(int row, int column);

        string GetFormat(int row, int column);

        void SetFormat(CellRange range, string format);

        Font GetFont(int row, int column);

        Font GetFont(CellRange range);

        void SetFont(CellRange range, Font font);

        Color GetFontColor(int row, int column);

        void SetFontColor(CellRange range, Color color);

        CellAlignment GetCellAlign(int row, int column);

        void SetCellAlign(CellRange range, CellAlignment alignment);

        CellBackground GetCellBackground(int row, int column);

        void SetCellBackground(CellRange range, CellBackground background);

        CellBorders GetCellBorderFormat(CellRange range, CellBorder borders);

        void SetCellBorderFormat(CellRange range, CellBorderFormat format, CellBorder borders);

        /// <summary>Sets the border of the selection.</summary>
        void SetCellBorderFormat(CellBorderFormat format, CellBorder borders);

        bool GetCellProtection();

        void SetCellProtection(bool locked);

        int GetLastColumnForRow(int row);

        /// <summary>The entry of the active cell (its formula or value as text).</summary>
        string Entry { get; set; }

        bool IsValidEntry(string entry);

        Font Font { get; set; }

        Color FontColor { get; set; }

        Color BackColor { get; set; }

        CellBackground Background { get; set; }

        string NumberFormat { get; set; }

        NumberFormatType NumberFormatType { get; set; }

        bool UseThousandsSeparator { get; set; }

        CellHorizontalAlign HorizontalCellAlign { get; set; }

        CellVerticalAlign VerticalCellAlign { get; set; }

        bool WordWrap { get; set; }

        void IncreaseDecimals();

        void DecreaseDecimals();

        void IncreaseIndent();

        void DecreaseIndent();

        void ClearRange(CellRange range, ClearOption option);

        void CopyRange(CellRange source, CellRange target);

        /// <summary>Moves the cells of the source range to the target (the source is emptied).</summary>
        void MoveRange(CellRange source, CellRange target);

        /// <summary>Sorts the rows of the selection by its first column.</summary>
        void Sort(System.Windows.Forms.SortOrder order);

        void CopyRange(CellRange source, ICellRenderer sourceRenderer, CellRange target);

        void InsertRange(ShiftType shiftType, CellRange range, FixupType fixupType);

        void DeleteRange(ShiftType shiftType, CellRange range);

        /// <summary>Inserts rows after the row, each a copy of it.</summary>
        void InsertAndFillRows(int row, int count, bool copyFormats);

        CellRangeContent SaveCellContents(CellRange range, ContentOption option, bool relative);

        void RestoreCellContents(CellRangeContent content);

        void RestoreCellContents(CellRangeContent content, CellRange target);

        SavedCellText SaveCellText(CellRange range, bool relative);

        void RestoreCellText(SavedCellText text);

        SavedCellFormats SaveCellFormat(CellRange range, bool relative);

        void RestoreCellFormat(SavedCellFormats formats, CellRange target);

        SavedCellAlignments SaveCellAlignment(CellRange range, bool relative);

        void RestoreCellAlignment(SavedCellAlignments alignments, CellRange target);

        CellRangeAttributes SaveCellAttributes(CellRange range, bool relative);

        void RestoreCellAttributes(CellRangeAttributes attributes);

        void RestoreCellAttributes(CellRangeAttributes attributes, CellRange target);

        /// <summary>Shows the range as selected (inverted colors) without selecting it.</summary>
        void SetSelectionStyleCellAttributes(CellRange range);

        void SetMarkers(CellRange range, MarkerType markerType, Color color);

        void ShowRange(CellRange range);

        void ShowActiveCell();

        event EventHandler<EditEventArgs> EndEdit;

        event EventHandler<SheetChangedEventArgs> RowsColumnsChanged;

        event EventHandler<CellRangeEventArgs> NumberFormatChanged;

        /// <summary>Editing of the active cell starts; handlers may refuse it.</summary>
        event EventHandler<EditEventArgs> StartEdit;

        event EventHandler<System.Windows.Forms.MouseEventArgs> MouseUp;
    }

    /// <summary>The cells of a range of a sheet; the range moves and grows with the rows and columns inserted.</summary>
    public interface ICellRangeRenderer : ICellRenderer, IDisposable
    {
        /// <summary>The range in sheet coordinates.</summary>
        CellRange Range { get; set; }
    }

    /// <summary>The graphical objects (pictures, shapes) of a sheet, by their identifiers.</summary>
    public interface IGraphicalObjectRenderer
    {
        ISheet Sheet { get; }

        string CreatePicture(GraphicalObjectCellRange area);

        void UpdatePicture(string id, Image picture, int width, int height);

        /// <summary>Shows the picture at the object's own size.</summary>
        void UpdatePicture(string id, Image picture);

        /// <summary>The area the object covers.</summary>
        GraphicalObjectCellRange GetObjectArea(string id);

        /// <summary>Moves or sizes the object to the area.</summary>
        void SetObjectArea(string id, GraphicalObjectCellRange area);

        /// <summary>Draws the object over the others.</summary>
        void BringToFront(string id);

        /// <summary>Draws the object under the others.</summary>
        void SendToBack(string id);

        Size GetObjectSize(string id);

        void SetObjectName(string name, string id);

        void SetObjectFill(string id, FillFormat fill);

        void SetObjectOutline(string id, LineFormat outline);

        void SetMarkers(string id, MarkerType markerType, Color color);

        /// <summary>Places a shape over the area; returns its identifier.</summary>
        string AddShape(ShapeType shapeType, GraphicalObjectCellRange area);

        /// <summary>Takes an object pasted onto the sheet under a new identifier; returns it.</summary>
        string RegisterObjectAfterPasteOperation(string id);

        void SelectObject(string id);

        IList<string> GetAllObjects();

        void RemoveObject(string id, bool raiseEvent);

        event EventHandler<ObjectSelectionChangedEventArgs> ObjectSelectionChanged;

        event EventHandler<ObjectRemovedEventArgs> ObjectRemoved;

        event EventHandler<ObjectResizedEventArgs> ObjectMouseUp;

        event EventHandler<ObjectClickEventArgs> ObjectDoubleClicked;
    }

    /// <summary>Where the pages of a sheet break: each break is the row (column) that starts a page.</summary>
    public interface IPaginationInfo
    {
        IList<CellRange> RowPageBreaks { get; }

        IList<CellRange> ColumnPageBreaks { get; }
    }

    /// <summary>The page breaks and print titles of a sheet, changed with its rows and columns.</summary>
    public interface IPageSetupSheetAdapter
    {
        /// <summary>Breaks the page before the row and column of the cell (not before row or column 0).</summary>
        void AddPageBreak(CellRange cell);

        void AddRowPageBreak(int row);

        void AddColumnPageBreak(int column);

        void RemovePageBreak(CellRange cell);

        void RemoveRowPageBreak(int row);

        void RemoveColumnPageBreak(int column);

        void RemoveAllPageBreaks();

        /// <summary>Moves the row breaks from the row on by the number of rows (negative: up; breaks in removed rows go).</summary>
        void MoveRowPageBreaks(int topRow, int numberOfRowsToMove);

        void MoveColumnPageBreaks(int leftCol, int numberofColumnsToMove);

        void MovePrintTitles(int topRow, int numberOfRowsToMove);
    }

    /// <summary>The print settings of a sheet (margins in inches). Every property can be set (see <see cref="Update"/>).</summary>
    public interface IPageSetup : IPaginationInfo, IPageSetupSheetAdapter
    {
        double LeftMargin { get; set; }

        double RightMargin { get; set; }

        double TopMargin { get; set; }

        double BottomMargin { get; set; }

        double HeaderMargin { get; set; }

        double FooterMargin { get; set; }

        string LeftHeader { get; set; }

        string CenterHeader { get; set; }

        string RightHeader { get; set; }

        string LeftFooter { get; set; }

        string CenterFooter { get; set; }

        string RightFooter { get; set; }

        bool CenterHorizontally { get; set; }

        bool CenterVertically { get; set; }

        PageOrientation Orientation { get; set; }

        bool FitToPages { get; set; }

        int FitToPagesWide { get; set; }

        int FitToPagesTall { get; set; }

        int ScaleFactor { get; set; }

        PageOrder PageOrder { get; set; }

        bool PrintGridlines { get; set; }

        bool PrintRowHeadings { get; set; }

        bool PrintColumnHeadings { get; set; }

        bool PrintBlackAndWhite { get; set; }

        /// <summary>The printed area, null for the used cells.</summary>
        CellRange PrintArea { get; set; }

        /// <summary>The rows and columns repeated on each page, null for none.</summary>
        CellRange PrintTitles { get; set; }

        bool ShowPageBreaks { get; set; }

        /// <summary>The page settings of the workbook's printer with this sheet's orientation and margins.</summary>
        PageSettings ReadPageSettings();

        /// <summary>Writes the sheet's orientation into the printer's page settings.</summary>
        void WriteDevMode();

        /// <summary>Takes all settings of the other page setup.</summary>
        void Update(IPageSetup pageSetup);
    }

    /// <summary>The dialogs of the spreadsheet control that act on the current sheet.</summary>
    public interface ISheetDialogs
    {
        bool ShowCellFormatDialog(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage);

        bool ShowObjectFormatDialog(FormatObjectDialogPages pages, FormatObjectDialogPages selectPage);

        void ShowFindDialog();

        void ShowReplaceDialog();
    }

    /// <summary>The palette of the workbook's colors.</summary>
    public class WorkbookColorTable
    {
        private readonly Color[] m_Palette;

        public WorkbookColorTable(IEnumerable<Color> palette)
        {
            m_Palette = new List<Color>(palette).ToArray();
        }

        public Color[] Palette
        {
            get { return (Color[])m_Palette.Clone(); }
        }
    }
}

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>How a sheet is shown.</summary>
    public interface ISheetViewOptions
    {
        bool DisplayColumnHeadings { get; set; }

        bool DisplayRowHeadings { get; set; }

        bool DisplayGridlines { get; set; }

        int ViewScale { get; set; }

        int FixedRows { get; set; }

        int FixedColumns { get; set; }
    }

    /// <summary>An object that changes the workbook while it is written and takes the change back afterwards.</summary>
    public interface IRequiresSpreadsheetSerializationPreparation
    {
        void PrepareForSerialization();

        void UndoPrepareForSerialization();
    }
}
