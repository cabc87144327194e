/*
 * Hosts the report tables in a spreadsheet control, shows and refreshes them on a timer, and
 * routes editing commands either to report-view commands or to the current table. The constructor
 * builds a ReportTables instance and hooks the workbook and timer events. Painting while
 * HiddenState is Visible starts the timer at 100 ms. The first tick that passes its guards makes
 * the tables visible and enables the control. Later ticks, every 2000 ms, re-render the current
 * table if it changed. Right-clicking widens the selection to whole columns and configures the
 * context menu, and the load methods re-lock the workbook and repoint the formula check dialog
 * after tables are replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
internal class ReportViewControl : FormulaOneSpreadsheet, IChangeCommandTarget
{
    public ReportViewControl(IDataPresentationEnvironment environment, ReportViewObject controllingObject)
    {
        // controllingObject is checked first, so when both arguments are null the exception names
        // controllingObject.
        if (null == controllingObject)
        {
            throw new ArgumentNullException("controllingObject");
        }

        if (null == environment)
        {
            throw new ArgumentNullException("environment");
        }

        m_ControllingObject = controllingObject;
        m_Environment = environment;

        //initialize control components
        this.InitializeComponent();

        // initialize reports data/visualization
        string dialogType = (Environment.ActiveCategory != null) ? Environment.ActiveCategory.ObjectTypeID : "DataProcessing";
        // Assigned through the property setter rather than the field, so the CurrentTableChanged
        // and render events are already hooked when Initialize runs. The dialog type falls back to
        // "DataProcessing" when there is no active category.
        ReportTables = new ReportTables(this, dialogType);
        ReportTables.Initialize();

        Workbook.SelectionChanged += Workbook_SelectionChanged;
        Workbook.RightClick += Workbook_RightClick;

        // Only the interval is set here; the timer is started later by
        // ShowReportTablesIfNotVisible.
        m_UpdateTimer.Interval = UpdateTimerIntervalMilliSeconds;
        m_UpdateTimer.Tick += UpdateTimer_Tick;

        // Deleting and moving ranges stay off; every load path sets these two flags again after
        // replacing or reloading the tables.
        Workbook.AllowDelete = false;
        Workbook.AllowMoveRange = false;

        // The animator drives m_ProgressPanel during table rendering, so the panel is hidden until
        // a render begins.
        m_RenderingProgressAnimator = new ProgressAnimator(m_ProgressPanel);
        m_ProgressPanel.Visible = false;

        // The control stays disabled until a timer tick makes the tables visible.
        Enabled = false;
        ScrollMouseWheel += ReportViewControl_ScrollMouseWheel;

        // The link menu item sends its commands to this control, which forwards them through its
        // IChangeCommandTarget implementation.
        linkToolStripMenuItem.ChangeCommandTarget = this;

        // The designer tooltips are kept here because right-click replaces them with "not
        // supported" hints and must be able to restore them.
        m_ToolTipDataTrendingContextMenuItem = trendDataToolStripMenuItem.ToolTipText;
        m_ToolTipScatterXYContextMenuItem = scatterXYToolStripMenuItem.ToolTipText;
    }

    public IDataPresentationEnvironment Environment
    {
        get { return m_Environment; }
    }

    internal ReportTables ReportTables
    {
        get { return m_ReportTables; }
        // Assigning the same instance does nothing, so a load that returns the existing tables
        // does not double-subscribe. For a new instance the old handlers are removed first. A new
        // value must be non-null, because its events are subscribed unconditionally.
        private set
        {
            if (m_ReportTables != value)
            {
                if (m_ReportTables != null)
                {
                    m_ReportTables.CurrentTableChanged -= ReportTables_CurrentTableChanged;
                    m_ReportTables.BeginRenderCurrentTable -= ReportTables_BeginRenderCurrentTable;
                    m_ReportTables.EndRenderCurrentTable -= ReportTables_EndRenderCurrentTable;
                }

                m_ReportTables = value;

                m_ReportTables.CurrentTableChanged += ReportTables_CurrentTableChanged;
                m_ReportTables.BeginRenderCurrentTable += ReportTables_BeginRenderCurrentTable;
                m_ReportTables.EndRenderCurrentTable += ReportTables_EndRenderCurrentTable;
            }
        }
    }

    internal ReportViewRibbonManager RibbonManager
    {
        // Created on first access and reused afterwards; Dispose only disposes it if it was ever
        // created.
        get { return m_RibbonManager ?? (m_RibbonManager = new ReportViewRibbonManager(this)); }
    }

    internal ReportViewObject ControllingObject
    {
        get { return m_ControllingObject; }
    }

    /// <summary>
    /// Set only by HiddenStateChanged; showing the tables and timer ticks both proceed only while
    /// it is Visible.
    /// </summary>
    private HiddenState HiddenState { get; set; }

    internal ReportViewCommands ReportViewCommands
    {
        get { return m_ReportViewCommands ?? (m_ReportViewCommands = new ReportViewCommands(this)); }
    }

    internal IPropertyWindowContent PropertyWindowContent
    {
        // Returns the cached content for the current table's type id, relinked to that table, or
        // null when there is no table or no usable content.
        get { return GetOrCreatePropertyWindowContent(ReportTables.CurrentTable); }
    }

    public void Activate()
    {
        ActivateRibbon();
    }

    public void Deactivate()
    {
        DeactivateRibbon();
        // Closing the dialog lets its FormClosed handler unregister the formula-check events from
        // m_ReportTables.
        CloseFormulaCheckDialog();
    }

    /// <summary>
    /// Becoming visible only invalidates, so the next OnPaint schedules the tables to be shown. Any
    /// other state stops the timer and hides them at once.
    /// </summary>
    internal void HiddenStateChanged(HiddenState before, HiddenState now)
    {
        HiddenState = now;

        if (now == HiddenState.Visible)
        {
            Invalidate();
            return;
        }

        HideReportTablesIfVisible();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        // Painting is what triggers the first display: HiddenStateChanged invalidates, and this
        // call then starts the timer.
        ShowReportTablesIfNotVisible();
    }

    /// <summary>
    /// Skips when the tables are disposed, already visible or not meant to be shown. Otherwise it
    /// keeps the control disabled and starts the timer at 100 ms so the first tick comes quickly.
    /// The tick itself switches back to 2000 ms.
    /// </summary>
    private void ShowReportTablesIfNotVisible()
    {
        if (ReportTables.IsDisposed || ReportTables.Visible || HiddenState != HiddenState.Visible)
        {
            return;
        }

        Enabled = false;
        m_UpdateTimer.Interval = UpdateTimerInitIntervalMilliSeconds;
        m_UpdateTimer.Start();
    }

    private void HideReportTablesIfVisible()
    {
        // The timer is stopped first so that no pending tick makes the tables visible again.
        m_UpdateTimer.Stop();
        Enabled = false;
        ReportTables.Visible = false;
    }

    private void ActivateRibbon()
    {
        if (!Environment.FrameControls.HasRibbon)
        {
            return;
        }

        RibbonManager.ShowRibbonPresence(ReportTables.CurrentTable);
    }

    private void DeactivateRibbon()
    {
        if (!Environment.FrameControls.HasRibbon)
        {
            return;
        }
        RibbonManager.HideRibbonPresence();
    }

    private int FindSheetByName(string name)
    {
        foreach (Mivotor.Common.Controls.ISheet sheet in Workbook.Sheets)
        {
            // The name comparison ignores case, so "Sheet1" and "SHEET1" count as the same sheet.
            // Returns -1 when nothing matches.
            if (string.Compare(sheet.Name, name, true) == 0)
                return sheet.SheetIndex;
        }
        return -1;
    }

    private string MakeUniqueSheetName(string name)
    {
        string baseName = name;
        int idx = 1;
        // Suffixes are always built from the original name, so they never nest. Example: if "Data"
        // and "Data (1)" exist, the loop tries "Data (1)" and then returns "Data (2)".
        while (FindSheetByName(name) >= 0)
        {
            name = string.Format("{0} ({1})", baseName, idx);
            idx++;
        }
        return name;
    }

    private void ReportTables_CurrentTableChanged(object sender, ReportTableEventArgs e)
    {
        // The property window and ribbon are only updated while this report view is the active
        // object; otherwise they belong to another view.
        if (Environment.ActiveObject == ControllingObject)
        {
            if (Environment.PropertyWindow.HasWindow)
            {
                SetPropertiesOfTable(ReportTables.CurrentTable, false);
            }

            if (Environment.FrameControls.HasRibbon)
            {
                RibbonManager.ChangeRibbonPresence(ReportTables.CurrentTable);
            }
        }
    }

    private void ReportTables_BeginRenderCurrentTable(object sender, EventArgs e)
    {
        // Paired with ReportTables_EndRenderCurrentTable, which stops the animation and restores
        // the default cursor.
        Cursor.Current = Cursors.WaitCursor;
        m_RenderingProgressAnimator.StartProgress(Properties.Resources.TABLE_RENDERING_PROGRESS_TEXT);
    }

    private void ReportTables_EndRenderCurrentTable(object sender, EventArgs e)
    {
        m_RenderingProgressAnimator.StopProgress();
        Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Reads the top-left cell of the selection. Table-supplied content wins. Otherwise a formula
    /// is shown wrapped in the EXCELFORMULA resource format. Without a formula, the cell value's
    /// ToString is used. Returns null when there is no current table or no selection.
    /// </summary>
    private string GetStatusLineText()
    {
        IReportTable table = ReportTables.CurrentTable;
        if (table == null) return null;

        ICellRenderer renderer = table.Renderer;
        CellRange selection = renderer.Selection;
        if (selection == null) return null;

        int row = selection.Top;
        int column = selection.Left;
        string result = table.GetCellContent(row, column);
        if (result == null)
        {
            result = renderer.GetFormula(row, column);
            if (string.IsNullOrEmpty(result))
            {
                result = renderer.GetValue(row, column).ToString();
            }
            else
            {
                result = string.Format(CultureInfo.CurrentCulture, Properties.Resources.EXCELFORMULA, result);
            }
        }

        return result;
    }

    private void Workbook_SelectionChanged(object sender, EventArgs e)
    {
        IDataPresentationStatusBar statusBar = Environment.FrameControls.StatusBar;
        // Only updates the status bar while a report view is the active object.
        if (statusBar.HasStatusBar && Environment.ActiveObject is ReportViewObject)
        {
            string statusLineText = GetStatusLineText();
            if (statusLineText == null)
                statusLineText = string.Empty;

            // "\r\n" is replaced before single '\n', so a Windows line break becomes one space
            // rather than two; multi-line cells then fit the single status line.
            statusBar.Text = statusLineText.Replace("\r\n", " ").Replace('\n', ' ');
        }
    }

    public void LoadVisualizationData(ICmSerializationSource source)
    {
        // The result goes through the ReportTables setter, which rewires the table events if a
        // different instance comes back.
        ReportTables = source.ReadObject<ReportTables>("Tables", ReportTables, false);
        Workbook.AllowDelete = false;
        Workbook.AllowMoveRange = false;

        // Points an existing formula check dialog at the tables that were just loaded.
        InitializeCheckFormulasDialog();
    }

    public void StoreVisualizationData(ICmSerializationTarget target)
    {
        // Written under the key "Tables", the same key LoadVisualizationData reads back.
        target.WriteObject("Tables", ReportTables);
    }

    internal void LoadCM6VisualizationData(XmlNode cm6DataNode)
    {
        // Loads into the existing ReportTables instance, so no event rewiring is needed, unlike
        // LoadVisualizationData.
        ReportTables.LoadCM6Tables(cm6DataNode);

        Workbook.AllowDelete = false;
        Workbook.AllowMoveRange = false;

        InitializeCheckFormulasDialog();
    }

    internal void LoadDefaultVisualizationData()
    {
        // Resets the existing tables to their defaults, as the constructor does, then restores the
        // same workbook locks and dialog binding as the other load paths.
        ReportTables.Initialize();

        Workbook.AllowDelete = false;
        Workbook.AllowMoveRange = false;

        InitializeCheckFormulasDialog();
    }

    internal void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target)
    {
        if (target == null)
        {
            throw new ArgumentNullException("target");
        }

        ReportTables.AddFormattedVisualizationTo(target);
    }

    private void UpdateTimer_Tick(object sender, EventArgs e)
    {
        // Ticks do nothing while the control is not shown. They also do nothing during a previous
        // tick, after the tables are disposed, or when there is no current table. The timer keeps
        // running in each of these cases.
        if (!Visible || HiddenState != HiddenState.Visible)
        {
            return;
        }

        if (m_AlreadyInTimer)
        {
            return;
        }

        if (m_ReportTables.IsDisposed)
        {
            return;
        }
        
        if (m_ReportTables.CurrentTable == null)
        {
            return;
        }

        // From the first tick that passes the guards onward, the interval is 2000 ms, so the 100
        // ms start-up interval applies only once per show.
        m_UpdateTimer.Interval = UpdateTimerIntervalMilliSeconds;

        try
        {
            m_AlreadyInTimer = true;

            // The first pass only makes the tables visible and enables the control; rendering
            // changes is left to later ticks.
            if (!m_ReportTables.Visible)
            {
                m_ReportTables.Visible = true;
                Enabled = true;
            }
            else
            {
                m_ReportTables.RenderCurrentTableIfChanged();
            }
        }
        finally
        {
            // Reset in finally, so an exception while rendering does not block all later ticks.
            m_AlreadyInTimer = false;
        }
    }

    /// <summary>
    /// Calls through the interface so the explicit implementations below are used; Execute runs
    /// only when MayExecute answers Yes, and the answer is returned either way.
    /// </summary>
    private MayExecuteResult TryExecuteCommand(IChangeCommand command)
    {
        IChangeCommandTarget commandTarget = this;

        MayExecuteResult result = commandTarget.MayExecute(command);
        if (result == MayExecuteResult.Yes)
        {
            commandTarget.Execute(command);
        }

        return result;
    }

    /// <summary>
    /// forceShow is true from the Table Properties menu item, which also opens the window. Table
    /// switches pass false and only swap the content.
    /// </summary>
    private void SetPropertiesOfTable(IReportTable table, bool forceShow)
    {
        IDataPresentationPropertyWindow propertyWindow = Environment.PropertyWindow;

        if (!propertyWindow.HasWindow)
        {
            return;
        }

        propertyWindow.Content = GetOrCreatePropertyWindowContent(table);

        if (forceShow)
        {
            propertyWindow.Visible = true;
        }
    }

    /// <summary>
    /// The cache is keyed by ObjectTypeID, so tables of one type share a content instance that is
    /// relinked to the given table on each call. A null from CreateReportTablePropertyWindowContent
    /// is cached too, so later calls for that type return null without recreating.
    /// </summary>
    private IPropertyWindowContent GetOrCreatePropertyWindowContent(IReportTable table)
    {
        IPropertyWindowContent propertyWindowContent = null;

        if (table != null)
        {
            string key = table.ObjectTypeID;

            if (!m_TableIdToPropertyWindow.TryGetValue(key, out propertyWindowContent))
            {
                propertyWindowContent = table.CreateReportTablePropertyWindowContent();
                m_TableIdToPropertyWindow.Add(key, propertyWindowContent);
            }

            if (propertyWindowContent != null)
            {
                // link command target to current table 
                IObjectWithChangeCommandTarget objectWithCommandTargetLink = propertyWindowContent as IObjectWithChangeCommandTarget;
                if (objectWithCommandTargetLink != null)
                {
                    objectWithCommandTargetLink.ChangeCommandTarget = table;
                }
                else
                {
                    propertyWindowContent = null;
                }
            }
        }

        return propertyWindowContent;
    }

    public void AddCommandToUndoRedoStack(IChangeCommand command)
    {
        Environment.UndoRedo.AddCommand(command, this);
    }

    /// <summary>
    /// Keeps m_CommandTargetTable pointed at the current table and returns false when there is
    /// none. Execute, MayExecute and QueryStatus call it first, so they always act on the table
    /// that is current at call time.
    /// </summary>
    private bool UpdateCommandTargetTableLink()
    {
        IChangeCommandTarget newTarget = ReportTables.CurrentTable;

        if (m_CommandTargetTable.CommandTarget != newTarget)
        {
            m_CommandTargetTable.CommandTarget = newTarget;
        }

        return newTarget != null;
    }

    void IChangeCommandTarget.Execute(IChangeCommand command)
    {
        ReportViewCommand reportViewCommand = command as ReportViewCommand;

        // Report-view commands run against this control and are then pushed onto the undo/redo
        // stack with this control as their target.
        if (reportViewCommand != null)
        {
            reportViewCommand.Execute(this);
            AddCommandToUndoRedoStack(reportViewCommand);
            return;
        }

        // Any other command is dropped silently when there is no current table.
        if (!UpdateCommandTargetTableLink())
            return;

        // delegate command to the ReportTable
        m_CommandTargetTable.Execute(command);
    }

    MayExecuteResult IChangeCommandTarget.MayExecute(IChangeCommand command)
    {
        ReportViewCommand reportViewCommand = command as ReportViewCommand;

        if (reportViewCommand != null)
        {
            // Report-view commands are shown disabled rather than hidden when they cannot run;
            // table commands are hidden when no table exists.
            return reportViewCommand.MayExecute(this) ? MayExecuteResult.Yes : MayExecuteResult.ShowDisabled;
        }

        if (!UpdateCommandTargetTableLink())
        {
            return MayExecuteResult.Hide;
        }

        // delegate command to the ReportTable
        return m_CommandTargetTable.MayExecute(command);
    }

    object IChangeCommandTarget.QueryStatus(string statusId, object parameter)
    {
        // Returns null when no current table exists.
        if (!UpdateCommandTargetTableLink())
        {
            return null;
        }

        return m_CommandTargetTable.QueryStatus(statusId, parameter);
    }

    /// <summary>
    /// Handlers attach to the m_CommandTargetTable link, not to this control.
    /// </summary>
    event EventHandler<StatusChangedEventArgs> IChangeCommandTarget.StatusChanged
    {
        add { m_CommandTargetTable.StatusChanged += value; }
        remove { m_CommandTargetTable.StatusChanged -= value; }
    }

    private void insertColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IReportTable currentTable = ReportTables.CurrentTable;
        // Uses the column selection captured at the last right-click, not the selection at the
        // time of the click.
        int columnIndex = m_CurrentContextMenuColumnSelection.SelectedColumnIndex;

        if (currentTable == null || !currentTable.CanInsertColumn(columnIndex))
            return;

        currentTable.InsertAndEditColumn(columnIndex);
    }

    private void deleteColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IReportTable currentTable = ReportTables.CurrentTable;
        ColumnSelection columnSelection = m_CurrentContextMenuColumnSelection;

        if (currentTable == null || !currentTable.CanDeleteColumn(columnSelection))
            return;

        currentTable.DeleteColumn(columnSelection);
    }

    private void appendColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IReportTable currentTable = ReportTables.CurrentTable;
        if (currentTable == null)
            return;

        // Appending is an insert at index NumberOfColumns, just past the last column. For example,
        // with 5 columns the new column gets index 5.
        int columnIndex = currentTable.NumberOfColumns;

        if (!currentTable.CanInsertColumn(columnIndex))
            return;

        currentTable.InsertAndEditColumn(columnIndex);
    }

    private void columnPropertiesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IReportTable currentTable = ReportTables.CurrentTable;
        int columnIndex = m_CurrentContextMenuColumnSelection.SelectedColumnIndex;

        if (currentTable == null || !currentTable.CanEditColumn(columnIndex))
        {
            return;
        }

        currentTable.EditColumn(columnIndex);
    }

    private void tablePropertiesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SetPropertiesOfTable(ReportTables.CurrentTable, true);
    }

    private void dataTrendingToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IReportTable currentTable = ReportTables.CurrentTable;
        if (currentTable == null)
            return;

        ChartType3DModePair pair = null;

        // Both chart menu items share this handler. The trend item passes a null pair, and the
        // scatter item passes ScatterXY with 3D mode off.
        if (sender == scatterXYToolStripMenuItem)
        {
            pair = new ChartType3DModePair(ChartType.ScatterXY, false);
        }

        currentTable.ApplyToTrendPlot(pair);
    }

    private void Workbook_RightClick(object sender, RowColumnEventArgs e)
    {
        IReportTable currentTable = ReportTables.CurrentTable;
        if (currentTable == null) 
            return;

        // adjust selection when right mouse button is used to call context menu
        CellRange oldSelectedCells = currentTable.Renderer.Selection;

        // The selected column index comes from the selection before it is widened, and the menu is
        // not shown when that index is not valid for the table.
        ColumnSelection newColumnSelection = new ColumnSelection(oldSelectedCells);
        int colIndex = newColumnSelection.SelectedColumnIndex;
        if (!currentTable.IsValidColumnIndex(colIndex))
            return;

        CellRange newSelectedCells;
        // A simple selection becomes full-height columns starting at colIndex. For example, a
        // 2-column-wide range starting at column 3 becomes columns 3 to 4, from MinimumRow to
        // MaximumRow. With sub-ranges, each one keeps its Left and Right and is widened to full
        // height.
        if (oldSelectedCells.NumberOfSubRanges == 0)
        {
            newSelectedCells = new CellRange(colIndex, currentTable.Renderer.MinimumRow, 
                colIndex + oldSelectedCells.Width - 1, currentTable.Renderer.MaximumRow);
        }
        else
        {
            List<CellRange> newColumnRangesList = new List<CellRange>();
            foreach (CellRange oldSubRange in oldSelectedCells.SubRanges)
            {
                newColumnRangesList.Add(new CellRange(oldSubRange.Left, currentTable.Renderer.MinimumRow,
                    oldSubRange.Right, currentTable.Renderer.MaximumRow));
            }

            newSelectedCells = new CellRange(newColumnRangesList);
        }

        // The widened selection is applied before the menu state is computed, so the checks below
        // see whole columns.
        currentTable.Renderer.Selection = newSelectedCells;
            
        // prepare the context menu
        bool canEditColumn = currentTable.CanEditColumn(colIndex);
        bool canInsertColumn = currentTable.CanInsertColumn(colIndex);
        // Append is checked at index NumberOfColumns, the same index
        // appendColumnToolStripMenuItem_Click uses.
        bool appendColumnPossible = currentTable.CanInsertColumn(currentTable.NumberOfColumns);

        bool canDeleteColumn = currentTable.CanDeleteColumn(newColumnSelection);

        // The table properties item needs both a property window and usable content for this
        // table.
        bool supportChangeColumnOrTableProperties = Environment.PropertyWindow.HasWindow
            && GetOrCreatePropertyWindowContent(currentTable) != null;

        SupportsDataTrendingResult supportsDataTrending = currentTable.SupportsDataTrending();
            
        // update menu emelents
        insertColumnToolStripMenuItem.Enabled = canInsertColumn;
        appendColumnToolStripMenuItem.Enabled = appendColumnPossible;
        deleteColumnToolStripMenuItem.Enabled = canDeleteColumn;
        columnPropertiesToolStripMenuItem.Enabled = canEditColumn;
        tablePropertiesToolStripMenuItem.Enabled = supportChangeColumnOrTableProperties;

        bool isNotSupportedGenerally = supportsDataTrending.IsNotSupportedGenerally;  // this checks TrendPlot and ScatterXY
        // When trending is unsupported for the table, the separator and both chart items are
        // hidden. Otherwise they are shown and enabled separately.
        toolStripSeparatorInsertTrendPlot.Visible = !isNotSupportedGenerally;

        trendDataToolStripMenuItem.Visible = !isNotSupportedGenerally;
        scatterXYToolStripMenuItem.Visible = !isNotSupportedGenerally;

        trendDataToolStripMenuItem.Enabled = supportsDataTrending.TrendPlotSupported;
        scatterXYToolStripMenuItem.Enabled = supportsDataTrending.ScatterXyChartSupported;

        // A disabled item shows why in its tooltip; an enabled one gets back the tooltip saved in
        // the constructor.
        if (!trendDataToolStripMenuItem.Enabled)
        {
            trendDataToolStripMenuItem.ToolTipText = supportsDataTrending.TrendPlotNotSupportedHint;
        }
        else
        {
            trendDataToolStripMenuItem.ToolTipText = m_ToolTipDataTrendingContextMenuItem;
        }

        if (!scatterXYToolStripMenuItem.Enabled)
        {
            scatterXYToolStripMenuItem.ToolTipText = supportsDataTrending.ScatterXyChartNotSupportedHint;
        }
        else
        {
            scatterXYToolStripMenuItem.ToolTipText = m_ToolTipScatterXYContextMenuItem;
        }

        // The link separator and item appear only for tables implementing ILinkTarget.
        bool showLinkMenu = currentTable is ILinkTarget;
        toolStripSeparator2.Visible = showLinkMenu;
        linkToolStripMenuItem.Visible = showLinkMenu;

        linkToolStripMenuItem.UpdateControls();
            
        // show menu
        m_CurrentContextMenuColumnSelection = newColumnSelection;
        // The selection is stored before showing the menu because the click handlers read it
        // later.
        contextMenuStrip1.Show(System.Windows.Forms.Cursor.Position);
    }
    
    /// <summary>
    /// Stays Empty until the first right-click that reaches the menu.
    /// </summary>
    private ColumnSelection m_CurrentContextMenuColumnSelection = ColumnSelection.Empty;

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        try
        {
            // disable some key combinations
            bool disableCheckDialog = false;
            // Ctrl+X, Ctrl+V, Delete and the two listed Shift combinations return true, which
            // marks them as handled so the spreadsheet never processes them.
            switch (keyData)
            {
                case Keys.X | Keys.Control:
                case Keys.V | Keys.Control:
                case Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift:
                case Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift:
                case Keys.Delete:
                    disableCheckDialog = true;
                    break;
            }

            if (disableCheckDialog)
            {
                return disableCheckDialog;
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }
        catch (Exception error)
        {
            // Errors are reported and the key is treated as handled, so the exception does not
            // propagate out of key processing.
            ChromeleonExceptionHandler.ReportError(error);
            return true;
        }
    }

    private void ReportViewControl_ScrollMouseWheel(object sender, ExtendedMouseWheelEventArgs e)
    {
        if (e.Control)
        {
            // zoom only when [ctrl] is pressed
            ReportViewCommands.ChangeViewScaleRelative((int)(e.Delta / 20.0));
        }
    }

    internal void ShowCheckFormulasDialog()
    {
        // A closed dialog is disposed once it has been shown, so it is rebuilt, with the layout
        // and sequence of the current context.
        if (m_FormulaCheckDialog == null || m_FormulaCheckDialog.IsDisposed)
        {
            var dataPresentationContext = new DataPresentationContextHelper(Environment.Context);
            m_FormulaCheckDialog = new FormulaCheckDialog(Environment.UndoRedo, HelpTopicId.xxCheckFormulasxx,
                dataPresentationContext.CurrentDataPresentationLayout as ICustomFormulaSource, dataPresentationContext.CurrentSequence);
            m_FormulaCheckDialog.FormClosed += OnFormulaCheckDialog_FormClosed;                   
        }

        // When the dialog first opens, it is bound to the tables, shown with this control as
        // owner, checked, and the formula-check events are registered. An open dialog is only
        // brought to the front and checked again.
        if (!m_FormulaCheckDialog.Visible)
        {
            m_FormulaCheckDialog.FormulaCheckObject = m_ReportTables;
            m_FormulaCheckDialog.Show(this);
            m_FormulaCheckDialog.CheckFormulas();
            m_ReportTables.RegisterFormulaCheckEvents();

        }
        else
        {
            m_FormulaCheckDialog.BringToFront();
            m_FormulaCheckDialog.CheckFormulas();
        } 
    }

    private void CloseFormulaCheckDialog()
    {
        if (m_FormulaCheckDialog != null)
        {
            // The reference is kept; ShowCheckFormulasDialog recreates the dialog when it finds it
            // disposed.
            m_FormulaCheckDialog.Close();
        }
    }

    internal void InitializeCheckFormulasDialog()
    {
        // update the FormulaCheckObject (since serialized report formulas / tables are loaded 
        // after the FormulaCheck dialog has been initialized from DataPresentation).
        if (m_FormulaCheckDialog != null)
        {
            m_FormulaCheckDialog.FormulaCheckObject = m_ReportTables;
        }
    }

    /// <summary>
    /// Pairs with RegisterFormulaCheckEvents in ShowCheckFormulasDialog.
    /// </summary>
    private void OnFormulaCheckDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
        m_ReportTables.UnregisterFormulaCheckEvents();
    }

    protected override void Dispose(Boolean disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            // The timer is stopped and disposed before the tables, so no tick can touch disposed
            // tables.
            m_UpdateTimer.Stop();
            m_UpdateTimer.Dispose();

            if (m_ReportTables != null)
            {
                m_ReportTables.Dispose();

                // Cached property window contents are disposed only when they implement
                // IDisposable, and only inside the m_ReportTables check.
                if (m_TableIdToPropertyWindow != null)
                {
                    foreach (IPropertyWindowContent propertyWindowContent in m_TableIdToPropertyWindow.Values)
                    {
                        IDisposable disposable = propertyWindowContent as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    m_TableIdToPropertyWindow = null;
                }
            }

            if (m_RibbonManager != null)
            {
                m_RibbonManager.Dispose();
            }

            if (m_FormulaCheckDialog != null)
            {
                // The handler is removed first, so disposing the dialog no longer calls back into
                // the already disposed tables.
                m_FormulaCheckDialog.FormClosed -= OnFormulaCheckDialog_FormClosed;
                m_FormulaCheckDialog.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Both chart menu items are wired to dataTrendingToolStripMenuItem_Click. Giving the progress
    /// panel child index 0 puts it at the front of the z-order, above the spreadsheet.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportViewControl));
        this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.insertColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.deleteColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.appendColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.columnPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.tablePropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparatorInsertTrendPlot = new System.Windows.Forms.ToolStripSeparator();
        this.trendDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.linkToolStripMenuItem = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects.ChromatogramLinkToolStripMenuItem();
        this.scatterXYToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.m_ProgressPanel = new System.Windows.Forms.Panel();
        this.contextMenuStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // contextMenuStrip1
        // 
        this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.insertColumnToolStripMenuItem,
        this.deleteColumnToolStripMenuItem,
        this.appendColumnToolStripMenuItem,
        this.toolStripSeparator1,
        this.columnPropertiesToolStripMenuItem,
        this.tablePropertiesToolStripMenuItem,
        this.toolStripSeparatorInsertTrendPlot,
        this.trendDataToolStripMenuItem,
        this.scatterXYToolStripMenuItem,
        this.toolStripSeparator2,
        this.linkToolStripMenuItem});
        this.contextMenuStrip1.Name = "contextMenuStrip1";
        resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
        // 
        // insertColumnToolStripMenuItem
        // 
        this.insertColumnToolStripMenuItem.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InsertColumn_16x16;
        this.insertColumnToolStripMenuItem.Name = "insertColumnToolStripMenuItem";
        resources.ApplyResources(this.insertColumnToolStripMenuItem, "insertColumnToolStripMenuItem");
        this.insertColumnToolStripMenuItem.Click += new System.EventHandler(this.insertColumnToolStripMenuItem_Click);
        // 
        // deleteColumnToolStripMenuItem
        // 
        this.deleteColumnToolStripMenuItem.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DeleteColumn_16x16;
        this.deleteColumnToolStripMenuItem.Name = "deleteColumnToolStripMenuItem";
        resources.ApplyResources(this.deleteColumnToolStripMenuItem, "deleteColumnToolStripMenuItem");
        this.deleteColumnToolStripMenuItem.Click += new System.EventHandler(this.deleteColumnToolStripMenuItem_Click);
        // 
        // appendColumnToolStripMenuItem
        // 
        this.appendColumnToolStripMenuItem.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AddColumn_16x16;
        this.appendColumnToolStripMenuItem.Name = "appendColumnToolStripMenuItem";
        resources.ApplyResources(this.appendColumnToolStripMenuItem, "appendColumnToolStripMenuItem");
        this.appendColumnToolStripMenuItem.Click += new System.EventHandler(this.appendColumnToolStripMenuItem_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        // 
        // columnPropertiesToolStripMenuItem
        // 
        this.columnPropertiesToolStripMenuItem.Name = "columnPropertiesToolStripMenuItem";
        resources.ApplyResources(this.columnPropertiesToolStripMenuItem, "columnPropertiesToolStripMenuItem");
        this.columnPropertiesToolStripMenuItem.Click += new System.EventHandler(this.columnPropertiesToolStripMenuItem_Click);
        // 
        // tablePropertiesToolStripMenuItem
        // 
        this.tablePropertiesToolStripMenuItem.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableProperties_32x32;
        this.tablePropertiesToolStripMenuItem.Name = "tablePropertiesToolStripMenuItem";
        resources.ApplyResources(this.tablePropertiesToolStripMenuItem, "tablePropertiesToolStripMenuItem");
        this.tablePropertiesToolStripMenuItem.Click += new System.EventHandler(this.tablePropertiesToolStripMenuItem_Click);
        // 
        // toolStripSeparatorInsertTrendPlot
        // 
        this.toolStripSeparatorInsertTrendPlot.Name = "toolStripSeparatorInsertTrendPlot";
        resources.ApplyResources(this.toolStripSeparatorInsertTrendPlot, "toolStripSeparatorInsertTrendPlot");
        // 
        // trendDataToolStripMenuItem
        // 
        this.trendDataToolStripMenuItem.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TrendPlot_16x16;
        this.trendDataToolStripMenuItem.Name = "trendDataToolStripMenuItem";
        resources.ApplyResources(this.trendDataToolStripMenuItem, "trendDataToolStripMenuItem");
        this.trendDataToolStripMenuItem.Click += new System.EventHandler(this.dataTrendingToolStripMenuItem_Click);
        // 
        // scatterXYToolStripMenuItem
        // 
        this.scatterXYToolStripMenuItem.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Scatter_16x16;
        this.scatterXYToolStripMenuItem.Name = "scatterXYToolStripMenuItem";
        resources.ApplyResources(this.scatterXYToolStripMenuItem, "scatterXYToolStripMenuItem");
        this.scatterXYToolStripMenuItem.Click += new System.EventHandler(this.dataTrendingToolStripMenuItem_Click);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
        // 
        // linkToolStripMenuItem
        // 
        this.linkToolStripMenuItem.Name = "linkToolStripMenuItem";
        resources.ApplyResources(this.linkToolStripMenuItem, "linkToolStripMenuItem");
        // 
        // m_ProgressPanel
        // 
        this.m_ProgressPanel.BackColor = System.Drawing.Color.White;
        this.m_ProgressPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        resources.ApplyResources(this.m_ProgressPanel, "m_ProgressPanel");
        this.m_ProgressPanel.Name = "m_ProgressPanel";
        // 
        // ReportViewControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_ProgressPanel);
        this.Name = "ReportViewControl";
        this.Controls.SetChildIndex(this.m_ProgressPanel, 0);
        this.contextMenuStrip1.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    /// <summary>
    /// Start-up delay for the first show, and the later interval between re-render checks.
    /// </summary>
    private const int UpdateTimerInitIntervalMilliSeconds = 100;
    private const int UpdateTimerIntervalMilliSeconds = 2000;    

    private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment m_Environment;
    private ReportViewObject m_ControllingObject;
    private ReportTables m_ReportTables;
    private ReportViewRibbonManager m_RibbonManager;
    /// <summary>
    /// Set while UpdateTimer_Tick runs, so an overlapping tick returns at once.
    /// </summary>
    private bool m_AlreadyInTimer;
    
    /// <summary>
    /// Starts with no target and is retargeted to the current table by
    /// UpdateCommandTargetTableLink.
    /// </summary>
    private readonly ChangeCommandTargetLink m_CommandTargetTable = new ChangeCommandTargetLink(null);
    private readonly Timer m_UpdateTimer = new Timer();

    private IContainer components;

    private ReportViewCommands m_ReportViewCommands;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem insertColumnToolStripMenuItem;
    private ToolStripMenuItem deleteColumnToolStripMenuItem;
    private ToolStripMenuItem appendColumnToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem columnPropertiesToolStripMenuItem;
    private ToolStripMenuItem tablePropertiesToolStripMenuItem;
    private ToolStripSeparator toolStripSeparatorInsertTrendPlot;
    private ToolStripMenuItem trendDataToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ChromatogramLinkToolStripMenuItem linkToolStripMenuItem;
    private ToolStripMenuItem scatterXYToolStripMenuItem;
    private Panel m_ProgressPanel;

    private readonly ProgressAnimator m_RenderingProgressAnimator;
    private Mivotor.Chromeleon.CommonControls.FormulaManager.FormulaCheckDialog m_FormulaCheckDialog;
    /// <summary>
    /// Property window content per table ObjectTypeID. Values may be null, and the field is set to
    /// null after disposal in Dispose.
    /// </summary>
    private Dictionary<string, IPropertyWindowContent> m_TableIdToPropertyWindow = new Dictionary<string, IPropertyWindowContent>();
    /// <summary>
    /// Designer tooltips saved in the constructor and restored by Workbook_RightClick when an item
    /// is enabled.
    /// </summary>
    private string m_ToolTipDataTrendingContextMenuItem;
    private string m_ToolTipScatterXYContextMenuItem;    
}
}
