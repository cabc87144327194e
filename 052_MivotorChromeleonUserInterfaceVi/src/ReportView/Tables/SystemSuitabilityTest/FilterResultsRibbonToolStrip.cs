/*
 * Provides a ribbon group with two check boxes that filter a report table's test results, plus a
 * launcher that opens FilterResultsPropertiesDialog. The controls read and write
 * ReportTableCommands, which is the view model when it has that type. UpdateControls refreshes
 * both check boxes from the commands, but only for the "TableProperties" and
 * "CommandTargetListChanged" status ids. Check box handlers and the launcher go through Do, so
 * nothing happens while the view model is not ReportTableCommands.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
  internal class FilterResultsRibbonToolStrip : RibbonToolStrip
  {
    private System.ComponentModel.IContainer components;
    private ToolStripEx filterResultsToolStripEx;
    private ToolStripCheckBox executedTestsOnlyCheckBox;
    private ToolStripCheckBox detailedResultsCheckBox;

    public FilterResultsRibbonToolStrip()
    {
      InitializeComponent();

      // InitializeComponent sets a literal collapsed text and then applies resources, which may
      // set Text. Copying Text afterwards makes the collapsed drop-down label match the resource
      // text.
      this.filterResultsToolStripEx.CollapsedDropDownButtonText = this.filterResultsToolStripEx.Text;
    }

    private ReportTableCommands Commands
    {
      get { return this.ViewModel as ReportTableCommands; }
    }

    public override ToolStripEx ToolStrip
    {
      get { return this.filterResultsToolStripEx; }
    }

    public override void InitAcceleratorKeys(SuperAccelerator accelerator)
    {
      accelerator.SetAccelerator(this.detailedResultsCheckBox, "FD");
      accelerator.SetAccelerator(this.executedTestsOnlyCheckBox, "FA");
    }

    protected override void UpdateAllControls()
    {
      var commands = this.Commands;
      if (commands != null)
      {
        // The box shows the inverse of IncludeNotExecutedTests. For example,
        // IncludeNotExecutedTests = false checks the box, and checking it writes false back.
        this.executedTestsOnlyCheckBox.Checked = !commands.IncludeNotExecutedTests;
        this.detailedResultsCheckBox.Checked = commands.IncludeDetailedResults;
      }
    }

    protected override void UpdateControls(string statusId)
    {
      // Any other status id leaves the check boxes as they are.
      var inputFileListChanged = (statusId == "CommandTargetListChanged");
      if (statusId == "TableProperties" || inputFileListChanged)
      {
        UpdateAllControls();
      }
    }

    private void includeInjectionsCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Do(commands => commands.IncludeNotExecutedTests = this.executedTestsOnlyCheckBox.Checked == false);
    }

    private void detailedResultsCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Do(commands => commands.IncludeDetailedResults = this.detailedResultsCheckBox.Checked);
    }

    private void filterResultsToolStripEx_LauncherClick(object sender, EventArgs e)
    {
      Do(commands => commands.ShowTableProperties(typeof(FilterResultsPropertiesDialog)));
    }

    /// <summary>
    /// This is the shared null guard. The action runs only when the view model casts to
    /// ReportTableCommands.
    /// </summary>
    private void Do(Action<ReportTableCommands> action)
    {
      var commands = this.Commands;
      if (commands != null)
      {
        action(commands);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterResultsRibbonToolStrip));
      this.filterResultsToolStripEx = new ToolStripEx();
      this.executedTestsOnlyCheckBox = new ToolStripCheckBox();
      this.detailedResultsCheckBox = new ToolStripCheckBox();
      this.m_RibbonPanelMergeContainer.SuspendLayout();
      this.filterResultsToolStripEx.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_RibbonPanelMergeContainer
      // 
      this.m_RibbonPanelMergeContainer.Controls.Add(this.filterResultsToolStripEx);
      // 
      // filterResultsToolStripEx
      // 
      this.filterResultsToolStripEx.CollapsedDropDownButtonText = "Filter Test Results";
      this.filterResultsToolStripEx.ForeColor = System.Drawing.Color.MidnightBlue;
      this.filterResultsToolStripEx.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.filterResultsToolStripEx.Image = null;
      this.filterResultsToolStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.executedTestsOnlyCheckBox,
        this.detailedResultsCheckBox});
      this.filterResultsToolStripEx.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
      resources.ApplyResources(this.filterResultsToolStripEx, "filterResultsToolStripEx");
      this.filterResultsToolStripEx.Name = "filterResultsToolStripEx";
      this.filterResultsToolStripEx.LauncherClick += new System.EventHandler(this.filterResultsToolStripEx_LauncherClick);
      // 
      // executedTestsOnlyCheckBox
      // 
      this.executedTestsOnlyCheckBox.Name = "executedTestsOnlyCheckBox";
      resources.ApplyResources(this.executedTestsOnlyCheckBox, "executedTestsOnlyCheckBox");
      this.executedTestsOnlyCheckBox.CheckedChanged += new System.EventHandler(this.includeInjectionsCheckBox_CheckedChanged);
      // 
      // detailedResultsCheckBox
      // 
      this.detailedResultsCheckBox.Name = "detailedResultsCheckBox";
      resources.ApplyResources(this.detailedResultsCheckBox, "detailedResultsCheckBox");
      this.detailedResultsCheckBox.CheckedChanged += new System.EventHandler(this.detailedResultsCheckBox_CheckedChanged);
      // 
      // FilterResultsRibbonToolStrip
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "FilterResultsRibbonToolStrip";
      this.m_RibbonPanelMergeContainer.ResumeLayout(false);
      this.m_RibbonPanelMergeContainer.PerformLayout();
      this.filterResultsToolStripEx.ResumeLayout(false);
      this.filterResultsToolStripEx.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
