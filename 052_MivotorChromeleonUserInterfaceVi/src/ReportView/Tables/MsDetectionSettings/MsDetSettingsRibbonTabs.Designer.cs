namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDetectionSettings
{
    partial class MsDetSettingsRibbonTabs
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsDetSettingsRibbonTabs));
            this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.m_ToolStripDisplaySettings = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_LabelShowSettings = new System.Windows.Forms.ToolStripLabel();
            this.m_ComboBoxShownSource = new Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx();
            this.m_ComboBoxShownTrace = new Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx();
            this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.printerLayoutReportTablePropertiesMenuItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.ribbonPanelMergeContainer.SuspendLayout();
            this.m_ToolStripDisplaySettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer
            // 
            this.ribbonPanelMergeContainer.Controls.Add(this.m_ToolStripDisplaySettings);
            resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
            this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
            this.ribbonPanelMergeContainer.ScrollPosition = 0;
            // 
            // m_ToolStripDisplaySettings
            // 
            resources.ApplyResources(this.m_ToolStripDisplaySettings, "m_ToolStripDisplaySettings");
            this.m_ToolStripDisplaySettings.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
            this.m_ToolStripDisplaySettings.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripDisplaySettings.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripDisplaySettings.Image = null;
            this.m_ToolStripDisplaySettings.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_LabelShowSettings,
            this.m_ComboBoxShownSource,
            this.m_ComboBoxShownTrace});
            this.m_ToolStripDisplaySettings.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.m_ToolStripDisplaySettings.Name = "m_ToolStripDisplaySettings";
            this.m_ToolStripDisplaySettings.LauncherClick += new System.EventHandler(this.OnToolStripDisplaySettings_LauncherClick);
            // 
            // m_LabelShowSettings
            // 
            this.m_LabelShowSettings.Name = "m_LabelShowSettings";
            resources.ApplyResources(this.m_LabelShowSettings, "m_LabelShowSettings");
            // 
            // m_ComboBoxShownSource
            // 
            resources.ApplyResources(this.m_ComboBoxShownSource, "m_ComboBoxShownSource");
            this.m_ComboBoxShownSource.Name = "m_ComboBoxShownSource";
            this.m_ComboBoxShownSource.Validated += new System.EventHandler(this.OnComboBoxShownSource_Validated);
            this.m_ComboBoxShownSource.TextChanged += new System.EventHandler(this.OnComboBoxShownSource_TextChanged);
            // 
            // m_ComboBoxShownTrace
            // 
            resources.ApplyResources(this.m_ComboBoxShownTrace, "m_ComboBoxShownTrace");
            this.m_ComboBoxShownTrace.Name = "m_ComboBoxShownTrace";
            this.m_ComboBoxShownTrace.Validated += new System.EventHandler(this.OnComboBoxShownTrace_Validated);
            // 
            // popupMenuPrinterLayout
            // 
            this.popupMenuPrinterLayout.ParentBarItem = this.parentBarItem1;
            // 
            // parentBarItem1
            // 
            this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.printerLayoutReportTablePropertiesMenuItem});
            this.parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItem1.ShowToolTipInPopUp = false;
            // 
            // printerLayoutReportTablePropertiesMenuItem
            // 
            this.printerLayoutReportTablePropertiesMenuItem.ID = "Table Properties";
            this.printerLayoutReportTablePropertiesMenuItem.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.printerLayoutReportTablePropertiesMenuItem, "printerLayoutReportTablePropertiesMenuItem");
            this.printerLayoutReportTablePropertiesMenuItem.Click += new System.EventHandler(this.OnTablePropertiesItemClick);
            // 
            // MsDetSettingsRibbonTabs
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer);
            this.Name = "MsDetSettingsRibbonTabs";
            this.ribbonPanelMergeContainer.ResumeLayout(false);
            this.m_ToolStripDisplaySettings.ResumeLayout(false);
            this.m_ToolStripDisplaySettings.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripDisplaySettings;
        private Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx m_ComboBoxShownSource;
        private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuPrinterLayout;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem printerLayoutReportTablePropertiesMenuItem;
        private System.Windows.Forms.ToolStripLabel m_LabelShowSettings;
        private Syncfusion.Windows.Forms.Tools.ToolStripComboBoxEx m_ComboBoxShownTrace;
    }
}
