/*
 * Shows a ribbon group of three toggle buttons and a dialog launcher for the peak criteria of an
 * integration report table. Each button click flips one flag on the view model exposed as
 * Commands. The buttons' checked states are read back from that view model in UpdateAllControls,
 * which UpdateControls runs only for the "CommandTargetListChanged" and "TableProperties" status
 * ids. The launcher asks the command target to show table properties for the peak filter dialog
 * type.
 */
#region Using directives

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration {
  public class PeakCriteriaRibbonToolStrip : RibbonToolStrip {
    public PeakCriteriaRibbonToolStrip() {
      InitializeComponent();
    }

    #region Base class overrides
    /// <summary>
    /// Gives the base class the designer-built ToolStripEx that holds the whole group.
    /// </summary>
    public override ToolStripEx ToolStrip {
      get { return toolStripExTableProperties; }
    }

    /// <summary>
    /// Each checked state is copied from the view model, so a button shows the stored flag rather
    /// than tracking its own clicks. It also sets the text shown when the group is collapsed.
    /// </summary>
    protected override void UpdateAllControls() {
      this.toolStripButtonIncludeIdentifiedPeaks.Checked = Commands.IncludeIdentifiedPeaks;
      this.toolStripButtonIncludeUnidentifiedPeaks.Checked = Commands.IncludeUnidentifiedPeaks;
      this.toolStripButtonIncludeComponentTable.Checked = Commands.IncludeComponentTable;
      toolStripExTableProperties.CollapsedDropDownButtonText = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CollapsedDropDownButtonText_RibbonGroup_IntegrationPeakCriteria;
    }

    protected override void UpdateControls(string statusId) {
      // Any other status id leaves the buttons unchanged.
      if (statusId == "CommandTargetListChanged" || statusId == "TableProperties") {
        UpdateAllControls();
      }
    }

    /// <summary>
    /// Assigns a two-letter key tip to each of the three buttons.
    /// </summary>
    public override void InitAcceleratorKeys(SuperAccelerator accelerator) {
      accelerator.SetAccelerator(toolStripButtonIncludeIdentifiedPeaks, "IP");
      accelerator.SetAccelerator(toolStripButtonIncludeUnidentifiedPeaks, "UP");
      accelerator.SetAccelerator(toolStripButtonIncludeComponentTable, "UC");
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// The cast uses as, so this is null whenever ViewModel does not implement
    /// IPeakCriteriaViewModel.
    /// </summary>
    private IPeakCriteriaViewModel Commands {
      get { return ViewModel as IPeakCriteriaViewModel; }
    }
    #endregion

    #region Event Handlers
    private void toolStripExTableProperties_LauncherClick(object sender, EventArgs e) {
      Commands.ChangeCommandTarget.ShowTableProperties(typeof(IntegrationReportTablePeakFilterDialog));
    }

    /// <summary>
    /// Only the view model flag changes here; the button's checked state is refreshed later through
    /// UpdateControls.
    /// </summary>
    private void toolStripButtonIncludeUnidentifiedPeaks_Click(object sender, EventArgs e) {
      Commands.IncludeUnidentifiedPeaks = !Commands.IncludeUnidentifiedPeaks;
    }

    private void toolStripButtonIncludeComponentTable_Click(object sender, EventArgs e) {
      Commands.IncludeComponentTable = !Commands.IncludeComponentTable;
    }

    private void toolStripButtonIncludeIdentifiedPeaks_Click(object sender, EventArgs e) {
      Commands.IncludeIdentifiedPeaks = !Commands.IncludeIdentifiedPeaks;
    }
    #endregion

    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeakCriteriaRibbonToolStrip));
      this.toolStripExTableProperties = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.toolStripButtonIncludeIdentifiedPeaks = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonIncludeUnidentifiedPeaks = new System.Windows.Forms.ToolStripButton();
      this.toolStripButtonIncludeComponentTable = new System.Windows.Forms.ToolStripButton();
      this.m_RibbonPanelMergeContainer.SuspendLayout();
      this.toolStripExTableProperties.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_RibbonPanelMergeContainer
      // 
      this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExTableProperties);
      resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
      // 
      // toolStripExTableProperties
      // 
      this.toolStripExTableProperties.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      resources.ApplyResources(this.toolStripExTableProperties, "toolStripExTableProperties");
      this.toolStripExTableProperties.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripExTableProperties.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripExTableProperties.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableIncludeUnidentifiedPeaks_16x16;
      this.toolStripExTableProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1});
      this.toolStripExTableProperties.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
      this.toolStripExTableProperties.Name = "toolStripExTableProperties";
      this.toolStripExTableProperties.ShowItemToolTips = true;
      this.toolStripExTableProperties.LauncherClick += new System.EventHandler(this.toolStripExTableProperties_LauncherClick);
      // 
      // toolStripPanelItem1
      // 
      this.toolStripPanelItem1.CausesValidation = false;
      this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonIncludeIdentifiedPeaks,
            this.toolStripButtonIncludeUnidentifiedPeaks,
            this.toolStripButtonIncludeComponentTable});
      this.toolStripPanelItem1.Name = "toolStripPanelItem1";
      this.toolStripPanelItem1.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
      this.toolStripPanelItem1.ShowItemToolTips = true;
      resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
      this.toolStripPanelItem1.Transparent = true;
      // 
      // toolStripButtonIncludeIdentifiedPeaks
      // 
      this.toolStripButtonIncludeIdentifiedPeaks.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableIncludeIdentifiedPeaks_16x16;
      resources.ApplyResources(this.toolStripButtonIncludeIdentifiedPeaks, "toolStripButtonIncludeIdentifiedPeaks");
      this.toolStripButtonIncludeIdentifiedPeaks.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
      this.toolStripButtonIncludeIdentifiedPeaks.Name = "toolStripButtonIncludeIdentifiedPeaks";
      this.toolStripButtonIncludeIdentifiedPeaks.Click += new System.EventHandler(this.toolStripButtonIncludeIdentifiedPeaks_Click);
      // 
      // toolStripButtonIncludeUnidentifiedPeaks
      // 
      this.toolStripButtonIncludeUnidentifiedPeaks.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableIncludeUnidentifiedPeaks_16x16;
      resources.ApplyResources(this.toolStripButtonIncludeUnidentifiedPeaks, "toolStripButtonIncludeUnidentifiedPeaks");
      this.toolStripButtonIncludeUnidentifiedPeaks.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
      this.toolStripButtonIncludeUnidentifiedPeaks.Name = "toolStripButtonIncludeUnidentifiedPeaks";
      this.toolStripButtonIncludeUnidentifiedPeaks.Click += new System.EventHandler(this.toolStripButtonIncludeUnidentifiedPeaks_Click);
      // 
      // toolStripButtonIncludeComponentTable
      // 
      this.toolStripButtonIncludeComponentTable.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableIncludeComponents_16x16;
      resources.ApplyResources(this.toolStripButtonIncludeComponentTable, "toolStripButtonIncludeComponentTable");
      this.toolStripButtonIncludeComponentTable.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
      this.toolStripButtonIncludeComponentTable.Name = "toolStripButtonIncludeComponentTable";
      this.toolStripButtonIncludeComponentTable.Click += new System.EventHandler(this.toolStripButtonIncludeComponentTable_Click);
      // 
      // PeakCriteriaRibbonToolStrip
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "PeakCriteriaRibbonToolStrip";
      this.m_RibbonPanelMergeContainer.ResumeLayout(false);
      this.m_RibbonPanelMergeContainer.PerformLayout();
      this.toolStripExTableProperties.ResumeLayout(false);
      this.toolStripExTableProperties.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    private System.ComponentModel.IContainer components;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExTableProperties;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
    private System.Windows.Forms.ToolStripButton toolStripButtonIncludeUnidentifiedPeaks;
    private System.Windows.Forms.ToolStripButton toolStripButtonIncludeComponentTable;
    private System.Windows.Forms.ToolStripButton toolStripButtonIncludeIdentifiedPeaks;
  }
}
