using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Common.Utilities.Memoization;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Unknown;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.TableCommands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
  /// <summary>
  /// Base class for all report tables
  /// </summary>
  [CmDataContract]
  public abstract class ReportTableBase :
  IReportTable, IDisposable, IObjectWithTypeId, ICM6Deserializable, IChangeCommandTarget, ICmFormattedSerializable,
  ICmExtensibleDataObject, ICmSerializable, IFormulaCheckObject, IFormulaSupportObject
  {
    private enum EditMode
    {
      None,
      ToCm7,
      Cm7ToSpreadsheet,
      SpreadsheetToSpreadsheet,
      OutsideTable
    }

    private ICellRenderer m_Renderer;
    private IDataPresentationEnvironment m_Environment;
    private DataPresentationContextHelper m_ContextHelper;
    private IReportEnvironmentSettings m_ReportEnvironmentSettings;
    private int m_NumberOfVisibleBodyRows;
    private bool m_Visible;
    private bool m_Disposed;

    private EventHandler<StatusChangedEventArgs> m_StatusChanged;

    private TableSelection m_CurrentSelection;
    private ItemDependencies m_ItemDependencies;

    private bool m_InteractiveMode;
    private static CellBorderFormat m_NoBorders;

    private string m_PrinterLayoutCategoryName;
    private string m_ProcessingCategoryName;

    private bool m_IsNewTable;
    private bool m_RequiresSpreadsheetInformationCacheUpdate = true;

    private ReportTableRenderMode m_RenderMode;

    [CmDataMember(MemberName = "NumberOfBodyRows")]
    private int m_NumberOfBodyRows = 2;

    private Guid m_TableGuid = Guid.NewGuid();
    private static string TableGuidID = "TableGuid";

    /// <summary>
    /// The user readable type of the report table (eg. Text).
    /// </summary>
    protected abstract string TableType { get; }

    /// <summary>
    /// The maximum number of columns in the table.
    /// </summary>
    protected abstract int NumberOfColumns { get; }

    /// <summary>
    /// The number of header rows.
    /// </summary>
    protected abstract int NumberOfHeaderRows { get; }

    /// <summary>
    /// The number of footer rows.
    /// </summary>
    protected abstract int NumberOfFooterRows { get; }

    /// <summary>
    /// Creates the context in which the formulas of the table are computed.
    /// </summary>
    protected abstract IReportObject CreateReportContext();

    /// <summary>
    /// Is true if the report table is newly created and not yet stored in the spreadsheet.
    /// </summary>
    public bool IsNewTable
    {
      get { return m_IsNewTable; }
      set { m_IsNewTable = value; }
    }

    /// <summary>
    /// Returns an empty string when there is no environment or no category with the id.
    /// </summary>
    private string GetCategoryName(string id)
    {
      string result = string.Empty;
      if (Environment != null)
      {
        IDataPresentationCategory category = Environment.Categories.FirstOrDefault(item => item.ObjectTypeID == id);
        if (category != null)
          result = category.Name;
      }

      return result;
    }

    internal string PrinterLayoutCategoryName
    {
      get
      {
        // The name is cached only once it is non-empty. Until then, each access searches the
        // categories again.
        if (string.IsNullOrEmpty(m_PrinterLayoutCategoryName))
          m_PrinterLayoutCategoryName = GetCategoryName("PrinterLayout");
        return m_PrinterLayoutCategoryName;
      }
    }

    internal string ProcessingCategoryName
    {
      get
      {
        if (string.IsNullOrEmpty(m_ProcessingCategoryName))
          m_ProcessingCategoryName = GetCategoryName("DataProcessing");
        return m_ProcessingCategoryName;
      }
    }

    /// <summary>
    /// Hides or shows the Report Table.
    /// </summary>
    public bool Visible
    {
      get
      {
        return m_Visible;
      }

      set
      {
        if (m_Visible == value)
          return;

        m_Visible = value;
        OnVisibleChanged();
      }
    }

    /// <summary>
    /// Normal or ShowFormulas.
    /// </summary>
    public ReportTableRenderMode RenderMode
    {
      get
      {
        // Without environment settings, the table's own ShowFormulas flag decides the mode.
        if (m_ReportEnvironmentSettings == null)
        {
          if (((IReportTable)this).ShowFormulas)
            return ReportTableRenderMode.ShowFormulas;
          else
            return ReportTableRenderMode.Normal;
        }
        else
          return m_ReportEnvironmentSettings.RenderMode;
      }
    }

    /// <summary>
    /// Is true if the report table is displayed in layout mode.
    /// </summary>
    public bool LayoutModeEnabled
    {
      get
      {
        if (m_ReportEnvironmentSettings == null)
          return false;
        return m_ReportEnvironmentSettings.LayoutMode;
      }
    }

    /// <summary>
    /// The total number of rows displayed.
    /// </summary>
    protected virtual int NumberOfRows
    {
      get
      {
        return m_NumberOfBodyRows + this.NumberOfHeaderRows + this.NumberOfFooterRows;
      }
    }

    /// <summary>
    /// The number of data rows.
    /// </summary>
    protected int NumberOfBodyRows
    {
      get
      {
        return m_NumberOfBodyRows;
      }

      set
      {
        m_NumberOfBodyRows = value;
      }
    }

    /// <summary>
    /// Associated cell renderer.
    /// </summary>
    protected virtual ICellRenderer Renderer
    {
      get
      {
        return m_Renderer;
      }

      set
      {
        // Handlers are moved from the old renderer to the new one. The old renderer stops raising
        // events into this table.
        RemoveRendererEventHandlers();
        m_Renderer = value;
        AddRendererEventHandlers();
      }
    }

    /// <summary>
    /// Associated data context.
    /// </summary>
    public IDataPresentationEnvironment Environment
    {
      get
      {
        return m_Environment;
      }

      set
      {
        if (m_Environment != null)
          RemoveContextEventHandlers();

        m_Environment = value;
        // The context helper is built around the old context, so it is dropped and recreated on
        // the next access.
        m_ContextHelper = null;
        if (Environment != null)
          AddContextEventHandlers();

        OnEnvironmentChanged();
      }
    }

    /// <summary>
    /// The data context.
    /// </summary>
    protected IDataPresentationContext Context
    {
      get
      {
        if (m_Environment == null)
          return null;
        else
          return m_Environment.Context;
      }
    }

    /// <summary>
    /// Provides helper functions to access context data objects.
    /// </summary>
    protected DataPresentationContextHelper ContextHelper
    {
      get
      {
        if (m_ContextHelper == null)
          m_ContextHelper = new DataPresentationContextHelper(this.Context);
        return m_ContextHelper;
      }
    }

    /// <summary>
    /// Short name for report table.
    /// </summary>
    protected virtual string ShortTableName
    {
      get
      {
        return ReportTableFactory.GetTableTypeName(((IObjectWithTypeId)this).ObjectTypeID);
      }
    }

    /// <summary>
    /// The current selection in terms of report table columns.
    /// </summary>
    protected TableSelection CurrentSelection
    {
      get
      {
        if (m_CurrentSelection == null)
          m_CurrentSelection = new TableSelection(this);

        return m_CurrentSelection;
      }
    }

    /// <summary>
    /// Returns the dependent items.
    /// </summary>
    protected ItemDependencies ItemDependencies
    {
      get
      {
        if (m_ItemDependencies == null)
          m_ItemDependencies = new ItemDependencies();
        return m_ItemDependencies;
      }
    }

    /// <summary>
    /// Controls whether data can be modified.
    /// </summary>
    protected virtual bool InteractiveMode
    {
      get
      {
        return m_InteractiveMode;
      }

      set
      {
        m_InteractiveMode = value;
      }
    }

    /// <summary>
    /// Shared by all tables and created lazily on first use.
    /// </summary>
    private static CellBorderFormat NoBorders
    {
      get
      {
        if (m_NoBorders == null)
          m_NoBorders = new CellBorderFormat(CellBorderStyle.NoLine, CellBorderWeight.Hairline, Color.Black);

        return m_NoBorders;
      }
    }

    /// <summary>
    /// Gets the table unique identifier.
    /// </summary>
    public Guid TableGuid
    {
      get
      {
        // Reading the id never returns Guid.Empty, because an empty id is replaced on first read.
        CreateTableGuidIfEmpty();
        return m_TableGuid;
      }
      set
      {
        m_TableGuid = value;
      }
    }

    #region Table Customization

    /// <summary>
    /// Is true if the user can customize the formulas (column definitions).
    /// </summary>
    public bool IsFormulaCustomizationAllowed
    {
      get
      {
        // Outside interactive mode, only the report definition grants the privilege. In
        // interactive mode the layout is tried first, then the injection query, then the sequence.
        if (!InteractiveMode)
        {
          return HasAllowFormulaCustomizationPrivilege(ContextHelper.CurrentReportDefinition);
        }
        else
        {
          IDataItem container = ContextHelper.CurrentDataPresentationLayout ?? ContextHelper.CurrentInjectionQuery ?? (IDataItem)ContextHelper.CurrentSequence;
          return HasAllowFormulaCustomizationPrivilege(container);
        }
      }
    }

    private static bool HasAllowFormulaCustomizationPrivilege(IDataItem item)
    {
      return item != null && AccessCheck.HasPrivilege(item, "AllowFormulaCustomization");
    }

    /// <summary>
    /// True during Endedit process
    /// </summary>
    protected bool IsInEndEdit { get; private set; }

    /// <summary>
    /// True if selection is within the table border.
    /// </summary>
    protected bool WasSelectionWithinTable { get; set; }

    private bool IsRendering { get; set; }

    private bool UpdateCachedSpreadsheetColumnInformationAfterRendering { get; set; }

    #endregion // Table Customization

    #region Event Handling By Derived Class
    /// <summary>
    /// Default implementation of the OnEnvironmentChanged event handlerr.
    /// </summary>
    protected virtual void OnEnvironmentChanged()
    {
    }
    /// <summary>
    /// Default implementation of the OnPeakChanged event handler.
    /// </summary>
    protected virtual void OnPeakChanged(object sender, PeakContextData.EventArgs e)
    {
    }
    /// <summary>
    /// Default implementation of the OnFractionChanged event handler.
    /// </summary>
    protected virtual void OnFractionChanged(object sender, FractionContextData.EventArgs eventArgs)
    {
    }
    /// <summary>
    /// Default implementation of the OnChannelChanged event handler.
    /// </summary>
    protected virtual void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
    {
    }
    /// <summary>
    /// Default implementation of the OnSampleChanged event handler.
    /// </summary>
    protected virtual void OnSampleChanged(object sender, SampleContextData.EventArgs e)
    {
    }
    /// <summary>
    /// Default implementation of the OnSampleListChanged event handler.
    /// </summary>
    protected virtual void OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
    {
    }
    /// <summary>
    /// Default implementation of the OnOtherDataObjectChanged event handler.
    /// </summary>
    protected virtual void OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
    {
    }

    #endregion // Event Handling By Derived Class

    #region Event Handlers

    /// <summary>
    /// Default implementation of the OnClick event handler.
    /// </summary>
    protected virtual void OnClick(int row, int column)
    {
    }

    /// <summary>
    /// Default implementation of the OnDoubleClick event handler.
    /// </summary>
    protected virtual void OnDoubleClick(int row, int column)
    {
    }

    /// <summary>
    /// Default implementation of the OnRightClick event handler.
    /// </summary>
    protected virtual void OnRightClick(int row, int column)
    {
    }

    /// <summary>
    /// Default implementation of the OnRightDoubleClick event handler.
    /// </summary>
    protected virtual void OnRightDoubleClick(int row, int column)
    {
    }

    /// <summary>
    /// Default implementation of the OnSelectionChanged event handler.
    /// </summary>
    protected virtual void OnSelectionChanged()
    {
    }

    private void Sheet_Click(object sender, RowColumnEventArgs e)
    {
      int rendererRow = m_Renderer.SheetRowToRendererRow(e.Row);
      int rendererColumn = m_Renderer.SheetColumnToRendererColumn(e.Column);
      OnClick(rendererRow, rendererColumn);
    }

    private void Sheet_DoubleClick(object sender, RowColumnEventArgs e)
    {
      int rendererRow = m_Renderer.SheetRowToRendererRow(e.Row);
      int rendererColumn = m_Renderer.SheetColumnToRendererColumn(e.Column);
      OnDoubleClick(rendererRow, rendererColumn);
    }

    private void Sheet_RightClick(object sender, RowColumnEventArgs e)
    {
      int rendererRow = m_Renderer.SheetRowToRendererRow(e.Row);
      int rendererColumn = m_Renderer.SheetColumnToRendererColumn(e.Column);
      OnRightClick(rendererRow, rendererColumn);
    }

    private void Sheet_RightDoubleClick(object sender, RowColumnEventArgs e)
    {
      int rendererRow = m_Renderer.SheetRowToRendererRow(e.Row);
      int rendererColumn = m_Renderer.SheetColumnToRendererColumn(e.Column);
      OnRightDoubleClick(rendererRow, rendererColumn);
    }

    private void Sheet_SheetTabDblClick(object sender, EventArgs e)
    {
      // Renaming a sheet is offered only in interactive mode and only with an environment.
      if (!InteractiveMode)
        return;

      if (Environment == null)
        return;

      using (EditSheetName editSheet = new EditSheetName(m_Renderer.Sheet))
      {
        if (editSheet.ShowDialog() != DialogResult.OK)
          return;

        ChangeSheetNameCommand command = new ChangeSheetNameCommand(editSheet.SheetName);
        Execute(command);
      }
    }

    private void Workbook_SelectionChanged(object sender, EventArgs e)
    {
      OnSelectionChanged();
    }

    private void Renderer_RowsColumnsChanged(object sender, SheetChangedEventArgs e)
    {
      if (!InteractiveMode)
        return;

      InvalidateCachedSpreadsheetColumnInformation();

      // Moved or deleted formulas are reported as a delete followed by a change, so the rest only
      // runs when both the changed and the deleted events have listeners.
      if (!RequiresFormulasChangedNotification || !RequiresFormulasDeletedNotification)
        return;

      // The deleted cells themselves are reported first. Formulas below or to the right of them
      // shift, and that shift is handled next.
      if (e.ChangedType == SheetChangedType.RowDelete || e.ChangedType == SheetChangedType.ColumnDelete)
        NotifySpreadsheetFormulasDeleted(e.Range);

      CellRange movedRange = null;
      // For a row delete, the sheet's LastRow is already the new value, so adding the deleted
      // height gives back the old last row. Example: rows 5 to 7 are deleted (Height 3) and
      // LastRow is now 10, so rows 5 to 13 are reported. Every old location is reported as deleted
      // and every current one as changed.
      if (e.ChangedType == SheetChangedType.RowDelete || e.ChangedType == SheetChangedType.RowInsert)
      {
        int lastRow = Renderer.Sheet.LastRow;
        if (e.ChangedType == SheetChangedType.RowDelete)
          lastRow += e.Range.Height;

        // If the change lies below the last used row, nothing moved and nothing is reported.
        if (lastRow >= e.Range.Top)
          movedRange = new CellRange(Renderer.MinimumColumn, e.Range.Top, Renderer.Sheet.LastColumn, lastRow);
      }
      else if (e.ChangedType == SheetChangedType.ColumnDelete || e.ChangedType == SheetChangedType.ColumnInsert)
      {
        int lastColumn = Renderer.Sheet.LastColumn;
        if (e.ChangedType == SheetChangedType.ColumnDelete)
          lastColumn += e.Range.Width;

        if (lastColumn >= e.Range.Left)
          movedRange = new CellRange(e.Range.Left, Renderer.MinimumRow, lastColumn, Renderer.Sheet.LastRow);
      }

      // Locations in the shifted block are first dropped and then re-read, so listeners never keep
      // a stale address for a formula that moved.
      if (movedRange != null)
      {
        NotifySpreadsheetFormulasDeleted(movedRange);
        NotifySpreadsheetFormulasChanged(movedRange);
      }
    }

    private void Sheet_RangeMoved(object sender, RangeMovedEventArgs e)
    {
      if (!InteractiveMode)
        return;

      // If it's a copy operation we still need the formula at the old location
      if (!e.CopyFlag)
        NotifySpreadsheetFormulasDeleted(e.StartRange);

      NotifySpreadsheetFormulasChanged(e.EndRange);

      // Column positions may have moved, so any column information a derived table caches is
      // refreshed. While rendering is under way, the refresh is deferred.
      InvalidateCachedSpreadsheetColumnInformation();
    }

    private void Sheet_RangeFilled(object sender, RangeFilledEventArgs e)
    {
      if (!InteractiveMode)
        return;

      NotifySpreadsheetFormulasChanged(e.EndRange);

      InvalidateCachedSpreadsheetColumnInformation();
    }

    /// <summary>
    /// Default implementation of the OnSheetRowHeightChanged event handler.
    /// </summary>
    protected virtual void OnSheetRowHeightChanged(object sender, RowHeightChangedEventArgs e)
    {
    }

    /// <summary>
    /// Default implementation of the OnSheetRowsVisibilityChanged event handler.
    /// </summary>
    protected virtual void OnSheetRowsVisibilityChanged(object sender, RowsVisibilityChangedEventArgs e)
    {
    }

    /// <summary>
    /// Handles the end of an in-place edit. It decides which kind of change the edit is, and it may
    /// cancel the sheet's own commit. The actual table update is deferred to e.AfterEditAction, so
    /// it runs after the spreadsheet has finished its edit.
    /// </summary>
    private void Renderer_EndEdit(object sender, EditEventArgs e)
    {
      if (!InteractiveMode)
        return;

      if (e.Cancel == EditCancelOption.YesCancel)
        return;

      // Entries the renderer rejects are left to the spreadsheet's own handling. No privilege
      // check or dialog is shown for them.
      if (!Renderer.IsValidEntry(e.EditString))
        return;

      EditMode mode;
      int column;
      int row;

      try
      {
        // IsInEndEdit is visible to derived classes while CanChangeCellContent and the privilege
        // check run. The finally block clears it even on the early returns.
        IsInEndEdit = true;

        // Without the privilege the edit is rolled back entirely. The helper has already shown the
        // missing-privilege message.
        if (!CheckAndReportAllowFormulaCustomizationPrivilege(e))
        {
          e.Cancel = EditCancelOption.YesCancel;
          return;
        }

        column = e.ActiveCell.Left;
        row = e.ActiveCell.Top;
        // The row and column are sheet coordinates compared against the table size. Anything
        // beyond NumberOfColumns or NumberOfRows counts as margin and is never offered to
        // CanChangeCellContent.
        if (column < NumberOfColumns && row < NumberOfRows)
        {
          // This cell is inside (one of) the report tables
          var result = CanChangeCellContent(row, column, e.EditString);

          if (result == CellContentChangeType.None)
          {
            e.Cancel = EditCancelOption.YesCancel;
            string message = (HasEditableProperties ? Resources.ERR_CANNOT_CHANGE_TABLE_CELL_USE_PROPERTIES : Resources.ERR_CANNOT_CHANGE_TABLE_CELL);
            MessageBox.Show(message, Renderer.Sheet.Name, MessageBoxButtons.OK);
            return;
          }

          // A spreadsheet-style formula may replace a cell. If the cell currently holds a
          // column-definition formula, the user must confirm first. No is the default button, so
          // pressing Enter keeps the table formula.
          if (Mivotor.Common.ReportFormula.FormulaHelper.IsSpreadsheetFormula(e.EditString))
          {
            if (IsChromeleonFormula(row, column))
            {
              // Ask user if he really wants to change this formula. Replace it by a normal spreadsheet formula
              // or a value otherwise.
              DialogResult dialogResult = MessageBox.Show(Resources.MSG_ASK_CHANGE_TABLE_CELL, Application.ProductName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
              if (dialogResult == DialogResult.No)
              {
                e.Cancel = EditCancelOption.YesCancel;
                return;
              }
              mode = EditMode.Cm7ToSpreadsheet;
            }
            else
            {
              mode = EditMode.SpreadsheetToSpreadsheet;
            }
          }
          else
          {
            // Any other text is cancelled in the sheet and is only applied through
            // ChangeCellContent after the edit. The table then decides what the cell finally
            // shows.
            e.Cancel = EditCancelOption.YesCancel;
            mode = EditMode.ToCm7;
          }
        }
        else
        {
          // Outside of the table, e.g. In the margin area.
          mode = EditMode.OutsideTable;
        }

        // The old formula info and entry are read now, before the sheet commits the edit. The
        // deferred action needs both for the undo command and for the formula-deleted
        // notification.
        IFormulaInfo oldFormulaInfo = Renderer.GetFormulaInfo(e.ActiveCell.Top, e.ActiveCell.Left);
        var oldValue = Renderer.Entry;
        // The lambda captures mode, the old value and the old formula info. It must not re-read
        // them when it runs, because by then the cell already holds the new value.
        e.AfterEditAction = () => UpdateTableAfterEdit(mode, e.ActiveCell, e.EditString, oldValue, oldFormulaInfo);
      }
      finally
      {
        IsInEndEdit = false;
      }
    }

    /// <summary>
    /// Applies a finished edit. Everything inside the scope is recorded as one undo step named
    /// after the cell-value change.
    /// </summary>
    private void UpdateTableAfterEdit(EditMode mode, CellRange cell, string newValue, string oldValue, IFormulaInfo oldFormulaInfo)
    {
      using (UndoRedoCommandScope scope = new UndoRedoCommandScope(Environment.UndoRedo,
        Resources.COMMAND_NAME_CHANGE_CELL_VALUE,
        Resources.COMMAND_NAME_CHANGE_CELL_VALUE))
      {
        switch (mode)
        {
          // Spreadsheet formulas are stored as given and then spread over expanded columns, where
          // a derived table supports that.
          case EditMode.Cm7ToSpreadsheet:
          case EditMode.SpreadsheetToSpreadsheet:
            ChangeCellContent(cell.Top, cell.Left, newValue);
            SetSpreadsheetFormulaForExpandedColumns(cell.Top, cell.Left, newValue);
            break;
          // Only in this mode is the text converted with ToInvariantFormula before the table takes
          // it.
          case EditMode.ToCm7:
            ChangeCellContent(cell.Top, cell.Left, ToInvariantFormula(newValue));
            break;
        }

        // An undo command is added only when a spreadsheet formula was written. It restores
        // oldValue, which was captured before the edit.
        if (mode == EditMode.Cm7ToSpreadsheet || mode == EditMode.SpreadsheetToSpreadsheet)
        {
          var command = new ChangeCellValueCommand(cell.Left, cell.Top, this, oldValue, newValue);
          Environment.UndoRedo.AddCommand(command, this);
          TagAsModifiedIfInInteractiveMode();
        }

        // OutsideTable edits also reach this block, so formulas typed into the margin are reported
        // to formula listeners. If the new text is not a formula but the old one was, the old
        // location is reported as deleted.
        if (mode != EditMode.None)
        {
          SpreadsheetFormulaInfo info = Renderer.CreateFormulaInfo(cell, newValue);
          if (info != null)
          {
            NotifyFormulasChanged(new List<IFormulaInfo>() { info });
          }
          else if (oldFormulaInfo != null)
          {
            NotifyFormulasDeleted(new List<IFormulaLocation>() { oldFormulaInfo.Location });
          }
        }
      }
    }

    /// <summary>
    /// Parses the text with the current thread's parser localization and decides which string is
    /// handed to ChangeCellContent.
    /// </summary>
    private static string ToInvariantFormula(string localizedFormula)
    {
      ReportFormula formula = new ReportFormula(ReportFormula.CreateCurrentThreadParserLocalization(), localizedFormula);
      if (formula.ParseError == null)
        return formula.InvariantFormula;
      else
        return localizedFormula;
    }

    /// <summary>
    /// Overridden by derived class to handle updating the spreadsheet formulas for columns that might contain multiple columns.
    /// </summary>
    /// <param name="row">Renderer row of the cell changed.</param>
    /// <param name="column">Renderer column of the cell changed.</param>
    /// <param name="newValue">The new formula.</param>
    /// <returns>True if columns has been expanded. Othterwise false.</returns>
    protected virtual bool SetSpreadsheetFormulaForExpandedColumns(int row, int column, string newValue)
    {
      return false;
    }

    /// <summary>
    /// Checks privilege and reports the problem to the user if it does not apply.
    /// </summary>
    /// <param name="e">Target object for any modification.</param>
    private bool CheckAndReportAllowFormulaCustomizationPrivilege(EditEventArgs e)
    {
      // This checks only the current data presentation layout. IsFormulaCustomizationAllowed falls
      // back to other containers, so the two can answer differently for the same context.
      try
      {
        IDataItem container = ContextHelper.CurrentDataPresentationLayout;
        AccessCheck.CheckPrivilege(container, "AllowFormulaCustomization");
        return true;
      }
      catch (Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
      {
        e.Cancel = EditCancelOption.YesCancel;
        Chromeleon.UserManager.UserInterface.MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
      }

      return false;
    }

    /// <summary>
    /// Default implementation of the OnVisibleChanged event handler.
    /// </summary>
    protected virtual void OnVisibleChanged()
    {
    }

    #endregion /Event Handlers

    #region Protected Utilities

    #region Render Table
    /// <summary>
    /// Default implementation of the CreateTableProperties event handler.
    /// </summary>
    protected virtual IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
    {
      return null;
    }
    #endregion // Render Table

    #region Cell Access, -Formatting

    /// <summary>
    /// Update number of body rows.
    /// </summary>
    /// <param name="newRowCount">Desired number of data rows.</param>
    protected void ChangeNumberOfBodyRows(int newRowCount)
    {
      // Unhide hidden rows, so we won't hide them accidentally
      this.Renderer.Sheet.UnhideRows(this.Renderer.RendererRowToSheetRow(NumberOfHeaderRows), m_NumberOfBodyRows);

      // When the count is unchanged, only the visible count is reset and the sheet is left alone.
      if (m_NumberOfBodyRows == newRowCount)
      {
        this.m_NumberOfVisibleBodyRows = m_NumberOfBodyRows;
        return;
      }

      int limitedRowCount;
      limitedRowCount = newRowCount;
      // The table always keeps at least two body rows in the sheet. Smaller requests are shown by
      // hiding rows further down.
      if (limitedRowCount < 2)
        limitedRowCount = 2;

      // Update spreadsheet
      int inc = limitedRowCount - m_NumberOfBodyRows;
      // New rows are inserted at header + 1 and filled from there, so the first body row stays in
      // place and the new rows take its content.
      if (inc > 0)
      {
        // - Add
        int rowToCopyFrom = NumberOfHeaderRows + 1;
        this.Renderer.InsertAndFillRows(rowToCopyFrom, inc, true);
      }
      else if (inc < 0)
      {
        // - Delete
        int rowToCopyFrom = NumberOfHeaderRows + 1;
        // Example: with one header row and inc = -3, rows 2 to 4 are removed (2 - (-3) - 1 = 4).
        // The first body row is never deleted.
        int rowToDeleteTo = rowToCopyFrom - inc - 1;
        this.Renderer.DeleteRange(ShiftType.ShiftCellsUp, new CellRange(0, rowToCopyFrom, 0, rowToDeleteTo));
      }

      // Update member
      this.m_NumberOfVisibleBodyRows = m_NumberOfBodyRows;
      // With 0 or 1 requested rows, 2 or 1 of the two kept body rows are hidden. For example,
      // newRowCount 0 with 3 header rows hides rows 3 and 4. Their column-definition cells are set
      // to "n.a." so nothing is evaluated for rows that do not exist.
      if (newRowCount < 2)
      {
        // For some reason, we don't have enough data rows.
        // Lets hide the remaining rows and workaround the resulting problems.
        int count = 2 - newRowCount;
        int sheetRow = NumberOfHeaderRows + newRowCount;

        // Hide the spreadsheet rows
        this.Renderer.Sheet.HideRows(this.Renderer.RendererRowToSheetRow(sheetRow), count);

        // The following rows are almost consistent in representing the report table.
        // The only issue is that everything is based on the assumption that data rows are present.
        // With no data rows present we just fake the table consistency.
        // 1) Replace all formulas evaluating per data row by a constant value.
        for (int i = 0; i < count; i++)
        {
          for (int j = 0; j < NumberOfColumns; j++)
          {
            if (IsChromeleonFormula(i + sheetRow, j))
              this.SetCellValue(i + sheetRow, j, "n.a.");
          }
        }

        // 2) Fake member to think the sheet has the "NumberOfBodyRows" we support.
        this.m_NumberOfVisibleBodyRows -= count;
      }

      // This is computed with the size before m_NumberOfBodyRows is updated below.
      WasSelectionWithinTable = IsSelectionWithinTable(this.NumberOfRows, this.NumberOfColumns);

      // The stored count is the clamped value, so NumberOfBodyRows never reports less than 2, even
      // when rows are hidden.
      m_NumberOfBodyRows = limitedRowCount;
      SelectCurrentColumn();
    }

    /// <summary>
    /// Sets a string in the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetCellValue(int row, int column, String value)
    {
      Renderer.SetValue(row, column, value);
    }

    /// <summary>
    /// Sets a double in the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetCellValue(int row, int column, Double value)
    {
      Renderer.SetValue(row, column, value);
    }

    /// <summary>
    /// Sets a Time in the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetCellValue(int row, int column, ReportDateTimeOffset value)
    {
      Renderer.SetValue(row, column, value.LocalDateTime);
    }

    /// <summary>
    /// Sets a Boolean in the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetCellValue(int row, int column, Boolean value)
    {
      // Booleans are written as the texts "TRUE" and "FALSE", not as a typed value.
      Renderer.SetValue(row, column, value ? "TRUE" : "FALSE");
    }

    /// <summary>
    /// Sets an error in the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="ex">Value set in cell.</param>
    protected void SetCellValue(int row, int column, System.Exception ex)
    {
      // Every exception is shown the same way: the message is not written, only "n.a.".
      Renderer.SetValue(row, column, "n.a.");
    }

    /// <summary>
    /// Sets any value in the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetCellValue(int row, int column, ReportValue value)
    {
      // A null value and any type not listed below are written as "n.a.".
      if (value == null)
      {
        SetCellValue(row, column, "n.a.");
      }
      else
      {
        // A report object is replaced by its default value before the switch, so a reference is
        // never written as itself.
        if (value.IsReportObject)
          value = value.ObjectValue.GetDefaultValue();

        switch (value.Type)
        {
          case ReportValue.ValueType.Boolean:
            SetCellValue(row, column, value.BooleanValue);
            break;
          case ReportValue.ValueType.Error:
            SetCellValue(row, column, value.ErrorValue);
            break;
          case ReportValue.ValueType.Number:
            SetCellValue(row, column, value.NumericValue);
            break;
          case ReportValue.ValueType.Text:
            SetCellValue(row, column, value.StringValue);
            break;
          case ReportValue.ValueType.Time:
            SetCellValue(row, column, value.TimeValueAdv);
            break;
          default:
            SetCellValue(row, column, "n.a.");
            break;
        }
      }
    }

    /// <summary>
    /// Computes the formula in the context and sets the result in cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="formula">Formula to be computed.</param>
    /// <param name="context">Context to be used when computing the formula.</param>
    protected void SetCellValue(int row, int column, ReportFormula formula, IReportObject context)
    {
      // A failing formula must not stop the table from rendering. The cell shows the error text
      // instead.
      try
      {
        SetCellValue(row, column, ComputeResult(formula, context));
      }
      catch (System.Exception ex)
      {
        SetCellValue(row, column, ex);
      }
    }

    /// <summary>
    /// Computes the formula in the context and returns the result.
    /// </summary>
    /// <param name="formula">Formula to be computed.</param>
    /// <param name="context">Context to be used when computing the formula.</param>
    protected ReportValue ComputeResult(ReportFormula formula, IReportObject context)
    {
      // A missing formula gives an empty text, not "n.a.". In ShowFormulas mode the formula source
      // is shown and the context is not evaluated at all.
      if (formula == null)
      {
        return new ReportValue(String.Empty);
      }
      else if (m_RenderMode == ReportTableRenderMode.ShowFormulas)
      {
        return new ReportValue(formula.Formula);
      }
      return formula.ComputeResult(context);
    }

    /// <summary>
    /// Sets the format of the specified cell.
    /// </summary>
    /// <param name="row">Row number of cell.</param>
    /// <param name="column">Column number of cell.</param>
    /// <param name="format">Format to be set for the specified cell.</param>
    protected void SetCellFormat(int row, int column, string format)
    {
      SetCellFormat(new CellRange(column, row), format);
    }

    /// <summary>
    /// Sets the format of the specified cell.
    /// </summary>
    /// <param name="range">Cell range to set the format for. Caution: No validity check is performed.</param>
    /// <param name="format">Format to be set for the specified cell.</param>
    protected void SetCellFormat(CellRange range, string format)
    {
      Renderer.SetFormat(range, format);
    }

    /// <summary>
    /// Sets a string in the specified header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetHeaderCellValue(int row, int column, String value)
    {
      SetCellValue(row, column, value);
    }

    /// <summary>
    /// Sets a double in the specified header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetHeaderCellValue(int row, int column, Double value)
    {
      SetCellValue(row, column, value);
    }

    /// <summary>
    /// Sets a Time in the specified header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetHeaderCellValue(int row, int column, ReportDateTimeOffset value)
    {
      SetCellValue(row, column, value);
    }

    /// <summary>
    /// Sets a string in the specified header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetHeaderCellValue(int row, int column, System.Exception value)
    {
      SetCellValue(row, column, value);
    }

    /// <summary>
    /// Sets a ReportValue in the specified header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetHeaderCellValue(int row, int column, ReportValue value)
    {
      SetCellValue(row, column, value);
    }

    /// <summary>
    /// Computes the formula in the context and sets the result in header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="formula">Formula to be computed.</param>
    /// <param name="context">Context to be used when computing the formula.</param>
    protected void SetHeaderCellValue(int row, int column, ReportFormula formula, IReportObject context)
    {
      // Unlike the body and footer versions, a null formula leaves the header cell as it is
      // instead of clearing it.
      if (formula != null)
        SetCellValue(row, column, formula, context);
    }

    /// <summary>
    /// Sets the format of the specified header cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to header part.</param>
    /// <param name="column">Column number of cell relative to header part.</param>
    /// <param name="format">Format to be set for the specified header cell.</param>
    protected void SetHeaderCellFormat(int row, int column, string format)
    {
      SetCellFormat(row, column, format);
    }

    /// <summary>
    /// Sets a string in the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetBodyCellValue(int row, int column, String value)
    {
      // Body rows follow the header rows. Body row 0 with 2 header rows is sheet row 2.
      SetCellValue(row + NumberOfHeaderRows, column, value);
    }

    /// <summary>
    /// Sets a double in the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetBodyCellValue(int row, int column, Double value)
    {
      SetCellValue(row + NumberOfHeaderRows, column, value);
    }

    /// <summary>
    /// Sets a Time in the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetBodyCellValue(int row, int column, ReportDateTimeOffset value)
    {
      SetCellValue(row + NumberOfHeaderRows, column, value);
    }

    /// <summary>
    /// Sets a Boolean in the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetBodyCellValue(int row, int column, Boolean value)
    {
      SetCellValue(row + NumberOfHeaderRows, column, value);
    }

    /// <summary>
    /// Sets an error in the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetBodyCellValue(int row, int column, System.Exception value)
    {
      SetCellValue(row + NumberOfHeaderRows, column, value);
    }
    /// <summary>
    /// Sets a ReportValue in the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetBodyCellValue(int row, int column, ReportValue value)
    {
      SetCellValue(row + NumberOfHeaderRows, column, value);
    }

    /// <summary>
    /// Computes the formula in the context and sets the result in body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="formula">Formula to be computed.</param>
    /// <param name="context">Context to be used when computing the formula.</param>
    protected void SetBodyCellValue(int row, int column, ReportFormula formula, IReportObject context)
    {
      SetCellValue(row + NumberOfHeaderRows, column, formula, context);
    }

    /// <summary>
    /// Sets the format of the specified body cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to body part.</param>
    /// <param name="column">Column number of cell relative to body part.</param>
    /// <param name="format">Format to be set for the specified body cell.</param>
    protected void SetBodyCellFormat(int row, int column, string format)
    {
      SetCellFormat(row + NumberOfHeaderRows, column, format);
    }

    /// <summary>
    /// Sets the format of all body cells for a column.
    /// </summary>
    /// <param name="column">The column from the first body cell (top) until the last body cell (bottom) is formatted.</param>
    /// <param name="format">The format to be set.</param>
    protected void SetBodyCellFormat(int column, string format)
    {
      int body = NumberOfBodyRows;
      // This matches the two-row minimum kept in the sheet, so the format also covers body rows
      // that are hidden.
      if (body < 2)
        body = 2;
      SetCellFormat(new CellRange(column, NumberOfHeaderRows, column, NumberOfHeaderRows + body - 1), format);
    }

    /// <summary>
    /// Sets a string in the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetFooterCellValue(int row, int column, String value)
    {
      // Footer rows follow header and body. With 1 header row and 5 body rows, footer row 0 is row
      // 6.
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, value);
    }

    /// <summary>
    /// Sets a double in the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetFooterCellValue(int row, int column, Double value)
    {
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, value);
    }

    /// <summary>
    /// Sets a Time in the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetFooterCellValue(int row, int column, ReportDateTimeOffset value)
    {
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, value);
    }

    /// <summary>
    /// Sets a Boolean in the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetFooterCellValue(int row, int column, Boolean value)
    {
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, value);
    }

    /// <summary>
    /// Sets an error in the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetFooterCellValue(int row, int column, System.Exception value)
    {
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, value);
    }

    /// <summary>
    /// Sets a ReportValue in the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="value">Value set in cell.</param>
    protected void SetFooterCellValue(int row, int column, ReportValue value)
    {
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, value);
    }

    /// <summary>
    /// Computes the formula in the context and sets the result in footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="formula">Formula to be computed.</param>
    /// <param name="context">Context to be used when computing the formula.</param>
    protected void SetFooterCellValue(int row, int column, ReportFormula formula, IReportObject context)
    {
      SetCellValue(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, formula, context);
    }

    /// <summary>
    /// Sets the format of the specified footer cell.
    /// </summary>
    /// <param name="row">Row number of cell relative to footer part.</param>
    /// <param name="column">Column number of cell relative to footer part.</param>
    /// <param name="format">Format to be set for the specified footer cell.</param>
    protected void SetFooterCellFormat(int row, int column, string format)
    {
      SetCellFormat(row + NumberOfHeaderRows + m_NumberOfBodyRows, column, format);
    }

    #endregion // Cell Access

    #region LogicUtil

    /// <summary>
    /// Default implement of rendering the table data.
    /// </summary>
    protected virtual void DoRender()
    {
    }

    /// <summary>
    /// Render table data if it's visible.
    /// </summary>
    protected virtual void Render()
    {
      // Hidden tables, tables without a renderer and environments that are shutting down are
      // skipped silently.
      if (!Visible)
        return;

      if (Renderer == null)
        return;

      if (Environment != null && Environment.State.EnvironmentState == EnvironmentState.StudioClosing)
        return;

      // Usually the rendering starts clean. But to be safe we clear the saved column infos that might
      // be invalid and not automatically adapt on invalid sheet access.
      try
      {
        // Rendering can change the sheet and raise RowsColumnsChanged or RangeFilled. IsRendering
        // makes those handlers defer the cache refresh to the finally block instead of running it
        // in the middle of DoRender.
        IsRendering = true;

        OnBeginRender();

        // The column cache is built once before the first render and then only on request.
        if (m_RequiresSpreadsheetInformationCacheUpdate)
        {
          UpdateCachedSpreadsheetColumnInformation();
          m_RequiresSpreadsheetInformationCacheUpdate = false;
        }

        // Both scopes surround only DoRender, so the begin and end events run outside them.
        using (new RawFileOperationScope())
        using (new EvaluationCacheScope())
        {
          DoRender();
        }
      }
      finally
      {
        // The finally block always clears the dependency flag and raises EndRender, even when
        // DoRender throws. Callers can therefore rely on BeginRender and EndRender arriving in
        // pairs.
        if (UpdateCachedSpreadsheetColumnInformationAfterRendering)
        {
          UpdateCachedSpreadsheetColumnInformation();
          UpdateCachedSpreadsheetColumnInformationAfterRendering = false;
        }

        ItemDependencies.HasSomethingChanged = false;
        OnEndRender();

        IsRendering = false;
      }
    }

    /// <summary>
    /// Derived class may override this function and use special logic to generate the table for the comparison contents.
    /// Default is to use the standard render process.
    /// </summary>
    /// <param name="numberOfBodyRows">Guess here.</param>
    protected virtual void RenderForComparison(int numberOfBodyRows)
    {
      // Unlike Render, this does not check Visible or the environment state, and it does not raise
      // the render events.
      if (Renderer == null)
        return;

      if (m_RequiresSpreadsheetInformationCacheUpdate)
      {
        UpdateCachedSpreadsheetColumnInformation();
        m_RequiresSpreadsheetInformationCacheUpdate = false;
      }

      ChangeNumberOfBodyRows(numberOfBodyRows);
    }

    /// <summary>
    /// Fires before the report table is rendered.
    /// </summary>
    public event EventHandler BeginRender;
    /// <summary>
    /// Fires after the report table has been rendered.
    /// </summary>
    public event EventHandler EndRender;
    /// <summary>
    /// Default event handler for BeginRender event.
    /// </summary>
    protected virtual void OnBeginRender()
    {
      Raise(BeginRender);
    }
    /// <summary>
    /// Default event handler for EndRender event.
    /// </summary>
    protected virtual void OnEndRender()
    {
      Raise(EndRender);
    }
    /// <summary>
    /// A null handler means no listeners, so nothing is raised.
    /// </summary>
    private void Raise(EventHandler handler)
    {
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Check if the respective item used as context parameter of the current report table changed and if it did re-render the report table.
    /// </summary>
    /// <returns>Returns true if the report table has been re-rendered.</returns>
    protected virtual bool RenderIfDependendItemChanged()
    {
      // Render still returns early when the table is hidden or has no renderer. This method
      // returns true in those cases anyway.
      if (HasDependendItemChanged)
      {
        Render();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Default implementation returns false to determine whether a given cell is a Chromeleon internal formula or written by the user.
    /// </summary>
    /// <param name="rowIndex">Row index of the cell to look up.</param>
    /// <param name="columnIndex">Column index of the cell to look up.</param>
    /// <returns>True if formula is a Chromeleon formula.</returns>
    public virtual bool IsChromeleonFormula(int rowIndex, int columnIndex)
    {
      return false;
    }

    /// <summary>
    /// Check if the item used as context parameter of the current report table changed.
    /// Call to this method will reset the information and the next call will return false.
    /// </summary>
    protected virtual bool HasDependendItemChanged
    {
      get
      {
        // Before any dependency has been recorded, the table always counts as changed, so the
        // first call renders.
        if (m_ItemDependencies == null)
          return true;
        else
          return m_ItemDependencies.HasSomethingChanged;
      }
    }

    #endregion // LogicUtil
    #endregion // Protected Utilities

    #region IReportTable Members

    string IReportTable.ShortTableName
    {
      get
      {
        return ShortTableName;
      }
    }

    string IObjectWithTypeId.ObjectTypeID
    {
      get
      {
        return TableType;
      }
    }

    int IReportTable.NumberOfRows
    {
      get
      {
        return NumberOfRows;
      }
    }

    int IReportTable.NumberOfColumns
    {
      get
      {
        return NumberOfColumns;
      }
    }

    int IReportTable.NumberOfHeaderRows
    {
      get
      {
        return NumberOfHeaderRows;
      }
    }

    int IReportTable.NumberOfBodyRows
    {
      get
      {
        return NumberOfBodyRows;
      }
    }

    int IReportTable.NumberOfFooterRows
    {
      get
      {
        return NumberOfFooterRows;
      }
    }

    IPropertyWindowContent IReportTable.CreateReportTablePropertyWindowContent()
    {
      return CreateTableProperties(null);
    }

    IReportTableRibbon IReportTable.CreateReportTableRibbon()
    {
      return CreateReportTableRibbon();
    }

    ICellRenderer IReportTable.Renderer
    {
      get
      {
        return Renderer;
      }
      set
      {
        Renderer = value;
      }
    }

    IDataPresentationEnvironment IReportTable.Environment
    {
      get
      {
        return Environment;
      }
      set
      {
        Environment = value;
      }
    }

    IReportEnvironmentSettings IReportTable.ReportEnvironmentSettings
    {
      get
      {
        return m_ReportEnvironmentSettings;
      }
      set
      {
        m_ReportEnvironmentSettings = value;
      }
    }

    /// <summary>
    /// Exceptions must not leave this method. On failure the table shrinks to one body row, with
    /// the message in the first cell and the other cells of that row cleared.
    /// </summary>
    void IReportTable.Render()
    {
      // Make sure an exception never leaves this function to not destroy rendering.
      try
      {
        Render();
      }
      catch (Exception ex)
      {
        // Replace the table of a table with a single cell containing the error message.
        ChangeNumberOfBodyRows(1);
        for (int i = 1; i < this.NumberOfColumns; i++)
        {
          SetBodyCellValue(0, i, String.Empty);
        }
        SetBodyCellValue(0, 0, ex.Message);
      }
    }

    /// <summary>
    /// Exceptions are passed on to the caller unchanged.
    /// </summary>
    void IReportTable.RenderForComparison(int numberOfBodyRows)
    {
      try
      {
        RenderForComparison(numberOfBodyRows);
      }
      catch (Exception)
      {
        throw;
      }
    }

    bool IReportTable.ShowFormulas
    {
      get
      {
        if (this.m_RenderMode == ReportTableRenderMode.ShowFormulas)
          return true;
        return false;
      }

      set
      {
        // Setting the current value again does nothing. A real change renders the table right
        // away.
        if (value != ((IReportTable)this).ShowFormulas)
        {
          if (value)
            this.m_RenderMode = ReportTableRenderMode.ShowFormulas;
          else
            this.m_RenderMode = ReportTableRenderMode.Normal;
          ((IReportTable)this).Render();
        }
      }
    }

    bool IReportTable.Visible
    {
      get
      {
        return this.Visible;
      }

      set
      {
        this.Visible = value;
      }
    }

    bool IReportTable.InteractiveMode
    {
      get
      {
        return this.InteractiveMode;
      }

      set
      {
        this.InteractiveMode = value;
      }
    }

    HelpTopicId IReportTable.GetHelpTopicId(int columnIndex)
    {
      // The help topic is taken from the column's content in row 0. If that formula has no help
      // id, or there is no context, the generic text-table topic is used.
      string formula = this.GetCellContent(0, columnIndex);
      var context = this.CreateReportContext();

      if (context != null)
      {
        var reportFormula = new ReportFormula(formula);
        int helpId = FormulaHelper.GetReportFormulaHelpId(reportFormula, context);
        if (helpId != -1)
          return (HelpTopicId)helpId;
      }

      return HelpTopicId.UIResults_ReportTable_TextReport;
    }

    /// <summary>
    /// Any report tables supporting editable properties overwrite this
    /// Default for report tables is returning false.
    /// </summary>
    public virtual bool HasEditableProperties
    {
      get { return false; }
    }


    /// <summary>
    /// Gets the report table ribbon.
    /// </summary>
    /// <returns>The report table ribbon..</returns>
    protected virtual IReportTableRibbon CreateReportTableRibbon()
    {
      return NoReportTableRibbon.Instance;
    }

    /// <summary>
    /// Creates the controls shown for the report table in the printer layout.
    /// </summary>
    /// <returns>The property window content and ribbon of the table.</returns>
    public virtual IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls()
    {
      IPropertyWindowContent propertyWindowContent = CreateTableProperties(null);
      IReportTableRibbon ribbonContent = CreateReportTableRibbon();
      return new TablePrinterLayoutControls(propertyWindowContent, ribbonContent);
    }

    bool IReportTable.RenderIfChanged()
    {
      return this.RenderIfDependendItemChanged();
    }

    #endregion

    #region Table Modification

    /// <summary>
    /// Default implementation returns false.
    /// </summary>
    /// <param name="columnIndex">Index of column to be edited.</param>
    /// <returns>Derived classes are expected to return true if the column entry can be edited.</returns>
    public virtual bool CanEditColumn(int columnIndex)
    {
      return false;
    }

    /// <summary>
    /// Default implementation returns immediately.
    /// </summary>
    /// <param name="columnIndex">Index of column containing the single column entry to be edited.</param>
    public virtual void EditColumn(int columnIndex)
    {
    }

    /// <summary>
    /// Default implementation returns false.
    /// </summary>
    /// <param name="columnIndex">Index of column where the new entry can be inserted.</param>
    /// <returns>Derived classes are expected to return true if the column entry can be edited.</returns>
    public virtual bool CanInsertColumn(int columnIndex)
    {
      return false;
    }

    /// <summary>
    /// Default implementation returns immediately.
    /// </summary>
    /// <param name="columnIndex">Index of column where the new entry will be inserted.</param>
    public virtual void InsertColumn(int columnIndex)
    {
    }

    /// <summary>
    /// Default implementation does nothing.
    /// </summary>
    /// <param name="columnIndex">Index of column where the new entry will be inserted.</param>
    public virtual void InsertAndEditColumn(int columnIndex)
    {
    }

    /// <summary>
    /// Default implementation returns false.
    /// </summary>
    /// <param name="selection">The user selection. Not empty and verified to apply to column headers.</param>
    /// <returns>Derived classes are expected to return true if all the entries of given selection can be deleted.</returns>
    public virtual bool CanDeleteColumn(ColumnSelection selection)
    {
      return false;
    }

    /// <summary>
    /// Default implementation does nothing.
    /// </summary>
    /// <param name="selection">The user selection. Not empty and verified to apply to column headers.</param>
    public virtual void DeleteColumn(ColumnSelection selection)
    {
    }

    /// <summary>
    /// This method is called in case a cell content has been modified.
    /// Default implementation returns CellContentChangeType.None.
    /// </summary>
    /// <param name="row">Row index of the cell to be changed. May be a data or a header row.</param>
    /// <param name="column">Column index of the cell to be changed.</param>
    /// <param name="newValue">New value for the cell. This function is expected to handle any new value even if the resulting table becomes "wrong".</param>
    /// <returns>The type of change can be computed for the given table. CellContentChangeType.None indications that the change is not supported or possible.</returns>
    public virtual CellContentChangeType CanChangeCellContent(int row, int column, string newValue)
    {
      return CellContentChangeType.None;
    }

    /// <summary>
    /// This method is called in case a cell content has been modified and no change is pending yet.
    /// Caution: Calling this function starts a pending change operation.
    /// Default implementation does nothing and returns CellContentChangeType.None.
    /// </summary>
    /// <param name="row">Row index of the cell to be changed.</param>
    /// <param name="column">Column index of the cell to be changed.</param>
    /// <param name="newValue">New value for the cell. This function is expected to handle any new value even if the resulting table becomes "wrong".</param>
    /// <returns>The type of change computed. May be different from the result of a preceeding call to CanChangeCellContent(row, column, newValue).</returns>
    public virtual CellContentChangeType ChangeCellContent(int row, int column, string newValue)
    {
      return CellContentChangeType.None;
    }
    #endregion // Table Modificaton

    #region Format Update

    /// <summary>
    /// Overload of IReportTable.BeginFormatUpdate
    /// Default implementation calls TemporaryRestore() on the CurrentSelection object.
    /// </summary>
    public virtual void BeginFormatUpdate()
    {
      if (m_CurrentSelection != null)
        m_CurrentSelection.TemporaryRestore();
    }

    /// <summary>
    /// Overload of IReportTable.FinishedFormatUpdate
    /// Default implementation calls ReSelect() on the CurrentSelection object.
    /// </summary>
    public virtual void FinishedFormatUpdate()
    {
      if (m_CurrentSelection != null)
        m_CurrentSelection.ReSelect();
    }

    /// <summary>
    /// Checks if the table supports the given type of autorepeating.
    /// </summary>
    /// <param name="autorepeatType">Given type of autorepeating.</param>
    /// <returns>True if supported. Otherwise false.</returns>
    public virtual bool SupportsAutorepeating(AutorepeatType autorepeatType)
    {
      return false;
    }

    #endregion // Format Update

    /// <summary>
    /// Gets cell contents as string. Intended to be used for all purposes except "to show it to the user".
    /// </summary>
    /// <param name="row">Row index of the requested cell.</param>
    /// <param name="column">Column index of the requested cell.</param>
    /// <returns>Content of the specified cell as string.</returns>
    public virtual string GetCellContent(int row, int column)
    {
      return null;
    }

    #region IReportTable Events
    /// <summary>
    /// Event fired whenever the report table is modified.
    /// </summary>
    public event EventHandler ReportTableChanged;
    #endregion // IReportTable Events

    /// <summary>
    /// Checks if a certain output can be generated by the report table.
    /// </summary>
    /// <returns>Result of the check.</returns>
    public virtual SupportsDataTrendingResult SupportsDataTrending()
    {
      return SupportsDataTrendingResult.NotSupportedGenerally;
    }

    /// <summary>
    /// Apply the chart type to the trend plot.
    /// </summary>
    /// <param name="chartTypeInfo">New type of chart (2D or 3D)</param>
    public virtual void ApplyToTrendPlot(Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands.ChartType3DModePair chartTypeInfo)
    {
    }

    /// <summary>
    /// Gets the current selection as a range that can be formatted independently of the table size.
    /// </summary>
    /// <returns>The formattable cell range or null if no renderer is attached.</returns>
    public virtual IFormattableCellRange GetFormattableCellRange()
    {
      if (Renderer == null)
        return null;

      ColumnInstanceLayoutInfo layoutInfo = GetColumnInstanceLayoutInfo();
      SmartTableCellRange.Anchor[] verticalAnchors = SmartTableCellRange.GetVerticalAnchors(NumberOfHeaderRows, NumberOfBodyRows, NumberOfFooterRows);
      // The vertical anchors come from header, body and footer sizes, so a saved range keeps its
      // meaning when the body row count changes.
      return new SmartTableCellRange(Renderer.Selection, layoutInfo, verticalAnchors);
    }

    /// <summary>
    /// Selects the cells described by the given formattable cell range.
    /// </summary>
    /// <param name="irange">The range to select.</param>
    public virtual void SelectFormattableCellRange(IFormattableCellRange irange)
    {
      SmartTableCellRange smartRange = irange as SmartTableCellRange;
      if (smartRange != null)
      {
        ColumnInstanceLayoutInfo layoutInfo = GetColumnInstanceLayoutInfo();
        SmartTableCellRange.Anchor[] verticalAnchors = SmartTableCellRange.GetVerticalAnchors(NumberOfHeaderRows, NumberOfBodyRows, NumberOfFooterRows);
        Renderer.Selection = smartRange.ComputeSelection(layoutInfo, verticalAnchors);
      }
    }

    /// <summary>
    /// Gets the layout of the column instances. Default is one instance per column.
    /// </summary>
    protected virtual ColumnInstanceLayoutInfo GetColumnInstanceLayoutInfo()
    {
      return ColumnInstanceLayoutInfo.CreateDefaultInfo(NumberOfColumns);
    }

    #region IDisposable

    /// <summary>
    /// Releases the event handlers and dependencies of the report table.
    /// </summary>
    public void Dispose()
    {
      // The flag makes Dispose idempotent. CleanUp runs at most once, even if Dispose is called
      // from several threads.
      lock (this)
      {
        if (!m_Disposed)
        {
          CleanUp();
          m_Disposed = true;
          GC.SuppressFinalize(this);
        }
      }
    }

    /// <summary>
    /// Selects the current column. Default implementation does nothing.
    /// </summary>
    public virtual void SelectCurrentColumn()
    {
    }

    /// <summary>
    /// Removes all event handlers and clears the item dependencies.
    /// </summary>
    protected virtual void CleanUp()
    {
      // All handler lists and dependencies are dropped here. The renderer and environment
      // references themselves are kept.
      RemoveContextEventHandlers();
      RemoveAttachedEventHandlers();
      RemoveRendererEventHandlers();
      if (m_ItemDependencies != null)
        m_ItemDependencies.Clear();
    }

    private void RemoveAttachedEventHandlers()
    {
      BeginRender = null;
      EndRender = null;
      ReportTableChanged = null;
    }

    #endregion // IDisposable

    #region Event Registration

    /// <summary>
    /// This must run on the old Environment before it is replaced. The setter therefore calls it
    /// before assigning the new value.
    /// </summary>
    private void RemoveContextEventHandlers()
    {
      if (Environment != null)
      {
        IDataPresentationContext context = Environment.Context;
        context.OnSampleListChanged -= OnSampleListChanged;
        context.OnSampleChanged -= OnSampleChanged;
        context.OnChannelChanged -= OnChannelChanged;
        context.OnPeakChanged -= OnPeakChanged;
        context.OnOtherDataObjectChanged -= OnOtherDataObjectChanged;
        context.OnFractionChanged -= OnFractionChanged;
      }
    }

    private void AddContextEventHandlers()
    {
      if (Environment != null)
      {
        IDataPresentationContext context = Environment.Context;
        context.OnSampleListChanged += OnSampleListChanged;
        context.OnSampleChanged += OnSampleChanged;
        context.OnChannelChanged += OnChannelChanged;
        context.OnPeakChanged += OnPeakChanged;
        context.OnOtherDataObjectChanged += OnOtherDataObjectChanged;
        context.OnFractionChanged += OnFractionChanged;
      }
    }

    /// <summary>
    /// Registers the handlers for the renderer and sheet events.
    /// </summary>
    protected virtual void AddRendererEventHandlers()
    {
      // Sheet events are wired only when the renderer has a sheet at the time the renderer is
      // assigned.
      if (m_Renderer != null)
      {
        m_Renderer.EndEdit += Renderer_EndEdit;
        m_Renderer.RowsColumnsChanged += Renderer_RowsColumnsChanged;
        ISheet sheet = m_Renderer.Sheet;
        if (sheet != null)
        {
          sheet.Click += Sheet_Click;
          sheet.DoubleClick += Sheet_DoubleClick;
          sheet.RightClick += Sheet_RightClick;
          sheet.RightDoubleClick += Sheet_RightDoubleClick;
          sheet.SheetTabDblClick += Sheet_SheetTabDblClick;
          sheet.Workbook.SelectionChanged += Workbook_SelectionChanged;
          sheet.RangeFilled += Sheet_RangeFilled;
          sheet.RangeMoved += Sheet_RangeMoved;
          sheet.RowHeightChanged += OnSheetRowHeightChanged;
          sheet.RowsVisibilityChanged += OnSheetRowsVisibilityChanged;
        }
      }
    }

    /// <summary>
    /// Unregisters the handlers for the renderer and sheet events.
    /// </summary>
    protected virtual void RemoveRendererEventHandlers()
    {
      if (m_Renderer != null)
      {
        m_Renderer.EndEdit -= Renderer_EndEdit;
        m_Renderer.RowsColumnsChanged -= Renderer_RowsColumnsChanged;
        ISheet sheet = m_Renderer.Sheet;
        if (sheet != null)
        {
          sheet.Click -= Sheet_Click;
          sheet.DoubleClick -= Sheet_DoubleClick;
          sheet.RightClick -= Sheet_RightClick;
          sheet.RightDoubleClick -= Sheet_RightDoubleClick;
          sheet.SheetTabDblClick -= Sheet_SheetTabDblClick;
          sheet.Workbook.SelectionChanged -= Workbook_SelectionChanged;
          sheet.RangeFilled -= Sheet_RangeFilled;
          sheet.RangeMoved -= Sheet_RangeMoved;
          sheet.RowHeightChanged -= OnSheetRowHeightChanged;
          sheet.RowsVisibilityChanged -= OnSheetRowsVisibilityChanged;
        }
      }
    }

    #endregion // Event Registration

    #region IChangeCommandTarget Members

    /// <summary>
    /// Implementation of IChangeCommandTarget interface
    /// Checks command id and returns MayExecuteResult.OK on TableCommand ids, otherwise MayExecuteResult.Hide.
    /// </summary>
    /// <param name="command">IChangeCommand that inspected.</param>
    /// <returns>Execute for table commands, indicating that the target can modify the table, otherwise NotHandled.</returns>
    public virtual MayExecuteResult MayExecute(IChangeCommand command)
    {
      switch (command.CommandId)
      {
        case "TableCommand":
          return MayExecuteResult.OK;
      }
      return MayExecuteResult.Hide;
    }

    /// <summary>
    /// Calls the TableCommand's Execute method.
    /// </summary>
    /// <param name="command">TableCommand</param>
    public virtual void Execute(IChangeCommand command)
    {
      switch (command.CommandId)
      {
        // Only TableCommand ids are handled. Any other command passed here is ignored.
        case "TableCommand":
          TableCommand tableCommand = command as TableCommand;

          int column = -1;
          int row = -1;
          IFormulaInfo oldFormulaInfo = null;

          // The spreadsheet formula handling must be around the TableCommand execution, because it can
          // change the underlying table content. They must be revisited after the TableCommand execution.
          ChangeCellValueCommand ccvCommand = command as ChangeCellValueCommand;
          // For a cell-value command, the cell is located and its formula info is read before
          // Execute, because the command changes the cell.
          if (ccvCommand != null)
          {
            column = ccvCommand.GetCurrentColumn(this);
            row = ccvCommand.GetCurrentRow(this);
            oldFormulaInfo = Renderer.GetFormulaInfo(row, column);  // This type check also makes sure the row and column is not out of bounds
          }

          tableCommand.Execute(this);

          // After the command, the cell text is re-read, and changed or deleted formulas are
          // reported in the same way as in the edit path. This keeps undo and redo in step with
          // formula listeners.
          if (ccvCommand != null && ChangeCellValueCommand.IsCellVisible(Renderer, row, column))
          {
            SavedCellText savedCellText = this.Renderer.SaveCellText(new CellRange(column, row), false);
            this.SetSpreadsheetFormulaForExpandedColumns(row, column, savedCellText.Data[0]);

            IFormulaInfo newFormulaInfo = Renderer.GetFormulaInfo(row, column);
            if (newFormulaInfo != null)
            {
              NotifyFormulasChanged(new List<IFormulaInfo>() { newFormulaInfo });
            }
            else if (oldFormulaInfo != null)
            {
              NotifyFormulasDeleted(new List<IFormulaLocation>() { oldFormulaInfo.Location });
            }
          }

          break;
      }
    }

    /// <summary>
    /// Extends the interface IChangeCommandTarget by checking for further status id strings.
    /// Handles "Environment", "EnvironmentContextHelper" and "InteractiveMode" as of now.
    /// </summary>
    /// <param name="statusId">String id of the status to look up.</param>
    /// <param name="parameter">Any parameter that might guide the status lookup.</param>
    /// <returns>The requested status or null if it's not supported.</returns>
    public virtual object QueryStatus(string statusId, object parameter)
    {
      switch (statusId)
      {
        case "Environment":
          return Environment;
        case "EnvironmentContextHelper":
          return this.ContextHelper;
        case "PrinterLayoutCategoryName":
          return PrinterLayoutCategoryName;
        case "ProcessingCategoryName":
          return ProcessingCategoryName;
        case "InteractiveMode":
          return this.InteractiveMode;
        case "IsLinkTarget":
          // True exactly when this table implements ILinkTarget.
          return !(this is ILinkTarget == false);
      }

      return null;
    }

    /// <summary>
    /// Triggers the StatusChanged event.
    /// </summary>
    /// <param name="e">Status change event parameters.</param>
    protected virtual void OnStatusChanged(StatusChangedEventArgs e)
    {
      if (m_StatusChanged != null)
        m_StatusChanged(this, e);
    }

    /// <summary>
    /// Event raised in case the result of QueryStatus will change.
    /// </summary>
    public event EventHandler<StatusChangedEventArgs> StatusChanged
    {
      add { m_StatusChanged += value; }
      remove { m_StatusChanged -= value; }
    }
    #endregion

    #region ICM6Deserializable

    /// <summary>
    /// CM6 data carries no table id, so each imported table gets a fresh GUID.
    /// </summary>
    void ICM6Deserializable.ReadXml(XmlNode node)
    {
      DeserializeCM6Data(node);
      m_TableGuid = Guid.NewGuid();
    }
    #endregion ICM6Deserializable

    /// <summary>
    /// Default implementation of the [CmDataMember] based serialization. Derived classes expected to overwrite this interface.
    /// </summary>
    /// <param name="target">The target of the serialization.</param>
    public virtual void WriteTo(ICmFormattedSerializationTarget target)
    {
    }

    /// <summary>
    /// Default implementation of the [CmDataMember] based deserialization. Derived classes expected to overwrite this interface.
    /// </summary>
    /// <param name="source">The source of the deserialization.</param>
    public virtual void ReadFrom(ICmSerializationSource source)
    {
      // If the GUID is missing or cannot be read, it is set to empty and then replaced by a new
      // one. A table never keeps Guid.Empty.
      if (!source.ReadGuid(TableGuidID, out m_TableGuid, false))
      {
        m_TableGuid = Guid.Empty;
      }
      CreateTableGuidIfEmpty();
    }

    /// <summary>
    /// Default implementation of the ICmSerializable.WriteTo method
    /// Any derived instance not implementing this interface will not be serialized.
    /// For report tables this indicates that they will also ignore any changes during the deserialization.
    /// Instead a single cell will be created containing the information about a missing report table.
    /// Serialization will also not happen to the target.
    /// </summary>
    /// <param name="target">The target of the serialization.</param>
    public virtual void WriteTo(ICmSerializationTarget target)
    {
      WriteTo(target, true);
    }

    /// <summary>
    /// Calls the default implementation of the ICmSerializable.WriteTo method.
    /// Any derived instance not implementing this interface will not be serialized.
    /// For report tables this indicates that they will also ignore any changes during the deserialization.
    /// Instead a single cell will be created containing the information about a missing report table.
    /// Serialization will also not happen to the target.
    /// </summary>
    /// <param name="target">The target of the serialization.</param>
    /// <param name="serializeWithTableSizeForUnknownReportTable">If true, serializes the TableSize property for reconstruction of unknown report tables.</param>
    protected void WriteTo(ICmSerializationTarget target, bool serializeWithTableSizeForUnknownReportTable)
    {
      // A table always writes a non-empty GUID, even if it was never read.
      CreateTableGuidIfEmpty();

      target.WriteGuid(TableGuidID, m_TableGuid);

      // The size is saved as columns by rows, so a reader that does not know the table type can
      // rebuild a placeholder of the same extent.
      if (serializeWithTableSizeForUnknownReportTable)
        target.WriteSize(UnknownReportTable.TableSizeForUnknownReportTable, new System.Drawing.Size(NumberOfColumns, NumberOfRows));
    }

    /// <summary>
    /// Determines whether the value of column index is valid.
    /// </summary>
    /// <param name="columnIndex">The index of column.</param>
    /// <returns> True if the column index is between 0 and the NumberOfColumns, otherwise false.</returns>
    public bool IsValidColumnIndex(int columnIndex)
    {
      return columnIndex >= 0 && columnIndex < NumberOfColumns;
    }

    private void CreateTableGuidIfEmpty()
    {
      if (m_TableGuid == Guid.Empty)
        m_TableGuid = Guid.NewGuid();
    }

    /// <summary>
    /// Derived class may override this function to deserialize the old CM6-like xml format.
    /// The function is expected to deserialize the Attributes of the passed "Table" node.
    /// </summary>
    /// <param name="node">The report table node of the old ReportProcessObject format.</param>
    protected virtual void DeserializeCM6Data(XmlNode node)
    {
    }

    /// <summary>
    /// Gets the selected columns if the sheet of the report table is the current sheet.
    /// </summary>
    /// <returns>The valid column selection or an empty selection.</returns>
    protected ColumnSelection GetSelectedColumnsIfOnCurrentSheet()
    {
      ColumnSelection result = ColumnSelection.Empty;
      if (Renderer != null)
      {
        ISheet sheet = Renderer.Sheet;
        // The selection is used only when this table's sheet is the workbook's current sheet.
        // Otherwise the result is empty.
        bool isCurrentSheet = sheet != null && sheet.Workbook.CurrentSheet == sheet;
        if (isCurrentSheet)
        {
          ColumnSelection selection = new ColumnSelection(Renderer.Selection);
          result = selection.ValidSelectionFor(this);
        }
      }
      return result;
    }

    /// <summary>
    /// Makes the sheet of the report table current and tags the visualization as modified.
    /// </summary>
    protected void PrepareCommandExecution()
    {
      MakeAssociatedSheetCurrent();
      TagAsModifiedIfInInteractiveMode();
    }

    /// <summary>
    /// Tags the visualization as modified if the table is in interactive mode.
    /// </summary>
    protected void TagAsModifiedIfInInteractiveMode()
    {
      // Outside interactive mode nothing is marked as modified.
      if (InteractiveMode)
        Environment.VisualizationData.VisualizationModified = true;
    }

    private void MakeAssociatedSheetCurrent()
    {
      ISheet sheet = Renderer.Sheet;
      if (sheet.Workbook.CurrentSheetIndex != sheet.SheetIndex)
        sheet.Workbook.CurrentSheetIndex = sheet.SheetIndex;
    }

    CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

    /// <summary>
    /// Gets the help topic for the chromatogram link settings depending on the interactive mode.
    /// </summary>
    protected HelpTopicId GetChromatogramLinkSettingsHelpTopic()
    {
      if (!InteractiveMode)
        return ChromatogramLinkSettingsControl.HelpTopicId_ReportDesigner;
      return ChromatogramLinkSettingsControl.HelpTopicId_DataProcessing;
    }

    #region AutoFormat
    /// <summary>
    /// Regions are given as left, top, width and height. The last cell is left + width - 1.
    /// </summary>
    private void PrepareAutoFormatRegion(int left, int top, int width, int height)
    {
      // Clears borders and background on the region before any style is applied, so no formatting
      // from an earlier style remains. Empty regions are skipped.
      if ((width < 1) || (height < 1))
        return;
      CellRange region = new CellRange(left, top, left + width - 1, top + height - 1);
      Renderer.Selection = region;
      Renderer.SetCellBorderFormat(NoBorders, CellBorder.AllBorders);
      Renderer.Background = new CellBackground(CellBackgroundPattern.NoBackground, Color.White, Color.White);
    }

    private void ApplyAutoFormatArea(int left, int top, int width, int height, TableAutoFormatAreaStyle areaStyle)
    {
      if ((areaStyle == null) || (width < 1))
        return;

      // With no body rows, only the top border is drawn, on a single row at top.
      if (height < 1)
      {
        // No Body, so only top border is set
        CellRange region = new CellRange(left, top, left + width - 1, top);
        Renderer.Selection = region;
        if (areaStyle.TopBorder != null)
          Renderer.SetCellBorderFormat(areaStyle.TopBorder, CellBorder.TopBorder);
      }
      else
      {
        // Body is there...
        CellRange region = new CellRange(left, top, left + width - 1, top + height - 1);
        Renderer.Selection = region;

        // Set the background colors
        if (areaStyle.BackgroundColor != Color.Transparent)
          Renderer.Background = new CellBackground(CellBackgroundPattern.SolidBackground, areaStyle.BackgroundColor, areaStyle.BackgroundColor);

        // Set the font color
        if (areaStyle.TextColor != Color.Transparent)
          Renderer.FontColor = areaStyle.TextColor;

        // Set the font style
        if (areaStyle.ChangeFontStyle)
        {
          FontStyle style = FontStyle.Regular;
          if (areaStyle.Bold)
            style |= FontStyle.Bold;
          if (areaStyle.Italic)
            style |= FontStyle.Italic;
          Renderer.Font = new Font(Renderer.Font, style);
        }

        // Draw the borders
        if (areaStyle.OutlineBorder != null)
          Renderer.SetCellBorderFormat(areaStyle.OutlineBorder, CellBorder.AllOuterBorders);
        if (areaStyle.TopBorder != null)
          Renderer.SetCellBorderFormat(areaStyle.TopBorder, CellBorder.TopBorder);
        if (areaStyle.BottomBorder != null)
          Renderer.SetCellBorderFormat(areaStyle.BottomBorder, CellBorder.BottomBorder);
        if (areaStyle.LeftBorder != null)
          Renderer.SetCellBorderFormat(areaStyle.LeftBorder, CellBorder.LeftBorder);
        if (areaStyle.RightBorder != null)
          Renderer.SetCellBorderFormat(areaStyle.RightBorder, CellBorder.RightBorder);
        // Inside borders are drawn only where inner lines exist: horizontal ones need two or more
        // rows and vertical ones need two or more columns.
        if ((areaStyle.InsideHorizontalBorder != null) && (height > 1))
          Renderer.SetCellBorderFormat(areaStyle.InsideHorizontalBorder, CellBorder.InsideHorizontalBorders);
        if ((areaStyle.InsideVerticalBorder != null) && (width > 1))
          Renderer.SetCellBorderFormat(areaStyle.InsideVerticalBorder, CellBorder.InsideVerticalBorders);
      }
    }

    /// <summary>
    /// The styles are applied in order: full width, then column 0, then columns 1 and up. A later
    /// style overrides the earlier ones on the cells they share.
    /// </summary>
    private void ApplyAutoFormatRegion(int row, int height, TableAutoFormatAreaStyle fullArea, TableAutoFormatAreaStyle firstColumn, TableAutoFormatAreaStyle secondToLastColumn)
    {
      // Save some performance if more than two columns are present
      int cols = NumberOfColumns;
      if (cols < 1)
        return;

      ApplyAutoFormatArea(0, row, cols, height, fullArea);
      ApplyAutoFormatArea(0, row, 1, height, firstColumn);
      ApplyAutoFormatArea(1, row, cols - 1, height, secondToLastColumn);
    }

    private void PrepareAutoFormatRegion(int row, int height)
    {
      if (height < 1)
        return;

      // Save some performance if more than two columns are present
      int cols = NumberOfColumns;
      if (cols < 1)
        return;

      PrepareAutoFormatRegion(0, row, cols, height);
    }

    #region Report table specific additional makings

    /// <summary>
    /// Determines how many additional footer rows have to be reconsidered for autoformat changes.
    /// </summary>
    /// <returns>The number of additional footer rows.</returns>
    internal int DetectAdditionalFooterRows()
    {
      return DetectAdditionalFooterRows(this.NumberOfColumns);
    }

    /// <summary>
    /// Determines how many additional footer rows have to be reconsidered for autoformat changes.
    /// Derived class may override NumberOfColumns which makes it necessary to invoke this function with
    /// adapted number of columns. DetectAdditionalFooterRows() will use the overridden NumberOfColumns.
    /// </summary>
    protected int DetectAdditionalFooterRows(int numberOfColumns)
    {
      // Without environment settings, no extra footer rows are recognized.
      if (m_ReportEnvironmentSettings == null)
        return 0;

      int columns = numberOfColumns;
      if (columns < 1)
        return 0;

      int count = 0;
      int row = this.NumberOfRows;
      // The rows after the table are counted while the settings accept them as footer rows and
      // they have content in the table's columns. The first empty or rejected row ends the count.
      while (m_ReportEnvironmentSettings.CanBeAdditionalFooterRow(this, row) && !this.Renderer.IsRowEmpty(row, 0, columns))
      {
        count++;
        row++;
      }

      return count;
    }
    #endregion // Report table specific additional makings

    /// <summary>
    /// Overload of the IReportTable.ApplyAutoFormat method. A derived class might need to calculate the footer
    /// area again which can be done using the DetectAdditionalFooterRows method.
    /// </summary>
    public virtual void ApplyAutoFormat(TableAutoFormatStyle style)
    {
      // The selection is moved for each region. The table selection and the renderer selection are
      // both restored in the finally block.
      CurrentSelection.TemporaryRestore();
      CellRange oldSelection = Renderer.Selection;
      try
      {
        // Start with a consistent codesheet area
        int headerRow = 0;
        // Regions are laid out as header, body and footer. Example: 1 header row, 5 body rows and
        // 2 footer rows give body at row 1 and footer at row 6.
        int headerHeight = this.NumberOfHeaderRows;
        int bodyRow = headerRow + headerHeight;
        int bodyHeight = this.NumberOfBodyRows;
        int footerRow = bodyRow + bodyHeight;
        int footerHeight = this.NumberOfFooterRows + this.DetectAdditionalFooterRows();
        PrepareAutoFormatRegion(headerRow, headerHeight);
        PrepareAutoFormatRegion(bodyRow, bodyHeight);
        PrepareAutoFormatRegion(footerRow, footerHeight);

        // Apply the the areas
        ApplyAutoFormatRegion(headerRow, headerHeight, style.HeaderStyle, style.HeaderFirstColumnStyle, style.HeaderSecondToLastColumnStyle);
        ApplyAutoFormatRegion(bodyRow, bodyHeight, style.BodyStyle, style.BodyFirstColumnStyle, style.BodySecondToLastColumnStyle);
        ApplyAutoFormatRegion(footerRow, footerHeight, style.FooterStyle, style.FooterFirstColumnStyle, style.FooterSecondToLastColumnStyle);
      }
      finally
      {
        CurrentSelection.ReSelect();
        if (oldSelection != null)
          Renderer.Selection = oldSelection;
        TagAsModifiedIfInInteractiveMode();
      }
    }
    #endregion // AutoFormat

    #region Table Import and Export

    /// <summary>
    /// Overload of the IReportTable.ApplyTableFormat method
    /// </summary>
    public virtual void ApplyTableFormat(TableFormatInfo formatInfo)
    {
      if (formatInfo == null)
        return;

      // The row count is set before the contents are restored, so the saved range fits the table.
      ChangeNumberOfBodyRows(formatInfo.NumberOfBodyRows);

      CellRange range = new CellRange(0, 0, formatInfo.CellRangeContent.Range.Width - 1, formatInfo.CellRangeContent.Range.Height - 1);
      BeginFormatUpdate();
      Renderer.RestoreCellContents(formatInfo.CellRangeContent, range);
      FinishedFormatUpdate();
      Render();
    }

    /// <summary>
    /// Overload of the IReportTable.ApplyInitFormat method
    /// </summary>
    public virtual void ApplyInitFormat()
    {
    }

    /// <summary>
    /// Overload of the IReportTable.CopyToClipboard method.
    /// Copies the data into the clipboard for use with the spreadsheet and adds "Range" and/or "ReportTable"
    /// member variables to be used only within the Chromeleon application to restore the report tables.
    /// If the selection range of the report table doesn't include the entire range of the table,
    /// the objects are not copied to the clipboard.
    /// </summary>
    public void CopyToClipboard()
    {
      // A full-table copy is assumed only when the selection reaches the table's last column and
      // last row. The selection is widened to start at row 0, column 0, limited to the sheet's
      // used area.
      CellRange range = this.Renderer.Selection;
      if ((range.Right >= this.NumberOfColumns - 1) && (range.Bottom >= this.NumberOfRows - 1))
      {
        // Special case, copy the last cell only once in the next few lines
        int right = Math.Min(range.Right, this.Renderer.Sheet.LastColumn);
        int bottom = Math.Min(range.Bottom, this.Renderer.Sheet.LastRow);
        this.Renderer.Selection = new CellRange(0, 0, right, bottom);
        this.Renderer.Sheet.Copy();

        // Save range and ReportTable as well
        CmDataWriter writer = new CmDataWriter();
        // The range and the serialized table go to the clipboard next to the plain spreadsheet
        // copy. This lets a paste inside the application rebuild the report table.
        writer.Target.WriteObject("Range", this.Renderer.Selection);
        writer.Target.WriteObject("ReportTable", this);
        DataPresentationClipboardHelper.Instance.SetReportTableDataToClipboard(
          ((IObjectWithTypeId)this).ObjectTypeID,
          writer.XmlDocument.OuterXml);

        // Restore
        this.Renderer.Selection = range;
      }
      else
      {
        // Easy, use the default copy functionality
        this.Renderer.Sheet.Copy();
      }
    }

    /// <summary>
    /// Overload of the IReportTable.GetTableFormatInfo method.
    /// </summary>
    public virtual TableFormatInfo GetTableFormatInfo(ContentOption option)
    {
      int footerRows = this.NumberOfFooterRows + this.DetectAdditionalFooterRows();
      // The range covers the table plus any extra footer rows found below it.
      CellRange range = new CellRange(0, 0, this.NumberOfColumns - 1, this.NumberOfRows - this.NumberOfFooterRows + footerRows - 1);
      return new TableFormatInfo(this.NumberOfBodyRows, Renderer.SaveCellContents(range, option, true));
    }
    #endregion // Table Import and Export

    /// <summary>
    /// Indicates whether the report table is in its initialized state.
    /// The initial state needs to be considered when setting renderers and formats.
    /// Caution: Set this property to false/null when the initial state is done.
    /// </summary>
    public bool IsDuringInitialize { get; set; }

    /// <summary>
    /// Fires off the ReportTableChanged event to indicate that the table properties have been modified.
    /// </summary>
    protected void OnReportTablePropertiesChanged()
    {
      OnReportTablePropertiesChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Fires off the ReportTableChanged event to indicate that the table properties have been modified.
    /// </summary>
    protected void OnReportTablePropertiesChanged(EventArgs e)
    {
      EventHandler handler = ReportTableChanged;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// Determines whether the current selection falls within the bounds of the table.
    /// </summary>
    /// <param name="numRows">The number of rows in the table.</param>
    /// <param name="numColumns">The number of columns in the table.</param>
    protected bool IsSelectionWithinTable(int numRows, int numColumns)
    {
      // Only the selection's top and left edges are checked against the lower bounds. Its bottom
      // is not checked against numRows.
      return (this.Renderer != null)
        && (this.Renderer.Selection != null)
        && (this.Renderer.Selection.Top >= 0)
        && (this.Renderer.Selection.Top < numRows)
        && (this.Renderer.Selection.Left >= 0)
        && (this.Renderer.Selection.Right < numColumns);
    }

    /// <summary>
    /// Converts the supplied ReportValue as double used by group statistcs. May contain NaN or null.
    /// </summary>
    /// <param name="value">ReportValue to convert.</param>
    /// <returns>Converted double value or NaN or null.</returns>
    protected static double? ReportValueToGroupStatisticsValue(ReportValue value)
    {
      // Booleans, errors and non-empty texts become NaN, while empty text and unknown types give
      // null. Times use the OLE automation date, so 1899-12-30 becomes 0.0.
      switch (value.Type)
      {
        case ReportValue.ValueType.Boolean:
        case ReportValue.ValueType.Error:
          return double.NaN;
        case ReportValue.ValueType.Number:
          return value.NumericValue;
        case ReportValue.ValueType.Reference:
          return ReportValueToGroupStatisticsValue(value.ReportObjectValue.GetDefaultValue());
        case ReportValue.ValueType.Text:
          string text = value.StringValue;
          if (string.IsNullOrEmpty(text))
            return null;
          else
            return double.NaN;
        case ReportValue.ValueType.Time:
          DateTime time = value.TimeValue;
          return time.ToOADate();
        default:
          return null;
      }
    }

    /// <summary>
    /// Retrieves the set of spreadsheet formulas, if any, from within this report table.
    /// </summary>
    /// <returns>An IEnumerable of SpreadsheetFormulaInfo objects.</returns>
    public virtual IEnumerable<IFormulaInfo> GetFormulas()
    {
      return GetFormulas(false);
    }

    private IEnumerable<IFormulaInfo> GetFormulas(bool onlyIncorrectFormulas)
    {
      List<IFormulaInfo> result = new List<IFormulaInfo>();
      // Outside interactive mode the result is always empty.
      if (!InteractiveMode)
        return result;  // Formulas from the column definitions cannot be changed by the user so they are ignored here.

      IEnumerable<IFormulaInfo> formulaInfos;
      if (onlyIncorrectFormulas)
        formulaInfos = Renderer.GetIncorrectFormulas();
      else
        formulaInfos = Renderer.GetFormulas();

      result.AddRange(formulaInfos);
      return result;
    }

    /// <summary>
    /// Retrieves the set of spreadsheet formulas, if any, within the currently selected range.
    /// </summary>
    /// <returns>An IEnumerable of SpreadsheetFormulaInfo objects.</returns>
    public virtual IEnumerable<IFormulaInfo> GetSelectedFormulas()
    {
      List<IFormulaInfo> result = new List<IFormulaInfo>();
      if (!InteractiveMode)
        return result;  // Formulas from the column definitions cannot be changed by the user so they are ignored here.

      CellRange cellRange = Renderer.Selection;
      // The selection is clipped to the used area of the sheet. A selection that lies completely
      // beyond it gives an empty list.
      int maxColumn = Math.Min(Renderer.Sheet.LastColumn, cellRange.Right);
      int maxRow = Math.Min(Renderer.Sheet.LastRow, cellRange.Bottom);
      if ((cellRange.Left <= maxColumn) && (cellRange.Top <= maxRow))
      {
        cellRange = new CellRange(cellRange.Left, cellRange.Top, maxColumn, maxRow);
        result.AddRange(Renderer.GetFormulas(cellRange));
      }
      return result;
    }

    /// <summary>
    /// Selects the spreadsheet range that is defined by the supplied parameter within the spreadsheet.
    /// </summary>
    /// <param name="formulaLocation">Location of the formula to be selected.</param>
    public virtual void SelectFormula(IFormulaLocation formulaLocation)
    {
      if (!InteractiveMode)
        return;  // No need to handle formulas from the column definitions here.

      FormulaLocationReportCell sssRange = formulaLocation as FormulaLocationReportCell;
      if (sssRange != null)
      {
        Renderer.Selection = sssRange.Range;
        Renderer.ShowActiveCell();
      }
    }

    /// <summary>
    /// Raised every time the report table selection has been changed.
    /// </summary>
    public event EventHandler SelectionChanged;

    internal void NotifyFormulaSelectionChanged()
    {
      if (SelectionChanged != null)
        SelectionChanged(this, new EventArgs());
    }

    /// <summary>
    /// Propagates the changes in a formula to its observers.
    /// </summary>
    /// <param name="changedFormulas">Collection of spreadsheet formulas that have been changed.</param>
    protected void NotifyFormulasChanged(IEnumerable<IFormulaInfo> changedFormulas)
    {
      if(FormulasChanged != null)
        FormulasChanged(this, new FormulasChangedEventArgs(changedFormulas));
    }

    /// <summary>
    /// Propagates the deletion of formulas to its observers.
    /// </summary>
    /// <param name="deletedFormulaLocations">Collection of spreadsheet formula locations that have been deleted.</param>
    protected void NotifyFormulasDeleted(IEnumerable<IFormulaLocation> deletedFormulaLocations)
    {
      if (FormulasDeleted != null)
        FormulasDeleted(this, new FormulasDeletedEventArgs(deletedFormulaLocations));
    }

    /// <summary>
    /// This is called whenever a spreadsheet range has been moved or deleted so we need to update the formulas' ranges.
    /// </summary>
    /// <param name="deletedRange">The range of deleted cells.</param>
    private void NotifySpreadsheetFormulasDeleted(CellRange deletedRange)
    {
      if (RequiresFormulasDeletedNotification)
      {
        List<IFormulaLocation> formulaLocations = new List<IFormulaLocation>();
        int lastColumn = Renderer.Sheet.LastColumn;
        foreach (CellRange singleRange in deletedRange.ConvertToList())
        {
          for (int row = singleRange.Top; row <= singleRange.Bottom; row++)
          {
            // Columns beyond the sheet's last column are skipped, so selections of whole rows do
            // not create a location for every possible column.
            for (int column = singleRange.Left; column <= Math.Min(singleRange.Right, lastColumn); column++)
            {
              formulaLocations.Add(Renderer.CreateFormulaLocation(row, column));
            }
          }
        }
        NotifyFormulasDeleted(formulaLocations);
      }
    }

    private void InvalidateCachedSpreadsheetColumnInformation()
    {
      // While rendering, the refresh is deferred to the end of Render, so the cache is not rebuilt
      // while the sheet is still being written.
      if (IsRendering)
      {
        UpdateCachedSpreadsheetColumnInformationAfterRendering = true;
      }
      else
      {
        UpdateCachedSpreadsheetColumnInformation();
      }
    }

    /// <summary>
    /// Default implementation, nothing to do.
    /// </summary>
    protected virtual void UpdateCachedSpreadsheetColumnInformation()
    {
      // No cache to update by default.
    }

    /// <summary>
    /// This is called whenever a spreadsheet range has been filled or moved so we need to update the formulas' ranges.
    /// </summary>
    /// <param name="cellRange">The affected range of cells.</param>
    private void NotifySpreadsheetFormulasChanged(CellRange cellRange)
    {
      if (RequiresFormulasChangedNotification)
      {
        NotifyFormulasChanged(Renderer.GetFormulas(cellRange));
      }
    }

    /// <summary>
    /// Gets if the report table needs to notify event listeners about changes in formulas.
    /// </summary>
    protected bool RequiresFormulasChangedNotification
    {
      get { return FormulasChanged != null; }
    }

    /// <summary>
    /// Gets if the report table needs to notify event listeners about any deleted formulas.
    /// </summary>
    protected bool RequiresFormulasDeletedNotification
    {
      get { return FormulasDeleted != null; }
    }

    /// <summary>
    /// Retrieves the set of spreadsheet formulas that throw an error when being evaluated.
    /// </summary>
    /// <returns>An IEnumerable of SpreadsheetFormulaInfo objects.</returns>
    public virtual IEnumerable<IFormulaInfo> GetIncorrectFormulas()
    {
      return GetFormulas(true);
    }

    /// <summary>
    /// Replaces a non-working formula with a correct one by modifying the according spreadsheet cell.
    /// </summary>
    /// <param name="formulaLocation">Spreadsheet location (shipped as its base class) of the formula that needs to be changed.</param>
    /// <param name="formula">The new formula string tbd.</param>
    /// <returns>Returns the spreadsheet formula since this is not what could be fixed.</returns>
    public virtual IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula)
    {
      return null;
    }

    internal static ICustomFormulaSource GetCustomFormulaSource(Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment environment, bool interactiveMode = false)
    {
      // Interactive mode and the DataProcessing category use the layout. Other categories use the
      // report definition.
      if (environment != null && environment.ActiveCategory != null && environment.Context != null)
      {
        var helper = new DataPresentationContextHelper(environment.Context);

        if (interactiveMode || environment.ActiveCategory.ObjectTypeID == "DataProcessing")
          return helper.CurrentDataPresentationLayout as ICustomFormulaSource;
        else
          return helper.CurrentReportDefinition as ICustomFormulaSource;
      }
      else if (environment != null && environment.ActiveCategory == null)
      {
        // This is a print preview case
        var helper = new DataPresentationContextHelper(environment.Context);
        return helper.CurrentReportDefinition as ICustomFormulaSource;
      }

      return null;
    }

    internal static IInjectionQueryDataItem GetInjectionQueryDataItem(IDataPresentationEnvironment environment)
    {
      if (environment != null && environment.Context != null)
      {
        var helper = new DataPresentationContextHelper(environment.Context);
        return helper.CurrentInjectionQuery;
      }

      return null;
    }

    /// <summary>
    /// Returns the context in which a formula will be computed.
    /// </summary>
    /// <remarks>Depending on the Chromeleon version this might differ between the data processing context as well as the data presentation context.</remarks>
    public virtual IReportObject CurrentReportContext
    {
      get { return CreateReportContext(); }
    }

    /// <summary>
    /// Raised every time the report table formulas are changed.
    /// </summary>
    public event EventHandler<FormulasChangedEventArgs> FormulasChanged;

    /// <summary>
    /// Raised whenever a spreadsheet has been deleted during a move or explicitly.
    /// </summary>
    public event EventHandler<FormulasDeletedEventArgs> FormulasDeleted;
  }
}
