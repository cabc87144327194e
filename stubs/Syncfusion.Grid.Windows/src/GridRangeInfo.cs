// Stand-in for the cell ranges of the Syncfusion grid (Syncfusion.Grid.Windows: GridRangeInfo and
// GridRangeInfoList): a block of cells, whole rows, whole columns or the whole table, by 1-based
// row and column indexes as the grid counts them (the header row and column are index 0).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridRangeInfoType
    {
        Empty,
        Cells,
        Rows,
        Cols,
        Table,
    }

    public class GridRangeInfo
    {
        private GridRangeInfo(GridRangeInfoType type, int top, int left, int bottom, int right)
        {
            RangeType = type;
            Top = Math.Min(top, bottom);
            Bottom = Math.Max(top, bottom);
            Left = Math.Min(left, right);
            Right = Math.Max(left, right);
        }

        public static GridRangeInfo Empty
        {
            get { return new GridRangeInfo(GridRangeInfoType.Empty, 0, 0, 0, 0); }
        }

        public GridRangeInfoType RangeType { get; private set; }

        public int Top { get; private set; }

        public int Left { get; private set; }

        public int Bottom { get; private set; }

        public int Right { get; private set; }

        public int Height
        {
            get { return Bottom - Top + 1; }
        }

        public int Width
        {
            get { return Right - Left + 1; }
        }

        public bool IsEmpty
        {
            get { return RangeType == GridRangeInfoType.Empty; }
        }

        public bool IsCells
        {
            get { return RangeType == GridRangeInfoType.Cells; }
        }

        public bool IsRows
        {
            get { return RangeType == GridRangeInfoType.Rows; }
        }

        public bool IsCols
        {
            get { return RangeType == GridRangeInfoType.Cols; }
        }

        public bool IsTable
        {
            get { return RangeType == GridRangeInfoType.Table; }
        }

        public static GridRangeInfo Cell(int row, int col)
        {
            return new GridRangeInfo(GridRangeInfoType.Cells, row, col, row, col);
        }

        /// <summary>The range of the cells from (top, left) to (bottom, right), whichever way round they are given.</summary>
        public static GridRangeInfo Auto(int top, int left, int bottom, int right)
        {
            return Cells(Math.Min(top, bottom), Math.Min(left, right), Math.Max(top, bottom), Math.Max(left, right));
        }

        public static GridRangeInfo Cells(int top, int left, int bottom, int right)
        {
            return new GridRangeInfo(GridRangeInfoType.Cells, top, left, bottom, right);
        }

        /// <summary>The block of cells from top, left with the given height and width.</summary>
        public static GridRangeInfo FromTlhw(int top, int left, int height, int width)
        {
            return Cells(top, left, top + height - 1, left + width - 1);
        }

        public static GridRangeInfo Row(int row)
        {
            return Rows(row, row);
        }

        public static GridRangeInfo Rows(int top, int bottom)
        {
            return new GridRangeInfo(GridRangeInfoType.Rows, top, 0, bottom, int.MaxValue);
        }

        public static GridRangeInfo Col(int col)
        {
            return Cols(col, col);
        }

        public static GridRangeInfo Cols(int left, int right)
        {
            return new GridRangeInfo(GridRangeInfoType.Cols, 0, left, int.MaxValue, right);
        }

        public static GridRangeInfo Table()
        {
            return new GridRangeInfo(GridRangeInfoType.Table, 0, 0, int.MaxValue, int.MaxValue);
        }

        public bool Contains(int row, int col)
        {
            return !IsEmpty && row >= Top && row <= Bottom && col >= Left && col <= Right;
        }

        public bool Contains(GridRangeInfo range)
        {
            return !IsEmpty && range != null && !range.IsEmpty
                   && range.Top >= Top && range.Bottom <= Bottom && range.Left >= Left && range.Right <= Right;
        }

        public bool IntersectsWith(GridRangeInfo range)
        {
            return !IsEmpty && range != null && !range.IsEmpty
                   && range.Top <= Bottom && range.Bottom >= Top && range.Left <= Right && range.Right >= Left;
        }

        /// <summary>This range within a grid of the given size: whole rows, columns and the table become cells.</summary>
        public GridRangeInfo ExpandRange(int minRow, int minCol, int maxRow, int maxCol)
        {
            if (IsEmpty)
            {
                return this;
            }
            return Cells(Math.Max(Top, minRow), Math.Max(Left, minCol), Math.Min(Bottom, maxRow), Math.Min(Right, maxCol));
        }

        public override bool Equals(object obj)
        {
            var other = obj as GridRangeInfo;
            return other != null && other.RangeType == RangeType && other.Top == Top && other.Left == Left
                   && other.Bottom == Bottom && other.Right == Right;
        }

        public override int GetHashCode()
        {
            return ((int)RangeType * 397) ^ (Top * 31 + Left) ^ (Bottom * 17 + Right);
        }

        public override string ToString()
        {
            return RangeType + " R" + Top + "C" + Left + ":R" + Bottom + "C" + Right;
        }
    }

    public class GridRangeInfoList : IEnumerable<GridRangeInfo>, IEnumerable
    {
        private readonly List<GridRangeInfo> m_Ranges = new List<GridRangeInfo>();

        public GridRangeInfoList()
        {
        }

        public GridRangeInfoList(IEnumerable<GridRangeInfo> ranges)
        {
            m_Ranges.AddRange(ranges);
        }

        public int Count
        {
            get { return m_Ranges.Count; }
        }

        public GridRangeInfo this[int index]
        {
            get { return m_Ranges[index]; }
        }

        public GridRangeInfo ActiveRange
        {
            get { return m_Ranges.Count > 0 ? m_Ranges[m_Ranges.Count - 1] : GridRangeInfo.Empty; }
        }

        public int Add(GridRangeInfo range)
        {
            m_Ranges.Add(range);
            return m_Ranges.Count - 1;
        }

        public void Remove(GridRangeInfo range)
        {
            m_Ranges.Remove(range);
        }

        public void Clear()
        {
            m_Ranges.Clear();
        }

        public bool Contains(GridRangeInfo range)
        {
            return m_Ranges.Contains(range);
        }

        /// <summary>The ranges of the list of the kind <paramref name="rangeType"/> (whole rows for Rows).</summary>
        public GridRangeInfoList GetRowRanges(GridRangeInfoType rangeType)
        {
            return new GridRangeInfoList(m_Ranges.Where(r => r.RangeType == rangeType));
        }

        public bool AnyRangeContains(GridRangeInfo range)
        {
            return m_Ranges.Exists(r => r.Contains(range));
        }

        public bool AnyRangeIntersects(GridRangeInfo range)
        {
            return m_Ranges.Exists(r => r.IntersectsWith(range));
        }

        public IEnumerator<GridRangeInfo> GetEnumerator()
        {
            return m_Ranges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
