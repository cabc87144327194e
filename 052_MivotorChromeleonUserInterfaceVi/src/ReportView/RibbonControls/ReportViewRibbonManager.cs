/*
 * Shows and hides the report view's table-specific ribbon in the frame. A shared template supplies
 * the Tables and Format tabs. For each table type, the ribbon that the first table creates is
 * wrapped once in a presence whose tabs sit between those two, and it is cached by type ID.
 * ShowRibbonPresence deactivates any current presence, records the table, applies its display
 * options and activates the presence for its type; HideRibbonPresence deactivates it again. Each
 * lookup retargets the cached ribbon's command target to the given table, so tables of one type
 * share a ribbon.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls {

  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
  using Mivotor.Common.LogicUtil.Commands;
  using Syncfusion.Windows.Forms.Tools;

  /// <summary>
  /// Manages the ribbon user interface for <see cref="ReportViewControl"/>.
  /// The ribbon user interface is dynamic.
  /// Each report table type can exhibit a table specific presence.
  /// This manager adds the table type specific pages to a common set.
  /// </summary>
  internal class ReportViewRibbonManager: IDisposable {

    #region TableTypeRibbon info
    /// <summary>
    /// Holds, for one table type, the ribbon created by the first table of that type and the frame
    /// presence built from it.
    /// </summary>
    private class TableTypeRibbonInfo: IDisposable {

      #region Construction
      public TableTypeRibbonInfo(ReportViewRibbonManager manager, IReportTable table) {
        TableType = table.ObjectTypeID;
        TableRibbon = table.CreateReportTableRibbon();
        RibbonPresence = BuildTableRibbonPresence(manager);
      }

      private IRibbonPresence BuildTableRibbonPresence(ReportViewRibbonManager manager) {
        var tabItems = new List<ToolStripTabItem>(manager.m_CommonRibbonTabItems);
        var tableReportTabItems = TableRibbon.TabItems;
        // The common list is [Tables, Format], and inserting at index 1 places the table's tabs
        // between them. For example, one table tab T gives [Tables, T, Format].
        if (tableReportTabItems != null)
          tabItems.InsertRange(1, tableReportTabItems);
        // The same tab group object is passed for every table type.
        var ribbonItem = new RibbonItem(manager.m_TabGroup, tabItems);
        const RibbonLevel ribbonLevel = RibbonLevel.DataPresentationObjectContext;
        RibbonPresence presence = new RibbonPresence(RibbonId, ribbonLevel, ribbonItem);
        return presence;
      }
      #endregion

      #region Properties
      private string TableType { get; set; }

      public IReportTableRibbon TableRibbon { get; private set; }

      public IRibbonPresence RibbonPresence { get; private set; }

      public string RibbonId {
        get {
          // A type ID of "A" gives "ribbon:reporting:A", so each table type has its own presence
          // ID.
          return RIBBON_ID_PREFIX + TableType;
        }
      }
      #endregion

      #region IDisposable
      public void Dispose() {
        var disposable = TableRibbon as IDisposable;
        if (disposable != null)
          disposable.Dispose();
      }
      #endregion

      const string RIBBON_ID_PREFIX = "ribbon:reporting:";

    }
    #endregion

    #region Construction
    public ReportViewRibbonManager(ReportViewControl reportView) {
      if (reportView == null)
        throw new ArgumentNullException(nameof(reportView));
      m_ReportView = reportView;
      m_TableFormatData = new TableFormatData( reportView );
      m_CommonRibbonTabItemsTemplate = new RibbonTemplate();
      m_CommonRibbonTabItemsTemplate.ReportViewCommands = reportView.ReportViewCommands;
      m_CommonRibbonTabItemsTemplate.TableFormatData = m_TableFormatData;
      m_CommonRibbonTabItemsTemplate.Environment = reportView.Environment;
      m_CommonRibbonTabItems = new List<ToolStripTabItem>();
      m_CommonRibbonTabItems.Add(m_CommonRibbonTabItemsTemplate.TablesTabItem);
      m_CommonRibbonTabItems.Add(m_CommonRibbonTabItemsTemplate.FormatTabItem);
      m_TabGroup = new ToolStripTabGroup();
      m_TabGroup.Color = Color.Orange;
      m_TabGroup.Name = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.NAME_OF_TAB_GROUP_REPORT_TABLES;
      m_IsShowingRibbonPresence = false;
      m_TableTypeRibbonInfo = new Dictionary<string, TableTypeRibbonInfo>();
      // The common tabs get their accelerator keys once, here, from the report view's environment.
      m_CommonRibbonTabItemsTemplate.InitAcceleratorKeys(m_ReportView.Environment);
    }
    #endregion

    #region Implementation
    private IDataPresentationEnvironment Environment {
      get {
        return m_ReportView.Environment;
      }
    }
    private bool FrameHasRibbon {
      get {
        // False when there is no environment, in which case FrameControls is not read.
        return (Environment != null) && Environment.FrameControls.HasRibbon;
      }
    }
    public void ShowRibbonPresence(IReportTable table) {
      if (table == null)
        throw new ArgumentNullException(nameof(table));
      if (!FrameHasRibbon)
        return;
      // Deactivates the previous table's presence before the current table is replaced, since
      // HideRibbonPresence looks it up through m_CurrentReportTable.
      HideRibbonPresence();
      m_CurrentReportTable = table;
      SetRibbonCommandControlsDisplayOptions();
      var info = GetOrCreateTableTypeRibbonInfo(table);
      Environment.FrameControls.SetRibbonPresence(info.RibbonPresence);
      Environment.FrameControls.ActivateRibbonPresence(info.RibbonId);
      m_IsShowingRibbonPresence = true;
    }

    private void SetRibbonCommandControlsDisplayOptions() {
      var displayOptions = m_CurrentReportTable as IReportViewCommandsDisplayOptions;
      // Tables that do not implement IReportViewCommandsDisplayOptions pass null to the template.
      m_CommonRibbonTabItemsTemplate.SetCommandControlsDisplayOptions(displayOptions);
    }

    public void ChangeRibbonPresence(IReportTable table) {
      if (m_IsShowingRibbonPresence == false)
        return;
      // Nothing happens unless a presence is shown and the table is a different instance. A
      // different table of the same type still re-shows, which retargets the shared ribbon.
      if (object.ReferenceEquals(m_CurrentReportTable, table))
        return;
      ShowRibbonPresence(table);
    }

    public void HideRibbonPresence() {
      if (!FrameHasRibbon)
        return;
      if (m_CurrentReportTable == null)
        return;
      if (m_IsShowingRibbonPresence == false)
        return;
      // The info already exists from ShowRibbonPresence; the lookup also points the ribbon at the
      // current table again.
      var info = GetOrCreateTableTypeRibbonInfo(m_CurrentReportTable);
      Environment.FrameControls.DeactivateRibbonPresence(info.RibbonId);
      m_IsShowingRibbonPresence = false;
    }

    private TableTypeRibbonInfo GetOrCreateTableTypeRibbonInfo(IReportTable table) {
      var tableType = table.ObjectTypeID;
      TableTypeRibbonInfo info;
      if (!m_TableTypeRibbonInfo.TryGetValue(tableType, out info)) {
        info = new TableTypeRibbonInfo(this, table);
        m_TableTypeRibbonInfo.Add(tableType, info);
      }
      // Each call points the cached ribbon at this table; the table must implement
      // IChangeCommandTarget or the cast throws.
      info.TableRibbon.ChangeCommandTarget = (IChangeCommandTarget)table;
      return info;
    }

    #endregion
   
    #region IDisposable
    public void Dispose() {
      // Disposes each cached table ribbon that implements IDisposable.
      foreach (var table in m_TableTypeRibbonInfo.Values) {
        table.Dispose();
      }
    }
    #endregion

    #region Fields
    readonly List<ToolStripTabItem> m_CommonRibbonTabItems;
    readonly RibbonTemplate m_CommonRibbonTabItemsTemplate;
    private readonly ToolStripTabGroup m_TabGroup;
    readonly ReportViewControl m_ReportView;
    bool m_IsShowingRibbonPresence;
    readonly Dictionary<string, TableTypeRibbonInfo> m_TableTypeRibbonInfo;
    private TableFormatData m_TableFormatData;
    private IReportTable m_CurrentReportTable;
    #endregion
  }
}
