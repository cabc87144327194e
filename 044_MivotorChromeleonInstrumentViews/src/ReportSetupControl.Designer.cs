namespace Mivotor.Chromeleon.InstrumentViews
{
    partial class ReportSetupControl
    {
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxExportReport;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxPrintReport;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxReportingOption;
        private Mivotor.Common.Controls.SplitButtonAdv m_SplitButtonPrintSetup;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenuPrintSetup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemPrintSetup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemPrintReset;
        private System.Windows.Forms.RichTextBox m_PrintSettings;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenuExportSetup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemExportSetup;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemExportReset;
        private Mivotor.Common.Controls.SplitButtonAdv m_SplitButtonExportSetup;
        private System.Windows.Forms.RichTextBox m_ExportSettings;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportSetupControl));
            this.m_CheckBoxExportReport = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_CheckBoxPrintReport = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_ExportSettings = new System.Windows.Forms.RichTextBox();
            this.m_PrintSettings = new System.Windows.Forms.RichTextBox();
            this.m_SplitButtonExportSetup = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_ContextMenuExportSetup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemExportSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemExportReset = new System.Windows.Forms.ToolStripMenuItem();
            this.m_SplitButtonPrintSetup = new Mivotor.Common.Controls.SplitButtonAdv();
            this.m_ContextMenuPrintSetup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemPrintSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemPrintReset = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ComboBoxReportingOption = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxExportReport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxPrintReport)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.m_ContextMenuExportSetup.SuspendLayout();
            this.m_ContextMenuPrintSetup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxReportingOption)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CheckBoxExportReport
            // 
            resources.ApplyResources(this.m_CheckBoxExportReport, "m_CheckBoxExportReport");
            this.m_CheckBoxExportReport.Name = "m_CheckBoxExportReport";
            this.m_CheckBoxExportReport.ThemesEnabled = false;
            this.m_CheckBoxExportReport.CheckStateChanged += new System.EventHandler(this.OnExportReportCheckChanged);
            // 
            // m_CheckBoxPrintReport
            // 
            resources.ApplyResources(this.m_CheckBoxPrintReport, "m_CheckBoxPrintReport");
            this.m_CheckBoxPrintReport.Name = "m_CheckBoxPrintReport";
            this.m_CheckBoxPrintReport.ThemesEnabled = false;
            this.m_CheckBoxPrintReport.CheckStateChanged += new System.EventHandler(this.OnPrintReportCheckChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.m_ExportSettings);
            this.groupBox1.Controls.Add(this.m_PrintSettings);
            this.groupBox1.Controls.Add(this.m_SplitButtonExportSetup);
            this.groupBox1.Controls.Add(this.m_SplitButtonPrintSetup);
            this.groupBox1.Controls.Add(this.m_ComboBoxReportingOption);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_CheckBoxPrintReport);
            this.groupBox1.Controls.Add(this.m_CheckBoxExportReport);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_ExportSettings
            // 
            resources.ApplyResources(this.m_ExportSettings, "m_ExportSettings");
            this.m_ExportSettings.DetectUrls = false;
            this.m_ExportSettings.Name = "m_ExportSettings";
            this.m_ExportSettings.ReadOnly = true;
            // 
            // m_PrintSettings
            // 
            resources.ApplyResources(this.m_PrintSettings, "m_PrintSettings");
            this.m_PrintSettings.DetectUrls = false;
            this.m_PrintSettings.Name = "m_PrintSettings";
            this.m_PrintSettings.ReadOnly = true;
            // 
            // m_SplitButtonExportSetup
            // 
            resources.ApplyResources(this.m_SplitButtonExportSetup, "m_SplitButtonExportSetup");
            this.m_SplitButtonExportSetup.BackColor = System.Drawing.Color.Transparent;
            this.m_SplitButtonExportSetup.ContextMenuStrip = this.m_ContextMenuExportSetup;
            this.m_SplitButtonExportSetup.Name = "m_SplitButtonExportSetup";
            this.m_SplitButtonExportSetup.Click += new System.EventHandler(this.OnExportReportSetup);
            // 
            // m_ContextMenuExportSetup
            // 
            this.m_ContextMenuExportSetup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemExportSetup,
            this.m_MenuItemExportReset});
            this.m_ContextMenuExportSetup.Name = "m_ContextMenuExportSetup";
            resources.ApplyResources(this.m_ContextMenuExportSetup, "m_ContextMenuExportSetup");
            // 
            // m_MenuItemExportSetup
            // 
            this.m_MenuItemExportSetup.Name = "m_MenuItemExportSetup";
            resources.ApplyResources(this.m_MenuItemExportSetup, "m_MenuItemExportSetup");
            this.m_MenuItemExportSetup.Click += new System.EventHandler(this.OnExportReportSetup);
            // 
            // m_MenuItemExportReset
            // 
            this.m_MenuItemExportReset.Name = "m_MenuItemExportReset";
            resources.ApplyResources(this.m_MenuItemExportReset, "m_MenuItemExportReset");
            this.m_MenuItemExportReset.Click += new System.EventHandler(this.OnExportReportReset);
            // 
            // m_SplitButtonPrintSetup
            // 
            resources.ApplyResources(this.m_SplitButtonPrintSetup, "m_SplitButtonPrintSetup");
            this.m_SplitButtonPrintSetup.BackColor = System.Drawing.Color.Transparent;
            this.m_SplitButtonPrintSetup.ContextMenuStrip = this.m_ContextMenuPrintSetup;
            this.m_SplitButtonPrintSetup.Name = "m_SplitButtonPrintSetup";
            this.m_SplitButtonPrintSetup.Click += new System.EventHandler(this.OnPrintReportSetup);
            // 
            // m_ContextMenuPrintSetup
            // 
            this.m_ContextMenuPrintSetup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemPrintSetup,
            this.m_MenuItemPrintReset});
            this.m_ContextMenuPrintSetup.Name = "m_ContextMenuPrintSetup";
            resources.ApplyResources(this.m_ContextMenuPrintSetup, "m_ContextMenuPrintSetup");
            // 
            // m_MenuItemPrintSetup
            // 
            this.m_MenuItemPrintSetup.Name = "m_MenuItemPrintSetup";
            resources.ApplyResources(this.m_MenuItemPrintSetup, "m_MenuItemPrintSetup");
            this.m_MenuItemPrintSetup.Click += new System.EventHandler(this.OnPrintReportSetup);
            // 
            // m_MenuItemPrintReset
            // 
            resources.ApplyResources(this.m_MenuItemPrintReset, "m_MenuItemPrintReset");
            this.m_MenuItemPrintReset.Name = "m_MenuItemPrintReset";
            this.m_MenuItemPrintReset.Click += new System.EventHandler(this.OnPrintReportReset);
            // 
            // m_ComboBoxReportingOption
            // 
            resources.ApplyResources(this.m_ComboBoxReportingOption, "m_ComboBoxReportingOption");
            this.m_ComboBoxReportingOption.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComboBoxReportingOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxReportingOption.Items.AddRange(new object[] {
            resources.GetString("m_ComboBoxReportingOption.Items"),
            resources.GetString("m_ComboBoxReportingOption.Items1"),
            resources.GetString("m_ComboBoxReportingOption.Items2")});
            this.m_ComboBoxReportingOption.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_ComboBoxReportingOption, "End of an injection"));
            this.m_ComboBoxReportingOption.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_ComboBoxReportingOption, "End of a sequence"));
            this.m_ComboBoxReportingOption.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_ComboBoxReportingOption, "End of the entire queue"));
            this.m_ComboBoxReportingOption.Name = "m_ComboBoxReportingOption";
            this.m_ComboBoxReportingOption.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ComboBoxReportingOption.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007Outlook;
            this.m_ComboBoxReportingOption.SelectedIndexChanged += new System.EventHandler(this.OnReportingOptionIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ReportSetupControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.groupBox1);
            this.Name = "ReportSetupControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxExportReport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxPrintReport)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.m_ContextMenuExportSetup.ResumeLayout(false);
            this.m_ContextMenuPrintSetup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxReportingOption)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
