// Stand-in for the Formula One spreadsheet engine (third-party COM control): a sheet of cells with row and
// column sizes, hidden rows and columns, protection, print settings and graphical objects.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FormulaOneLib
{
    /// <summary>The print settings of a sheet. Margins are in inches; header and footer are "&amp;L..&amp;C..&amp;R.." texts.</summary>
    public sealed class F1PageSetup
    {
        public double LeftMargin = 0.75, RightMargin = 0.75, TopMargin = 1, BottomMargin = 1, HeaderMargin = 0.5, FooterMargin = 0.5;
        public string Header = string.Empty, Footer = string.Empty;
        public bool CenterHorizontally, CenterVertically, Landscape, FitToPages;
        public int FitToPagesWide = 1, FitToPagesTall = 1, ScaleFactor = 100;
        public bool PrintGridlines, PrintRowHeadings, PrintColumnHeadings, PrintBlackAndWhite, DownThenOver;
        /// <summary>The print area in A1 notation ("A1:F40"), empty for the used range.</summary>
        public string PrintArea = string.Empty;
        /// <summary>Rows and columns repeated on each page ("$1:$2"), empty for none.</summary>
        public string PrintTitles = string.Empty;
        public bool ShowPageBreaks;
        public readonly SortedSet<int> RowPageBreaks = new SortedSet<int>();
        public readonly SortedSet<int> ColumnPageBreaks = new SortedSet<int>();

        public F1PageSetup Clone()
        {
            var clone = (F1PageSetup)MemberwiseClone();
            typeof(F1PageSetup).GetField("RowPageBreaks").SetValue(clone, new SortedSet<int>(RowPageBreaks));
            typeof(F1PageSetup).GetField("ColumnPageBreaks").SetValue(clone, new SortedSet<int>(ColumnPageBreaks));
            return clone;
        }
    }

    public enum F1ObjectKind { Picture, Rectangle, Line, Chart }

    /// <summary>A graphical object lying over the cells; its position is in columns and rows (fractions reach into a cell).</summary>
    public sealed class F1Object
    {
        public string Id = Guid.NewGuid().ToString("N");
        public string Name = string.Empty;
        public F1ObjectKind Kind;
        public double Left, Top, Right, Bottom;
        public Image Picture;
        public int FillPattern;
        public Color FillForeColor = Color.White, FillBackColor = Color.White;
        public int LineStyle = 1;
        public Color LineColor = Color.Black;
        public double LineWeight;
        public bool Locked = true;

        public F1Object Clone()
        {
            var clone = (F1Object)MemberwiseClone();
            clone.Picture = Picture == null ? null : (Image)Picture.Clone();
            return clone;
        }
    }

    public sealed class F1Sheet
    {
        public const int MaxRow = 65535;
        public const int MaxColumn = 255;
        /// <summary>Row heights and column widths are in points and in characters of the standard font.</summary>
        public const double StandardRowHeight = 12.75;
        public const double StandardColumnWidth = 8.43;

        private readonly SortedDictionary<long, F1Cell> m_Cells = new SortedDictionary<long, F1Cell>();

        public F1Sheet(string name)
        {
            Name = name;
            Id = Guid.NewGuid().ToString();
            PageSetup = new F1PageSetup();
            RowHeights = new Dictionary<int, double>();
            ColumnWidths = new Dictionary<int, double>();
            HiddenRows = new HashSet<int>();
            HiddenColumns = new HashSet<int>();
            Objects = new List<F1Object>();
            ViewScale = 100;
            ShowGridlines = true;
            ShowRowHeadings = true;
            ShowColumnHeadings = true;
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public bool Protected { get; set; }

        public bool ShowFormulas { get; set; }

        public bool ShowGridlines { get; set; }

        public bool ShowRowHeadings { get; set; }

        public bool ShowColumnHeadings { get; set; }

        public int ViewScale { get; set; }

        public int FixedRows { get; set; }

        public int FixedColumns { get; set; }

        public int TopRow { get; set; }

        public int LeftColumn { get; set; }

        public double DefaultColumnWidth = StandardColumnWidth;

        public F1PageSetup PageSetup { get; set; }

        public Dictionary<int, double> RowHeights { get; private set; }

        public Dictionary<int, double> ColumnWidths { get; private set; }

        public HashSet<int> HiddenRows { get; private set; }

        public HashSet<int> HiddenColumns { get; private set; }

        public List<F1Object> Objects { get; private set; }

        private static long Key(int row, int column)
        {
            return ((long)row << 16) | (uint)column;
        }

        private static int RowOf(long key)
        {
            return (int)(key >> 16);
        }

        private static int ColumnOf(long key)
        {
            return (int)(key & 0xFFFF);
        }

        /// <summary>The cell at the row and column, or null when it was never written.</summary>
        public F1Cell Peek(int row, int column)
        {
            F1Cell cell;
            m_Cells.TryGetValue(Key(row, column), out cell);
            return cell;
        }

        /// <summary>The cell at the row and column, made when missing.</summary>
        public F1Cell Cell(int row, int column)
        {
            if (row < 0 || column < 0 || row > MaxRow || column > MaxColumn)
                throw new ArgumentOutOfRangeException(row < 0 || row > MaxRow ? "row" : "column");
            long key = Key(row, column);
            F1Cell cell;
            if (!m_Cells.TryGetValue(key, out cell))
                m_Cells[key] = cell = new F1Cell();
            return cell;
        }

        public void Put(int row, int column, F1Cell cell)
        {
            if (cell == null || cell.IsEmpty)
                m_Cells.Remove(Key(row, column));
            else
                m_Cells[Key(row, column)] = cell;
        }

        /// <summary>The written cells (row, column, cell), row by row.</summary>
        public IEnumerable<Tuple<int, int, F1Cell>> Cells
        {
            get { return m_Cells.Select(kv => Tuple.Create(RowOf(kv.Key), ColumnOf(kv.Key), kv.Value)).ToList(); }
        }

        /// <summary>The last row holding a value or formula, -1 on an empty sheet.</summary>
        public int LastRow
        {
            get { return m_Cells.Where(kv => kv.Value.Value != null || kv.Value.Formula != null).Select(kv => RowOf(kv.Key)).DefaultIfEmpty(-1).Max(); }
        }

        /// <summary>The last column holding a value or formula, -1 on an empty sheet.</summary>
        public int LastColumn
        {
            get { return m_Cells.Where(kv => kv.Value.Value != null || kv.Value.Formula != null).Select(kv => ColumnOf(kv.Key)).DefaultIfEmpty(-1).Max(); }
        }

        public double RowHeight(int row)
        {
            double height;
            return RowHeights.TryGetValue(row, out height) ? height : StandardRowHeight;
        }

        public double ColumnWidth(int column)
        {
            double width;
            return ColumnWidths.TryGetValue(column, out width) ? width : DefaultColumnWidth;
        }

        /// <summary>Shifts the cells of the rectangle and all below it (rows) or right of it (columns) by count.</summary>
        public void Shift(int left, int top, int right, int bottom, int count, bool rows)
        {
            var moved = m_Cells.Where(kv => rows
                    ? ColumnOf(kv.Key) >= left && ColumnOf(kv.Key) <= right && RowOf(kv.Key) >= top
                    : RowOf(kv.Key) >= top && RowOf(kv.Key) <= bottom && ColumnOf(kv.Key) >= left)
                .ToList();
            foreach (var kv in moved)
                m_Cells.Remove(kv.Key);
            foreach (var kv in moved)
            {
                int row = RowOf(kv.Key) + (rows ? count : 0);
                int column = ColumnOf(kv.Key) + (rows ? 0 : count);
                // cells shifted onto the deleted rectangle are gone
                if (count < 0 && (rows ? RowOf(kv.Key) <= bottom : ColumnOf(kv.Key) <= right))
                    continue;
                if (row >= 0 && row <= MaxRow && column >= 0 && column <= MaxColumn)
                    m_Cells[Key(row, column)] = kv.Value;
            }
            bool entire = rows ? left <= 0 && right >= MaxColumn : top <= 0 && bottom >= MaxRow;
            if (entire)
            {
                ShiftIndexes(rows ? RowHeights : ColumnWidths, rows ? top : left, rows ? bottom : right, count);
                ShiftSet(rows ? HiddenRows : HiddenColumns, rows ? top : left, rows ? bottom : right, count);
                foreach (F1Object obj in Objects)
                {
                    if (rows && obj.Top >= top)
                    {
                        obj.Top += count;
                        obj.Bottom += count;
                    }
                    else if (!rows && obj.Left >= left)
                    {
                        obj.Left += count;
                        obj.Right += count;
                    }
                }
            }
        }

        private static void ShiftIndexes(Dictionary<int, double> sizes, int first, int last, int count)
        {
            var moved = sizes.Where(kv => kv.Key >= first).ToList();
            foreach (var kv in moved)
                sizes.Remove(kv.Key);
            foreach (var kv in moved)
            {
                if (count < 0 && kv.Key <= last)
                    continue;
                sizes[kv.Key + count] = kv.Value;
            }
        }

        private static void ShiftSet(HashSet<int> set, int first, int last, int count)
        {
            var moved = set.Where(i => i >= first).ToList();
            foreach (int i in moved)
                set.Remove(i);
            foreach (int i in moved)
            {
                if (count < 0 && i <= last)
                    continue;
                set.Add(i + count);
            }
        }

        public F1Sheet Clone(string name)
        {
            var clone = new F1Sheet(name)
            {
                Protected = Protected,
                ShowFormulas = ShowFormulas,
                ShowGridlines = ShowGridlines,
                ShowRowHeadings = ShowRowHeadings,
                ShowColumnHeadings = ShowColumnHeadings,
                ViewScale = ViewScale,
                FixedRows = FixedRows,
                FixedColumns = FixedColumns,
                DefaultColumnWidth = DefaultColumnWidth,
                PageSetup = PageSetup.Clone()
            };
            foreach (var kv in m_Cells)
                clone.m_Cells[kv.Key] = kv.Value.Clone();
            foreach (var kv in RowHeights)
                clone.RowHeights[kv.Key] = kv.Value;
            foreach (var kv in ColumnWidths)
                clone.ColumnWidths[kv.Key] = kv.Value;
            clone.HiddenRows.UnionWith(HiddenRows);
            clone.HiddenColumns.UnionWith(HiddenColumns);
            clone.Objects.AddRange(Objects.Select(o => o.Clone()));
            return clone;
        }
    }
}
