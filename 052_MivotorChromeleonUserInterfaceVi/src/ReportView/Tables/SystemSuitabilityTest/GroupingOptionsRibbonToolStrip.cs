/*
 * Provides a ribbon group with two radio buttons that set a report table's Grouping to ByTestCase
 * or ByInjection, plus a launcher that opens GroupingOptionsPropertiesDialog. UpdateAllControls
 * copies the current Grouping from ReportTableCommands into the buttons and raises
 * m_IsUpdatingControls while it does so. The CheckedChanged handlers route to
 * SetGroupingIfChecked, which writes Grouping back only for a user press. Refreshes happen only
 * for the "TableProperties" and "CommandTargetListChanged" status ids.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
  internal class GroupingOptionsRibbonToolStrip : RibbonToolStrip
  {
    /// <summary>
    /// This flag is true only inside UpdateAllControls. While it is set, programmatic check changes
    /// are kept from writing Grouping back to the commands.
    /// </summary>
    private bool m_IsUpdatingControls;
    private System.ComponentModel.IContainer components;
    private ToolStripEx groupingToolStripEx;
    private ToolStripRadioButton groupByTestCaseRadioButton;
    private ToolStripRadioButton groupByInjectionRadioButton;
    
    public GroupingOptionsRibbonToolStrip()
    {
      InitializeComponent();

      this.groupingToolStripEx.CollapsedDropDownButtonText = this.groupingToolStripEx.Text;
    }

    private ReportTableCommands Commands
    {
      get { return this.ViewModel as ReportTableCommands; }
    }

    public override ToolStripEx ToolStrip
    {
      get { return this.groupingToolStripEx; }
    }

    public override void InitAcceleratorKeys(SuperAccelerator accelerator)
    {
      accelerator.SetAccelerator(this.groupByTestCaseRadioButton, "GT");
      accelerator.SetAccelerator(this.groupByInjectionRadioButton, "GI");
    }

    protected override void UpdateAllControls()
    {
      var commands = this.Commands;
      if (commands != null)
      {
        // Any Grouping other than ByTestCase checks the injection button. The two buttons are
        // always set to opposite states.
        var testCaseChecked = (commands.Grouping == Grouping.ByTestCase);

        try
        {
          m_IsUpdatingControls = true;
          this.groupByTestCaseRadioButton.Checked = testCaseChecked;
          this.groupByInjectionRadioButton.Checked = !testCaseChecked;
        }
        finally
        {
          m_IsUpdatingControls = false;
        }
      }
    }

    protected override void UpdateControls(string statusId)
    {
      var inputFileListChanged = (statusId == "CommandTargetListChanged");
      if (statusId == "TableProperties" || inputFileListChanged)
      {
        UpdateAllControls();
      }
    }

    private void groupByInjectionRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      SetGroupingIfChecked(this.groupByInjectionRadioButton, Grouping.ByInjection);
    }

    private void groupByTestCaseRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      SetGroupingIfChecked(this.groupByTestCaseRadioButton, Grouping.ByTestCase);
    }

    private void SetGroupingIfChecked(ToolStripRadioButton radioButton, Grouping grouping)
    {
      // A change counts only if the button is pressed and no refresh is running. For example, a
      // user press that moves the check to the injection button writes Grouping = ByInjection. The
      // test case button also raises CheckedChanged, but its Checked is false, so it writes
      // nothing.
      if (radioButton.Pressed && !m_IsUpdatingControls)
      {
        bool isChecked = radioButton.Checked;

        var commands = this.Commands;
        if (isChecked && commands != null)
        {
          commands.Grouping = grouping;
        }
      }
    }

    private void groupingToolStripEx_LauncherClick(object sender, EventArgs e)
    {
      var commands = this.Commands;
      if (commands != null)
      {
        // The dialog type is passed to ShowTableProperties. That call decides how the dialog is
        // opened.
        commands.ShowTableProperties(typeof(GroupingOptionsPropertiesDialog));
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupingOptionsRibbonToolStrip));
      this.groupingToolStripEx = new ToolStripEx();
      this.groupByTestCaseRadioButton = new ToolStripRadioButton();
      this.groupByInjectionRadioButton = new ToolStripRadioButton();
      this.m_RibbonPanelMergeContainer.SuspendLayout();
      this.groupingToolStripEx.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_RibbonPanelMergeContainer
      // 
      this.m_RibbonPanelMergeContainer.Controls.Add(this.groupingToolStripEx);
      // 
      // groupingToolStripEx
      // 
      this.groupingToolStripEx.CollapsedDropDownButtonText = "Grouping";
      this.groupingToolStripEx.ForeColor = System.Drawing.Color.MidnightBlue;
      this.groupingToolStripEx.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.groupingToolStripEx.Image = null;
      this.groupingToolStripEx.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.groupByTestCaseRadioButton,
        this.groupByInjectionRadioButton});
      this.groupingToolStripEx.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
      resources.ApplyResources(this.groupingToolStripEx, "groupingToolStripEx");
      this.groupingToolStripEx.Name = "groupingToolStripEx";
      this.groupingToolStripEx.LauncherClick += new System.EventHandler(this.groupingToolStripEx_LauncherClick);
      // 
      // groupByTestCaseRadioButton
      // 
      this.groupByTestCaseRadioButton.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.groupByTestCaseRadioButton.Name = "groupByTestCaseRadioButton";
      resources.ApplyResources(this.groupByTestCaseRadioButton, "groupByTestCaseRadioButton");
      this.groupByTestCaseRadioButton.CheckedChanged += new System.EventHandler(this.groupByTestCaseRadioButton_CheckedChanged);
      // 
      // groupByInjectionRadioButton
      // 
      this.groupByInjectionRadioButton.Checked = true;
      this.groupByInjectionRadioButton.CheckState = System.Windows.Forms.CheckState.Checked;
      this.groupByInjectionRadioButton.Name = "groupByInjectionRadioButton";
      resources.ApplyResources(this.groupByInjectionRadioButton, "groupByInjectionRadioButton");
      this.groupByInjectionRadioButton.CheckedChanged += new System.EventHandler(this.groupByInjectionRadioButton_CheckedChanged);
      // 
      // GroupingOptionsRibbonToolStrip
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "GroupingOptionsRibbonToolStrip";
      this.m_RibbonPanelMergeContainer.ResumeLayout(false);
      this.m_RibbonPanelMergeContainer.PerformLayout();
      this.groupingToolStripEx.ResumeLayout(false);
      this.groupingToolStripEx.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
