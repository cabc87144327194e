/*
 * Offers the same all-sets or single-set choice as a ribbon tab, with two tool-strip radio buttons
 * and a tool-strip number box bound to the properties reached through MsTuneReportTableCommands.
 * Assigning ChangeCommandTarget retargets a link object, refreshes the controls and sets up
 * accelerator keys. User edits go out as commands only when they differ from the stored
 * properties. Status changes from the link refresh the tab only when they concern the properties.
 * The tool strip launcher and a printer layout context menu item both open the table properties
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Common.LogicUtil.Commands;
using System.Globalization;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsTune
{
  /// <summary>
  /// Summary description for MsTuneRibbonTab.
  /// </summary>
  public class MsTuneRibbonTab : ReportTableRibbon
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Created on the first assignment of ChangeCommandTarget; until then the getter returns null.
    /// </summary>
    private ChangeCommandTargetLink m_CommandTarget;
    private RibbonPanelMergeContainer ribbonPanelMergeContainer;
    private ToolStripEx toolStripEx1;
    private ToolStripNumericUpDownExt m_NumericUpDownSetNumber;
    private PopupMenu popupMenuPrinterLayout;
    private ParentBarItem parentBarItem1;
    private BarItem printerLayoutReportTablePropertiesMenuItem;
    private ToolStripRadioButton m_RadioButtonAllSets;
    private ToolStripRadioButton m_RadioButtonSetNo;

    public MsTuneRibbonTab()
    {
      // Required for Windows Form Designer support
      InitializeComponent();
      // The range is set here on the inner NumericUpDown, 1 to int.MaxValue. The value handler is
      // also attached to the inner control, not to the tool strip host.
      m_NumericUpDownSetNumber.NumericUpDown.Maximum = int.MaxValue;
      m_NumericUpDownSetNumber.NumericUpDown.Minimum = 1;
      m_NumericUpDownSetNumber.NumericUpDown.ValueChanged += new EventHandler(OnNumericUpDown_ValueChanged);

      printerLayoutReportTablePropertiesMenuItem.Image = Resources.TableProperties_32x32;
    }

    /// <summary>
    /// Exposes the panel holding the tool strip so the ribbon can merge it in.
    /// </summary>
    public override RibbonPanelMergeContainer TableRibbonPanel
    {
      get
      {
        return ribbonPanelMergeContainer;
      }
    }

    /// <summary>
    /// Keys the tab and each of its three tool-strip items to its own two-letter accelerator
    /// sequence.
    /// </summary>
    protected override void InitAcceleratorKeys(SuperAccelerator accelerator)
    {
      accelerator.SetAccelerator(TabItem, "TM");
      accelerator.SetAccelerator(m_RadioButtonAllSets, "TA");
      accelerator.SetAccelerator(m_RadioButtonSetNo, "TN");
      accelerator.SetAccelerator(m_NumericUpDownSetNumber, "NV");
    }

    /// <summary>
    /// The target to which all change commands will be addressed.
    /// </summary>
    public override IChangeCommandTarget ChangeCommandTarget
    {
      get
      {
        if (m_CommandTarget == null)
          return null;
        return m_CommandTarget.CommandTarget;
      }
      set
      {
        // The status handler is subscribed only when the link is first created, so reassigning the
        // target never adds a second subscription.
        if (m_CommandTarget == null)
        {
          m_CommandTarget = new ChangeCommandTargetLink(value);
          m_CommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
        }
        else
        {
          if (value == m_CommandTarget)
            return;
        }
        m_CommandTarget.CommandTarget = value;
        // The controls are refreshed and accelerators set up again after each assignment.
        UpdateControls();
        InitAcceleratorKeys();
      }
    }

    /// <summary>
    /// Override to return the bar items for the printer layout context menu.
    /// </summary>
    public override BarItems PrinterLayoutContextMenuItems
    {
      get
      {
        // Returns the items of the popup menu built in InitializeComponent, which holds the single
        // Table Properties entry.
        return popupMenuPrinterLayout.ParentBarItem.Items;
      }
    }

    private void UpdateControls()
    {
      var props = MsTuneReportTableCommands.GetProperties(ChangeCommandTarget);
      m_RadioButtonAllSets.Checked = props.AllTuneDataSets;
      m_RadioButtonSetNo.Checked = !props.AllTuneDataSets;
      // The number is written as text formatted with the current culture rather than through the
      // inner control's Value.
      m_NumericUpDownSetNumber.Text = props.SetNumber.ToString(CultureInfo.CurrentCulture);
      // The number box is enabled only while a single set is selected.
      m_NumericUpDownSetNumber.Enabled = m_RadioButtonSetNo.Checked;

    }

    private void OnTablePropertiesItemClick (object sender, System.EventArgs e)
    {
      // Opens the same table properties dialog as the tool strip launcher, with 0 as the second
      // argument.
      ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, 0);
    }

    private void OnRadioButtons_CheckedChanged(object sender, EventArgs e)
    {
      var radioButton = sender as ToolStripRadioButton;
      // The button being cleared also raises CheckedChanged; it is ignored so only the newly
      // checked button can send a command.
      if (radioButton != null && radioButton.Checked)
      {
        var props = MsTuneReportTableCommands.GetProperties(ChangeCommandTarget);
        // Checking the stored flag first keeps a refresh from UpdateControls, which sets Checked
        // in code, from resending the same value.
        if (radioButton == m_RadioButtonAllSets && !props.AllTuneDataSets)
        {
          MsTuneReportTableCommands.SetAllTuneDataSets(ChangeCommandTarget, true);
        }
        else if (radioButton == m_RadioButtonSetNo && props.AllTuneDataSets)
        {
          m_NumericUpDownSetNumber.Enabled = true;
          MsTuneReportTableCommands.SetAllTuneDataSets(ChangeCommandTarget, false);
        }
      }
    }

    private void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      // Only the "Properties" status refreshes the tab; every other status id is ignored.
      if (e.StatusId == "Properties")
        UpdateControls();
    }

    private void OnTableOptionsToolStrip_LauncherClick(object sender, EventArgs e)
    {
      ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, 0);
    }

    private void OnNumericUpDown_ValueChanged(object sender, EventArgs e)
    {
      // Reads the inner NumericUpDown and casts its decimal value to int before comparing; an
      // equal value, for example 5 against a stored 5, sends no command.
      var number = (int)this.m_NumericUpDownSetNumber.NumericUpDown.Value;
      var props = MsTuneReportTableCommands.GetProperties(ChangeCommandTarget);
      if (props.SetNumber != number)
      {
        MsTuneReportTableCommands.SetSetNumber(ChangeCommandTarget, number);
      }
    }

    private void OnNumericUpDownSetNumber_KeyDown(object sender, KeyEventArgs e)
    {
      // Blocking decimal separators and minus signs keeps typed entries to whole numbers, matching
      // the minimum of 1 set in the constructor.
      if ((e.KeyCode == Keys.Decimal) || (e.KeyCode == Keys.Oemcomma) || (e.KeyCode == Keys.OemPeriod) || (e.KeyCode == Keys.Subtract) || (e.KeyCode == Keys.OemMinus))
      {
        e.SuppressKeyPress = true;
      }
    }

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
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
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsTuneRibbonTab));
      this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
      this.toolStripEx1 = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.m_RadioButtonAllSets = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
      this.m_RadioButtonSetNo = new Syncfusion.Windows.Forms.Tools.ToolStripRadioButton();
      this.m_NumericUpDownSetNumber = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
      this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
      this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
      this.printerLayoutReportTablePropertiesMenuItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
      this.ribbonPanelMergeContainer.SuspendLayout();
      this.toolStripEx1.SuspendLayout();
      this.SuspendLayout();
      // 
      // ribbonPanelMergeContainer
      // 
      this.ribbonPanelMergeContainer.Controls.Add(this.toolStripEx1);
      resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
      this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
      this.ribbonPanelMergeContainer.ScrollPosition = 0;
      // 
      // toolStripEx1
      // 
      resources.ApplyResources(this.toolStripEx1, "toolStripEx1");
      this.toolStripEx1.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
      this.toolStripEx1.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripEx1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripEx1.Image = null;
      this.toolStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_RadioButtonAllSets,
            this.m_RadioButtonSetNo,
            this.m_NumericUpDownSetNumber});
      this.toolStripEx1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
      this.toolStripEx1.Name = "toolStripEx1";
      this.toolStripEx1.LauncherClick += new System.EventHandler(this.OnTableOptionsToolStrip_LauncherClick);
      // 
      // m_RadioButtonAllSets
      // 
      this.m_RadioButtonAllSets.Checked = true;
      this.m_RadioButtonAllSets.CheckState = System.Windows.Forms.CheckState.Checked;
      this.m_RadioButtonAllSets.Name = "m_RadioButtonAllSets";
      this.m_RadioButtonAllSets.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
      resources.ApplyResources(this.m_RadioButtonAllSets, "m_RadioButtonAllSets");
      this.m_RadioButtonAllSets.CheckedChanged += new System.EventHandler(this.OnRadioButtons_CheckedChanged);
      // 
      // m_RadioButtonSetNo
      // 
      this.m_RadioButtonSetNo.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.m_RadioButtonSetNo.Name = "m_RadioButtonSetNo";
      resources.ApplyResources(this.m_RadioButtonSetNo, "m_RadioButtonSetNo");
      this.m_RadioButtonSetNo.CheckedChanged += new System.EventHandler(this.OnRadioButtons_CheckedChanged);
      // 
      // m_NumericUpDownSetNumber
      // 
      resources.ApplyResources(this.m_NumericUpDownSetNumber, "m_NumericUpDownSetNumber");
      this.m_NumericUpDownSetNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_NumericUpDownSetNumber.Name = "m_NumericUpDownSetNumber";
      this.m_NumericUpDownSetNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnNumericUpDownSetNumber_KeyDown);
      // 
      // popupMenuPrinterLayout
      // 
      popupMenuPrinterLayout.ParentBarItem = this.parentBarItem1;
      parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.printerLayoutReportTablePropertiesMenuItem});
      parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
      parentBarItem1.ShowToolTipInPopUp = false;
      // 
      // printerLayoutReportTablePropertiesMenuItem
      // 
      this.printerLayoutReportTablePropertiesMenuItem.ID = "printerLayoutReportTablePropertiesMenuItem";
      this.printerLayoutReportTablePropertiesMenuItem.ShowToolTipInPopUp = false;
      this.printerLayoutReportTablePropertiesMenuItem.Text = "Table Properties";
      this.printerLayoutReportTablePropertiesMenuItem.Click += new System.EventHandler(this.OnTablePropertiesItemClick);
      // 
      // MsTuneRibbonTab
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ribbonPanelMergeContainer);
      this.Name = "MsTuneRibbonTab";
      this.ribbonPanelMergeContainer.ResumeLayout(false);
      this.toolStripEx1.ResumeLayout(false);
      this.toolStripEx1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
