/*
 * Lays out a grid of plot views in a table panel supplied by a layout host: it works out how many
 * content columns and rows fit, syncs the scroll bars, then rebuilds the panel's controls from the
 * table model. LayoutTable runs a fixed sequence. Existing header controls are moved into reuse
 * queues and the panel is cleared. The window into the model is computed from the scroll
 * positions, then column headers, row headers and plot cells are added, size styles are applied,
 * and unused pooled headers are disposed. The model's LeftContentColumn and TopContentRow are
 * shared state: one step sets them and later steps read them.
 */
namespace Mivotor.Torrerix.CommonControls.PlotControls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    internal class TableLayoutEngine : IDisposable
    {
        /// <summary>
        /// Column header controls taken from the panel by ResetTable for reuse; null until the
        /// first layout pass, and emptied by CleanupControlPools.
        /// </summary>
        private Queue<ColumnHeaderControl> m_ColumnHeaderControlPool;

        /// <summary>
        /// Row header controls taken from the panel by ResetTable for reuse, with the same lifetime
        /// as the column header pool.
        /// </summary>
        private Queue<RowHeaderControl> m_RowHeaderControlPool;

        /// <summary>
        /// Supplies the table model, panel, plot pool, scroll bars, definitions and sizing settings
        /// that every step reads.
        /// </summary>
        private ILayoutHost Host { get; set; }

        private TableModel TableModel
        {
            get { return Host.TableModel; }
        }

        private CustomTableLayoutPanel TableLayoutPanel
        {
            get { return Host.TableLayoutPanel; }
        }

        private PlotPool PlotPool
        {
            get { return Host.PlotPool; }
        }

        public int VisibleContentColumnCount { get; private set; }

        /// <summary>
        /// After CalculateLayout this counts content rows only; after LayoutTable it also includes
        /// the column header rows that fall inside the visible window.
        /// </summary>
        public int VisibleContentRowCount { get; private set; }

        /// <summary>
        /// Set when the most recent plot cell took more than half a second to build, so the next
        /// content cell reports progress first; cleared at the start of every layout pass.
        /// </summary>
        private bool IsSlowUpdate { get; set; }

        public TableLayoutEngine(ILayoutHost host)
        {
            Host = host;
        }

        /// <summary>
        /// Computes only the visible counts, without touching the panel or scroll bars. Columns go
        /// first because the row count reads VisibleContentColumnCount when columns wrap.
        /// </summary>
        public void CalculateLayout()
        {
            VisibleContentColumnCount = CalculateVisibleContentColumnCount();
            VisibleContentRowCount = CalculateVisibleContentRowCount();
        }

        public void LayoutTable()
        {
            //-V3022
            if (!TableLayoutPanel.IsDisposed && TableLayoutPanel.IsHandleCreated)
            {
                IsSlowUpdate = false;

                ResetTable();

                UpdateTableTransformables();

                AddTableHeaders();
                AddTableRows();

                AutosizeTableColumns();
                AutosizeTableRows();

                CleanupControlPools();
            }
        }

        private void ResetTable()
        {
            // Headers are captured before Controls.Clear so they can be dequeued and reused
            // instead of created anew.
            m_RowHeaderControlPool = new Queue<RowHeaderControl>(TableLayoutPanel.Controls.OfType<RowHeaderControl>());
            m_ColumnHeaderControlPool = new Queue<ColumnHeaderControl>(TableLayoutPanel.Controls.OfType<ColumnHeaderControl>());

            IContainerControl containerControl = TableLayoutPanel.GetContainerControl();
            if (containerControl != null && containerControl.ActiveControl != null)
            {
                // set focus somewhere else, otherwise NullRef Exception when trying to add a new control: because this TableLayoutPanel has the focus.
                TableLayoutPanel.Select();
            }

            TableLayoutPanel.Controls.Clear();
            TableLayoutPanel.ColumnStyles.Clear();
            TableLayoutPanel.RowStyles.Clear();
        }

        /// <summary>
        /// Computes the visible window into the model and sizes the panel's grid to it, before any
        /// control is added.
        /// </summary>
        private void UpdateTableTransformables()
        {
            int visibleContentColumnCount = CalculateVisibleContentColumnCount();
            // When the column count changes and columns wrap, the model is rebuilt because the
            // wrapped rows depend on how many columns fit. Rows are computed afterwards since
            // ContentRowCount reads the new column count.
            if (visibleContentColumnCount != VisibleContentColumnCount)
            {
                VisibleContentColumnCount = visibleContentColumnCount;
                if (Host.WrapColumns)
                    Host.BuildTableModel();
            }

            VisibleContentRowCount = CalculateVisibleContentRowCount();

            // Runs before the scroll values are read because it clamps each Value to the new
            // maximum.
            UpdateScrollBars(VisibleContentColumnCount, VisibleContentRowCount);

            // Compute/adjust the index of the first content column and row within the table model
            TableModel.LeftContentColumn = Host.HorizontalScrollBar.Value + TableLayoutPanel.RowHeaderColumnCount;
            // The vertical scroll value counts content rows only; GetRowPosition maps it to the
            // model row index, which can skip interleaved header rows.
            TableModel.TopContentRow = TableModel.GetRowPosition(CellType.Content, Host.VerticalScrollBar.Value);

            TableLayoutPanel.ColumnCount = TableLayoutPanel.RowHeaderColumnCount + VisibleContentColumnCount;

            // adjust the number of visible content rows to include column headers -V3078
            int columnHeaderRowCount = CountColumnHeaderRows(TableModel.TopContentRow, TableModel.GetRowCount());
            VisibleContentRowCount += columnHeaderRowCount;

            TableLayoutPanel.RowCount = TableLayoutPanel.ColumnHeaderRowCount + VisibleContentRowCount;

            // A grid view is told in advance which column and row key pairs will be shown. This is
            // collected before AddTableHeaders may advance TopContentRow.
            if (Host is PlotGridView gridView)
            {
                var list = new List<Tuple<Guid, Guid>>();
                int rowsCount = TableLayoutPanel.RowCount - TableLayoutPanel.ColumnHeaderRowCount;
                for (var i = 0; i < rowsCount; i++)
                {
                    int row = i + TableModel.TopContentRow;

                    for (int col = TableModel.LeftContentColumn; col < TableModel.LeftContentColumn + VisibleContentColumnCount; col++)
                    {
                        CellDefinition cell = TableModel[col, row];

                        if (cell?.Type == CellType.Content)
                            list.Add(new Tuple<Guid, Guid>(cell.ColumnKey, cell.RowKey));
                    }
                }

                gridView.RaisePrepareUpdates(list);
            }
        }

        /// <summary>
        /// Walks model rows from cellRow, counting header rows until VisibleContentRowCount content
        /// rows have been seen or the model ends, and returns the header count. It returns 0 when
        /// cellRow lies among the fixed header rows, and throws for a row-header or unknown cell
        /// type.
        /// </summary>
        private int CountColumnHeaderRows(int cellRow, int rowCount)
        {
            int swath = 0;
            int count = 0;

            for (; cellRow >= TableLayoutPanel.ColumnHeaderRowCount && cellRow < rowCount; cellRow++)
            {
                CellDefinition row = TableModel[TableLayoutPanel.RowHeaderColumnCount, cellRow];

                switch (row.Type)
                {
                    case CellType.ColumnHeader:
                        swath++;
                        break;
                    case CellType.Content:
                        count++;
                        break;
                    case CellType.RowHeader:
                    default:

                        throw new InvalidOperationException(row.Type.ToString());
                }

                if (count == VisibleContentRowCount)
                    break;
            }

            return swath;
        }

        /// <summary>
        /// When the top visible model row is itself a header row, its headers go into the panel's
        /// fixed header row and TopContentRow moves past it, so that header is not drawn twice.
        /// Otherwise the row just above the content supplies the headers if it is a header row; if
        /// not, ColumnHeaderRowIndex is used as the model row.
        /// </summary>
        private void AddTableHeaders()
        {
            // Add the column headers for the active column
            CellDefinition cell = TableModel[TableLayoutPanel.RowHeaderColumnCount, TableModel.TopContentRow];
            if (cell.Type == CellType.ColumnHeader)
            {
                AddTableColumnHeaderCells(TableModel.LeftContentColumn, TableModel.TopContentRow, TableLayoutPanel.ColumnHeaderRowIndex, VisibleContentColumnCount);

                // adjust the top content row index because the headers for this row have already been added
                ++TableModel.TopContentRow;
            }
            else
            {
                // find the row above the content that might contain column header cells
                int cellRow = (TableModel.TopContentRow - 1);
                cell = TableModel[TableLayoutPanel.RowHeaderColumnCount, cellRow];
                if (cell.Type != CellType.ColumnHeader)
                    cellRow = TableLayoutPanel.ColumnHeaderRowIndex;

                // Add the column headers that will appear above the content rows
                AddTableColumnHeaderCells(TableModel.LeftContentColumn, cellRow, TableLayoutPanel.ColumnHeaderRowIndex, VisibleContentColumnCount);
            }
        }

        /// <summary>
        /// Adjacent cells with the same ColumnKey share one header control whose column span grows.
        /// Example: keys A, A, B give header A spanning 2 columns and header B spanning 1. Null
        /// cells are skipped without resetting the previous header, so a matching key after a gap
        /// still extends it.
        /// </summary>
        private void AddTableColumnHeaderCells(int startCellColumn, int cellRow, int positionRow, int columnCount)
        {
            ColumnHeaderControl previous = null;
            for (int i = 0; i < columnCount; i++)
            {
                int cellColumn = i + startCellColumn;
                CellDefinition cell = TableModel[cellColumn, cellRow];

                if (cell != null)
                {
                    if (previous == null || !Equals(cell.ColumnKey, previous.Tag))
                    {
                        int positionColumn = i + TableLayoutPanel.RowHeaderColumnCount;
                        previous = AddTableColumnHeader(positionColumn, positionRow, cell);
                    }
                    else
                    {
                        TableLayoutPanel.SetColumnSpan(previous, TableLayoutPanel.GetColumnSpan(previous) + 1);
                    }
                }
            }
        }

        private ColumnHeaderControl AddTableColumnHeader(int positionColumn, int positionRow, CellDefinition cell)
        {
            // Reuses a pooled control when one is left, otherwise creates one; the pool is null
            // before the first ResetTable.
            ColumnHeaderControl header = m_ColumnHeaderControlPool != null && m_ColumnHeaderControlPool.Any()
                ? m_ColumnHeaderControlPool.Dequeue() : CreateTableColumnHeader();

            header.BackColor = CustomTableLayoutPanel.NormalHeaderColor;
            header.Tag = cell.ColumnKey;
            header.Text = cell.Name;
            header.Visible = true;

            TableLayoutPanel.Controls.Add(header, positionColumn, positionRow);
            // The span is reset to 1 because a reused control may keep the span from an earlier
            // layout; callers widen it afterwards.
            TableLayoutPanel.SetColumnSpan(header, 1);

            return header;
        }

        /// <summary>
        /// Fills each panel row below the fixed headers from consecutive model rows starting at
        /// TopContentRow. Every plot request is made between the pool's BeginUpdate and EndUpdate.
        /// </summary>
        private void AddTableRows()
        {
            PlotPool.BeginUpdate();

            RowHeaderControl previous = null;

            for (int i = 0; i < TableLayoutPanel.RowCount - TableLayoutPanel.ColumnHeaderRowCount; i++)
            {
                int cellRow = i + TableModel.TopContentRow;

                CellDefinition cell = TableModel[TableLayoutPanel.RowHeaderColumnIndex, cellRow];

                // Consecutive rows with the same RowKey share one row header whose row span grows,
                // like the column header merging.
                if (previous == null || !Equals(cell.RowKey, previous.Tag))
                {
                    previous = AddTableRowHeader(cell, TableLayoutPanel.RowHeaderColumnIndex, i + TableLayoutPanel.ColumnHeaderRowCount);
                }
                else
                {
                    TableLayoutPanel.SetRowSpan(previous, TableLayoutPanel.GetRowSpan(previous) + 1);
                }

                int positionRow = i + TableLayoutPanel.ColumnHeaderRowCount;
                AddTableCells(TableModel.LeftContentColumn, cellRow, positionRow, VisibleContentColumnCount);
            }

            PlotPool.EndUpdate();
        }

        private RowHeaderControl AddTableRowHeader(CellDefinition cell, int positionColumn, int positionRow)
        {
            RowHeaderControl header = m_RowHeaderControlPool != null && m_RowHeaderControlPool.Any()
                ? m_RowHeaderControlPool.Dequeue() : CreateTableRowHeader();

            header.BackColor = CustomTableLayoutPanel.NormalHeaderColor;
            header.Tag = cell.RowKey;
            header.VerticalText = cell.Name;
            header.Visible = true; //-V3059

            TableLayoutPanel.Controls.Add(header, positionColumn, positionRow);
            TableLayoutPanel.SetRowSpan(header, 1);

            return header;
        }

        /// <summary>
        /// Model header rows inside the window are drawn as column headers in that panel row;
        /// content cells become plot views. A row-header or unknown type throws.
        /// </summary>
        private void AddTableCells(int startCellColumn, int cellRow, int positionRow, int columnCount)
        {
            for (int i = 0; i < columnCount; i++)
            {
                int cellColumn = i + startCellColumn;
                CellDefinition cell = TableModel[cellColumn, cellRow];

                if (cell != null)
                {
                    int positionColumn = i + TableLayoutPanel.RowHeaderColumnCount;

                    switch (cell.Type)
                    {
                        case CellType.ColumnHeader:
                            AddTableColumnHeader(positionColumn, positionRow, cell);
                            break;
                        case CellType.Content:
                            if (IsSlowUpdate)
                            {
                                // It could take a while to get the chromatogram(s) for this content cell
                                // so we don't want the splash screen to shut off its "i'm working" animation,
                                // so we manually tell it that we are still working :)
                                Host.ProgressAnimator.OnProgress(1, 1);
                            }

                            int startTick = Environment.TickCount;
                            // FirstOrDefault gives a default pair when a key has no definition;
                            // the pair is passed on unchanged.
                            KeyValuePair<Guid, string> columnDefinition = Host.ColumnDefinitions.FirstOrDefault(item => item.Key == cell.ColumnKey);
                            KeyValuePair<Guid, string> rowDefinition = Host.RowDefinitions.FirstOrDefault(item => item.Key == cell.RowKey);

                            AddPlotView(positionColumn, positionRow, columnDefinition, rowDefinition);

                            // The elapsed time decides whether the next content cell reports
                            // progress before it is built.
                            IsSlowUpdate = ((Environment.TickCount - startTick) > 500); // This took .5 seconds
                            break;
                        case CellType.RowHeader:
                        default:
                            throw new InvalidOperationException(cell.Type.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gets the plot for this column and row key pair from the pool, updates it with both
        /// definitions and places its viewer. A viewer that is already a child of the panel is
        /// moved to the new cell instead of being added again. The cell position is kept in the
        /// viewer's Tag.
        /// </summary>
        private void AddPlotView(int positionColumn, int positionRow, KeyValuePair<Guid, string> columnDefinition, KeyValuePair<Guid, string> rowDefinition)
        {
            IGridUpdatablePlot content = PlotPool[columnDefinition.Key, rowDefinition.Key];

            content.Update(columnDefinition, rowDefinition);

            // see if the content was recycled
            TableLayoutPanelCellPosition position = new TableLayoutPanelCellPosition(positionColumn, positionRow);
            if (TableLayoutPanel.Controls.Contains(content.PlotViewer))
                TableLayoutPanel.SetCellPosition(content.PlotViewer, position);
            else
                TableLayoutPanel.Controls.Add(content.PlotViewer, position.Column, position.Row);

            content.PlotViewer.BackColor = CustomTableLayoutPanel.NormalHeaderColor;
            content.PlotViewer.Tag = position;
        }

        private static ColumnHeaderControl CreateTableColumnHeader()
        {
            ColumnHeaderControl header = new ColumnHeaderControl();

            CustomizeHeader(header);

            return header;
        }

        private static RowHeaderControl CreateTableRowHeader()
        {
            RowHeaderControl header = new RowHeaderControl();

            CustomizeHeader(header);

            return header;
        }

        /// <summary>
        /// Common code for configuring table headers
        /// </summary>
        /// <param name="header"></param>
        private static void CustomizeHeader(Label header)
        {
            header.BackColor = CustomTableLayoutPanel.NormalHeaderColor;
            header.Margin = Padding.Empty;
            header.AutoSize = false;
            header.TextAlign = ContentAlignment.MiddleCenter;
            header.Dock = DockStyle.Fill;
            header.Margin = Padding.Empty;
        }

        /// <summary>
        /// A positive fixed count from the host wins; otherwise the count comes from the available
        /// width. Example: maxWidth 800 with 4 column definitions gives width 200 and 800/200+1 =
        /// 5, capped to 4. With a minimum cell width of 300 it gives 800/300+1 = 3. The result
        /// always lies between 1 and the number of column definitions.
        /// </summary>
        private int CalculateVisibleContentColumnCount()
        {
            int calculatedColumns;

            if (Host.FixedVisibleContentColumnCount > 0)
            {
                calculatedColumns = Host.FixedVisibleContentColumnCount;
            }
            else
            {
                // Subtracts the vertical scroll bar's width only when that bar is hidden.
                int horizontalScrollBarWidth = Host.VerticalScrollBar.Visible ? 0 : Host.VerticalScrollBar.Width;

                int maxWidth = TableLayoutPanel.DisplayRectangle.Width - CustomTableLayoutPanel.DefaultHeaderSize - horizontalScrollBarWidth;

                int width = maxWidth / Host.ColumnDefinitions.Count;

                if (width < Host.MinimumCellSize.Width)
                    width = Host.MinimumCellSize.Width;

                // When one cell is at least as wide as the whole area, a single column is shown.
                calculatedColumns = (width >= maxWidth ? 1 : maxWidth / width + 1);
            }

            return Math.Max(1, Math.Min(calculatedColumns, Host.ColumnDefinitions.Count));
        }

        /// <summary>
        /// With wrapping, a single row definition and fewer visible columns than definitions, the
        /// columns are folded into rows. Example: 10 column definitions with 4 visible gives
        /// ceil(10/4) = 3 content rows. Otherwise it is the number of row definitions.
        /// </summary>
        private int ContentRowCount
        {
            get
            {
                int rowDefCount = Host.RowDefinitions.Count;
                int colDefCount = Host.ColumnDefinitions.Count;

                if (Host.WrapColumns && rowDefCount == 1 && VisibleContentColumnCount < colDefCount && VisibleContentColumnCount != 0)
                    return (int)Math.Ceiling((double)colDefCount / VisibleContentColumnCount);
                return rowDefCount;
            }
        }

        /// <summary>
        /// Mirrors the column calculation with heights. Example: maxHeight 600 with 3 content rows
        /// gives height 200 and 600/200+1 = 4, capped to 3. A fixed count is capped by the row
        /// definition count instead of ContentRowCount.
        /// </summary>
        private int CalculateVisibleContentRowCount()
        {
            int calculatedRows;
            int contentRowCount;

            if (Host.FixedVisibleContentRowCount > 0)
            {
                calculatedRows = Host.FixedVisibleContentRowCount;
                contentRowCount = Host.RowDefinitions.Count;
            }
            else
            {
                contentRowCount = ContentRowCount;
                int verticalScrollBarHeight = Host.HorizontalScrollBar.Visible ? 0 : Host.HorizontalScrollBar.Height;

                int maxHeight = TableLayoutPanel.DisplayRectangle.Height - CustomTableLayoutPanel.DefaultHeaderSize - verticalScrollBarHeight;

                int height = maxHeight / contentRowCount;

                if (height < Host.MinimumCellSize.Height)
                    height = Host.MinimumCellSize.Height;

                calculatedRows = (height >= maxHeight ? 1 : maxHeight / height + 1);
            }

            return Math.Max(1, Math.Min(calculatedRows, contentRowCount));
        }

        /// <summary>
        /// Row header columns get a fixed width and content columns share the rest equally.
        /// Example: 4 content columns get 25 percent each.
        /// </summary>
        private void AutosizeTableColumns()
        {
            float columnWidthPercentage = (1f / (TableLayoutPanel.ColumnCount - TableLayoutPanel.RowHeaderColumnCount) * 100f);

            for (int i = 0; i < TableLayoutPanel.ColumnCount; i++)
            {
                if (i < TableLayoutPanel.RowHeaderColumnCount)
                    TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, CustomTableLayoutPanel.DefaultHeaderSize));
                else
                    TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, columnWidthPercentage));
            }
        }

        private void AutosizeTableRows()
        {
            // The percentage is split over every panel row below the fixed headers, including
            // interleaved header rows. Those rows become absolute, so the remaining percent rows
            // have equal weights and share the leftover height equally.
            float rowHeightPercentage = (1f / (TableLayoutPanel.RowCount - TableLayoutPanel.ColumnHeaderRowCount) * 100f);

            // it's possible that we removed a leading Column Header row from the table during the layout, so account for that.
            int firstRowModifier = TableModel.TopContentRow - 1;

            for (int i = 0; i < TableLayoutPanel.RowCount; i++)
            {
                int cellRow = i + firstRowModifier;

                if (i < TableLayoutPanel.ColumnHeaderRowCount || TableModel[TableLayoutPanel.RowHeaderColumnCount, cellRow].Type == CellType.ColumnHeader)
                    TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, CustomTableLayoutPanel.DefaultHeaderSize));
                else
                    TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, rowHeightPercentage));
            }
        }

        /// <summary>
        /// Disposes headers that this layout pass did not dequeue; they were already removed from
        /// the panel by Controls.Clear. Clearing the queues makes a second call, such as from
        /// Dispose, do nothing.
        /// </summary>
        private void CleanupControlPools()
        {
            if (m_ColumnHeaderControlPool != null)
            {
                foreach (ColumnHeaderControl control in m_ColumnHeaderControlPool)
                {
                    control.Dispose();
                }

                m_ColumnHeaderControlPool.Clear();
            }

            if (m_RowHeaderControlPool != null)
            {
                foreach (RowHeaderControl control in m_RowHeaderControlPool)
                {
                    control.Dispose();
                }

                m_RowHeaderControlPool.Clear();
            }
        }

        private void UpdateScrollBars(int visibleColumnCount, int visibleRowCount)
        {
            // With a single row definition and wrapping, the range collapses to the visible
            // count, leaving no horizontal range.
            int colCount = Host.RowDefinitions.Count == 1 && Host.WrapColumns ? visibleColumnCount : Host.ColumnDefinitions.Count;

            // The horizontal bar is never shown while columns wrap. Visibility is switched on the
            // bar's parent, and the bar's own Visible follows that parent.
            bool showHScroll = visibleColumnCount < colCount && !Host.WrapColumns;
            if (Host.HorizontalScrollBar.Visible != showHScroll)
                Host.HorizontalScrollBar.Parent.Visible = showHScroll;

            // Example: 10 column definitions with 4 visible gives a maximum of 6; Value is clamped
            // before Maximum is lowered so it never lies above it.
            int maxColRange = (colCount - visibleColumnCount);

            if (Host.HorizontalScrollBar.Value > maxColRange)
                Host.HorizontalScrollBar.Value = maxColRange;
            Host.HorizontalScrollBar.Maximum = maxColRange;

            // Vertical range counts content rows only, and runs before header rows are added to
            // the visible row count.
            int rowCount = TableModel.GetRowCount(CellType.Content);

            bool showVScroll = visibleRowCount < rowCount;
            if (Host.VerticalScrollBar.Visible != showVScroll)
                Host.VerticalScrollBar.Parent.Visible = showVScroll;

            int maxRowRange = (rowCount - visibleRowCount);

            if (Host.VerticalScrollBar.Value > maxRowRange)
                Host.VerticalScrollBar.Value = maxRowRange;
            Host.VerticalScrollBar.Maximum = maxRowRange;
        }

        #region IDisposable Members

        /// <summary>
        /// Read under the same lock that Dispose uses to set the flag.
        /// </summary>
        protected bool Disposed
        {
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// To be called when user wishes to explicitly dispose of this instance.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                // The flag is set only after Dispose(true) finishes, and the lock makes a second
                // or concurrent call do nothing.
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;

                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// To be overridden by derived class. Isolate all the dispose code for the current object.
        /// To be called by client and destructor.
        /// </summary>
        /// <param name="disposing"> disposing indicates whether it is the call from the destructor or from the client. </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit path releases the pooled controls; the finalizer passes false, so
            // no controls are touched from it.
            if (disposing)
            {
                CleanupControlPools();
            }
        }

        /// <summary>
        /// Object's destructor. This finalize method will call the client's Dispose method to destroy this object.
        /// </summary>
        ~TableLayoutEngine()
        {
            Dispose(false);
        }

        /// <summary>
        /// If this method gets called and this object has been disposed an exception will be thrown.
        /// </summary>
        protected void CheckDisposed()
        {
            // Throws ObjectDisposedException, using ToString for the object name.
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }

        #endregion IDisposable Members

        private bool m_Disposed;
    }
}
