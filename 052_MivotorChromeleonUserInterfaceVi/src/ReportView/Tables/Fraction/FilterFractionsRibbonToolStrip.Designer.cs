namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Fraction
{
    partial class FilterFractionsRibbonToolStrip
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterFractionsRibbonToolStrip));
            this.ribbonPanelMergeContainerFractionTable = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripExFilter = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_ToolStripLabelChannel = new System.Windows.Forms.ToolStripLabel();
            this.m_ToolStripComboBoxChannels = new System.Windows.Forms.ToolStripComboBox();
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.barItemReportTableProperties = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.ribbonPanelMergeContainerFractionTable.SuspendLayout();
            this.toolStripExFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
            // 
            // ribbonPanelMergeContainerFractionTable
            // 
            this.ribbonPanelMergeContainerFractionTable.Controls.Add(this.toolStripExFilter);
            resources.ApplyResources(this.ribbonPanelMergeContainerFractionTable, "ribbonPanelMergeContainerFractionTable");
            this.ribbonPanelMergeContainerFractionTable.Name = "ribbonPanelMergeContainerFractionTable";
            this.ribbonPanelMergeContainerFractionTable.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.ribbonPanelMergeContainerFractionTable.ScrollPosition = 0;
            // 
            // toolStripExFilter
            // 
            this.toolStripExFilter.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
            resources.ApplyResources(this.toolStripExFilter, "toolStripExFilter");
            this.toolStripExFilter.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExFilter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExFilter.Image = null;
            this.toolStripExFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1});
            this.toolStripExFilter.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripExFilter.Name = "toolStripExFilter";
            this.toolStripExFilter.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.toolStripExFilter.LauncherClick += new System.EventHandler(this.OnToolStripFilterLauncherClick);
            // 
            // toolStripPanelItem1
            // 
            this.toolStripPanelItem1.CausesValidation = false;
            this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ToolStripLabelChannel,
            this.m_ToolStripComboBoxChannels});
            this.toolStripPanelItem1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStripPanelItem1.Name = "toolStripPanelItem1";
            this.toolStripPanelItem1.RowCount = 1;
            resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
            this.toolStripPanelItem1.Transparent = true;
            // 
            // m_ToolStripLabelChannel
            // 
            this.m_ToolStripLabelChannel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.m_ToolStripLabelChannel.Name = "m_ToolStripLabelChannel";
            resources.ApplyResources(this.m_ToolStripLabelChannel, "m_ToolStripLabelChannel");
            // 
            // m_ToolStripComboBoxChannels
            // 
            this.m_ToolStripComboBoxChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ToolStripComboBoxChannels.Name = "m_ToolStripComboBoxChannels";
            resources.ApplyResources(this.m_ToolStripComboBoxChannels, "m_ToolStripComboBoxChannels");
            this.m_ToolStripComboBoxChannels.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxChannelsSelectedIndexChanged);
            // 
            // parentBarItem1
            // 
            this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.barItemReportTableProperties});
            this.parentBarItem1.MetroColor = System.Drawing.Color.LightSkyBlue;
            this.parentBarItem1.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.parentBarItem1.ShowToolTipInPopUp = false;
            this.parentBarItem1.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // barItemReportTableProperties
            // 
            this.barItemReportTableProperties.ID = "Report Table Properties...";
            this.barItemReportTableProperties.ShowToolTipInPopUp = false;
            resources.ApplyResources(this.barItemReportTableProperties, "barItemReportTableProperties");
            // 
            // FilterFractionsRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainerFractionTable);
            this.Name = "FilterFractionsRibbonToolStrip";
            this.Controls.SetChildIndex(this.ribbonPanelMergeContainerFractionTable, 0);
            this.Controls.SetChildIndex(this.m_RibbonPanelMergeContainer, 0);
            this.ribbonPanelMergeContainerFractionTable.ResumeLayout(false);
            this.ribbonPanelMergeContainerFractionTable.PerformLayout();
            this.toolStripExFilter.ResumeLayout(false);
            this.toolStripExFilter.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainerFractionTable;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExFilter;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
        private System.Windows.Forms.ToolStripLabel m_ToolStripLabelChannel;
        private System.Windows.Forms.ToolStripComboBox m_ToolStripComboBoxChannels;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemReportTableProperties;
    }
}
