/*
 * Copies the values of one source record into later record rows of a grid selection, with optional
 * hooks that can skip cells or rows or abort the fill. DoFill uses the current selection, or, when
 * there is none, temporarily selects the current cell's column down to the table end.
 * FillPerSelections picks the source, commits its edit, then walks each record row. SkipRow
 * consults the per-row hook, and ProcessColumns consults the per-column hooks before copying each
 * writable field. The hooks and the cancel flag are static, so every grid in the process shares
 * them, and the flag must be read right after SkipRow sets it.
 */
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using System.Linq;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal static class ColumnFillHelper
    {
        /// <summary>
        /// Hook verdict in ColumnFillProcessingArgs.ProcessColumn: Process copies the cell,
        /// DontProcess leaves it, and Cancel stops the whole fill and makes it return false.
        /// </summary>
        internal enum Result
        {
            Process, DontProcess, Cancel
        }

        /// <summary>
        /// Whole-row ranges process columns 1 through the descriptor count minus this offset.
        /// </summary>
        private static readonly int m_ColumnOffset = 2;

        /// <summary>
        /// Called once per column with a null destination record; only a Cancel verdict has an
        /// effect.
        /// </summary>
        private static Action<ColumnFillProcessingArgs> m_SourceRowConditions;
        /// <summary>
        /// Called per destination cell with the destination record; its verdict decides whether the
        /// value is copied.
        /// </summary>
        private static Action<ColumnFillProcessingArgs> m_CheckColumnConditionPerCell;
        /// <summary>
        /// Called once per record row; a DontProcess verdict skips non-source rows, and Cancel
        /// aborts the fill.
        /// </summary>
        private static Action<ColumnFillProcessingArgs> m_CheckColumnConditionPerRow;

        /// <summary>
        /// Set by SkipRow when the row hook ends the whole fill.
        /// </summary>
        private static bool m_RowFillCancelled;

        public static Action<ColumnFillProcessingArgs> SourceRowConditions
        {
            get { return m_SourceRowConditions; }
            set { m_SourceRowConditions = value; }
        }

        public static Action<ColumnFillProcessingArgs> CheckColumnConditionPerCell
        {
            get { return m_CheckColumnConditionPerCell; }
            set { m_CheckColumnConditionPerCell = value; }
        }

        public static Action<ColumnFillProcessingArgs> CheckColumnConditionPerRow
        {
            get { return m_CheckColumnConditionPerRow; }
            set { m_CheckColumnConditionPerRow = value; }
        }

        /// <summary>
        /// Orders ranges by top row, returning a negative value when the first range starts higher.
        /// </summary>
        private static int CompareGridRangeInfoByTop(GridRangeInfo gridRangeInfo, GridRangeInfo gridRangeInfoPrime)
        {
            return gridRangeInfo.Top.CompareTo(gridRangeInfoPrime.Top);
        }

        /// <summary>
        /// Returns false when a hook cancels or, without a selection, when there is no current
        /// cell; otherwise it returns true, including when no source record is found.
        /// </summary>
        public static bool DoFill(GridTableControl gridTableControl)
        {
            GridRangeInfoList rangeInfoList;

            // Has selection
            if (gridTableControl.Selections.GetSelectedRanges(out rangeInfoList, false))
            {
                return FillPerSelections(gridTableControl, rangeInfoList);
            }

            // No selection, but valid current cell
            return FillPerColumn(gridTableControl);
        }

        private static bool FillPerColumn(GridTableControl gridTableControl)
        {
            bool result = false;

            if (gridTableControl.CurrentCell.HasCurrentCell)
            {
                // The range runs from the current row to a bottom row derived from the unsorted
                // record count: with 5 records the bottom is 6, or 7 when the filter bar is shown.
                GridCurrentCell nestedCurrentCell = gridTableControl.GetNestedCurrentCell();

                // Record index
                int recordIndex = nestedCurrentCell.RowIndex;

                // Cell index
                int cellIndex = nestedCurrentCell.ColIndex;

                // Records size
                int destRowIndex =  gridTableControl.Table.UnsortedRecords.Count + 1;

                // Available number of records
                int numRecords = gridTableControl.TableDescriptor.TopLevelGroupOptions.ShowFilterBar ? destRowIndex + 1 : destRowIndex;

                // GridRangeInfo
                var gridRangeInfo = GridRangeInfo.Cells(recordIndex, cellIndex, numRecords, cellIndex);

                // Selecting GridRangeInfo
                gridTableControl.Selections.SelectRange(gridRangeInfo, true);

                // The single range is wrapped in a list so it goes through the same path as a user
                // selection; the temporary selection is removed afterwards.
                var rangeInfoList = new GridRangeInfoList
                    {
                        gridRangeInfo
                    };

                result = FillPerSelections(gridTableControl, rangeInfoList);

                // Deselecting GridRangeInfo
                gridTableControl.Selections.SelectRange(gridRangeInfo, false);
            }

            return result;
        }

        /// <summary>
        /// Copies each writable field of the source record into the record at rowIndex, column by
        /// column. Returns false as soon as either column hook cancels, leaving columns already
        /// written with their new values.
        /// </summary>
        private static bool ProcessColumns(GridTableControl gridTableControl, GridRangeInfo gridRangeInfo, int rowIndex, bool sourceRow, Record sourceRecord)
        {
            int startIndex;
            int endIndex;
            // Whole-row selections span every column from 1 up to the offset limit; cell ranges
            // use their own left and right columns.
            if (gridRangeInfo.IsRows)
            {
                startIndex = 1;
                endIndex = gridTableControl.TableDescriptor.Columns.Count - m_ColumnOffset;
            }
            else
            {
                startIndex = gridRangeInfo.Left;
                endIndex = gridRangeInfo.Right;
            }
            for (int actColIndex = startIndex; actColIndex <= endIndex; actColIndex++)
            {
                // Get actual GridColumnDescriptor
                GridColumnDescriptor gridColumnDescriptor = gridTableControl.Table.GetColumnDescriptorAt(rowIndex, actColIndex);

                // Missing and read-only columns are skipped without calling any hook.
                if (gridColumnDescriptor == null || gridColumnDescriptor.ReadOnly)
                {
                    continue;
                }

                FieldDescriptor fieldDescriptor = gridColumnDescriptor.FieldDescriptor;


                var colArgs = new ColumnFillProcessingArgs(fieldDescriptor.Name, sourceRow, sourceRecord, null);
                // The source hook sees only the column name, the source flag and the source
                // record.
                if (m_SourceRowConditions != null)
                {
                    m_SourceRowConditions(colArgs);
                }
                if (colArgs.ProcessColumn == Result.Cancel)
                {
                    return false;
                }

                // Get actual record
                Element element = gridTableControl.Table.DisplayElements[rowIndex];
                // On the source row the destination is the source record itself, so unless a hook
                // says otherwise each value is written back onto itself.
                Record parentRecord = element.ParentRecord;

                var rowArgs = new ColumnFillProcessingArgs(fieldDescriptor.Name, sourceRow, sourceRecord, parentRecord);
                if (m_CheckColumnConditionPerCell != null)
                {
                    m_CheckColumnConditionPerCell(rowArgs);
                }
                if (rowArgs.ProcessColumn == Result.Cancel)
                {
                    return false;
                }

                // Only Process copies; DontProcess leaves this cell unchanged and moves on to the
                // next column.
                if (rowArgs.ProcessColumn == Result.Process)
                {
                    // get source value
                    object sourceValue = sourceRecord.GetValue(fieldDescriptor);

                    // store in destination record
                    parentRecord.SetValue(fieldDescriptor, sourceValue);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true to skip the row. With no row hook, nothing is skipped. With a hook, display
        /// rows that are not records or have no record are skipped; otherwise only a DontProcess
        /// verdict on a non-source row causes a skip, so the source row is never skipped that way.
        /// A Cancel verdict sets m_RowFillCancelled and returns false.
        /// </summary>
        private static bool SkipRow(DisplayElementsCollection displayElements, bool sourceRow, int rowIndex)
        {
            bool result = false;
            // Cleared on every call so a cancel from an earlier row cannot carry over into this
            // one.
            m_RowFillCancelled = false;
            if (m_CheckColumnConditionPerRow != null)
            {
                result = true;

                Element element = displayElements[rowIndex];
                if (element != null && element.Kind == DisplayElementKind.Record)
                {
                    Record record = element.ParentRecord;
                    if (record != null)
                    {
                        var rowArgs = new ColumnFillProcessingArgs(record, sourceRow);
                        m_CheckColumnConditionPerRow(rowArgs);
                        m_RowFillCancelled = rowArgs.ProcessColumn == Result.Cancel;
                        result = rowArgs.ProcessColumn == Result.DontProcess && !sourceRow;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The first record row of the earliest range is the source. Every later record row in all
        /// ranges becomes a destination.
        /// </summary>
        private static bool FillPerSelections(GridTableControl gridTableControl, GridRangeInfoList gridRangeInfoList)
        {
            // Sort list
            var sortedList = gridRangeInfoList.OfType<GridRangeInfo>().OrderBy(x => x.Top);

            // sortedList is a deferred query, so it is sorted again on each enumeration: once to
            // find the source and once for the main loop. With ranges topped at 8 and 3, the range
            // at 3 is searched first.
            DisplayElementsCollection displayedElements = gridTableControl.Table.DisplayElements;

            // Get source record
            Record sourceRecord = sortedList
                .SelectMany(r => Enumerable.Range(r.Top, Math.Max(0, r.Bottom - r.Top + 1)))
                .Select(i => displayedElements[i])
                .Where(e => e != null && e.Kind == DisplayElementKind.Record)
                .Select(e => e.ParentRecord)
                .FirstOrDefault(r => r != null);
            // Math.Max keeps Enumerable.Range from throwing if a range's bottom lies above its
            // top. When no range holds a record row, there is nothing to copy and the fill counts
            // as done.
            if (sourceRecord == null)
            {
                return true;
            }

            // Finish editing Source record
            if (sourceRecord.IsEditing)
            {
                // Committing the pending edit makes uncommitted changes in the source part of the
                // copied values.
                sourceRecord.EndEdit();

                // Reset filled error only if we have not any actual error.
                if (string.IsNullOrEmpty(gridTableControl.CurrentCell.ErrorMessage))
                {
                    gridTableControl.CurrentCell.ResetError();
                }
            }

            // Iterate selected rows "actually displayed" assure we use the actual record instead of a stored reference
            bool sourceRow = true;
            // The flag stays true only until the first record row is handled, whether SkipRow
            // skipped it or not; every later record row is a destination.
            foreach (GridRangeInfo rangeInfo in sortedList)
            {
                for (int rowIndex = rangeInfo.Top; rowIndex <= rangeInfo.Bottom; rowIndex++)
                {
                    Element element = displayedElements[rowIndex];
                    if (element == null || element.Kind != DisplayElementKind.Record)
                    {
                        continue;
                    }

                    bool skipRow = SkipRow(displayedElements, sourceRow, rowIndex);
                    // Read immediately after SkipRow, which resets the flag and may set it for
                    // this row.
                    if (m_RowFillCancelled)
                    {
                        return false;
                    }
                    if (!skipRow)
                    {
                        // A cancel inside ProcessColumns stops the fill; rows already written keep
                        // their new values.
                        if (!ProcessColumns(gridTableControl, rangeInfo, rowIndex, sourceRow, sourceRecord))
                        {
                            return false;
                        }
                    }
                    sourceRow = false;
                }
            }
            return true;
        }
    }

}
