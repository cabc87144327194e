using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Immutable set of column indices, kept sorted ascending, without duplicates or negatives, so
    /// Equals can compare the arrays in order.
    /// </summary>
    public class ColumnSelection
    {
        private static ColumnSelection s_Invalid = new ColumnSelection(new ColumnIndex[0]);
        public static ColumnSelection Empty { get { return s_Invalid; } }
        private readonly ColumnIndex[] m_Indices;

        /// <summary>
        /// Only the lowest index is reported; an empty selection yields -1.
        /// </summary>
        public ColumnIndex SelectedColumnIndex { get { return IsEmpty ? new ColumnIndex(-1) : m_Indices[0]; } }

        public bool IsEmpty { get { return m_Indices.Length == 0; } }

        public IEnumerable<ColumnIndex> Indices { get { return m_Indices; } }

        public bool IsValidFor(IReportTable table)
        {
            return !ValidSelectionFor(table).IsEmpty;
        }

        /// <summary>
        /// Keeps only indices the table accepts; a null table gives Empty, and a selection with no
        /// surviving index becomes empty.
        /// </summary>
        public ColumnSelection ValidSelectionFor(IReportTable table)
        {
            if (table == null)
                return Empty;

            return new ColumnSelection(m_Indices.Where(i => table.IsValidColumnIndex((int)i)));
        }

        public ColumnSelection(ColumnIndex index)
        { 
            // A negative index gives an empty selection instead of throwing.
            m_Indices = (int)index >= 0 ? new[] { index } : Empty.m_Indices;
        }

        public ColumnSelection(IEnumerable<ColumnIndex> indices)
        {
            m_Indices = ToColumnIndices(indices);
        }

        public ColumnSelection(CellRange range)
        {
            m_Indices = ToColumnIndices(EnumerateColumnIndices(range));
        }

        private static ColumnIndex[] ToColumnIndices(IEnumerable<ColumnIndex> source)
        {
            if (source == null)
                return Empty.m_Indices;

            // Sorting is what ToCellRange relies on to find runs of consecutive columns. Example:
            // {5, 2, 2, -1, 3} becomes {2, 3, 5}.
            return source.Where(i => (int)i >= 0).Distinct().OrderBy(v => v).ToArray();
        }

        private static IEnumerable<ColumnIndex> EnumerateColumnIndices(CellRange range)
        {
            if (range != null)
            {
                // With subranges only they count, not the outer bounds; overlapping subranges
                // collapse later through Distinct.
                if (range.NumberOfSubRanges > 0)
                    return range.SubRanges.SelectMany(sub => Enumerable.Range(sub.Left, sub.Width).Select(c => new ColumnIndex(c)));

                return Enumerable.Range(range.Left, range.Width).Select(c => new ColumnIndex(c));
            }

            return Enumerable.Empty<ColumnIndex>();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ColumnSelection;
            return other != null && other.m_Indices.SequenceEqual(m_Indices);
        }

        public override int GetHashCode()
        {
            // Sum is consistent with Equals, since equal selections hold the same ordered values;
            // different sets with the same sum only collide.
            return (m_Indices.Select(c => c.Value)).Sum();
        }

        public override string ToString()
        {
            return string.Format("ColumnSelection({0})", string.Join(";", m_Indices.Select(s => s.ToString()).ToArray()));
        }

        /// <remarks>
        /// a CellRange is actually not a unit of selection, but a unit of display.  So, 
        /// this method must at least view the selection as a collection of column indices
        /// which are the canonical columns.  From that list, it generates ranges.
        /// We only expect one range, except when various sets of columns are removed from
        /// the middle of a large ranges removing various chunks.  Then we only want to
        /// report the ranges that actually exist.
        /// </remarks>
        public CellRange ToCellRange(int top, int bottom)
        {
            var ranges = new List<CellRange>();

            if (m_Indices.Length > 0)
            {
                int first = (int)m_Indices[0];
                int last = first;

                // The -1 sentinel can never be last + 1, because indices are non-negative, so the
                // final run is always flushed. Example: {2, 3, 5} gives ranges 2-3 and 5-5.
                foreach (int index in m_Indices.Skip(1).Concat(new[] { new ColumnIndex(-1) })) // the -1 terminates the loop
                {
                    int thisIndex = index;
                    if (thisIndex != last + 1)
                    {
                        ranges.Add(new CellRange(first, top, last, bottom));
                        first = thisIndex;
                    }
                    last = thisIndex;
                }
            }

            return ToCellRange(ranges);
        }

        /// <summary>
        /// An empty selection maps to null, not to an empty CellRange.
        /// </summary>
        private static CellRange ToCellRange(List<CellRange> ranges)
        {
            return ranges.Count > 0 ? new CellRange(ranges) : null;
        }
    }
}
