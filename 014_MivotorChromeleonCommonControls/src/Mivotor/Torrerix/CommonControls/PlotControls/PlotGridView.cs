namespace Mivotor.Torrerix.CommonControls.PlotControls
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using Mivotor.Torrerix.CommonControls.Properties;
  using Mivotor.Common;
  using Mivotor.Common.Controls.ProgressControls;
  using Mivotor.Common.Plotting.Views.Gdi;
  using Mivotor.Common.Utilities;
  using Mivotor.DiscoveryAccess;

  /// <summary>
  /// Represents a table-like layout of independent plots, laid out by
  /// column and row definitions.
  /// </summary>
  public class PlotGridView : UserControl, ILayoutHost, IMessageFilter
  {
    private const string s_DefaultMinimumCellSize = "300,300";
    private const int WM_MOUSEHOVER = 0x02A1;
    private const int WM_MOUSELEAVE = 0x02A3;
    private const int AW_CENTER = 0x00000010;
    private const int AW_HIDE = 0x00010000;

    private readonly EventManager m_SelectionChangedManager = 
      new EventManager();
    private readonly EventManager m_LayoutUpdatedManager = new EventManager();
    private readonly EventManager m_PlotsUpdatedManager = new EventManager();
    private Size m_MinimumCellSize = new Size(300, 300);
    private int m_FixedVisibleContentColumnCount;
    private int m_FixedVisibleContentRowCount;
    private PlotPool m_PlotPool;
    private IList<KeyValuePair<Guid, string>> m_ColumnDefinitions;
    private IList<KeyValuePair<Guid, string>> m_RowDefinitions;
    private TableModel m_TableModel;
    private TableLayoutEngine m_TableLayoutEngine;
    private AutoProgressAnimator m_ProgressAninmator;

    /// <summary>
    /// Notifies whenever the selected cell changed.
    /// </summary>
    public event EventHandler SelectionChanged
    {
      add { this.m_SelectionChangedManager.Add(value); }
      remove { this.m_SelectionChangedManager.Remove(value); }
    }

    /// <summary>
    /// Notifies whenever layout changed.
    /// </summary>
    public event EventHandler LayoutUpdated
    {
      add { this.m_LayoutUpdatedManager.Add(value); }
      remove { this.m_LayoutUpdatedManager.Remove(value); }
    }

    /// <summary>
    /// Notifies whenever plots were updated.
    /// </summary>
    public event EventHandler PlotsUpdated
    {
      add { this.m_PlotsUpdatedManager.Add(value); }
      remove { this.m_PlotsUpdatedManager.Remove(value); }
    }

    /// <summary>
    /// Notifies when starting updating plots.
    /// </summary>
    public event EventHandler<DataEventArgs<IEnumerable<Tuple<Guid, Guid>>>> PrepareUpdates;

    /// <summary>
    /// Gets or sets specified minimum cell size for each column and row.
    /// </summary>
    [DefaultValue(typeof(Size), s_DefaultMinimumCellSize)]
    public Size MinimumCellSize
    {
      get { return this.m_MinimumCellSize; }
      set { this.m_MinimumCellSize = value; }
    }

    /// <summary>
    /// Gets or sets IPlotProvider, which providing plotting data.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IPlotProvider PlotProvider
    {
      get
      {
        if (this.PlotPool == null)
          return null;
        return this.PlotPool.PlotProvider;
      }
      set
      {
        // A null provider is ignored and the current pool is kept. A different provider replaces
        // the pool, and the old pool is disposed.
        if (value != null)
        {
          if (this.PlotPool == null || value != this.PlotPool.PlotProvider)
          {
            this.PlotPool = new PlotPool(value);
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a fixed column count for visible content area.
    /// If it is set to zero, a split orientation will be used to layout the table.
    /// </summary>
    [DefaultValue(0)]
    public int FixedVisibleContentColumnCount
    {
      get { return this.m_FixedVisibleContentColumnCount; }
      set
      {
        if (value != this.m_FixedVisibleContentColumnCount)
        {
          this.m_FixedVisibleContentColumnCount = value;

          // Update FixLayoutStructure as well
          this.m_TableLayoutPanel.FixedColumns = this.m_FixedVisibleContentColumnCount > 0;
        }
      }
    }

    /// <summary>
    /// Gets column count of visible content area.
    /// </summary>
    [Browsable(false)]
    public int VisibleContentColumnCount
    {
      get
      {
        if (!this.ValidLayout)
          return 0;
        return this.TableLayoutEngine.VisibleContentColumnCount;
      }
    }

    /// <summary>
    /// Gets or sets a fixed row count for visible content area.
    /// If it is set to zero, a split orientation will be used to layout the table.
    /// </summary>
    [DefaultValue(0)]
    public int FixedVisibleContentRowCount
    {
      get { return this.m_FixedVisibleContentRowCount; }
      set
      {
        if (value != this.m_FixedVisibleContentRowCount)
        {
          this.m_FixedVisibleContentRowCount = value;

          // Update FixLayoutStructure as well
          this.m_TableLayoutPanel.FixedRows = this.m_FixedVisibleContentRowCount > 0;
        }
      }
    }

    /// <summary>
    /// Gets row count of visible content area.
    /// </summary>
    [Browsable(false)]
    public int VisibleContentRowCount
    {
      get
      {
        if (!this.ValidLayout)
          return 0;
        return this.TableLayoutEngine.VisibleContentRowCount;
      }
    }

    /// <summary>
    /// Gets or sets whether to extend content area horizontally.
    /// If it is set to true, one table row may be represented in multiple
    /// table rows. Same for column header cell.
    /// </summary>
    [DefaultValue(false)]
    public bool WrapColumns { get; set; }

    /// <summary>
    /// Returns current selected IGridUpdatablePlot, which is responsible for
    /// the selected plot cell.
    /// </summary>
    [Browsable(false)]
    public IGridUpdatablePlot SelectedGridUpdatablePlot
    {
      get
      {
        if (this.PlotPool.SelectedPlotItem == null)
          return null;
        return this.PlotPool.SelectedPlotItem.Plot;
      }
    }

    /// <summary>
    /// Gets PlotPool responsible for providing new IGridUpdatablePlot instance.
    /// </summary>
    private PlotPool PlotPool
    {
      get { return this.m_PlotPool; }
      set
      {
        if (value != this.m_PlotPool)
        {
          if (this.m_PlotPool != null)
            this.m_PlotPool.Dispose();
          this.m_PlotPool = value;
        }
      }
    }

    /// <summary>
    /// Indicates if current control is in valid loading state,
    /// i.e. PlotProvider is not null and table layout definitions are not empty.
    /// </summary>
    private bool ValidLayout
    {
      // The layout counts as invalid while the owning form is minimized, so no rebuild or timer
      // runs until the form is restored.
      get
      {
        Form mainForm = this.FindForm();
        bool mainFormMinimized = mainForm != null ?
          mainForm.WindowState == FormWindowState.Minimized : false;

        return !this.IsDisposed &&
          !mainFormMinimized &&
          this.PlotProvider != null &&
          this.m_ColumnDefinitions != null && this.m_ColumnDefinitions.Any() &&
          this.m_RowDefinitions != null && this.m_RowDefinitions.Any();
      }
    }

    private TableModel TableModel
    {
      get
      {
        if (this.m_TableModel == null)
          this.m_TableModel = new TableModel();
        return this.m_TableModel;
      }
    }

    private TableLayoutEngine TableLayoutEngine
    {
      get
      {
        if (this.m_TableLayoutEngine == null)
          this.m_TableLayoutEngine = new TableLayoutEngine(this);
        return this.m_TableLayoutEngine;
      }
    }

    /// <summary>
    /// Gets or sets whether to auto hide table headers when there is a single cell layout.
    /// </summary>
    [DefaultValue(false)]
    public bool AutoHideHeaders { get; set; }

    /// <summary>
    /// Gets cached IGridUpdatablePlot instances.
    /// </summary>
    [Browsable(false)]
    public IEnumerable<IGridUpdatablePlot> ActivePlots
    {
      get
      {
        if (this.PlotPool == null)
          return Enumerable.Empty<IGridUpdatablePlot>();
        return this.PlotPool.GetActivePlotItems().Select(item => item.Plot);
      }
    }

    /// <summary>
    /// Gets visible IGridUpdatablePlot instances.
    /// </summary>
    [Browsable(false)]
    public IEnumerable<IGridUpdatablePlot> VisiblePlots
    {
      get
      {
        // In table mode only viewers with a Tag, that is ones placed in a cell, are listed. In
        // maximized mode the panel is expected to hold exactly one viewer, and Single throws
        // otherwise.
        if (this.m_PanelPlotView.Visible == false)
        {
          return this.m_TableLayoutPanel.Controls
                 .OfType<PlotViewer>()
                 .Where(viewer => viewer.Tag != null)
                 .Select(viewer => GetPlotFromViewer(viewer))
                 .Where(plot => plot != null);
        }
        else
        {
          return new[]
            {
              GetPlotFromViewer(this.m_PanelPlotView.Controls.OfType<PlotViewer>().Single())
            };
        }
      }
    }

    /// <summary>
    /// Gets or sets whether to always show column headers even if there is only one column.
    /// This property has no effects when AutoHideHeaders is set to false.
    /// </summary>
    [DefaultValue(false)]
    public bool AlwaysShowColumnHeaders { get; set; }

    /// <summary>
    /// Gets or sets whether to always show row headers even if there is only one row.
    /// This property has no effects when AutoHideHeaders is set to false.
    /// </summary>
    [DefaultValue(false)]
    public bool AlwaysShowRowHeaders { get; set; }

    /// <summary>
    /// Gets whether the layout or update request is pending.
    /// </summary>
    [Browsable(false)]
    public bool LayoutUpdatePending
    {
      get { return this.m_TimerLayout.Enabled; }
    }

    /// <summary>
    /// Initializes a new instance of <see cref="PlotGridView"/> class.
    /// </summary>
    public PlotGridView()
    {
      InitializeComponent();

      this.m_TableLayoutPanel.CellClicked +=
        OnTableCellClicked;
    }

    /// <summary>
    /// Updates column definitions and row definitions.
    /// </summary>
    /// <param name="columnDefinitions">New column definitions.</param>
    /// <param name="rowDefinitions">New row definitions.</param>
    /// <returns>true if updated; otherwise, false.</returns>
    public bool SetDefinitions(
      IEnumerable<KeyValuePair<Guid, string>> columnDefinitions,
      IEnumerable<KeyValuePair<Guid, string>> rowDefinitions
      )
    {
      if (columnDefinitions == null) throw new ArgumentNullException("columnDefinitions");
      if (rowDefinitions == null) throw new ArgumentNullException("rowDefinitions");

      // An empty side never replaces the definitions and returns false. Reassigning equal
      // sequences, compared in order, causes no rebuild either.
      if (columnDefinitions.Any() && rowDefinitions.Any())
      {
        if (this.m_ColumnDefinitions == null ||
          this.m_RowDefinitions == null ||
          this.m_ColumnDefinitions.SequenceEqual(columnDefinitions) == false ||
          this.m_RowDefinitions.SequenceEqual(rowDefinitions) == false)
        {
          this.m_ColumnDefinitions = columnDefinitions.ToList();
          this.m_RowDefinitions = rowDefinitions.ToList();
          // The model is rebuilt before the selection check so the new keys are in place. A
          // selection whose column or row vanished is cleared before the layout starts.
          BuildTableModel();

          if (this.PlotPool != null && this.PlotPool.SelectedPlotItem != null &&
            // May be the selected column not exist in new layout.
            (this.m_ColumnDefinitions.Any(
            item => item.Key == this.PlotPool.SelectedPlotItem.ColumnKey) == false ||
            // May be the selected row not exist in new layout.
            (this.m_RowDefinitions.Any(
            item => item.Key == this.PlotPool.SelectedPlotItem.RowKey) == false)))
          {
            this.PlotPool.ClearSelected();
          }

          StartLayout();
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Re-layout and re-build plot table.
    /// </summary>
    public void UpdateLayout()
    {
      UpdateLayout(false);
    }

    /// <summary>
    /// Re-layout and re-build plot table.
    /// </summary>
    /// <param name="immediate">Immediately.</param>
    public void UpdateLayout(bool immediate)
    {
      if (immediate)
      {
        OnLayoutTick(null, null);
      }
      else
      {
        StartLayout();
      }
    }

    /// <summary>
    /// Update those visible plots.
    /// </summary>
    public void UpdatePlots()
    {
      // While a rebuild is pending, updates are skipped, since the rebuild replaces the plots
      // anyway. The selected item is put first and included even if it is not active; Distinct
      // removes it when it is also active.
      if (!this.m_TimerLayout.Enabled)
      {
        PlotItem selectedItem = this.PlotPool.SelectedPlotItem;
        if (selectedItem != null)
        {
          UpdatePlots(
            new[] { selectedItem }.Union(this.PlotPool.GetActivePlotItems()).Distinct());
        }
        else
        {
          UpdatePlots(this.PlotPool.GetActivePlotItems());
        }
      }
    }

    /// <summary>
    /// Update specified plots
    /// </summary>
    /// <param name="plots">The plots to be updated.</param>
    public void UpdatePlots(IEnumerable<IGridUpdatablePlot> plots)
    {
      if (!this.m_TimerLayout.Enabled)
        UpdatePlots(this.PlotPool.GetActivePlotItems(plots));
    }

    #region Selection Functions
    /// <summary>
    /// Sets the selected cell.
    /// No change when specified column key or row key is not found in current table layout.
    /// </summary>
    /// <param name="columnKey">The column key.</param>
    /// <param name="rowKey">The row key.</param>
    public void SetSelectedCell(Guid columnKey, Guid rowKey)
    {
      SetSelectedCell(columnKey, rowKey, true);
    }

    /// <summary>
    /// Sets the selected cell.
    /// Guid.Empty is allowed if the target column/row is selection is null.
    /// </summary>
    /// <param name="columnKey">The column key.</param>
    /// <param name="rowKey">The row key.</param>
    /// <param name="scrollToView">Whether to scroll to the selected view.</param>
    public void SetSelectedCell(Guid columnKey, Guid rowKey, bool scrollToView)
    {
      if (!this.ValidLayout)
        return;

      Guid selectedColumnKey, selectedRowKey;
      if (this.PlotPool.SelectedPlotItem != null)
      {
        selectedColumnKey = this.PlotPool.SelectedPlotItem.ColumnKey;
        selectedRowKey = this.PlotPool.SelectedPlotItem.RowKey;
      }
      else
      {
        selectedColumnKey = Guid.Empty;
        selectedRowKey = Guid.Empty;
      }

      // Update new selection. Guid.Empty means to keep the last selection.
      if (columnKey != Guid.Empty)
        selectedColumnKey = columnKey;
      if (rowKey != Guid.Empty)
        selectedRowKey = rowKey;

      TableLayoutPanelCellPosition tablePosition;
      if (this.m_ColumnDefinitions.Any(item => item.Key == selectedColumnKey) &&
          this.m_RowDefinitions.Any(item => item.Key == selectedRowKey))
      {
        if (this.PlotPool.SetSelected(selectedColumnKey, selectedRowKey))
        {
          if (scrollToView)
          {
            ScrollToSelectedCell(selectedColumnKey, selectedRowKey);
          }
          // When a plot is maximized, a relayout is needed so the new selection takes over the
          // maximized panel.
          if (this.m_PanelPlotView.Visible)
          {
            StartLayout();
          }
        }

        TableLayoutPanelCellPosition modelPosition =
          this.TableModel.GetCellPosition(selectedColumnKey, selectedRowKey);
        tablePosition = ToTableCellPosition(modelPosition.Column, modelPosition.Row);
      }
      else
      {
        tablePosition = new TableLayoutPanelCellPosition();
      }
      this.m_TableLayoutPanel.UpdateSelectionState(tablePosition);
    }

    /// <summary>
    /// Clear the selection.
    /// </summary>
    public void ClearSelectedCell()
    {
      this.PlotPool.ClearSelected();
      this.m_TableLayoutPanel.UpdateSelectionState(new TableLayoutPanelCellPosition());
    }
    #endregion

    public void RaisePrepareUpdates(IEnumerable<Tuple<Guid, Guid>> updatingCellDefinitions)
    {
      EventsHelper.Fire(this.PrepareUpdates, this, new DataEventArgs<IEnumerable<Tuple<Guid, Guid>>>(updatingCellDefinitions));
    }

    #region Overrides
    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      // The filter is registered only at run time. It is removed in Dispose or on the first
      // message after disposal.
      if (!this.DesignMode)
      {
        Application.AddMessageFilter(this);
        if (this.ValidLayout)
        {
          StartLayout();
        }
      }
      base.OnLoad(e);
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnClientSizeChanged(EventArgs e)
    {
      base.OnClientSizeChanged(e);
      if (!this.IsDisposed && this.IsHandleCreated)
      {
        StartLayout();
      }
    }

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      if (this.ValidLayout)
      {
        // Identify which scroll bar should be drived with mouse wheel.

        ScrollBar mouseOnBar = null;
        if (this.m_PanelHorizontalScroll.Visible && 
          this.m_PanelHorizontalScroll.Bounds.Contains(e.Location))
        {
          mouseOnBar = this.m_HorizontalScrollBar;
        }
        else if (this.m_PanelVerticalScroll.Visible &&
          this.m_PanelVerticalScroll.Bounds.Contains(e.Location))
        {
          mouseOnBar = this.m_VerticalScrollBar;
        }

        if (mouseOnBar != null)
        {
          // Each wheel notch moves one step, clamped to the scroll bar range. A relayout happens
          // only on a real change.
          int newValue = e.Delta > 0 ?
            Math.Max(mouseOnBar.Minimum, mouseOnBar.Value - 1) :
            Math.Min(mouseOnBar.Maximum, mouseOnBar.Value + 1);

          if (mouseOnBar.Value != newValue)
          {
            mouseOnBar.Value = newValue;
            StartLayout();
          }
        }
      }
    }

    private void OnTableMouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left && ValidLayout)
      {
        // Update MinimumCellSize if size changed manually.
        if (this.m_TableLayoutPanel.Cursor == Cursors.HSplit ||
          this.m_TableLayoutPanel.Cursor == Cursors.VSplit)
        {
          if (this.m_TableLayoutPanel.ResizedColumnStyle != null)
          {
            this.MinimumCellSize = new Size(
              (int)this.m_TableLayoutPanel.ResizedColumnStyle.Width,
              this.MinimumCellSize.Height);
          }
          else if (this.m_TableLayoutPanel.ResizedRowStyle != null)
          {
            this.MinimumCellSize = new Size(
              this.MinimumCellSize.Width,
              (int)this.m_TableLayoutPanel.ResizedRowStyle.Height);
          }

          if (this.m_TableLayoutPanel.ResizedColumnStyle != null ||
            this.m_TableLayoutPanel.ResizedRowStyle != null)
            StartLayout();
        }
      }
    }

    /// <summary>
    /// Handles a click on a table cell.
    /// </summary>
    private void OnTableCellClicked(object sender, DataEventArgs<TableLayoutPanelCellPosition> e)
    {
      HandleTableCellSelectionChanged(e.Data);
    }

    /// <summary>
    /// Handles vertical scroll.
    /// </summary>
    /// <param name="sender">See event handler model.</param>
    /// <param name="e">See event handler model.</param>
    private void OnVerticalScroll(object sender, ScrollEventArgs e)
    {
      if (this.m_VerticalScrollBar.Value != e.NewValue && this.ValidLayout)
      {
        StartLayout();
      }
    }

    /// <summary>
    /// Handles horizontal scroll.
    /// </summary>
    /// <param name="sender">See event handler model.</param>
    /// <param name="e">See event handler model.</param>
    private void OnHorizontalScroll(object sender, ScrollEventArgs e)
    {
      if (this.m_HorizontalScrollBar.Value != e.NewValue && this.ValidLayout)
      {
        StartLayout();
      }
    }

    /// <summary>
    /// Runs from the layout timer, or directly when UpdateLayout is called with immediate set;
    /// sender and e may be null. The timer is stopped first so a rebuild runs once per burst of
    /// requests; a pending rebuild is dropped if the layout is no longer valid.
    /// </summary>
    private void OnLayoutTick(object sender, EventArgs e)
    {
      this.m_TimerLayout.Stop();
      if (this.ValidLayout)
      {
        // While any mouse button is held, for example during a splitter drag, the rebuild is
        // postponed by restarting the timer, so the table is never rebuilt under an active drag.
        if (Control.MouseButtons != MouseButtons.None)
        {
          this.m_TimerLayout.Start();
          return;
        }
        try
        {
          // A previous animator is disposed before a new one is created, so at most one progress
          // animator is alive. The finally block clears it again, and ILayoutHost.ProgressAnimator
          // returns null outside a rebuild.
          if (this.m_ProgressAninmator != null)
          {
            this.m_ProgressAninmator.Dispose();
            this.m_ProgressAninmator = null;
          }
          this.m_ProgressAninmator = new AutoProgressAnimator(
            this, Resources.UpdatingPlotsProgressText);
          BuildTableLayout();
        }
        finally
        {
          if (this.m_ProgressAninmator != null)
          {
            this.m_ProgressAninmator.Dispose();
            this.m_ProgressAninmator = null;
          }
        }
      }
    }

    private void OnPlotToolsToggle(object sender, EventArgs e)
    {
      HidePlotTools();
      if (this.m_PanelPlotView.Visible)
      {
        CloseMaximizedPlot();
      }
      else
      {
        MaximizePlot();
      }
    }

    private void OnPlotToolsStateChanged(object sender, EventArgs e)
    {
      UpdatePlotToolsImage();
    }
    #endregion

    /// <summary>
    /// Every layout request is funneled through this restartable timer: stopping and starting again
    /// pushes the rebuild back, so a resize or scroll burst ends in a single BuildTableLayout. No
    /// timer runs while the layout is invalid, which also keeps LayoutUpdatePending false.
    /// </summary>
    private void StartLayout()
    {
      this.m_TimerLayout.Stop();
      if (this.ValidLayout)
        this.m_TimerLayout.Start();
    }

    /// <summary>
    /// Rebuilds the visible table from the model and the scroll positions, then restores the
    /// selection highlight. While a plot is maximized, its viewer is detached first and afterwards
    /// moved back into the maximize panel, or the maximized view is closed if the selected cell is
    /// no longer shown. LayoutUpdated and PlotsUpdated are raised even when the layout step throws.
    /// </summary>
    private void BuildTableLayout()
    {
      try
      {
        // Due to SuspendLayout is a recursive Win API method which will
        // suspend layout in control hierarchy, the non-table cell control
        // in table layout must be removed before calling SuspendLayout.
        if (this.m_PanelPlotView.Visible)
        {
          this.m_PanelPlotView.SuspendLayout();
          this.m_PanelPlotView.Controls.Clear();
        }
        this.m_TableLayoutPanel.BeginUpdate();
        this.TableLayoutEngine.LayoutTable();
        if (this.AutoHideHeaders)
        {
          AutoHideTableHeaders();
        }
        else if (this.m_TableLayoutPanel.CellBorderStyle !=
          CustomTableLayoutPanel.DefaultCellBorderStyle)
        {
          // Restore headers if no longer need to auto hide.
          this.m_TableLayoutPanel.CellBorderStyle =
            CustomTableLayoutPanel.DefaultCellBorderStyle;
        }

        IGridUpdatablePlot plot = this.SelectedGridUpdatablePlot;
        // The viewer's Tag holds its table cell position. A selected plot whose viewer has no
        // position, or no selection at all, maps to a default position, which clears the
        // highlight.
        TableLayoutPanelCellPosition tablePosition = plot != null ?
          (TableLayoutPanelCellPosition?)plot.PlotViewer.Tag ??
          new TableLayoutPanelCellPosition() : new TableLayoutPanelCellPosition();

        this.m_TableLayoutPanel.UpdateSelectionState(tablePosition);
      }
      finally
      {
        // EndUpdate runs in the finally block so that BeginUpdate is always balanced, even when
        // LayoutTable throws.
        this.m_TableLayoutPanel.EndUpdate();

        if (this.m_PanelPlotView.Visible)
        {
          // The selected viewer counts as visible only if the rebuild gave it a parent. A
          // selection that scrolled out of view therefore closes the maximized view instead of
          // showing a stale plot.
          if (IsSelectedCellVisible())
          {
            IGridUpdatablePlot plotItem = SelectedGridUpdatablePlot;
            this.m_TableLayoutPanel.Controls.Remove(plotItem.PlotViewer);
            this.m_PanelPlotView.Controls.Add(plotItem.PlotViewer);
            ShowPlotTools(this.m_PanelPlotView);
          }
          else
          {
            CloseMaximizedPlot();
          }
          this.m_PanelPlotView.ResumeLayout(false);
          this.m_PanelPlotView.PerformLayout();
        }
        this.m_LayoutUpdatedManager.RaiseEvent(this);
        this.m_PlotsUpdatedManager.RaiseEvent(this);
      }
    }

    private bool IsSelectedCellVisible()
    {
      IGridUpdatablePlot plotItem = this.SelectedGridUpdatablePlot;
      return plotItem != null && plotItem.PlotViewer != null &&
        plotItem.PlotViewer.Parent != null;
    }

    /// <summary>
    /// Builds the Table Model.
    /// </summary>
    private void BuildTableModel()
    {
      if (this.ValidLayout)
      {
        // CalculateLayout must run first, because the wrap decision and columnCount depend on
        // VisibleContentColumnCount.
        this.TableLayoutEngine.CalculateLayout();

        // Clear the old model header
        this.TableModel.Clear();

        int modelRow = 0;
        bool wrapColumns = this.WrapColumns &&
          VisibleContentColumnCount < m_ColumnDefinitions.Count;
        int columnCount = wrapColumns ?
          VisibleContentColumnCount : m_ColumnDefinitions.Count;

        foreach (KeyValuePair<Guid, string> rowDefinition in this.m_RowDefinitions)
        {
          // Column header cells go in before the first definition's content rows. When wrapping,
          // they also go in before every later definition, so each block starts with its own
          // header row.
          if (modelRow < this.m_TableLayoutPanel.ColumnHeaderRowCount || wrapColumns)
          {
            // Add row header cells in following rows except the main row.
            if (modelRow > this.m_TableLayoutPanel.ColumnHeaderRowCount)
              AddRowHeaderCells(rowDefinition, modelRow);

            // Add column header cells.
            AddColumnHeaderCells(this.TableModel, modelRow, 0, columnCount);

            modelRow++;
          }

          // Set the row header cell.
          CellDefinition rowHeaderCell = new CellDefinition(
            Guid.Empty,
            rowDefinition.Key,
            rowDefinition.Value,
            CellType.RowHeader);
          // The main row header cell of this definition sits on its first content row.
          this.TableModel[this.m_TableLayoutPanel.RowHeaderColumnIndex, modelRow] = rowHeaderCell;

          if (wrapColumns)
          {
            // Returns the number of extra model rows used; the increment below then moves past the
            // last of them.
            modelRow += AddWrappedContentCells(modelRow, columnCount, rowDefinition);
          }
          else
          {
            // Add non-wrapped content cells.
            AddContentCells(this.TableModel, rowDefinition, modelRow);
          }

          modelRow++;
        }
      }
    }

    /// <summary>
    /// Places one definition's content cells, starting a new group of rows whenever
    /// VisibleContentColumnCount cells have filled the current row. Each break adds a repeated
    /// header row and a new content row, both carrying the definition's row header. The return
    /// value counts only the added rows, so a definition that fits in one row returns 0. Example: 5
    /// columns, 2 visible gives 2 breaks and returns 4.
    /// </summary>
    private int AddWrappedContentCells(
      int startCellRow,
      int headerCount,
      KeyValuePair<Guid, string> rowDefinition)
    {
      int modelRow = startCellRow;

      int modelColumn = 0;
      for (int column = 0; column < m_ColumnDefinitions.Count; column++)
      {
        KeyValuePair<Guid, string> columnDefinition = m_ColumnDefinitions[column];

        // Add content cells.
        CellDefinition cell = new CellDefinition(
          columnDefinition.Key,
          rowDefinition.Key,
          columnDefinition.Value,
          CellType.Content);
        int modelCol = modelColumn + this.m_TableLayoutPanel.RowHeaderColumnCount;
        this.TableModel[modelCol, modelRow] = cell;

        // Move to next column in the top row.
        modelColumn++;

        // Move to next table row and repeat the headers if one row cannot contain
        // all of the columns.
        if (modelColumn >= VisibleContentColumnCount &&
          column < m_ColumnDefinitions.Count - 1)
        {
          modelRow++;
          AddRowHeaderCells(rowDefinition, modelRow);
          AddColumnHeaderCells(this.TableModel, modelRow, column + 1, headerCount);

          modelRow++;
          AddRowHeaderCells(rowDefinition, modelRow);

          modelColumn = 0;
        }
      }

      return modelRow - startCellRow;
    }

    private void AddRowHeaderCells(
      KeyValuePair<Guid, string> rowDefinition,
      int cellRow)
    {
      CellDefinition rowHeaderCell = new CellDefinition(
        Guid.Empty,
        rowDefinition.Key,
        rowDefinition.Value,
        CellType.RowHeader);
      this.TableModel[this.m_TableLayoutPanel.RowHeaderColumnIndex, cellRow] = rowHeaderCell;
    }

    private void AddContentCells(
      TableModel model,
      KeyValuePair<Guid, string> rowDefinition,
      int cellRow)
    {
      for (int column = 0; column < m_ColumnDefinitions.Count; column++)
      {
        KeyValuePair<Guid, string> columnDefinition = m_ColumnDefinitions[column];
        CellDefinition cell = new CellDefinition(
          columnDefinition.Key,
          rowDefinition.Key,
          columnDefinition.Value,
          CellType.Content);
        model[this.m_TableLayoutPanel.RowHeaderColumnCount + column, cellRow] = cell;
      }
    }

    /// <summary>
    /// Writes at most headerCount column headers starting at definition startIndex, placed from the
    /// first content column onward. The loop also stops at the end of the definitions, so the last
    /// wrapped group may be shorter.
    /// </summary>
    private void AddColumnHeaderCells(
      TableModel model,
      int cellRow,
      int startIndex,
      int headerCount)
    {
      for (int column = startIndex;
        column < startIndex + headerCount && column < this.m_ColumnDefinitions.Count;
        column++)
      {
        KeyValuePair<Guid, string> columnDefinition = this.m_ColumnDefinitions[column];
        CellDefinition cell = new CellDefinition(
          columnDefinition.Key,
          Guid.Empty,
          columnDefinition.Value,
          CellType.ColumnHeader);
        model[this.m_TableLayoutPanel.RowHeaderColumnCount + column - startIndex, cellRow] = cell;
      }
    }

    /// <summary>
    /// Show the Plot Tools(maximize/close).
    /// </summary>
    /// <param name="control">The control to get the coordinates.</param>
    private void ShowPlotTools(Control control)
    {
      UpdatePlotToolsImage();
      this.m_PictureBoxPlotTools.Location = new Point(
        control.Right - this.m_PictureBoxPlotTools.Width,
        control.Top);
      this.m_PictureBoxPlotTools.BringToFront();
      this.m_PictureBoxPlotTools.Show();
    }

    /// <summary>
    /// Hide the Plot Tools(maximize/close).
    /// </summary>
    private void HidePlotTools()
    {
      if (this.m_PictureBoxPlotTools.Visible)
        this.m_PictureBoxPlotTools.Hide();
    }

    /// <summary>
    /// Update image for PictureBoxPlotTools.
    /// </summary>
    private void UpdatePlotToolsImage()
    {
      bool mouseOnTools = this.m_PictureBoxPlotTools.Bounds.Contains(
        this.PointToClient(Control.MousePosition));
      if (this.m_PanelPlotView.Visible)
      {
        // Maximized Plot
        this.m_PictureBoxPlotTools.Image = mouseOnTools ? Resources.CloseActive : Resources.Close;
      }
      else
      {
        this.m_PictureBoxPlotTools.Image = mouseOnTools ? Resources.MaximizeActive : Resources.Maximize;
      }
    }

    /// <summary>
    /// Handles the new selection when a table layout cell is clicked.
    /// </summary>
    /// <param name="tablePosition">Table position of the selected cell.</param>
    private void HandleTableCellSelectionChanged(TableLayoutPanelCellPosition tablePosition)
    {
      Guid columnKey, rowKey;
      if (this.PlotPool.SelectedPlotItem != null)
      {
        columnKey = this.PlotPool.SelectedPlotItem.ColumnKey;
        rowKey = this.PlotPool.SelectedPlotItem.RowKey;
      }
      else
      {
        columnKey = Guid.Empty;
        rowKey = Guid.Empty;
      }

      TableLayoutPanelCellPosition modelPosition = ToModelCellPosition(
        tablePosition.Column, tablePosition.Row);
      CellDefinition cell = this.TableModel[modelPosition];

      switch (cell.Type)
      {
        case CellType.Content:
          columnKey = cell.ColumnKey;
          rowKey = cell.RowKey;
          break;
        case CellType.ColumnHeader:
          columnKey = cell.ColumnKey;
          break;
        case CellType.RowHeader:
          rowKey = cell.RowKey;
          break;
      }

      if (columnKey != Guid.Empty && rowKey != Guid.Empty)
      {
        if (this.PlotPool.SetSelected(columnKey, rowKey))
        {
          this.m_SelectionChangedManager.RaiseEvent(this);
        }

        // Update selection state.
        TableLayoutPanelCellPosition position = this.TableModel.GetCellPosition(
          columnKey, rowKey);
        this.m_TableLayoutPanel.UpdateSelectionState(
          ToTableCellPosition(position.Column, position.Row));
      }
    }

    /// <summary>
    /// Auto hide column or row header if there is only one cell in this row/column.
    /// </summary>
    private void AutoHideTableHeaders()
    {
      bool needHideColumn = false, needHideRow = false;
      if (!this.AlwaysShowColumnHeaders && this.m_ColumnDefinitions.Count == 1)
      {
        foreach (ColumnHeaderControl column in
          this.m_TableLayoutPanel.Controls.OfType<ColumnHeaderControl>())
        {
          column.Hide();
        }
        // The header row and column are collapsed to zero size, not removed, so the table indices
        // stay the same.
        this.m_TableLayoutPanel.RowStyles[this.m_TableLayoutPanel.ColumnHeaderRowIndex].Height = 0;
        needHideColumn = true;
      }

      if (!this.AlwaysShowRowHeaders && this.m_RowDefinitions.Count == 1)
      {
        foreach (RowHeaderControl row in
          this.m_TableLayoutPanel.Controls.OfType<RowHeaderControl>())
        {
          row.Hide();
        }
        this.m_TableLayoutPanel.ColumnStyles[this.m_TableLayoutPanel.RowHeaderColumnIndex].Width = 0;
        needHideRow = true;
      }

      // Hide the border.
      TableLayoutPanelCellBorderStyle cellBorderStyle = needHideColumn && needHideRow ?
        TableLayoutPanelCellBorderStyle.None :
        CustomTableLayoutPanel.DefaultCellBorderStyle;
      if (this.m_TableLayoutPanel.CellBorderStyle != cellBorderStyle)
      {
        this.m_TableLayoutPanel.CellBorderStyle = cellBorderStyle;
      }
    }

    /// <summary>
    /// Close the maximized plot.
    /// </summary>
    private void CloseMaximizedPlot()
    {
      // Use animation to smooth the switching between table plots and the maximized plot.
      NativeMethods.AnimateWindow(this.m_PanelPlotView.Handle, 250, AW_CENTER | AW_HIDE);
      this.m_PanelPlotView.Hide();
      this.m_PanelPlotView.SendToBack();
      if (this.m_PanelPlotView.Controls.Count > 0)
      {
        this.m_TableLayoutPanel.SuspendLayout();
        this.m_PanelPlotView.SuspendLayout();
        PlotViewer plotViewer = this.m_PanelPlotView.Controls[0] as PlotViewer;
        this.m_PanelPlotView.Controls.Remove(plotViewer);
        // Set highlight back if it is the current plot item.
        IGridUpdatablePlot plotItem = this.SelectedGridUpdatablePlot;
        if (plotItem != null && plotViewer == plotItem.PlotViewer)
          plotViewer.BackColor = CustomTableLayoutPanel.SelectedHeaderColor;
        TableLayoutPanelCellPosition tablePosition =
          (TableLayoutPanelCellPosition)plotViewer.Tag;
        this.m_TableLayoutPanel.Controls.Add(
          plotViewer, tablePosition.Column, tablePosition.Row);
        this.m_TableLayoutPanel.ResumeLayout(false);
        this.m_TableLayoutPanel.PerformLayout();
        this.m_PanelPlotView.ResumeLayout(false);
        this.m_PanelPlotView.PerformLayout();
      }
    }

    /// <summary>
    /// Maximize the plot.
    /// </summary>
    private void MaximizePlot()
    {
      this.m_TableLayoutPanel.SuspendLayout();
      this.m_PanelPlotView.SuspendLayout();
      PlotViewer plotViewer = this.m_TableLayoutPanel.GetChildAtPoint(
        this.m_PictureBoxPlotTools.Location) as PlotViewer;
      TableLayoutPanelCellPosition tablePosition =
        (TableLayoutPanelCellPosition)plotViewer.Tag;
      HandleTableCellSelectionChanged(tablePosition);
      this.m_TableLayoutPanel.Controls.Remove(plotViewer);
      plotViewer.BackColor = CustomTableLayoutPanel.NormalHeaderColor;
      this.m_PanelPlotView.Controls.Add(plotViewer);
      this.m_PanelPlotView.ResumeLayout(false);
      this.m_PanelPlotView.PerformLayout();

      this.m_PanelPlotView.BringToFront();
      // Use animation to smooth the switching between table plots and the maximized plot.
      NativeMethods.AnimateWindow(this.m_PanelPlotView.Handle, 250, AW_CENTER);
      this.m_PanelPlotView.Show();
      this.m_TableLayoutPanel.ResumeLayout(false);
      this.m_TableLayoutPanel.PerformLayout();
      ShowPlotTools(this.m_PanelPlotView);
    }

    /// <summary>
    /// Each scroll bar moves only when the selected cell lies outside the visible content range.
    /// The new value is clamped to the scroll bar range, because assigning an out-of-range Value
    /// throws.
    /// </summary>
    private void ScrollToSelectedCell(Guid selectedColumnKey, Guid selectedRowKey)
    {
      TableLayoutPanelCellPosition selectedCellPosition =
        this.TableModel.GetCellPosition(selectedColumnKey, selectedRowKey);
      // Scroll horizontally if the selected column is not in visible content area.
      if (selectedCellPosition.Column > 0 &&
        (selectedCellPosition.Column < this.TableModel.LeftContentColumn ||
        selectedCellPosition.Column >= this.TableModel.LeftContentColumn +
        this.VisibleContentColumnCount))
      {
        this.m_HorizontalScrollBar.Value = Math.Min(
          selectedCellPosition.Column - this.m_TableLayoutPanel.RowHeaderColumnCount,
          this.m_HorizontalScrollBar.Maximum);
        StartLayout();
      }

      // Scroll vertically if the selected row is not in visible content area.
      if (selectedCellPosition.Row > 0 &&
        (selectedCellPosition.Row < this.TableModel.TopContentRow ||
        selectedCellPosition.Row >= this.TableModel.TopContentRow +
        this.VisibleContentRowCount))
      {
        // If WrapColumns, selectedCellRow will be adpated to the first repeated row header.
        int cellRow = this.WrapColumns ? this.TableModel.CountToRow(
          CellType.Content, selectedCellPosition.Row) :
          selectedCellPosition.Row - m_TableLayoutPanel.ColumnHeaderRowCount;
        this.m_VerticalScrollBar.Value = Math.Max(
          this.m_VerticalScrollBar.Minimum,
          Math.Min(cellRow, this.m_VerticalScrollBar.Maximum));
        StartLayout();
      }
    }

    /// <summary>
    /// Maps a visible table cell to a model cell by adding the scroll offsets (LeftContentColumn,
    /// TopContentRow) after removing the header band. Results are clamped to 0, so any header cell
    /// maps to model row or column 0.
    /// </summary>
    private TableLayoutPanelCellPosition ToModelCellPosition(int column, int row)
    {
      int modelColumn = this.TableModel.LeftContentColumn +
        (column - this.m_TableLayoutPanel.RowHeaderColumnCount);
      int modelRow = this.TableModel.TopContentRow + (row -
        this.m_TableLayoutPanel.ColumnHeaderRowCount);
      return new TableLayoutPanelCellPosition(
        Math.Max(modelColumn, 0), Math.Max(modelRow, 0));
    }

    /// <summary>
    /// This is the inverse of ToModelCellPosition. Cells scrolled off the left or top are clamped
    /// to the header position 0.
    /// </summary>
    private TableLayoutPanelCellPosition ToTableCellPosition(int column, int row)
    {
      int tableColumn = column - this.TableModel.LeftContentColumn +
        this.m_TableLayoutPanel.RowHeaderColumnCount;
      int tableRow = row - this.TableModel.TopContentRow +
        this.m_TableLayoutPanel.ColumnHeaderRowCount;
      return new TableLayoutPanelCellPosition(Math.Max(tableColumn, 0), Math.Max(tableRow, 0));
    }

    /// <summary>
    /// Updates the corresponding(with TableLayoutPanelCellPosition) plots.
    /// </summary>
    /// <param name="plotItems">Target plot items.</param>
    private void UpdatePlots(IEnumerable<PlotItem> plotItems)
    {
      // Items whose keys no longer match a current definition are skipped. Plots are updated with
      // the definition pairs, and PlotsUpdated is raised once after all of them.
      if (this.ValidLayout)
      {
        foreach (var plotItem in plotItems)
        {
          var columnDefinition = this.m_ColumnDefinitions.FirstOrDefault(
            item => item.Key == plotItem.ColumnKey);
          var rowDefinition = this.m_RowDefinitions.FirstOrDefault(
            item => item.Key == plotItem.RowKey);
          if (columnDefinition.Key != Guid.Empty &&
            rowDefinition.Key != Guid.Empty)
          {
            plotItem.Plot.Update(columnDefinition, rowDefinition);
          }
        }
        this.m_PlotsUpdatedManager.RaiseEvent(this);
      }
    }

    private IGridUpdatablePlot GetPlotFromViewer(PlotViewer plotViewer)
    {
      TableLayoutPanelCellPosition tablePosition = (TableLayoutPanelCellPosition)plotViewer.Tag;
      TableLayoutPanelCellPosition modelPosition = ToModelCellPosition(tablePosition.Column, tablePosition.Row);
      CellDefinition cell = this.TableModel[modelPosition];
      return this.PlotPool[cell.ColumnKey, cell.RowKey];
    }

    #region ILayoutHost Members
    TableModel ILayoutHost.TableModel
    {
      get { return this.TableModel; }
    }

    CustomTableLayoutPanel ILayoutHost.TableLayoutPanel
    {
      get { return m_TableLayoutPanel; }
    }

    PlotPool ILayoutHost.PlotPool
    {
      get { return this.PlotPool; }
    }

    IList<KeyValuePair<Guid, string>> ILayoutHost.ColumnDefinitions
    {
      get { return m_ColumnDefinitions; }
    }

    IList<KeyValuePair<Guid, string>> ILayoutHost.RowDefinitions
    {
      get { return m_RowDefinitions; }
    }

    bool ILayoutHost.WrapColumns
    {
      get { return this.WrapColumns; }
    }

    void ILayoutHost.BuildTableModel()
    {
      BuildTableModel();
    }

    VScrollBar ILayoutHost.VerticalScrollBar
    {
      get { return this.m_VerticalScrollBar; }
    }

    HScrollBar ILayoutHost.HorizontalScrollBar
    {
      get { return this.m_HorizontalScrollBar; }
    }
    AutoProgressAnimator ILayoutHost.ProgressAnimator
    {
      get { return m_ProgressAninmator; }
    }
    #endregion

    #region IMessageFilter Members

    /// <summary>
    /// Filters out a message before it is dispatched.
    /// </summary>
    /// <param name="m">Current message.</param>
    /// <returns>Always false, so the message is dispatched.</returns>
    protected virtual bool PreFilterMessage(ref Message m)
    {
      // Deal with plot tools issue.
      if (this.IsDisposed)
      {
        Application.RemoveMessageFilter(this);
        return false;
      }

      if (this.m_PanelPlotView.Visible == false)
      {
        switch (m.Msg)
        {
          case WM_MOUSEHOVER:
            if (this.VisibleContentColumnCount > 1 || this.VisibleContentRowCount > 1)
            {
              Point mousePosition = this.m_TableLayoutPanel.PointToClient(
                Control.MousePosition);
              Control target = this.m_TableLayoutPanel.GetChildAtPoint(mousePosition);
              if (target is PlotViewer)
              {
                ShowPlotTools(target as PlotViewer);
              }
            }

            break;
          case WM_MOUSELEAVE:
            Point currentMousePosition = this.PointToClient(Control.MousePosition);
            // Leaving a viewer for the icon itself, or for another viewer, keeps the icon shown.
            if (!this.m_PictureBoxPlotTools.Bounds.Contains(currentMousePosition))
            {
              Control target = this.m_TableLayoutPanel.GetChildAtPoint(currentMousePosition);
              if (!(target is PlotViewer))
                HidePlotTools();
            }

            break;
          default:
            break;
        }
      }

      return false;
    }

    /// <summary>
    /// Filters out a message before it is dispatched.
    /// </summary>
    /// <param name="m">Current message.</param>
    /// <returns>Always false, so the message is dispatched.</returns>
    bool IMessageFilter.PreFilterMessage(ref Message m)
    {
      return PreFilterMessage(ref m);
    }

    #endregion

    /// <summary>
    /// See base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Application.RemoveMessageFilter(this);
        // Setting the pool to null disposes the current pool through the PlotPool setter.
        this.PlotPool = null;
        if (this.m_TableLayoutEngine != null)
        {
          this.m_TableLayoutEngine.Dispose();
        }
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private IContainer components;
    private CustomTableLayoutPanel m_TableLayoutPanel;
    private Timer m_TimerLayout;
    private HScrollBar m_HorizontalScrollBar;
    private Panel m_PanelHorizontalScroll;
    private Panel m_PanelVerticalScroll;
    private VScrollBar m_VerticalScrollBar;
    private Panel m_PanelPlotView;
    private PictureBox m_PictureBoxPlotTools;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotGridView));
      this.m_TimerLayout = new System.Windows.Forms.Timer(this.components);
      this.m_HorizontalScrollBar = new System.Windows.Forms.HScrollBar();
      this.m_PanelHorizontalScroll = new System.Windows.Forms.Panel();
      this.m_PanelVerticalScroll = new System.Windows.Forms.Panel();
      this.m_VerticalScrollBar = new System.Windows.Forms.VScrollBar();
      this.m_PanelPlotView = new System.Windows.Forms.Panel();
      this.m_TableLayoutPanel = new CustomTableLayoutPanel();
      this.m_PictureBoxPlotTools = new System.Windows.Forms.PictureBox();
      this.m_PanelHorizontalScroll.SuspendLayout();
      this.m_PanelVerticalScroll.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxPlotTools)).BeginInit();
      this.SuspendLayout();
      // 
      // m_TimerLayout
      // 
      this.m_TimerLayout.Tick += new System.EventHandler(this.OnLayoutTick);
      // 
      // m_HorizontalScrollBar
      // 
      resources.ApplyResources(this.m_HorizontalScrollBar, "m_HorizontalScrollBar");
      this.m_HorizontalScrollBar.LargeChange = 1;
      this.m_HorizontalScrollBar.Name = "m_HorizontalScrollBar";
      this.m_HorizontalScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnHorizontalScroll);
      // 
      // m_PanelHorizontalScroll
      // 
      resources.ApplyResources(this.m_PanelHorizontalScroll, "m_PanelHorizontalScroll");
      this.m_PanelHorizontalScroll.Controls.Add(this.m_HorizontalScrollBar);
      this.m_PanelHorizontalScroll.Name = "m_PanelHorizontalScroll";
      // 
      // m_PanelVerticalScroll
      // 
      resources.ApplyResources(this.m_PanelVerticalScroll, "m_PanelVerticalScroll");
      this.m_PanelVerticalScroll.Controls.Add(this.m_VerticalScrollBar);
      this.m_PanelVerticalScroll.Name = "m_PanelVerticalScroll";
      // 
      // m_VerticalScrollBar
      // 
      resources.ApplyResources(this.m_VerticalScrollBar, "m_VerticalScrollBar");
      this.m_VerticalScrollBar.LargeChange = 1;
      this.m_VerticalScrollBar.Name = "m_VerticalScrollBar";
      this.m_VerticalScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnVerticalScroll);
      // 
      // m_PanelPlotView
      // 
      resources.ApplyResources(this.m_PanelPlotView, "m_PanelPlotView");
      this.m_PanelPlotView.Name = "m_PanelPlotView";
      // 
      // m_TableLayoutPanel
      // 
      resources.ApplyResources(this.m_TableLayoutPanel, "m_TableLayoutPanel");
      this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
      this.m_TableLayoutPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnTableMouseUp);
      // 
      // m_PictureBoxPlotTools
      // 
      this.m_PictureBoxPlotTools.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.m_PictureBoxPlotTools, "m_PictureBoxPlotTools");
      this.m_PictureBoxPlotTools.Name = "m_PictureBoxPlotTools";
      this.m_PictureBoxPlotTools.TabStop = false;
      this.m_PictureBoxPlotTools.Click += new System.EventHandler(this.OnPlotToolsToggle);
      this.m_PictureBoxPlotTools.MouseEnter += new System.EventHandler(this.OnPlotToolsStateChanged);
      this.m_PictureBoxPlotTools.MouseLeave += new System.EventHandler(this.OnPlotToolsStateChanged);
      // 
      // PlotGridView
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_PictureBoxPlotTools);
      this.Controls.Add(this.m_TableLayoutPanel);
      this.Controls.Add(this.m_PanelVerticalScroll);
      this.Controls.Add(this.m_PanelHorizontalScroll);
      this.Controls.Add(this.m_PanelPlotView);
      this.DoubleBuffered = true;
      this.Name = "PlotGridView";
      this.m_PanelHorizontalScroll.ResumeLayout(false);
      this.m_PanelVerticalScroll.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxPlotTools)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
