namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
	partial class ReportTableRibbonTabs
	{
		private System.ComponentModel.IContainer components = null;

		private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx tableOptionsToolStrip;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox showColumnNamesCheckBox;
		private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenuPrinterLayout;
		private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
		private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem printerLayoutReportTablePropertiesMenuItem;



		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTableRibbonTabs));
			this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
			this.tableOptionsToolStrip = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.showColumnNamesCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.popupMenuPrinterLayout = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
			this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.printerLayoutReportTablePropertiesMenuItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
			this.ribbonPanelMergeContainer.SuspendLayout();
			this.tableOptionsToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// ribbonPanelMergeContainer
			// 
			this.ribbonPanelMergeContainer.Controls.Add(this.tableOptionsToolStrip);
			resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
			this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
			this.ribbonPanelMergeContainer.ScrollPosition = 0;
			// 
			// tableOptionsToolStrip
			// 
			resources.ApplyResources(this.tableOptionsToolStrip, "tableOptionsToolStrip");
			this.tableOptionsToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
			this.tableOptionsToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tableOptionsToolStrip.Image = null;
			this.tableOptionsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showColumnNamesCheckBox});
			this.tableOptionsToolStrip.Name = "tableOptionsToolStrip";
			this.tableOptionsToolStrip.LauncherClick += new System.EventHandler(this.tableOptionsToolStrip_LauncherClick);
			// 
			// showColumnNamesCheckBox
			// 
			this.showColumnNamesCheckBox.Name = "showColumnNamesCheckBox";
			resources.ApplyResources(this.showColumnNamesCheckBox, "showColumnNamesCheckBox");
			this.showColumnNamesCheckBox.CheckedChanged += new System.EventHandler(this.showColumnNamesCheckBox_CheckedChanged);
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
			this.printerLayoutReportTablePropertiesMenuItem.ID = "Report Table Properties";
			resources.ApplyResources(this.printerLayoutReportTablePropertiesMenuItem, "printerLayoutReportTablePropertiesMenuItem");
			this.printerLayoutReportTablePropertiesMenuItem.Click += new System.EventHandler(this.printerLayoutReportTablePropertiesMenuItem_Click);
			// 
			// ReportTableRibbonTabs
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ribbonPanelMergeContainer);
			this.Name = "ReportTableRibbonTabs";
			this.ribbonPanelMergeContainer.ResumeLayout(false);
			this.tableOptionsToolStrip.ResumeLayout(false);
			this.tableOptionsToolStrip.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
