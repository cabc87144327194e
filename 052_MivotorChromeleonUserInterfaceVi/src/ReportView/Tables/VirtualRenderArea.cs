/*
 * Keeps an in-memory grid of report values and format strings that can grow or shrink by whole
 * rows or columns and is then copied into an ICellRenderer at a chosen offset. Cells live in one
 * flat row-major list, so every accessor and resize method works out positions from the current
 * column count. RenderTo writes each cell as is. RenderHeaderTo first groups equal neighbouring
 * header values into column spans, using per-cell merge permissions and per-column alignment
 * permissions, and writes each span once. Report objects are reduced to their default value before
 * writing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using ReportValue = Mivotor.Common.ReportFormula.ReportValue;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    public class VirtualRenderArea
    {
        #region *** fields ***

        int m_Rows;
        int m_Columns;
        /// <summary>
        /// Holds Rows times Columns cells in row-major order; every insert and delete changes the
        /// count and the matching dimension together, so that product always matches the list
        /// length.
        /// </summary>
        readonly List<VirtualRenderCell> m_Cells;
        /// <summary>
        /// Per-cell merge flags keyed by (row, column) in area coordinates; created on first use,
        /// and a missing entry means no merging.
        /// </summary>
        Dictionary<Pair<int, int>, bool> m_HeaderMergeStops;
        /// <summary>
        /// Per-column flags, also created lazily, that let header rendering change a span's
        /// alignment; a missing column means no change.
        /// </summary>
        Dictionary<int, bool> m_AlignmentChangeAllowed;

        #endregion

        #region *** constructors and disposer section (creational) ***

        /// <summary>
        /// Negative sizes become zero. Rows are built through InsertRows, which does nothing
        /// without columns, so a zero-column area has zero rows whatever the rows argument was.
        /// </summary>
        public VirtualRenderArea(int rows, int columns)
        {
            if (rows < 0)
                rows = 0;
            if (columns < 0)
                columns = 0;
            m_Rows = 0;
            m_Columns = columns;
            m_Cells = new List<VirtualRenderCell>();
            InsertRows(0, rows);
        }

        #endregion
        #region *** properties ***

        public int Rows
        {
            get { return m_Rows; }
        }

        public int Columns
        {
            get { return m_Columns; }
        }

        public IEnumerable<VirtualRenderCell> Cells
        {
            get { return m_Cells; }
        }

        #endregion
        #region *** invariant ***

        [Conditional("DEBUG")]
        void AssertValid()
        {
        }

        [Conditional("DEBUG")]
        void AssertValidPosition(int row, int column)
        {
        }

        #endregion
        #region *** methods ***

        /// <summary>
        /// Lazily yields count new empty cells; InsertRange enumerates it once, so each call gives
        /// distinct cell objects.
        /// </summary>
        static IEnumerable<VirtualRenderCell> CreateNewCells(int count)
        {
            return Enumerable.Range(0, count).Select(i => new VirtualRenderCell());
        }
        #endregion

        /// <summary>
        /// Booleans become the strings TRUE or FALSE and undefined values the string n.a.; numbers,
        /// strings and times pass their typed value. A null value, or a type not listed in the
        /// switch, writes nothing and leaves the target cell as it was. A report object is replaced
        /// by its default value and converted again; if that default is itself a report object,
        /// nothing is written.
        /// </summary>
        private static void CopyValueToCell(ICellRenderer renderer, int row, int column, Mivotor.Common.ReportFormula.ReportValue value)
        {
            if (value == null)
                return;
            switch (value.Type)
            {
                case ReportValue.ValueType.Boolean:
                    renderer.SetValue(row, column, value.IsTrue ? "TRUE" : "FALSE");
                    break;
                case ReportValue.ValueType.Number:
                    renderer.SetValue(row, column, value.NumericValue);
                    break;
                case ReportValue.ValueType.String:
                    renderer.SetValue(row, column, value.StringValue);
                    break;
                case ReportValue.ValueType.Time:
                    renderer.SetValue(row, column, value.TimeValue);
                    break;
                case ReportValue.ValueType.NonDefinedValue:
                    renderer.SetValue(row, column, "n.a.");
                    break;
                case ReportValue.ValueType.ReportObject:
                    var defaultValue = value.ReportObjectValue.GetDefaultValue();
                    if (defaultValue.IsReportObject)
                        return;
                    CopyValueToCell(renderer, row, column, defaultValue);
                    break;
            }
        }

        #region modification methods

        /// <summary>
        /// indexOfFirstRow may equal Rows, which appends. Each new row is a block of Columns cells.
        /// Example: a 2 by 3 area with InsertRows(1, 2) inserts at 3, then at 6, so old row 1 moves
        /// from cells 3-5 to 9-11 and Rows becomes 4. Bad arguments or zero columns return
        /// unchanged.
        /// </summary>
        public void InsertRows(int indexOfFirstRow, int numberOfRows)
        {
            if (indexOfFirstRow < 0 || indexOfFirstRow > m_Rows)
                return;
            if (numberOfRows <= 0)
                return;
            if (m_Columns < 1)
                return;
            var index = indexOfFirstRow * m_Columns;
            for (var r = 0; r < numberOfRows; r++)
            {
                m_Cells.InsertRange(index, CreateNewCells(m_Columns));
                index += m_Columns;
            }
            m_Rows += numberOfRows;
        }

        /// <summary>
        /// The whole range must lie inside the area, otherwise nothing is removed; the rows form
        /// one block, so a single RemoveRange drops numberOfRows times Columns cells.
        /// </summary>
        public void DeleteRows(int indexOfFirstRow, int numberOfRows)
        {
            if (indexOfFirstRow < 0 || indexOfFirstRow >= m_Rows)
                return;
            if (numberOfRows <= 0)
                return;
            if ((indexOfFirstRow + numberOfRows) > m_Rows)
                return;
            if (m_Columns < 1)
                return;
            var index = indexOfFirstRow * m_Columns;
            m_Cells.RemoveRange(index, numberOfRows * m_Columns);
            m_Rows -= numberOfRows;
        }

        /// <summary>
        /// Unlike InsertRows, the position must be an existing column, so an index equal to Columns
        /// is rejected and nothing can be appended after the last column; a zero-row area keeps its
        /// column count.
        /// </summary>
        public void InsertColumns(int indexOfFirstColumn, int numberOfColumns)
        {
            if (indexOfFirstColumn < 0 || indexOfFirstColumn >= m_Columns)
                return;
            if (numberOfColumns <= 0)
                return;
            if (m_Rows < 1)
                return;
            // The width is raised before the loop so that index steps by the new row length.
            // Example: a 2 by 3 area with InsertColumns(1, 2) gets Columns 5 and inserts at 1,
            // then at 6, which is column 1 of row 1 once row 0 has grown to five cells.
            m_Columns += numberOfColumns;
            var index = indexOfFirstColumn;
            for (var r = 0; r < m_Rows; r++)
            {
                m_Cells.InsertRange(index, CreateNewCells(numberOfColumns));
                index += m_Columns;
            }
        }

        public void DeleteColumns(int indexOfFirstColumn, int numberOfColumns)
        {
            if (indexOfFirstColumn < 0 || indexOfFirstColumn >= m_Columns)
                return;
            if (numberOfColumns <= 0)
                return;
            if ((indexOfFirstColumn + numberOfColumns) > m_Columns)
                return;
            if (m_Rows < 1)
                return;
            // Width is lowered first for the same reason: once a row has lost its cells, the same
            // column of the next row lies one new row length further on. Example: a 2 by 5 area
            // with DeleteColumns(1, 2) removes at 1, then at 4.
            m_Columns -= numberOfColumns;
            var index = indexOfFirstColumn;
            for (var r = 0; r < m_Rows; r++)
            {
                m_Cells.RemoveRange(index, numberOfColumns);
                index += m_Columns;
            }
        }

        /// <summary>
        /// Accessors index the list as row times Columns plus column and do not check either
        /// coordinate alone; callers must keep column below Columns, since a larger column reaches
        /// into the next row, and only an index past the whole list throws.
        /// </summary>
        public void SetValue(int row, int column, Mivotor.Common.ReportFormula.ReportValue value)
        {
            m_Cells[row * m_Columns + column].Value = value;
        }

        public Mivotor.Common.ReportFormula.ReportValue GetValue(int row, int column)
        {
            return m_Cells[row * m_Columns + column].Value;
        }

        public void SetFormat(int row, int column, string format)
        {
            m_Cells[row * m_Columns + column].Format = format;
        }

        public string GetFormat(int row, int column)
        {
            return m_Cells[row * m_Columns + column].Format;
        }

        /// <summary>
        /// Uses Dictionary.Add, so each (row, column) may be set only once; setting the same pair
        /// again throws.
        /// </summary>
        public void AllowMergingHeaderWithPreviousColumn(int row, int column, bool allowed)
        {
            if (m_HeaderMergeStops == null)
                m_HeaderMergeStops = new Dictionary<Pair<int, int>, bool>();
            m_HeaderMergeStops.Add(Pair.Create(row, column), allowed);
        }

        /// <summary>
        /// Pairs never set read as false, so header cells merge only where this was allowed
        /// explicitly.
        /// </summary>
        public bool IsHeaderMergingWithPreviousColumnAllowed(int row, int column)
        {
            bool result = false;
            if (m_HeaderMergeStops != null)
            {
                m_HeaderMergeStops.TryGetValue(Pair.Create(row, column), out result);
            }
            return result;
        }

        /// <summary>
        /// Indexer assignment, so a later call for a column overwrites the earlier flag.
        /// </summary>
        public void AllowAlignmentChange(int column, bool allowed)
        {
            if (m_AlignmentChangeAllowed == null)
                m_AlignmentChangeAllowed = new Dictionary<int, bool>();
            m_AlignmentChangeAllowed[column] = allowed;
        }

        public bool IsAlignmentChangeAllowed(int column)
        {
            bool result = false;
            if (m_AlignmentChangeAllowed != null)
            {
                m_AlignmentChangeAllowed.TryGetValue(column, out result);
            }
            return result;
        }

        #endregion
        #region *** methods ***

        /// <summary>
        /// Writes each cell to renderer position (row + r, column + c) without merging; a null
        /// renderer is ignored here, while RenderHeaderTo throws for it.
        /// </summary>
        public void RenderTo(ICellRenderer renderer, int row, int column)
        {
            if (renderer == null)
                return;
            for (var r = 0; r < m_Rows; r++)
            {
                var targetRow = row + r;
                for (var c = 0; c < m_Columns; c++)
                {
                    var targetColumn = column + c;
                    var cell = m_Cells[r * m_Columns + c];
                    CopyValueToCell(renderer, targetRow, targetColumn, cell.Value);
                }
            }
        }

        /// <summary>
        /// An empty area writes nothing. Spans are built in renderer coordinates and then copied,
        /// and the start column is passed on so alignment flags can be looked up by area column.
        /// </summary>
        public void RenderHeaderTo(ICellRenderer renderer, int startRow, int startColumn)
        {
            if (renderer == null)
                throw new ArgumentNullException("renderer");
            if (Rows > 0 && Columns > 0)
            {
                var colSpans = CreateColSpans(startRow, startColumn);
                CopyColSpansToRenderer(renderer, colSpans, startColumn);
            }
        }

        /// <summary>
        /// Walks column by column and keeps in allColSpans the span that is open in each row.
        /// Column 0 opens a span in every row. Later a row extends its span only when merging is
        /// allowed and its value equals the left neighbour; once a row breaks, every lower row in
        /// that column breaks too, because createNewColSpan is never reset inside the column.
        /// Example: row 0 holds A, A, B and row 1 holds x, y, y: the spans are A over two columns,
        /// x, y, B and a separate y under B.
        /// </summary>
        private List<ColSpan> CreateColSpans(int startRow, int startColumn)
        {
            var allColSpans = new ColSpan[Rows];
            var result = new List<ColSpan>();
            for (var c = 0; c < Columns; c++)
            {
                ColSpan newColSpan;
                bool createNewColSpan = c == 0; // always create a new ColSpan for the first column
                for (var r = 0; r < Rows; r++)
                {
                    if (!createNewColSpan && c > 0)
                    {
                        // In the first column we always start a new ColSpan
                        // which also could be equal to a ColSpan. Thus we only check for col spans
                        // in the second and later columns
                        createNewColSpan = !IsHeaderMergingWithPreviousColumnAllowed(r, c) || !HasSameReportValueAsPreviousHeaderColumn(r, c);
                    }
                    if (createNewColSpan)
                    {
                        newColSpan = new ColSpan(GetValue(r, c), startRow + r, startColumn + c);
                        allColSpans[r] = newColSpan;
                        result.Add(newColSpan);
                    }
                    else
                        if (allColSpans[r] != null)
                            allColSpans[r].AddColumn();
                }
            }
            return result;
        }

        /// <summary>
        /// Null on either side never counts as equal, so empty header cells never merge; otherwise
        /// the underlying Value objects are compared with Equals.
        /// </summary>
        private bool HasSameReportValueAsPreviousHeaderColumn(int row, int column)
        {
            Mivotor.Common.ReportFormula.ReportValue currentValue = GetValue(row, column);
            if (currentValue != null)
            {
                Mivotor.Common.ReportFormula.ReportValue previousValue = GetValue(row, column - 1);
                if (previousValue != null)
                {
                    return currentValue.Value.Equals(previousValue.Value);
                }
            }
            return false;
        }

        private void CopyColSpansToRenderer(ICellRenderer renderer, List<ColSpan> colSpans, int columnOffset)
        {
            // Subtracting the offset turns a span's renderer column back into an area column for
            // the alignment lookup.
            colSpans.ForEach(c => c.CopyToRenderer(renderer, IsAlignmentChangeAllowed(c.Column - columnOffset)));
        }

        /// <summary>
        /// One header value that covers m_NumCols adjacent cells of one renderer row, starting at
        /// Row and Column in renderer coordinates.
        /// </summary>
        private class ColSpan // used for header cells
        {
            private readonly Mivotor.Common.ReportFormula.ReportValue m_Value;
            private readonly int m_Column;
            private readonly int m_Row;
            private int m_NumCols;

            public ColSpan(Mivotor.Common.ReportFormula.ReportValue value, int row, int column, int numCols = 1)
            {
                m_Value = value;
                m_Column = column;
                m_Row = row;
                m_NumCols = numCols;
            }

            public int Column { get { return m_Column; } }
            public int Row { get { return m_Row; } }

            public void CopyToRenderer(ICellRenderer renderer, bool allowAlignmentChange)
            {
                if (m_NumCols == 1)
                {
                    CopySingleCellToRenderer(renderer, allowAlignmentChange);
                }
                else
                {
                    CopyMultipleCellsToRenderer(renderer, allowAlignmentChange);
                }
            }

            /// <summary>
            /// Reads the first cell's alignment before anything changes. When a value exists, the
            /// range's data is cleared; when allowed, a centred alignment becomes
            /// centre-across-selection. The value goes to the last cell if the alignment is right
            /// and to the first cell otherwise. Example: a right-aligned span starting at column 4
            /// over 3 columns writes its value to column 6.
            /// </summary>
            private void CopyMultipleCellsToRenderer(ICellRenderer renderer, bool allowAlignmentChange)
            {
                CellAlignment currAlign = renderer.GetCellAlign(m_Row, m_Column);
                CellRange range = new CellRange(m_Column, m_Row, m_Column + m_NumCols - 1, m_Row);

                // Clear possibly old excel content
                if (m_Value != null && m_NumCols > 1)    // ClearRange can't be done on just one cell
                {
                    renderer.ClearRange(range, ClearOption.Data);
                }

                if (allowAlignmentChange)
                {
                    renderer.SetCellAlign(range, GetMultipleCellsAlignment(currAlign));
                }

                if (currAlign.HorizontalAlign == CellHorizontalAlign.Right)
                {
                    // align right
                    CopyValueToCell(renderer, m_Row, m_Column + m_NumCols - 1, m_Value);
                }
                else
                {
                    CopyValueToCell(renderer, m_Row, m_Column, m_Value);
                }
            }

            /// <summary>
            /// Center and CenterAcrossSelection both map to CenterAcrossSelection so the value is
            /// centred over the span; other alignments come back unchanged.
            /// </summary>
            private CellAlignment GetMultipleCellsAlignment(CellAlignment source)
            {
                if (source.HorizontalAlign == CellHorizontalAlign.Center ||
                    source.HorizontalAlign == CellHorizontalAlign.CenterAcrossSelection)
                {
                    return new CellAlignment(CellHorizontalAlign.CenterAcrossSelection);
                }
                return source;
            }

            /// <summary>
            /// For a one-cell span, a leftover CenterAcrossSelection is turned back into Center
            /// when alignment changes are allowed.
            /// </summary>
            private void CopySingleCellToRenderer(ICellRenderer renderer, bool allowAlignmentChange)
            {
                if (allowAlignmentChange)
                {
                    CellAlignment currAlign = renderer.GetCellAlign(m_Row, m_Column);
                    if (currAlign.HorizontalAlign == CellHorizontalAlign.CenterAcrossSelection)
                    {
                        renderer.SetCellAlign(new CellRange(m_Column, m_Row), new CellAlignment(CellHorizontalAlign.Center));
                    }
                }
                CopyValueToCell(renderer, m_Row, m_Column, m_Value);
            }

            /// <summary>
            /// CreateColSpans calls this when the next column carries on this span.
            /// </summary>
            public void AddColumn()
            {
                m_NumCols++;
            }
        }

        #endregion
    }
}
