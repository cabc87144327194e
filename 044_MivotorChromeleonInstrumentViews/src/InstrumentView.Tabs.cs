/*
 * Builds and maintains the instrument view's tabs: it fills the equilibration and status tables
 * with control panels from their panel sets, and it creates, reorders and removes one tab per
 * panel item of the current panel set. Tab captions are resolved from each item's caption formula,
 * using the item's macros, the panel set's per-item overrides and the instrument's symbol table.
 * The rest covers the loading overlay, the acquisition-off path that stops baseline monitoring,
 * error messages for saving data, the connection display and switching to a tab by name. Tab
 * positions matter throughout: index 0 is never moved or removed, and the last SystemTabsCount
 * tabs are also left in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.InstrumentViews
{
  public partial class InstrumentView : UserControl
  {
    /// <summary>
    /// Rebuilds the equilibration table only when EquilibrationPanelSet has items. Column 0 stacks
    /// the optional general panel and then each showable item, one autosized row each. The optional
    /// startup log goes in a last row spanning both columns, and the optional plot goes in column
    /// 1. The pending-changes flag is cleared even when nothing was rebuilt.
    /// </summary>
    private void FillEquilibrationTab()
    {
      var equilibrationSet = this.EquilibrationPanelSet;
      if ((equilibrationSet != null) && equilibrationSet.PanelItems.Any())
      {
        // AutoScroll stays off while the table is rebuilt and is switched back on only after
        // AutoScrollMinSize is set from the finished content.
        m_TableLayoutEquilibration.AutoScroll = false;
        m_TableLayoutEquilibration.SuspendLayout();
        m_TableLayoutEquilibration.Controls.Clear();
        m_TableLayoutEquilibration.RowStyles.Clear();
        m_TableLayoutEquilibration.ColumnStyles.Clear();
        m_TableLayoutEquilibration.RowCount = 0;
        m_TableLayoutEquilibration.ColumnCount = 2;
        m_TableLayoutEquilibration.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        m_TableLayoutEquilibration.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        if (this.StartupGeneralPanelItem != null)
        {
          this.StartupGeneralPanelItem.InstrumentUrl = this.Instrument.ApplicationUri;
          var controlPanel = this.StartupGeneralPanelItem.GetControlPanel(m_TableLayoutEquilibration, null);
          m_TableLayoutEquilibration.RowStyles.Add(new RowStyle(SizeType.AutoSize));
          // RowCount is kept equal to RowStyles.Count, so RowCount - 1 is always the index of the
          // row that was just added.
          m_TableLayoutEquilibration.RowCount = m_TableLayoutEquilibration.RowStyles.Count;
          m_TableLayoutEquilibration.Controls.Add(controlPanel, 0, m_TableLayoutEquilibration.RowCount - 1);
        }
        // Select is lazy, so each item's GetControlPanel runs only while the loop enumerates it,
        // after the filter has passed it.
        var panelItems = equilibrationSet.PanelItems.Where((item) => PanelStorage.CanBeShown(item));
        foreach (var panelControl in panelItems.Select((item) => item.GetControlPanel(m_TableLayoutEquilibration, equilibrationSet)))
        {
          m_TableLayoutEquilibration.RowStyles.Add(new RowStyle(SizeType.AutoSize));
          m_TableLayoutEquilibration.RowCount = m_TableLayoutEquilibration.RowStyles.Count;
          m_TableLayoutEquilibration.Controls.Add(panelControl, 0, m_TableLayoutEquilibration.RowCount - 1);
        }

        // The scroll minimum is measured before the log and the plot are added, and then grown by
        // fixed minimums. For example, content of 400x300 with a log minimum of 200 and a vertical
        // margin of 6 gives a height of 506.
        var contentSize = m_TableLayoutEquilibration.PreferredSize;
        Size scrollMinSize = new Size(contentSize.Width, m_TableLayoutEquilibration.PreferredSize.Height);

        if (this.StartupLogView != null)
        {
          scrollMinSize.Height += m_MinimumStartupAuditTrailHeight + m_TableLayoutEquilibration.Margin.Vertical;

          m_TableLayoutEquilibration.RowStyles.Add(new RowStyle(SizeType.AutoSize));
          m_TableLayoutEquilibration.RowCount = m_TableLayoutEquilibration.RowStyles.Count;
          this.StartupLogView.Instrument = this.Instrument;
          // The log starts at 1x1 so that its own size adds little to the autosized row, and Dock
          // Fill lets it take the space the cell gives it.
          this.StartupLogView.Size = new Size(1, 1);
          this.StartupLogView.Dock = DockStyle.Fill;
          m_TableLayoutEquilibration.Controls.Add(this.StartupLogView, 0, m_TableLayoutEquilibration.RowCount - 1);
          m_TableLayoutEquilibration.SetColumnSpan(this.StartupLogView, m_TableLayoutEquilibration.ColumnStyles.Count);
        }

        if (this.StartupPlotPanelItem != null)
        {
          scrollMinSize.Width += m_MinimumStartupPlotWidth + m_TableLayoutEquilibration.Margin.Horizontal;

          this.StartupPlotPanelItem.InstrumentUrl = this.Instrument.ApplicationUri;
          var controlPanel = this.StartupPlotPanelItem.GetControlPanel(m_TableLayoutEquilibration, null);
          controlPanel.Dock = DockStyle.Fill;
          // The plot occupies column 1 starting at row 0. When a startup log was added, it spans
          // every row except the last one, which is the log's, and the log spans both columns.
          // With no log, the plot spans the full table height, and always at least one row.
          m_TableLayoutEquilibration.Controls.Add(controlPanel, 1, 0);
          // Example: a general panel, three items and a log make 5 row styles, so the plot spans 4
          // rows.
          var plotRowSpan = m_TableLayoutEquilibration.RowStyles.Count - (this.StartupLogView != null ? 1 : 0);
          m_TableLayoutEquilibration.SetRowSpan(controlPanel, Math.Max(1, plotRowSpan));
        }
        // Layout is resumed without running it, and then run once explicitly, so the whole table
        // is laid out a single time.
        m_TableLayoutEquilibration.ResumeLayout(false);
        m_TableLayoutEquilibration.PerformLayout();

        m_TableLayoutEquilibration.AutoScrollMinSize = scrollMinSize;
        m_TableLayoutEquilibration.AutoScroll = true;
      }
      m_PendingEquilibrationTabChanges = false;
    }

    /// <summary>
    /// Replaces StatusSet when it is missing, has no items, or is attached to a different
    /// instrument URI; otherwise the existing set is kept. With no instrument, the set is cleared.
    /// </summary>
    private void UpdateStatusTab()
    {
      if (this.Instrument != null)
      {
        if ((this.StatusSet == null) || (!this.StatusSet.PanelItems.Any()) || !Chromeleon.Instruments.Client.InstrumentUri.IsUriMatch(this.StatusSet.AttachedInstrument, this.Instrument.ApplicationUri))
        {
          this.StatusSet = new StatusPanelSet(this.Instrument);
        }
      }
      else
      {
        this.StatusSet = null;
      }
    }

    /// <summary>
    /// Works like the equilibration fill, but only column 0 is used and each panel is autoscaled
    /// before it is added. The pending-changes flag is cleared in every case.
    /// </summary>
    private void FillStatusTab()
    {
      var statusSet = this.StatusSet;
      if ((statusSet != null) && (statusSet.PanelItems != null) && (statusSet.PanelItems.Any()))
      {
        m_TableLayoutMini.AutoScroll = false;
        m_TableLayoutMini.SuspendLayout();
        m_TableLayoutMini.Controls.Clear();
        m_TableLayoutMini.RowStyles.Clear();
        m_TableLayoutMini.ColumnStyles.Clear();
        m_TableLayoutMini.RowCount = 0;
        m_TableLayoutMini.ColumnCount = 2;
        m_TableLayoutMini.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        m_TableLayoutMini.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        var panelItems = statusSet.PanelItems.Where((item) => PanelStorage.CanBeShown(item));
        foreach (var panelControl in panelItems.Select((item) => item.GetControlPanel(m_TableLayoutMini, statusSet)))
        {
          m_TableLayoutMini.RowStyles.Add(new RowStyle(SizeType.AutoSize));
          m_TableLayoutMini.RowCount = m_TableLayoutMini.RowStyles.Count;
          // A null control panel still gets its autosized row, which is simply left empty.
          if (panelControl != null)
          {
            AutoscaleControlPanel(panelControl);
            m_TableLayoutMini.Controls.Add(panelControl, 0, m_TableLayoutMini.RowCount - 1);
          }
        }

        var contentSize = m_TableLayoutMini.PreferredSize;
        Size scrollMinSize = new Size(contentSize.Width, m_TableLayoutMini.PreferredSize.Height);

        m_TableLayoutMini.ResumeLayout(false);
        m_TableLayoutMini.PerformLayout();

        m_TableLayoutMini.AutoScrollMinSize = scrollMinSize;
        m_TableLayoutMini.AutoScroll = true;
      }
      m_PendingStatusTabChanges = false;
    }

    /// <summary>
    /// Returns true when user mode is off. Otherwise a missing privilege is reported and gives
    /// false; any other exception propagates to the caller.
    /// </summary>
    private static bool CheckPrivilege(string privilegeId)
    {
      bool privilegeOk = true;
      if (LogonData.IsUserModeEnabled)
      {
        try
        {
          LogonData.CheckPrivilege(privilegeId);
        }
        catch (MissingPrivilegeException ex)
        {
          privilegeOk = false;
          ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Default);
        }
      }
      return privilegeOk;
    }

    private ToolStripMenuItem CreateAutogeneratedPanelSetMenuItem()
    {
      return new ToolStripMenuItem()
      {
        Text = AutogeneratedPanelSetName,
        Checked = this.CurrentPanelSet is Chromeleon.UserInterface.VisualComponents.PanelManagement.AutogeneratedPanelSet
      };
    }

    /// <summary>
    /// Any exception from the item is reported and turned into a null result, so callers must
    /// handle null.
    /// </summary>
    internal static Control GetControlPanel(Control host,
                                            IPanelItem panelItem,
                                            IPanelSet panelSet)
    {
      ControlPanel panel = null;
      try
      {
        panel = panelItem.GetControlPanel(host, panelSet);
      }
      catch (Exception exception)
      {
        panel = null;
        ChromeleonExceptionHandler.ReportError(exception);
      }
      return panel;
    }

    private void HideLoadProgress()
    {
      ImageAnimator.StopAnimate(m_UpdateProgressImage, OnUpdateProgressFrameChanged);
      m_PanelLoadProgress.Visible = false;
    }

    /// <summary>
    /// Covers the parent's padded client area with the progress panel, grown by one pixel on each
    /// side. For example, a 200x100 parent with padding 10 gives 180x80, inflated to 182x82.
    /// Invalidate and Update repaint at once so the overlay shows before the load continues.
    /// Nothing happens if the overlay is already visible or no parent is given.
    /// </summary>
    private void ShowLoadProgress(Control parent)
    {
      if (!m_PanelLoadProgress.Visible && (parent != null))
      {
        Point pt = parent.PointToScreen(parent.Location);
        pt = m_TabInstrumentView.PointToClient(pt);
        Rectangle client = new Rectangle(pt.X + parent.Padding.Left,
                                         pt.Y + parent.Padding.Top,
                                         parent.Width - parent.Padding.Horizontal,
                                         parent.Height - parent.Padding.Vertical);
        client.Inflate(1, 1);
        m_PanelLoadProgress.SetBounds(client.X, client.Y, client.Width, client.Height);
        m_PanelLoadProgress.BackColor = parent.BackColor;
        m_PanelLoadProgress.Visible = true;
        m_PanelLoadProgress.BringToFront();
        Invalidate();
        Update();
        ImageAnimator.Animate(m_UpdateProgressImage, OnUpdateProgressFrameChanged);
      }
    }

    /// <summary>
    /// The tab name comes from CreatePanelTabName, which TrySwitchToTab can match. Tag holds the
    /// panel item so the item can be found again from the tab.
    /// </summary>
    private TabPageAdv CreateControlPanelTab(IPanelItem panelItem)
    {
      var tab = new TabPageAdv();
      tab.SuspendLayout();
      tab.Name = CreatePanelTabName(panelItem);
      tab.BackColor = m_TabPageBackColor;
      tab.ThemesEnabled = false;
      tab.Text = panelItem.Name;
      tab.Padding = new Padding(10);
      tab.Tag = panelItem;

      m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(tab, HelpTopicId.InstrumentTab);
      tab.ResumeLayout(false);
      return tab;
    }

    /// <summary>
    /// Checked only when a current set exists and PanelStorage considers it equivalent to
    /// LastUsedPanelSet; Tag carries that set for the click handler.
    /// </summary>
    private ToolStripItem CreateLastUsedPanelSetMenuItem()
    {
      return new ToolStripMenuItem()
      {
        Text = LastUsedPanelSet.Name,
        Checked = this.CurrentPanelSet != null ? PanelStorage.IsEquivalent(LastUsedPanelSet, this.CurrentPanelSet) : false,
        Tag = LastUsedPanelSet
      };
    }

    internal static string CreatePanelTabName(IPanelItem panelItem)
    {
      return m_ControlNamePrefix + panelItem.Id.ToString();
    }

    /// <summary>
    /// Reattaches the set to the current instrument when needed, then inserts one tab per showable
    /// item. The selection handler is detached during the inserts so they raise no selection
    /// events. Each tab is inserted at index 1, so the order ends reversed: items A, B, C end up as
    /// C, B, A at positions 1 to 3.
    /// </summary>
    private void CreateControlPanelTabs(IPanelSet panelSet)
    {
      if ((this.Instrument != null) && (panelSet.AttachedInstrument != this.Instrument.ApplicationUri))
      {
        panelSet.AttachedInstrument = this.Instrument.ApplicationUri;
      }
      m_TabInstrumentView.SelectedIndexChanged -= OnTabSelectedIndexChanged;
      m_TabInstrumentView.SuspendLayout();
      foreach (var panel in panelSet.PanelItems.Where((item) => PanelStorage.CanBeShown(item)).SafeToList(false))
      {
        var tab = CreateControlPanelTab(panel);
        if (tab != null)
        {
          // A non-empty resolved caption replaces the item's plain name on the tab.
          var text = this.RetrieveTabText(panel);
          if ((!String.IsNullOrEmpty(text)) && (tab.Text != text))
          {
            tab.Text = text;
          }
          m_TabInstrumentView.TabPages.Insert(1, tab);
        }
      }
      m_TabInstrumentView.ResumeLayout(false);
      m_TabInstrumentView.PerformLayout();
      m_TabInstrumentView.SelectedIndexChanged += OnTabSelectedIndexChanged;
    }

    /// <summary>
    /// Device tabs start at index 0 when the home tab is hidden, and at index 1 otherwise.
    /// </summary>
    int FirstDeviceTabPosition { get { return !m_TabPageHome.TabVisible ? 0 : 1; } }

    /// <summary>
    /// Fills the item's InternalMacros from its own Macros and then from the overrides for its Id,
    /// so overrides win. For example, Macros {X:"1"} with override {X:"2"} leaves X = "2". It then
    /// links the caption to the link and both to the symbol table, and returns the caption's
    /// FormulaPreview. This changes the panel item itself. It falls back to Name when there is no
    /// caption or the preview is empty.
    /// </summary>
    internal static string RetrieveTabText(IPanelItem panelItem,
  ISymbolTable symbolTable,
  IDictionary<Guid, IDictionary<string, string>> macroOverrides)
    {
      var text = String.Empty;
      if (panelItem.InternalCaption != null)
      {
        if (panelItem.InternalLink != null)
        {
          if (panelItem.InternalMacros != null)
          {
            foreach (var macro in panelItem.Macros)
            {
              panelItem.InternalMacros[macro.Key] = macro.Value;
            }
            if (macroOverrides.ContainsKey(panelItem.Id))
            {
              foreach (var macro in macroOverrides[panelItem.Id])
              {
                panelItem.InternalMacros[macro.Key] = macro.Value;
              }
            }
            panelItem.InternalLink.SymbolTable = null;
            panelItem.InternalCaption.SymbolTable = null;
          }
          panelItem.InternalLink.Macros = panelItem.InternalMacros;
          panelItem.InternalLink.SymbolTable = symbolTable;
        }
        panelItem.InternalCaption.Link = panelItem.InternalLink;
        panelItem.InternalCaption.SymbolTable = symbolTable;
        text = panelItem.InternalCaption.FormulaPreview;
      }
      if (String.IsNullOrEmpty(text))
      {
        return panelItem.Name;
      }
      return text;
    }

    /// <summary>
    /// Needs both a current instrument and a current panel set, because it reads the symbol table
    /// and the macro overrides from them.
    /// </summary>
    private string RetrieveTabText(IPanelItem panelItem)
    {
      return RetrieveTabText(panelItem, this.Instrument.SymbolTable, this.CurrentPanelSet.MacroOverrides);
    }

    /// <summary>
    /// The editor works on a copy of the current set. The item is found in the copy by its index in
    /// the original set, which relies on the copy keeping the same item order.
    /// </summary>
    private void DesignControlPanel(IPanelItem panelItem)
    {
      if ((panelItem != null)&&(PanelStorage.PanelExists(panelItem)))
      {
        IPanelSet panelSet = new PanelSet(this.CurrentPanelSet);
        PanelEditorFormManager.Instance.EditPanel(this.DiscoveryAccess,
                                                  panelSet,
                                                  panelSet.PanelItems[this.CurrentPanelSet.PanelItems.IndexOf(panelItem)]);
        PanelEditorFormManager.Instance.FormClosed += OnEditorFormClosed;
      }
    }

    /// <summary>
    /// Reads the tab preferred for this instrument, keyed by its application URI; SaveTabPreference
    /// writes the selected tab's Text under the same key.
    /// </summary>
    private void LoadTabPreference()
    {
      if ((this.Instrument != null) && (PreferredPanels.ContainsKey(this.Instrument.ApplicationUri)))
      {
        this.DefaultTabName = PreferredPanels[this.Instrument.ApplicationUri];
      }
    }

    /// <summary>
    /// Only device tabs move, and the last device tab cannot move right into the system tabs. For
    /// example, with 6 tabs and SystemTabsCount 2, indices 1 to 3 can move right but index 4
    /// cannot. After a move the current panel set is updated to the new order.
    /// </summary>
    private void MoveSelectedTabRight()
    {
      if (m_TabInstrumentView.SelectedIndex > 0 && m_TabInstrumentView.SelectedIndex < m_TabInstrumentView.TabPages.Count - SystemTabsCount)
      {
        m_TabInstrumentView.TabPages.MoveTabPage(m_TabInstrumentView.SelectedIndex, m_TabInstrumentView.SelectedIndex + 1);
        UpdateCurrentPanelSet();
      }
    }

    /// <summary>
    /// Mirrors the right move: index 1 cannot move left past the first position, so with 6 tabs and
    /// 2 system tabs, indices 2 to 4 can move left.
    /// </summary>
    private void MoveSelectedTabLeft()
    {
      if (m_TabInstrumentView.SelectedIndex > 1 && m_TabInstrumentView.SelectedIndex <= m_TabInstrumentView.TabPages.Count - SystemTabsCount)
      {
        m_TabInstrumentView.TabPages.MoveTabPage(m_TabInstrumentView.SelectedIndex, m_TabInstrumentView.SelectedIndex - 1);
        UpdateCurrentPanelSet();
      }
    }

    private void RemoveControlPanelHost(IPanelSet panelSet)
    {
      if ((panelSet != null) && (panelSet.PanelItems != null))
      {
        foreach (var item in panelSet.PanelItems)
        {
          item.RemoveControlPanelHost(this);
        }
      }
    }

    /// <summary>
    /// Removes tabs from index Count - SystemTabsCount down to 1, so removing one tab never shifts
    /// the indices still to be visited; tab 0 stays. If a device tab is selected, the selection
    /// first moves to the queue view. Control panels are detached by clearing their InstrumentUri
    /// before each tab is disposed.
    /// </summary>
    private void RemoveControlPanelTabs()
    {
      m_TabInstrumentView.SelectedIndexChanged -= OnTabSelectedIndexChanged;
      var tabIndexLimit = m_TabInstrumentView.TabPages.Count - SystemTabsCount;
      if (!IsSystemTabSelected)
      {
        m_TabInstrumentView.SelectedTab = m_TabPageQueueView;
      }

      for (int i = tabIndexLimit; i > 0; i--)
      {
        TabPageAdv tab = m_TabInstrumentView.TabPages[i];
        if (tab.Controls.Count > 0)
        {
          foreach (ControlPanel controlPanel in tab.Controls.OfType<ControlPanel>())
          {
            controlPanel.InstrumentUri = null;
          }
          tab.Controls.Clear();
        }
        m_TabInstrumentView.TabPages.RemoveAt(i);
        tab.Dispose();
      }
      m_TabInstrumentView.SelectedIndexChanged += OnTabSelectedIndexChanged;
    }

    private void SaveTabPreference()
    {
      var selectedTab = m_TabInstrumentView.SelectedTab;
      if ((selectedTab != null) && (this.Instrument != null))
      {
        PreferredPanels[this.Instrument.ApplicationUri] = selectedTab.Text;
        PreferredPanels.Save();
      }
    }

    /// <summary>
    /// Builds the command name by appending the standard AcquisitionOn or AcquisitionOff id to
    /// m_SystemPath. The ready-check wrapper receives two delegates that differ only in the last
    /// flag passed to ExecuteCommand. Returns true unless the dialog was cancelled, and false when
    /// there is no instrument.
    /// </summary>
    private bool SendAcquisitionCommand(bool acquisitionOn)
    {
      if (this.Instrument != null)
      {
        string commandName =
          m_SystemPath +
            (acquisitionOn ? Mivotor.Chromeleon.Symbols.StandardCommandID.AcquisitionOn.ToString() :
                             Mivotor.Chromeleon.Symbols.StandardCommandID.AcquisitionOff.ToString());
        var parameters = new Dictionary<string, string>();

        DialogResult dialogResult = InstrumentRequestWrapper.ReadyCheckWithResultsDialog(
          () => this.Instrument.ExecuteCommand(commandName, parameters, false),
          () => this.Instrument.ExecuteCommand(commandName, parameters, true),
          AuditLevel.Error);
        return dialogResult != DialogResult.Cancel;
      }
      return false;
    }

    /// <summary>
    /// Disables the monitor controls and records the stop option. The finally block sends
    /// acquisition off even if recording fails. If that command is cancelled, UpdateMonitorBaseline
    /// restores the controls. Any exception also restores them and is then rethrown.
    /// </summary>
    private void StopMonitorBaseline(MonitorBaselinePreferences.StopSetting stopOption)
    {
      if (this.Instrument == null)
      {
        return;
      }

      try
      {
        try
        {
          m_ButtonMonitorBaseline.Enabled = false;
          m_MonitorBaselineStartMenu.Enabled = false;
          MonitorBaselineHelper.InstrumentSavingDataListSetInjection(this.Instrument, stopOption);
        }
        finally
        {
          if (!SendAcquisitionCommand(false))
          {
            UpdateMonitorBaseline();
          }
        }
      }
      catch
      {
        UpdateMonitorBaseline();
        throw;
      }
    }

    /// <summary>
    /// With retry, the message gets a Save As link and Retry/Cancel buttons. It goes to the local
    /// message bar only when the instrument is the one shown; otherwise messageId stays Guid.Empty.
    /// The helper records the message for the instrument either way.
    /// </summary>
    private void AddErrorMessage(IInstrument instrument, Exception ex, bool retry)
    {
      if (ex == null)
      {
        return;
      }

      Guid messageId = Guid.Empty;
      var message = String.Format(CultureInfo.CurrentCulture,
                                                       Properties.Resources.MonitorBaselineSavingDataError,
                                                       ex.GetMeaningfulDataException().Message);
      var buttons = MessageBoxButtons.OK;

      if (retry)
      {
        buttons = MessageBoxButtons.RetryCancel;
        message = message + "    <link id='1'>" + Properties.Resources.SaveAs + "</link>";
      }

      if (this.Instrument == instrument)
      {
        messageId = m_MultiMessageBarLocalController.AddMessage(message, MessageImportance.Error);
        m_MultiMessageBarLocalController.Buttons = buttons;
      }

      MonitorBaselineHelper.InstrumentSavingDataListAddMessage(instrument, messageId, message, MessageImportance.Error, buttons);
    }

    /// <summary>
    /// For a valid instrument, disables the toolbar, hides the overlays and the tabs, and then
    /// either starts an asynchronous full connection or shows a failure. The failure text is the
    /// instrument's own error, or else a generic text chosen by whether the instrument is
    /// registered.
    /// </summary>
    private void ShowConnectionControl(bool attemptConnection)
    {
      if (IsValidInstrument)
      {
        m_ToolStripInstrumentView.Enabled = false;
        m_PanelLoadProgress.Hide();
        m_LabelPanelNotFound.Hide();
        UpdateVisibleTabs(false);

        m_ConnectionManager.Uri = m_Instrument.ApplicationUri;
        if (attemptConnection)
        {
          m_ConnectionControl.Uri = m_Instrument.ApplicationUri;
          m_ConnectionControl.Reset();

          m_ConnectionManager.ConnectAsync(
              ConnectionRequirements.Full, m_DefaultTimeout);

          m_ConnectionControl.ShowConnectionDelayedTextAfter(m_DefaultProgressTimeout);
        }
        else
        {
          var errorString = m_Instrument.Error;
          if (string.IsNullOrEmpty(errorString))
          {
            errorString = m_Instrument.Registered ?
                Properties.Resources.UnknownError :
                Properties.Resources.InstrumentControllerOffline;
          }
          m_ConnectionControl.Fail(errorString);
        }
      }
    }

    /// <summary>
    /// Matches the tab's Name or Text, ignoring case under the current culture. The loop does not
    /// stop at the first match, so the last matching tab wins. Returns true whenever a tab matched,
    /// even if it was already selected.
    /// </summary>
    internal bool TrySwitchToTab(string tabName)
    {
      TabPageAdv newSelectedTab = null;
      foreach (TabPageAdv page in m_TabInstrumentView.TabPages)
      {
        if (StringComparer.CurrentCultureIgnoreCase.Equals(page.Name, tabName) ||
            StringComparer.CurrentCultureIgnoreCase.Equals(page.Text, tabName))
        {
          newSelectedTab = page;
        }
      }
      if (newSelectedTab != null)
      {
        if (m_TabInstrumentView.SelectedTab != newSelectedTab)
        {
          m_TabInstrumentView.SelectedTab = newSelectedTab;
        }
        return true;
      }
      return false;
    }
  }
}
