/*
 * Ribbon panel for a UV raw report table that offers part of the property panel's settings: a
 * threshold check box with its value box, and a normalization combo box. It reads
 * UvRawReportTableProperties from the change-command target, refreshes when a target is assigned
 * and on a PropertiesChanged status, and writes user changes back through
 * UvRawReportTableCommands. Both group launchers and the printer-layout context menu item ask the
 * target to show its table properties. The order in which the constructor adds the combo box items
 * is what maps a selected index to a normalization mode.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
  public class UvRawRibbonTab : Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls.ReportTableRibbon
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Link to the command target, created on the first ChangeCommandTarget assignment so the
    /// StatusChanged handler is attached once; while it is null, ChangeCommandTarget reads as null.
    /// </summary>
    private Mivotor.Common.LogicUtil.Commands.ChangeCommandTargetLink m_CommandTarget = null;
    private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripEx2;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripEx1;
    private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox toolStripCheckBoxThreshold;
    private System.Windows.Forms.ToolStripTextBox toolStripTextBoxThreshold;
    private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    private Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx toolStripComboBoxExNormalization;
    private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuPrinterLayout;
    private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
    private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem printerLayoutReportTablePropertiesMenuItem;

    public UvRawRibbonTab()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // The order of these items defines the index mapping in
      // OnNormalization_SelectedIndexChanged: 0 is absolute maximum, 1 is relative maximum, and 2
      // is fixed wavelength. Reordering these lines means changing that switch too.
      toolStripComboBoxExNormalization.Items.Add(Properties.Resources.Ribbon_Normalization_AbsMax);
      toolStripComboBoxExNormalization.Items.Add(Properties.Resources.Ribbon_Normalization_RelMax);
      toolStripComboBoxExNormalization.Items.Add(Properties.Resources.Ribbon_Normalization_Fixed);
    }

    #region IReportTable Members
    public override Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer TableRibbonPanel
    {
      get { return ribbonPanelMergeContainer; }
    }

    public override Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
    {
      get { return m_CommandTarget != null ? m_CommandTarget.CommandTarget : null; }
      // The first assignment creates the link and subscribes to it once; later assignments point
      // the existing link at the new target. After that, the controls are refreshed from the
      // target and InitAcceleratorKeys is run.
      set
      {
        if (m_CommandTarget == null)
        {
          m_CommandTarget = new Mivotor.Common.LogicUtil.Commands.ChangeCommandTargetLink(value);
          m_CommandTarget.StatusChanged += new System.EventHandler<Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
        }
        else if ((object)value == (object)m_CommandTarget)
          return;

        m_CommandTarget.CommandTarget = value;

        UpdateAllControls();
        InitAcceleratorKeys();
      }
    }

    #endregion

    /// <summary>
    /// Accelerator strings for each control; the two threshold controls share the T prefix.
    /// </summary>
    protected override void InitAcceleratorKeys(Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator)
    {
      accelerator.SetAccelerator(toolStripCheckBoxThreshold, "T");
      accelerator.SetAccelerator(toolStripTextBoxThreshold, "TV");
      accelerator.SetAccelerator(toolStripComboBoxExNormalization, "N");
    }

    /// <summary>
    /// The popup holds a single item, the Table Properties entry handled in
    /// OnPrinterLayoutReportTablePropertiesMenuItem_Click.
    /// </summary>
    public override Syncfusion.Windows.Forms.Tools.XPMenus.BarItems PrinterLayoutContextMenuItems
    {
      get { return popupMenuPrinterLayout.ParentBarItem.Items; }
    }

    /// <summary>
    /// The value box's enabled state is set here directly, because OnThreshold_CheckStateChanged
    /// runs only when Checked actually changes. The combo box is set by display text, using the
    /// same resource strings the constructor added; a normalization outside the listed cases leaves
    /// the current text.
    /// </summary>
    private void UpdateAllControls()
    {
      UvRawReportTableProperties properties = UvRawReportTableCommands.GetProperties(ChangeCommandTarget);
      // Threshold
      toolStripCheckBoxThreshold.Checked = properties.UseThreshold;
      toolStripTextBoxThreshold.Text = properties.ThresholdValue.ToString();
      toolStripTextBoxThreshold.Enabled = properties.UseThreshold;
      // Normalization
      switch (properties.Normalization)
      {
        case AbsorbanceNormalization.AbsoluteMaximum:
          toolStripComboBoxExNormalization.Text = Properties.Resources.Ribbon_Normalization_AbsMax;
          break;
        case AbsorbanceNormalization.RelativeMaximum:
          toolStripComboBoxExNormalization.Text = Properties.Resources.Ribbon_Normalization_RelMax;
          break;
        case AbsorbanceNormalization.FixedWavelength:
          toolStripComboBoxExNormalization.Text = Properties.Resources.Ribbon_Normalization_Fixed;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Only PropertiesChanged refreshes the controls; any other status id is ignored.
    /// </summary>
    private void OnCommandTarget_StatusChanged(object sender, Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e)
    {
      if (e.StatusId == "PropertiesChanged")
      {
        UpdateAllControls();
      }
    }

    /// <summary>
    /// Both launcher buttons call ShowTableProperties on the target with the same argument as the
    /// context menu item.
    /// </summary>
    private void OnFilterOptions_LauncherClick(object sender, System.EventArgs e)
    {
      ChangeCommandTarget.ShowTableProperties(0);
    }

    private void OnNormalizationOptions_LauncherClick(object sender, System.EventArgs e)
    {
      ChangeCommandTarget.ShowTableProperties(0);
    }

    /// <summary>
    /// The enabled state and the command both follow the check box at once.
    /// </summary>
    private void OnThreshold_CheckStateChanged(object sender, System.EventArgs e)
    {
      toolStripTextBoxThreshold.Enabled = toolStripCheckBoxThreshold.Checked;
      UvRawReportTableCommands.SetUseThreshold(ChangeCommandTarget, toolStripCheckBoxThreshold.Checked);
    }

    /// <summary>
    /// The value is sent only when focus leaves the box and the text parses as a float: "0.05"
    /// sends 0.05, while "abc" sends nothing and stays in the box. This box has no validation on
    /// each text change.
    /// </summary>
    private void OnThresholdValue_Leave(object sender, System.EventArgs e)
    {
      float thresholdValue;
      if (float.TryParse(toolStripTextBoxThreshold.Text, out thresholdValue))
        UvRawReportTableCommands.SetThresholdValue(ChangeCommandTarget, thresholdValue);
    }

    /// <summary>
    /// Example: choosing the third item gives SelectedIndex 2 and sends FixedWavelength; an index
    /// of -1, with nothing selected, falls to default and sends nothing.
    /// </summary>
    private void OnNormalization_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      switch (toolStripComboBoxExNormalization.SelectedIndex)
      {
        case 0:
          UvRawReportTableCommands.SetNormalization(ChangeCommandTarget, AbsorbanceNormalization.AbsoluteMaximum);
          break;
        case 1:
          UvRawReportTableCommands.SetNormalization(ChangeCommandTarget, AbsorbanceNormalization.RelativeMaximum);
          break;
        case 2:
          UvRawReportTableCommands.SetNormalization(ChangeCommandTarget, AbsorbanceNormalization.FixedWavelength);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// The sender check means the handler acts only for the Table Properties item, even if it is
    /// attached to other items.
    /// </summary>
    private void OnPrinterLayoutReportTablePropertiesMenuItem_Click(object sender, System.EventArgs e)
    {
      if (sender == (object)printerLayoutReportTablePropertiesMenuItem)
      {
        ChangeCommandTarget.ShowTableProperties(0);
      }
    }

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns the popup menu, which was created with it in InitializeComponent.
      if (disposing)
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }


    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UvRawRibbonTab));
      this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
      this.toolStripEx1 = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripCheckBoxThreshold = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
      this.toolStripTextBoxThreshold = new System.Windows.Forms.ToolStripTextBox();
      this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
      this.toolStripEx2 = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripComboBoxExNormalization = new Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx();
      this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
      this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
      this.printerLayoutReportTablePropertiesMenuItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
      this.ribbonPanelMergeContainer.SuspendLayout();
      this.toolStripEx1.SuspendLayout();
      this.toolStripEx2.SuspendLayout();
      this.SuspendLayout();
      // 
      // ribbonPanelMergeContainer
      // 
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripEx1);
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripEx2);
      resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
      this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
      this.ribbonPanelMergeContainer.ScrollPosition = 0;
      // 
      // toolStripEx1
      // 
      this.toolStripEx1.CaptionAlignment = (Syncfusion.Windows.Forms.Tools.CaptionAlignment)2;
      this.toolStripEx1.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripEx1.Image = null;
      this.toolStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCheckBoxThreshold,
            this.toolStripTextBoxThreshold,
            this.toolStripLabel1});
      this.toolStripEx1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
      resources.ApplyResources(this.toolStripEx1, "toolStripEx1");
      this.toolStripEx1.Name = "toolStripEx1";
      this.toolStripEx1.ShowLauncher = true;
      this.toolStripEx1.LauncherClick += new System.EventHandler(this.OnFilterOptions_LauncherClick);
      // 
      // toolStripCheckBoxThreshold
      // 
      this.toolStripCheckBoxThreshold.Name = "toolStripCheckBoxThreshold";
      resources.ApplyResources(this.toolStripCheckBoxThreshold, "toolStripCheckBoxThreshold");
      this.toolStripCheckBoxThreshold.CheckStateChanged += new System.EventHandler(this.OnThreshold_CheckStateChanged);
      // 
      // toolStripTextBoxThreshold
      // 
      resources.ApplyResources(this.toolStripTextBoxThreshold, "toolStripTextBoxThreshold");
      this.toolStripTextBoxThreshold.Name = "toolStripTextBoxThreshold";
      this.toolStripTextBoxThreshold.Leave += new System.EventHandler(this.OnThresholdValue_Leave);
      // 
      // toolStripLabel1
      // 
      this.toolStripLabel1.Name = "toolStripLabel1";
      resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
      // 
      // toolStripEx2
      // 
      this.toolStripEx2.CaptionAlignment = (Syncfusion.Windows.Forms.Tools.CaptionAlignment)2;
      this.toolStripEx2.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripEx2.Image = null;
      this.toolStripEx2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBoxExNormalization});
      this.toolStripEx2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
      resources.ApplyResources(this.toolStripEx2, "toolStripEx2");
      this.toolStripEx2.Name = "toolStripEx2";
      this.toolStripEx2.ShowLauncher = true;
      this.toolStripEx2.LauncherClick += new System.EventHandler(this.OnNormalizationOptions_LauncherClick);
      // 
      // toolStripComboBoxExNormalization
      // 
      resources.ApplyResources(this.toolStripComboBoxExNormalization, "toolStripComboBoxExNormalization");
      this.toolStripComboBoxExNormalization.Name = "toolStripComboBoxExNormalization";
      this.toolStripComboBoxExNormalization.SelectedIndexChanged += new System.EventHandler(this.OnNormalization_SelectedIndexChanged);
      // 
      // popupMenuPrinterLayout
      // 
      this.popupMenuPrinterLayout.ParentBarItem = this.parentBarItem1;
      // 
      // parentBarItem1
      // 
      this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.printerLayoutReportTablePropertiesMenuItem});
      // 
      // printerLayoutReportTablePropertiesMenuItem
      // 
      this.printerLayoutReportTablePropertiesMenuItem.ID = "Table Properties";
      resources.ApplyResources(this.printerLayoutReportTablePropertiesMenuItem, "printerLayoutReportTablePropertiesMenuItem");
      this.printerLayoutReportTablePropertiesMenuItem.Click += new System.EventHandler(this.OnPrinterLayoutReportTablePropertiesMenuItem_Click);
      // 
      // UvReportTableRibbonTabs
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ribbonPanelMergeContainer);
      this.Name = "UvRawReportTableRibbonTabs";
      this.ribbonPanelMergeContainer.ResumeLayout(false);
      this.ribbonPanelMergeContainer.PerformLayout();
      this.toolStripEx1.ResumeLayout(false);
      this.toolStripEx1.PerformLayout();
      this.toolStripEx2.ResumeLayout(false);
      this.toolStripEx2.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
