using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.CommonControls.Printing;

using Mivotor.Chromeleon.Data;

using Mivotor.Chromeleon.Help;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;


using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView {
  /// <summary>This is the public interface of data presentation and object that contains the report view.</summary>
  /// <remarks>It basically contains an <see cref="VisualComponents.DataPresentation.ReportView.ReportViewControl"/>.</remarks>
  /// <remarks>This class is derived from <see cref="VisualComponents.DataPresentation.Frame.DataPresentationObject"/>.</remarks>
  public class ReportViewObject : DataPresentationObject, IDisposable, IPrintableDataPresentationObject,
                                  ILinkTargetPresentationObject, IFormulaSupportObject {
    public const string OBJECT_TYPE_ID = "report";
    public const string CM6_DATA_STORAGE_ID = "ReportViewData";

    private Help.HelpManager m_HelpManager;

    private ReportViewControl m_ReportView;

    private EventHandler<FormulasChangedEventArgs> m_FormulasChanged;
    private EventHandler                   m_CurrentLinkTargetChanged;
    private EventHandler<FormulasDeletedEventArgs> m_FormulasDeleted;
    private EventHandler                   m_SelectionChanged;

    /// <summary>Parameterless constructor. Needed for deserialization.</summary>
    /// <remarks>You should not use this constructor in any other place.</remarks>
    public ReportViewObject() {
    }

    /// <summary>Constructor.</summary>
    /// <param name="environment">The environment in which this data presentation object lives.</param>
    public ReportViewObject(IDataPresentationEnvironment environment) {
      if (environment == null) {
        throw new ArgumentNullException("environment");
      }
      Environment = environment;
    }

    /// <summary>The <see cref="VisualComponents.DataPresentation.ReportView.ReportViewControl"/></summary>
    internal ReportViewControl ReportView {
      get {
        // The control is created on first access, and its key and table-change handlers are
        // attached exactly once here. Code that must not force creation reads m_ReportView
        // instead.
        if (m_ReportView == null) {

          m_ReportView = new ReportViewControl(Environment,this);
          m_ReportView.KeyDown += OnKeyDown;

          m_ReportView.ReportTables.CurrentTableChanged += OnReportTables_CurrentTableChanged;

        }
        return m_ReportView;
      }
      set {
        m_ReportView = value;
      }
    }

    private IFormulaSupportObject FormulaSupportObject { get; set; }

    private HelpManager HelpManager {
      get {
        if (m_HelpManager == null) {
          m_HelpManager = new HelpManager();
        }
        return m_HelpManager;
      }
    }

    private void OnKeyDown(object sender, KeyEventArgs e) {
      if (e.KeyCode == Keys.F1) {
        ShowHelp();
      }
    }

    private void ShowHelp() {
      IReportTable table = ReportView.ReportTables.CurrentTable;
      // With no current table, F1 does nothing.
      if (table != null) {
        CellRange selection = ReportView.Workbook.CurrentSheet.CellRenderer.Selection;
        // Cells selected outside the table's data area get the generic report-view help topic
        // instead of a column topic.
        if (selection.Left < table.NumberOfColumns && selection.Top < table.NumberOfRows) {
          HelpTopicId topicId = table.GetHelpTopicId(selection.Left);
          HelpManager.DisplayTopicId(ReportView, topicId);
        } else {
          HelpManager.DisplayTopicId(ReportView, HelpTopicId.ReportViewUnknown);
        }
      }
    }

    #region DataPresentationObject overrides

    /// <summary>Returns the object type ID for ReportViewObject. Must be unique within Chromeleon.</summary>
    /// <value>Object type ID for ReportViewObject.</value>
    protected override string ObjectTypeID {
      get {
        return OBJECT_TYPE_ID;
      }
    }

    /// <summary>Returns the visualization data storage ID for ReportViewObject. Must be unique within Chromeleon.</summary>
    /// <value>Visualization data storage ID for ReportViewObject.</value>
    /// <remarks>This property returns the xml tag name of the tag that holds the data returned by
    /// <see cref="AddFormattedVisualizationTo"/>.</remarks>
    protected override string Cm6VisualizationStorageId {
      get {
        return CM6_DATA_STORAGE_ID;
      }
    }

    /// <summary>This method retrieves the <see cref="Control"/> that draws this <see cref="IDataPresentationObject"/>.</summary>
    /// <remarks>The <see cref="Control"/> must live in either <see cref="VisualComponents.DataPresentation.Frame.DataPresentationTabs.XtraDataPresentationTab"/> (preferred because of clipping)
    /// or directly on the <see cref="DataPresentationAddinModuleMainForm"/>.</remarks>
    /// <returns>Typically the result of the <see cref="ReportView"/> property.</returns>
    protected override Control OnGetWindow() {
      return ReportView;
    }

    /// <summary>Called when the <see cref="DataPresentationObject.IsActive"/> state changes.</summary>
    protected override void OnActiveChanged() {
      base.OnActiveChanged();

      // The base class is updated first; then the control follows the new active state.
      if (IsActive) {
        ReportView.Activate();
      } else {
        ReportView.Deactivate();
      }
    }

    /// <summary>Called after the <see cref="DataPresentationObject.HiddenState"/> has changed.</summary>
    /// <param name="before">The hidden state before the change</param>
    /// <param name="now">The hidden state after the change (same as <see cref="DataPresentationObject.HiddenState"/>).</param>
    protected override void HiddenStateChanged(HiddenState before, HiddenState now) {
      base.HiddenStateChanged(before, now);
      ReportView.HiddenStateChanged(before, now);
    }

    /// <summary>May return null if there is no content for the property window for this <see cref="IDataPresentationObject"/> type.</summary>
    /// <value>Property window content for This data presentation object type.</value>
    protected override IPropertyWindowContent PropertyWindowContent {
      get {
        return ReportView.PropertyWindowContent;
      }
    }

    /// <summary>Loads the given visualization data.</summary>
    /// <param name="source">source The <see cref="ICmSerializationSource"/> to read the visualization data from.</param>
    /// <remarks>Is called eventually after <see cref="Create"/> via <see cref="DataPresentationObject.LoadVisualization"/>.</remarks>
    protected override void LoadVisualizationData(ICmSerializationSource source) {
      base.LoadVisualizationData(source);
      ReportView.LoadVisualizationData(source);
    }

    /// <summary>Stores the currently loaded visualization data.</summary>
    /// <param name="target">The target to write the visualization data to.</param>
    protected override void StoreVisualizationData(ICmSerializationTarget target) {
      base.StoreVisualizationData(target);
      ReportView.StoreVisualizationData(target);
    }

    /// <summary>Loads visualization data from CM6.</summary>
    /// <param name="cm6DataNode">The XML node to load data from.</param>
    protected override void LoadCM6VisualizationData(XmlNode cm6DataNode) {
      base.LoadCM6VisualizationData(cm6DataNode);
      ReportView.LoadCM6VisualizationData(cm6DataNode);
    }

    /// <summary>Loads the default visualization data.</summary>
    protected override void LoadDefaultVisualizationData() {
      base.LoadDefaultVisualizationData();
      ReportView.LoadDefaultVisualizationData();
    }

    #endregion

    #region IFormattedStorableObject implementation
    /// <summary>Adds the object to a formatted visualization.</summary>
    /// <param name="target">The formatted visualization to add the visualization to.</param>
    public override void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target) {
      if(target == null) {
        throw new ArgumentNullException("target");
      }

      // The report view writes its settings into its own sub-object, named by the display name and
      // this runtime type name.
      ICmFormattedSerializationTarget reportTarget =
        target.AddSubObject(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.FORMATTED_DISPLAY_NAME_REPORT_VIEW,
                            GetType().Name);
      ReportView.AddFormattedVisualizationTo(reportTarget);
    }
    #endregion

    #region ICommonUICommandHandler overrides
    public override bool UpdateCommandUI(CommonUICommandInfo commandUI) {
      switch (commandUI.CommandType) {
        case CommonUICommandType.Copy:
          // The field is checked, not the property, so the menu query never creates the control.
          // Copy is enabled only while the view holds focus.
          return m_ReportView != null && m_ReportView.ContainsFocus;

        case CommonUICommandType.ActiveViewProperties:
        case CommonUICommandType.Refresh:
          return false;

        case CommonUICommandType.SaveAs:
          // Without a control the SaveAs command falls through to the base handling with its
          // default text.
          if (m_ReportView != null) {
            commandUI.Text = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.MENU_NAME_SAVE_VIEW_SETTINGS_AS;
            commandUI.HelpText = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.MENU_HELPTEXT_SAVE_VIEW_SETTINGS_AS;
            return true;
          }
          break;
      }

      return base.UpdateCommandUI(commandUI);
    }

    private string CurrentTableName {
      get {
        ISheet currentTable = CurrentSheet;
        // When there is no current sheet, this gives a placeholder name for menu text instead of
        // null.
        if (currentTable == null) {
          return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ERR_UNKNOWN_REPORT_TABLE;
        }

        return currentTable.Name;
      }
    }

    private IReportTable CurrentTable {
      get {
        // This returns null instead of creating the control, so it is usable before the view
        // exists.
        if (m_ReportView == null) {
          return null;
        }

        return m_ReportView.ReportTables.CurrentTable;
      }
    }
    private ISheet CurrentSheet {
      get {
        IReportTable table = CurrentTable;
        if (table == null) {
          return null;
        }
        if (table.Renderer == null) {
          return null;
        }
        return table.Renderer.Sheet;
      }
    }

    public override bool ExecuteCommonUICommand(CommonUICommandType commandType) {
      // Commands are handled only once the control exists; otherwise false reports them as not
      // executed.
      if (m_ReportView == null) {
        return false;
      }

      try {
        switch (commandType) {
          case CommonUICommandType.Undo:
            return false;

          case CommonUICommandType.Redo:
            return false;

          case CommonUICommandType.SaveAs:
            IDataPresentationLayout layout = ContextHelper.CurrentDataPresentationLayout;
            if (layout != null) {
              Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment.DataPresentation_Extensions.BrowseAndSaveDataItemAs(Environment, layout);
            }
            // This returns true even when no layout is current and nothing is saved.
            return true;

          case CommonUICommandType.Copy:
            // Copy is possible only for tables derived from ReportTableBase; other tables report
            // the command as not executed.
            ReportTableBase tableBase = CurrentTable as ReportTableBase;
            if (tableBase == null) {
              return false;
            }
            tableBase.CopyToClipboard();
            return true;

          default:
            return base.ExecuteCommonUICommand(commandType);
        }
      } catch (ConflictingModificationException conflict) {
        conflict.ReportError();
        return true;
      } catch (Exception exception) {
        ChromeleonExceptionHandler.ReportError(exception);
        return true;
      }
    }
    #endregion

    private void OnReportTables_CurrentTableChanged(object sender, ReportTableEventArgs e) {
      // connect with new formula support target;

      if(m_CurrentLinkTargetChanged != null) {
        m_CurrentLinkTargetChanged(this, new EventArgs());
      }

      // Handlers are detached from the previous table before attaching to the new one. Otherwise
      // events from old tables would keep reaching this object and repeat.
      if (FormulaSupportObject != null) {
        FormulaSupportObject.FormulasChanged -= OnFormulaSupportObjectFormulasChanged;
        FormulaSupportObject.FormulasDeleted -= OnFormulaSupportObjectFormulasDeleted;
        FormulaSupportObject.SelectionChanged -= OnFormulaSupportObjectSelectionChanged;
      }

      // Tables that do not support formulas leave FormulaSupportObject null, so formula events
      // stop until such a table becomes current.
      FormulaSupportObject = e.Table as IFormulaSupportObject;

      if (FormulaSupportObject != null) {
        FormulaSupportObject.FormulasChanged += OnFormulaSupportObjectFormulasChanged;
        FormulaSupportObject.FormulasDeleted += OnFormulaSupportObjectFormulasDeleted;
        FormulaSupportObject.SelectionChanged += OnFormulaSupportObjectSelectionChanged;
      }
    }

    /// <summary>
    /// The table's event is raised again with this object as sender, so subscribers see only the
    /// report view.
    /// </summary>
    private void OnFormulaSupportObjectSelectionChanged(object sender, EventArgs eventArgs) {
      if (m_SelectionChanged != null) {
        m_SelectionChanged(this, eventArgs);
      }
    }

    private void OnFormulaSupportObjectFormulasDeleted(object sender, FormulasDeletedEventArgs eventArgs) {
      if (m_FormulasDeleted != null) {
        m_FormulasDeleted(this, eventArgs);
      }
    }

    private void OnFormulaSupportObjectFormulasChanged(object sender, FormulasChangedEventArgs eventArgs) {
      if (m_FormulasChanged != null) {
        m_FormulasChanged(this, eventArgs);
      }
    }

    #region IDisposable methods

    /// <summary>
    /// Only a control that was actually created is disposed; the help manager is not touched.
    /// </summary>
    void IDisposable.Dispose() {
      if (m_ReportView != null) {
        m_ReportView.Dispose();
      }
    }

    #endregion

    #region IPrintableDataPresentationObject methods

    bool IPrintableDataPresentationObject.Prepare(IPrintDocument printDocument) {
      // This assumes a current table; CanPrint reports whether one exists.
      IPrintSheet printSheet = printDocument.AddSheet(CurrentTable.Renderer.Sheet.Name);

      // The table content is written starting at row 0 of the new print sheet.
      WriteTo(printSheet, 0);

      return true;
    }

    PageOrientation IPrintableDataPresentationObject.PageOrientation {
      get {
        return PageOrientation.Portrait;
      }
    }

    string IPrintableDataPresentationObject.LeftHeader {
      get {
        return Mivotor.Chromeleon.CommonControls.Printing.Utilities.PrintHeaderHelper.GetCurrentSequenceAndInjectionName();
      }
    }

    string IPrintableDataPresentationObject.RightHeader {
      get {
        return CurrentTable.Renderer.Sheet.Name;
      }
    }

    string IPrintableDataPresentationObject.PrintJobName {
      get {
        return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.PrintJobName;
      }
    }

    PrintMenuCommandInfo IPrintableDataPresentationObject.MenuCommandInfo {
      get {
        return new PrintMenuCommandInfo(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.MENU_NAME_PRINT_TABLE,
                                        string.Format(Resources.MENU_HELPTEXT_PRINT_TABLE, CurrentTableName),
                                        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.MENU_NAME_QUICK_PRINT_TABLE,
                                        string.Format(Resources.MENU_HELPTEXT_QUICK_PRINT_TABLE, CurrentTableName),
                                        Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.MENU_NAME_PRINTPREVIEW_TABLE,
                                        string.Format(Resources.MENU_HELPTEXT_PRINTPREVIEW_TABLE, CurrentTableName));
      }
    }

    bool IPrintableDataPresentationObject.CanPrint() {
      // Printing is offered only while a table is current, and that requires the control to exist.
      return (CurrentTable != null);
    }

    private void WriteTo(IPrintSheet sheet, int row) {
      if (CurrentTable == null) {
        return;
      }

      // Both bounds are computed before any copying, from the source sheet only.
      int RightColIndex = GetRightColIndex();
      int BottomRowIndex = GetBottomRowIndex();

      // The copied range is inclusive from (0, 0) to the indices found above, so the first empty
      // column and row past the table are copied too. Cell text, formulas and pictures are copied;
      // widths, heights and hidden state are set in the loops below.
      CellRangeContent SIOcontent = CurrentTable.Renderer.SaveCellContents(new CellRange(0, 0, RightColIndex, BottomRowIndex), ContentOption.Cells | ContentOption.Formula | ContentOption.Pictures, false);
      // A LastRow of -1 means the print sheet has no rows yet, and deleting would then get an
      // invalid range. Otherwise old rows are removed so earlier content is not left under the
      // restored cells.
      if (sheet.Renderer.LastRow != -1) {
        sheet.Renderer.CellRenderer.DeleteRange(ShiftType.EntireRows, new CellRange(0, 0, 1, sheet.Renderer.LastRow));
      }

      sheet.Renderer.CellRenderer.RestoreCellContents(SIOcontent);

      // This runs after RestoreCellContents, because each width range spans to the print sheet's
      // LastRow and so depends on the restored rows. Hidden columns in the source stay hidden on
      // paper.
      for (int i = 0; i <= RightColIndex; i++) {
        sheet.Renderer.SetColumnWidth(new CellRange(i, 0, i, sheet.Renderer.LastRow), CurrentTable.Renderer.Sheet.GetColumnWidth(i), false);
        if (CurrentTable.Renderer.Sheet.IsHiddenColumn(i)) {
          sheet.Renderer.HideColumns(i, 1);
        }
      }

      // Row heights and hidden rows are copied across the same column span that was copied above.
      for (int i = 0; i <= BottomRowIndex; i++) {
        sheet.Renderer.SetRowHeight(new CellRange(0, i, RightColIndex, i), CurrentTable.Renderer.Sheet.GetRowHeight(i));
        if (CurrentTable.Renderer.Sheet.IsHiddenRow(i)) {
          sheet.Renderer.HideRows(i, 1);
        }
      }
    }

    internal int GetRightColIndex() {
      if (CurrentTable == null) {
        return 0;
      }

      ISheet sheet = CurrentTable.Renderer.Sheet;
      int NbColSIO = CurrentTable.NumberOfColumns - 1;

      // The scan starts one column past the table's own columns and stops at the first column with
      // no text in any row. The result is that empty column's index, or LastColumn + 1 if none is
      // empty. For example, with 5 table columns, text in column 5 and nothing in column 6, the
      // result is 6.
      int RightColIndex = NbColSIO + 1;
      // Only columns up to sheet.LastColumn are examined, so text typed to the right of the first
      // empty column is never reached.
      for (; RightColIndex <= sheet.LastColumn; RightColIndex++) {
        bool columnEmpty = true;
        for (int j = 0; j <= sheet.LastRow; j++) {
          string CellContent = sheet.CellRenderer.GetText(j, RightColIndex);
          if (!string.IsNullOrEmpty(CellContent)) {
            columnEmpty = false;
            break;
          }
        }
        if (columnEmpty) {
          break;
        }
      }
      return RightColIndex;
    }

    private int GetBottomRowIndex() {
      if (CurrentTable == null) {
        return 0;
      }

      ISheet sheet = CurrentTable.Renderer.Sheet;
      int NbRowSIO = CurrentTable.NumberOfRows - 1;

      // This mirrors GetRightColIndex for rows. With 10 table rows, text in row 10 and nothing in
      // row 11, the result is 11; with no extra rows the result is 10, which is NumberOfRows.
      int BottomRowIndex = NbRowSIO + 1;
      for (; BottomRowIndex <= sheet.LastRow; BottomRowIndex++) {
        bool rowEmpty = true;
        for (int j = 0; j <= sheet.LastColumn; j++) {
          string CellContent = sheet.CellRenderer.GetText(BottomRowIndex, j);
          if (!string.IsNullOrEmpty(CellContent)) {
            rowEmpty = false;
            break;
          }
        }
        if (rowEmpty) {
          break;
        }
      }
      return BottomRowIndex;
    }

    #endregion

    #region ILinkTargetPresentationObject methods

    string ILinkTargetPresentationObject.Name {
      get {
        return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.FORMATTED_DISPLAY_NAME_REPORT_VIEW;
      }
    }

    ILinkTarget ILinkTargetPresentationObject.CurrentLinkTarget {
      get {
        // This is null when no table is current or when the current table is not a link target.
        return CurrentTable as ILinkTarget;
      }
    }

    event EventHandler ILinkTargetPresentationObject.CurrentLinkTargetChanged {
      add {
        m_CurrentLinkTargetChanged += value;
      }
      remove {
        m_CurrentLinkTargetChanged -= value;
      }
    }

    IEnumerable<ILinkTarget> ILinkTargetPresentationObject.LinkTargets {
      get {
        // A new list is built on each read, so later changes to the tables are not reflected in an
        // earlier result. Tables that are not link targets are skipped. Before the control exists
        // (the frame asks while it lays out its panes) there are no tables yet.
        IList<ILinkTarget> linkTargetsList = new List<ILinkTarget>();
        if (m_ReportView == null) {
          return linkTargetsList;
        }
        foreach (IReportTable table in m_ReportView.ReportTables.Tables) {
          ILinkTarget target = table as ILinkTarget;
          if (target != null) {
            linkTargetsList.Add(target);
          }
        }
        return linkTargetsList;
      }
    }

    #endregion

    #region IFormulaSupportObject methods

    /// <summary>
    /// Return formula context for current sheet
    /// </summary>
    /// <value>Returns the formula context or null.</value>
    public IReportObject CurrentReportContext {
      get {
        ReportTableBase table = CurrentTable as ReportTableBase;
        if (table != null) {
          // The context comes from the current table only; null when there is none or it is not a
          // ReportTableBase.
          return table.CurrentReportContext;
        }
        return null;
      }
    }


    /// <summary>Returns all formulas within the current sheet.</summary>
    /// <returns>target A list of structures containing the formula and its location.</returns>
    public IEnumerable<IFormulaInfo> GetFormulas() {
      var result = new List<IFormulaInfo>();
      // This collects formulas from every table, not just the current one.
      foreach (IReportTable table in this.ReportView.ReportTables.Tables) {
        // Each table's Environment is cleared while its formulas are collected and then set back.
        // This keeps formula lookups for the formula manager from linking back to the current
        // sheet.
        IDataPresentationEnvironment environment = table.Environment;
        // No need to link formulas to the current sheet within the context of the formula manager...
        table.Environment = null;

        // Tables that do not support formulas add none.
        var formulaSupport = table as IFormulaSupportObject;
        if (formulaSupport != null) {
          result.AddRange(formulaSupport.GetFormulas());
        }
        table.Environment = environment;
      }

      return result;
    }

    /// <summary>
    /// Returns all formulas within the current selection.
    /// </summary>
    /// <returns>target A list of structures containing the formula and its location.</returns>
    public IEnumerable<IFormulaInfo> GetSelectedFormulas() {
      // Only formulas inside the current table's selection are returned.
      CellRange selection = this.ReportView.ReportTables.CurrentTable.Renderer.Selection;
      return this.ReportView.ReportTables.CurrentTable.Renderer.GetFormulas(selection);
    }

    /// <summary>Select a specified formula.</summary>
    /// <param name="formulaLocation">The location of the formula to select.</param>
    public void SelectFormula(IFormulaLocation formulaLocation) {
      var location = formulaLocation as ReportTableColumnFormulaLocation;

      // select page that contains the formula
      this.ReportView.Focus();

      foreach (IReportTable table in this.ReportView.ReportTables.Tables) {
        // Tables are matched by GUID. The first match becomes current and receives the selection
        // request.
        if (table.TableGuid.Equals(location.TableId)) {
          this.ReportView.ReportTables.CurrentTable = table;
          var formulaSupport = table as IFormulaSupportObject;
          formulaSupport.SelectFormula(formulaLocation);
          break;
        }
      }

      // SelectionChanged is raised after the loop, even when no table matched.
      if(m_SelectionChanged!= null) {
        m_SelectionChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Occurs when the contents of one or more formulas change in any way (change, add, move).
    /// </summary>
    /// <remarks>EventArgs contain a list of formula information objects that reflect the changes.</remarks>
    /// <remarks>HINT: To be notified about specific location types (like reports) please use the
    /// <see cref="GetLocationType"/> function to determine whether the formula location
    /// describes a location that you were initially responsible for.</remarks>
    public event EventHandler<FormulasChangedEventArgs> FormulasChanged {
      add {
        m_FormulasChanged += value;
      }
      remove {
        m_FormulasChanged -= value;
      }
    }

    /// <summary>
    /// Occurs before existing formulas are completely deleted (move &amp; remove).
    /// </summary>
    /// <remarks>EventArgs contain a list of formulaIds that are about to be deleted.</remarks>
    /// <remarks>HINT: To be notified about specific location types (like reports) please use the
    /// <see cref="GetLocationType"/> function to determine whether the formula location
    /// describes a location that you were initially responsible for.</remarks>
    public event EventHandler<FormulasDeletedEventArgs> FormulasDeleted {
      add {
        m_FormulasDeleted += value;
      }
      remove {
        m_FormulasDeleted -= value;
      }
    }

    /// <summary>
    /// Occurs when the selected formula has changed.
    /// </summary>
    public event EventHandler SelectionChanged {
      add {
        m_SelectionChanged += value;
      }
      remove {
        m_SelectionChanged -= value;
      }
    }

    #endregion

  }
}
