/*
 * Keeps a selection as a list of cell ranges and adjusts it as columns are inserted or deleted.
 * Only ranges that share at least one row with the changed block are affected. It can also merge a
 * new range with existing ranges that have the same top and bottom and touch or overlap it, and
 * finally combines the list into one CellRange, or null when the list is empty.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Mivotor.Common.Controls;

    public class CellRangeBuilder
    {
        private readonly List<CellRange> m_Ranges;

        public CellRangeBuilder()
            : this(null)
        {
        }

        /// <summary>
        /// The initial range is split with ConvertToList and copied into a list the builder owns
        /// and edits in place.
        /// </summary>
        public CellRangeBuilder(CellRange initial)
        {
            if (initial != null)
            {
                m_Ranges = initial.ConvertToList().ToList();
            }
            else
            {
                m_Ranges = new List<CellRange>();
            }
        }

        /// <summary>
        /// With fixupAppend, a range whose right edge sits directly before the insertion also
        /// grows. For example, a range over columns 3 to 5 with 2 columns inserted at 6 becomes 3
        /// to 7.
        /// </summary>
        public void ShiftForInsertColumns(CellRange insertedRange, bool fixupAppend = false)
        {
            if (insertedRange != null)
            {
                for (var i = 0; i < m_Ranges.Count; i++)
                {
                    m_Ranges[i] = ShiftForInsertColumns(m_Ranges[i], insertedRange, fixupAppend);
                }
            }
        }

        /// <summary>
        /// An insertion at or left of range.Left moves the range by insertedRange.Width. An
        /// insertion inside the range widens it: columns 3 to 5 with 2 columns inserted at 4 become
        /// 3 to 7. An insertion further right leaves the range unchanged.
        /// </summary>
        private CellRange ShiftForInsertColumns(CellRange range, CellRange insertedRange, bool fixupAppend)
        {
            if (HaveCommonRows(range, insertedRange))
            {
                if (insertedRange.Left <= range.Left)
                {
                    return range.Shift(insertedRange.Width, 0);
                }

                if (insertedRange.Left <= range.Right || fixupAppend && insertedRange.Left - 1 == range.Right)
                {
                    return new CellRange(range.Left, range.Top, range.Right + insertedRange.Width, range.Bottom);
                }
            }

            return range;
        }

        /// <summary>
        /// Row spans are inclusive, so ranges that share only one edge row still count as
        /// overlapping.
        /// </summary>
        private static bool HaveCommonRows(CellRange first, CellRange second)
        {
            return first.Bottom >= second.Top && second.Bottom >= first.Top;
        }

        /// <summary>
        /// Compacts in place: surviving ranges are written forward at index j and the leftover tail
        /// is removed in one call.
        /// </summary>
        public void ShiftForDeleteColumns(CellRange deletedRange)
        {
            if (deletedRange != null)
            {
                var j = 0;
                for (var i = 0; i < m_Ranges.Count; i++)
                {
                    var r = ShiftForDeleteColumns(m_Ranges[i], deletedRange);
                    if (r != null)
                    {
                        m_Ranges[j] = r;
                        ++j;
                    }
                }
                if( j != m_Ranges.Count )
                {
                    m_Ranges.RemoveRange(j, m_Ranges.Count - j);
                }
            }
        }

        /// <summary>
        /// shiftLeft counts deleted columns left of the range, shiftRight those right of it, and
        /// shiftInside those inside it. For example, range 5 to 9 with columns 3 to 6 deleted gives
        /// 2, 0 and 2, so the result is 3 to 5. A range fully inside the deleted block returns null
        /// and is dropped.
        /// </summary>
        private CellRange ShiftForDeleteColumns(CellRange range, CellRange deletedRange)
        {
            if (HaveCommonRows(range, deletedRange))
            {
                var shiftLeft = Math.Min(deletedRange.Width, Math.Max(0, range.Left - deletedRange.Left));
                var shiftRight = Math.Min(deletedRange.Width, Math.Max(0, deletedRange.Right - range.Right));
                var shiftInside = deletedRange.Width - shiftLeft - shiftRight;

                if (shiftInside == range.Width)
                {
                    return null;
                }

                if (shiftLeft != 0 || shiftInside != 0)
                {
                    return new CellRange(range.Left - shiftLeft, range.Top, range.Right - shiftLeft - shiftInside, range.Bottom);
                }
            }

            return range;
        }

        /// <summary>
        /// The first mergeable range grows to the bounding box, and that grown box is matched
        /// against the ranges after it. If a second range also fits, it absorbs the first, which is
        /// then removed, and the loop stops. For example, 1 to 2 and 5 to 6 merged with 3 to 4
        /// become one range, 1 to 6. If nothing matches, the range is appended.
        /// </summary>
        public void MergeHorizontally(CellRange range)
        {
            if (range == null)
                return;
            var index = -1;
            for (var i = 0; i < m_Ranges.Count; i++)
            {
                if (CanMerge(m_Ranges[i], range))
                {
                    range = m_Ranges[i] = GetBoundingBox(m_Ranges[i], range);
                    if (index != -1)
                    {
                        m_Ranges.RemoveAt(index);
                        break;
                    }
                    index = i;
                }
            }
            if (index == -1)
            {
                m_Ranges.Add(range);
            }
        }

        /// <summary>
        /// True when both ranges have the same top and bottom and their columns overlap or are
        /// adjacent. For example, columns 1 to 2 and 3 to 4 can merge, but 1 to 2 and 4 to 5
        /// cannot.
        /// </summary>
        public static bool CanMerge(CellRange first, CellRange second)
        {
            return (first.Top == second.Top) && (first.Bottom == second.Bottom) && (first.Right >= second.Left - 1) &&
                   !(second.Right < first.Left - 1);
        }

        public static CellRange GetBoundingBox(CellRange first, CellRange second)
        {
            return new CellRange(Math.Min(first.Left, second.Left),
                                 Math.Min(first.Top, second.Top),
                                 Math.Max(first.Right, second.Right),
                                 Math.Max(first.Bottom, second.Bottom));
        }

        /// <summary>
        /// Returns null for an empty list, so callers must handle a selection with no cells.
        /// </summary>
        public CellRange ToCellRange()
        {
            return m_Ranges.Count > 0
                    ? new CellRange(m_Ranges)
                    : null;
        }
    }
}
