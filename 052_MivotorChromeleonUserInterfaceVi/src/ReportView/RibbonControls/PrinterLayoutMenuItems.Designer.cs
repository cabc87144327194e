namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    partial class PrinterLayoutMenuItems
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu popupMenu1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem parentBarItem1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem columnPropertiesItem;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem tablePropertiesItem;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem insertColumnItem;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem removeColumnItem;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem appendColumnItem;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemSeparator1;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem barItemSeparator2;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem resultChartItem;
        private Syncfusion.Windows.Forms.Tools.XPMenus.BarItem scatterChartItem;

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
            if (this.m_ChromatogramLinkBarItem != null)
            {
                this.m_ChromatogramLinkBarItem.Dispose();
                this.m_ChromatogramLinkBarItem = null;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterLayoutMenuItems));
            this.popupMenu1 = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
            this.parentBarItem1 = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
            this.insertColumnItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.removeColumnItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.appendColumnItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.barItemSeparator1 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.columnPropertiesItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.tablePropertiesItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.barItemSeparator2 = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.resultChartItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.scatterChartItem = new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem();
            this.SuspendLayout();
            // 
            // popupMenu1
            //
            this.popupMenu1.ParentBarItem = this.parentBarItem1;
            // 
            // parentBarItem1
            //
            this.parentBarItem1.Items.AddRange(new Syncfusion.Windows.Forms.Tools.XPMenus.BarItem[] {
            this.insertColumnItem,
            this.removeColumnItem,
            this.appendColumnItem,
            this.barItemSeparator1,
            this.columnPropertiesItem,
            this.tablePropertiesItem,
            this.barItemSeparator2,
            this.resultChartItem,
            this.scatterChartItem});
            // 
            // insertColumnItem
            // 
            this.insertColumnItem.ID = "Insert Column";
            resources.ApplyResources(this.insertColumnItem, "insertColumnItem");
            this.insertColumnItem.Click += new System.EventHandler(this.insertColumnItem_Click);
            //
            // removeColumnItem
            // 
            this.removeColumnItem.ID = "Remove Column";
            resources.ApplyResources(this.removeColumnItem, "removeColumnItem");
            this.removeColumnItem.Click += new System.EventHandler(this.removeColumnItem_Click);
            //
            // appendColumnItem
            // 
            this.appendColumnItem.ID = "Append Column";
            resources.ApplyResources(this.appendColumnItem, "appendColumnItem");
            this.appendColumnItem.Click += new System.EventHandler(this.appendColumnItem_Click);
            // 
            // barItemSeparator1
            // 
            this.barItemSeparator1.ID = "-";
            resources.ApplyResources(this.barItemSeparator1, "barItemSeparator1");
            // 
            // columnPropertiesItem
            // 
            this.columnPropertiesItem.ID = "Report Column Properties...";
            resources.ApplyResources(this.columnPropertiesItem, "columnPropertiesItem");
            this.columnPropertiesItem.Click += new System.EventHandler(this.columnPropertiesItem_Click);
            // 
            // tablePropertiesItem
            // 
            this.tablePropertiesItem.ID = "Report Table Properties...";
            resources.ApplyResources(this.tablePropertiesItem, "tablePropertiesItem");
            this.tablePropertiesItem.Click += new System.EventHandler(this.tablePropertiesItem_Click);
            // 
            // barItemSeparator2
            // 
            this.barItemSeparator2.ID = "-";
            resources.ApplyResources(this.barItemSeparator2, "barItemSeparator2");
            // 
            // resultChartItem
            //
            this.resultChartItem.ID = "Result Chart";
            resources.ApplyResources(this.resultChartItem, "resultChartItem");
            this.resultChartItem.Click += new System.EventHandler(this.resultChartItem_Click);
            //
            // scatterChartItem
            // 
            this.scatterChartItem.ID = "Scatter Chart";
            resources.ApplyResources(this.scatterChartItem, "scatterChartItem");
            this.scatterChartItem.Click += new System.EventHandler(scatterChartItem_Click);
            //
            // PrinterLayoutMenuItems
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PrinterLayoutMenuItems";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
