namespace Mivotor.BackupRestore.UI
{
    partial class RestoreTreeControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ImageList m_ImageList;
        private LidorSystems.IntegralUI.Lists.TreeListView m_treeListViewRestoreItems;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestoreTreeControl));
            LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn1 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
            LidorSystems.IntegralUI.Lists.TreeListViewColumn treeListViewColumn2 = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
            LidorSystems.IntegralUI.Style.WatermarkImage watermarkImage1 = new LidorSystems.IntegralUI.Style.WatermarkImage();
            this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.m_treeListViewRestoreItems = new LidorSystems.IntegralUI.Lists.TreeListView();
            ((System.ComponentModel.ISupportInitialize)(this.m_treeListViewRestoreItems)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_ImageList, "m_ImageList");
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_treeListViewRestoreItems
            // 
            this.m_treeListViewRestoreItems.CheckBoxes = true;
            treeListViewColumn1.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn1.FooterRect")));
            treeListViewColumn1.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn1.HeaderRect")));
            treeListViewColumn1.HeaderText = "Item";
            treeListViewColumn1.Width = 406;
            treeListViewColumn2.FooterRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn2.FooterRect")));
            treeListViewColumn2.HeaderRect = ((System.Drawing.RectangleF)(resources.GetObject("treeListViewColumn2.HeaderRect")));
            treeListViewColumn2.HeaderText = "Size";
            treeListViewColumn2.Width = 144;
            this.m_treeListViewRestoreItems.Columns.AddRange(new object[] {
            treeListViewColumn1,
            treeListViewColumn2});
            // 
            // 
            // 
            this.m_treeListViewRestoreItems.ContentPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_treeListViewRestoreItems.ContentPanel.Location = ((System.Drawing.Point)(resources.GetObject("m_treeListViewRestoreItems.ContentPanel.Location")));
            this.m_treeListViewRestoreItems.ContentPanel.Name = "";
            this.m_treeListViewRestoreItems.ContentPanel.Size = ((System.Drawing.Size)(resources.GetObject("m_treeListViewRestoreItems.ContentPanel.Size")));
            this.m_treeListViewRestoreItems.ContentPanel.TabIndex = ((int)(resources.GetObject("m_treeListViewRestoreItems.ContentPanel.TabIndex")));
            this.m_treeListViewRestoreItems.ContentPanel.TabStop = false;
            this.m_treeListViewRestoreItems.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.m_treeListViewRestoreItems, "m_treeListViewRestoreItems");
            this.m_treeListViewRestoreItems.FadingEffect = LidorSystems.IntegralUI.FadingEffect.None;
            this.m_treeListViewRestoreItems.Name = "m_treeListViewRestoreItems";
            this.m_treeListViewRestoreItems.TabStop = false;
            this.m_treeListViewRestoreItems.VisualStyle = LidorSystems.IntegralUI.Style.VisualStyle.Custom;
            this.m_treeListViewRestoreItems.WatermarkImage = watermarkImage1;
            this.m_treeListViewRestoreItems.AfterExpand += new LidorSystems.IntegralUI.ObjectEventHandler(this.OnTreeListViewRestoreItemsAfterExpand);
            this.m_treeListViewRestoreItems.BeforeExpand += new LidorSystems.IntegralUI.ObjectCancelEventHandler(this.OnTreeListViewRestoreItemsBeforeExpand);
            this.m_treeListViewRestoreItems.AfterCheck += new LidorSystems.IntegralUI.ObjectEventHandler(this.OnTreeListViewRestoreItemsAfterCheck);
            // 
            // RestoreTreeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_treeListViewRestoreItems);
            this.Name = "RestoreTreeControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_treeListViewRestoreItems)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
