/*
 * Keeps a ribbon panel for an audit trail report table in step with that table's properties, in
 * both directions. When a command target is assigned, the class wraps it in a link, listens for
 * status changes, and copies the table's properties into the combo boxes and check boxes. When the
 * user edits a control, its handler builds a command from the control's new value and the
 * property's current value, then passes it to TryExecuteCommand. The group launcher buttons and
 * the popup menu entry open the table properties dialog at page 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail
{
    public class AuditTrailReportTableRibbonTabs : ReportTableRibbon
    {
        /// <summary>
        /// Stays null until ChangeCommandTarget is first set. After that the same link object is
        /// reused and only its CommandTarget is swapped, so the StatusChanged handler is attached
        /// exactly once.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget;

        public AuditTrailReportTableRibbonTabs()
        {
            // Must run first, because the fill and caption methods below use the controls it
            // creates.
            InitializeComponent();
            FillAuditLevelComboBox();
            FillDayTimeFormatComboBox();
            InitCollapsedRibbonGroupText();
        }

        public override IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                if (m_CommandTarget == null)
                {
                    // Before any target has been assigned there is no link, so the getter reports
                    // null.
                    return null;
                }
                return m_CommandTarget.CommandTarget;
            }
            set
            {
                if (m_CommandTarget == null)
                {
                    // On the first assignment the link is created and subscribed; later
                    // assignments reuse it.
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(CommandTarget_StatusChanged);
                }
                else if (m_CommandTarget.CommandTarget == value)
                {
                    // Assigning the target that is already set skips the accelerator and control
                    // refresh.
                    return;
                }
                // Runs for the first assignment and for every change of target, so accelerators
                // and control values are refreshed each time.
                m_CommandTarget.CommandTarget = value;
                InitAcceleratorKeys();
                UpdateAllTablePropertyControls();
            }
        }

        public override RibbonPanelMergeContainer TableRibbonPanel
        {
            get { return ribbonPanelMergeContainerAuditTrailTable; }
        }

        public override BarItems PrinterLayoutContextMenuItems
        {
            // Exposes the popup menu's items, which hold the single Report Table Properties entry.
            get { return popupMenuPrinterLayout.ParentBarItem.Items; }
        }

        private AuditTrailReportTableProperties TableProperties
        {
            // Looks up the properties object published under the status id
            // "AuditTrailTableProperties". Callers treat a null result as "nothing to show or
            // change".
            get { return IChangeCommandTarget_Extensions.QueryStatusObject<AuditTrailReportTableProperties>(m_CommandTarget, "AuditTrailTableProperties"); }
        }

        private void InitCollapsedRibbonGroupText()
        {
            // Gives each group's collapsed drop-down button the same caption as the expanded
            // group.
            toolStripExDayTime.CollapsedDropDownButtonText = toolStripExDayTime.Text;
            toolStripExDevice.CollapsedDropDownButtonText = toolStripExDevice.Text;
            toolStripExFilter.CollapsedDropDownButtonText = toolStripExFilter.Text;
        }

        protected override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            // "TT" selects the tab itself; the single letters then reach the individual controls
            // on it.
            accelerator.SetAccelerator(TabItem, "TT");
            accelerator.SetAccelerator(toolStripComboBoxAuditLevel, "L");
            accelerator.SetAccelerator(toolStripCheckBoxShowPreconditions, "P");
            accelerator.SetAccelerator(toolStripCheckBoxShowRun, "R");
            accelerator.SetAccelerator(toolStripComboBoxDayTimeFormat, "O");
            accelerator.SetAccelerator(toolStripCheckBoxShowDayTime, "S");
            accelerator.SetAccelerator(toolStripCheckBoxShowDevice, "D");
        }

        private void UpdateAllTablePropertyControls()
        {
            // Leaves the controls untouched when no properties object is available.
            AuditTrailReportTableProperties properties = TableProperties;
            if (properties == null)
            {
                return;
            }
            // Selects the item whose AuditLevel equals the property. If none matches, the previous
            // selection stays; if several match, the last one wins.
            foreach (object item in toolStripComboBoxAuditLevel.Items)
            {
                AuditLevelItem auditLevelItem = item as AuditLevelItem;
                if (auditLevelItem != null)
                {
                    if (auditLevelItem.AuditLevel == properties.AuditLevel)
                    {
                        toolStripComboBoxAuditLevel.SelectedItem = auditLevelItem;
                    }
                }
            }
            // Setting these values raises the controls' change events, so the command handlers
            // below run with the control value equal to the current property value.
            toolStripCheckBoxShowPreconditions.Checked = properties.ShowPreconditions;
            toolStripCheckBoxShowRun.Checked = properties.ShowRun;
            // Set through Text, not SelectedItem, so a format that is not in the list is still
            // shown. This also raises TextChanged.
            toolStripComboBoxDayTimeFormat.Text = properties.DayTimeFormat;
            toolStripCheckBoxShowDayTime.Checked = properties.ShowDayTime;
            toolStripCheckBoxShowDevice.Checked = properties.ShowDevice;
        }

        private void FillAuditLevelComboBox()
        {
            // Service mode decides which audit levels are offered in the list.
            bool serviceMode = UserProfiles.ServiceMode;
            IList<AuditLevelItem> auditLevels = AuditLevelItem.AuditLevelItems(serviceMode);
            foreach (AuditLevelItem item in auditLevels)
            {
                toolStripComboBoxAuditLevel.Items.Add(item);
            }
        }

        private void FillDayTimeFormatComboBox()
        {
            // Each '|'-separated segment becomes one list entry. For example, "x|y" yields the two
            // entries "x" and "y". Empty segments are kept as empty entries.
            string[] formats = Resources.AUDIT_TRAIL_DAY_TIME_FORMATS.Split(new[] { '|' });
            foreach (string format in formats)
            {
                toolStripComboBoxDayTimeFormat.Items.Add(format);
            }
        }

        private void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Both ids trigger a full refresh of the controls; any other status id is ignored.
            switch (e.StatusId)
            {
                case "CommandTargetListChanged":
                    UpdateAllTablePropertyControls();
                    break;
                case "AuditTrailTableProperties":
                    UpdateAllTablePropertyControls();
                    break;
            }
        }

        private void toolStripExFilter_LauncherClick(object sender, EventArgs e)
        {
            // Page 0 of the properties dialog is opened here, and also from the day/time launcher,
            // the device launcher and the popup menu entry.
            ShowTableProperties(0);
        }

        private void ShowTableProperties(int pageIndex)
        {
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, pageIndex);
        }

        private void toolStripComboBoxAuditLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            AuditLevelItem selectedLevel = toolStripComboBoxAuditLevel.SelectedItem as AuditLevelItem;
            // Guards against no selection, which can happen before the list is filled or when
            // nothing matched the property.
            if (selectedLevel == null)
            {
                return;
            }
            // The command receives the newly selected level and the level currently stored, in
            // that order.
            ICommand cmd = AuditTrailReportTableCommands.BuildAuditLevelCommand(selectedLevel.AuditLevel, tableProps.AuditLevel);
            TryExecuteCommand(cmd);
        }

        private void toolStripCheckBoxShowPreconditions_CheckedChanged(object sender, EventArgs e)
        {
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            ICommand cmd = AuditTrailReportTableCommands.BuildShowPreconditionsCommand(toolStripCheckBoxShowPreconditions.Checked, tableProps.ShowPreconditions);
            TryExecuteCommand(cmd);
        }

        private void toolStripCheckBoxShowRun_CheckedChanged(object sender, EventArgs e)
        {
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            ICommand cmd = AuditTrailReportTableCommands.BuildShowRunCommand(toolStripCheckBoxShowRun.Checked, tableProps.ShowRun);
            TryExecuteCommand(cmd);
        }

        private void toolStripComboBoxDayTimeFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            // Picking a list entry also changes Text, so the TextChanged handler builds the same
            // command as well.
            ICommand cmd = AuditTrailReportTableCommands.BuildDayTimeFormatCommand(
                toolStripComboBoxDayTimeFormat.Text,
                tableProps.DayTimeFormat);
            TryExecuteCommand(cmd);
        }

        private void toolStripExDayTime_LauncherClick(object sender, EventArgs e)
        {
            ShowTableProperties(0);
        }

        private void toolStripComboBoxDayTimeFormat_TextChanged(object sender, EventArgs e)
        {
            // This combo box keeps the default editable style, so text the user types reaches only
            // this handler. Each keystroke builds a command with the text entered so far.
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            ICommand cmd = AuditTrailReportTableCommands.BuildDayTimeFormatCommand(
                toolStripComboBoxDayTimeFormat.Text,
                tableProps.DayTimeFormat);
            TryExecuteCommand(cmd);
        }

        private void OnPrinterLayoutPopupMenuItemClick(object sender, EventArgs e)
        {
            // Only the Report Table Properties bar item is wired to this handler; the check keeps
            // any other sender from opening the dialog.
            if(sender == barItemReportTableProperties)
            {
                ShowTableProperties(0);
            }
        }

        private void toolStripCheckBoxShowDayTime_CheckedChanged(object sender, EventArgs e)
        {
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            ICommand cmd = AuditTrailReportTableCommands.BuildShowDayTimeCommand(
                toolStripCheckBoxShowDayTime.Checked, 
                tableProps.ShowDayTime);
            TryExecuteCommand(cmd);
        }

        private void toolStripCheckBoxShowDevice_CheckedChanged(object sender, EventArgs e)
        {
            AuditTrailReportTableProperties tableProps = TableProperties;
            if (tableProps == null)
            {
                return;
            }
            ICommand cmd = AuditTrailReportTableCommands.BuildShowDeviceCommand(
                toolStripCheckBoxShowDevice.Checked, 
                tableProps.ShowDevice);
            TryExecuteCommand(cmd);
        }

        private void toolStripExDevice_LauncherClick(object sender, EventArgs e)
        {
            ShowTableProperties(0);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container holds the popup menu, so disposing it releases the menu
            // together with this control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Creates the three groups (filter, day/time, device) and places them in the merge
        /// container. It also wires every handler above and builds the popup menu with its single
        /// entry.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuditTrailReportTableRibbonTabs));
            this.ribbonPanelMergeContainerAuditTrailTable = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripExFilter = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabelAuditLevel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxAuditLevel = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripCheckBoxShowPreconditions = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
            this.toolStripCheckBoxShowRun = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
            this.toolStripExDayTime = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabelFormat = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxDayTimeFormat = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripCheckBoxShowDayTime = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
            this.toolStripExDevice = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripCheckBoxShowDevice = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
            this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.barItemReportTableProperties = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.ribbonPanelMergeContainerAuditTrailTable.SuspendLayout();
            this.toolStripExFilter.SuspendLayout();
            this.toolStripExDayTime.SuspendLayout();
            this.toolStripExDevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainerAuditTrailTable
            // 
            this.ribbonPanelMergeContainerAuditTrailTable.Controls.Add(this.toolStripExFilter);
            this.ribbonPanelMergeContainerAuditTrailTable.Controls.Add(this.toolStripExDayTime);
            this.ribbonPanelMergeContainerAuditTrailTable.Controls.Add(this.toolStripExDevice);
            resources.ApplyResources(this.ribbonPanelMergeContainerAuditTrailTable, "ribbonPanelMergeContainerAuditTrailTable");
            this.ribbonPanelMergeContainerAuditTrailTable.Name = "ribbonPanelMergeContainerAuditTrailTable";
            this.ribbonPanelMergeContainerAuditTrailTable.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.ribbonPanelMergeContainerAuditTrailTable.ScrollPosition = 0;
            // 
            // toolStripExFilter
            // 
            this.toolStripExFilter.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExFilter, "toolStripExFilter");
            this.toolStripExFilter.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExFilter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExFilter.Image = null;
            this.toolStripExFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1,
            this.toolStripCheckBoxShowPreconditions,
            this.toolStripCheckBoxShowRun});
            this.toolStripExFilter.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripExFilter.Name = "toolStripExFilter";
            this.toolStripExFilter.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.toolStripExFilter.LauncherClick += new System.EventHandler(this.toolStripExFilter_LauncherClick);
            // 
            // toolStripPanelItem1
            // 
            this.toolStripPanelItem1.CausesValidation = false;
            this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelAuditLevel,
            this.toolStripComboBoxAuditLevel});
            this.toolStripPanelItem1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripPanelItem1.Name = "toolStripPanelItem1";
            this.toolStripPanelItem1.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
            this.toolStripPanelItem1.Transparent = true;
            // 
            // toolStripLabelAuditLevel
            // 
            this.toolStripLabelAuditLevel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.toolStripLabelAuditLevel.Name = "toolStripLabelAuditLevel";
            resources.ApplyResources(this.toolStripLabelAuditLevel, "toolStripLabelAuditLevel");
            // 
            // toolStripComboBoxAuditLevel
            // 
            this.toolStripComboBoxAuditLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxAuditLevel.Name = "toolStripComboBoxAuditLevel";
            resources.ApplyResources(this.toolStripComboBoxAuditLevel, "toolStripComboBoxAuditLevel");
            this.toolStripComboBoxAuditLevel.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxAuditLevel_SelectedIndexChanged);
            // 
            // toolStripCheckBoxShowPreconditions
            // 
            this.toolStripCheckBoxShowPreconditions.Name = "toolStripCheckBoxShowPreconditions";
            resources.ApplyResources(this.toolStripCheckBoxShowPreconditions, "toolStripCheckBoxShowPreconditions");
            this.toolStripCheckBoxShowPreconditions.CheckedChanged += new System.EventHandler(this.toolStripCheckBoxShowPreconditions_CheckedChanged);
            // 
            // toolStripCheckBoxShowRun
            // 
            this.toolStripCheckBoxShowRun.Name = "toolStripCheckBoxShowRun";
            resources.ApplyResources(this.toolStripCheckBoxShowRun, "toolStripCheckBoxShowRun");
            this.toolStripCheckBoxShowRun.CheckedChanged += new System.EventHandler(this.toolStripCheckBoxShowRun_CheckedChanged);
            // 
            // toolStripExDayTime
            // 
            this.toolStripExDayTime.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExDayTime, "toolStripExDayTime");
            this.toolStripExDayTime.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExDayTime.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExDayTime.Image = null;
            this.toolStripExDayTime.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem2,
            this.toolStripCheckBoxShowDayTime});
            this.toolStripExDayTime.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripExDayTime.Name = "toolStripExDayTime";
            this.toolStripExDayTime.LauncherClick += new System.EventHandler(this.toolStripExDayTime_LauncherClick);
            // 
            // toolStripPanelItem2
            // 
            this.toolStripPanelItem2.CausesValidation = false;
            this.toolStripPanelItem2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelFormat,
            this.toolStripComboBoxDayTimeFormat});
            this.toolStripPanelItem2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripPanelItem2.Name = "toolStripPanelItem2";
            this.toolStripPanelItem2.RowCount = 1;
            this.toolStripPanelItem2.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItem2, "toolStripPanelItem2");
            this.toolStripPanelItem2.Transparent = true;
            // 
            // toolStripLabelFormat
            // 
            this.toolStripLabelFormat.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.toolStripLabelFormat.Name = "toolStripLabelFormat";
            resources.ApplyResources(this.toolStripLabelFormat, "toolStripLabelFormat");
            // 
            // toolStripComboBoxDayTimeFormat
            // 
            this.toolStripComboBoxDayTimeFormat.Name = "toolStripComboBoxDayTimeFormat";
            resources.ApplyResources(this.toolStripComboBoxDayTimeFormat, "toolStripComboBoxDayTimeFormat");
            this.toolStripComboBoxDayTimeFormat.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxDayTimeFormat_SelectedIndexChanged);
            this.toolStripComboBoxDayTimeFormat.TextChanged += new System.EventHandler(this.toolStripComboBoxDayTimeFormat_TextChanged);
            // 
            // toolStripCheckBoxShowDayTime
            // 
            this.toolStripCheckBoxShowDayTime.Name = "toolStripCheckBoxShowDayTime";
            resources.ApplyResources(this.toolStripCheckBoxShowDayTime, "toolStripCheckBoxShowDayTime");
            this.toolStripCheckBoxShowDayTime.CheckedChanged += new System.EventHandler(this.toolStripCheckBoxShowDayTime_CheckedChanged);
            // 
            // toolStripExDevice
            // 
            this.toolStripExDevice.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExDevice, "toolStripExDevice");
            this.toolStripExDevice.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExDevice.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExDevice.Image = null;
            this.toolStripExDevice.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCheckBoxShowDevice});
            this.toolStripExDevice.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripExDevice.Name = "toolStripExDevice";
            this.toolStripExDevice.LauncherClick += new System.EventHandler(this.toolStripExDevice_LauncherClick);
            // 
            // toolStripCheckBoxShowDevice
            // 
            this.toolStripCheckBoxShowDevice.Name = "toolStripCheckBoxShowDevice";
            resources.ApplyResources(this.toolStripCheckBoxShowDevice, "toolStripCheckBoxShowDevice");
            this.toolStripCheckBoxShowDevice.CheckedChanged += new System.EventHandler(this.toolStripCheckBoxShowDevice_CheckedChanged);
            // 
            // popupMenuPrinterLayout
            // 
            this.popupMenuPrinterLayout.ParentBarItem = this.parentBarItem1;
            // 
            // parentBarItem1
            // 
            this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemReportTableProperties});
            this.parentBarItem1.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Blue;
            this.parentBarItem1.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // barItemReportTableProperties
            // 
            this.barItemReportTableProperties.ID = "Report Table Properties...";
            resources.ApplyResources(this.barItemReportTableProperties, "barItemReportTableProperties");
            this.barItemReportTableProperties.Click += new System.EventHandler(this.OnPrinterLayoutPopupMenuItemClick);
            // 
            // AuditTrailReportTableRibbonTabs
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainerAuditTrailTable);
            this.Name = "AuditTrailReportTableRibbonTabs";
            this.ribbonPanelMergeContainerAuditTrailTable.ResumeLayout(false);
            this.ribbonPanelMergeContainerAuditTrailTable.PerformLayout();
            this.toolStripExFilter.ResumeLayout(false);
            this.toolStripExFilter.PerformLayout();
            this.toolStripExDayTime.ResumeLayout(false);
            this.toolStripExDayTime.PerformLayout();
            this.toolStripExDevice.ResumeLayout(false);
            this.toolStripExDevice.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Created at the start of InitializeComponent and passed to the popup menu's constructor,
        /// which registers the menu for disposal.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainerAuditTrailTable;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExFilter;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExDayTime;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
        private System.Windows.Forms.ToolStripLabel toolStripLabelAuditLevel;
        /// <summary>
        /// A DropDownList, so only AuditLevelItem entries added by FillAuditLevelComboBox can be
        /// selected.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxAuditLevel;
        private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox toolStripCheckBoxShowPreconditions;
        private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox toolStripCheckBoxShowRun;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem2;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFormat;
        /// <summary>
        /// Editable, and filled from the split resource string; both its SelectedIndexChanged and
        /// TextChanged events issue the day/time format command.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxDayTimeFormat;
        private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuPrinterLayout;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemReportTableProperties;
        private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox toolStripCheckBoxShowDayTime;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExDevice;
        private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox toolStripCheckBoxShowDevice;
    }
}
