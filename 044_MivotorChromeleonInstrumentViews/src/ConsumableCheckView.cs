using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Common.Controls;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;

namespace Mivotor.Chromeleon.InstrumentViews
{
  /// <summary>
  /// User control for displaying consumable checking results.
  /// This control has the look and feel of a modeless dialog.
  /// </summary>
  public partial class ConsumableCheckView : Mivotor.Common.Controls.FauxTranslucentPanel
  {
    #region Constructors

    public ConsumableCheckView()
      : base()
    {
      // Opacity and Dock are set after the designer code so they override whatever the designer
      // stored for them.
      InitializeComponent();
      Opacity = 0.6;
      Dock = DockStyle.Fill;

      // Cell models and event wiring are skipped at design time so the designer can host the
      // control without an instrument or grid data.
      if (!DesignMode)
      {
        // The link label cell model calls LinkAction with the cell style, whose Tag holds the URL
        // set in OnGridQueryCellStyleInfo.
        GridLinkLabelCellModel linkCell = new GridLinkLabelCellModel(
          m_GridInstalledConsumables.TableModel, LinkAction);
        m_GridInstalledConsumables.TableModel.CellModels.Add(
          m_LinkLabelCellName, linkCell);

        // Must be registered under m_ButtonCellName before any column or style names that cell
        // type, otherwise the grid cannot resolve it.
        GridPushButtonImageCellModel buttonImageCell =
          new GridPushButtonImageCellModel(m_GridInstalledConsumables.TableModel);
        m_GridInstalledConsumables.TableModel.CellModels.Add(
          m_ButtonCellName, buttonImageCell);
        m_GridInstalledConsumables.TableControlCellButtonClicked +=
          OnInstalledConsumablesButtonClicked;

        // setup cell types and columns
        SetupGridCellTypes(m_GridInstalledConsumables);
        // Columns are built from the property descriptors up front, so the grid does not generate
        // its own columns when the data source is bound.
        SetupGridColumns(m_GridInstalledConsumables,
          ConsumablesHelper.ConsumableProperties);

        // preserve visible groupings when binding new data source object
        // but clear existing data source if binding a null data source object
        m_GridInstalledConsumables.AllowResetTableDescriptorWhenDataSourceSetNull = false;

        // set table name to match data source object name
        m_GridInstalledConsumables.TableDescriptor.Name = String.Empty;

        // track edits to default sorting and default sorting after user regroups
        m_GridInstalledConsumables.TableDescriptor.GroupedColumns.Changed +=
          OnGridGroupedColumnsChanged;

        // query cell information
        m_GridInstalledConsumables.TableControlDrawCellDisplayText +=
          OnGridTableControlDrawCellDisplayText;

        // Per-cell styling lives here because cell type, tag and image depend on each consumable's
        // tracking state and commands, not just on the column.
        m_GridInstalledConsumables.QueryCellStyleInfo +=
          OnGridQueryCellStyleInfo;

        // Fires after the bound list changes, so compatibility results and the approve menu are
        // recomputed from the new data.
        m_GridInstalledConsumables.SourceListListChangedCompleted +=
          OnConsumablesChanged;

        m_GridInstalledConsumables.SelectedRecordsChanged +=
          OnGridSelectedRecordsChanged;

        // Sorting and column dragging are refused so the default sort by Id and the column order
        // stay fixed.
        m_GridInstalledConsumables.TableControlQueryAllowSortColumn +=
          OnQueryAllowSortColumn;

        m_GridInstalledConsumables.TableControlQueryAllowDragColumn +=
          OnQueryAllowDragColumn;
      }

      // Set localized properties.
      m_GridInstalledConsumables.GridGroupDropArea.DragColumnHeaderText =
        Resources.DragColumnHeader;
      // The placeholders in braces are filled in by the grid for each group caption; only the
      // trailing word is localized.
      m_GridInstalledConsumables.ChildGroupOptions.CaptionText =
        "{CategoryCaption}: {Category} {RecordCount} " + Resources.GridGroupItemsText;

			// Disable tooltips
      m_GridInstalledConsumables.TableControl.CellToolTip.AutoPopDelay = 1000000;
      // Both delays are set very high so the cell tooltip effectively never appears.
      m_GridInstalledConsumables.TableControl.CellToolTip.AutomaticDelay = 1000000;
    }

    #endregion

    #region Overridden Methods

    /// <summary>
    /// Keeps the column order set by SetupGridColumns.
    /// </summary>
    private void OnQueryAllowDragColumn(object sender, GridQueryAllowDragColumnEventArgs e)
    {
      // Refuse to move a column
      e.AllowDrag = false;
    }

    /// <summary>
    /// Keeps the default sort added in OnLoad as the only ordering.
    /// </summary>
    private void OnQueryAllowSortColumn(object sender, GridQueryAllowSortColumnEventArgs e)
    {
      // Refuse to sort a column
      e.AllowSort = false;
    }

    protected override void OnLoad(EventArgs e)
    {
      // Base load runs first so the inherited panel is set up before the grid is configured.
      base.OnLoad(e);

      // Create image list to match severity values for compatibility check results
      m_ImageList.Images.Add(Resources.Warning_16x16);
      // Images are added in this order so index 0 is the warning icon and index 1 the error icon;
      // the list view items are added with ReadyCheckSeverity cast to int as the image index, so
      // the order must match those values.
      m_ImageList.Images.Add(Resources.Error_16x16);

      // Set text that consumable details is for
      m_LabelDetails.Text = Resources.ConsumableDetailsLabelNoSelection;

      // Can only pick one record
      m_GridInstalledConsumables.TableOptions.ListBoxSelectionMode =
        System.Windows.Forms.SelectionMode.One;

      // Setup the column widths and bind the data source, if not done already
      if (m_GridInstalledConsumables.DataSource == null)
      {
        // Get data source
        BindDataSource();

        // These options are applied only on the first bind; later calls to ShowCheckResults rebind
        // without touching them.
        m_GridInstalledConsumables.ShowNestedPropertiesFields = false;
        m_GridInstalledConsumables.TopLevelGroupOptions.ShowFilterBar = false;
        m_GridInstalledConsumables.ShowGroupDropArea = false;
        m_GridInstalledConsumables.TopLevelGroupOptions.CaptionText = string.Empty;
        // Widths are refitted after binding so they reflect the actual row contents.
        m_GridInstalledConsumables.TableModel.ColWidths.ResizeToFit(
          GridRangeInfo.Table());

        // set default sort to id
        m_GridInstalledConsumables.TableDescriptor.SortedColumns.Add(m_IdColumnName);
      }

      // Give the OK button the input focus
      if (!DesignMode)
      {
        // Focus goes to the Close button so Enter or Space dismisses the panel.
        m_ButtonClose.Focus();
      }
    }

    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg,
      System.Windows.Forms.Keys keyData)
    {
      // Escape hides the panel, like cancelling a modeless dialog; the key is still passed to the
      // base so normal processing continues.
      if (keyData == Keys.Escape)
      {
        Visible = false;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }


    /// <summary>
    /// Each time the panel is shown, the selection is cleared so the details area starts out empty.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      if (Visible)
      {
        // Clear the grid selection
        m_GridInstalledConsumables.Table.SelectedRecords.Clear();
        m_ButtonClose.Focus();
      }
    }

    #endregion


    #region Properties

    /// <summary>
    /// Grid grouping has changed from the default.
    /// Used control sorting based on grouping after changing grouping.
    /// </summary>
    private bool CustomGrouping { get; set; }

    #endregion


    #region Methods

    /// <summary>
    /// Show the consumable checking results of an instrument.
    /// </summary>
    /// <param name="instrument">Instrument whose consumables are displayed.</param>
    public void ShowCheckResults(IInstrument instrument)
    {
      if (instrument == null)
      {
        // A null instrument is refused because the rescan, approve and tracking commands all need
        // an instrument to run on.
        throw new ArgumentNullException("instrument");
      }

      // Setting Instrument moves the PropertyChanged subscription to the new instrument and passes
      // it on to the details control.
      Instrument = instrument;

      // Layout is suspended from the outer panel inward and resumed in reverse order so rebinding
      // and button changes cause a single layout pass.
      SuspendLayout();
      m_PanelVisible.SuspendLayout();
      m_GridInstalledConsumables.SuspendLayout();
      m_ConsumableDetailsControl.SuspendLayout();

      // Bind the consumables and update the results
      BindDataSource();
      // Results must be recomputed after binding because they read the same consumables as the
      // grid.
      UpdateCompatibilityResults();
      UpdateApprovalButton();

      // Rescan is only possible if a command exists to do it
      var hasRescan = RescanCommands.Any();
      // Disabled as well while any device reports Busy, because the chips cannot be modified then.
      m_ButtonRescan.Enabled = hasRescan && CanModifyConsumables;
      m_LabelRfidHelp.Text = hasRescan ?
        Resources.RescanDetectedHelp : Resources.RescanNotDetectedHelp;

      // Approve is only possible if a command exists and approval is needed
      var hasApprove = ApproveCommands.Any();
      // Enabled only if at least one device is unapproved; with no devices ApprovedStates is empty
      // and the button stays disabled.
      m_SplitButtonApprove.Enabled = hasApprove &&
        ApprovedStates.Any(item => !item) && CanModifyConsumables;
      // The help text always has two lines: the rescan hint, then the approve hint.
      m_LabelRfidHelp.Text += Environment.NewLine;
      m_LabelRfidHelp.Text += hasApprove ?
        Resources.ApproveDetectedHelp : Resources.ApproveNotDetectedHelp;

      m_ConsumableDetailsControl.ResumeLayout(false);
      m_GridInstalledConsumables.ResumeLayout(false);
      m_PanelVisible.ResumeLayout(false);
      ResumeLayout(false);
      // A single explicit layout pass, since every ResumeLayout above passed false.
      PerformLayout();
    }


    /// <summary>
    /// Open the web link stored in the cell of a link label.
    /// </summary>
    private void LinkAction(GridStyleInfo info)
    {
      // The cell may carry no style info; in that case nothing happens.
      if (info != null)
      {
        var url = info.Tag as string;
        Uri uri;
        // Only absolute http or https URLs are opened, so the Tag cannot start a local program or
        // file through the shell.
        if (!string.IsNullOrWhiteSpace(url) &&
          Uri.TryCreate(url, UriKind.Absolute, out uri) &&
          (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
          try
          {
            // Process.Start hands the URL to the shell, which opens the default browser.
            Process.Start(url);
          }
          catch (Exception ex)
          {
            // Any failure to open the browser is shown to the user instead of being thrown out of
            // the click handler.
            MessageBox.Show(this, ex.Message);
          }
        }
      }
    }

    #endregion
  }
}
