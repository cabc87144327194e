/*
 * Records a cell selection so that it can be rebuilt after the table's layout changes. Rows are
 * stored relative to vertical anchors, which are header, body and footer blocks plus a trailing
 * catch-all anchor built by GetVerticalAnchors. Columns are stored as the Guid ids from
 * ColumnInstanceLayoutInfo, plus a count of selected columns that lie past the known ones.
 * ComputeSelection takes the new layout and anchors and maps the stored rows back to row numbers.
 * It then emits one range per selected column still present and merges neighbouring columns into
 * contiguous ranges. The anchor indices recorded at construction are looked up in the array passed
 * later, so both arrays need the same anchor order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    public class SmartTableCellRange : IFormattableCellRange
    {
        internal HashSet<Guid> SelectedColumnDescriptionIds { get { return m_SelectedColumnDescriptionIds; } }

        private HashSet<Guid> m_SelectedColumnDescriptionIds;

        private AnchoredPosition m_Top;
        private AnchoredPosition m_Bottom;
        /// <summary>
        /// Number of selected columns to the right of the last column known to the layout info;
        /// such columns have no id and are kept only as a count.
        /// </summary>
        private int m_NumSelectedExtraColumns;

        /// <summary>
        /// A block of rows that starts at Pos and spans Size rows. Rows inside an Expand block are
        /// not kept individually: a position there snaps to the block's first or last row.
        /// </summary>
        public class Anchor
        {
            public int Pos { get; private set; }
            public int Size { get; private set; }
            public bool Expand { get; private set; }

            public Anchor(int pos, int size, bool expand)
            {
                Pos = pos;
                Size = size;
                Expand = expand;
            }
        }

        /// <summary>
        /// A row stored as an anchor index plus an offset into that anchor. When AnchorAtEnd is
        /// set, the row is the anchor's last row whatever its size.
        /// </summary>
        internal class AnchoredPosition
        {
            public int AnchorIndex { get; private set; }
            public int Offset { get; private set; }
            public bool AnchorAtEnd { get; private set; }

            public AnchoredPosition(int anchorIndex, int offset, bool anchorAtEnd)
            {
                AnchorIndex = anchorIndex;
                Offset = offset;
                AnchorAtEnd = anchorAtEnd;
            }
        }

        public SmartTableCellRange(CellRange selection, ColumnInstanceLayoutInfo columnLayoutInfo, Anchor[] verticalAnchors)
        {
            if (columnLayoutInfo == null)
                throw new ArgumentNullException("columnLayoutInfo");
            if (selection == null)
                throw new ArgumentNullException("selection");
            if (verticalAnchors == null)
                throw new ArgumentNullException("verticalAnchors");
            // The rightmost selected column decides how many extra columns past the layout info
            // are kept.
            int left = selection.Right;
            int top = selection.Top;
            int bottom = selection.Bottom;

            // A negative rightmost column or bottom throws, while a negative top is only clamped
            // to row 0.
            if (left < 0 || bottom < 0)
            {
                throw new InvalidOperationException("Table is not selected");
            }

            if (top < 0)
            {
                top = 0;
            }

            m_Top = ComputeAnchoredPosition(verticalAnchors, top, false);
            m_Bottom = ComputeAnchoredPosition(verticalAnchors, bottom, true);

            m_SelectedColumnDescriptionIds = GetColumnIdsInSelection(columnLayoutInfo, selection);
            // Example: with selection.Right = 6 and 5 known columns, 6 + 1 - 5 = 2 extra columns
            // are recorded; with Right = 3 the result is clamped to 0.
            m_NumSelectedExtraColumns = Math.Max(0, left + 1 - columnLayoutInfo.Count);
        }

        /// <summary>
        /// Finds the anchor whose span [Pos, Pos + Size) contains pos. With header (0,2), body
        /// (2,5, expandable) and footer (7,1): pos 1 gives anchor 0 with offset 1; pos 4 gives
        /// anchor 1 with offset 0, marked as the block's end only when end is true.
        /// </summary>
        internal static AnchoredPosition ComputeAnchoredPosition(Anchor[] anchors, int pos, bool end)
        {
            int index = anchors.IndexOf(anchor => anchor.Pos <= pos && pos < anchor.Pos + anchor.Size);
            Anchor a = anchors[index];
            if (!a.Expand)
            {
                return new AnchoredPosition(index, pos - a.Pos, false);
            }
            else
            {
                return new AnchoredPosition(index, 0, end);
            }
        }

        /// <summary>
        /// Only the columns covered by the layout info are collected here; selected columns past
        /// them are counted separately in the constructor.
        /// </summary>
        private static HashSet<Guid> GetColumnIdsInSelection(ColumnInstanceLayoutInfo columnLayoutInfo, CellRange selection)
        {
            var result = new HashSet<Guid>();

            for (int i = 0; i < columnLayoutInfo.Count; ++i)
            {
                if (ContainsColumn(selection, i))
                    result.Add(columnLayoutInfo[i]);
            }

            return result;
        }

        private static bool ContainsColumn(CellRange range, int index)
        {
            if (range.NumberOfSubRanges == 0)
                return ContainsColumnNotRecursive(range, index);

            // Sub-ranges are checked one level deep, and only their Left and Right are compared;
            // rows are ignored.
            return range.SubRanges.Any(r => ContainsColumnNotRecursive(r, index)); // note un-recursion here
        }

        private static bool ContainsColumnNotRecursive(CellRange range, int index)
        {
            return range.Left <= index && index <= range.Right; // one dimensional check
        }

        /// <summary>
        /// Only the body block (size index 1) is expandable. For 2 header, 5 body and 1 footer rows
        /// the anchors are (0,2), (2,5, expandable), (7,1) and a final (8, very large).
        /// </summary>
        public static Anchor[] GetVerticalAnchors(int numHeaderRows, int numBodyRows, int numFooterRows)
        {
            return GetAnchors(i => i == 1, numHeaderRows, numBodyRows, numFooterRows);
        }

        private static Anchor[] GetAnchors(Func<int, bool> expandablePredicate, params int[] sizes)
        {
            Anchor[] anchors = new Anchor[1 + sizes.Length];

            int pos = 0;

            for (int i = 0; i < sizes.Length; ++i)
            {
                int size = sizes[i];

                anchors[i] = new Anchor(pos, size, expandablePredicate(i));
                pos += size;
            }

            // The last anchor starts after the footer with a very large size, so rows below the
            // table still fall inside some anchor.
            anchors[sizes.Length] = new Anchor(pos, 10000000, false);

            // ToArray hands back a copy of the array that was built.
            return anchors.ToArray();
        }

        public CellRange ComputeSelection(ColumnInstanceLayoutInfo columnDescriptionIds, Anchor[] verticalAnchors)
        {
            if (columnDescriptionIds == null)
                throw new ArgumentNullException("columnDescriptionIds");
            if (verticalAnchors == null)
                throw new ArgumentNullException("verticalAnchors");
            int top = ComputePosition(verticalAnchors, m_Top);
            int bottom = ComputePosition(verticalAnchors, m_Bottom);

            var columnRanges = GetSelectedColumns(columnDescriptionIds, top, bottom);
            var mergedColumnRanges = MergeAdjacentRanges(columnRanges);

            return new CellRange(mergedColumnRanges.ToList());
        }

        /// <summary>
        /// Ids that are no longer in the new layout produce no range. Ranges come out in column
        /// order, which MergeAdjacentRanges needs in order to join neighbours.
        /// </summary>
        private IEnumerable<CellRange> GetSelectedColumns(ColumnInstanceLayoutInfo columnDescriptionIds, int top, int bottom)
        {
            for (int c = 0; c < columnDescriptionIds.Count; ++c)
            {
                var guid = columnDescriptionIds[c];
                if (IsSelected(guid))
                {
                    yield return new CellRange(c, top, c, bottom);
                }
            }

            if (m_NumSelectedExtraColumns > 0)
            {
                int start = columnDescriptionIds.Count;
                yield return new CellRange(start, top, start + m_NumSelectedExtraColumns - 1, bottom);
            }
        }

        /// <summary>
        /// Example: single-column ranges for columns 1, 2 and 4 merge into 1..2 and 4..4.
        /// </summary>
        private static IEnumerable<CellRange> MergeAdjacentRanges(IEnumerable<CellRange> source)
        {
            CellRange currentRange = null;
            foreach (var range in source)
            {
                if (currentRange == null)
                {
                    currentRange = range;
                }
                else if (CanMerge(currentRange, range))
                {
                    currentRange = new CellRange(currentRange.Left, currentRange.Top, range.Right, currentRange.Bottom);
                }
                else
                {
                    yield return currentRange; // merge is done
                    currentRange = range; // new merge begins
                }
            }
            if (currentRange != null)
            {
                // return final merge in progress
                yield return currentRange;
            }
        }

        private static bool CanMerge(CellRange r1, CellRange r2)
        {
            // Ranges merge only when they touch horizontally and cover exactly the same rows.
            return r1.Right + 1 == r2.Left && r1.Top == r2.Top && r1.Bottom == r2.Bottom;
        }

        /// <summary>
        /// A body block grown to Pos 2, Size 9 with AnchorAtEnd gives row 2 + 8 = 10. An empty
        /// block with AnchorAtEnd gives its Pos. A fixed block limits the offset to its Size.
        /// </summary>
        internal static int ComputePosition(Anchor[] anchors, AnchoredPosition p)
        {
            Anchor anchor = anchors[p.AnchorIndex];
            return anchor.Pos + (p.AnchorAtEnd ? Math.Max(0, anchor.Size - 1) : Math.Min(anchor.Size, p.Offset));
        }

        private bool IsSelected(Guid columnDescriptionId)
        {
            return m_SelectedColumnDescriptionIds.Contains(columnDescriptionId);
        }
    }
}
