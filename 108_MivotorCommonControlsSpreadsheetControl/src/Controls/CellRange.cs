using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Common.Serialization;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A rectangle of cells, from its left column and top row to its right column and bottom row (zero-based), or a
    /// selection of several such rectangles (its sub-ranges; the bounds are then those of all of them).
    /// </summary>
    public class CellRange : IEquatable<CellRange>, ICmSerializable
    {
        private CellRange[] m_SubRanges;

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
            m_SubRanges = new CellRange[0];
        }

        /// <summary>The range of an address in A1 notation ("B3", "$B$3:$D$7", several separated by commas).</summary>
        public CellRange(string address)
            : this(ParseOrThrow(address).ConvertToList())
        {
        }

        private static CellRange ParseOrThrow(string address)
        {
            CellRange range = Parse(address);
            if (range == null)
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is no cell address.", address));
            return range;
        }

        /// <summary>A copy of the range.</summary>
        public CellRange(CellRange range)
            : this(range.ConvertToList())
        {
        }

        /// <summary>A selection of several rectangles; one rectangle makes a plain range.</summary>
        public CellRange(IEnumerable<CellRange> ranges)
        {
            CellRange[] parts = (ranges ?? Enumerable.Empty<CellRange>()).Where(r => r != null).SelectMany(r => r.ConvertToList()).ToArray();
            if (parts.Length == 0)
                throw new ArgumentException("A cell range needs at least one rectangle.", "ranges");
            Left = parts.Min(r => r.Left);
            Top = parts.Min(r => r.Top);
            Right = parts.Max(r => r.Right);
            Bottom = parts.Max(r => r.Bottom);
            m_SubRanges = parts.Length > 1 ? parts : new CellRange[0];
        }

        /// <summary>Reads the range from its address (A1 notation).</summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            string address;
            source.ReadString("Address", out address, true);
            Update(ParseOrThrow(address));
        }

        /// <summary>Writes the range as its address (A1 notation).</summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Address", Adress);
        }

        /// <summary>Makes this range cover what the other covers (its holders see the change).</summary>
        public void Update(CellRange range)
        {
            if (range == null)
                throw new ArgumentNullException("range");
            Left = range.Left;
            Top = range.Top;
            Right = range.Right;
            Bottom = range.Bottom;
            m_SubRanges = range.m_SubRanges;
        }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width
        {
            get { return Right - Left + 1; }
        }

        public int Height
        {
            get { return Bottom - Top + 1; }
        }

        /// <summary>The number of rectangles of a selection of several; 0 for a plain range.</summary>
        public int NumberOfSubRanges
        {
            get { return m_SubRanges.Length; }
        }

        /// <summary>The rectangles of a selection of several (none for a plain range).</summary>
        public IEnumerable<CellRange> SubRanges
        {
            get { return m_SubRanges; }
        }

        /// <summary>The range in A1 notation ("B3", "B3:D7", rectangles of a selection separated by commas).</summary>
        public string Adress
        {
            get
            {
                if (m_SubRanges.Length > 0)
                    return string.Join(",", m_SubRanges.Select(r => r.Adress));
                string first = ConvertColumnToCellAdressFormat(Left) + (Top + 1).ToString(CultureInfo.InvariantCulture);
                if (Left == Right && Top == Bottom)
                    return first;
                return first + ":" + ConvertColumnToCellAdressFormat(Right) + (Bottom + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The column's letters (0: "A", 26: "AA").</summary>
        public static string ConvertColumnToCellAdressFormat(int column)
        {
            var name = new StringBuilder();
            for (int n = column + 1; n > 0; n = (n - 1) / 26)
                name.Insert(0, (char)('A' + (n - 1) % 26));
            return name.ToString();
        }

        /// <summary>Reads "B3", "B3:D7" or several separated by commas; null for an empty or unreadable text.</summary>
        public static CellRange Parse(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return null;
            var parts = new List<CellRange>();
            foreach (string part in address.Split(','))
            {
                string[] corners = part.Split(':');
                int[] first = ParseCell(corners[0]);
                int[] last = corners.Length > 1 ? ParseCell(corners[1]) : first;
                if (first == null || last == null)
                    return null;
                parts.Add(new CellRange(first[0], first[1], last[0], last[1]));
            }
            return new CellRange(parts);
        }

        private static int[] ParseCell(string text)
        {
            text = text.Trim().Replace("$", string.Empty);
            int i = 0, column = 0, row;
            while (i < text.Length && char.IsLetter(text[i]))
                column = column * 26 + char.ToUpperInvariant(text[i++]) - 'A' + 1;
            if (i == 0 || !int.TryParse(text.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out row) || row < 1)
                return null;
            return new[] { column - 1, row - 1 };
        }

        /// <summary>The rectangles the range is made of.</summary>
        public IList<CellRange> ConvertToList()
        {
            return m_SubRanges.Length > 0 ? m_SubRanges.ToList() : new List<CellRange> { this };
        }

        /// <summary>The common rectangle of both ranges' bounds, null when they do not overlap.</summary>
        public CellRange Intersect(CellRange other)
        {
            if (other == null)
                return null;
            int left = Math.Max(Left, other.Left), right = Math.Min(Right, other.Right);
            int top = Math.Max(Top, other.Top), bottom = Math.Min(Bottom, other.Bottom);
            return left > right || top > bottom ? null : new CellRange(left, top, right, bottom);
        }

        /// <summary>Whether the range lies wholly inside the other.</summary>
        public bool IsIncludedBy(CellRange other)
        {
            return other != null && Left >= other.Left && Right <= other.Right && Top >= other.Top && Bottom <= other.Bottom;
        }

        public bool Contains(int row, int column)
        {
            if (m_SubRanges.Length > 0)
                return m_SubRanges.Any(r => r.Contains(row, column));
            return row >= Top && row <= Bottom && column >= Left && column <= Right;
        }

        /// <summary>The range moved by the columns and rows.</summary>
        public CellRange Shift(int columns, int rows)
        {
            if (m_SubRanges.Length > 0)
                return new CellRange(m_SubRanges.Select(r => r.Shift(columns, rows)));
            return new CellRange(Left + columns, Top + rows, Right + columns, Bottom + rows);
        }

        /// <summary>
        /// The range after rows or columns were inserted or deleted as the event tells: it moves or grows with an
        /// insertion before or inside it and shrinks with a deletion; null when the deletion removed it wholly.
        /// </summary>
        public CellRange UpdateRange(SheetChangedEventArgs e)
        {
            if (e == null || e.Range == null)
                return this;
            bool rows = e.ChangedType.AffectsRows();
            bool inserted = e.ChangedType.IsInsertion();
            int first = rows ? e.Range.Top : e.Range.Left;
            int count = rows ? e.Range.Height : e.Range.Width;
            int start = rows ? Top : Left, end = rows ? Bottom : Right;
            if (inserted)
            {
                if (first <= start)
                {
                    start += count;
                    end += count;
                }
                else if (first <= end)
                {
                    end += count;
                }
            }
            else
            {
                int last = first + count - 1;
                if (last < start)
                {
                    start -= count;
                    end -= count;
                }
                else if (first <= end)
                {
                    int removedInside = Math.Min(end, last) - Math.Max(start, first) + 1;
                    if (removedInside >= end - start + 1)
                        return null;
                    int length = end - start + 1 - removedInside;
                    start = Math.Min(start, first);
                    end = start + length - 1;
                }
            }
            return rows ? new CellRange(Left, start, Right, end) : new CellRange(start, Top, end, Bottom);
        }

        /// <summary>
        /// As <see cref="UpdateRange(SheetChangedEventArgs)"/>, kept inside the columns and rows of the bounds (a part
        /// pushed beyond them is cut off; null when nothing stays inside).
        /// </summary>
        public CellRange UpdateRange(SheetChangedEventArgs e, int minimumColumn, int maximumColumn, int minimumRow, int maximumRow)
        {
            CellRange updated = UpdateRange(e);
            if (updated == null)
                return null;
            return updated.Intersect(new CellRange(minimumColumn, minimumRow, maximumColumn, maximumRow));
        }

        public bool Equals(CellRange other)
        {
            return other != null && Left == other.Left && Top == other.Top && Right == other.Right && Bottom == other.Bottom
                && m_SubRanges.Length == other.m_SubRanges.Length;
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

        public double Width
        {
            get { return Right - Left; }
        }

        public double Height
        {
            get { return Bottom - Top; }
        }

        /// <summary>The cells the object touches.</summary>
        public CellRange ConvertToCellRange()
        {
            return new CellRange((int)Math.Floor(Left), (int)Math.Floor(Top), (int)Math.Floor(Right), (int)Math.Floor(Bottom));
        }

        /// <summary>Whether the object lies wholly inside the cells of the range.</summary>
        public bool IsIncludedBy(CellRange range)
        {
            return range != null && Left >= range.Left && Top >= range.Top && Right <= range.Right + 1 && Bottom <= range.Bottom + 1;
        }
    }
}
