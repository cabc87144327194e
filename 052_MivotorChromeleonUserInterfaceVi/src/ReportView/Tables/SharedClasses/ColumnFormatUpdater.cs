/*
 * Keeps a table's cell formats, borders, footer formulas and selection lined up with its columns
 * when the sequence of column ids changes. Update first asks GetEditOperations for a list of (old
 * width, new width) pairs, one per run of equal ids. When such a list exists, runs are grown or
 * shrunk where they stand: deletions happen at once from left to right, and insertions are
 * deferred and replayed from right to left. Otherwise the first run of each id is snapshotted, the
 * table is resized by count alone, and each snapshot is replayed onto every run of its id in the
 * new layout. SelectionUpdater exists only while Update runs and collects the selection that is
 * written back at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// Restyles a table after converting Groups to Columns or vice versa.
    /// </summary>
    internal class ColumnFormatUpdater
    {
        /// <summary>
        /// snapshot of the style of one of the columns of a table.
        /// </summary>
        private class ColumnFormatSnapshot
        {
            /// <summary>
            /// Remembers the style of a column of a table.
            /// </summary>
            /// <param name="updater">used to get all the necessary information from the
            /// table.</param>
            /// <param name="currentSelection">The selection to snapshot</param>
            /// <param name="column">the column to remember.</param>
            /// <param name="nColumns">number of columns this will be applied to</param>
            public ColumnFormatSnapshot(
                ColumnFormatUpdater updater,
                CellRange currentSelection,
                int column,
                int nColumns)
            {
                var renderer = updater.Renderer;
                var numFooterRows = updater.NumFooterRows;
                var heights = updater.HeightRanges;
                // The bottom row of the saved area is the last index of the last height range, so
                // HeightRanges must not be empty.
                var row = LastRowIndex(heights);
                var beforeColumn = new CellRange(column, 0, column, row);

                if (currentSelection != null)
                {
                    // Keeps only the part of the selection that lies in this column, so CopyTo can
                    // shift it onto each target column.
                    m_SelectionInColumn = currentSelection.Intersect(new CellRange(column, currentSelection.Top, column, currentSelection.Bottom));
                }

                // Borders are captured across the whole run from column to column + nColumns - 1,
                // while contents are saved from the first column only.
                m_Borders = new ResizableHorizontalCellBorders(renderer, column, column + nColumns-1, heights);

                //NB: We only need content and header text format!
                m_Contents = renderer.SaveCellContents(
                    beforeColumn,
                    ContentOption.CellContentsAndTextProperties,
                    false);

                // row + 1 is the number of rows in the saved area, so the footer is its last
                // numFooterRows rows; e.g. row 9 with two footer rows gives rows 8 to 9.
                var footerRange = GetFooterRange(column, row + 1, numFooterRows);
                if (footerRange != null)
                    m_FooterRows = renderer.SaveCellText(footerRange, false);
            }

            private static CellRange GetFooterRange(int column, int numRows, int numFooterRows)
            {
                // A footer count of zero or less yields null, and no footer text is saved.
                if (numFooterRows > 0)
                    return new CellRange(column, numRows - numFooterRows, column, numRows - 1);
                return null;
            }

            /// <summary>
            /// Applies a previously created snapshot to another set of columns.
            /// </summary>
            public void CopyTo(CellRangeBuilder selectionUpdater, ICellRenderer renderer, int column, int numRepetitions, IndexRange[] heights)
            {
                int row = LastRowIndex(heights);
                // Each repetition restores the first column's contents into column + i; e.g.
                // column 5 with three repetitions fills columns 5, 6 and 7.
                for (int i = 0; i < numRepetitions; i++)
                {
                    var beforeColumn = new CellRange(column + i, 0, column + i, row);
                    renderer.RestoreCellContents(m_Contents, beforeColumn);
                    if (m_SelectionInColumn != null)
                    {
                        // The offset moves the saved selection from its source column to the
                        // target; e.g. saved at column 2 with target 6 gives offset 4, and the
                        // shifted range is merged into the selection being rebuilt.
                        int offset = column + i - m_SelectionInColumn.Left;
                        selectionUpdater.MergeHorizontally(m_SelectionInColumn.Shift(offset, 0));
                    }

                    // Footer formulas are relocated so that relative references follow the column;
                    // when the target is the source column, null comes back and the restored
                    // contents stand.
                    var movedCellText = GetMovedCellText(column + i);
                    if (movedCellText != null)
                        renderer.RestoreCellText(movedCellText);
                }
                // Borders are applied once across all repetitions, after every column has been
                // filled.
                m_Borders.SetTo(renderer, column, column + numRepetitions - 1);
            }

            private static int LastRowIndex(IndexRange[] heights)
            {
                return heights[heights.Length-1].LastIndex;
            }

            private Mivotor.Common.Controls.SpreadsheetControl.SavedCellText GetMovedCellText(int column)
            {
                if (m_FooterRows != null)
                {
                    var oldColumn = m_FooterRows.Range.Left;
                    var offset = column - oldColumn;
                    if (offset != 0)
                    {
                        var range = m_FooterRows.Range.Shift(offset, 0);
                        // Each saved footer text goes through FormulaRelocator with the column
                        // offset and no row offset, so only texts beginning with '=' change.
                        var data = m_FooterRows.Data.Select(s => FormulaRelocator.Relocate(s, offset, 0)).ToArray();
                        return new Mivotor.Common.Controls.SpreadsheetControl.SavedCellText(range, data);
                    }
                }
                return null;
            }
            /// <summary>
            /// Captured once in the constructor and reused by every CopyTo call; m_FooterRows is
            /// null without footer rows, and m_SelectionInColumn is null when no selection was
            /// given.
            /// </summary>
            readonly ResizableHorizontalCellBorders m_Borders;
            readonly Mivotor.Common.Controls.SpreadsheetControl.CellRangeContent m_Contents;
            readonly Mivotor.Common.Controls.SpreadsheetControl.SavedCellText m_FooterRows;
            readonly Mivotor.Common.Controls.CellRange m_SelectionInColumn;
        }

        /// <summary>
        /// Create a new one for a given table.
        /// </summary>
        /// <param name="renderer">the table to update.</param>
        /// <param name="heightRanges">defines the height of each band in the table header.</param>
        /// <param name="numFooterRows">number of grand total rows.</param>
        public ColumnFormatUpdater(
            ICellRenderer renderer,
            IndexRange[] heightRanges,
            int numFooterRows)
        {
            if (renderer == null)
                throw new ArgumentNullException("renderer");
            if (heightRanges == null)
                throw new ArgumentNullException("heightRanges");
            // numFooterRows is not checked; zero or less means no footer text is snapshotted.
            Renderer = renderer;
            HeightRanges = heightRanges;
            NumFooterRows = numFooterRows;
        }

        private ICellRenderer Renderer { get; set; }
        private IndexRange[] HeightRanges { get; set; }
        private int NumFooterRows { get; set; }
        /// <summary>
        /// Non-null only while Update runs, which lets Update reject reentrant use.
        /// </summary>
        private CellRangeBuilder SelectionUpdater { get; set; }

        /// <summary>
        /// Applies a new cell format to the columns whose ids changed.
        /// </summary>
        /// <param name="oldLayout"></param>
        /// <param name="newLayout"></param>
        public void Update(ColumnInstanceLayoutInfo oldLayout, ColumnInstanceLayoutInfo newLayout)
        {
            if (oldLayout == null)
                throw new ArgumentNullException("oldLayout");
            if (newLayout == null)
                throw new ArgumentNullException("newLayout");
            if (SelectionUpdater != null)
                throw new InvalidOperationException("the ColumnFormatUpdater is currently in use");

            // Identical layouts need no restyling and leave the selection untouched.
            if (oldLayout.Equals(newLayout))
                return;

            // A non-null result means each run can be resized where it stands; null means runs
            // would have to move, so the snapshot path is taken instead.
            var operations = GetEditOperations(oldLayout, newLayout);
            if (operations != null)
            {
                // In-place edits start from the current selection and shift it as columns are
                // inserted or deleted.
                SelectionUpdater = new CellRangeBuilder(Renderer.Selection);
                ResizeTable(operations);
            }
            else
            {
                // The snapshot path starts from an empty selection and rebuilds it only from the
                // parts saved with each snapshot.
                SelectionUpdater = new CellRangeBuilder();

                // Snapshots must be taken before ResizeTable changes the table, because they read
                // the old column positions.
                var columnSnapshots = CreateSnapshotsForFirstColumnOfDescription(oldLayout);
                ResizeTable(oldLayout.Count, newLayout.Count);
                CopySnapshotsToNewLocations(columnSnapshots, newLayout);
            }
            // If nothing was collected, the renderer keeps its existing selection.
            var cellRange = SelectionUpdater.ToCellRange();
            if (cellRange != null)
            {
                Renderer.Selection = cellRange;
            }
            SelectionUpdater = null;
        }

        private void ResizeTable(List<Pair<int, int>> operations)
        {
            // insertionIndex is where the current run starts in the table as it stands after the
            // deletions done so far; e.g. operations (2,3),(3,1) defer an insert at 0, delete
            // columns 3 to 4 at index 2, and only then insert column 2 as a copy of column 1.
            int insertionIndex = 0;

            List<Tuple<int, int, int>> deferredInserts = new List<Tuple<int,int,int>>();
            foreach (var op in operations)
            {
                int oldN = op.First;
                int newN = op.Second;
                if (oldN < newN)
                {
                    // Inserts are deferred and advance the index by their old width, because their
                    // new columns do not exist yet when later deletions are positioned.
                    deferredInserts.Add(Tuple.Create(insertionIndex, oldN, newN));
                    insertionIndex += oldN;
                    continue;
                }
                else if (oldN > newN)
                {
                    // Deleting at once leaves earlier positions unchanged, and the index then
                    // advances by the reduced width.
                    DeleteColumns(insertionIndex, oldN, newN);
                }
                insertionIndex += newN;
            }

            {
                // Replaying inserts from right to left keeps each stored position valid, since
                // columns added further right never shift those before them.
                for (int i = deferredInserts.Count - 1; i >= 0; i--)
                {
                    var op = deferredInserts[i];
                    var pos = op.Item1;
                    var oldN = op.Item2;
                    var newN = op.Item3;
                    InsertColumns(pos, oldN, newN);
                }
            }
        }

        /// <summary>
        /// Allocates space for new columns.
        /// </summary>
        private void InsertColumns(int pos, int oldNumColumns, int newNumColumns)
        {
            // leftColumnIndex is the run's last existing column and rightColumnIndex its last
            // column after growth; e.g. pos 4 growing from 2 to 5 gives 5 and 8, so columns 6 to 8
            // are inserted and filled from column 5.
            var leftColumnIndex = pos + oldNumColumns-1;
            var rightColumnIndex = pos + newNumColumns-1;
            var maxRow = HeightRanges[HeightRanges.Length - 1].LastIndex;
            // Borders are captured before the insert and reapplied across the widened run; a run
            // that had no columns has no borders to keep.
            ResizableHorizontalCellBorders borders = null;
            if (oldNumColumns > 0)
                borders = new ResizableHorizontalCellBorders(Renderer, pos, leftColumnIndex, HeightRanges);
            
            var range = new CellRange(leftColumnIndex + 1, 0, rightColumnIndex, maxRow);
            // A run that did not exist before gets blank columns, with no formula fixups and no
            // copied format.
            FixupType type = oldNumColumns == 0 ? FixupType.NoFormulaFixups : FixupType.FixupColumns;
            Renderer.InsertRange(ShiftType.Horizontal, range, type);

            // The pending selection is shifted the same way, so ranges to the right stay on their
            // cells.
            SelectionUpdater.ShiftForInsertColumns(range, type != FixupType.NoFormulaFixups);
            if (leftColumnIndex >= 0 && oldNumColumns != 0)
            {
                Renderer.CopyRange(new CellRange(leftColumnIndex, 0, leftColumnIndex, maxRow),
                    new CellRange(leftColumnIndex+1, 0, rightColumnIndex, maxRow));
            }

            if (borders != null)
                borders.SetTo(Renderer, pos, rightColumnIndex);
        }

        /// <summary>
        /// Removes the run's trailing columns; e.g. pos 2 shrinking from 3 to 1 gives right 2 and
        /// left 4, so columns 3 to 4 are deleted and borders are reapplied to column 2.
        /// </summary>
        private void DeleteColumns(int pos, int oldNumColumns, int newNumColumns)
        {
            var maxRow = HeightRanges[HeightRanges.Length - 1].LastIndex;
            var leftColumnIndex = pos + oldNumColumns - 1;
            var rightColumnIndex = pos + newNumColumns - 1;
            var borders = new ResizableHorizontalCellBorders(Renderer, pos, leftColumnIndex, HeightRanges);
            var range = new CellRange(rightColumnIndex + 1, 0, leftColumnIndex, maxRow);
            Renderer.DeleteRange(ShiftType.Horizontal, range);

            SelectionUpdater.ShiftForDeleteColumns(range);
            
            // When the run disappears entirely, no column is left to carry the borders.
            if (newNumColumns > 0)
                borders.SetTo(Renderer, pos, rightColumnIndex);
        }

        /// <summary>
        /// Resizes by count only: growth inserts columns starting at the old last column, and
        /// shrinking deletes from column 0; e.g. 4 to 6 inserts the range 3 to 4, and 5 to 3
        /// deletes columns 0 to 1. Formats are restored afterwards from the snapshots.
        /// </summary>
        private void ResizeTable(int oldNumColumns, int newNumColumns)
        {
            var difference = newNumColumns - oldNumColumns;
            var maxRow = HeightRanges[HeightRanges.Length - 1].LastIndex;

            //If we have more columns, insert new ones.
            if (difference > 0 && oldNumColumns > 0)
            {
                Renderer.InsertRange(ShiftType.Horizontal,
                    new CellRange(oldNumColumns - 1, 0, (oldNumColumns - 1) + difference - 1, maxRow),
                    FixupType.NoFormulaFixups);
            }

            //If we have less columns, delete some existing ones.
            if (difference < 0)
            {
                Renderer.DeleteRange(ShiftType.Horizontal,
                    new CellRange(0, 0, -difference - 1, maxRow));
            }
        }

        /// <summary>
        /// Creates snapshots of all the first columns of description of the table layout.
        /// </summary>
        private Dictionary<Guid, ColumnFormatSnapshot> CreateSnapshotsForFirstColumnOfDescription(
            ColumnInstanceLayoutInfo layout)
        {
            // The selection is read once, so every snapshot intersects the same range.
            var currentSelection = Renderer.Selection;
            var columnSnapshots = new Dictionary<Guid, ColumnFormatSnapshot>();

            for (int i = 0; i < layout.Count; i++)
            {
                // Only the first run of each id is snapshotted, with the run's width as its border
                // span; e.g. layout A,A,B,A snapshots A at 0 with width 2 and B at 2, and the A at
                // 3 is skipped.
                if (!columnSnapshots.ContainsKey(layout[i]))
                {
                    var end = FindEndOfGroup(layout, i);
                    columnSnapshots.Add(layout[i], new ColumnFormatSnapshot(this, currentSelection, i, end - i));
                }
            }
            return columnSnapshots;
        }

        /// <summary>
        /// Applies the saved format of the given columns to a new location.
        /// </summary>
        private void CopySnapshotsToNewLocations(
            Dictionary<Guid, ColumnFormatSnapshot> columnSnapshots,
            ColumnInstanceLayoutInfo newLayout)
        {
            // Walks the new layout run by run and applies each id's snapshot across the whole run;
            // ids new to the table have no snapshot and keep whatever the resize left there.
            for (int i = 0; i < newLayout.Count;)
            {
                var next = FindEndOfGroup(newLayout, i);
                ColumnFormatSnapshot snapshot;
                if (columnSnapshots.TryGetValue(newLayout[i], out snapshot))
                    snapshot.CopyTo(SelectionUpdater, Renderer, i, next - i, HeightRanges);
                i = next;
            }
        }

        /// <summary>
        /// Returns the index just past the run of equal ids that starts at i; e.g. A,A,B from 0
        /// gives 2.
        /// </summary>
        private static int FindEndOfGroup(ColumnInstanceLayoutInfo layout, int i)
        {
            int j;
            for (j = i; j < layout.Count && layout[j] == layout[i]; j++)
            {
            }
            return j;
        }

        public static ColumnInstanceLayoutInfo GetLayoutInfo(IEnumerable<ColumnInstance> columns)
        {
            // Columns are compared only by their description's ColumnId, so repeated instances of
            // one description form a run.
            return new ColumnInstanceLayoutInfo(columns.Select(c => c.Description.ColumnId));
        }

        /// <summary>
        /// Matches source and target runs in order and returns (old width, new width) pairs, or
        /// null when the change is more than inserting or removing whole runs; e.g. A×2,C×1 to
        /// A×2,B×1,C×1 gives (2,2),(0,1),(1,1).
        /// </summary>
        public static List<Pair<int, int>> GetEditOperations(
            ColumnInstanceLayoutInfo sourceInfo,
            ColumnInstanceLayoutInfo targetInfo)
        {
            List<Pair<int, int>> operations = new List<Pair<int, int>>();
            var srceInfos = sourceInfo.ToColumnExpansionInfos();
            var dstInfos = targetInfo.ToColumnExpansionInfos();
            int iSrce = 0;
            int iDst = 0;
            while (iSrce < srceInfos.Count || iDst < dstInfos.Count)
            {                
                if (iSrce < srceInfos.Count && 
                    iDst < dstInfos.Count &&
                    srceInfos[iSrce].ColumnId == dstInfos[iDst].ColumnId)
                {
                    operations.Add(Pair.Create(srceInfos[iSrce].Count, dstInfos[iDst].Count));
                    iSrce++;
                    iDst++;
                }
                else if (srceInfos.Count < dstInfos.Count)
                {
                    var targetGuid = dstInfos[iDst].ColumnId;

                    // An id that must be inserted but already exists in the source would have to
                    // move, and in-place editing cannot move a run.
                    if (srceInfos.Any(c => c.ColumnId == targetGuid))
                    {
                        // Column would have to be moved.
                        return null;
                    }

                    // New runs are recorded with old width 0; if the remaining source runs then no
                    // longer fit into the remaining target runs, more than insertion is needed and
                    // null is returned.
                    operations.Add(Pair.Create(0, dstInfos[iDst].Count));
                    iDst++;
                    
                    // we need to insert at least one more column.
                    if (iDst + srceInfos.Count - iSrce > dstInfos.Count)
                    {
                        // Layout would have to be changed in a more radical way - we need to perform
                        // an insert/remove operation.
                        return null;
                    }
                }
                else if (srceInfos.Count > dstInfos.Count)
                {
                    // Removed runs get new width 0, and the same fit check is made the other way
                    // round on the remaining target runs.
                    operations.Add(Pair.Create(srceInfos[iSrce].Count, 0));
                    iSrce++;

                    // we need to remove at least one more column.
                    if (iSrce + dstInfos.Count - iDst > srceInfos.Count)
                    {
                        // Layout would have to be changed in a more radical way - we need to perform
                        // an insert/remove operation.
                        return null;
                    }
                }
                else
                {
                    // The same run count with different ids means a substitution, which cannot be
                    // expressed as a width change.
                    return null;
                }
            }
            return operations;
        }
    }
}
