using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A workbook of the spreadsheet control: its sheets and which of them is current.
    /// </summary>
    public interface IWorkbook
    {
        IEnumerable<ISheet> Sheets { get; }

        ISheet CurrentSheet { get; }

        /// <summary>The index of the current sheet; setting it makes that sheet current.</summary>
        int CurrentSheetIndex { get; set; }
    }

    /// <summary>
    /// A sheet of a spreadsheet workbook.
    /// </summary>
    public interface ISheet
    {
        /// <summary>The sheet's identifier (it stays when the sheet is renamed).</summary>
        string Id { get; }

        string Name { get; }

        int SheetIndex { get; }

        IWorkbook Workbook { get; }

        /// <summary>The cells of the sheet.</summary>
        ICellRenderer CellRenderer { get; }

        /// <summary>The index of the last used column, negative on an empty sheet.</summary>
        int LastColumn { get; }

        /// <summary>The index of the last used row, negative on an empty sheet.</summary>
        int LastRow { get; }

        /// <summary>Whether the sheet's protection is on.</summary>
        bool Protected { get; }
    }

    /// <summary>
    /// The cells of a sheet: their texts and formulas, the selection.
    /// </summary>
    public interface ICellRenderer
    {
        ISheet Sheet { get; }

        /// <summary>The formula of the cell as the user reads it (local separators), empty when it holds none.</summary>
        string GetFormulaLocalized(int row, int column);

        /// <summary>The text the cell shows.</summary>
        string GetText(int row, int column);

        CellRange Selection { get; set; }

        /// <summary>Whether the active cell of the selection is protected.</summary>
        bool IsActiveCellProtected { get; }
    }

    /// <summary>
    /// A rectangle of cells, from its left column and top row to its right column and bottom row (zero-based).
    /// </summary>
    public class CellRange : IEquatable<CellRange>
    {
        /// <summary>The single cell at the column and row.</summary>
        public CellRange(int column, int row)
            : this(column, row, column, row)
        {
        }

        public CellRange(int left, int top, int right, int bottom)
        {
            Left = Math.Min(left, right);
            Right = Math.Max(left, right);
            Top = Math.Min(top, bottom);
            Bottom = Math.Max(top, bottom);
        }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        /// <summary>The range in A1 notation ("B3", or "B3:D7" for more than one cell).</summary>
        public string Adress
        {
            get
            {
                string first = ColumnName(Left) + (Top + 1).ToString(CultureInfo.InvariantCulture);
                if (Left == Right && Top == Bottom)
                    return first;
                return first + ":" + ColumnName(Right) + (Bottom + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The rectangular blocks the range is made of.</summary>
        public IList<CellRange> ConvertToList()
        {
            return new List<CellRange> { this };
        }

        private static string ColumnName(int column)
        {
            var name = new StringBuilder();
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
                name.Insert(0, (char)('A' + (n - 1) % 26));
            return name.ToString();
        }

        public bool Equals(CellRange other)
        {
            return other != null && Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CellRange);
        }

        public override int GetHashCode()
        {
            return ((Left * 397 ^ Top) * 397 ^ Right) * 397 ^ Bottom;
        }

        public override string ToString()
        {
            return Adress;
        }
    }

    /// <summary>
    /// The area a graphical object covers on a sheet, in columns and rows (fractions reach into a cell).
    /// </summary>
    public class GraphicalObjectCellRange
    {
        public GraphicalObjectCellRange(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; private set; }

        public double Top { get; private set; }

        public double Right { get; private set; }

        public double Bottom { get; private set; }
    }
}
